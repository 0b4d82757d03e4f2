/*
 * Logs frame-numbered markers from Update, LateUpdate and a coroutine resumed after rendering, to
 * show where each phase falls in a frame.
 */
using UnityEngine;
using System.Collections;

public class FrameEndDebug : MonoBehaviour
{
	private IEnumerator FrameEndFunc ()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			Debug.Log("["+Time.frameCount+"] TRUE FrameEnd");
		} 
	}

	void Start ()
	{
		StartCoroutine(FrameEndFunc());
	}
	
	void Update ()
	{
		Debug.Log("["+Time.frameCount+"] FrameEnd");
	}
	
	void LateUpdate ()
	{
		Debug.Log("["+Time.frameCount+"] LateUpdate End");
	}
}
