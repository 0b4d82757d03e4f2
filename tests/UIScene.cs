using UnityEngine;

/// <summary>
/// The few blank objects of the UI scene a test needs: the "UIScene" root with its relay, and
/// named objects with the widget their name implies (Panel, Label, Slider, Button).
/// </summary>
public static class UIScene
{
	public static UIEventRelay Build(params string[] names)
	{
		GameObject root = new GameObject("UIScene");
		UIEventRelay relay = root.AddComponent<UIEventRelay>();
		foreach (string name in new[] { "Panel Banners", "Panel Always On", "Panel Splashes", "Panel MainMenu", "Panel Intro" })
			Add(relay, name);
		foreach (string name in names)
			Add(relay, name);
		return relay;
	}

	static void Add(UIEventRelay relay, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = relay.transform;
		if (name.StartsWith("Panel"))
			go.AddComponent<UIPanel>();
		else if (name.StartsWith("Label"))
			go.AddComponent<UILabel>();
		else if (name.StartsWith("Slider"))
			go.AddComponent<UISlider>().eventReceiver = relay.gameObject;
		else if (name.StartsWith("Button") || name.StartsWith("DEV"))
			go.AddComponent<UIButtonMessageEx>();
		relay.m_objects.Add(go);
	}

	/// <summary>A click on a button, as NGUI's camera sends it.</summary>
	public static void Click(string name)
	{
		GameObject.Find("UIScene/" + name).SendMessage("OnClick");
	}
}
