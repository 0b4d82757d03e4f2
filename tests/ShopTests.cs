/*
 * Exercises the shop against the built UI: items bought, upgraded and recharged for crystals,
 * runners switched, gem and remove-ads purchases that depend on the billing result, and the
 * interstitial asked for after a zone. Rows are found by their entry's index, and each purchase is
 * checked both in the profile and in the labels the shop shows.
 */
using UnityEngine;
using Xunit;

public class ShopTests
{
	static GameManager InShop(int crystals)
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		gm.m_profile.crystals = crystals;
		Run.Click("ButtonShop");
		Run.Settle();
		Assert.Equal(GameState.Shop, gm._gameState);
		return gm;
	}

	/// <summary>A shop row, named by its entry's index in the list it belongs to.</summary>
	static GameObject Row(GameManager gm, string grid, string id)
	{
		Shop shop = gm.GetComponent<Shop>();
		// FindIndex gives the entry's position in m_entries for "Grid Shop" and in
		// m_entriesGemShop for any other grid; an id not in the list gives -1, no "Item -1" is
		// found and .gameObject throws.
		int i = grid == "Grid Shop" ? shop.m_entries.FindIndex(e => e.id == id) : shop.m_entriesGemShop.FindIndex(e => e.id == id);
		return GameObject.Find("UIScene/" + grid).transform.Find("Item " + i).gameObject;
	}

	static string Text(GameObject row, string part)
	{
		return row.transform.Find(part).GetComponent<UILabel>().text;
	}

	[Fact]
	public void ItemsAreBoughtUpgradedRechargedAndActivatedForCrystalsAndRefusedWithTooFew()
	{
		GameManager gm = InShop(1000);
		GameObject shield = Row(gm, "Grid Shop", "SHIELD_MAX");
		Run.Click("ButtonBuy", null, shield);
		// From 1000, the first shield level costs 400, leaving 600, and the buy button then shows
		// the 1200 of the next level.
		Assert.Equal(600, gm.m_profile.crystals);
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));
		Assert.Equal(1, gm.m_profile.shields);
		Assert.Equal("Level 1: up to 1 shields", Text(shield, "Desc/Label Desc"));
		Assert.Equal(JALTAVELUtility.FormatCredits(600), GameObject.Find("UIScene/Label Shop Gems").GetComponent<UILabel>().text);
		Assert.Equal(Locale.GetInstance().GetText("ID_SHOP_UPGRADE_PRICE", JALTAVELUtility.FormatCredits(1200)), Text(shield, "Buy/Button/Label"));

		gm.m_profile.shields = 0;
		// Emptied shields are recharged for 15 crystals, taking 600 to 585.
		Run.Click("ButtonRecharge", null, shield);
		Assert.Equal(585, gm.m_profile.crystals);
		Assert.Equal(1, gm.m_profile.shields);

		// too dear: the dialog goes back to the shop
		Run.Click("ButtonBuy", null, shield);
		Run.Settle();
		Assert.Equal(GameState.NotEnoughGems, gm._gameState);
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.Shop, gm._gameState);

		// a bought runner is made active; an owned one is activated from its row for free
		gm.m_profile.crystals = 11000;
		GameObject first = Row(gm, "Grid Shop", "CHARACTER_1"), second = Row(gm, "Grid Shop", "CHARACTER_2");
		Run.Click("ButtonBuy", null, first);
		Run.Click("ButtonBuy", null, second);
		Assert.Equal("CHARACTER_2", gm.m_profile.activeCharacter);
		Assert.False(second.transform.Find("Buy/Button").gameObject.activeSelf);
		Assert.Equal(Locale.GetInstance().GetText("ID_SHOP_ACTIVATE"), Text(first, "Buy/Button/Label"));
		Run.Click("ButtonBuy", null, first);
		Assert.Equal("CHARACTER_1", gm.m_profile.activeCharacter);
		Assert.Equal(Locale.GetInstance().GetText("ID_SHOP_ACTIVATE"), Text(second, "Buy/Button/Label"));
		Run.Click("ButtonBuy", null, second);
		Assert.Equal("CHARACTER_2", gm.m_profile.activeCharacter);
		// Both runners together cost 10000 of the 11000; switching between owned ones costs
		// nothing, leaving 1000.
		Assert.Equal(1000, gm.m_profile.crystals);
		// These frames give the save time to be written before the restart below.
		Run.Frames(60);

		// what was bought is in the saved profile
		Run.Fresh(Application.persistentDataPath);
		gm = Run.Start();
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));
		Assert.Equal("CHARACTER_2", gm.m_profile.activeCharacter);
	}

	[Fact]
	public void GemsAndRemoveAdsAreGrantedOnlyWhenBillingSaysPaid()
	{
		GameManager gm = InShop(0);
		PlayerPrefs.SetInt("age_check_passed", 1);
		Run.Click("ButtonGetMoreGems");
		Run.Settle();
		Assert.Equal("Handful of gems", Text(Row(gm, "Grid GemShop", "GEMSET_1"), "Label Title"));
		// With billing not paid, the purchase ends in DialogIAPFailed, grants nothing and leaves
		// no product for iap_gemset_1.
		Run.Click("ButtonBuyGems", null, Row(gm, "Grid GemShop", "GEMSET_1"));
		Run.Settle();
		Assert.Equal(GameState.DialogIAPFailed, gm._gameState);
		Assert.Equal(0, gm.m_profile.crystals);
		Assert.Null(gm.GetStoreKitProduct("iap_gemset_1"));
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.Shop, gm._gameState);

		Run.Click("ButtonRemoveAds");
		Run.Settle();
		Assert.True(gm.ShouldShowAds());
		Run.Click("ButtonBack");
		Run.Settle();

		// SetPaidForTest makes billing report success; GEMSET_1 then adds 1000 crystals, shows the
		// received popup and returns to the shop.
		GoogleIAB.SetPaidForTest(true);
		Run.Click("ButtonGetMoreGems");
		Run.Settle();
		Run.Click("ButtonBuyGems", null, Row(gm, "Grid GemShop", "GEMSET_1"));
		Run.Settle();
		Assert.Equal(1000, gm.m_profile.crystals);
		Assert.Equal(GameState.Shop, gm._gameState);
		Assert.Equal(Locale.GetInstance().GetText("ID_POPUP_GEMS_RECEIVED", JALTAVELUtility.FormatCredits(1000)),
			GameObject.Find("UIScene/Panel Popup Notification/Label Popup").GetComponent<UILabel>().text);
		Assert.Equal(JALTAVELUtility.FormatCredits(1000), GameObject.Find("UIScene/Label Shop Gems").GetComponent<UILabel>().text);

		Assert.True(Row(gm, "Grid GemShop", "REMOVE_ADS").activeSelf);
		Run.Click("ButtonRemoveAds");
		Run.Settle();
		Assert.False(gm.ShouldShowAds());
		Run.Click("ButtonGetMoreGems");
		Run.Settle();
		Assert.False(Row(gm, "Grid GemShop", "REMOVE_ADS").activeSelf);
		Run.Click("ButtonBack");
		Run.Settle();
		// The banner call with both flags false is logged on leaving the gem shop; the log is
		// cleared so the next check sees only the way back to the main menu.
		Assert.Contains("ShowBannerAds False, False", Run.Log);
		Run.Log.Clear();
		Run.Click("ButtonBack");
		Run.Settle();
		Assert.Equal(GameState.MainMenu, gm._gameState);
		Assert.DoesNotContain("ShowBannerAds False, False", Run.Log);

		// a new profile gets the purchase back from the store
		gm.NotifyResetProfile();
		Assert.True(gm.ShouldShowAds());
		Run.Click("ButtonRestorePurchases");
		Assert.False(gm.ShouldShowAds());
	}

	/// <summary>The run reaches the end portal, and the zone-complete screen is left for the map.</summary>
	static void FinishZone(GameManager gm, ChapterScene scene)
	{
		// Touching Exit and waiting 400 frames is expected to reach ZoneComplete; the log is
		// cleared so only what leaving that screen logs is checked.
		scene.Touch("Exit");
		Run.Frames(400);
		Assert.Equal(GameState.ZoneComplete, gm._gameState);
		Run.Log.Clear();
		Run.Click("ButtonBack");
		Run.Settle();
	}

	static void PlayAgain()
	{
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Click("ButtonPlay");
		Run.Settle();
		Run.Frames(40);
	}

	[Fact]
	public void AZoneLeftForTheMapAsksForAnInterstitialPastTheFirstZonesTheBlockWindowAndRemoveAds()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		// Three finished zones put the player past the first zones; the Remove Ads click here,
		// with billing unpaid, must not stop the interstitial.
		gm.m_profile.IncreaseStat(Stat.FINISH_ZONE, 3);
		Run.Click("ButtonShop");
		Run.Settle();
		Run.Click("ButtonRemoveAds");
		Run.Settle();
		Run.Click("ButtonBack");
		Run.Settle();
		Run.Click("ButtonBack");
		Run.Settle();
		ChapterScene scene = ZoneTests.PlayFirstZone(gm);
		FinishZone(gm, scene);
		// No interstitial is expected on this first finish; the next finish, after 120 * 30
		// frames, does ask for one.
		Assert.DoesNotContain("Flurry ShowInterstitial second=False", Run.Log);

		Run.Frames(120 * 30);
		PlayAgain();
		FinishZone(gm, scene);
		Assert.Equal(GameState.ZoneSelection, gm._gameState);
		Assert.Contains("Flurry ShowInterstitial second=False", Run.Log);

		// Once remove ads is paid, the same wait and finish no longer ask for an interstitial.
		GoogleIAB.SetPaidForTest(true);
		Run.Click("ButtonRemoveAds");
		Run.Settle();
		Run.Frames(120 * 30);
		PlayAgain();
		FinishZone(gm, scene);
		Assert.DoesNotContain("Flurry ShowInterstitial second=False", Run.Log);
	}
}
