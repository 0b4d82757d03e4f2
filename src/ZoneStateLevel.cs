/*
 * Orders zone states from Hidden (0) up to Completed (3) with explicit values.
 */
using UnityEngine;

public enum ZoneStateLevel {
	
	Hidden = 0,
	VisibleAndLocked = 1,
	VisibleAndUnlocked = 2,
	Completed = 3
	
}
