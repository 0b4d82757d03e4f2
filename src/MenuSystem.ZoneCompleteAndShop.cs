/*
 * Drives several menu screens: the zone-selection map camera (drag, inertia, zoom, bounds and
 * focus gliding), the chapter-complete camera flight along a spline, the level-complete results
 * screen with its stars, marks, shop hint and credit ticker, the chapter-unlock scroll, the
 * loading dots and the shop list. UI objects are found by name in the Ensure methods, and those
 * must run before the Update methods and coroutines that read the cached fields. Each coroutine
 * checks gameState after its waits and stops early once the state changes. m_zoneCompleteSkipped
 * removes the waits so the results screen runs through at once. The shop list is built once into
 * m_shopButtons and refreshed through UpdateShopButton.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public partial class MenuSystem : JALTAVELMonoBehaviour {
    #region ZONE_SELECTION
    /// <summary>
    /// Moves the map camera each time it is called. It applies the drag delta scaled by zoom,
    /// resists or springs back when outside the map limits, eases the zoom toward m_mapZoom and
    /// glides toward m_targetCameraFocusPoint when one is set.
    /// </summary>
    private void Update_ZoneSelection_ControlsAndCamera() {

        Vector2 a, b;
        // a and b are the lowest and highest allowed camera x/y, used for every clamp below.
        GetAdjustedMapLimits(out a, out b);
        m_mapLastPos = Vector2.zero;
        // Zoom is the camera z, kept between -13 and -5. A more negative value is further out, and
        // zoomMult below grows with it: -13 gives 1.3.
        m_mapZoom = Mathf.Clamp(m_mapZoom, -13f, -5f);

		Transform cam = mainMenuCamera;

        if(!m_screenPressed) {
            m_mapDragging = false;
        }

        // m_mapWasPressed holds last call's pressed state, so the queue is averaged while dragging
        // and once more on the release frame. Weights rise linearly so newer samples count more:
        // with 3 samples the weights are 1/3, 2/3 and 1, with a sum of 2.
        if(m_mapWasPressed) {
            delta = Vector2.zero;

            float sumWeights = 0;
            int count = m_deltaQueue.Count;
            Vector2[] elms = m_deltaQueue.ToArray();
            for(int i=0; i<count; ++i) {
                float weight = (float)(i+1) / count;
                delta += elms[i] * weight;
                sumWeights += weight;
            }
            // With an empty queue delta stays zero and the divide is skipped.
            if(sumWeights > 0) {
                delta /= sumWeights;
            }
            // Clearing means each queued sample is averaged only once; after release delta keeps
            // its last value as inertia.
            m_deltaQueue.Clear();
        }

        m_mapWasPressed = m_screenPressed;

        // Uses the smoothed zoom, so a drag of one unit pans 1.0 at z -10 and 0.5 at z -5.
        float zoomMult = m_mapZoomCurrent / -10f;

		Vector3 p = cam.transform.localPosition;
		// The camera moves opposite to the delta.
		p -= (Vector3)delta * zoomMult;
        p.z = m_mapZoomCurrent;

        // target is p clamped into the limits, so posErr is how far p lies outside them and is
        // zero inside.
        Vector3 target = p;
        target.x = Mathf.Clamp(target.x, a.x, b.x);
		target.y = Mathf.Clamp(target.y, a.y, b.y);

        Vector3 posErr = target - p;

        // Frame-rate dependent easing: at 60 fps each call covers about 8% of the remaining zoom
        // gap.
        m_mapZoomCurrent = Mathf.Lerp(m_mapZoomCurrent, m_mapZoom ,Time.deltaTime*5);

        // Small overshoots of 0.05 or less are left alone.
        if(posErr.magnitude > 0.05f) {
            if(!m_screenPressed) {
                // Released outside the limits: spring back toward the clamped point and cut
                // inertia to 5% per second on top of the decay at the end.
                p = Vector3.Lerp(p, target ,Time.deltaTime*5);
                delta *= Mathf.Pow(0.05f, Time.deltaTime);
            }
            else {
                // Still pressed outside the limits: the move is recomputed from the unmoved
                // position with delta shrunk by 0.8 per unit of overshoot. An overshoot of 1 keeps
                // 80%, and 5 keeps about 33%, giving rubber-band resistance.
                float temp = Mathf.Pow(0.8f, posErr.magnitude);
                Vector3 posErrDampened = (Vector3)delta * zoomMult * temp;
                p = cam.transform.localPosition - posErrDampened;
            }
        }

        // Vector3.zero means no focus target is set, so the origin itself can't be requested as a
        // focus point.
        if(m_targetCameraFocusPoint != Vector3.zero) {
            if(!m_screenPressed) {
                Vector3 targ = m_targetCameraFocusPoint;
                targ.z = p.z;
                targ.x = Mathf.Clamp(targ.x, a.x, b.x);
                targ.y = Mathf.Clamp(targ.y, a.y, b.y);

                // The focus point is clamped like the drag target, and it is cleared once the
                // camera is within 0.05 of it.
                p = Vector3.Lerp(p, targ, Time.deltaTime * 3);
                float distance = Vector3.Distance(p, targ);
                if(distance < 0.05f) {
                    m_targetCameraFocusPoint = Vector3.zero;
                }
            }
            else {
                // A real drag cancels the focus glide; deltas of 0.01 or less do not.
                if(delta.magnitude > 0.01f) {
                    m_targetCameraFocusPoint = Vector3.zero;
                }
            }
        }

		cam.transform.localPosition = p;
        // delta persists across calls and decays by DELTA_DAMPEN per second regardless of frame
        // rate, which gives the glide after release.
        delta *= Mathf.Pow(DELTA_DAMPEN, Time.deltaTime);
    }
    #endregion ZONE_SELECTION

    #region ZONE_COMPLETE
    /// <summary>
    /// Coroutine for the chapter-complete view: for 10 seconds it raises m_bestPathAlpha from 0 and
    /// moves the camera along m_bestPathCamera. After a 2-second pause it queues the next state.
    /// </summary>
    private IEnumerator ZoneSelection_Complete() {
        m_bestPathAlpha = 0;

        float duration = 10.0f;
        float timeStarted = Time.time;
		Transform cam = mainMenuCamera;

        // The loop ends once 10 seconds have passed, so the last alpha written is the one from the
        // final frame before that.
        while(Time.time - timeStarted < duration) {

            float alpha = (Time.time - timeStarted) / duration;
            m_bestPathAlpha = alpha;

            // Smoothstep easing keeps the ends slow: alpha 0.5 stays 0.5, and alpha 0.25 becomes
            // 0.15625.
            float camAlpha = 3*alpha*alpha - 2*alpha*alpha*alpha;

            cam.transform.position = JALTAVELUtility.EvaluateSpline(m_bestPathCamera, camAlpha);

            yield return null;

            // Checked after each frame; leaving the state ends the coroutine without queuing
            // another state.
            if(gameState != GameState.ZoneSelection_ChapterComplete) {
                yield break;
            }
        }

        yield return new WaitForSeconds(2.0f);

        // Re-checked after the pause. If more visible chapters follow currentChapter it goes to
        // the unlock screen, otherwise to credits.
        if(gameState == GameState.ZoneSelection_ChapterComplete) {
			if(gameManager.currentChapter < gameData.GetVisibleChapterCount()) {
				gameManager.SetPendingGameStateWithDefaultFade(GameState.ChapterSelection_Unlock);
			}
			else {
				gameManager.SetPendingGameStateWithDefaultFade(GameState.Credits);
			}
        }

        yield break;
    }
    #endregion ZONE_COMPLETE

    #region LEVEL_COMPLETE
    /// <summary>
    /// Fills the three star slots from m_starflagsAtStart, so stars earned in this run still show
    /// empty here and are replaced later by ZoneCompleteFunc. It needs the containers from
    /// EnsureLevelCompleteUI and reads exactly three objectives.
    /// </summary>
    private void UpdateLevelCompleteStarsUI() {
        MapZone mz = gameManager.currentMapZone;
        for(int i=0; i<3; ++i) {
            Objective o = mz.objectives[i];
            bool completed = (gameSession.m_starflagsAtStart & MapZone.ObjectiveFlag(o)) != 0;
            Transform t = m_ingameAssets.m_levelCompleteStarEmpty;
            if(completed) {
                t = m_ingameAssets.m_levelCompleteStarFull;
            }
            UpdateStar(i, t);
            // Each new star starts hidden; ZoneCompleteFunc turns the stars on through ShowStars
            // once the panel anchors have updated.
            m_zoneCompleteObjective[i].starSpawn.gameObject.SetActive(false);
            m_zoneCompleteObjective[i].label.text = gameManager.GetObjectiveText(mz.objectives[i], mz);
        }
    }
    /// <summary>
    /// One results row. The labels and starMarker come from the panel once; starSpawn, checkSpawn,
    /// bonus and newRecord are spawned objects that are destroyed and replaced on each results run.
    /// </summary>
    protected class ObjectiveContainer {
        public UILabel label;
        public UILabel labelSecondary;
        public Transform starMarker;
        public Transform starSpawn;
        public GameObject checkSpawn;
        public GameObject bonus;
        public GameObject newRecord;
    };

    /// <summary>
    /// Marks an objective as still possible when the saved zone state does not already have it.
    /// </summary>
    private void InitObjectives() {
        MapZone mapZone = gameManager.currentMapZone;
        ZoneState zoneState = profile.GetZoneState(
            gameManager.currentChapter,
            mapZone.x,
            mapZone.y
        );

        for(int i=0; i<3; ++i) {
            bool found = mapZone.HasObjective(i, zoneState);
            m_ingameObjectivePossible[i] = !found;
        }
    }

    /// <summary>
    /// m_uiDead works as the guard, so the lookups happen only on the first call.
    /// </summary>
    private void EnsureDeadUI() {
        if(m_uiDead) {
            return;
        }
        m_uiDead = m_uiInstance.GetUIObject("Panel Dead");
        m_deadHint = m_uiInstance.GetUIObject("Label Dead Hint").GetComponent<UILabel>();
        m_deadButtonRevive = m_uiInstance.GetUIObject("Button Dead Revive");
    }
    /// <summary>
    /// Points the shop highlight at the shield item in both hint cases. The button shows the
    /// localized label, a line break, then the formatted revive price.
    /// </summary>
    private void UpdateDeadUI() {
        m_shopHilightItem = "SHIELD_MAX";
        if(profile.GetItemLevel("SHIELD_MAX") > 0) {
            m_deadHint.text = locale.GetText("ID_HINT_SHIELD_RECHARGE");
        }
        else {
            m_deadHint.text = locale.GetText("ID_HINT_SHIELD_BUY");
        }
        UILabel buttonLabel = m_deadButtonRevive.GetComponentInChildren<UILabel>();
        buttonLabel.text = locale.GetText("ID_RESURRECT") +
            "\n" +
            JALTAVELUtility.FormatCredits(gameManager.GetRevivePrice());

    }

    /// <summary>
    /// On first call, finds the panel and builds the three ObjectiveContainers from labels named
    /// "Label Objective 1" to "3" and their Third and Secondary siblings. The rest of the method
    /// runs on every call.
    /// </summary>
    private void EnsureLevelCompleteUI() {
        if(!m_uiZoneComplete) {
            m_uiZoneComplete = m_uiInstance.GetUIObject("Panel ZoneComplete");
            for(int i=0; i<3; ++i) {
                string num = string.Empty + (i+1);
                ObjectiveContainer oc = new ObjectiveContainer();
                oc.label = m_uiInstance.GetUIObject("Label Objective "+num).GetComponent<UILabel>();
                oc.starMarker = m_uiInstance.GetUIObject("Label Objective "+num+" Third").transform;
                oc.labelSecondary = m_uiInstance.GetUIObject("Label Objective "+num+" Secondary").GetComponent<UILabel>();
                m_zoneCompleteObjective[i] = oc;
            }
            m_zoneCompleteTextBalance = m_uiInstance.GetUIObject("Label Profit").GetComponent<UILabel>();
            m_levelCompleteTextProfit = m_uiInstance.GetUIObject("Label Profit Value").GetComponent<UILabel>();
            m_levelCompleteTextBonus = m_uiInstance.GetUIObject("Label Bonus");
            // The Bonus and New Record labels are detached, kept across scene loads and
            // deactivated, so ZoneCompleteFunc can clone them as templates.
            m_levelCompleteTextBonus.transform.parent = null;
            DontDestroyOnLoad(m_levelCompleteTextBonus);
            m_levelCompleteTextBonus.SetActive(false);

            m_levelCompleteTextNewRecord = m_uiInstance.GetUIObject("Label New Record");
            m_levelCompleteTextNewRecord.transform.parent = null;
            DontDestroyOnLoad(m_levelCompleteTextNewRecord);
            m_levelCompleteTextNewRecord.SetActive(false);

            // The panel is active only for these lookups, because GetComponentInChildren skips
            // inactive children by default.
            m_uiZoneComplete.gameObject.SetActive(true);
            m_zoneCompleteTable = m_uiZoneComplete.GetComponentInChildren<UITable>();
            m_zoneCompleteHint = m_uiInstance.GetUIObject("Label Zone Complete Hint").GetComponent<UILabel>();
            m_zoneCompleteStoreButton = m_uiInstance.GetUIObject("Button Zone Complete Store");
            m_uiZoneComplete.gameObject.SetActive(false);

            // When this GameManager flag is false the replay button is removed for good.
            if(!GameManager.canUseEveryplay) {
                GameObject replayButton = m_uiInstance.GetUIObject("Button Watch Replay");
                if(replayButton) {
                    Destroy(replayButton);
                }
            }
        }
        UpdateLevelCompleteStarsUI();
    }

    /// <summary>
    /// Index 0 to 2 maps to fac 0, 0.5 and 1 between the two points, with y negative downward. In
    /// Running both points sit 10% of screen height higher. Example at 1080 high, not Running, i=1:
    /// y = -0.6*1080 = -648.
    /// </summary>
    private Vector3 GetStarPos(int i) {
        float fac = i/2f;

        Vector3 starLow = new Vector3(Screen.width*0.4f, -Screen.height*0.45f);
        Vector3 starHigh = new Vector3(Screen.width*0.4f, -Screen.height*0.75f);

        if(gameState == GameState.Running) {
            starLow = new Vector3(Screen.width*0.4f, -Screen.height*0.35f);
            starHigh = new Vector3(Screen.width*0.4f, -Screen.height*0.65f);
        }

        return Vector3.Lerp(
            starLow,
            starHigh,
            fac
        );
    }

    /// <summary>
    /// Replaces slot i's spawned star with a fresh instance of prefab, placed at the marker. The
    /// scale divides by the UI root's x scale: with root scale 0.002 it is 55*8/3072/0.002, about
    /// 71.6.
    /// </summary>
    private void UpdateStar(int i, Transform prefab) {
        if(m_zoneCompleteObjective[i].starSpawn) {
            Destroy(m_zoneCompleteObjective[i].starSpawn.gameObject);
        }

        Transform t = Instantiate(prefab) as Transform;

        t.parent = m_zoneCompleteObjective[i].starMarker;
        t.localPosition = Vector3.zero;
        t.localScale = 55f * Vector3.one * (8f / 3072f / m_uiInstance.transform.localScale.x);

        m_zoneCompleteObjective[i].starSpawn = t;
    }

    private void ShowStars(bool show) {
        for(int i=0; i<3; ++i) {
            // Containers are null until EnsureLevelCompleteUI has run, so this can be called
            // earlier without harm.
            if(m_zoneCompleteObjective[i] != null) {
                if(m_zoneCompleteObjective[i].starSpawn) {
                    m_zoneCompleteObjective[i].starSpawn.gameObject.SetActive(show);
                }
            }
        }
    }

    /// <summary>
    /// Results-screen coroutine. It resets the rows and picks a shop hint, then shows the panel.
    /// Row by row it reveals values, marks, records and newly earned stars, and it adds 100 profit
    /// per new star. Then it ticks the profit into the balance and notifies the game manager,
    /// unless the state changes first.
    /// </summary>
    private IEnumerator ZoneCompleteFunc() {
        UpdateLevelCompleteStarsUI();

        GameManager mgr = gameManager;
        MapZone mz = mgr.currentMapZone;

        ZoneState zs = profile.GetZoneState(
            gameManager.currentChapter,
            mz.x,
            mz.y
        );

        string hint = string.Empty;

        Color colorFaded = new Color(1,1,1,0.35f);
        Color colorFull = new Color(1,1,1,1f);

        for(int i=0; i<3; ++i) {
            // Rows start faded, and objects spawned by an earlier run of this screen are
            // destroyed.
            ObjectiveContainer oc = m_zoneCompleteObjective[i];
            oc.label.text = gameManager.GetObjectiveText(mz.objectives[i], mz);
            oc.label.color = colorFaded;
            oc.labelSecondary.text = "       "; // Enough space for checkmarks

            {
                if(oc.bonus) {
                    Destroy(oc.bonus);
                }
                if(oc.newRecord) {
                    Destroy(oc.newRecord);
                }
                if(oc.checkSpawn) {
                    Destroy(oc.checkSpawn);
                }
            }


            Objective ob = mz.objectives[i];
            // An objective counts as complete if it was done in this run or is already stored in
            // the saved zone flags.
            bool complete = mgr.ObjectiveCompleted(ob) || ((zs.starflags & MapZone.ObjectiveFlag(ob)) != 0);

            {
                // The loop does not stop at a match, so a later objective's hint overwrites an
                // earlier one.
                if(ob == Objective.UnderParTime && !complete) {
                    if(profile.GetItemLevel("CRYSTAL_BOOST_SAVIOUR") == 0) {
                        hint = "ID_HINT_BOOST_KEEPER_BUY";
                        m_shopHilightItem = "CRYSTAL_BOOST_SAVIOUR";
                    }
                    else if(profile.crystalBoostSaviour == 0) {
                        hint = "ID_HINT_BOOST_KEEPER_RECHARGE";
                        m_shopHilightItem = "CRYSTAL_BOOST_SAVIOUR";
                    }
                }
                else if(ob == Objective.CollectAllGems || ob == Objective.CollectGems_90 || ob == Objective.CollectGems_95) {
                    if(!complete) {
                        if(profile.GetItemLevel("CRYSTAL_MAGNET") == 0) {
                            hint = "ID_HINT_GEM_MAGNET_BUY";
                            m_shopHilightItem = "CRYSTAL_MAGNET";
                        }
                        else if(profile.magnetBattery < 0.01f) {
                            hint = "ID_HINT_GEM_MAGNET_RECHARGE";
                            m_shopHilightItem = "CRYSTAL_MAGNET";
                        }
                    }
                }
            }
        }

        // Without an objective hint, the first affordable item in this fixed order is proposed,
        // and the UPGRADE text is used when a level is already owned.
        if(string.IsNullOrEmpty(hint)) {
            if(shop.CanAffordToBuy(profile, "CHARACTER_2")) {
                hint = "ID_PROPOSE_CHARACTER_2";
                m_shopHilightItem = "CHARACTER_2";
            }
            else if(shop.CanAffordToBuy(profile, "CHARACTER_3")) {
                hint = "ID_PROPOSE_CHARACTER_3";
                m_shopHilightItem = "CHARACTER_3";
            }
            else if(shop.CanAffordToBuy(profile, "CRYSTAL_BOOST_SAVIOUR")) {
                int level = profile.GetItemLevel("CRYSTAL_BOOST_SAVIOUR");
                if(level > 0) {
                    hint = "ID_PROPOSE_BOOST_KEEPER_UPGRADE";
                }
                else {
                    hint = "ID_PROPOSE_BOOST_KEEPER";
                }
                m_shopHilightItem = "CRYSTAL_BOOST_SAVIOUR";
            }
            else if(shop.CanAffordToBuy(profile, "CRYSTAL_MULTIPLIER_LEVEL")) {
                int level = profile.GetItemLevel("CRYSTAL_MULTIPLIER_LEVEL");
                if(level > 0) {
                    hint = "ID_PROPOSE_GEM_MULTIPLIER_UPGRADE";
                }
                else {
                    hint = "ID_PROPOSE_GEM_MULTIPLIER";
                }
                m_shopHilightItem = "CRYSTAL_MULTIPLIER_LEVEL";
            }
            else if(shop.CanAffordToBuy(profile, "CRYSTAL_MAGNET")) {
                int level = profile.GetItemLevel("CRYSTAL_MAGNET");
                if(level > 0) {
                    hint = "ID_PROPOSE_GEM_MAGNET_UPGRADE";
                }
                else {
                    hint = "ID_PROPOSE_GEM_MAGNET";
                }
                m_shopHilightItem = "CRYSTAL_MAGNET";
            }
            else if(shop.CanAffordToBuy(profile, "SHIELD_MAX")) {
                int level = profile.GetItemLevel("SHIELD_MAX");
                if(level > 0) {
                    hint = "ID_PROPOSE_SHIELD_UPGRADE";
                }
                else {
                    hint = "ID_PROPOSE_SHIELD";
                }
                m_shopHilightItem = "SHIELD_MAX";
            }
        }

        if(!string.IsNullOrEmpty(hint)) {
            m_zoneCompleteHint.text = locale.GetText(hint);
        }
        else {
            m_zoneCompleteHint.text = string.Empty;
        }

        // The panel stays inactive for two frames while texts are set and the table is
        // repositioned.
        yield return null;

        {
            m_levelCompleteTextProfit.text = "+" + JALTAVELUtility.FormatCredits(gameSession.m_crystalProfit);

            string textGems = string.Empty;
            m_zoneCompleteTextBalance.text = textGems + JALTAVELUtility.FormatCredits(gameSession.crystalsBalanceAtStart);
            m_zoneCompleteTable.Reposition();
            {
                // The anchor is asked for a single update instead of updating every frame.
                UIAnchorEx anch = m_zoneCompleteTable.GetComponent<UIAnchorEx>();
                anch.m_updateNow = true;
                anch.m_updateAlways = false;
            }
        }

        yield return null;

        m_uiZoneComplete.SetActive(true);

        {
            UIAnchorBase[] anchors = m_uiZoneComplete.GetComponentsInChildren<UIAnchorBase>();
            foreach(UIAnchorBase anchor in anchors) {
                anchor.UpdateNow();
            }

            // Stars stay hidden for one frame while all anchors update, then they are shown and
            // the layout is redone twice.
            ShowStars(false);
            yield return null;

            ShowStars(true);
            m_zoneCompleteTable.Reposition();
            {
                UIAnchorEx anch = m_zoneCompleteTable.GetComponent<UIAnchorEx>();
                anch.m_updateNow = true;
                anch.m_updateAlways = false;
            }
            foreach(UIAnchorBase anchor in anchors) {
                anchor.UpdateNow();
            }
            yield return null;

            foreach(UIAnchorBase anchor in anchors) {
                anchor.UpdateNow();
            }

            // When skipped, every wait in this sequence is dropped and the steps run within the
            // same frames.
            if(!m_zoneCompleteSkipped) {
                yield return new WaitForSeconds(1.0f);
            }
            if(gameState != GameState.ZoneComplete) {
                yield break;
            }

            // profit_end starts at the run's profit and grows by 100 per newly earned star; profit
            // 250 with two new stars gives 450.
            int profit_start = gameSession.m_crystalProfit;
            int profit_end = gameSession.m_crystalProfit;
            float time;



            // Animate texts
            for(int i=0; i<3; ++i) {
                Objective objective = mz.objectives[i];
                ObjectiveContainer oc = m_zoneCompleteObjective[i];
                // The row's label fades to full opacity over 0.1 seconds as it is revealed.
                TweenColor.Begin(oc.label.gameObject, 0.1f, colorFull);


                if(!m_zoneCompleteSkipped) {
                    yield return new WaitForSeconds(0.4f);
                }
                if(gameState != GameState.ZoneComplete) {
                    ShowStars(false);
                    yield break;
                }
                bool isCheckType;
                bool hasBeenChecked;
                oc.labelSecondary.text = mgr.GetObjectiveValueText(
                    objective,
                    out isCheckType,
                    out hasBeenChecked
                );

                // Objectives that report a check type get a check or fail mark. It is parented
                // beside "Mark Container", centred on that widget's bounds and scaled by the
                // container's x scale divided by 50.
                if(isCheckType) {
                    Transform checkPrefab = hasBeenChecked ? m_ingameAssets.m_zoneCompleteMarkCheck : m_ingameAssets.m_zoneCompleteMarkFail;
                    Transform t = Instantiate(checkPrefab) as Transform;

                    Vector3 orgScale = t.transform.localScale;
                    Transform parentT = oc.labelSecondary.transform.parent.Find("Mark Container");
                    orgScale *= parentT.localScale.x/50.0f;


                    t.transform.parent = parentT.parent;

                    Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(parentT);
                    t.transform.localScale = orgScale;
                    t.transform.position = bounds.center;

                    m_zoneCompleteObjective[i].checkSpawn = t.gameObject;
                }

                if(!m_zoneCompleteSkipped) {
                    yield return new WaitForSeconds(0.4f);
                }

                if(objective == Objective.UnderParTime) {
                    // A zero starting record counts as no record, so any time then shows New
                    // Record.
                    if(gameSession.m_gameTime < gameSession.m_timeRecordAtStart || gameSession.m_timeRecordAtStart == 0) {
                        GameObject go = Instantiate(m_levelCompleteTextNewRecord) as GameObject;
                        go.SetActive(true);
                        Vector3 orgScale = go.transform.localScale;
                        go.transform.parent = m_zoneCompleteObjective[i].labelSecondary.transform.parent;
                        go.transform.localScale = orgScale;

                        UIAnchorEx anch = go.GetComponent<UIAnchorEx>();
                        anch.mReference = m_zoneCompleteObjective[i].labelSecondary.transform;
                        anch.Update();

                        m_zoneCompleteObjective[i].newRecord = go;
                    }
                }

                if(gameState != GameState.ZoneComplete) {
                    yield break;
                }

                // A star is awarded only for objectives that were not flagged at session start but
                // are complete now. The particle star replaces the slot's star if that prefab is
                // set, and the bonus label is placed 50 units along local -z.
                bool wasCompleted = ((gameSession.m_starflagsAtStart & MapZone.ObjectiveFlag(objective)) != 0);
                bool nowCompleted = gameManager.ObjectiveCompleted(objective);
                if(!wasCompleted && nowCompleted) {
                    if(m_ingameAssets.m_levelCompleteStarParticles) {
                        UpdateStar(i, m_ingameAssets.m_levelCompleteStarParticles);
                    }

                    gameManager.PlayUISound(m_ingameAssets.m_soundStarGet);

                    GameObject go = Instantiate(m_levelCompleteTextBonus) as GameObject;
                    go.SetActive(true);
                    Vector3 orgScale = go.transform.localScale;
                    // Relies on starSpawn set by UpdateLevelCompleteStarsUI or by UpdateStar just
                    // above.
                    go.transform.parent = m_zoneCompleteObjective[i].starSpawn.parent;
                    go.transform.localScale = orgScale;
                    go.transform.localPosition = -Vector3.forward*50.0f;

                    m_zoneCompleteObjective[i].bonus = go;

                    time = Time.time;
                    profit_start = profit_end;
                    profit_end += 100;

                    m_levelCompleteTextProfit.text = "+" + JALTAVELUtility.FormatCredits(profit_end);
                    if(gameState != GameState.ZoneComplete) {
                        ShowStars(false);
                        yield break;
                    }
                }

                if(!m_zoneCompleteSkipped) {
                    yield return new WaitForSeconds(0.75f);
                }
                if(gameState != GameState.ZoneComplete) {
                    ShowStars(false);
                    yield break;
                }
            }
            if(!m_zoneCompleteSkipped) {
                yield return new WaitForSeconds(0.75f);
            }
            if(gameState != GameState.ZoneComplete) {
                yield break;
            }

            // Over 1.5 seconds the profit counts down to 0 while the balance counts up by the same
            // amount. Balance 1000 with profit 450 at alpha 0.5 shows +225 and 1225.
            time = Time.time;
            int balance_start = gameSession.crystalsBalanceAtStart;
            int balance_end = gameSession.crystalsBalanceAtStart + profit_end;

            profit_start = profit_end;
            profit_end = 0;

            // Animate text
            if(!m_zoneCompleteSkipped) {
                gameManager.PlayUISoundLoop(m_ingameAssets.m_soundGemTicker);
            }
            // Ends on skip, on a state change or after 1.5 seconds; the final balance is written
            // directly afterwards.
            while(!m_zoneCompleteSkipped && gameState == GameState.ZoneComplete) {
                float alpha = (Time.time - time) / 1.5f;
                if(alpha > 1f) {
                    break;
                }

                {
                    m_levelCompleteTextProfit.text = "+" + JALTAVELUtility.FormatCredits(
                        (int)Mathf.Lerp(profit_start, profit_end, alpha)
                    );

                    string textGems = string.Empty;
                    m_zoneCompleteTextBalance.text = textGems + JALTAVELUtility.FormatCredits(
                        (int)Mathf.Lerp(balance_start, balance_end, alpha)
                    );
                }

                yield return null;
            }
            // Stops the loop sound on every exit from the ticker, including skip and a state
            // change.
            gameManager.StopUISoundLoop();

            if(gameState != GameState.ZoneComplete) {
                yield break;
            }
            if(!m_zoneCompleteSkipped) {
                gameManager.PlayUISoundEnd(m_ingameAssets.m_soundGemTicker);
            }


            m_levelCompleteTextProfit.text = string.Empty;
            {
                string textGems = string.Empty;
                m_zoneCompleteTextBalance.text = textGems + JALTAVELUtility.FormatCredits(balance_end);
            }

            // Setting the flag here leaves it true after the sequence; only the last 2-second wait
            // remains.
            m_zoneCompleteSkipped = true;
            yield return new WaitForSeconds(2);
        }

        // Reached only when no check above ended the coroutine early.
        gameManager.NotifyLevelCompleteScreenEnded();
    }


    /// <summary>
    /// Scrolls the chapter pane to latestUnlockedChapter, which is 1-based, so it is turned into an
    /// index. With snapping 400 and chapter 3 the pane springs to x -800; a second later that
    /// chapter's button is updated as unlocked.
    /// </summary>
    private IEnumerator ChapterUnlockFunc() {
        m_uiChapterSelectorStats.SetActive(false);
        int chap = gameManager.latestUnlockedChapter-1;
        Vector3 newPos = -Vector3.right * (m_uiChapterSelectorScrollPane.snapping) * chap;
        SpringPanel.Begin(m_uiChapterSelectorScrollPane.gameObject, newPos, 3.0f);

        yield return new WaitForSeconds(1f);

        UpdateChapterSelectionButton(chap, true);


        yield return new WaitForSeconds(1f);


        gameManager.SetGameState(GameState.ChapterSelection);
    }
    #endregion LEVEL_COMPLETE

    /// <summary>
    /// Cycles zero to three dots every 0.75 seconds while in a loading state; when the state
    /// changes the last text stays.
    /// </summary>
    private IEnumerator LoadingText() {
        string baseText = locale.GetText("ID_LOADING");

        int count = 0;
        while(gameState == GameState.Loading || gameState == GameState.Loading_Chapter) {
            if(count == 0) {
                m_textLoading.text = baseText + string.Empty;
            }
            else if(count == 1) {
                m_textLoading.text = baseText + ".";
            }
            else if(count == 2) {
                m_textLoading.text = baseText + "..";
            }
            if(count == 3) {
                m_textLoading.text = baseText + "...";
            }

            yield return new WaitForSeconds(0.75f);
            count = (count+1)%4;
        }
    }

    #region SHOP
    /// <summary>
    /// Builds the shop list once, guarded by m_uiShop. Each enabled entry clones the header
    /// template (categories) or the item template, found by child paths. Clones start at the
    /// template's position and scale, and the grid's Reposition lays them out. The templates are
    /// destroyed afterwards, so the guard is what keeps a second build from failing.
    /// </summary>
    private void EnsureShopUI() {
        if(m_uiShop) {
            return;
        }
        m_uiShop = m_uiInstance.GetUIObject("Panel Shop");
        m_uiShopDraggablePanel = m_uiInstance.GetUIObject("DraggablePanel Shop").GetComponent<UIDraggablePanel>();

        m_uiShopDisabled = false;
        if(m_uiShopDisabled) {
            return;
        }

        GameObject shopTemp = m_uiInstance.GetUIObject("Shop Item");
        GameObject shopHeader = m_uiInstance.GetUIObject("Shop Header");

        m_shopTextCrystals = m_uiInstance.GetUIObject("Label Shop Gems").GetComponent<UILabel>();

        m_shopGemShopButton = m_uiShop.transform.Find("Button Get More").gameObject;

        Vector3 pos = shopTemp.transform.localPosition;
        Vector3 scale = shopTemp.transform.localScale;

        int count = (shop.m_entries.Count);
        for(int i=0; i<count; ++i) {
            ShopEntry item = shop.m_entries[i];
            // The struct is created before the enabled check; disabled entries are skipped and
            // never added.
            ButtonStruct bs = new ButtonStruct();
            if(!item.enabled) {
                continue;
            }

            GameObject go;
            if(item.type == ShopEntry.ItemType.Category) {
                go = Instantiate(shopHeader) as GameObject;
                bs.label = go.transform.Find("Label Title").GetComponent<UILabel>();
                bs.label.text = locale.GetText(item.id);
            }
            else {
                go = Instantiate(shopTemp) as GameObject;

                bs.desc = go.transform.Find("Desc/Label Desc").GetComponent<UILabel>();
                bs.label = go.transform.Find("Title/Label Title").GetComponent<UILabel>();
                bs.labelMisc = go.transform.Find("Label Misc").GetComponent<UILabel>();
                bs.labelBought = go.transform.Find("Label Bought").GetComponent<UILabel>();
                bs.labelLevel = go.transform.Find("Label Level").GetComponent<UILabel>();
                bs.labelCharges = go.transform.Find("Label Charges").GetComponent<UILabel>();

                bs.iconSprite = go.transform.Find("Icon/Sprite Icon").GetComponent<UISprite>();

                bs.buttonBuy = go.transform.Find("Buy/Button").gameObject;
                bs.buttonRecharge = go.transform.Find("Recharge/Button").gameObject;
                bs.buttonBuyLabel = bs.buttonBuy.transform.Find("Label").GetComponent<UILabel>();
                bs.buttonRechargeLabel = bs.buttonRecharge.transform.Find("Label").GetComponent<UILabel>();
                bs.buttonBuyGem = bs.buttonBuy.transform.Find("Sprite Gem");
                bs.buttonRechargeGem = bs.buttonRecharge.transform.Find("Sprite Gem");

                bs.desc.text = locale.GetText(item.desc);

                bs.indicatorSprites.Clear();
                bs.indicatorSpritesRecharge.Clear();
                // Each item expects five indicator sprites under both Buy and Recharge, named
                // Indicator 1 to 5.
                for(int j=0; j<5; ++j) {
                    Transform t = go.transform.Find("Buy/Indicators/Indicator "+(j+1));
                    bs.indicatorSprites.Add(t.GetComponent<UISprite>());
                    t = go.transform.Find("Recharge/Indicators/Indicator "+(j+1));
                    bs.indicatorSpritesRecharge.Add(t.GetComponent<UISprite>());
                }
            }

            // Names use the index in shop.m_entries, so skipped entries leave gaps in the
            // numbering.
            go.name = "Item "+i;

            Vector3 p = pos;
            go.transform.parent = shopTemp.transform.parent;
            go.transform.localPosition = p;
            go.transform.localScale = scale;
            bs.se = item;
            bs.item = go;
            m_shopButtons.Add(bs);

            // Each button is filled as soon as it is added, before the grid is repositioned.
            UpdateShopButton(bs);
        }

        Destroy(shopTemp);
        Destroy(shopHeader);

        UIList list = m_uiInstance.GetUIObject("Grid Shop").GetComponent<UIList>();
        list.Reposition();
    }

    private void InitShopButtons() {
        EnsureShopUI();
        UpdateShopUI();
    }

    /// <summary>
    /// Calls EnsureShopUI first, so it can run before the shop was ever opened. It refreshes every
    /// button and the crystal count.
    /// </summary>
    private void UpdateShopUI() {
        EnsureShopUI();
        if(m_uiShopDisabled) {
            return;
        }
        int count = m_shopButtons.Count;
        for(int i=0; i<count; ++i) {
            ButtonStruct bs = m_shopButtons[i];
            UpdateShopButton(bs);
        }

        m_shopTextCrystals.text = JALTAVELUtility.FormatCredits(profile.crystals);
    }

    /// <summary>
    /// Unlike UpdateShopUI this calls no Ensure method, so m_prestartTextCrystals must already be
    /// assigned.
    /// </summary>
    private void UpdatePrestartUI() {
        if(m_uiShopDisabled) {
            return;
        }
        int count = m_prestartShopButtons.Count;
        for(int i=0; i<count; ++i) {
            ButtonStruct bs = m_prestartShopButtons[i];
            UpdateShopButton(bs);
        }

        m_prestartTextCrystals.text = JALTAVELUtility.FormatCredits(profile.crystals);
    }

    #endregion
}
