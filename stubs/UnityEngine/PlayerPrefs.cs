// Stand-in for Unity's engine: PlayerPrefs, kept in a plain text file named by Open (not the real engine).
// A line a key: type letter (i, f, s), key and value, tab-separated, with \ tab CR and LF escaped.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string file;

		// Stand-in only: names the file and reads it, if it exists.
		public static void Open(string path) {
			file = path;
			prefs.Clear();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n')) {
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				if (p[0] == "i") prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "f") prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else prefs[key] = v;
			}
		}

		public static void Save() {
			// Until Open has named a file, Save writes nothing, so values set before then are
			// never stored; Unity's Save always writes to its own store.
			if (file == null) return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> p in prefs) {
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(file, b.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }
		static string Unescape(string s) {
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s[++i];
					c = c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, ""); }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
	}
}
