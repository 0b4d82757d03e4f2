/*
 * Shows a zone's three objectives, with one star each, on a panel that slides between hidden,
 * in-game and zone-selection heights. Game-state changes show or hide the panel. SetVisible starts
 * the Animate coroutine, which tweens the panel to its target height, places pending stars once
 * the panel is at in-game height and hides it again when its time runs out. Update cycles which of
 * the three objectives is shown every three real seconds. The UI objects are looked up by name
 * once, by EnsureDisplayBuilt, which the entry points call before they touch any of those fields.
 */
using System.Collections;
using UnityEngine;

public class ObjectiveDisplay : JALTAVELMonoBehaviour
{
    /// <summary>
    /// targetY turns each value into a height, and SetSizes makes the in-game height half of the
    /// zone-selection height.
    /// </summary>
    protected enum ObjectiveDisplayTarget
    {
        Hidden, // Hidden at the bottom of screen
        VisibleIngame, // Visible at medium-height (in-game)
        VisibleZoneSelection, // Visible at highest height (zone selection)
    }

    protected GameObject m_ui;

    /// <summary>
    /// These arrays have three slots, one per objective, and each index matches the index into
    /// mz.objectives.
    /// </summary>
    protected UILabel[] m_mapDetailsObjectiveText = new UILabel[3];
    /// <summary>
    /// Index 0 to 2 of the only objective whose text and star are active.
    /// </summary>
    protected int m_currentlyShowing = 0;
    protected Transform[] m_mapObjectiveStarLocator = new Transform[3];
    protected Transform[] m_mapDetailsStars = new Transform[3];
    /// <summary>
    /// Star prefab per slot, to be spawned later by Animate once the panel rests at in-game height;
    /// null means nothing is pending.
    /// </summary>
    protected Transform[] m_pendingStar = new Transform[3];
    /// <summary>
    /// Real time of the last rotation; the very low start value makes the first Update in a valid
    /// state rotate at once.
    /// </summary>
    protected float m_lastTimeRotatedObjective = -10000.0f;
    protected GameObject m_objectivesContainer;
    protected Transform m_objectivesBG;
    protected GameObject m_textTime;
    private bool m_displayBuilt = false;

    protected ObjectiveDisplayTarget m_targetY = ObjectiveDisplayTarget.Hidden;
    protected bool m_animating;
    /// <summary>
    /// These three are set by SetSizes; m_visibleY stays 0 until then, and Animate reads that as
    /// not yet measured.
    /// </summary>
    private float m_hiddenY;
    private float m_visibleY;
    private float m_visibleYingame;


    /// <summary>
    /// Hidden, and any other value, gives m_hiddenY.
    /// </summary>
    protected float targetY
    {
        get
        {
            if (m_targetY == ObjectiveDisplayTarget.VisibleIngame)
                return m_visibleYingame;
            if (m_targetY == ObjectiveDisplayTarget.VisibleZoneSelection)
                return m_visibleY;
            return m_hiddenY;
        }
    }

    /// <summary>
    /// Time.time when SetVisible last ran; together with m_timeVisible it sets when the panel hides
    /// by itself.
    /// </summary>
    private float m_lastTimeWasSetVisible;
    /// <summary>
    /// Seconds to stay shown: 0 means no auto-hide, and a negative value ends Animate's loop after
    /// one pass.
    /// </summary>
    private float m_timeVisible;
    /// <summary>
    /// One-shot request, consumed and cleared by Animate.
    /// </summary>
    private bool m_snap;

    public void Start()
    {
        gameManager.onGameStateChanged += OnGameStateChanged;
    }

    /// <summary>
    /// The four states in which the panel may be shown; Animate stops and Update does nothing
    /// outside them.
    /// </summary>
    private bool IsValidGameState(GameState newState)
    {
        return newState == GameState.ZoneSelection ||
                newState == GameState.Running ||
                newState == GameState.Paused ||
                newState == GameState.Starting;
    }

    /// <summary>
    /// Leaving one of the four states for a state outside them hides the panel, and entering one
    /// shows it; moving between two of them only shows it.
    /// </summary>
    private void OnGameStateChanged(GameState oldState, GameState newState)
    {
        switch (oldState)
        {
            case GameState.ZoneSelection:
            case GameState.Paused:
            case GameState.Starting:
            case GameState.Running:
                if (!IsValidGameState(newState))
                {
                    SetToolkitVisibility(false);
                }
                break;
        }

        switch (newState)
        {
            case GameState.ZoneSelection:
            case GameState.Paused:
            case GameState.Starting:
            case GameState.Running:
                EnsureDisplayBuilt();
                SetToolkitVisibility(true);
                break;
        }
    }

    protected void SetToolkitVisibility(bool vis)
    {
        EnsureDisplayBuilt();

        m_ui.SetActive(vis);
        // The time label appears only during zone selection.
        m_textTime.SetActive(gameState == GameState.ZoneSelection && vis);

        // A star slot is active only when showing and when it is the current objective; empty
        // slots are skipped.
        for (int i = 0; i < m_mapDetailsStars.Length; i++)
        {
            Transform mapDetailsStar = m_mapDetailsStars[i];
            bool visible = vis && (i == m_currentlyShowing);
            if (mapDetailsStar)
                mapDetailsStar.gameObject.SetActive(visible);
        }
    }

