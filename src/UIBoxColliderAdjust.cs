/*
 * Resizes this object's BoxCollider to match a source widget and, when a UISlider is present,
 * keeps the slider's full size and the collider's center in step. Size and center come either from
 * the first child sprite's local scale and position or from the widget bounds relative to the
 * source's parent. Then x and y are scaled by mRelativeScale while the collider's depth is kept.
 * Like the anchors, it runs every frame outside play mode and in play only when flagged or
 * always-updating, and it first brings the source's anchors up to date.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Box Collider Adjust")]
public class UIBoxColliderAdjust : MonoBehaviour
{
    public Transform mSourceWidget;
    public Vector2 mRelativeScale = Vector2.one;
    public bool useSpriteLocalScale;
    private BoxCollider m_Collider;
    private UISlider m_Slider;
    public bool m_updateNow;
    public bool m_updateAlways;
    public bool m_affectPosition;
    public bool m_centered;

    void Awake()
    {
        m_Collider = this.GetComponent<BoxCollider>();
        m_Slider = GetComponent<UISlider>();
    }

    void Start()
    {
        this.m_updateNow = true;
    }
    void OnEnable()
    {
        this.m_updateNow = true;
    }

    void Update()
    {
        if (!m_updateNow && !m_updateAlways && Application.isPlaying)
        {
            return;
        }
        m_updateNow = false;

        if (!m_updateAlways && mSourceWidget)
        {
            // Anchors under the source move first so the bounds measured below are final for this
            // frame.
            UIAnchorBase.EnsureAnchorsUpdated(mSourceWidget, null);
        }

        if (m_Collider && mSourceWidget)
        {
            Vector3 size = m_Collider.size;
            Vector3 center = m_Collider.center;

            if (useSpriteLocalScale)
            {
                UISprite sprite = mSourceWidget.GetComponentInChildren<UISprite>();
                if (sprite)
                {
                    size = sprite.transform.localScale;
                    center = sprite.transform.localPosition;
                }
            }
            else
            {
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(mSourceWidget.parent, mSourceWidget);
                size = bounds.size;
                center = bounds.center;
            }



            size.x *= mRelativeScale.x;
            size.y *= mRelativeScale.y;

            if (size != m_Collider.size)
            {
                size.z = m_Collider.size.z;
                m_Collider.size = size;
            }

            if (m_affectPosition)
            {
                m_Collider.center = center;
            }

            // The slider is compared and set in whole units, so sub-unit changes in the bounds do
            // not reset it.
            Vector2 roundSize = size;
            roundSize.x = Mathf.Round(roundSize.x);
            roundSize.y = Mathf.Round(roundSize.y);


            if (m_Slider && m_Slider.fullSize != roundSize)
            {
                m_Slider.fullSize = roundSize;
                Vector3 offset = Vector3.zero;
                if (!m_centered)
                {
                    if (m_Slider.direction == UISlider.Direction.Horizontal)
                    {
                        // Offsetting by half the size makes the collider run from the origin to
                        // the full length: a 220-wide horizontal slider gets center.x 110,
                        // covering 0 to 220 along x.
                        offset.x = size.x * 0.5f;
                    }
                    else
                    {
                        offset.y = size.y * 0.5f;
                    }
                }
                // This replaces any center set by m_affectPosition above whenever the slider size
                // changed.
                m_Collider.center = offset;
                if (!this.m_updateAlways)
                {
                    m_Slider.Reset();
                }
            }
        }
    }
}
