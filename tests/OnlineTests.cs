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

	[Fact]
	public void AnEndlessRunScoresItsDistanceOnTheLeaderboards()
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
		Assert.Equal(100, gm.currentChapter);
		Assert.True(gm.isEndless);

		scene.character.transform.position += new Vector3(42, 0, 0);
		Run.Frames(200);
		Assert.True(Time.timeScale > 1f);
		float distance = gm.m_session.m_endlessDistance;
		Assert.True(distance >= 42);
		gm.CheatKill();
		Run.Frames(60);
		Assert.Equal(GameState.DialogTournamentDead, gm._gameState);
		Assert.Equal(distance, gm.GetLeaderBoard(0).GetUser().score);
		Assert.Equal((long)(distance * 10), PlayGameServices.scores["gp_leaderboard_0"]);

		gm.m_profile.crystals = 3500;
		Run.Click("ButtonDialogYes");
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(500, gm.m_profile.crystals);
		Assert.Equal(4500, gm.GetRevivePrice());

		gm.CheatKill();
		Run.Frames(60);
		Run.Click("ButtonDialogNo");
		Run.Settle();
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.False(gm.isEndless);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AnAchievementIsGrantedWhenItsStatReachesTheAmount()
	{
		GameManager gm = SignedIn();
		for (int i = 0; i < 499; i++)
			gm.IncreaseStat(Stat.COLLECT_GEM);
		Assert.False(gm.m_profile.HasAchievement(Achievement.BLING_BLING));
		gm.IncreaseStat(Stat.COLLECT_GEM);
		Assert.True(gm.m_profile.HasAchievement(Achievement.BLING_BLING));
		Assert.Single(PlayGameServices.unlockedAchievements);
	}

	[Fact]
	public void AProfileSavedToTheCloudIsImported()
	{
		GameManager gm = SignedIn();
		gm.m_profile.crystals = 777;
		gm.m_profile.SaveProfile();
		// signed out, a new profile stays on this device
		Run.Click("ButtonGameCenter");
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
	}
}
