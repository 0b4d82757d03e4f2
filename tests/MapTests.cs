/*
 * Tests the chapter 1 zone map. OnTheMap reaches it from a fresh start, SetZone writes one zone's
 * state straight into the profile, and Tap imitates a finger on a hex through the UI fall-through
 * object; ChapterTests uses Tap too. The tests cover unlocking with keys and starting a zone, a
 * finish gated by tokens along with stars and best route time, and the tutorial phases after each
 * played zone.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// Chapter 2 is tapped first to check that the state stays at ChapterSelection, before chapter
	/// 1 opens the zone map.
	/// </summary>
	static GameManager OnTheMap()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Run.Click("ButtonChapter", "2");
		Run.Settle();
		Assert.Equal(GameState.ChapterSelection, gm._gameState);
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection, gm._gameState);
		return gm;
	}

	/// <summary>
	/// Every field is overwritten, so the defaults reset a zone's time, stars and token unless they
	/// are passed. After each write chapter 1's state is marked dirty and stored back.
	/// </summary>
	static void SetZone(Profile p, int x, int y, ZoneStateLevel level, float time = 0, int starflags = 0, bool token = false)
	{
		ZoneState zs = p.GetZoneState(1, x, y);
		zs.level = level;
		zs.time = time;
		zs.starflags = starflags;
		zs.tokenCollected = token;
		p.SetZoneState(zs);
		ChapterState cs = p.GetChapterState(1);
		cs.SetDirty();
		p.SetChapterState(cs);
	}

	/// <summary>A tap on a zone's hex: NGUI hands the press and the release to the menu, its fall-through.</summary>
	internal static void Tap(GameManager gm, MapZone mz)
	{
		// Throws a NullReferenceException if no hex shows mz. The touch position is the hex's
		// screen point through the map camera, with one frame run after the press and two after
		// the release.
		MapHex hex = System.Array.Find(Object.FindObjectsOfType<MapHex>(), h => h.m_mapZone == mz);
		UICamera.lastTouchPosition = gm._mainMenuCamera.camera.WorldToScreenPoint(hex.transform.position);
		UICamera.fallThrough.SendMessage("OnPress", true);
		Run.Frames(1);
		UICamera.fallThrough.SendMessage("OnPress", false);
		Run.Frames(2);
	}

	[Fact]
	public void AZoneIsUnlockedWithKeysAndStartedFromTheMap()
	{
		GameManager gm = OnTheMap();
		Assert.Equal(1, gm.currentChapter);
		Assert.Equal(ZoneStateLevel.VisibleAndUnlocked, gm.m_profile.GetZoneState(1, 1, 6).level);
		// a hex a zone, the start selected with its objectives, the runner's pawn on it
		Assert.Equal(gm._chapterData.mapZones.Count, Object.FindObjectsOfType<MapHex>().Length);
		Assert.NotNull(GameObject.Find("UIScene/Button Play"));
		Assert.Equal("No time yet", GameObject.Find("UIScene/Label Objective Time").GetComponent<UILabel>().text);
		MapZone start = gm._chapterData.GetMapZone(1, 6);
		Assert.Equal(gm.GetObjectiveText(start.objectives[0], start), GameObject.Find("UIScene").transform.Find("Label Objective Text 0").GetComponent<UILabel>().text);
		Assert.NotNull(GameObject.Find("ChapterMap/Mesh(Clone)"));

		// a drag moves the map's camera
		float x = gm._mainMenuCamera.position.x;
		UICamera.fallThrough.SendMessage("OnPress", true);
		// Five drags of -40 pixels must move the map camera more than 0.5 units along +x.
		for (int i = 0; i < 5; i++)
		{
			UICamera.fallThrough.SendMessage("OnDrag", new Vector2(-40, 0));
			Run.Frames(1);
		}
		Assert.True(gm._mainMenuCamera.position.x > x + 0.5f);
		UICamera.fallThrough.SendMessage("OnPress", false);
		Run.Frames(1);

		MapZone locked = gm._chapterData.GetMapZone(1, 3);
		SetZone(gm.m_profile, 1, 3, ZoneStateLevel.VisibleAndLocked);
		// One key is too few: the unlock is refused and the key is kept.
		gm.m_profile.keys = 1;
		Tap(gm, locked);
		Run.Click("ButtonUnlock");
		Run.Settle();
		Assert.Equal(GameState.NotEnoughKeys, gm._gameState);
		Assert.Equal(1, gm.m_profile.keys);
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection, gm._gameState);

		// With three keys the unlock goes through and leaves one, so it cost two.
		gm.m_profile.keys = 3;
		Tap(gm, locked);
		Run.Click("ButtonUnlock");
		Assert.Equal(1, gm.m_profile.keys);
		Assert.Equal(ZoneStateLevel.VisibleAndUnlocked, gm.m_profile.GetZoneState(1, 1, 3).level);

		// Built before Play, so its level data and runner exist when the zone starts.
		new ChapterScene();
		// The first Play opens the Prestart screen and the second starts the run, which is Running
		// 40 frames later.
		Run.Click("ButtonPlay");
		Run.Settle();
		Assert.Equal(GameState.Prestart, gm._gameState);
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Same(locked, gm.currentMapZone);
	}

	[Fact]
	public void TheFinishWaitsForTheTokensAndTheChapterShowsStarsAndItsBestRouteTime()
	{
		GameManager gm = OnTheMap();
		Profile p = gm.m_profile;
		MapZone finish = gm._chapterData.GetMapZone(1, 2);
		// Two objective flags on the start zone give the 2 stars asserted below. The finish is
		// unlocked, but its token zone (2,4) has no token yet.
		SetZone(p, 1, 6, ZoneStateLevel.Completed, 10, MapZone.ObjectiveFlag(Objective.ReachGoal) | MapZone.ObjectiveFlag(Objective.UnderParTime));
		SetZone(p, 1, 5, ZoneStateLevel.Completed, 20);
		SetZone(p, 2, 4, ZoneStateLevel.Completed, 30);
		SetZone(p, 1, 3, ZoneStateLevel.Completed, 40);
		SetZone(p, 1, 2, ZoneStateLevel.VisibleAndUnlocked, 50);
		Assert.False(gm.IsZonePlayable(finish));
		Tap(gm, finish);
		Run.Click("ButtonPlay");
		Run.Settle();
		Assert.Equal(GameState.NotEnoughTokens, gm._gameState);
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection, gm._gameState);

		// Collecting the token in (2,4) makes the finish playable.
		SetZone(p, 2, 4, ZoneStateLevel.Completed, 30, 0, true);
		Assert.True(gm.IsZonePlayable(finish));

		int stars, maxStars;
		gm.GetChapterStars(1, out stars, out maxStars);
		Assert.Equal(2, stars);
		Assert.Equal(21, maxStars);
		// start, (1,5) to the token, on through the locked (1,3) to the finish
		Assert.Equal(10 + 20 + 30 + 40 + 50, gm.CalculateOptimalPaths(1, true));
		// a chapter that needs no tokens has no route through them
		gm._chapterData.tokens = 0;
		Assert.Equal(0, gm.CalculateOptimalPaths(1, true));
	}

	/// <summary>Plays the selected zone to its end portal and comes back to the map.</summary>
	static void PlayToTheEnd(GameManager gm, ChapterScene scene)
	{
		ZoneTests.PlayFromTheMap();
		GameObject.Find("Exit").transform.position = scene.character.transform.position;
		scene.Touch("Exit");
		Run.Frames(60);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		Run.Click("ButtonBack");
		Run.Settle();
	}

	[Fact]
	public void EachTutorialPhaseOfChapterOnePointsAtItsTargetUntilItIsActedOn()
	{
		// The phase count in tutorialComplete rises by one as each pointed-at zone is tapped: 2,
		// 3, 4, then 5.
		GameManager gm = OnTheMap();
		ChapterScene scene = new ChapterScene();
		UILabel text = GameObject.Find("UIScene/Tutorial Text").GetComponent<UILabel>();
		Assert.Equal("Tap Play to run the zone", text.text);
		PlayToTheEnd(gm, scene);
		Assert.Equal("Tap the next zone to select it", text.text);
		Tap(gm, gm._chapterData.GetMapZone(1, 5));
		Assert.Equal(2, gm.m_profile.kvpInt("tutorialComplete"));

		PlayToTheEnd(gm, scene);
		Assert.Equal("Two ways lead on: tap one of them", text.text);
		Tap(gm, gm._chapterData.GetMapZone(2, 4));
		Assert.Equal(3, gm.m_profile.kvpInt("tutorialComplete"));

		PlayToTheEnd(gm, scene);
		Assert.Equal(ZoneStateLevel.VisibleAndLocked, gm.m_profile.GetZoneState(1, 1, 3).level);
		Assert.Equal("Locked zones open with keys: tap one, then Unlock", text.text);
		Tap(gm, gm._chapterData.GetMapZone(1, 3));
		Assert.Equal(4, gm.m_profile.kvpInt("tutorialComplete"));

		// Leaving and reopening chapter 1 brings up the fifth phase, about the fuel containers.
		Run.Click("ButtonBack");
		Run.Settle();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		Assert.Equal("Fuel containers open the exit: collect them all", text.text);
		Tap(gm, gm._chapterData.GetMapZone(1, 2));
		Assert.Equal(5, gm.m_profile.kvpInt("tutorialComplete"));
	}
}
