/*
 * Builds a ribbon mesh each LateUpdate from a list of sections, newest first. Sections expire from
 * the tail after m_time, and a new one is added once the object moves past m_minDistance. A jump
 * beyond m_maxDistance inserts two zero-width disconnected sections, so no ribbon spans the gap.
 * Points are converted to local space, and ClearTrail empties both mesh and list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))] 
[AddComponentMenu("Scripts/Graphics/CartoonTrail")]
public class CartoonTrail : JALTAVELMonoBehaviour
{
	public bool m_alwaysUp;

	public float m_height = 2.0f;
	public float m_time = 2.0f;
	public bool m_running = false;
	public bool m_alignToWorld = true;			
	public bool m_repeatTexture = true;
	public float m_minDistance = 0.1f;
	public float m_maxDistance = 1.0f;
	public float m_tileFactor = 0.2f;	
	public float m_fadeInTime = 0.1f;	
	public Vector3 m_velocity = Vector3.zero;
	public Color m_startColor = Color.white;
	public Color m_endColor = new Color(1, 1, 1, 0);
	
	protected class Section
	{ 
		public Vector3 m_point;
		public Vector3 m_upDir;
		public float m_time;	
		public float m_u;
		public bool m_disconnected;
	}
	
	/// <summary>
	/// Newest first, so ages grow toward the tail and expiry only checks the end.
	/// </summary>
	protected List<Section> m_sections = new List<Section>();
	protected float m_length;
	protected Vector3[] m_vertices;
	protected Color[] m_colors;
	protected Vector2[] m_uv;
	protected int[] m_triangles;

	protected void Start()
	{
		m_length = 0;
	}
	
	protected void LateUpdate()
	{
		// While invisible, no sections are added or expired and the mesh keeps its last state.
		if (!renderer.isVisible)
		{
			return;
		}

		Vector3 position = transform.position;
		float now = Time.time;

		while (m_sections.Count > 0 && now > m_sections[m_sections.Count - 1].m_time + m_time) {
			m_sections.RemoveAt(m_sections.Count - 1);
		}

		if (m_running)
		{			
			if (m_sections.Count == 0 || (m_sections[0].m_point - position).sqrMagnitude > m_minDistance * m_minDistance) {
				if (m_sections.Count > 0) {
					// With min 0.1 and max 1, a 0.5 step adds one section, and a 2-unit jump adds
					// two zero-width ones plus the regular one.
					if ((m_sections[0].m_point - position).sqrMagnitude > m_maxDistance * m_maxDistance) {
						Section item2 = new Section();
						item2.m_disconnected = true;
						if (m_sections.Count > 0) {
							item2.m_point = m_sections[0].m_point;
						}
						m_sections.Insert(0, item2);
						
						item2 = new Section();
						item2.m_disconnected = true;
						item2.m_point = position;
						m_sections.Insert(0, item2);
					}
				}
				
				Section item = new Section();
				item.m_point = position;
				if (m_alwaysUp) {
					item.m_upDir = Vector3.up;
				}
				else {
					item.m_upDir = transform.TransformDirection(Vector3.up);
				}
				item.m_time = now;
				
				if (m_sections.Count > 0) {
					// With U = distance times m_tileFactor, 5 units at 0.2 gives U 1, so the
					// texture repeats every 5 units.
					m_length += Vector3.Distance(m_sections[0].m_point, position);
					item.m_u = m_length * m_tileFactor;
				}
				else {
					item.m_u = 0.0f;
				}
				m_sections.Insert(0, item);
			}
		}
		
		MeshFilter mf = GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		// Clearing before the early return leaves an empty mesh when fewer than two sections
		// remain.
		mesh.Clear();
		
		if (m_sections.Count < 2) {
			return;
		}

		if (m_vertices == null || m_vertices.Length != m_sections.Count * 2) {
			m_vertices = new Vector3[m_sections.Count * 2];
		}
		if (m_colors == null || m_colors.Length != m_sections.Count * 2) {
			m_colors = new Color[m_sections.Count * 2];
		}
		if (m_uv == null || m_uv.Length != m_sections.Count * 2) {
			m_uv = new Vector2[m_sections.Count * 2];
		}
		
		Matrix4x4 wltm = transform.worldToLocalMatrix;
		for (int i = 0; i < m_sections.Count; ++i) {
			Section section = m_sections[i];
			// Stored points drift by m_velocity on every visible frame.
			section.m_point += m_velocity * Time.deltaTime;
			
			Vector3 side = section.m_upDir;
			if (i > 0) {
				Section lastSection = m_sections[i - 1];
				Vector3 dir = section.m_point - lastSection.m_point;
				Vector3 fwd = m_alignToWorld ? Vector3.forward : transform.TransformDirection(Vector3.forward);
				// Width runs across both the segment and the forward axis. The first section uses
				// its stored up direction instead.
				side = Vector3.Cross(dir.normalized, fwd).normalized;
				if (side.z < 0) {
					side = -side;
				}
			}
			
			Vector3 halfWidth = side * m_height * 0.5f;

			if (section.m_disconnected) {
				halfWidth = Vector3.zero;
			}
			
			m_vertices[i * 2 + 0] = wltm.MultiplyPoint(section.m_point - halfWidth);
			m_vertices[i * 2 + 1] = wltm.MultiplyPoint(section.m_point + halfWidth);
			
			if (!m_repeatTexture) {
				// Here U is the age fraction: a section 1 s old with m_time 2 gets U 0.5.
				section.m_u = Mathf.Clamp01((Time.time - section.m_time) / m_time);
			}
			
			m_uv[i * 2 + 0] = new Vector2(section.m_u, 0);
			m_uv[i * 2 + 1] = new Vector2(section.m_u, 1);
			
			float timePercent = Mathf.Clamp01((Time.time - section.m_time) / m_time);
			
			Color color = Color.Lerp(m_startColor, m_endColor, timePercent);
			
			// m_fadeInTime is a fraction of the lifetime: 0.1 with m_time 2 ramps alpha up from
			// zero over the first 0.2 s.
			if (timePercent < m_fadeInTime) {
				color.a *= timePercent / m_fadeInTime;
			}

			
			m_colors[i * 2 + 0] = color;
			m_colors[i * 2 + 1] = color;			
		}
		
		// Each adjacent pair of sections forms a quad of two triangles: 3 sections give 12
		// indices. The pattern depends only on the count, so it is rebuilt only when the count
		// changes.
		int count = (m_sections.Count - 1) * 2 * 3;
		if (m_triangles == null || m_triangles.Length != count) {
			m_triangles = new int[count];
			for (int tri=0; tri<count / 6; ++tri) {
				m_triangles[tri * 6 + 0] = tri * 2 + 0;
				m_triangles[tri * 6 + 1] = tri * 2 + 1;
				m_triangles[tri * 6 + 2] = tri * 2 + 2;
				
				m_triangles[tri * 6 + 3] = tri * 2 + 2;
				m_triangles[tri * 6 + 4] = tri * 2 + 1;
				m_triangles[tri * 6 + 5] = tri * 2 + 3;
			}
		}
		
		// Vertices are assigned before triangles so that every index refers to an existing vertex
		// when the triangles are set.
		mesh.vertices = m_vertices;
		mesh.colors = m_colors;
		mesh.uv = m_uv;
		mesh.triangles = m_triangles;
	}

	public void ClearTrail()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		mesh.Clear();
		
		m_sections.Clear();
	}
}
