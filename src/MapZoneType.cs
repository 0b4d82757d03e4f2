/*
 * Names six zone kinds; None is 0, so it is the default.
 */
using UnityEngine;

public enum MapZoneType {
	None,
	Normal,
	Start,
	Finish,
	Bonus_NOT_USED,
	Locked_NOT_USED
}
