/*
 * A Collectible with an extra speed value hidden from the inspector.
 */
using UnityEngine;

public class KeyCollectible : Collectible
{
	[HideInInspector]
	public float m_speed = 0.0f;
}
