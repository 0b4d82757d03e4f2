/*
 * Reports the player to the gameManager on every physics step it stays inside this trigger, and in
 * the editor draws the knockback area.
 */
using UnityEngine;
  
public class Hazard : JALTAVELMonoBehaviour
{
	public DamageType m_damageType;
	public float m_knockbackAmount;
	public Vector3 m_knockbackCenter;

	public float m_scaleY = 1;
	
	public void OnTriggerStay(Collider other)
	{
		if(other.gameObject.tag == "Player")
			gameManager.NotifyCharacterInHazard(other.gameObject.GetComponent<Character>(), this);
	}
	
	void OnDrawGizmos()
	{
		if(m_knockbackAmount > 0)
		{
			Vector3 wPos = transform.TransformPoint(m_knockbackCenter);
			// The box edge equals m_knockbackAmount, the height is scaled by m_scaleY, and the box
			// is centred on m_knockbackCenter in local space.
			Gizmos.DrawWireCube(wPos, new Vector3(
				m_knockbackAmount, 
				m_knockbackAmount * m_scaleY, 
				m_knockbackAmount));
				
			Gizmos.DrawCube(wPos, Vector3.one * 0.1f);
		}
	}
}
