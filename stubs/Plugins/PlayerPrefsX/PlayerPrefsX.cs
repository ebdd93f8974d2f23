// Stand-in for the PlayerPrefsX script (colours kept in Unity's PlayerPrefs).
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
	public static void SetColor(string key, Color color)
	{
		PlayerPrefs.SetString(key, string.Join(";", new[] { color.r, color.g, color.b, color.a }.Select(f => f.ToString("R", CultureInfo.InvariantCulture))));
	}

	// A key never set gives a clear (0,0,0,0) colour.
	public static Color GetColor(string key)
	{
		string[] parts = PlayerPrefs.GetString(key, "").Split(';');
		if (parts.Length != 4) return new Color(0f, 0f, 0f, 0f);
		float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
		return new Color(F(0), F(1), F(2), F(3));
	}
}
