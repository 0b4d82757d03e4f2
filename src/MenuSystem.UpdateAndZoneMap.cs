using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MenuSystem : JALTAVELMonoBehaviour {
    //-----------------------------------------------------------------------------
    // Update()
    //-----------------------------------------------------------------------------
    public void Update() {
        UpdateNotifications();
        switch(gameState) {
        case GameState.Running:
        case GameState.PendingDead:
            if(m_uiIngame)
                Update_Running();
            break;
        case GameState.ZoneComplete:
            Update_ZoneComplete();
            break;
        case GameState.ZoneSelection:
        case GameState.ZoneSelection_ChapterComplete:
            if(m_uiZoneSelection)
                Update_ZoneSelection(false);
            // the best path shows node by node as the flight reveals it
            foreach(BestPathNode n in m_bestPathSprites)
                if(n.instance)
                    n.instance.gameObject.SetActive(m_bestPathAlpha >= n.alpha);
            break;
        }
    }

    /// <summary>
    /// The queued notices in turn: each in-game one for two seconds on its anchor while the run
    /// goes on, each popup for three seconds over any screen.
    /// </summary>
    void UpdateNotifications() {
        if(m_ingameNotification) {
            bool running = gameState == GameState.Running || gameState == GameState.PendingDead;
            bool showing = running && Time.time - m_ingameNotificationTime < 2f;
            if(!showing && running && m_ingameNotificationQueue.Count > 0) {
                NotificationEntry e = m_ingameNotificationQueue[0];
                m_ingameNotificationQueue.RemoveAt(0);
                m_ingameNotificationText.text = e.text;
                m_ingameNotificationIcon.spriteName = e.icon;
                m_ingameNotificationTime = Time.time;
                showing = true;
            }
            m_ingameNotification.SetActive(showing);
        }

        if(!m_uiInstance)
            return;
        if(!m_popupNotificationPanel) {
            m_popupNotificationPanel = m_uiInstance.GetUIObject("Panel Popup Notification");
            m_popupNotificationText = m_popupNotificationPanel.GetComponentsInChildren<UILabel>(true)[0];
        }
        bool popup = Time.realtimeSinceStartup - m_popupNotificationTime < 3f;
        if(!popup && m_popupNotificationQueue.Count > 0) {
            m_popupNotificationText.text = m_popupNotificationQueue[0].text;
            m_popupNotificationQueue.RemoveAt(0);
            m_popupNotificationTime = Time.realtimeSinceStartup;
            popup = true;
        }
        m_popupNotificationPanel.SetActive(popup);
    }

    /// <summary>
    /// Each splash screen in turn; then the game may leave the splash.
    /// </summary>
    IEnumerator SplashScreens() {
        yield return SplashRoutine();
        gameManager.NotifySplashShown();
    }

    #region ZONE_SELECTION_MAP
    /// <summary>
    /// The camera may range over the hexes' extent, widened by m_mapAdjustMin and m_mapAdjustMax.
    /// A map narrower than that on an axis keeps the camera at its centre.
    /// </summary>
    void GetAdjustedMapLimits(out Vector2 camMin, out Vector2 camMax) {
        camMin = m_mapMin + m_mapAdjustMin;
        camMax = m_mapMax + m_mapAdjustMax;
        if(camMin.x > camMax.x)
            camMin.x = camMax.x = (camMin.x + camMax.x) * 0.5f;
        if(camMin.y > camMax.y)
            camMin.y = camMax.y = (camMin.y + camMax.y) * 0.5f;
    }

    /// <summary>
    /// Per frame on the map: the camera, a tap that picks a hex, the hexes easing to their
    /// depth and the pawn moving to the selected hex. immediate snaps everything in place.
    /// </summary>
    void Update_ZoneSelection(bool immediate) {
        bool released = m_mapWasPressed && !m_screenPressed && !m_mapDragging;
        Update_ZoneSelection_ControlsAndCamera();
        if(released)
            HilightZone(PickHex(UICamera.lastTouchPosition));

        float t = immediate ? 1f : Mathf.Clamp01(Time.deltaTime * m_hexAnimSpeed);
        foreach(MapHex h in m_mapHexes) {
            if(!h)
                continue;
            Vector3 p = h.transform.localPosition;
            p.z = Mathf.Lerp(p.z, h == m_selectedHex ? h.hilightZ : h.normalZ, t);
            h.transform.localPosition = p;
        }

        if(m_mapPawn && m_selectedHex) {
            Vector3 target = m_selectedHex.transform.localPosition + new Vector3(0f, 0f, -5.5f);
            Vector3 offset = target - m_mapPawn.localPosition;
            if(immediate) {
                m_mapPawn.localPosition = target;
                m_mapPawnVelocity = Vector3.zero;
            } else {
                m_mapPawnVelocity += Vector3.ClampMagnitude(offset * m_mapPawnAccelerationModifier, m_mapPawnMaxAcceleration) * Time.deltaTime;
                m_mapPawnVelocity *= Mathf.Exp(-m_mapPawnDamping * Time.deltaTime);
                m_mapPawnVelocity = Vector3.ClampMagnitude(m_mapPawnVelocity, m_mapPawnMaxVelocity);
                m_mapPawn.localPosition += m_mapPawnVelocity * Time.deltaTime;
            }
            if(m_mapPawnEffect)
                m_mapPawnEffect.emit = m_mapPawnVelocity.magnitude > 1f;
        }
    }

    /// <summary>
    /// A drag on the map, handed on by NGUI's fall-through: its movement, in map units at the
    /// default zoom, is queued for the camera.
    /// </summary>
    void OnDrag(Vector2 screenDelta) {
        if(gameState != GameState.ZoneSelection || !mainMenuCamera)
            return;
        float unitsPerPixel = 20f * Mathf.Tan(mainMenuCamera.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height;
        if(m_deltaQueue.Count >= MAX_DELTA_QUEUE)
            m_deltaQueue.Dequeue();
        m_deltaQueue.Enqueue(screenDelta * unitsPerPixel);
        m_mapDragging = true;
    }

    /// <summary>
    /// The hex drawn nearest a tap, within a hex's size on screen; the selection stays otherwise.
    /// </summary>
    MapHex PickHex(Vector2 screenPos) {
        Camera cam = mainMenuCamera ? mainMenuCamera.GetComponent<Camera>() : null;
        MapHex picked = m_selectedHex;
        float nearest = Screen.height * 0.08f;
        foreach(MapHex h in m_mapHexes) {
            if(!h || cam == null)
                continue;
            float d = Vector2.Distance(cam.WorldToScreenPoint(h.transform.position), screenPos);
            if(d < nearest) {
                nearest = d;
                picked = h;
            }
        }
        return picked;
    }

    /// <summary>
    /// Marks a hex as the selected zone (none with null), raising it and remembering it as the
    /// chapter's marker position.
    /// </summary>
    void HilightZone(MapHex hex) {
        if(m_selectedHex && m_selectedHex.m_highlight)
            m_selectedHex.m_highlight.renderer.sharedMaterial = m_selectedHex.originalPlaneMat;

        m_selectedHex = hex;
        m_selectedMapZone = hex ? hex.m_mapZone : null;
        m_mapTimeSelectedHex = Time.time;

        if(hex) {
            if(hex.m_highlight && m_mapPlaneHighlightMaterial)
                hex.m_highlight.renderer.sharedMaterial = m_mapPlaneHighlightMaterial;
            MarkerPos mp = new MarkerPos();
            mp.x = hex.m_mapX;
            mp.y = hex.m_mapY;
            profile.SetMarkerPosition(gameManager.currentChapter, mp);
            // the tutorial's hint on this hex is acted on
            if(hex.m_highlight && m_tutorialHilightTargets.Contains(hex.m_highlight.gameObject))
                CompleteTutorial(profile.kvpInt("tutorialRunning"));
        }
        if(m_uiZoneSelection)
            RefreshZoneSelectionUI(false);
    }

    /// <summary>
    /// Tokens and keys in the header, and the play or unlock button for the selected zone.
    /// </summary>
    void RefreshZoneSelectionUI(bool immediate) {
        ChapterStateCounters csc = gameManager.GetChapterCounters(gameManager.currentChapter);
        m_zoneSelectionTokenText.GetComponent<UILabel>().text = csc.collectedTokens + "/" + csc.neededTokens;
        m_zoneSelectionKeyText.GetComponent<UILabel>().text = profile.keys.ToString();
        m_zoneSelectionGroupKeys.SetActive(csc.locks > 0);
        m_zoneSelectionGroupFuelContainers.SetActive(csc.neededTokens > 0);

        MapZone mz = m_selectedMapZone;
        ZoneState zs = mz == null ? new ZoneState() : profile.GetZoneState(gameManager.currentChapter, mz);
        bool locked = mz != null && zs.level == ZoneStateLevel.VisibleAndLocked;
        bool open = mz != null && zs.level >= ZoneStateLevel.VisibleAndUnlocked;
        m_zoneSelectionUnlockButton.SetActive(locked);
        m_zoneSelectionGoButton.SetActive(open);
        if(mz == null)
            return;

        string difficulty = "difficulty_" + mz.difficulty.ToString().ToLower();
        m_zoneSelectionGoButtonDifficulty.spriteName = difficulty;
        m_zoneSelectionUnlockButtonDifficulty.spriteName = difficulty;
        bool token = mz.token;
        m_zoneSelectionGoButtonTokenLabel.gameObject.SetActive(token);
        m_zoneSelectionGoButtonTokenSprite.gameObject.SetActive(token);
        if(token)
            m_zoneSelectionGoButtonTokenLabel.text = zs.tokenCollected ? "1/1" : "0/1";
        if(locked)
            m_zoneSelectionUnlockButton.GetComponentInChildren<UILabel>().text = locale.GetText("ID_N_KEYS", mz.keysNeeded);
        m_objectiveDisplay.UpdateObjectives(mz, zs);
    }

    /// <summary>
    /// Plays the selected zone: through the prestart offers where the build has them. A finish
    /// without its tokens asks for them.
    /// </summary>
    void SelectZone() {
        MapZone mz = m_selectedMapZone;
        if(mz == null)
            return;
        if(!gameManager.IsZonePlayable(mz)) {
            ZoneState zs = profile.GetZoneState(gameManager.currentChapter, mz);
            if(mz.type == MapZoneType.Finish && zs.level >= ZoneStateLevel.VisibleAndUnlocked) {
                gameManager.PushPreviousGameState(gameState);
                gameManager.SetPendingGameStateWithDefaultFade(GameState.NotEnoughTokens);
            }
            return;
        }
        gameManager.currentMapZone = mz;
        if(BuildConfig.HasFlag("prestart")) {
            gameManager.PushPreviousGameState(gameState);
            gameManager.SetPendingGameStateWithDefaultFade(GameState.Prestart);
        } else {
            gameManager.NotifyConfirmPrestart();
        }
    }

    /// <summary>
    /// Spends keys on the selected zone; the map is rebuilt so the unlock plays on its hex.
    /// </summary>
    void UnlockZone() {
        if(m_selectedMapZone == null || !gameManager.UnlockZone(m_selectedMapZone))
            return;
        RebuildZoneSelectionUI();
        HilightZone(MapZoneToMapHex(m_selectedMapZone));
    }

    /// <summary>
    /// The chapter's best route laid on the map for the chapter-complete flight: a node between
    /// each two hexes along it, shown when m_bestPathAlpha reaches it, and the camera's spline over
    /// the hexes.
    /// </summary>
    void BuildBestPath() {
        m_bestPathSprites.Clear();
        m_bestPathCamera.Clear();
        if(m_bestPathSpriteContainer)
            Destroy(m_bestPathSpriteContainer);
        m_bestPathSpriteContainer = new GameObject("Best Path");
        m_bestPathSpriteContainer.transform.parent = gameManager.m_chapterMapNode;
        m_mapMaterialBestPathSplineInstance = new Material(m_mapMenuAssets.m_mapMaterialBestPathSpline);

        List<MapHex> route = new List<MapHex>();
        List<MapPath> paths = PathCalculator.CalculateOptimalPaths(gameManager, gameManager.currentChapter, chapterData, profile);
        foreach(MapPath p in paths ?? new List<MapPath>())
            foreach(MapZone mz in p.path) {
                MapHex h = MapZoneToMapHex(mz);
                if(h && (route.Count == 0 || route[route.Count - 1] != h))
                    route.Add(h);
            }
        for(int i = 0; i < route.Count; i++) {
            m_bestPathCamera.Add(WorldToMapCamera(route[i].transform.localPosition));
            if(i == 0)
                continue;
            BestPathNode n = new BestPathNode();
            n.a = route[i - 1].transform;
            n.b = route[i].transform;
            n.alpha = (float)i / route.Count;
            GameObject node = new GameObject("Best Path Node " + i, typeof(MeshRenderer));
            node.renderer.sharedMaterial = m_mapMaterialBestPathSplineInstance;
            node.transform.parent = m_bestPathSpriteContainer.transform;
            node.transform.localPosition = (n.a.localPosition + n.b.localPosition) * 0.5f - Vector3.forward * 5.3f;
            node.SetActive(false);
            n.instance = node.transform;
            m_bestPathSprites.Add(n);
        }
    }

    /// <summary>
    /// A newly opened hex rises from the unknown depth to its own, one after another by index.
    /// </summary>
    IEnumerator UnlockHex(MapHex hex, int index) {
        Vector3 p = hex.transform.localPosition;
        float targetZ = p.z;
        p.z = m_hexDepthUnknown + hex.noiseZ;
        hex.transform.localPosition = p;
        yield return new WaitForSeconds(0.3f * index);
        gameManager.PlayUISound(m_mapMenuAssets.m_soundUnlockZone);
        float velocity = 0;
        while(hex && Mathf.Abs(hex.transform.localPosition.z - targetZ) > 0.01f) {
            p = hex.transform.localPosition;
            velocity = (velocity + (targetZ - p.z) * m_hexAnimSpeed * Time.deltaTime) * m_hexAnimDamp;
            p.z += velocity;
            hex.transform.localPosition = p;
            yield return null;
        }
        if(hex) {
            p = hex.transform.localPosition;
            p.z = targetZ;
            hex.transform.localPosition = p;
        }
    }
    #endregion ZONE_SELECTION_MAP
}
