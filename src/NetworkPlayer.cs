/*
 * Holds one player's account state, built from a server JSON node or from newline-separated text,
 * and keeps local copies of territories, tooltips, revenges, medals, title and skin. The
 * constructors fill the fields through InitializeFromNodeNoName or InitializeFromText, and both
 * finish with SetExtensions, which needs CurrentUnlockedTiles to exist already. Most mutators
 * update the local value first and then push it to the server through NetworkWrapper. Boost timers
 * count down from server-given seconds against Time.realtimeSinceStartup, and the league and star
 * count are derived from Elo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class NetworkPlayer
{
	/// <summary>
	/// During loading this becomes Destroyed when a saved boss with all four part ids nonzero is
	/// found, and NeverUsed otherwise. Entries in boss_status then override it.
	/// </summary>
	public enum BossState
	{
		NeverUsed,
		Active,
		Destroyed,
	}
	
	public string Name;
	public Color Color;
	public string LevelDescription;
	public string UnlockedExtension;
	public int Level;
	public int Xp;
	public SafeInt Money;
	public int Keys;
	public	int HardCurrency;
	public	JSONNode Inventory;
	public	JSONNode TechTree;
	public int ID;
	public int ColorID;
	public int Elo;
	public	int RankOnTick = 0;
	public	int GlobalRankOnTick = 0;
	public string UnlockedSuccesDescription;
	/// <summary>
	/// Decoded from m_toolTipsId, where entry i corresponds to the 2^i term of that id.
	/// </summary>
	public List<bool> ToolTipsNeeded;
	/// <summary>
	/// Holds one int per area, normally nine, indexed by areaId - 1. Each value is rebuilt as a sum
	/// of 2^i terms over unlocked difficulty entries.
	/// </summary>
	public List<int> UnlockedTerritories;
	/// <summary>
	/// Maps a territory index to its extension indices, as filled by SetExtensions.
	/// </summary>
	public Dictionary<int, List<int>> CurrentUnlockedTiles;
	/// <summary>
	/// Null means no revenge has been recorded; RevengeAvailable then returns true for everyone.
	/// </summary>
	public	List<int> RevengesDone = null;
	public	JSONNode UnviewedGame;
	public CollectionManager Collection;
	public	HiddenCollectionManager HiddenCollection;
	public string CollectionRawData;
	public	int CurrentTitle=0;
	public	bool Pillaging = false;
	public	string GameVersion;
	public	DailyQuestManager DailyQuestManager;
	
	public int InviteFriendsPrice;
	public int InviteRemaining;
	
	public DateTime ServerTime;
	public DateTime CreateAccountTime;
	public float TimeGetServerTime;
	public string GiftCode;
	
	public bool IsWarFighter=false;
	// Boss data
	public BossSaveData SaveBossData;
	public NetworkPlayer.BossState BossStatus;

	/// <summary>
	/// Seconds left on each boost as reported when TimerBoostStart was taken.
	/// </summary>
	public int BoostXPInitialTime = 0;
	public int BoostGoldInitialTime = 0;
	public int BoostChanceInitialTime = 0;
	public int BoosterFreeInitialTime = 0;
	public float TimerBoostStart = 0;
	
	public int ToolTipId
	{
		get
		{
			return m_toolTipsId;
		}
	}
	
	public string SoldierSkinName
	{
		get
		{
			// The id is zero-padded to three digits, so skin 7 gives "SoldierSkin_007".
			return "SoldierSkin_" + string.Format("{0:000}",m_SoldierSkin);
		}
	}
	
	
	public int BoostXPRemainingTime
	{
		get
		{
			// Initial seconds minus the real seconds elapsed since TimerBoostStart, truncated and
			// clamped at zero. For example, 600 - 90.4 gives 509. All four timers share the same
			// start mark.
			int time = (int)(BoostXPInitialTime - (Time.realtimeSinceStartup - TimerBoostStart));
			if(time<0)
				time = 0;
			return time;
		}
	}
	public int BoostGoldRemainingTime
	{
		get
		{
			int time = (int)(BoostGoldInitialTime - (Time.realtimeSinceStartup - TimerBoostStart));
			if(time<0)
				time = 0;
			return time;
		}
	}
	public int BoostChanceRemainingTime
	{
		get
		{
			int time = (int)(BoostChanceInitialTime - (Time.realtimeSinceStartup - TimerBoostStart));
			if(time<0)
				time = 0;
			return time;
		}
	}
	public int BoosterFreeRemainingTime
	{
		get
		{
			int time = (int)(BoosterFreeInitialTime - (Time.realtimeSinceStartup - TimerBoostStart));
			if(time<0)
				time = 0;
			return time;
		}
	}
	
	public int BossOfTheDayState;

	public DateTime BossOfTheDayRemainingTime;
	
	/// <summary>
	/// Both dictionaries are keyed by territory id and filled together by GetPillaging.
	/// </summary>
	public Dictionary<int, int> PillagingPieces1;
	public Dictionary<int, int> PillagingPieces2;
	
	
	#region Unlock Territory
	/// <summary>
	/// Always emits nine space-separated values with a trailing space, padding missing areas with
	/// 0; [3, 1] gives "3 1 0 0 0 0 0 0 0 ".
	/// </summary>
	public string GetExtensionString()
	{
		string unlockedExtension = string.Empty;
		for(int i=0; i<9; ++i)
		{
			if(UnlockedTerritories.Count > i)
			{
				unlockedExtension += UnlockedTerritories[i] + " ";
			}
			else
			{
				unlockedExtension += "0 ";
			}
		}
		return unlockedExtension;
	}
	
	public void SaveUnlockedTerritories()
	{
		string unlockedExtension = GetExtensionString();
		NetworkWrapper.Instance.SetUnlockedTerritories(unlockedExtension);
	}
	
	/// <summary>
	/// areaId and difficulty are both 1-based. A list shorter than nine is replaced by nine zeros,
	/// which discards its entries. The area's value is then rebuilt with each true entry i adding
	/// 2^i, so true entries 0 and 2 give 5. The whole nine-value string is sent each time.
	/// </summary>
	public void UnlockNewTerritory(int areaId, int difficulty)
	{
		int index = areaId - 1;
		if(UnlockedTerritories.Count < 9) 
		{
			UnlockedTerritories = new System.Collections.Generic.List<int>{0,0,0,0,0,0,0,0,0};
		}
		List<bool> territoriesUnlocked = GameTools.GetListFromConcatID(UnlockedTerritories[index], 4);
		// An index outside the decoded list throws.
		territoriesUnlocked[difficulty-1] = true;
		
		UnlockedTerritories[index] = 0;
		
		for(int i=0; i<territoriesUnlocked.Count; ++i)
		{
			if(territoriesUnlocked[i]) UnlockedTerritories[index] += (int)System.Math.Pow(2,i);
		}
		
		SaveUnlockedTerritories();
	}
	
	/// <summary>
	/// Difficulty 1 or below is always granted. Higher difficulties stay false until the list holds
	/// nine entries.
	/// </summary>
	public bool OwnTerritoryDifficulty(int areaId, int difficulty)
	{
		if(difficulty <= 1)
			return true;	// difficulté 1 toujours accessible
		if(UnlockedTerritories.Count < 9)
			return false;
		List<bool> territoriesUnlocked = GameTools.GetListFromConcatID(UnlockedTerritories[areaId-1], 4);
		
		if(territoriesUnlocked[difficulty-1])
			return true;
		
		return false;
	}
	#endregion
	
	public  int PlayerLeagueID
	{
	    get { return LeagueFromElo(Elo); }
	}
	
	/// <summary>
	/// Thresholds are 800, 1200 and 2000, so 1500 is league 2 and 2000 is league 3.
	/// </summary>
	public static int LeagueFromElo(int elo)
	{
        if (elo < 800)
            return 0;
        if (elo < 1200)
            return 1;
        if (elo < 2000)
            return 2;
        return 3;
	}
	
    public	int GetStarCount()
    {
        return StarCount(Elo, PlayerLeagueID);
    }
	
	/// <summary>
	/// Subtracts the league's base Elo, divides by the league's step, then clamps to 0..3. Elo 1500
	/// in league 2 gives 300 / 200 = 1. League 3 subtracts 3500, so any Elo from 2000 to 3999 gives
	/// 0 stars.
	/// </summary>
	public static int StarCount(int elo, int league)
	{
		int starCount=0;
		if(league == 0)
		{
			starCount = (elo - 400) / 100;
		}
		if(league == 1)
		{
			starCount = (elo - 800) / 100;
		}
		if(league == 2)
		{
			starCount = (elo - 1200) / 200;
		}
		if(league == 3)
		{
			starCount = (elo - 3500) / 500;
		}
		starCount = Mathf.Clamp(starCount, 0, 3);
		return starCount;
	}
	
	/// <summary>
	/// Returns 0 when no tech tree was loaded, -1 when the branch is absent, and otherwise the
	/// branch's count value.
	/// </summary>
	public int TechTreeBranchLevel(string branchId)
	{
		if(TechTree==null)
			return 0;
		if(TechTree[branchId]==null)
		{
			Logger.LogError("branch soucy" + branchId);
			return -1;
		}
		return TechTree[branchId]["count"].AsInt;
	}
	
	int m_tutorialStep = 0;
	
	/// <summary>
	/// Every assignment is sent to the server. Loading writes m_tutorialStep directly, so it does
	/// not trigger a send.
	/// </summary>
	public int TutorialStep
	{
		get
		{
			return m_tutorialStep;
		}
		set
		{
			m_tutorialStep = value;
			NetworkWrapper.Instance.SetTutorialStep(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), m_tutorialStep);
		}
	}
	
	/// <summary>
	/// Duplicates are ignored through RevengeAvailable. The list is created on first use, and the
	/// full list is resent after each addition.
	/// </summary>
	public void AddRevengeDone(int playerId)
	{
		if(!RevengeAvailable(playerId))
			return;
		if(RevengesDone == null)
			RevengesDone = new System.Collections.Generic.List<int>();
		RevengesDone.Add(playerId);
		SendRevengesDone();
	}
	
	public void RemoveRevengeDone(int attackerID)
	{
		if(RevengesDone == null) return;
		if(RevengesDone.Contains(attackerID))
		{
			RevengesDone.Remove(attackerID);
			SendRevengesDone();
		}
	}
	
	/// <summary>
	/// Writes space-separated ids with a trailing space, the form StringToInts reads back on load.
	/// </summary>
	private void SendRevengesDone()
	{
		string sRevengesDone = string.Empty;
		foreach(int t in RevengesDone)
		{
			sRevengesDone += t + " ";
		}
		NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "RevengesDone", sRevengesDone);
	}
	
	/// <summary>
	/// Runs the tooltip step only when exactly one mercenary is unlocked. It pads the tooltip list
	/// to six entries and, if entry 5 is unset, sends ToolTipsId + 32, which is the 2^5 term.
	/// ToolTipsNeeded is rebuilt from that sum. The success counter is updated on every call.
	/// </summary>
	public void UnlockMercenary(int index)
	{
		int count = CollectionManager.MercenaryUnlockedCount();
		if (count == 1)
		{
			ToolTipsNeeded = GameTools.GetListFromConcatID(ToolTipId, 2);
			while (ToolTipsNeeded.Count < 6)
				ToolTipsNeeded.Add(false);
			if (ToolTipsNeeded[5] == false)
			{
				NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", ToolTipId + 32);
				ToolTipsNeeded = GameTools.GetListFromConcatID(ToolTipId + 32, 2);
			}
		}
		SuccesManager.Instance.SetVarData("AP011", count, true);
	}

	#region BOSS
	/// <summary>
	/// Only removes the local PlayerPrefs keys; server-side boss data is untouched.
	/// </summary>
	public void ClearBossData()
	{
		PlayerPrefs.DeleteKey("BossCollectionData");
		PlayerPrefs.DeleteKey("LocalBoss");
	}
	#endregion
	
	
	int m_toolTipsId=0;
	
	//1 = nuke
	//2 = napalm
	public void AddTooltip(int index)
	{
		// Decodes the current id, pads the list up to the index, and sets that entry. It then
		// rebuilds the sum of 2^i over the set entries, reading the list on GameTools.Player. For
		// example, setting entries 1 and 2 gives 6, which is stored and sent.
		ToolTipsNeeded = GameTools.GetListFromConcatID(ToolTipId, 2);
		while (ToolTipsNeeded.Count <= index)
			ToolTipsNeeded.Add(false);
		ToolTipsNeeded[index] = true;
		uint count = 0;
		for (int i = 0; i < ToolTipsNeeded.Count; i++)
		{
			if(GameTools.Player.ToolTipsNeeded[i] == true)
				count += (uint)Mathf.Pow(2, i);
		}
		m_toolTipsId = (int)count;
		NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "ToolTipsId", (int)count);
	}
	
	/// <summary>
	/// Returns 1 when there is no map description. It starts from 10, so a description with no
	/// areas returns 10. The ref counter is incremented for each area whose difficulty is not 1,
	/// adding to the caller's value without resetting it.
	/// </summary>
	public	int GetMinTerritoryDifficulty(ref int TerrainCountUpgraded)
	{
		if(LevelDescription == null)
			return 1;
		int minDifficulty = 10;
        MapDescription description = new MapDescription(LevelDescription);
		foreach(AreaDescription area in description.AreasDescription)
		{
			int d = area.Difficulty;
			minDifficulty = Mathf.Min(minDifficulty, d);
			if(d != 1)
				TerrainCountUpgraded++;
		}
		return minDifficulty;
	}
	
	/// <summary>
	/// Returns 1 when there is no map description, otherwise the number of parsed areas.
	/// </summary>
	public	int GetTeritoryCount()
	{
		if(LevelDescription == null)
			return 1;
        MapDescription description = new MapDescription(LevelDescription);
		int numArea = description.AreasDescription.Count;
		return numArea;
	}
	
	#region Constructor
	// Constructors
	public NetworkPlayer(string name, JSONNode node)
	{
		Name = name;
		InitializeFromNodeNoName(node);
	}
	
	public NetworkPlayer(JSONNode node)
	{
		Name = node["name"];
		InitializeFromNodeNoName(node);
	}

	/// <summary>
	/// Name is assigned after parsing, so a format error logged by SetExtensions is written before
	/// the name is set.
	/// </summary>
	public NetworkPlayer(string name, string description)
	{
		InitializeFromText(description);
		Name = name;
	}
	

	/// <summary>
	/// Only the name is set; CurrentUnlockedTiles, UnlockedTerritories and the other parsed fields
	/// keep their defaults.
	/// </summary>
	public NetworkPlayer(string name)
	{
		Name = name;
	}
	#endregion
	#region Initialize
	private void InitializeFromNodeNoName(JSONNode node)
	{
		// These are created before the null check so they exist even when loading aborts early.
		DailyQuestManager = new DailyQuestManager();
        CurrentUnlockedTiles = new Dictionary<int, List<int>>();
		// A null node, or a status of 1, logs an error, loads the splash scene and returns before
		// any other field is filled.
		if (node == null)
		{
			Logger.LogError ("InitializeFromNodeNoName : node == null");
			Application.LoadLevel("splash");
			return;
		}
		if (node["status"] != null)
			if (node["status"].AsInt == 1 )
			{
				Logger.LogError ("InitializeFromNodeNoName : node[status].AsInt == 1");
				Application.LoadLevel("Splash");
				return;
			}
		if (node != null)
		{
            ServerTime = GameTools.ParseDate(node["time_server"]);
            CreateAccountTime = GameTools.ParseDate(node["time_added"]);
            TimeGetServerTime = Time.realtimeSinceStartup;
            CollectionRawData = node["collection"].ToString();
			HiddenCollection = new HiddenCollectionManager(node["hidden_collection"]);
			bool hasValidBoss = false;
			// Reads "boss" first and falls back to "current_boss". Both the bare and the quoted
			// null text count as no boss.
			if(node["boss"] != null && node["boss"].Value != "\"null\"" && node["boss"].Value != "null")
			{
				SaveBossData = new BossSaveData();
				SaveBossData.Load(node["boss"]);
				hasValidBoss=true;
			}
			else if(node["current_boss"] != null && node["current_boss"].Value != "\"null\"" && node["current_boss"].Value != "null")
			{
				SaveBossData = new BossSaveData();
				SaveBossData.Load(node["current_boss"]);
				hasValidBoss=true;
			}
			if(hasValidBoss)
			{
				// A boss with any of its four part ids equal to 0 is treated as absent.
				if(SaveBossData.Cannon0.Id == 0
				   || SaveBossData.Cannon1.Id == 0
				   || SaveBossData.LongCannon.Id == 0
				   || SaveBossData.Legs.Id == 0)
					hasValidBoss = false;
			}
			if(hasValidBoss)
				BossStatus = BossState.Destroyed;
			else
				BossStatus = BossState.NeverUsed;
				
			JSONNode bossStatus = 	node["boss_status"];
			// Entries are applied in order, so the last recognised value wins; unrecognised values
			// leave the state unchanged.
			if(bossStatus !=null && bossStatus.Childs!=null)
			{
				foreach(JSONNode status in bossStatus.Childs)
				{
					if(status.Value=="ACTIVE")
						BossStatus = BossState.Active;
					else if(status.Value=="UNUSED")
						BossStatus = BossState.NeverUsed;
					else if(status.Value=="DESTROYED")
						BossStatus = BossState.Destroyed;

				}
			}
			
			// Falls back to the alternate key when the first is missing or empty.
			LevelDescription = node["map_informations"];
			if (string.IsNullOrEmpty(LevelDescription))
				LevelDescription = node["maps_informations"];

            Level = node["level"].AsInt;
            Xp = node["xp"].AsInt;
            Money = new SafeInt(node["money"].AsInt);
			if(node["items"]!=null)
				this.Inventory = JSON.Parse(node["items"]);
			
			
	        int color = node["color"].AsInt;
	        Color = ColorTool.GetColorFromIndex(color);
	        ColorID = color;
	
	        UnlockedExtension = node["unlocked_extensions"];
	
	        ID = node["id"].AsInt;
	        Elo = node["elo"].AsInt;
	        UnviewedGame = node["unviewed"];
	        Keys = node["player_keys"].AsInt;
			
			if(node["daily_boss_victory"]!=null)
				BossOfTheDayState = node["daily_boss_victory"].AsInt;
			if(node["next_boss_time_left"]!=null)
			{
				int timeleft = node["next_boss_time_left"].AsInt;
				// Converts the seconds left into an absolute local time.
				BossOfTheDayRemainingTime = DateTime.Now + new TimeSpan(0,0,0,timeleft);
			}
			if(node["daily_boss"]!=null)
			{
	    		// This writes a static field shared through BossGeneric rather than a field of
	    		// this player.
	    		BossGeneric.BossChallengeData = new BossSaveData();
	    		BossGeneric.BossChallengeData.Load(node["daily_boss"]);
			}

			if (node["chosen_quest"] != null)
			{
				JSONNode conditionNode = node["daily_quest"];
				JSONNode questNode = node["chosen_quest"];
				DailyQuestManager.Create(questNode, ColorID, conditionNode);
			}

			DailyQuestManager.SetLastQuestSucces(node["daily_quest_last_success_time"].ToString());

			GetLevelsUnlocked(node["map_unlocked"]);
	GameVersion = node["version"];

			if (node["invite_remaining"] != null)
				InviteRemaining = node["invite_remaining"].AsInt;
			if (node["invite_hc_price"] != null)
				InviteFriendsPrice = node["invite_hc_price"].AsInt;
			// Rank data is skipped when the rank node reads as the text "null". The global rank is
			// only taken while GlobalRankOnTick is still 0.
			string strRank = node["rank"];
			if (strRank != "null")
			{
				RankOnTick = node["rank"]["league"].AsInt;
				if (GlobalRankOnTick == 0)
					GlobalRankOnTick = node["rank"]["global"].AsInt;
			}
			
			string strTechTree = node["techtree"];
			if (!string.IsNullOrEmpty(strTechTree))
			{				
				TechTree = JSON.Parse(strTechTree);
			}
			HardCurrency = node["hard_currency"].AsInt;
			UnlockedSuccesDescription = node["success"];
			
			// TryParse leaves 0 when the value does not parse. It writes the backing fields
			// directly, so the setters' server calls are not made.
			int.TryParse(node["tutorial_step"], out m_tutorialStep);
			
			int.TryParse(node["current_title"], out CurrentTitle);

			GiftCode = node["gift_code"];
			// Below level 10 the gift code is always the fixed bonus code; OnGetGiftCode applies
			// the same rule.
			if(Level < 10)
				GiftCode = "Bonus_Code";

			m_medalsID = StringToInts(node["current_grade_medals"]);
			
			// récup state power boost
			JSONNode boosts = node["current_boost"];
			// Keys 100, 101, 102 and 900 map to the four boost timers. TimerBoostStart is reset so
			// the remaining times count from this load, and an empty array skips the block.
			if(boosts!=null && boosts.ToString() != "[ ]" )
            {
				foreach(KeyValuePair<string,JSONNode> boost in boosts.ChildrenDict)
				{
					if(boost.Key == "100") BoostXPInitialTime = boost.Value.AsInt;
					if(boost.Key == "101") BoostGoldInitialTime = boost.Value.AsInt;
					if(boost.Key == "102") BoostChanceInitialTime = boost.Value.AsInt;
					if(boost.Key == "900") BoosterFreeInitialTime = boost.Value.AsInt;
					TimerBoostStart = Time.realtimeSinceStartup;
				}
			}
			
			// récupération des datas persistantes
			JSONNode data = node["data"];
			if(data!=null)
			{
				var jdata = data.AsObject;
				if(jdata!=null)
				{
					// These values come from the same data keys that AddTooltip, SendRevengesDone
					// and BossTutoStep write through SetPlayerData.
					if(int.TryParse(jdata["ToolTipsId"], out m_toolTipsId))
						ToolTipsNeeded = GameTools.GetListFromConcatID(m_toolTipsId, 2);
					
					m_strRevengesDone = jdata["RevengesDone"];
					RevengesDone = StringToInts(m_strRevengesDone);
					
					int.TryParse(jdata["TutoGDC"], out m_tutoGDCViewed);
					int.TryParse(jdata["BossTutoStep"], out m_bossTutoStep);
				}
			}
		}
		
        // These defaults run after a successful node load: an empty extension string keeps
        // SetExtensions from reading a null Length, and level 0 becomes 1.
        if (UnlockedExtension == null)
            UnlockedExtension = string.Empty;
		if(Level == 0)
			Level = 1;
        SetExtensions();
		
		GetPillaging(node["pillaging_pieces"]);
		
			//test for war arttack
		if(node["current_war_attack"] == null || !node["current_war_attack"].AsBool)
		{
			IsWarFighter = false;
		}
		else
		{
			IsWarFighter = true;
		}

		//get skin id
		if(node["current_skin"]["item"] != null && node["current_skin"]!=null)
		{
			SwitchSkin(node["current_skin"]["item"].AsInt, false);
		}
	}

	
    /// <summary>
    /// Only requests a code when none is held or it is the text "null"; the result arrives in
    /// OnGetGiftCode.
    /// </summary>
    public void CheckGiftCode()
    {
        if (string.IsNullOrEmpty(GiftCode) || GiftCode == "null")
        {
			NetworkWrapper.Instance.GetGiftCode(OnGetGiftCode, Name, GameTools.GetPlayerHash());
        }
    }

    /// <summary>
    /// A failed call keeps the previous code, a missing code becomes empty, and players below level
    /// 10 get the bonus code.
    /// </summary>
    void OnGetGiftCode(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
		if(connectionState.Status == HttpServiceJSONCall.ConnectionState.StatusCode.Success)
        {
            GiftCode = jsonNode["gift_code"];
        }
        if (string.IsNullOrEmpty(GiftCode))
            GiftCode = string.Empty;
        if (Level < 10)
            GiftCode = "Bonus_Code";
    }


    
	public bool RevengeAvailable(int playerID)
	{
		if(RevengesDone == null)
			return true;
		return !RevengesDone.Contains(playerID);
	}
	
	/// <summary>
	/// Tokens after the first are read in groups of four: territory id, one skipped token, piece1,
	/// piece2. For example, "x 3 y 5 7" maps territory 3 to 5 and 7. A non-integer token or a
	/// repeated territory id throws.
	/// </summary>
	private	void GetPillaging(string str)
	{
		if (str == null)
		{
			return;
		}
		PillagingPieces1 = new Dictionary<int, int>();
		PillagingPieces2 = new Dictionary<int, int>();
		var results = str.Split(' ');
		int i = 1;
		while (i < results.Length)
		{
			int territoryID = int.Parse(results[i++]);
			i++;
			int piece1 = int.Parse(results[i++]);
			int piece2 = int.Parse(results[i++]);
			PillagingPieces1.Add(territoryID, piece1);
			PillagingPieces2.Add(territoryID, piece2);
		}
	}

	/// <summary>
	/// An empty string gives nine zeros. Otherwise each token becomes one entry, with unparsable
	/// tokens stored as 0, so the count follows the token count. The trailing space written by
	/// GetExtensionString yields a tenth 0 entry.
	/// </summary>
	private	void GetLevelsUnlocked(string str)
	{
		#region Update Levels Unlocked
		UnlockedTerritories = new List<int>();
		if(string.IsNullOrEmpty(str))
		{
			UnlockedTerritories = new System.Collections.Generic.List<int>{0,0,0,0,0,0,0,0,0};
			return;
		}
		var results = str.Split(' ');
		for (int i = 0; i < results.Length; ++i)
		{
			int temp = 0;
			int.TryParse(results[i], out temp);
			UnlockedTerritories.Add(temp);
		}
		#endregion
	
	}

	/// <summary>
	/// Expected lines are map description, level, xp, money, inventory JSON, color index and
	/// extensions, with an optional id on an eighth line. Fewer than seven lines logs an error and
	/// returns with CurrentUnlockedTiles still null.
	/// </summary>
	private	void InitializeFromText(string description)
	{
		var results = description.Split('\n');
		if (results.Length < 7)
		{
			Logger.LogError("Bad File Format for Player");
			return;
		}

		#region Init Informations
		LevelDescription = results[0];
		int.TryParse(results[1], out Level);
		int.TryParse(results[2], out Xp);
		int temp;
		int.TryParse(results[3], out temp);
		Money = new SafeInt(temp);
		Inventory = JSON.Parse(results[4]);
		int color = 0;
		int.TryParse(results[5], out color);
        Color = ColorTool.GetColorFromIndex(color);
        ColorID = color;
		UnlockedExtension = results[6];
		if (results.Length > 7)
			int.TryParse(results[7], out ID);
		#endregion
		
		#region Update Levels Unlocked
		CurrentUnlockedTiles = new Dictionary<int, List<int>>();
		SetExtensions();
		#endregion
	}
	

	
	/// <summary>
	/// Only the first character of each token is read, through GetNumberFromChar. The layout is a
	/// territory count, then for each territory its index, its extension count and that many
	/// extension indices. "2 0 1 3 4 2 5 6" gives territory 0 → [3] and territory 4 → [5, 6]. Any
	/// exception is logged, and entries added before it are kept.
	/// </summary>
	private	void SetExtensions()
	{
		if (UnlockedExtension.Length > 0)
		{
			try
			{
				var results = UnlockedExtension.Split(' ');
				int idx = 0;
	
				int territoriesCount = GetNumberFromChar(results[idx][0]);
				int extensionIdx = 1;
				for (int i = 0; i < territoriesCount; ++i)
				{
					int territoryIndex = GetNumberFromChar(results[extensionIdx++][0]);

					int extensionCountInTerritory = GetNumberFromChar(results[extensionIdx++][0]);
					for (int j = 0; j < extensionCountInTerritory; ++j)
					{
						int extensionIndex = GetNumberFromChar(results[extensionIdx++][0]);

						if (!this.CurrentUnlockedTiles.ContainsKey(territoryIndex))
							this.CurrentUnlockedTiles.Add(territoryIndex, new List<int>());
						
						this.CurrentUnlockedTiles[territoryIndex].Add(extensionIndex);
					}
				}
			}
			catch (Exception)
			{
				Logger.LogError("player " + Name + " wrong format");
			}
		}
	}

	private int m_SoldierSkin=0;
	
	/// <summary>
	/// Selecting the skin already worn reverts to skin 0. Only the local player's choice is sent
	/// when saveSkin is true, and the local player's choice is always written to PlayerPrefs.
	/// </summary>
	public	void	SwitchSkin(int skinID, bool saveSkin = true)
	{
		if (SoldierSkinName == "SoldierSkin_" + string.Format("{0:000}", skinID))
		{
			m_SoldierSkin = 0;
		}
		else
		{
			m_SoldierSkin = skinID;
		}
		if (this == GameTools.Player)
		{
			if (saveSkin)
				NetworkWrapper.Instance.SetSkin(m_SoldierSkin);
			PlayerPrefs.SetString("SoldierSkin", "SoldierSkin_" + string.Format("{0:000}",m_SoldierSkin));
		}
	}
	
	private List<int> m_medalsID;
	
	/// <summary>
	/// Toggles the medal, and at most four stay pinned, with the oldest dropped first. The whole
	/// list is sent after each change.
	/// </summary>
	public void SwitchPinMedal(int medalID)
	{
		if (m_medalsID == null)
			m_medalsID = new List<int>();
		if (m_medalsID.Contains(medalID))
		{
			m_medalsID.Remove(medalID);
		}
		else
		{
			m_medalsID.Add(medalID);
			if (m_medalsID.Count > 4)
				m_medalsID.RemoveAt(0);
		}
		NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_grade_medals", IntsToString(m_medalsID)));
	}

	/// <summary>
	/// Requires m_medalsID to be non-null, as does GetMedalAt, which returns -1 for an out-of-range
	/// index.
	/// </summary>
	public void DepinMedal(int medalId)
	{
		m_medalsID.Remove(medalId);
		NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_grade_medals", IntsToString(m_medalsID)));
	}

	public List<int> GetAllMedals()
	{
		return m_medalsID;
	}
	
	public int GetMedalAt(int index)
	{
		if (index < 0 || index >= m_medalsID.Count)
			return -1;
		return m_medalsID[index];
	}

	
	public bool IsMedalPinned(int medalID)
	{
		if (m_medalsID == null)
			return false;
		return m_medalsID.Contains(medalID);
	}
	
	/// <summary>
	/// Toggles the title, with 0 standing for no title; the server gets the same value as
	/// CurrentTitle.
	/// </summary>
	public void SwitchPinTitle(int titleID)
	{
		if (IsTitlePinned(titleID))
		{
			CurrentTitle = 0;
			NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_title", 0));
		}
		else
		{
			CurrentTitle = titleID;
			NetworkWrapper.Instance.UpdatePlayer(null, new KeyValuePair<string, object>("current_title", titleID));

		}
	}

	public bool IsTitlePinned(int titleID)
	{
		return CurrentTitle == titleID;
	}
	
	public bool IsSkinPinned(int titleID)
	{
		return SoldierSkinName == "SoldierSkin_" + string.Format("{0:000}", titleID);
	}

	public void UnlockHiddenObject(string ID, bool unlock)
	{
		HiddenCollection.UnlockItem(ID, unlock);
	}
	
	public	bool HasHiddenItem(string ID)
	{
		return HiddenCollection.HasItem(ID);
	}

	int m_tutoGDCViewed=0;
	
	public	bool NeedGDCTutorial()
	{
		return m_tutoGDCViewed == 0;
	}
	
	int m_bossTutoStep=0;
	
	public int BossTutoStep
	{
		get
		{
			return m_bossTutoStep;
		}
		set
		{
			m_bossTutoStep = value;
			NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "BossTutoStep", m_bossTutoStep);
		}
	}
	#endregion
	
	#region Methodes utilitaires
	/// <summary>
	/// A digit maps to its value, and any other character maps to c - 'a' + 10, so 'a' gives 10 and
	/// 'f' gives 15, while 'A' gives -22.
	/// </summary>
	public int GetNumberFromChar(char c)
	{
		int result;
		if (!int.TryParse(c.ToString(), out result))
		{
			result = c - 'a' + 10;
		}
		return result;
	}
	string m_strRevengesDone;
	/// <summary>
	/// Empty, null or "null" text gives an empty list. Empty tokens are dropped, but a non-integer
	/// token throws.
	/// </summary>
	List<int> StringToInts(string strList)
	{
		List<int> l = new List<int>();
		if( ! (String.IsNullOrEmpty(strList) || strList=="null"))
        {
			string[] ids = strList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			foreach(string id in ids)
			{
				int i = int.Parse(id);
				l.Add(i);
			}
		}
		return l;
	}
	
	/// <summary>
	/// Each value is followed by a space, so the result ends with a trailing space.
	/// </summary>
	string IntsToString(List<int> ints)
	{
		string str = string.Empty;
		foreach(int s in ints)
			str += s + " "; 
		return str;
	}
	
	/// <summary>
	/// Only ids 100 to 102 are checked. Id 900, like any other id, logs an error and returns false.
	/// </summary>
	internal bool IsBoostActivated(int boostID)
	{
		if(boostID==100)
			return BoostXPRemainingTime > 0;
		if(boostID==101)
			return BoostGoldRemainingTime > 0;
		if(boostID==102)
			return BoostChanceRemainingTime > 0;
		Logger.LogError("boost unkwnown"+boostID);
		return false;
	}
	#endregion
}
