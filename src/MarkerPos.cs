/*
 * Holds an x and y integer pair, serializable so Unity can store it.
 */
using UnityEngine;

[System.Serializable]
public struct MarkerPos {
	
	public int x, y;
	
}
