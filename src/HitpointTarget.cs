/*
 * Names five hitpoint targets; Default is 0, the default value.
 */
using UnityEngine;

public enum HitpointTarget
{
	Default,
	Boots,
	Helmet,
	Mask,
	Shield
}
