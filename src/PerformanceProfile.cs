/*
 * Names three performance tiers with explicit values rising from 0 to 2.
 */
using UnityEngine;

public enum PerformanceProfile {
	
	LowEnd = 0,
	Normal = 1,
	HiEnd = 2
	
}
