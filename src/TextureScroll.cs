/*
 * Scrolls the texture offsets of this renderer's material over time, wraps them into the 0–1
 * range, and writes them to each property in m_parameters. Start sets optional random starting
 * offsets and records the initial texture scales. Update advances the offsets and, with
 * m_scaleWithMesh set, multiplies the recorded scales by the object's lossy scale. TurnOn and
 * TurnOff resume or pause the advance.
 */
using UnityEngine;
using System;

[AddComponentMenu("Scripts/Graphics/TextureScroll")] 
public class TextureScroll : MonoBehaviour 
{
		public float 		m_scrollSpeedU 		      = 0.5f;
		public float 		m_scrollSpeedV 		      = 0.5f;
		public bool  		m_scrollU                     = true;
		public bool  		m_scrollV                     = false;
		public bool  		m_randomizeUStart             = false;
		public bool  		m_randomizeVStart             = false;

		protected float 		m_startU                  = 0;
		protected float 		m_startV                  = 0;
		
		public string[]		m_parameters                  = {"_MainTex", "_BumpMap"};

		protected float 		m_currentV                = 0;
		protected float 		m_currentU                = 0;
		
		private bool            m_IsOn                    = true;

		public bool 		m_scaleWithMesh               = false;
		public string[] 	m_texturesToScale	          = {"_MainTex"};		
		protected Vector2[]		m_materialScale           = null;

		protected void Start () 
		{
				if (m_randomizeUStart)
				{
						m_startU = UnityEngine.Random.value;
				}
				if (m_randomizeVStart)
				{
						m_startV = UnityEngine.Random.value;
				}
				
				// A random start applies only to an axis that scrolls.
				m_currentU += m_scrollU ? m_startU : 0;
				m_currentV += m_scrollV ? m_startV : 0;

				// The array is sized before the renderer checks so Update can index it. Its
				// entries stay zero when there is no renderer or material.
				m_materialScale = new Vector2[m_texturesToScale.Length];
				Renderer renderer = this.renderer;
				if(!renderer)
					return;
				Material material = renderer.material;
				if(!material)
					return;
				for(int i = 0; i < m_texturesToScale.Length; i++)
				{
						m_materialScale[i] = material.GetTextureScale(m_texturesToScale[i]);
				}
		}
		
		public void TurnOn()
		{
			m_IsOn = true;
		}

		public void TurnOff()
		{
			m_IsOn = false;
		}

		protected void Update () 
		{
			if (m_IsOn)
			{
				m_currentU += m_scrollU ? (Time.deltaTime * m_scrollSpeedU) : 0;
				m_currentV += m_scrollV ? (Time.deltaTime * m_scrollSpeedV) : 0;

					// Each frame wraps by at most one step: 0.98 plus 0.05 becomes 1.03, then
					// 0.03.
					if (m_currentU > 1)
					{
							m_currentU--;
					}
					if (m_currentV > 1)
					{
							m_currentV--;
					}
					if (m_currentU < 0)
					{
							m_currentU++;
					}
					if (m_currentV < 0)
					{
							m_currentV++;
					}
					
					Renderer renderer = this.renderer;
					// Missing or invisible renderers skip the material writes but the offset still
					// advances, so scrolling continues smoothly once visible.
					if (renderer == null || !renderer.isVisible)
						return;
									
					for (int i = 0; i < m_parameters.Length; ++i)
					{
							// Reading renderer.material gives this renderer its own material copy,
							// so shared materials are not changed.
							renderer.material.SetTextureOffset (m_parameters[i], new Vector2 (m_currentU, m_currentV));
					}
					if (m_scaleWithMesh)
					{
							for(int i = 0; i < m_texturesToScale.Length; i++)
							{
									// A recorded scale of (2, 1) on an object with a lossy scale
									// of (3, 0.5) becomes (6, 0.5).
									renderer.material.SetTextureScale(m_texturesToScale[i], new Vector2 (
											m_materialScale[i].x * transform.lossyScale.x, 
											m_materialScale[i].y * transform.lossyScale.y));
							}
					}
			}
	}
}
