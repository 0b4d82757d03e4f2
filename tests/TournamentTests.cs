using System.Collections;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	static Hashtable Friend(string id, string name, double score)
	{
		Facebook.friends.Add(new Hashtable { { "id", id }, { "name", name } });
		return Facebook.scores[id] = new Hashtable { { "id", id }, { "name", name }, { "score", score } };
	}

	[Fact]
	public void FacebookFriendsRankTheRunAndPassingOneOffersABragWithItsBonus()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		ChapterScene scene = new ChapterScene();
		Friend("f1", "Ann", 50);
		Friend("f2", "Bob", 1000);
		Facebook.LogInForTest("me");
		Run.Click("ButtonLoginFB");
		Run.Settle();
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.TournamentLeaderboards, gm._gameState);
		Assert.Equal("Bob", gm.GetLeaderBoard(0).GetHighscore().displayName);
		Assert.Equal(2, gm.GetFriends().Count);
		gm.NotifyDoInviteFriends(new System.Collections.Generic.List<string> { "f1" });
		Assert.Contains("f1", Facebook.invited);

		Run.Settle();
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		scene.character.transform.position += new Vector3(70, 0, 0);
		Run.Frames(5);
		Run.Click("ButtonSaveReplay");
		Assert.Single(Everyplay.savedReplays);
		gm.CheatKill();
		Run.Frames(60);
		Run.Click("ButtonDialogNo");
		Run.Settle();
		Assert.Equal(GameState.DialogTournamentPassingBrag, gm._gameState);
		int crystals = gm.m_profile.crystals;
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.Equal(crystals + 500, gm.m_profile.crystals);
		Assert.Single(Facebook.posts);
		Assert.True((double)Facebook.scores["me"]["score"] >= 70);

		Run.Click("DevFBLogin");
		Assert.False(Facebook.isLoggedIn);
		Assert.Equal(0, PlayerPrefs.GetInt("UseFacebook"));
	}

	[Fact]
	public void TheTournamentChapterIsGeneratedFromItsSeedWithItsStartOpen()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		ChapterData a = ChapterGenerator.Generate(12345);
		Assert.Same(a, ChapterGenerator.Generate(12345));
		ChapterData b = ChapterGenerator.Generate(99);
		Assert.Equal(100, b.number);
		Assert.Single(b.mapZones.FindAll(z => z.type == MapZoneType.Start));
		Assert.Single(b.mapZones.FindAll(z => z.type == MapZoneType.Finish));

		Run.Click("DevTournamentChapter");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection, gm._gameState);
		Assert.Equal(100, gm.currentChapter);
		MapZone start = gm._chapterData.mapZones.Find(z => z.type == MapZoneType.Start);
		Assert.True(gm.IsZonePlayable(start));
	}
}
