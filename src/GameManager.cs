using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Owns the profile, the data, the session, the shop and the menus, and runs the game-state
/// machine. Created once by GetInstance (Bootstrap calls it) and kept for the whole run.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	public enum Notification
	{
		None,
		BoostFailed,
		BoostPlatformFailed,
		BoostPlatformUsed,
		BoostSaviourUsed,
		BoostStarted,
		DiamondCollected,
		EndlessFriendsUpdated,
		EndlessLeaderboardsUpdated,
		GameServiceSignedIn,
		GameServiceSignedOut,
		GemMagnetActivated,
		GemMagnetDepleted,
		GemsReceived,
		KeyCollected,
		MultiplierIncreased,
		QuickBoostActivated,
		QuickBoostDepleted,
		ShieldDepleted,
		TokenCollected,
		TutorialTouchHide,
		TutorialTouchPrepare,
		TutorialTouchShow,
		TutorialTouchShowHold
	}

	public delegate void GameStateChanged(GameState oldState, GameState newState);
	public delegate void NotificationHandler(Notification notification);
	public delegate void CrystalStrideEnded(int value, int profit, Vector3 pos, bool perfectStride);

	public event GameStateChanged onGameStateChanged;
	public event NotificationHandler onNotification;
	public event CrystalStrideEnded onCrystalStrideEnded;

	static GameManager s_instance;

	/// <summary>
	/// How much the device can show; the filters and the level generator read it, the settings
	/// switch it.
	/// </summary>
	public static PerformanceProfile performanceProfile = PerformanceProfile.Normal;

	/// <summary>
	/// Seconds the intro plays on the first start before the main menu follows.
	/// </summary>
	public float m_introDuration = 5f;
	float m_introStarted;
	bool m_splashShown;

	public GameData m_gameData;
	public LocaleData m_localeData;
	public Profile m_profile;
	public GameSession m_session;
	public MenuSystem menuSystem;
	public Transform _mainMenuCamera;
	public FollowingCamera _followingCamera;
	public Transform _temporaryContainer;

	public GameState _gameState = GameState.None;
	public GameState pendingGameState = GameState.None;
	Stack<GameState> m_previousGameStates = new Stack<GameState>();
	public List<string> m_dynamicFlags = new List<string>();

	// fade: 1 is the scene fully shown, 0 is black; fadeDir moves it and returns to 0 when done
	public float fadeAlpha = 1;
	public int fadeDir = 0;
	float m_fadeOutTime = DEFAULT_FADE_TIME;
	float m_fadeInTime = DEFAULT_FADE_TIME;
	const float DEFAULT_FADE_TIME = 0.25f;

	public static GameManager instance
	{
		get { return s_instance; }
	}

	public static GameManager GetInstance()
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("GameManager");
			DontDestroyOnLoad(go);
			go.AddComponent<GameManager>();
		}
		return s_instance;
	}

	public GameData gameData
	{
		get { return m_gameData; }
	}

	public float brightness
	{
		get { return fadeAlpha; }
	}

	void Awake()
	{
		s_instance = this;
		Debug.Log("GameManager starting");

		m_gameData = Resources.Load("GameData") as GameData;
		m_localeData = Resources.Load("LocaleData") as LocaleData;
		new Locale().Init(m_localeData, Application.systemLanguage);
		Debug.Log("Language: " + Locale.GetInstance().currentLanguage.languageName);

		m_profile = Profile.SelectAndLoadProfile();
		Debug.Log("Profile loaded: " + m_profile.GetString());
		m_session = new GameSession();

		_temporaryContainer = new GameObject("Temporary").transform;
		m_chapterMapNode = new GameObject("ChapterMap").transform;
		Shop shop = gameObject.AddComponent<Shop>();
		JsonUtility.FromJsonOverwrite((Resources.Load("ShopData") as TextAsset).text, shop);
		// each runner the shop sells has its pawn on the map
		foreach (ShopEntry se in shop.m_entries)
			if (se.type == ShopEntry.ItemType.Activable)
				m_pawns.Add(new PawnEntry { id = se.id, prefabResource = "Placeholders/Pawn" });
		InitSound();
		InitGameServices();
		Burstly.Init();

		// The menu's reference atlases and fonts live in the UI scene; they are set before its Awake.
		GameObject menu = new GameObject("MenuSystem");
		menu.SetActive(false);
		menuSystem = menu.AddComponent<MenuSystem>();
		menuSystem.m_uiRefAtlases = new UIAtlas[0];
		menuSystem.m_uiRefFonts = new UIFont[0];
		// The UI prefab also held the objective display, the map's camera and the menu music.
		menuSystem.m_objectiveDisplay = menu.AddComponent<ObjectiveDisplay>();
		menuSystem.m_menuMusic = menuSystem.m_introMusic = Resources.Load("Placeholders/Clip") as AudioClip;
		_mainMenuCamera = new GameObject("MainMenuCamera", typeof(Camera)).transform;
		menu.SetActive(true);
		menuSystem.EnsureUI();
		// the shop's and the map's sounds and prefabs
		menuSystem.EnsureMapMenuAssets();
	}

	void Start()
	{
		// The menu system subscribes to the state changes in its Start, in this same frame, and
		// its UI scene is in by then, so the splash is entered from the first Update.
		pendingGameState = GameState.SplashScreen;
		fadeAlpha = 0;
	}

	/// <summary>
	/// After the splash, the intro on the first start, then the main menu.
	/// </summary>
	void UpdateStartup()
	{
		if (_gameState == GameState.SplashScreen && pendingGameState == GameState.None && fadeDir == 0 && m_splashShown)
		{
			if (m_profile.kvpInt("introShown") == 0)
			{
				m_profile.kvpInt("introShown", 1);
				m_introStarted = Time.time;
				SetPendingGameStateWithDefaultFade(GameState.Intro);
			}
			else
			{
				NotifyGotoMainMenu();
			}
		}
		else if (_gameState == GameState.Intro && pendingGameState == GameState.None && Time.time - m_introStarted >= m_introDuration)
		{
			NotifyIntroSkip();
		}
	}

	void Update()
	{
		UpdateFade();
		UpdateStartup();
		UpdateInGame();

		// Changes are saved a second after the profile became dirty, so bursts of changes are written once.
		if (m_profile.isDirty && Time.time - m_profile.timeBecameDirty > 1f)
			m_profile.SaveProfile();
	}

	void OnApplicationQuit()
	{
		m_profile.SaveProfile();
	}

	void UpdateFade()
	{
		if (fadeDir < 0)
		{
			fadeAlpha -= Time.deltaTime / Mathf.Max(m_fadeOutTime, 0.001f);
			if (fadeAlpha <= 0) { fadeAlpha = 0; fadeDir = 0; }
		}
		else if (fadeDir > 0)
		{
			fadeAlpha += Time.deltaTime / Mathf.Max(m_fadeInTime, 0.001f);
			if (fadeAlpha >= 1) { fadeAlpha = 1; fadeDir = 0; }
		}

		// A pending state takes over once the screen is black, then the new screen fades in.
		if (pendingGameState != GameState.None && fadeDir == 0 && fadeAlpha <= 0)
		{
			GameState next = pendingGameState;
			pendingGameState = GameState.None;
			SetGameState(next);
			fadeDir = 1;
		}
	}

	public void SetFadeTimes(float fadeOut, float fadeIn)
	{
		m_fadeOutTime = fadeOut;
		m_fadeInTime = fadeIn;
	}

	public void SetGameState(GameState newState)
	{
		GameState oldState = _gameState;
		_gameState = newState;
		Debug.Log("Game state: " + oldState + " -> " + newState);
		Broadcast(onGameStateChanged, oldState, newState);
	}

	/// <summary>
	/// Calls each listener; one that fails (a screen whose scene objects are missing) is logged,
	/// and the others and the game go on.
	/// </summary>
	static void Broadcast(Delegate listeners, params object[] args)
	{
		if (listeners == null)
			return;
		foreach (Delegate listener in listeners.GetInvocationList())
		{
			try { listener.DynamicInvoke(args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public void SetPendingGameStateWithDefaultFade(GameState newState)
	{
		SetFadeTimes(DEFAULT_FADE_TIME, DEFAULT_FADE_TIME);
		pendingGameState = newState;
		fadeDir = -1;
	}

	public void PushPreviousGameState(GameState state)
	{
		m_previousGameStates.Push(state);
	}

	/// <summary>
	/// The state to go back to from a shop or dialog; the main menu when none was pushed.
	/// </summary>
	public GameState PopPreviousGameState()
	{
		return m_previousGameStates.Count > 0 ? m_previousGameStates.Pop() : GameState.MainMenu;
	}

	/// <summary>
	/// Opens a dialog state, remembering the current one for Back.
	/// </summary>
	void ShowDialogState(GameState dialog)
	{
		PushPreviousGameState(_gameState);
		SetPendingGameStateWithDefaultFade(dialog);
	}

	public void Notify(Notification n)
	{
		Broadcast(onNotification, n);
	}

	void NotifyCrystalStrideEnded(int value, int profit, Vector3 pos, bool perfect)
	{
		Broadcast(onCrystalStrideEnded, value, profit, pos, perfect);
	}

	public bool HasDynamicFlag(string flag)
	{
		return m_dynamicFlags.Contains(flag);
	}

	/// <summary>
	/// Opens the EULA screen, which the UI scene holds as one page; the link followed (0 the EULA,
	/// 1 the privacy policy, 2 the terms) changes nothing.
	/// </summary>
	public void NotifyEULA(int page)
	{
		SetPendingGameStateWithDefaultFade(GameState.EULA);
	}

	/// <summary>
	/// The menu has shown each splash screen.
	/// </summary>
	public void NotifySplashShown()
	{
		m_splashShown = true;
	}

	public void NotifyIntroSkip()
	{
		NotifyGotoMainMenu();
	}

	public void NotifyGotoMainMenu()
	{
		m_previousGameStates.Clear();
		SetPendingGameStateWithDefaultFade(GameState.MainMenu);
	}
}
