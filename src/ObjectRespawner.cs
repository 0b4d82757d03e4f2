/*
 * Replays a pooled effect. Restart clears and re-emits the child particle emitters, restarts the
 * fades and killers, and, when a pool is set, schedules the instance to return to that pool after
 * m_timeToLive seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectRespawner : MonoBehaviour {

    public float m_timeToLive = 3f;
    
    protected List<ParticleEmitter> m_emitters;
    protected List<TintColorFade> m_tintColorFades;
    protected List<Killer> m_killers;
    protected float m_counter;

    protected ObjectPool m_collector;
    /// <summary>
    /// Set only while a return is pending, so each scheduled return reaches the pool once.
    /// </summary>
    protected bool toBeCollected;

    public ObjectPool collector {
        set {
            m_collector = value;
        }
    }

    /// <summary>
    /// Child components are cached here. A freshly instantiated object is restarted by the pool
    /// before Start runs, so on that first restart the lists are null and the null checks skip
    /// them.
    /// </summary>
    void Start() {
        m_emitters = new List<ParticleEmitter>(transform.GetComponentsInChildren<ParticleEmitter>());
        m_tintColorFades = new List<TintColorFade>(transform.GetComponentsInChildren<TintColorFade>());
        m_killers = new List<Killer>(transform.GetComponentsInChildren<Killer>());
    }

    IEnumerator DelayedCollect () {
        toBeCollected = true;
        yield return new WaitForSeconds(m_timeToLive);
        Collect();
    }

    /// <summary>
    /// Does nothing unless a return is pending. A manual call clears the flag, so the later timed
    /// call finds it false and does nothing.
    /// </summary>
    public void Collect () {
        if (toBeCollected) {
            toBeCollected = false;
            m_collector.Collect( gameObject );
        }
    }

    public void Restart () {

        if (m_emitters != null) {
            for (int i = 0; i < m_emitters.Count; i++) {
                ParticleEmitter pe = m_emitters[i];
                pe.ClearParticles();
                pe.Emit();
            }
        }

        if (m_tintColorFades != null) {
            for (int i = 0; i < m_tintColorFades.Count; i++) {
                TintColorFade t = m_tintColorFades[i];
                t.Restart();
            }
        }

        if (m_killers != null) {
            for (int i = 0; i < m_killers.Count; i++) {
                Killer t = m_killers[i];
                t.Restart();
            }
        }

        // Without a pool the object is never collected automatically.
        if (m_collector) StartCoroutine(DelayedCollect());
    }

    void Clear() {
        for (int i = 0; i < m_emitters.Count; i++) {
            ParticleEmitter pe = m_emitters[i];
            pe.ClearParticles();
        }
    }
}
