/*
 * Moves objects tagged Player or Box from one portal to its m_destination. Trigger entry starts
 * Teleport, which steers the object into the portal, hides it, adjusts the following camera and
 * then waits for TeleportExit. TeleportExit maps the rotation and velocity from the entry portal's
 * frame into the exit portal's frame, limits the speed and exit angle, and places the object. The
 * game manager is notified at the start, at entry and at exit. With m_triggerLevelCompleted, a
 * Player ends the level after the exit step.
 */
using UnityEngine;
using System.Collections;

public class Portal : JALTAVELMonoBehaviour {
    public ParticleEmitter PortalEffect;
    /// <summary>
    /// Passed with the PlayCharacterHappy event once an exit finishes.
    /// </summary>
    [HideInInspector]
    public float m_CharacterVOPropability;
    
    /// <summary>
    /// When unset, Teleport only hides the object and no exit follows.
    /// </summary>
    [HideInInspector]
    public Portal m_destination;
	
    public SoundObject m_soundOverride;

    [HideInInspector]
    public bool m_triggerLevelCompleted = false;
    /// <summary>
    /// Read from the entry portal in TeleportExit. The camera is aimed at the exit point while the
    /// delay runs.
    /// </summary>
    [HideInInspector]
    public float m_spawnDelay = 0f;
    /// <summary>
    /// Applied to the camera on entry and reset to 0 after the exit.
    /// </summary>
    [HideInInspector]
    public float m_cameraIntegrationSpeedOverride = 0f;
    /// <summary>
    /// Read from the entry portal, and used only for Player characters with a destination.
    /// </summary>
    [HideInInspector]
    public bool m_snapCamera = false;
    /// <summary>
    /// Read from the destination portal. The camera area is switched on entry when it differs from
    /// the current one.
    /// </summary>
    [HideInInspector]
    public CameraArea m_cameraAreaOverride;
    /// <summary>
    /// Read from the exit portal. The object waits there until the button input condition in
    /// TeleportExit is met.
    /// </summary>
    [HideInInspector]
    public bool m_userControlledSpawning = false;
    [HideInInspector]
    public bool m_forceUpStraight = false;
    [HideInInspector]
    public PortalOutputGravity m_portalOutputGravity = PortalOutputGravity.Unchanged;

    public string m_eventToGameManager = string.Empty;

    [HideInInspector]
    public float m_delayBeforeLevelComplete = 1.0f;

    /// <summary>
    /// Largest angle, in degrees, allowed between the exit velocity and the exit portal's right
    /// axis.
    /// </summary>
    [HideInInspector]
    public float m_outputAngleDeviation = 15f;
    /// <summary>
    /// Exit speed limits of the output portal. Slower exits are raised to m_speedMin and faster
    /// ones are clamped to m_speedMax.
    /// </summary>
    [HideInInspector]
    public float m_speedMin = 12f;
    [HideInInspector]
    public float m_speedMax = 20f;

    /// <summary>
    /// Entries less than one second after the last teleport started are ignored.
    /// </summary>
    protected float m_lastTimeWasUsed;

