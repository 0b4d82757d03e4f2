using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh run of the game for each test: the stand-in engine reset, a data folder of its own,
/// the services signed out and unpaid, and the log kept.
/// </summary>
public static class Run
{
	public static readonly List<string> Log = new List<string>();

	public static void Fresh(string dataPath = null)
	{
		Engine.Reset();
		Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
		Application.systemLanguage = SystemLanguage.English;
		PlayGameServices.Reset();
		GoogleIAB.Reset();
		Facebook.Reset();
		Log.Clear();
		// TEST_LOG names a file that gets the log too, for reading a failing run
		string file = System.Environment.GetEnvironmentVariable("TEST_LOG");
		Debug.onLog = file == null ? (System.Action<string>)Log.Add : s => { Log.Add(s); File.AppendAllText(file, s + "\n"); };
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Engine.Step();
	}

	/// <summary>Runs frames until the game settles in a state (nothing pending, no fade).</summary>
	public static GameManager Settle(int max = 600)
	{
		for (int i = 0; i < max; i++)
		{
			Engine.Step();
			GameManager gm = GameManager.instance;
			if (gm != null && gm.pendingGameState == GameState.None && gm.fadeDir == 0 && gm._gameState != GameState.None
				&& gm._gameState != GameState.SplashScreen && gm._gameState != GameState.Loading && gm._gameState != GameState.Starting)
				return gm;
		}
		return GameManager.instance;
	}

	/// <summary>Starts the game as the player does, from Bootstrap with the UI scene, and waits for the main menu.</summary>
	public static GameManager Start()
	{
		if (GameObject.Find("UIScene") == null)
			UIScene.Build();
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		GameManager gm = Settle();
		while (gm._gameState == GameState.Intro)
			gm = Settle();
		return gm;
	}

	/// <summary>A button's event handed to the menu; what fails is logged, as the engine does with a message.</summary>
	public static void Click(string button, string param = null, Object item = null)
	{
		try { GameManager.instance.menuSystem.UIEvent(button, param, item, null); }
		catch (System.Exception e) { Debug.LogException(e); }
	}

	public static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	public static void SetField(object o, string name, object value)
	{
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}
}
