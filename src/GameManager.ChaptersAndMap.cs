using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chapters and the zone map: choosing and unlocking chapters, zone states and keys, the
/// chapter's stars, counters and optimal time.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	public Transform m_chapterMapNode;
	public List<MapZone> unlockedZones = new List<MapZone>();
	public int latestUnlockedChapter;
	public bool shouldShowChapterComplete;

	/// <summary>
	/// The map pawn prefab of each character, by the character's shop id.
	/// </summary>
	public List<PawnEntry> m_pawns = new List<PawnEntry>();

	/// <summary>
	/// More chapters can be unlocked while some visible chapter is still locked.
	/// </summary>
	public bool canUnlockChapters
	{
		get
		{
			for (int i = 1; i <= m_gameData.GetVisibleChapterCount(); i++)
				if (GetChapterData(i) != null && !m_profile.IsChapterUnlocked(i))
					return true;
			return false;
		}
	}

	public void NotifyPlayGame()
	{
		if (!m_profile.IsChapterUnlocked(1))
			UnlockChapter(1);
		PushPreviousGameState(GameState.MainMenu);
		SetPendingGameStateWithDefaultFade(GameState.ChapterSelection);
	}

	public void NotifyMenuChooseChapter(int chapter)
	{
		ChapterData cd = GetChapterData(chapter);
		if (cd == null || !m_profile.IsChapterUnlocked(chapter))
		{
			Debug.Log("Chapter " + chapter + " is locked");
			return;
		}
		SelectChapter(chapter, cd);
		SetPendingGameStateWithDefaultFade(GameState.ZoneSelection);
	}

	void SelectChapter(int chapter, ChapterData cd)
	{
		m_currentChapter = chapter;
		_chapterData = cd;
		// the tournament's generated chapter is not one to come back to
		if (GetChapterData(chapter) != null)
			m_profile.lastActiveChapter = chapter;
		shouldShowChapterComplete = false;
		MarkStartZone(cd);
	}

	/// <summary>
	/// The start zone of a chapter is open from the beginning, and the chapter's marker starts on it.
	/// </summary>
	public void MarkStartZone(ChapterData cd)
	{
		foreach (MapZone mz in cd.mapZones)
		{
			if (mz.type != MapZoneType.Start)
				continue;
			MarkerPos mp;
			if (!m_profile.GetMarkerPosition(cd.number, out mp))
			{
				mp.x = mz.x;
				mp.y = mz.y;
				m_profile.SetMarkerPosition(cd.number, mp);
			}
			ZoneState zs = m_profile.GetZoneState(cd.number, mz);
			if (zs.level < ZoneStateLevel.VisibleAndUnlocked)
			{
				zs.level = ZoneStateLevel.VisibleAndUnlocked;
				m_profile.SetZoneState(zs);
			}
		}
	}

	void UnlockChapter(int chapter)
	{
		ChapterState cs = m_profile.GetChapterState(chapter);
		cs.unlocked = true;
		m_profile.SetChapterState(cs);
		latestUnlockedChapter = chapter;
	}

	/// <summary>
	/// Reaching the finish completes the chapter and unlocks the next one.
	/// </summary>
	void CompleteChapter()
	{
		ChapterState cs = m_profile.GetChapterState(m_currentChapter);
		bool first = !cs.completed;
		cs.completed = true;
		m_profile.SetChapterState(cs);
		if (!first)
			return;
		shouldShowChapterComplete = true;
		if (GetChapterData(m_currentChapter + 1) != null)
			UnlockChapter(m_currentChapter + 1);
		if (m_currentChapter <= 6)
			IncreaseStat((Stat)((int)Stat.CHAPTER_1_PASSED + (m_currentChapter - 1) * 6));
	}

	/// <summary>
	/// A completed zone shows its neighbours: open when they need no keys, locked otherwise.
	/// </summary>
	void OpenNeighbours(MapZone mz)
	{
		foreach (MapZone n in Neighbours(_chapterData, mz))
		{
			ZoneState zs = m_profile.GetZoneState(m_currentChapter, n);
			if (zs.level != ZoneStateLevel.Hidden)
				continue;
			zs.level = n.keysNeeded > 0 ? ZoneStateLevel.VisibleAndLocked : ZoneStateLevel.VisibleAndUnlocked;
			m_profile.SetZoneState(zs);
			unlockedZones.Add(n);
		}
	}

	static List<MapZone> Neighbours(ChapterData cd, MapZone mz)
	{
		// staggered rows: odd rows sit half a column to the right
		int shift = (mz.y & 1) == 1 ? 0 : -1;
		int[,] offsets = { { -1, 0 }, { 1, 0 }, { shift, -1 }, { shift + 1, -1 }, { shift, 1 }, { shift + 1, 1 } };
		List<MapZone> list = new List<MapZone>();
		for (int i = 0; i < 6; i++)
		{
			MapZone n = cd.GetMapZone(mz.x + offsets[i, 0], mz.y + offsets[i, 1]);
			if (n != null && n.IsAccessible())
				list.Add(n);
		}
		return list;
	}

	/// <summary>
	/// Spends the zone's keys to open it; refused with too few keys.
	/// </summary>
	public bool UnlockZone(MapZone mz)
	{
		ZoneState zs = m_profile.GetZoneState(m_currentChapter, mz);
		if (zs.level != ZoneStateLevel.VisibleAndLocked)
			return false;
		if (m_profile.keys < mz.keysNeeded)
		{
			PushPreviousGameState(_gameState);
			SetPendingGameStateWithDefaultFade(GameState.NotEnoughKeys);
			return false;
		}
		m_profile.keys -= mz.keysNeeded;
		zs.level = ZoneStateLevel.VisibleAndUnlocked;
		m_profile.SetZoneState(zs);
		unlockedZones.Add(mz);
		return true;
	}

	public void ClearUnlockZoneList()
	{
		unlockedZones.Clear();
	}

	/// <summary>
	/// An open zone can be played; the finish only once the chapter's tokens are collected.
	/// </summary>
	public bool IsZonePlayable(MapZone mz)
	{
		ZoneState zs = m_profile.GetZoneState(m_currentChapter, mz);
		if (zs.level < ZoneStateLevel.VisibleAndUnlocked)
			return false;
		if (mz.type == MapZoneType.Finish)
		{
			ChapterStateCounters csc = GetChapterCounters(m_currentChapter);
			return csc.collectedTokens >= csc.neededTokens;
		}
		return true;
	}

	/// <summary>
	/// True while the player is still in the first zones of the first chapter, where no ads are shown.
	/// </summary>
	public bool IsFirstZonesInGame()
	{
		return m_profile.GetStat(Stat.FINISH_ZONE) < 3;
	}

	public ChapterStateCounters GetChapterCounters(int chapter)
	{
		ChapterStateCounters csc = new ChapterStateCounters();
		ChapterData cd = chapter == m_currentChapter && _chapterData != null ? _chapterData : GetChapterData(chapter);
		if (cd == null)
			return csc;
		csc.neededTokens = cd.tokens;
		foreach (MapZone mz in cd.mapZones)
		{
			if (!mz.IsAccessible())
				continue;
			ZoneState zs = m_profile.GetZoneState(chapter, mz);
			csc.zones++;
			if (mz.token)
				csc.maxTokens++;
			if (mz.token && zs.tokenCollected)
				csc.collectedTokens++;
			if (mz.keysNeeded > 0)
			{
				csc.locks++;
				if (zs.level <= ZoneStateLevel.VisibleAndLocked)
					csc.locksLeft++;
			}
			if (zs.level == ZoneStateLevel.Completed)
				csc.zonesCompleted++;
			if (zs.GetStarCount() >= 3)
				csc.zonesPerfected++;
		}
		return csc;
	}

	public void GetChapterStars(int chapter, out int stars, out int maxStars)
	{
		ChapterState cs = m_profile.GetChapterState(chapter);
		if (cs.dirtyStars)
		{
			cs.stars = m_profile.GetChapterStars(chapter);
			cs.maxStars = GetChapterCounters(chapter).zones * 3;
			cs.dirtyStars = false;
			m_profile.SetChapterState(cs);
		}
		stars = cs.stars;
		maxStars = cs.maxStars;
	}

	/// <summary>
	/// The chapter's time along its best route from the start through the needed tokens to the
	/// finish, summing the best times of its zones; 0 while no route is complete. recalculate
	/// ignores the cached value.
	/// </summary>
	public float CalculateOptimalPaths(int chapter, bool recalculate)
	{
		ChapterState cs = m_profile.GetChapterState(chapter);
		if (!cs.dirtyTime && !recalculate)
			return cs.chapterTime;
		ChapterData cd = GetChapterData(chapter);
		float time = 0;
		List<MapPath> paths = cd == null ? null : PathCalculator.CalculateOptimalPaths(this, chapter, cd, m_profile);
		if (paths != null && paths.Count > 0)
		{
			foreach (MapPath p in paths)
				time += p.pathLen;
			time += paths[paths.Count - 1].endLen;
		}
		cs.chapterTime = time;
		if (time > 0 && (cs.chapterBestTime <= 0 || time < cs.chapterBestTime))
			cs.chapterBestTime = time;
		cs.dirtyTime = false;
		m_profile.SetChapterState(cs);
		return time;
	}

	/// <summary>
	/// Unlocking every chapter is an in-app purchase.
	/// </summary>
	public void NotifyUnlockAllChapters()
	{
		BuyIAP(IAP_UNLOCK_ALL, false, (bool success) => {
			if (success)
			{
				SetPendingGameStateWithDefaultFade(GameState.ChapterSelection_Unlock);
				return;
			}
			PushPreviousGameState(_gameState);
			SetPendingGameStateWithDefaultFade(GameState.DialogIAPFailed);
		});
	}

	void UnlockAllChapters()
	{
		for (int i = 1; i <= m_gameData.GetChapterCount(); i++)
			if (!m_profile.IsChapterUnlocked(i))
				UnlockChapter(i);
		m_profile.SaveProfile();
	}

	/// <summary>
	/// Developer: every zone of the current chapter completed.
	/// </summary>
	public void UnlockChapterProgress()
	{
		foreach (MapZone mz in _chapterData.mapZones)
		{
			if (!mz.IsAccessible())
				continue;
			ZoneState zs = m_profile.GetZoneState(m_currentChapter, mz);
			zs.level = ZoneStateLevel.Completed;
			zs.tokenCollected = mz.token;
			m_profile.SetZoneState(zs);
		}
	}

	public void ResetChapterProgress()
	{
		m_profile.ClearChapterProgress(m_currentChapter);
		MarkStartZone(_chapterData);
	}

	/// <summary>
	/// Developer: every chapter unlocked and completed.
	/// </summary>
	public void UnlockGameProgress()
	{
		int chapter = m_currentChapter;
		ChapterData cd = _chapterData;
		for (int i = 1; i <= m_gameData.GetChapterCount(); i++)
		{
			UnlockChapter(i);
			SelectChapter(i, GetChapterData(i));
			UnlockChapterProgress();
		}
		if (cd != null)
			SelectChapter(chapter, cd);
	}

	public void ResetGameProgress()
	{
		m_profile.ClearGameProgress();
		UnlockChapter(1);
		if (_chapterData != null)
			MarkStartZone(_chapterData);
		m_profile.SetDirty();
	}

	/// <summary>
	/// The map pawn of the active character (the first runner while none is chosen), from its
	/// prefab under Resources.
	/// </summary>
	public Transform GetPlayerPawn()
	{
		PawnEntry pe = m_pawns.Find(p => p.id == m_profile.activeCharacter) ?? (m_pawns.Count > 0 ? m_pawns[0] : null);
		return pe == null ? null : Resources.Load(pe.prefabResource, typeof(Transform)) as Transform;
	}
}
