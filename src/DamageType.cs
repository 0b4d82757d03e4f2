/*
 * Names seven damage kinds; MAX is 7, the count of members before it.
 */
using UnityEngine;

public enum DamageType
{
	Acid,
	Rocks,
	Gas,
	Drill,
	Droid,
	Oil,
	Sawblade,
	MAX
}
