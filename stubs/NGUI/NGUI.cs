// Stand-in for the NGUI interface kit: widgets hold text, colour and size; tweens move their value over time in the frame loop; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public enum UIWidgetPivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public UIWidgetPivot pivot = UIWidgetPivot.Center;
	public Material material;
	public float alpha { get { return color.a; } set { color.a = value; } }
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && color.a > 0.001f; } }
	/// <summary>
	/// Both are empty here, so pixel-perfect snapping and marking a widget for redraw do nothing;
	/// NGUI resizes the widget to its pixel size and flags it for rebuilding.
	/// </summary>
	public virtual void MakePixelPerfect() { }
	public void MarkAsChanged() { }
	public Vector2 relativeSize { get { return new Vector2(transform.localScale.x, transform.localScale.y); } }
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
	public float scaleMultiplier = 1;
	public UIAtlas atlas;
	public int size = 16;
	/// <summary>
	/// Counts characters instead of measuring glyphs, unlike NGUI: each character is half a unit
	/// wide and each line one unit high, so "ab\ncde" gives (1.5, 2).
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, UIFont.SymbolStyle style)
	{
		int lines = 1, longest = 0, cur = 0;
		foreach (char c in text ?? "") { if (c == '\n') { lines++; cur = 0; } else longest = Mathf.Max(longest, ++cur); }
		return new Vector2(longest * 0.5f, lines);
	}
	public enum SymbolStyle { None, Uncolored, Colored }
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth, maxLineCount;
	public bool multiLine = true, supportEncoding = true, shrinkToFit;
	public Color effectColor = Color.black;
	public UILabel.Effect effectStyle;
	public enum Effect { None, Shadow, Outline }
	public Vector2 printedSize { get { return font != null ? font.CalculatePrintedSize(text, supportEncoding, UIFont.SymbolStyle.None) : new Vector2(text.Length * 0.5f, 1); } }
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
	public float scaleMultiplier = 1;
	public Material spriteMaterial;
	public class Sprite { public string name; public Rect outer, inner; }
	public List<Sprite> spriteList = new List<Sprite>();
	public Sprite GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	public float fillAmount = 1;
}
public class UISlicedSprite : UISprite { }
public class UIFilledSprite : UISprite { }
public class UITexture : UIWidget { public Texture mainTexture; }

public class UIPanel : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
	public Clipping clipping;
	public Vector4 clipRange;
	public Vector2 clipSoftness;
	public float alpha = 1;
	public int depth;
	public bool widgetsAreStatic;
	/// <summary>
	/// Refresh is empty and IsVisible always answers true, unlike NGUI, which rebuilds the panel's
	/// draw calls and tests the point against the clip range.
	/// </summary>
	public void Refresh() { }
	public bool IsVisible(Vector3 worldPos) { return true; }
	/// <summary>Moves the target back inside the clip range.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		// The immediate flag and clipSoftness are ignored, and the offset always applies at once;
		// NGUI springs the target into place when immediate is false.
		if (clipping == Clipping.None) return false;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = Vector3.zero;
		float minX = clipRange.x - clipRange.z / 2, maxX = clipRange.x + clipRange.z / 2, minY = clipRange.y - clipRange.w / 2, maxY = clipRange.y + clipRange.w / 2;
		if (b.min.x < minX) offset.x = minX - b.min.x; else if (b.max.x > maxX) offset.x = maxX - b.max.x;
		if (b.min.y < minY) offset.y = minY - b.min.y; else if (b.max.y > maxY) offset.y = maxY - b.max.y;
		target.localPosition += offset;
		return offset != Vector3.zero;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;
	public bool automatic = true;
	public static List<UIRoot> list { get { return new List<UIRoot>(FindObjectsOfType<UIRoot>()); } }
	public static void Broadcast(string funcName) { foreach (UIRoot r in list) r.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver); }
	public static void Broadcast(string funcName, object param) { foreach (UIRoot r in list) r.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver); }
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white, hover = Color.white, pressed = Color.gray, disabledColor = Color.gray;
	public GameObject tweenTarget;
	public bool isEnabled { get { return enabled && (collider == null || collider.enabled); } set { enabled = value; if (collider != null) collider.enabled = value; } }
	/// <summary>
	/// Empty in this stub, so the button's colour never changes; NGUI tweens it toward the default
	/// or disabled colour.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate) { }
}
public class UIButtonColor : UIButton { }
public class UIButtonScale : MonoBehaviour { }

