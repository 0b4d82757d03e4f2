/*
 * Places collectible crystals evenly along a cubic Bézier curve and tracks how many remain.
 * Generate measures the curve and spaces points at most density apart. It creates one crystal per
 * point through a pluggable instantiator, choosing the prefab by difficulty. In game, ApplyFilter
 * reruns this unless every difficulty resolves to the same types. Splines can be chained: each
 * child registers with its master in Start. The master's aggregate properties then sum over itself
 * and its children, while a child's properties defer to the master.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrystalSpline : PostGeneratorProcessor
{
	/// <summary>
	/// Receives the prefab, the spline and the point in the spline's local offset space. Generate
	/// overwrites the returned object's position and parent afterwards.
	/// </summary>
	public delegate Transform CrystalInstantiator(Transform prefab, CrystalSpline spline, Vector3 pos);

	public enum CrystalType
	{
		None = 0,
		SameAsEasy = 1,
		Crystal1 = 2,
		Crystal2 = 3,
		Crystal3 = 4,
		Crystal4 = 5,
		Crystal5_NOT_USED = 6
	}
	
	[HideInInspector]
	public Vector3 m_handle1;
	[HideInInspector]
	public Vector3 m_handle2;
	[HideInInspector]
	public Vector3 m_handle3;
	[HideInInspector]
	public Vector3 m_handle4;
	
	/// <summary>
	/// Upper bound on the spacing between neighbouring crystals along the curve, in the same units
	/// as the handles.
	/// </summary>
	public float density = 1f;
	
	public Transform m_crystalPrefab;
	public Transform m_crystalPrefab2;
	public Transform m_crystalPrefab3;
	public Transform m_crystalPrefab4;
	
	public bool m_ignoreMagnet;

	public CrystalType m_baseTypeEasy;
	public CrystalType m_baseTypeNormal = CrystalType.SameAsEasy;
	public CrystalType m_baseTypeHard = CrystalType.SameAsEasy;
	public CrystalType m_baseTypeTournament = CrystalType.SameAsEasy;
	public CrystalType m_endTypeEasy;
	public CrystalType m_endTypeNormal = CrystalType.SameAsEasy;
	public CrystalType m_endTypeHard = CrystalType.SameAsEasy;
	public CrystalType m_endTypeTournament = CrystalType.SameAsEasy;
	
	/// <summary>
	/// Per-spline counts: the current count and the count taken in Start. totalCount and origCount
	/// combine them across the chain.
	/// </summary>
	protected int m_count;
	protected int m_origCount;
	
	// only relevant for master splines AKA last spline
	public CrystalSpline m_masterSpline;
	/// <summary>
	/// Filled only on a master, by children calling AddChildSpline from their Start.
	/// </summary>
	protected List<CrystalSpline> m_childSplines;
	
	public void AddChildSpline (CrystalSpline child)
	{
		if(m_childSplines == null) m_childSplines = new List<CrystalSpline>();
		m_childSplines.Add(child);
	}
	
	public int count
	{
		get { return m_count; }
		set { m_count = value; }
	}
	
	/// <summary>
	/// Children register in their own Start, so this sum is only complete once every child's Start
	/// has run.
	/// </summary>
	public int totalCount
	{
		get { 
			if(m_masterSpline) return m_masterSpline.totalCount;
			int result = m_count;
			if(m_childSplines != null)
			{
				for (int i = 0; i < m_childSplines.Count; i ++)
				{
					result += m_childSplines[i].m_count;
				}
			}
			return result;
		}
	}
	
	public bool isCollected
	{
		get {
			if(m_masterSpline) return m_masterSpline.isCollected;
			if(m_count > 0) return false;
			if(m_childSplines != null)
			{
				for (int i = 0; i < m_childSplines.Count; i ++)
				{
					if(m_childSplines[i].m_count > 0) return false;
				}
			}
			return true;
		}
	}

	public int origCount {
		get {
			if(m_masterSpline) return m_masterSpline.origCount;
			int result = m_origCount;
			if(m_childSplines != null)
			{
				for (int i = 0; i < m_childSplines.Count; i ++)
				{
					result += m_childSplines[i].m_origCount;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// GetComponentsInChildren also counts a Crystal on this object itself, and by default skips
	/// inactive children.
	/// </summary>
	public void Start ()
	{
		var childs = GetComponentsInChildren<Crystal>();
		m_count = childs.Length;
		m_origCount = m_count;
		if(m_masterSpline) m_masterSpline.AddChildSpline(this);
	}
	
	public void OnDrawGizmos ()
	{
		int numSegments = 64;
		Vector3 offset = transform.position;
		for (int seg = 0; seg < numSegments; seg ++)
		{
			float start = (float)seg / numSegments;
			float end = (float)(seg+1) / numSegments;
			Vector3 startPos = eval(start) + offset;
			Vector3 endPos = eval(end) + offset;
			
			Gizmos.DrawLine(startPos, endPos);
		}
		
		Gizmos.DrawIcon (transform.position, "GizmoSpline.png");
		
		if(m_masterSpline)
		{
			Debug.DrawLine(transform.position, m_masterSpline.transform.position, Color.green);
		}
	}
	
	/// <summary>
	/// Cubic Bézier: t = 0 yields m_handle1, t = 1 yields m_handle4, and t = 0.5 yields (h1 + 3·h2
	/// + 3·h3 + h4) / 8.
	/// </summary>
	public Vector3 eval (float t)
	{
		float _1minust = 1.0f - t;
		return (_1minust * _1minust * _1minust * m_handle1)
			+ (3 * _1minust * _1minust * t * m_handle2)
				+ (3 * _1minust * t * t * m_handle3)
				+ (t * t * t * m_handle4);
	}

	/// <summary>
	/// None, SameAsEasy and Crystal5_NOT_USED map to no prefab, so Generate creates nothing at
	/// those points.
	/// </summary>
	private Transform TypeToPrefab (CrystalType type)
	{
		if(type == CrystalType.Crystal1) return m_crystalPrefab;
		if(type == CrystalType.Crystal2) return m_crystalPrefab2;
		if(type == CrystalType.Crystal3) return m_crystalPrefab3;
		if(type == CrystalType.Crystal4) return m_crystalPrefab4;
		return null;
	}

	/// <summary>
	/// Normal, Hard and Tournament fall back to the easy type when set to SameAsEasy. For example,
	/// Hard with Crystal3 returns m_crystalPrefab3, and Hard left at SameAsEasy returns the easy
	/// type's prefab. Any other difficulty falls through to the hard type.
	/// </summary>
	public Transform GetBasePrefab (MapZoneDifficulty diff)
	{
		if(diff == MapZoneDifficulty.Easy ||
		   (diff == MapZoneDifficulty.Normal && m_baseTypeNormal == CrystalType.SameAsEasy) ||
		   (diff == MapZoneDifficulty.Hard && m_baseTypeHard == CrystalType.SameAsEasy) ||
		   (diff == MapZoneDifficulty.Tournament && m_baseTypeTournament == CrystalType.SameAsEasy)
		   ) return TypeToPrefab(m_baseTypeEasy);
		
		if(diff == MapZoneDifficulty.Normal) return TypeToPrefab(m_baseTypeNormal);
		if(diff == MapZoneDifficulty.Tournament) return TypeToPrefab(m_baseTypeTournament);
		return TypeToPrefab(m_baseTypeHard);
	}
	
	public Transform GetEndPrefab (MapZoneDifficulty diff)
	{
		if(diff == MapZoneDifficulty.Easy ||
		   (diff == MapZoneDifficulty.Normal && m_endTypeNormal == CrystalType.SameAsEasy) ||
		   (diff == MapZoneDifficulty.Hard && m_endTypeHard == CrystalType.SameAsEasy) ||
		   (diff == MapZoneDifficulty.Tournament && m_endTypeTournament == CrystalType.SameAsEasy)
		   ) return TypeToPrefab(m_endTypeEasy);
		
		if(diff == MapZoneDifficulty.Normal) return TypeToPrefab(m_endTypeNormal);
		if(diff == MapZoneDifficulty.Tournament) return TypeToPrefab(m_endTypeTournament);
		return TypeToPrefab(m_endTypeHard);
	}
	
	private Transform IngameInstantiate (Transform prefab, CrystalSpline spline, Vector3 pos)
	{
		var res = (Instantiate(prefab, pos, Quaternion.identity) as Transform);
		
		if(spline)
		{
			Crystal crystal = res.GetComponent<Crystal>();
			crystal.m_ignoreMagnet = spline.m_ignoreMagnet;
		}
		
		return res;
	}
	
	/// <summary>
	/// Children are gathered first and destroyed afterwards, because destroying while indexing
	/// through them would shift the indices.
	/// </summary>
	public void Generate (MapZoneDifficulty diff, CrystalInstantiator instantiator)
	{
		var childs = new List<Transform>();
		for (int i = 0; i < transform.childCount; i ++)
		{
			childs.Add(transform.GetChild(i));
		}
		foreach (var child in childs)
		{
			DestroyImmediate(child.gameObject);
		}
		
		int smoothness = 128;
		
		float length = 0f;
		Vector3 prevPos = Vector3.zero;
		for (int i = 0; i <= smoothness; i ++)
		{
			float a = (float)i / smoothness;
			Vector3 p = eval (a);
			if(i >= 1)
			{
				length += Vector3.Distance(prevPos, p);
			}
			prevPos = p;
		}
		
		// Spacing is stretched to divide the length evenly. Length 10 with density 3 gives 4 gaps
		// of 2.5 and up to 5 crystals, one at each end.
		int numObjects = (int)Mathf.Ceil(length / density);
		int numObjects2 = numObjects+1;
		
		float distance = length / numObjects;
		prevPos = Vector3.zero;
		
		// Starting the remainder at a full spacing makes the first sample place a crystal at the
		// curve's start. There rem stays 1 and prevPos equals p.
		float remainder = distance;
		int c = 0;
		for (int i = 0; i <= smoothness; i ++)
		{
			float a = (float)i / smoothness;
			Vector3 p = eval (a);
			float newDist = 0;
			float oldRemainder = remainder;
			if(i >= 1)
			{
				newDist = Vector3.Distance(prevPos, p);
				remainder += newDist;
			}
			else prevPos = p;
			// A crystal is due once the distance walked since the last one reaches the spacing.
			// The final sample gets one unless the count limit was reached first.
			if(remainder >= distance || i == smoothness)
			{
				var basePrefab = (i == smoothness) ? GetEndPrefab (diff) : GetBasePrefab (diff);
				if(basePrefab != null)
				{
					float rem = 1f;
					// Finds where along the current chord the spacing was reached. With
					// oldRemainder 2.0, remainder 2.8 and distance 2.5, rem is 0.5 / 0.8 = 0.625
					// of the way from prevPos to p.
					if(remainder > oldRemainder && i < smoothness)
					{
						rem = (distance - oldRemainder) / (remainder - oldRemainder);
					}
					var newPos = Vector3.Lerp(prevPos, p, rem);
					var obj = instantiator.Invoke(basePrefab, this, newPos);
					var indexComp = obj.GetComponent<Crystal>();
					if(indexComp) indexComp.m_spline = this;
					// The local point becomes a world position by adding only the spline's
					// position, then the object is parented under the spline.
					obj.position = newPos + transform.position;
					obj.parent = transform;
				}
				
				// Points with no prefab still count toward the limit. The overshoot past the
				// spacing carries into the next gap.
				c ++;
				if(c >= numObjects2) break;
				remainder -= distance;
			}

			prevPos = p;
		}
	}

	public override void ApplyFilter (bool staticProb)
	{
		base.ApplyFilter (staticProb);
		
		// When the easy, normal, hard and tournament types all match for base and end, the crystals
		// already built are kept.
		if(m_baseTypeEasy == m_baseTypeNormal
		   && m_baseTypeEasy == m_baseTypeHard
		   && m_baseTypeEasy == m_baseTypeTournament
		   && m_endTypeEasy == m_endTypeNormal
		   && m_endTypeEasy == m_endTypeHard
		   && m_endTypeEasy == m_endTypeTournament) return;
		
		// SameAsEasy counts as differing from the easy type in the check above, so with the field
		// defaults the crystals are rebuilt for the current zone's difficulty.
		Generate(currentMapZone.difficulty, new CrystalInstantiator(IngameInstantiate));
	}

}
