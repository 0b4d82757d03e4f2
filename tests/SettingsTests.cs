/*
 * Drives the settings screen through the built UI scene: the effects volume slider and its
 * persistence across a restart, developer mode with its dev buttons and god mode, and the info,
 * credits, reset and quit flows.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// The UI scene is built before Run.Start, which then keeps it, so the extra named objects and
	/// ButtonSettings exist for UIScene.Click to find by name.
	/// </summary>
	static GameManager InSettings(params string[] more)
	{
		Run.Fresh();
		UIScene.Build(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(more, "ButtonSettings")));
		GameManager gm = Run.Start();
		UIScene.Click("ButtonSettings");
		Run.Settle();
		Assert.Equal(GameState.Settings, gm._gameState);
		return gm;
	}

	[Fact]
	public void TheEffectsVolumeSliderIsSavedAndApplied()
	{
		GameManager gm = InSettings();
		// A slider value of 0.5 is expected to give raw level 5, the label "Effects: 5" and 0.5 on
		// the second AudioSource.
		GameObject.Find("UIScene/Slider Effect Volume").GetComponent<UISlider>().sliderValue = 0.5f;
		Assert.Equal(5, gm.m_profile.volumeSfxRaw);
		Assert.Equal("Effects: 5", GameObject.Find("UIScene/Label Effect").GetComponent<UILabel>().text);
		Assert.Equal(0.5f, gm.GetComponents<AudioSource>()[1].volume);

		// The 60 frames let the profile reach disk before Run.Fresh restarts on the same folder,
		// as StartTests waits before checking for local_profile.dat.
		Run.Frames(60);
		Run.Fresh(Application.persistentDataPath);
		gm = Run.Start();
		Assert.Equal(5, gm.m_profile.volumeSfxRaw);
		Assert.Equal(0.5f, gm.GetComponents<AudioSource>()[1].volume);
	}

	[Fact]
	public void DeveloperModeShowsTheDevButtonsAndGodModeKeepsTheHitpoints()
	{
		GameManager gm = InSettings("ButtonDeveloper", "DEV Unlock");
		// GameObject.Find skips inactive objects, so null here means the dev button is hidden
		// until developer mode is on.
		Assert.Null(GameObject.Find("UIScene/DEV Unlock"));
		UIScene.Click("ButtonDeveloper");
		Assert.True(gm.m_profile.developerMode);
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.NotNull(GameObject.Find("UIScene/DEV Unlock"));

		ChapterScene scene = ZoneTests.PlayFirstZone(gm);
		gm.ToggleGodMode();
		scene.Touch("Spikes", "OnTriggerStay");
		// With god mode on, the spikes still mark damage taken, but the hitpoints stay at 3.
		Assert.Equal(3, gm.m_session.m_hitpoints);
		Assert.True(gm.m_session.m_damageTaken);
	}

	[Fact]
	public void InfoShowsTheVersionCreditsScrollFromTheTopResetGameWipesTheProfileAndQuitAsksFirst()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		Run.Click("ButtonInfo");
		Run.Settle();
		Assert.Equal("1.0.0f60", GameObject.Find("UIScene/Panel Info/Version Info/Version Info Label").GetComponent<UILabel>().text);
		Transform scroll = GameObject.Find("UIScene").transform.Find("Panel Credits/Credits Scroll");
		// The scroll is moved off its origin so the assert below shows that opening the credits
		// puts it back at zero.
		scroll.localPosition = new Vector3(0, 350, 0);
		Run.Click("ButtonCredits");
		Run.Settle();
		Assert.Equal(GameState.Credits, gm._gameState);
		Assert.Equal(Vector3.zero, scroll.localPosition);
		Run.Click("ButtonBack");
		Run.Settle();
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.MainMenu, gm._gameState);

		gm.m_profile.crystals = 50;
		Run.Click("ButtonSettings");
		Run.Settle();
		Run.Click("ButtonResetGame");
		Run.Settle();
		Run.Click("ButtonDialogNo");
		Run.Settle();
		Assert.Equal(GameState.Settings, gm._gameState);
		Assert.Equal(50, gm.m_profile.crystals);
		Run.Click("ButtonResetGame");
		Run.Settle();
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.MainMenu, gm._gameState);
		Assert.Equal(0, gm.m_profile.crystals);

		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.DialogQuitGame, gm._gameState);
		Run.Click("ButtonDialogNo");
		Run.Settle();
		Assert.Equal(GameState.MainMenu, gm._gameState);
		// One frame passes after the UIInputSaved is added and before its text is set; saying Yes
		// to quit is expected to request quit and store "Ann" in PlayerPrefs under its field.
		UIInputSaved name = new GameObject("Input Name").AddComponent<UIInputSaved>();
		name.playerPrefsField = "name";
		Run.Frames(1);
		name.text = "Ann";
		Run.Click("ButtonBack");
		Run.Settle();
		Run.Click("ButtonDialogYes");
		Assert.True(Application.quitRequested);
		Assert.Equal("Ann", PlayerPrefs.GetString("name"));
	}
}
