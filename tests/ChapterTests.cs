/*
 * Drives one chapter-progress scenario through the menus. Unlock-all without payment fails,
 * chapter 1's route is written into the profile, and its finish zone is played to the exit. The
 * test then checks that chapter 2 opens, the stat and leaderboard score, the best-path flight, a
 * paid unlock-all and the chapter count.
 */
using UnityEngine;
using Xunit;

public class ChapterTests
{
	[Fact]
	public void FinishingAChapterOrBuyingUnlockAllOpensTheNextChapters()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Assert.True(gm.canUnlockChapters);
		Run.Click("ButtonUnlockAllChapters");
		Run.Settle();
		Assert.Equal(GameState.DialogIAPFailed, gm._gameState);
		Assert.False(gm.m_profile.IsChapterUnlocked(2));
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.ChapterSelection, gm._gameState);

		// the finish of chapter 1, once the route to it is run and its token collected
		PlayGameServices.SignInForTest(true);
		Run.Click("ButtonGameCenter");
		ChapterScene scene = new ChapterScene();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		// Each triple is x, y and time of a chapter 1 zone: a positive time marks it completed,
		// (1,2) with 0 stays unlocked, and only (2,4), the one with x 2, gets its token.
		foreach (int[] z in new[] { new[] { 1, 6, 10 }, new[] { 1, 5, 20 }, new[] { 2, 4, 30 }, new[] { 1, 3, 40 }, new[] { 1, 2, 0 } })
		{
			ZoneState zs = gm.m_profile.GetZoneState(1, z[0], z[1]);
			zs.level = z[2] > 0 ? ZoneStateLevel.Completed : ZoneStateLevel.VisibleAndUnlocked;
			zs.time = z[2];
			zs.tokenCollected = z[0] == 2;
			gm.m_profile.SetZoneState(zs);
		}
		Run.Click("ButtonBack");
		Run.Settle();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		MapTests.Tap(gm, gm._chapterData.GetMapZone(1, 2));
		ZoneTests.PlayFromTheMap();
		scene.Touch("Exit");
		Run.Frames(400);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		Assert.True(gm.m_profile.IsChapterUnlocked(2));
		Assert.Equal(1, gm.m_profile.GetStat(Stat.CHAPTER_1_PASSED));
		// the chapter's route time, in milliseconds, on its board
		float run = gm.m_profile.GetZoneState(1, 1, 2).time;
		// The four route zones sum to 100 seconds, so with, say, run = 2.5 the expected score is
		// 102.5 * 1000 = 102500, compared at zero decimal places.
		Assert.Equal((10 + 20 + 30 + 40 + run) * 1000, PlayGameServices.scores["gp_leaderboard_1"], 0);
		// the flight over the best route, then chapter 2 opens
		Run.Click("ButtonContinue");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection_ChapterComplete, gm._gameState);
		Run.Frames(150);
		Transform path = GameObject.Find("ChapterMap/Best Path").transform;
		Assert.True(path.childCount >= 4);
		Assert.NotEqual(Vector3.zero, gm._mainMenuCamera.position);
		Run.Frames(250);
		Assert.All(path.GetComponentsInChildren<MeshRenderer>(true), r => Assert.True(r.gameObject.activeSelf));
		Run.Settle();
		Assert.Equal(GameState.ChapterSelection_Unlock, gm._gameState);

		// unlock-all, paid, opens the rest
		GoogleIAB.SetPaidForTest(true);
		// Progress is cleared first, so the unlocks below come from the purchase alone.
		gm.m_profile.ClearGameProgress();
		Run.Click("ButtonUnlockAllChapters");
		Assert.True(gm.m_profile.IsChapterUnlocked(1));
		Assert.True(gm.m_profile.IsChapterUnlocked(2));
		Assert.False(gm.canUnlockChapters);
		Assert.Equal(2, gm.latestUnlockedChapter);

		// nine chapters are all counted, and no tenth
		for (int i = 3; i <= 9; i++)
			gm.m_gameData.m_chapterData.Add(new ChapterData { name = "Chapter" + i });
		Assert.Equal(9, gm.m_gameData.GetChapterCount());
	}
}
