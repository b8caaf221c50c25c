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
}
