/*
 * Gives a zone either no flag (0) or the token flag (1).
 */
using UnityEngine;

public enum MapZoneFlags
{
	None = 0,
	Token = 1
}
