/*
 * Sets a label's line width to the source widget's scaled width, measured in its parent's space;
 * in play mode only after start or enable, in the editor every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Label Width Adjust")]
public class UILabelWidthAdjust : MonoBehaviour
{
	public Transform mSourceWidget;
	private UILabel		mLabel;
	public	bool	mUpdateNow = false;
	public	Vector2	mRelativeScale = Vector2.one;
	void Awake( )
	{
		mLabel = this.GetComponent<UILabel>( );
	}
	void Start( )
	{
		mUpdateNow = true;
	}
	void OnEnable( )
	{
		mUpdateNow = true;
	}
	
	void Update( )
	{
		if( mUpdateNow == false && Application.isPlaying == true )
			return;
		mUpdateNow = false;
		if( mLabel != null && mSourceWidget != null )
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds( mSourceWidget.parent, mSourceWidget );
			// Extents are half-sizes, so they are doubled: extents.x 50 with scale 1 gives 100.
			int w = Mathf.RoundToInt( b.extents.x * mRelativeScale.x * 2);
			if( w != mLabel.lineWidth )
				mLabel.lineWidth = w;
		}
	}
}
