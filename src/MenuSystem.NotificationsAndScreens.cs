/*
 * Turns game notifications into queued in-game messages, tutorial finger prompts, leaderboard
 * refreshes and sign-in button tinting, and binds named objects from the UI scene into cached
 * fields. EnsureUI finds or loads the UI scene in a coroutine and sets m_uiInstance. Most other
 * Ensure methods look up panels by name through m_uiInstance, return early once bound, and so
 * depend on EnsureUI having finished. The endless tournament screens are rebuilt by coroutines
 * that clone a template row, fill it from the leaderboard or friend list, wait a frame and then
 * relayout the grid. Profile pictures pass through a cache keyed by id and a map of the id each
 * texture currently wants. Splash screens are stepped through by driving the game manager's fade
 * direction until the state leaves SplashScreen.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MenuSystem : JALTAVELMonoBehaviour
{
	/// <summary>
	/// Each message notification appends one entry with the "notification_generic" style and
	/// localized text. Tutorial notifications manage a single finger instance, and the rest act on
	/// the UI directly. gameState is read once into gs so that both tournament checks use the same
	/// value.
	/// </summary>
	private void OnNotification(GameManager.Notification notification)
	{
		GameState gs = gameState;

		switch(notification)
		{
		case GameManager.Notification.BoostSaviourUsed:
			// The text is built when the notification arrives, so the entry shows the profile
			// value at that moment, not a later one.
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_CRYSTAL_BOOST_SAVIOUR_USED", profile.crystalBoostSaviour)));
			break;
		case GameManager.Notification.BoostStarted:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_BOOST_STARTED")));
			break;
		case GameManager.Notification.BoostFailed:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_FUMBLED")));
			break;
		case GameManager.Notification.MultiplierIncreased:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_MULTIPLIER_N", gameManager.crystalBoostMultiplier + "x")));
			break;
		case GameManager.Notification.GemMagnetDepleted:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_GEM_MAGNET_DEPLETED")));
			break;
		case GameManager.Notification.GemMagnetActivated:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_GEM_MAGNET_ACTIVATED")));
			break;
		case GameManager.Notification.QuickBoostDepleted:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_QUICK_BOOST_DEPLETED")));
			break;
		case GameManager.Notification.QuickBoostActivated:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_QUICK_BOOST_ACTIVATED")));
			break;
		case GameManager.Notification.ShieldDepleted:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_SHIELD_DEPLETED")));
			break;
		case GameManager.Notification.KeyCollected:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_KEY_COLLECTED", profile.keys)));
			break;
		case GameManager.Notification.DiamondCollected:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_DIAMOND_COLLECTED")));
			break;
		case GameManager.Notification.TokenCollected:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_FUEL_CONTAINER_COLLECTED")));
			break;
		case GameManager.Notification.TutorialTouchPrepare:
			{
				// The new finger is parented to the following camera at its local origin so it
				// moves with the view. Any earlier finger is destroyed, so only one is kept, and
				// the tutorial label is handed to the new one.
				Transform tutorialTF = (Instantiate(m_ingameAssets.m_tutorialTouchPrefab)) as Transform;
				tutorialTF.parent = followingCamera.transform;
				tutorialTF.localPosition = Vector3.zero;
				if(m_tutorialCurrent)
				{
					Destroy(m_tutorialCurrent.gameObject);
				}
				m_tutorialCurrent = tutorialTF.GetComponent<TutorialFinger>();
				m_tutorialCurrent.ingameTextTutorial = m_ingameTextTutorial;
			}
			break;
		case GameManager.Notification.TutorialTouchShow:
			// Show and hide requests are ignored unless an earlier prepare notification created a
			// finger. Show(true) is used for the hold variant.
			if(m_tutorialCurrent)
			{
				m_tutorialCurrent.Show(false);
			}
			break;
		case GameManager.Notification.TutorialTouchShowHold:
			if(m_tutorialCurrent)
			{
				m_tutorialCurrent.Show(true);
			}
			break;
		case GameManager.Notification.TutorialTouchHide:
			if(m_tutorialCurrent)
			{
				m_tutorialCurrent.Hide();
			}
			break;
		case GameManager.Notification.BoostPlatformUsed:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_TURBO_BOOST_ENABLED")));
			break;
		case GameManager.Notification.BoostPlatformFailed:
			m_ingameNotificationQueue.Add(new NotificationEntry(notification,
				"notification_generic", locale.GetText("ID_BOOST_REQUIRED")));
			break;
		case GameManager.Notification.EndlessLeaderboardsUpdated:
			// A leaderboard update refreshes the endless panel only while one of these three
			// tournament states is active. Otherwise it is dropped.
			if(gs == GameState.TournamentDead || gs == GameState.TournamentIntermission || gs == GameState.TournamentLeaderboards)
			{
				UpdateEndlessUI(gs);
			}
			break;
		case GameManager.Notification.EndlessFriendsUpdated:
			if(gs == GameState.TournamentInvite)
			{
				UpdateEndlessInviteUI(gs);
			}
			break;	
		case GameManager.Notification.GemsReceived:
			gameManager.PlayUISound(m_mapMenuAssets.m_soundItemBought);
			break;
		case GameManager.Notification.GameServiceSignedOut:
		// Both sign-in states share this branch. Signing in dims the sign-in button to 0.3 alpha
		// and shows the achievements button in full white, and signing out does the reverse.
		// Nothing happens before the UI scene is bound.
		case GameManager.Notification.GameServiceSignedIn:
			if(m_uiInstance)
			{
				GameObject goSignIn = m_uiInstance.GetUIObject("MainMenu Button GooglePlayGame");
				bool online = notification == GameManager.Notification.GameServiceSignedIn;
				
				if(goSignIn)
				{
					UISprite sprite = goSignIn.GetComponent<UISprite>();
					
					if(sprite)
					{
						sprite.color = online ? new Color(1,1,1,0.3f) : Color.white;
					}
				}
				goSignIn = m_uiInstance.GetUIObject("MainMenu Button Achievements");
				
				if(goSignIn)
				{
					UISprite sprite = goSignIn.GetComponent<UISprite>();
					
					if(sprite)
					{
						sprite.color = online ? Color.white : new Color(1,1,1,0.3f);
					}
				}
			}
			break;
		}
	}
	
	internal void RemoveNotification(GameManager.Notification notification)
	{
		// Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
		// Every queued entry of this type is removed, duplicates included.
		for(int i=m_ingameNotificationQueue.Count-1;i>=0;i--)
		{
			NotificationEntry e = m_ingameNotificationQueue[i];
			
			if(e.notification == notification)
			{
				m_ingameNotificationQueue.RemoveAt(i);
			}
		}
	}

	public void EveryplayThumbnailError(string error)
	{
		// Only logs the error; nothing else reacts to it.
		Debug.Log("Everyplay Thumbnail loading failed: " + error);
	}
	
	public void EnsureUI()
	{
		// Once the relay is bound this returns at once. When the scene has to be loaded
		// additively, m_uiInstance is set only a frame later.
		if(m_uiInstance)
		{
			return;
		}
		StartCoroutine(GUILoader());
	}
	
	System.Collections.IEnumerator GUILoader()
	{
		// An existing UIScene object is reused. Otherwise the scene is loaded additively and
		// searched for again after one frame, because its objects appear only once the frame has
		// finished.
		GameObject goUI = GameObject.Find("UIScene");
		
		if(goUI == null)
		{
			Application.LoadLevelAdditive("UIScene");
			yield return null;
			goUI = GameObject.Find("UIScene");
		}
		
		// Keeping the UI across scene loads keeps the relay and every cached panel field valid.
		DontDestroyOnLoad(goUI);

		Transform t = goUI.transform;
		
		m_uiInstance = t.GetComponent<UIEventRelay>();
		// Gives the relay a reference back to this MenuSystem.
		m_uiInstance.m_menuSystem = this;
		
		// Cleared before the scan so that repeated loads do not collect the same dev objects
		// twice.
		m_devButtons.Clear();
		
		int i=0;
		while(i<m_uiInstance.m_objects.Count)
		{
			GameObject go = m_uiInstance.m_objects[i];
			if(go == null)
			{
				Debug.Log("Null UI object encountered at " + i);
			}
			else
			{
				UIPanel panel = go.GetComponent<UIPanel>();
			
				// Every registered panel starts hidden except draggable panels, which keep their
				// state. Objects whose names start with "DEV" are gathered for
				// EnsureDevButtonState, and null entries are logged and skipped.
				if(panel && go.GetComponent<UIDraggablePanel>() == null)
				{
					go.SetActive(false);
				}
				
				if(go.name.StartsWith("DEV"))
				{
					m_devButtons.Add(go);
				}
			}
			i++;
		}


		// The banner panel is switched on after the scan, which hides it if it is a registered
		// panel.
		GameObject panelBanners = m_uiInstance.GetUIObject("Panel Banners");
		panelBanners.SetActive(true);

		m_uiAlwaysOn = m_uiInstance.GetUIObject("Panel Always On");
		yield break;
	}
	
	void EnsureDevButtonState()
	{
		// Dev objects are shown only when a profile exists and has developer mode on. With no
		// profile, all of them are hidden.
		bool show = profile != null && profile.developerMode;
		
		foreach(GameObject go in m_devButtons)
		{
			go.SetActive(show);
		}
	}
	
	void EnsureIntroUI()
	{
		if(m_uiIntro)
		{
			return;
		}
		
		// EnsureUI comes first because the intro panel is looked up through m_uiInstance.
		EnsureUI();
		
		m_uiIntro = m_uiInstance.GetUIObject("Panel Intro");
	}
	
	void EnsureDevInfoUI()
	{
		if(m_uiDevInfo)
		{
			return;
		}
		
		// Unlike the intro, splash and main-menu versions, this does not call EnsureUI, so the
		// relay must already be bound.
		m_uiDevInfo = m_uiInstance.GetUIObject("Panel DevInfo");
		m_labelDevInfo = m_uiInstance.GetUIObject("Label DevInfo").GetComponent<UILabel>();
	}
	
	void UpdateDevInfoUI()
	{
		// Builds one multi-line text: device data, then two stored preference ints (0 when unset),
		// then stats and achievements, each as a count line followed by one "key = value" line per
		// entry. The label is set once at the end.
		EnsureDevInfoUI();
		var stats = profile.GetStats();
		
		string newText = string.Empty;
		newText += "DeviceInfo: " + SystemInfo.deviceModel + "\n";
		newText += "DeviceType: " + SystemInfo.deviceType + "\n";
		newText += "DeviceName: " + SystemInfo.deviceName + "\n";
		newText += "DeviceId: " + SystemInfo.deviceUniqueIdentifier + "\n";
		newText += "System Memory: " + SystemInfo.systemMemorySize + "\n";
		newText += "GFX Memory: " + SystemInfo.graphicsMemorySize + "\n";
		newText += "\n";
		newText += "Facebook use: " + PlayerPrefs.GetInt("UseFacebook") + "\n";
		newText += "Facebook asked: " + PlayerPrefs.GetInt("AskedFacebook") + "\n";
		newText += "\nStats: " + stats.Count + "\n";
		foreach(var s in stats.Keys)
		{
			newText += s + " = " + stats[s] + "\n";
		}
		
		var achievements = profile.GetAchievements();
		newText += "\nAchievements: " + achievements.Count + "\n";
		foreach(var a in achievements.Keys)
		{
			newText += a + " = " + achievements[a] + "\n";
		}
		
		m_labelDevInfo.text = newText;
	}

	void EnsureEndlessUI(GameState newState)
	{
		// Binding happens only on the first call, while m_uiEndless is null. Every call then shows
		// the invite panel only for TournamentInvite and the main endless panel otherwise, and
		// ties the network-problem label to the game manager's flag.
		if(m_uiEndless == null)
		{
			m_uiEndless = m_uiInstance.GetUIObject("Panel Endless");
			m_uiEndlessInvite = m_uiInstance.GetUIObject("Panel Endless Invite");

			m_endlessTextBalance = m_uiInstance.GetUIObject("Label Endless Intermission Balance").GetComponent<UILabel>();
			m_endlessTextProfit = m_uiInstance.GetUIObject("Label Endless Intermission Profit").GetComponent<UILabel>();
			m_endlessTextCounter = m_uiInstance.GetUIObject("Label Endless Intermission Counter").GetComponent<UILabel>();
			m_endlessTextExpiration = m_uiInstance.GetUIObject("Label Endless Intermission Expiration").GetComponent<UILabel>();
			m_endlessTextDistance = m_uiInstance.GetUIObject("Label Endless Intermission Distance").GetComponent<UILabel>();

			// The buttons and the network label are found under the endless panel, not through the
			// relay.
			m_endlessButtonPlay = m_uiEndless.transform.Find("Button Play").gameObject;
			m_endlessButtonRevive = m_uiEndless.transform.Find("Button Revive").gameObject;
			m_endlessButtonInvite = m_uiEndless.transform.Find("Button Invite").gameObject;

			m_endlessLabelNetworkProblem = m_uiEndless.transform.Find("Container/Label Network Problem").gameObject;
		}
		m_uiEndless.SetActive(newState != GameState.TournamentInvite);
		m_uiEndlessInvite.SetActive(newState == GameState.TournamentInvite);

		m_endlessLabelNetworkProblem.SetActive(gameManager.hasNetworkProblems);
	}

	void UpdateEndlessUI(GameState newState)
	{
		// Runs as a coroutine because relayout and focusing must wait frames after rows change.
		StartCoroutine(UpdateEndlessUIFunc(newState));
	}
	

	/// <summary>
	/// Rows in m_endlessLeaderboardItems are reused by index. The hidden template is cloned only
	/// when more rows are needed, and surplus rows are destroyed. Outside TournamentLeaderboards
	/// and TournamentDead, the current run is added to leaderboard 0 so that it is ranked, and
	/// removed again before the first yield.
	/// </summary>
	System.Collections.IEnumerator UpdateEndlessUIFunc(GameState newState)
	{
		Debug.LogWarning("Updating endless leaderboards");
		
		bool canUseFB = PlayerPrefs.GetInt("UseFacebook", 0) == 1;
		
		bool showCurrentRun = newState != GameState.TournamentLeaderboards && newState != GameState.TournamentDead;

		bool needsToLayout = false;
		UIGrid grid = m_uiEndless.transform.Find("Container/Draggable Panel/Leaderboard Grid").GetComponent<UIGrid>();
		UIDraggablePanel dragPanel = m_uiEndless.transform.Find("Container/Draggable Panel").GetComponent<UIDraggablePanel>();

		Transform fbButton = m_uiEndless.transform.Find("Container/Group Endless Login FB");
		// The login group appears only when the stored UseFacebook value is not 1. Without that
		// value, no rows are built.
		fbButton.gameObject.SetActive(!canUseFB);

		LeaderBoard lb = gameManager.GetLeaderBoard(0);

		Transform t = m_uiEndless.transform.Find("Container/Draggable Panel/Leaderboard Grid/Leaderboard Item");
		Transform focusItem = null;
		
		if(canUseFB)
		{
			// The template is activated so that clones start active. It is hidden again after the
			// rows are built, whichever branch ran.
			t.gameObject.SetActive(true);
			
			LeaderBoardEntry injectedEntry = null;
			
			if(showCurrentRun)
			{
				// Sorting after the add moves the entry with id "current" to the rank that the
				// current distance earns.
				injectedEntry = lb.AddScore(gameSession.m_endlessDistance, "current", "Current run");
				lb.Sort();
			}
			int count = 0;
			
			Vector3 localScale = t.localScale;
			
			foreach(LeaderBoardEntry lbe in lb.entries)
			{
				if(!canUseFB && lbe.friendId != lb.userId)
				{
					continue;
				}
				
				Transform copy = null;
				
				// Example: with 5 cached rows and 7 entries, rows 0 to 4 are reused and two clones
				// are added. With 3 entries, rows 3 and 4 are destroyed below.
				bool createNew = count >= m_endlessLeaderboardItems.Count;
				
				if(createNew)
				{
					copy = (Instantiate(t)) as Transform;
					copy.gameObject.name = t.name + "_" + count;
					copy.parent = t.parent;
					copy.localScale = localScale;
					copy.localPosition = Vector3.zero;
					needsToLayout = true;
				}
				else
				{
					copy = m_endlessLeaderboardItems[count];
				}
				count++;
				
				UILabel playerName = copy.Find("Leaderboard Player Name").GetComponent<UILabel>();
				UILabel playerScore = copy.Find("Leaderboard Player Score").GetComponent<UILabel>();
				UILabel playerPos = copy.Find("Leaderboard Player Pos").GetComponent<UILabel>();
				
				playerName.text = lbe.displayName;
				playerScore.text = string.Format("{0:0.0} meters", lbe.score);
				// count is incremented before use, so positions start at "1.". Scores show one
				// decimal, so 123.46 becomes "123.5 meters".
				playerPos.text = count.ToString() + ".";
				
				Color color = Color.white;
				
				// The current run gets a green tint and the user's own entry a red tint. Either
				// becomes the focus item, and if both are present the one later in the list wins.
				if(lbe == injectedEntry)
				{
					color = new Color(0.49019608f, 0.84313726f, 0.49019608f, 1f);
					focusItem = copy;
				}
				else
				if(lbe.friendId == lb.userId)
				{
					color = new Color(0.84313726f, 0.49019608f, 0.49019608f, 1f);
					focusItem = copy;
				}
				
				
				UISlicedSprite sprite = copy.Find("Background").GetComponent<UISlicedSprite>();
				sprite.color = color;
				
				UITexture playerImage = copy.Find("Leaderboard Image").GetComponent<UITexture>();
				
				EnsureProfilePicture(playerImage, lbe.friendId);
				
				
				if(createNew)
				{
					m_endlessLeaderboardItems.Add(copy);
				}
			}
			
			// Surplus rows are destroyed and trimmed from the list in one range, and the grid is
			// marked for relayout.
			if(m_endlessLeaderboardItems.Count > count)
			{
				for(int i=count;i<m_endlessLeaderboardItems.Count;i++)
				{
					Destroy(m_endlessLeaderboardItems[i].gameObject);
				}
				m_endlessLeaderboardItems.RemoveRange(count, m_endlessLeaderboardItems.Count - count);
				needsToLayout = true;
			}
			if(injectedEntry != null)
			{
				// The injected entry is taken out again before the coroutine yields, so later
				// readers of the leaderboard do not see it.
				lb.entries.Remove(injectedEntry);
			}
		}
		
		t.gameObject.SetActive(false);
		
		m_endlessTextBalance.text = JALTAVELUtility.FormatCredits(profile.crystals);
		// On the leaderboard and dead screens the best score is shown. It comes from the
		// leaderboard only when the preference is on and there are no network problems, and from
		// the profile otherwise.
		if(!showCurrentRun)
		{
			float best = 0;
			
			if(canUseFB && !gameManager.hasNetworkProblems)
			{
				best = lb.GetUserScore();
			}
			else
			{
				best = profile.endlessScore;
			}
			m_endlessTextDistance.text = locale.GetText("ID_BEST_SCORE") + " " + JALTAVELUtility.FormatDistance1(best) + " m";
		}
		else
		{
			m_endlessTextDistance.text = JALTAVELUtility.FormatDistance1(gameSession.m_endlessDistance) + " m";
		}
		
		UILayout layout = m_uiEndless.transform.Find("Container Background").GetComponent<UILayout>();
		
		// One frame passes before the grid repositions so that new rows are present. Focusing
		// waits one more frame after the layout update.
		yield return null;
		
		if(needsToLayout)
		{
			grid.Reposition();
			grid.repositionNow = true;
			layout.UpdateNow();
		}
		
		if(focusItem)
		{
			yield return null;
			dragPanel.FocusOnItem(focusItem, true);
		}
	}
	
	void EnsureProfilePicture(UITexture texture, string id)
	{
		Texture tex;
		// Only a cache hit assigns the texture at once. On a miss the loader fills the cache, but
		// a repeated miss for the same id before the download ends starts another download. A
		// reused row shows no picture until its own one has loaded.
		m_fbTextureWanted[texture] = id;
		// The wanted id is recorded before the cache check, so a download for an earlier id can
		// see that this texture has moved on.
		if(!m_fbTextureCache.TryGetValue(id, out tex))
		{
			texture.mainTexture = null;
			StartCoroutine(ProfilePictureLoader(texture, id));
		}
		else
		{
			texture.mainTexture = tex;
			texture.MarkAsChanged();
		}
	}
	
	System.Collections.IEnumerator ProfilePictureLoader(UITexture texture, string id)
	{
		// Downloads the picture for this id from the public picture endpoint. When done, it sets
		// the texture only if that texture still wants this id, and it caches the result either
		// way.
		string url = "http://graph.facebook.com/" + id + "/picture";
		
		WWW www = new WWW(url);
		
		yield return www;
		
		// A failed download leaves the cache without this id, so the next refresh tries again; a
		// row reused for another id meanwhile keeps that one's picture.
		if(string.IsNullOrEmpty(www.error))
		{
			var tex = www.texture;
			if(m_fbTextureWanted[texture] == id)
				texture.mainTexture = tex;
			m_fbTextureCache[id] = tex;
		}
	}
	
	void UpdateEndlessInviteUI(GameState newState)
	{
		StartCoroutine(UpdateEndlessInviteUIFunc(newState));
	}

	/// <summary>
	/// Unlike the leaderboard, every invite row is destroyed and rebuilt from GetFriends on each
	/// call. Each row's transform, friend id and checkbox are kept in an InviteEntry.
	/// </summary>
	System.Collections.IEnumerator UpdateEndlessInviteUIFunc(GameState newState)
	{
		Debug.LogWarning("Updating endless leaderboards");
		
		for(int i=0;i<m_endlessInviteItems.Count;i++)
		{
			Transform item = m_endlessInviteItems[i].transform;
			
			if(item)
			{
				Destroy(item.gameObject);
			}
		}
		m_endlessInviteItems.Clear();
		
		UIGrid grid = m_uiEndlessInvite.transform.Find("Container/Draggable Panel/Leaderboard Grid").GetComponent<UIGrid>();
		UIDraggablePanel dragPanel = m_uiEndlessInvite.transform.Find("Container/Draggable Panel").GetComponent<UIDraggablePanel>();

		Transform t = m_uiEndlessInvite.transform.Find("Container/Draggable Panel/Leaderboard Grid/Leaderboard Item");
		t.gameObject.SetActive(true);
		
		List<Friend> friends = gameManager.GetFriends();
		
		Debug.Log("got " + friends.Count + " friends");
		
		int count = 0;
		
		Vector3 localScale = t.localScale;

		Transform focusItem = null;
		
		foreach(Friend f in friends)
		{
			Transform copy = (Instantiate(t)) as Transform;
			copy.gameObject.name = t.name + "_" + count;
			copy.parent = t.parent;
			copy.localScale = localScale;
			copy.localPosition = Vector3.zero;

			count++;
			
			UILabel playerName = copy.Find("Leaderboard Player Name").GetComponent<UILabel>();
			
			// Names go through FormatName with a limit of 17 before display.
			string name = JALTAVELUtility.FormatName(f.name, 17);
			
			playerName.text = name;
		
			UICheckbox checkbox = copy.Find("Checkbox Anchor/Checkbox").GetComponent<UICheckbox>();
			
			InviteEntry ie = new InviteEntry();
			ie.transform = copy;
			ie.userId = f.id;
			ie.checkbox = checkbox;
			m_endlessInviteItems.Add(ie);
		}

		t.gameObject.SetActive(false);
		
		m_endlessTextBalance.text = JALTAVELUtility.FormatCredits(profile.crystals);
		
		UILayout layout = m_uiEndlessInvite.transform.Find("Container Background").GetComponent<UILayout>();
		
		// Waits one frame so that the cloned rows exist before the grid and background are laid
		// out.
		yield return null;
		grid.Reposition();
		grid.repositionNow = true;
		layout.UpdateNow();

		if(focusItem)
		{
			dragPanel.FocusOnItem(focusItem, false);
		}
	}

	System.Collections.IEnumerator EndlessTournamentFunc()
	{
		// Unless UseFacebook is stored as 1, the expiration label is cleared and the coroutine
		// ends.
		if(PlayerPrefs.GetInt("UseFacebook", 0) != 1)
		{
			m_endlessTextExpiration.text = string.Empty;
			yield break;
		}
		LeaderBoard lb = gameManager.GetLeaderBoard(0);
		GameState origState = gameState;
		
		// Rewrites the label every second with the time left until the tournament end date,
		// measured from UTC now. It stops one tick after gameState differs from the state it
		// started in.
		while(true)
		{
			string txt = locale.GetText("ID_TOURNAMENT_ENDS_IN") + "\n";
			
			txt += JALTAVELUtility.FormatTime2(lb.endOfTournamentDate - System.DateTime.UtcNow);
			
			m_endlessTextExpiration.text = txt;
			
			yield return new WaitForSeconds(1f);
			
			if(gameState != origState)
			{
				break;
			}
		}
	}
	
	void EnsureSplashUI()
	{
		if(m_uiSplash)
		{
			return;
		}
		
		EnsureUI();
		
		m_uiSplash = m_uiInstance.GetUIObject("Panel Splashes");
	}
	
	System.Collections.IEnumerator SplashRoutine()
	{
		// Both fade durations are set to a quarter second before any splash appears.
		gameManager.SetFadeTimes(0.25f, 0.25f);

		yield return null;

		List<GameObject> splashScreens = new List<GameObject>();
		
		// Splash screens are found by consecutive names "Splash0", "Splash1" and so on, and the
		// search stops at the first gap. At most ten are looked for.
		for(int i=0;i<10;i++)
		{
			GameObject go = m_uiInstance.GetUIObject("Splash" + i);
			
			if(go ==  null)
			{
				break;
			}
			
			splashScreens.Add(go);
			go.SetActive(false);
		}
		
		// After a bootstrap launch, this waits until two seconds of real time have passed since
		// launch, then sets fadeDir to -1 and waits for fadeAlpha to reach 0. Both waits end early
		// if the state leaves SplashScreen.
		if(Bootstrap.bootStrapped)
		{
			Debug.Log("Waiting with bootstrap");
			float bootstrapStartTime = Bootstrap.launchTime;
			while(Time.realtimeSinceStartup - bootstrapStartTime < 2f)
			{
				if(gameState != GameState.SplashScreen)
				{
					break;
				}
				yield return null;
			}
			if(gameState == GameState.SplashScreen)
			{
				gameManager.fadeDir = -1;
				while(gameManager.fadeAlpha > 0)
				{
					if(gameState != GameState.SplashScreen)
					{
						break;
					}
					yield return null;
				}
			}
		}
		{
			// The bootloader object is destroyed whether or not the bootstrap waits ran.
			GameObject blGO = GameObject.FindGameObjectWithTag("Bootloader");
			if(blGO)
			{
				Destroy(blGO);
			}
		}
		if(gameState != GameState.SplashScreen)
		{
			yield break;
		}

		// Each pass activates only the current splash, sets fadeDir to 1, waits two frames and
		// then until fadeDir returns to 0, and holds for three seconds. It fades back only between
		// screens: with three splashes, fades follow the first two only.
		for(int i=0;i<splashScreens.Count;i++)
		{
			for(int j=0;j<splashScreens.Count;j++)
			{
				if(splashScreens[j] == null)
				{
					continue;
				}
				splashScreens[j].SetActive(i == j);
			}
			gameManager.fadeDir = 1;
			yield return null;
			yield return null;
			while(gameManager.fadeDir != 0)
			{
				yield return null;
			}
			yield return new WaitForSeconds(3);
			if(gameState != GameState.SplashScreen)
			{
				yield break;
			}
			if(i < splashScreens.Count-1)
			{
				gameManager.fadeDir = -1;
				
				while(gameManager.fadeDir != 0)
				{
					yield return null;
				}
			}
		}
	}
	
	void EnsureMainMenuUI()
	{
		if(m_uiMainMenu)
		{
			return;
		}
		
		EnsureUI();
		
		m_uiMainMenu = m_uiInstance.GetUIObject("Panel MainMenu");
	}
	
	void EnsureInfoUI()
	{
		if(m_uiInfo)
		{
			return;
		}
		
		m_uiInfo = m_uiInstance.GetUIObject("Panel Info");

		Transform infoLabel = m_uiInfo.transform.Find("Version Info/Version Info Label");

		if(infoLabel)
		{
			UILabel label = infoLabel.GetComponent<UILabel>();

			if(label)
			{
				// The version label is filled with a fixed string, if both the label and its
				// component are found.
				label.text = "1.0.0f60";
			}
		}
	}
	
	void EnsureEULAUI()
	{
		if(m_uiEULA)
		{
			return;
		}
		
		m_uiEULA = m_uiInstance.GetUIObject("Panel EULA");
	}
	
	void EnsureCreditsUI()
	{
		if(m_uiCredits)
		{
			return;
		}
		
		m_uiCredits = m_uiInstance.GetUIObject("Panel Credits");
	}
	
	void EnsureSettingsUI()
	{
		if(m_uiSettings)
		{
			return;
		}
		
		m_uiSettings = m_uiInstance.GetUIObject("Panel Settings");
		
		m_settingsButtonMusic = m_uiInstance.GetUIObject("Label Music").GetComponent<UILabel>();
		m_settingsButtonSFX = m_uiInstance.GetUIObject("Label Effect").GetComponent<UILabel>();
		m_settingsButtonDev = m_uiInstance.GetUIObject("Label Developer").GetComponent<UILabel>();
		m_settingsButtonPerf = m_uiInstance.GetUIObject("Label Performance").GetComponent<UILabel>();
		m_settingsButtonForceAds = m_uiInstance.GetUIObject("Label Force Ads").GetComponent<UILabel>();
		
		// Each adjust method is called with zero or false arguments before the sliders are set.
		SettingsAdjustMusicVolume(0, -1);
		SettingsAdjustSFXVolume(0, -1);
		SettingsAdjustDeveloperMode(false);
		SettingsAdjustPerformanceProfile(false);
		SettingsAdjustForceAds(false);
		
		UISlider sliderMusic = m_uiInstance.GetUIObject("Slider Music Volume").GetComponent<UISlider>();
		// Music volume is kept on a ten-step scale, so 7 becomes a slider value of 0.7. Effect
		// volume is assigned unscaled.
		sliderMusic.sliderValue = profile.volumeMusic / 10f;
		
		UISlider sliderSfx = m_uiInstance.GetUIObject("Slider Effect Volume").GetComponent<UISlider>();
		sliderSfx.sliderValue = profile.volumeSfx;
	}
	
	void EnsurePauseUI()
	{
		if(m_uiPauseMenu)
		{
			return;
		}
		
		m_uiPauseMenu = m_uiInstance.GetUIObject("Panel PauseMenu");
	}

	void OnPress(bool pressed)
	{
		// Stores whether the screen is currently pressed.
		m_screenPressed = pressed;
	}
	void EnsureIngameUI()
	{
		if(m_uiIngame)
		{
			return;
		}
		
		m_uiIngame = m_uiInstance.GetUIObject("Panel Ingame");
		
		// Gauges, labels and the notification anchor are cached once. The recharge button starts
		// hidden.
		m_ingameGaugeBoost = m_uiInstance.GetUIObject("Progressbar Boost").GetComponent<UIProgressBarSmoothed>();
		m_ingameGaugeSpeed = m_uiInstance.GetUIObject("Progressbar Speed").GetComponent<UIProgressBarSmoothed>();
		m_ingameGaugeSpeedBase = m_uiInstance.GetUIObject("Progressbar Speed Base").GetComponent<UIProgressBarSmoothed>();
		m_ingameNotificationText = m_uiInstance.GetUIObject("Label Notification").GetComponent<UILabel>();
		m_ingameNotificationIcon = m_uiInstance.GetUIObject("Sprite Notification").GetComponent<UISprite>();
		m_ingameNotification = m_uiInstance.GetUIObject("Anchor Notification");
		m_ingameTextLevelCrystals = m_uiInstance.GetUIObject("Label Gems").GetComponent<UILabel>();
		m_ingameTextMultiplier = m_uiInstance.GetUIObject("Label Multiplier").GetComponent<UILabel>();
		
		m_ingameTextEndlessDistance = m_uiInstance.GetUIObject("Label Endless Distance").GetComponent<UILabel>();
		m_ingameTextEndlessTime = m_uiInstance.GetUIObject("Label Endless Time").GetComponent<UILabel>();
		
		m_ingameTextTutorial = m_uiInstance.GetUIObject("Label Tutorial").GetComponent<UILabel>();
		
		m_ingameTextEndlessFriendScore = m_uiInstance.GetUIObject("Label Friend Score").GetComponent<UILabel>();
		
		m_ingameButtonRecharge = m_uiInstance.GetUIObject("Button Ingame Recharge");
		m_ingameButtonRechargeText = m_uiInstance.GetUIObject("Label Ingame Recharge").GetComponent<UILabel>();
		
		m_ingameButtonRecharge.SetActive(false);
		
		// There are exactly MAX_HEARTS heart and shield slots, found by the names "Heart 01" to
		// "Heart 03".
		m_ingameHearts = new HeartShieldContainer[MAX_HEARTS];
		
		for(int i=0;i<MAX_HEARTS;i++)
		{
			HeartShieldContainer c = new HeartShieldContainer();
			// Each slot caches its root plus the heart and shield sprites under fixed child paths.
			// A missing slot or child throws here.
			c.root = m_uiIngame.transform.Find(string.Format("Hearts/Heart {0:00}", i+1));
			c.heart = c.root.Find("Heart Sprite").GetComponent<UISprite>();
			c.shield = c.root.Find("Shield Scale/Shield Sprite").GetComponent<UISprite>();
			m_ingameHearts[i] = c;
		}
	}
	
	void ShowIngameUI()
	{
		// Requires EnsureIngameUI to have run. The anchor is updated at once so that the gem label
		// is placed in the first frame.
		m_uiIngame.SetActive(true);
		
		m_ingameTextLevelCrystals.GetComponent<UIAnchorEx>().UpdateNow();
		
		// The distance label is shown for any endless game, the time label only for TimeRace, the
		// speed gauges only for Accelerating, and the friend score whenever the endless type is
		// not None. The tutorial label always starts hidden.
		m_ingameTextEndlessDistance.gameObject.SetActive(gameManager.isEndless);
		m_ingameTextEndlessTime.gameObject.SetActive(gameManager.endlessType == GameManager.EndlessType.TimeRace);
		
		bool isEndlessAccelerating = gameManager.endlessType == GameManager.EndlessType.Accelerating;
		m_ingameGaugeSpeed.gameObject.SetActive(isEndlessAccelerating);
		m_ingameGaugeSpeedBase.gameObject.SetActive(isEndlessAccelerating);
		
		m_ingameTextTutorial.gameObject.SetActive(false);
		
		m_ingameTextEndlessFriendScore.gameObject.SetActive(gameManager.endlessType != GameManager.EndlessType.None);
	}
}
