/*
 * Drives a fresh game through its menus into the first zone of chapter 1 and checks the outcome by
 * asserting on GameManager state, the profile, scene objects and UI labels. StartZone calls
 * PlayFirstZone, which clicks through the chapter menu and hands off to PlayFromTheMap; most facts
 * begin this way. Each fact then touches scene objects, clicks buttons or calls GameManager
 * notifications directly, running frames between steps so that timed effects such as notices,
 * boosts and death can play out. Static state such as Physics.gravity and Time.timeScale is
 * asserted, and every fact begins with Run.Fresh.
 */
using UnityEngine;
using Xunit;

public class ZoneTests
{
	/// <summary>The first zone of chapter 1 started from the main menu of a fresh game.</summary>
	internal static GameManager StartZone(out ChapterScene scene)
	{
		// The out parameter is filled by PlayFirstZone, and callers use it later to touch objects
		// in the started zone.
		Run.Fresh();
		GameManager gm = Run.Start();
		scene = PlayFirstZone(gm);
		return gm;
	}

	internal static ChapterScene PlayFirstZone(GameManager gm)
	{
		// The scene helper is created before any navigation, and chapter 1 is picked by passing
		// "1" as the second argument of the click.
		ChapterScene scene = new ChapterScene();
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		PlayFromTheMap();
		return scene;
	}

	/// <summary>Play on the map's selected zone, then on the prestart offers.</summary>
	internal static void PlayFromTheMap()
	{
		Run.Click("ButtonPlay");
		Run.Settle();
		// This check confirms that the first press left the map for the prestart screen, so the
		// second press acts on the prestart offers and not on the map.
		Assert.Equal(GameState.Prestart, GameManager.instance._gameState);
		Run.Click("ButtonPlay");
		Run.Settle();
		// The 40 frames let the zone get going; callers then expect GameState.Running.
		Run.Frames(40);
	}

	[Fact]
	public void AZoneIsPlayedFromStartToTheEndPortal()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		Assert.Equal(GameState.Running, gm._gameState);
		// The checkpoint must sit at x = 2, compared to 3 decimal places; gravity (0, -36, 0) is
		// the baseline that the gravity fact expects back after a restart.
		Assert.Equal(2, GameObject.Find("Checkpoint").transform.position.x, 3);
		Assert.NotNull(GameObject.Find("UIScene/Panel Objectives"));
		Assert.NotNull(GameObject.Find("_GeneratedVista_zone1"));
		Assert.Equal(new Vector3(0, -36, 0), Physics.gravity);

		scene.Touch("Crystal");
		Run.Frames(1);
		scene.Touch("Key");
		Run.Frames(1);
		Assert.Equal(1, gm.m_session.m_crystalsCollected);
		Assert.Equal(1, gm.m_profile.keys);
		Assert.Equal(Locale.GetInstance().GetText("ID_KEY_COLLECTED", 1), GameObject.Find("UIScene/Anchor Notification/Label Notification").GetComponent<UILabel>().text);
		// After 70 frames the whole notification anchor must be gone, not just emptied.
		Run.Frames(70);
		Assert.Null(GameObject.Find("UIScene/Anchor Notification"));

