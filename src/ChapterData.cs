using UnityEngine;
using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class ChapterData
{
    public int number;
    public string name;
    public string m_mapBackgroundPrefabResource;
    public int tokens;
    public int generatorSeed;
    public string sceneName;
	public List<MapZone> mapZones = new List<MapZone>();
	public float parTime = 1200;
	
	public ChapterData()
	{

	}

    public MapZone GetMapZone(int x, int y, bool createIfNeeded = false)
    {
        for (int i = 0; i < mapZones.Count; i++)
        {
            MapZone mz = mapZones[i];
            if (mz.x == x && mz.y == y)
            {
                return mz;
            }
        }

        if (!createIfNeeded)
            return null;

        MapZone newMz = new MapZone();
        newMz.type = MapZoneType.None;
        newMz.x = x;
        newMz.y = y;
        newMz.seed = x + y * 15;
        mapZones.Add(newMz);
        return newMz;
    }

	public void GetDimensions (out int minX, out int minY, out int maxX, out int maxY)
	{
        minX = 100000;
        minY = 100000;
        maxX = 0;
        maxY = 0;
        for (int i = 0; i < mapZones.Count; i++)
        {
            MapZone mapZone = mapZones[i];
            if (mapZone.type == MapZoneType.None)
                continue;
            minX = Mathf.Min(minX, mapZone.x);
            minY = Mathf.Min(minY, mapZone.y);
            maxX = Mathf.Max(maxX, mapZone.x);
            maxY = Mathf.Max(maxY, mapZone.y);
        }

	}
	public List<string> GatherZoneIds ()
	{
		List<string> ret = new List<string>();

		for (int iZone = 0; iZone < mapZones.Count; iZone++)
		{
			MapZone mz = mapZones[iZone];
			if (string.IsNullOrEmpty(mz.zoneId))
				continue;
			if (mz.type == MapZoneType.None)
				continue;
			if (!ret.Contains(mz.zoneId))
			{
				ret.Add(mz.zoneId);
			}
		}
		return ret;
	}

    internal int GetZoneCount()
    {
        int retVal = 0;

        for (int iZone = 0; iZone < mapZones.Count; iZone++)
        {
            MapZone mz = mapZones[iZone];

            if (string.IsNullOrEmpty(mz.zoneId))
                continue;
            if (mz.type == MapZoneType.None)
                continue;
            ++retVal;
        }
        return retVal;
    }

    internal List<string> GetZoneIds()
    {
        List<string> retVal = new List<string>();

        for (int iZone = 0; iZone < mapZones.Count; iZone++)
        {
            MapZone mz = mapZones[iZone];
            if (string.IsNullOrEmpty(mz.zoneId))
                continue;
            if (mz.type == MapZoneType.None)
                continue;
            if (!retVal.Contains(mz.zoneId))
            {
                retVal.Add(mz.zoneId);
            }
        }
        return retVal;
    }
}
