/*
 * Moves the camera toward the player each frame, leading its motion and zooming out as its speed
 * rises. FixedUpdate samples the target's position and velocity into a cache. LateUpdate smooths
 * those velocities and eases the camera toward the point GetTargetPos builds from the cache, a
 * scripted override and an optional CameraArea. Awake creates a child AudioListener that follows
 * the same target. Restart, which Start calls, must run before the camera moves, and Stop freezes
 * it in place.
 */
using UnityEngine;

public class FollowingCamera : JALTAVELMonoBehaviour
{
	private Transform target;

	/// <summary>
	/// GetTargetPos extrapolates from the last sampled position, velocity and time, so the time
	/// must always change together with the position.
	/// </summary>
	private Vector3 m_cachedTargetPos;
	private Vector3 m_cachedTargetVelocity;
	private float m_cachedTargetTime;
	
	public Vector2 m_velocityPredictionAmount = new Vector2(5, 1);
	public Vector2 m_maxPredictionOffset = new Vector2(5, 2);
	
	public float m_defaultZoom = 5;
	public float m_velocityToZoomAmount = 5;
	public float m_maxZoomAmount = 15;

	float m_integratedVelocityForZoom = 0;
	Vector3 m_integratedVelocityForPrediction = Vector3.zero;
		
	/// <summary>
	/// A zero vector is read as no position override.
	/// </summary>
	Vector3 m_targetOverride = Vector3.zero;
	Transform m_targetOverrideObject = null;
	
	public float m_integrationSpeedXY = 3;
	public float m_integrationSpeedZoom = 1.5f;
	float m_integrationSpeedOverride = 0;

	CameraArea m_cameraArea = null;
		
	public CameraArea cameraArea
	{
		get {return m_cameraArea;}
		set { m_cameraArea = value;}
	}

	public Vector3 targetOverride
	{
		set { 
			m_targetOverride = value; 	
			// Clearing the override re-seeds the cache from the target, so extrapolation resumes
			// from its current position with zero elapsed time.
			if(m_targetOverride == Vector3.zero && target)
			{
				m_cachedTargetPos = target.position;
				if(target.rigidbody)
					m_cachedTargetVelocity = target.rigidbody.velocity;
				m_cachedTargetTime = Time.time;
			}
		}
	}
	
	public Transform targetOverrideObject
	{
		set {
			m_targetOverrideObject = value;	
			if(m_targetOverrideObject == null && target)
			{
				m_cachedTargetPos = target.position;
				if(target.rigidbody)
					m_cachedTargetVelocity = target.rigidbody.velocity;
				m_cachedTargetTime = Time.time;
			}
		}
	}
	
	public float integrationSpeedOverride
	{
		set { m_integrationSpeedOverride = value; }
	}
	
	bool m_running = false;
	PositionFollower m_listenerPositionFollower = null;

	// Use this for initialization
	public void Start ()
	{	
		Restart();		
	}
	
	public void Awake ()
	{
		GameObject go = new GameObject("AudioListener");
		go.AddComponent<AudioListener>();
		go.transform.parent = this.transform;
		
		m_listenerPositionFollower = go.AddComponent<PositionFollower>();
		// The listener follows the target in x and y but stays at world z = -8.
		m_listenerPositionFollower.m_worldPos = new Vector3(0, 0, -8);
		m_listenerPositionFollower.m_coordZ = PositionFollower.CoordType.LockWorld;
	}

	public void Restart ()
	{
		EnsureTarget();	
		
		m_running = true;
		
		m_targetOverride = Vector3.zero;
		m_targetOverrideObject = null;
	}
	
	void Update ()
	{
		EnsureTarget();
	
	}
	
	Vector3 GetTargetPos()
	{
		float defaultZoom = m_defaultZoom;
		float maxZoom = m_maxZoomAmount;
		if(m_cameraArea)
		{
			if(m_cameraArea.m_zoom > 0)
				defaultZoom = m_cameraArea.m_zoom;					
			if(m_cameraArea.m_maxZoom > 0)
				maxZoom = m_cameraArea.m_maxZoom;
		}
		// Zoom grows with smoothed speed and is capped: a default of 5, a speed of 2 and a factor
		// of 5 give 15, which the default cap of 15 allows.
		float zoomAmount = defaultZoom + m_integratedVelocityForZoom * m_velocityToZoomAmount;
		zoomAmount = Mathf.Min(zoomAmount, maxZoom);
		
		Vector3 predictedOffset = new Vector3(
					m_integratedVelocityForPrediction.x * m_velocityPredictionAmount.x, 
					m_integratedVelocityForPrediction.y * m_velocityPredictionAmount.y,
					0);
		// The lead is halved while moving left, before clamping: a velocity x of 2 with an amount
		// of 5 gives 10, which is clamped to 5.
		if(m_integratedVelocityForPrediction.x < 0)
			predictedOffset *= 0.5f;
	
		predictedOffset.x = Mathf.Clamp(predictedOffset.x, -m_maxPredictionOffset.x, m_maxPredictionOffset.x);
		predictedOffset.y = Mathf.Clamp(predictedOffset.y, -m_maxPredictionOffset.y, m_maxPredictionOffset.y);
		
		EnsureTarget();
		
		Vector3 newPos = Vector3.zero;

		// Support overriding camera pos (scripted camera)
		if(m_targetOverrideObject != null)
		{
			newPos = m_targetOverrideObject.position;
		}
		else if(m_targetOverride != Vector3.zero)
		{
			newPos = m_targetOverride;
		}
		else if(target)
		{
			// Extrapolate based on cached velocity (in case it's driven by script)
			newPos = m_cachedTargetPos + (Time.time - m_cachedTargetTime) * m_cachedTargetVelocity;
		}
		
		// A clamped offset of 5 at zoom 10 gives a lead of 5 × 10 × 0.02 = 1 unit. z is set to the
		// negative zoom.
		newPos += predictedOffset * zoomAmount * 0.02f; // Offset more at higher zooms to avoid sickness (moving at high velocities while zoomed in)
		newPos.z = -zoomAmount;
		return newPos;
	}
	
