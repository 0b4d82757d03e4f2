/*
 * Each frame, resizes the clipping width, height or both of the panel on this object to a fraction
 * of the UI camera's pixel area, leaving the first two clip range components untouched.
 */
using UnityEngine;

/// <summary>
/// Helper script that adjusts the panel's clipping range by stretching it to the screen's size.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Stretch Clipping")]
public class UIStretchClipping : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Camera uiCamera;
	public Vector2 relativeSize = Vector2.one;
	public Style style;

	UIPanel mPanel;
	UIRoot mRoot;

	void OnEnable ()
	{
		if (uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}

	void Update ()
	{
		if (uiCamera != null && style != Style.None)
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			Rect rect = uiCamera.pixelRect;
			float sx = rect.width;
			float sy = rect.height;
			// With a manually sized root, pixels are converted to virtual units: a 1536-pixel-high
			// camera and manualHeight 768 give b = 0.5, so 2048x1536 becomes 1024x768.
			if (mRoot != null && !mRoot.automatic && sy > 1f)
			{
				float b = mRoot.manualHeight / sy;
				sx *= b;
				sy *= b;
			}

			Vector4 v = mPanel.clipRange;
			if (style == Style.Horizontal)
			{
				v.z = relativeSize.x * sx;
			}
			else if (style == Style.Vertical)
			{
				v.w = relativeSize.y * sy;
			}
			else
			{
				v.z = relativeSize.x * sx;
				v.w = relativeSize.y * sy;
			}

			// Assigning only on change avoids rewriting the panel's clip range every frame.
			if (mPanel.clipRange != v)
				mPanel.clipRange = v;
		}
	}
}
