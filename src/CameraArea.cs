/*
 * Defines an XY rectangle from two corners relative to the object's position. constrainCamera
 * clamps a position into it and leaves z unchanged. The corners may be given in any order.
 */
using UnityEngine;

// Attach to objects that define the limits of the camera
public class CameraArea : JALTAVELMonoBehaviour
{
	public bool m_activeOnStartup;
	public Vector3 m_corner1 = new Vector3(-1, -1, 0);
	public Vector3 m_corner2 = new Vector3(1, 1, 0);
	public float m_zoom = 5;
	public float m_maxZoom = 17;
	
	public Vector3 constrainCamera(Vector3 pos) {
		Vector3 parentPos = transform.position;
		// With the default corners and the object at (10,0,0), x is clamped to 9..11.
		float minx = Mathf.Min(m_corner1.x, m_corner2.x) + parentPos.x;
		float maxx = Mathf.Max(m_corner1.x, m_corner2.x) + parentPos.x;
		float miny = Mathf.Min(m_corner1.y, m_corner2.y) + parentPos.y;
		float maxy = Mathf.Max(m_corner1.y, m_corner2.y) + parentPos.y;

		pos.x = Mathf.Clamp(pos.x, minx, maxx);
		pos.y = Mathf.Clamp(pos.y, miny, maxy);

		return pos;
	}

	public void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Vector3 center = (m_corner1 + m_corner2) * 0.5f;
		Vector3 size = m_corner1 - m_corner2;
		size.x = Mathf.Abs(size.x);
		size.y = Mathf.Abs(size.y);
		size.z = 0;
		// Depth is zeroed so the gizmo draws as a flat rectangle.
		Gizmos.DrawWireCube(transform.position + center, size);
	}
}
