/*
 * Gives UI anchors a shared per-frame update protocol and a lazily cached scale factor. UpdateNow
 * raises m_updateNow and calls Update, where subclasses do their work. EnsureUpdatedThisFrame
 * compares m_lastFrameUpdated, which subclasses set, with Time.frameCount, so an anchor pulled in
 * by others is updated at most once per frame. EnsureAnchorsUpdated applies this to every anchor
 * under a transform and to a dependency list.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class UIAnchorBase : MonoBehaviour
{
    public bool m_updateNow;
    public bool m_debug;

    protected int m_lastFrameUpdated;

    protected float scaleMultiplier;
    public UIAnchorBase[] m_extraDependencies;

    public virtual void Update()
    {
    }

    public void UpdateNow()
    {
        m_updateNow = true;
        Update();
    }


    public void EnsureUpdatedThisFrame()
    {
        if (m_lastFrameUpdated != Time.frameCount)
        {
            UpdateNow();
        }
        else
        {
            if (this.m_debug)
            {
                Debug.Log("[" + Time.frameCount + "] already updated " + this.name, this.gameObject);
            }
        }
    }

    public static void EnsureAnchorsUpdated(Transform reference, UIAnchorBase[] extraDependencies)
    {
        if (reference)
        {
            // GetComponentsInChildren also returns anchors on the reference object itself, so its
            // own anchor is included.
            UIAnchorBase[] referenceAnchors = reference.GetComponentsInChildren<UIAnchorBase>();
            foreach (UIAnchorBase referenceAnchor in referenceAnchors)
            {
                referenceAnchor.EnsureUpdatedThisFrame();
            }
        }

        if (extraDependencies != null)
        {
            foreach (UIAnchorBase anchor in extraDependencies)
            {
                anchor.EnsureUpdatedThisFrame();
            }
        }
    }

    void OnAtlasChanged()
    {
        // Zero marks the multiplier as not yet computed, so the next EnsureScaleMultiplier call
        // looks it up again.
        scaleMultiplier = 0f;
        m_updateNow = true;
    }

    protected void EnsureScaleMultiplier()
    {
        if (scaleMultiplier == 0f)
        {
            // Defaulting to 1 before the lookup means a widget with neither atlas nor font ends at
            // 1 and is not searched again.
            scaleMultiplier = 1f;
            UIAtlas atlas = null;
            UISprite widget = gameObject.GetComponentInChildren<UISprite>();
            if (widget)
            {
                atlas = widget.atlas;
            }
            if (atlas != null)
            {
                scaleMultiplier = atlas.scaleMultiplier;
            }
            else
            {
                UILabel label = gameObject.GetComponentInChildren<UILabel>();
                if (label && label.font)
                {
                    scaleMultiplier = label.font.scaleMultiplier;
                }
            }
        }
    }
}
