/*
 * Holds a map hex's state in public fields, which Unity serializes and shows in the Inspector; it
 * defines no methods.
 */
using UnityEngine;
public class MapHex : MonoBehaviour {
    public Transform m_column;
    public Transform m_highlight;
    public int m_mapX;
    public int m_mapY;
    public float normalZ;
    public float hilightZ;
    public Material originalPlaneMat;
    public Vector3 m_highlightOrigPos;
    public MapZone m_mapZone;
    public float noiseZ;
}