public class UICheckbox : MonoBehaviour
{
	public static UICheckbox current;
	public bool startsChecked;
	public UISprite checkSprite;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool m_checked;
	public bool isChecked
	{
		get { return m_checked; }
		set
		{
			if (m_checked == value) return;
			m_checked = value;
			current = this;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			SendMessage("OnActivate", value, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}
}

public class UISlider : MonoBehaviour
{
	public enum Direction { Horizontal, Vertical }
	public static UISlider current;
	public Direction direction;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps;
	public Transform foreground, thumb;
	public Vector2 fullSize = new Vector2(200, 20);
	public void Reset() { ForceUpdate(); }
	float m_value = 1;
	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (m_value == v) return;
			m_value = v;
			current = this;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}
	/// <summary>
	/// Empty, so the foreground and thumb never follow sliderValue; NGUI resizes and moves them to
	/// match.
	/// </summary>
	public void ForceUpdate() { }
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public int maxChars;
	public string defaultText = "";
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	string m_text = "";
	public virtual string text { get { return m_text; } set { m_text = value ?? ""; if (label != null) label.text = m_text; } }
	protected void Init() { if (label != null && string.IsNullOrEmpty(m_text)) m_text = label.text == defaultText ? "" : label.text; }
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200, cellHeight = 200;
	public bool sorted, hideInactive = true, repositionNow;
	/// <summary>
	/// sorted is ignored here, so children keep their transform order; NGUI sorts them by name
	/// first.
	/// </summary>
	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, 0) : new Vector3(cellWidth * y, -cellHeight * x, 0);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding, screenPadding;
	public bool sorted, hideInactive = true, repositionNow;
	/// <summary>
	/// Stacks every active child in one column, ignoring columns, sorted, padding.x and
	/// screenPadding, unlike NGUI, which lays rows out across the column count.
	/// </summary>
	public void Reposition()
	{
		float y = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(0, -y, 0);
			y += NGUIMath.CalculateRelativeWidgetBounds(t).size.y + padding.y * 2;
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public delegate void OnDragChanged(bool started);
	public OnDragFinished onDragFinished;
	public OnDragChanged onDragChanged;
	public float snapping = 250;
	public Vector3 currentMomentum;
	public Vector3 scale = Vector3.one;
	public bool restrictWithinPanel = true, disableDragIfFits;
	public Vector2 relativePositionOnReset;
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	/// <summary>
	/// These three are empty, so scroll position, scrollbars and the spring back inside the bounds
	/// do nothing here, unlike NGUI.
	/// </summary>
	public void ResetPosition() { }
	public void UpdateScrollbars(bool recalculate) { }
	public void RestrictWithinBounds(bool instant) { }
	public void DisableSpring() { SpringPanel sp = GetComponent<SpringPanel>(); if (sp != null) sp.enabled = false; }
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) { p.clipRange.x -= relative.x; p.clipRange.y -= relative.y; }
	}
	/// <summary>Scrolls so that the item sits at the panel's centre.</summary>
	public void FocusOnItem(Transform item, bool instant)
	{
		if (item == null) return;
		Vector3 target = transform.localPosition - transform.InverseTransformPoint(item.position);
		if (instant) MoveRelative(target - transform.localPosition); else SpringPanel.Begin(gameObject, target, 8);
	}
}

/// <summary>Moves a panel's local position to a target with a spring, moving its clip range along.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10;
	public UIDraggablePanel.OnDragFinished onFinished;
	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, Time.deltaTime * strength);
		if ((after - target).magnitude < 0.01f) { after = target; enabled = false; }
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) drag.MoveRelative(after - before); else transform.localPosition = after;
		if (!enabled && onFinished != null) onFinished();
	}
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;
	public static GameObject selectedObject, hoveredObject;
	public static Camera currentCamera;
	public static Vector2 lastTouchPosition;
	public static bool inputHasFocus;
	public bool useMouse = true, useTouch = true, useKeyboard = true;
	public LayerMask eventReceiverMask = -1;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public VoidDelegate onClick, onSubmit, onSelect;
	public BoolDelegate onPress, onHover;
	public object parameter;
	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	void OnPress(bool pressed) { if (onPress != null) onPress(gameObject, pressed); }
	void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	public static UIEventListener Get(GameObject go) { return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>(); }
}

