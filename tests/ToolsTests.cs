/*
 * Covers the developer buttons, the turbo toggle and the object filters. The filter test builds
 * each filter on an inactive object so its fields are set before the object becomes active, then
 * lets one frame pass before checking which objects were destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ToolsTests
{
	[Fact]
	public void TheDeveloperButtonsChangeProgressGemsAndTime()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		Run.Click("DevGiveGems");
		// A fresh profile starts at 0 crystals, so DevGiveGems is expected to give 4000 and update
		// the shop label.
		Assert.Equal(4000, gm.m_profile.crystals);
		Assert.Equal(JALTAVELUtility.FormatCredits(4000), GameObject.Find("UIScene/Label Shop Gems").GetComponent<UILabel>().text);
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Run.Click("DevUnlockChapters");
		Assert.True(gm.m_profile.IsChapterUnlocked(2));
		Assert.Equal(ZoneStateLevel.Completed, gm.m_profile.GetZoneState(2, 1, 2).level);
		Run.Click("DevResetChapters");
		Assert.False(gm.m_profile.IsChapterUnlocked(2));
		Assert.Equal(ZoneStateLevel.Hidden, gm.m_profile.GetZoneState(2, 1, 2).level);

		Run.Click("ButtonChapter", "1");
		Run.Settle();
		Run.Click("DevUnlockZones");
		Assert.Equal(ZoneStateLevel.Completed, gm.m_profile.GetZoneState(1, 1, 3).level);
		// After the reset, zone (1, 1, 3) is hidden again while (1, 1, 6) stays
		// VisibleAndUnlocked.
		Run.Click("DevResetZones");
		Assert.Equal(ZoneStateLevel.Hidden, gm.m_profile.GetZoneState(1, 1, 3).level);
		Assert.Equal(ZoneStateLevel.VisibleAndUnlocked, gm.m_profile.GetZoneState(1, 1, 6).level);

		Run.Click("DevGrantAllAchievements");
		Assert.True(gm.m_profile.HasAchievement(Achievement.APEMAN));
		Run.Click("DevResetStats");
		Assert.False(gm.m_profile.HasAchievement(Achievement.APEMAN));
		Run.Click("DevFreeze");
		Assert.Equal(0f, Time.timeScale);
		Run.Click("DevFreeze");
		Assert.Equal(1f, Time.timeScale);
		// Music volume is set to 1 first, so the reset can be seen to put the music source back at
		// the profile's intensityMusic, above 0.3.
		gm.m_profile.volumeMusic = 1;
		gm.RefreshVolumeLevels();
		Run.Click("DevResetProfile");
		Assert.Equal(0, gm.m_profile.crystals);
		Assert.Equal(gm.m_profile.intensityMusic, gm.GetComponents<AudioSource>()[0].volume);
		Assert.True(gm.GetComponents<AudioSource>()[0].volume > 0.3f);
	}

	[Fact]
	public void TheTurboToggleTurnsTheTurboOnAndOff()
	{
		ChapterScene scene;
		GameManager gm = ZoneTests.StartZone(out scene);
		GameManager.Notification last = GameManager.Notification.None;
		// The last notification is recorded so the toggle can be shown not to end in
		// BoostPlatformFailed.
		gm.onNotification += n => last = n;
		gm.ToggleTurboBoost();
		Run.Frames(3);
		Assert.True(scene.character.isTurboBoostActive);
		gm.ToggleTurboBoost();
		Assert.False(scene.character.isTurboBoostActive);
		Assert.NotEqual(GameManager.Notification.BoostPlatformFailed, last);
	}

	/// <summary>
	/// The object is inactive while the component is added and set up, and is activated only
	/// afterwards, so the filter's fields are in place when activation lets it act.
	/// </summary>
	static GameObject Filtered<T>(System.Action<T> setup) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		setup(go.AddComponent<T>());
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void FiltersKeepOrRemoveObjectsByProfilePlatformDifficultyAndChance()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		// The performance profile is LowEnd only while these filters wake, then set back to
		// Normal.
		GameManager.performanceProfile = PerformanceProfile.LowEnd;
		GameObject perf = Filtered<PerformanceFilter>(f => { f.m_performanceProfile = PerformanceProfile.LowEnd; f.m_componentsToDestroy = new List<Object>(); });
		GameObject kept = Filtered<PerformanceFilter>(f => { f.m_performanceProfile = PerformanceProfile.HiEnd; f.m_componentsToDestroy = new List<Object>(); });
		GameObject lowEnd = Filtered<MultiFilter>(f => { f.m_performanceLowEnd = false; f.m_componentsToDestroy = new List<Object>(); });
		GameObject android = Filtered<MultiFilter>(f => { f.m_android = false; f.m_componentsToDestroy = new List<Object>(); });
		GameObject flag = Filtered<MultiFilter>(f => { f.m_requireFlags = new List<string> { "gpgs" }; f.m_componentsToDestroy = new List<Object>(); });
		GameManager.performanceProfile = PerformanceProfile.Normal;

		gm.currentMapZone = new MapZone { difficulty = MapZoneDifficulty.Hard };
		// A fixed seed makes the RandomFilter's pick repeatable; it is expected to keep one of its
		// three objects.
		SimpleRandom.seed = 7;
		DifficultyFilter hard = new GameObject("Hard").AddComponent<DifficultyFilter>();
		hard.m_onHard = false;
		hard.ApplyFilter(false);
		RandomFilter random = new GameObject("Random").AddComponent<RandomFilter>();
		random.m_objects = new[] { new GameObject("A").transform, new GameObject("B").transform, new GameObject("C").transform };
		random.ApplyFilter(false);
		// One frame passes before the checks, and destroyed objects then compare equal to null.
		Run.Frames(1);

		Assert.True(perf == null);
		Assert.True(kept != null);
		Assert.True(lowEnd == null);
		Assert.True(android == null);
		Assert.True(flag != null);
		Assert.True(hard == null);
		Assert.Single(System.Array.FindAll(random.m_objects, t => t != null));
	}
}
