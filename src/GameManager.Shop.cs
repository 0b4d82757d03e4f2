using UnityEngine;
using System;

/// <summary>
/// Shop and purchases: items for crystals, gem packs and remove-ads through Google billing, and
/// whether ads are shown.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	public const string IAP_REMOVE_ADS = "iap_remove_ads";
	public const string IAP_UNLOCK_ALL = "iap_unlock_all_chapters";

	Shop shop
	{
		get { return GetComponent<Shop>(); }
	}

	/// <summary>
	/// Ads show until remove-ads is bought; the developer setting "forceAds" shows them anyway.
	/// </summary>
	public bool ShouldShowAds()
	{
		if (m_profile.kvpInt("forceAds") == 1)
			return true;
		return m_profile.kvpInt(IAP_REMOVE_ADS) == 0;
	}

	public void NotifyEnterShop()
	{
		// from the zone-complete screen the map state to return to is already pushed
		if (_gameState != GameState.ZoneComplete)
			PushPreviousGameState(_gameState);
		IncreaseStat(Stat.STORE_USED);
		SetPendingGameStateWithDefaultFade(GameState.Shop);
	}

	public void NotifyEnterGemShop()
	{
		// the not-enough-gems dialog was opened over a state already pushed
		if (_gameState != GameState.NotEnoughGems)
			PushPreviousGameState(_gameState);
		SetPendingGameStateWithDefaultFade(GameState.GemShop);
	}

	/// <summary>
	/// Buys the next level of an item for crystals; false when it is not for sale or too dear.
	/// </summary>
	public bool NotifyItemBought(string id)
	{
		ShopEntry se = shop.GetItem(id);
		int cost;
		if (!CanPay(se, false, out cost))
			return false;
		int level = se.type == ShopEntry.ItemType.Consumable ? 1 : m_profile.GetItemLevel(id) + 1;
		m_profile.crystals -= cost;
		shop.BuyItem(se, level, false);
		if (se.type == ShopEntry.ItemType.Activable)
			m_profile.ActivateItem(id);
		m_profile.SaveProfile();
		return true;
	}

	/// <summary>
	/// Refills an item's charges (its recharge id) for crystals.
	/// </summary>
	public bool NotifyRechargeBought(string id, string rechargeId)
	{
		ShopEntry se = shop.GetItem(id);
		int cost;
		if (!CanPay(se, true, out cost))
			return false;
		m_profile.crystals -= cost;
		shop.BuyItem(se, m_profile.GetItemLevel(id), true);
		m_profile.SaveProfile();
		return true;
	}

	/// <summary>
	/// Whether the purchase or recharge is on sale and affordable; the shop's buttons open
	/// not-enough-gems before they get here.
	/// </summary>
	bool CanPay(ShopEntry se, bool recharge, out int cost)
	{
		ShopItemAvailability avail = shop.GetAvailability(m_profile, se, recharge, out cost);
		return avail == ShopItemAvailability.PURCHASE_AVAILABLE || avail == ShopItemAvailability.UPGRADE_AVAILABLE;
	}

	public void GiveGems(int count)
	{
		m_profile.crystals += count;
		m_profile.SaveProfile();
		Notify(Notification.GemsReceived);
	}

	/// <summary>
	/// An in-app purchase through Google billing; done hears whether it was paid.
	/// </summary>
	public void BuyIAP(string iapId, bool consumable, Action<bool> done)
	{
		// no interstitial covers the store's purchase
		menuSystem.BlockInterstitials();
		GoogleIAB.purchaseProduct(iapId, consumable, (bool success) => {
			if (success)
				GrantIAP(iapId);
			done(success);
		});
	}

	public GoogleSkuInfo GetStoreKitProduct(string iapId)
	{
		return GoogleIAB.GetSkuInfo(iapId);
	}

	public void NotifyRemoveAds()
	{
		PushPreviousGameState(_gameState);
		BuyIAP(IAP_REMOVE_ADS, false, (bool success) => {
			SetPendingGameStateWithDefaultFade(success ? PopPreviousGameState() : GameState.DialogIAPFailed);
		});
	}

	/// <summary>
	/// What a paid purchase that is not a gem pack gives.
	/// </summary>
	void GrantIAP(string iapId)
	{
		if (iapId == IAP_REMOVE_ADS)
			RemoveAds();
		else if (iapId == IAP_UNLOCK_ALL)
			UnlockAllChapters();
	}

	void RemoveAds()
	{
		m_profile.kvpInt(IAP_REMOVE_ADS, 1);
		m_profile.SaveProfile();
		Burstly.HideBannerAds();
	}

	/// <summary>
	/// Asks the store what is owned and grants what was bought before.
	/// </summary>
	public void NotifyRestorePurchases()
	{
		foreach (string sku in GoogleIAB.ownedProducts())
			GrantIAP(sku);
	}
}
