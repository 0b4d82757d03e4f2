/*
 * Each LateUpdate advances the offset by velocity and places the object at the followed
 * transform's x plus offset x, at the y recorded by Restart plus offset y, and at z 0. Until
 * Restart runs, the base y is zero.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Graphics/ModelRotator")]
public class ModelMover : JALTAVELMonoBehaviour {
        protected float m_currentTime = 0f;
        public Transform m_follow;
        public Vector3 m_followOffset = Vector3.zero;
        public Vector3 m_velocity = Vector3.up;
	
        protected Vector3 m_orig;

	public void Restart () {
		m_orig = transform.position;
	}

	protected void LateUpdate() {
		m_followOffset += m_velocity * Time.deltaTime;
		Vector3 pos = new Vector3(m_follow.transform.position.x + m_followOffset.x
				, m_orig.y + m_followOffset.y
				, 0.0f);
		transform.position = pos;
	}
}
