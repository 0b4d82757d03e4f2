using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Playing a zone: starting it, the run with its collectibles, damage and crystal boost,
/// pause, death and resurrect, and the zone complete.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	public float m_pendingDeadDuration = 1.5f;
	public float m_startingDuration = 1f;
	public float shieldLostAnimationModifier = 0.5f;

	protected int m_currentChapter = 1;
	protected MapZone m_currentMapZone;
	public ChapterData _chapterData;
	protected LevelData m_levelData;
	protected Character m_character;
	protected LevelGenerator m_levelGenerator = new LevelGenerator();
	protected Checkpoint m_activeCheckpoint;
	public List<Crystal> cachedCrystals = new List<Crystal>();
	public List<SwingTarget> cachedSwingTargets = new List<SwingTarget>();

	public HitpointTarget lastHitpointTarget = HitpointTarget.Default;
	public float lastTimeTookDamage = -1000f;
	public float lastTimeBoostStarted = -1000f;

	public int currentChapter
	{
		get { return m_currentChapter; }
	}

	public MapZone currentMapZone
	{
		get { return m_currentMapZone; }
		set { m_currentMapZone = value; }
	}

	public MapZone GetCurrentMapZone()
	{
		return m_currentMapZone;
	}

	public ChapterData GetChapterData(int chapter)
	{
		return m_gameData.GetChapterData(chapter);
	}

	/// <summary>
	/// The chapter scene's level data; the scene holds one LevelData with the zones' blocks.
	/// </summary>
	public LevelData GetLevelData()
	{
		if (m_levelData == null)
			m_levelData = FindObjectOfType<LevelData>();
		return m_levelData;
	}

	/// <summary>
	/// The runner of the chapter scene, tagged "Player".
	/// </summary>
	public Character GetCharacter()
	{
		if (m_character == null)
			m_character = Character.player;
		return m_character;
	}

	public float timeSinceLastTookDamage
	{
		get { return Time.time - lastTimeTookDamage; }
	}

	public bool isCrystalBoostActive
	{
		get { return m_session.m_crystalBoostActive; }
	}

	public float crystalBoostMeter
	{
		get { return m_session.m_crystalBoostMeter; }
	}

	public int crystalBoostMultiplier
	{
		get { return m_session.m_crystalBoostActive && m_session.m_currentBoostLevel != null ? m_session.m_currentBoostLevel.level : 1; }
	}

	/// <summary>
	/// How much of the boost's time window is left since the last crystal, 1 just after one.
	/// </summary>
	public float GetCrystalBoostAlpha()
	{
		return Mathf.Clamp01(1f - (Time.time - m_session.m_lastTimeCollectedCrystal) / m_session.m_crystalBoostDuration);
	}

	//-----------------------------------------------------------------------------
	// starting a zone
	//-----------------------------------------------------------------------------

	public void NotifyConfirmPrestart()
	{
		// the map state pushed when the prestart opened is done with
		if (_gameState == GameState.Prestart)
			PopPreviousGameState();
		StartCoroutine(StartZoneFunc());
	}

	public void NotifyReplay()
	{
		NotifyConfirmPrestart();
	}

	public void NotifyRestartZone()
	{
		Time.timeScale = 1f;
		NotifyConfirmPrestart();
	}

	IEnumerator StartZoneFunc()
	{
		SetPendingGameStateWithDefaultFade(GameState.Loading);
		while (_gameState != GameState.Loading)
			yield return null;

		if (GetLevelData() == null)
		{
			Application.LoadLevel(_chapterData.sceneName);
			yield return null;
		}
		LevelData ld = GetLevelData();
		if (ld == null)
		{
			Debug.LogError("No level data for chapter " + m_currentChapter);
			SetPendingGameStateWithDefaultFade(GameState.ZoneSelection);
			yield break;
		}

		MapZone mz = m_currentMapZone;
		string zoneId = string.IsNullOrEmpty(mz.zoneId) ? ld.m_defaultZone : mz.zoneId;
		m_levelGenerator.CleanUp();
		m_levelGenerator.Generate(mz, ld.GetZoneById(zoneId), mz.seed);
		if (m_levelGenerator.vistaContainer)
			m_levelGenerator.vistaContainer.SetActive(true);
		yield return null;

		// the blocks cached their crystals and swing targets; those a filter removed are left out
		cachedCrystals.Clear();
		cachedSwingTargets.Clear();
		foreach (LevelBlock lb in m_levelGenerator.levelBlocks)
		{
			cachedCrystals.AddRange(lb.cachedCrystals.FindAll(c => c));
			cachedSwingTargets.AddRange(lb.cachedSwingTargets.FindAll(t => t));
		}
		if (mz.parTimeCached <= 0)
			mz.parTimeCached = mz.parTimeOverride > 0 ? mz.parTimeOverride
				: LevelGenerator.GetParTimeEstimate(mz, m_gameData, m_levelGenerator.levelBlocks.ConvertAll(b => b.transform));

		BeginSession();
		SetNormalGravity(false);
		m_activeCheckpoint = m_levelGenerator.checkPoints.Count > 0 ? m_levelGenerator.checkPoints[0] : null;
		SpawnCharacter();
		PlayZoneSoundtrack(false);
		if (canUseEveryplay)
			Everyplay.StartRecording();

		SetGameState(GameState.Starting);
		fadeDir = 1;
		yield return new WaitForSeconds(m_startingDuration);
		if (_gameState == GameState.Starting)
			SetGameState(GameState.Running);
	}

	void BeginSession()
	{
		m_session = new GameSession();
		m_session.m_maxCrystals = cachedCrystals.Count;
		m_session.crystalsBalanceAtStart = m_profile.crystals;
		ZoneState zs = m_profile.GetZoneState(m_currentChapter, m_currentMapZone);
		m_session.m_starflagsAtStart = zs.starflags;
		m_session.m_timeRecordAtStart = zs.time;
		m_session.m_gameTimeStartedAt = Time.time;
		// each run spends a charge of the gem magnet and one of the quick boost
		if (m_profile.magnetBattery > 0)
		{
			m_profile.magnetBattery--;
			m_session.gemMagnetActive = true;
			Notify(Notification.GemMagnetActivated);
		}
		else if (m_profile.GetCrystalMagnetLevel() > 0)
		{
			Notify(Notification.GemMagnetDepleted);
		}
		int quickBoosts = m_profile.kvpInt(Shop.ITEM_QUICK_BOOST_RECHARGE);
		m_session.quickBoostActive = quickBoosts > 0;
		if (m_session.quickBoostActive)
		{
			m_profile.kvpInt(Shop.ITEM_QUICK_BOOST_RECHARGE, quickBoosts - 1);
			Notify(Notification.QuickBoostActivated);
		}
		else if (m_profile.GetItemLevel(Shop.ITEM_QUICK_BOOST) > 0)
		{
			Notify(Notification.QuickBoostDepleted);
		}
		m_session.m_hitpoints = 3;
		lastHitpointTarget = HitpointTarget.Default;
		lastTimeTookDamage = -1000f;
	}

	/// <summary>
	/// Puts the runner at the active checkpoint (the level's start when none) and the camera on it.
	/// </summary>
	void SpawnCharacter()
	{
		Character ch = GetCharacter();
		if (ch == null)
		{
			Debug.LogError("No character tagged Player in the chapter scene");
			return;
		}
		ch.gameObject.SetActive(true);
		Vector3 pos = m_activeCheckpoint ? m_activeCheckpoint.transform.position
			: (m_levelGenerator.levelBlocks.Count > 0 ? m_levelGenerator.levelBlocks[0].transform.position : Vector3.zero);
		ch.Teleport(pos, Quaternion.identity, Vector3.zero);
		ch.MakeAlive();

		if (_followingCamera == null && GetLevelData().m_cameraPrefab != null)
		{
			Transform cam = Instantiate(GetLevelData().m_cameraPrefab) as Transform;
			_followingCamera = cam.GetComponent<FollowingCamera>();
		}
		if (_followingCamera != null)
		{
			_followingCamera.SetTarget(ch.transform);
			if (m_activeCheckpoint && m_activeCheckpoint.m_startCameraArea)
				_followingCamera.cameraArea = m_activeCheckpoint.m_startCameraArea;
			_followingCamera.Restart();
		}
	}

	public void ActivateCheckpoint(Checkpoint cp)
	{
		if (m_activeCheckpoint == null || cp.id > m_activeCheckpoint.id)
			m_activeCheckpoint = cp;
	}

	void UpdateInGame()
	{
		if (_gameState != GameState.Running)
			return;

		m_session.m_gameTime = Time.time - m_session.m_gameTimeStartedAt;

		// the crystal counter ticks towards the profit
		if (m_session.m_crystalInterpolatedProfit < m_session.m_crystalProfit)
			m_session.m_crystalInterpolatedProfit = Mathf.Min(m_session.m_crystalProfit, m_session.m_crystalInterpolatedProfit + Mathf.Max(1, (m_session.m_crystalProfit - m_session.m_crystalInterpolatedProfit) / 4));

		UpdateCrystalBoost();
		UpdateEndless();
	}

	//-----------------------------------------------------------------------------
	// crystal boost
	//-----------------------------------------------------------------------------

	void UpdateCrystalBoost()
	{
		GameSession s = m_session;
		if (!s.m_crystalBoostActive)
		{
			if (s.m_crystalBoostMeter >= m_gameData.m_crystalBoostStartThreshold)
				StartCrystalBoost();
			return;
		}
		if (Time.time - s.m_lastTimeCollectedCrystal < s.m_crystalBoostDuration)
			return;

		// the window ran out: a boost keeper saves the stride once per charge
		if (m_profile.crystalBoostSaviour > 0)
		{
			m_profile.crystalBoostSaviour--;
			s.m_lastTimeCollectedCrystal = Time.time;
			Notify(Notification.BoostSaviourUsed);
			return;
		}
		EndCrystalBoost();
	}

	void StartCrystalBoost()
	{
		GameSession s = m_session;
		s.m_crystalBoostActive = true;
		s.m_timeCrystalBoostActivated = Time.time;
		s.m_lastTimeCollectedCrystal = Time.time;
		s.m_crystalBoostComboCount = 0;
		s.m_crystalStrideProfit = 0;
		s.m_crystalStrideValue = 0;
		s.m_currentBoostLevel = m_gameData.m_boostLevels.Count > 0 ? m_gameData.m_boostLevels[0] : null;
		s.m_boostActivationCount++;
		if (s.m_firstBoostedBlock < 0)
			s.m_firstBoostedBlock = CurrentBlockIndex();
		lastTimeBoostStarted = Time.time;
		Notify(Notification.BoostStarted);
		PlayZoneSoundtrack(true);
	}

	/// <summary>
	/// The boost ends: a fumble when its window ran out, a perfect stride at the goal.
	/// </summary>
	void EndCrystalBoost(bool atGoal = false)
	{
		GameSession s = m_session;
		s.m_crystalBoostActive = false;
		s.m_crystalBoostMeter = 0;
		Character ch = GetCharacter();
		NotifyCrystalStrideEnded(s.m_crystalStrideValue, s.m_crystalStrideProfit, ch ? ch.transform.position : Vector3.zero, atGoal);
		if (atGoal)
			return;
		s.m_boostLostDuringZone = true;
		if (ch)
			ch.NotifyCrystalBoostEnded();
		Notify(Notification.BoostFailed);
		PlayZoneSoundtrack(false);
	}

	int CurrentBlockIndex()
	{
		Character ch = GetCharacter();
		List<LevelBlock> blocks = m_levelGenerator.levelBlocks;
		for (int i = blocks.Count - 1; i >= 0; --i)
			if (ch && blocks[i] && blocks[i].transform.position.x <= ch.transform.position.x)
				return i;
		return 0;
	}

	//-----------------------------------------------------------------------------
	// collectibles
	//-----------------------------------------------------------------------------

	public void NotifyCollectibleCollected(Collectible c)
	{
		if (!c.gameObject.activeSelf)
			return;
		GameSession s = m_session;

		if (c is Crystal)
		{
			Crystal crystal = (Crystal)c;
			int profit = crystal.m_value * crystalBoostMultiplier;
			s.m_crystalsCollected++;
			s.m_crystalProfit += profit;
			s.m_lastTimeCollectedCrystal = Time.time;
			if (s.m_crystalBoostActive)
			{
				s.m_crystalBoostComboCount++;
				s.m_crystalStrideValue += crystal.m_value;
				s.m_crystalStrideProfit += profit;
				UpgradeBoostLevel();
			}
			else
			{
				s.m_crystalBoostMeter += crystal.m_value * m_gameData.m_crystalBoostMeterMultiplierCrystal;
			}
			if (crystal.m_type == Crystal.Type.Diamond)
			{
				IncreaseStat(Stat.COLLECT_DIAMOND);
				Notify(Notification.DiamondCollected);
			}
			else
			{
				IncreaseStat(Stat.COLLECT_GEM);
			}
		}
		else if (c is KeyCollectible)
		{
			m_profile.keys++;
			IncreaseStat(Stat.COLLECT_KEY);
			Notify(Notification.KeyCollected);
		}
		else if (c is TokenCollectible)
		{
			s.m_tokenCollected = true;
			Notify(Notification.TokenCollected);
		}

		if (c.m_sound != null)
			PlayUISound(c.m_sound);
		c.HandlePickupEffect();
		c.gameObject.SetActive(false);
	}

	void UpgradeBoostLevel()
	{
		GameSession s = m_session;
		List<GameData.BoostLevel> levels = m_gameData.m_boostLevels;
		int next = levels.IndexOf(s.m_currentBoostLevel) + 1;
		if (next <= 0 || next >= levels.Count)
			return;
		// the multiplier item at level n lets the boost climb to level n + 1
		if (levels[next].level > m_profile.GetCrystalBoostMultiplier() + 1)
			return;
		// the quick boost climbs at the lower thresholds
		if (s.m_crystalBoostComboCount >= (s.quickBoostActive ? levels[next].thresholdLow : levels[next].threshold))
		{
			s.m_currentBoostLevel = levels[next];
			Notify(Notification.MultiplierIncreased);
		}
	}

	//-----------------------------------------------------------------------------
	// events from the run
	//-----------------------------------------------------------------------------

	AudioSource m_voiceSource;

	/// <summary>
	/// Events from the level: the runner's happy or danger voice, played with the chance given as
	/// the parameter, or a notification named by the event (the tutorial finger's).
	/// </summary>
	public void NotifyEvent(string eventName, object param = null, Transform sender = null)
	{
		Character ch = GetCharacter();
		if (eventName == "PlayCharacterHappy" || eventName == "PlayCharacterDanger")
		{
			float chance = param is float ? (float)param : 1f;
			if (ch && Random.value < chance)
				PlayOneShot(eventName == "PlayCharacterHappy" ? ch.m_soundHappy : ch.m_soundDanger, ref m_voiceSource, "CharacterVoice", ch.transform);
			return;
		}
		Notification n;
		if (System.Enum.TryParse(eventName, out n))
			Notify(n);
		else
			Debug.LogWarning("Unknown event " + eventName + " from " + sender);
	}

	public void NotifyJump()
	{
		IncreaseStat(Stat.JUMP);
		PlayUISound(IngameSound(a => a.m_soundJump));
	}

	public void NotifyLanding()
	{
		PlayUISound(IngameSound(a => a.m_soundLanding));
	}

	public void NotifySwingStarted()
	{
		IncreaseStat(Stat.SWING);
		PlayUISound(IngameSound(a => a.m_soundGSwing));
	}

	public void NotifySwingEnded()
	{
	}

	public void NotifyBoostPlatformUsed()
	{
		Notify(Notification.BoostPlatformUsed);
		PlayUISound(IngameSound(a => a.m_soundBoostTurbo));
	}

	public void NotifyBoostPlatformFailed()
	{
		Notify(Notification.BoostPlatformFailed);
		PlayUISound(IngameSound(a => a.m_soundBoostTurboFailed));
	}

	public void NotifyTeleportingStarted(Portal portal)
	{
		PlayUISound(portal.m_soundOverride ? portal.m_soundOverride : IngameSound(a => a.m_soundTeleportEnter));
	}

	/// <summary>
	/// Inside the portal: its event reaches the game, a voice with the portal's chance.
	/// </summary>
	public void NotifyTeleportedEntered(Portal portal)
	{
		if (!string.IsNullOrEmpty(portal.m_eventToGameManager))
			NotifyEvent(portal.m_eventToGameManager, portal.m_CharacterVOPropability, portal.transform);
	}

	public void NotifyTeleportedExited(Portal portal)
	{
		PlayUISound(IngameSound(a => a.m_soundTeleportExit));
	}

	/// <summary>
	/// A scene animation started; a drill coming out is heard.
	/// </summary>
	public void NotifyPlayAnimation(string anim)
	{
		if (anim.ToLower().Contains("drill"))
			PlayUISound(IngameSound(a => a.m_soundDrillAppear));
	}

	/// <summary>
	/// A reverse-gravity trigger flips gravity while the game runs, the ways it allows; the runner
	/// acts on a true answer, and may cheer or fear with the trigger's chances.
	/// </summary>
	public bool NotifyReverseGravityTriggered(ReverseGravityTrigger trigger)
	{
		if (_gameState != GameState.Running || !(m_reverseGravity ? trigger.m_reverseToNormal : trigger.m_normalToReverse))
			return false;
		NotifyToggleGravity(true);
		float voice = Random.value;
		if (voice < trigger.m_characterVOPropabilityHappy)
			NotifyEvent("PlayCharacterHappy");
		else if (voice < trigger.m_characterVOPropabilityHappy + trigger.m_characterVOPropabilityDanger)
			NotifyEvent("PlayCharacterDanger");
		return true;
	}

	bool m_reverseGravity;

	public void SetNormalGravity(bool ingame)
	{
		m_reverseGravity = false;
		Physics.gravity = m_gameData.m_normalGravity;
		if (ingame)
			PlayUISound(IngameSound(a => a.m_soundGravityNormal));
	}

	public void SetReverseGravity(bool ingame)
	{
		m_reverseGravity = true;
		Physics.gravity = -m_gameData.m_normalGravity;
		if (ingame)
			PlayUISound(IngameSound(a => a.m_soundGravityReverse));
	}

	public void NotifyToggleGravity(bool ingame)
	{
		if (m_reverseGravity)
			SetNormalGravity(ingame);
		else
			SetReverseGravity(ingame);
		Character ch = GetCharacter();
		if (ch)
			ch.SetPoseAccordingToGravity();
	}

	public void NotifyCharacterInHazard(Character ch, Hazard hazard)
	{
		if (ch == null || _gameState != GameState.Running)
			return;
		if ((int)hazard.m_damageType < m_session.m_touchedHazard.Length)
			m_session.m_touchedHazard[(int)hazard.m_damageType] = true;
		ch.GiveDamage(hazard);
	}

	public void NotifyDamageTaken(HitpointTarget target)
	{
		lastHitpointTarget = target;
		lastTimeTookDamage = Time.time;
		m_session.m_damageTaken = true;
		if (target == HitpointTarget.Shield)
			PlayUISound(IngameSound(a => a.m_soundDamageShields));
	}

	public void NotifyShieldsDepleted()
	{
		Notify(Notification.ShieldDepleted);
	}

	//-----------------------------------------------------------------------------
	// pause, death, resurrect
	//-----------------------------------------------------------------------------

	public void NotifyPause()
	{
		if (_gameState != GameState.Running)
			return;
		Time.timeScale = 0f;
		SetGameState(GameState.Paused);
	}

	public void NotifyUnpause()
	{
		if (_gameState != GameState.Paused)
			return;
		Time.timeScale = 1f;
		SetGameState(GameState.Running);
	}

	/// <summary>
	/// Leaves the zone from the pause menu, back to the map.
	/// </summary>
	public void NotifyMenuExitZone()
	{
		Time.timeScale = 1f;
		m_levelGenerator.CleanUp();
		Everyplay.StopRecording();
		if (isEndless)
		{
			// leaving ends the run: it is scored, and the tournament screen follows
			SubmitEndlessScore(m_session.m_endlessDistance);
			FinishEndlessRun();
			PlaySoundtrack(menuSystem.m_menuMusic);
			return;
		}
		SetPendingGameStateWithDefaultFade(GameState.ZoneSelection);
	}

	public void NotifyCharacterDied(Character ch)
	{
		ch.NotifyCharacterDied();
		PlayUISound(ch.m_soundDeath);
		StartCoroutine(DeathFunc());
	}

	IEnumerator DeathFunc()
	{
		SetGameState(GameState.PendingDead);
		Everyplay.StopRecording();
		PlaySoundtrack(GetLevelData() ? GetLevelData().m_soundtrackLose : null);
		yield return new WaitForSeconds(m_pendingDeadDuration);
		if (_gameState != GameState.PendingDead)
			yield break;
		if (isEndless)
			EndEndlessRun();
		else
			SetGameState(GameState.Dead);
	}

	/// <summary>
	/// The price in crystals of bringing the runner back in endless mode; each revive costs more.
	/// </summary>
	public int GetRevivePrice()
	{
		return m_gameData.revivePriceBase + m_gameData.revivePriceIncrease * m_session.m_revivesUsed;
	}

	/// <summary>
	/// Spends a resurrect and puts the runner back at the last checkpoint.
	/// </summary>
	public void NotifyResurrect()
	{
		if (_gameState != GameState.Dead)
			return;
		if (m_profile.resurrects <= 0)
		{
			PushPreviousGameState(GameState.Dead);
			SetPendingGameStateWithDefaultFade(GameState.NotEnoughResurrects);
			return;
		}
		m_profile.resurrects--;
		Resurrect();
	}

	void Resurrect()
	{
		m_session.m_revivesUsed++;
		SpawnCharacter();
		if (GetCharacter())
			GetCharacter().RechargeHitpoints();
		if (ingameAssets && ingameAssets.m_resurrectEffect && GetCharacter())
			Instantiate(ingameAssets.m_resurrectEffect, GetCharacter().transform.position, Quaternion.identity);
		SetGameState(GameState.Running);
		menuSystem.StartResurrectCounter();
		PlayZoneSoundtrack(false);
	}

	//-----------------------------------------------------------------------------
	// zone complete
	//-----------------------------------------------------------------------------

	public void NotifyEndPortalReached(float delay)
	{
		if (_gameState != GameState.Running)
			return;
		m_session.m_goalReached = true;
		if (isEndless)
			StartCoroutine(EndlessIntermissionFunc());
		else
			StartCoroutine(ZoneCompleteFunc(delay));
	}

	public void CheatCompleteZone()
	{
		if (_gameState == GameState.Running)
			NotifyEndPortalReached(0f);
	}

	IEnumerator ZoneCompleteFunc(float delay)
	{
		SetGameState(GameState.PendingZoneComplete);
		Everyplay.StopRecording();
		PlaySoundtrack(GetLevelData() ? GetLevelData().m_soundtrackWin : null);
		if (m_session.m_crystalBoostActive)
			EndCrystalBoost(true);
		// the profile gets what the zone-complete screen counts: the run's profit and 100 a new star
		int bonus = 0;
		foreach (Objective ob in m_currentMapZone.objectives)
			if ((m_session.m_starflagsAtStart & MapZone.ObjectiveFlag(ob)) == 0 && ObjectiveCompleted(ob))
				bonus += 100;
		m_profile.crystals += m_session.m_crystalProfit + bonus;
		SaveZoneResult();
		yield return new WaitForSeconds(delay);
		SetGameState(GameState.ZoneComplete);
	}

	/// <summary>
	/// Objectives met become stars in the zone's state; the best time is kept; the zone counts as
	/// completed and its neighbours open.
	/// </summary>
	void SaveZoneResult()
	{
		MapZone mz = m_currentMapZone;
		ZoneState zs = m_profile.GetZoneState(m_currentChapter, mz);
		int starsBefore = zs.GetStarCount();
		foreach (Objective ob in mz.objectives)
			if (ObjectiveCompleted(ob))
				zs.starflags |= MapZone.ObjectiveFlag(ob);
		if (zs.time <= 0 || m_session.m_gameTime < zs.time)
			zs.time = m_session.m_gameTime;
		if (m_session.m_tokenCollected || (mz.token && zs.tokenCollected))
			zs.tokenCollected = true;
		bool firstCompletion = zs.level != ZoneStateLevel.Completed;
		zs.level = ZoneStateLevel.Completed;
		m_profile.SetZoneState(zs);

		IncreaseStat(Stat.FINISH_ZONE);
		int stars = zs.GetStarCount();
		if (stars >= 2 && starsBefore < 2)
			IncreaseStat(Stat.GET_STARS_2);
		if (stars >= 3 && starsBefore < 3)
			IncreaseStat(Stat.GET_STARS_3);
		if (ObjectiveCompleted(Objective.UnderParTime))
			IncreaseStat(Stat.UNDER_PAR_TIME);

		if (firstCompletion)
			OpenNeighbours(mz);
		if (mz.type == MapZoneType.Finish)
		{
			CompleteChapter();
			// the chapter's time along its best route, in milliseconds, on its board
			if (GPGSsignedIn)
				PlayGameServices.submitScore(LeaderboardId(m_currentChapter), (long)(CalculateOptimalPaths(m_currentChapter, true) * 1000));
		}

		ChapterState cs = m_profile.GetChapterState(m_currentChapter);
		cs.SetDirty();
		m_profile.SetChapterState(cs);
		m_profile.SaveProfile();
	}

	/// <summary>
	/// The zone-complete screen has counted its gems; the win music gives way to the menu's.
	/// </summary>
	public void NotifyLevelCompleteScreenEnded()
	{
		PlaySoundtrack(menuSystem.m_menuMusic);
	}

	/// <summary>
	/// Continue from the zone-complete screen: back to the map, with the chapter-complete
	/// sequence when the finish was reached.
	/// </summary>
	public void NotifyZoneCompleteAccepted()
	{
		m_levelGenerator.CleanUp();
		menuSystem.MaybeShowInterstitials(false);
		SetPendingGameStateWithDefaultFade(shouldShowChapterComplete ? GameState.ZoneSelection_ChapterComplete : GameState.ZoneSelection);
	}

	//-----------------------------------------------------------------------------
	// objectives
	//-----------------------------------------------------------------------------

	static DamageType? HazardOf(Objective ob)
	{
		switch (ob)
		{
		case Objective.DoNotTouchOil: return DamageType.Oil;
		case Objective.DoNotTouchAcid: return DamageType.Acid;
		case Objective.DoNotTouchDrill: return DamageType.Drill;
		case Objective.DoNotTouchGas: return DamageType.Gas;
		case Objective.DoNotTouchDroid: return DamageType.Droid;
		case Objective.DoNotTouchSawblade: return DamageType.Sawblade;
		}
		return null;
	}

	/// <summary>
	/// Whether the run so far still allows the objective; the goal and gem objectives stay
	/// possible until the end.
	/// </summary>
	public bool ObjectivePossible(Objective ob)
	{
		DamageType? hazard = HazardOf(ob);
		if (hazard.HasValue)
			return !m_session.m_touchedHazard[(int)hazard.Value];
		switch (ob)
		{
		case Objective.TakeNoDamage: return !m_session.m_damageTaken;
		case Objective.DoNotFumble: return !m_session.m_boostLostDuringZone;
		case Objective.UnderParTime: return m_session.m_gameTime <= m_currentMapZone.parTimeCached;
		}
		return true;
	}

	public bool ObjectiveCompleted(Objective ob)
	{
		GameSession s = m_session;
		float gems = s.m_maxCrystals > 0 ? (float)s.m_crystalsCollected / s.m_maxCrystals : 1f;
		switch (ob)
		{
		case Objective.ReachGoal: return s.m_goalReached;
		case Objective.CollectAllGems: return s.m_goalReached && gems >= 1f;
		case Objective.CollectGems_95: return s.m_goalReached && gems >= 0.95f;
		case Objective.CollectGems_90: return s.m_goalReached && gems >= 0.9f;
		}
		return s.m_goalReached && ObjectivePossible(ob);
	}

	public string GetObjectiveText(Objective ob, MapZone mz)
	{
		if (ob == Objective.UnderParTime)
			return Locale.GetInstance().GetText("ID_OBJECTIVE_" + ob.ToString().ToUpper(), JALTAVELUtility.FormatTime1(mz.parTimeCached));
		return Locale.GetInstance().GetText("ID_OBJECTIVE_" + ob.ToString().ToUpper());
	}

	/// <summary>
	/// The value shown beside an objective on the zone-complete screen: a count or a time, or for
	/// the pass/fail objectives nothing but the check mark.
	/// </summary>
	public string GetObjectiveValueText(Objective ob, out bool isCheckType, out bool hasBeenChecked)
	{
		isCheckType = false;
		hasBeenChecked = ObjectiveCompleted(ob);
		switch (ob)
		{
		case Objective.CollectAllGems:
		case Objective.CollectGems_95:
		case Objective.CollectGems_90:
			return m_session.m_crystalsCollected + "/" + m_session.m_maxCrystals;
		case Objective.UnderParTime:
			return JALTAVELUtility.FormatTime1(m_session.m_gameTime);
		}
		isCheckType = true;
		return string.Empty;
	}

	public void IncreaseStat(Stat stat)
	{
		m_profile.IncreaseStat(stat, 1);
		CheckAchievements();
	}
}
