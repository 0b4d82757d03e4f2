/*
 * Checks the performance profile, platform setting and build or dynamic flags when the object
 * wakes, and again on each enable when m_checkOnEnable is set. A failed check destroys the listed
 * objects. If the list is empty, it destroys the whole GameObject, or deactivates it when
 * m_disableInsteadOfDestroy is set. When every check passes and that option is on, the GameObject
 * is set active.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiFilter : JALTAVELMonoBehaviour {
    public List<Object> m_componentsToDestroy;
    public bool m_disableInsteadOfDestroy;
    public bool m_editor = false;
    public bool m_everyplayRequired = false;

    /// <summary>
    /// Each of these flags must be present, either as a build flag or as a dynamic flag on the game
    /// manager.
    /// </summary>
    public List<string> m_requireFlags; 
    /// <summary>
    /// The check fails if any of these flags is present, either as a build flag or as a dynamic
    /// flag.
    /// </summary>
    public List<string> m_destroyOnFlags; 
    public bool m_checkOnEnable = false;
    
    public bool m_performanceLowEnd = true;
    public bool m_performanceNormal = true;
    public bool m_performanceHiEnd = true;
    public bool m_iOS = true;
    public bool m_android = true;
    public bool m_standalone = true;

    public void OnEnable() {
        if (m_checkOnEnable) Check();
    }

    public void Awake () {
        Check();
    }

    void Check() {
        bool failed = false;
        // Each profile has its own allow switch, so only the switch for the active profile
        // matters.
        if (GameManager.performanceProfile == PerformanceProfile.LowEnd && !m_performanceLowEnd) failed = true;
        if (GameManager.performanceProfile == PerformanceProfile.Normal && !m_performanceNormal) failed = true;
        if (GameManager.performanceProfile == PerformanceProfile.HiEnd && !m_performanceHiEnd) failed = true;
        if (Application.platform != RuntimePlatform.Android && !m_android) failed = true;

        if (m_requireFlags != null)
            foreach (string flag in m_requireFlags)
            {
                if (!BuildConfig.HasFlag(flag) && !gameManager.HasDynamicFlag(flag) )
                {
                    failed = true;
                    break;
                }
            }

        if (m_destroyOnFlags != null)
            foreach (string flag in m_destroyOnFlags)
            {
                if (BuildConfig.HasFlag(flag) || gameManager.HasDynamicFlag(flag))
                {
                    failed = true;
                    break;
                }
            }

        if (failed)
        {
            // Null or already destroyed entries are skipped. Listed objects are always destroyed,
            // even when m_disableInsteadOfDestroy is set.
            foreach (Object myObject in m_componentsToDestroy) {
                if (!myObject) continue;
                Destroy( myObject );
            }

            // An empty list means the filter applies to its own GameObject.
            if (m_componentsToDestroy.Count == 0) {
                if (m_disableInsteadOfDestroy) gameObject.SetActive(false);
                else Destroy( gameObject );
            }
        }
        else if (m_disableInsteadOfDestroy) gameObject.SetActive(true);
    }
}
