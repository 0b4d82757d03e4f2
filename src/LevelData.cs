/*
 * Holds a level's soundtrack clips and camera prefab, and indexes the ZoneDataContainer of each
 * child ZoneData by its id. Awake always rebuilds the index. GetZoneById builds it lazily if it is
 * missing, and on a miss rebuilds it once from the current children before giving up.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData : JALTAVELMonoBehaviour {
    public string m_defaultZone;

    public AudioClip m_soundtrack;
    public AudioClip m_soundtrackNormal;
    public AudioClip m_soundtrackHard;

    public AudioClip m_soundtrackBoost;
    public AudioClip m_soundtrackBoostNormal;
    public AudioClip m_soundtrackBoostHard;

    public AudioClip m_soundtrackWin; 
    public AudioClip m_soundtrackLose; 

    public Transform m_cameraPrefab;

    protected Dictionary<string, ZoneDataContainer> m_zones;

    public bool testOverride;

    public void Awake() {
        EnsureCachedZones(true);
    }

    void EnsureCachedZones(bool force) {
        if (m_zones != null && !force) return;
        m_zones = new Dictionary<string, ZoneDataContainer>();

        ZoneData[] arr = transform.GetComponentsInChildren<ZoneData>();
        foreach (ZoneData zoneData in arr) {
            // Zones with a null or empty id can't be looked up. When two children share an id, the
            // later one in child order overwrites the earlier.
            if (string.IsNullOrEmpty(zoneData.data.m_id)) continue;
            m_zones[zoneData.data.m_id] = zoneData.data;
        }
    }
    
    public void Start () {
            GameManager gm = GameManager.GetInstance();
    }

    public ZoneDataContainer GetZoneById(string id) {
        EnsureCachedZones(false);

        ZoneDataContainer result;
        if (m_zones.TryGetValue(id, out result)) return result;

        // A miss may mean zones were added after the last build, so rescan once. If the id is
        // still absent, result stays null.
        EnsureCachedZones(true);
        m_zones.TryGetValue(id, out result);
        return result;
    }
}
