/*
 * Holds a grounded-time override, 0.2 by default, for other components to read.
 */
using UnityEngine;

public class MovingPlatform : JALTAVELMonoBehaviour {
    public float m_considerGroundedTimeOverride = 0.2f;
}
