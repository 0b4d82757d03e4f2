/*
 * Names three conditions; AlwaysTrue is 0, so it is the default value.
 */
using UnityEngine;

public enum ConditionEnum
{
	AlwaysTrue,
	IsTokenZone,
	IsTokenZone_TokenNotCollected
}
