/*
 * Scales a legacy ParticleEmitter's particle sizes and random velocity from stored original
 * values, in the editor as well as at runtime. It rechecks every frame and writes only when the
 * effective scale changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSystemScaler : MonoBehaviour
{
	public Transform takeScaleFrom;
	public float scale = 1;
	protected float lastScale = 1;
	
	public float originalMinSize = 0;
	public float originalMaxSize = 0;
	public Vector3 originalRandomVelocity = new Vector3();
	
	protected bool initialized = false;
	
	void OnEnable()
	{
		Init();
		ApplyScale();
	}
	
	void OnDisable()
	{
		// Forces the emitter lookup to run again on the next enable.
		initialized = false;
	}
		
	// Use this for initialization
	void Start ()
	{	
		
	}
	
	void Init()
	{
		if(!initialized)
		{
			m_particleEmitter = GetComponent<ParticleEmitter>();
		
			initialized = true;
		}
	}
	
	protected ParticleEmitter m_particleEmitter;
		
	void Update ()
	{
		ApplyScale();
	}
	
	public void ApplyScale()
	{		
		Init();
		
		float scale_final =  scale;
				
		if(takeScaleFrom)
		{
			// The effective scale is the source's x scale times scale: an original max size of 2,
			// an x scale of 2 and a scale of 1.5 give a max size of 6.
			scale_final =  takeScaleFrom.localScale.x * scale;
		}
		
		if(scale_final != lastScale)
		{
			if(m_particleEmitter)
			{
				m_particleEmitter.minSize = originalMinSize * scale_final;
				m_particleEmitter.maxSize = originalMaxSize * scale_final;		
				m_particleEmitter.rndVelocity = originalRandomVelocity * scale_final;
			}		

			lastScale = scale_final;
		}
	}
}
