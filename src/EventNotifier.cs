/*
 * Forwards named events to the game manager with this transform as the source, and the two
 * voice-line helpers also pass a probability. m_DoNotify switches all of them off.
 */
using UnityEngine;

public class EventNotifier : JALTAVELMonoBehaviour
{
	public bool m_DoNotify = true;
	
	public void NotifyGameManager(string eventName)
	{
		if(m_DoNotify) gameManager.NotifyEvent(eventName, null, transform);	
	}
	
	public void NotifyGameManagerCharacterVOHappy(float probability)
	{
		if(m_DoNotify) gameManager.NotifyEvent("PlayCharacterHappy", probability, transform);
	}
	
	public void NotifyGameManagerCharacterVODanger(float probability)
	{
		if(m_DoNotify) gameManager.NotifyEvent("PlayCharacterDanger", probability, transform);
	}	
}
