/*
 * Holds editor-set tables that tie stat thresholds to achievements and translate between the
 * Achievement enum, text ids and platform id strings. Every lookup scans its list from the start
 * and returns the first match, so a duplicated enum or chapter hides any later rows. A failed
 * achievement lookup logs an error and returns Achievement.NONE or an empty string. The Google
 * Play lookups choose an id column by comparing the caller's bundle id against two fixed strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements : ScriptableObject {

	/// <summary>
	/// Grant rule pairing a stat threshold with the achievement it awards; nothing in this class
	/// evaluates it.
	/// </summary>
	[System.Serializable]
	public class AchievementCondition
	{
		public Stat stat;
		public int amountNeeded;
		public Achievement grantedAchievement;
	}

	public List<AchievementCondition> m_achievementConditions = new List<AchievementCondition>();

	[System.Serializable]
	public class AchievementMapping
	{
		public string gameCenterId;
		public Achievement achievement;
		
		public string textId;
		
		public string googlePlayId;
		/// <summary>
		/// These two columns replace googlePlayId only when the bundle id equals one of the two
		/// strings tested in the Google Play lookups.
		/// </summary>
		public string googlePlayId_Zalrizo_AJA;
		public string googlePlayId_Zalrizo_ROW;
	}
	
	[System.Serializable]
	public class LeaderboardMapping
	{
		public int chapter;
		
		public string googlePlayId;
		public string googlePlayId_Zalrizo_AJA;
		public string googlePlayId_Zalrizo_ROW;
	}

	public List<AchievementMapping> m_mapping = new List<AchievementMapping>();
	public List<LeaderboardMapping> m_leaderboardMapping = new List<LeaderboardMapping>();

	internal Achievement GameCenterToEnum(string gameCenterId)
	{
		foreach (AchievementMapping mapping in m_mapping)
		{
			// Exact, case-sensitive comparison; an id with different casing falls through to the
			// error path.
			if (mapping.gameCenterId == gameCenterId)
			{
				return mapping.achievement;
			}
		}

		Debug.LogError("Cannot map GameCenter achievement id "+gameCenterId+" to achievement enum");
		return Achievement.NONE;
	}

	internal string EnumToTextId(Achievement ach)
	{
		foreach (AchievementMapping mapping in m_mapping)
		{
			if (mapping.achievement == ach)
			{
				return mapping.textId;
			}
		}

		Debug.LogError("Cannot achievement enum "+ach+" to text id");
		return string.Empty;
	}

	internal string EnumToGameCenterId(Achievement ach)
	{
		foreach (AchievementMapping mapping in m_mapping)
		{
			if (mapping.achievement == ach)
			{
				return mapping.gameCenterId;
			}
		}

		Debug.LogError("Cannot achievement enum "+ach+" to game center id");
		return string.Empty;
	}
	
	internal string EnumToGooglePlayId(Achievement ach, string bundleId)
	{
		foreach (AchievementMapping mapping in m_mapping)
		{
			if (mapping.achievement == ach)
			{
				// Any other bundle id, including null, falls through to the generic googlePlayId.
				if (bundleId == "com.zalrizo.rockrunners.android.ajagplay")
				{
					return mapping.googlePlayId_Zalrizo_AJA;
				}
				else if (bundleId == "com.zalrizo.rockrunners.android.rowgplay")
				{
					return mapping.googlePlayId_Zalrizo_ROW;
				}
				return mapping.googlePlayId;
			}
		}
		
		Debug.LogError("Cannot achievement enum "+ach+" to google play id");
		return string.Empty;
	}

	internal string LeaderboardIndexToGooglePlayId(int chapter, string bundleId)
	{
		foreach (LeaderboardMapping mapping in m_leaderboardMapping)
		{
			if (mapping.chapter == chapter)
			{
				if (bundleId == "com.zalrizo.rockrunners.android.ajagplay")
				{
					return mapping.googlePlayId_Zalrizo_AJA;
				}
				else if (bundleId == "com.zalrizo.rockrunners.android.rowgplay")
				{
					return mapping.googlePlayId_Zalrizo_ROW;
				}
				return mapping.googlePlayId;
			}
		}
		
		// Unlike the achievement lookups, an unmapped chapter returns an empty string without
		// logging.
		return string.Empty;
	}

}
