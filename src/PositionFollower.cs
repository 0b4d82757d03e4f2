/*
 * Each LateUpdate copies the target's position onto this object. Only z can differ: it follows, is
 * shifted by m_offsetPos.z, or is pinned to m_worldPos.z.
 */
using UnityEngine;

// Makes this GO follow another GO
public class PositionFollower : MonoBehaviour
{
	public enum CoordType
	{
		Follow,
		Offset,
		LockWorld,
	}
	
	public Transform m_target;
	
	public CoordType m_coordZ = CoordType.Follow;
		
	public Vector3 m_worldPos = new Vector3();
	public Vector3 m_offsetPos = new Vector3();
		
	void LateUpdate ()
	{
		if(!m_target)
			return;
	
		Vector3 targetPos = m_target.position;
		
		// x and y always follow the target; the x and y parts of m_offsetPos and m_worldPos are
		// never read.
		if(m_coordZ == CoordType.Offset)
		{
			targetPos.z += m_offsetPos.z;
		}
		else if(m_coordZ == CoordType.LockWorld)
		{
			targetPos.z = m_worldPos.z;
		}	
						
		// Update 3D pos
		transform.position = targetPos;
	}
}
