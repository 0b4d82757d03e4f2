/*
 * Recycles instances of a prefab. GetPool keeps one persistent pool object per prefab in a static
 * map. InstantiatePooled reuses inactive instances from the end of the list, or creates new ones.
 * Collect deactivates an instance and returns it to the list. Every instance must carry an
 * ObjectRespawner, which InstantiatePooled wires back to the pool and restarts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {

    /// <summary>
    /// Target number of instances created up front by EnsureSpawnedInstances.
    /// </summary>
    protected int m_bufferSize = 15;
    public Transform m_prefab;

    /// <summary>
    /// Counts every instance created, including those handed out directly.
    /// </summary>
    protected int m_actualInstantiations;
    
    protected List<Transform> m_pool = new List<Transform>();
    
    static protected Dictionary<Transform, ObjectPool> objectPools = new Dictionary<Transform, ObjectPool>();

    /// <summary>
    /// Prewarms up to m_bufferSize instances. Each is created far away on the z axis and collected
    /// at once, so it starts inactive in the list.
    /// </summary>
    public void EnsureSpawnedInstances() {
        while (m_actualInstantiations < m_bufferSize)
        {
            Transform tr = Instantiate(m_prefab, Vector3.forward * -1000f, Quaternion.identity) as Transform;
            tr.parent = transform;
            DontDestroyOnLoad(tr.gameObject);
            Collect(tr.gameObject);
            m_actualInstantiations++;
        }
    }

    public Transform InstantiatePooled(Vector3 pos, Quaternion rot)
    {
        Transform ret = null;
        while (m_pool.Count > 0)
        {
            ret = m_pool[m_pool.Count-1];
            m_pool.RemoveAt(m_pool.Count - 1);

            // Entries destroyed elsewhere compare equal to null and are dropped.
            if (ret == null) continue;
            
            ret.position = pos;
            ret.rotation = rot;
            ret.gameObject.SetActive(true);
            ObjectRespawner r = ret.GetComponent<ObjectRespawner>();
            r.collector = this;
            r.Restart();
            return ret;
        }
        
        // Example: the first call on an empty pool raises the count from 0 to 1, so
        // EnsureSpawnedInstances adds 14 pooled instances, and a 15th is created and returned
        // below. Once the count has reached 15, an empty pool only creates the returned instance.
        m_actualInstantiations++;
        EnsureSpawnedInstances();
        
        ret = Instantiate(m_prefab, pos, rot) as Transform;
        ret.parent = transform;

        ObjectRespawner r2 = ret.GetComponent<ObjectRespawner>();
        r2.collector = this;
        r2.Restart();

        DontDestroyOnLoad(ret.gameObject);

        return ret;
    }

    /// <summary>
    /// Reparenting keeps pooled objects under the persistent pool object, so they survive scene
    /// loads with it.
    /// </summary>
    public void Collect (GameObject go) {
        if (!go) return;
        go.SetActive(false);
        Transform my = go.transform;
        m_pool.Add(my);
        if (my.parent != transform) {
            my.parent = transform;
        }
    }

    /// <summary>
    /// Returns null for a null prefab. Otherwise it creates the pool for this prefab on first
    /// request.
    /// </summary>
    public static ObjectPool GetPool (Transform prefab) {
        if (prefab == null) return null;

        ObjectPool p = null;
        if (!objectPools.TryGetValue(prefab, out p)) {
            GameObject myGo = new GameObject("ObjectPool");
            DontDestroyOnLoad(myGo);
            p = myGo.AddComponent<ObjectPool>();
            p.m_prefab = prefab;
            objectPools[prefab] = p;
        }
        return p;
    }
}
