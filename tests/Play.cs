using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host as the console start does, with a prefs file of the test's own.
public static class Play
{
	public static string prefs;

	public static string Start(string prefsFile = null) {
		prefs = prefsFile ?? Path.GetTempFileName();
		if (prefsFile == null) {
			File.Delete(prefs);
		}
		GameHost.Start(prefs);
		return GameHost.Screen();
	}

	public static string Do(params string[] commands) {
		string screen = string.Empty;
		foreach (string command in commands) {
			screen = GameHost.Do(command);
		}
		return screen;
	}

	public static string Menu(string prefsFile = null) {
		Start(prefsFile);
		return Do("click Play");
	}

	// A new game on the given difficulty (1 Normal, 2 Advanced, 3 Monster), after its first second.
	public static string NewGame(int difficulty = 1, int inputIF = 0) {
		Menu();
		PlayerPrefs.SetInt("GameDiffLevel", difficulty);
		PlayerPrefs.SetInt("InputIF", inputIF);
		return Do("click New Game", "wait 1");
	}

	// From the main menu: Continue Game at the given saved level (New Game for the first), after its first second.
	public static string Continue(int level) {
		PlayerPrefs.SetInt("GamePlayLevel", level);
		return Do("wait 0.02", level == 1 ? "click New Game" : "click Continue Game", "wait 1");
	}

	public static PlayerCharacter Player {
		get { return PlayerCharacter.getInstance(); }
	}
}

// The touch controls of a level, at the GUITextures' places on the 1280x720 screen.
public static class Touches
{
	public const string Fire = "touch 9 Began 1024 144";
	public const string Jump = "touch 8 Began 1152 216";
}
