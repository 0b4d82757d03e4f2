/*
 * Refreshes and drives the shop and gem shop rows, the pre-start item panel, the generic dialog,
 * the loading panel and the in-game HUD. Each Ensure method looks its panel up once, stores the
 * references in fields and returns early on later calls, so it must run before the matching Update
 * method reads those fields. The button refresh asks the shop for two availability states, one for
 * buying and one for recharging, and maps each to labels, button visibility and level pips.
 * Purchases go through the game manager, either as a store purchase with a callback or as an
 * in-game cost, and failed affordability pushes the current state before switching to the
 * not-enough-gems screen. The running and zone-complete handlers poll input and session values
 * each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu system for all the different menu screens.
/// </summary>
public partial class MenuSystem : JALTAVELMonoBehaviour
{
	/// <summary>
	/// Rebuilds one shop row from the profile's current state; it is safe to call repeatedly
	/// because every optional element is first reset before being shown again.
	/// </summary>
	private void UpdateShopButton(ButtonStruct bs)
	{
		if(m_uiShopDisabled)
			return;

		ShopEntry se = bs.se;
		// Category entries are headers with nothing to buy, so they and null entries are left as
		// they are.
		if (se == null || se.type == ShopEntry.ItemType.Category) return;
		
		bool upgradeState = false;
		
		bs.label.text = shop.GetLabel(profile, se);

		// Hidden on every refresh; only the single-level branch below turns it back on.
		if(bs.labelBought)bs.labelBought.gameObject.SetActive(false);

		if (bs.iconSprite)
		{
			if (!string.IsNullOrEmpty(se.iconSpriteName))
			{
				bs.iconSprite.spriteName = se.iconSpriteName;
				bs.iconSprite.enabled = true;
			}
			else
			{
				bs.iconSprite.enabled = false;
			}
		}
		
		int cost = 0;
		// The false flag asks for the buy/upgrade state; the second query below passes true for
		// the recharge state of the same entry.
		ShopItemAvailability avail = shop.GetAvailability(profile, se, false, out cost);
		
		// Both buttons are re-enabled first because earlier refreshes may have hidden them; the
		// states below hide them again where needed.
		bs.buttonBuy.SetActive(true);
		if(bs.buttonBuyGem)bs.buttonBuyGem.gameObject.SetActive(true);
		switch (avail)
		{
		case ShopItemAvailability.PURCHASE_AVAILABLE:
		case ShopItemAvailability.PURCHASE_CANNOT_AFFORD:
			// Store purchases show the platform price string and drop the gem sprite, since they
			// are not paid in gems.
			if (se.iap)
			{
				string cost_str = GetIAPCost(se.iapId);
				bs.buttonBuyLabel.text = locale.GetText("ID_SHOP_PURCHASE_PRICE", cost_str);
				if(bs.buttonBuyGem)bs.buttonBuyGem.gameObject.SetActive(false);
			}
			else
			{
				bs.buttonBuyLabel.text = locale.GetText("ID_SHOP_PURCHASE_PRICE", JALTAVELUtility.FormatCredits(cost));
			}
			break;
		case ShopItemAvailability.UPGRADE_AVAILABLE:
		case ShopItemAvailability.UPGRADE_CANNOT_AFFORD:
			bs.buttonBuyLabel.text = locale.GetText("ID_SHOP_UPGRADE_PRICE", JALTAVELUtility.FormatCredits(cost));
			// Every state other than a plain purchase marks the item as already owned, which is
			// what later enables the level pips and per-level description.
			upgradeState = true;
			break;
		case ShopItemAvailability.MAXED_OUT:
			bs.buttonBuy.SetActive(false);
			upgradeState = true;
			break;
		case ShopItemAvailability.CAN_BE_ACTIVATED:
			bs.buttonBuyLabel.text = locale.GetText("ID_SHOP_ACTIVATE");
			upgradeState = true;
			break;
		case ShopItemAvailability.IS_ACTIVE:
			bs.buttonBuy.SetActive(false);
			upgradeState = true;
			break;
		}
		
		//RECHARGE
		int cost_recharge = 0;
		ShopItemAvailability avail_recharge = shop.GetAvailability(profile, se, true, out cost_recharge);
		
		if(bs.buttonRechargeGem)bs.buttonRechargeGem.gameObject.SetActive(true);
		// States not listed here, such as IS_ACTIVE, leave the recharge button as the previous
		// refresh left it.
		switch (avail_recharge)
		{
		case ShopItemAvailability.NOT_AVAILABLE:
			bs.buttonRecharge.SetActive(false);
			break;
		case ShopItemAvailability.MAXED_OUT:
			if(!bs.buttonRecharge.activeSelf)bs.buttonRecharge.SetActive(true);
			// At full charge the button stays visible but its UIButton is disabled and the price
			// text is empty, so it reads as full rather than vanishing.
			bs.buttonRecharge.GetComponent<UIButton>().enabled = false;
			if(bs.buttonRechargeGem)bs.buttonRechargeGem.gameObject.SetActive(false);
			bs.buttonRechargeLabel.text = locale.GetText("ID_SHOP_RECHARGE_PRICE", string.Empty);
			break;

		case ShopItemAvailability.PURCHASE_AVAILABLE:
		case ShopItemAvailability.PURCHASE_CANNOT_AFFORD:
		case ShopItemAvailability.UPGRADE_AVAILABLE:
		case ShopItemAvailability.UPGRADE_CANNOT_AFFORD:
			if (!bs.buttonRecharge.activeSelf) bs.buttonRecharge.SetActive(true);		
			bs.buttonRecharge.GetComponent<UIButton>().enabled = true;
			bs.buttonRechargeLabel.text = locale.GetText("ID_SHOP_RECHARGE_PRICE", JALTAVELUtility.FormatCredits(cost_recharge));
			break;
		}

		//Clear indicators
		foreach (var si in bs.indicatorSprites)
		{
			if (si != null)
			{
				si.gameObject.SetActive(false);
			}
		}
		foreach (var s in bs.indicatorSpritesRecharge)
		{
			if (s != null)
			{
				s.gameObject.SetActive(false);
			}
		}
		
		string shopDescString = se.desc;
		// Pips, level label and charge label are shown only for owned Normal items; every other
		// case hides the labels in the else branch.
		if (se.type == ShopEntry.ItemType.Normal && upgradeState)
		{
			int level = profile.GetItemLevel(se.id);

			// An item with at most one level that cannot be recharged gets a bought label instead
			// of level pips; forcing levelCount to 0 then hides all five pips.
			bool singletonItem = se.levels.Count <= 1 && !se.rechargeable;
			int levelCount = se.GetLevelCount();

			if (singletonItem)
			{
				if (levelCount > 0 && bs.labelBought)
				{
					bs.labelBought.gameObject.SetActive(true);
				}
				levelCount = 0;
			}

			//UPDATE INDICATORS
			for (int q = 0; q < 5; q++)
			{
				UISprite sprite = bs.indicatorSprites[q];
				bool spriteActive = q < levelCount;
				sprite.gameObject.SetActive(spriteActive);
				if (!spriteActive) continue;

				string spriteName = (level > q) ? "indicator_shop_level_true" : "indicator_shop_level_false";
				sprite.spriteName = spriteName;
			}
			if (levelCount > 0)
			{
				// Pip visibility just changed, so the parent list is flagged to lay its children
				// out again.
				bs.indicatorSprites[0].transform.parent.GetComponent<UIList>().repositionNow = true;
			}

			if (bs.labelLevel)
			{
				if (singletonItem)
				{
					bs.labelLevel.gameObject.SetActive(false);
				}
				else
				{
					bs.labelLevel.gameObject.SetActive(true);
				}
			}
			
			//RECHARGE
			if (se.rechargeable)
			{
				int count, max;
				// count is the charges held and max the capacity; max pips are shown, the first
				// count of them filled.
				shop.GetChargeLevel(se.id, out count, out max);
				
				for(int iii = 0; iii < 5; iii++)
				{
					UISprite sprite = bs.indicatorSpritesRecharge[iii];
					bool spriteActive = iii < max;
					sprite.gameObject.SetActive(spriteActive);
					if (!spriteActive) continue;
					
					string spriteName = (count > iii) ? "indicator_charge_level_true" : "indicator_shop_level_false";
					sprite.spriteName = spriteName;
				}
				if (max > 0)
				{
					bs.indicatorSpritesRecharge[0].transform.parent.GetComponent<UIList>().repositionNow = true;
				}
				if (bs.labelCharges)
				{
					bs.labelCharges.gameObject.SetActive(true);
				}
			}
			else if (bs.labelCharges)
			{
				bs.labelCharges.gameObject.SetActive(false);
			}

			if (level > 0)
			{
				// Once a level is owned its own description replaces the entry's base text; a null
				// level keeps the base text.
				ItemLevel il = se.GetLevel(level);
				if (il != null)
				{
					shopDescString = il.desc;
				}
			}
		}
		else
		{
			if (bs.labelLevel)
			{
				bs.labelLevel.gameObject.SetActive(false);
			}

			if (bs.labelCharges)
			{
				bs.labelCharges.gameObject.SetActive(false);
			}
		}

		// The chosen description is a locale key, not final text.
		if(bs.desc)bs.desc.text = locale.GetText(shopDescString);
		if(bs.labelMisc)
		{
			bs.labelMisc.gameObject.SetActive(false);
			// Only these two entry ids show a counter line, taken from the profile's key and
			// resurrect totals.
			if(se.id == "KEYS")
			{
				bs.labelMisc.gameObject.SetActive(true);
				bs.labelMisc.text = locale.GetText("ID_N_KEYS", profile.keys);
			}
			else if(se.id == "RESURRECT")
			{
				bs.labelMisc.gameObject.SetActive(true);
				bs.labelMisc.text = locale.GetText("ID_N_RESURRECTS", profile.resurrects);
			}
		}
	}
		
	/// <summary>
	/// Turns the two-character sequence backslash-n into a real newline, e.g. "A\nB" written
	/// literally becomes two lines.
	/// </summary>
	private string ParseLineFeeds(string s)
	{
		return s.Replace("\\n", "\n");
	}
	
	/// <summary>
	/// Handles the buy button: store items go through the store callback, all other items are
	/// checked against the gem-cost availability.
	/// </summary>
	private void BuyItem(ShopEntry se)
	{
		if (se.iap)
		{
			// Consumable store items are flagged so the store can treat them as repeatable
			// purchases.
			gameManager.BuyIAP( se.iapId, se.type == ShopEntry.ItemType.Consumable, (bool success) => {
			                   if (success) {
				if (se.iapId == "iap_remove_ads") {
					
				} else if (se.iapId == "iap_quick_boost") {

				} else {
					// Gem packs grant the first level's amountGiven times the shop's gem
					// multiplier; the two ids above grant nothing here.
					int count = se.GetLevel (1).amountGiven * Shop.gemPriceMultiplier;
					gameManager.GiveGems (count);
					
					AddPopupNotification (locale.GetText ("ID_POPUP_GEMS_RECEIVED", JALTAVELUtility.FormatCredits (count)));
				}
				// On success the previously pushed state is restored; on failure the failure
				// dialog is shown instead.
				gameManager.SetPendingGameStateWithDefaultFade (gameManager.PopPreviousGameState ());
			} else {
				gameManager.SetPendingGameStateWithDefaultFade (GameState.DialogIAPFailed);
				
			}
			});

			// Store items never reach the gem-cost path below.
			return;
		}
		
		int cost;
		ShopItemAvailability avail = shop.GetAvailability(profile, se, false, out cost);
		
		if (avail == ShopItemAvailability.PURCHASE_CANNOT_AFFORD ||
			avail == ShopItemAvailability.UPGRADE_CANNOT_AFFORD)
		{
			// The current state is pushed so the not-enough-gems screen can return to it.
			gameManager.PushPreviousGameState(gameState);
			gameManager.SetPendingGameStateWithDefaultFade(GameState.NotEnoughGems);
			return;
		}
		
		if (avail == ShopItemAvailability.IS_ACTIVE) return;

		if (avail == ShopItemAvailability.CAN_BE_ACTIVATED)
		{
			Debug.Log("ACTIVATE ITEM " + se.id);
			profile.ActivateItem(se.id);
		}
		else
		{
			// Every remaining state is passed to NotifyItemBought; the sound plays only when it
			// reports a change.
			if (gameManager.NotifyItemBought (se.id)) {
				gameManager.PlayUISound (m_mapMenuAssets.m_soundItemBought);
			}
		}
	}
	
	/// <summary>
	/// Same affordability flow as BuyItem but with the recharge availability and recharge id.
	/// </summary>
	private void BuyRecharge(ShopEntry se)
	{
		int cost;
		ShopItemAvailability avail = shop.GetAvailability(profile, se, true, out cost);
		
		Debug.Log("avail " + avail);
		if (avail == ShopItemAvailability.PURCHASE_CANNOT_AFFORD ||
		    avail == ShopItemAvailability.UPGRADE_CANNOT_AFFORD)
		{
			gameManager.PushPreviousGameState(gameState);
			gameManager.SetPendingGameStateWithDefaultFade(GameState.NotEnoughGems);
			return;
		}

		if( gameManager.NotifyRechargeBought(se.id, se.rechargeId) ) {
			gameManager.PlayUISound( m_mapMenuAssets.m_soundItemBought );
		}
	}
	
	/// <summary>
	/// Scrolls the shop so the row whose id matches the pending highlight id lines up with the
	/// panel's clip centre.
	/// </summary>
	public void ShopHilightFunc()
	{
		if (string.IsNullOrEmpty(m_shopHilightItem)) return;
		
		Transform item = null;
		// The loop does not stop early, so the last matching row wins.
		foreach (var s in m_shopButtons)
		{
			if (s.se.id == m_shopHilightItem)
			{
				item = s.item.transform;
			}
		}
		if (item == null) return;

		// Cleared only after a row was found, so a call made before the rows exist keeps the
		// request for a later call.
		m_shopHilightItem = string.Empty;
		Vector3 pos = m_uiShopDraggablePanel.transform.localPosition;
		float yPos = m_uiShopDraggablePanel.panel.clipRange.y;
		// Moving the panel by the clip y minus the item's local y brings that item to the clip y;
		// SpringPanel animates there with strength 5.
		pos.y += yPos - item.localPosition.y;
		SpringPanel.Begin(m_uiShopDraggablePanel.gameObject, pos, 5f);
	}
	
	/// <summary>
	/// Buys an entry and then refreshes every gem shop row and the gem counter.
	/// </summary>
	private void BuyGems(ShopEntry se)
	{						
		BuyItem(se);		
		UpdateGemShopUI();		
	}
		
	/// <summary>
	/// Builds the gem shop rows once by cloning a template row for each gem shop entry.
	/// </summary>
	private void EnsureGemShopUI()
	{
		if (m_uiGemShop) return;		
		
		Transform tr;		
		m_uiGemShop = m_uiInstance.GetUIObject("Panel GemShop");
		m_gemShopTextCrystals = m_uiInstance.GetUIObject("Label GemShop Gems").GetComponent<UILabel>();		
		
		GameObject shopItemObj = m_uiInstance.GetUIObject("GemShop Item");
		m_shopTextCrystals = m_uiInstance.GetUIObject("Label Shop Gems").GetComponent<UILabel>();
			
		// initialize based on shop items

		Vector3 itemPos = shopItemObj.transform.localPosition;
		Vector3 itemScale = shopItemObj.transform.localScale;

		int count = shop.m_entriesGemShop.Count;

		for (int i = 0; i < count; i++)
		{
			ShopEntry se = shop.m_entriesGemShop[i];

			ButtonStruct bs = new ButtonStruct();

			GameObject item = Instantiate(shopItemObj) as GameObject;
			tr = item.transform.Find("Label Desc");
			bs.desc = tr.GetComponent<UILabel>();
			tr = item.transform.Find("Label Title");
			bs.label = tr.GetComponent<UILabel>();
			tr = item.transform.Find("Buy/Button");
			bs.buttonBuy = tr.gameObject;
			tr = item.transform.Find("Sprite Icon");
			bs.iconSprite = tr.GetComponent<UISprite>();

			tr = bs.buttonBuy.transform.Find("Label");
			bs.buttonBuyLabel = tr.GetComponent<UILabel>();
						
			item.name = "Item " + i;

			Vector3 newItemPos = itemPos;
			
			// All clones start at the template's position and scale; the grid's Reposition call
			// below spreads them out.
			item.transform.parent = shopItemObj.transform.parent;
			item.transform.localPosition = newItemPos;
			item.transform.localScale = itemScale;
			
			bs.se = se;
			bs.item = item;

			// Row i of m_gemShopButtons matches entry i of the gem shop list.
			m_gemShopButtons.Insert(i, bs);
			UpdateGemShopButton(bs);
		}

		// The template is destroyed after cloning so it is not laid out as an extra row.
		Destroy(shopItemObj);

		UIList list = m_uiInstance.GetUIObject("Grid GemShop").GetComponent<UIList>();
		list.Reposition();
	}

	/// <summary>
	/// Wires the four fixed pre-start slots to four named shop entries; slot i+1 shows items[i].
	/// </summary>
	private void EnsurePrestartUI()
	{
		if (m_uiPrestart) return;
		
		Transform tr;
		m_uiPrestart = m_uiInstance.GetUIObject("Panel Prestart");
		m_uiPrestart.SetActive(true);
		m_prestartTextCrystals = m_uiInstance.GetUIObject("Label Prestart Gems").GetComponent<UILabel>();
		
		List<ShopEntry> items = new List<ShopEntry>();
		items.Add(shop.GetItem("CRYSTAL_MAGNET"));
		items.Add(shop.GetItem("SHIELD_MAX"));
		items.Add(shop.GetItem("CRYSTAL_BOOST_SAVIOUR"));
		items.Add(shop.GetItem("QUICK_BOOST"));
		
		
		for (int i = 0; i < 4; i++)
		{
			ShopEntry se = items[i];
			ButtonStruct bs = new ButtonStruct();

			// Disabled entries are skipped, so their slot is left untouched and
			// m_prestartShopButtons holds only enabled entries.
			if (!se.enabled) continue;
			
			GameObject item = m_uiPrestart.transform.Find("Items/PreStartShopItem_" + (i+1)).gameObject;

			tr = item.transform.Find("Title/Label Title");
			bs.label = tr.GetComponent<UILabel>();
			tr = item.transform.Find("Label Bought");
			bs.labelBought = tr.GetComponent<UILabel>();

			tr = item.transform.Find("Icon/Sprite Icon");
			bs.iconSprite = tr.GetComponent<UISprite>();
			tr = item.transform.Find("Buy/Button");
			bs.buttonBuy = tr.gameObject;
			tr = item.transform.Find("Recharge/Button");
			bs.buttonRecharge= tr.gameObject;
			tr = bs.buttonBuy.transform.Find("Sprite Gem");
			bs.buttonBuyGem = tr;
			tr = bs.buttonRecharge.transform.Find("Sprite Gem");
			bs.buttonRechargeGem = tr;
			tr = bs.buttonBuy.transform.Find("Label");
			bs.buttonBuyLabel = tr.GetComponent<UILabel>();
			tr = bs.buttonRecharge.transform.Find("Label");
			bs.buttonRechargeLabel = tr.GetComponent<UILabel>();
			
			bs.indicatorSprites.Clear();
			bs.indicatorSpritesRecharge.Clear();
			// Exactly five buy pips and five recharge pips are collected, matching the five-step
			// loops in UpdateShopButton.
			for (int ii = 0; ii < 5; ii++)
			{
				tr = item.transform.Find("Buy/Indicators/Indicator " + (ii + 1));
				bs.indicatorSprites.Add(tr.GetComponent<UISprite>());
				tr = item.transform.Find("Recharge/Indicators/Indicator " + (ii + 1));
				bs.indicatorSpritesRecharge.Add(tr.GetComponent<UISprite>());
			}
			
			bs.se = se;
			bs.item = item;
			
			m_prestartShopButtons.Add(bs);
			UpdateShopButton(bs);
		}
	}

	/// <summary>
	/// Looks up the generic dialog's title, text and buttons once and keeps them in fields for
	/// UpdateDialogUI.
	/// </summary>
	private void EnsureDialogUI()
	{				
		if (m_uiDialog) return;
		
		m_uiDialog = m_uiInstance.GetUIObject("Panel DialogGeneric");
		m_uiDialog.SetActive(true);

		m_uiDialogTitle = m_uiInstance.GetUIObject("Dialog Title").GetComponent<UILabel> ();
		m_uiDialogText = m_uiInstance.GetUIObject("Dialog Text").GetComponent<UILabel>();
		m_uiDialogButton = m_uiInstance.GetUIObject("Dialog Button").GetComponent<UIButton>();
		m_uiDialogButtonBack = m_uiInstance.GetUIObject("Dialog Button Back");
		m_uiDialogButtonText = m_uiDialogButton.transform.Find("Label").GetComponent<UILabel>();
		m_uiDialogButtonYes = m_uiInstance.GetUIObject("Dialog Button YES").GetComponent<UIButton>();
		m_uiDialogButtonNo = m_uiInstance.GetUIObject("Dialog Button NO").GetComponent<UIButton>();
		m_uiDialogButtonYesText = m_uiDialogButtonYes.GetComponentInChildren<UILabel>();
		m_uiDialogButtonNoText = m_uiDialogButtonNo.GetComponentInChildren<UILabel>();
		m_uiDialogButtonYesGem = m_uiDialogButtonYes.transform.Find("Group/Sprite Gem").gameObject;
	}
	
	/// <summary>
	/// Requires EnsureDialogUI first; a null or empty button string hides that button.
	/// </summary>
	private void UpdateDialogUI(string title, string text, string buttonText, bool buttonBack, string buttonYes, string buttonNo, bool showGem)
	{
		StartCoroutine(UpdateDialogUIFunc(title, text, buttonText, buttonBack, buttonYes, buttonNo, showGem));
	}

	private IEnumerator UpdateDialogUIFunc(string title, string text, string buttonText, bool buttonBack, string buttonYes, string buttonNo, bool showGem)
	{
		m_uiDialog.SetActive (true);
		m_uiDialogTitle.text = title;
		m_uiDialogText.text = text;
		
		bool showNormalButton = !string.IsNullOrEmpty (buttonText);
		m_uiDialogButton.gameObject.SetActive (showNormalButton);
		if(showNormalButton)
		{
			m_uiDialogButtonText.text = buttonText;
		}
		m_uiDialogButtonBack.gameObject.SetActive (buttonBack);
		
		bool showYes = !string.IsNullOrEmpty (buttonYes);
		m_uiDialogButtonYes.gameObject.SetActive (showYes);
		if(showYes)
		{
			m_uiDialogButtonYesText.text = buttonYes;
			// The gem sprite is only touched when the yes button is shown, so its state is kept
			// while the button is hidden.
			m_uiDialogButtonYesGem.SetActive(showGem);
		}
		
		bool showNo = !string.IsNullOrEmpty (buttonNo);
		m_uiDialogButtonNo.gameObject.SetActive (showNo);
		if(showNo)
		{
			m_uiDialogButtonNoText.text = buttonNo;
		}

		//Update layout twice to ensure stable bounds
		for (int i = 0; i < 2; i++)
		{
			// Each layout pass waits one frame first, so the passes run one and two frames after
			// the texts are set.
			yield return null;
			var layouts = m_uiDialog.GetComponentsInChildren<UILayout>();
			foreach (var layout in layouts)
			{
				layout.UpdateNow();
			}
		}
	}

	/// <summary>
	/// Builds the gem shop on first use, then refreshes every row and the gem counter.
	/// </summary>
	private void InitGemShopButtons()
	{
		EnsureGemShopUI();
		UpdateGemShopUI();
	}

	private void UpdateGemShopUI()
	{
		int count = m_gemShopButtons.Count;

		for (int i = 0; i < count; i++)
		{
			ButtonStruct bs = m_gemShopButtons[i];
			UpdateGemShopButton(bs);
		}

		m_gemShopTextCrystals.text = JALTAVELUtility.FormatCredits(profile.crystals);
	}
	
	private void UpdateGemShopButton(ButtonStruct bs)
	{		
		ShopEntry se = bs.se;
		
		// The remove-ads row is hidden when the profile flag is 1 or the age check preference is
		// 0, which is also its value when never set.
		if (se.iapId == "iap_remove_ads")
		{
			if(profile.kvpInt("iap_remove_ads") == 1 ||
			   PlayerPrefs.GetInt("age_check_passed",0) == 0) 
			{
				bs.item.gameObject.SetActive(false);
				return;
			}
		}
		
		if (!string.IsNullOrEmpty(se.iconSpriteName))
		{			
			bs.iconSprite.enabled = true;
			bs.iconSprite.spriteName = se.iconSpriteName;
		}
		else
		{
			bs.iconSprite.enabled = false;
		}
		
		string labelStr = shop.GetLabel(profile, se);
		// The description key gets the first level's amountGiven times the gem multiplier as its
		// formatted argument.
		string descStr = locale.GetText(se.desc, JALTAVELUtility.FormatCredits(se.levels[0].amountGiven * Shop.gemPriceMultiplier));				
		
		string cost_str = GetIAPCost(se.iapId);
		bs.buttonBuyLabel.text = locale.GetText("ID_SHOP_PURCHASE_PRICE", cost_str);

		
		bs.label.text = labelStr;
		bs.desc.text = descStr;
	}
	
	/// <summary>
	/// Returns the store product's price string, or the literal fallback when the game manager
	/// finds no product for the id.
	/// </summary>
	private string GetIAPCost(string iapID)
	{
		string cost_str = "0.99 USD";
		GoogleSkuInfo skuInfo = gameManager.GetStoreKitProduct(iapID);

		if(skuInfo != null) cost_str = skuInfo.price;
		return cost_str;
	}

	/// <summary>
	/// Per-frame HUD and input handling while a character exists.
	/// </summary>
	private void Update_Running()
	{
		if (!character)
		{
			return;
		}

		GameManager gm = gameManager;

		if (gameState == GameState.Running)
		{										
			// Objectives are re-checked at most about once a second rather than every frame.
			if (Time.time - m_lastTimeCheckedObjectives > 1f)
			{
                MapZone current_zone = currentMapZone;
				m_lastTimeCheckedObjectives = Time.time;

				//check if the player lost any objectives
				//(crystals destroyed, kills not possible, etc
				for (int i = 0; i < 3; i++)
				{
					bool possiblePrev = m_ingameObjectivePossible[i];
					// An objective once marked impossible is skipped from then on, so LoseStar
					// fires only once per objective.
					if (!possiblePrev) continue;

					bool possibleNew = gameManager.ObjectivePossible(current_zone.objectives[i]);
					if (possiblePrev && !possibleNew)
					{
						Debug.Log("lost objective " + current_zone.objectives[i]);
						m_lastTimeLostObjective = Time.time;
						m_objectiveDisplay.LoseStar(i);
					}
					m_ingameObjectivePossible[i] = possibleNew;
				}
			}
		}

		// Charging is true if the A key, Button0 or a screen press is held, and forced false while
		// paused or with a pause pending.
		bool charging = false;		

		charging = Input.GetKey( KeyCode.A );

		charging |= Input.GetButton("Button0");
		charging |= m_screenPressed;
		
		if( gameState == GameState.Paused || gameManager.pendingGameState == GameState.Paused )
		{
		    charging = false;
		}
			
		character.Action_SingleButton(charging);

		if( gm.endlessType == GameManager.EndlessType.Accelerating )
		{
			m_ingameGaugeSpeed.value = gameSession.m_endlessSpeed;
			m_ingameGaugeSpeedBase.value = gameSession.m_endlessSpeedBase;
		}

		float alpha_start = gameManager.crystalBoostMeter / gameData.m_crystalBoostStartThreshold;
		alpha_start = Mathf.Clamp01(alpha_start);
		float alpha = alpha_start;
		if (gm.isCrystalBoostActive)
		{
			alpha = gm.GetCrystalBoostAlpha();
		}
				
		// Drops in the boost gauge go through SnapValue while rises go through the value setter.
		if(alpha < m_ingameGaugeBoost.value) {
			m_ingameGaugeBoost.SnapValue(alpha);
		} else {
			m_ingameGaugeBoost.value = alpha;
		}				
		
		// The label text is rebuilt only when the interpolated profit changes.
		int val = gameSession.m_crystalInterpolatedProfit;
		if (val != m_ingameTextLevelCrystalsValue)
		{
			m_ingameTextLevelCrystals.text = val.ToString();
			m_ingameTextLevelCrystalsValue = val;
		}
		if (gm.isCrystalBoostActive)
		{
			string text = string.Empty;
			int multiplier = gameManager.crystalBoostMultiplier;
			// A multiplier of 1 or less shows an empty label while the label itself stays active.
			if (multiplier > 1)
			{
				text = multiplier + "x";
			}
			m_ingameTextMultiplier.text = text;
			m_ingameTextMultiplier.gameObject.SetActive(true);
		} else {
			m_ingameTextMultiplier.gameObject.SetActive(false);
		}

		m_ingameTextLevelCrystals.gameObject.SetActive(true);

		// Health bars are shown for 2 seconds after the last damage.
		bool show_lives = Time.time - gameManager.lastTimeTookDamage < 2f;
		ShowHealthProgressBars(show_lives);
		
		//GOD MODE DEBUG
		if (Input.GetKeyDown(KeyCode.G))
		{
			gameManager.ToggleGodMode();
		}
		if (Input.GetKeyDown(KeyCode.H))
		{
			gameManager.ToggleHyperSpeed();
		}
		if (Input.GetKeyDown(KeyCode.Y))
		{
			gameManager.ToggleHyperSlowSpeed();
		}
		if (Input.GetKeyDown(KeyCode.B))
		{
			gameManager.ToggleBoost();
		}
		if (Input.GetKeyDown(KeyCode.T))
		{
			gameManager.ToggleTurboBoost();
		}
		if (Input.GetKeyDown(KeyCode.C))
		{
			gameManager.CheatCompleteZone();
		}
		if (Input.GetKeyDown(KeyCode.K))
		{
			gameManager.CheatKill();
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			gameManager.ToggleReverseGravity();
		}
				
		if (gameManager.isEndless)
		{
			Update_EndlessPlayerDisplay();
		}
	}

	/// <summary>
	/// Eases the shown endless distance toward the real one and places the leaderboard high score
	/// marker on screen.
	/// </summary>
	private void Update_EndlessPlayerDisplay()
	{
		float distance = gameSession.m_endlessDistance;
		m_currentEndlessDistance = Mathf.Lerp(m_currentEndlessDistance, distance, Time.deltaTime * 4f);
		// Lerping at 4 per second can overshoot no further than the real distance, because Min
		// caps it.
		m_currentEndlessDistance = Mathf.Min(m_currentEndlessDistance, distance);

		// Distance is kept in tenths: 12.34 becomes 123 and is shown as "12.3 m"; the label
		// changes only when the tenth changes.
		int distanceInt = Mathf.RoundToInt(m_currentEndlessDistance * 10f);
		if (m_lastEndlessDistanceInt != distanceInt)
		{
			m_ingameTextEndlessDistance.text = string.Format("{0:0.0} m", distanceInt * 0.1f);
			m_lastEndlessDistanceInt = distanceInt;						
		}
		int timeInt = Mathf.RoundToInt(gameSession.m_endlessTime);
		if (gameManager.endlessType == GameManager.EndlessType.TimeRace && m_lastEndlessTimeInt != timeInt)
		{
			m_ingameTextEndlessTime.text = JALTAVELUtility.FormatTime3(timeInt);
			m_lastEndlessTimeInt = timeInt;
		}

		if (!uiCamera)
		{
			uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI"));
		}

		LeaderBoard lb = gameManager.GetLeaderBoard(0);
		LeaderBoardEntry le = lb.GetHighscore();
		if (le == null) return;
		// Converts the high score into the world x of the running session by removing the distance
		// base and adding the session's start x.
		float distanceOther = le.score - gameManager.endlessDistanceBase + gameSession.m_endlessStartX;
		Vector3 scoreTopWorld = new Vector3(distanceOther, 1000f, 0f);
		Vector3 scoreBottomWorld = new Vector3(distanceOther, -1000, 0f);
		Vector3 scoreTopScr = followingCamera.GetComponent<Camera>().WorldToViewportPoint(scoreTopWorld);
		Vector3 scoreBottomScr = followingCamera.GetComponent<Camera>().WorldToViewportPoint(scoreBottomWorld);

		Vector3 speedDirSrc = scoreTopScr - scoreBottomScr;
		
		//get intersection with cutoff line of 0.75
		float yCutoff = 0.75f;
		// Projects a vertical world line at that x from y -1000 to 1000 into the viewport and
		// takes the point where it crosses viewport height 0.75.
		Vector3 v = scoreBottomScr + speedDirSrc * ((yCutoff - scoreBottomScr.y) / speedDirSrc.y);
		v.z = 0f;

		// alphaCut maps viewport x 0.5 to 0 and x 1 to 1. Right side: alpha is 1 up to alphaCut 2
		// and falls linearly to 0.5 at 8. Left side: alpha is 1 until alphaCut 1 (x = 0), 0.5 at
		// 1.5, and 0 from 2 (x = -0.5) onward.
		float alphaCut = (v.x - 0.5f) * 2f;
		float alphaEdge = 2f;
		float alphaHide = 8f;
		float alpha = 0f;

		if (alphaCut < 0f)
		{
			alphaEdge = 1f;
			alphaHide = 2f;
			alphaCut = -alphaCut;
			
			alpha = Mathf.Clamp01(1f - (alphaCut - alphaEdge) / (alphaHide - alphaEdge));
		}
		else
		{
			alpha = 1f - Mathf.Clamp01((alphaCut - alphaEdge) / (alphaHide - alphaEdge)) * 0.5f;
		}
		
		m_ingameTextEndlessFriendScore.color = new Color(1f, 1f, 1f, alpha);
		m_ingameTextEndlessFriendScore.text = le.displayName + "\n" + JALTAVELUtility.FormatDistance1(le.score);
		// The marker is kept between 10% and 90% of the viewport width even when the score lies
		// off screen; only its alpha reflects the real distance.
		v.x = Mathf.Clamp(v.x, 0.1f, 0.9f);
		m_ingameTextEndlessFriendScore.transform.position = uiCamera.ViewportToWorldPoint(v);
	}
	
	/// <summary>
	/// Sets the skip flag on any touch that began this frame or the A key; the flag is not cleared
	/// here.
	/// </summary>
	private void Update_ZoneComplete()
	{
		if (!character)
		{
			return;
		}

		bool gotKeypress = false;
		Touch[] touches = Input.touches;
		foreach (var touch in touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				gotKeypress = true;
			}
		}

		if (Input.GetKeyDown(KeyCode.A))
		{
			gotKeypress = true;
		}
				
		if (gotKeypress)
		{
			m_zoneCompleteSkipped = true;
		}
	}

	/// <summary>
	/// Looks up the loading panel and its label once.
	/// </summary>
	private void EnsureLoadingUI()
	{
		if (m_uiLoading) return;		
		
		m_uiLoading = m_uiInstance.GetUIObject("Panel Loading");
		m_textLoading = m_uiInstance.GetUIObject("Label Loading").GetComponent<UILabel>();
	}
}
