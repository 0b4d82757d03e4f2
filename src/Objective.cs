/*
 * Names thirteen objectives, numbered implicitly 0 to 12 in declaration order.
 */
using UnityEngine;

public enum Objective
{
	ReachGoal,
	UnderParTime,
	CollectAllGems,
	CollectGems_95,
	CollectGems_90,
	TakeNoDamage,
	DoNotTouchOil,
	DoNotTouchAcid,
	DoNotTouchDrill,
	DoNotTouchGas,
	DoNotTouchDroid,
	DoNotFumble,
	DoNotTouchSawblade
}