		scene.Touch("Exit");
		Run.Frames(800);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		ZoneState zs = gm.m_profile.GetZoneState(1, 1, 6);
		Assert.Equal(ZoneStateLevel.Completed, zs.level);
		// the gem and 100 for each of the three new stars, as the screen counts them
		Assert.Equal(301, gm.m_profile.crystals);
		// The profit label must be formatted from the same 301 that the profile holds, and one
		// bonus label is expected per new star.
		Assert.Equal(JALTAVELUtility.FormatCredits(301), GameObject.Find("UIScene/Label Profit").GetComponent<UILabel>().text);
		Assert.Equal(3, System.Array.FindAll(Object.FindObjectsOfType<UILabel>(), l => l.name == "Label Bonus(Clone)").Length);
		Assert.Equal(ZoneStateLevel.VisibleAndUnlocked, gm.m_profile.GetZoneState(1, 1, 5).level);
	}

	[Fact]
	public void TheLevelTilesEveryVistaColumnEndsWhenNoBlockFitsAndItsObjectsAnimateBreakAndTeleport()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		ChapterScene scene = new ChapterScene();
		// The zone data is changed before navigating, so the level is generated from these vista
		// settings and block limits.
		ZoneDataContainer zone = Object.FindObjectOfType<ZoneData>().data;
		zone.m_vistaSettings = ScriptableObject.CreateInstance<VistaSettings>();
		zone.m_vistaSettings.m_blocks.Add(new GameObject("Tile").transform);
		// With separation and separationMax both 5, columns fall at a fixed spacing of 5.
		zone.m_vistaSettings.m_layers.Add(new VistaLayer { separation = 5, separationMax = 5 });
		// the run block fits once: the second pick finds none and the end block follows
		zone.m_MinBlocks = zone.m_MaxBlocks = 2;
		zone.m_probabilities[1].maxCount = 1;
		Run.Click("ButtonChapterMenu");
		Run.Settle();
		Run.Click("ButtonChapter", "1");
		Run.Settle();
		PlayFromTheMap();
		Assert.Equal(GameState.Running, gm._gameState);
		// The exit stands 5 past the end block, so its x is 35 when the block is at 30.
		Assert.Equal(30, GameObject.Find("Exit").transform.position.x - 5, 3);
		// columns every 5 up to the end block at 30, each two tiles high
		Transform vista = GameObject.Find("_GeneratedVista_zone1").transform;
		// Only children whose names start with "Vista00" count as tiles: 6 columns (5 through 30)
		// times 2 tiles gives 12.
		int tiles = 0;
		for (int i = 0; i < vista.childCount; i++)
			if (vista.GetChild(i).name.StartsWith("Vista00"))
				tiles++;
		Assert.Equal(12, tiles);

		GameObject flash = new GameObject("Flash", typeof(MeshRenderer));
		AnimatedTextureUV frames = flash.AddComponent<AnimatedTextureUV>();
		frames.m_uvAnimationTileX = frames.m_uvAnimationTileY = 2;
		new GameObject("Belt").AddComponent<TextureScroll>();

		Breakable crate = new GameObject("Crate", typeof(BoxCollider)).AddComponent<Breakable>();
		crate.m_breakEffect = new GameObject("Splinters").transform;
		// The crate gets two identical contacts, yet the test expects exactly one
		// "Splinters(Clone)" later.
		ContactPoint contact = new ContactPoint { normal = Vector3.left };
		crate.OnCollisionEnter(new Collision { collider = scene.character.collider, relativeVelocity = Vector3.right * 10, contacts = new[] { contact, contact } });

		Portal entry = new GameObject("Entry", typeof(BoxCollider)).AddComponent<Portal>();
		entry.m_destination = new GameObject("Exit portal").AddComponent<Portal>();
		entry.m_destination.transform.position = new Vector3(50, 5, 0);
		entry.m_destination.transform.rotation = Quaternion.Euler(0, 0, 90);
		// The box needs the "Box" tag, and the portal is entered by calling OnTriggerEnter
		// directly; after 40 frames it must sit at (50, 5.1, 0), which is 0.1 above the
		// destination's y.
		GameObject box = new GameObject("Box", typeof(Rigidbody), typeof(BoxCollider));
		box.tag = "Box";
		entry.OnTriggerEnter(box.collider);
		Run.Frames(40);
		// Assert.False relies on Unity's bool conversion, which is false once the flash object has
		// been destroyed.
		Assert.False(flash);
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Splinters(Clone)"));
		Assert.Equal(new Vector3(50, 5.1f, 0), box.transform.position);
		// The belt's TextureScroll is covered only by this check that no logged line starts with
		// "Exception".
		Assert.DoesNotContain(Run.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void DamageTakesShieldsThenHitpointsUntilDeathAndAResurrectRevives()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		// With one shield, the first spike hit is expected to land on the shield and leave all 3
		// hitpoints.
		gm.m_profile.shields = 1;
		// the hearts show only for a while after damage
		GameObject heart = GameObject.Find("UIScene/Panel Ingame/Hearts").transform.Find("Heart 01/Heart Sprite").gameObject;
		// The heart sprite must be hidden before any damage and shown 20 frames after it.
		Assert.False(heart.activeSelf);

		scene.Touch("Spikes", "OnTriggerStay");
		Assert.Equal(HitpointTarget.Shield, gm.lastHitpointTarget);
		Assert.Equal(3, gm.m_session.m_hitpoints);
		scene.Touch("Spikes", "OnTriggerStay");
		Assert.Equal(0, gm.m_profile.shields);
		Run.Frames(20);
		Assert.True(heart.activeSelf);
		// Five frames between touches spaces the hits; afterwards hitpoints are 0, DoNotTouchOil
		// is no longer possible and 60 more frames bring GameState.Dead.
		for (int i = 0; i < 3; i++)
		{
			scene.Touch("Spikes", "OnTriggerStay");
			Run.Frames(5);
		}
		Assert.Equal(0, gm.m_session.m_hitpoints);
		Assert.False(gm.ObjectivePossible(Objective.DoNotTouchOil));
		Run.Frames(60);
		Assert.Equal(GameState.Dead, gm._gameState);

		// With no resurrects, the button leads to NotEnoughResurrects, and Back returns to Dead.
		Run.Click("ButtonResurrect");
		Run.Settle();
		Assert.Equal(GameState.NotEnoughResurrects, gm._gameState);
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.Dead, gm._gameState);

		// One resurrect is spent at once on click, with no Settle, restoring 3 hitpoints and
		// leaving 0 resurrects.
		gm.m_profile.resurrects = 1;
		Run.Click("ButtonResurrect");
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(3, gm.m_session.m_hitpoints);
		Assert.Equal(0, gm.m_profile.resurrects);
		Assert.False(scene.character.isDead);
	}

	[Fact]
	public void PauseResumesRestartsAndLeavesTheZone()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		Run.Click("ButtonPause");
		Assert.Equal(GameState.Paused, gm._gameState);
		// Pausing sets the time scale to 0, and Back resumes at 1.
		Assert.Equal(0f, Time.timeScale);
		Run.Click("ButtonBack");
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(1f, Time.timeScale);

		scene.Touch("Crystal");
		Run.Click("ButtonPause");
		Run.Click("ButtonRestartZone");
		// After the restart, gm is taken from Settle's return value and used for every later
		// check, which expect a collected count of 0 and the crystal active again.
		gm = Run.Settle();
		Run.Frames(40);
		Assert.Equal(GameState.Running, gm._gameState);
		Assert.Equal(0, gm.m_session.m_crystalsCollected);
		Assert.True(GameObject.Find("Crystal").activeSelf);

		Run.Click("ButtonPause");
		Run.Click("ButtonExitZone");
		Run.Settle();
		Assert.Equal(GameState.ZoneSelection, gm._gameState);
		// Leaving the zone for zone selection removes the crystal from the scene.
		Assert.Null(GameObject.Find("Crystal"));
	}

	static void Collect(GameManager gm, int count)
	{
		// Each call makes count new "Gem" objects worth 1 and reports them straight to the
		// GameManager, with no touch or physics involved.
		for (int i = 0; i < count; i++)
		{
			Crystal c = new GameObject("Gem", typeof(Crystal)).GetComponent<Crystal>();
			c.m_value = 1;
			gm.NotifyCollectibleCollected(c);
		}
	}

	[Fact]
	public void CrystalsFillTheBoostWhoseMultiplierClimbsAndWhoseStrideEndsInAFumble()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		gm.m_profile.SetItemLevelActual("CRYSTAL_MULTIPLIER_LEVEL", 1);
		int strideValue = -1;
		gm.onCrystalStrideEnded += (value, profit, pos, perfect) => strideValue = value;

		// Seven crystals leave the boost off; the eighth starts it at multiplier 1, and 10 more
		// raise it to 2.
		Collect(gm, 7);
		Run.Frames(1);
		Assert.False(gm.isCrystalBoostActive);
		Collect(gm, 1);
		Run.Frames(1);
		Assert.True(gm.isCrystalBoostActive);
		Assert.Equal(1, gm.crystalBoostMultiplier);

		Collect(gm, 10);
		Assert.Equal(2, gm.crystalBoostMultiplier);
		Collect(gm, 20);
		Assert.Equal(2, gm.crystalBoostMultiplier);
		// Profit is 8 + 10 at ×1 plus 20 at ×2, so 58.
		Assert.Equal(8 + 10 + 2 * 20, gm.m_session.m_crystalProfit);
		Assert.True(gm.ObjectivePossible(Objective.DoNotFumble));

		// With 60 frames and no pickups, the boost ends as a fumble: the stride reports 30 of the
		// 38 collected, and DoNotFumble becomes impossible.
		Run.Frames(60);
		Assert.False(gm.isCrystalBoostActive);
		Assert.Equal(30, strideValue);
		Assert.False(gm.ObjectivePossible(Objective.DoNotFumble));
		Assert.Equal(38, gm.m_session.m_crystalsCollected);
		// the notices show in turn: the boost, the multiplier, the fumble
		UILabel notice = GameObject.Find("UIScene/Anchor Notification/Label Notification").GetComponent<UILabel>();
		System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
		// Each frame's label text is recorded once, in the order it first appears, across 300
		// frames.
		for (int i = 0; i < 300; i++, Run.Frames(1))
			if (!shown.Contains(notice.text))
				shown.Add(notice.text);
		Assert.Equal(new[] { "Boost!", Locale.GetInstance().GetText("ID_MULTIPLIER_N", "2x"), "Fumbled!" }, shown);
	}

	[Fact]
	public void AStrideThatReachesTheGoalIsPerfectAndTheQuickBoostClimbsSoonerForItsCharges()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		// 4000 crystals pay for both items, and the notification handler is attached before the
		// zone starts so that it sees every run.
		gm.m_profile.crystals = 4000;
		Assert.True(gm.NotifyItemBought("QUICK_BOOST"));
		Assert.True(gm.NotifyItemBought("CRYSTAL_MULTIPLIER_LEVEL"));
		GameManager.Notification last = GameManager.Notification.None;
		gm.onNotification += n => last = n;
		ChapterScene scene = PlayFirstZone(gm);
		bool perfect = false;
		gm.onCrystalStrideEnded += (value, profit, pos, p) => perfect = p;

		Collect(gm, 8);
		Run.Frames(1);
		// With these items the multiplier reaches 2 after 16 crystals, against 18 in the previous
		// fact.
		Collect(gm, 8);
		Assert.Equal(2, gm.crystalBoostMultiplier);
		// Moving the exit onto the character ends the zone while the boost runs, so the stride
		// ends perfect and DoNotFumble stays possible.
		GameObject.Find("Exit").transform.position = scene.character.transform.position;
		scene.Touch("Exit");
		Run.Frames(400);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		Assert.True(perfect);
		Assert.True(gm.ObjectivePossible(Objective.DoNotFumble));

		// three charges, one a run: the fourth run has none
		for (int run = 2; run <= 4; run++)
		{
			gm.NotifyReplay();
			Run.Settle();
			Run.Frames(40);
		}
		Assert.Equal(GameManager.Notification.QuickBoostDepleted, last);
		Assert.False(gm.m_session.quickBoostActive);
	}

	[Fact]
	public void GravityTriggersFlipTheirWaysPortalsReachTheGameAndARestartSetsGravityBack()
	{
		ChapterScene scene;
		GameManager gm = StartZone(out scene);
		ReverseGravityTrigger oneWay = new GameObject("One way").AddComponent<ReverseGravityTrigger>();
		oneWay.m_reverseToNormal = false;
		// A trigger with m_reverseToNormal false flips gravity to +36 and returns true; a second
		// call returns false and leaves gravity alone.
		Assert.True(gm.NotifyReverseGravityTriggered(oneWay));
		Assert.Equal(new Vector3(0, 36, 0), Physics.gravity);
		Assert.False(gm.NotifyReverseGravityTriggered(oneWay));
		Assert.Equal(new Vector3(0, 36, 0), Physics.gravity);

		GameManager.Notification last = GameManager.Notification.None;
		gm.onNotification += n => last = n;
		Portal portal = new GameObject("Portal", typeof(BoxCollider)).AddComponent<Portal>();
		portal.m_eventToGameManager = "TutorialTouchHide";
		portal.m_soundOverride = ScriptableObject.CreateInstance<SoundObject>();
		portal.m_soundOverride.m_startSounds = new System.Collections.Generic.List<AudioClip> { new AudioClip { name = "whoosh" } };
		portal.transform.position = scene.character.transform.position;
		scene.Touch("Portal");
		// The override's start sound is expected on the GameManager's second AudioSource, and 30
		// frames later the portal's event name arrives as the TutorialTouchHide notification.
		Assert.Equal("whoosh", gm.GetComponents<AudioSource>()[1].lastPlayed.name);
		Run.Frames(30);
		Assert.Equal(GameManager.Notification.TutorialTouchHide, last);
		new GameObject("Hook").AddComponent<SwingTarget>().StartSwing();
		// StartSwing is called on a bare object, and the log must hold no line containing "has no
		// receiver".
		Assert.DoesNotContain(Run.Log, l => l.Contains("has no receiver"));

		Run.Click("ButtonPause");
		Run.Click("ButtonRestartZone");
		Run.Settle();
		Run.Frames(40);
		// Restarting the zone must set gravity back to (0, -36, 0) after the flip.
		Assert.Equal(new Vector3(0, -36, 0), Physics.gravity);
	}
}
