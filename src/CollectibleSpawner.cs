/*
 * Post-generation step that picks one condition group by weight from those whose conditions hold
 * for the current map zone. It instantiates the picked group's prefab under this object's parent
 * and destroys the scene objects of every group not picked.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectibleSpawner : PostGeneratorProcessor {

	public bool m_staticProbability = false;
	public List<ConditionGroup> m_conditionGroups;

	[System.Serializable]
	public class ConditionGroup
	{
		public Transform prefab;
		public List<ConditionEnum> conditions;
		public bool requireAllConditions = false;
		public float weight = 100.0f;
		public bool isSceneObject = false;
	}

	public override void ApplyFilter(bool staticProb)
	{
		base.ApplyFilter(staticProb);

		// Acts only in the pass whose flag equals m_staticProbability; the base filter runs in
		// both.
		if (staticProb != m_staticProbability)
		{
			return;
		}

		ZoneState zs = profile.GetZoneState(gameManager.currentChapter, currentMapZone);
		ConditionGroup randomChoice = GetRandomConditionGroup(zs);
		
		// A picked scene object is left in place instead of being instantiated.
		if (randomChoice!=null && randomChoice.prefab != null && !randomChoice.isSceneObject )
		{
			Transform inst = Instantiate(randomChoice.prefab, transform.position, Quaternion.identity) as Transform;
			inst.parent = transform.parent;
		}
		
		foreach (ConditionGroup group in m_conditionGroups)
		{
			if (group == randomChoice)
			{
				continue;
			}
			else if (group.isSceneObject)
			{
				Destroy(group.prefab.gameObject);
			}
		}
	}

	ConditionGroup GetRandomConditionGroup(ZoneState zs)
	{
		List<ConditionGroup> choiceGroups = new List<ConditionGroup>();
		float totalWeight = 0.0f;
		foreach(ConditionGroup group in m_conditionGroups)
		{
			if (SatisfyConditions(group,zs))
			{
				choiceGroups.Add(group);
				totalWeight += group.weight;
			}
		}

		if (choiceGroups.Count > 0)
		{
			// Weighted pick: with weights 100 and 50, r falls in [0,150); r below 100 picks the
			// first group and anything else picks the second.
			float r = Random.value * totalWeight;
			float c = 0.0f;
			foreach(ConditionGroup group in choiceGroups)
			{
				if (r < (c + group.weight))
				{
					return group;
				}
				c += group.weight;
			}
		}
		return null;
	}

	bool SatisfyConditions(ConditionGroup cond, ZoneState zs)
	{
		bool ret = false;
		foreach (ConditionEnum ce in cond.conditions)
		{
			bool b = SatisfyConditions(ce, zs);
			// In require-all mode the first failure returns false; otherwise the first success
			// returns true. An empty list yields false in both modes.
			if (!b && cond.requireAllConditions)
			{
				return false;
			}
			else if (b && !cond.requireAllConditions)
			{
				return true;
			}
			else
			{
				ret |= b;
			}
		}
		return ret;
	}
	bool SatisfyConditions(ConditionEnum ce, ZoneState zs)
	{
		switch(ce)
		{
			case ConditionEnum.AlwaysTrue:
				return true;
			case ConditionEnum.IsTokenZone:
				return currentMapZone.token;
			case ConditionEnum.IsTokenZone_TokenNotCollected:
				return currentMapZone.token && (!zs.tokenCollected); 
			default:
				// An unknown condition logs an error but counts as satisfied.
				Debug.LogError("Unhandled condition "+ce);
				return true;
		}
	}

}
