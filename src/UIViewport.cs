/*
 * Fits this camera's viewport to the screen area between two world-space markers as seen by a
 * source camera, and scales its orthographic size with that area's height.
 */
using UnityEngine;

// This script is useful to embed one camera's view into another
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;
	
	void Start ()
	{
		mCam = camera;
		// Falls back to the main camera when none is assigned in the inspector.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen 800x600 with tl at (100,500) and br at (300,200) gives x 0.125, y 0.333,
			// width 0.25, height 0.5; y comes from br because screen y grows upward.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// With fullSize 1 and a rect height of 0.5, the orthographic size becomes 0.5.
			float createdheight = fullSize * rect.height;

			// Assigns only on change, so an unchanged view is not reset every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != createdheight) mCam.orthographicSize = createdheight;
		}
	}
}
