/*
 * Plays a flipbook animation by stepping a material's texture offset across a grid of tiles at
 * m_framesPerSecond. Start sets every listed texture to one-tile scale and records the scales of
 * m_texturesToScale. Update counts m_time in frames, wraps or ends the cycle, and derives the tile
 * offset from it.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Graphics/AnimatedTextureUV")]
public class AnimatedTextureUV : MonoBehaviour
{
	public int m_uvAnimationTileX = 8;
	public int m_uvAnimationTileY = 8;
	public float m_framesPerSecond = 24.0f;

	public bool m_loop;
	public bool m_randomize;

	public string[] m_parameters = new string[] { "_MainTex", "_BumpMap" };

	public string[] m_texturesToScale = new string[] { "_MainTex" };
	public bool m_scaleWithMesh;

	/// <summary>
	/// Read in Start after the one-tile scale is applied, so a name in both lists records the tile
	/// size (0.125 for 8x8).
	/// </summary>
	protected Vector2[] m_materialScale;
	protected float m_time;

	protected void Start()
	{
		Vector2 offset = new Vector2(0, 0);
		Vector2 size = new Vector2(1.0f / m_uvAnimationTileX, 1.0f / m_uvAnimationTileY);
		for (int i = 0; i < m_parameters.Length; i++) {
			renderer.material.SetTextureOffset(m_parameters[i], offset);
			renderer.material.SetTextureScale(m_parameters[i], size);
		}
		if (m_randomize) {
			// Random.value lies in 0..1, so this shifts the start by at most one frame.
			m_time = UnityEngine.Random.value;
		}

		m_materialScale = new Vector2[m_texturesToScale.Length];
		for (int i = 0; i < m_texturesToScale.Length; i++) {
			m_materialScale[i] = renderer.material.GetTextureScale(m_texturesToScale[i]);
		}
	}

	protected void Update()
	{
		m_time += Time.deltaTime * m_framesPerSecond;

		// Subtracting one full cycle keeps the fractional part of the frame.
		if (m_loop && m_time >= m_uvAnimationTileX * m_uvAnimationTileY)
		{
			m_time -= m_uvAnimationTileX * m_uvAnimationTileY;
		}

		// Calculate index
		int index = (int)m_time;
		if (index >= m_uvAnimationTileX * m_uvAnimationTileY && !m_loop) {
			Destroy(gameObject);
			return;
		}
		
		index = index % (m_uvAnimationTileX * m_uvAnimationTileY);

		Vector2 size = new Vector2(1.0f / m_uvAnimationTileX, 1.0f / m_uvAnimationTileY);

		var offset1 = index % m_uvAnimationTileX;
		var offset2 = index / m_uvAnimationTileX;

		// Tiles run left to right, then top row first: for 8x8, index 10 gives column 2, row 1,
		// offset (0.25, 0.75).
		var offset = new Vector2(offset1 * size.x, 1.0f - size.y - offset2 * size.y);
		
		for (int i = 0; i < m_parameters.Length; i++)
		{
			// Set the appropriate texture offset and scale
			renderer.material.SetTextureOffset(m_parameters[i], offset);
			renderer.material.SetTextureScale(m_parameters[i], size);
		}

		if (m_scaleWithMesh)
		{
			for (int i = 0; i < m_texturesToScale.Length; i++) {
				// This overwrites the tile scale set above for any name in both lists.
				renderer.material.SetTextureScale(m_texturesToScale[i], new Vector2(m_materialScale[i].x * transform.lossyScale.x, m_materialScale[i].y * transform.lossyScale.y));
			}
		}
	}
}
