/*
 * Runs a crane animation forward or in reverse when swing or sticky start and end messages arrive.
 * Activate and Deactivate only set a target speed. LateUpdate eases the clip speed toward it,
 * cross-fades to the idle clip once fully reversed, and plays start, end or loop sounds by
 * comparing isMoving with the previous frame.
 */
using UnityEngine;

public class AutoCrane : JALTAVELMonoBehaviour
{
	public string m_animName;
	public string m_animNameIdle;
	protected AnimationState m_animState;
	protected AnimationState m_animStateIdle;

	public SoundObject m_sound;
	public Transform m_soundSourceTransform;

	/// <summary>
	/// Eased toward m_targetSpeed, which is +1 forward, -1 reverse, or 0 before the first message.
	/// </summary>
	protected float m_currentSpeed = 0.0f;
	protected float m_targetSpeed = 0.0f;

	protected bool m_wasMoving = false;
	protected AudioSource m_audioSource;
	protected AudioSource m_audioSourceLoop;

	public void Start()
	{
		m_animState = animation[m_animName];
		m_animStateIdle = animation[m_animNameIdle];
	}

	public void OnDisable()
	{
		if (m_audioSource) {
			Destroy(m_audioSource.gameObject);			
		}
		if (m_audioSourceLoop) {
			Destroy(m_audioSourceLoop.gameObject);			
		}
	}

	public void SwingStarted()
	{
		Activate();
	}

	public void SwingEnded()
	{
		Deactivate();
	}

	public void StickyStarted()
	{
		Activate();
	}

	public void StickyEnded()
	{
		Deactivate();
	}

	private void Activate()
	{
		m_targetSpeed = 1.0f;
		// Pulling normalizedTime back into 0..1 makes the clip move at once instead of first
		// crossing the overshoot.
		if (m_animState.normalizedTime < 0.0f)
			m_animState.normalizedTime = 0.0f;
	}

	private void Deactivate()
	{
		m_targetSpeed = -1.0f;
		if (m_animState.normalizedTime > 1.0f)
			m_animState.normalizedTime = 1.0f;
	}

	public bool isMoving {
		// False before any message, since the target speed is then 0.
		get { return m_targetSpeed > 0.0f && m_animState.normalizedTime < 1.0f || m_targetSpeed < 0.0f && m_animState.normalizedTime > 0.0f; }
	}

	public void LateUpdate()
	{
		if (Time.timeScale == 0.0f)		// Only update when time is passing
			return;

		// With factor 5*dt, at 60 fps each frame closes about 8% of the gap to the target.
		m_currentSpeed = Mathf.Lerp(m_currentSpeed, m_targetSpeed, 5.0f * Time.deltaTime);
		m_animState.speed = m_currentSpeed;

		// Fully reversed: idle plays if named, otherwise nothing is cross-faded.
		if (m_targetSpeed < 0.0f && m_animState.normalizedTime <= 0.0f) {
			if (!string.IsNullOrEmpty(m_animNameIdle)) {
				animation.CrossFade(m_animNameIdle);
			}
		}
		else {
			animation.CrossFade(m_animName);
		}

		bool moving = isMoving;
		// Loop pitch runs from 0.7 at rest to 1.0 at full speed in either direction.
		float moveSpeed = Mathf.Lerp(0.7f, 1.0f, Mathf.Abs(m_currentSpeed));

		if (m_sound != null) {
			if (!m_wasMoving && moving) {
				gameManager.PlayOneShot(m_sound, ref m_audioSource, "AutoCrane", m_soundSourceTransform);
				if (m_audioSourceLoop) {
					m_audioSourceLoop.Stop();
				}
			}
			else if (m_wasMoving && !moving) {
				gameManager.PlayEndSound(m_sound, ref m_audioSource, "AutoCrane", m_soundSourceTransform);
				if (m_audioSourceLoop) {
					m_audioSourceLoop.Stop();
				}
			}
			else if (m_wasMoving && moving) {
				gameManager.PlayLoopSound(m_sound, ref m_audioSourceLoop, "AutoCraneLoop", m_soundSourceTransform);
				m_audioSourceLoop.pitch = moveSpeed;
			}

		}
		m_wasMoving = moving;
	}
}
