/*
 * Plain data holders with no behaviour: ButtonStruct groups the UI widgets of one shop item row
 * with the ShopEntry it shows, and InviteEntry pairs an entry object with a user id and a
 * checkbox.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonStruct
{
	public UILabel label;
	public UILabel labelLevel;
	public UILabel labelCharges;
	public UILabel labelMisc;
	public UILabel labelBought;
	public UISprite iconSprite;
	public UILabel desc;
	public GameObject buttonBuy;
	public GameObject buttonRecharge;
	public UILabel buttonBuyLabel;
	public UILabel buttonRechargeLabel;
	public Transform buttonBuyGem;
	public Transform buttonRechargeGem;
	public ShopEntry se; //Shop entry this button refers to
	public GameObject item;
	public List<UISprite> indicatorSprites = new List<UISprite>();
	public List<UISprite> indicatorSpritesRecharge = new List<UISprite>();
}

public class InviteEntry
{
	public Transform transform; //The entry GO
	public string userId;
	public UICheckbox checkbox;
}
