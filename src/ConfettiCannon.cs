/*
 * Fires pooled burst and blast effects once, when a Player-tagged collider enters, and parents
 * them to the temporary container. It then switches their particle emitters off on a schedule,
 * which stops emission while leaving the particles already emitted.
 */
using UnityEngine;
using System.Collections;

public class ConfettiCannon : JALTAVELMonoBehaviour {

	public Transform m_effectBlast;
	protected ObjectPool m_poolBlast;
	public Transform m_effectBurst;
	protected ObjectPool m_poolBurst;
	public float m_timeToLive=1.0f;
	public Transform m_source;

	protected bool m_triggered = false;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			// m_triggered is never reset here, so each cannon instance fires only once.
			if (!m_triggered)
			{
				m_triggered = true;
				StartCoroutine(Spawn());
			}
		}
	}

	private void Awake()
	{
		m_poolBlast = ObjectPool.GetPool(m_effectBlast);
		if (m_poolBlast)
			m_poolBlast.EnsureSpawnedInstances();
		
		m_poolBurst = ObjectPool.GetPool(m_effectBurst);
		if (m_poolBurst)
			m_poolBurst.EnsureSpawnedInstances();
	}

	private IEnumerator Spawn()
	{
		Transform container = temporaryContainer;
		
		Transform effBurst = null;
		if (m_poolBurst)
		{
			effBurst =  m_poolBurst.InstantiatePooled(m_source.position, Quaternion.identity);
			effBurst.parent = container;
		}

		Transform effBlast = null;
		if (m_effectBlast)
		{
			effBlast =  m_poolBlast.InstantiatePooled(m_source.position, Quaternion.identity); 
			effBlast.parent = container;
		}
		
		// The blast emits for a single frame before its emitters are switched off, while the burst
		// keeps emitting for m_timeToLive seconds longer.
		yield return null;
		
		if (effBlast)
		{
			ParticleEmitter[] emits = effBlast.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter pe in emits )
			{
				pe.emit = false;
			}
		}
		
		yield return new WaitForSeconds(m_timeToLive);

		if (effBurst != null )
		{
			ParticleEmitter[] emits = effBurst.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter pe in emits )
			{
				pe.emit = false;
			}
		}
	}

}
