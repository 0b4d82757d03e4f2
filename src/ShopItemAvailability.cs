using UnityEngine;

/// <summary>
/// Purchase, upgrade and powerup states share one scale; the can't-afford values stay separate from
/// not-available so the item can still be shown.
/// </summary>
public enum ShopItemAvailability {
	NOT_AVAILABLE = 0,			// Not available for purchase
	PURCHASE_AVAILABLE = 1,		// Item is available for purchase
	PURCHASE_CANNOT_AFFORD = 2,	// Not enough cash to purchase the item but the item is available for purchase
	UPGRADE_AVAILABLE = 3,		// Item can be upgraded
	UPGRADE_CANNOT_AFFORD = 4,	// Not enough cash to upgrade the item but the item can be upgraded
	MAXED_OUT = 5,				// Item cannot be upgraded
	CAN_BE_ACTIVATED = 6,		// Item is a one-time-use-per-level powerup that can be activated
	IS_ACTIVE = 7,				// Item is a one-time-use-per-level powerup that is active
	SELECTED_SKIN = IS_ACTIVE,			// Owned activable item that is the active one
	PURCHASED_SKIN = CAN_BE_ACTIVATED	// Owned activable item that is not active
}
