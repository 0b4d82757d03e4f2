/*
 * Runs the chapter picker, four settings toggles and the hex map for picking zones, all inside the
 * menu's shared state. Chapter buttons are fetched once and a drag on the scroll pane starts a
 * single coroutine. That coroutine works out which chapter has come to rest, fades that chapter's
 * stats out, loads them while hidden and fades them back in. The map is rebuilt from the chapter
 * data and the saved zone states: one hex per zone, with decorations, the background and the pawn.
 * It then plays the unlock animations and aims the camera through WorldToMapCamera, which keeps
 * the view within the map limits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuSystem : JALTAVELMonoBehaviour
{
    // ---------------------------------------------------------------------
    // Chapter selection
    // ---------------------------------------------------------------------

    void EnsureChapterSelectionUI()
    {
        // A non-null selector means the lookups and the button list below are already done, so
        // each later call returns here.
        if (m_uiChapterSelector != null)
            return;

        // Just in case
        EnsureUI();

        // Find elements
        m_uiChapterSelector = m_uiInstance.GetUIObject("Panel ChapterSelection");

		m_uiChapterSelectorScrollPane = m_uiInstance.GetUIObject( "DraggablePanel ChapterSelector" ).GetComponent<UIDraggablePanel>();

        m_uiChapterSelectorButtonUnlockAll = m_uiInstance.GetUIObject("Button UnlockAll");

		// Drag start and drag end both reach ChapterSelection_OnDragChanged, which runs the stats
		// fade coroutine.
		m_uiChapterSelectorScrollPane.onDragChanged += ChapterSelection_OnDragChanged;

        m_uiChapterSelectorStats = m_uiInstance.GetUIObject("Chapter Stats");
        m_uiChapterSelectorStats.SetActive(false);

		m_chapterSelectorButtons.Clear();

		// The scene holds ten buttons, "Chapter1" to "Chapter10". The first one at or past the
		// visible count is destroyed and registration stops there. The tenth is never destroyed.
		// With a count of 3, buttons 1 to 3 are registered, "Chapter4" is destroyed and the rest
		// are left alone. With a count of 9 or more, all ten are registered.
		int count = gameData.GetVisibleChapterCount();
		for (int i=0; i < 10; i++) {
			GameObject buttonObject = m_uiInstance.GetUIObject( "Chapter" + (i+1) );

			// use the saved data to determine which buttons we're allowed to destroy
			if(i >= count && i != 9)
			{
				Object.Destroy(buttonObject);
				buttonObject = null;
			}

			// A missing button also ends the loop, so list index i always matches chapter i+1.
			if (buttonObject == null)
				break;

			// register button
			m_chapterSelectorButtons.Add(buttonObject);
		}
    }

	void ChapterSelection_OnDragChanged(bool started)
	{
        // The time of the last drag change keeps the coroutine alive for at least a second after
        // the drag, so the pane has time to settle.
        m_chapterSelectionDragRunning = started;
        m_chapterSelectionDragRunningTime = Time.time;
        // Only one fade coroutine may run at a time. Passing -1 means no chapter is forced.
        if (!m_chapterSelectionFuncRunning)
            StartCoroutine(ChapterSelection_Func((-1)));
	}

    void ChapterSelection_FuncSnapToChapter(int highlightChapter)
    {
		// Find chapter
		Vector3 newPos = m_uiChapterSelectorScrollPane.transform.localPosition;
        // The clip range x is the panel's visible centre. Shifting the pane by the centre minus
        // the button's x brings that button to the middle. SpringPanel then animates the move with
        // strength 10.
        float screenCenter = m_uiChapterSelectorScrollPane.panel.clipRange.x;
        int targetChapter = highlightChapter;

		if (targetChapter >= 0 && targetChapter < m_chapterSelectorButtons.Count)
		{
			GameObject obj = m_chapterSelectorButtons[targetChapter];
            newPos.x += screenCenter - obj.transform.localPosition.x;

			SpringPanel.Begin(m_uiChapterSelectorScrollPane.gameObject, newPos, 10.0f);
		}
    }

    IEnumerator ChapterSelection_Func(int highlightChapter)
    {
		m_chapterSelectionFuncRunning = true;

        int targetChapter = 0;
        int chapCount = gameData.GetVisibleChapterCount();
        var sprites = m_uiChapterSelectorStats.GetComponentsInChildren<UISprite>();
        var labels = m_uiChapterSelectorStats.GetComponentsInChildren<UILabel>();
        Color tempColor = new Color(1, 1, 1, 1);
        // A forced chapter has its stats hidden and reloaded before anything is shown.
        bool pendingForcedStatUpdate = highlightChapter >= 0;
        
        if( pendingForcedStatUpdate )
        {
            // wait one frame for the scrollpane to initialize
            yield return null;

            ChapterSelection_FuncSnapToChapter( highlightChapter );
            m_uiChapterSelectorStats.SetActive(false);
            m_chapterSelectionCurrentAlpha = 0.0f;
        }

        // The loop keeps running while a drag is active, until the alpha has reached 0.9 and until
        // a second has passed since the last drag change.
        while (m_chapterSelectionDragRunning || (m_chapterSelectionCurrentAlpha < 0.9f || (Time.time - m_chapterSelectionDragRunningTime) < 1.0f))
        {
			// Converts the pane offset into a fractional chapter index. For example, x = -410 with
			// snapping 200 gives 2.05, which rounds to chapter 2 and is within 0.25 of it.
			float snapX = -(m_uiChapterSelectorScrollPane.transform.localPosition.x / m_uiChapterSelectorScrollPane.snapping);
			int snappedChapter = (int)Mathf.Round(snapX);

            // The index only counts as landed within a quarter chapter of a whole number and once
            // momentum is below 0.06. Otherwise -1 hides the stats while the pane slides.
            if( Mathf.Abs(snapX - snappedChapter) < 0.25f)
            {
                if(Mathf.Abs(m_uiChapterSelectorScrollPane.currentMomentum.x) < 0.06f)
                    targetChapter = snappedChapter;
                else
                    targetChapter = -1;
            }
            else
            {
                targetChapter = -1;
            }

            // Snapping past the last visible chapter counts as no chapter.
            if (targetChapter >= chapCount)
                targetChapter = -1;

            // fade in/out
            bool shouldBeVisible = targetChapter != -1 && targetChapter == m_chapterSelectionCurrentChapter && !pendingForcedStatUpdate;
            float targetAlpha = shouldBeVisible ? 1.0f : 0.0f;
            float speed = 3.0f;

            if( targetChapter != m_chapterSelectionCurrentChapter)
            {
                speed = 6.0f;
            }

            // update ui
            bool needsToBeVisible = m_chapterSelectionCurrentAlpha > 0.01f;
            if (m_uiChapterSelectorStats.activeSelf != needsToBeVisible)
            {
                m_uiChapterSelectorStats.SetActive(needsToBeVisible);
            }

			if (needsToBeVisible)
			{
				tempColor.a = m_chapterSelectionCurrentAlpha;

				foreach (var lbl in labels)
					lbl.color = tempColor;

				foreach (var sprite in sprites)
					sprite.color = tempColor;
			}
			else if( targetChapter != m_chapterSelectionCurrentChapter || pendingForcedStatUpdate)
			{
				pendingForcedStatUpdate = false;

				// Chapter numbers in the profile and the game data start at 1, so the index is
				// offset. A target of -1 queries chapter 0.
				ChapterState state = profile.GetChapterState( targetChapter +1 );
				// A locked chapter leaves the current chapter at -1, so its stats never fade in.
				if (state.unlocked)
				{
					m_chapterSelectionCurrentChapter = targetChapter;

					if (m_chapterSelectionCurrentChapter >= 0 && m_chapterSelectionCurrentChapter < gameData.GetVisibleChapterCount())
					{
						UILabel labelStars = m_uiChapterSelectorStats.transform.Find("Content/Stars").GetComponent<UILabel>();
						UILabel labelTime = m_uiChapterSelectorStats.transform.Find("Content/Time").GetComponent<UILabel>();
						UILabel labelParTime = m_uiChapterSelectorStats.transform.Find("Content/Par Time").GetComponent<UILabel>();
						UILabel labelFriendTime = m_uiChapterSelectorStats.transform.Find("Content/Friend Time").GetComponent<UILabel>();
						ChapterData cd = gameData.GetChapterData( m_chapterSelectionCurrentChapter +1 );

						int stars, maxStars;
						gameManager.GetChapterStars( m_chapterSelectionCurrentChapter +1, out stars, out maxStars);
						labelStars.text = locale.GetText("ID_CHAPTER_STATS_STARS", stars, maxStars);

						float chapterTime = gameManager.CalculateOptimalPaths(m_chapterSelectionCurrentChapter + 1,false);
						// A time of zero is passed as -1 to the time formatter.
						if (chapterTime == 0)
							chapterTime = -1;

						labelTime.text = locale.GetText("ID_CHAPTER_STATS_TIME", JALTAVELUtility.FormatTime1(chapterTime));
						labelParTime.text = locale.GetText("ID_CHAPTER_STATS_PAR_TIME", JALTAVELUtility.FormatTime1(cd.parTime));

						string friendText = string.Empty;
						// The friend time label is always set to an empty string here.
						labelFriendTime.text = friendText;
					}
				}
				else
				{
					m_chapterSelectionCurrentChapter = -1;
				}
			}

            // The alpha moves linearly by deltaTime times speed and snaps once it is within 0.01.
            // At speed 3 and 0.02 s per frame, that is 0.06 per frame, so a full fade in takes
            // about 17 frames.
            bool alphaApplied = Mathf.Abs(targetAlpha - m_chapterSelectionCurrentAlpha) <= 0.01f;
            if (!alphaApplied)
                m_chapterSelectionCurrentAlpha = Mathf.Clamp01(m_chapterSelectionCurrentAlpha + Mathf.Sign(targetAlpha - m_chapterSelectionCurrentAlpha) * Time.deltaTime * speed);
            else
                m_chapterSelectionCurrentAlpha = targetAlpha;

            yield return null;
        }

        // The stats stay up only if the menu is still on chapter selection when the loop ends.
        if (gameState != GameState.ChapterSelection)
            m_uiChapterSelectorStats.SetActive(false);

		m_chapterSelectionFuncRunning = false;
        Debug.Log("ChapterSelection_Func END " + m_chapterSelectionDragRunning + ", " + m_chapterSelectionCurrentAlpha);
    }

    void UpdateChapterSelectionUI()
    {
        // Update chapter buttons
        for(int i=0; i<m_chapterSelectorButtons.Count; i++)
            UpdateChapterSelectionButton(i, false);

        if (m_uiChapterSelectorButtonUnlockAll)
        {
            bool bShouldBeActive = gameManager.canUnlockChapters;
            m_uiChapterSelectorButtonUnlockAll.SetActive(bShouldBeActive);
        }
    }

    void UpdateChapterSelectionButton(int i, bool fade)
    {
        // Find object
        GameObject btn = m_chapterSelectorButtons[i];

        // Button index i stands for chapter i+1.
        bool unlocked = profile.IsChapterUnlocked(i+1);

        // Show as locked while the unlock is being presented
        if(gameState == GameState.ChapterSelection_Unlock && gameManager.latestUnlockedChapter == (i+1))
        {
            unlocked = false;
        }

        // Get sprite and colour
        UISprite sprite = btn.GetComponentsInChildren<UISprite>(true)[0];
        Color colLocked = m_chapterSelectorColorLocked;
        Color colActive = unlocked ? m_chapterSelectorColorOpen : colLocked;

        // Apply
        sprite.color = colActive;

        UIButtonMessageEx bt = btn.GetComponent<UIButtonMessageEx>();
        // Clicks are disabled for every button during the unlock presentation.
        bt.enabled = !(gameState == GameState.ChapterSelection_Unlock);

        // Colour change effects
        if (fade && sprite)
        {
            // The tween always ends on the open colour, whatever colour was just applied.
            TweenColor.Begin(sprite.gameObject, 0.5f, m_chapterSelectorColorOpen);
        }
    }
    
    // ---------------------------------------------------------------------

    void SettingsAdjustMusicVolume(int dir, int directValue)
    {
		// No config options so just do a very basic hardcoded implementation
        int vol = profile.volumeMusic + dir;
        
		// A directValue of 0 or more overrides the step. Any volume above 10 wraps to 0.
		if(directValue >= 0)
		{
			vol = directValue;
		}
        
        if(vol > 10) 
          vol = 0;

        // RefreshVolumeLevels reads the profile, so the new value has to be stored before the
        // call.
        profile.volumeMusic = vol;
        gameManager.RefreshVolumeLevels();
        
        m_settingsButtonMusic.text = locale.GetText("ID_SETTINGS_MUSIC", vol);
    }
    
    void SettingsAdjustSFXVolume(int dir, int directValue)
    {
		// No config options so just do a very basic hardcoded implementation
        int vol = profile.volumeSfxRaw + dir;
        // Here the wrap happens before the direct value is applied, so a directValue above 10 is
        // stored as given.
        if(vol > 10) 
          vol = 0;
        
		if(directValue >= 0)
		{
			vol = directValue;
		}
		
		int oldVol = profile.volumeSfxRaw;
        profile.volumeSfxRaw = vol;
        gameManager.RefreshVolumeLevels();
        
        m_settingsButtonSFX.text = locale.GetText("ID_SETTINGS_SFX", vol);

        // The notification fires only when the stored level actually changed.
        if(oldVol != vol)
        {
            gameManager.NotifySFXVolumeAdjusted();
        }
    }
    
    void SettingsAdjustDeveloperMode(bool actualAdjust)
    {
        // A false argument only refreshes the label from the current profile value.
        if(actualAdjust)
        {
            // toggle
            profile.developerMode = !profile.developerMode;
        }
        
        m_settingsButtonDev.text = "Developer mode: " + profile.developerMode;
    }
    
    void SettingsAdjustPerformanceProfile(bool actualAdjust)
    {
        if(actualAdjust)
        {
            // toggle
            switch(GameManager.performanceProfile)
            {
                // Each press cycles through LowEnd, Normal, HiEnd and back to LowEnd. Any other
                // value stays as it is.
                case PerformanceProfile.LowEnd: GameManager.performanceProfile = PerformanceProfile.Normal; break;
                case PerformanceProfile.Normal: GameManager.performanceProfile = PerformanceProfile.HiEnd; break;
                case PerformanceProfile.HiEnd: GameManager.performanceProfile = PerformanceProfile.LowEnd; break;
            }
        }
        
        m_settingsButtonPerf.text = "Perf prof: " + GameManager.performanceProfile.ToString();
    }
    
    void SettingsAdjustForceAds(bool actualAdjust)
    {
        if(actualAdjust)
        {
            // The flag is kept as an integer key: 1 means on, and any other value flips to 1.
            int ads = profile.kvpInt("forceAds");
            if(ads == 1)
                ads = 0;
            else
                ads = 1;
            profile.kvpInt("forceAds", ads);
        }
        
        m_settingsButtonForceAds.text = "Force ads: " + (profile.kvpInt("forceAds") == 1).ToString();
    }
    
	// ---------------------------------------------------------------------
	// Zone selection
	// ---------------------------------------------------------------------

	Vector3 HexToWorld(int x, int y)
	{
        // Rows are offset-hex: odd rows shift half a column right, columns are 1.7 apart and rows
        // go downward. For example, (2,1) maps to (4.25, -1.4722425).
        return(new Vector3(1.7f*(x + (((y&1)==1)?0.5f:0.0f)), -1.4722425f*y));
	}

	void EnsureZoneSelectionUIBuilt()
	{
		// The panel reference marks that all lookups below are done. They depend on child paths
		// existing under the play and unlock buttons.
		if(m_uiZoneSelection)
			return;

		// Ensure completed event
		EnsureUI();

        // Get stuff
		m_uiZoneSelection					= m_uiInstance.GetUIObject("Panel ZoneSelection");

		m_zoneSelectionGoButton				= m_uiInstance.GetUIObject( "Button Play" );
        m_zoneSelectionGoButtonDifficulty   = m_zoneSelectionGoButton.transform.Find("DifficultyParent/PlayButtonDifficulty").GetComponent<UISprite>();
        m_zoneSelectionGoButtonTokenLabel   = m_zoneSelectionGoButton.transform.Find("Label Tokens").GetComponent<UILabel>();
        m_zoneSelectionGoButtonTokenSprite  = m_zoneSelectionGoButton.transform.Find("Image Tokens").GetComponent<UISprite>();
		m_zoneSelectionUnlockButton			= m_uiInstance.GetUIObject( "Button Unlock" );
        m_zoneSelectionUnlockButtonDifficulty= m_zoneSelectionUnlockButton.transform.Find("DifficultyParent/UnlockButtonDifficulty").GetComponent<UISprite>();
		m_zoneSelectionShopButton			= m_uiInstance.GetUIObject( "Button Shop" );
		m_zoneSelectionChapterText			= m_uiInstance.GetUIObject( "Label Chapter" );
		m_zoneSelectionTokenText			= m_uiInstance.GetUIObject( "Label Tokens" );
		m_zoneSelectionKeyText				= m_uiInstance.GetUIObject( "Label Keys" );
        m_zoneSelectionGroupKeys            = m_uiInstance.GetUIObject("Group Keys");
		m_zoneSelectionGroupFuelContainers	= m_uiInstance.GetUIObject( "Group Fuel Containers" );
    }

	void ResetZone()
	{
		// Progress is reset first, so the rebuilt hexes and the marker read the cleared zone
		// states. The camera then jumps to the marker without easing.
		gameManager.ResetChapterProgress();
		RebuildZoneSelectionUI();
		RefreshZoneSelectionUI(true);
        HilightMarkerPos(true);
    }

	void CompleteZone()
	{
		if(m_selectedHex)
		{
			ZoneState zs = profile.GetZoneState( gameManager.currentChapter, m_selectedHex.m_mapZone );
			zs.level = ZoneStateLevel.Completed;
			// A forced completion records a time of at least 15 seconds, while keeping any higher
			// time.
			zs.time = Mathf.Max(zs.time, 15.0f);
			profile.SetZoneState( zs );
			RebuildZoneSelectionUI();
		}
	}

	void RebuildZoneSelectionUI()
	{
		// Make sure all ui elements are initialized
		EnsureZoneSelectionUIBuilt();

		// A fresh white-tinted copy of the completed plane material replaces the previous one on
		// every rebuild.
		Destroy(m_mapPlaneHighlightMaterial);
		m_mapPlaneHighlightMaterial = new Material( m_mapMenuAssets.m_mapPlaneMaterialCompleted );
		m_mapPlaneHighlightMaterial.SetColor( "_TintColor", Color.white );


		// Make sure we are using a deterministic random
		Random.seed=123;

		// Clear chapter
		ChapterData cd = chapterData;
		// GetDimensions overwrites these, and the loops below include both bounds.
		int minX=1, minY=1, maxX=1, maxY=1;
		cd.GetDimensions( out minX, out minY, out maxX, out maxY );

		// Destroy previous hexes
		ClearZoneSelectionMap();

		// Initialize map limits
		m_mapMin = Vector2.one * 1000.0f;
		// The limits start inverted, so the first hex placed sets both the minimum and the
		// maximum.
		m_mapMax = Vector2.one * -1000.0f;

		// Create map
		for (int y=minY; y<=maxY; y++) {
			for (int x=minX; x<=maxX; x++) {
				MapHex h = RebuildMapHex( x, y );
				if(h == null)
					continue;
				m_mapHexes.Add( h );
			} // next x
		} // next y

		if (cd != null)
		{
			// Create background
			if(m_mapBackground == null || m_mapBackgroundSourcePrefab != cd.m_mapBackgroundPrefabResource)
			{
				if (!string.IsNullOrEmpty( cd.m_mapBackgroundPrefabResource ))
				{
					m_mapBackgroundSourcePrefab = cd.m_mapBackgroundPrefabResource;

					Transform bgTemplate = Resources.Load( m_mapBackgroundSourcePrefab, typeof(Transform) ) as Transform;
					if(bgTemplate == null)
					{
						Debug.LogError("Map background '" + m_mapBackgroundSourcePrefab + "' not found in resources folder");
						Debug.DebugBreak();
					}

					// The previous chapter's background goes.
					if(m_mapBackground)
						Destroy(m_mapBackground.gameObject);
					// The prefab's local position is read before parenting and restored after it,
					// so the template's offset is kept under the map node.
					m_mapBackground = Instantiate( bgTemplate ) as Transform;
					Vector3 pos = m_mapBackground.transform.localPosition;
					m_mapBackground.transform.parent = gameManager.m_chapterMapNode.gameObject.transform;
					m_mapBackground.transform.localPosition = pos;
				}
			}else{
				m_mapBackground.gameObject.SetActive(true);
			}
		}

		// Place background
		if(m_mapBackground)
		{
			// The background is centred on the midpoint of the top-left and bottom-right cells. It
			// keeps its own z.
			Vector3 center = (HexToWorld( minX, minY ) + HexToWorld( maxX, maxY )) * 0.5f;
			Vector3 pos = m_mapBackground.transform.localPosition;
			pos.x = center.x;
			pos.y = center.y;
			m_mapBackground.transform.localPosition = pos;
		}

		// Update player pawn
		Transform sceneCharacter = gameManager.GetPlayerPawn();
		// The map pawn is rebuilt from the character's mesh prefab only when the scene's player
		// pawn transform has changed.
		if(m_mapPawnPrefab != sceneCharacter && sceneCharacter != null)
		{
			// delete if exists
			if(m_mapPawn)
			{
				Destroy( m_mapPawn.gameObject );
			}

			m_mapPawnPrefab = sceneCharacter;

            Character sceneChar = m_mapPawnPrefab.GetComponent<Character>();
            m_mapPawn = Instantiate(sceneChar.m_MeshPrefab) as Transform;
			m_mapPawn.parent = gameManager.m_chapterMapNode.gameObject.transform;
			m_mapPawnEffect = m_mapPawn.GetComponentInChildren<ParticleEmitter>();

			Quaternion modelRot = Quaternion.Euler( 0.0f, -90.0f, 90.0f );
			m_mapPawn.transform.rotation = modelRot;

		}
        
		// ClearZoneSelectionMap hides the pawn, and it only comes back while the zone map is the
		// active screen.
		if(m_mapPawn && !m_mapPawn.gameObject.activeSelf && gameState == GameState.ZoneSelection)
        {
            m_mapPawn.gameObject.SetActive(true);
        }

		// Unlock zones
		List<MapZone> unlockList = gameManager.unlockedZones;
		int nUnlocked = 0;
		Vector3 unlockCenter = Vector3.zero;
		foreach(MapZone mz in unlockList)
		{
			MapHex hex = MapZoneToMapHex( mz );
			if(hex)
			{
				// Each newly unlocked hex animates with its order index. The camera aims at the
				// average position of those hexes.
				StartCoroutine( UnlockHex( hex, nUnlocked++ ) );
				unlockCenter += hex.transform.localPosition;
			}
		}
		// The list is cleared so the same unlocks do not replay on the next rebuild.
		gameManager.ClearUnlockZoneList();

		// Focus camera
		if(nUnlocked > 0)
		{
			unlockCenter /= nUnlocked;
			m_targetCameraFocusPoint = WorldToMapCamera( unlockCenter );
		}
        
        // If nothing was unlocked, the camera snaps to whatever focus point was set before.
        mainMenuCamera.localPosition = m_targetCameraFocusPoint;
	}

	Vector3 WorldToMapCamera( Vector3 pos )
	{
		// Find map limits
		Vector2 camMin, camMax;
		GetAdjustedMapLimits( out camMin, out camMax );

		// Get map camera info
		Transform mapCamera = mainMenuCamera;
		Vector3 C = mapCamera.forward;
        float zoom = m_mapZoom;

		// (pos - k C) dot C = zoom
		// k = (pos.z - zoom) / C.z
        float k = ((pos.z - zoom) / C.z);
        Vector3 M = pos - k * C;

		// Only x and y are clamped, to the limits from GetAdjustedMapLimits. The z from the zoom
		// stays as it is.
		M.x = Mathf.Clamp( M.x, camMin.x, camMax.x );
		M.y = Mathf.Clamp( M.y, camMin.y, camMax.y );
		return(M);
	}

	MapHex RebuildMapHex( int x, int y )
	{
		// Get map zone info
		MapZone mz = chapterData.GetMapZone( x, y );
		// Empty cells return null and the rebuild loop skips them.
		if (mz == null || mz.type == MapZoneType.None)
			return(null);

		ZoneState zs = profile.GetZoneState( gameManager.currentChapter, mz.x, mz.y );

		bool hasToken = ((mz.flags & (int)MapZoneFlags.Token) != 0);

		// Choose prefabs
		Transform prefabExtra = null;
        // Prefab priority: token first, then finish, start, and finally difficulty. Easy zones get
        // no marker.
        if (hasToken)
        {
            if (zs.tokenCollected)
                prefabExtra = m_mapMenuAssets.m_mapTokenCollectedPrefab;
            else
                prefabExtra = m_mapMenuAssets.m_mapTokenAvailablePrefab;
        }
		else if (mz.type == MapZoneType.Finish)
			prefabExtra = m_mapMenuAssets.m_mapExitPrefab;
        else if (mz.type == MapZoneType.Start)
            prefabExtra = m_mapMenuAssets.m_mapStartPrefab;
		else if (mz.difficulty == MapZoneDifficulty.Normal)
			prefabExtra = m_mapMenuAssets.m_mapNormalPrefab;
		else if (mz.difficulty == MapZoneDifficulty.Hard)
			prefabExtra = m_mapMenuAssets.m_mapHardPrefab;
        

		Transform prefabExtraLock = null;
		// A lock icon is shown on a keyed zone until that zone is completed.
		if(mz.keysNeeded > 0 && zs.level < ZoneStateLevel.Completed)
		{
			prefabExtraLock = m_mapMenuAssets.m_mapLockPrefab;
		}

        // Create hex
        Transform column = Instantiate(m_mapMenuAssets.m_mapColumnPrefab) as Transform;

        MapHex h = column.GetComponent<MapHex>();
		h.transform.parent = gameManager.m_chapterMapNode.gameObject.transform;
        // With an integer range, Random.Range gives 0 or 1, so the column turns by 0 or 120
        // degrees. The fixed seed makes this repeat on every rebuild.
        h.m_column.localRotation = Quaternion.AngleAxis(120 * Random.Range(0, 2), Vector3.forward);
		h.m_mapZone = mz;


		// Position hex
		Vector3 pos = HexToWorld( x, y );

        float mapDepth = 5.0f;

		ZoneState z = profile.GetZoneState( gameManager.currentChapter, x, y );
		if(z.level == ZoneStateLevel.VisibleAndLocked || z.level == ZoneStateLevel.VisibleAndUnlocked)
		{
			h.m_column.renderer.sharedMaterial = m_mapMenuAssets.m_mapMaterialPlayable;
			if(gameManager.IsZonePlayable( mz ))
			{
				h.m_highlight.renderer.sharedMaterial = m_mapMenuAssets.m_mapPlaneMaterialPlayable;}
			else
			{
				h.m_highlight.renderer.sharedMaterial = m_mapMenuAssets.m_mapPlaneMaterialDenied;
			}

            // Base depth depends on the zone state: unlocked, completed or unknown.
            mapDepth = m_hexDepthUnlocked;
		}
		else if(z.level == ZoneStateLevel.Completed)
		{
			h.m_column.renderer.sharedMaterial = m_mapMenuAssets.m_mapMaterialCompleted;
			h.m_highlight.renderer.sharedMaterial = m_mapMenuAssets.m_mapPlaneMaterialCompleted;

            mapDepth = m_hexDepthCompleted;
		}
		else
		{
			h.m_column.renderer.sharedMaterial = m_mapMenuAssets.m_mapMaterialLocked;
			h.m_highlight.renderer.sharedMaterial = m_mapMenuAssets.m_mapPlaneMaterialLocked;

            mapDepth = m_hexDepthUnknown;

			// Undiscovered zones hide their token, difficulty and lock markers. Start and finish
			// stay marked.
			if( mz.type != MapZoneType.Finish && mz.type != MapZoneType.Start )
			{
				prefabExtra = null;
				prefabExtraLock = null;
			}
		}

        // Perlin noise adds up to about 2 units of depth, spread smoothly over the map. The
        // highlight height sits 0.5 nearer the camera than the resting height.
        h.noiseZ = Mathf.PerlinNoise(pos.x * noiseWavelength, pos.y * noiseWavelength) * 2.0f;
        mapDepth += h.noiseZ;

        h.normalZ = mapDepth;
        h.hilightZ = mapDepth - 0.5f;

        // The chosen plane material and position are stored so a highlighted hex can be put back
        // afterwards.
        h.originalPlaneMat = h.m_highlight.renderer.sharedMaterial;
        h.m_highlightOrigPos = h.m_highlight.localPosition;

        pos.z = h.normalZ;

        // Expand limits
		m_mapMin.x = Mathf.Min( m_mapMin.x, pos.x );
		m_mapMin.y = Mathf.Min( m_mapMin.y, pos.y );
		m_mapMax.x = Mathf.Max( m_mapMax.x, pos.x );
		m_mapMax.y = Mathf.Max( m_mapMax.y, pos.y );

		// Show hex
		h.transform.localPosition = pos;
        h.gameObject.SetActive(true);


		// Add extra object
		if(prefabExtra)
		{
            Transform extra = Instantiate( prefabExtra ) as Transform;
			extra.parent = h.transform;
			// Decorations are stacked at z offsets in front of the column: extra at -5.1 and stars
			// at -5.2. The lock goes to -5.8 when an extra is present, otherwise to -5.6.
			extra.localPosition = new Vector3( 0.0f, 0.0f, -5.1f );
		}

		// Add extra object
		if(prefabExtraLock)
		{
            Transform extra = Instantiate( prefabExtraLock ) as Transform;
			extra.parent = h.transform;
			if(prefabExtra)
				extra.localPosition = new Vector3( 0.0f, 0.0f, -5.8f );
			else
				extra.localPosition = new Vector3( 0.0f, 0.0f, -5.6f );
		}

		// Add stars
		if(zs.level == ZoneStateLevel.Completed)
		{
            Transform markerPrefab = m_mapMenuAssets.m_mapStars3Prefab;

            Transform extra = Instantiate(markerPrefab) as Transform;
			extra.parent = h.transform;
			extra.localPosition = new Vector3( 0.0f, 0.0f, -5.2f );

            Transform child1 = extra.Find("MapStar1");
            Transform child2 = extra.Find("MapStar2");
            Transform child3 = extra.Find("MapStar3");
            
            // Each of the three stars lights up when the matching objective is met in the saved
            // zone state.
            child1.renderer.material = mz.HasObjective(0,zs) ? m_mapMenuAssets.m_mapStarsHilight : m_mapMenuAssets.m_mapStarsEmpty;
            child2.renderer.material = mz.HasObjective(1,zs) ? m_mapMenuAssets.m_mapStarsHilight : m_mapMenuAssets.m_mapStarsEmpty;
            child3.renderer.material = mz.HasObjective(2,zs) ? m_mapMenuAssets.m_mapStarsHilight : m_mapMenuAssets.m_mapStarsEmpty;
		}

		// Remember coord
		h.m_mapX = x;
		h.m_mapY = y;

		// Done
		return(h);
	}

	void HilightMarkerPos(bool immediateMove)
	{
		MarkerPos mp;
		MapHex hl = null;
		MapHex lastHex = null;

		// Without a saved marker, nothing is found and HilightZone is called with null.
		if( profile.GetMarkerPosition( gameManager.currentChapter, out mp ) )
		{
			foreach( MapHex h in m_mapHexes )
			{
				// Test for hilight hex
				if(h.m_mapX == mp.x && h.m_mapY == mp.y)
					hl = h;

				// Test for ultimate goal
				if( h.m_mapZone.type == MapZoneType.Finish )
					lastHex = h;
			}
		}

		if(hl)
		{
			Vector3 p1 = HexToWorld( hl.m_mapX, hl.m_mapY );
            Vector3 p2 = HexToWorld(lastHex.m_mapX, lastHex.m_mapY);
			Vector3 delta = p2 - p1;
			float dist = delta.magnitude;

			const float MAX_CENTER_DIST = 11.0f;	// in hex units
			const float SNAP_CENTER_RANGE = 4.0f;	// in hex units

            // The camera moves from the marker toward the finish hex when the two are close. At a
            // distance of 11 or more, u is 0 and the marker is centred. At 7 or less, u is 1 and
            // the camera aims at their midpoint. At 9, u is 0.5 and the camera aims a quarter of
            // the way.
            float u = Mathf.Clamp01((MAX_CENTER_DIST - dist) / SNAP_CENTER_RANGE);

			// WorldToMapCamera is applied every time. The move is only instant when immediateMove
			// is set.
			m_targetCameraFocusPoint = WorldToMapCamera( p1 + delta * u * 0.5f );
			if(immediateMove)
                mainMenuCamera.localPosition = m_targetCameraFocusPoint;
        }

        HilightZone( hl );
	}

    MapHex MapZoneToMapHex(MapZone mz)
	{
		// Zones are matched by reference in a linear scan. Null entries are skipped.
		foreach(MapHex h in m_mapHexes)
		{
			if(h == null)
				continue;
			if(h.m_mapZone == mz)
				return(h);
		} // next hex

		return(null);
	}

	void ClearZoneSelectionMap()
	{
		// Destroy previous hexes
		foreach( MapHex h in m_mapHexes )
		{
			if(h)
			{
				Destroy( h.gameObject );
			}
		}
		// The list is emptied so MapZoneToMapHex and HilightMarkerPos stop seeing the destroyed
		// hexes.
		m_mapHexes.Clear();

		// Hide pawn
		if(m_mapPawn)
		{
			m_mapPawn.gameObject.SetActive(false);
		}
	}
}
