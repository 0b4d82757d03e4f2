/*
 * Keeps editor-persisted timing estimates keyed by level-block hash and timing statistics keyed by
 * level name, both found by linear scan.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelBlockTiming
{
	public string hash;
	public float estimate;
	public float maxEstimate;
	public float minEstimate;
	public int chapter = 0;
}

[System.Serializable]
public class StoredLevelTiming
{
	public string level;
	public float min;
	public float avg;
	public float max;
	public int samples;
}

public class BlockTimings : ScriptableObject {

	public List<LevelBlockTiming> m_levelBlockTimings = new List<LevelBlockTiming>();
	public List<StoredLevelTiming> m_levelTimings = new List<StoredLevelTiming>();

	public void SetLevelBlockTiming(string hash, float timing, int chapter)
	{
		foreach (LevelBlockTiming lbt in m_levelBlockTimings)
		{
			if (lbt.hash == hash)
			{
				// A stored chapter of 0 counts as unassigned, so only a change between two nonzero
				// chapters warns; the new chapter is written either way.
				if (lbt.chapter != chapter && lbt.chapter != 0)
				{
					Debug.LogWarning("chapter mismatch for hash "+hash+": "+lbt.chapter+" vs "+chapter);
				}
				lbt.estimate = timing;
				lbt.chapter = chapter;
				return;
			}
		}
		
		// A new entry keeps chapter 0 and zero min/max estimates; the chapter argument is stored
		// only when an existing entry is updated.
		LevelBlockTiming ret = new LevelBlockTiming();
		ret.hash = hash;
		ret.estimate = timing;
		m_levelBlockTimings.Add(ret);
	}

	public LevelBlockTiming GetLevelBlockTiming(string hash)
	{
		foreach (LevelBlockTiming lbt in m_levelBlockTimings)
		{
			if (lbt.hash == hash)
			{
				return lbt;
			}
		}
		return null;
	}

	public StoredLevelTiming GetLevelTiming(string level)
	{
		foreach(StoredLevelTiming slt in m_levelTimings)
		{
			if (slt.level == level)
			{
				return slt;
			}
		}
		// Unlike GetLevelBlockTiming, a miss creates and keeps a zeroed entry, so this never
		// returns null.
		Debug.Log("adding level timing for '"+level+"'");
		StoredLevelTiming ret = new StoredLevelTiming();
		ret.level = level;
		m_levelTimings.Add(ret);
		return ret;
	}

}
