/*
 * Turns the server's list of unseen attacks on the player's base into stored game records,
 * achievement and quest updates, and a stack of debrief entries on screen. ReceiveUnviewedGame
 * loads the saved history and parses each server entry into a GamePlayedInformation. It works out
 * medal and XP gains through GetDefenderGain, tallies stolen pieces and destroyed tile items,
 * saves, and then builds one DebriefItem per stored game. The public lists, the dictionary and the
 * last debrief entry it fills are the state read afterwards. CheckAnalytics relies on that last
 * entry, so it only reports after ReceiveUnviewedGame has run.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class DefenderScore
{
    /// <summary>
    /// Parent under which each DebriefItem is instantiated; set it before ReceiveUnviewedGame
    /// builds the list.
    /// </summary>
    public GameObject DebriefItemsParent;
    /// <summary>
    /// NStolenCoins, AttackerColors and AttackedAreas are parallel lists with one entry per new
    /// game in which at least one piece was collected: the number of PiecesCollected actions, the
    /// attacker's color and the attacked area.
    /// </summary>
    public List<int> NStolenCoins;
    public List<Color> AttackerColors;
    public List<int> AttackedAreas;
    /// <summary>
    /// Only the games parsed from the latest server response, unlike the full stored list in
    /// GamePlayedInformation.GamePlayedInformations.
    /// </summary>
    public List<GamePlayedInformation> NewInfos;
    /// <summary>
    /// Maps an area id to the tile item ids listed in that area's destruction string; a later
    /// string for the same area replaces the earlier list.
    /// </summary>
    public Dictionary<int, List<int>> DestroyedTileItems;

    /// <summary>
    /// Set when any new game holds a PiecesCollected action; ReceiveUnviewedGame never clears it.
    /// </summary>
    public bool PiecesStolen;

    /// <summary>
    /// Medals and XP credited to the defender for one game, as computed by GetDefenderGain.
    /// </summary>
    struct DefenderGain
    {
        public int MedalCount;
        public int XPCount;
    }

    /// <summary>
    /// Defender grade, parsed by name from the ScoreDefender string. GetGainWin has no row for X,
    /// so a win graded X yields zero gains.
    /// </summary>
    public enum EDefenderScore
    {
        D,
        C,
        B,
        A,
        S,
        X
    }

    /// <summary>
    /// Last debrief entry and game built by the display loop, which is element 0 of the sorted
    /// stored list; read by CheckAnalytics.
    /// </summary>
    private DebriefItem m_debrief;
    private GamePlayedInformation m_gameInfos;

    /// <summary>
    /// Returns each entry's raw destruction string in server order, including null and
    /// No_Destruction values. A null or non-array result skips parsing and saving, but the debrief
    /// list is still built from the games loaded from disk.
    /// </summary>
    public List<string> ReceiveUnviewedGame(JSONNode result)
    {
        List<string> destructions = new List<string>();
        NStolenCoins = new List<int>();
        AttackerColors = new List<Color>();
        AttackedAreas = new List<int>();
        DestroyedTileItems = new Dictionary<int, List<int>>();

        // Loads the saved games first, so new entries are appended to them and the whole set is
        // displayed and saved.
        GamePlayedInformation.LoadFromDisk();

        var usersListData = result as JSONArray;
        NewInfos = new List<GamePlayedInformation>();
        if (usersListData != null)
        {
            CreatePastille(usersListData);
         
            for (int i = 0; i < usersListData.Count; i++)
            {
                SimpleJSON.JSONNode infos = usersListData[i]["informations"];
                string date = (string)usersListData[i]["date"];
                string gameOffsetStr = (string)usersListData[i]["game_elo_offset_defender"];
                int gameOffset = 0;
                // A missing or non-numeric offset leaves gameOffset at 0.
                Int32.TryParse(gameOffsetStr, out gameOffset);
              
                // Added before the try block, so the returned list keeps one string per server
                // entry even when building that entry's record throws.
                destructions.Add((string)usersListData[i]["destructions"]);
                // An exception stops the remaining steps for this entry only. An entry already
                // added to the stored lists stays there, even if its gains or stolen-piece data
                // were never set.
                try
                {
                    GamePlayedInformation tmpInfo = new GamePlayedInformation(infos, date, gameOffset);
                    tmpInfo.Version = usersListData[i]["version"];
                    GameTools.Player.RemoveRevengeDone(tmpInfo.AttackerID);
                    tmpInfo.EloChangeDefender = gameOffset;
                    GamePlayedInformation.GamePlayedInformations.Add(tmpInfo);
                    NewInfos.Add(tmpInfo);
                    // Enum.Parse throws if ScoreDefender is not one of the names D, C, B, A, S or
                    // X.
                    EDefenderScore defenderScore = (EDefenderScore)Enum.Parse(typeof(EDefenderScore), tmpInfo.ScoreDefender);
                    DefenderGain dGain = GetDefenderGain(tmpInfo.DefenderVictory, defenderScore, tmpInfo.NbAreas);

                    tmpInfo.MedalsWon = new SafeInt(dGain.MedalCount);
                    tmpInfo.XpWon = dGain.XPCount;

                    if (tmpInfo.DefenderVictory)
                    {
                        SuccesManager.Instance.AddVarData("AD004", 1);
                        SuccesManager.Instance.CheckWinAgainAllColor(tmpInfo.ColorId);
                    }
                    else
                    {
                        SuccesManager.Instance.CheckAttackedByAllColor(tmpInfo.ColorId);
                        SuccesManager.Instance.AddVarData("AD016", 1);
                    }

                    // Grades A and S count toward AD005, grades B, A and S push the M2015 daily
                    // quest, and grade D counts toward AD011.
                    if (defenderScore == EDefenderScore.A || defenderScore == EDefenderScore.S)
                    {
                        SuccesManager.Instance.AddVarData("AD005", 1);
                    }

                    if (defenderScore == EDefenderScore.B || defenderScore == EDefenderScore.A || defenderScore == EDefenderScore.S)
                    {
                        DailyQuestSingleton.Instance.PushDailyQuest("M2015");
                    }

                    if (defenderScore == DefenderScore.EDefenderScore.D)
                    {
                        SuccesManager.Instance.AddVarData("AD011", 1);
                    }

                    int pieceStolen = 0;
                    GameHistory history = GetHistoryFromDescription(tmpInfo.GameDescriptions);
                    // Each PiecesCollected action counts as one stolen piece; a boss fight start
                    // counts toward AD021 only when the defender won.
                    foreach (GameAction action in history.Actions)
                    {
                        if (action.ActionType == GameAction.GameActionType.PiecesCollected)
                        {
                            SuccesManager.Instance.AddVarData("AD018", 1, true);
                            pieceStolen++;
                            PiecesStolen = true;
                        }

                        if (tmpInfo.DefenderVictory && action.ActionType == GameAction.GameActionType.StartBossFight)
                        {
                            SuccesManager.Instance.AddVarData("AD021", 1, true);
                        }
                    }

                    if (pieceStolen > 0)
                    {
                        NStolenCoins.Add(pieceStolen);
                        AttackerColors.Add(ColorTool.GetColorFromIndex(tmpInfo.ColorId));
                        AttackedAreas.Add(tmpInfo.AreaID);
                    }
                }
                catch (Exception)
                {
                }
            }


            // Each string holds an area id, an item count, then that many item ids, separated by
            // single spaces. For example, "3 2 7 9" sets DestroyedTileItems[3] to [7, 9].
            foreach (string destruction in destructions)
            {
                if (destruction == "No_Destruction" || destruction == null) continue;
                string[] values = destruction.Split(' ');
                int j = 0;
                // An empty string or a leading space gives an empty first token, which is skipped,
                // as is the literal text null.
                if (String.IsNullOrEmpty(values[j]) || values[j] == "null") continue;
                int areaID = Int32.Parse(values[j++]);
                DestroyedTileItems[areaID] = new List<int>();
                int nItems = Int32.Parse(values[j++]);
                for (int k = 0; k < nItems; ++k)
                {
                    int itemID = Int32.Parse(values[j++]);
                    DestroyedTileItems[areaID].Add(itemID);
                }
            }


            // Saves only when the server sent at least one entry.
            if(usersListData.Count > 0)
            {
                GamePlayedInformation.SaveToDisk();
            }
        }

        GameObject parent = DebriefItemsParent;

        // Sorted by GamePlayedInformation's own comparison, then walked from the last element to
        // the first, so the entry placed at the top is the last in sort order.
        GamePlayedInformation.GamePlayedInformations.Sort();
        int itemCount = 0;
        for (int r = GamePlayedInformation.GamePlayedInformations.Count - 1; r >= 0; --r)
        {
            GamePlayedInformation gamePlayedInfo = GamePlayedInformation.GamePlayedInformations[r];
            GameObject debriefItemObj = GameObjectExtension.Instantiate("Macro3/DebriefItem", Vector3.zero, Quaternion.identity);
            // With fewer than four entries, each item's drag component is disabled, so a short
            // list does not scroll.
            if (GamePlayedInformation.GamePlayedInformations.Count < 4)
            {
                UIDragPanelContents uIDragPanelContents = debriefItemObj.GetComponent<UIDragPanelContents>();
                uIDragPanelContents.enabled = false;
            }

            GameObject buttonReplay = debriefItemObj.transform.FindChild("ButtonShowReplay").gameObject;
            ButtonShowReplay buttonReplayScript = buttonReplay.GetComponent<ButtonShowReplay>();

            GenericTool.SetParentNGUI(debriefItemObj, parent);

            // Items stack downward 175 units apart: the first built sits at y 0, the third at y
            // -350.
            debriefItemObj.transform.localPosition = new Vector3(0, -itemCount * 175, 0);

            DebriefItem debriefItem = debriefItemObj.GetComponent<DebriefItem>();
            //pseudo
            debriefItem.LabelPseudo.LocalisationAvailable = false;
            debriefItem.LabelPseudo.text = gamePlayedInfo.Attacker;
            debriefItem.SoldierSkin = gamePlayedInfo.SoldierSkin;
            debriefItem.LabelPseudo.height = 40;
            // Sign and magnitude go to separate labels. An Elo change of -12 shows "-" and "12",
            // and 0 shows "+".
            debriefItem.LabelPlusRank.text = gamePlayedInfo.EloChangeDefender >= 0 ? "+" : "-";
            debriefItem.LabelRank.text = Math.Abs(gamePlayedInfo.EloChangeDefender).ToString();

            debriefItem.AreaID = gamePlayedInfo.AreaID;

            // Leagues 0 to 3 pick a plate sprite; any other value leaves the prefab's sprite
            // unchanged.
            int league = NetworkPlayer.LeagueFromElo(gamePlayedInfo.Elo);
          
            if (league == 0) debriefItem.SpriteLeague.spriteName = "War_Diary_Plate1";
            if (league == 1) debriefItem.SpriteLeague.spriteName = "War_Diary_Plate2";
            if (league == 2) debriefItem.SpriteLeague.spriteName = "War_Diary_Plate3";
            if (league == 3) debriefItem.SpriteLeague.spriteName = "War_Diary_Plate4";

            // Turns on the first nStars star objects of the prefab.
            int nStars = NetworkPlayer.StarCount(gamePlayedInfo.Elo, league);
            for (int i = 0; i < nStars; ++i)
            {
                debriefItem.Stars[i].SetActive(true);
            }

            // Shows the revenge button, filled with the attacker's name, id and game version, only
            // when revenge is still available against that attacker.
            if (!GameTools.Player.RevengeAvailable(gamePlayedInfo.AttackerID))
            {
                debriefItem.RevengeButton.SetActive(false);
            }
            else
            {
                debriefItem.RevengeNotAvailable.SetActive(false);
                debriefItem.RevengeButton.SetActive(true);
                debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerName = gamePlayedInfo.Attacker;
                debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerID = gamePlayedInfo.AttackerID;
                debriefItem.RevengeButton.GetComponent<ButtonRevenge>().PlayerVersion = gamePlayedInfo.Version;
            }
           
            // Picks the coarsest nonzero unit: days, then hours, then minutes. Exactly one day
            // gives YESTERDAY. The count passed as a parameter is never below 2, so 1 h 40 min
            // gives HOURS_AGO with 2, and under a minute gives JUST_NOW with no parameter.
            TimeSpan sinceDate = DateTime.Now - gamePlayedInfo.Date;
            string dateLocName;
            UILabel dateLabel = debriefItem.LabelDate;
            UILabelParameters dateLabelParam = dateLabel.GetComponent<UILabelParameters>();
            dateLabelParam.Parameters = new List<string>();
            if (sinceDate.Days > 0)
            {
                if (sinceDate.Days == 1)
                {
                    dateLocName = "YESTERDAY";
                }
                else
                {
                    dateLocName = "DAY_AGO";

                    int val = Mathf.Max(sinceDate.Days, 2);
                    dateLabelParam.Parameters.Add(val.ToString());
                }
            }
            else if (sinceDate.Hours > 0)
            {
                dateLocName = "HOURS_AGO";

                int val = Mathf.Max(sinceDate.Hours, 2);
                dateLabelParam.Parameters.Add(val.ToString());
            }
            else if (sinceDate.Minutes > 0)
            {
                dateLocName = "MINUTES_AGO";

                int val = Mathf.Max(sinceDate.Minutes, 2);
                dateLabelParam.Parameters.Add(val.ToString());
            }
            else
            {
                dateLocName = "JUST_NOW";
            }

            // Recomputed here because games loaded from disk also need their gains shown on the
            // labels.
            EDefenderScore defenderScore = (EDefenderScore)Enum.Parse(typeof(EDefenderScore), gamePlayedInfo.ScoreDefender);
            DefenderGain dGain = GetDefenderGain(gamePlayedInfo.DefenderVictory, defenderScore, gamePlayedInfo.NbAreas);
            dateLabel.text = dateLocName;
            dateLabel.height = 25;
            Color gameColor = ColorTool.GetColorFromIndex(gamePlayedInfo.ColorId);
            int indexZone = gamePlayedInfo.AreaID;
            // An area id beyond the level's area list falls back to area 0.
            if (indexZone >= MacroLevelCommon.Instance.Areas.Count)
            {
                indexZone = 0;
            }
            int indexZoneColored = 0;
            if (MacroLevelCommon.Instance.Areas.Count < indexZone)
            {
                indexZoneColored = MacroLevelCommon.Instance.Areas[indexZone].AreaId;
            }
            debriefItem.ColoredArea.gameObject.transform.position = debriefItem.AreaPositions[indexZoneColored].transform.position;
            debriefItem.ColoredArea.color = GameTools.PlayerColor;
            // When the attacker's color equals the player's, the next color index is used so the
            // two sides differ on screen.
            if (gamePlayedInfo.ColorId == GameTools.Player.ColorID)
                gameColor = ColorTool.GetColorFromIndex(gamePlayedInfo.ColorId + 1);

            // The first AttackerStep area slots on both sides take the attacker's color.
            for (int i = 0; i < gamePlayedInfo.AttackerStep; ++i)
            {
                debriefItem.AreasLeft[i].color = gameColor;
                debriefItem.AreasRight[i].color = gameColor;
            }

            foreach (UISprite sPlayerColor in debriefItem.SpritesPlayer)
            {
                if (sPlayerColor == null) continue;

                sPlayerColor.color = GameTools.PlayerColor;
            }

            foreach (UISprite sEnemyColor in debriefItem.SpriteEnemies)
            {
                if (sEnemyColor == null) continue;

                sEnemyColor.color = gameColor;
            }

            if (gamePlayedInfo.DefenderVictory)
            {
                debriefItem.Flag.color = GameTools.PlayerColor;
                debriefItem.Defeat.SetActive(false);

                // On a defender win, the remaining slots up to four are filled. The left slot at
                // AttackerStep keeps the attacker color and later left slots take the player's,
                // while all right slots take the player's. With AttackerStep 1: left 0–1 show the
                // attacker, left 2–3 the player; right 0 shows the attacker, right 1–3 the player.
                for (int i = gamePlayedInfo.AttackerStep; i < 4; ++i)
                {
                    if (i > gamePlayedInfo.AttackerStep)
                    {
                        debriefItem.AreasLeft[i].color = GameTools.PlayerColor;
                    }
                    else
                    {
                        debriefItem.AreasLeft[i].color = gameColor;
                    }
                    debriefItem.AreasRight[i].color = GameTools.PlayerColor;
                }

                // Grades S down to D map to medal sprites 1 to 5; X sets no sprite.
                if (defenderScore == EDefenderScore.S)
                    debriefItem.Medal.spriteName = "Scoring_Medal_1";
                else if (defenderScore == EDefenderScore.A)
                    debriefItem.Medal.spriteName = "Scoring_Medal_2";
                else if (defenderScore == EDefenderScore.B)
                    debriefItem.Medal.spriteName = "Scoring_Medal_3";
                else if (defenderScore == EDefenderScore.C)
                    debriefItem.Medal.spriteName = "Scoring_Medal_4";
                else if (defenderScore == EDefenderScore.D)
                    debriefItem.Medal.spriteName = "Scoring_Medal_5";

                // Sizes the medal to the inner rectangle of the chosen atlas sprite.
                debriefItem.Medal.width = (int)debriefItem.Medal.GetAtlasSprite().inner.width;
                debriefItem.Medal.height = (int)debriefItem.Medal.GetAtlasSprite().inner.height;

                // Local x position of the RIP marker for each attacker step, so AttackerStep must
                // be 0 to 3 here.
                int[] stepXPos = new int[] { 495, 600, 717, 835 };
                debriefItem.RIP.SetActive(true);
                GenericTool.SetXLocal(debriefItem.RIP.transform, stepXPos[gamePlayedInfo.AttackerStep]);
            }
            else
            {
                debriefItem.Flag.color = gameColor;
                debriefItem.Defeat.GetComponent<UISprite>().color = gameColor;
                debriefItem.Victory.SetActive(false);
            }

            debriefItem.Description = gamePlayedInfo.GameDescriptions;
            debriefItem.ColorIndex = gamePlayedInfo.ColorId;

            debriefItem.LabelMedals.text = dGain.MedalCount.ToString();
            debriefItem.LabelXP.text = dGain.XPCount.ToString();

            debriefItem.LabelXP.height = 30;
            debriefItem.LabelMedals.height = 30;

            // The replay button gets the same localisation key and first parameter as the date
            // label.
            buttonReplayScript.DateStr = dateLocName;

            if (dateLabelParam.Parameters.Count > 0)
            {
                buttonReplayScript.DateParameter = dateLabelParam.Parameters[0];
            }

            buttonReplayScript.AttackerStep = gamePlayedInfo.AttackerStep;

            itemCount++;

            // Achievement checks run for every displayed game, but only when this call received
            // server entries. The daily quest check runs only for games from this response.
            if(usersListData != null && usersListData.Count > 0)
            {
                CheckSucces(debriefItem);
                if (NewInfos.Contains(gamePlayedInfo))
                {
                    CheckDailyQuest(debriefItem);
                }
            }

            m_debrief = debriefItem;
            m_gameInfos = gamePlayedInfo;
        }

        return destructions;
    }

    /// <summary>
    /// Reports the end of a defense for the last built debrief entry. Returns without reporting
    /// when the attacked map index falls outside the level's areas or a needed object is null.
    /// </summary>
    public void CheckAnalytics()
    {
        if(MacroLevelCommon.Instance != null && m_debrief != null && m_debrief.Description != null)
        {
            int idArea = m_debrief.Description["map_attacked"].AsInt;
            if (idArea >= MacroLevelCommon.Instance.Areas.Count || idArea < 0) return;
            AreaBehavior area = MacroLevelCommon.Instance.Areas[idArea];
            Analytics.Instance.DefenseEnd(area.AreaId, area.SubId, m_gameInfos.ColorId, m_gameInfos.DefenderVictory, m_gameInfos.ScoreDefender, 0, 0, 0, -1);
        }
    }

    /// <summary>
    /// Finds the new-games badge, or creates it under DebriefPastilleRoot with an identity local
    /// transform; when neither the badge nor the root exists, nothing is shown.
    /// </summary>
    void CreatePastille(JSONArray usersListData)
    {
        //instanciate pastille option if not exist
        GameObject newItemPastille = GameObject.Find("newDebriefPastille");
        if (newItemPastille == null)
        {
            GameObject newItemPastilleRoot = GameObject.Find("DebriefPastilleRoot");
            if (newItemPastilleRoot != null)
            {
                newItemPastille = UnityEngine.Object.Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
                newItemPastille.transform.parent = newItemPastilleRoot.transform;
                newItemPastille.transform.localPosition = Vector3.zero;
                newItemPastille.transform.localScale = Vector3.one;
                newItemPastille.transform.localRotation = Quaternion.Euler(Vector3.zero);
                newItemPastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
                newItemPastille.GetComponent<NewPastilleBehavior>().setNewIcon();
            }
        }

        

        // The badge is shown only when there are server entries and the player's first tooltip
        // flag exists and is false.
        bool boutonNew = GameTools.Player != null && GameTools.Player.ToolTipsNeeded != null && GameTools.Player.ToolTipsNeeded.Count > 0 && GameTools.Player.ToolTipsNeeded[0] == false;

        if (newItemPastille != null)
        {
            newItemPastille.SetActive((usersListData.Count > 0 && boutonNew));
        }  
    }

    /// <summary>
    /// Builds the action history from the description's history text.
    /// </summary>
    GameHistory GetHistoryFromDescription(JSONNode description)
    {
        return GameHistory.CreateFromText((string)description["history"]);
    }

    /// <summary>
    /// Sets AD015 when the attacked map held at least one trap and the history records no destroyed
    /// land items. The destroyed count sums the Value of all DestroyLandItem actions.
    /// </summary>
    void CheckSucces(DebriefItem debriefItem)
    {
        GameHistory history = GetHistoryFromDescription(debriefItem.Description);
        string strMap = debriefItem.Description["maps"].ToString();
        MapDescription mapDescriptionReceived = new MapDescription(strMap);
        string gmHistory = (string)debriefItem.Description["history"];
        int mapReceived = debriefItem.Description["map_attacked"].AsInt;
        int nbTrap = mapDescriptionReceived.GetCountItemsCategory(SalesGroups.TRAPS, mapReceived);
        int nbTrapDestroyed = 0;

        foreach (GameAction action in history.Actions)
        {
            if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
            {
                nbTrapDestroyed += action.Value;
            }
        }

        if (nbTrapDestroyed == 0 && nbTrap > 0)
        {
            SuccesManager.Instance.SetVarData("AD015", 1);
        }
    }

    void CheckDailyQuest(DebriefItem debriefItem)
    {
    }

    /// <summary>
    /// A loss always pays 1 medal and 50 XP; a win pays by grade and area count.
    /// </summary>
    DefenderGain GetDefenderGain(bool defenderWin, EDefenderScore score, int nbAreas)
    {
        if (defenderWin)
        {
            return GetGainWin(score, nbAreas);
        }
        else
        {
            return GetGainLose();
        }
    }

    DefenderGain GetGainLose()
    {
        DefenderGain gain = new DefenderGain();
        gain.MedalCount = 1;
        gain.XPCount = 50;
        return gain;
    }

    /// <summary>
    /// Each higher grade and each extra area raise the reward. A win graded D over one area pays 2
    /// medals and 60 XP, while S over four areas pays 30 medals and 2500 XP. nbAreas 0 pays like 1,
    /// and values outside 0 to 4 return zero gains.
    /// </summary>
    DefenderGain GetGainWin(EDefenderScore score, int nbAreas)
    {
        DefenderGain gain = new DefenderGain();
        if (nbAreas == 0 || nbAreas == 1)
        {
            if (score == EDefenderScore.S)
            {
                gain.XPCount = 400;
                gain.MedalCount = 10;
            }
            else if (score == EDefenderScore.A)
            {
                gain.XPCount = 250;
                gain.MedalCount = 5;
            }
            else if (score == EDefenderScore.B)
            {
                gain.XPCount = 175;
                gain.MedalCount = 4;
            }
            else if (score == EDefenderScore.C)
            {
                gain.XPCount = 100;
                gain.MedalCount = 3;
            }
            else if (score == EDefenderScore.D)
            {
                gain.XPCount = 60;
                gain.MedalCount = 2;
            }
        }
        else if (nbAreas == 2)
        {
            if (score == EDefenderScore.S)
            {
                gain.XPCount = 750;
                gain.MedalCount = 15;
            }
            else if (score == EDefenderScore.A)
            {
                gain.XPCount = 400;
                gain.MedalCount = 10;
            }
            else if (score == EDefenderScore.B)
            {
                gain.XPCount = 250;
                gain.MedalCount = 5;
            }
            else if (score == EDefenderScore.C)
            {
                gain.XPCount = 175;
                gain.MedalCount = 4;
            }
            else if (score == EDefenderScore.D)
            {
                gain.XPCount = 100;
                gain.MedalCount = 3;
            }
        }
        else if (nbAreas == 3)
        {
            if (score == EDefenderScore.S)
            {
                gain.XPCount = 1200;
                gain.MedalCount = 20;
            }
            else if (score == EDefenderScore.A)
            {
                gain.XPCount = 750;
                gain.MedalCount = 15;
            }
            else if (score == EDefenderScore.B)
            {
                gain.XPCount = 400;
                gain.MedalCount = 10;
            }
            else if (score == EDefenderScore.C)
            {
                gain.XPCount = 250;
                gain.MedalCount = 5;
            }
            else if (score == EDefenderScore.D)
            {
                gain.XPCount = 175;
                gain.MedalCount = 4;
            }
        }
        else if (nbAreas == 4)
        {
            if (score == EDefenderScore.S)
            {
                gain.XPCount = 2500;
                gain.MedalCount = 30;
            }
            else if (score == EDefenderScore.A)
            {
                gain.XPCount = 1200;
                gain.MedalCount = 20;
            }
            else if (score == EDefenderScore.B)
            {
                gain.XPCount = 750;
                gain.MedalCount = 15;
            }
            else if (score == EDefenderScore.C)
            {
                gain.XPCount = 400;
                gain.MedalCount = 10;
            }
            else if (score == EDefenderScore.D)
            {
                gain.XPCount = 250;
                gain.MedalCount = 5;
            }
        }

        return gain;
    }


}
