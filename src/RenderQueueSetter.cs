/*
 * Applies m_renderQueue to this renderer's material instance on start and whenever the component
 * is enabled.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour
{
	public int m_renderQueue = 1000;
		
	// Use this for initialization
	void Start ()
	{
		renderer.material.renderQueue = m_renderQueue;
	}
	
	void OnEnable()
	{
		renderer.material.renderQueue = m_renderQueue;
	}
}
