/*
 * Base for teleportable scene objects: the default Teleport sets position, rotation and rigidbody
 * velocity, and the default isDead is false.
 */
using UnityEngine;

public class BaseObject : JALTAVELMonoBehaviour
{
	public Vector3 lastRigidbodyVelocity {
		get { return m_lastRigidbodyVelocity; }
	}
	
	virtual public void BeginTeleport()
	{
	}	
	virtual public void Teleport(Vector3 newPos, Quaternion newRot, Vector3 newVel) {
		transform.position = newPos;
		transform.rotation = newRot;
		rigidbody.velocity = newVel;
	}

	virtual public bool isDead  {
		get { return false; }
	}

	protected Vector3 m_lastRigidbodyVelocity;
}
