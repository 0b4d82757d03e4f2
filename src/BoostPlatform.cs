/*
 * Gives a Player or Box that enters the trigger a boost of m_duration and raises a danger voice
 * event with m_CharacterVOPropability. Entries within two seconds of m_timeLastUsed are ignored.
 */
using UnityEngine;

public class BoostPlatform : JALTAVELMonoBehaviour
{
	public float m_duration = 2.0f;
	public float m_CharacterVOPropability = 0.5f;
	protected float m_timeLastUsed = -1000.0f;

	public float timeLastUsed {
		get { return m_timeLastUsed; }
		set { m_timeLastUsed = value; }
	}

	public void OnTriggerEnter(Collider col)
	{
		// Only one at a time:
		if (Time.time - m_timeLastUsed < 2.0f) {
			return;
		}

		if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box") {
			Character c = col.gameObject.GetComponent<Character>();
			c.SetBoostPlatform(m_duration);
			gameManager.NotifyEvent("PlayCharacterDanger", m_CharacterVOPropability, null);
		}
	}
}