/// <summary>Moves a value from 'from' to 'to' over 'duration' seconds each frame.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }
	public Method method;
	public Style style;
	public float delay, duration = 1;
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public delegate void OnFinished(UITweener tween);
	public OnFinished onFinished;
	public bool ignoreTimeScale = true;
	float m_factor, m_start;
	int m_direction = 1;
	public float tweenFactor { get { return m_factor; } }

	void Start() { Update(); }
	void Update()
	{
		float delta = ignoreTimeScale ? Time.FrameTime : Time.deltaTime;
		if (Time.time < m_start) return;
		m_factor += m_direction * (duration > 0 ? delta / duration : 1);
		bool done = false;
		if (style == Style.Loop) { if (m_factor > 1) m_factor -= Mathf.Floor(m_factor); }
		else if (style == Style.PingPong) { if (m_factor > 1) { m_factor = 2 - m_factor; m_direction = -1; } else if (m_factor < 0) { m_factor = -m_factor; m_direction = 1; } }
		else if (m_factor >= 1 || m_factor <= 0) { m_factor = Mathf.Clamp01(m_factor); done = true; }
		Sample(m_factor, done);
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		// BounceIn and BounceOut fall through as linear in this stub; NGUI applies a bounce curve
		// for them.
		if (method == Method.EaseIn) v = 1 - Mathf.Sin(0.5f * Mathf.PI * (1 - v));
		else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (method == Method.EaseInOut) v = v - Mathf.Sin(v * 2 * Mathf.PI) / (2 * Mathf.PI);
		OnUpdate(v, isFinished);
	}
	protected abstract void OnUpdate(float factor, bool isFinished);
	public void Reset() { m_factor = m_direction < 0 ? 1 : 0; Sample(m_factor, false); }
	public void Play(bool forward) { m_direction = forward ? 1 : -1; m_start = Time.time + delay; enabled = true; }
	public void Toggle() { Play(m_direction < 0); }
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
		comp.duration = duration;
		comp.m_factor = 0;
		comp.m_direction = 1;
		comp.m_start = Time.time;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
	/// <summary>Plays from the start every tween on the object and its children that is in the group.</summary>
	public static void BeginGroup(GameObject go, int group)
	{
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
			if (tw.tweenGroup == group) { tw.m_factor = 0; tw.Play(true); }
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override void OnUpdate(float f, bool finished) { position = from * (1 - f) + to * f; }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tp = Begin<TweenPosition>(go, duration);
		tp.from = tp.position;
		tp.to = pos;
		if (duration <= 0) { tp.Sample(1, true); tp.enabled = false; }
		return tp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f, bool finished) { transform.localScale = from * (1 - f) + to * f; }
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	public Color color
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}
	protected override void OnUpdate(float f, bool finished) { color = Color.Lerp(from, to, f); }
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tc = Begin<TweenColor>(go, duration);
		tc.from = tc.color;
		tc.to = color;
		if (duration <= 0) { tc.Sample(1, true); tc.enabled = false; }
		return tc;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1, to = 1;
	protected override void OnUpdate(float f, bool finished) { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = Mathf.Lerp(from, to, f); }
}

public static class NGUITools
{
	public static float soundVolume = 1;
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera c in Object.FindObjectsOfType<Camera>()) if ((c.cullingMask & (1 << layer)) != 0) return c;
		return null;
	}
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		go.transform.SetParent(parent.transform, false);
		go.layer = parent.layer;
		return go;
	}
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.SetParent(parent.transform, false);
		go.layer = parent.layer;
		return go;
	}
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
	public static void Destroy(Object o) { Object.Destroy(o); }
	/// <summary>
	/// Plays nothing and returns null, unlike NGUI, which plays the clip through an AudioSource and
	/// returns that source.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1, float pitch = 1) { return null; }
}

public static class NGUIMath
{
	/// <summary>The bounds of the widgets below a transform, from each widget's position and scale, in world space.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(t.position, Vector3.zero);
		Bounds b = new Bounds(widgets[0].transform.position, Vector3.zero);
		// Each widget counts as a unit square centred on its transform, so pivot and relativeSize
		// are ignored; NGUI offsets the corners by the widget's pivot and size.
		foreach (UIWidget w in widgets) { b.Encapsulate(w.transform.TransformPoint(-0.5f, -0.5f, 0)); b.Encapsulate(w.transform.TransformPoint(0.5f, 0.5f, 0)); }
		return b;
	}
	public static Bounds CalculateRelativeWidgetBounds(Transform t) { return CalculateRelativeWidgetBounds(t, t); }
	/// <summary>The same bounds, in the space of 'root'.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform t)
	{
		Bounds abs = CalculateAbsoluteWidgetBounds(t);
		Bounds b = new Bounds(root.InverseTransformPoint(abs.min), Vector3.zero);
		b.Encapsulate(root.InverseTransformPoint(abs.max));
		return b;
	}
}

/// <summary>NGUI's own localization; the game uses its Locale, so this one holds a plain table.</summary>
public class Localization : MonoBehaviour
{
	public static Localization instance;
	public string currentLanguage = "English";
	public Dictionary<string, string> values = new Dictionary<string, string>();
	void Awake() { instance = this; }
	public string Get(string key) { string v; return values.TryGetValue(key, out v) ? v : key; }
}
