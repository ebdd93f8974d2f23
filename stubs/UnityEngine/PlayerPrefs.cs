// Stand-in for Unity's PlayerPrefs (UnityEngine): typed key/values kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs
{
	static Dictionary<string, string[]> prefs;   // key -> [type ("int", "float", "string"), value]

	static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

	static Dictionary<string, string[]> Prefs
	{
		get
		{
			if (prefs == null)
				prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) : new();
			return prefs;
		}
	}

	static string Get(string key, string type) => Prefs.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;
	/// <summary>
	/// Every Set rewrites the whole file at once, while Unity keeps changes in memory until Save or
	/// quit.
	/// </summary>
	static void Set(string key, string type, string value) { Prefs[key] = new[] { type, value }; Save(); }

	public static int GetInt(string key, int defaultValue = 0) => Get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
	public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
	public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;
	public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
	public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
	public static void SetString(string key, string value) => Set(key, "string", value ?? "");
	public static bool HasKey(string key) => Prefs.ContainsKey(key);
	public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
	public static void DeleteAll() { Prefs.Clear(); Save(); }
	public static void Save() { if (prefs != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs)); }

	internal static void Reset() => prefs = null;
}
