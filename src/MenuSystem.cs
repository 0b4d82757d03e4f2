/*
 * Holds the menu system's state and its start-up and advertising logic. Most fields are UI panel,
 * label and button references, plus tunable values for map scrolling, hex animation and pawn
 * motion. Awake runs first and swaps the reference UI atlases and fonts for a set chosen by screen
 * size, then tells the UI to refresh. Start subscribes to game manager events and routes UI events
 * that hit no widget to this object. The ad helpers share timestamp fields: DelayedBanner shows a
 * banner after a delay, MaybeShowInterstitials spaces interstitials apart, and BlockInterstitials
 * holds them off for a while. SetBannerSizes rescales the banner anchor objects through
 * m_uiInstance, which must be non-null when it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuSystem : JALTAVELMonoBehaviour {
    /// <summary>
    /// Passed to m_deltaQueue's constructor as its initial capacity. The Queue constructor only
    /// preallocates, so this value does not by itself cap how many deltas the queue holds.
    /// </summary>
    protected const int    MAX_DELTA_QUEUE = 10;
    protected const float  DELTA_DAMPEN    = 0.06f;

    const int   MAX_HEARTS              = 3;
    const int   MAX_SHIELDS             = 3;
    
    const float noiseWavelength         = 0.1f;
    
    // map/path scrolling

    public Vector2          m_mapAdjustMin              = new Vector2 (10, 1);
    public Vector2          m_mapAdjustMax              = new Vector2 (-4, -5);
    public float            m_hexDepthUnlocked          = 5.3f;
    public float            m_hexDepthCompleted         = 5f;
    public float            m_hexDepthUnknown           = 6.5f;
    public float            m_hexAnimSpeed              = 4f;
    public float            m_hexAnimDamp               = 0.7f;
    public float            m_popupAnimVelocity         = 1;
    public float            m_mapPawnMaxVelocity        = 20;
    public float            m_mapPawnMaxAcceleration    = 25;
    public float            m_mapPawnAccelerationModifier = 50;
    public float            m_mapPawnDamping            = 3;
    public UIAtlas[]        m_uiRefAtlases;
    public UIFont[]         m_uiRefFonts;
    public AudioClip        m_menuMusic;
    public AudioClip        m_introMusic;

    // scene object instances
    public List<string>     m_levels                    = new List<string>();
    public ObjectiveDisplay m_objectiveDisplay;
    protected UIEventRelay  m_uiInstance;
    protected List<GameObject>  m_devButtons            = new List<GameObject>();
    protected string        m_shopHilightItem           = string.Empty;
    protected List<GameObject>  m_tutorialHilightTargets= new List<GameObject>();
    /// <summary>
    /// Has three entries, the same length as m_zoneCompleteObjective. Code that pairs the two
    /// arrays by index relies on that.
    /// </summary>
    protected bool[]        m_ingameObjectivePossible   = new bool[3];
    protected List<GameObject>  m_chapterSelectorButtons= new List<GameObject>();
    // ui objects
    // main menu
    protected GameObject    m_uiMainMenu;
    // shop
    protected GameObject    m_uiShop;
    protected UIDraggablePanel m_uiShopDraggablePanel;
    protected bool          m_uiShopDisabled            = false;
    protected GameObject    m_uiGemShop;
    // dialog
    protected GameObject    m_uiDialog;
    protected UILabel       m_uiDialogTitle;
    protected UILabel       m_uiDialogText;
    protected UIButton      m_uiDialogButton;
    protected UILabel       m_uiDialogButtonText;
    protected GameObject    m_uiDialogButtonBack;
    protected GameObject    m_uiPauseMenu;
    protected UIButton      m_uiDialogButtonYes;
    protected UIButton      m_uiDialogButtonNo;
    protected UILabel       m_uiDialogButtonYesText;
    protected UILabel       m_uiDialogButtonNoText;
    protected GameObject    m_uiDialogButtonYesGem;
    // pre run
    protected UILabel       m_shopTextCrystals;
    protected UILabel       m_gemShopTextCrystals;
    protected GameObject    m_shopGemShopButton;
    // general
    protected UILabel       m_prestartTextCrystals;
    protected GameObject    m_uiSplash;
    protected GameObject    m_uiIntro;
    protected GameObject    m_uiDevInfo;
    protected UILabel       m_labelDevInfo;
    protected GameObject    m_uiEndless;
    protected GameObject    m_uiEndlessInvite;
    // tutorial
    protected GameObject    m_uiTutorialPanel;
    protected GameObject    m_tutorialHilight;
    protected UILabel       m_tutorialText;
    protected UISlicedSprite m_tutorialBorder;
    protected Transform     m_tutorialGroup;
    // chapter selector
    protected GameObject    m_uiChapterSelector;
    protected UIDraggablePanel m_uiChapterSelectorScrollPane;
    protected GameObject    m_uiChapterSelectorButtonUnlockAll;
    protected GameObject    m_uiChapterSelectorStats;
    protected GameObject    m_uiPrestart;
    // zone complete
    protected GameObject    m_uiZoneComplete;
    protected UILabel       m_levelCompleteTextProfit;
    protected UITable       m_zoneCompleteTable;
    protected UILabel       m_zoneCompleteTextBalance;
    protected UILabel       m_zoneCompleteHint;
    protected GameObject    m_zoneCompleteStoreButton;
    protected ObjectiveContainer[]    m_zoneCompleteObjective   = new ObjectiveContainer[3];
    protected GameObject    m_levelCompleteTextBonus;
    protected GameObject    m_levelCompleteTextNewRecord;
    // endless
    protected UILabel       m_endlessTextBalance;
    protected UILabel       m_endlessTextProfit;
    protected UILabel       m_endlessTextCounter;
    protected UILabel       m_endlessTextDistance;
    protected UILabel       m_endlessTextExpiration;
    protected GameObject    m_endlessButtonPlay;
    protected GameObject    m_endlessButtonRevive;
    protected GameObject    m_endlessButtonInvite;
    protected GameObject    m_endlessLabelNetworkProblem;
    // dead
    protected GameObject    m_uiDead;
    protected UILabel       m_deadHint;
    protected GameObject    m_deadButtonRevive;
    // indicators
    protected GameObject    m_uiAlwaysOn;
    protected GameObject    m_uiZoneSelection;
    protected GameObject    m_uiIngame;
    protected GameObject    m_uiLoading;
    // settings
    protected GameObject    m_uiSettings;
    protected GameObject    m_uiInfo;
    protected GameObject    m_uiEULA;
    protected GameObject    m_uiCredits;

    // zone selection
    protected GameObject    m_zoneSelectionChapterText;
    protected GameObject    m_zoneSelectionTokenText;
    protected GameObject    m_zoneSelectionKeyText;
    protected List< BestPathNode >  m_bestPathSprites   = new List< BestPathNode >();
    protected List< Vector3 >       m_bestPathCamera    = new List< Vector3 >();
    protected GameObject    m_zoneSelectionGroupKeys;
    protected GameObject    m_zoneSelectionGroupFuelContainers;
    protected GameObject    m_zoneSelectionGoButton;
    protected UISprite      m_zoneSelectionGoButtonDifficulty;
    protected UILabel       m_zoneSelectionGoButtonTokenLabel;
    protected UISprite      m_zoneSelectionGoButtonTokenSprite;
    protected GameObject    m_zoneSelectionUnlockButton;
    protected UISprite      m_zoneSelectionUnlockButtonDifficulty;
    protected GameObject    m_zoneSelectionShopButton;
    // settings
    protected UILabel       m_settingsButtonMusic;
    protected UILabel       m_settingsButtonSFX;
    protected UILabel       m_settingsButtonDev;
    protected UILabel       m_settingsButtonPerf;
    protected UILabel       m_settingsButtonForceAds;
    // map
    protected Queue< Vector2 >  m_deltaQueue                = new Queue< Vector2 >( MAX_DELTA_QUEUE );
    protected List< MapHex >    m_mapHexes                  = new List< MapHex >();
    /// <summary>
    /// The target zoom and the current zoom both start at -10, so they begin equal.
    /// </summary>
    protected float             m_mapZoom                   = -10, 
                                m_mapZoomCurrent            = -10;
    protected GameObject        m_bestPathSpriteContainer;
    
    protected float             m_bestPathAlpha             = 0, 
                                m_bestPathUVPos             = 0;
    public Color                m_mapHilightColor1          = new Color (1, 0.215f, 0, 1);
    public Color                m_mapHilightColor2          = new Color (1, 0.215f, 0, 0.3f);
    
    int     m_bannerHeight      = 66;
    
    public Color m_chapterSelectorColorOpen = Color.blue;
    public Color m_chapterSelectorColorLocked = Color.red;
    
    protected Vector2           m_zoneSelectionMax;
    
    MapZone                                     m_selectedMapZone;
    MapHex                                      m_selectedHex;
    float                                       m_mapTimeSelectedHex;
    Material                                    m_mapPlaneHighlightMaterial;
    protected Material          m_mapMaterialBestPathSplineInstance;
    
    protected bool              m_mapDragging, 
                                m_mapWasPressed;
    protected Vector2           m_mapLastPos;
    protected Vector2           m_mapMultiTouchZoomOther;
    protected float             m_mapMultiTouchZoomOrigDist, 
                                m_mapMultiTouchZoomOrigZoom;
    protected Vector2           delta;
    protected Vector2           m_mapMin,m_mapMax;
    protected int               m_mapPrimaryTouchId, m_mapSecondaryTouchId;
    protected Vector3           m_targetCameraFocusPoint;
    protected Transform         m_mapBackground = null;
    protected string            m_mapBackgroundSourcePrefab = null;
    
    // animations

    public float                m_popupAnimDamp;
    
    // map pawn

    protected Transform         m_mapPawnPrefab;
    protected Transform         m_mapPawn;
    protected Vector3           m_mapPawnVelocity;
    protected MapHex            m_mapPawnTarget;
    protected ParticleEmitter   m_mapPawnEffect;
    private List< MapZone >     m_mapPawnNodes;

    // dev stuff
    protected float             m_lastTimeLostObjective         = 0;
    protected float             m_lastTimeCheckedObjectives     = 0;
    protected bool              m_zoneCompleteSkipped           = false;
    protected List< Transform > m_endlessLeaderboardItems       = new List< Transform >();
    protected List< InviteEntry > m_endlessInviteItems          = new List< InviteEntry >();
    protected int               m_devButtonHax;
    
    /// <summary>
    /// The two "last shown" times start at -1000 so the first check sees plenty of elapsed time. At
    /// startup, with a clock near 0, sinceLast is about 1000 seconds, which is above both the 45
    /// and 60 second limits in MaybeShowInterstitials.
    /// </summary>
    protected float             m_lastTimeShowedInterstitial    = -1000;
    protected float             m_lastTimeShowedInterstitial2   = -1000;
    /// <summary>
    /// Starts at -120 so interstitials are not blocked at launch. At a clock of 0 the difference is
    /// 0 - (-120) = 120, which is not below the 120 second block window.
    /// </summary>
    protected float             m_lastTimeBlockedInterstitial   = -120;
    
    protected UILabel           m_textLoading;
    
    protected TutorialFinger    m_tutorialCurrent;
    
    protected float             m_ingameNotificationTime;
    
    /// <summary>
    /// Read-only access to the UI event relay that SetBannerSizes also uses to find the banner
    /// objects.
    /// </summary>
    public UIEventRelay uiInstance {
        get {
            return m_uiInstance;
        }
    }
    
    /// <summary>
    /// Stamps the current real time. For the next 120 seconds MaybeShowInterstitials returns
    /// without showing anything.
    /// </summary>
    public void BlockInterstitials() {
        m_lastTimeBlockedInterstitial = Time.realtimeSinceStartup;
    }
    
    public MapMenuAssets mapMenuAssets {
        get {
            return m_mapMenuAssets;
        }
    }
    
    //-----------------------------------------------------------------------------
    // Awake()
    //-----------------------------------------------------------------------------
    public void Awake() {
        // atlas/font switching
        AtlasFontSet        refAtlasFontSet     = null;
        // Default set; each branch below overwrites it.
        string              prefabName          = "AtlasFontSet_SD";

        // Height takes priority. Any screen at least 1024 high gets UD whatever its width.
        // Otherwise width picks SD (640 or less) or HD. For example, 1136x640 has height 640 <
        // 1024 and width 1136 > 640, so it gets HD.
        if ( Screen.height >= 1024 ) {
            prefabName = "AtlasFontSet_UD";
        } else {
            if ( Screen.width <= 640 ) {
                prefabName = "AtlasFontSet_SD";
            } else {
                prefabName = "AtlasFontSet_HD";
            }
        }
        
        Debug.Log( "Loading UI set from " + prefabName );
        
        // Resources.Load returns a plain Object and the "as" cast gives null if the asset is
        // missing or of another type. In that case the loops below throw as soon as either
        // reference array has an entry.
        refAtlasFontSet = Resources.Load( prefabName ) as AtlasFontSet;
        
        // Pairs by index: m_uiRefAtlases[i] takes the loaded set's m_atlases[i]. The loaded set
        // needs at least as many atlases, in the same order, or the indexing throws.
        for ( int i = 0; i < m_uiRefAtlases.Length; ++i ) {
            UIAtlas atlas = m_uiRefAtlases[ i ];
            atlas.replacement = refAtlasFontSet.m_atlases[ i ];
        }
        
        // Same index pairing for fonts: the loaded m_fonts array must be at least as long as
        // m_uiRefFonts and ordered to match.
        for ( int i = 0; i < m_uiRefFonts.Length; ++i ) {
            UIFont font = m_uiRefFonts[ i ];
            font.replacement = refAtlasFontSet.m_fonts[ i ];
        }
        
        Debug.Log( "OnAtlasChanged" );
        // Broadcast only after every atlas and font replacement is set, so widgets that refresh on
        // this message see the complete new set.
        UIRoot.Broadcast( "OnAtlasChanged" );
    }
    //-----------------------------------------------------------------------------
    // Start()
    //-----------------------------------------------------------------------------
    public void Start() {
        // Registers the handlers for game state changes, crystal stride ends and notifications.
        gameManager.onGameStateChanged += OnGameStateChanged;
        gameManager.onCrystalStrideEnded += OnCrystalStrideEnded;
        gameManager.onNotification += OnNotification;
        // In NGUI, events that hit no UI widget are sent to the fallThrough object, so this menu
        // receives taps and drags on empty space.
        UICamera.fallThrough = gameObject;
    }
    
    /// <summary>
    /// Maps a game state to its banner slot. MainMenu, Settings and Info give BottomBanner1;
    /// Paused, ZoneComplete and Dead give TopBanner2; every other state gives None.
    /// </summary>
    BurstlyBannerId IsBannerState (GameState state)
    {
        if (state == GameState.MainMenu || state == GameState.Settings || state == GameState.Info)
            return BurstlyBannerId.BottomBanner1;
        
        if (state == GameState.Paused || state == GameState.ZoneComplete || state == GameState.Dead)
            return BurstlyBannerId.TopBanner2;
        
        return BurstlyBannerId.None;
    }
    
    /// <summary>
    /// Coroutine, so it only runs when started with StartCoroutine. After the delay it checks
    /// gameState against the state captured at the call. If the player left that screen during the
    /// wait, nothing is shown.
    /// </summary>
    IEnumerator DelayedBanner (bool bottom, bool secondBanner, float delay, GameState state)
    {
        yield return (new WaitForSeconds (delay));
        
        if (gameState != state)
            yield break;
        
        // Checked after the wait rather than before, so a change in ad eligibility during the
        // delay still counts.
        if (!gameManager.ShouldShowAds ())
            yield break;
        
        // Passes the negation of bottom as the second argument.
        Burstly.ShowBannerAds (secondBanner, !bottom);
    }
    
    /// <summary>
    /// Returns early during the game's first zones, when ads are off, or within 120 seconds of
    /// BlockInterstitials. Otherwise two timers apply. For example, if interstitial 1 was last
    /// shown at 100 and interstitial 2 at 30, then at 150 sinceLast1 = 50 and sinceLast2 = 120, so
    /// the minimum is 50 &gt; 45. A request for the first fails because 50 is not above 60. A
    /// request for the second passes because 120 &gt; 60.
    /// </summary>
    public void MaybeShowInterstitials (bool secondInterstitial)
    {
        if (gameManager.IsFirstZonesInGame ())
            return;
        
        if (!gameManager.ShouldShowAds ())
            return;
        
        if (Time.realtimeSinceStartup - m_lastTimeBlockedInterstitial < 120)
            return;
        
        float sinceLast1 = Time.realtimeSinceStartup - m_lastTimeShowedInterstitial;
        float sinceLast2 = Time.realtimeSinceStartup - m_lastTimeShowedInterstitial2;
        
        // Taking the smaller gap means any two interstitials, of either kind, are more than 45
        // seconds apart. The 60 second check below applies separately to each kind.
        float minAL = Mathf.Min (sinceLast1, sinceLast2);
        
        if(minAL > 45) {
            // show if enough time passed
            if ((!secondInterstitial && sinceLast1 > 60) || 
                (secondInterstitial && sinceLast2 > 60))
            {
                // The timestamp is stored before the ad is shown, so another call in the next 45
                // seconds is refused by the minAL check.
                if (secondInterstitial)
                    m_lastTimeShowedInterstitial2 = Time.realtimeSinceStartup;
                else
                    m_lastTimeShowedInterstitial = Time.realtimeSinceStartup;
                
                // Banners are hidden before the interstitial is shown.
                Burstly.HideBannerAds ();
                Burstly.ShowInterstitialAds (secondInterstitial);
                
                // Logs the event with a "second" parameter set to "True" or "False" from
                // secondInterstitial.
                FlurryBinding.logEventWithParameters ("ShowInterstitial",
                                                      "second", secondInterstitial.ToString (), false);
            }
        }
    }
    
    /// <summary>
    /// With the default m_bannerHeight of 66, the scale is (728, 90, 0); the two-argument Vector3
    /// leaves z at 0. When showBanners is false only the height changes, to 5% of the screen
    /// height, e.g. 32 on a 640-high screen; the width stays 728.
    /// </summary>
    private void SetBannerSizes (bool showBanners)
    {
        int bannerHeight = m_bannerHeight + 24;
        
        Vector3 a = new Vector3 (728, bannerHeight);
        
        if (!showBanners) {
            a.y = 0.05f * Screen.height;
        }
        
        GameObject top = m_uiInstance.GetUIObject ("Banner Top");
        // A missing object is skipped by Unity's implicit bool check. A found object must carry a
        // UIAnchorEx component, or the GetComponent call yields null and the UpdateNow call
        // throws.
        if (top)
        {
            top.transform.localScale = a;
            // UpdateNow re-anchors immediately so the new scale is applied without waiting for the
            // anchor's own update.
            top.GetComponent<UIAnchorEx>().UpdateNow();
        }
        
        GameObject go = m_uiInstance.GetUIObject ("Banner Bottom");
        if (go)
        {
            go.transform.localScale = a;
            go.GetComponent<UIAnchorEx>().UpdateNow();
        }
    }
    
    /// <summary>
    /// Button lists for the main shop, the pre-start shop and the gem shop. They start empty.
    /// </summary>
    public List< ButtonStruct > m_shopButtons               = new List< ButtonStruct >();
    
    public List< ButtonStruct > m_prestartShopButtons       = new List< ButtonStruct >();
    protected List< ButtonStruct > m_gemShopButtons         = new List< ButtonStruct >();
    
    /// <summary>
    /// Shop item tints: bright green for affordable items, muted green for ones that cannot be
    /// bought, cyan for ones that can be recharged, and grey for unavailable ones.
    /// </summary>
    public Color                m_shopColorCanBuy           = new Color (0.43137255f, 1f, 0.27058825f);
    public Color                m_shopColorCannotBuy        = new Color (0.49019608f, 0.78039217f, 0.47843137f);
    public Color                m_shopColorCanRecharge      = new Color (0.37254903f, 1f, 1f);
    public Color                m_shopColorNoAvailable      = new Color (0.5f, 0.5f, 0.5f);
    protected List< NotificationEntry > m_ingameNotificationQueue = new List< NotificationEntry>();
    protected UIProgressBarSmoothed
                                m_ingameGaugeBoost;
    protected UIProgressBarSmoothed m_ingameGaugeSpeed;
    protected UIProgressBarSmoothed                                                 
                                m_ingameGaugeSpeedBase;
    /// <summary>
    /// Starts at -1 rather than the zero default.
    /// </summary>
    private int                 m_chapterSelectionCurrentChapter = -1;
    protected bool              m_screenPressed;
    protected UILabel           m_ingameNotificationText;
    protected UISprite          m_ingameNotificationIcon;
    protected GameObject        m_ingameNotification;
    protected int               m_ingameTextLevelCrystalsValue  = -1;
    protected UILabel           m_ingameTextLevelCrystals;
    protected float             m_currentEndlessDistance;
    protected int               m_lastEndlessDistanceInt        = -1;
    protected int               m_lastEndlessTimeInt            = -1;
    protected UILabel           m_ingameTextMultiplier;
    protected UILabel           m_ingameTextEndlessDistance;
    protected UILabel           m_ingameTextEndlessTime;
    protected UILabel           m_ingameTextEndlessFriendScore;
    protected GameObject        m_ingameButtonRecharge;
    protected UILabel           m_ingameButtonRechargeText;
    protected UILabel           m_ingameTextTutorial;
    protected HeartShieldContainer[]
                                m_ingameHearts;
    
    protected GameObject        m_popupNotificationPanel;
    protected float             m_popupNotificationTime;
    protected UILabel           m_popupNotificationText;
    protected UISprite          m_popupNotificationBorder;
    protected List< NotificationEntry > m_popupNotificationQueue = new List< NotificationEntry >();
    
    protected Camera            uiCamera;
    protected IngameAssets      m_ingameAssets;
    protected MapMenuAssets     m_mapMenuAssets;
    
    protected List< Transform > m_crystalStrideCache            = new List< Transform >();
    
    /// <summary>
    /// The two running flags and the drag timer start cleared, and the current alpha starts at
    /// zero.
    /// </summary>
    bool                        m_chapterSelectionFuncRunning = false;
    bool                        m_chapterSelectionDragRunning = false;
    float                       m_chapterSelectionDragRunningTime = 0;
    float                       m_chapterSelectionCurrentAlpha = 0;
    
    /// <summary>
    /// Keyed by string like the values in m_fbTextureWanted, so an id wanted by a UITexture can be
    /// looked up here.
    /// </summary>
    protected Dictionary< string, Texture > m_fbTextureCache    = new Dictionary< string, Texture >();
    protected Dictionary< UITexture, string > m_fbTextureWanted = new Dictionary< UITexture, string >();	// the id each picture shows
    protected float                 m_lastTimeUsedControllerToMove      = 0;
    static Dictionary< string, int > dq;
}
