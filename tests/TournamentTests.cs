/*
 * Plays the endless tournament against Facebook's friends and scores tables: ranking, login,
 * invites, the brag bonus, replay saving and logout. It then checks the generated tournament
 * chapter and how a crystal spline places tournament gems. Friend adds each friend to both tables,
 * and RunAndDie plays one run that moves the runner forward, kills it and declines the dialog.
 */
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

	/// <summary>An endless run from the tournament screen that dies after the given metres.</summary>
	static void RunAndDie(GameManager gm, ChapterScene scene, float metres)
	{
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		// The runner is moved forward by the given metres before CheatKill ends the run; the
		// dialog shown after the death is then declined.
		scene.character.transform.position += new Vector3(metres, 0, 0);
		Run.Frames(5);
		gm.CheatKill();
		Run.Frames(60);
		Run.Click("ButtonDialogNo");
		Run.Settle();
	}

	[Fact]
	public void FacebookFriendsRankTheBestRunOfTheWeekAndPassingOneOffersABragWithItsBonus()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		// a best from two weeks ago is not this tournament's
		gm.m_profile.endlessScore = 500;
		// 14 * 24 * 3600 seconds is two weeks, so the stored 500 falls outside this tournament and
		// the user has no leaderboard row.
		gm.m_profile.endlessTimeStamp = JALTAVELUtility.GetTimeStamp() - 14 * 24 * 3600;
		ChapterScene scene = new ChapterScene();
		Friend("f1", "Ann", 50);
		Friend("f2", "Bob", 1000);
		Run.Click("ButtonPlayEndless");
		Run.Settle();
		Assert.Null(gm.GetLeaderBoard(0).GetUser());
		RunAndDie(gm, scene, 20);
		Assert.Equal(GameState.TournamentDead, gm._gameState);

		// logged in, the player keeps one row, under the Facebook id; the friends' pictures load
		Facebook.LogInForTest("u42");
		Run.Click("ButtonLoginFB");
		Run.Settle();
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.TournamentLeaderboards, gm._gameState);
		LeaderBoard lb = gm.GetLeaderBoard(0);
		// Logged in as u42, the player's single "You" row carries that id; Bob's 1000 tops the
		// board, and the three leaderboard pictures, for the two friends and the player, all get a
		// texture.
		Assert.Equal("u42", Assert.Single(lb.entries.FindAll(e => e.displayName == "You")).friendId);
		Assert.Equal("Bob", lb.GetHighscore().displayName);
		Assert.Equal(2, gm.GetFriends().Count);
		UITexture[] pictures = System.Array.FindAll(Object.FindObjectsOfType<UITexture>(), t => t.name == "Leaderboard Image");
		Assert.Equal(3, pictures.Length);
		Assert.All(pictures, t => Assert.NotNull(t.mainTexture));
		gm.NotifyDoInviteFriends(new System.Collections.Generic.List<string> { "f1" });
		Assert.Contains("f1", Facebook.invited);
		Run.Settle();

		// a 70 m run passes Ann; its replay is what was recorded
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
		scene.character.transform.position += new Vector3(70, 0, 0);
		Run.Frames(5);
		Run.Click("ButtonSaveReplay");
		// The single saved replay is expected to match the session's game time to one decimal
		// place.
		Assert.Equal(gm.m_session.m_gameTime, Assert.Single(Everyplay.savedReplays), 1);
		gm.CheatKill();
		Run.Frames(60);
		Run.Click("ButtonDialogNo");
		Run.Settle();
		// 70 m beats Ann's 50 but not Bob's 1000, which offers the brag; taking it adds 500
		// crystals, posts once and stores a score of at least 70.
		Assert.Equal(GameState.DialogTournamentPassingBrag, gm._gameState);
		int crystals = gm.m_profile.crystals;
		Run.Click("ButtonDialogYes");
		Run.Settle();
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.Equal(crystals + 500, gm.m_profile.crystals);
		Assert.Single(Facebook.posts);
		Assert.True((double)Facebook.scores["u42"]["score"] >= 70);
		// A second save after the run leaves the replay list at one.
		Run.Click("ButtonSaveReplay");
		Assert.Single(Everyplay.savedReplays);

		// a shorter run keeps the best on the board and offers no brag again
		RunAndDie(gm, scene, 30);
		Assert.Equal(GameState.TournamentDead, gm._gameState);
		Assert.True((double)Facebook.scores["u42"]["score"] >= 70);
		Assert.True(gm.GetLeaderBoard(0).GetUser().score >= 70);

		// DevFBLogin while logged in logs out and stores UseFacebook as 0.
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
		// The same seed is expected to return the same ChapterData instance, not just an equal
		// one.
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

		// a tournament zone's crystal spline places its tournament types
		CrystalSpline spline = new GameObject("Spline").AddComponent<CrystalSpline>();
		spline.m_crystalPrefab = new GameObject("Gem").transform;
		spline.m_crystalPrefab2 = new GameObject("Tournament gem").transform;
		spline.m_crystalPrefab3 = new GameObject("Tournament end gem").transform;
		spline.m_baseTypeEasy = spline.m_endTypeEasy = CrystalSpline.CrystalType.Crystal1;
		spline.m_baseTypeTournament = CrystalSpline.CrystalType.Crystal2;
		spline.m_endTypeTournament = CrystalSpline.CrystalType.Crystal3;
		spline.m_handle4 = new Vector3(3, 0, 0);
		System.Collections.Generic.List<string> placed = new System.Collections.Generic.List<string>();
		// The callback records each prefab name; with tournament difficulty the base type gives
		// three Tournament gems and the end type one Tournament end gem for the handle at (3, 0,
		// 0).
		spline.Generate(MapZoneDifficulty.Tournament, (prefab, s, pos) => { placed.Add(prefab.name); return Object.Instantiate(prefab) as Transform; });
		Assert.Equal(new[] { "Tournament gem", "Tournament gem", "Tournament gem", "Tournament end gem" }, placed);
	}
}
