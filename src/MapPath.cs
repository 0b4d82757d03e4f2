/*
 * One route between two zones: its ends, zone list, path cost and end-zone cost.
 */
using System.Collections.Generic;

public class MapPath
{
    public MapZone start = null;
    public MapZone end = null;
    public float pathLen = 0.0f;
    public float endLen = 0.0f;
    public List<MapZone> path = null;
}
