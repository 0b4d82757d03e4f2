/*
 * Keeps the counters, timers and flags of a single play session as public fields, with no logic
 * tying them together. The one behaviour, GetString, turns four of those fields into an
 * ampersand-joined key=value string.
 */
using UnityEngine;

public class GameSession
{
	public int				m_maxCrystals;
	public int				m_crystalsCollected;
	public float			m_crystalBoostMeter;
	public int				m_crystalBoostComboCount;
	public int				m_crystalBoostProfit;
	public float			m_lastTimeWasMovingDuringBoost;

	public bool				m_crystalBoostActive;

	public int				m_crystalProfit;
	public int				m_crystalTargetProfit;
	public int				m_crystalInterpolatedProfit;
	public float			m_lastTimeUpdatedInterpolatedProfit;
	public float			m_lastTimeGotCrystalBoostProfit;
	public int				m_crystalStrideProfit;
	public int				m_crystalStrideValue;

	/// <summary>
	/// Starts far below zero rather than at 0, so the session begins with an activation time well
	/// in the past.
	/// </summary>
	public float			m_timeCrystalBoostActivated = -10000;
	public float			m_crystalBoostDuration = 1.5f;

	public GameData.BoostLevel	m_currentBoostLevel;

	public float			m_gameTime;
	public float 			m_gameTimeStartedAt;
	public bool 			m_goalReached;
	public bool 			m_damageTaken;
	public int 				m_boostActivationCount;
	public float			m_timeOnGround;
	public float			m_timeInAir;
	/// <summary>
	/// Starts at -1 rather than 0, and GetString reports it unchanged as boostStartedInBlock.
	/// </summary>
	public int				m_firstBoostedBlock = -1;
	/// <summary>
	/// Fixed at seven slots, so an index outside 0 to 6 throws IndexOutOfRangeException.
	/// </summary>
	public bool[] 			m_touchedHazard = new bool [7];
	public bool				m_tokenCollected;
	public bool				m_boostLostDuringZone;
	public int				crystalsBalanceAtStart;
	public int				m_starflagsAtStart;
	public float			m_timeRecordAtStart;
	public bool				gemMagnetActive;
	public bool				quickBoostActive;

	public float 			m_endlessTime;
	public float			m_endlessDistance;
	public float 			m_endlessStartX;

	public int				m_hitpoints;

	public float			m_endlessSpeed;
	public float			m_endlessSpeedBase;

	public int				m_revivesUsed;
	
	public float			m_lastTimeCollectedCrystal;

	public GameSession ()
	{
	}

	/// <summary>
	/// Gives, for example,
	/// maxCrystals=40&amp;crystalsCollected=12&amp;crystalsGained=30&amp;boostStartedInBlock=-1.
	/// Only the first pair lacks a leading ampersand, crystalsGained carries m_crystalProfit, and
	/// values are appended without escaping.
	/// </summary>
	internal string GetString ()
	{
		string ts = string.Empty;
		ts += "maxCrystals=" + m_maxCrystals;
		ts += "&crystalsCollected=" + m_crystalsCollected;
		ts += "&crystalsGained=" + m_crystalProfit;
		ts += "&boostStartedInBlock=" + m_firstBoostedBlock;
		return ts;
	}
}
