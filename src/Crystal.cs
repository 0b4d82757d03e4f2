/*
 * Collectible crystal. CrystalSpline fills in its owning spline when it generates it, and copies
 * the spline's magnet opt-out onto it.
 */
using UnityEngine;

public class Crystal : Collectible
{
	public enum Type
	{
		Gem,
		Diamond
	}

	public int m_value;

	[HideInInspector]
	public float m_speed;
	public bool m_ignoreMagnet;
	public bool m_risingPitch = true;
	
	public Type m_type = Type.Gem;
	
	public CrystalSpline m_spline;
}
