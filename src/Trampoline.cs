/*
 * Registers itself with a Character entering its trigger if tagged Player or Box. On exit it
 * unregisters only if it is still that character's trampoline, so leaving one overlapping
 * trampoline doesn't clear another. Activate plays the optional animation and sound and sends a
 * PlayCharacterHappy event with m_CharacterVOPropability.
 */
using UnityEngine;

public class Trampoline : JALTAVELMonoBehaviour 
{
	public Transform m_objectToAnimate;
	public string m_animName;
	public SoundObject m_soundTrampoline;
	public float m_CharacterVOPropability = 0.5f;
	
	public float m_velocity = 5.0f;
	public float m_sideVelocityClamp = 5.0f;

	protected AudioSource m_audioSource;
	
	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box")
		{
			Character ch = col.gameObject.GetComponent<Character>();
			ch.SetTrampoline(this);
		}
	}
	
	public void OnTriggerExit(Collider col)
	{
		if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box")
		{
			Character ch = col.gameObject.GetComponent<Character>();
			if (ch.trampoline == this)
				ch.SetTrampoline(null);
		}
	}
	
	public void Activate()
	{
		if (m_objectToAnimate) {
			m_objectToAnimate.animation.Play(m_animName);
		}
		if (m_soundTrampoline) {
			gameManager.PlayOneShot(m_soundTrampoline, ref m_audioSource, "Trampoline", transform);
		}
		gameManager.NotifyEvent ("PlayCharacterHappy", m_CharacterVOPropability);
	}
}
