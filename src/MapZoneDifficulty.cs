/*
 * Names four zone difficulties, numbered 0 to 3 with Normal first.
 */
using UnityEngine;

public enum MapZoneDifficulty {
	Normal,
	Easy,
	Hard,
	Tournament
}
