/*
 * Builds a playable level from a zone's block prefabs and a seed. GenerateBlockSequence returns an
 * ordered prefab list, either fixed by the zone's locked hashes or drawn at random as a start
 * block, weighted normal blocks filtered by GetRandomBlock, then an end block. Generate
 * instantiates them end to end, records their checkpoints, builds the background vista and runs
 * each block's OnGenerated twice. m_levelBlocks, m_checkPoints and the vista objects accumulate
 * across calls until CleanUp destroys and empties them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator 
{
	protected int m_counter;
	protected GameObject m_blockContainer;
	protected GameObject m_vistaContainer;
	// the vista's material copies and background mesh, destroyed with it
	protected List<Object> m_vistaAssets = new List<Object>();
	
	public GameObject vistaContainer
	{
		get{ return m_vistaContainer; }
	}
	
	protected List<LevelBlock> m_levelBlocks = new List<LevelBlock>();	//NOTE: should be hiccup-free because of precautionary usage of .Clear()
	public List<LevelBlock> levelBlocks
	{
		get{ return m_levelBlocks; }
	}
		
	protected List<Checkpoint> m_checkPoints = new List<Checkpoint>();
	public List<Checkpoint> checkPoints
	{
		get{ return m_checkPoints; }
	}
	
	// Adds one element to the level design
	protected void AddBlock(ref Vector3 curPos, Transform t)
	{
		// Shifts the spawn point back by the prefab's input offset so the new block's input lands
		// on curPos; e.g. an input 2 units left of the prefab origin with curPos (10,0,0) spawns
		// the block at (12,0,0).
		Vector3 offset = GetInputOffset(t);
		
		Transform newBlock = GameObject.Instantiate(t, curPos - offset, Quaternion.identity) as Transform;
		newBlock.name = string.Format("Block{0:0000}_", m_counter) + newBlock.gameObject.name;
		newBlock.parent = m_blockContainer.transform;
			
		curPos = GetEndPos(newBlock);

		LevelBlock lb = newBlock.GetComponent<LevelBlock>();

		m_levelBlocks.Add(lb);

		// Includes inactive children; ids run in placement order across the whole level, so each
		// id equals that checkpoint's index in m_checkPoints.
		Checkpoint[] cps = newBlock.GetComponentsInChildren<Checkpoint>(true);
		foreach (Checkpoint c in cps)
		{
			if (c)
			{
				c.levelBlock = lb;
				c.id = m_checkPoints.Count;
				m_checkPoints.Add(c);
			}
		}
			
		m_counter += 1;
	}

	/// <summary>
	/// Destroys both containers and the material and mesh copies made by GenerateVista, then
	/// empties the lists and resets the counter so the next level's ids start at zero.
	/// </summary>
	public void CleanUp()
	{
		GameObject.Destroy(m_blockContainer);
		GameObject.Destroy(m_vistaContainer);
		foreach (Object asset in m_vistaAssets)
			Object.Destroy(asset);
		m_vistaAssets.Clear();

		m_levelBlocks.Clear();
		m_checkPoints.Clear();
		m_counter = 0;
	}
	
	public List<Transform> GenerateBlockSequence(ZoneDataContainer ld, int seed, List<string> lockedHashes, MapZone mz)
	{
		SimpleRandom.seed = seed;
		ld.LoadBlocksFromScene();
		RandomFilter.ResetCounters();
		
		List<Transform> blocks = new List<Transform>();

		// Locked path: blocks come back in lockedHashes order with no random picks; a hash whose
		// entry lacks a transform still adds null, and an unknown hash is logged and skipped.
		if (lockedHashes != null && lockedHashes.Count > 0)
		{
			foreach (string h in lockedHashes)
			{
				bool isFound = false;

				foreach (var p in ld.m_probabilities)
				{
					if (p.hash == h)
					{
						if (p.block == null)
						{
							Debug.LogError("Missing block transform for " + h);
						}

						blocks.Add(p.block);
						isFound = true;
						break;
					}
				}

				if (!isFound)
				{
					Debug.LogError("No block with hash " + h + " found");
				}
			}
		}
		else
		{
			// reset counts
			foreach (var p in ld.m_probabilities)
			{
				// A lastUsedIndex of -100 fails the lastUsedIndex > 0 test in GetRandomBlock, so
				// no block starts under a minimum-distance restriction.
				p.counter = 0;
				p.lastUsedIndex = -100;
			}
			m_counter = 0;

		
			List<Transform> startBlocks = ld.GetStartLevelBlocks();
			Transform block = startBlocks[SimpleRandom.Range(0, startBlocks.Count)];
			blocks.Add(block);
		
			List<BlockProbality> normalBlocks = ld.GetNormalLevelBlocks();
			// A positive blockCountOverride replaces the random count, and the clamp below keeps
			// at least one normal-block attempt.
			int total = SimpleRandom.Range(ld.m_MinBlocks, ld.m_MaxBlocks+1);

			if (mz != null && mz.blockCountOverride > 0)
			{
				total = mz.blockCountOverride;
			}

			if (total < 1)
			{
				total = 1;
			}
		
			for (int n = 0; n < total; ++n)
			{
				// Null if no block fits the previous connector or the count limits; the sequence
				// then ends with the end block.
				block = GetRandomBlock(normalBlocks, blocks, false);
				if (block == null)
					break;
				blocks.Add(block);
			}

		
			List<BlockProbality> endBlocks = ld.GetEndLevelBlocks();
			// The end block must also fit the last connector; if none qualifies, the failsafe
			// below picks a uniform random end block regardless of connector or limits.
			Transform end = GetRandomBlock(endBlocks, blocks, false);
		
			if (end == null)
			{
				Debug.Log("failsafe");
				end = endBlocks[SimpleRandom.Range(0, endBlocks.Count)].block;
			}
		
			blocks.Add(end);
		}
		
		return blocks;
	}
	
	public void Generate(MapZone mz, ZoneDataContainer ld, int seed)
	{
		List<Transform> blocks = GenerateBlockSequence(ld, seed, mz.levelBlockHashes, mz);
		
		m_blockContainer = new GameObject("_GeneratedBlocks_"+ld.m_id);
	
		Vector3 curPos = Vector3.zero;
		foreach (Transform block in blocks)
		{
			AddBlock(ref curPos, block);
		}

		// BACKGROUND MODELS (HAS TO BE DONE IN MAIN THREAD DUE TO GO CREATION)
		
		GenerateVista(ld);
		
		// The first OnGenerated pass gives each block its own consecutive seed, e.g. s = 500 seeds
		// the first block with 500 and the second with 501, so one block's draws don't shift the
		// next block's.
		int s = SimpleRandom.valueInt;
		foreach (var b in m_levelBlocks)
		{
			SimpleRandom.seed = s;
			b.OnGenerated(mz, true);
			s++;
		}
		
		// Reseeds from Time.time, so the second pass (false) is not tied to the level seed.
		SimpleRandom.seed = Mathf.FloorToInt(Time.time*(1.0f+SimpleRandom.value));
		foreach (var b in m_levelBlocks)
		{
			b.OnGenerated(mz, false);
		}
	}
	
	private Vector3 GetEndPos(Transform t)
	{
		LevelBlock b = t.GetComponent<LevelBlock>();
		if (b && b.m_output)
		{
			return b.m_output.position;
		}
		return t.position;
	}
	
	private Vector3 GetInputOffset(Transform t)
	{
		LevelBlock b = t.GetComponent<LevelBlock>();
		if (b && b.m_input)
		{
			return b.m_input.position - t.position;
		}
		return Vector3.zero;
	}
	
	private Transform GetRandomBlock(List<BlockProbality> blocks, List<Transform> generatedBlocks, bool debug)
	{
		int curIndex = generatedBlocks.Count;
		
		LevelBlock lastBlock = generatedBlocks[generatedBlocks.Count-1].GetComponent<LevelBlock>();
		BlockConnector lastConnector = lastBlock.m_output.GetComponent<BlockConnector>();
		
		// get probability sum of suitable blocks
		float sum = 0;
		BlockProbality chosen = null;
		
		// Single-pass weighted pick: each suitable block replaces the current choice with
		// probability weight / running sum, which leaves each chosen in proportion to its weight.
		// E.g. weights 2, 1, 1: the first is taken at 2/2, the second replaces it at 1/3 and the
		// third at 1/4, giving final odds 1/2, 1/4, 1/4.
		for (int n = 0; n < blocks.Count; ++n)
		{
			BlockProbality b = blocks[n];
			b.suitable = false;
			
			if (debug)
			{
				Debug.Log("1 check counts");
			}
			
			if (b.maxCount > 0 && b.counter >= b.maxCount)
				continue;
			
			if (debug)
			{
				Debug.Log("2 check min index");
			}
			
			if (curIndex < b.minIndex)
				continue;
			
			if (debug)
			{
				Debug.Log("3 check max index");
			}
			
			if (curIndex > b.maxIndex && b.maxIndex > 0)
				continue;
			
			if (debug)
			{
				Debug.Log("4 check prob");
			}
			
			if (b.probability < 0.0001f)
				continue;
			
			if (debug)
			{
				Debug.Log("5 check distance");
			}
			
			// Minimum spacing between repeats: with minDist 2 and a last use at index 3, index 5
			// is rejected (5-3 = 2) and 6 is allowed.
			if (b.lastUsedIndex > 0 && curIndex - b.lastUsedIndex <= b.minDist)
				continue;
				
			LevelBlock block = b.block.GetComponent<LevelBlock>();
			BlockConnector connector = block.m_input.GetComponent<BlockConnector>();
			
			if (debug)
			{
				Debug.Log("check connector " + connector + " against " + lastConnector);
			}
			
			if (!lastConnector.CanConnectTo(connector))
				continue;
			
			b.suitable = true;
			sum += b.probability;
			
			if (SimpleRandom.value < b.probability/sum)
			{
				chosen = b;
			}
		}
		
		if (chosen == null)
		{
			Debug.Log("FAIL! " + blocks.Count + ", " + sum);
			return null;
		}
		else if (debug)
		{
			Debug.Log("Chose " + chosen.block);
		}
		
		chosen.lastUsedIndex = curIndex;
		chosen.counter++;
		
		return chosen.block;
	}
	
	private void GenerateVista(ZoneDataContainer ld)
	{
		// Created before the settings check, so an empty container exists even for zones without
		// vista settings, and CleanUp destroys it either way.
		m_vistaContainer = new GameObject("_GeneratedVista_"+ld.m_id); 

		float skewVertical = 0.577f;	//perspective skewing facaktor
		float yOffset = -20.0f;
		
		VistaSettings vs = ld.m_vistaSettings;
		if (vs == null)
			return;

		
		List<VistaLayer> layers = vs.m_layers;

		int layerSize = layers.Count;
		if (GameManager.performanceProfile < PerformanceProfile.HiEnd)
		{
			// only two layers
			layerSize = Mathf.Min(layerSize, 2);
		}

		for (int n = 0; n < layerSize; ++n)
		{
			// x and col persist across a layer's level blocks, so each block only adds columns
			// from where the previous block stopped up to its own x.
			float x = 0;
			int col = 0;
			VistaLayer layer = layers[n];
			
			// Each layer gets one material copy shared by all its tiles and kept in m_vistaAssets
			// so CleanUp can destroy it.
			Material shared = null;
			if (layer.material != null)
			{
				shared = new Material(layer.material);
				m_vistaAssets.Add(shared);
			}
			
			foreach (var block in m_levelBlocks)
			{
				Vector3 pos = block.transform.position;

				float beginX = pos.x;
				// E.g. pos.y 0, depth 10, scale 1: beginY = 30*0.577+20 ≈ 37.3, endY = 10*0.577-20
				// ≈ -14.2, blockCount = ceil(14.2/40) = 1 and yStart = -40, so each column gets
				// tiles at y -40 and 0.
				float beginY = (pos.y + layer.depth - yOffset)*skewVertical + 20;
				float endY = (pos.y - layer.depth - yOffset)*skewVertical - 20;


				float size = 40 * layer.scale;
				
				int blockCount = (int)Mathf.Ceil((pos.y - endY)/size);
				float yStart = (pos.y - blockCount*size);
				if (layer.noVerticalWrap)
				{
					//keep it at the same height as the previous
					yStart = pos.y;
				}
						
				int row = 0;
				
				// choose tile pieces
				List<Transform> blocks = vs.m_blocks;
				if (layer.blockOverrides != null && layer.blockOverrides.Count > 0)
				{
					blocks = layer.blockOverrides;
				}
						
				while (x < beginX)
				{
					Transform blockPrefab = blocks[SimpleRandom.Range(0, blocks.Count)];
					// Each column is tiled up from the block's start height.
					float y = yStart;
					
					if (col > 0 || !layer.omitFirstBlock)
					{
						while (y < beginY)
						{
							Transform newBlock = GameObject.Instantiate(blockPrefab, new Vector3(x, y, layer.depth), Quaternion.identity) as Transform;
							
							newBlock.transform.parent = m_vistaContainer.transform;
							newBlock.transform.localScale = new Vector3(layer.scale, layer.scale, 1);
							newBlock.name = string.Format("Vista{0:00}_C{1:0000}_R{2:0}_", n, col, row) + newBlock.gameObject.name;

							Renderer[] renderers = newBlock.GetComponentsInChildren<Renderer>();
							if (shared)
							{
								foreach (Renderer r in renderers)
								{
									r.sharedMaterial = shared;
								}
							}
									
							row++;

							y += size;
							
							//continue tiling if no (vertical) wrapping is needed
							if ( layer.noVerticalWrap)
								break;
						}
					}
					
					col++;
					
					x = x + SimpleRandom.Range(layer.separation, layer.separationMax)*layer.scale;
				}
			}
		
		}
	
		if (GameManager.performanceProfile < PerformanceProfile.HiEnd)
		{
			// add a flat background
			GameObject quad = new GameObject("Vista background");
			
			// The background sits 150 units back along z and spans from 300 left of the origin to
			// 300 past the last block's x.
			float sep = 150f;
			quad.transform.parent = m_vistaContainer.transform;
			quad.transform.position = Vector3.forward*sep;
			
			float xFrom = -2*sep;
			int end = m_levelBlocks.Count-1;
			float xTo = m_levelBlocks[end].transform.position.x + 2*sep;
			
			float xLength = xTo - xFrom;

			float height = sep*1.5f;
			float vScale = 0.5f;	// Multiplied by x to make it stretch better vertically

			// The horizontal UV extent grows with width; e.g. a last block at x 1000 gives xLength
			// 1600, height 225 and ratio 1600/225*0.5 ≈ 3.56.
			float ratio = (xLength / height) * vScale;

			Mesh m = new Mesh();
			m_vistaAssets.Add(m);
			Vector3 xStart = Vector3.right * xFrom;
			Vector3 xEnd = Vector3.right * xTo;
			Vector3 yAdvance = Vector3.up * height * 0.5f;

			// Four rows of two vertices at -3, -1, +1 and +3 half-heights form three stacked
			// strips; v alternates 1, 0, 1, 0 by row, so the middle strip runs the texture upward
			// and the outer strips mirror it.
			m.vertices = new Vector3[]
			{
				xStart - yAdvance * 3, xEnd - yAdvance * 3,
				xStart - yAdvance, xEnd - yAdvance,
				xStart + yAdvance, xEnd + yAdvance,
				xStart + yAdvance * 3, xEnd + yAdvance * 3
			};

			Vector2 rAdvance = Vector2.right * ratio;	// uv x-limiting
			
			m.uv = new Vector2[]{
				Vector2.up, rAdvance + Vector2.up, Vector2.zero, rAdvance,
				Vector2.up, rAdvance + Vector2.up, Vector2.zero, rAdvance
			};
			
			m.triangles = new int[]{
				0,2,3, 0,3,1,
				2,4,5, 2,5,3,
				4,6,7, 4,7,5
			};
			
			
			MeshFilter mf = quad.AddComponent<MeshFilter>();
			mf.mesh = m;
			
			MeshRenderer mr = quad.AddComponent<MeshRenderer>();
			mr.material = vs.m_backgroundMaterial;

		}
		
		m_vistaContainer.SetActive(false);
		
	}

	public static float GetParTimeEstimate(MapZone mz, GameData gameData, List<Transform> blocks)
	{
		// Sums each block's recorded estimate, using 60 for blocks with no timing entry, adds 6, 4
		// or 2 by difficulty and rounds; e.g. 20.4 plus an unknown block on Easy is 86.4, returned
		// as 86.
		float estimateTime = 0;
		foreach (var b in blocks)
		{
			LevelBlock lb = b.GetComponent<LevelBlock>();
			LevelBlockTiming bt = gameData.m_blockTimings.GetLevelBlockTiming(lb.m_hashId);
			if (bt != null)
			{
				estimateTime += bt.estimate;
			}
			else
			{
				estimateTime += 60;	// arbitrary default
			}
		}

		// difficulty based bonus
		if (mz.difficulty == MapZoneDifficulty.Easy)
		{
			estimateTime += 6;
		}
		else if (mz.difficulty == MapZoneDifficulty.Normal)
		{
			estimateTime += 4;
		}
		else
		{
			estimateTime += 2;
		}

		estimateTime = Mathf.Round(estimateTime);
		return estimateTime;
	}
}
