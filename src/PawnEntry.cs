using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[System.Serializable]
public class PawnEntry
{
	public string id;
	public string prefabResource;
}
