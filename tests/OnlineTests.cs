/*
 * Tests features that need the signed-in game services. SignedIn starts fresh and signs in through
 * the test hook, and HitThrice kills the runner with three spike hits. The tests cover an endless
 * run with its intermission, score, paid and unpaid revives and exit from pause; an achievement at
 * its stat threshold; and importing a cloud save on request or at a first sign-in on another
 * device.
 */
using UnityEngine;
using Xunit;

public class OnlineTests
{
	static GameManager SignedIn()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		PlayGameServices.SignInForTest(true);
		Run.Click("ButtonGameCenter");
		Assert.True(gm.GPGSsignedIn);
		return gm;
	}

	/// <summary>Three hits from the spikes: the runner dies.</summary>
	internal static void HitThrice(ChapterScene scene)
	{
		// Each staying touch takes one of the runner's three hitpoints, as the run below shows,
		// with 20 frames after each touch.
		for (int i = 0; i < 3; i++)
		{
			scene.Touch("Spikes", "OnTriggerStay");
			Run.Frames(20);
		}
	}

	[Fact]
	public void AnEndlessRunCreditsItsGemsAtTheIntermissionScoresItsDistanceAndRevivesOrEnds()
	{
		GameManager gm = SignedIn();
		ChapterScene scene = new ChapterScene();
		Run.Click("ButtonPlayEndless");
		Run.Settle();
		Assert.Equal(GameState.TournamentLeaderboards, gm._gameState);
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		Assert.Equal(GameState.Running, gm._gameState);
		// The endless run is chapter 100, which is not stored as the last active chapter.
		Assert.Equal(100, gm.currentChapter);
		Assert.NotEqual(100, gm.m_profile.lastActiveChapter);
		Assert.True(gm.isEndless);

		// a gem and a hit, then the end portal: the intermission counts the gem in, the hit stays
		scene.Touch("Crystal");
		scene.Touch("Spikes", "OnTriggerStay");
		GameObject.Find("Exit").transform.position = scene.character.transform.position;
		scene.Touch("Exit");
		Run.Frames(30);
		Assert.Equal(GameState.TournamentIntermission, gm._gameState);
		Assert.Equal("+1", GameObject.Find("UIScene/Label Endless Intermission Profit").GetComponent<UILabel>().text);
		Assert.Equal(1, gm.m_profile.crystals);
		Run.Frames(200);
		Assert.Equal(GameState.Running, gm._gameState);
		// The one spike hit cost a hitpoint: 3 - 1 = 2.
		Assert.Equal(2, gm.m_session.m_hitpoints);

		// Moving the runner 42 units ahead shows up in the endless distance.
		scene.character.transform.position += new Vector3(42, 0, 0);
		Run.Frames(200);
		Assert.True(Time.timeScale > 1f);
		float distance = gm.m_session.m_endlessDistance;
		Assert.True(distance >= 42);
		gm.CheatKill();
		Run.Frames(60);
		Assert.Equal(GameState.DialogTournamentDead, gm._gameState);
		Assert.Equal(distance, gm.GetLeaderBoard(0).GetUser().score);
		// The board score is ten times the distance, e.g. 42.5 gives 425.
		Assert.Equal((long)(distance * 10), PlayGameServices.scores["gp_leaderboard_0"]);

		// a paid revive brings the hitpoints back, so the runner can die again
		gm.m_profile.crystals = 3500;
		Run.Click("ButtonDialogYes");
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(500, gm.m_profile.crystals);
		Assert.Equal(4500, gm.GetRevivePrice());
		Assert.Equal(3, gm.m_session.m_hitpoints);
		HitThrice(scene);
		Run.Frames(60);
		Assert.Equal(GameState.DialogTournamentDead, gm._gameState);

		// one that can't be paid ends the run
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.NotEnoughGems, gm._gameState);
		Assert.False(gm.isEndless);
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.Equal(1f, Time.timeScale);

		// leaving a run from the pause menu ends and scores it too
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		// Pushing the runner 30 units past the last distance makes the new score higher.
		scene.character.transform.position += new Vector3(distance + 30, 0, 0);
		Run.Frames(2);
		Run.Click("ButtonPause");
		Run.Click("ButtonExitZone");
		Run.Settle();
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.False(gm.isEndless);
		Assert.True(gm.GetLeaderBoard(0).GetUser().score > distance);
	}

	[Fact]
	public void AnAchievementIsGrantedWhenItsStatReachesTheAmount()
	{
		GameManager gm = SignedIn();
		// 499 increments stay under the threshold; the 500th grants the achievement, which is
		// reported once.
		for (int i = 0; i < 499; i++)
			gm.IncreaseStat(Stat.COLLECT_GEM);
		Assert.False(gm.m_profile.HasAchievement(Achievement.BLING_BLING));
		gm.IncreaseStat(Stat.COLLECT_GEM);
		Assert.True(gm.m_profile.HasAchievement(Achievement.BLING_BLING));
		Assert.Single(PlayGameServices.unlockedAchievements);
	}

	[Fact]
	public void ACloudSaveIsImportedOnRequestAndOfferedAtTheFirstSignInOfAnotherDevice()
	{
		GameManager gm = SignedIn();
		gm.m_profile.crystals = 777;
		gm.m_profile.SaveProfile();
		// The cloud copy is read while signed in, for use on the other device below.
		string cloud = PlayGameServices.stateDataForKey(0);
		// signed out, a new profile stays on this device
		Run.Click("ButtonGameCenter");
		Assert.Null(PlayGameServices.stateDataForKey(0));
		gm.NotifyResetProfile();
		Assert.Equal(0, gm.m_profile.crystals);
		Run.Click("ButtonImportFromCloud");
		Run.Settle();
		Assert.Equal(GameState.DialogCloudImportNotAvailable, gm._gameState);
		Run.Click("ButtonBack");
		Run.Settle();
		PlayGameServices.SignInForTest(true);
		Run.Click("ButtonGameCenter");

		Run.Click("ButtonImportFromCloud");
		Run.Settle();
		Assert.Equal(GameState.DialogCloudImport, gm._gameState);
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(777, gm.m_profile.crystals);
		Assert.Equal(GameState.MainMenu, gm._gameState);

		// another device, started signed out, doesn't read the cloud
		Run.Fresh();
		PlayGameServices.SignInForTest(true);
		PlayGameServices.setStateData(cloud, 0);
		PlayGameServices.SignInForTest(false);
		gm = Run.Start();
		Assert.Equal(0, gm.m_profile.crystals);
		// its settings saved while signed out stay off the cloud, and signing in offers the cloud save
		Run.Click("ButtonSettings");
		Run.Settle();
		Run.Frames(60);
		PlayGameServices.SignInForTest(true);
		Run.Click("ButtonGameCenter");
		Run.Settle();
		Assert.Equal(GameState.DialogCloudImport, gm._gameState);
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(777, gm.m_profile.crystals);
		// After the import the game returns to Settings, the screen it came from.
		Assert.Equal(GameState.Settings, gm._gameState);
	}
}
