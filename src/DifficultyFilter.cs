/*
 * Removes its game object at map generation with a per-difficulty chance drawn from SimpleRandom.
 * Each object takes part in either the static or the non-static filtering pass, set by
 * m_staticProbability.
 */
using UnityEngine;

public class DifficultyFilter : PostGeneratorProcessor
{
	[HideInInspector]
	public bool m_onEasy = true;
	[HideInInspector]
	public bool m_onNormal = true;
	[HideInInspector]
	public bool m_onHard = true;
	
	[HideInInspector]
	public float m_existsProbabilityOnEasy = -1;
	[HideInInspector]
	public float m_existsProbabilityOnNormal = -1;
	[HideInInspector]
	public float m_existsProbabilityOnHard = -1;
	[HideInInspector]
	public float m_existsProbabilityOnTournament = -1;
	
	public bool m_staticProbability = false;
	
	public override void ApplyFilter (bool staticProb)
	{
		base.ApplyFilter (staticProb);
		
		if(staticProb != m_staticProbability) return;
		
		EnsureProperSettings();
		
		float exists = 100;
		if(currentMapZone != null)
		{
			if(currentMapZone.difficulty == MapZoneDifficulty.Easy) exists = m_existsProbabilityOnEasy;
			if(currentMapZone.difficulty == MapZoneDifficulty.Normal) exists = m_existsProbabilityOnNormal;
			if(currentMapZone.difficulty == MapZoneDifficulty.Hard) exists = m_existsProbabilityOnHard;
			if(currentMapZone.difficulty == MapZoneDifficulty.Tournament) exists = m_existsProbabilityOnTournament;
		}
		
		// exists is a percentage: with 30, the object survives when the draw times 100 is at most
		// 30. Without a current zone it is kept.
		if(exists == 100 || SimpleRandom.value * 100 <= exists)
		{
			// Already true
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A negative probability marks it unset and is derived from the on/off flags as 100 or 0.
	/// Tournament copies the hard value.
	/// </summary>
	public void EnsureProperSettings ()
	{
		if(m_existsProbabilityOnEasy < 0) m_existsProbabilityOnEasy = m_onEasy ? 100 : 0;
		if(m_existsProbabilityOnNormal < 0) m_existsProbabilityOnNormal = m_onNormal ? 100 : 0;
		if(m_existsProbabilityOnHard < 0) m_existsProbabilityOnHard = m_onHard ? 100 : 0;
		if(m_existsProbabilityOnTournament < 0) m_existsProbabilityOnTournament = m_existsProbabilityOnHard;
	}
}
