// Stand-in for Unity's engine: the immediate GUI, recorded rather than drawn (GUI, GUIStyle, GUISkin, GUIContent,
// Screen, ScaleMode) (not the real engine). Each OnGUI pass fills Engine.gui; queued clicks, text and slider
// values stand in for the player's hand.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class Screen {
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool showCursor = true;
	}

	public class GUIContent {
		public string text = "";
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle {
		public string name = "";
		public int fontSize;
		// A style named by a string is looked up in the current skin.
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		// By name, ignoring case; an unknown name gives a plain style.
		public GUIStyle GetStyle(string styleName) {
			foreach (GUIStyle s in customStyles) if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
			if (string.Equals(label.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return label;
			return new GUIStyle { name = styleName };
		}
	}

	public static class GUI {
		public static int depth;
		public static Color contentColor = Color.white;
		static GUISkin current, plain = new GUISkin();
		public static GUISkin skin { get { return current ?? plain; } set { current = value; } }

		static List<KeyValuePair<string, int>> clicks = new List<KeyValuePair<string, int>>(), passClicks = new List<KeyValuePair<string, int>>();
		static string text, passText;
		static float? slider, passSlider;
		static Dictionary<string, int> seen = new Dictionary<string, int>();

		// Stand-in only: the nth (from 0) Button or Toggle showing this text is clicked in the next pass.
		public static void QueueClick(string text, int nth) { clicks.Add(new KeyValuePair<string, int>(text, nth)); }
		// Stand-in only: the first TextField of the next pass returns this text.
		public static void QueueText(string value) { text = value; }
		// Stand-in only: the first HorizontalSlider of the next pass returns this value.
		public static void QueueSlider(float value) { slider = value; }

		internal static void BeginPass() {
			passClicks = clicks;
			clicks = new List<KeyValuePair<string, int>>();
			passText = text;
			passSlider = slider;
			text = null;
			slider = null;
			seen.Clear();
		}
		internal static void EndPass() {
			passClicks.Clear();
			passText = null;
			passSlider = null;
		}
		internal static void Reset() {
			clicks.Clear();
			EndPass();
			text = null;
			slider = null;
			depth = 0;
			current = null;
			contentColor = Color.white;
			Screen.showCursor = true;
		}

		static void Record(string kind, string shown, bool on) {
			Engine.gui.Add(new Engine.GuiControl { kind = kind, text = shown, on = on });
		}
		static string Shown(Texture t) { return t ? t.name : ""; }
		static bool Clicked(string shown) {
			int n;
			seen.TryGetValue(shown, out n);
			seen[shown] = n + 1;
			return passClicks.Contains(new KeyValuePair<string, int>(shown, n));
		}
		static bool Press(string shown) {
			bool on = Clicked(shown);
			Record("Button", shown, on);
			return on;
		}
		static bool Flip(bool value, string shown) {
			if (Clicked(shown)) value = !value;
			Record("Toggle", shown, value);
			return value;
		}

		public static void Label(Rect position, string text) { Record("Label", text, false); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text, false); }

		public static void Box(Rect position, Texture image) { Record("Box", Shown(image), false); }

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", Shown(image), false); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("Texture", Shown(image), false); }

		public static bool Button(Rect position, string text) { return Press(text ?? ""); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Press(text ?? ""); }

		public static bool Toggle(Rect position, bool value, string text) { return Flip(value, text ?? ""); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Flip(value, content.text); }
		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return Flip(value, Shown(image)); }

		// The first field of a pass takes the queued text, cut to maxLength.
		public static string TextField(Rect position, string text, int maxLength) {
			if (passText != null) {
				text = maxLength >= 0 && passText.Length > maxLength ? passText.Substring(0, maxLength) : passText;
				passText = null;
			}
			Record("TextField", text, false);
			return text;
		}
		public static string TextArea(Rect position, string text) { Record("TextArea", text, false); return text; }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			if (passSlider.HasValue) {
				value = Mathf.Clamp(passSlider.Value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
				passSlider = null;
			}
			Record("Slider", value.ToString(CultureInfo.InvariantCulture), false);
			return value;
		}
	}
}
