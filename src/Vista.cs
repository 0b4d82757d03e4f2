/*
 * Defines serialisable settings for layered background scenery: a background material, shared
 * block prefabs, and each layer's material, depth, spacing, scale, wrap options and block
 * overrides.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VistaLayer
{
	public Material material;
	public float depth = 10.0f;
	public float separation = 15.0f;
	public float separationMax = 30.0f;
	public float scale = 1.0f;
	
	public bool omitFirstBlock;
	public bool noVerticalWrap;
	
	public List <Transform> blockOverrides;
}

public class VistaSettings : ScriptableObject {
	public Material m_backgroundMaterial;
	public List <Transform> m_blocks = new List<Transform>();
	public List <VistaLayer> m_layers = new List<VistaLayer>();
}
