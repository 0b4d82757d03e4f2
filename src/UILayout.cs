using UnityEngine;

/// <summary>
/// This script positions and scales a widget to fit between reference objects' bounds, or the screen edges where no reference is set.
/// Example use: Making the background for buttons display correctly given any string of text (single words, etc.) 
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Layout")]
public class UILayout : UIAnchorBase
{
  // Use reference objects to anchor sides or anchors to different corners of the same object
  public Transform referenceLeft;

  public Transform referenceRight;

  public Transform referenceUp;

  public Transform referenceDown;

  // Whether the reference objects' bounds are calculated from colliders or NGUIMath.CalculateAbsoluteWidgetBounds()
  public bool m_UseColliderBoundsFromReference = false;

  public bool m_UseColliderBoundsFromSelf = false;

  // Use these bools to update every frame, or to skip the update request made on enable.
  public bool m_updateAlways = false;

  public bool m_updateOnlyOnAwake = false;

  // Use these bools to determine whether to update position and scaling.
  public bool m_affectPosition = true;
  public bool m_affectScale = true;

  // Axes to affect.
  public bool m_affectHorizontal = false;

  public bool m_affectVertical = false;
  
  public bool m_affectClipping = false;

  public bool halfPixelOffset = true;

  // Include offset with any resulting positional change.
  public Vector2 offset = Vector2.zero;

  // Adjust relative scale in terms of reference bounds
  public Vector2 relativeScale = Vector2.one;

  public Vector2 absoluteScaleOffset = Vector2.zero;
  public bool relativeScaleOffsetUseHeightForBothAxes;
  public bool absoluteScaleOffsetUseHeightForBothAxes;

  public Vector2 minScale = Vector2.zero;

  Transform mTrans, mParent;

  UIPanel mPanel;

  public float depthOffset = 0f;

  public Camera uiCamera;

  void Awake()
  {
    mTrans = transform;
    mParent = mTrans.parent;

    mPanel = GetComponent<UIPanel>();
  }

  void Start()
  {
    m_updateNow = true;
  }

  void OnEnable()
  {
    if (uiCamera == null)
    {
      uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
    }

    if (!m_updateOnlyOnAwake)
    {
      m_updateNow = true;
    }
  }

