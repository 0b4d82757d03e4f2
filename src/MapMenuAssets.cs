/*
 * A ScriptableObject asset holding the map menu's sounds, the shop buy effect, the map token,
 * marker and star prefabs, and the materials for locked, playable, denied and completed zones,
 * assigned once in the editor and read as one shared asset.
 */
using UnityEngine;

public class MapMenuAssets : ScriptableObject
{
	public SoundObject m_soundItemBought;
	public SoundObject m_soundUnlockZone;

	public SoundObject m_soundSFXAdjust;
	
	public Transform m_shopButtonBuyEffect;
   
	public Transform m_mapColumnPrefab;
	public Transform m_mapTokenAvailablePrefab;
	public Transform m_mapTokenCollectedPrefab;
	public Transform m_mapStartPrefab;
	public Transform m_mapExitPrefab;
	public Transform m_mapNormalPrefab;
	public Transform m_mapHardPrefab;
	public Transform m_mapLockPrefab;

	public Material m_mapMaterialLocked;
	public Material m_mapMaterialPlayable;
	public Material m_mapMaterialCompleted;
	public Material m_mapMaterialBestPathSpline;

	public Material m_mapPlaneMaterialLocked;
	public Material m_mapPlaneMaterialPlayable;
	public Material m_mapPlaneMaterialDenied;
	public Material m_mapPlaneMaterialCompleted;
	
	public Transform m_mapStars3Prefab;
	public Material m_mapStarsHilight;
	public Material m_mapStarsEmpty;

	public Transform m_mapDetailsStarEmpty;
	public Transform m_mapDetailsStarFull;
	public Transform m_mapDetailsStarLose;
} 
