/*
 * Names three breakable behaviours, numbered 0 to 2 in declaration order.
 */
using UnityEngine;

public enum BreakableType
{
	FallThroughWhenBroken,
	AllowJumpWhenBroken,
	BreakWhenJumpedFrom
}
