/*
 * Checks the UI placement components. Widget makes a widget at a world position, and Layout puts a
 * UILayout under a fresh panel, points it at reference transforms and computes it at once. The
 * test covers an anchor with no camera yet, a vertical and a horizontal layout, a texture scaled
 * into a box and an evenly spaced list, the last two after one frame.
 */
using UnityEngine;
using Xunit;

public class LayoutTests
{
	static Transform Widget(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name, typeof(UIWidget));
		go.transform.position = pos;
		return go.transform;
	}

	static UILayout Layout(bool vertical, Transform up, Transform down, Transform left, Transform right)
	{
		GameObject go = new GameObject("Layout");
		go.transform.parent = new GameObject("Panel").transform;
		UILayout layout = go.AddComponent<UILayout>();
		layout.m_affectVertical = vertical;
		layout.m_affectHorizontal = !vertical;
		layout.referenceUp = up;
		layout.referenceDown = down;
		layout.referenceLeft = left;
		layout.referenceRight = right;
		// Computed here, so the assertions right after the call need no frame.
		layout.UpdateNow();
		return layout;
	}

	[Fact]
	public void AnchorsLayoutsScalesAndListsPlaceWidgetsFromTheirReferences()
	{
		Run.Fresh();
		// no camera sees the anchor's layer: it waits for one
		UIAnchorEx anchor = new GameObject("Anchor").AddComponent<UIAnchorEx>();
		anchor.transform.parent = new GameObject("Root").transform;
		anchor.mReference = Widget("Reference", Vector3.zero);
		anchor.UpdateNow();

		Camera cam = new GameObject("UI Camera").AddComponent<Camera>();
		cam.orthographic = true;
		// the widget fills the gap between the bottom of the one above and the top of the one below
		Transform above = Widget("Above", new Vector3(3, 3, 0));
		UILayout column = Layout(true, above, Widget("Below", new Vector3(0, -1, 0)), null, null);
		// The Panel sits at the origin with unit scale, so these local values equal world ones.
		Assert.Equal(3f, column.transform.localScale.y, 3);
		Assert.Equal(1f, column.transform.localPosition.y, 3);
		// a left reference that is also the (unmeasured) up reference is measured for itself
		UILayout row = Layout(false, above, null, above, Widget("Left", new Vector3(-1, 0, 0)));
		Assert.Equal(3f, row.transform.localScale.x, 3);
		Assert.Equal(1f, row.transform.localPosition.x, 3);

		GameObject picture = new GameObject("Picture", typeof(UITexture));
		picture.GetComponent<UITexture>().mainTexture = new Texture2D(200, 100);
		UIScale scale = picture.AddComponent<UIScale>();
		scale.m_width = 50;
		scale.m_height = 10;
		scale.m_retainAspectRatioForTexture = scale.m_retainHeightForTexture = true;

		UIList list = new GameObject("List").AddComponent<UIList>();
		list.direction = UIList.Direction.Right;
		list.evenDistribution = true;
		list.originalDistribution = 40;
		for (int i = 0; i < 3; i++)
			new GameObject("Item" + i).transform.parent = list.transform;
		// Toggling enabled makes the list handle enabling again after its three items exist.
		list.enabled = false;
		list.enabled = true;
		Run.Frames(1);
		// Height 10 is kept and the width follows the 200x100 texture's 2:1 aspect: 10 * 200 / 100
		// = 20.
		Assert.Equal(new Vector3(20, 10, 1), picture.transform.localScale);
		// Items are spaced 40 apart starting from 0, so Item2 lands at 2 * 40 = 80.
		Assert.Equal(80f, list.transform.GetChild(2).localPosition.x);
	}
}
