/*
 * Passes swing start and end calls up the hierarchy as SwingStarted and SwingEnded messages,
 * without requiring a receiver.
 */
using UnityEngine;

public class SwingTarget : MonoBehaviour {
	public void StartSwing()
	{
		SendMessageUpwards("SwingStarted", SendMessageOptions.DontRequireReceiver);
	}
	
	public void EndSwing()
	{
		SendMessageUpwards("SwingEnded", SendMessageOptions.DontRequireReceiver);
	}
}
