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

		// the finish of chapter 1, once its token is collected
		ChapterScene scene = new ChapterScene();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		ZoneState token = gm.m_profile.GetZoneState(1, 2, 0);
		token.tokenCollected = true;
		token.level = ZoneStateLevel.Completed;
		gm.m_profile.SetZoneState(token);
		ZoneState finish = gm.m_profile.GetZoneState(1, 1, 2);
		finish.level = ZoneStateLevel.VisibleAndUnlocked;
		gm.m_profile.SetZoneState(finish);
		gm.currentMapZone = gm._chapterData.GetMapZone(1, 2);
		gm.NotifyConfirmPrestart();
		Run.Settle();
		Run.Frames(40);
		scene.Touch("Exit");
		Run.Frames(400);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		Assert.True(gm.m_profile.IsChapterUnlocked(2));
		Assert.Equal(1, gm.m_profile.GetStat(Stat.CHAPTER_1_PASSED));
		Run.Click("ButtonContinue");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection_ChapterComplete, gm._gameState);

		// unlock-all, paid, opens the rest
		GoogleIAB.SetPaidForTest(true);
		gm.m_profile.ClearGameProgress();
		Run.Click("ButtonUnlockAllChapters");
		Assert.True(gm.m_profile.IsChapterUnlocked(1));
		Assert.True(gm.m_profile.IsChapterUnlocked(2));
		Assert.False(gm.canUnlockChapters);
		Assert.Equal(2, gm.latestUnlockedChapter);
	}
}
