/*
 * Spins the transform by accumulating per-axis rotation speeds, in degrees per second, into
 * m_quat. It can start at random angles and re-randomize every m_randomizeTime seconds. It removes
 * itself when the current performance profile is below the configured minimum.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Graphics/ModelRotator")]
public class ModelRotator : JALTAVELMonoBehaviour {

	public float m_speedX = 8f;
	public float m_speedY = 8f;
	public float m_speedZ = 8f;
	public bool m_axelX = false;
	public bool m_axelY = false;
	public bool m_axelZ = false;
	public bool m_randomizeXStart = false;
	public bool m_randomizeYStart = false;
	public bool m_randomizeZStart = false;
	public float m_randomizeTime = 0;

	protected Quaternion m_quat = Quaternion.identity;

	protected float m_currentTime = 0f;
	public PerformanceProfile m_minimumPerformanceProfile;

	protected void Randomize() {
		float x = m_randomizeXStart ? UnityEngine.Random.value * 360.0f : 0.0f;
		float y = m_randomizeYStart ? UnityEngine.Random.value * 360.0f : 0.0f;
		float z = m_randomizeZStart ? UnityEngine.Random.value * 360.0f : 0.0f;
		m_quat = Quaternion.Euler(x, y, z);
	}

	protected void Start() {
		if (GameManager.performanceProfile < m_minimumPerformanceProfile) {
			GameObject.Destroy(this);
			return;
		}

		m_currentTime = m_randomizeTime;
		Randomize();
	}
	
	protected void LateUpdate() {
		float dt = Time.deltaTime;
		// Multiplying on the right applies each frame's step about the object's own local axes.
		m_quat = m_quat * Quaternion.Euler(dt * m_speedX, dt * m_speedY, dt * m_speedZ);
		
		// A zero or negative m_randomizeTime turns re-randomizing off. Example: with 2, the timer
		// counts down from 2 and, once below 0, adds 2 back, so any overshoot carries into the
		// next period.
		if (m_randomizeTime > 0f) {
			m_currentTime -= Time.deltaTime;
			if (m_currentTime < 0f) {
				m_currentTime += m_randomizeTime;
				Randomize();
			}
		}
		
		
		// m_quat keeps advancing while the object is hidden; only the write to the transform is
		// skipped, so the object jumps to the current angle when it becomes visible again.
		if (!renderer || renderer.isVisible) {
			transform.localRotation = m_quat;
		}
	}
}
