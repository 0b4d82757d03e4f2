/*
 * Post-generation filter that keeps one of m_objects, activating it and destroying the rest.
 * Without m_filterId the pick is uniform. With an id, pick counts are shared through a static map
 * by every filter using that id. Each candidate is weighted 1/3^count, so objects picked often
 * become rarer. ResetCounters clears those counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomFilter : PostGeneratorProcessor {
    
    /// <summary>
    /// The filter only runs in the pass whose staticProb flag matches this value.
    /// </summary>
    public bool m_staticProbability;
    public string m_filterId = string.Empty;

    /// <summary>
    /// Keyed by filter id. Each list holds one pick count per object index, and is sized by the
    /// first filter that uses the id.
    /// </summary>
    protected static Dictionary<string, List<int>> m_filterCounters = new Dictionary<string, List<int>>();
    protected static Dictionary<string, RandomFilter> m_filterCounterObjects = new Dictionary<string, RandomFilter>();

    public Transform[] m_objects;

    public static void ResetCounters () {
        m_filterCounters.Clear();
    }

    public override void ApplyFilter (bool staticProb) {
        base.ApplyFilter(staticProb);

        if (staticProb != m_staticProbability) return;

        if (m_objects == null) return;
        if (m_objects.Length == 0) {
            Debug.LogError( "RandomFilter with no objects!", this );
            return;
        }
        
        int selected = 0;
        if (string.IsNullOrEmpty(m_filterId)) {
            selected = SimpleRandom.Range(0, m_objects.Length);
        }
        else {
            List<int> counters;
            if (!m_filterCounters.TryGetValue(m_filterId, out counters) ) {
                m_filterCounterObjects[m_filterId] = this;
            
                counters = new List<int>(m_objects.Length);
                for (int i = 0; i < m_objects.Length; i++) {
                    counters.Add(0);
                }

                m_filterCounters[m_filterId] = counters;
            }

            if (counters == null) {
                Debug.LogError("no counts!");
                Debug.DebugBreak();
            }

            // Filters sharing an id must list the same number of objects.
            if (counters.Count != m_objects.Length) {
                Debug.LogError("count mismatch! " + counters.Count + " vs " + m_objects.Length, this );
                Debug.DebugBreak();
            }

            // Single-pass weighted pick. Index i replaces the current choice when value times the
            // running total is below its weight, so for a uniform value each index wins in
            // proportion to its weight. Example: counts 0 and 1 give weights 1 and 1/3, so index 1
            // wins with chance (1/3)/(4/3), which is 1/4.
            float cap = 0f;
            selected = 0; 
            for (int i = 0; i < m_objects.Length; i++) {
                float prob = 1f / Mathf.Pow(3f, counters[i]);
                cap += prob;
                if (i == 0 || SimpleRandom.value * cap < prob) {
                    selected = i;
                }
            }
            // Raising the count divides this object's weight by 3 the next time any filter with
            // this id runs.
            counters[selected]++;
        }

        // Null entries are skipped. Every non-selected object is destroyed, not just hidden.
        for (int i = 0; i < m_objects.Length; i++) {
            Transform obj = m_objects[i];

            if (!obj) continue;

            if (i == selected)
                obj.gameObject.SetActive(true);
            else
                GameObject.Destroy(obj.gameObject);
        }
    }

    public void EnsureProperSettings () {
    }
}
