using UnityEngine;
using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GameData : ScriptableObject
{
	[Serializable]
	public class BoostLevel
	{
		public int level;
		public int thresholdLow;
		public int threshold;
		public float speed;
	}

	public float			m_crystalBoostMeterMultiplierCrystal;
	public float			m_crystalBoostMeterMultiplierRun;
	public float			m_crystalBoostMeterMultiplierTime;

	public List<BoostLevel>	m_boostLevels = new List<BoostLevel>();
	public float			m_strideVOminValue = 50.0f;
	public float			m_strideVOmaxValue = 120.0f;	
	public float			m_strideVOminProb = 0.5f;
	public float			m_strideVOmaxProb = 1.0f;

	[Serializable]
	public class StrideLevel
	{
		public int value;
		public string textId;
	}
	public List<StrideLevel> m_strideLevels = new List<StrideLevel>();

	public float			m_crystalMagnetRangeMin = 2.5f;
	public float			m_crystalMagnetRangeMax = 6.0f;
	public float			m_crystalMagnetInitialSpeed = 2.0f;
	public float			m_crystalMagnetAcceleration = 20.0f;
	public float			m_crystalMagnetMaxSpeed = 30.0f;
	public float			m_damageInterval = 0.1f;
	public float			m_damageIntervalShields = 0.5f;

	public float			m_crystalPitchResetTime = 0.5f;
	public float			m_crystalPitchBase = 1;
	public float			m_crystalPitchIncrement = 0.05f;

	public BlockTimings		m_blockTimings;


	public List<ChapterData> m_chapterData = new List<ChapterData>();

	public float			m_boostPlatformSpeed = 16;
	public float			m_boostSpeed = 13;
	public int				m_crystalBoostStartThreshold = 8;

	public float 			endlessSpeedIncrease = 0.05f;
	public float 			endlessSpeedMaxTimeScale = 2.0f;
	public float 			endlessSpeedCutByGemValue = 0.001f;
	public int				endlessBragBonus = 500;
	public int				revivePriceBase = 3000;
	public int				revivePriceIncrease = 1500;
	public float			m_characterReverseGravityRotationSpeed = 10;
	public Vector3			m_normalGravity = new Vector3 (0, -36, 0);


	public int				m_visibleChapters = 4;

    internal ChapterData GetChapterData(string name)
    {
        foreach (ChapterData cd in m_chapterData)
        {
            if (cd.name == name)
                return cd;
        }
        
        return null;
    }

    internal ChapterData GetChapterData(int chap)
    {

        return GetChapterData("Chapter" + chap);

    }

    internal int GetVisibleChapterCount()
    {
        return m_visibleChapters;
    }

    internal int GetChapterCount()
    {
        for (int i = 1; i <= 10; i++)
        {
            if (GetChapterData("Chapter" + i) == null)
                return i - 1;
        }
        return 10;
    }
}
