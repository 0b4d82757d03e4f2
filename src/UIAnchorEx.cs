/*
 * Positions its transform against a reference's bounds, or the camera's visible area when no
 * reference is set, whenever an update is requested. Update takes the reference's center plus
 * fractions of its half-size and shifts that point back by a fraction of this object's own
 * half-size and by a fraction of the screen size. It then converts the point into the parent's
 * local space, rounds it and may add a half-pixel offset. Before measuring, it brings the
 * reference's anchors and the extra dependencies up to date so their positions are final for this
 * frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Anchor Ex")]
public class UIAnchorEx : UIAnchorBase
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center
    }

    public bool halfPixelOffset = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 relativeOffsetSelf = Vector2.zero;
    public Vector3 screenOffset = Vector3.zero;
    public float depthOffset;

    public bool screenOffsetUseHeightForBothAxes;

    private Transform mTrans;
    private Transform mParent;
    public Transform mReference;
    public bool m_relativeToParent;

    public bool m_UseColliderBoundsFromReference;
    public bool m_UseColliderBoundsFromSelf;

    public Camera uiCamera;
    private bool mIsWindows;
    public bool m_updateAlways;
    public bool m_updateOnlyOnAwake;

    public bool m_affectHorizontal = true;
    public bool m_affectVertical = true;


    void Awake()
    {
        mTrans = transform;
        mParent = transform.parent;
    }

    void Start()
    {
        m_updateNow = true;
    }

    void OnEnable()
    {
        // Only these Windows platforms get the half-pixel shift.
        mIsWindows = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsWebPlayer;
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        
        // With m_updateOnlyOnAwake set, re-enabling does not reposition; the flag raised in Start
        // still gives one initial update.
        if(!m_updateOnlyOnAwake)
        {
            m_updateNow = true;
        }
        // Read again here so a parent change made while disabled is picked up.
        mParent = transform.parent;
    }

    public override void Update()
    {
        if(!enabled)
        {
            return;
        }

        // Outside play mode the anchor runs every frame; in play it runs only when flagged or when
        // m_updateAlways is set.
        if (!m_updateNow && !m_updateAlways && Application.isPlaying)
        {
            return;
        }

        m_updateNow = false;
        // Stamping the frame before dependencies are updated means a dependency that points back
        // to this anchor sees it as already updated, which stops the recursion.
        m_lastFrameUpdated = Time.frameCount;

        if (m_updateAlways == false)
        {
            if (mReference || m_extraDependencies != null)
            {
                UIAnchorBase.EnsureAnchorsUpdated(mReference, m_extraDependencies);
            }
        }

        if (!mTrans)
        {
            mTrans = transform;
        }
        if (!mParent)
        {
            mParent = mTrans.parent;
        }
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }

        // The screen offset and the edges without a reference are measured through the camera.
        if (uiCamera)
        {
            if (mTrans)
            {
                Vector3 upperRightWorld = uiCamera.ViewportToWorldPoint(Vector3.one);
                Vector3 lowerLeftWorld = uiCamera.ViewportToWorldPoint(Vector3.zero);


                Vector3 referenceBoundsLow = lowerLeftWorld;
                Vector3 referenceBoundsHigh = upperRightWorld;
                if (mReference)
                {
                    // Both kinds of bounds are in world space; low and high become their min and
                    // max corners.
                    Bounds referenceBounds = m_UseColliderBoundsFromReference ? mReference.collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(mReference);
                    referenceBoundsLow = referenceBounds.center - referenceBounds.extents;
                    referenceBoundsHigh = referenceBounds.center + referenceBounds.extents;
                }

                // Despite its name this is the object's own current local position, kept to
                // restore z and any axis left unaffected.
                Vector3 referenceCenter = mTrans.localPosition;

                Vector3 referenceCenterPos = (referenceBoundsLow + referenceBoundsHigh) * 0.5f;

                Vector3 referenceHalfDifference = (referenceBoundsHigh - referenceBoundsLow) * 0.5f;

                Vector3 newPosition = referenceCenterPos;


                // relativeOffset is measured in half-sizes of the reference: (0,0) is its center,
                // (1,1) its upper-right corner, (-1,0) the middle of its left edge.
                newPosition += new Vector3(referenceHalfDifference.x * relativeOffset.x, referenceHalfDifference.y * relativeOffset.y, 0f);


                Bounds selfWidgetBounds = m_UseColliderBoundsFromSelf ? collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(mTrans);
                Vector3 userOffset = Vector3.zero;
                userOffset.y = selfWidgetBounds.extents.y * relativeOffsetSelf.y;
                userOffset.x = selfWidgetBounds.extents.x * relativeOffsetSelf.x;

                // Subtracting own extents times relativeOffsetSelf puts the matching edge on the
                // target: with relativeOffset.x 1 and relativeOffsetSelf.x 1, this object's right
                // edge lands on the reference's right edge.
                newPosition -= userOffset;

                // This is the negated visible world size times screenOffset, so the subtraction
                // below moves by the positive amount: with a visible width of 2 and screenOffset.x
                // 0.1 the point moves 0.2 to the right.
                Vector3 screenOffset = new Vector3((lowerLeftWorld.x - upperRightWorld.x) * this.screenOffset.x, (lowerLeftWorld.y - upperRightWorld.y) * this.screenOffset.y, 0f);


                if (screenOffsetUseHeightForBothAxes)
                {
                    // The horizontal shift copies the vertical one (height times screenOffset.y)
                    // with the sign of screenOffset.x, so both axes move the same distance.
                    screenOffset.x = screenOffset.y * Mathf.Sign(this.screenOffset.x);
                }


                newPosition -= screenOffset;

                newPosition = mParent.InverseTransformPoint(newPosition);
                newPosition.z = referenceCenter.z;


                // Rounding happens after conversion, so positions snap to whole units of
                // parent-local space.
                newPosition.x = Mathf.Round(newPosition.x);
                newPosition.y = Mathf.Round(newPosition.y);
                if (halfPixelOffset && mIsWindows)
                {
                    newPosition.x += 0.5f;
                    newPosition.y += 0.5f;
                }

                if (!m_affectHorizontal)
                {
                    // Disabled axes keep their current local value, overriding both rounding and
                    // the half-pixel shift.
                    newPosition.x = referenceCenter.x;
                }
                if (!m_affectVertical)
                {
                    newPosition.y = referenceCenter.y;
                }

                // Writing only on change leaves the transform untouched when it is already in
                // place.
                if (mTrans.localPosition != newPosition)
                {
                    mTrans.localPosition = newPosition;
                }
            }
        }
    }
}
