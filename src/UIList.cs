/*
 * Arranges this object's direct children in a row or column along one of four directions. Each
 * child is spaced by its widget bounds scaled by its local scale, or by a fixed step. Reposition
 * collects the children, skipping inactive ones when hideInactive is set, and can sort them by
 * name. It then places them and either keeps the object inside a parent panel or refreshes a
 * draggable panel's scrollbars. Calls made before Start only set repositionNow, which LateUpdate
 * picks up.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/List"),ExecuteInEditMode]
public class UIList : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
		Left,
		Right,
	}
	public Direction direction;
	public float padding;
	public bool hideInactive=true;
	public bool sorted;
	public bool repositionNow;
	public bool keepWithinPanel;
	
	public delegate void OnReposition ();
	public OnReposition onReposition;//列表每次调用重组之后会执行的回调函数
	
	//分布设置
	public float alignment=1;
	public bool evenDistribution;
	protected float runtimeDistribution;//当前适应后的分布。其值是originalDistribution的倍数
	public float originalDistribution;//原始分布
	public bool useAtlasScaling;//受图集尺寸影响

	private UIPanel mPanel;
	private UIDraggablePanel mDrag;
	private bool mStarted;

	/// <summary>
	/// Basic name-based comparison for sorting.
	/// </summary>

	public static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// Position all child objects, taking their bounds into consideration.
	/// </summary>

	void RepositionVariableSize (List<Transform> children)
	{
		// Example for Down with padding 5 and children 20 high: the first y is -5-10-5 = -20, the
		// offset grows to 35, and the next y is -50, so centers sit 30 apart (size plus twice the
		// padding).
		float posOffset=padding;

		int childCount=children.Count;
		Bounds[] bounds=new Bounds[childCount];

		int index=0;
		for (int i=0,imax=children.Count;i<imax; ++i)
		{
			Transform t=children[i];
			Bounds b=NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale=t.localScale;
			//子物体大小需要乘以缩放
			b.min=Vector3.Scale(b.min,scale);
			b.max=Vector3.Scale(b.max,scale);
			bounds[index]=b;
			++index;
		}

		index=0;
		for (int i=0,imax=children.Count;i<imax; ++i)
		{
			Transform t=children[i];
			Bounds b=bounds[i];//孩子们的大小
			Vector3 pos=t.localPosition;
			
			// Left and Right advance by width; Up and Down replace this with height.
			float size=b.size.x;
			if (direction==Direction.Down)
			{
				pos.y=-posOffset-b.size.y*0.5f;
				pos.x=0f;
				pos.y+=-padding;
				t.localPosition=pos;
				size=b.size.y;
			}
			else if (direction==Direction.Up)
			{
				pos.y=posOffset+b.size.y*0.5f;
				pos.x=0f;
				pos.y+=-padding;
				t.localPosition=pos;
				size=b.size.y;
			}
			else if (direction==Direction.Left)
			{
				pos.x=-posOffset-b.size.x*0.5f;
				pos.y=0f;
				pos.x+=-padding;
				t.localPosition=pos;
			}
			else if (direction==Direction.Right)
			{
				// Only Right scales the half-width by alignment; at 1 it matches the other
				// directions.
				pos.x=posOffset+b.size.x*0.5f*alignment;
				pos.y=0f;
				pos.x+=-padding;
				t.localPosition=pos;
			}
			
			// The even step ignores child size and padding entirely.
			if (evenDistribution)
			{
				posOffset+=runtimeDistribution;
			}
			else{
				posOffset+=size+padding*2f;
			}

		}
	}

	/// <summary>
	/// Want to update the table? Call this function.
	/// </summary>

	public void Reposition ()
	{
		// Before Start the panel references are not cached yet, so the layout is deferred to
		// LateUpdate.
		if (mStarted)
		{
			Transform myTrans=transform;
			List<Transform> ts=new List<Transform>();
			
			for (int i=0;i<myTrans.childCount;++i)
			{
				Transform t=myTrans.GetChild(i);
				if (t)
				{
					if (!hideInactive || t.gameObject.activeInHierarchy){
						ts.Add(t);
					}
				}
				
			}
			
			if (sorted)
			{
				ts.Sort(SortByName);
			}
			
			if (ts.Count>0)
			{
				RepositionVariableSize(ts);
			}
			
			// Both references stay null unless keepWithinPanel was set in Start, so neither branch
			// runs otherwise.
			if (mPanel!=null && mDrag==null)
			{
				//约束到panel的范围内
				mPanel.ConstrainTargetToBounds(myTrans,true);
			}
			
			if (mDrag!=null)
			{
				mDrag.UpdateScrollbars(true);
			}
		}
		else
		{
			repositionNow=true;
		}
	}

	/// <summary>
	/// Cache the UIPanel and UIDraggablePanel.
	/// </summary>

	void Start ()
	{
		mStarted=true;

		if (keepWithinPanel)
		{
			mPanel=NGUITools.FindInParents<UIPanel>(gameObject);
			mDrag=NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		}
		Reposition();
	}

	void LateUpdate ()
	{
		if (repositionNow)
		{
			// The flag is cleared before Reposition so this runs once per request.
			repositionNow=false;
			Reposition();
			if (onReposition!=null)
			{
				onReposition();
			}
			UIAnchorEx rootAnchor=GetComponent<UIAnchorEx>();
			if (rootAnchor){
				rootAnchor.UpdateNow();
			}
		}
	}
	//由于图集变化，需要修改分布
	void OnAtlasChanged(){
		runtimeDistribution=0;
		AdjustDistribution();
		repositionNow=true;
	}
	void OnEnable(){
		repositionNow=true;
		AdjustDistribution();
	}
	//根据图集尺寸修改分布
	void AdjustDistribution(){
		// The step is computed once; OnAtlasChanged zeroes it to force a recalculation.
		if (runtimeDistribution>0){
			return;
		}
		runtimeDistribution=originalDistribution;
		if (useAtlasScaling)
		{
			UIAtlas atlas=null;
			
			UISprite sprite=gameObject.GetComponentInChildren<UISprite>();
			if (sprite ){
				atlas=sprite.atlas;
			}
			if (atlas!=null)
			{
				// For example, a distribution of 100 with a multiplier of 2 gives a step of 200.
				runtimeDistribution=originalDistribution*atlas.scaleMultiplier;
			}
		}
	}
}
