// The console start: `dotnet run --project host [prefs-file]`, then one command a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args) {
		string prefs = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");
		GameHost.Start(prefs);
		Console.Write(GameHost.Screen());
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Console.Write(GameHost.Do(line));
		}
		if (!Engine.quit) {
			Application.Quit();
		}
	}
}
