/*
 * Shrinks this transform when the screen, optionally divided by the atlas scale multiplier, is
 * below a minimum width or height. It also switches label fonts and table padding between small
 * and large variants. In play mode it only runs when m_updateNow is set, which Start does; in the
 * editor it runs every Update. The scale is the smaller of the two ratios and never exceeds 1.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Reso Scaler")]
public class UIResoScaler : UIAnchorBase {
    public int m_minWidth;
    public int m_minHeight;

    public UIFont m_smallFont;
    public UIFont m_largeFont;

    public Vector2 m_smallPadding = Vector2.zero;
    public Vector2 m_largePadding = Vector2.zero;

    public bool m_useTablePadding;

    public bool m_useAtlasScaling = true;
    public bool m_useScaling = true;

    public List<UILabel> m_labels = new List<UILabel>();

    void Start()
    {
        m_updateNow = true;
    }

    public override void Update()
    {
        if(!enabled)
        {
            return;
        }

        // In the editor the work repeats each frame, so inspector changes show at once.
        if(!m_updateNow && Application.isPlaying)
        {
            return;
        }

        m_updateNow = false;

        m_lastFrameUpdated = Time.frameCount;

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        int refScreenWidth = screenWidth;
        int refScreenHeight = screenHeight;

        if(m_useAtlasScaling)
        {
            EnsureScaleMultiplier();
            refScreenWidth = Mathf.FloorToInt(screenWidth / scaleMultiplier);
            refScreenHeight = Mathf.FloorToInt(screenHeight / scaleMultiplier);
        }

        float scaleAmount = 1f;
        // Set when either minimum is undershot; it picks the small font and padding below,
        // otherwise the large ones.
        bool primaryEnabled = false;

        // Example: a reference width of 800 with m_minWidth 1024 gives 0.78; a zero minimum skips
        // the check.
        if(m_minWidth > 0 && refScreenWidth < m_minWidth)
        {
            scaleAmount = Mathf.Min(scaleAmount, (float)refScreenWidth / m_minWidth);
            primaryEnabled = true;
        }

        if(m_minHeight > 0 && refScreenHeight < m_minHeight)
        {
            scaleAmount = Mathf.Min(scaleAmount, (float)refScreenHeight / m_minHeight);
            primaryEnabled =  true;
        }

        if(m_useScaling)
        {
            transform.localScale = new Vector3(scaleAmount, scaleAmount, 1f);
        }

        if(m_useTablePadding)
        {
            UITable table = GetComponentInChildren<UITable>();

            if(table)
            {
                table.screenPadding = primaryEnabled ? m_smallPadding : m_largePadding;
            }
        }

        if(m_labels != null && m_labels.Count > 0)
        {
            UIFont labelToUse = primaryEnabled ? m_smallFont : m_largeFont;

            // If there is no font for the chosen size, every label is left as it is.
            if(labelToUse)
            {
                foreach(UILabel label in m_labels)
                {
                    label.font = labelToUse;
                    label.MakePixelPerfect();
                }
            }
        }
    }
}