    protected void SetSizes()
    {
        // Heights come from the background's y scale, rounded down, e.g. scale 75 gives 75 for
        // zone selection and 37 in-game (37.5 rounded down).
        m_visibleY = Mathf.FloorToInt(m_objectivesBG.localScale.y);
        m_visibleYingame = Mathf.FloorToInt(m_objectivesBG.localScale.y * 0.5f);
        m_hiddenY = 0;
    }

    protected void EnsureDisplayBuilt()
    {
        if (!m_displayBuilt)
        {
            UIEventRelay relay = gameManager.menuSystem.uiInstance;
            m_ui = relay.GetUIObject("Panel Objectives");
            m_objectivesContainer = relay.GetUIObject("Objectives");
            m_objectivesBG = relay.GetUIObject("Objectives BG").transform;
            m_textTime = relay.GetUIObject("Label Objective Time");
            m_mapDetailsObjectiveText[0] = relay.GetUIObject("Label Objective Text 0").GetComponent<UILabel>();
            m_mapDetailsObjectiveText[1] = relay.GetUIObject("Label Objective Text 1").GetComponent<UILabel>();
            m_mapDetailsObjectiveText[2] = relay.GetUIObject("Label Objective Text 2").GetComponent<UILabel>();
            m_mapObjectiveStarLocator[0] = relay.GetUIObject("Objective Star 0").transform;
            m_mapObjectiveStarLocator[1] = relay.GetUIObject("Objective Star 1").transform;
            m_mapObjectiveStarLocator[2] = relay.GetUIObject("Objective Star 2").transform;

            m_displayBuilt = true;
        }
    }

    /// <summary>
    /// Fills the best-time label and all three texts, then respawns each star as full or empty
    /// according to that objective's bit in zs.starflags.
    /// </summary>
    internal void UpdateObjectives(MapZone mz, ZoneState zs)
    {
        EnsureDisplayBuilt();

        MenuSystem ms = gameManager.menuSystem;

        float time = zs.time;
        string valueText = string.Empty;
        // A time of zero or less counts as no recorded time.
        if (time > 0)
        {
            valueText = locale.GetText("ID_ZONE_TIME_BEST", JALTAVELUtility.FormatTime1(time));
        }
        else
        {
            valueText = locale.GetText("ID_ZONE_TIME_NONE");
        }

        m_textTime.GetComponent<UILabel>().text = valueText;
        m_textTime.SetActive(true);

        MapMenuAssets ma = ms.EnsureMapMenuAssets();
        for (int i = 0; i < 3; i++)
        {
            m_mapDetailsObjectiveText[i].text = gameManager.GetObjectiveText(mz.objectives[i], mz);
            m_mapDetailsObjectiveText[i].gameObject.SetActive(i == m_currentlyShowing);

            Objective obj = mz.objectives[i];
            bool objectiveDone = (zs.starflags & MapZone.ObjectiveFlag(obj)) != 0;

            Transform starPrefab = ma.m_mapDetailsStarEmpty;
            if (objectiveDone)
                starPrefab = ma.m_mapDetailsStarFull;

            SpawnStar(i, starPrefab);
        }
    }

    /// <summary>
    /// Replaces whatever star is in slot i with a new instance of prefab, parented to that slot's
    /// locator at its origin. The star is scaled by 1 / UIScale width, or by 0.02 without a
    /// UIScale, so a width of 50 also gives 0.02. Its animations are played and its particle
    /// scalers applied, including those on inactive children.
    /// </summary>
    private void SpawnStar(int i, Transform prefab)
    {
        if (m_mapDetailsStars[i])
        {
            Destroy(m_mapDetailsStars[i].gameObject);
        }

        Transform locator = m_mapObjectiveStarLocator[i];
        Transform star = Instantiate(prefab) as Transform;
        m_mapDetailsStars[i] = star;
        star.parent = locator;
        star.localPosition = Vector3.zero;
        float corrFactor = 0.02f;

        UIScale uiScale = locator.GetComponent<UIScale>();
        if (uiScale)
        {
            corrFactor = 1f / uiScale.m_width;
        }

        star.localScale = Vector3.one * corrFactor;

        Animation[] anims = star.GetComponentsInChildren<Animation>(true);
        foreach (Animation anim in anims)
        {
            anim.Play();
        }

        ParticleSystemScaler[] scalers = star.GetComponentsInChildren<ParticleSystemScaler>(true);
        foreach (ParticleSystemScaler scaler in scalers)
        {
            scaler.ApplyScale();
        }
    }

    /// <summary>
    /// Sets the lost objective as the one shown and puts the last rotation one second in the
    /// future, so the next rotation comes after about four seconds. It queues the lose-star prefab
    /// for Animate to spawn and shows the panel in-game for three seconds.
    /// </summary>
    internal void LoseStar(int i)
    {
        m_currentlyShowing = i;
        m_lastTimeRotatedObjective = Time.realtimeSinceStartup + 1.0f;
        m_pendingStar[i] = gameManager.menuSystem.EnsureMapMenuAssets().m_mapDetailsStarLose;
        SetVisible(3.0f, true);
        ShowCorrectObjective();
    }

