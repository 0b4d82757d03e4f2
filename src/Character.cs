/*
 * Runs a side-scrolling player character with a single button. Awake builds the child mesh,
 * shield, foot effects, beam and laser line renderers and animation layers, and Start clones the
 * body materials so they can be tinted. Each frame, Update refreshes grounding, animation blends,
 * the crystal magnet and effects. FixedUpdate steers the rigidbody velocity and rotation in one of
 * three modes: swinging on a spring joint, stuck to a sticky surface, or running under physics.
 * LateUpdate draws the beam and laser and drives tint, spine bend and shield alpha.
 * Action_SingleButton turns button reports into gravity flips, swings, trampoline bounces and
 * jumps, while the collision callbacks write the shared grounding timestamps, ground normal, hit
 * flags and breakable list that those steps read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Character : BaseObject 
{
	public enum CharacterType
	{
		Player,
		Enemy
	}


	// DEBUG
	private float m_lastTimeButtonWasDown = -100000.0f;
	/// <summary>
	/// Together with the field above, this starts far in the past, so the reverse-gravity check in
	/// Action_SingleButton cannot pass until real up and down reports have arrived after the
	/// trigger was acquired.
	/// </summary>
	private float m_lastTimeButtonWasUp = -100000.0f;
	//-----

	public Material m_beamMaterial = null;
	public Material m_aimingLaserMaterial = null;
	protected Transform m_Mesh = null;
	protected CapsuleCollider m_capsule = null;
	public Transform m_MeshPrefab = null;
	public Transform m_shieldPrefab = null;
	protected Shield m_shieldInstance = null;
	protected float m_shieldAlpha = 0.0f;
	protected Material[] m_shieldAlphaMats = null;
	/// <summary>
	/// Looked up under m_Mesh in Awake. If the lookup fails, an error is logged and LateUpdate
	/// skips the spine bend because m_boneSpine stays null.
	/// </summary>
	public string m_boneSpineName = "Skeleton_Skeleton_Joint_R 1";
	protected Transform m_boneSpine = null;
	protected SkinnedMeshRenderer m_skinnedMeshRenderer = null;
	/// <summary>
	/// LateUpdate eases the spine toward one of these three angles: the turbo angle during a
	/// boost-platform boost, the boosted angle during a crystal boost, and the normal angle
	/// otherwise, including any time the character is swinging or stuck.
	/// </summary>
	public float m_boneSpineAngleNormal = 22.0f;
	public float m_boneSpineAngleBoosted = -5.0f;
	public float m_boneSpineAngleBoostedTurbo = -27.0f;
	protected float m_currentSpineAngle = 0.0f;
	public Transform m_ragdollTestPrefab = null;
	public float m_startSpeed;
	public float m_targetSpeed;
	public float m_acceleration;
	public float m_deceleration;
	public float m_accelerationBoostPlatform;
	public float m_distanceToTarget = 1.0f;
	public float m_velocityToRunAnimMultiplier = 0.1f;
	/// <summary>
	/// Together with m_swingRangeLowThreshold this gives TryGSwing hysteresis: a target joins
	/// m_swingTargetsNear within 12 units and only leaves it beyond 16, so a target hovering near
	/// 12 does not flicker in and out.
	/// </summary>
	public float m_swingRange = 12f;
	public float m_swingRangeLowThreshold = 16f;
	public float m_jumpVelocity = 14f;
	[HideInInspector]
	public float m_jumpVelocityRampStart = 2f;
	/// <summary>
	/// Upper limit for holding a jump. When m_jumpVelocityCurve has keys, PerformJump replaces it
	/// with the time of the curve's last key. For the first m_jumpBoostDurationMin seconds the
	/// curve is applied even if the button has been released.
	/// </summary>
	public float m_jumpBoostDuration = 0.5f;
	public float m_jumpBoostDurationMin = 0.1f;
	[HideInInspector]
	public float m_jumpBoostDurationRamp = 0.03f;
	public float m_maxSwingVelocity = 20f;
	/// <summary>
	/// Sampled by PerformJump at seconds since the jump and multiplied by m_jumpVelocity, so the
	/// curve values scale the jump speed rather than being speeds.
	/// </summary>
	public AnimationCurve m_jumpVelocityCurve;
	public ParticleEmitter m_effectSmoke = null;
	protected Transform m_effectSmokePlacement = null;
	public Transform m_effectFoot = null;
	protected Transform m_effectFootLeft = null;
	protected Transform m_effectFootRight = null;
	protected Material m_effectFootMaterial = null;
	public string m_effectFootBoneLeft = "Skeleton_Skeleton_Joint_R_L 2";
	public string m_effectFootBoneRight = "Skeleton_Skeleton_Joint_R_R 2";
	public Transform m_effectGemMagnetPrefab = null;
	protected Transform m_effectGemMagnet = null;
	public Transform m_effectQuickBoostPrefab = null;
	protected Transform m_effectQuickBoost = null;
	protected ParticleEmitter m_effectQuickBoostEmitter = null;
	protected float m_footAlpha = 0.0f;
	public CartoonTrail m_effectSmokeTrail1 = null;
	public CartoonTrail m_effectSmokeTrail2 = null;
	public Transform m_effectNormalCollision = null;
	public Transform m_effectHardCollision = null;
	public Transform m_effectSpeedBoost = null;
	public Transform m_effectSpeedBoostPrefab = null;
	public float m_speedBoostInterval;
	protected float m_timeLastInstantiatedSpeedBoost = 0.0f;
	/// <summary>
	/// Used as a Mathf.Sin argument in radians, so 360 per second is about 57 full oscillations a
	/// second of the spawn offset along the character's up axis.
	/// </summary>
	public float m_speedBoostEffectFrequency = 360.0f;
	public float m_speedBoostEffectAmplitude = 0.5f;

	protected AnimationState m_animClipRun = null;
	protected AnimationState m_animClipJump = null;
	protected AnimationState m_animClipIdle = null;
	protected AnimationState m_animClipSwing = null;
	protected AnimationState m_animClipBoostFail = null;
	protected float m_animWeightRunning = 1.0f;
	protected float m_animWeightJump = 0.0f;
	protected float m_animWeightSwing = 0.0f;
	/// <summary>
	/// Update uses this to detect the first airborne frame, so the jump clip restarts only once per
	/// takeoff.
	/// </summary>
	protected bool m_wasGroundedLastFrame = false;
	protected bool m_dead = false;
	/// <summary>
	/// Hysteresis set owned by TryGSwing. Targets stay here while within m_swingRangeLowThreshold,
	/// and their distance is scaled down when ranking.
	/// </summary>
	protected List<SwingTarget> m_swingTargetsNear = new List<SwingTarget>();
	/// <summary>
	/// Crystals already captured by the magnet. They keep being pulled every frame even after the
	/// magnet turns off. Entries leave only when the crystal is destroyed or Teleport clears the
	/// list.
	/// </summary>
	protected List<Crystal> m_crystalsInMagnet = new List<Crystal>();
	protected Vector3 m_lastRigidbodyVelocityBreakable = Vector3.zero;
	/// <summary>
	/// Breakable colliders touched from below, filled by OnCollisionStay and pruned by
	/// OnCollisionExit. A ground jump breaks all of them and empties the list.
	/// </summary>
	protected List<Collider> m_breakableSurfaces = new List<Collider>();
	
	public CharacterType m_type = CharacterType.Player;

	bool dragStarted = false;
	Vector3 dragStartPos;


	
	float m_lastTimeGrounded = 0.0f;
	float m_lastTimeStickToSurface = 0.0f;
	float m_lastTimeMoved = 0.0f;
	float m_lastTimeCollided = 0.0f;
	float m_lastTimeCollidedFromSides = 0.0f;
	float m_lastTimeExitedTeleport = 0.0f;
	/// <summary>
	/// Resolved once at class load with LayerMask.NameToLayer, which returns -1 for an unknown
	/// layer name. These are layer indices, so any mask built from them needs 1 &lt;&lt; index.
	/// </summary>
	static int stickyLayer = LayerMask.NameToLayer("StickySurface");
	static int breakableLayer = LayerMask.NameToLayer("Breakable");
	static int groundLayer = LayerMask.NameToLayer("Default");
	/// <summary>
	/// Grace window for considerGrounded. A MovingPlatform under the feet can replace it with its
	/// own override.
	/// </summary>
	public float m_considerGroundedTime = 0.1f;
	/// <summary>
	/// Non-null while stuck. FixedUpdate then drives position from the surface's transform, and the
	/// rigidbody is kinematic.
	/// </summary>
	Collider m_stickToSurface = null;
	Transform m_stickySurfaceTransform = null;
	/// <summary>
	/// Offsets and rotations are stored in the sticky surface's local space, so a moving or
	/// rotating surface carries the character. FixedUpdate eases the current values toward the
	/// targets captured in OnCollisionStay.
	/// </summary>
	Vector3 m_stickySurfaceOffset;
	Vector3 m_stickySurfaceOffsetTarget;
	Quaternion m_stickySurfaceRotation;
	Quaternion m_stickySurfaceRotationTarget;
	/// <summary>
	/// Horizontal speed saved while airborne. On landing, OnCollisionStay keeps whichever x is
	/// larger in the direction of travel, so a landing impact does not shave speed.
	/// </summary>
	protected Vector3 m_lastInAirRigidbodyVelocity = Vector3.zero;
	public SoundObject m_soundDamage;
	public SoundObject m_soundDeath;
	public SoundObject m_soundHappy;
	public SoundObject m_soundDanger;
	protected float m_lastTimeTookDamage = 0.0f;
	/// <summary>
	/// Which kind of hit came last. It selects the damage cooldown in GiveDamage and the tint and
	/// shield fade in LateUpdate.
	/// </summary>
	protected HitpointTarget m_lastHitpointTarget = HitpointTarget.Default;

	/// <summary>
	/// Per-instance clones of the body materials, made in Start. LateUpdate writes _TintColor on
	/// every entry each frame.
	/// </summary>
	protected List<Material> m_materialsBody = null;

	public Color hilightHP = new Color(1.0f, 0.5f, 0.5f);
	public Color hilightShield = new Color(0.5f, 0.5f, 1.0f);
	public Color hilightShield2 = new Color(0.5f, 0.5f, 1.0f);

	/// <summary>
	/// Together with m_isBeingTeleported this feeds considerTeleporting, which suppresses jumps,
	/// trampolines, collisions and smoke around a teleport.
	/// </summary>
	int m_frameTeleported = 0;
	bool m_isBeingTeleported = false;
	/// <summary>
	/// Stamped on every up report. PerformJump accepts a press only if an up report came less than
	/// 0.2 s earlier.
	/// </summary>
	float m_lastTimeJumpNotPressed = 0.0f;
	float m_lastTimeJumped = 0.0f;
	float m_lastTimeFallThroughBreakable = 0.0f;
	/// <summary>
	/// Set from floor contacts. m_groundForward is Cross(normal, forward): a flat floor normal
	/// (0,1,0) gives (1,0,0), and a slope normal (0.6,0.8,0) gives (0.8,-0.6,0), which is downhill
	/// to the right.
	/// </summary>
	Vector3 m_groundNormal = Vector3.zero;
	Vector3 m_groundForward = Vector3.zero;
	/// <summary>
	/// Point velocity of a kinematic rigidbody being stood on. FixedUpdate uses its y to follow
	/// descending platforms.
	/// </summary>
	Vector3 m_groundVelocity = Vector3.zero;
	
	SwingTarget m_swingTarget = null;
	/// <summary>
	/// Cleared by a jump, trampoline or gravity flip and set again by an up report. This stops one
	/// held press from triggering two actions.
	/// </summary>
	bool m_buttonReleasedAfterJump = true;
	/// <summary>
	/// Latches true on any down report and stays true until something clears it through the
	/// buttonClicked setter.
	/// </summary>
	bool m_buttonClicked = false;
	bool m_buttonDown = false;
	LineRenderer m_beamRenderer = null;
	LineRenderer m_aimingLaserRenderer = null;
	GameObject m_aimTarget = null;
	CartoonTrail m_trailRenderer = null;
	AnimatedTextureUV m_uvAnimation = null;
	float m_uvAnimSpeed = 0.0f;
	float m_stepCounter = 0.0f;
	float m_currentSpeed = 0.0f;
	private bool m_hitFromSides = false;
	private bool m_hitFromCeiling = false;
	
	/// <summary>
	/// Velocity to reassert once in LateUpdate after a teleport. A zero vector means nothing is
	/// pending.
	/// </summary>
	Vector3 m_overrideLateRigidbodyVelocity = Vector3.zero;

	public float m_lastTimeUsedBattery;

	/// <summary>
	/// True only when neither swinging nor stuck. This is the precondition for FixedUpdate's
	/// running velocity control.
	/// </summary>
	private bool shouldMove
	{
		get { return m_swingTarget == null && m_stickToSurface == null; }
	}

	public float lastTimeStickToSurface
	{
		get { return m_lastTimeStickToSurface; }
	}

	public override bool isDead
	{
		get { return m_dead; }
	}

	public float lastTimeCollided
	{
		get { return m_lastTimeCollided; }
	}

	public float lastTimeCollidedFromSides
	{
		get { return m_lastTimeCollidedFromSides; }
	}

	/// <summary>
	/// True from BeginTeleport until Teleport, and for three frames after it. For example, a
	/// teleport on frame 100 keeps this true through frame 103.
	/// </summary>
	public bool considerTeleporting
	{
		get { return m_isBeingTeleported	// Are we about to teleport
						|| (Time.frameCount - m_frameTeleported <= 3); }	// Did we just teleport
	}

	public bool buttonClicked
	{
		get { return m_buttonClicked; }
		set { m_buttonClicked = value; }
	}

	public float lastTimeButtonWasDown
	{
		get { return m_lastTimeButtonWasDown; }
	}

	public float lastTimeButtonWasUp
	{
		get { return m_lastTimeButtonWasUp; }
	}


	/// <summary>
	/// Compares seconds since the last grounding stamp against the window. With 0.1, a stamp at
	/// t=5.00 still counts at 5.09 but not at 5.10. The timestamp can be pushed into the future by
	/// NotifyJustBrokeSomething, which keeps this true a little longer.
	/// </summary>
	public bool considerGrounded
	{
		get
		{
			float considerGroundedTime = m_considerGroundedTime;
			if (m_groundedPlatform)
				considerGroundedTime = m_groundedPlatform.m_considerGroundedTimeOverride;

			return (Time.time - m_lastTimeGrounded) < considerGroundedTime;
		}
	}

	/// <summary>
	/// Reads hitpoints straight from the session, which GiveDamage and RechargeHitpoints write.
	/// </summary>
	public int hitpoints
	{
		get { return gameSession.m_hitpoints; }
	}



	protected MovingPlatform m_groundedPlatform = null;
	protected Transform m_transform = null;
	protected Quaternion m_rotationBase;
	protected Quaternion m_rotationGravity;

	// Trampoline-------------------------------
	protected Trampoline m_currentTrampoline = null;
	protected float m_timeAcquiredTrampoline = 0.0f;
	protected float m_timeClearedTrampoline = 0.0f;
	protected float m_timePerformedTrampolineSmallJump = 0.0f;
	public Trampoline trampoline
	{
		get { return m_currentTrampoline; }
	}

	/// <summary>
	/// Passing null does not drop the trampoline at once. It only stamps the clear time, and
	/// PerformTrampoline forgets the trampoline once m_considerGroundedTime has passed since then.
	/// The value -1 marks "not cleared" because PerformTrampoline checks for a positive clear time.
	/// </summary>
	public void SetTrampoline(Trampoline tramp)
	{
		if (tramp == null)
		{
			m_timeClearedTrampoline = Time.time;
		}
		else
		{
			m_currentTrampoline = tramp;
			m_timeAcquiredTrampoline = Time.time;
			m_timeClearedTrampoline = -1.0f;
			m_timePerformedTrampolineSmallJump = 0.0f;
		}
	}
	//------------------------------


	// Reverse gravity-------------------------------
	protected ReverseGravityTrigger m_currentReverseGravityTrigger = null;
	protected float m_timeAcquiredReverseGravityTrigger = 0.0f;
	protected float m_timeClearedReverseGravityTrigger = 0.0f;
	public bool m_godMode = false;
	public ReverseGravityTrigger reverseGravityTrigger
	{
		get { return m_currentReverseGravityTrigger; }
	}

	/// <summary>
	/// Same pattern as SetTrampoline. Action_SingleButton accepts a trigger while it is still held,
	/// or for 0.05 s after it was cleared.
	/// </summary>
	public void SetReverseGravityTrigger(ReverseGravityTrigger tramp)
	{
		if (tramp == null)
		{
			m_timeClearedReverseGravityTrigger = Time.time;
		}
		else
		{
			m_currentReverseGravityTrigger = tramp;
			m_timeAcquiredReverseGravityTrigger = Time.time;
			m_timeClearedReverseGravityTrigger = -1.0f;
		}
	}
	//------------------------------

	// Boost platform-------------------------------
	protected float m_timeAcquiredBoostPlatform = 0.0f;
	protected float m_timePerformedBoostPlatformBoost = 0.0f;
	protected float m_boostPlatformDuration = 0.0f;
	/// <summary>
	/// Only arms a boost while a crystal boost is running and no turbo is active. Update then
	/// performs it within 0.5 s. In every other case the game manager is told the platform failed.
	/// </summary>
	public void SetBoostPlatform(float duration)
	{
		if (gameManager.isCrystalBoostActive && !isTurboBoostActive)
		{
			m_timeAcquiredBoostPlatform = Time.time;
			m_timePerformedBoostPlatformBoost = 0.0f;
			m_boostPlatformDuration = duration;
		}
		else
		{
			gameManager.NotifyBoostPlatformFailed();
		}
	}

	/// <summary>
	/// A performed stamp of zero means no boost has happened since the last reset. Otherwise the
	/// boost lasts m_boostPlatformDuration seconds from that stamp.
	/// </summary>
	public bool isTurboBoostActive
	{
		get { return (m_timePerformedBoostPlatformBoost != 0.0f)
						&& ((Time.time - m_timePerformedBoostPlatformBoost) < m_boostPlatformDuration); }
	}
	//------------------------------

	//===================================================
	
	void Awake()
	{
		// Builds every child object and caches every reference that later methods use without null
		// checks, such as the capsule, the jump and run clips, and the line renderers.
		m_transform = transform;

		// Create the mesh as a child of the transform
		m_Mesh = GameObject.Instantiate(m_MeshPrefab) as Transform;
		m_Mesh.parent = m_transform;

		// The shield has two materials, the sphere and its "Plane" rim. Reading renderer.material
		// gives per-instance materials, so LateUpdate's alpha changes affect only this shield.
		Transform shieldInstance = GameObject.Instantiate(m_shieldPrefab) as Transform;
		shieldInstance.parent = m_transform;
		shieldInstance.localPosition = Vector3.zero;
		m_shieldInstance = shieldInstance.GetComponent<Shield>();
		m_shieldAlpha = 0.0f;
		m_shieldAlphaMats = new Material[2];
		m_shieldAlphaMats[0] = shieldInstance.renderer.material;
		m_shieldAlphaMats[1] = shieldInstance.Find("Plane").renderer.material;


		// Adjust the position of the mesh to fit the capsule
		m_capsule = GetComponent<CapsuleCollider>();
		// Drops the mesh by half the capsule height so its origin sits at the capsule's base. For
		// example, a height of 2 places the mesh 1 unit below the centre.
		m_Mesh.localPosition = Vector3.up * m_capsule.height * -0.5f;

		m_boneSpine = m_Mesh.Find(m_boneSpineName);
		m_skinnedMeshRenderer = m_Mesh.GetComponentInChildren<SkinnedMeshRenderer>();
		if (!m_boneSpine)
		{
			Debug.LogError("No spine bone found with name '" + m_boneSpineName + "'");
		}


		// Each foot glow is parented to a named bone and pushed 0.12 back along the bone's local
		// z. If a bone is missing, the parent stays null and an error is logged.
		m_effectFootLeft = GameObject.Instantiate(m_effectFoot) as Transform;
		m_effectFootLeft.parent = m_Mesh.Find(m_effectFootBoneLeft);
		m_effectFootLeft.localPosition = new Vector3(0.0f, 0.0f, -0.12f);
		if (!m_effectFootLeft.parent)
		{
			Debug.LogError("No left foot bone found with name '" + m_effectFootBoneLeft + "'");
		}

		m_effectFootRight = GameObject.Instantiate(m_effectFoot) as Transform;
		m_effectFootRight.parent = m_Mesh.Find(m_effectFootBoneRight);
		m_effectFootRight.localPosition = new Vector3(0.0f, 0.0f, -0.12f);
		if (!m_effectFootRight.parent)
		{
			Debug.LogError("No right foot bone found with name '" + m_effectFootBoneRight + "'");
		}

		// Beam renderer
		GameObject beamTemp = new GameObject("BeamRenderer");
		// LateUpdate stretches this two-point line from the character to the current swing target.
		beamTemp.transform.parent = m_transform;
		m_beamRenderer = beamTemp.AddComponent<LineRenderer>();
		m_beamRenderer.SetVertexCount(2);
		m_beamRenderer.SetWidth(1.1f, 1.1f);
		m_beamRenderer.SetColors(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.2f));
		m_beamRenderer.material = m_beamMaterial;


		// Thin red line drawn by LateUpdate to m_aimTarget, the target TryGSwing would pick, while
		// airborne and not swinging.
		GameObject aimingLaserTemp = new GameObject("AimingLaserRenderer");
		aimingLaserTemp.transform.parent = m_transform;
		m_aimingLaserRenderer = aimingLaserTemp.AddComponent<LineRenderer>();
		m_aimingLaserRenderer.SetVertexCount(2);
		m_aimingLaserRenderer.SetWidth(0.2f, 0.2f);
		m_aimingLaserRenderer.SetColors(Color.red, new Color(1.0f, 0.0f, 0.0f, 0.2f));
		m_aimingLaserRenderer.material = m_aimingLaserMaterial;



		// Optional. LateUpdate only sets its frame rate when it was found.
		m_uvAnimation = m_transform.GetComponentInChildren<AnimatedTextureUV>();

		// Animations
		m_animClipJump = m_Mesh.animation["jump"];
		// Legacy animation layers: run and idle on 0, jump on 1, swing and boostfail on 2, where
		// higher layers take weight first. The jump and run clips are required, while the others
		// are null-checked everywhere they are used.
		m_animClipJump.layer = 1;
		m_animClipJump.wrapMode = WrapMode.ClampForever;

		m_animClipRun = m_Mesh.animation["run"];
		m_animClipRun.layer = 0;

		m_animClipBoostFail = m_Mesh.animation["boostfail"];
		if (m_animClipBoostFail)
		{
			m_animClipBoostFail.layer = 2;
			m_animClipBoostFail.wrapMode = WrapMode.Once;
		}

		m_animClipSwing = m_Mesh.animation["swing"];
		if (m_animClipSwing)
		{
			m_animClipSwing.layer = 2;
			m_animClipSwing.wrapMode = WrapMode.ClampForever;
		}
		
		m_animClipIdle = m_Mesh.animation["idle"];
		if (m_animClipIdle)
		{
			m_animClipIdle.layer = 0;
		}
	}

	/// <summary>
	/// Hitpoints are refilled here only outside endless mode. In endless mode MakeAlive handles
	/// refills.
	/// </summary>
	void Start()
	{
		m_currentSpeed = m_startSpeed;
		m_buttonReleasedAfterJump = true;

		if (!gameManager.isEndless)
		{
			RechargeHitpoints();
		}

		if (m_effectSmoke)
		{
			// Make the smoke effect not a child but retain the same world position
			GameObject newSmokePlacement = new GameObject("Smoke Effect Placement");
			// The smoke emitter is moved under temporaryContainer so its particles do not follow
			// the character, and an empty placeholder keeps its original local spot. FixedUpdate
			// copies the placeholder's position to the emitter every step.
			m_effectSmokePlacement = newSmokePlacement.transform;
			m_effectSmokePlacement.parent = m_effectSmoke.transform.parent;
			m_effectSmokePlacement.position = m_effectSmoke.transform.position;
			m_effectSmoke.transform.parent = temporaryContainer;
		}

		// GetComponentsInChildren skips inactive objects, so the mesh is switched on while its
		// renderers are collected and then restored to its previous state.
		bool hadMeshActiveSelf = m_Mesh.gameObject.activeSelf;
		m_Mesh.gameObject.SetActive(true);
		Renderer[] meshRens = m_Mesh.GetComponentsInChildren<Renderer>();
		m_materialsBody = new List<Material>();
		// Maps each shared material to a single clone, so renderers that shared a material still
		// share its clone and m_materialsBody holds each clone once. Materials named "RunGlow"
		// stay shared and are never tinted.
		Dictionary<Material, Material> clones = new Dictionary<Material, Material>();
		foreach (Renderer ren in meshRens)
		{
			Material[] mats = ren.sharedMaterials;
			for (int i = 0; i < mats.Length; i++)
			{
				Material matOld = mats[i];
				if (matOld.name == "RunGlow")
					continue;
				
				Material matNew;
				if (!clones.TryGetValue(matOld, out matNew))
				{
					matNew = new Material(matOld);
					clones[matOld] = matNew;
				}
		
				if(!m_materialsBody.Contains(matNew))
					m_materialsBody.Add(matNew);

				mats[i] = matNew;
			}
			ren.sharedMaterials = mats;
		}
		m_Mesh.gameObject.SetActive(hadMeshActiveSelf);
	}

	void OnApplicationQuit()
	{
	}

	
	/// <summary>
	/// Returns true only when it refreshes the grounding stamp itself, through the stuck-failsafe
	/// or the short ray probe. While stuck it stamps the time but still returns false.
	/// OnCollisionExit relies on this return value.
	/// </summary>
	bool UpdateGrounding()
	{
		if (m_stickToSurface)
		{
			m_lastTimeGrounded = Time.time;
			m_lastTimeStickToSurface = Time.time;
		}

		float moveTime = Time.time - m_lastTimeGrounded;

		// Failsafe: after a second without grounding and without movement, while not swinging, not
		// stuck and more than 2 s after a teleport, the character is treated as grounded so it is
		// not stranded mid-air.
		if (moveTime > 1.0f
				&& Time.time - m_lastTimeMoved > 1.0f
				&& m_swingTarget == null
				&& Time.time - m_lastTimeExitedTeleport > 2.0f
				&& m_stickToSurface == null)
		{
			Debug.LogWarning("MOVE WARNING");
			m_lastTimeGrounded = Time.time;
			return true;
		}

		Vector3 upTransform = m_transform.up;
		Vector3 castStart = m_transform.position - upTransform * 0.95f;
		// Between 0.05 and 0.2 s after losing contact, a 0.2-unit ray from 0.95 below the centre
		// looks for Default-layer ground. This bridges brief gaps between collision contacts.
		if (moveTime > 0.05f && moveTime < 0.2f)	
		{
			RaycastHit hitInfo;
			int defaultLayer = 1 << LayerMask.NameToLayer("Default");
			if (Physics.Raycast(castStart, -upTransform, out hitInfo, 0.2f, defaultLayer))
			{
				m_lastTimeGrounded = Time.time;
				return true;
			}
		}

		// See if we straight up are just not grounded
		return false;
	}

	void Update()
	{
		GameData gameData = this.gameData;

		float airborneTargetAnimWeight = 0.0f;
		float swingTargetAnimWeight = 0.0f;
		float runTargetWeight = 1.0f;
		float animChangeWeightSpeed = 15.0f;
		
		// The return value is not needed here, because considerGrounded reads the timestamp this
		// call may have refreshed.
		UpdateGrounding();
		if (!considerGrounded)
		{
			// Reset animation speed after running animation
			if (m_wasGroundedLastFrame)
			{
				// Restarts the jump clip from its first frame on the first airborne frame only.
				m_animClipJump.speed = 1.0f;
				m_animClipJump.normalizedTime = 0.0f;
				m_animClipJump.enabled = true;
			}

			airborneTargetAnimWeight = 1.0f;
			animChangeWeightSpeed = 5.0f;
			m_wasGroundedLastFrame = false;

			if (m_swingTarget)
			{
				swingTargetAnimWeight = 1.0f;
				if (m_animClipSwing)
				{
					m_animClipSwing.enabled = true;
					m_animClipSwing.speed = 1.0f;
				}
			}
		}
		else
		{
			m_wasGroundedLastFrame = true;

			// The boost meter fills only while grounded and not already boosting, in proportion to
			// forward speed. For example, x velocity 10 over a 0.02 s frame adds 0.2 times the run
			// multiplier, and moving left adds nothing.
			if (!gameManager.isCrystalBoostActive)
			{
				gameSession.m_crystalBoostMeter += Time.deltaTime
												* gameData.m_crystalBoostMeterMultiplierRun
												* Mathf.Max(0.0f, rigidbody.velocity.x);
			}
		}
		// sqrMagnitude above 1 means a speed above 1 unit per second. This also feeds the
		// stuck-failsafe in UpdateGrounding.
		bool isMoving = rigidbody.velocity.sqrMagnitude > 1.0f;
		if (isMoving)
			m_lastTimeMoved = Time.time;

		// Standing still fades running toward idle, and the idle clip restarts from zero whenever
		// it was switched off.
		if (considerGrounded && !isMoving)
		{
			runTargetWeight = 0.0f;
			if(m_animClipIdle && !m_animClipIdle.enabled)
			{
				m_animClipIdle.enabled = true;
				m_animClipIdle.time = 0.0f;
			}
		}

		// Update animation blend weights
		m_animWeightJump = Mathf.Lerp(m_animWeightJump, airborneTargetAnimWeight, Time.deltaTime * animChangeWeightSpeed);
		m_animWeightSwing = Mathf.Lerp(m_animWeightSwing, swingTargetAnimWeight, Time.deltaTime * 15.0f);
		m_animWeightRunning = Mathf.Lerp(m_animWeightRunning, runTargetWeight, Time.deltaTime * 15.0f);
		// Run weight is scaled by (1 - jump), and idle takes whatever running gives up. For
		// example, jump 0.5 and running 0.8 give run 0.4 and idle 0.2. Each Lerp by deltaTime
		// times a rate moves a fraction of the gap per frame, such as 0.25 at 60 fps with a rate
		// of 15.
		m_animClipJump.weight = m_animWeightJump;
		m_animClipRun.weight = (1.0f - m_animWeightJump) * m_animWeightRunning;
		if(m_animClipIdle)
		{
			float idleWeight = (1.0f - m_animWeightRunning);
			m_animClipIdle.weight = idleWeight;
			if (idleWeight < 0.01f)
				m_animClipIdle.enabled = false;
		}
		if (m_animClipSwing)
		{
			m_animClipSwing.weight = m_animWeightSwing;
		}

		if (m_animWeightRunning > 0.01f)
		{
			m_animClipRun.enabled = true;
		}

		// Jump is switched off below 0.05 weight, and idle below 0.01, so faded clips stop
		// evaluating.
		m_animClipJump.enabled = m_animWeightJump > 0.05f;


		// Gem Magnet
		if (!m_dead)
		{
			UpdateMagnet();
			UpdateQuickBoost();
		}

		// Foot Effect
		{
			// The foot glow fades slowly, moving half the gap per second times deltaTime, toward
			// full only while crystal boosting on the ground.
			float footAlphaTarget = (gameManager.isCrystalBoostActive && considerGrounded) ? 1.0f : 0.0f;
			m_footAlpha = Mathf.Lerp(m_footAlpha, footAlphaTarget, Time.deltaTime * 0.5f);
			bool footActive = m_footAlpha > 0.05f;
			// On first use, the left foot's instanced material is shared with both feet, so one
			// SetColor call per foot keeps them identical.
			if (!m_effectFootMaterial)
			{
				m_effectFootMaterial = m_effectFootLeft.renderer.material;
				m_effectFootLeft.renderer.sharedMaterial = m_effectFootMaterial;
				m_effectFootRight.renderer.sharedMaterial = m_effectFootMaterial;
			}
			
			if (m_effectFootLeft)
			{
				m_effectFootLeft.gameObject.SetActive(footActive);
				m_effectFootLeft.renderer.sharedMaterial.SetColor("_TintColor", Color.Lerp(Color.black, Color.white, m_footAlpha));
			}
			
			if (m_effectFootRight)
			{
				m_effectFootRight.gameObject.SetActive(footActive);
				m_effectFootRight.renderer.sharedMaterial.SetColor("_TintColor", Color.Lerp(Color.black, Color.white, m_footAlpha));
			}
		}

		// Smoke trails
		{
			// Trails run during a crystal boost except around teleports and while stuck.
			bool smokeTrailRunning = gameManager.isCrystalBoostActive
									&& !considerTeleporting
									&& m_stickToSurface == null;
			if (m_effectSmokeTrail1)
			{
				m_effectSmokeTrail1.m_running = smokeTrailRunning;
			}
			if (m_effectSmokeTrail2)
			{
				m_effectSmokeTrail2.m_running = smokeTrailRunning;
			}
		}

		if (m_effectSmoke)
		{
			// Ground smoke needs the character grounded, alive, outside a teleport and faster than
			// 3 units per second.
			bool emit = considerGrounded && !considerTeleporting && !m_dead && rigidbody.velocity.magnitude > 3.0f;

			m_effectSmoke.emit = emit;
		}

		// Turbo boost platform
		if (Time.time - m_timeAcquiredBoostPlatform < 0.5f
				&& m_timePerformedBoostPlatformBoost == 0.0f)
		{
			// Fires once per armed boost: SetBoostPlatform zeroes the performed stamp, and
			// stamping it here makes later frames skip. isTurboBoostActive and the speed code then
			// time the boost from this stamp.
			gameManager.NotifyBoostPlatformUsed();
			m_timePerformedBoostPlatformBoost = Time.time;
		}


		// DEBUG -----------

		Update_Debug();

		// END DEBUG ------------
	}


	void Update_Debug()
	{
	}

	/// <summary>
	/// Spawns the quick-boost effect the first time the item level is positive and the session flag
	/// is set. Its emitter then runs for 0.8 s after each collected crystal.
	/// </summary>
	void UpdateQuickBoost()
	{
		GameData gameData = this.gameData;
		int level = profile.GetItemLevel("QUICK_BOOST");
		bool quickBoostActive = gameSession.quickBoostActive;

		if (level > 0
				&& quickBoostActive
				&& m_effectQuickBoost == null
				&& m_effectQuickBoostPrefab != null)
		{
			m_effectQuickBoost = GameObject.Instantiate(m_effectQuickBoostPrefab) as Transform;
			m_effectQuickBoost.parent = m_transform;
			m_effectQuickBoost.localPosition = Vector3.zero;
			m_effectQuickBoostEmitter = m_effectQuickBoost.GetComponentInChildren<ParticleEmitter>();
		}

		if (m_effectQuickBoostEmitter)
		{
			bool wantsEmitterOn = true;

			// During a crystal boost the emitter is suppressed once the boost level reaches the
			// profile's multiplier.
			if (gameSession.m_crystalBoostActive && gameSession.m_currentBoostLevel != null)
			{
				wantsEmitterOn = gameSession.m_currentBoostLevel.level < profile.GetCrystalBoostMultiplier();
			}

			// Only writes emit when it changes.
			bool emitOn = ((Time.time - gameSession.m_lastTimeCollectedCrystal) < 0.8f) && wantsEmitterOn;
			if (m_effectQuickBoostEmitter.emit != emitOn)
			{
				m_effectQuickBoostEmitter.emit = emitOn;
			}
		}
	}

	/// <summary>
	/// Captures crystals within range while the magnet is on, then moves every captured crystal
	/// toward the character, whether or not the magnet is still on.
	/// </summary>
	void UpdateMagnet()
	{
		GameData gameData = this.gameData;
		int level = profile.GetCrystalMagnetLevel();
		bool gemMagnetActive = gameSession.gemMagnetActive;

		if (level > 0 && gemMagnetActive)
		{
			if (m_effectGemMagnet == null
					&& m_effectGemMagnetPrefab != null)
			{
				m_effectGemMagnet = GameObject.Instantiate(m_effectGemMagnetPrefab) as Transform;
				m_effectGemMagnet.parent = m_transform;
				m_effectGemMagnet.localPosition = Vector3.zero;
			}

			// Range scales linearly with level. For example, with a maximum of 5, level 1 gives
			// the minimum range, level 3 the midpoint, and level 5 the maximum.
			float percent = (float)(level - 1) / (profile.GetCrystalMagnetLevelMax() - 1);
			float magnetRange = Mathf.Lerp(gameData.m_crystalMagnetRangeMin, gameData.m_crystalMagnetRangeMax, percent);
			
			// Pull in magnetizable things nearby
			List<Crystal> cachedCrystals = gameManager.cachedCrystals;
			for (int index = 0; index < cachedCrystals.Count; index++)
			{
				Crystal crystal = cachedCrystals[index];
				
				// Destroyed crystals stay in the cached list as Unity-null objects, so they are
				// skipped here.
				if (!crystal) // This happens if an enemy is killed and the crystal belonging to it gets destroyed
					continue;

				if (crystal.m_ignoreMagnet)
					continue;

				Vector3 crystalPosition = crystal.transform.position;
				Vector3 diff = (m_transform.position - crystalPosition);
				float magDiff = diff.magnitude;
				
				if (magDiff < magnetRange)
				{
					// On first capture a crystal gets the initial speed and is moved under
					// temporaryContainer, so it stops following its former parent.
					if (!m_crystalsInMagnet.Contains(crystal))
					{
						// First time in magnet range

						crystal.m_speed = gameData.m_crystalMagnetInitialSpeed;

						// Bye bye kids
						crystal.transform.parent = temporaryContainer;
						m_crystalsInMagnet.Add(crystal);
					}
				}
			}
		}

		// Iterates backward so RemoveAt does not skip the next entry.
		for (int crystalIndex = m_crystalsInMagnet.Count - 1; crystalIndex >= 0; crystalIndex--)
		{
			Crystal crystal = m_crystalsInMagnet[crystalIndex];
			if (crystal == null)
			{
				m_crystalsInMagnet.RemoveAt(crystalIndex);
			}
			else
			{
				Vector3 crystalPosition = crystal.transform.position;
				Vector3 diff = (m_transform.position - crystalPosition);
				diff.Normalize();

				// Speed ramps by acceleration times deltaTime up to the maximum, and the crystal
				// steps that far along the current direction to the character.
				crystal.m_speed = Mathf.Min(crystal.m_speed + Time.deltaTime * gameData.m_crystalMagnetAcceleration, gameData.m_crystalMagnetMaxSpeed);

				Vector3 newPos = crystalPosition + diff * crystal.m_speed * Time.deltaTime;
				crystal.transform.position = newPos;
			}
		}
	}

	/// <summary>
	/// Physics step: follows the detached smoke, then, only in the Running, Dead or PendingDead
	/// states, updates rotation and velocity for the current mode and applies the combined
	/// rotation.
	/// </summary>
	void FixedUpdate()
	{
		// Move the smoke effect to the correct place
		if (m_effectSmoke && m_effectSmokePlacement)
		{
			m_effectSmoke.transform.position = m_effectSmokePlacement.position;
		}

		// Keeps the rigidbody from sleeping, since velocity is rewritten here and may stay
		// unchanged for a while.
		rigidbody.WakeUp();

		// In any other state the character is neither steered nor rotated.
		if (gameState	!= GameState.Running
				&& gameState != GameState.Dead
				&& gameState != GameState.PendingDead)
		{
			return;
		}

		GameData gameData = this.gameData;
		Vector3 rigidbodyVelocity = rigidbody.velocity;

		// Due to the STUPID trampoline primitive we need to
		// adjust so that we know under which gravity we are to
		// decide proper direction vectors to check
		float gravitySign = (Physics.gravity.y < 0.0f ? 1.0f : -1.0f);

		// Rotate generally toward swing target or just up if we are in the air and not moving forward
		// if we are running, move toward the terrain's direction
		if (m_swingTarget)
		{
			// While swinging, the base rotation turns so the character's local up points at the
			// target, rolling about z. Under reversed gravity the direction is negated because
			// m_rotationGravity flips it back when the two are combined.
			Vector3 dirToTarget = (m_swingTarget.transform.position - m_transform.position).normalized;

			Vector3 upDir = Vector3.forward;
			if (gravitySign < 0.0f)
			{
				upDir = -upDir;
				dirToTarget = -dirToTarget;
			}

			Quaternion targetBaseRotation = Quaternion.LookRotation(Vector3.forward, dirToTarget);
			m_rotationBase = Quaternion.Slerp(m_rotationBase, targetBaseRotation, Time.deltaTime * 10.0f);
		}
		else if (m_stickToSurface)
		{
			// Is there ground?
			float radius = m_capsule.radius;
			// While stuck, a sphere of capsule radius placed half a height along local up tests
			// for Default-layer geometry. Any overlap unsticks the character.
			Vector3 castPoint = m_transform.position + m_transform.up * m_capsule.height * 0.5f;
			Collider[] colliders = Physics.OverlapSphere(castPoint, radius, 1 << groundLayer);

			if (colliders.Length > 0)
			{
				Unstick();
			}
		}
		else
		{
			// In the air or running, the base rotation eases back to identity.
			m_rotationBase = Quaternion.Slerp(m_rotationBase, Quaternion.identity, Time.deltaTime * 3.0f);
			// For 0.1 s after breaking through something, and unless a jump followed it, the
			// velocity from before the break is reapplied so the impact does not slow the fall.
			if (Time.time - m_lastTimeFallThroughBreakable < 0.1f && m_lastTimeJumped < m_lastTimeFallThroughBreakable)
			{
				rigidbody.velocity = m_lastRigidbodyVelocityBreakable;
				rigidbodyVelocity = m_lastRigidbodyVelocityBreakable;
			}
		}


		// The gravity rotation flips 180 degrees about x while gravity points up. The final
		// rotation is base times gravity.
		Quaternion targetGravityRotation = Quaternion.identity;
		if (Physics.gravity.y > 0.0f)
			targetGravityRotation = Quaternion.AngleAxis(180.0f, Vector3.right);
		m_rotationGravity = Quaternion.Slerp(m_rotationGravity, targetGravityRotation, Time.deltaTime * gameData.m_characterReverseGravityRotationSpeed);
		
		if (shouldMove && !m_swingTarget && !m_dead)
		{
			// Only its y is ever set, to carry a descending platform's motion. Its x stays zero.
			Vector3 newGroundVelocity = Vector3.zero;
			if (shouldMove)
			{
				Vector3 rightDir = Vector3.right;
				float velocityNow = Mathf.Abs(rigidbodyVelocity.x);


				// Splits velocity into the along-ground part and the remainder. For example, with
				// forward (1,0,0) and velocity (8,-3,0), the ground part is (8,0,0) and the normal
				// part is (0,-3,0). The target keeps the along-ground direction that has positive
				// x. While m_groundForward is still zero, both the target and the ground part are
				// zero.
				Vector3 oldGroundVelocity = Vector3.Dot(rigidbodyVelocity, m_groundForward) * m_groundForward;
				Vector3 newNormalVelocity = rigidbodyVelocity - oldGroundVelocity;
				Vector3 targetGroundForward = Vector3.Dot(rightDir, m_groundForward) * m_groundForward;
				Vector3 targetVelocity = targetGroundForward.normalized * m_currentSpeed;

				Vector3 newGroundVelocity2 = oldGroundVelocity;
				// A side hit leaves the along-ground velocity untouched, so the character does not
				// keep pushing into a wall.
				if (!m_hitFromSides)
				{
					// Determine speed

					if (considerGrounded) 
					{
						float targetSpeed = m_targetSpeed;
						float accelAmount = m_acceleration;
						float decelAmount = m_acceleration;

						// Boost
						if (gameManager.isCrystalBoostActive)
						{
							targetSpeed = gameData.m_boostSpeed;
						}

						// Turbo Boost
						if (Time.time - m_timePerformedBoostPlatformBoost < m_boostPlatformDuration)
						{
							// Checked after the crystal boost, so turbo speed and acceleration win
							// when both apply.
							targetSpeed = gameData.m_boostPlatformSpeed;
							accelAmount = m_accelerationBoostPlatform;
						}

						// Change direction immediately if on the ground
						newGroundVelocity2 = Vector3.Lerp(oldGroundVelocity, targetVelocity, Time.deltaTime * 10.0f);

						// The direction change above is quick, and speed then eases toward the
						// target at the acceleration rate. Both directions use m_acceleration
						// here.
						if (m_currentSpeed < targetSpeed)
						{
							m_currentSpeed = Mathf.Lerp(m_currentSpeed, targetSpeed, Time.deltaTime * accelAmount);
						}
						else
						{
							m_currentSpeed = Mathf.Lerp(m_currentSpeed, targetSpeed, Time.deltaTime * decelAmount);
						}

						// Keeps requested speed from running far ahead of the real speed. For
						// example, blocked at 1 with target 10 gives a cap of 10, and a boost
						// target of 20 while moving at 12 gives a cap of 14.
						float maxSpeed = Mathf.Max(velocityNow + 2.0f, m_targetSpeed);
						m_currentSpeed = Mathf.Min(m_currentSpeed, maxSpeed);

						// Only platform motion in the gravity direction, such as a descending lift
						// under normal gravity, is carried over.
						if (Mathf.Abs(m_groundVelocity.y) > 0.01f)
						{
							if (Mathf.Sign(m_groundVelocity.y) == Mathf.Sign(Physics.gravity.y))
							{
								newGroundVelocity.y = m_groundVelocity.y;
							}
						}
					}
					else
					{
						// In the air, steering happens only when vertical speed is under 6,
						// current ground speed is below target, and the body is within about 41
						// degrees of upright. lerpT weakens with vertical speed: 3 gives 0.5. Each
						// step also adds at most 2 units of speed.
						float velocityYNow = Mathf.Abs(rigidbodyVelocity.y);
						Vector3 upDir = Vector3.up;
						if (gravitySign < 0.0f)
							upDir = -upDir;
						float dotUp = Vector3.Dot(m_transform.up, upDir);

						// Change direction gently if in the air
						if (velocityYNow < 6.0f
								&& oldGroundVelocity.magnitude < targetVelocity.magnitude
								&& dotUp > 0.75f)
						{
							float lerpT = (1.0f - velocityYNow / 6.0f);

							Vector3 clampTarget = Vector3.ClampMagnitude(targetVelocity, oldGroundVelocity.magnitude + 2.0f);
							newGroundVelocity2 = Vector3.Lerp(oldGroundVelocity, clampTarget, Time.deltaTime * 10.0f * lerpT);
						}
					}
				}

				// A kinematic body, as when stuck, keeps its velocity untouched.
				if (rigidbody.isKinematic == false)
				{
					Vector3 finalVelocity = newNormalVelocity + newGroundVelocity2;
					// Under normal gravity, when the platform is descending and the character's y
					// velocity is above the platform's, y snaps to the platform's fall speed. This
					// applies only if x velocity and ground normal x share a sign, as when running
					// down a slope whose normal leans forward.
					if (newGroundVelocity.y * gravitySign < 0.0f
							&& finalVelocity.y * gravitySign > newGroundVelocity.y
							&& Mathf.Sign(rigidbodyVelocity.x) == Mathf.Sign(m_groundNormal.x))
					{
						finalVelocity.y = newGroundVelocity.y;
					}

					rigidbody.velocity = finalVelocity;
				}
			}
		}
		else if (m_swingTarget)
		{
			if (rigidbody.isKinematic == false)
			{
				// The spring joint from RequestSwing does the pulling. Here only the total speed
				// is capped, so (30,0,0) becomes (20,0,0) with the default 20.
				Vector3 finalVelocity = rigidbody.velocity;

				// Clamp Velocity
				finalVelocity = Vector3.ClampMagnitude(finalVelocity, m_maxSwingVelocity);

				rigidbody.velocity = finalVelocity;
			}

		}
		else if (m_stickToSurface)
		{
			// The position is rebuilt from the surface-local offset each step, so surface motion
			// moves the character. The offset closes on its target at deltaTime times 10.
			m_stickySurfaceOffset = Vector3.Lerp(m_stickySurfaceOffset, m_stickySurfaceOffsetTarget, Time.deltaTime * 10.0f);
			m_transform.position = m_stickySurfaceTransform.TransformPoint(m_stickySurfaceOffset);

			m_stickySurfaceRotation = Quaternion.Slerp(m_stickySurfaceRotation, m_stickySurfaceRotationTarget, Time.deltaTime * 10.0f);
			
			// Removes the gravity rotation here because the final step multiplies it back in, so
			// the world rotation equals the surface rotation times the stored local rotation.
			Quaternion targetBaseRotation = m_stickySurfaceTransform.rotation * m_stickySurfaceRotation * Quaternion.Inverse(m_rotationGravity);
			m_rotationBase = targetBaseRotation;
		}

		// NotifyJustBrokeSomething restores this pre-break velocity.
		m_lastRigidbodyVelocity = rigidbody.velocity;

		Quaternion finalRotation = m_rotationBase * m_rotationGravity;
		SetRotation(finalRotation);
	}

	void SetRotation(Quaternion rot)
	{
		m_transform.rotation = rot;
	}

	void LateUpdate()
	{
		// Beam
		if (m_swingTarget)
		{
			// The swing beam and the aiming laser are exclusive: the laser shows only when not
			// swinging and a target is in view.
			m_beamRenderer.enabled = true;
			m_beamRenderer.SetPosition(0, m_transform.position);
			m_beamRenderer.SetPosition(1, m_swingTarget.transform.position);

			m_aimingLaserRenderer.enabled = false;
		}
		else
		{
			m_beamRenderer.enabled = false;

			if (m_aimTarget)
			{
				m_aimingLaserRenderer.enabled = true;
				m_aimingLaserRenderer.SetPosition(0, m_transform.position);
				m_aimingLaserRenderer.SetPosition(1, m_aimTarget.transform.position);
			}
			else
			{
				m_aimingLaserRenderer.enabled = false;
			}
		}


		// Track speed and change UV animation speed
		{
			// UV speed has a floor of 5, rises at rate 10 and falls at rate 5. The texture frame
			// rate is five times it, so a speed of 12 gives 60 fps.
			float targetUVSpeed = Mathf.Max(5.0f, rigidbody.velocity.magnitude);
			if (m_uvAnimSpeed < targetUVSpeed)
			{
				m_uvAnimSpeed = Mathf.Lerp(m_uvAnimSpeed, targetUVSpeed, Time.deltaTime * 10.0f);
			}
			else
			{
				m_uvAnimSpeed = Mathf.Lerp(m_uvAnimSpeed, targetUVSpeed, Time.deltaTime * 5.0f);
			}

			if(m_uvAnimation)
			{
				m_uvAnimation.m_framesPerSecond = m_uvAnimSpeed * 5.0f;
			}
		}

		// Set the animation speed dependeng on the velocity
		if(m_animClipRun)
		{
			// Run animation speed follows the smoothed UV speed. With the 0.1 default, a speed of
			// 12 plays the run at 1.2x.
			m_animClipRun.speed = m_uvAnimSpeed * m_velocityToRunAnimMultiplier;
		}

		// Reasserts the teleport velocity once, after this frame's physics and collision
		// callbacks, then clears it.
		if (m_overrideLateRigidbodyVelocity.sqrMagnitude > 0.0f)
		{
			rigidbody.velocity = m_overrideLateRigidbodyVelocity;
			m_overrideLateRigidbodyVelocity = Vector3.zero;
		}

		// MATERIAL TINTING
		GameData gameData = this.gameData;

		// Tint fades from the hit colour to gray over the damage interval. With an interval of 1 s
		// and 0.5 s elapsed, t is 0.25 for a hitpoint hit and 0.0625 for a shield hit, which is
		// squared again. Shield hits flicker between the two shield colours using sin(elapsed *
		// 15) mapped to 0..1.
		float hitpointDamageInterval = gameData.m_damageInterval;
		if (m_lastHitpointTarget == HitpointTarget.Shield)
			hitpointDamageInterval = gameData.m_damageIntervalShields;

		float hitpointTimeSince = Mathf.Clamp01((Time.time - m_lastTimeTookDamage) / hitpointDamageInterval);
		hitpointTimeSince *= hitpointTimeSince;

		Color hitpointColor = hilightHP;
		if (m_lastHitpointTarget == HitpointTarget.Shield)
		{
			hitpointTimeSince *= hitpointTimeSince;

			float sinDiff = (Mathf.Sin((Time.time - m_lastTimeTookDamage) * 15.0f) + 1.0f) * 0.5f;
			hitpointColor = Color.Lerp(hilightShield, hilightShield2, sinDiff);
		}
		
		Color hilightColor = Color.Lerp(hitpointColor, Color.gray, hitpointTimeSince);
		


		for (int matIndex = 0; matIndex < m_materialsBody.Count; matIndex++)
		{
			Material mat = m_materialsBody[matIndex];
			mat.SetColor("_TintColor", hilightColor);
		}

		// Save off in-air velocity
		if (!considerGrounded)
		{
			Vector3 rigidbodyVelocity = rigidbody.velocity;
			// Saves in-air velocity unless speed has dropped by more than 2 since the last save.
			// For example, with 15 saved, 14 replaces it but 12 does not, so a mid-air bump is not
			// recorded.
			if ((rigidbodyVelocity.magnitude - m_lastInAirRigidbodyVelocity.magnitude) > -2.0f)
				m_lastInAirRigidbodyVelocity = rigidbody.velocity;
		}


		// Speed-boost puffs spawn during a turbo boost or any crystal boost, but not after death.
		bool shouldIncludeEffectSpeedBoost = false;
		if (Time.time - m_timePerformedBoostPlatformBoost < m_boostPlatformDuration)
		{
			shouldIncludeEffectSpeedBoost = true;
		}

		if (gameManager.isCrystalBoostActive
				&& (Time.time - gameSession.m_timeCrystalBoostActivated) < 1.0f)
		{
			shouldIncludeEffectSpeedBoost = true;
		}

        if (gameManager.isCrystalBoostActive)
        {
            shouldIncludeEffectSpeedBoost = true;
        }

		if (m_dead)
			shouldIncludeEffectSpeedBoost = false;

		if (m_effectSpeedBoostPrefab != null)
		{
			if (shouldIncludeEffectSpeedBoost && (Time.time - m_timeLastInstantiatedSpeedBoost) > m_speedBoostInterval)
			{
				m_timeLastInstantiatedSpeedBoost = Time.time;

				// Spawn point wobbles along local up by sin(seconds since boost start times
				// frequency) times amplitude. Spawns are spaced by m_speedBoostInterval and come
				// from the prefab's object pool.
				Vector3 instantiatePosition = m_transform.position + (Mathf.Sin((Time.time - gameManager.lastTimeBoostStarted) * m_speedBoostEffectFrequency)) * m_transform.up * m_speedBoostEffectAmplitude;

				ObjectPool pool = ObjectPool.GetPool(m_effectSpeedBoostPrefab);
				pool.InstantiatePooled(instantiatePosition, m_transform.rotation);
			}
		}

		// Adjust the bone
		if (m_boneSpine)
		{
			// The spine angle target is chosen only while running free. The rotation applied this
			// frame uses the angle from before the smoothing step.
			float boneSpineAngleTarget = m_boneSpineAngleNormal;

			if (m_swingTarget == null && m_stickToSurface == null)
			{
				if (Time.time - m_timePerformedBoostPlatformBoost < m_boostPlatformDuration)
				{
					boneSpineAngleTarget = m_boneSpineAngleBoostedTurbo;
				}
				else if (gameManager.isCrystalBoostActive)
				{
					boneSpineAngleTarget = m_boneSpineAngleBoosted;
				}
			}

			Quaternion offset = Quaternion.AngleAxis(m_currentSpineAngle, Vector3.forward);
			m_currentSpineAngle = Mathf.Lerp(m_currentSpineAngle, boneSpineAngleTarget, Time.deltaTime * 3.0f);

			m_boneSpine.localRotation *= offset;
		}


		// Base shield alpha is the shield's low alpha while shields remain. After a shield hit it
		// is full for the shield interval, then fades over one second. For example, 0.25 s past
		// the interval gives a lerp of 0.75, and beyond one second the negative t clamps to the
		// base.
		float alphaTarget = (profile.shields > 0) ? m_shieldInstance.m_lowAlpha : 0.0f;
		if (m_lastHitpointTarget == HitpointTarget.Shield)
		{
			float diff = Time.time - m_lastTimeTookDamage;

			float hitpointLerp = 1.0f;
			if (diff > gameData.m_damageIntervalShields)
			{
				// Lerp from 1 to 0
				hitpointLerp = 1.0f - (diff - gameData.m_damageIntervalShields);
			}

			alphaTarget = Mathf.Lerp(alphaTarget, 1.0f, hitpointLerp);
		}

		// The shield object is toggled active from the smoothed alpha, with a cutoff at 0.01.
		m_shieldAlpha = Mathf.Lerp(m_shieldAlpha, alphaTarget, Time.deltaTime * 5.0f);
		if (m_shieldAlpha > 0.01f)
		{
			if (m_shieldInstance.gameObject.activeSelf == false)
			{
				m_shieldInstance.gameObject.SetActive(true);
			}

			// The weight of the game manager's shield-lost modifier grows with the square of
			// alpha. At alpha 1 the result is alpha times the modifier, and at 0.5 it is a quarter
			// of the way there.
			float newAlpha = Mathf.Lerp(m_shieldAlpha, m_shieldAlpha * gameManager.shieldLostAnimationModifier, m_shieldAlpha * m_shieldAlpha);

			Color c = m_shieldAlphaMats[0].GetColor("_TintColor");
			c.a = newAlpha * m_shieldInstance.m_modifierSphere;
			m_shieldAlphaMats[0].SetColor("_TintColor", c);

			c = m_shieldAlphaMats[1].GetColor("_TintColor");
			c.a = newAlpha * m_shieldInstance.m_modifierRim;
			m_shieldAlphaMats[1].SetColor("_TintColor", c);
		}
		else if (m_shieldInstance.gameObject.activeSelf == true)
		{
			m_shieldInstance.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Handles one button report, up or down. It is ignored after death. The order matters: the
	/// gravity flip can clear m_buttonReleasedAfterJump before the trampoline and jump run.
	/// </summary>
	public void Action_SingleButton(bool down)
	{
		if (m_dead)
		{
			return;
		}

		// Register Down/Up
		m_buttonClicked |= down;
		// The timestamps below feed the reverse-gravity up-then-down test.
		m_buttonDown = down;
		if (down)
			m_lastTimeButtonWasDown = Time.time;
		else
			m_lastTimeButtonWasUp = Time.time;


		// Reverse gravity trigger
		if (m_currentReverseGravityTrigger)
		{
			if ((m_timeClearedReverseGravityTrigger < m_timeAcquiredReverseGravityTrigger)
					|| ((Time.time - m_timeClearedReverseGravityTrigger) < 0.05f))
			{
				// The gravity flip needs the trigger still held, or cleared under 0.05 s ago, plus
				// an up report followed by a down report, both after 0.1 s before the trigger was
				// acquired. For example, acquired at 10.0, up at 9.95 and down at 10.02 pass. It
				// also needs the game manager to accept the flip and more than 0.2 s since the
				// last jump.
				float timeFuzzAllow = 0.1f;
				float triggerTime = m_timeAcquiredReverseGravityTrigger - timeFuzzAllow;

				// Did we release and hold within this trigger sometime?
				if((m_lastTimeButtonWasUp > triggerTime)
						&& (m_lastTimeButtonWasDown > triggerTime)
						&& (m_lastTimeButtonWasUp < m_lastTimeButtonWasDown)	// Was up, now down
						&& (Time.time - m_lastTimeJumped) > 0.2f
						&& gameManager.NotifyReverseGravityTriggered(m_currentReverseGravityTrigger))
				{
					// Consuming the press here blocks PerformJump and PerformTrampoline from
					// acting on it as well.
					m_buttonReleasedAfterJump = false;
					m_currentReverseGravityTrigger = null;
				}
			}
		}

		// Press? Perform Jump or Swing
		if (down)
		{
			// A swing is only attempted in the air, when not already swinging, and after a release
			// or 0.2 s since the last jump.
			if (m_swingTarget == null)
			{
				if (m_buttonReleasedAfterJump || (Time.time - m_lastTimeJumped > 0.2f))
				{
					if (!considerGrounded)
					{
						SwingTarget target = TryGSwing();
						if(target)
						{
							RequestSwing(target);
						}
					}
				}
			}
		}
		else
		{
			// Any up report ends the swing.
			ReleaseSwing();
		}

		// The trampoline runs first. When it fires it clears m_buttonReleasedAfterJump and zeroes
		// m_lastTimeJumped, so PerformJump neither starts a second jump nor applies its hold
		// boost.
		PerformTrampoline(down);
		PerformJump(down);


		// The aim target is refreshed on each report for the laser drawn in LateUpdate.
		if (!m_swingTarget && !considerGrounded)
		{
			SwingTarget target = TryGSwing();
			if (target)
			{
				m_aimTarget = target.gameObject;
			}
			else
			{
				m_aimTarget = null;
			}
		}
		else
		{
			m_aimTarget = null;
		}
	}

	/// <summary>
	/// Returns the nearest unobstructed swing target ahead and above relative to gravity, or null.
	/// It also maintains m_swingTargetsNear as a side effect.
	/// </summary>
	SwingTarget TryGSwing()
	{
		SwingTarget closestSwingTarget = null;
		// Starting cap. New targets between 10 and 12 units are added to the near set but not
		// chosen on that call. On the next call they count as near and are scaled, so 11 becomes
		// 8.25 and qualifies.
		float closestSwingDistance = 10.0f;

		float gravitySign = (Physics.gravity.y < 0.0f ? 1.0f : -1.0f);

		// Try grapple
		List<SwingTarget> cachedSwingTargets = gameManager.cachedSwingTargets;
		int defaultLayer = 1 << LayerMask.NameToLayer("Default");
		for (int index = 0; index < cachedSwingTargets.Count; index++)
		{
			SwingTarget target = cachedSwingTargets[index];
			if (!target)
				continue;		// target was destroyed (pooled)

			Vector3 targetPosition = target.transform.position;
			Vector3 myPosition = m_transform.position;
			Vector3 diff = (targetPosition - myPosition);
			float magDiff = diff.magnitude;

			// A near target beyond the low threshold is dropped and skipped for this call. A new
			// target must be within m_swingRange.
			bool isNearMe = m_swingTargetsNear.Contains(target);
			if (isNearMe && magDiff > m_swingRangeLowThreshold)
			{
				m_swingTargetsNear.Remove(target);
			}
			else
			{
				if(!isNearMe && magDiff > m_swingRange)
				{
					continue;
				}

				// Targets to the left, or below relative to gravity, are skipped and not added to
				// the near set.
				if(diff.x < 0.0f || (diff.y * gravitySign) < 0.0f)
				{
					// This target is behind
					continue;
				}

				if(!isNearMe)
				{
					m_swingTargetsNear.Add(target);
				}

				// Skips targets too steeply overhead. For example, a diff of (1,5) normalises to
				// an x of about 0.196, which is under 0.2.
				float dotSwing = Vector3.Dot(Vector3.right, diff.normalized);
				if (dotSwing < 0.2f)
				{
					Debug.DrawLine(myPosition, targetPosition, Color.blue);
				}
				else
				{
					float dist = magDiff;
					// Near targets are ranked at distance times 12/16, so 13 units counts as 9.75
					// and stays selectable.
					if (isNearMe)
					{
						// Adjust distance to take into account the hysteresis
						dist *= m_swingRange / m_swingRangeLowThreshold;
					}

					if (dist > closestSwingDistance)
					{
						continue;
					}

					RaycastHit hitInfo;
					// Needs a clear Default-layer line of sight to the target.
					if (Physics.Linecast(m_transform.position, target.transform.position, out hitInfo, defaultLayer) == false)
					{
						closestSwingTarget = target;
						closestSwingDistance = dist;
					}
				}
			}
		}

		return closestSwingTarget;
	}

	/// <summary>
	/// Bounces off the current trampoline on a fresh press. A trampoline cleared longer ago than
	/// m_considerGroundedTime is forgotten first.
	/// </summary>
	void PerformTrampoline(bool buttonDown)
	{
		if (m_currentTrampoline != null && m_timeClearedTrampoline > 0.0f
				&& (Time.time - m_timeClearedTrampoline) > m_considerGroundedTime)
		{
			m_currentTrampoline = null;
		}

		// No bounce while swinging, around a teleport, or with no trampoline.
		if (m_swingTarget != null || considerTeleporting || m_currentTrampoline == null)
			return;

		if (buttonDown && m_buttonReleasedAfterJump)
		{
			SetNotGrounded();

			// The new velocity is built by JALTAVELUtility.ReplaceNormalVector from the
			// trampoline's up, its m_velocity and its m_sideVelocityClamp.
			Vector3 trampUp = m_currentTrampoline.transform.up;
			Vector3 rigidbodyVelocity = rigidbody.velocity;

			// Game velcoity
			rigidbody.velocity = JALTAVELUtility.ReplaceNormalVector(rigidbodyVelocity, trampUp, m_currentTrampoline.m_velocity, m_currentTrampoline.m_sideVelocityClamp);

			m_currentTrampoline.Activate();
			m_currentTrampoline = null;		// Forget the spring
			m_buttonReleasedAfterJump = false;

			// Advances the position by one step of the new velocity at once.
			transform.position = transform.position + rigidbody.velocity * Time.deltaTime;

			// Zero makes time since jump equal to the game time, so once that exceeds the boost
			// durations, PerformJump's hold section does not overwrite the bounce.
			m_lastTimeJumped = 0.0f;
		}
	}

	/// <summary>
	/// Starts jumps on a fresh press, then, on every call, applies the jump curve while the jump is
	/// held. It is also called from NotifyJustBrokeSomething with the last reported button state.
	/// </summary>
	void PerformJump(bool buttonDown)
	{
		if (buttonDown)
		{
			// The press must come within 0.2 s of the last up report, so a press with no up report
			// for 0.2 s or more does not jump.
			if (m_swingTarget == null && (Time.time - m_lastTimeJumpNotPressed) < 0.2f)
			{
				if (m_buttonReleasedAfterJump && !considerTeleporting)
				{
					// Jumping off a sticky surface launches along the surface's up. It counts as a
					// timed jump for the hold curve only when that up is within 45 degrees of
					// gravity-up (0.707).
					if (m_stickToSurface)
					{
						Unstick();
						SetNotGrounded();

						float gravitySign = (Physics.gravity.y < 0.0f ? 1.0f : -1.0f);
						if (transform.up.y * gravitySign > 0.707f)
							m_lastTimeJumped = Time.time;

						rigidbody.velocity = this.transform.up * m_jumpVelocity;
						m_buttonReleasedAfterJump = false;
					}
					else if (considerGrounded)
					{
						// A ground jump only stamps the time here, and the hold section below sets
						// the actual upward velocity.
						SetNotGrounded();

						m_buttonReleasedAfterJump = false;
						m_lastTimeJumped = Time.time;

						gameManager.NotifyJump();

						// Jumping breaks any breakable surfaces underfoot.
						if (m_breakableSurfaces.Count > 0)
						{
							foreach (Collider col in m_breakableSurfaces)
							{
								if (!col)
									continue;

								Breakable breakable = col.GetComponent<Breakable>();
								if (breakable)
								{
									breakable.Break();
								}
							}
							m_breakableSurfaces.Clear();
						}
					}
				}
			}
		}
		else
		{
			// An up report re-arms jumping and ends any hold.
			m_lastTimeJumpNotPressed = Time.time;
			m_buttonReleasedAfterJump = true;
		}

		// Backdating by 5 s makes time since jump exceed the boost durations, unless a curve runs
		// longer, so hitting a ceiling cancels the hold.
		if (m_hitFromCeiling)
		{
			// "Nullify" the jump
			m_lastTimeJumped = Time.time - 5.0f;
		}


		GameData gameData = this.gameData;

		// Holding this jump keeps velocity
		if (!considerTeleporting && !m_stickToSurface)
		{
			// The curve is applied for at least m_jumpBoostDurationMin, and beyond that only while
			// held and before the boost duration ends. Only vertical velocity is replaced, and its
			// sign follows gravity.
			float timeSinceJump = Time.time - m_lastTimeJumped;

			float jumpBoostDuration = m_jumpBoostDuration;

			// Based on where the end of the jump velocity curve is
			if (m_jumpVelocityCurve.length > 0)
			{
				jumpBoostDuration = m_jumpVelocityCurve.keys[m_jumpVelocityCurve.length - 1].time; // time of last key
			}

			if (timeSinceJump < m_jumpBoostDurationMin
					|| (!m_buttonReleasedAfterJump && timeSinceJump < jumpBoostDuration))
			{
				Vector3 rigidbodyVelocityJump = rigidbody.velocity;

				float gravitySign = (Physics.gravity.y < 0.0f ? 1.0f : -1.0f);
				float targetJumpVelocity = m_jumpVelocityCurve.Evaluate(timeSinceJump) * m_jumpVelocity * gravitySign;
				
				rigidbodyVelocityJump.y = targetJumpVelocity;

				// On the press frame time since jump is exactly 0, so the position is also moved
				// one frame along world up by the signed jump speed.
				rigidbody.velocity = rigidbodyVelocityJump;

				// Adjust the position to make it smooth (off by 1 frame of course)
				if (timeSinceJump == 0.0f)
				{
					// Make smooth by 1 frame
					m_transform.position = m_transform.position + Vector3.up * targetJumpVelocity * Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// Records collision time outside teleports.
	/// </summary>
	void OnCollisionEnter(Collision collisionInfo)
	{
		if (considerTeleporting)
			return;
		
		m_lastTimeCollided = Time.time;
	}

	/// <summary>
	/// Leaving a sticky surface tells it through StickyEnded, restores physics and detaches from
	/// any parent.
	/// </summary>
	void Unstick()
	{
		if (m_stickToSurface)
		{
			m_stickToSurface.SendMessageUpwards("StickyEnded", SendMessageOptions.DontRequireReceiver);
			m_stickToSurface = null;
			rigidbody.isKinematic = false;
			transform.parent = null;
		}
	}

	/// <summary>
	/// Captures sticky surfaces and, from each contact normal, updates the floor, ceiling and side
	/// state that FixedUpdate and PerformJump read.
	/// </summary>
	void OnCollisionStay(Collision collisionInfo)
	{
		if (considerTeleporting)
			return;

		m_lastTimeCollided = Time.time;

		Collider col = collisionInfo.collider;

		// Determine whether we've landed on a stickable surface
		if (!m_stickToSurface && m_swingTarget == null && (Time.time - m_lastTimeStickToSurface) > 0.2f)
		{
			// Sticks only when not stuck, not swinging and more than 0.2 s after the last stick,
			// so jumping off does not re-stick at once.
			if (col.gameObject.layer == stickyLayer)
			{
				m_stickToSurface = col;
				m_stickToSurface.SendMessageUpwards("StickyStarted", SendMessageOptions.DontRequireReceiver);
				rigidbody.isKinematic = true;
				m_lastTimeStickToSurface = Time.time;

				RaycastHit hitInfo;
				// Only the first contact is used for the wall point and the fallback normal.
				Vector3 wallPoint = collisionInfo.contacts[0].point;
				Vector3 normal = collisionInfo.contacts[0].normal;
				Debug.DrawRay(wallPoint + normal * 2.0f, -normal, Color.magenta, 1.0f);

				Vector3 afterPos = m_transform.position;
				afterPos.z = 0.0f;

				// Works in the z=0 plane: a ray of up to 3 units from the character toward the
				// contact on the sticky layer gives a cleaner normal. The rest spot is then half a
				// capsule height out from the hit.
				Vector3 rayNormal = wallPoint - afterPos;
				rayNormal.z = 0.0f;

				Debug.DrawLine(m_transform.position, wallPoint, Color.yellow);

				// Cast a ray to find the original normal of the sticky surface
				if (Physics.Raycast(afterPos, rayNormal, out hitInfo, 3.0f, 1 << stickyLayer))
				{
					normal = hitInfo.normal;
					normal.z = 0.0f;

					// Where we'd end up at the wall
					afterPos = hitInfo.point + normal * (m_capsule.height * 0.5f);

					Vector3 crossNormal = new Vector3(normal.y, -normal.x, 0.0f);
					Debug.DrawLine(hitInfo.point + crossNormal, hitInfo.point - crossNormal, Color.gray);
				}

				Debug.DrawRay(wallPoint, normal, Color.cyan, 1.0f);

				// Keeps the current facing sign along z, and LookRotation makes the surface normal
				// the character's up.
				Vector3 normal2 = (m_transform.forward.z > 0.0f) ? Vector3.forward : -Vector3.forward;



				Quaternion outRot = Quaternion.LookRotation(normal2, normal);

				// These aren't changing quickly so no slerp required
				m_stickySurfaceTransform = collisionInfo.collider.transform;
				// The current and target pose are stored relative to the surface for FixedUpdate
				// to ease between.
				m_stickySurfaceOffset = m_stickySurfaceTransform.InverseTransformPoint(m_transform.position);
				m_stickySurfaceOffsetTarget = m_stickySurfaceTransform.InverseTransformPoint(afterPos);
				m_stickySurfaceRotation = Quaternion.Inverse(m_stickySurfaceTransform.rotation) * m_transform.rotation;
				m_stickySurfaceRotationTarget = Quaternion.Inverse(m_stickySurfaceTransform.rotation) * outRot;
			}
		}
		
		// The flags are rebuilt on every stay call from this collision's contacts.
		m_hitFromSides = false;
		m_hitFromCeiling = false;
		int contactCount = collisionInfo.contacts.Length;
		ContactPoint[] contactPoints = collisionInfo.contacts;


		// Adjust so that we know which gravity we are in
		float gravitySign = (Physics.gravity.y < 0.0f ? 1.0f : -1.0f);

		// Relative to gravity, a normal y above 0.2 is floor and below -0.2 is ceiling.
		// Independently, |y| under 0.4 counts as a side hit, so a normal of (0.95,0.3) is both
		// floor and side.
		for (int contactIndex = 0; contactIndex < contactCount; contactIndex++)
		{
			ContactPoint contactPoint = contactPoints[contactIndex];
			if ((contactPoint.normal.y * gravitySign) > 0.2f)
			{
				if (col.gameObject.layer == breakableLayer
						&& !m_breakableSurfaces.Contains(col))
				{
					m_breakableSurfaces.Add(col);
				}

				m_groundNormal = contactPoint.normal;
				m_groundForward = Vector3.Cross(m_groundNormal, Vector3.forward);

				// Landing is detected before the grounding stamp below, so it happens once per
				// touchdown. Horizontal speed keeps the larger of the current and saved in-air
				// value in the travel direction: 12 in the air and 9 after impact gives 12.
				if (!considerGrounded && !rigidbody.isKinematic)
				{
					gameManager.NotifyLanding();

					// Fix interference to horizontal velocity on landing
					Vector3 newVelocity = rigidbody.velocity;
					if (newVelocity.x > 0.0f)
					{
						newVelocity.x = Mathf.Max(newVelocity.x, m_lastInAirRigidbodyVelocity.x);
					}
					else
					{
						newVelocity.x = Mathf.Min(newVelocity.x, m_lastInAirRigidbodyVelocity.x);
					}
					rigidbody.velocity = newVelocity;
				}
				
				// Only a kinematic body supplies ground velocity. Otherwise the last value stays
				// until OnCollisionExit zeroes it.
				if (collisionInfo.rigidbody && collisionInfo.rigidbody.isKinematic)
				{
					m_groundVelocity = collisionInfo.rigidbody.GetPointVelocity(contactPoint.point);
				}
				
				m_lastTimeGrounded = Time.time;

				// Becomes null on ground without a MovingPlatform, which restores the default
				// grounded window.
				m_groundedPlatform = collisionInfo.gameObject.GetComponent<MovingPlatform>();
			}
			else if ((contactPoint.normal.y * gravitySign) < -0.2f)
			{
				m_hitFromCeiling = true;
			}

			// This check covers contacts in both gravity directions, since it uses the absolute y.
			if (Mathf.Abs(contactPoint.normal.y) < 0.4f)
			{
				// 90 degrees hit
				m_hitFromSides = true;
				m_lastTimeCollidedFromSides = Time.time;
			}
		}
	}

	void OnCollisionExit(Collision collisionInfo)
	{
		// Goes airborne unless UpdateGrounding confirms ground through the failsafe or the ray
		// probe.
		if (!UpdateGrounding())
		{
			SetNotGrounded();
			m_groundVelocity = Vector3.zero;
		}

		Collider col = collisionInfo.collider;
		if (col)
		{
			if (col.gameObject.layer == breakableLayer)
			{
				m_breakableSurfaces.Remove(col);
			}
		}
	}

	/// <summary>
	/// Resets the ground direction to world right for air steering and snapshots velocity for the
	/// landing speed fix.
	/// </summary>
	void SetNotGrounded()
	{
		m_hitFromSides = false;
		m_groundForward = Vector3.right;
		m_lastInAirRigidbodyVelocity = rigidbody.velocity;
	}
	
	/// <summary>
	/// Searches by the "Player" tag on every access, and returns null if nothing is tagged.
	/// </summary>
	public static Character player
	{
		get
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (!player)
				return null;
			
			return player.GetComponent<Character>();
		}
	}

	/// <summary>
	/// Attaches to a swing target with a spring joint, reusing an existing joint. Asking again for
	/// the current target does nothing.
	/// </summary>
	public void RequestSwing(SwingTarget target)
	{
		if (m_swingTarget == target)
		{
			return;
		}

		if (m_animClipSwing)
		{
			m_animClipSwing.normalizedTime = 0.0f;
		}

		m_swingTarget = target;
		SpringJoint springJoint = GetComponent<SpringJoint>();
		if (!springJoint)
		{
			springJoint = gameObject.AddComponent<SpringJoint>();
		}

		// Reset the position
		Vector3 savedPosition = m_transform.position;

		// The character sits on the target while the joint is configured and connected, then its
		// position is restored.
		m_transform.position = target.transform.position;
		springJoint.minDistance = 0.4f;
		springJoint.maxDistance = 4.0f;
		springJoint.spring = 8.0f;
		springJoint.damper = 2.0f;
		springJoint.anchor = Vector3.zero;
		springJoint.connectedBody = target.rigidbody;

		m_transform.position = savedPosition;

		gameManager.NotifySwingStarted();

		target.StartSwing();
	}

	/// <summary>
	/// Destroys the joint and notifies the target and game manager. It does nothing when not
	/// swinging.
	/// </summary>
	public void ReleaseSwing()
	{
		if (m_swingTarget)
		{
			GameObject.Destroy(GetComponent<SpringJoint>());
			m_swingTarget.EndSwing();
			m_swingTarget = null;

			gameManager.NotifySwingEnded();
		}
	}

	public void Kill()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Makes considerTeleporting true until Teleport runs, and drops any sticky surface.
	/// </summary>
	public override void BeginTeleport()
	{
		m_isBeingTeleported = true;
		Unstick();
	}

	/// <summary>
	/// The skinned renderer follows this component's enabled state.
	/// </summary>
	public void OnEnable()
	{
		if (m_skinnedMeshRenderer)
		{
			m_skinnedMeshRenderer.enabled = true;
		}
	}

	public void OnDisable()
	{
		if (m_skinnedMeshRenderer)
		{
			m_skinnedMeshRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Moves, reorients and re-velocities the character in one step. The old trail is left behind
	/// to expire after 2 s, and a cleared clone takes its place.
	/// </summary>
	public override void Teleport(Vector3 newPos, Quaternion newRot, Vector3 newVel)
	{
		m_isBeingTeleported = false;
		m_lastTimeExitedTeleport = Time.time;

		if(m_trailRenderer)
		{
			// Instantiate the trail and make it a a seperate child to keep
			// The trail alive after teleportation
			GameObject clonedTrail = GameObject.Instantiate(m_trailRenderer.gameObject) as GameObject;
			clonedTrail.transform.parent = m_trailRenderer.transform.parent;
			clonedTrail.transform.localPosition = m_trailRenderer.transform.localPosition;
			clonedTrail.transform.localRotation = m_trailRenderer.transform.localRotation;
			clonedTrail.name = m_trailRenderer.gameObject.name;
			m_trailRenderer.transform.parent = null;

			Killer killer = m_trailRenderer.gameObject.AddComponent<Killer>();
			killer.m_killTimer = 2.0f;

			m_trailRenderer = clonedTrail.GetComponent<CartoonTrail>();
			m_trailRenderer.ClearTrail();
		}
		
		// Rotation is snapped, with no easing, and the base is derived so that base times gravity
		// equals newRot.
		m_transform.position = newPos;
		rigidbody.velocity = newVel;

		// Snap out rotation and position to the new coordinates (no slerp)
		SnapGravityRotation();
		m_rotationBase = newRot * Quaternion.Inverse(m_rotationGravity);
		SetRotation(newRot);
		ReleaseSwing();

		// LateUpdate applies this velocity again after the physics step.
		m_overrideLateRigidbodyVelocity = newVel;

		// Go extra extra far away
		m_lastTimeGrounded = Time.time - 2.0f;
		// The grounding stamp is backdated 2 s, so the character starts airborne. The frame stamp
		// keeps considerTeleporting true for three more frames.
		m_frameTeleported = Time.frameCount;

		// Crystals that were being pulled are released where they are.
		m_crystalsInMagnet.Clear();
	}

	/// <summary>
	/// Applies one hit: a shield absorbs it if any remain, otherwise a hitpoint is lost and
	/// knockback applies. The cooldown depends on what the previous hit struck.
	/// </summary>
	public void GiveDamage(Hazard hazard)
	{
		if (m_dead)
			return;

		int lastHitpoints = gameSession.m_hitpoints;

		float diffTime = Time.time - m_lastTimeTookDamage;
		
		if (m_lastHitpointTarget == HitpointTarget.Default
				&& diffTime < gameData.m_damageInterval)
		{
			return;
		}

		if (m_lastHitpointTarget == HitpointTarget.Shield
				&& diffTime < gameData.m_damageIntervalShields)
		{
			return;
		}

		// In god mode hitpoints stay but cooldown, knockback and notifications still happen.
		HitpointTarget target = HitpointTarget.Default;
		if (profile.shields > 0)
		{
			target = HitpointTarget.Shield;
			profile.shields--;

			if (profile.shields == 0)
			{
				gameManager.NotifyShieldsDepleted();
			}
		}
		else
		{
			if(!m_godMode)
				gameSession.m_hitpoints--;

			// Knockback points away from the hazard's knockback centre with y scaled. Current
			// velocity is halved, then amount times 5 along that direction is added, so an amount
			// of 2 adds 10 units per second.
			if (hazard.m_knockbackAmount > 0.0f)
			{
				m_effectNormalCollision.particleEmitter.Emit();
				Vector3 collisionVelocity = m_transform.position - hazard.transform.TransformPoint(hazard.m_knockbackCenter);
				collisionVelocity.Normalize();
				collisionVelocity.y *= hazard.m_scaleY;

				rigidbody.velocity = rigidbody.velocity * 0.5f + hazard.m_knockbackAmount * collisionVelocity * 5.0f;
			}
		}

		m_lastHitpointTarget = target;
		m_lastTimeTookDamage = Time.time;
		
		gameManager.NotifyDamageTaken(target);

		// Death is reported only on the hit that crosses from positive to zero or below.
		if (lastHitpoints > 0 && gameSession.m_hitpoints <= 0)
		{
			gameManager.NotifyCharacterDied(this);
		}
	}

	/// <summary>
	/// Marks the character dead. With a ragdoll prefab it hides itself and spawns the ragdoll for
	/// the camera to follow. Without one, the camera stops.
	/// </summary>
	public void NotifyCharacterDied()
	{
		ReleaseSwing();
		m_dead = true;

		if (m_ragdollTestPrefab)
		{
			gameObject.SetActive(false);
			Transform deadDude = GameObject.Instantiate(m_ragdollTestPrefab) as Transform;

			deadDude.position = m_Mesh.transform.position;
			deadDude.rotation = m_Mesh.transform.rotation;

			Rigidbody[] rigidbodies = deadDude.GetComponentsInChildren<Rigidbody>();
			// The body mass is split evenly, so mass 1 over 10 bones gives 0.1 each. Each bone
			// inherits the body velocity plus a random 7.5 spread and 2 upward.
			float splitMass = rigidbody.mass / rigidbodies.Length;

			foreach (Rigidbody r in rigidbodies)
			{
				r.velocity = rigidbody.velocity + UnityEngine.Random.onUnitSphere * 7.5f + Vector3.up * 2.0f;
				r.angularVelocity = rigidbody.angularVelocity;
				r.mass = splitMass;
			}

			followingCamera.targetOverrideObject = deadDude;

			deadDude.parent = temporaryContainer;
			if (deadDude.parent == null)
			{
				Debug.Log("WTF no temporary container");
				Debug.DebugBreak();
			}
		}
		else
		{
			followingCamera.Stop();
		}
	}

	/// <summary>
	/// The AlwaysTurbo endless type gets a single hitpoint, and everything else gets three.
	/// </summary>
	public void RechargeHitpoints()
	{
		if (gameManager.endlessType == GameManager.EndlessType.AlwaysTurbo)
		{
			gameSession.m_hitpoints = 1;
		}
		else
		{
			gameSession.m_hitpoints = 3;
		}
	}

	/// <summary>
	/// Revives the character. Accelerating and TimeRace keep their current hitpoints, and the pose
	/// is reset to upright for the current gravity.
	/// </summary>
	internal void MakeAlive()
	{
		m_dead = false;

		if (gameManager.endlessType != GameManager.EndlessType.Accelerating
				&& gameManager.endlessType != GameManager.EndlessType.TimeRace)
		{
			RechargeHitpoints();
		}

		SetPoseAccordingToGravity();
	}

	public void NotifyCrystalBoostEnded()
	{
		// Ending a crystal boost also ends any turbo boost and crossfades into the boost-fail clip
		// over 0.1 s when that clip exists.
		if (m_effectHardCollision)
		{
			m_effectHardCollision.particleEmitter.Emit();
		}

		// Reset turbo boost
		m_timePerformedBoostPlatformBoost = 0.0f;

		// Play the boost fail animation if one exists
		if (m_animClipBoostFail)
		{
			m_Mesh.animation.CrossFade(m_animClipBoostFail.name, 0.1f);
		}
	}


	/// <summary>
	/// Drops or lifts the character onto the Default or Gameplay layers below its feet. If nothing
	/// is found within the range, the position is unchanged.
	/// </summary>
	internal void SnapToGround()
	{
		RaycastHit hit;

		Vector3 characterUp = m_transform.up;
		Vector3 castStart = -characterUp * 0.95f;
		Vector3 castPosition = m_transform.position + castStart;
		// The two layers have separate bits, so adding them builds the combined mask.
		int layer = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("Gameplay"));

		float maximumHeight = 5.0f;

		if (Physics.gravity.y > 0.0f)
		{
			maximumHeight = 15.0f;
		}

		if (Physics.Raycast(castPosition, -characterUp, out hit, maximumHeight, layer))
		{
			// The cast starts 0.95 below the centre, and the final centre sits 0.9975 (0.95 times
			// 1.05) above the hit along up. The search reaches 5 units, or 15 under reversed
			// gravity.
			m_transform.position = hit.point - castStart * 1.05f;
		}
	}

	/// <summary>
	/// Sets the gravity rotation directly, with the same rule FixedUpdate eases toward.
	/// </summary>
	internal void SnapGravityRotation()
	{
		Quaternion targetGravityRotation = Quaternion.identity;
		if (Physics.gravity.y > 0.0f)
			targetGravityRotation = Quaternion.AngleAxis(180.0f, Vector3.right);

		m_rotationGravity = targetGravityRotation;
	}

	/// <summary>
	/// Upright for the current gravity, with the base rotation cleared.
	/// </summary>
	internal void SetPoseAccordingToGravity()
	{
		m_rotationBase = Quaternion.identity;

		Quaternion finalRotation = m_rotationBase * m_rotationGravity;
		SetRotation(finalRotation);
	}

	/// <summary>
	/// Keeps momentum through a broken surface: it restores the last physics-step velocity, empties
	/// the breakable list and arms FixedUpdate's 0.1 s velocity restore.
	/// </summary>
	internal void NotifyJustBrokeSomething(Breakable breakable, Vector3 moveDir)
	{
		float gravityDir = (Physics.gravity.y < 0.0f) ? 1.0f : -1.0f;
		m_breakableSurfaces.Clear();

		m_lastTimeFallThroughBreakable = Time.time;
		m_lastRigidbodyVelocityBreakable = m_lastRigidbodyVelocity;
		rigidbody.velocity = m_lastRigidbodyVelocityBreakable;
		SetNotGrounded();
		m_lastInAirRigidbodyVelocity = m_lastRigidbodyVelocityBreakable;
		m_lastTimeGrounded = Time.time;
		// When moving with gravity, as when falling through a floor, the grounding stamp is set
		// 0.05 s ahead, so considerGrounded stays true that much longer.
		if (moveDir.y * gravityDir < 0.0f)
		{
			m_lastTimeGrounded = Time.time + 0.05f;
		}

		// Re-runs jump handling with the last reported button state, so a held jump keeps its hold
		// curve.
		PerformJump(m_buttonDown);
	}
}
