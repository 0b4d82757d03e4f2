/*
 * When a live Character that is not teleporting enters, the following camera switches to
 * m_cameraArea and may snap.
 */
using UnityEngine;

public class CameraSnap : JALTAVELMonoBehaviour
{
	public bool m_snapCamera;
	public CameraArea m_cameraArea;

	public void OnTriggerEnter(Collider other)
	{
		Character c = other.GetComponent<Character>();

		if (c && !c.isDead && !c.considerTeleporting) {
			var fc = followingCamera;

			fc.cameraArea = m_cameraArea;

			if (m_snapCamera) {
				fc.Snap();
			}
		}
	}
}
