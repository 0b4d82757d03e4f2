/*
 * Serializable per-level item values for cost, charges and amount given.
 */
using UnityEngine;

[System.Serializable]
public class ItemLevel {
	public string desc;
	public int cost;
	public int rechargeCost;
	public int maxCharges;
	public int amountGiven;
}
