/*
 * Sets this object's local scale, and optionally a slider's full size, from stored width, height
 * and depth values multiplied by an atlas scale multiplier. Start fills any zero dimension from
 * the current scale and then requests an update. In play mode Update only works on frames where
 * the inherited update flag is set.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Scale")]
[ExecuteInEditMode]
public class UIScale : UIAnchorBase
{
	public float m_width;
	public float m_height;
	public float m_z;
	public bool m_affectZ;
	public bool m_affectScale = true;
	public bool m_affectWidgets;
	public bool m_retainAspectRatioForTexture;
	public bool m_retainHeightForTexture;
	
	public void Start()
	{
		// Zero counts as unset and is taken from the existing local scale on that axis.
		if (m_width == 0)
			m_width = transform.localScale.x;
		
		if (m_height == 0)
			m_height = transform.localScale.y;
		
		if (m_z == 0)
			m_z = transform.localScale.z;
		
		UpdateNow();
	}

	void OnEnable() {UpdateNow();}

	void OnAtlasChanged() {UpdateNow();}

	public override void Update ()
	{
		if (!enabled) return;
		// Outside play mode the flag is not checked, so every editor Update recomputes.
		if (!m_updateNow && Application.isPlaying) return;
		m_updateNow = false;
		m_lastFrameUpdated = Time.frameCount;
		if (m_extraDependencies != null) UIAnchorBase.EnsureAnchorsUpdated(null, m_extraDependencies);
		if (!enabled) return;
		UIAtlas atlas = null;
		// The multiplier comes from the first child sprite's atlas, else from any UISprite in the
		// scene; with neither, it stays 1.
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (!sprite)
			sprite = FindObjectOfType(typeof(UISprite)) as UISprite;

		if (sprite)
			atlas = sprite.atlas;

		float scaleMult = 1f;
		
		if (atlas)
			scaleMult = atlas.scaleMultiplier;

		float width = m_width;
		float height = m_height;

		if (m_retainAspectRatioForTexture) {
			UITexture texture = GetComponent <UITexture>();
			if (texture) {
				Texture tex = texture.mainTexture;
				if (tex) {
					// Example: a 200x100 texture with m_height 50 gives width 50 * 2 = 100;
					// otherwise height is derived from m_width the same way.
					if (m_retainHeightForTexture) {
						float aspectRatio = (float)tex.width / tex.height;
						width = m_height * aspectRatio;
					} else {
						float aspectRatio = (float)tex.height / tex.width;
						height = m_width * aspectRatio;
					}
				}
			}
		}
				
		// Nothing is written when either dimension is zero or negative.
		if (width > 0 && height > 0)
		{
			if (m_affectScale)
			{
				if (m_affectZ)
					transform.localScale = new Vector3(width * scaleMult, height * scaleMult, m_z * scaleMult);
				else
					transform.localScale = new Vector3(width * scaleMult, height * scaleMult, transform.localScale.z);
			}

			if (m_affectWidgets)
			{
				UISlider s = GetComponent<UISlider>();
				
				if (s)
					s.fullSize = new Vector2(width * scaleMult, height * scaleMult);
			}
		}
	}
}
