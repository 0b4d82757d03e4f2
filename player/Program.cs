// The start. Unity isn't here, so this does the engine's part and no more: it lays the UI scene's
// blank objects (tests/UIScene.cs), puts Bootstrap on a new GameObject, runs the stand-in engine's frames, and hands the UI button names given on the
// command line to MenuSystem.UIEvent, as the UI scene's relay hands on a click.
// Usage: player FRAMES [BUTTON[:PARAM] ...]; a button is handed on once the game has settled
// in a state (no state pending, no fade running) past the splash and the intro.
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		Queue<string> buttons = new Queue<string>(args);
		if (buttons.Count > 0)
			buttons.Dequeue();

		UIScene.Build();
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		for (int i = 0; i < frames && !Application.quitRequested; i++)
		{
			Engine.Step();
			GameManager gm = GameManager.instance;
			bool settled = gm != null && gm.pendingGameState == GameState.None && gm.fadeDir == 0
				&& gm._gameState != GameState.None && gm._gameState != GameState.SplashScreen && gm._gameState != GameState.Intro;
			if (settled && buttons.Count > 0)
			{
				string[] button = buttons.Dequeue().Split(':');
				Debug.Log("> " + button[0]);
				gm.menuSystem.UIEvent(button[0], button.Length > 1 ? button[1] : null, null, null);
			}
		}
		return 0;
	}
}
