/*
 * Drives the menu layer from game-state changes and UI button events. OnGameStateChanged runs
 * three steps in order: it shows or hides banner ads for the new state, tears down whatever the
 * old state had on screen, and then builds and activates the UI for the new state. After those
 * steps it refreshes the developer button. UIEvent receives named events from UI widgets and turns
 * each one into a gameManager notification, a pending state change or a local shop, settings or
 * developer action, often choosing among them by the current game state. The two Ensure*Assets
 * methods load their asset bundles from Resources on first use and then reuse the cached
 * reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu system class.
/// </summary>
public partial class MenuSystem : JALTAVELMonoBehaviour
{
	/// <summary>
	/// Handles one transition from oldState to newState. The teardown switch for the old state runs
	/// before the setup switch for the new one, so a state that shares UI with its neighbour
	/// (chapter selection, running/pending dead) can keep that UI alive instead of hiding and
	/// rebuilding it.
	/// </summary>
	private void OnGameStateChanged(GameState oldState, GameState newState)
	{
		// Banner Ads
		if(gameManager.ShouldShowAds())
		{
			// IsBannerState maps a state to its banner slot, with None meaning that state shows no
			// banner.
			BurstlyBannerId oldBanner = IsBannerState(oldState);
			BurstlyBannerId newBanner = IsBannerState(newState);
			// Ads are only shown or hidden when crossing between a banner state and a non-banner
			// state; moving between two banner states leaves the current banner as it is.
			if(oldBanner != BurstlyBannerId.None && newBanner == BurstlyBannerId.None)
			{
				Burstly.HideBannerAds();
			}
			else if(oldBanner == BurstlyBannerId.None && newBanner != BurstlyBannerId.None)
			{
				Debug.Log("banner state " + newBanner);
				
				if(newBanner != BurstlyBannerId.None)
				{
					// The first flag is true for the two "2" variants and the second for the two
					// top variants, e.g. TopBanner2 gives (true, true) and BottomBanner1 gives
					// (false, false).
					Burstly.ShowBannerAds(
						newBanner == BurstlyBannerId.BottomBanner2 || newBanner == BurstlyBannerId.TopBanner2,
						newBanner == BurstlyBannerId.TopBanner1 || newBanner == BurstlyBannerId.TopBanner2);
				}
			}
			
			// Set the banner sizes to convenient values
			SetBannerSizes(newBanner != BurstlyBannerId.None);
		}
		else
		{
			// Make sure the banners are hidden
			SetBannerSizes(false);
			// With ads turned off, banners are hidden on every transition, whatever the states
			// are.
			Burstly.HideBannerAds();
		}
		
		// Old state
		
		switch(oldState)
		{
		case GameState.SplashScreen:
			// The splash UI is destroyed rather than deactivated, and the unused-asset sweep then
			// frees what it referenced, so re-entering SplashScreen depends on EnsureSplashUI
			// building it again.
			Destroy(m_uiSplash);
			Resources.UnloadUnusedAssets();
			break;
			
		case GameState.MainMenu:
			m_uiMainMenu.SetActive(false);
			break;
			
		case GameState.Info:
			m_uiInfo.SetActive(false);
			break;
			
		case GameState.EULA:
			m_uiEULA.SetActive(false);
			break;
			
		case GameState.Credits:
			m_uiCredits.SetActive(false);
			break;
			
		case GameState.Settings:
			m_uiSettings.SetActive(false);
			break;
			
		// Moving between the two chapter-selection states keeps the selector active; the scroll
		// pane is re-enabled on any exit because entering the unlock variant disables it.
		case GameState.ChapterSelection_Unlock:
		case GameState.ChapterSelection:
			if(newState != GameState.ChapterSelection && newState != GameState.ChapterSelection_Unlock)
			{
				m_uiChapterSelector.SetActive(false);
			}
			m_uiChapterSelectorScrollPane.enabled = true;
			break;
			
		// Zone selection teardown clears the highlight, the map and the pending delta queue and
		// destroys the best-path container, so the next entry starts from an empty map.
		case GameState.ZoneSelection:
		case GameState.ZoneSelection_ChapterComplete:
			HilightZone(null);
			ClearZoneSelectionMap();
			m_deltaQueue.Clear();
			if(m_mapBackground)
			{
				m_mapBackground.gameObject.SetActive(false);
			}
			if(m_bestPathSpriteContainer)
			{
				Destroy(m_bestPathSpriteContainer);
			}
			m_uiZoneSelection.SetActive(false);
			HideTutorial();
			break;
			
		// The ingame UI survives Running to PendingDead and back; it is only hidden, with stars,
		// when leaving both.
		case GameState.Running:
		case GameState.PendingDead:
			if(newState != GameState.Running && newState != GameState.PendingDead)
			{
				m_uiIngame.SetActive(false);
				ShowStars(false);
			}
			break;
			
		case GameState.Paused:
			m_uiPauseMenu.SetActive(false);
			break;
			
		case GameState.Shop:
			m_uiShop.SetActive(false);
			break;
			
		case GameState.GemShop:
			m_uiGemShop.SetActive(false);
			break;
			
		case GameState.Waiting:
			m_uiLoading.SetActive(false);
			break;
			
		case GameState.NotEnoughGems:
		case GameState.NotEnoughKeys:
		case GameState.NotEnoughResurrects:
		case GameState.NotEnoughTokens:
			m_uiDialog.SetActive(false);
			break;
			
		case GameState.ZoneComplete:
			m_uiZoneComplete.SetActive(false);
			ShowStars(false);
			break;
			
		case GameState.Dead:
			m_uiDead.SetActive(false);
			break;
			
		// m_uiLoading is null-checked here because a loading state can be left before the loading
		// UI object exists.
		case GameState.Loading:
		case GameState.Loading_Chapter:
			if(m_uiLoading)
				m_uiLoading.SetActive(false);
			break;
			
		case GameState.Intro:
			m_uiIntro.SetActive(false);
			break;
			
		case GameState.DevInfo:
			m_uiDevInfo.SetActive(false);
			break;
			
		case GameState.TournamentLeaderboards:
		case GameState.TournamentIntermission:
		case GameState.TournamentDead:
			m_uiEndless.SetActive(false);
			break;
			
		case GameState.TournamentInvite:
			m_uiEndlessInvite.SetActive(false);
			break;
			
		case GameState.DialogTournamentWin:
		case GameState.DialogFacebook:
		case GameState.DialogTournamentDead:
		case GameState.DialogTournamentPassingBrag:
		case GameState.DialogResetGame:
		case GameState.DialogIAPNotAvailable:
		case GameState.DialogIAPFailed:
		case GameState.DialogCloudImportNotAvailable:
		case GameState.DialogCloudImportNoCloudFiles:
		case GameState.DialogCloudImport:
		case GameState.DialogQuitGame:
			m_uiDialog.SetActive(false);
			break;
			
		case GameState.Prestart:
			m_uiPrestart.SetActive(false);
			break;
		}
		
		// New state
		
		switch(newState)
		{
		case GameState.SplashScreen:
			// Each Ensure* call comes before the matching UI object is touched, so the first entry
			// to a state creates it on demand.
			EnsureSplashUI();
			m_uiSplash.SetActive(true);
			StartCoroutine(SplashScreens());
			break;
			
		case GameState.MainMenu:
			gameManager.PlaySoundtrack(m_menuMusic);
			EnsureMainMenuUI();
			m_uiMainMenu.SetActive(true);
			break;
			
		case GameState.Info:
			EnsureInfoUI();
			m_uiInfo.SetActive(true);
			
			// Easter egg
			Debug.Log("Touch count " + Input.touches.Length);
			// Three simultaneous touches when entering Info set bit 0x02 of m_devButtonHax;
			// Settings sets 0x01 the same way.
			if(Input.touches.Length == 3)
				m_devButtonHax |= 0x02;
			break;
			
		case GameState.EULA:
			EnsureEULAUI();
			m_uiEULA.SetActive(true);
			break;
			
		case GameState.Credits:
			gameManager.PlaySoundtrack(m_introMusic);
			EnsureCreditsUI();
			m_uiCredits.SetActive(true);
			UIDraggablePanel panel = m_uiCredits.GetComponentInChildren<UIDraggablePanel>();
			// Moving by the negative of the panel's local position puts the credits panel back at
			// its local origin on every entry.
			panel.MoveRelative(-panel.transform.localPosition);
			break;
			
		case GameState.Settings:
			EnsureSettingsUI();
			m_uiSettings.SetActive(true);
			
			// Easter egg
			if(Input.touches.Length == 3)
				m_devButtonHax |= 0x01;
			// Developer mode turns on only once both bits are set, e.g. Info with three touches
			// (0x02) and later Settings with three touches (0x01) gives 0x03.
			if((m_devButtonHax & 0x03) == 0x03)
				profile.developerMode = true;
			break;
			
		case GameState.ChapterSelection_Unlock:
		case GameState.ChapterSelection:
			EnsureChapterSelectionUI();
			m_uiChapterSelector.SetActive(true);
			UpdateChapterSelectionUI();
			// The selector fade alpha restarts at zero and the stats panel is hidden on every
			// entry, so either coroutine below starts from a hidden view.
			m_chapterSelectionCurrentAlpha = 0;
			m_uiChapterSelectorStats.SetActive(false);
			// The unlock variant locks scrolling and runs the unlock coroutine; the plain variant
			// only starts ChapterSelection_Func when it is not already running.
			if(newState == GameState.ChapterSelection_Unlock)
			{
				m_uiChapterSelectorScrollPane.enabled = false;
				StartCoroutine(ChapterUnlockFunc());
			}
			else if(!m_chapterSelectionFuncRunning)
			{
				if(oldState != GameState.ChapterSelection_Unlock)
				{
					// The argument is lastActiveChapter - 1, e.g. chapter 3 becomes 2; after an
					// unlock, -1 is passed so no chapter is highlighted.
					StartCoroutine(ChapterSelection_Func(profile.lastActiveChapter-1));
				}
				else
				{
					// Dont hilight the latest active chapter when beating a chapter
					StartCoroutine(ChapterSelection_Func(-1));
				}
			}
			break;
			
		case GameState.ZoneSelection:
		case GameState.ZoneSelection_ChapterComplete:
			EnsureMapMenuAssets();
			ShowStars(false);
			gameManager.PlaySoundtrack(m_menuMusic);
			m_objectiveDisplay.SetVisible(-1, false);
		
			EnsureZoneSelectionUIBuilt();
			m_uiZoneSelection.SetActive(true);
			RebuildZoneSelectionUI();
			RefreshZoneSelectionUI(true);
			
			// The player marker is highlighted unless gameState reads
			// ZoneSelection_ChapterComplete, where the completion coroutine takes over.
			if(gameState != GameState.ZoneSelection_ChapterComplete)
            	HilightMarkerPos(true);
			Update_ZoneSelection(true);
            
			// Tutorial logic is started for each tutorial id from 1 to 6 on every zone-selection
			// entry.
			BeginTutorialLogic(1);
			BeginTutorialLogic(2);
			BeginTutorialLogic(3);
			BeginTutorialLogic(4);
			BeginTutorialLogic(5);
			BeginTutorialLogic(6);
			
			// The key is zero-padded to two digits, e.g. chapter 3 gives "ID_CHAPTER_NAME_03";
			// line breaks in the localized name become spaces for the single-line label.
			string chapterString = locale.GetText(string.Format("ID_CHAPTER_NAME_{0:00}", gameManager.currentChapter));
			chapterString = chapterString.Replace("\n", " ");
			m_zoneSelectionChapterText.GetComponent<UILabel>().text = chapterString;
			if(newState == GameState.ZoneSelection_ChapterComplete)
			{
				// The best path is built before the completion coroutine starts.
				BuildBestPath();
				StartCoroutine(ZoneSelection_Complete());
			}
			break;
			
		case GameState.Running:
			EnsureIngameUI();
			ShowHealthProgressBars(false);
			ShowIngameUI();
			break;
			
		case GameState.PendingDead:
		case GameState.PendingZoneComplete:
			// Pending states hide the ingame UI; the null check covers reaching them before
			// EnsureIngameUI has run.
			if(m_uiIngame)
				m_uiIngame.SetActive(false);
			break;
			
		case GameState.Paused:
			EnsurePauseUI();
			m_uiPauseMenu.SetActive(true);
			m_objectiveDisplay.SetVisibleSnap(3, true);
			break;
			
		case GameState.ZoneComplete:
			// The skip flag is cleared before the zone-complete coroutine starts so an earlier
			// skip does not carry over.
			m_zoneCompleteSkipped = false;
			EnsureLevelCompleteUI();
			CompleteTutorial(1);
			StartCoroutine(ZoneCompleteFunc());
			break;
			
		case GameState.Dead:
			// The interstitial check runs before the death UI is built and shown.
			MaybeShowInterstitials(true);
			m_zoneCompleteSkipped = false;
			EnsureDeadUI();
			m_uiDead.SetActive(true);
			UpdateDeadUI();
			break;
			
		case GameState.Starting:
			if(m_tutorialCurrent) {
				// Entering Starting destroys any tutorial object still left from the map screen.
				Destroy(m_tutorialCurrent.gameObject);
			}
			m_objectiveDisplay.SetVisibleSnap(3, true);
			break;
			
		case GameState.Loading:
		case GameState.Loading_Chapter:
			EnsureLoadingUI();
			m_uiLoading.SetActive(true);
			if(newState == GameState.Loading)
			{
				ShowStars(false);
				InitObjectives();
			}
			StartCoroutine(LoadingText());
			
			if(newState == GameState.Loading)
			{
				// Assets are loaded half a second later through Invoke, which finds the method by
				// its string name, so renaming EnsureIngameAssets or EnsureMapMenuAssets breaks
				// these calls silently.
				Invoke("EnsureIngameAssets", 0.5f);
			}
			else if(newState == GameState.Loading_Chapter)
			{
				Invoke("EnsureMapMenuAssets", 0.5f);
			}
			break;
			
		case GameState.Shop:
			EnsureShopUI();
			m_uiShop.SetActive(true);
			InitShopButtons();
			// The shop highlight runs after a delay of 0.1 seconds rather than
			// immediately.
			Invoke("ShopHilightFunc", 0.1f);
			gameManager.PlaySoundtrack(m_menuMusic);
			break;
			
		case GameState.GemShop:
			EnsureGemShopUI();
			InitGemShopButtons();
			m_uiGemShop.SetActive(true);
			break;
			
		case GameState.Waiting:
			EnsureLoadingUI();
			m_uiLoading.SetActive(true);
			// This label text is fixed rather than looked up through locale.
			m_textLoading.text = "Waiting...";
			break;
			
		case GameState.NotEnoughGems:
			EnsureDialogUI();
			// In this file the fourth dialog argument is true for single-button dialogs, whose yes
			// and no labels are null, and false for yes/no dialogs.
			UpdateDialogUI(locale.GetText("ID_SHOP_NOT_ENOUGH_GEMS"), locale.GetText("ID_SHOP_NOT_ENOUGH_GEMS_DESC"), locale.GetText("ID_SHOP_GET_GEMS"), true, null, null, false);
			break;
			
		case GameState.NotEnoughKeys:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_SHOP_NOT_ENOUGH_KEYS"), locale.GetText("ID_SHOP_NOT_ENOUGH_KEYS_DESC"), locale.GetText("ID_SHOP_GET_KEYS"), true, null, null, false);
			// Records the shop item key that goes with this dialog; the gems and tokens dialogs
			// leave m_shopHilightItem unchanged.
			m_shopHilightItem = "KEYS";
			break;
			
		case GameState.NotEnoughResurrects:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_SHOP_NOT_ENOUGH_RESURRECTS"), locale.GetText("ID_SHOP_NOT_ENOUGH_RESURRECTS_DESC"), locale.GetText("ID_SHOP_GET_RESURRECTS"), true, null, null, false);
			m_shopHilightItem = "RESURRECT";
			break;
			
		case GameState.NotEnoughTokens:
			EnsureDialogUI();
			// The tokens dialog has no action label, and ButtonDialog does nothing in this state.
			UpdateDialogUI(locale.GetText("ID_SHOP_NOT_ENOUGH_TOKENS"), locale.GetText("ID_SHOP_NOT_ENOUGH_TOKENS_DESC"), null, true, null, null, false);
			break;
			
		case GameState.Intro:
			EnsureIntroUI();
			m_uiIntro.SetActive(true);
			break;
			
		case GameState.DevInfo:
			EnsureDevInfoUI();
			UpdateDevInfoUI();
			m_uiDevInfo.SetActive(true);
			break;
			
		// The three tournament states share the endless UI and differ only in which texts and
		// buttons are visible; EndlessTournamentFunc is started by name, so it can also be stopped
		// by that name.
		case GameState.TournamentLeaderboards:
			EnsureEndlessUI(newState);
			UpdateEndlessUI(newState);
			m_endlessTextProfit.gameObject.SetActive(false);
			m_endlessTextCounter.gameObject.SetActive(false);
			m_endlessButtonRevive.SetActive(false);
			StartCoroutine("EndlessTournamentFunc");
			break;
			
		case GameState.TournamentIntermission:
			EnsureEndlessUI(newState);
			UpdateEndlessUI(newState);
			m_endlessTextProfit.gameObject.SetActive(true);
			m_endlessTextCounter.gameObject.SetActive(true);
			m_endlessButtonPlay.SetActive(false);
			m_endlessButtonRevive.SetActive(false);
			m_endlessButtonInvite.SetActive(false);
			// Intermission runs its own coroutine and a counter coroutine alongside the tournament
			// coroutine.
			StartCoroutine(EndlessIntermissionFunc());
			StartCoroutine(EndlessIntermissionCounterFunc());
			StartCoroutine("EndlessTournamentFunc");
			break;
			
		case GameState.TournamentDead:
			EnsureEndlessUI(newState);
			UpdateEndlessUI(newState);
			m_endlessTextProfit.gameObject.SetActive(false);
			m_endlessTextCounter.text = locale.GetText("ID_YOURE_DEAD");
			m_endlessButtonRevive.SetActive(false);
			m_endlessButtonPlay.SetActive(true);
			StartCoroutine("EndlessTournamentFunc");
			break;
			
		case GameState.TournamentInvite:
			EnsureEndlessUI(newState);
			UpdateEndlessInviteUI(newState);
			break;
			
			// DIALOGS
			
		case GameState.DialogTournamentWin:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_TOURNAMENT_WIN"), null, false, locale.GetText("ID_DIALOG_YES_SURE"), locale.GetText("ID_DIALOG_NO_THANKS"), true);
			break;
			
		case GameState.DialogFacebook:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_ASKFACEBOOK"), null, false, locale.GetText("ID_DIALOG_YES_SURE"), locale.GetText("ID_DIALOG_NO_THANKS"),false);
			break;
			
		case GameState.DialogTournamentDead:
			EnsureDialogUI();
			// The resurrect label puts the formatted revive price on a second line.
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_TOURNAMENT_DEAD"), null, false, locale.GetText("ID_RESURRECT") + "\n" + JALTAVELUtility.FormatCredits(gameManager.GetRevivePrice()), locale.GetText("ID_DIALOG_NO_THANKS"), true);
			break;
			
		case GameState.DialogTournamentPassingBrag:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_TOURNAMENT_BRAG"), null, false, locale.GetText("ID_DIALOG_YES_OF_COURSE") + "\n+" + JALTAVELUtility.FormatCredits(gameData.endlessBragBonus), locale.GetText("ID_DIALOG_NO_THANKS"), true);
			break;
			
		case GameState.DialogResetGame:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_RESET_GAME"), null, false, locale.GetText("ID_DIALOG_YES"), locale.GetText("ID_DIALOG_NO"),false);
			break;
			
		case GameState.DialogIAPNotAvailable:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_IAP_NOT_AVAILABLE"), null, true, null, null, false);
			break;
			
		case GameState.DialogIAPFailed:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_IAP_FAILED"), null, true, null, null, false);
			break;
			
		case GameState.DialogCloudImportNotAvailable:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_CLOUD_IMPORT_NOT_AVAILABLE"), null, true, null, null, false);
			break;
			
		case GameState.DialogCloudImportNoCloudFiles:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_CLOUD_IMPORT_NO_FILES"), null, true, null, null, false);
			break;
			
		case GameState.DialogCloudImport:
			EnsureDialogUI();
			Profile cloudProfile = gameManager.m_pendingCloudProfile;
			Profile _profile = profile;
			// The import prompt shows the cloud profile's progress and crystals followed by the
			// local profile's, for comparison.
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_CLOUD_IMPORT", cloudProfile.GetProgressString(gameData), cloudProfile.crystals, _profile.GetProgressString(gameData), _profile.crystals), null, false, locale.GetText("ID_DIALOG_YES"), locale.GetText("ID_DIALOG_NO"),false);
			break;
			
		case GameState.DialogQuitGame:
			EnsureDialogUI();
			UpdateDialogUI(locale.GetText("ID_DIALOG_TITLE_GENERIC"), locale.GetText("ID_DIALOG_QUIT_GAME"), null, false, locale.GetText("ID_DIALOG_YES"), locale.GetText("ID_DIALOG_NO"), false);
			break;
			
		case GameState.Prestart:
			EnsurePrestartUI();
			m_uiPrestart.SetActive(true);
			UpdatePrestartUI();
			break;
		}
		
		// Ensure debug button
		EnsureDevButtonState();
	}
	
	/// <summary>
	/// Returns at once once the asset is cached; if the loaded object is not an IngameAssets, the
	/// cast gives null and the next call tries again. It returns void so Invoke can call it by
	/// name.
	/// </summary>
	public void EnsureIngameAssets()
	{
		if(m_ingameAssets)
			return;
		m_ingameAssets = Resources.Load("IngameAssets") as IngameAssets;
	}
	
	/// <summary>
	/// Same lazy load as EnsureIngameAssets, but it returns the cached reference so callers can use
	/// it directly.
	/// </summary>
	public MapMenuAssets EnsureMapMenuAssets()
	{
		if(m_mapMenuAssets)
			return m_mapMenuAssets;
		
		m_mapMenuAssets = Resources.Load("MapMenuAssets") as MapMenuAssets;
		return m_mapMenuAssets;
	}
	
	/// <summary>
	/// Dispatches a widget event by its name string; param1 carries text such as a chapter number
	/// or slider name, param2 an object such as a shop item or slider. The state is read once at
	/// entry, so every branch sees the state as it was when the event arrived.
	/// </summary>
	public void UIEvent(string eventName, string param1, Object param2, GameObject go)
	{
		GameState state = gameManager._gameState;
		
		switch(eventName)
		{
		case "ButtonChapterMenu":
			gameManager.NotifyPlayGame();
			break;
			
		// Play means replay when dead, start the tournament from its leaderboard or death screen,
		// confirm from the prestart screen, and otherwise start the selected zone.
		case "ButtonPlay":
			if(state == GameState.Dead)
				gameManager.NotifyReplay();
			else if(state == GameState.TournamentLeaderboards || state == GameState.TournamentDead)
				gameManager.NotifyStartEndless();
			else if(state == GameState.Prestart)
				gameManager.NotifyConfirmPrestart();
			else
				SelectZone();
			break;
			
		case "ButtonReplay":
			if(state == GameState.ZoneComplete)
				gameManager.NotifyReplay();
			break;
			
		case "ButtonContinue":
			if(state == GameState.ZoneComplete)
				gameManager.NotifyZoneCompleteAccepted();
			break;
			
		case "ButtonResurrect":
			gameManager.NotifyResurrect();
			break;
			
		case "ButtonSaveReplay":
			gameManager.EveryplaySaveReplay();
			break;
			
		case "ButtonEveryplay":
			gameManager.EveryplayShow();
			break;
			
		case "ButtonUnlock":
			UnlockZone();
			break;
			
		case "ButtonSettings":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.Settings);
			break;

		case "ButtonInfo":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.Info);
			break;
			
		case "ButtonEULA":
			gameManager.NotifyEULA(0);
			break;

		case "ButtonPrivacy":
			gameManager.NotifyEULA(1);
			break;

		case "ButtonTerms":
			gameManager.NotifyEULA(2);
			break;
			
		case "ButtonGameCenter":
			gameManager.NotifyOpenGameService();
			break;
			
		case "ButtonLeaderboard":
			if(m_chapterSelectionCurrentChapter >= 0)
				gameManager.NotifyShowLeaderboard(m_chapterSelectionCurrentChapter+1);
			break;
			
		case "ButtonAchievements":
			gameManager.NotifyShowAchievements();
			break;
			
		// Back is resolved per state; the shop, gem shop, prestart and informational dialogs
		// return to the state gameManager saved, MainMenu opens the quit dialog, and Running
		// pauses instead of leaving. States not listed ignore it.
		case "ButtonBack":
			if(state == GameState.ChapterSelection)
				gameManager.NotifyGotoMainMenu();
			else if(state == GameState.ZoneSelection || state == GameState.ZoneSelection_ChapterComplete)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.ChapterSelection);
			else if(state == GameState.Shop)
				gameManager.SetPendingGameStateWithDefaultFade(gameManager.PopPreviousGameState());
			else if(state == GameState.GemShop)
				gameManager.SetPendingGameStateWithDefaultFade(gameManager.PopPreviousGameState());
			else if(state == GameState.Dead)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.ZoneSelection);
			else if(state == GameState.Settings || state == GameState.Info)
				gameManager.NotifyGotoMainMenu();
			else if(state == GameState.EULA || state == GameState.Credits)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.Info);
			else if(state == GameState.NotEnoughGems ||
					state == GameState.NotEnoughKeys ||
					state == GameState.NotEnoughResurrects ||
					state == GameState.NotEnoughTokens ||
					state == GameState.DialogIAPFailed ||
					state == GameState.DialogIAPNotAvailable ||
					state == GameState.DialogCloudImport ||
					state == GameState.DialogCloudImportNotAvailable ||
					state == GameState.DialogCloudImportNoCloudFiles ||
					state == GameState.DialogQuitGame)
				gameManager.SetPendingGameStateWithDefaultFade(gameManager.PopPreviousGameState());
			else if(state == GameState.DevInfo)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.MainMenu);
			else if(state == GameState.TournamentLeaderboards || state == GameState.TournamentIntermission || state == GameState.TournamentDead)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.MainMenu);
			else if(state == GameState.TournamentInvite)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.TournamentLeaderboards);
			else if(state == GameState.MainMenu)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.DialogQuitGame);
			else if(state == GameState.Running)
				gameManager.NotifyPause();
			else if(state == GameState.Paused)
				gameManager.NotifyUnpause();
			else if(state == GameState.ZoneComplete)
				gameManager.NotifyZoneCompleteAccepted();
			else if(state == GameState.Intro)
				gameManager.NotifyGotoMainMenu();
			else if(state == GameState.Prestart)
				gameManager.SetPendingGameStateWithDefaultFade(gameManager.PopPreviousGameState());
			break;
			
		// From ZoneComplete the return state is pushed first, chapter-complete zone selection or
		// plain zone selection, so Back in the shop lands there.
		case "ButtonShop":
			if(state == GameState.Dead)
				gameManager.NotifyEnterShop();
			else if(state == GameState.ZoneComplete)
			{
				if(gameManager.shouldShowChapterComplete)
					gameManager.PushPreviousGameState(GameState.ZoneSelection_ChapterComplete);
				else
					gameManager.PushPreviousGameState(GameState.ZoneSelection);
				gameManager.NotifyEnterShop();
			}
			else
				gameManager.NotifyEnterShop();
			
			break;
			
		case "ButtonChapter":
			int chapter;
			// An unparseable chapter is logged and replaced by chapter 1, so the menu still moves
			// on.
			if(!int.TryParse(param1, out chapter))
			{
				Debug.LogError("Failed to parse chapter '" + param1 + "'");
				chapter = 1;
			}
			
			gameManager.NotifyMenuChooseChapter(chapter);
			break;
			
		// Shop buttons are matched to entries by comparing the item object with param2; Buy
		// purchases while Recharge and Upgrade both recharge, and the shop UI refreshes after each
		// match.
		case "ButtonBuy":
		case "ButtonRecharge":
		case "ButtonUpgrade":
			foreach(ButtonStruct btn in m_shopButtons)
			{
				if(btn.item == param2)
				{
					if(eventName == "ButtonBuy")
						BuyItem(btn.se);
					else
						BuyRecharge(btn.se);
					UpdateShopUI();
				}
			}
			break;
			
		case "ButtonRechargePrestart":
		case "ButtonBuyPrestart":
			ShopEntry se = null;
			// param1 values "1" to "4" pick one of four prestart items; any other value buys
			// nothing but still refreshes the prestart UI.
			if(param1 == "1")
				se = shop.GetItem("CRYSTAL_MAGNET");
			if(param1 == "2")
				se = shop.GetItem("SHIELD_MAX");
			if(param1 == "3")
				se = shop.GetItem("CRYSTAL_BOOST_SAVIOUR");
			if(param1 == "4")
				se = shop.GetItem("QUICK_BOOST");
			if(se != null)
			{	
				if(eventName == "ButtonBuyPrestart")
					BuyItem(se);
				else
					BuyRecharge(se);
			}
			UpdatePrestartUI();
			break;
			
		case "ButtonUnlockAllChapters":
			gameManager.NotifyUnlockAllChapters();
			break;
			
		case "ButtonRemoveAds":
			gameManager.NotifyRemoveAds();
			break;
			
		case "ButtonDialog":
			if(state == GameState.NotEnoughGems)
				gameManager.NotifyEnterGemShop();
			else if(state == GameState.NotEnoughKeys || state == GameState.NotEnoughResurrects)
				gameManager.SetPendingGameStateWithDefaultFade(GameState.Shop);
			break;
			
		case "ButtonDialogNo":
		case "ButtonDialogYes":
			// Both dialog buttons share this path with a yes/no flag, and the current dialog state
			// picks which confirmation receives it.
			bool yesNo = eventName == "ButtonDialogYes";
			if(state == GameState.DialogFacebook)
				gameManager.FBConfirmLogin(yesNo);
			else if(state == GameState.DialogTournamentWin)
				gameManager.FBConfirmTournamentWinBrag(yesNo);
			else if(state == GameState.DialogTournamentDead)
				gameManager.FBConfirmEndlessRevive(yesNo);
			else if(state == GameState.DialogTournamentPassingBrag)
				gameManager.FBConfirmTournamentPassingBrag(yesNo);
			else if(state == GameState.DialogResetGame)
				gameManager.ConfirmResetGame(yesNo);
			else if(state == GameState.DialogCloudImport)
				gameManager.ConfirmCloudImport(yesNo);
			else if(state == GameState.DialogQuitGame)
				gameManager.ConfirmQuitGame(yesNo);
			break;
			
		case "ButtonGetMoreGems":
			gameManager.NotifyEnterGemShop();
			break;
			
		case "ButtonBuyGems":
			// Gem packs are matched by item object the same way as shop buttons, without a UI
			// refresh here.
			Debug.Log("Gems " + param2, param2);
			foreach(ButtonStruct btn in m_gemShopButtons)
			{
				if(btn.item == param2)
					BuyGems(btn.se);
			}
			break;
			
		case "ButtonPause":
			gameManager.NotifyPause();
			break;
			
		case "ButtonResume":
			gameManager.NotifyUnpause();
			break;
			
		case "ButtonRestartZone":
			// The time scale is set back to 1 before restarting or exiting so the next scene does
			// not run at a paused scale.
			Time.timeScale = 1.0f;
			gameManager.NotifyRestartZone();
			break;
			
		case "ButtonExitZone":
			Time.timeScale = 1.0f;
			gameManager.NotifyMenuExitZone();
			// In endless mode the menu soundtrack starts straight after the exit request.
			if(gameManager.isEndless)
				gameManager.PlaySoundtrack(m_menuMusic);
			break;
			
		case "ButtonDeveloper":
			SettingsAdjustDeveloperMode(true);
			break;
			
		case "ButtonProfile":
			SettingsAdjustPerformanceProfile(true);
			break;
			
		case "ButtonForceAds":
			SettingsAdjustForceAds(true);
			break;
			
		case "ButtonCredits":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.Credits);
			break;
			
		case "ButtonResetGame":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.DialogResetGame);
			break;
			
		case "ButtonRestorePurchases":
			gameManager.NotifyRestorePurchases();
			break;
			
		case "ButtonImportFromCloud":
			gameManager.NotifyImportFromCloud();
			break;
			
		case "OnSliderChange":
			if(param1 == "Slider Effect Volume")
			{
				// The 0..1 slider value is scaled to a whole step from 0 to 10, e.g. 0.46 becomes
				// 4.6 and rounds to 5.
				SettingsAdjustSFXVolume(0, Mathf.RoundToInt((param2 as UISlider).sliderValue*10));
			}
			else if(param1 == "Slider Music Volume")
			{
				SettingsAdjustMusicVolume(0, Mathf.RoundToInt((param2 as UISlider).sliderValue*10));
			}
			break;
			
		// The developer progress resets and unlocks rebuild their screen right after changing data
		// so the change shows at once.
		case "DevResetChapters":
			gameManager.ResetGameProgress();
			UpdateChapterSelectionUI();
			break;
			
		case "DevUnlockChapters":
			gameManager.UnlockGameProgress();
			UpdateChapterSelectionUI();
			break;
			
		case "DevResetZones":
			gameManager.ResetChapterProgress();
			RebuildZoneSelectionUI();
			RefreshZoneSelectionUI(true);
			break;
			
		case "DevUnlockZones":
			gameManager.UnlockChapterProgress();
			RebuildZoneSelectionUI();
			RefreshZoneSelectionUI(true);
			break;
			
		case "DevResetShop":
			profile.ResetItems();
			InitShopButtons();
			break;
			
		case "DevGiveGems":
			// Adds a fixed 4000 crystals to the profile and refreshes the shop so the new balance
			// is displayed.
			profile.crystals += 4000;
			UpdateShopUI();
			break;
			
		case "DevInfo":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.DevInfo);
			break;
			
		case "DevResetProfile":
			gameManager.NotifyResetProfile();
			UpdateDevInfoUI();
			break;
			
		case "DevResetStats":
			gameManager.NotifyResetStats();
			UpdateDevInfoUI();
			break;
			
		case "DevFreeze":
			gameManager.NotifyFreezeGame();
			break;
			
		case "DevZoneComplete":
			gameManager.CheatCompleteZone();
			break;
			
		case "DevEndless":
			gameManager.NotifyShowEndless();
			break;
			
		case "DevTournamentChapter":
			gameManager.NotifyShowTournament();
			break;
			
		case "DevGrantAllAchievements":
			gameManager.NotifyGrantAllAchievements();
			break;
			
		case "ButtonPlayEndless":
			gameManager.NotifyShowEndless();
			break;
			
		case "ButtonLoginFB":
			gameManager.SetPendingGameStateWithDefaultFade(GameState.DialogFacebook);
			break;
			
		case "ButtonInviteFriends":
			gameManager.NotifyWantInviteFriends();
			break;
			
		case "ButtonInvite":
			// Collects the user ids of every checked invite entry; an empty list is still passed
			// on when nothing is checked.
			List<string> friendIds = new List<string>();
			foreach(InviteEntry ie in m_endlessInviteItems)
			{
				if(ie.checkbox.isChecked)
					friendIds.Add(ie.userId);
			}
			
			gameManager.NotifyDoInviteFriends(friendIds);
			break;
			
		case "DevFBLogin":
			gameManager.FBLoginLogout();
			break;
			
		case "ButtonIntroSkip":
			gameManager.NotifyIntroSkip();
			break;
			
		case "DevPopupTest":
			StartCoroutine(PopupTestImpl());
			break;
			
		default:
			// Unrecognized events are only logged, so a widget with a misspelled event name does
			// nothing.
			Debug.Log("UIEvent " + eventName + ", " + param1 + ", " + param2);
			break;
		}
	}
}
