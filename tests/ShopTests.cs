using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static GameManager InShop()
	{
		Run.Fresh();
		GameManager gm = Run.Start();
		Run.Click("ButtonShop");
		Run.Settle();
		Assert.Equal(GameState.Shop, gm._gameState);
		return gm;
	}

	static void Buy(GameManager gm, string id)
	{
		typeof(MenuSystem).GetMethod("BuyItem", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(gm.menuSystem, new object[] { gm.GetComponent<Shop>().GetItem(id) });
	}

	[Fact]
	public void ItemsAreBoughtAndUpgradedForCrystalsAndRefusedWithTooFew()
	{
		GameManager gm = InShop();
		gm.m_profile.crystals = 1000;
		Assert.True(gm.NotifyItemBought("SHIELD_MAX"));
		Assert.Equal(600, gm.m_profile.crystals);
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));
		Assert.Equal(1, gm.m_profile.shields);

		gm.m_profile.shields = 0;
		Assert.True(gm.NotifyRechargeBought("SHIELD_MAX", "SHIELD_RECHARGE"));
		Assert.Equal(585, gm.m_profile.crystals);
		Assert.Equal(1, gm.m_profile.shields);

		Assert.False(gm.NotifyItemBought("SHIELD_MAX"));
		Run.Settle();
		Assert.Equal(GameState.NotEnoughGems, gm._gameState);
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));

		// what was bought is in the saved profile
		Run.Fresh(Application.persistentDataPath);
		gm = Run.Start();
		Assert.Equal(1, gm.m_profile.GetItemLevel("SHIELD_MAX"));
		Assert.Equal(585, gm.m_profile.crystals);
	}

	[Fact]
	public void GemsAndRemoveAdsAreGrantedOnlyWhenBillingSaysPaid()
	{
		GameManager gm = InShop();
		Run.Click("ButtonGetMoreGems");
		Run.Settle();
		Buy(gm, "GEMSET_1");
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

		GoogleIAB.SetPaidForTest(true);
		Run.Click("ButtonGetMoreGems");
		Run.Settle();
		Buy(gm, "GEMSET_1");
		Run.Settle();
		Assert.Equal(1000, gm.m_profile.crystals);
		Assert.Equal(GameState.Shop, gm._gameState);

		Run.Click("ButtonRemoveAds");
		Run.Settle();
		Assert.False(gm.ShouldShowAds());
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
}
