/*
 * A ScriptableObject asset that bundles the sound objects and prefab transforms used during play,
 * among them the jump, boost, teleport and gravity sounds, the resurrect effects and the
 * level-complete star effects, so that they are assigned once in the editor and read from one
 * shared asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameAssets : ScriptableObject
{
	public SoundObject m_soundJump;
	public SoundObject m_soundLanding;

	public SoundObject m_soundTeleportEnter;
	public SoundObject m_soundTeleportExit;
	public SoundObject m_soundGSwing;
	public SoundObject m_soundBoostStart;
	public SoundObject m_soundBoostEnd;
	public SoundObject m_soundBoostMultiplierIncreased;
	public SoundObject m_soundBoostTurbo;
	public SoundObject m_soundBoostTurboFailed;

	public SoundObject m_soundDrillAppear;

	public SoundObject m_soundDamageShields;
	public SoundObject m_soundUnlockZone;

	public SoundObject m_soundGravityReverse;
	public SoundObject m_soundGravityNormal;

	public Transform m_resurrectEffect;

	public Transform m_levelCompleteStarEmpty;
	public Transform m_levelCompleteStarParticles;
	public Transform m_levelCompleteStarFull;
	public Transform m_levelCompleteStarLost;

	public SoundObject m_soundResurrectCount;
	public SoundObject m_soundResurrectCountGO;

	public SoundObject m_soundStarGet;

	public SoundObject m_soundGemTicker;

	public Transform m_zoneCompleteMarkCheck;
	public Transform m_zoneCompleteMarkFail;

	public Transform m_tutorialTouchPrefab;

	public Transform m_crystalStridePrefab;

	public Transform m_resurrectCounterPrefab;

	/// <summary>
	/// Starts as an empty list rather than null on a newly created asset; serialized values replace
	/// it when the asset is loaded.
	/// </summary>
	public List<Transform> m_pooledPrefabs = new List<Transform>();
}
