/*
 * Names the game's screens, dialogs and phases as states, numbered implicitly from 0 in
 * declaration order, so inserting a member shifts the value of every later one.
 */
using UnityEngine;

public enum GameState
{
	/// <summary>
	/// None is 0, so an unset GameState field defaults to it.
	/// </summary>
	None,
	SplashScreen,
	MainMenu,
	Info,
	Settings,
	Loading,
	Shop,
	Starting,
	Running,
	PendingDead,
	Dead,
	PendingZoneComplete,
	ZoneComplete,
	ChapterSelection,
	ChapterSelection_Unlock,
	ZoneSelection,
	ZoneSelection_ChapterComplete,
	Paused,
	NotEnoughGems,
	NotEnoughKeys,
	GemShop,
	EULA,
	Intro,
	Credits,
	DevInfo,
	NotEnoughResurrects,
	NotEnoughTokens,
	Loading_Chapter,
	Waiting,
	TournamentLeaderboards,
	TournamentIntermission,
	TournamentDead,
	TournamentInvite,
	DialogTournamentWin,
	DialogFacebook,
	DialogTournamentDead,
	DialogTournamentPassingBrag,
	DialogResetGame,
	DialogIAPNotAvailable,
	DialogIAPFailed,
	DialogCloudImportNotAvailable,
	DialogCloudImportNoCloudFiles,
	DialogCloudImport,
	DialogQuitGame,
	Prestart
}
