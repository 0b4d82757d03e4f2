/*
 * Describes one placeable level segment: entry and exit transforms, horizontal extent, an
 * identifier and post-generation filters. OnGenerated runs those filters and caches the segment's
 * swing targets and crystals.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelBlock : MonoBehaviour
{
	public Transform m_input;
	public Transform m_output;
	public float m_leftX;
	public float m_rightX;

	public string m_hashId;

	public List<PostGeneratorProcessor> m_filters = new List<PostGeneratorProcessor>();
	
	protected List<SwingTarget> m_cachedSwingTargets = null;
	protected List<Crystal> m_cachedCrystals = null;
	
	public List<SwingTarget> cachedSwingTargets { get { return m_cachedSwingTargets; } }
	public List<Crystal> cachedCrystals { get { return m_cachedCrystals; } }

	public void OnDrawGizmosSelected()
	{
		// Draws the span from m_leftX left of the block to m_rightX right of it, as a box one unit
		// high and one unit deep.
		Vector3 left = transform.position - m_leftX * Vector3.right;
		Vector3 right = transform.position + m_rightX * Vector3.right;
		Vector3 diff = right - left;
		diff.y = 1;
		diff.z = 1;
		Vector3 center = (left + right) * 0.5f;
			
		Gizmos.DrawWireCube(center, diff);
	}
	
	public void GenerateHash()
	{
		string hash = string.Empty;
		
		for(int i = 0; i < 10; i++)
		{
			// The integer Random.Range excludes 90, so each character is an uppercase letter from
			// A to Y.
			hash += (char)Random.Range(65, 90);
		}

		Debug.Log("Generated hash " + hash, this);
		
		m_hashId = hash;
	}
	
	public void OnGenerated(MapZone mz, bool staticProb)
	{
		foreach(PostGeneratorProcessor f in m_filters)
		{
			if(f)
				f.ApplyFilter(staticProb);
		}
		
		// Includes inactive children. Both caches stay null until OnGenerated runs.
		m_cachedSwingTargets = new List<SwingTarget>(transform.GetComponentsInChildren<SwingTarget>(true));
		m_cachedCrystals = new List<Crystal>(transform.GetComponentsInChildren<Crystal>(true));
	}
}
