using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

// Player/session helpers shared by every scene.
public static class GameTools
{
	public static Color EnemyColor = Color.red;
	public static bool HasPaid = false;

	static NetworkPlayer s_player;
	static Color s_playerColor = Color.white;
	static List<int> s_boostedColors = new List<int>();

	// The player being played; its name is kept so that the next start finds a returning player.
	public static NetworkPlayer Player
	{
		get { return s_player; }
		set
		{
			s_player = value;
			if (value != null)
			{
				if (!string.IsNullOrEmpty(value.Name) && value.ID != 0 && value.ID == GetPlayerID())
					PlayerPrefs.SetString("Pseudo", value.Name);
			}
		}
	}

	// The colour of the player being played (the neutral colour of the tutorial when there is none).
	public static Color PlayerColor
	{
		get { return s_player != null ? s_player.Color : s_playerColor; }
		set
		{
			s_playerColor = value;
			if (s_player != null)
				s_player.Color = value;
		}
	}

	public static string GetPlayerPseudo()
	{
		if (OfflineVersion.IsOffline)
			return OfflineVersion.UserName;
		return PlayerPrefs.GetString("Pseudo");
	}

	public static string GetPlayerHash()
	{
		if (OfflineVersion.IsOffline)
			return OfflineVersion.Hash;
		return PlayerPrefs.GetString("Hash");
	}

	public static int GetPlayerID()
	{
		return PlayerPrefs.GetInt("PlayerID");
	}

	public static void SetPlayerID(int id)
	{
		PlayerPrefs.SetInt("PlayerID", id);
	}

	// Colours the server wants more players to choose.
	public static void SetBoostForColors(JSONArray colors)
	{
		s_boostedColors.Clear();
		if (colors == null)
			return;
		foreach (JSONNode c in colors.Childs)
			s_boostedColors.Add(c.AsInt);
	}

	public static string GetLangExtensionShop()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "fr": return "FR";
			case "it": return "IT";
			case "es": return "SP";
			case "de": return "GE";
			case "zh": return "CH";
			case "ja": return "JP";
			case "ru": return "RU";
			case "pt": return "PT";
			default: return "EN";
		}
	}

	public static string GetCountry()
	{
		try
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
		catch (ArgumentException)
		{
			return "US";
		}
	}

	public static SCREEN_RATIO GetScreenRation()
	{
		float ratio = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
		if (ratio < 1.45f)
			return SCREEN_RATIO.RATIO_4_3;
		if (ratio < 1.7f)
			return SCREEN_RATIO.RATIO_16_10;
		return SCREEN_RATIO.RATIO_16_9;
	}

	// Bit i of value gives entry i; the list has at least minCount entries.
	public static List<bool> GetListFromConcatID(int value, int minCount)
	{
		List<bool> result = new List<bool>();
		uint bits = (uint)value;
		while (bits != 0 || result.Count < minCount)
		{
			result.Add((bits & 1) == 1);
			bits >>= 1;
		}
		return result;
	}

	// Server dates ("yyyy-MM-dd HH:mm:ss"); the current time when the server sent none.
	public static DateTime ParseDate(string date)
	{
		DateTime result;
		if (!string.IsNullOrEmpty(date) && DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
			return result;
		return DateTime.Now;
	}

	// True when the player attacks his own map.
	public static bool IsVSMe()
	{
		return Player != null && LevelAttack.PlayerToAttack != null && Player.ID == LevelAttack.PlayerToAttack.ID;
	}
}