	void FixedUpdate()
	{
		if(target)
		{	
			Vector3 newPos = target.position;
			
			// Try getting reliable velocity if possible (not available when moving via script)
			Rigidbody rigidBody = target.rigidbody;
			if(rigidBody == null || rigidBody.isKinematic)
			{
				// Get rigidbody-less velocity from the position delta
				float sampleTime = Time.time - m_cachedTargetTime;
				Vector3 delta = newPos - m_cachedTargetPos;
				// A position-delta velocity is accepted only for samples between 1/120 s and 1 s
				// and jumps shorter than 20 units (sqrMagnitude 400); otherwise the previous
				// velocity is kept.
				if(sampleTime < 1.0f && sampleTime > 1.0f/120.0f && delta.sqrMagnitude < 400.0f)
				{
					// Update velocity, don't take into account large discrepancies (usually respawns or teleports)
					m_cachedTargetVelocity = delta / sampleTime;
				}
			}
			else
			{
				m_cachedTargetVelocity = target.rigidbody.velocity;
			}
						
			// Update cached position
			m_cachedTargetPos = newPos;
			m_cachedTargetTime = Time.time;
		}	
	}
	
	void LateUpdate()
	{
		UpdateCamera();		
	}
	
	// Update is called once per frame
	void UpdateCamera ()
	{
		// Stop clears m_running and Restart sets it again; FixedUpdate keeps sampling the target
		// in the meantime.
		if(!m_running)
			return;
			
		if(target == null)
			return;

		Vector3 currentPos = transform.position;
		
		Vector3 newPos = GetTargetPos();
		if(m_cameraArea)
			newPos = m_cameraArea.constrainCamera(newPos);		
		
		// This is exponential easing: at speed 3 and 50 fps, each frame covers 6% of the remaining
		// distance.
		Vector3 xyzTransition = Vector3.Lerp(currentPos, newPos, Time.deltaTime * GetIntegrationSpeed());
		
		// Z (zoom) is in log space, and should move in the same manner as focus
		float logCurrentZ = Mathf.Log10(-currentPos.z) * 3.32193f;
		float logNewZ = Mathf.Log10(-newPos.z) * 3.32193f;
		float zLerp = Mathf.Lerp(logCurrentZ, logNewZ, Time.deltaTime * m_integrationSpeedZoom);
		
		// Inverse log
		xyzTransition.z = -Mathf.Pow(2, zLerp);
		
		// Set transition
		transform.position = xyzTransition;
		
		// Update predictive velocity
		m_integratedVelocityForPrediction = Vector3.Lerp(m_integratedVelocityForPrediction, m_cachedTargetVelocity, Time.deltaTime * 1);
		m_integratedVelocityForZoom = Mathf.Lerp(m_integratedVelocityForZoom, m_cachedTargetVelocity.magnitude, Time.deltaTime * 1);
	}
	
	float GetIntegrationSpeed()
	{
		if(m_integrationSpeedOverride != 0)
			return m_integrationSpeedOverride;
		
		return m_integrationSpeedXY;
	}
	
	void EnsureTarget()
	{
		// The first target found is kept. Otherwise this searches for a Player-tagged object
		// carrying a Character component and points the listener at it.
		if(target != null)
			return;
			
		GameObject goTarget = GameObject.FindGameObjectWithTag("Player");
		if(goTarget)
		{
			Character pe = goTarget.GetComponent<Character>();
			if(pe)
			{
				target = pe.transform;
				
				// Update listener
				m_listenerPositionFollower.m_target = target;
			}
		}
	}
	
	public void SetTarget(Transform t)
	{
		// Ignored when a target is already set, so this only fills an empty target.
		if(t == null || target != null)
			return;
				
		target = t;
		
		// Update listener
		m_listenerPositionFollower.m_target = target;		
	}

	public void ResetPrediction()
	{
		m_integratedVelocityForPrediction = Vector3.zero;
	}
	
	public void Snap()
	{
		ResetPrediction();
		
		// Jumps straight to the goal without easing, after clearing the velocity lead.
		Vector3 newPos = GetTargetPos();
		if(m_cameraArea)
			newPos = m_cameraArea.constrainCamera(newPos);		
		
		transform.position = newPos;	
	}
	
	public void Stop()
	{
		m_running = false;
	}
}
