using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Lists of strings kept in PlayerPrefs as one string: each item is written as its length, a
/// colon and the item itself, so any text, colons and newlines included, comes back unchanged.
/// </summary>
public class PlayerPrefsX {
	/// <summary>
	/// Null when the key was never stored.
	/// </summary>
	public static ArrayList getList(string key) {
		if (!PlayerPrefs.HasKey(key))
			return null;
		return new ArrayList(GetStringArray(key));
	}

	public static void setList(string key, ArrayList list) {
		SetStringArray(key, (string[])list.ToArray(typeof(string)));
	}

	/// <summary>
	/// An empty array when the key was never stored.
	/// </summary>
	public static string[] GetStringArray(string key) {
		List<string> items = new List<string>();
		string s = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : "";
		int i = 0;
		while (i < s.Length) {
			int colon = s.IndexOf(':', i);
			int length = int.Parse(s.Substring(i, colon - i));
			items.Add(s.Substring(colon + 1, length));
			i = colon + 1 + length;
		}
		return items.ToArray();
	}

	public static void SetStringArray(string key, string[] array) {
		StringBuilder s = new StringBuilder();
		foreach (string item in array)
			s.Append(item.Length).Append(':').Append(item);
		PlayerPrefs.SetString(key, s.ToString());
	}
}
