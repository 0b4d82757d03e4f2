using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Endless runs and the tournament, Google Play games (sign-in, achievements, leaderboards,
/// cloud save), Facebook and Everyplay.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	public enum EndlessType
	{
		None,
		Accelerating,
		TimeRace,
		AlwaysTurbo
	}

	public EndlessType endlessType = EndlessType.None;
	public float endlessDistanceBase;
	public float m_intermissionDuration = 4f;
	public bool hasNetworkProblems;
	public Profile m_pendingCloudProfile;
	public bool GPGSsignedIn;
	List<LeaderBoard> m_leaderBoards = new List<LeaderBoard>();
	Achievements m_achievements;
	float m_bestDistanceAtStart;

	public static bool canUseEveryplay
	{
		get { return Everyplay.IsSupported(); }
	}

	public bool isEndless
	{
		get { return endlessType != EndlessType.None; }
	}

	//-----------------------------------------------------------------------------
	// endless and tournament
	//-----------------------------------------------------------------------------

	public void NotifyShowEndless()
	{
		RefreshLeaderBoard();
		SetPendingGameStateWithDefaultFade(GameState.TournamentLeaderboards);
	}

	/// <summary>
	/// Developer: the tournament's generated chapter on the map.
	/// </summary>
	public void NotifyShowTournament()
	{
		ChapterData cd = ChapterGenerator.Generate(TournamentSeed());
		SelectChapter(cd.number, cd);
		SetPendingGameStateWithDefaultFade(GameState.ZoneSelection);
	}

	/// <summary>
	/// One tournament a week, so every player of the week runs the same generated chapter.
	/// </summary>
	static int TournamentSeed()
	{
		return JALTAVELUtility.GetTimeStamp() / TOURNAMENT_SECONDS;
	}

	const int TOURNAMENT_SECONDS = 7 * 24 * 3600;

	/// <summary>
	/// The profile's endless best, when it was run in this week's tournament.
	/// </summary>
	bool HasBestThisTournament()
	{
		return m_profile.endlessScore > 0 && m_profile.endlessTimeStamp >= TournamentSeed() * TOURNAMENT_SECONDS;
	}

	/// <summary>
	/// Starts an endless run from the start zone of the tournament's chapter.
	/// </summary>
	public void NotifyStartEndless()
	{
		ChapterData cd = ChapterGenerator.Generate(TournamentSeed());
		SelectChapter(cd.number, cd);
		m_currentMapZone = cd.mapZones.Find(z => z.type == MapZoneType.Start);
		endlessType = EndlessType.Accelerating;
		endlessDistanceBase = 0;
		LeaderBoardEntry best = GetLeaderBoard(0).GetUser();
		m_bestDistanceAtStart = best != null ? best.score : 0;
		StartCoroutine(StartEndlessZoneFunc());
	}

	IEnumerator StartEndlessZoneFunc()
	{
		yield return StartCoroutine(StartZoneFunc());
		Character ch = GetCharacter();
		m_session.m_endlessStartX = ch ? ch.transform.position.x : 0;
		m_session.m_endlessSpeedBase = 1;
		m_session.m_endlessSpeed = 1;
	}

	/// <summary>
	/// The distance run is the score; the speed rises with time up to a cap, and gems collected
	/// slow it a little.
	/// </summary>
	void UpdateEndless()
	{
		if (!isEndless)
			return;
		GameSession s = m_session;
		Character ch = GetCharacter();
		s.m_endlessTime += Time.deltaTime;
		if (ch)
			s.m_endlessDistance = Mathf.Max(s.m_endlessDistance, endlessDistanceBase + ch.transform.position.x - s.m_endlessStartX);
		if (endlessType == EndlessType.Accelerating)
		{
			s.m_endlessSpeedBase = Mathf.Min(m_gameData.endlessSpeedMaxTimeScale, 1f + m_gameData.endlessSpeedIncrease * s.m_endlessTime);
			s.m_endlessSpeed = Mathf.Max(1f, s.m_endlessSpeedBase - m_gameData.endlessSpeedCutByGemValue * s.m_crystalProfit);
			Time.timeScale = s.m_endlessSpeed;
		}
	}

	/// <summary>
	/// The end portal of an endless zone leads through the intermission to the next zone, keeping
	/// the distance run so far.
	/// </summary>
	IEnumerator EndlessIntermissionFunc()
	{
		Time.timeScale = 1f;
		endlessDistanceBase = m_session.m_endlessDistance;
		float time = m_session.m_endlessTime;
		int hitpoints = m_session.m_hitpoints;
		// the intermission screen counts the profit in as it is credited
		SetGameState(GameState.TournamentIntermission);
		CreditRunProfit();
		yield return new WaitForSeconds(m_intermissionDuration);
		if (_gameState != GameState.TournamentIntermission)
			yield break;
		List<MapZone> zones = _chapterData.mapZones.FindAll(z => z.IsAccessible() && z != m_currentMapZone);
		if (zones.Count > 0)
			m_currentMapZone = zones[Random.Range(0, zones.Count)];
		yield return StartCoroutine(StartZoneFunc());
		Character ch = GetCharacter();
		m_session.m_endlessStartX = ch ? ch.transform.position.x : 0;
		m_session.m_endlessDistance = endlessDistanceBase;
		m_session.m_endlessTime = time;
		m_session.m_hitpoints = hitpoints;
	}

	/// <summary>
	/// Death in endless: the score goes to the leaderboards and a revive is offered for crystals.
	/// </summary>
	void EndEndlessRun()
	{
		Time.timeScale = 1f;
		SubmitEndlessScore(m_session.m_endlessDistance);
		SetGameState(GameState.DialogTournamentDead);
	}

	void SubmitEndlessScore(float distance)
	{
		// a new best of this tournament is kept and posted
		if (!HasBestThisTournament() || distance > m_profile.endlessScore)
		{
			m_profile.endlessScore = distance;
			m_profile.endlessTimeStamp = JALTAVELUtility.GetTimeStamp();
			if (PlayerPrefs.GetInt("UseFacebook", 0) == 1)
				Facebook.postScore(Mathf.RoundToInt(distance));
		}
		LeaderBoard lb = GetLeaderBoard(0);
		LeaderBoardEntry user = lb.GetUser();
		if (user == null || distance > user.score)
			lb.AddScore(distance, lb.userId, "You");
		lb.Sort();
		if (GPGSsignedIn)
			PlayGameServices.submitScore(LeaderboardId(0), (long)(distance * 10));
	}

	void CreditRunProfit()
	{
		m_profile.crystals += m_session.m_crystalProfit;
		m_session.m_crystalProfit = 0;
		m_profile.SaveProfile();
	}

	public void FBConfirmEndlessRevive(bool yes)
	{
		int price = GetRevivePrice();
		if (yes && m_profile.crystals + m_session.m_crystalProfit >= price)
		{
			m_profile.crystals -= price;
			Resurrect();
			return;
		}
		// too few crystals: the run ends as without a revive, and Back from the dialog goes on from there
		FinishEndlessRun();
		if (yes)
		{
			PushPreviousGameState(pendingGameState);
			SetPendingGameStateWithDefaultFade(GameState.NotEnoughGems);
		}
	}

	/// <summary>
	/// After the last revive: the profit is credited; passing a friend's score offers a brag,
	/// beating every friend a win brag.
	/// </summary>
	void FinishEndlessRun()
	{
		CreditRunProfit();
		endlessType = EndlessType.None;
		float distance = m_session.m_endlessDistance;
		LeaderBoard lb = GetLeaderBoard(0);
		bool passed = lb.GetScoresInRange(m_bestDistanceAtStart, distance).Exists(e => e.friendId != lb.userId);
		LeaderBoardEntry top = lb.GetHighscore();
		if (Facebook.isLoggedIn && top != null && top.friendId == lb.userId && passed)
			SetPendingGameStateWithDefaultFade(GameState.DialogTournamentWin);
		else if (Facebook.isLoggedIn && passed)
			SetPendingGameStateWithDefaultFade(GameState.DialogTournamentPassingBrag);
		else
			SetPendingGameStateWithDefaultFade(GameState.TournamentDead);
	}

	public void FBConfirmTournamentWinBrag(bool yes)
	{
		if (yes)
			Facebook.post(Locale.GetInstance().GetText("ID_DIALOG_TOURNAMENT_WIN"));
		SetPendingGameStateWithDefaultFade(GameState.TournamentDead);
	}

	public void FBConfirmTournamentPassingBrag(bool yes)
	{
		if (yes)
		{
			Facebook.post(Locale.GetInstance().GetText("ID_DIALOG_TOURNAMENT_BRAG"));
			GiveGems(m_gameData.endlessBragBonus);
		}
		SetPendingGameStateWithDefaultFade(GameState.TournamentDead);
	}

	/// <summary>
	/// The tournament leaderboard: the player's best and the friends' scores from Facebook.
	/// </summary>
	public LeaderBoard GetLeaderBoard(int index)
	{
		while (m_leaderBoards.Count <= index)
		{
			LeaderBoard lb = new LeaderBoard();
			lb.chapter = index;
			lb.userId = "me";
			lb.endOfTournament = (TournamentSeed() + 1) * TOURNAMENT_SECONDS;
			lb.endOfTournamentDate = JALTAVELUtility.TimestampToDate(lb.endOfTournament);
			if (HasBestThisTournament())
				lb.AddScore(m_profile.endlessScore, lb.userId, "You");
			m_leaderBoards.Add(lb);
		}
		return m_leaderBoards[index];
	}

	void RefreshLeaderBoard()
	{
		LeaderBoard lb = GetLeaderBoard(0);
		if (!Facebook.isLoggedIn)
			return;
		// the player's row goes under the id in use
		LeaderBoardEntry user = lb.GetUser();
		lb.userId = Facebook.userId;
		if (user != null)
			user.friendId = lb.userId;
		foreach (Hashtable ht in Facebook.getScores())
		{
			LeaderBoardEntry e = LeaderBoardEntry.HashtableToEntry(ht);
			lb.AddScore(e.score, e.friendId, e.displayName);
		}
		lb.Sort();
		Notify(Notification.EndlessLeaderboardsUpdated);
	}

	public List<Friend> GetFriends()
	{
		List<Friend> friends = new List<Friend>();
		foreach (Hashtable ht in Facebook.friends)
			friends.Add(new Friend { id = ht["id"] as string, name = ht["name"] as string });
		return friends;
	}

	//-----------------------------------------------------------------------------
	// Facebook
	//-----------------------------------------------------------------------------

	public void FBLoginLogout()
	{
		if (Facebook.isLoggedIn)
		{
			Facebook.logout();
			PlayerPrefs.SetInt("UseFacebook", 0);
		}
		else
		{
			FBConfirmLogin(true);
		}
	}

	public void FBConfirmLogin(bool yes)
	{
		PlayerPrefs.SetInt("AskedFacebook", 1);
		if (!yes)
		{
			SetPendingGameStateWithDefaultFade(GameState.TournamentLeaderboards);
			return;
		}
		Facebook.login((bool ok) => {
			PlayerPrefs.SetInt("UseFacebook", ok ? 1 : 0);
			if (ok)
			{
				RefreshLeaderBoard();
				Notify(Notification.EndlessFriendsUpdated);
			}
			SetPendingGameStateWithDefaultFade(GameState.TournamentLeaderboards);
		});
	}

	public void NotifyWantInviteFriends()
	{
		SetPendingGameStateWithDefaultFade(Facebook.isLoggedIn ? GameState.TournamentInvite : GameState.DialogFacebook);
	}

	public void NotifyDoInviteFriends(List<string> friendIds)
	{
		Facebook.invite(friendIds);
		SetPendingGameStateWithDefaultFade(GameState.TournamentLeaderboards);
	}

	//-----------------------------------------------------------------------------
	// Google Play games
	//-----------------------------------------------------------------------------

	void InitGameServices()
	{
		m_achievements = Resources.Load("Achievements") as Achievements;
		PlayGameServices.authenticationEvent += OnGameServiceAuthenticated;
	}

	void OnDestroy()
	{
		PlayGameServices.authenticationEvent -= OnGameServiceAuthenticated;
	}

	void OnGameServiceAuthenticated(bool signedIn)
	{
		GPGSsignedIn = signedIn;
		Notify(signedIn ? Notification.GameServiceSignedIn : Notification.GameServiceSignedOut);
		if (!signedIn)
			return;
		// the cloud save is offered for import where reloading is allowed; only then is this
		// profile written to the cloud, from now on
		if (Profile.allowProfileReloading && !Profile.allowWriteToCloud && Profile.GetLatestCloudProfile() != null)
			NotifyImportFromCloud();
		Profile.allowWriteToCloud = true;
		PlayerPrefs.SetInt("allowWriteToCloud", 1);
		// achievements earned while signed out are reported now
		foreach (KeyValuePair<Achievement, bool> a in m_profile.GetAchievements())
			if (a.Value)
				PlayGameServices.unlockAchievement(m_achievements.EnumToGooglePlayId(a.Key, BuildConfig.bundleIdentifierBase));
	}

	/// <summary>
	/// Signs in when signed out; when signed in, signs out.
	/// </summary>
	public void NotifyOpenGameService()
	{
		if (GPGSsignedIn)
		{
			PlayGameServices.signOut();
			OnGameServiceAuthenticated(false);
		}
		else
		{
			PlayGameServices.authenticate();
		}
	}

	public void NotifyShowAchievements()
	{
		if (GPGSsignedIn)
			PlayGameServices.showAchievements();
		else
			PlayGameServices.authenticate();
	}

	public void NotifyShowLeaderboard(int chapter)
	{
		if (GPGSsignedIn)
			PlayGameServices.showLeaderboard(LeaderboardId(chapter));
		else
			PlayGameServices.authenticate();
	}

	string LeaderboardId(int chapter)
	{
		return m_achievements.LeaderboardIndexToGooglePlayId(chapter, BuildConfig.bundleIdentifierBase);
	}

	/// <summary>
	/// Grants each achievement whose stat has reached its amount, once.
	/// </summary>
	void CheckAchievements()
	{
		if (m_achievements == null)
			return;
		foreach (Achievements.AchievementCondition c in m_achievements.m_achievementConditions)
			if (!m_profile.HasAchievement(c.grantedAchievement) && m_profile.GetStat(c.stat) >= c.amountNeeded)
				GrantAchievement(c.grantedAchievement);
	}

	void GrantAchievement(Achievement a)
	{
		m_profile.SetAchievement(a);
		Debug.Log("Achievement granted: " + a);
		if (GPGSsignedIn)
			PlayGameServices.unlockAchievement(m_achievements.EnumToGooglePlayId(a, BuildConfig.bundleIdentifierBase));
	}

	public void NotifyGrantAllAchievements()
	{
		foreach (Achievements.AchievementMapping m in m_achievements.m_mapping)
			if (!m_profile.HasAchievement(m.achievement))
				GrantAchievement(m.achievement);
	}

	/// <summary>
	/// Offers the profile saved in the cloud in place of this one.
	/// </summary>
	public void NotifyImportFromCloud()
	{
		PushPreviousGameState(_gameState);
		if (!GPGSsignedIn)
		{
			SetPendingGameStateWithDefaultFade(GameState.DialogCloudImportNotAvailable);
			return;
		}
		m_pendingCloudProfile = Profile.GetLatestCloudProfile();
		SetPendingGameStateWithDefaultFade(m_pendingCloudProfile == null ? GameState.DialogCloudImportNoCloudFiles : GameState.DialogCloudImport);
	}

	public void ConfirmCloudImport(bool yes)
	{
		if (yes && m_pendingCloudProfile != null)
		{
			m_profile = m_pendingCloudProfile;
			m_profile.SaveProfile();
		}
		m_pendingCloudProfile = null;
		SetPendingGameStateWithDefaultFade(PopPreviousGameState());
	}

	//-----------------------------------------------------------------------------
	// Everyplay
	//-----------------------------------------------------------------------------

	/// <summary>
	/// Saves what was recorded of the run, if anything was.
	/// </summary>
	public void EveryplaySaveReplay()
	{
		Everyplay.StopRecording();
		if (Everyplay.recordedLength > 0)
			Everyplay.SaveReplay();
	}

	public void EveryplayShow()
	{
		Everyplay.Show();
	}
}
