/*
 * Holds per-zone level generation data in two types. A serializable container keeps block count
 * limits, vista settings and a weighted block list; a component forwards queries to its container.
 * The container splits its probability entries by tag into start, end and normal blocks.
 * LoadBlocksFromScene re-links entries whose block reference is missing, first by hash, then by
 * object name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class ZoneDataContainer
{
	public string m_id;
	public bool m_override;
	public int m_MinBlocks = 20;
	public int m_MaxBlocks = 50;
	public VistaSettings m_vistaSettings;

	public List<Transform> m_levelBlocks = new List<Transform>();
	public List<BlockProbality> m_probabilities = new List<BlockProbality>();

	/// <summary>
	/// Start blocks are returned as the stored transforms. A null block anywhere in the list makes
	/// the result null rather than partial.
	/// </summary>
	public List<Transform> GetStartLevelBlocks ()
	{
		var resList = new List<Transform>();
		foreach (var p in m_probabilities)
		{
			if (p.block == null)
			{
				Debug.Log("ALERT INVALID BLOCK IN PROBS");
				return null;
			}
			if (p.block.tag == "LevelBlockStart")
			{
				resList.Add(p.block);
			}
		}
		return resList;
	}

	/// <summary>
	/// End entries are returned as clones of the stored entries, with the same null handling as
	/// GetStartLevelBlocks.
	/// </summary>
	public List<BlockProbality> GetEndLevelBlocks ()
	{
		var resList = new List<BlockProbality>();
		foreach (var p in m_probabilities)
		{
			if (p.block == null)
			{
				Debug.Log("ALERT INVALID BLOCK IN PROBS");
				return null;
			}
			if (p.block.tag == "LevelBlockEnd")
			{
				resList.Add(p.Clone());
			}
		}
		return resList;
	}

	public static bool IsStartOrEndBlock (Transform t)
	{
		return (t.tag == "LevelBlockStart" || t.tag == "LevelBlockEnd");
	}

	public List<BlockProbality> GetNormalLevelBlocks ()
	{
		var resList = new List<BlockProbality>();
		foreach (var p in m_probabilities)
		{
			if (!IsStartOrEndBlock(p.block))
			{
				resList.Add(p.Clone());
			}
		}
		return resList;
	}

	/// <summary>
	/// Copies the block limits and clones each entry. The vista settings reference is shared, and
	/// the id, override flag and level block list keep their defaults.
	/// </summary>
	public ZoneDataContainer Clone ()
	{
		var result = new ZoneDataContainer();
		result.m_MaxBlocks = m_MaxBlocks;
		result.m_MinBlocks = m_MinBlocks;
		result.m_probabilities = new List<BlockProbality>(m_probabilities.Count);
		for (int i = 0; i < m_probabilities.Count; i ++)
		{
			result.m_probabilities.Add(m_probabilities[i].Clone());
		}
		result.m_vistaSettings = this.m_vistaSettings;
		return result;
	}

	internal void LoadBlocksFromScene ()
	{
		// A missing block is looked up by hash, with the last match winning, then by
		// GameObject.Find on the stored name, which only finds active objects. If both fail, it
		// logs an error and pauses the editor.
		List<LevelBlock> list = JALTAVELUtility.FindInScene<LevelBlock>();
		foreach (var p in m_probabilities)
		{
			if (p.block == null)
			{
				Debug.Log("Block not found, looking up");
				LevelBlock found = null;
				if(!string.IsNullOrEmpty(p.hash))
				{
					foreach (var b in list)
					{
						if (b.m_hashId == p.hash)
						{
							found = b;
						}
					}
				}
				if (!found)
				{
					Debug.LogWarning("Didn't find block by hash (" + p.hash + "), trying name '" + p.blockName + "'");
					GameObject go = GameObject.Find(p.blockName);
					if(go) found = go.GetComponent<LevelBlock>();
				}
				if(!found)
				{
					Debug.LogError("FAILED TO FIND BLOCK "+p.blockName);
					Debug.Break();
				}
				else
				{
					p.block = found.transform;
					if(string.IsNullOrEmpty(p.hash)) p.hash = found.m_hashId;
				}
			}
			else
			{
				// Linked entries get their hash filled in, and the block first generates one if it
				// has none.
				var block = p.block.GetComponent<LevelBlock>();
				if(string.IsNullOrEmpty(block.m_hashId)) block.GenerateHash();
				if(string.IsNullOrEmpty(p.hash)) p.hash = block.m_hashId;
			}
		}
	}
}

public class ZoneData : MonoBehaviour
{
	[HideInInspector]
	public string m_id;

	[HideInInspector]
	public string m_nextZone;
	[HideInInspector]
	public List<Transform> m_levelBlocks;
	[HideInInspector]
	public int m_MinBlocks = 20;
	[HideInInspector]
	public int m_MaxBlocks = 20;

	[HideInInspector]
	public List<BlockProbality> m_probabilities = new List<BlockProbality>();

	// Use by editor only!
	[HideInInspector]
	public VistaSettings m_vistaSettings;

	/// <summary>
	/// The container these methods delegate to; the hidden fields above are not read in this class.
	/// </summary>
	public ZoneDataContainer data;

	public List<Transform> GetStartLevelBlocks ()
	{
		return data.GetStartLevelBlocks();
	}

	public static bool IsStartOrEndBlock (Transform t)
	{
		return (t.tag == "LevelBlockStart" || t.tag == "LevelBlockEnd");
	}

	public List<BlockProbality> GetNormalLevelBlocks ()
	{
		return data.GetNormalLevelBlocks();
	}
}
