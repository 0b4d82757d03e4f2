/*
 * Builds the UI scene as bare GameObjects from path specs, so the game's screens find what they
 * look up by name. Each spec is a slash path under the "UIScene" root, optionally followed by a
 * colon and comma-separated component types. Add makes the missing objects along the path and
 * gives only the last one its widgets, taking a type from its name through Widget when none is
 * given. Named objects and any passed to Build are also registered in the relay's m_objects, while
 * Parts and the generated rows and shop items are made without registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blank objects of the UI scene: the "UIScene" root with its relay, every object the screens
/// look up by name (listed in the relay) and the parts they find under them, each with the widget
/// its name implies (Panel, Label, Slider, Button...) or the one named after a colon.
/// </summary>
public static class UIScene
{
	/// <summary>
	/// Each entry becomes one object listed in the relay; a path such as "Anchor Notification/Label
	/// Notification" registers only its last object, and an entry naming an object already made
	/// reuses it.
	/// </summary>
	static readonly string[] Named =
	{
		"Panel Banners", "Panel Always On", "Panel Splashes", "Splash0", "Splash1", "Panel MainMenu", "Panel Intro", "Panel DevInfo", "Label DevInfo",
		"Banner Top:UIAnchorEx", "Banner Bottom:UIAnchorEx", "MainMenu Button GooglePlayGame", "MainMenu Button Achievements",
		"Panel Info", "Panel EULA", "Panel Credits", "Panel Settings", "Label Music", "Label Effect", "Label Developer", "Label Performance",
		"Label Force Ads", "Slider Music Volume", "Slider Effect Volume", "Panel PauseMenu",
		"Panel Ingame", "Progressbar Boost:UIProgressBarSmoothed", "Progressbar Speed:UIProgressBarSmoothed", "Progressbar Speed Base:UIProgressBarSmoothed",
		"Anchor Notification", "Anchor Notification/Label Notification", "Anchor Notification/Sprite Notification", "Label Gems:UILabel,UIAnchorEx",
		"Label Multiplier", "Label Endless Distance", "Label Endless Time", "Label Tutorial", "Label Friend Score", "Button Ingame Recharge", "Label Ingame Recharge",
		"Panel Endless", "Panel Endless Invite", "Label Endless Intermission Balance", "Label Endless Intermission Profit", "Label Endless Intermission Counter",
		"Label Endless Intermission Expiration", "Label Endless Intermission Distance",
		"Panel ChapterSelection", "DraggablePanel ChapterSelector:UIPanel,UIDraggablePanel", "Button UnlockAll", "Chapter Stats",
		"Chapter1", "Chapter2", "Chapter3", "Chapter4", "Chapter5", "Chapter6", "Chapter7", "Chapter8", "Chapter9", "Chapter10",
		"Panel ZoneSelection", "Button Play", "Button Unlock", "Button Shop", "Label Chapter", "Label Tokens", "Label Keys", "Group Keys", "Group Fuel Containers",
		"Panel Objectives", "Objectives", "Objectives BG", "Label Objective Time", "Label Objective Text 0", "Label Objective Text 1", "Label Objective Text 2",
		"Objective Star 0", "Objective Star 1", "Objective Star 2",
		"Panel Dead", "Label Dead Hint", "Button Dead Revive",
		"Panel ZoneComplete", "Label Profit", "Label Profit Value", "Label Bonus:UILabel,UIAnchorEx", "Label New Record:UILabel,UIAnchorEx", "Label Zone Complete Hint", "Button Zone Complete Store",
		"Button Watch Replay", "Label Objective 1", "Label Objective 2", "Label Objective 3", "Label Objective 1 Third", "Label Objective 2 Third", "Label Objective 3 Third",
		"Row/Label Objective 1 Secondary", "Row/Label Objective 2 Secondary", "Row/Label Objective 3 Secondary",
		"Panel Shop", "DraggablePanel Shop:UIPanel,UIDraggablePanel", "Grid Shop:UIList", "Grid Shop/Shop Item", "Grid Shop/Shop Header", "Label Shop Gems",
		"Panel GemShop", "Label GemShop Gems", "Grid GemShop:UIList", "Grid GemShop/GemShop Item", "Panel Prestart", "Label Prestart Gems",
		"Panel DialogGeneric", "Dialog Title:UILabel", "Dialog Text:UILabel", "Dialog Button:UIButton,UIButtonMessageEx", "Dialog Button Back",
		"Dialog Button YES:UIButton,UIButtonMessageEx", "Dialog Button NO:UIButton,UIButtonMessageEx",
		"Panel Loading", "Label Loading", "Panel Popup Notification", "Panel Tutorial", "Tutorial Hilight", "Group Tutorial:UIAnchorEx", "Tutorial Text:UILabel", "Tutorial Border:UISlicedSprite,UILayout",
	};

	/// <summary>
	/// These are made under the root but not listed in the relay; several extend a Named object,
	/// such as the Button Play parts.
	/// </summary>
	static readonly string[] Parts =
	{
		"Panel Endless/Button Play", "Panel Endless/Button Revive", "Panel Endless/Button Invite", "Panel Endless/Container/Label Network Problem",
		"Panel Endless/Container/Group Endless Login FB", "Panel Endless/Container Background:UILayout",
		"Panel Endless/Container/Draggable Panel:UIDraggablePanel", "Panel Endless/Container/Draggable Panel/Leaderboard Grid:UIGrid",
		"Panel Endless Invite/Container/Draggable Panel:UIDraggablePanel", "Panel Endless Invite/Container/Draggable Panel/Leaderboard Grid:UIGrid",
		"Panel Endless Invite/Container Background:UILayout", "Panel Info/Version Info/Version Info Label:UILabel", "Panel Credits/Credits Scroll:UIPanel,UIDraggablePanel",
		"Panel Ingame/Hearts/Heart 01/Heart Sprite", "Panel Ingame/Hearts/Heart 01/Shield Scale/Shield Sprite",
		"Panel Ingame/Hearts/Heart 02/Heart Sprite", "Panel Ingame/Hearts/Heart 02/Shield Scale/Shield Sprite",
		"Panel Ingame/Hearts/Heart 03/Heart Sprite", "Panel Ingame/Hearts/Heart 03/Shield Scale/Shield Sprite",
		"Chapter Stats/Content/Stars:UILabel", "Chapter Stats/Content/Time:UILabel", "Chapter Stats/Content/Par Time:UILabel", "Chapter Stats/Content/Friend Time:UILabel",
		"Button Play/DifficultyParent/PlayButtonDifficulty:UISprite", "Button Play/Label Tokens", "Button Play/Image Tokens:UISprite",
		"Button Unlock/DifficultyParent/UnlockButtonDifficulty:UISprite", "Button Unlock/Label Keys Needed",
		"Panel ZoneComplete/Table:UITable,UIAnchorEx", "Button Dead Revive/Label", "Row/Mark Container", "Panel Shop/Button Get More", "Grid Shop/Shop Header/Label Title",
		"Grid GemShop/GemShop Item/Label Desc", "Grid GemShop/GemShop Item/Label Title", "Grid GemShop/GemShop Item/Buy/Button/Label", "Grid GemShop/GemShop Item/Sprite Icon",
		"Dialog Button/Label", "Dialog Button YES/Label", "Dialog Button YES/Group/Sprite Gem", "Dialog Button NO/Label", "Tutorial Hilight/Box", "Panel Popup Notification/Label Popup",
	};

	/// <summary>A leaderboard row and the parts of a shop item, the same in each place they stand.</summary>
	static readonly string[] Row = { "Leaderboard Player Name:UILabel", "Leaderboard Player Score:UILabel", "Leaderboard Player Pos:UILabel", "Background:UISlicedSprite", "Leaderboard Image:UITexture", "Checkbox Anchor/Checkbox:UICheckbox" };
	/// <summary>
	/// Each shop item path gets these parts, plus five Buy and five Recharge indicator sprites.
	/// </summary>
	static readonly string[] Item = { "Buy/Button:UIButton,UIButtonMessageEx", "Recharge/Button:UIButton,UIButtonMessageEx", "Buy/Indicators:UIList", "Recharge/Indicators:UIList", "Title/Label Title", "Label Bought", "Icon/Sprite Icon", "Buy/Button/Label", "Buy/Button/Sprite Gem", "Recharge/Button/Label", "Recharge/Button/Sprite Gem" };
	/// <summary>
	/// Only the Grid Shop item gets these, not the four prestart items.
	/// </summary>
	static readonly string[] ShopItem = { "Desc/Label Desc", "Label Misc", "Label Level", "Label Charges" };

	/// <summary>The scene, with more named objects (buttons a test clicks) when given.</summary>
	public static UIEventRelay Build(params string[] more)
	{
		// The root is made first so every path resolves under it, and its relay's object is the
		// event receiver given to sliders.
		GameObject root = new GameObject("UIScene");
		UIEventRelay relay = root.AddComponent<UIEventRelay>();
		foreach (string path in Named)
			relay.m_objects.Add(Add(root.transform, path));
		foreach (string path in more)
			relay.m_objects.Add(Add(root.transform, path));
		// Chapter sprites 1 to 10 and the row parts for both leaderboard grids are added to the
		// copied Parts list.
		List<string> parts = new List<string>(Parts);
		for (int i = 1; i <= 10; i++)
			parts.Add("Chapter" + i + "/Sprite");
		foreach (string grid in new[] { "Panel Endless", "Panel Endless Invite" })
			foreach (string part in Row)
				parts.Add(grid + "/Container/Draggable Panel/Leaderboard Grid/Leaderboard Item/" + part);
		// The shop template and PreStartShopItem_1 to _4 share one layout, so each gets the same
		// parts and indicators.
		List<string> items = new List<string> { "Grid Shop/Shop Item" };
		for (int i = 1; i <= 4; i++)
			items.Add("Panel Prestart/Items/PreStartShopItem_" + i);
		foreach (string item in items)
		{
			foreach (string part in Item)
				parts.Add(item + "/" + part);
			for (int j = 1; j <= 5; j++)
				parts.Add(item + "/Buy/Indicators/Indicator " + j + ":UISprite");
			for (int j = 1; j <= 5; j++)
				parts.Add(item + "/Recharge/Indicators/Indicator " + j + ":UISprite");
		}
		foreach (string part in ShopItem)
			parts.Add("Grid Shop/Shop Item/" + part);
		foreach (string path in parts)
			Add(root.transform, path);
		return relay;
	}

	/// <summary>Makes the objects of a path that are not there yet; the last gets its widgets.</summary>
	static GameObject Add(Transform root, string spec)
	{
		// For "Label Gems:UILabel,UIAnchorEx" the path is "Label Gems" and the types are UILabel
		// and UIAnchorEx; without a colon the only type is what Widget gives, possibly null.
		string[] pathAndTypes = spec.Split(':');
		Transform t = root;
		foreach (string name in pathAndTypes[0].Split('/'))
		{
			// Transform.Find with a single name looks only at direct children, so an existing
			// child is reused and a second spec reaching the same object adds to it.
			Transform child = t.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = t;
			}
			t = child;
		}
		GameObject go = t.gameObject;
		string[] types = pathAndTypes.Length > 1 ? pathAndTypes[1].Split(',') : new[] { Widget(go.name) };
		foreach (string type in types)
			if (type != null && go.GetComponent(type) == null)
			{
				Component c = go.AddComponent(Resources.FindType(type));
				if (c is UISlider)
					((UISlider)c).eventReceiver = root.gameObject;
				if (c is UIProgressBarSmoothed)
					((UIProgressBarSmoothed)c).m_filledSprite = go.AddComponent<UIFilledSprite>();
			}
		return go;
	}

	static string Widget(string name)
	{
		// Rules are tried in order and the first matching prefix wins: "Chapter Stats" becomes a
		// UIButtonMessageEx, and "MainMenu Button GooglePlayGame" takes the MainMenu Button rule
		// because it does not start with "Button".
		foreach (string[] rule in new[] { new[] { "Panel", "UIPanel" }, new[] { "Label", "UILabel" }, new[] { "Slider", "UISlider" }, new[] { "Button", "UIButtonMessageEx" },
			new[] { "MainMenu Button", "UIButtonMessageEx" }, new[] { "DEV", "UIButtonMessageEx" }, new[] { "Chapter", "UIButtonMessageEx" }, new[] { "Sprite", "UISprite" }, new[] { "Heart Sprite", "UISprite" } })
			if (name.StartsWith(rule[0]))
				return rule[1];
		// Names matching no prefix fall back to UISprite when they end in "Sprite"; otherwise
		// null, so objects such as "Splash0" or "Objectives BG" get no widget.
		return name.EndsWith("Sprite") ? "UISprite" : null;
	}

	/// <summary>A click on a button, as NGUI's camera sends it.</summary>
	public static void Click(string name)
	{
		// Unlike Run.Click, this goes through the object's OnClick handler, and it throws when no
		// active object has that path, because GameObject.Find then returns null.
		GameObject.Find("UIScene/" + name).SendMessage("OnClick");
	}
}
