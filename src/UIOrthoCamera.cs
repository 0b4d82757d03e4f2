using UnityEngine;

/// <summary>
/// Attaching this script to a camera will automatically make it orthographic and will match the screen dimensions to its own.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
[RequireComponent(typeof(Camera))]
public class UIOrthoCamera : MonoBehaviour
{
	Camera	mCam;
	Transform mTrans;

	void Start ()
	{
		mCam = camera;
		mTrans = transform;
		mCam.orthographic = true;
	}

	void Update ()
	{
		// orthographicSize is half the viewport's height in pixels, times the lossy y scale. For a
		// full-screen rect, 720 pixels high, at scale 1, this gives 360, so one world unit equals
		// one pixel.
		float aspect  = (mCam.rect.yMin * Screen.height);
		float aspect2 = (mCam.rect.yMax * Screen.height);
		float newSize = (aspect2 - aspect) * 0.5f * mTrans.lossyScale.y;
		// Writing only on a real change avoids a redundant assignment each frame.
		if (!Mathf.Approximately(mCam.orthographicSize, newSize))
		{
			mCam.orthographicSize = newSize;
		}
	}
}
