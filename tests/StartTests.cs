/*
 * Runs Bootstrap from an empty data folder to the main menu, checking the splash order, the log
 * and the music, then restarts on the same folder to see the saved profile skip the intro.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootstrapReachesTheMainMenuWithTheProfileSavedForTheNextStart()
	{
		Run.Fresh();
		UIScene.Build();
		GameObject splash1 = GameObject.Find("UIScene/Splash1");
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		bool splash1Shown = false;
		while (GameManager.instance == null || GameManager.instance._gameState != GameState.Intro)
		{
			Engine.Step();
			// Splash1 counts as shown only while in SplashScreen with Splash0 no longer found as
			// an active object.
			splash1Shown |= GameManager.instance != null && GameManager.instance._gameState == GameState.SplashScreen
				&& splash1.activeSelf && !GameObject.Find("UIScene/Splash0");
		}
		Assert.True(splash1Shown);
		GameManager gm = Run.Start();

		Assert.Equal(GameState.MainMenu, gm._gameState);
		Assert.Contains("Game state: SplashScreen -> Intro", Run.Log);
		Assert.Contains("Language: English", Run.Log);
		Assert.True(gm.GetComponents<AudioSource>()[0].clip && gm.GetComponents<AudioSource>()[0].isPlaying);
		// The 60 frames give the profile time to reach disk.
		Run.Frames(60);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "local_profile.dat")));

		// the next start finds the profile: the intro is not shown again
		Run.Fresh(Application.persistentDataPath);
		gm = Run.Start();
		Assert.Contains("Using local profile, no reloading", Run.Log);
		Assert.Contains("Game state: SplashScreen -> MainMenu", Run.Log);
	}
}
