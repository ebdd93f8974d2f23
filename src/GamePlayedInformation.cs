/*
 * Builds each played game's record from the server's JSON description, keeps all records in one
 * static list, and saves or reloads that list as a JSON array in the persistent data folder.
 * LoadFromDisk replaces the list before reading, so a missing or unparsable file leaves it empty.
 * SaveToDisk writes back the description node together with the date text, Elo change, version,
 * medals and XP, which are the fields the constructor and LoadFromDisk read again. CompareTo sorts
 * records by date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;

// A game an attacker played against the player (its "informations" as ScoringLevel stored them), kept on disk for the debrief.
public class GamePlayedInformation : IComparable<GamePlayedInformation>
{
	public static List<GamePlayedInformation> GamePlayedInformations = new List<GamePlayedInformation>();

	public JSONNode GameDescriptions;
	public string Attacker;
	public int AttackerID;
	public int ColorId;
	public string SoldierSkin;
	public bool DefenderVictory;
	public string ScoreDefender;
	public int AttackerStep;
	public int Elo;
	public int AreaID;
	public int NbAreas;
	public DateTime Date;
	public string DateText;
	public int EloChangeDefender;
	public string Version;
	public SafeInt MedalsWon = new SafeInt(0);
	public int XpWon;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "GamePlayedInformations.json"); }
	}

	public GamePlayedInformation(JSONNode infos, string date, int eloChangeDefender)
	{
		GameDescriptions = infos;
		Attacker = infos["name"];
		AttackerID = infos["id"].AsInt;
		ColorId = infos["color"].AsInt;
		SoldierSkin = infos["SoldierSkin"];
		// The description carries the attacker's result, so the defender won when "win" is false.
		DefenderVictory = !infos["win"].AsBool;
		// A missing or empty defender score becomes "D".
		ScoreDefender = string.IsNullOrEmpty(infos["defender_score"]) ? "D" : (string)infos["defender_score"];
		// Clamped to 0..3: a value of 5 gives 3, and -1 gives 0.
		AttackerStep = Mathf.Clamp(infos["attacker_step"].AsInt, 0, 3);
		Elo = infos["attacker_elo"].AsInt;
		AreaID = infos["map_attacked"].AsInt;
		// Counts the attacked map's areas by parsing the "maps" node again from its JSON text.
		NbAreas = new MapDescription(infos["maps"].ToString()).AreasDescription.Count;
		DateText = date;
		// DateText is kept exactly as received so that saving writes the same text; Date is the
		// parsed value that sorting uses.
		Date = GameTools.ParseDate(date);
		EloChangeDefender = eloChangeDefender;
	}

	public int CompareTo(GamePlayedInformation other)
	{
		return Date.CompareTo(other.Date);
	}

	public static void LoadFromDisk()
	{
		GamePlayedInformations = new List<GamePlayedInformation>();
		if (!File.Exists(FilePath))
			return;
		JSONArray games = JSON.Parse(File.ReadAllText(FilePath)) as JSONArray;
		if (games == null)
			return;
		foreach (JSONNode game in games.Childs)
		{
			GamePlayedInformation info = new GamePlayedInformation(game["informations"], game["date"], game["elo_offset"].AsInt);
			info.Version = game["version"];
			info.MedalsWon = new SafeInt(game["medals"].AsInt);
			info.XpWon = game["xp"].AsInt;
			GamePlayedInformations.Add(info);
		}
	}

	public static void SaveToDisk()
	{
		JSONArray games = new JSONArray();
		foreach (GamePlayedInformation info in GamePlayedInformations)
		{
			JSONClass game = new JSONClass();
			game.Add("informations", info.GameDescriptions);
			game.Add("date", new JSONData(info.DateText));
			game.Add("elo_offset", new JSONData(info.EloChangeDefender));
			// A null version is saved as an empty string.
			game.Add("version", new JSONData(info.Version ?? string.Empty));
			game.Add("medals", new JSONData((int)info.MedalsWon));
			game.Add("xp", new JSONData(info.XpWon));
			games.Add(game);
		}
		File.WriteAllText(FilePath, games.ToString());
	}
}