  public override void Update()
  {
    // In the editor this runs every frame; in play mode it runs only when an update was requested
    // or m_updateAlways is set.
    if (!m_updateNow && !m_updateAlways && UnityEngine.Application.isPlaying)
    {
      return;
    }

    m_updateNow = false;

    // When updating every frame the references are not forced to refresh first; otherwise their
    // anchors are brought up to date so their bounds are current before being measured.
    if (!m_updateAlways)
    {
      UIAnchorBase.EnsureAnchorsUpdated(referenceUp, m_extraDependencies);
      UIAnchorBase.EnsureAnchorsUpdated(referenceDown, m_extraDependencies);
      UIAnchorBase.EnsureAnchorsUpdated(referenceLeft, m_extraDependencies);
      UIAnchorBase.EnsureAnchorsUpdated(referenceRight, m_extraDependencies);
    }

    if (!m_affectHorizontal && !m_affectVertical)
    {
      return;
    }

    // worldLeft starts at the viewport's top-right corner and worldRight at its bottom-left, so an
    // unset reference falls back to the screen edge.
    if (uiCamera && mTrans)
    {
      Vector3 localPosition = mTrans.localPosition;
      Vector3 localScale = mTrans.localScale;

      // World space up, down, left, right based on the viewport corners.
      Vector3 worldUp = uiCamera.ViewportToWorldPoint(Vector3.one);
      Vector3 worldDown = uiCamera.ViewportToWorldPoint(Vector3.zero);

      // worldLeft holds the larger x and y and worldRight the smaller, so each span below is
      // computed as worldLeft minus worldRight.
      Vector3 worldLeft = worldUp;
      Vector3 worldRight = worldDown;

      // Minimums are scaled by the atlas multiplier: minScale (10, 10) with a multiplier of 2
      // gives (20, 20).
      Vector3 referenceMinScale = (Vector3)minScale;

      // Scale minimums by the scale multiplier type set.
      UIAtlas atlas = null;
      UISprite sprite = GetComponentInChildren<UISprite>();
      if (sprite != null)
      {
        atlas = sprite.atlas;
      }

      if (atlas)
      {
        referenceMinScale *= atlas.scaleMultiplier;
      }

      // Store bounds of reference, pass through duplicated references for proper left, right, up, down comparison below
      Bounds referenceBoundsUp = new Bounds();
      Bounds referenceBoundsDown = new Bounds();
      Bounds referenceBoundsLeft = new Bounds();
      Bounds referenceBoundsRight = new Bounds();

      // Up and Down references:
      if (referenceUp && m_affectVertical)
      {
        // With a single shared reference, the widget spans that object's full height; with two
        // separate references, it fills the gap between them.
        referenceBoundsUp = m_UseColliderBoundsFromReference ? referenceUp.collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(referenceUp);

        // Most common use, references are the same object
        if (referenceUp == referenceDown)
        {
          worldUp.y = referenceBoundsUp.center.y + referenceBoundsUp.extents.y;
          worldDown.y = referenceBoundsUp.center.y - referenceBoundsUp.extents.y;
        }
        else
        {
          worldUp.y = referenceBoundsUp.center.y - referenceBoundsUp.extents.y;
        }
      }

      // This is skipped when down equals up, because the shared case above has already set both
      // edges.
      if (referenceDown && referenceDown != referenceUp && m_affectVertical)
      {
        referenceBoundsDown = m_UseColliderBoundsFromReference ? referenceDown.collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(referenceDown);
        worldDown.y = referenceBoundsDown.center.y + referenceBoundsDown.extents.y;
      }

      // The vertical spans below are read from worldLeft and worldRight.
      worldLeft.y = worldUp.y;
      worldRight.y = worldDown.y;

      // Right and Left references:
      if (referenceLeft && m_affectHorizontal)
      {
        // Bounds already measured for up or down are reused rather than computed again; those are
        // measured only when the vertical axis is affected.
        if (referenceLeft == referenceUp && m_affectVertical)
        {
          referenceBoundsLeft = referenceBoundsUp;
        }
        else if (referenceLeft == referenceDown && m_affectVertical)
        {
          referenceBoundsLeft = referenceBoundsDown;
        }
        else
        {
          referenceBoundsLeft = m_UseColliderBoundsFromReference ? referenceLeft.collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(referenceLeft);
        }

        // Most common use, references are the same object
        if (referenceLeft == referenceRight)
        {
          worldLeft.x = referenceBoundsLeft.center.x + referenceBoundsLeft.extents.x;
          worldRight.x = referenceBoundsLeft.center.x - referenceBoundsLeft.extents.x;
        }
        else
        {
          worldLeft.x = referenceBoundsLeft.center.x - referenceBoundsLeft.extents.x;
        }
      }

      if (referenceRight && referenceRight != referenceLeft && m_affectHorizontal)
      {
        if (referenceRight == referenceUp && m_affectVertical)
        {
          referenceBoundsRight = referenceBoundsUp;
        }
        else if (referenceRight == referenceDown && m_affectVertical)
        {
          referenceBoundsRight = referenceBoundsDown;
        }
        else
        {
          referenceBoundsRight = m_UseColliderBoundsFromReference ? referenceRight.collider.bounds : NGUIMath.CalculateAbsoluteWidgetBounds(referenceRight);
        }
        
        worldRight.x = referenceBoundsRight.center.x + referenceBoundsRight.extents.x;
      }

      // Translate world left and right to this transform's parent local space.
      worldLeft = mParent.InverseTransformPoint(worldLeft);
      worldRight = mParent.InverseTransformPoint(worldRight);

      Vector2 localOffsetAmount = Vector2.zero;

      Vector3 scaleOffset = Vector3.zero;
      // The absolute offset is a fraction of the viewport size in parent space: with a viewport
      // 400 units high and absoluteScaleOffset.y at 0.1, 40 is added to the height.
      if (absoluteScaleOffset.x != 0f || absoluteScaleOffset.y != 0f)
      {
        worldDown = mParent.InverseTransformPoint(worldDown);
        worldUp = mParent.InverseTransformPoint(worldUp);

        scaleOffset = new Vector3(-(worldDown.x - worldUp.x) * absoluteScaleOffset.x,
          -(worldDown.y - worldUp.y) * absoluteScaleOffset.y, 0f);

        if (absoluteScaleOffsetUseHeightForBothAxes)
        {
          scaleOffset.x = scaleOffset.y;
        }
      }
      
      Vector3 localScaleModification = Vector3.zero;

      // Get the vertical span between the two reference Bounds widths in local space.
      float localHeightSpan = worldLeft.y - worldRight.y;

      // Vertical component scaling can be determined from that span multiplied by a scale factor, with min scale clamping:
      localHeightSpan = Mathf.Max(referenceMinScale.y, localHeightSpan);
      localScaleModification.y = localHeightSpan * relativeScale.y;
      
      // Let horizontal scale be a factor of the vertical scale.
      if (relativeScaleOffsetUseHeightForBothAxes)
      {
        localScaleModification.x = localScaleModification.y;
      } 
      else
      {
        // Using the horizontal scale allows greater flexibility.
        float localWidthSpan = worldLeft.x - worldRight.x;

        // Clamp checks
        localWidthSpan = Mathf.Max(referenceMinScale.x, localWidthSpan);
        localScaleModification.x = localWidthSpan * relativeScale.x;
      }
      
      // Update transform values
      // Position based on half of each distance.
      if (m_affectHorizontal)
      {
        // With edges at 100 and -100, the center is 0 and the span is 200; offset.x at 0.5 moves
        // the widget by 50.
        float worldHorizontalAverage = (worldLeft.x + worldRight.x) * 0.5f;
        float worldHorizontalSpan = worldLeft.x - worldRight.x;
        localOffsetAmount.x = worldHorizontalSpan * offset.x * 0.5f;
        localPosition.x = worldHorizontalAverage + localOffsetAmount.x;
        // Absolute horizontal scale added onto relative scale
        localScale.x = localScaleModification.x + scaleOffset.x;
      }

      // Adjust for offsets
      if (m_affectVertical)
      {
        float worldVerticalAverage = (worldLeft.y + worldRight.y) * 0.5f;
        float worldVerticalSpan = worldLeft.y - worldRight.y;
        localOffsetAmount.y = worldVerticalSpan * offset.y * 0.5f;
        localPosition.y = worldVerticalAverage + localOffsetAmount.y;
        // Absolute vertical scale added onto relative scale
        localScale.y = localScaleModification.y + scaleOffset.y;
      }

      // Update position and scale if changes were made.
      if (m_affectPosition && mTrans.localPosition != localPosition)
      {
        mTrans.localPosition = localPosition;
      }

      if (m_affectScale && mTrans.localScale != localScale)
      {
        mTrans.localScale = localScale;
      }
      
      // clipRange x and y hold the clip center and z and w hold its size. The center moves
      // opposite to the offset, so the clip area stays over the reference region while the widget
      // is shifted.
      if (m_affectClipping && mPanel)
      {
        Vector4 newClipRange = mPanel.clipRange;
        if (m_affectHorizontal)
        {
          // x, z are center and width
          newClipRange.z = localScale.x;
          newClipRange.x = -localOffsetAmount.x;
        }
        if (m_affectVertical)
        {
          newClipRange.w = localScale.y;
          newClipRange.y = -localOffsetAmount.y;
        }
        
        if (newClipRange != mPanel.clipRange)
        {
          mPanel.clipRange = newClipRange;
        }
      }
    }
  }
}
