/*
 * Defines shop items and the rules for buying them. Each ShopEntry holds a 1-based list of
 * ItemLevels, and Shop finds entries by id across two lists, works out availability and price from
 * the profile's current level, and applies purchases. Consumables add amounts and upgrades set the
 * level, and buying or recharging a chargeable item refills its charges to the maximum for its
 * level. Charge counts live in profile fields, except quick boost, which is kept through kvpInt
 * under its recharge id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ShopEntry
{
	public enum ItemType
	{
		Normal,
		Consumable,
		Category,
		Activable,
	}

	public string id;
	public string desc;
	public string rechargeId;
	public string iconSpriteName;
	public ItemType type;
	public List <ItemLevel> levels;
	public bool iap;
	public string iapId;
	public bool enabled = true;
	
	public bool rechargeable { get { return !string.IsNullOrEmpty(rechargeId); } }

	internal ItemLevel GetLevel (int p)
	{
		// Levels are 1-based: with three levels, 3 returns levels[2], while 0 and 4 return null,
		// which GetAvailability reads as maxed out and GetChargesGeneric as zero charges.
		if (p < 1 || p > levels.Count)
			return null;
			
		return levels[p-1];
	}

	internal int GetLevelCount ()
	{
		return levels.Count;
	}
}

public class Shop : JALTAVELMonoBehaviour {
	public List <ShopEntry> m_entries;
	public List <ShopEntry> m_entriesGemShop;
	
	public const string ITEM_GEM_MAGNET = "CRYSTAL_MAGNET";
	public const string ITEM_GEM_MAGNET_RECHARGE = "CRYSTAL_MAGNET_RECHARGE";
	public const string ITEM_GEM_MULTIPLIER = "CRYSTAL_MULTIPLIER_LEVEL";
	public const string ITEM_BOOST_KEEPER = "CRYSTAL_BOOST_SAVIOUR";
	public const string ITEM_BOOST_KEEPER_RECHARGE = "CRYSTAL_BOOST_SAVIOUR_RECHARGE";
	public const string ITEM_QUICK_BOOST = "QUICK_BOOST";
	public const string ITEM_QUICK_BOOST_RECHARGE = "QUICK_BOOST_RECHARGE";
	public const string ITEM_SHIELDS = "SHIELD_MAX";
	public const string ITEM_SHIELDS_RECHARGE = "SHIELD_RECHARGE";
	public const string ITEM_KEYS = "KEYS";
	public const string ITEM_RESURRECT = "RESURRECT";
	
	public const string ITEM_CHARACTER_1 = "CHARACTER_1";
	public const string ITEM_CHARACTER_2 = "CHARACTER_2";
	public const string ITEM_CHARACTER_3 = "CHARACTER_3";
	

	internal ShopEntry GetItem(string id)
	{
		// Regular entries are searched before gem-shop entries, so an id present in both resolves
		// to the regular one.
		foreach (ShopEntry se in m_entries)
		{
			if (se.id == id)
				return se;
		}
		foreach (ShopEntry se in m_entriesGemShop)
		{
			if (se.id == id)
				return se;
		}
		
		return null;
	}
	
	internal bool CanBeBought (Profile profile, string id)
	{
		// Recharge ids are buyable only while the current charge is below the maximum for the
		// owned level; keys and resurrects have fixed caps of 30 and 15.
		if (id == ITEM_SHIELDS_RECHARGE)
			return profile.shields < shop.GetMaxShield();
		else if (id == ITEM_GEM_MAGNET_RECHARGE)
			return profile.magnetBattery < shop.GetMaxMagnetBattery();
		else if (id == ITEM_BOOST_KEEPER_RECHARGE)
			return profile.crystalBoostSaviour < shop.GetMaxCrystalBoostSaviour();
		else if (id == ITEM_QUICK_BOOST_RECHARGE)
			return profile.kvpInt(ITEM_QUICK_BOOST_RECHARGE) < shop.GetMaxQuickBoostCharges();
		else if (id == ITEM_KEYS)
			return profile.keys < 30;
		else if (id == ITEM_RESURRECT)
			return profile.resurrects < 15;
		
		int level = profile.GetItemLevel(id);
		ShopEntry se = GetItem (id);
		if (se == null)
		{
			Debug.LogError("Not found: '" + id + "'");
			return false;
		}
		
		// Consumables never max out; other items stay buyable until the owned level reaches the
		// level count.
		if (se.type == ShopEntry.ItemType.Consumable)
			return true;
		
		return level < se.GetLevelCount();
	}

	internal string GetLabel (Profile profile, ShopEntry se)
	{
		string desc = locale.GetText("ID_SHOP_" + se.id);
		
		int level = profile.GetItemLevel(se.id);
		// Consumables always read their first level, whose amountGiven fills the keys text.
		if (se.type == ShopEntry.ItemType.Consumable)
			level = 1;
			
		ItemLevel il = se.GetLevel(level);
		if (se.id == ITEM_KEYS)
			desc = locale.GetText("ID_SHOP_KEYS", il.amountGiven);
		
		return desc;
	}

	internal bool IsRecharge (string id)
	{
		// Only regular entries are checked, not the gem shop list.
		foreach (ShopEntry se in m_entries)
		{
			if (id == se.rechargeId)
				return true;
		}
		
		return false;
	}
	
	internal int GetRechargeCost (string id, int level)
	{
		// The price is per missing charge at the given level, e.g. rechargeCost 5 with 2 of 6
		// charges gives 4*5 = 20; a zero rechargeCost returns 0 before any charge lookup.
		int cost = 0;
		
		foreach (ShopEntry se in m_entries)
		{
			if (id == se.rechargeId)
			{
				ItemLevel il = se.GetLevel(level);
				cost = il.rechargeCost;
				break;
			}
		}
		
		if (cost == 0)
			return 0;
		
		int current, max;
		shop.GetChargeLevel(id, out current, out max);
		
		int charges = max - current;
		
		return charges * cost;
	}

	public static int gemPriceMultiplier { get { return 2; } }
	
	public void BuyItem (ShopEntry se, int level, bool recharge)
	{
		string id = se.id;
		ItemLevel il = se.GetLevel(level);
		// Consumables bypass levels and charges, and GEMSET entries grant twice amountGiven in
		// crystals.
		if (se.type == ShopEntry.ItemType.Consumable)
		{
			Debug.Log ("level " + level + ", id " + se.id);
			if (id == ITEM_KEYS)
				profile.keys += il.amountGiven;
			else if (id == ITEM_RESURRECT)
				profile.resurrects += il.amountGiven;
			else if (id.StartsWith("GEMSET"))
				profile.crystals += il.amountGiven * gemPriceMultiplier;
			else
				Debug.LogError("WTF?");
			
			return;
		}
		
		if (!recharge)
		{
			// The level is stored before the refill below so the maximum is read for the new
			// level, e.g. shields going from level 1 to 2 refill to level 2's maxCharges.
			profile.SetItemLevelActual(id, level);
			
			// Reaching the last level raises a stat, for the listed items only.
			if (level == se.GetLevelCount())
			{
				if (se.id == ITEM_GEM_MAGNET)
					gameManager.IncreaseStat(Stat.FULL_UPGRADE_GEM_COLLECTOR);
				else if (se.id == ITEM_SHIELDS)
					gameManager.IncreaseStat(Stat.FULL_UPGRADE_SHIELDS);
				else if (se.id == ITEM_GEM_MULTIPLIER)
					gameManager.IncreaseStat(Stat.FULL_UPGRADE_MULTIPLIER);
				else if (se.id == ITEM_BOOST_KEEPER)
					gameManager.IncreaseStat(Stat.FULL_UPGRADE_BOOST);
				else if (se.id == ITEM_CHARACTER_2)
					gameManager.IncreaseStat(Stat.SHOP_CHARACTER_2);
				else if (se.id == ITEM_CHARACTER_3)
					gameManager.IncreaseStat(Stat.SHOP_CHARACTER_3);
			}
		}
		
		// Runs for both purchases and recharges of chargeable items, setting the charge to its
		// maximum.
		if (id == ITEM_SHIELDS_RECHARGE || id == ITEM_SHIELDS)
			profile.shields = shop.GetMaxShield();
		else if (id == ITEM_GEM_MAGNET_RECHARGE || id == ITEM_GEM_MAGNET)
			profile.magnetBattery = shop.GetMaxMagnetBattery();
		else if (id == ITEM_BOOST_KEEPER_RECHARGE || id == ITEM_BOOST_KEEPER)
			profile.crystalBoostSaviour = shop.GetMaxCrystalBoostSaviour();
		else if (id == ITEM_QUICK_BOOST_RECHARGE || id == ITEM_QUICK_BOOST)
			profile.kvpInt(ITEM_QUICK_BOOST_RECHARGE, shop.GetMaxQuickBoostCharges());
	}
	
	public ShopItemAvailability GetAvailability(Profile profile, string id, bool recharge, out int cost)
	{
		return GetAvailability(profile, GetItem(id), recharge, out cost);
	}
	
	public ShopItemAvailability GetAvailability(Profile profile, ShopEntry se, bool recharge, out int cost)
	{
		if (se == null)
		{
			cost = 0;
			return ShopItemAvailability.NOT_AVAILABLE;
		}
		
		int level = profile.GetItemLevel(se.id);
		
		// A purchase prices the next level and a recharge the owned one; consumables always use
		// level 1.
		int levelForCost = recharge ? level : level + 1;
		
		if (se.type == ShopEntry.ItemType.Consumable)
			levelForCost = 1;
			
		if (recharge && (string.IsNullOrEmpty(se.rechargeId) || level == 0))
		{
			cost = 0;
			return ShopItemAvailability.NOT_AVAILABLE;
		}
		
		// An owned activable item reports selected or purchased state and costs nothing.
		if (se.type == ShopEntry.ItemType.Activable && level >= 1)
		{
			cost = 0;
			if (profile.IsItemActive(se.id))
				return ShopItemAvailability.SELECTED_SKIN;
			
			return ShopItemAvailability.PURCHASED_SKIN;
		}
		
		ItemLevel il = se.GetLevel(levelForCost);
		if (il == null)
		{
			cost = 0;
			return ShopItemAvailability.MAXED_OUT;
		}
		
		// is it recharge, and do we have all we need?
		if (recharge && !CanBeBought(profile, se.rechargeId))
		{
			// A full item still reports a price, rechargeCost times 3, together with MAXED_OUT.
			cost = GetModifiedRechargeCost(il.rechargeCost);
			return ShopItemAvailability.MAXED_OUT;
		}
		
		// E.g. level 1 owned with a level 2 cost of 100 gives 200, or 300 for the gem multiplier;
		// with 150 crystals the result is UPGRADE_CANNOT_AFFORD.
		cost = recharge ? shop.GetRechargeCost(se.rechargeId, level) : GetModifiedCost(se.id, il.cost);
		
		// do we have enough crystals?
 		if (!se.iap && profile.crystals < cost)
		{
			if (level == 0)
				return ShopItemAvailability.PURCHASE_CANNOT_AFFORD;
			else
				return ShopItemAvailability.UPGRADE_CANNOT_AFFORD;
		}
		
		if (level == 0)
			return ShopItemAvailability.PURCHASE_AVAILABLE;
		else
			return ShopItemAvailability.UPGRADE_AVAILABLE;
	}

	internal int GetMaxCrystalBoostSaviour ()
	{
		return GetChargesGeneric(ITEM_BOOST_KEEPER);
	}
	
	internal int GetMaxMagnetBattery ()
	{
		return GetChargesGeneric(ITEM_GEM_MAGNET);
	}

	internal int GetMaxShield ()
	{
		return GetChargesGeneric(ITEM_SHIELDS);
	}

	internal int GetMaxQuickBoostCharges ()
	{
		return GetChargesGeneric(ITEM_QUICK_BOOST);
	}

	public int GetChargesGeneric (string id)
	{
		// Reads maxCharges at the owned level, so an unowned item at level 0 yields 0.
		int level = profile.GetItemLevel(id);
		ShopEntry se = shop.GetItem(id);
		ItemLevel il = se.GetLevel(level);
		if (il != null)
			return il.maxCharges;
		else 
			return 0;
	}

	internal void GetChargeLevel (string id, out int charge, out int maxCharge)
	{
		if (id == ITEM_SHIELDS_RECHARGE || id == ITEM_SHIELDS)
		{
			charge = profile.shields;
			maxCharge = GetMaxShield();
		}
		else if (id == ITEM_GEM_MAGNET_RECHARGE || id == ITEM_GEM_MAGNET)
		{
			charge = profile.magnetBattery;
			maxCharge = GetMaxMagnetBattery();
		}
		else if (id == ITEM_BOOST_KEEPER_RECHARGE || id == ITEM_BOOST_KEEPER)
		{
			charge = profile.crystalBoostSaviour;
			maxCharge = GetMaxCrystalBoostSaviour();
		}
		else if (id == ITEM_QUICK_BOOST_RECHARGE || id == ITEM_QUICK_BOOST)
		{
			charge = profile.kvpInt(ITEM_QUICK_BOOST_RECHARGE);
			maxCharge = GetMaxQuickBoostCharges();
		}
		else
		{
			Debug.LogError("CHARGES NOT FOUND " + id);
			charge = 0;
			maxCharge = 0;
		}
	}

	internal bool CanAffordToBuy (Profile profile, string p)
	{
		int cost;
		ShopItemAvailability ia = GetAvailability(profile, p, false, out cost);
		
		return ia == ShopItemAvailability.PURCHASE_AVAILABLE || ia == ShopItemAvailability.UPGRADE_AVAILABLE;
	}

	internal static int GetModifiedCost(string id, int cost)
	{
		// Crystal prices are doubled, or tripled for the gem multiplier.
		if (id == ITEM_GEM_MULTIPLIER)
			return cost * 3;
		else
			return cost * 2;
	}
	
	static int GetModifiedRechargeCost (int p)
	{
		return p * 3;
	}
}