    /// <summary>
    /// Does nothing in endless mode. Each call restarts the hide timer and retargets the panel,
    /// while m_animating keeps it to a single Animate coroutine, which picks up the new target and
    /// timer.
    /// </summary>
    public void SetVisible(float timeVisible, bool ingame)
    {
        if (gameManager.isEndless)
            return;

        EnsureDisplayBuilt();
        m_timeVisible = timeVisible;
        m_lastTimeWasSetVisible = Time.time;
        m_targetY = ingame ? ObjectiveDisplayTarget.VisibleIngame : ObjectiveDisplayTarget.VisibleZoneSelection;

        if (!m_animating)
            StartCoroutine(Animate());
    }

    public void SetVisibleSnap(float timeVisible, bool ingame)
    {
        m_snap = true;
        SetVisible(timeVisible, ingame);
    }

    /// <summary>
    /// Waits one frame first, then runs one pass per frame until the panel rests hidden, the time
    /// is negative or the game state is left.
    /// </summary>
    private IEnumerator Animate()
    {
        m_animating = true;
        yield return null;

        while (true)
        {
            if (!IsValidGameState(gameState))
            {
                m_animating = false;
                yield break;
            }

            SetToolkitVisibility(true);

            // A zero visible height means the sizes are not measured yet, so it waits one more
            // frame before reading the background scale.
            if (m_visibleY == 0)
            {
                yield return null;
                SetSizes();
            }

            // Tweens for 0.2 s with ease-in-out toward the target as it stood when the tween
            // began, and waits until the tween ends before going on.
            if (m_objectivesContainer.transform.localPosition.y != targetY)
            {
                TweenPosition tp = TweenPosition.Begin(m_objectivesContainer, 0.2f, Vector3.up * targetY);
                tp.method = UITweener.Method.EaseInOut;
                while (tp.enabled)
                {
                    // A snap request while tweening stops the tween and places the panel at the
                    // target directly.
                    if (m_snap)
                    {
                        tp.enabled = false;
                        Vector3 pos = Vector3.up * targetY;
                        m_objectivesContainer.transform.localPosition = pos;
                        break;
                    }

                    yield return null;
                }
            }
            // Cleared even when no tween ran, so a snap request applies to at most one pass.
            m_snap = false;

            if (!IsValidGameState(gameState))
            {
                m_animating = false;
                yield break;
            }

            // Pending stars are spawned only while the panel is within 0.01 of in-game height and
            // still targeted there.
            if (Mathf.Abs(m_objectivesContainer.transform.localPosition.y - m_visibleYingame) < 0.01f &&
                m_targetY == ObjectiveDisplayTarget.VisibleIngame)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (m_pendingStar[i])
                    {
                        SpawnStar(i, m_pendingStar[i]);
                        m_pendingStar[i] = null;
                    }
                }
            }

            // Example: SetVisible(3) at Time.time 10 switches the target to hidden on the first
            // pass after 13, and the next pass tweens the panel down.
            if (Time.time - m_lastTimeWasSetVisible > m_timeVisible && m_timeVisible > 0)
            {
                m_targetY = ObjectiveDisplayTarget.Hidden;
            }

            if ((m_objectivesContainer.transform.localPosition.y == m_hiddenY &&
                m_targetY == ObjectiveDisplayTarget.Hidden) || m_timeVisible < 0)
            {
                break;
            }

            yield return null;
        }

        // The UI is deactivated and the tween component removed only when the loop ended with the
        // panel at hidden height; otherwise the panel stays as it is.
        if (Mathf.Abs(m_objectivesContainer.transform.localPosition.y - m_hiddenY) < 0.01f)
        {
            TweenPosition tp = m_objectivesContainer.GetComponent<TweenPosition>();
            if (tp)
                Destroy(tp);

            SetToolkitVisibility(false);
        }

        m_animating = false;
    }

    public void Update()
    {
        if (!IsValidGameState(gameState))
            return;

        // Real time is used, so rotation goes on while game time is scaled or stopped.
        if (Time.realtimeSinceStartup - m_lastTimeRotatedObjective > 3.0f)
        {
            m_lastTimeRotatedObjective = Time.realtimeSinceStartup;
            RotateObjectives();
        }
    }

    private void RotateObjectives()
    {
        // Cycles 0, 1, 2 and back to 0.
        m_currentlyShowing = (m_currentlyShowing + 1) % 3;
        ShowCorrectObjective();
    }

    private void ShowCorrectObjective()
    {
        for (int i = 0; i < 3; i++)
        {
            Transform star = m_mapDetailsStars[i];
            bool showThis = (i == m_currentlyShowing);
            if (star)
                star.gameObject.SetActive(showThis);
            if (m_mapDetailsObjectiveText[i].gameObject)
                m_mapDetailsObjectiveText[i].gameObject.SetActive(showThis);
        }
    }
}