    public void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box") {
            if (Time.time - m_lastTimeWasUsed > 1f) {
                StartCoroutine( Teleport(col.gameObject) );
            }
            else {
                // skip
            }
        }
    }

    private IEnumerator Teleport (GameObject go) {
        m_lastTimeWasUsed = Time.time;

        Character character = null;
        character = go.GetComponent<Character>();
        
        gameManager.NotifyTeleportingStarted(this);
        if (character) {
            // A dead character is reported as teleporting but goes no further.
            if (character.isDead) yield break;
            
            character.BeginTeleport();
        }

        Vector3 rigidVelocity = go.rigidbody.velocity;
        // For characters, the recorded last velocity is used instead of the rigidbody's current
        // one.
        if (character) rigidVelocity = character.lastRigidbodyVelocity;

        // Target point 1.5 units along the portal's right axis. Steering stops within 0.4 units of
        // it.
        Vector3 pointInside = transform.position + transform.right * 1.5f;
        Vector3 dirInside = pointInside - go.transform.position;
        float dist = dirInside.magnitude;
        // Speed is at least 5, so slow objects are still pulled in.
        float rigidSpeed = Mathf.Max(5f, rigidVelocity.magnitude);
        Vector3 curVel = rigidVelocity;
        go.rigidbody.isKinematic = true;
        
        Transform t = go.transform;
        Vector3 pos = t.position;
        // Each frame moves half a step with the old velocity, blends the velocity toward the
        // target direction at rate 10 times dt (0.2 at dt 0.02), then moves the second half step.
        // The tracked pos runs ahead of the transform by that second half step.
        while (dist > 0.4f) {
            yield return null;

            Vector3 diff = pointInside - pos;
            dist = diff.magnitude;
            Vector3 targetVel = rigidSpeed * diff / dist;
            Debug.DrawRay(pos, targetVel, Color.green);
            Debug.DrawRay(pos, curVel, Color.red);
            pos += curVel * Time.deltaTime * 0.5f;
            t.position = pos;
            curVel = Vector3.Lerp(curVel, targetVel, Time.deltaTime * 10f);
            pos += curVel * Time.deltaTime * 0.5f;
        }

        StartCoroutine( PortalEffectsEnter() );

        gameManager.NotifyTeleportedEntered(this);
        go.SetActive(false);

        FollowingCamera fc  = Camera.main.GetComponent<FollowingCamera>();
        fc.ResetPrediction();
        // Only a positive override is applied; zero leaves the camera's current speed.
        if (m_cameraIntegrationSpeedOverride > 0f) {
            fc.integrationSpeedOverride = m_cameraIntegrationSpeedOverride;
        }
        if (character && character.gameObject.tag == "Player" && m_destination) {
            if (m_destination.m_cameraAreaOverride && m_destination.m_cameraAreaOverride != fc.cameraArea) {
                fc.cameraArea = m_destination.m_cameraAreaOverride;
            }

            if (m_snapCamera) {
                fc.Snap();
            }
        }
        
        if (m_destination) {
            // Waits for the exit to finish, so level completion below happens after the object
            // reappears.
            yield return StartCoroutine( TeleportExit(go, rigidVelocity, m_destination) );
        }

        if (character && character.gameObject.tag == "Player" && m_triggerLevelCompleted) {
            character.gameObject.SetActive(false);
            gameManager.NotifyEndPortalReached(m_delayBeforeLevelComplete);
            fc.Stop();
        }
    }

    /// <summary>
    /// Runs only the exit step with this portal as both entry and exit frame. The rotation and
    /// velocity keep their world values, apart from the speed and angle limits.
    /// </summary>
    public void DoTeleportExit(GameObject go, Vector3 velocity) {
        StartCoroutine( TeleportExit(go, velocity, this) );
    }

    private IEnumerator TeleportExit(GameObject go, Vector3 rigidVelocity, Portal outputPortal) {
        FollowingCamera fc = followingCamera;

        Vector3 newPos = outputPortal.transform.position;
        // The object appears 0.1 units in front of the exit portal along its right axis.
        newPos += outputPortal.transform.right * 0.1f;

        // Gravity is switched one frame before the object reappears.
        EnsureCorrectOutputGravity(outputPortal, true);

        yield return null;
        
        
        // Keeps the object's rotation relative to the portal. An exit portal turned 90 degrees
        // from the entry turns the object by 90 degrees too.
        Quaternion newRot = outputPortal.transform.rotation * Quaternion.Inverse( transform.rotation )
            * go.transform.rotation;
        
        // Upright mode drops the mapped rotation. A character takes the pose that matches the
        // current gravity, and any other object gets the identity rotation.
        if (outputPortal.m_forceUpStraight) {
            newRot = Quaternion.identity;
            
            Character chr = go.GetComponent<Character>();
            if (chr) {
                chr.SnapGravityRotation();
                chr.SetPoseAccordingToGravity();

                newRot = chr.transform.rotation;
            }
        }

        if (m_spawnDelay > 0f) {
            fc.targetOverride = newPos;
            yield return new WaitForSeconds(m_spawnDelay);
        }
        
        float timeStartedToSpawn = Time.time;
        
        if (outputPortal.m_userControlledSpawning) {
            
            go.transform.position = newPos;

            // Waits until both the last button release and the last press happened no earlier than
            // 0.25 seconds before spawning began, and the press is the more recent. Example: a
            // release 0.1 seconds before and a press 0.5 seconds after spawning began ends the
            // wait.
            while (character.lastTimeButtonWasUp - timeStartedToSpawn < -0.25f
                 || character.lastTimeButtonWasDown - timeStartedToSpawn < -0.25f
                || character.lastTimeButtonWasUp > character.lastTimeButtonWasDown) {
                yield return null;
            }
        }
        
        go.SetActive(true);

        // Converts the velocity into the entry portal's local space, then back out through the
        // exit portal.
        Vector3 newVel = outputPortal.transform.TransformDirection(
            transform.InverseTransformDirection( rigidVelocity )
            );

        Vector3 normal = outputPortal.transform.right;
        Vector3 velDir = newVel.normalized;
        
        // Example with limits 12 and 20: speed 5 becomes 12 and speed 30 becomes 20, both keeping
        // their direction. A zero velocity has no direction and stays zero.
        if (newVel.sqrMagnitude < outputPortal.m_speedMin*outputPortal.m_speedMin) {
            newVel = velDir * outputPortal.m_speedMin;
        } else {
            newVel = Vector3.ClampMagnitude(newVel, outputPortal.m_speedMax);
        }

        // If the direction lies farther from the normal than the allowed angle (dot below its
        // cosine), it is rebuilt on the cone's edge in the same plane, keeping the speed. At 15
        // degrees, a 40-degree exit becomes 15 degrees.
        float dot = Vector3.Dot(normal, velDir);

        float dotCos = Mathf.Cos(Mathf.Deg2Rad*outputPortal.m_outputAngleDeviation);
        float dotSin = Mathf.Sin(Mathf.Deg2Rad*outputPortal.m_outputAngleDeviation);
        if (dot < dotCos ) {
            Vector3 side = (velDir - normal*dot).normalized;
            Vector3 newDir = normal*dotCos + side * dotSin;
            newVel = newDir * newVel.magnitude;
        }
        
        go.rigidbody.isKinematic = false;
        Character teleported = go.GetComponent<Character>();
        // Characters place themselves through Teleport; other objects are set directly.
        if (teleported) teleported.Teleport(newPos, newRot, newVel);
        else {
            go.transform.position = newPos;
            go.transform.rotation = newRot;
            go.rigidbody.velocity = newVel;
        }
        StartCoroutine( PortalEffectsExit() );
        gameManager.NotifyTeleportedExited(outputPortal);

        yield return null;
        
        // Sets the velocity again one frame after placement, then clears the camera overrides.
        go.rigidbody.velocity = newVel;
        fc.integrationSpeedOverride = 0f;
        fc.targetOverride = Vector3.zero;
        gameManager.NotifyEvent("PlayCharacterHappy",m_CharacterVOPropability);
    }

    /// <summary>
    /// Turns on the entry portal's emitter for half a second.
    /// </summary>
    private IEnumerator PortalEffectsEnter () {
        if (PortalEffect) {
            PortalEffect.emit = true;
            yield return new WaitForSeconds(0.5f);
            PortalEffect.emit = false;
        }
    }

    /// <summary>
    /// Uses this portal's m_destination, which is the exit portal when called from Teleport.
    /// </summary>
    private IEnumerator PortalEffectsExit () {
        if (m_destination && m_destination.PortalEffect) {
            m_destination.PortalEffect.emit = true;
            yield return new WaitForSeconds(0.5f);
            m_destination.PortalEffect.emit = false;
        }
    }


    public void OnDrawGizmos () {
        if (m_destination) {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, m_destination.transform.position);
        }
    }

    /// <summary>
    /// For a portal with no destination, draws the allowed exit cone as two 2-unit rays at plus and
    /// minus m_outputAngleDeviation around the local right axis.
    /// </summary>
    public void OnDrawGizmosSelected () {
        if (!m_destination) {
            Gizmos.color = Color.green;
            
            float angle = Mathf.Deg2Rad*m_outputAngleDeviation;
            
            Vector3 a = new Vector3( Mathf.Cos(angle), Mathf.Sin(angle) );
            Vector3 b = new Vector3( Mathf.Cos(-angle), Mathf.Sin(-angle) );
            
            Gizmos.DrawRay(transform.position, transform.TransformDirection(a) * 2);
            Gizmos.DrawRay(transform.position, transform.TransformDirection(b) * 2);
        }
    }

    /// <summary>
    /// Parks an object hidden and kinematic at the portal's centre.
    /// </summary>
    internal void PutInsidePortal(GameObject go) {
        go.transform.position = transform.position;
        go.SetActive(false);
        go.rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Maps the exit portal's gravity mode onto the game manager's gravity calls. Unchanged does
    /// nothing, and ingame is passed through to the chosen call.
    /// </summary>
    internal static void EnsureCorrectOutputGravity(Portal outputPortal, bool ingame) {
        GameManager gm = GameManager.GetInstance();
        switch (outputPortal.m_portalOutputGravity) {
            case PortalOutputGravity.Unchanged:
                break;
            case PortalOutputGravity.ToNormal:
                gm.SetNormalGravity(ingame);
                break;
            case PortalOutputGravity.ToReverse:
                gm.SetReverseGravity(ingame);
                break;
            case PortalOutputGravity.Toggle:
                gm.NotifyToggleGravity(ingame);
                break;
        }
    }
}
