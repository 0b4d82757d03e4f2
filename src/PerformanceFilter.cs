/*
 * On Awake, either destroys the listed objects or, if the list is empty, destroys the whole
 * GameObject. The XOR decides when: with m_retainOnlyInThisProfile false it acts when the current
 * profile equals m_performanceProfile, and with it true it acts when the profile differs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerformanceFilter : JALTAVELMonoBehaviour {
    public List<Object> m_componentsToDestroy;
    public PerformanceProfile m_performanceProfile;
    public bool m_retainOnlyInThisProfile;

    public void Awake () {
        if ((GameManager.performanceProfile == m_performanceProfile) ^ m_retainOnlyInThisProfile) {
            foreach (Object myObject in m_componentsToDestroy) {
                if (!myObject) continue;
                Destroy( myObject );
            }

            if (m_componentsToDestroy.Count == 0) {
                Destroy( gameObject );
            }
        }
    }
}
