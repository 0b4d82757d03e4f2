/*
 * Names four gravity outcomes for a portal exit, with explicit values 0 to 3.
 */
using UnityEngine;

public enum PortalOutputGravity {
	
	Unchanged = 0,
	ToNormal = 1,
	ToReverse = 2,
	Toggle = 3
	
}
