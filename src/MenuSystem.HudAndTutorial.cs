/*
 * Drives the in-game HUD and the first-chapter tutorial for the menu system. It draws heart and
 * shield slots, fading or pulsing the slot just lost. It spawns floating stride-reward labels that
 * AnimStrideText hands back to m_crystalStrideCache for reuse, and runs timed countdowns for
 * resurrection and endless intermissions. For the tutorial, BeginTutorialLogic fills
 * m_tutorialHilightTargets and starts TutorialFunc by name; HideTutorial stops it by that same
 * name, and CompleteTutorial calls HideTutorial. Tutorial progress lives in the profile keys
 * "tutorialComplete" and "tutorialRunning", so each phase can begin only after the one before it
 * is stored as complete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class MenuSystem : JALTAVELMonoBehaviour {
  
  /// <summary>
  /// Rebuilds every heart and shield slot each call. Only the branch matching
  /// gameManager.lastHitpointTarget can add an extra slot, so at most one of shields or hearts
  /// shows a lost icon. With show false, all slots are deactivated.
  /// </summary>
  private void ShowHealthProgressBars(bool show) {
    int shieldTotal = profile.shields;
    int shieldCur = shieldTotal;
    int hitpointsTotal = character.hitpoints;
    int hitpointsCur = hitpointsTotal;

    float time = gameManager.timeSinceLastTookDamage;
    float durationShields = gameData.m_damageIntervalShields;
    float durationHitpoints = 1f;
    float lostAlpha = 1f;
    if (gameManager.lastHitpointTarget == HitpointTarget.Shield) {
      if (time > durationShields) {
        // lostAlpha falls by 1 per second after the duration ends. For example, with a duration of
        // 0.5 and time 1.2, lostAlpha is 0.3, so the extra slot lasts until 0.9 s past the
        // duration.
        lostAlpha = 1f - (time - durationShields);
      }
      // While lostAlpha stays above 0.1, one extra slot is counted as present so the
      // icon just lost stays visible and fades out instead of vanishing at once.
      if (lostAlpha > 0.1f) {
        shieldCur++;
      }
    }
    if (gameManager.lastHitpointTarget == HitpointTarget.Default) {
      if (time > durationHitpoints) {
        lostAlpha = 1f - (time - durationHitpoints);
      }
      if (lostAlpha > 0.1f) {
        hitpointsCur++;
      }
    }
    
    // Exactly MAX_HEARTS indicator slots are read from m_ingameHearts; shields or hitpoints above
    // that are not drawn.
    for (int i = 0; i < MAX_HEARTS; i++) {
			HeartShieldContainer container = m_ingameHearts[i];
      // SHIELDS
      bool shieldNowShow = show && i < shieldCur;
      if (shieldNowShow) {
        container.shield.gameObject.SetActive(true);
        // This is true only for the extra slot added above. Its alpha is (duration - time) * 2:
        // 0.25 s before the duration ends gives 0.5, and at or past the end it clamps to 0 while
        // the slot stays active.
        if (shieldTotal < shieldCur && i == shieldCur - 1) {
          container.shield.transform.parent.localScale = Vector3.one * (Mathf.Lerp(1f, 1.2f, gameManager.shieldLostAnimationModifier));
          float alpha = Mathf.Clamp01((durationShields - time) * 2f);
          container.shield.color = new Color(1f, 1f, 1f, alpha);
        } else {
          container.shield.color = new Color(1f, 1f, 1f, 1f);
        }
      } else {
        container.shield.gameObject.SetActive(false);
      }
      // HEARTS
      bool heartNowShow = show && i < hitpointsCur;
      if (heartNowShow) {
        container.heart.gameObject.SetActive(true);
        // The counts are equal only when no lost heart was added, so lastHeart is false on the
        // frame a heart is being lost.
        bool lastHeart = (hitpointsCur == hitpointsTotal);
        // The animated slot is either the heart just lost, or the single remaining heart when
        // nothing was just lost, which then pulses as a low-health warning.
        if ((hitpointsTotal < hitpointsCur && i == hitpointsCur - 1) || (hitpointsCur == 1 && hitpointsCur == hitpointsTotal)) {
          // Sin runs at 2 Hz. Peaks above 0.5 are reflected as 1 - x, which limits the range to
          // [-1, 0.5], and (x + 1) / 1.5 then maps it to [0, 1] for the 1 to 1.2 scale lerp.
          float pulseFunc = Mathf.Sin(Time.time * Mathf.PI * 2 * 2);
          if (pulseFunc > 0.5f) {
            pulseFunc = 1f - pulseFunc;
          }
          pulseFunc = (pulseFunc + 1f) / 1.5f;
          container.heart.transform.parent.localScale = Vector3.one * (Mathf.Lerp(1f, 1.2f, pulseFunc));
          float alpha = Mathf.Clamp01((durationHitpoints - time) * 2f);
          // The lone remaining heart keeps full opacity; only a heart being lost fades out.
          if (lastHeart) {
            alpha = 1f;
          }
          container.heart.color = new Color(1f, 1f, 1f, alpha);
        } else {
          container.heart.color = new Color(1f, 1f, 1f, 1f);
        }
      } else {
        container.heart.gameObject.SetActive(false);
      }
    }
  }
  
  private void ShowBatteryProgressBar(bool reallyShow) {
    Debug.LogError("TBI");
  }
  
  /// <summary>
  /// Shows a floating reward label near the world position of a stride. A non-positive profit
  /// produces nothing.
  /// </summary>
  private void OnCrystalStrideEnded(int value, int profit, Vector3 pos, bool perfectStride) {
    if (profit <= 0) {
      return;
    }
    if (!uiCamera) {
      uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("GUI"));
    }
    Vector3 viewportPos = followingCamera.GetComponent<Camera>().WorldToViewportPoint(pos);
    viewportPos.z = 0f;
    // Clamping to 0.1 to 0.9 keeps the label inside a screen margin even when the stride ends
    // off-screen.
    viewportPos.x = Mathf.Clamp(viewportPos.x, 0.1f, 0.9f);
    viewportPos.y = Mathf.Clamp(viewportPos.y, 0.1f, 0.9f);
    Vector3 guiPos = uiCamera.ViewportToWorldPoint(viewportPos);
    Transform tc = null;
    // Reuses the most recently cached label, taken from the end of the list, or instantiates a new
    // one when the cache is empty. AnimStrideText adds the label back to the cache after its
    // animation.
    int cacheIndex = m_crystalStrideCache.Count;
    if (cacheIndex > 0) {
      tc = m_crystalStrideCache[cacheIndex - 1];
      m_crystalStrideCache.RemoveAt(cacheIndex - 1);
      tc.gameObject.SetActive(true);
    } else {
      tc = Instantiate(m_ingameAssets.m_crystalStridePrefab) as Transform;
    }
    tc.parent = m_uiIngame.transform;
    tc.position = guiPos;
    UILabel label = tc.GetComponent<UILabel>();
    string text = string.Empty;
    // A perfect stride shows the profit as seconds and skips the level name.
    if (perfectStride) {
			text += "PERFECT +" + profit + " sec";
		} else {
			text = "+" + profit;
			string levelTextName = null;
			List<GameData.StrideLevel> strideLevels = gameData.m_strideLevels;
			// The loop stops at the first level whose value is above the stride value, so it keeps
			// the last level in the leading run that is at or below it. With level values 10, 20
			// and 30 and a value of 25, it picks the textId of the 20 level.
			for (int i = 0; i < strideLevels.Count; i++) {
				GameData.StrideLevel l = strideLevels[i];
				if (value >= l.value) {
					levelTextName = l.textId;
				} else {
					break;
				}
			}
			if (!string.IsNullOrEmpty(levelTextName)) {
				text += " " + (locale.GetText(levelTextName));
			}
		}
    label.text = text;
    StartCoroutine(AnimStrideText(label));
  }
  
  private IEnumerator AnimStrideText(UILabel text) {
    float timeNow = Time.time;
    // The drift is (-30, 90) units per second at a screen height of 768 and scales linearly with
    // Screen.height.
    Vector3 dir = (Vector3.up * 90f + Vector3.right * -30f) / 768f * Screen.height;
    float duration = 1f;
    Color col = text.color;
    Transform t = text.transform;
    Vector3 pos = t.localPosition;
    while (true) {
      yield return null;
      pos += dir * Time.deltaTime;
      t.localPosition = pos;
      float time = Time.time - timeNow;
      if (time > duration) {
        break;
      } else {
        // Alpha falls linearly from 1 to 0 over the one-second duration while the label keeps
        // drifting.
        float alpha = 1f - time / duration;
        col.a = alpha;
        text.color = col;
      }
    }
    // The label is deactivated and returned to m_crystalStrideCache instead of being destroyed.
    t.gameObject.SetActive(false);
    m_crystalStrideCache.Add(t);
    yield return null;
  }

  internal void AddPopupNotification(string p) {
    // The entry is text-only, with Notification.None and an empty icon. Note the constructor's
    // argument order of notification, icon, text.
    m_popupNotificationQueue.Add(new NotificationEntry(GameManager.Notification.None, string.Empty, p));
  }
  
  internal void StartResurrectCounter() {
    StartCoroutine(ResurrectCounterFunc());
  }
  
  /// <summary>
  /// Counts 3, 2, 1 at 0.8 s each with a tick sound, then shows GO with its own sound for 2 s and
  /// destroys the counter, 4.4 s in all. m_uiAlwaysOn is activated so the counter can be seen, and
  /// a local z of -20 places it in front.
  /// </summary>
  private IEnumerator ResurrectCounterFunc() {
    Transform countCloner = Instantiate(m_ingameAssets.m_resurrectCounterPrefab) as Transform;
    Vector3 origScale = countCloner.localScale;
    m_uiAlwaysOn.SetActive(true);
    countCloner.parent = m_uiAlwaysOn.transform;
    countCloner.localPosition = Vector3.forward * -20f;
    countCloner.localScale = origScale;
    UILabel label = countCloner.GetComponentInChildren<UILabel>();
    gameManager.PlayUISound(m_ingameAssets.m_soundResurrectCount);
    label.text = "3";
    yield return new WaitForSeconds(0.8f);
    gameManager.PlayUISound(m_ingameAssets.m_soundResurrectCount);
    label.text = "2";
    yield return new WaitForSeconds(0.8f);
    gameManager.PlayUISound(m_ingameAssets.m_soundResurrectCount);
    label.text = "1";
    yield return new WaitForSeconds(0.8f);
    gameManager.PlayUISound(m_ingameAssets.m_soundResurrectCountGO);
    label.text = "GO!";
    yield return new WaitForSeconds(2f);
    Destroy(countCloner.gameObject);
  }
  
  private void BeginTutorialLogic(int phase) {
    // The tutorial exists only in chapter 1. A phase starts only when the stored completed phase
    // is exactly phase - 1, so phases can't be skipped or repeated.
    if (gameManager.currentChapter != 1) {
      return;
    }
    int phaseComplete = profile.kvpInt("tutorialComplete");
    if (phaseComplete == phase - 1) {
      // This string-based stop pairs with the string-based StartCoroutine below; a
      // method-reference start could not be stopped this way.
      StopCoroutine("TutorialFunc");
      // The tutorial UI objects are looked up once. The check relies on m_uiTutorialPanel being
      // set together with the other four.
      if (m_uiTutorialPanel == null) {
        m_uiTutorialPanel = m_uiInstance.GetUIObject("Panel Tutorial");
        m_tutorialHilight = m_uiInstance.GetUIObject("Tutorial Hilight");
        m_tutorialGroup = m_uiInstance.GetUIObject("Group Tutorial").transform;
        m_tutorialText = m_uiInstance.GetUIObject("Tutorial Text").GetComponent<UILabel>();
        m_tutorialBorder = m_uiInstance.GetUIObject("Tutorial Border").GetComponent<UISlicedSprite>();
      }
      ChapterData currentChapterData = gameManager.GetChapterData(1);
      m_tutorialHilightTargets.Clear();
      bool startTutorial = false;
      switch (phase) {
      case 1:
        m_tutorialHilightTargets.Add(m_zoneSelectionGoButton);
        startTutorial = true;
        break;
      case 2:
        MapHex hex = MapZoneToMapHex(currentChapterData.GetMapZone(1, 5, false));
        if (hex) {
          m_tutorialHilightTargets.Add(hex.m_highlight.gameObject);
        }
        startTutorial = true;
        break;
      // Phase 3 starts only once zone (1, 1, 5) is completed, but its two hexes are still
      // collected either way.
      case 3:
        ZoneState firstZone = profile.GetZoneState(1, 1, 5);
        if (firstZone.level == ZoneStateLevel.Completed) {
          startTutorial = true;
        }
        MapHex hex1 = MapZoneToMapHex(currentChapterData.GetMapZone(2, 4, false));
        if (hex1) {
          m_tutorialHilightTargets.Add(hex1.m_highlight.gameObject);
        }
        MapHex hex2 = MapZoneToMapHex(currentChapterData.GetMapZone(2, 6, false));
        if (hex2) {
          m_tutorialHilightTargets.Add(hex2.m_highlight.gameObject);
        }
        break;
      case 4:
        // Collects visible but locked zones that need keys. The tutorial starts if at least one
        // exists, and the keys group is appended after that check.
        foreach (MapZone zone in currentChapterData.mapZones) {
          if (zone.type == MapZoneType.None || zone.keysNeeded == 0) {
            continue;
          }
          ZoneState zoneState = profile.GetZoneState(1, zone);
          if (zoneState.level != ZoneStateLevel.VisibleAndLocked) {
            continue;
          }
          MapHex zoneHex = MapZoneToMapHex(zone);
          if (zoneHex) {
            m_tutorialHilightTargets.Add(zoneHex.m_highlight.gameObject);
          }
        }
        if (m_tutorialHilightTargets.Count > 0) {
          startTutorial = true;
        }
        m_tutorialHilightTargets.Add(m_zoneSelectionGroupKeys);
        break;
      case 5:
        // Collects finish zones plus token zones whose state is above VisibleAndLocked. At least
        // two such hexes are needed before the fuel-container group is appended.
        foreach (MapZone zone in currentChapterData.mapZones) {
          if (zone.type == MapZoneType.None || (!zone.token && zone.type != MapZoneType.Finish)) {
            continue;
          }
          ZoneState zoneState = profile.GetZoneState(1, zone);
          if (zone.token && zoneState.level <= ZoneStateLevel.VisibleAndLocked) {
            continue;
          }
          MapHex zoneHex = MapZoneToMapHex(zone);
          if (zoneHex) {
            m_tutorialHilightTargets.Add(zoneHex.m_highlight.gameObject);
          }
        }
        if (m_tutorialHilightTargets.Count >= 2) {
          startTutorial = true;
        }
        m_tutorialHilightTargets.Add(m_zoneSelectionGroupFuelContainers);
        break;
      }
      // A failed hex lookup can leave the target list empty, for example in phase 2, and then
      // nothing starts.
      if (startTutorial && m_tutorialHilightTargets.Count > 0) {
        Debug.Log("Tutorial " + phase);
        m_tutorialText.text = locale.GetText("ID_TUTORIAL_" + phase);
        m_uiTutorialPanel.SetActive(true);
        StartCoroutine("TutorialFunc");
        // The running phase is recorded so that CompleteTutorial ignores completions of any other
        // phase.
        profile.kvpInt("tutorialRunning", phase);
      }
    }
  }
  
  private void HideTutorial() {
    if (m_uiTutorialPanel) {
      m_uiTutorialPanel.SetActive(false);
    }
    StopCoroutine("TutorialFunc");
  }
  
  /// <summary>
  /// Only the phase recorded as running can be completed. Storing it as complete is what allows
  /// BeginTutorialLogic(phase + 1) to proceed; "tutorialRunning" is left as it is.
  /// </summary>
  private void CompleteTutorial(int phase) {
    int currentPhase = profile.kvpInt("tutorialRunning");
    if (currentPhase == phase) {
      profile.kvpInt("tutorialComplete", phase);
      HideTutorial();
    }
  }
  
  private IEnumerator TutorialFunc() {
    Transform box = m_tutorialHilight.transform.Find("Box");
    int guiLayer = LayerMask.NameToLayer("GUI");
    Camera camGUI = NGUITools.FindCameraForLayer(guiLayer);
    Camera camMenu = mainMenuCamera.camera;
    Bounds boundsWorld = new Bounds();
    Bounds boundsRelative = new Bounds();
    float lastTimeSwitched = 0f;
    int currentIndex = -1;
    float popupScale = 0.2f;
    float popupVelocity = 1f;
    // Everything is hidden first, and the anchor is updated at full scale. After 0.5 s the text is
    // enabled at almost zero alpha for two frames, and only then is the border's layout updated
    // and the group shrunk to the starting pop-up scale.
    m_tutorialText.enabled = false;
    m_tutorialBorder.enabled = false;
    m_tutorialHilight.SetActive(false);
    m_tutorialGroup.localScale = Vector3.one;
    m_tutorialGroup.GetComponent<UIAnchorEx>().UpdateNow();
    yield return new WaitForSeconds(0.5f);
    m_tutorialText.enabled = true;
    m_tutorialText.color = new Color(0f, 0f, 0f, 0.01f);
    yield return null;
    yield return null;

    m_tutorialBorder.enabled = true;
    m_tutorialBorder.GetComponent<UILayout>().UpdateNow();
    m_tutorialGroup.localScale = Vector3.one * popupScale;
    m_tutorialText.color = Color.white;
    // The loop runs until the target list is emptied; the coroutine is otherwise ended by
    // StopCoroutine.
    while (m_tutorialHilightTargets.Count > 0) {
      GameObject target = null;
      // Moves round-robin to the next target at most once per second. With a single target, only
      // the first pick happens.
      if (Time.time - lastTimeSwitched > 1f) {
        if (currentIndex < 0 || m_tutorialHilightTargets.Count > 1) {
          lastTimeSwitched = Time.time;
          currentIndex = (currentIndex + 1) % m_tutorialHilightTargets.Count;
          target = m_tutorialHilightTargets[currentIndex];
          // A null target still records the switch time, so the highlight does not move for the
          // next second.
          if (target == null) {
            yield return null;
            continue;
          }
          boundsWorld = NGUIMath.CalculateAbsoluteWidgetBounds(target.transform);
          boundsRelative = NGUIMath.CalculateRelativeWidgetBounds(target.transform.parent, target.transform);
          m_tutorialHilight.SetActive(true);
        }
      }
      target = m_tutorialHilightTargets[currentIndex];
      if (target == null) {
        yield return null;
      } else {
        Vector3 wposGUI = Vector3.zero;
        // Targets outside the GUI layer, such as map hexes seen by the menu camera, are projected
        // through viewport space into the GUI camera and get a box 10% of screen height. GUI
        // widgets use the bounds captured when the target was chosen.
        if (target.layer != guiLayer) {
          Vector3 wpos = target.transform.position;
          Vector3 vpos = camMenu.WorldToViewportPoint(wpos);
          wposGUI = camGUI.ViewportToWorldPoint(vpos);
          box.localScale = Vector3.one * Screen.height * 0.1f;
        } else {
          wposGUI = boundsWorld.center;
          Vector3 scale = boundsRelative.size;
          box.localScale = scale;
        }
        m_tutorialHilight.transform.position = wposGUI;
        Vector3 pos = m_tutorialHilight.transform.localPosition;
        pos.z = -150f;
        m_tutorialHilight.transform.localPosition = pos;
        yield return null;
        
        // A damped spring pulls popupScale from 0.2 toward 1, updating scale by half-steps before
        // and after the velocity. Raising m_popupAnimDamp to deltaTime keeps the damping per
        // second instead of per frame.
        float targetScale = 1f;
        float force = targetScale - popupScale;
        popupScale += popupVelocity * Time.deltaTime * 0.5f;
        popupVelocity += force * 0.25f * Time.deltaTime * m_popupAnimVelocity;
        float dampFactor = Mathf.Pow(m_popupAnimDamp, Time.deltaTime);
        popupVelocity *= dampFactor;
        popupScale += popupVelocity * Time.deltaTime * 0.5f;
        m_tutorialGroup.localScale = Vector3.one * popupScale;
      }
    }
  }
  
  /// <summary>
  /// After 1 s, the balance counts up while the profit counts down over 1 s. With 100 crystals and
  /// a profit of 40, the halfway point shows 120 and +20. Afterwards the exact end balance is shown
  /// and the profit text is cleared. The profile itself is not changed here.
  /// </summary>
  private IEnumerator EndlessIntermissionFunc() {
    int balanceStart = profile.crystals;
    int balanceEnd = profile.crystals + gameSession.m_crystalProfit;
    int profitStart = gameSession.m_crystalProfit;
    int profitEnd = 0;
    m_endlessTextBalance.text = JALTAVELUtility.FormatCredits(balanceStart);
    m_endlessTextProfit.text = "+" + JALTAVELUtility.FormatCredits(profitStart);
    yield return new WaitForSeconds(1f);
    float timeStarted = Time.time;
    while (Time.time - timeStarted < 1f) {
      float alpha = (Time.time - timeStarted) / 1f;
      m_endlessTextBalance.text = JALTAVELUtility.FormatCredits(Mathf.RoundToInt(Mathf.Lerp(balanceStart, balanceEnd, alpha)));
      m_endlessTextProfit.text = "+" + JALTAVELUtility.FormatCredits(Mathf.RoundToInt(Mathf.Lerp(profitStart, profitEnd, alpha)));
      yield return null;
    }
    m_endlessTextBalance.text = JALTAVELUtility.FormatCredits(balanceEnd);
    m_endlessTextProfit.text = string.Empty;
  }
  
  /// <summary>
  /// Leaves the counter blank for 1 s, then shows 3, 2, 1 and GO one second apart.
  /// </summary>
  private IEnumerator EndlessIntermissionCounterFunc() {
    m_endlessTextCounter.text = string.Empty;
    yield return new WaitForSeconds(1f);
    m_endlessTextCounter.text = locale.GetText("ID_TOURNAMENT_COUNTER", 3);
    yield return new WaitForSeconds(1f);
    m_endlessTextCounter.text = locale.GetText("ID_TOURNAMENT_COUNTER", 2);
    yield return new WaitForSeconds(1f);
    m_endlessTextCounter.text = locale.GetText("ID_TOURNAMENT_COUNTER", 1);
    yield return new WaitForSeconds(1f);
    m_endlessTextCounter.text = locale.GetText("ID_TOURNAMENT_GO");
  }
  
  private enum BurstlyBannerId {
    None = 0,
    BottomBanner1 = 1,
    TopBanner1 = 2,
    BottomBanner2 = 3,
    TopBanner2 = 4
  }
  
  /// <summary>
  /// param carries the new banner height; bannerIndex is only logged. Sizes are re-applied with the
  /// current visibility of "Panel Banners", treated as hidden when that object is missing. A parse
  /// failure leaves m_bannerHeight unchanged.
  /// </summary>
  public void BannerSizeChanged(int bannerIndex, string param) {
    int idx;
    if (int.TryParse(param, out idx)) {
      Debug.Log("Setting banner " + bannerIndex + " to " + idx);
      m_bannerHeight = idx;
      GameObject banners = m_uiInstance.GetUIObject("Panel Banners");
      bool show = banners != null && banners.activeSelf;
      SetBannerSizes(show);
    } else {
      Debug.LogError("couldn't parse height");
    }
  }

  public class BestPathNode {
    public Transform instance;
    public Transform a;
    public Transform b;
    public float alpha;
    public Vector3 dis1;
    public Vector3 dis2;
  }
  
  public class NotificationEntry {
    public string text;
    public string icon;
    public GameManager.Notification notification;
    
    public NotificationEntry(GameManager.Notification _notification, string _icon, string _text) {
      notification = _notification;
      text = _text;
      icon = _icon;
    }
  }
  
  public class HeartShieldContainer {
    public Transform root;
    public UISprite heart;
    public UISprite shield;
  }
  
  public enum AtlasRefs {
    Ingame,
    ChapterSet1,
    ChapterSet2
  }
  
  public enum FontRefs {
    PT,
    Foo,
    FooLarge
  }
  
  private IEnumerator PopupTestImpl() {
    // Queues ten two-line popups 7.5 s apart.
    for (int i = 0; i < 10; i++) {
      AddPopupNotification("Test Popup #" + (i + 1) + "\nMULTILINE!");
      yield return new WaitForSeconds(7.5f);
    }
  }
  
  /// <summary>
  /// State 0 or below hides the button, and states 1 to 4 pick the cost text. A state above 4 shows
  /// the button with whatever text it already had.
  /// </summary>
  internal void ShowIngameRecharge(int state, int cost) {
    Debug.Log("ShowIngameRecharge " + state);
    bool show = state >= 1;
    if (state == 1) {
      m_ingameButtonRechargeText.text = locale.GetText("ID_INGAME_RECHARGE_MAGNET", JALTAVELUtility.FormatCredits(cost));
    } else if (state == 2) {
      m_ingameButtonRechargeText.text = locale.GetText("ID_INGAME_RECHARGE_SHIELDS", JALTAVELUtility.FormatCredits(cost));
    } else if (state == 3) {
      m_ingameButtonRechargeText.text = locale.GetText("ID_INGAME_RECHARGE_BOOST_BATTERY", JALTAVELUtility.FormatCredits(cost));
    } else if (state == 4) {
     m_ingameButtonRechargeText.text = locale.GetText("ID_INGAME_RECHARGE_QUICK_BOOST", JALTAVELUtility.FormatCredits(cost));
    }
    m_ingameButtonRecharge.SetActive(show);
  }
}
