/*
 * Holds two alpha levels and two modifier values; it has no behaviour of its own.
 */
using UnityEngine;

public class Shield : MonoBehaviour {

	public float m_lowAlpha 	= 0.1f;
	public float m_highAlpha	= 1.0f;
	public float m_modifierRim 	= 1.0f;
	public float m_modifierSphere = 0.5f;
}
