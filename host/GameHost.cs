// The start: does Unity's part for the game (loads the menu scene, runs the frames, takes the player's
// input from console commands) and prints each screen as text, one line per control of the last GUI pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using com.shephertz.app42.gaming.multiplayer.client;

public static class GameHost
{
	public static void Start(string prefsFile) {
		Engine.Reset();
		WarpClient.ResetServer();
		Peers.Reset();
		PlayerPrefs.Open(prefsFile);
		Levels.Register();
		Engine.LoadLevelNow("HHLevel0");
		Frames(2, TextWriter.Null);
	}

	static void Frames(int count, TextWriter output) {
		for (int i = 0; i < count && !Engine.quit; i++) {
			Engine.Frame();
			Peers.Pump(output);
		}
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// What the commands that take values expect, printed when a line does not give them.
	static Dictionary<string, string> usage = new Dictionary<string, string> {
		{ "slide", "slide VALUE" },
		{ "key", "key NAME (a KeyCode name: Escape, Return...)" },
		{ "wait", "wait SECONDS" },
		{ "touch", "touch ID PHASE X Y [DX DY] (PHASE: Began, Moved, Stationary, Ended, Canceled)" },
		{ "axis", "axis NAME VALUE" },
	};

	// Carries out one command and returns what it printed, ending with the screen; a value that is missing or
	// not of its kind is told before anything runs.
	public static string Do(string line) {
		string command = line.Trim().Split(' ')[0];
		try {
			return Run(line);
		} catch (Exception e) when (usage.ContainsKey(command) && (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)) {
			return "usage: " + usage[command] + "\n";
		}
	}

	static string Run(string line) {
		StringWriter output = new StringWriter();
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
		if (words.Length == 0) {
			return Screen();
		}
		switch (words[0]) {
		case "click":
			if (!QueueClick(rest)) {
				output.WriteLine("no control shows " + rest);
			}
			Frames(2, output);
			break;
		case "type":
			GUI.QueueText(rest);
			Frames(1, output);
			break;
		case "slide":
			GUI.QueueSlider(Number(rest));
			Frames(1, output);
			break;
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
			Frames(2, output);
			break;
		case "wait":
			int frames = (int)Math.Round(Number(rest) / Time.fixedDeltaTime);
			Frames(Math.Max(frames, 1), output);
			break;
		case "touch":
			Touch touch = new Touch();
			touch.fingerId = int.Parse(words[1]);
			touch.phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), words[2], true);
			touch.position = new Vector2(Number(words[3]), Number(words[4]));
			if (words.Length > 6) {
				touch.deltaPosition = new Vector2(Number(words[5]), Number(words[6]));
			}
			Input.QueueTouch(touch);
			Frames(1, output);
			break;
		case "axis":
			Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(words[words.Length - 1]));
			Frames(1, output);
			break;
		case "hold":
		case "release":
			Input.SetButton(rest, words[0] == "hold");
			Frames(1, output);
			break;
		case "look":
			Look(output);
			return output.ToString();
		case "quit":
			Application.Quit();
			break;
		default:
			if (!Peers.Handle(line.Trim(), output)) {
				output.WriteLine("unknown command: " + words[0]);
				return output.ToString();
			}
			Frames(2, output);
			break;
		}
		return output.ToString() + Screen();
	}

	// `click TEXT` takes the first control showing TEXT (the whole text first, then a part of it);
	// `click #N` the Nth of the printed screen.
	static bool QueueClick(string what) {
		int index = -1;
		if (what.StartsWith("#") && int.TryParse(what.Substring(1), out int number)) {
			index = number - 1;
		} else {
			index = Engine.gui.FindIndex(c => c.text == what);
			if (index < 0) {
				index = Engine.gui.FindIndex(c => c.text != null && c.text.Contains(what));
			}
		}
		if (index < 0 || index >= Engine.gui.Count) {
			return false;
		}
		string text = Engine.gui[index].text;
		int nth = 0;
		for (int i = 0; i < index; i++) {
			if (Engine.gui[i].text == text && (Engine.gui[i].kind == "Button" || Engine.gui[i].kind == "Toggle")) {
				nth++;
			}
		}
		GUI.QueueClick(text, nth);
		return true;
	}

	public static string Screen() {
		if (Engine.quit) {
			return "(the game has quit)\n";
		}
		StringBuilder screen = new StringBuilder("---- " + Application.loadedLevelName + "\n");
		for (int i = 0; i < Engine.gui.Count; i++) {
			Engine.GuiControl control = Engine.gui[i];
			string mark = control.kind == "Toggle" ? (control.on ? " [x]" : " [ ]") : string.Empty;
			screen.Append("#" + (i + 1) + " " + control.kind + mark + ": " + (control.text ?? string.Empty).Replace("\n", " | ") + "\n");
		}
		return screen.ToString();
	}

	// The plain stand-in for the camera: the level's active objects that have a collider or a renderer.
	static void Look(TextWriter output) {
		foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject))) {
			if (go.GetComponent<Collider>() != null || go.GetComponent<Renderer>() != null) {
				Vector3 p = go.transform.position;
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} [{1}] at ({2:0.0}, {3:0.0}, {4:0.0})", go.name, go.tag, p.x, p.y, p.z));
			}
		}
	}
}
