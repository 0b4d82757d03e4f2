/*
 * Destroys its object when a Player hits it hard enough, after spawning an effect and a sound and
 * telling the Character what it broke.
 */
using System.Collections;
using UnityEngine;

public class Breakable : JALTAVELMonoBehaviour
{
	public float m_breakForce = 5.0f;
	public Transform m_breakEffect;
	public SoundObject m_breakSound;

	public void OnCollisionEnter(Collision collisionInfo)
	{
		// Only worry about players for now
		if (collisionInfo.collider.tag == "Player") {
			foreach (var contact in collisionInfo.contacts) {
				var p = contact.point;
				var n = contact.normal;
				// Only the speed along the contact normal counts: relative (3,4,0) with normal
				// (0,1,0) gives 4, below the default 5.
				var relVel = Vector3.Dot(collisionInfo.relativeVelocity, n) * n;
				Debug.DrawLine(p, p + relVel, Color.yellow, 2.0f);
				if (relVel.magnitude > m_breakForce) {
					Break();

					Character c = collisionInfo.collider.GetComponent<Character>();
					if (c) {
						c.NotifyJustBrokeSomething(this, c.rigidbody.velocity);
					}
					// Stops at the first qualifying contact so a collision breaks and notifies
					// once.
					break;
				}
			}
		}
	}

	public void Break()
	{
		PreDestroy();
		Destroy(gameObject);
	}

	IEnumerator DelayedBreakableDestroy()
	{
		PreDestroy();
		// The effect and sound happen now, while destruction waits one frame.
		yield return null;
		Destroy(gameObject);
	}

	private void PreDestroy()
	{
		// Instantiate effect
		if (m_breakEffect) {
			var c = Instantiate(m_breakEffect) as Transform;
			if (c) {
				c.transform.position = transform.position;
				c.transform.rotation = transform.rotation;
			}
		}
		if (m_breakSound) {
			AudioSource src = null;
			gameManager.PlayOneShot(m_breakSound, ref src, "Breakable", null);
		}
	}
}
