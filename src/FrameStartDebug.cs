/*
 * Logs frame-numbered markers from Update and LateUpdate, labelled as frame starts.
 */
using UnityEngine;

public class FrameStartDebug : MonoBehaviour {

	void Update ()
	{
		Debug.Log("["+Time.frameCount+"] FrameStart");
	}
	
	void LateUpdate ()
	{
		Debug.Log("["+Time.frameCount+"] LateUpdate Start");
	}
}
