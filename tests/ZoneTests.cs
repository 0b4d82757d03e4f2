using UnityEngine;
using Xunit;

public class ZoneTests
{
	static GameManager StartZone(out ChapterScene scene)
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		scene = new ChapterScene();
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		gm.currentMapZone = gm._chapterData.GetMapZone(0, 0);
		gm.NotifyConfirmPrestart();
		Run.Settle();
		Run.Frames(40);
		return gm;
	}

	[Fact]
	public void AZoneIsPlayedFromStartToTheEndPortal()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(2, GameObject.Find("Checkpoint").transform.position.x, 3);

		scene.Touch("Crystal");
		scene.Touch("Key");
		Assert.Equal(1, gm.m_session.m_crystalsCollected);
		Assert.Equal(1, gm.m_profile.keys);

		scene.Touch("Exit");
		Run.Frames(400);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		ZoneState zs = gm.m_profile.GetZoneState(1, 0, 0);
		Assert.Equal(ZoneStateLevel.Completed, zs.level);
		Assert.Equal(1, gm.m_profile.crystals);
		Assert.Equal(ZoneStateLevel.VisibleAndUnlocked, gm.m_profile.GetZoneState(1, 1, 0).level);
	}
}
