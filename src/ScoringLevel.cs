/*
 * Runs the results screen shown after an attack: it grades the battle, stores the result and Elo
 * change on the server, plays the walk, stamp and chest animations, and then offers the quit,
 * continue or retry paths. The static SetRank turns the static battle counters into
 * MapScoringData, and Awake reads that data once setSteps has filled s_steps. From there,
 * StartUpdate lets Update animate the progress walk and then hands off to EndWayCapture. OpenChest
 * spends a key and works out gold and XP, and OpenChestAnimation lets UpdateRewardDrop count them
 * up on screen. Static fields carry the area count, retry index and reward totals from one scene
 * load to the next.
 */
using System.Collections;
using System.Collections.Generic;
using Ionic.Zip;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Handle the display of the scoringLevel menu
/// Call this scrip when scoringlevel menu open
/// </summary>
public class ScoringLevel : MonoBehaviour
{
	/// <summary>
	/// Reference counts that the percentage steps in s_steps are scaled by: a threshold is step ×
	/// reference / 100. So if a medal step were 50, it would need 50 × 34 / 100 = 17 medals.
	/// TimeReference is in the same units as AssaultDuration.
	/// </summary>
	public static int MedalReference = 34;
	public static int ComboReference = 15;
    public static int TimeReference = 120;

    /// <summary>
    /// The grades are ordered D = 0 up to S = 4, so adding 1 to a value moves it up one grade;
    /// GetDefenderScore relies on this.
    /// </summary>
    public enum DefenderScore
    {
        D,
        C,
        B,
        A,
        S,
    }

    // Cheat
    public bool DEBUGMode = false;
    public List<int> DEBUGZoneCount;

    //Scene loader
    public SceneManager SceneLoader;
    //UI(LABEL) for local stats
	public static ScoringMicroData MapScoringData;
	/// <summary>
	/// Battle counters that SetRank reads. They are static so they survive the scene load into this
	/// screen. ClearLocalScoringData zeroes the medal, soldier and combo counters, but not
	/// AssaultDuration.
	/// </summary>
	public static int LocalMedalCount = 0;
    public static int LocalTotalSoldier = 0;
    public static int LocalCurrentSolidier = 0;
	public static int LocalComboCount = 0;
	public static int AssaultDuration = 0;
    /// <summary>
    /// Result of the attack being scored. CloseLevelAsked passes it on to the creation scene and
    /// then sets it back to true.
    /// </summary>
    public static bool Win = true;
	public static bool IsRevenge = false;
	
	//ETape
    public static int MaxAreaCount = 0;
    /// <summary>
    /// CurrentAreaCount goes up by one each time this screen opens and down by one on each retry,
    /// so a retried area is counted once. The Continue button appears only while it is below
    /// MaxAreaCount; for example, with 3 areas it shows after the second area but not after the
    /// third.
    /// </summary>
    public static int CurrentAreaCount = 0;
    public static int CurentRetryCount = 1;
    /// <summary>
    /// Reward totals for this screen. Awake zeroes the XP and medal values, OpenChest sets them,
    /// and AddBonusReward and AdFinished add to them.
    /// </summary>
    public static int XPToAdd = 0;
    public static int MedalToAdd = 0;
	public static int PrismToAdd = 0;
    /// <summary>
    /// Raised by XPReceived and GoldReceived only when the matching server call succeeds;
    /// StoreDescription also adds to PrismAlreadyAdded.
    /// </summary>
    public static int XPAlreadyAdded = 0;
    public static int MedalAlreadyAdded = 0;
	public static int PrismAlreadyAdded = 0;
    /// <summary>
    /// Shop article ids for the pending retry purchase: either the single retry article or the
    /// mercenary items taken from Recommendation.
    /// </summary>
    public static List<int> RetryArticleToBuy = null;

    /// <summary>
    /// Grade thresholds used by every static rank function. The field starts null, so setSteps must
    /// run before any of them is called.
    /// </summary>
    private static ScoringSteps s_steps = null;

    // Public Game Objects
	public UILabel RetryLabel;
	public GameObject Soldier;
	public GameObject BoostXP;
	public GameObject SoldierDef;

    public Transform DetailIcons;
    public GameObject ProgressArea;
    public UIGrid AreaGrid;
    public GameObject OpenChestButton;
	public GameObject MedalsContainer;
	public GameObject DefeatSprite;
	public GameObject BoostGold;
	public GameObject RetryButton;
	public GameObject FacebookButton;
	public GameObject Chest;
    public GameObject QuitButton;
    public GameObject ContinueButton;
	public GameObject RetryMercsButton;
	public GameObject VideoAdButtonParent;
	public UIButton VideoAdButton;
    public GameObject ScoringDatas;
    public ScoringRecommendation Recommendation;
    public List<GameObject> Stamps;
	private int terrainCount = 0;
	private int pillagingPiecesWon = 0;
	[HideInInspector]
	public GameObject KeysParent;

    public GameObject WinSprite;
	public UILabel LabelKeysCount;
	/// <summary>
	/// Set once the stamps are done; after the walk finishes, Update calls UpdateRewardDrop only
	/// while this is true.
	/// </summary>
	private bool RewardDropEnable;
	/// <summary>
	/// Gate for Update. StartUpdate turns it on after the intro animation, and UpdateRewardDrop
	/// turns it off once the reward count ends.
	/// </summary>
	private bool m_canUpdate;
	public float m_currentFillAmount = 0.0f;
	private float m_currentMedalCount = 0.0f;
	private float m_currentXPCount = 0.0f;
	public float WalkSpeed = 2.0f;
	private bool m_ejected = false;

	/// <summary>
	/// Where the walk stops, from 0 to 4: 4 on a win, or the battle progression on a loss.
	/// m_currentFillAmount moves toward it in UpdateWay.
	/// </summary>
	private float m_globalFillAmount = 0.0f;
	private GameStoreDatas m_lastStoreData = null;

	private float m_medals = 0.0f;
	private int m_mercsPrice;
	private int m_moneyToAdd = 0;
	private int m_offsetEloAttacker;
	private int m_offsetEloDefender;
	private MercenariesManager.MercenaryInfos m_recommandedMercenary;
	private int m_retryPrice = 0;
	/// <summary>
	/// Makes sure AdFinished gives its reward once per OnVideoAd, even if the finish callback fires
	/// more than once.
	/// </summary>
	private bool m_rewardWon = false;
	/// <summary>
	/// Set when the player taps during the walk; the later coroutines then skip their waits and the
	/// medal count jumps to its final value.
	/// </summary>
	private bool m_skipAnimation = false;
	private float m_xp = 0.0f;
	private int m_xpToAdd = 0;
	/// <summary>
	/// Set by OpenChestAnimation so UpdateRewardDrop starts counting gold and XP only after the
	/// chest has opened.
	/// </summary>
	private bool m_updateXpAndGold = false;
	/// <summary>
	/// False when there is no player, when the player attacked their own ID, or in boss Challenge
	/// or Test mode. When false, no rewards, Elo or stored game are produced.
	/// </summary>
	private bool m_earnRewards = true;
	private bool m_videoViewed = false;
	private bool m_chestOpened = false;
    /// <summary>
    /// Rarity of the last card dropped by the server, minus one. -1 means no card to show.
    /// </summary>
    private int m_cardRarity = -1;
    /// <summary>
    /// Reward multiplier from ComputeFinalRank, 1 for D up to 5 for S. It stays 0 on a defeat, and
    /// GetMoney and GetXp take it as their grade input.
    /// </summary>
    private int NoteAsInt;
    private GameObject m_openShopButton;
    private ShopValidationKey m_shopValidation;

    /// <summary>
    /// Called before a multi-area attack: it resets the area counter and puts the retry price index
    /// back to its first article.
    /// </summary>
    public static void SetMaxAreaCount(int AreaCount)
    {
        ScoringLevel.MaxAreaCount = AreaCount;
        ScoringLevel.CurrentAreaCount = 0;
        CurentRetryCount = GlobalsVariables.RetryArtcleStartIndex;
    }

    /// <summary>
    /// Hides the keys, recommendation and scoring root at scale zero, because the intro tween in
    /// StartUpdate reveals the scoring root later.
    /// </summary>
    public void Awake()
    {
        KeysParent.SetActive(false);
        Recommendation.transform.localScale = Vector3.zero;
        NetworkWrapper.Instance.ConnectionTroublesPopupEnabled = true;
		
        GameObject.Find("scoring").transform.localScale = Vector3.zero;
        
        //Score calculation
        if (GameTools.Player == null)
        {
            // With no player there are no battle stats, so a placeholder score of 100 lets
            // SetTotalRank still produce a grade.
            MapScoringData = new ScoringMicroData();
            MapScoringData.TotalPoints = 100;
        }
        else
        {
            LabelKeysCount.text = GameTools.Player.Keys.ToString();
        }

        FinaliseAwake();
        // Get Xp & Gold
        XPToAdd = 0;
        MedalToAdd = 0;
        m_xpToAdd = 0;
        m_medals = 0.0f;
        m_xp = 0.0f;
        m_medals = 0.0f;
    }

    /// <summary>
    /// Order matters here: setSteps has to run before SetTotalRank and StoreDescription, because
    /// both grade through s_steps. CurrentAreaCount is raised before CheckSuccesValidation uses it
    /// as a one-based index.
    /// </summary>
    public void FinaliseAwake()
    {
        VideoAdButton.gameObject.SetActive(false);
        ScoringDatas.GetComponent<ScoringDatas>().BuildReference();
        CurrentAreaCount++;
        MenusManager.Instance.IsUsed = true;
        m_earnRewards = GameTools.Player != null && GameTools.Player.ID != LevelAttack.PlayerToAttack.ID;

        if ( ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge ||
            ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Test )
        {
            m_earnRewards = false;
        }

        setSteps(ScoringDatas.GetComponent<ScoringDatas>().Steps);

        SetTotalRank();

        DefeatSprite.SetActive(false);
        WinSprite.SetActive(ScoringLevel.Win);

        if (ScoringLevel.Win == false)
            GlobalsVariables.DefeatCountConsecutif = (GlobalsVariables.DefeatCountConsecutif + 1) % 5;

        for (int i = 0; i < 4; i++)
            Stamps[i].SetActive(false);

        StoreDescription();
        ActiveOpenChest(false);
        EnableQuitButton(false);

        if (!GameTools.IsVSMe())
        {
            CheckSuccesValidation();
        }

        // Starts the intro; Update does nothing until this coroutine sets m_canUpdate.
        StartCoroutine(StartUpdate());

        if (ShopInfo.Instance != null)
        {
            // Price of the next retry, looked up by CurentRetryCount. It stays 0 when ShopInfo is
            // absent, which keeps the Retry button hidden.
            m_retryPrice = ShopInfo.Instance.GetRetryArticlePriceByIndex(CurentRetryCount);
        }

        AdManager.Instance.PrepareAd(OnAdAvailable);
    }

    /// <summary>
    /// Callback from PrepareAd. If the ad button has already been destroyed with the scene, the
    /// request is cancelled instead of wiring events to dead objects.
    /// </summary>
    private void OnAdAvailable()
    {
        if (VideoAdButtonParent == null)
        {
            AdManager.Instance.CancelPrepareAd();
            return;
        }

        AdManager.Instance.InitEvents(onAdStartedEvent, EndAd, AdFinished);
        VideoAdButton.isEnabled = true;
    }

    private void EndAd()
    {
        VideoAdButton.gameObject.SetActive(false);
        if (AdManager.Instance != null)
        {
            AdManager.Instance.SwitchCurrentAdProvider();
        }
    }

    /// <summary>
    /// Rewards a finished video with +10 gold, both on screen (m_medals) and in the static
    /// MedalToAdd. The boost badge appears after 1 second.
    /// </summary>
    private void AdFinished(string partner)
    {
        if (m_rewardWon)
            return;

        m_rewardWon = true;
        string boostText = "+10";

        // A negative count is raised to 0 first, so the +10 never lands on a negative base.
        if (m_medals < 0.0f)
            m_medals = 0.0f;

        StartCoroutine(SetGoldBoost(boostText, 1.0f));

        MedalToAdd += 10;
        m_medals = (int)(m_medals + 10);

        Debug.LogError(MedalToAdd);

        SetInfoToUI(m_medals);

        EndAd();
    }

    private void onAdStartedEvent()
    {
        VideoAdButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Suggests a mercenary against the unit that killed the most soldiers. It only returns one if
    /// the player has unlocked at least one mercenary and does not already own this one. The result
    /// is cached, and the lookup also fills m_mercsPrice, which RetryWithMercs needs.
    /// </summary>
    private MercenariesManager.MercenaryInfos RecommendedMercenary()
    {
        if (GameTools.IsVSMe())
        {
            return null;
        }

        if (m_recommandedMercenary != null)
            return m_recommandedMercenary;

        bool playerMercenaryUnlocked = CollectionManager.MercenaryUnlockedCount() >= 1;
        int deadliestUnitID = GetDeadliestUnit();

        MercenariesManager.MercenaryInfos recommanded = MercenariesManager.Instance.GetMercenaryAgainst(deadliestUnitID);
        bool hasMercenary = false;
        if (recommanded != null)
        {
            m_mercsPrice = CollectionManager.GetItemPrice(recommanded.Index);
            hasMercenary = CollectionManager.HasItem(recommanded.Index);
        }

        bool recommandedMercenaryIsBetterThanChoosen = true;

        if (recommandedMercenaryIsBetterThanChoosen && playerMercenaryUnlocked && !hasMercenary)
        {
            m_recommandedMercenary = recommanded;
            return recommanded;
        }

        return null;
    }
    #region SCORING
    /// <summary>
    /// Returns -1 when there is no current game history.
    /// </summary>
    private int GetDeadliestUnit()
    {
        var gameHistory = GameHistoriesManager.Instance.GetCurentHistory();
        if (gameHistory == null)
            return -1;

        int deadliestUnitID = gameHistory.GetDeadliestUnitID();

        return deadliestUnitID;
    }
    #endregion

    /// <summary>
    /// Feeds achievement variables and daily quests from the finished battle; boss modes are
    /// skipped.
    /// </summary>
    private void CheckSuccesValidation()
    {
        if (ClassicGameplay.BossModeActive != ClassicGameplay.BossModeState.None)
        {
            return;
        }

        MapDescription mapDescription = new MapDescription(LevelAttack.PlayerToAttack.LevelDescription);
        GameHistory history = GameHistoriesManager.Instance.GetCurentHistory();

        // Every land-item destruction adds its Value to the same achievement variable, so several
        // destructions add up.
        for (int i = 0; i < history.Actions.Count; ++i)
        {
            GameAction action = history.Actions[i];

            if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
            {
                SuccesManager.Instance.AddVarData("AA019", action.Value, false);
            }
        }

        if (!Win && LevelAttack.CurrentMapWeight == 0)
        {
            SuccesManager.Instance.SetVarData("AA021", 1, false);
        }

        if (Win)
        {
            // Track the number of maps beaten
            SuccesManager.Instance.SetVarData("AA016", ScoringLevel.CurrentAreaCount, false);

            // Track the difficulty of maps beaten
            AreaDescription area = mapDescription.GetArea(LevelAttack.AttackedMapIDs[ScoringLevel.CurrentAreaCount - 1]);
            // The area was looked up with CurrentAreaCount - 1; FinaliseAwake has already raised
            // the count, so the first area uses index 0.
            if (area != null)
            {
                int diffCategory = area.Difficulty;
                SuccesManager.Instance.SetVarData("AA018", diffCategory, false);

                // The difficulty checks add up: difficulty 4 pushes both quests, while difficulty
                // 3 pushes only the first.
                if (diffCategory >= 3)
                {
                    DailyQuestSingleton.Instance.PushDailyQuest("M2011", 1);
                }

                if (diffCategory >= 4)
                {
                    DailyQuestSingleton.Instance.PushDailyQuest("M3009", 1);
                }
            }

            // The map weight checks also add up: a weight of 160 pushes the 140 and 150 quests but
            // not the 165 one.
            if (LevelAttack.CurrentMapWeight >= 140)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2023", 1);
            }

            if (LevelAttack.CurrentMapWeight >= 150)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2013", 1);
            }

            if (LevelAttack.CurrentMapWeight >= 165)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M3008", 1);
            }
        }

        if (Win && IsRevenge)
        {
            SuccesManager.Instance.AddVarData("AA022", 1, false);
        }
    }

    /// <summary>
    /// Builds the JSON record of this attack: player data, grade, defender score, map, history,
    /// destructions and stats. It also works out the Elo change for both sides. On a win the record
    /// is sent to the server at once; on a loss it is kept in m_lastStoreData so that
    /// CloseLevelAsked sends it.
    /// </summary>
    private void StoreDescription()
    {
        if (GameTools.Player == null || !m_earnRewards)
        {
            // Do not bother storing the game if the current player is yourself
            return;
        }

        // Store the game in case the player disconnect.
        string results = GetAllResults();

        JSONClass informations = new JSONClass();
        informations.Name = "informations";
        informations.Add("name", new JSONData(GameTools.Player.Name));
        informations.Add("id", new JSONData(GameTools.Player.ID));
        informations.Add("color", new JSONData(GameTools.Player.ColorID));
        informations.Add("win", new JSONData(ScoringLevel.Win));
        informations.Add("results", new JSONData(results));
        informations.Add("SoldierSkin", new JSONData(GameTools.Player.SoldierSkinName));

        if (!DEBUGMode)
        {
            string levelDescription = LevelAttack.PlayerToAttack.LevelDescription;
            string defenderScore = string.Empty;

            int attackStep;
            // Gives "X" when the attacker won; otherwise it gives the defender's grade and the
            // capture step reached (0 to 3).
            string defendingScore = GetDefenderScore(out attackStep);

            informations.Add("defender_score", new JSONData(defendingScore));
            informations.Add("attacker_step", new JSONData(attackStep));
            informations.Add("attacker_elo", new JSONData(GameTools.Player.Elo));
            // The level description is parsed so it is stored as a JSON object, not as a quoted
            // string.
            informations.Add("maps", JSONNode.Parse(LevelAttack.PlayerToAttack.LevelDescription));
            informations.Add("map_attacked", new JSONData(LevelAttack.CurrentMapToAttackSelected));
            string gameHistory = GameHistoriesManager.Instance.GameHistories[0].SaveToText();
            informations.Add("history", new JSONData(gameHistory));

            // Destruction data is only gathered on a win; a loss sends the literal placeholder.
            string destructions = "No_Destruction";
            if (ScoringLevel.Win)
            {
                destructions = GetDestructions(LevelAttack.CurrentMapToAttackSelected);
            }

            // Maps the attacker's grade string to the enum for the Elo calculation. "-" (no
            // scoring data) matches no branch and stays B.
            ScoringLevel.DefenderScore score = ScoringLevel.DefenderScore.B;
            if (results == "D")
                score = ScoringLevel.DefenderScore.D;
            else if (results == "C")
                score = ScoringLevel.DefenderScore.C;
            else if (results == "B")
                score = ScoringLevel.DefenderScore.B;
            else if (results == "A")
                score = ScoringLevel.DefenderScore.A;
            else if (results == "S")
                score = ScoringLevel.DefenderScore.S;

            // GetEloWinnerA takes the winner's rating first. On a win the attacker's offset comes
            // back first; on a loss the roles and the out parameters are swapped, so
            // m_offsetEloAttacker still belongs to the attacker.
            if (ScoringLevel.Win)
            {
                Matchmaking.GetEloWinnerA(score, GameTools.Player.Elo, LevelAttack.PlayerToAttack.Elo, out m_offsetEloAttacker, out m_offsetEloDefender);
                Analytics.Instance.TakeBase(CurrentAreaCount, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex);
            }
            else
            {
                Matchmaking.GetEloWinnerA(score, LevelAttack.PlayerToAttack.Elo, GameTools.Player.Elo, out m_offsetEloDefender, out m_offsetEloAttacker);
                Analytics.Instance.AttackLossDetails(m_earnRewards, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, (int)GameHistoriesManager.Instance.GetCurentHistory().GetProgression(), "Soldier", "Death");
            }

            int nextElo = GameTools.Player.Elo + m_offsetEloAttacker;
            // Achievement value from the new Elo: nextElo - 500 clamped to 0–100, then 101 from
            // 800 and 102 from 2000. For example 560 gives 60, 700 gives 100, and 850 gives 101.
            int highestEloTrackingSucces = Mathf.Clamp((nextElo - 500), 0, 100);
            if (nextElo >= 800)
                highestEloTrackingSucces = 101;
            if (nextElo >= 2000)
                highestEloTrackingSucces = 102;

            // Reports a tier change only when the old and new Elo fall in different
            // GetRankingCategory bands, for example 1190 to 1210 (Silver to Gold).
            if (GetRankingCategory(GameTools.Player.Elo) != GetRankingCategory(nextElo))
            {
                int eloChange = 1;
                if (GameTools.Player.Elo > nextElo) // Inverted comparaison because higher Elo means weaker.
                {
                    eloChange = -1;
                }

                Analytics.Instance.PvpRankingCategoryChange(eloChange, GetRankingCategory(GameTools.Player.Elo), GetRankingCategory(nextElo));
            }

            SuccesManager.Instance.SetVarData("AP006", highestEloTrackingSucces);

            JSONNode deadliestUnit = GameHistoriesManager.Instance.GetCurentHistory().GetDangerousUnits();

            JSONClass stats = new JSONClass();
            stats.Name = "stats";
            stats.Add("dangerous_units", deadliestUnit);
            if (MercenariesManager.MercenarySelected != -1)
            {
                stats.Add("mercenary", new JSONData(MercenariesManager.MercenarySelected));
            }

            stats.Add("soldiers_kill", new JSONData(ClassicGameplay.Instance.SoldiersLost));
            stats.Add("mercenary_lost", new JSONData(ClassicGameplay.Instance.MercenaryLost));
            stats.Add("defense_units_destroyed", new JSONData(ClassicGameplay.Instance.DefenseUnitDestroyed));
            stats.Add("fire_shot", new JSONData(ClassicGameplay.Instance.FireShot));
            stats.Add("soldiers_crushed_by_tank", new JSONData(ClassicGameplay.Instance.SoldiersLostByTank));
            

            // Kept in a field so a loss can still be stored on exit, and so the currency shop
            // opened by RetryCoroutine receives it.
            m_lastStoreData = new GameStoreDatas(ScoringLevel.Win, GameTools.Player.ID, LevelAttack.PlayerToAttack.ID, informations, destructions, m_offsetEloAttacker, m_offsetEloDefender, stats);
            if (m_lastStoreData != null && ScoringLevel.Win == true)
            {
                NetworkWrapper.Instance.StoreGame(m_lastStoreData, StoreGameHandler);

                // During the matching color-war bonus, an S grade adds 3 prisms to both prism
                // counters.
                if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictorySGivePrisms && GetAllResults() == "S")
                {
                    ScoringLevel.PrismAlreadyAdded += 3;
                    ScoringLevel.PrismToAdd += 3;
                }
            }
        }
    }

    /// <summary>
    /// Adds boost and color-war bonuses to the static totals, using the base m_xp and m_medals from
    /// OpenChest. An active XP or gold boost adds the base amount a second time, VictoryXP adds 10%
    /// of XP, and VictoryGold adds 10 gold.
    /// </summary>
    private void AddBonusReward()
    {
        if (GameTools.Player != null && GameTools.Player.BoostXPRemainingTime > 0)
        {
            XPToAdd += (int)m_xp;
        }

        if (GameTools.Player != null && GameTools.Player.BoostGoldRemainingTime > 0)
        {
            MedalToAdd += (int)m_medals;
        }

        if (ColorWarState.CurrentBonus != null)
        {
            if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryXP)
            {
                XPToAdd += (int)(m_xp * 0.1f);
            }

            if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryGold)
            {
                MedalToAdd += 10;
            }
        }
    }

    /// <summary>
    /// Elo bands, checked from the top: 2000 and up is Platine, 1200 is Gold, 800 is Silver, and
    /// anything lower is Bronze. For example 1500 gives Gold.
    /// </summary>
    private string GetRankingCategory(int elo)
    {
        if (elo >= 2000)
        {
            return "Platine";
        }
        else if (elo >= 1200)
        {
            return "Gold";
        }
        else if (elo >= 800)
        {
            return "Silver";
        }

        return "Bronze";
    }

    private void StoreGameHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Success)
        {

        }
    }

    /// <summary>
    /// Builds a space-separated string: the area id, then for each history the count of kept
    /// actions and their Value2 values. Every DestroyItem is kept, but a DestroyLandItem is kept
    /// only once per Value2. For example, area 3 with DestroyItem 7 and DestroyLandItem 12 twice
    /// gives "3 2 7 12 ", with a trailing space.
    /// </summary>
    private string GetDestructions(int areaID)
    {
        MapDescription mapDescription = new MapDescription(LevelAttack.PlayerToAttack.LevelDescription);
        string destruction = string.Empty;
        destruction = destruction + areaID + " ";

        if (GameHistoriesManager.Instance.GameHistories.Count > 1)
        {
            Logger.LogError("GameHistoriesManager.Instance.GameHistories.Count > 1");
        }

        foreach (var gameHistory in GameHistoriesManager.Instance.GameHistories)
        {
            List<GameAction> actions = new List<GameAction>();

            foreach (var action in gameHistory.Actions)
            {
                if (action.ActionType == GameAction.GameActionType.DestroyItem)
                {
                    actions.Add(action);
                }
                else if (action.ActionType == GameAction.GameActionType.DestroyLandItem)
                {
                    // Only earlier land items are checked for a repeat; a DestroyItem with the
                    // same Value2 does not block a land item.
                    bool isNew = true;
                    foreach (var keptAction in actions)
                    {
                        if (keptAction.ActionType == GameAction.GameActionType.DestroyLandItem)
                        {
                            if (keptAction.Value2 == action.Value2)
                            {
                                isNew = false;
                                break;
                            }
                        }
                    }

                    if (isNew)
                    {
                        actions.Add(action);
                    }
                }
            }

            destruction = destruction + actions.Count + " ";

            foreach (var action in actions)
            {
                destruction = destruction + action.Value2 + " ";
            }
        }

        return destruction;
    }
    
    /// <summary>
    /// Intro sequence: it waits 1 s, waits until TexturesModifier is done, lowers the music, and
    /// starts the soldier and scoring tweens. After 3 more seconds it sets m_canUpdate so Update
    /// can start the walk.
    /// </summary>
    private IEnumerator StartUpdate()
    {
        yield return new WaitForSeconds(1.0f);

        while (!TexturesModifier.IsDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        AudioController.SetCategoryVolume("musics", 0, 0.1f);
        SpriteAnimable animator = this.Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
        animator.PlayAnimation("Start"); //anim start
        GameObject.Find("scoring").GetComponent<UIPlayTween>().Play(true);

        AudioController.Play("Gui_Macro_Scoring_Anim_Gen_Start");
        if (Win)
        {
            AudioController.Play("Gui_Macro_Scoring_Window_Win");
        }
        else
        {
            AudioController.Play("Gui_Macro_Scoring_Window_Loose");
        }

        yield return new WaitForSeconds(2.4f);//transition animation

        AudioController.Play("Gui_Macro_Scoring_Anim_Gen_Walk_Lp");

        yield return new WaitForSeconds(0.6f);

        if (SuccesManager.Instance != null)
            SuccesManager.Instance.PauseSuccesOnly = false;

        m_canUpdate = true;
    }

    public void DEBUGLOOSE()
    {
        CloseLevelAsked(false, false);
    }
    
    /// <summary>
    /// Grades the defender from how far the attack got. A win returns "X" with step 4. Otherwise
    /// the capture indices give step 0 to 3, which maps to A, B, C, D, and a final soldier loss to
    /// an item adds one grade. For example, step 2 with that loss gives B, and step 0 gives S.
    /// </summary>
    private string GetDefenderScore(out int step)
    {
        DefenderScore defenderValue = DefenderScore.D;
        step = 4;

        if (ScoringLevel.Win)
        {
            // The defender lost.
            return "X";
        }

        int playerHistoryIndex = 0; //Player
        GameHistory playerHistory = GameHistoriesManager.Instance.GameHistories[playerHistoryIndex];

        int firstCaptureIndex = playerHistory.GetFirstCaptureIndex();
        int firstCaptureEndIndex = playerHistory.GetFirstCaptureEndIndex();
        int secondCaptureIndex = playerHistory.GetSecondCaptureIndex();

        // Step 3 is the default, meaning the first capture, its end and a second capture are all
        // present.
        step = 3;
        // Find the number of capture the player manage to do.
        if (firstCaptureIndex == -1) // The monster didn't attacked the home
            step = 0;
        else if (firstCaptureEndIndex == -1) // The player capture the home without intervention
            step = 1;
        else if (secondCaptureIndex == -1) // The player capture the home, but the monster save it.
            step = 2;

        if (step == 0)
        {
            defenderValue = DefenderScore.A;
        }
        else if (step == 1)
        {
            defenderValue = DefenderScore.B;
        }
        else if (step == 2)
        {
            defenderValue = DefenderScore.C;
        }
        else if (step == 3)
        {
            defenderValue = DefenderScore.D;
        }

        if (KilledBySpecialUnit())
        {
            defenderValue += 1;
        }

        return defenderValue.ToString();
    }

    /// <summary>
    /// Scans the player's actions from newest to oldest. It returns true if a soldier was lost to
    /// an item before any Capture is met, which means after the last capture. It returns false at
    /// the first Capture, or when no such loss exists.
    /// </summary>
    private bool KilledBySpecialUnit()
    {
        int playerHistoryIndex = 0; //Player
        GameHistory playerHistory = GameHistoriesManager.Instance.GameHistories[playerHistoryIndex];

        for (int i = playerHistory.Actions.Count - 1; i >= 0; i--)
        {
            if (playerHistory.Actions[i].ActionType == GameAction.GameActionType.LoseSoldierFromItem)
            {
                return true;
            }
            else if (playerHistory.Actions[i].ActionType == GameAction.GameActionType.Capture)
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Resets m_rewardWon so the coming AdFinished can grant its reward once.
    /// </summary>
    public void OnVideoAd()
    {
        m_videoViewed = true;
        m_rewardWon = false;
        StartCoroutine(PlayAd());
    }

    /// <summary>
    /// When no ad is ready it hides the button and asks for a new one; otherwise it shows the ad
    /// and leaves the result to the callbacks set in OnAdAvailable.
    /// </summary>
    private IEnumerator PlayAd()
    {
        if (!AdManager.Instance.IsAdAvailable())
        {
            Logger.LogError("Ad not available");
            this.EndAd();
            AdManager.Instance.PrepareAd(OnAdAvailable);

            yield break;
        }

        Analytics.Instance.WatchAdVIdeo();
        AdManager.Instance.ShowVideoAd();
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Hides the button at once so it can't be pressed twice, and takes the price again in case
    /// CurentRetryCount changed.
    /// </summary>
    public void OnRetry()
    {
        this.RetryButton.SetActive(false);
        GenericTool.TweenBumpBounce(RetryButton, 0.15f, 1.0f, 0.9f, true);
        m_retryPrice = ShopInfo.Instance.GetRetryArticlePriceByIndex(CurentRetryCount);
        OnRetryClicked();
    }

    private void OnRetryClicked()
    {
        RetryArticleToBuy = new List<int>() { ShopInfo.Instance.GetRetryArticleByIndex(CurentRetryCount) };
        AudioController.Play("Gui_Click_Gen");
        GameHistoriesManager.Instance.CleanHistory();

        IsRevenge = false;
        // Undoes FinaliseAwake's increment, so replaying the same area is not counted as a new
        // one.
        CurrentAreaCount--;

        StartCoroutine(RetryCoroutine());
    }

    /// <summary>
    /// Retry with the recommended mercenary. The price comes from m_mercsPrice, which
    /// RecommendedMercenary filled when EndWayCapture showed the popup. Recommendation calls back
    /// BuyMercenaryValidate or DenyMercBuy.
    /// </summary>
    public void RetryWithMercs()
    {
        m_retryPrice = m_mercsPrice;
        Recommendation.BuyValidate = BuyMercenaryValidate;
        Recommendation.DenyBuy = DenyMercBuy;
        RetryArticleToBuy = Recommendation.GetMercsItemToBuy();
        Recommendation.TryBuy();
    }

    /// <summary>
    /// After the purchase is confirmed, it selects the mercenary and its texture for the next
    /// battle, then restarts the attack.
    /// </summary>
    public void BuyMercenaryValidate()
    {
        CurrentAreaCount--;
        MercenariesManager.MercenarySelected = RecommendedMercenary().Index;
        TexturesModifier.SetAddonProperty("Mercenary", RecommendedMercenary().TextureName);
        StartCoroutine(RetryCoroutineAfterBuy(true));
    }

    /// <summary>
    /// Makes the mercenary retry button clickable again and closes the confirmation so the player
    /// can choose another action.
    /// </summary>
    public void DenyMercBuy()
    {
        RetryMercsButton.GetComponent<UIButton>().enabled = true;
        RetryMercsButton.GetComponent<Collider>().enabled = true;
        GameObject shopConfirmation = GameObject.Find("ShopConfirmation");
        if (shopConfirmation != null)
        {
            shopConfirmation.SetActive(false);
        }

        if (ShopPruchaseController.Instance.OnPurchaseDeny != null)
        {
            ShopPruchaseController.Instance.OnPurchaseDeny();
        }
    }

    /// <summary>
    /// On error the connection's retry is cancelled and nothing else happens; any other status
    /// starts the retry scene load.
    /// </summary>
    private void BuyReceived(HttpServiceJSONCall.ConnectionState connectionState, JSONNode jsonNode)
    {
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
        {
            connectionState.CancelRetry = true;
            return;
        }

        StartCoroutine(RetryCoroutineAfterBuy(false));
    }

    /// <summary>
    /// Static so that any exit path can silence the wind loop and stop rain and lava, when those
    /// effects exist, before changing scene.
    /// </summary>
    public static void StopWeather()
    {
        AudioController.Stop("Amb_Wind01_Lp");
        if (Rain.Instance != null)
        {
            Rain.Instance.StopRain();
        }
        if (Volcano.Instance != null)
        {
            Volcano.Instance.StopLava();
        }
    }

    /// <summary>
    /// Runs once a retry purchase has gone through: it records the retry, deducts the price from
    /// the local currency, fades to black and loads the versus scene 1 s later.
    /// </summary>
    private IEnumerator RetryCoroutineAfterBuy(bool withMerc)
    {
        Analytics.Instance.UseRetry(CurentRetryCount, withMerc);
        SuccesManager.Instance.SetVarData("AA017", 1);
        SuccesManager.Instance.PushToDataBase(false);

        Destroy(GameObject.Find("OpenShopCurrencyPack"));
        GameTools.Player.HardCurrency -= m_retryPrice;

        CameraFade.StartAlphaFade(Color.black, false, 1, 0);
        ScoringLevel.StopWeather();
        yield return new WaitForSeconds(1.0f);
        LoadingScreen.LoadLevel("VersusScene");
    }

    /// <summary>
    /// Pauses achievement popups, then after 0.5 s either buys the retry article or, if the
    /// currency is short, opens the currency pack shop.
    /// </summary>
    private IEnumerator RetryCoroutine()
    {
        SuccesManager.Instance.PauseSuccesOnly = true;

        yield return new WaitForSeconds(0.5f);

        if (GameTools.Player.HardCurrency >= m_retryPrice)
        {
            NetworkWrapper.Instance.Buy(new List<int>() { ShopInfo.Instance.GetRetryArticleByIndex(CurentRetryCount) }, BuyReceived);
            // Moves to the next retry price as soon as the request is sent, stopping at the last
            // article; with 3 articles the index goes 0, 1, 2, 2 and so on.
            CurentRetryCount = Mathf.Clamp(ScoringLevel.CurentRetryCount + 1, 0, ShopInfo.Instance.RetryList.Count - 1);
        }
        else
        {
            GameObject OpenShopButton = GameObject.Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
            OpenShopButton.name = "OpenShopCurrencyPack";
            OpenShopButton.GetComponent<OpenShopCurencyPage>().Initialise((int)m_medals, (int)m_xp, m_lastStoreData, true);
        }
    }

    /// <summary>
    /// Adds this screen's gold and XP to the player locally and on the server, then goes on to the
    /// next area in LevelAttack.
    /// </summary>
    public void OnContinue()
    {
        AudioController.Play("Gui_Click_Gen");
        IsRevenge = false;

        ClearLocalScoringData();
        // Kept so XPReceived and GoldReceived know how much to add to the AlreadyAdded counters.
        m_xpToAdd = (int)this.m_xp;
        m_moneyToAdd = (int)this.m_medals;
        GameTools.Player.Money.AddValue((int)this.m_medals);
        NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money);
        GameTools.Player.Xp += (int)this.m_xp;
        NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp);

        GenericTool.TweenBumpBounce(ContinueButton, 0.15f, 1.0f, 0.9f, true);

        EnableButtonCollider(false);

        CloseLevelAsked(true, true);
    }

    /// <summary>
    /// On a successful reply, records the XP from OnContinue as already applied; other statuses
    /// change nothing.
    /// </summary>
    private void XPReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Success)
        {
            return;
        }

        ScoringLevel.XPAlreadyAdded += m_xpToAdd;
    }

    private void GoldReceived(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Success)
        {
            return;
        }

        ScoringLevel.MedalAlreadyAdded += m_moneyToAdd;
    }

    /// <summary>
    /// Quit path: it stops weather and leaves with the current Win value, without continuing the
    /// attack.
    /// </summary>
    public void OnScoringLevelOK()
    {
        AudioController.Play("Gui_Click_Gen");
        StopWeather();
        ClearLocalScoringData();
        GenericTool.TweenBumpBounce(QuitButton, 0.15f, 1.0f, 0.9f, true);
        this.EnableButtonCollider(false);
        this.CloseLevelAsked(ScoringLevel.Win, false);
    }

    /// <summary>
    /// Common exit: it sends a stored defeat (wins were sent in StoreDescription) and pushes the XP
    /// quest. It then hands Win to the creation scene, resets Win to true for the next battle, and
    /// fades out before loading. In DEBUGMode it reloads the scoring scene instead.
    /// </summary>
    public void CloseLevelAsked(bool win, bool continueAttaque)
    {
        SuccesManager.Instance.PushToDataBase(false);
        Destroy(GameObject.Find("OpenShopCurrencyPack"));

        if (!win && m_lastStoreData != null)
        {
            NetworkWrapper.Instance.StoreGame(m_lastStoreData, StoreGameHandler);
        }

        if (m_lastStoreData != null)
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M2014", (int)m_xp);
        }

        ClearLocalScoringData();
        ArcadeToCreationScene.Win = win;
        Win = true;

        if (DEBUGMode)
        {
            ForceVictory(true);
            return;
        }

        CameraFade.StartAlphaFade(Color.black, false, 1.5f, 0.0f);
        StartCoroutine(BackToCreation(continueAttaque));
    }

    /// <summary>
    /// After the 1.5 s fade, it either loads LevelAttack to continue, or keeps a transition screen
    /// across the load and goes to the creation map through the empty scene.
    /// </summary>
    private IEnumerator BackToCreation(bool continueAttaque)
    {
        Analytics.Instance.StartLoadingScreen(Analytics.LoadingScreenType.ScoreToCreation);
        yield return new WaitForSeconds(1.5f);

        if (!continueAttaque)
        {
            GameObject screen = GameObjectExtension.Instantiate("ArcadeToCreationMap", Vector3.zero, Quaternion.identity);
            DontDestroyOnLoad(screen);
            CameraFade.StartAlphaFade(Color.black, true, 1, 0);
            yield return new WaitForSeconds(1.1f);
        }

        MenusManager.Instance.IsUsed = false;
        SceneManager.ForcedAwake = true;

        if (continueAttaque)
        {
            LoadingScreen.LoadLevel("LevelAttack");
        }
        else
        {
            ColorTool.SetColorForCreationMap();
            EmptySceneControler.SceneToLoad = "CreationMap";
            Application.LoadLevel("Empty_Scene");
        }
    }

    /// <summary>
    /// Loads a fake player from resources, sets the rank thresholds and the result, and reloads the
    /// scoring scene.
    /// </summary>
    public void ForceVictory(bool win)
    {
        TextAsset resource = Resources.Load("FakePlayer/FakePlayerReceived") as TextAsset;
        string json = resource.text;
        GameTools.Player = new NetworkPlayer("Convention", json);

        setSteps(ScoringDatas.GetComponent<ScoringDatas>().Steps);
        int stars = win == true ? 0 : 1;
        Win = win;
        Application.LoadLevel("Scoring");
    }
    #region RANK
    /// <summary>
    /// Clears the battle counters used by SetRank, so a later scoring screen doesn't grade with
    /// stale values.
    /// </summary>
    private static void ClearLocalScoringData()
    {
        CommonLoader.ItemInfos = null;
        LocalMedalCount = 0;
        LocalTotalSoldier = 0;
        LocalCurrentSolidier = 0;
        LocalComboCount = 0;
    }
    /// <summary>
    /// Resets the walk, and on a win grades MapScoringData and shows the matching note sprite, for
    /// example "NoteA". It then sets the walk target, the clamped territory count used for XP, the
    /// pillaged gold and the starting labels. On a loss the grade stays "-" and NoteAsInt stays 0.
    /// </summary>
    public void SetTotalRank()
    {
        AreaGrid.repositionNow = true;
        this.NoteAsInt = 0;
        this.m_globalFillAmount = 0.0f;
        this.m_currentFillAmount = 0.0f;
        string totalRank = "-";
        if (Win)
        {
            totalRank = ComputeFinalRank(MapScoringData.TotalPoints, ref this.NoteAsInt);
            ProgressArea.transform.Find("AreaDetails/NoteContainer/Note" + totalRank).gameObject.SetActive(true);
        }

        this.SetColor();

        // Example: a win walks all 4 units; a loss at 40% progression stops at GetProgression's
        // value, or at 0.25 with no history.
        this.m_globalFillAmount = Win ? 4.0f : this.SetDefeatGlobalFillAmoung();

        // Clamped to 1–7 because GetXp in OpenChest takes it as an input.
        terrainCount = GameTools.Player != null ? GameTools.Player.GetTeritoryCount() : 1;
        terrainCount = Mathf.Clamp(terrainCount, 1, 7);

        int ennemyTerrainCount = LevelAttack.PlayerToAttack != null ? LevelAttack.PlayerToAttack.GetTeritoryCount() : 1;
        ennemyTerrainCount = Mathf.Clamp(ennemyTerrainCount, 1, 7);

        ScoringDatas scoreDataProxy = ScoringDatas.GetComponent<ScoringDatas>();

        pillagingPiecesWon = 0;
        if (ClassicGameplay.Instance != null)
        {
            pillagingPiecesWon = ClassicGameplay.Instance.PiecesWon;
        }
        if (ClassicGameplay.Instance)
        {
            pillagingPiecesWon = ClassicGameplay.Instance.PiecesWon;
        }

        // "0" when rewards will be counted up, "-" when this attack gives none.
        string xpCount = m_earnRewards ? "0" : "-";
        GameObject.Find("XPCount").GetComponent<UILabel>().text = xpCount;
        GameObject.Find("MedalCount").GetComponent<UILabel>().text = xpCount;
        GameObject.Find("EloCount").GetComponent<UILabel>().text = xpCount;

        SendAnalytics(totalRank);

        if (Win == true)
        {
            DrawDetail();
        }
    }

    private void SendAnalytics(string rank)
    {
        if (GameTools.Player != null)
        {
            Analytics.Instance.AttackEnd(m_earnRewards, LevelAttack.CurrentMapToAttackSelected, CommonLoader.Instance.DifficultyIndex, Win, (int)m_xp, (int)m_medals, m_offsetEloAttacker, rank, MapScoringData.TotalPoints, LocalMedalCount, AssaultDuration, LocalComboCount, LocalCurrentSolidier, LocalTotalSoldier);
        }
    }

    /// <summary>
    /// Loss target for the walk: the current history's progression, or 0.25 when there is no
    /// history.
    /// </summary>
    private float SetDefeatGlobalFillAmoung()
    {
        if (GameHistoriesManager.Instance.GetCurentHistory() == null)
        {
            return 0.25f;
        }

        return GameHistoriesManager.Instance.GetCurentHistory().GetProgression();
    }

    /// <summary>
    /// Each frame it first advances the walk; only once the walk has reached its target, and the
    /// stamps have enabled the reward drop, does it animate the Elo, gold and XP.
    /// </summary>
    private void Update()
    {
        if (!this.m_canUpdate)
            return;

        if (this.m_currentFillAmount < this.m_globalFillAmount)
            this.UpdateWay();
        else if (RewardDropEnable)
            this.UpdateRewardDrop();
    }

    /// <summary>
    /// Animates the Elo label each frame, then waits until the chest has opened. It counts gold up
    /// at 12 per second, with XP following in proportion; for example, 30 gold takes 2.5 s. A tap
    /// or a skipped walk jumps to the final value. When the count ends it shows the boost stickers,
    /// handles the ad offer and stops updates.
    /// </summary>
    private void UpdateRewardDrop()
    {
        if (m_earnRewards)
        {
            UpdateElo();
        }

        if (!m_updateXpAndGold)
        {
            return;
        }

        // With no rewards there is nothing to count: it offers the chest (except at tutorial step
        // 13), shows the stickers and stops updating.
        if (!m_earnRewards)
        {
            if (GameTools.Player.TutorialStep != 13)
            {
                this.ActiveOpenChest(true);
            }

            m_currentMedalCount = m_medals;
            m_canUpdate = false;
            StartCoroutine(this.ShowSticker());
            return;
        }

        float newMedalCount = Mathf.Min(m_currentMedalCount + Time.deltaTime * 12f, m_medals);

        if (InputsManager.Instance.InputScreen0.OnDown || m_skipAnimation)
        {
            newMedalCount = m_medals;
        }

        // The medal container bumps only when the whole-number count changes, not on every frame.
        if ((int)m_currentMedalCount != (int)newMedalCount)
        {
            this.MedalsContainer.GetComponent<UIPlayTween>().Play(true);
        }

        this.SetInfoToUI(newMedalCount);

        // Finished once the counter is within 0.1 of the target; it is then snapped exactly to the
        // final value.
        if (Mathf.Abs((newMedalCount - m_medals)) < 0.1f)
        {
            this.SetInfoToUI(m_medals);
            StartCoroutine(this.ShowSticker());

            if (GameTools.Player != null && GameTools.Player.TutorialStep == 13)
            {
            }
            else if (!m_videoViewed && !GameTools.IsVSMe() && GameTools.Player.Level >= 2)
            {
				// A stored counter decides the ad. Players who haven't paid get it played
				// automatically when the counter mod 3 is 1, and see the button otherwise; the
				// counter rises by 1 each time. For example, counts 0, 1, 2, 3, 4 give button,
				// auto, button, button, auto.
				int advertCount = PlayerPrefs.GetInt ("AdvertCount", 0);

                if (GameTools.Player != null && !GameTools.HasPaid && advertCount % 3 == 1)
				{
					this.OnVideoAd ();
				}
				else
				{
					VideoAdButton.gameObject.SetActive (true);
				}

				PlayerPrefs.SetInt ("AdvertCount", advertCount + 1);
            }
            else
            {
                VideoAdButton.gameObject.SetActive(false);
            }

            m_canUpdate = false;
            m_updateXpAndGold = false;
        }
    }

    /// <summary>
    /// Lowers the stored interstitial counter by one, keeping it at 0 or above. It shows the
    /// level-complete interstitial when the counter reaches 0 and one is cached, and then refreshes
    /// the counter. If none is cached, it asks the SDK to cache one. It returns true only when it
    /// shows one.
    /// </summary>
    private bool LaunchChartboostInterstitial()
    {
        if (!PlayerPrefs.HasKey("InterstitialCount"))
        {
            return false;
        }

        int interstitialCount = PlayerPrefs.GetInt("InterstitialCount");
        interstitialCount--;
        PlayerPrefs.SetInt("InterstitialCount", Mathf.Clamp(interstitialCount, 0, interstitialCount));

        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.LevelComplete))
        {
            if (PlayerPrefs.HasKey("InterstitialCount") && interstitialCount <= 0)
            {
                StartCoroutine(ShowInterstitial());
                LevelCreation.RefreshInterstitialCount();
                return true;
            }
        }
        else
        {
            Logger.LogError("[CB] no interstitial");
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.LevelComplete);
        }

        return false;
    }

    private IEnumerator ShowInterstitial()
    {
        yield return new WaitForSeconds(1);
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.LevelComplete);
        this.EnableQuitButton(true);
    }

    private void CheckRatePopup()
    {
        if (RateUtils.AllowShowRatePopup())
        {
            AndroidRatePopup.ShowRatePopup();
        }
    }

    /// <summary>
    /// Shows the animated gold count, clamped to 0–m_medals, and XP at the same share of m_xp. For
    /// example, gold 10 of 40 with XP 80 shows XP 20. Each loop sound stops when its counter
    /// reaches its final value.
    /// </summary>
    private void SetInfoToUI(float newMedalsCount)
    {
        m_currentMedalCount = Mathf.Clamp(newMedalsCount, 0.0f, m_medals);
        if (System.Math.Abs(m_currentMedalCount - m_medals) < 0.001f)
        {
            AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
        }

        m_currentXPCount = Mathf.Clamp(((newMedalsCount / m_medals) * m_xp), 0.0f, m_xp);

        if (System.Math.Abs(m_currentXPCount - m_xp) < 0.001f)
        {
            AudioController.Stop("Gui_Macro_Scoring_Count_Lp");
        }

        if (m_currentXPCount < 0.0f)
        {
            m_currentXPCount = 0.0f;
        }

        GameObject.Find("XPCount").GetComponent<UILabel>().text = ((int)m_currentXPCount).ToString();
        GameObject.Find("MedalCount").GetComponent<UILabel>().text = ((int)m_currentMedalCount).ToString();
    }

    private float m_updatePercent;
    /// <summary>
    /// Runs the Elo label from 0 to |m_offsetEloAttacker| over one second, with the sign shown
    /// separately. For example, an offset of -18 shows 9 after 0.5 s, with "-".
    /// </summary>
    private void UpdateElo()
    {
        if (m_updatePercent >= 1.0f)
            return;

        m_updatePercent += Time.deltaTime;

        if (m_updatePercent >= 1.0f)
            m_updatePercent = 1.0f;

        GameObject.Find("EloCount").GetComponent<UILabel>().text = ((int)Mathf.Abs(m_updatePercent * m_offsetEloAttacker)).ToString();

        if (m_offsetEloAttacker >= 0)
        {
            GameObject.Find("EloSign").GetComponent<UILabel>().text = "+";
        }
        else
        {
            GameObject.Find("EloSign").GetComponent<UILabel>().text = "-";
        }
    }

    /// <summary>
    /// Continue also needs a win and another area left. When enabling, it stops the count loops and
    /// bumps each button in from scale 0 while fading it in.
    /// </summary>
    public void EnableQuitButton(bool enable)
    {
		VideoAdButtonParent.SetActive (enable);
        this.QuitButton.SetActive(enable);
        this.ContinueButton.SetActive(Win && enable && MaxAreaCount > ScoringLevel.CurrentAreaCount);
        if (enable)
        {
            AudioController.Stop("Gui_Macro_Scoring_Count_Lp");
            AudioController.Stop("Gui_Macro_Scoring_Medal_Lp");
            AudioController.Play("Gui_Button_Apparition_Gen");
            GenericTool.TweenBumpBounce(this.QuitButton, 0.15f, 0.0f, 0.9f, true);
            TweenAlpha.Begin(this.QuitButton, 0.15f, 1.0f);
            GenericTool.TweenBumpBounce(this.ContinueButton, 0.15f, 0.0f, 0.9f, true);
            TweenAlpha.Begin(this.ContinueButton, 0.15f, 1.0f);

			GenericTool.TweenBumpBounce (this.VideoAdButtonParent, 0.15f, 0.0f, 0.9f, true);
			TweenAlpha.Begin (this.VideoAdButtonParent, 0.15f, 1.0f);
        }
    }

    /// <summary>
    /// The retry collider only works on a defeat against another player with a price above 0; the
    /// label always shows the current price.
    /// </summary>
    public void EnableButtonCollider(bool enable)
    {
        QuitButton.GetComponent<Collider>().enabled = enable;
        ContinueButton.GetComponent<Collider>().enabled = (Win && enable && MaxAreaCount > CurrentAreaCount);
        RetryButton.GetComponent<Collider>().enabled = (!Win && enable && LevelAttack.PlayerToAttack != GameTools.Player && this.m_retryPrice > 0);
        RetryLabel.text = m_retryPrice.ToString();
    }

    /// <summary>
    /// Moves the fill by WalkSpeed units per second; at 2, a win's 4 units take 2 s. A tap jumps
    /// straight to the end and sets m_skipAnimation.
    /// </summary>
    private void UpdateWay()
    {
        this.m_currentFillAmount += Time.deltaTime * this.WalkSpeed;

        if (InputsManager.Instance.InputScreen0.OnDown)
        {
            this.m_currentFillAmount = this.m_globalFillAmount;
            this.m_skipAnimation = true;
        }

        GameObject badProgression = GameObject.Find("ProgressFlou");
        // The blurred edge grows over the first 0.2 units (fill × 5). Near the end of a win it
        // shrinks over the last 0.5 units (2 × remaining); on a loss it stays full width.
        if (m_globalFillAmount - m_currentFillAmount > 0.5f)
        {
            badProgression.transform.localScale = new Vector3(Mathf.Clamp(m_currentFillAmount * 5.0f, 0, 1), 1, 1);
        }
        else if (Win)
        {
            badProgression.transform.localScale = new Vector3(Mathf.Clamp((2.0f * (m_globalFillAmount - m_currentFillAmount)), 0, 1), 1, 1);
        }
        else
        {
            badProgression.transform.localScale = new Vector3(1, 1, 1);
        }

        // Example: fill 2 puts the blur at x = 2 × 213 − 15 = 411, kept within 0–850.
        badProgression.transform.localPosition = new Vector3(Mathf.Clamp(m_currentFillAmount * 213.0f - 15.0f, 0.0f, 850f), -2f, 0f);

        // Every pass sets the same bar fill (fill / 4); only index 3 can trigger the ejection.
        for (int i = 0; i < 4; i++)
        {
            ProgressArea.transform.Find("Progress").GetComponent<UISprite>().fillAmount = m_currentFillAmount / 4.0f;
            CheckEjection(i, i);
        }

        this.m_currentFillAmount = Mathf.Clamp(this.m_currentFillAmount, 0.0f, this.m_globalFillAmount);
        // The soldier moves 200 per unit but stops at 715; a fill of 4 would give 800.
        float postX = Mathf.Clamp(m_currentFillAmount * 200f, 0f, 715f);
        this.Soldier.transform.Find("SoldierRoot").localPosition = new Vector3(postX, 0, 0);

        // The walk reached its target. Update won't call UpdateWay again because the fill is no
        // longer below the target, so the end coroutine starts only once.
        if (this.m_currentFillAmount == this.m_globalFillAmount)
        {
            AudioController.Stop("Gui_Macro_Scoring_Anim_Gen_Walk_Lp");
            StartCoroutine(this.EndWayCapture());
        }
    }

    private void UpdateArea(int i, int indexMission)
    {
    }

    /// <summary>
    /// On a win, once the fill passes 3.25, it ejects the defender one time and switches the
    /// soldier to idle.
    /// </summary>
    private void CheckEjection(int i, int indexMission)
    {
        if (indexMission == 3 && Win && (this.m_currentFillAmount - i) > 0.25f && !this.m_ejected)
        {
            SpriteAnimable defenderAnimator = this.SoldierDef.transform.Find("SoldierDefRoot").GetComponent<SpriteAnimable>();
            AudioController.Play("Gui_Macro_Scoring_Anim_Win_End");
            defenderAnimator.PlayAnimation("Eject");
            this.m_ejected = true;

            SpriteAnimable animator = this.Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
            animator.PlayAnimation("Idle");
        }
    }

    /// <summary>
    /// Plays the end of the walk: victory animations and four stamps on a win, or the defeat stamp
    /// in the player's dark color on a loss. It then enables the reward drop, shows the mercenary
    /// recommendation after a defeat, and sets up the chest or the quit button.
    /// </summary>
    private IEnumerator EndWayCapture()
    {
        SpriteAnimable animator = this.Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();

        if (Win)
        {
            animator = this.Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>();
            animator.PlayAnimation("Idle");

            if (!m_skipAnimation)
                yield return new WaitForSeconds(0.5f);

            this.ProgressArea.GetComponent<UIPlayTween>().tweenGroup = 2;
            this.ProgressArea.GetComponent<UIPlayTween>().Play(true);

            if (!m_skipAnimation)
                yield return new WaitForSeconds(1.5f);

            animator.PlayAnimation("victory");

            yield return new WaitForSeconds(1f);
        }
        else
        {
            AudioController.Play("Gui_Macro_Scoring_Anim_Loose_End");
            animator.PlayAnimation("defeat");
            animator = this.SoldierDef.transform.Find("SoldierDefRoot").GetComponent<SpriteAnimable>();
            animator.PlayAnimation("Idle");

            if (!m_skipAnimation)
                yield return new WaitForSeconds(1.5f);

            animator.PlayAnimation("Victory"); //Anim sodlier def for defeat

            if (!m_skipAnimation)
                yield return new WaitForSeconds(1.5f);
        }

        if (Win)
        {
            GameObject scoringRoot = GameObject.Find("scoring");
            // Each stamp replays the scoring scale tween from its start, with a random tilt of −10
            // to 9 degrees, every 0.32 s.
            for (int i = 0; i < 4; i++)
            {
                UIPlayTween tweener = scoringRoot.GetComponent<UIPlayTween>();

                //Reset all tween scale before applying a new one
                foreach (TweenScale scaler in scoringRoot.GetComponents<TweenScale>())
                {
                    scaler.Reset();
                }

                tweener.tweenGroup = 1;
                tweener.Play(true);
                Stamps[i].SetActive(true);
                AudioController.Play("Gui_Macro_Scoring_Tampon_Win_Rnd");

                //Apply a slight rotation just to make it less mechanical
                Stamps[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-10, 10)));
                yield return new WaitForSeconds(0.32f);
            }

            AudioController.Play("Gui_Macro_Scoring_Anim_RankMedal");

            if (GetAllResults() == "S")
            {
                AudioController.Play("Gui_Macro_Scoring_Applause");
            }

            this.ProgressArea.GetComponent<UIPlayTween>().tweenGroup = 0;
            this.ProgressArea.GetComponent<UIPlayTween>().Play(true);

            yield return new WaitForSeconds(0.032f);
        }
        else
        {
            GameObject scoringRoot = GameObject.Find("scoring");

            DefeatSprite.SetActive(true);
            AudioController.Play("Gui_Macro_Scoring_Tampon_Loose");
            DefeatSprite.GetComponentInChildren<UILabel>().color = GetPlayerDarkColor(15);
            UIPlayTween tweener = scoringRoot.GetComponent<UIPlayTween>();

            //Reset all tween scale before applying a new one
            foreach (TweenScale scaler in scoringRoot.GetComponents<TweenScale>())
            {
                scaler.Reset();
            }
            tweener.tweenGroup = 1;
            tweener.Play(true);
        }

        if (!m_skipAnimation)
            yield return new WaitForSeconds(1.0f);

        RewardDropEnable = true;
        // Calling RecommendedMercenary here also fills m_mercsPrice before any RetryWithMercs.
        if (!Win && RecommendedMercenary() != null)
        {
            Recommendation.InitialisePopup(GetDeadliestUnit(), RecommendedMercenary(), m_mercsPrice);
            Recommendation.ShowPopup();
        }

        if (m_earnRewards)
        {
            if (!Win)
            {
                // On a loss the chest is placed where the walk stopped: below 1 unit at -330,
                // below 2 at -100, otherwise at 110.
                if (m_globalFillAmount < 1.0f)
                {
                    Chest.transform.localPosition = new Vector3(-330, Chest.transform.localPosition.y, 0);
                }
                else if (m_globalFillAmount < 2.0f)
                {
                    Chest.transform.localPosition = new Vector3(-100, Chest.transform.localPosition.y, 0);
                }
                else
                {
                    Chest.transform.localPosition = new Vector3(110, Chest.transform.localPosition.y, 0);
                }

                // The defeat chest swaps the G sprites and animation keys for the P ones and is
                // drawn at 75% scale.
                Chest.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UISprite>().spriteName = "Chest_P_Base";
                Chest.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<UISprite>().spriteName = "Chest_P_Closed";
                Chest.GetComponent<SpriteAnimable>().RenameSpriteKey("Chest_G_Opened", "Chest_P_Opened");
                Chest.GetComponent<SpriteAnimable>().RenameSpriteKey("Chest_G_Closed", "Chest_P_Closed");
                Chest.transform.GetChild(0).GetChild(0).transform.localScale = Vector3.one * 0.75f;
            }
            else
            {
                Soldier.transform.Find("SoldierRoot").GetComponent<SpriteAnimable>().PlayAnimation("AwayChest");
            }

            if (!Win)
                QuitButton.SetActive(true);

            Chest.SetActive(true);
            Chest.GetComponent<SpriteAnimable>().PlayAnimation("ShowChest");

            // Tutorial step 13 skips the chest button, the ad and retry.
            if (GameTools.Player == null || GameTools.Player.TutorialStep != 13)
            {
                this.ActiveOpenChest(true);

                if (!GameTools.IsVSMe() && GameTools.Player.Level >= 2)
                {
                    VideoAdButtonParent.SetActive(true);
					VideoAdButton.gameObject.SetActive (true);
                }

                bool enableRetry = (!Win && LevelAttack.PlayerToAttack != GameTools.Player && this.m_retryPrice > 0);
                RetryButton.SetActive(enableRetry);
                RetryLabel.text = m_retryPrice.ToString();
                GenericTool.TweenBumpBounce(this.RetryButton, 0.15f, 0.0f, 0.9f, true);
                TweenAlpha.Begin(this.RetryButton, 0.15f, 1.0f);
            }
        }
        else
        {
            if (GameTools.Player == null || GameTools.Player.TutorialStep != 13)
            {
                EnableQuitButton(true);
            }
        }
    }

    /// <summary>
    /// Turning it on also shows the key count with a bump and a sound; the chest's collider follows
    /// the flag either way.
    /// </summary>
    public void ActiveOpenChest(bool active)
    {
        if (active)
        {
            AudioController.Play("Gui_Bonus_Scoring_Macaroon");
            this.KeysParent.SetActive(true);
            GenericTool.TweenScaleBumpIn(this.KeysParent, Vector3.one);
        }

        Chest.GetComponent<BoxCollider>().enabled = active;
    }

    /// <summary>
    /// With no keys left it opens the key shop prompt and waits for ValidateBuyKey or CancelBuyKey.
    /// Otherwise it works out gold (grade money plus pillaged pieces) and XP from NoteAsInt, the
    /// territory count and the map weight, both zeroed when rewards are off. It then spends a key
    /// on the server, whose reply starts OpenChestAnimation.
    /// </summary>
    public void OpenChest()
    {
        if (Recommendation != null)
        {
            Recommendation.HidePopup();
        }

        AudioController.Play("Gui_Bonus_Scoring_Macaroon");

        this.ActiveOpenChest(false);
        
        if (GameTools.Player != null && GameTools.Player.Keys <= 0)
        {
            m_openShopButton = GameObject.Instantiate(Resources.Load("Shop/ShopBuyKey")) as GameObject;
            m_shopValidation = m_openShopButton.GetComponent<ShopValidationKey>();
            m_shopValidation.Validate = ValidateBuyKey;
            m_shopValidation.Cancel = CancelBuyKey;
        }
        else
        {
            this.QuitButton.SetActive(false);

            ScoringDatas scoreDataProxy = ScoringDatas.GetComponent<ScoringDatas>();
            int gainMoney = scoreDataProxy.GetMoney(this.NoteAsInt);
            int moneyBonus = ClassicGameplay.Instance != null ? this.pillagingPiecesWon : 0;
            int totalGold = gainMoney + moneyBonus;
            Debug.Log("money won " + totalGold);
            m_medals += totalGold;
            float gainXp = scoreDataProxy.GetXp(this.NoteAsInt, terrainCount, LevelAttack.CurrentMapWeight);
            m_xp = gainXp;

            if (!m_earnRewards)
            {
                m_xp = 0;
                m_medals = 0;
            }

            // Rounding first means the static totals and the counted display start from the same
            // whole numbers.
            m_xp = Mathf.RoundToInt(m_xp);
            m_medals = Mathf.RoundToInt(m_medals);

            XPToAdd += (int)this.m_xp;
            // MedalToAdd is assigned while XPToAdd is added to; AddBonusReward then adds the
            // bonuses on top of both.
            MedalToAdd = (int)this.m_medals;

            AddBonusReward();

            if (GameTools.Player != null)
            {
                int victory = ScoringLevel.Win ? 1 : 0;
                NetworkWrapper.Instance.UseKey(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), victory, UseKeyHandler);
                GameTools.Player.Keys--;
                this.LabelKeysCount.text = GameTools.Player.Keys.ToString();
                NetworkWrapper.Instance.SetPlayerData(GameTools.Player.Name, GameTools.GetPlayerHash(), "Keys", GameTools.Player.Keys);
            }
        }
    }

    /// <summary>
    /// The server reply lists the dropped items. Only the last drop's rarity, minus 1, is kept for
    /// the card shown by OpenChestAnimation.
    /// </summary>
    private void UseKeyHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
        JSONNode currentDrop = node["current_drop"];
        if (currentDrop != null && currentDrop.Childs != null)
        {
            foreach (JSONNode drop in currentDrop.Childs)
            {
                string itemType = (string)drop["item_id"];
                int cardId = drop["card_id"].AsInt;
                m_cardRarity = drop["rarity"].AsInt;
                m_cardRarity -= 1;
                Debug.Log(itemType + " " + cardId + " " + m_cardRarity);
            }
        }

        StartCoroutine(OpenChestAnimation());
    }
    
    /// <summary>
    /// Refreshes the key count every 0.1 s while this component is enabled, so keys bought in the
    /// shop appear.
    /// </summary>
    private IEnumerator UpdateKeys()
    {
        while (enabled)
        {
            LabelKeysCount.text = GameTools.Player.Keys.ToString();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// After agreeing to buy keys, it opens the currency shop without a second confirmation,
    /// removes the prompt and makes the chest clickable again.
    /// </summary>
    private void ValidateBuyKey()
    {
        GameObject openShopButton = GameObject.Instantiate(Resources.Load("Shop/OpenShopCurrencyPack")) as GameObject;
        openShopButton.name = "OpenShopCurrencyPack";
        openShopButton.GetComponent<OpenShopCurencyPage>().ShowConfirmation = false;
        GameObject.Destroy(this.m_openShopButton);

        ActiveOpenChest(true);
        StartCoroutine(UpdateKeys());
    }

    private void CloseListener(ShopRootUI obj)
    {
        Debug.Log("ololo");
    }

    /// <summary>
    /// Declining leaves the chest closed and shows the quit button instead.
    /// </summary>
    private void CancelBuyKey()
    {
        Chest.GetComponent<SpriteAnimable>().StopAnimation();
        GameObject.Destroy(m_shopValidation.gameObject);

        ActiveOpenChest(false);
        EnableQuitButton(true);
    }

    /// <summary>
    /// Sprays up to 25 gold pieces and up to XP / 5 (at most 10) XP icons out of the chest. For
    /// example, 40 gold and 32 XP give 25 pieces and 6 icons. It then shows a card when one
    /// dropped, enables quitting and hides the chest. Setting m_updateXpAndGold lets
    /// UpdateRewardDrop start counting.
    /// </summary>
    private IEnumerator OpenChestAnimation()
    {
        m_chestOpened = true;

        Chest.GetComponent<SpriteAnimable>().PlayAnimation("ShowKey");
        yield return new WaitForSeconds(1.0f);

        Chest.GetComponentInChildren<UISprite>().depth = 32;

        m_updateXpAndGold = true;
        int nbPieces = Mathf.Min(25, (int)m_medals);
        int nbXp = Mathf.Min(10, (int)m_xp / 5);
        AudioController.Play("Gui_Macro_Scoring_Count_Lp");

        for (int i = 0; i < nbPieces; i++)
        {
            GameObject parent = Chest;
            GameObject piece = GameObjectExtension.Instantiate("MicroPiece", Chest.transform.position, Quaternion.identity);
            piece.GetComponent<SpriteAnimable>().DefaultAnimation = "Spawn";
            piece.GetComponent<Piece>().StraightFall = false;
            piece.GetComponent<Piece>().TimeAlive = 0.5f;
            piece.GetComponent<Piece>().MaxPower = 0;
            piece.GetComponent<Piece>().MinPower = -30;
            piece.GetComponentInChildren<UISprite>().depth = 5000;
            piece.GetComponent<Piece>().IsPillagingPiece = false;
            GenericTool.SetParentNGUI(piece, parent);
            piece.transform.localPosition += new Vector3(0, 120f, 0);

            yield return new WaitForSeconds(Random.Range(0f, 0.05f));
        }

        for (int i = 0; i < nbXp; i++)
        {
            GameObject parent = Chest;
            GameObject piece = GameObjectExtension.Instantiate("MicroXP", Chest.transform.position, Quaternion.identity);
            piece.transform.localScale = Vector3.one * 2;
            piece.GetComponent<SpriteAnimable>().DefaultAnimation = "Spawn";
            piece.GetComponent<Piece>().StraightFall = false;
            piece.GetComponent<Piece>().TimeAlive = 0.5f;
            piece.GetComponent<Piece>().MaxPower = 0;
            piece.GetComponent<Piece>().MinPower = -30;
            piece.GetComponentInChildren<UISprite>().depth = 5000;
            piece.GetComponent<Piece>().IsPillagingPiece = false;
            GenericTool.SetParentNGUI(piece, parent);
            piece.transform.localPosition += new Vector3(0, 120f, 0);

            yield return new WaitForSeconds(Random.Range(0f, 0.05f));
        }

        AudioController.Stop("Gui_Macro_Scoring_Count_Lp");
        yield return new WaitForSeconds(0.1f);

        if (m_cardRarity != -1)
        {
            yield return new WaitForSeconds(0.5f);

            GameObject cardGo = GameObjectExtension.Instantiate("Collection/ScoreCollectionCard", Chest.transform.position, Quaternion.identity);
            GenericTool.SetParentNGUI(cardGo, Chest);
            cardGo.transform.localPosition += new Vector3(0, 120f, 0);
            InGameCollectionCard card = cardGo.GetComponentInChildren<InGameCollectionCard>();
            card.Rarity = (CollectionRarity)m_cardRarity;
            card.TimeAlive = 0.5f;
            card.ScoreCard = true;

            yield return new WaitForSeconds(0.5f);
        }

        this.EnableQuitButton(true);
        this.RetryButton.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(HideChest());
        if (Win)
        {
            CheckRatePopup();
        }
    }

    private IEnumerator HideChest()
    {
        yield return new WaitForSeconds(0.01f);
        Chest.GetComponent<SpriteAnimable>().PlayAnimation("HideChest");
    }

    /// <summary>
    /// One second after counting ends, applies the display bonuses in order: XP +10%, then ×2 for a
    /// boost; gold +10, then ×2. For example, 50 XP becomes 55 then 110, and 20 gold becomes 30
    /// then 60.
    /// </summary>
    private IEnumerator ShowSticker()
    {
        yield return new WaitForSeconds(1.0f);

        bool isModified = false;

        if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryXP)
        {
            SetXPBoost("+10%");
            m_xp += (m_xp * 0.1f); 
            isModified = true;
        }

        if (GameTools.Player != null && GameTools.Player.BoostXPRemainingTime > 0)
        {
            m_xp *= 2.0f;
            SetXPBoost("x2");
            isModified = true;
        }
		
        if (ColorWarState.CurrentBonus.BonusType == ColorWarState.ColorWarBonus.VictoryGold)
        {
            StartCoroutine(SetGoldBoost("+10", 0));
            m_medals += 10;
            isModified = true;
        }

        if (GameTools.Player != null && GameTools.Player.BoostGoldRemainingTime > 0)
        {
            StartCoroutine(SetGoldBoost("x2", 0));
            m_medals *= 2.0f;
            isModified = true;
        }

        if (isModified)
        {
            SetInfoToUI(m_medals);
        }
    }

    private IEnumerator SetGoldBoost(string text, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        BoostGold.SetActive(true);
        BoostGold.GetComponentInChildren<UILabel>().text = text;
        GenericTool.TweenScaleBumpIn(BoostGold, Vector3.one);
        AudioController.Play("Gui_Bonus_Scoring_Macaroon");
    }

    private void SetXPBoost(string text)
    {
        BoostXP.SetActive(true);
        BoostXP.GetComponentInChildren<UILabel>().text = text;
        GenericTool.TweenScaleBumpIn(BoostXP, Vector3.one);
        AudioController.Play("Gui_Bonus_Scoring_Macaroon");
    }

    /// <summary>
    /// Colors the bar player-colored over an enemy-colored background. On the flag, undelayed
    /// tweens start from the enemy color and delayed ones end at the player color.
    /// </summary>
    private void SetColor()
    {
        ProgressArea.transform.Find("Progress").GetComponent<UISprite>().color = GameTools.PlayerColor;
        ProgressArea.transform.Find("ProgressBG").GetComponent<UISprite>().color = GameTools.EnemyColor;

        if (ProgressArea.transform.Find("flag_pole/FLAG") != null)
        {
            ProgressArea.transform.Find("flag_pole/FLAG").GetComponent<UISprite>().color = GameTools.EnemyColor;
            TweenColor[] tweenColor = ProgressArea.transform.Find("flag_pole/FLAG").GetComponentsInChildren<TweenColor>();
            foreach (TweenColor tween in tweenColor)
            {
                if (tween.delay == 0f)
                    tween.from = GameTools.EnemyColor;
                else
                    tween.to = GameTools.PlayerColor;
            }
        }
    }

    /// <summary>
    /// Same coloring as SetColor, applied to a single area item's bar and flag.
    /// </summary>
    private void SetColors(GameObject AreaItem)
    {
        AreaItem.transform.Find("Progress").GetComponent<UISprite>().color = GameTools.PlayerColor;
        AreaItem.transform.Find("ProgressBG").GetComponent<UISprite>().color = GameTools.EnemyColor;

        if (AreaItem.transform.Find("FLAG") != null)
        {
            AreaItem.transform.Find("FLAG").GetComponent<UISprite>().color = GameTools.EnemyColor;
            TweenColor[] tweenColor = AreaItem.transform.Find("FLAG").GetComponentsInChildren<TweenColor>();
            foreach (TweenColor tween in tweenColor)
            {
                if (tween.delay == 0f)
                    tween.from = GameTools.EnemyColor;
                else
                    tween.to = GameTools.PlayerColor;
            }
        }
    }

    private float GetFillAmount(GameObject AreaItem)
    {
        return (AreaItem.transform.Find("Progress").GetComponent<UISprite>().fillAmount);
    }

    private void SetFillAmount(GameObject AreaItem, float Filling)
    {
        AreaItem.transform.Find("Progress").GetComponent<UISprite>().fillAmount = Filling;
    }

    public void OnTabActivated()
    {
        DrawDetail();
    }

    /// <summary>
    /// Grades each of the four categories from MapScoringData, writes them to the stamp labels and
    /// pushes a daily quest when a category reaches its grade.
    /// </summary>
    private void DrawDetail()
    {
        string medal = MedalRank(MapScoringData.MedalPoints);
        string soldier = SoldierRank(MapScoringData.SoldierPoints);
        string combo = ComboRank(MapScoringData.ComboPoints);
        string assaulttime = TimeRank(MapScoringData.TimePoint);

        this.SetDetailToLabel(4, soldier, combo, medal, assaulttime);

        // Scoring mission
        if (medal == "B" || medal == "A" || medal == "S")
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M1046", 1);
        }

        if (soldier == "B" || soldier == "A" || soldier == "S")
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M1047", 1);
        }

        if (combo == "A" || combo == "S")
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M2026", 1);
        }

        if (assaulttime == "S")
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M3023", 1);
        }
    }

    private void SetDetailToLabel(int indexMission, string soldier, string Combo, string Medal, string AssaultTime)
    {
        DetailIcons.Find("AreaButtonDetails/SurvivorStamp/Note").GetComponent<UILabel>().text = soldier;
        DetailIcons.Find("AreaButtonDetails/ComboStamp/Note").GetComponent<UILabel>().text = Combo;
        DetailIcons.Find("AreaButtonDetails/MedalStamp/Note").GetComponent<UILabel>().text = Medal;
        DetailIcons.Find("AreaButtonDetails/TimeStamp/Note").GetComponent<UILabel>().text = AssaultTime;
        Color playerColors = GetPlayerDarkColor(15);
        DetailIcons.Find("AreaButtonDetails/SurvivorStamp/Note").GetComponent<UILabel>().color = playerColors;
        DetailIcons.Find("AreaButtonDetails/ComboStamp/Note").GetComponent<UILabel>().color = playerColors;
        DetailIcons.Find("AreaButtonDetails/MedalStamp/Note").GetComponent<UILabel>().color = playerColors;
        DetailIcons.Find("AreaButtonDetails/TimeStamp/Note").GetComponent<UILabel>().color = playerColors;
    }

    /// <summary>
    /// Scales RGB toward black by the given percent and leaves alpha as it is. For example, 15%
    /// turns (1, 0.5, 0) into (0.85, 0.425, 0).
    /// </summary>
    private Color GetPlayerDarkColor(float blackPercent)
    {
        Color color = GameTools.PlayerColor;
        color.r = color.r * (1 - (blackPercent / 100.0f));
        color.g = color.g * (1 - (blackPercent / 100.0f));
        color.b = color.b * (1 - (blackPercent / 100.0f));
        return color;
    }

    //Getter and Setter number of soldier
    public static void setSteps(ScoringSteps steps)
    {
        // Copies every threshold into a fresh ScoringSteps, so s_steps is not the object passed
        // in. Being static, it stays available to the static rank functions across scene loads.
        s_steps = new ScoringSteps();
        s_steps.ComboStepS = steps.ComboStepS;
        s_steps.ComboStepA = steps.ComboStepA;
        s_steps.ComboStepB = steps.ComboStepB;
        s_steps.ComboStepC = steps.ComboStepC;

        s_steps.MedalStepS = steps.MedalStepS;
        s_steps.MedalStepA = steps.MedalStepA;
        s_steps.MedalStepB = steps.MedalStepB;
        s_steps.MedalStepC = steps.MedalStepC;

        s_steps.SoldierStepS = steps.SoldierStepS;
        s_steps.SoldierStepA = steps.SoldierStepA;
        s_steps.SoldierStepB = steps.SoldierStepB;
        s_steps.SoldierStepC = steps.SoldierStepC;

        s_steps.TimeStepS = steps.TimeStepS;
        s_steps.TimeStepA = steps.TimeStepA;
        s_steps.TimeStepB = steps.TimeStepB;
        s_steps.TimeStepC = steps.TimeStepC;

        s_steps.TotalStepS = steps.TotalStepS;
        s_steps.TotalStepA = steps.TotalStepA;
        s_steps.TotalStepB = steps.TotalStepB;
        s_steps.TotalStepC = steps.TotalStepC;

        s_steps.TimeLimitPoint = steps.TimeLimitPoint;
        s_steps.SoldierLimitPoint = steps.SoldierLimitPoint;
    }

    /// <summary>
    /// Grades the battle from the static counters: (soldier + time + combo points) × medal
    /// multiplier, truncated. For example, (45 + 15 + 25) × 1.25 = 106.25 gives 106. The result
    /// replaces MapScoringData, and the grade is written to a "TotalRank" label only if asked and
    /// the label exists.
    /// </summary>
    public static void SetRank(bool needFeedback = true)
    {
        ScoringMicroData scoringData = new ScoringMicroData();
        int totalScore = SoldierPoints(ref scoringData);
        totalScore += TimePoints(ref scoringData);
        totalScore += ComboPoints(ref scoringData);
        totalScore = (int)(totalScore * MedalPoints(ref scoringData));
        scoringData.TotalPoints = totalScore;

        int multiply = 1;
        string totalRank = ComputeFinalRank(totalScore, ref multiply);

        MapScoringData = scoringData;
        GameObject totalRankLabel = GameObject.Find("TotalRank");

        if (needFeedback && totalRankLabel != null)
        {
            totalRankLabel.GetComponent<UILabel>().text = (totalRank);
        }
    }

    /// <summary>
    /// Returns "-" when no battle has been graded yet.
    /// </summary>
    public static string GetAllResults()
    {
        string result = string.Empty;
        int resultInt = 0;

        if (MapScoringData == null)
        {
            return "-";
        }

        // Compute the total.
        result = ComputeFinalRank(MapScoringData.TotalPoints, ref resultInt);
        return result;
    }

    /// <summary>
    /// Grades in the order medal, soldier, combo, time.
    /// </summary>
    public static List<string> GetDetailResult()
    {
        return new List<string>() { MedalRank(MapScoringData.MedalPoints),
                                    SoldierRank(MapScoringData.SoldierPoints),
                                    ComboRank(MapScoringData.ComboPoints),
                                    TimeRank(MapScoringData.TimePoint)};
    }

    /// <summary>
    /// Checks the thresholds from C up to S, and each one met overwrites the last, so the highest
    /// met wins. It returns D to S and sets multiply to 1–5; for example, a total between
    /// TotalStepB and TotalStepA gives "B" and 3.
    /// </summary>
    public static string ComputeFinalRank(int totalPoint, ref int multiply)
    {
        // Compute the total.
        string result = "D";
        multiply = 1;
        if (totalPoint >= s_steps.TotalStepC)
        {
            result = "C";
            multiply = 2;
        }
        if (totalPoint >= s_steps.TotalStepB)
        {
            result = "B";
            multiply = 3;
        }
        if (totalPoint >= s_steps.TotalStepA)
        {
            result = "A";
            multiply = 4;
        }
        if (totalPoint >= s_steps.TotalStepS)
        {
            result = "S";
            multiply = 5;
        }
        return result;
    }

    /// <summary>
    /// Same rising-threshold pattern as ComputeFinalRank, using the soldier thresholds.
    /// </summary>
    private static string SoldierRank(int soldierPoints)
    {
        string result = "D";
        int SoldierNote = soldierPoints;
        if (SoldierNote >= s_steps.SoldierStepC)
        {
            result = "C";
        }
        if (SoldierNote >= s_steps.SoldierStepB)
        {
            result = "B";
        }
        if (SoldierNote >= s_steps.SoldierStepA)
        {
            result = "A";
        }
        if (SoldierNote >= s_steps.SoldierStepS)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Survival percentage capped at SoldierLimitPoint. The stored value is used for the grade, but
    /// no more than 60 goes into the total; for example, 8 of 10 survivors store 80 and add 60.
    /// With no soldiers it returns 0 and leaves SoldierPoints unset.
    /// </summary>
    private static int SoldierPoints(ref ScoringMicroData scoringData)
    {
        float soldierConso = Mathf.Min(((LocalCurrentSolidier * 100.0f) / LocalTotalSoldier), ScoringLevel.s_steps.SoldierLimitPoint);
        if (ScoringLevel.LocalTotalSoldier == 0)
        {
            return 0;
        }
        scoringData.SoldierPoints = ((int)soldierConso);
        return (int)Mathf.Min(soldierConso, 60.0f); //60 is the limit
    }

    /// <summary>
    /// Matches the exact values ComboPoints gives (10, 15, 25). Anything above 25 is S, and 5 stays
    /// D.
    /// </summary>
    private static string ComboRank(int comboPoints)
    {
        string result = "D";
        int ComboNote = comboPoints;
        if (ComboNote == 10)
        {
            result = "C";
        }
        if (ComboNote == 15)
        {
            result = "B";
        }
        if (ComboNote == 25)
        {
            result = "A";
        }
        if (ComboNote > 25)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Gives 5, 10, 15 or 25 points as the combo count reaches each step × 15 / 100. At the S step,
    /// each combo beyond ComboReference adds a point: for example, 32 combos give 25 + 17 = 42. A
    /// count of exactly 15 in the S band gives 25, which ComboRank reads as A.
    /// </summary>
    private static int ComboPoints(ref ScoringMicroData scoringData)
    {
        int scorePoint = 5;
        int extraCombo = LocalComboCount - ScoringLevel.ComboReference;
        if (LocalComboCount >= (ScoringLevel.s_steps.ComboStepC * ScoringLevel.ComboReference / 100.0f))
        {
            scorePoint = 10;
        }
        if (LocalComboCount >= (ScoringLevel.s_steps.ComboStepB * ScoringLevel.ComboReference / 100.0f))
        {
            scorePoint = 15;
        }
        if (LocalComboCount >= (ScoringLevel.s_steps.ComboStepA * ScoringLevel.ComboReference / 100.0f))
        {
            scorePoint = 25;
        }
        if (LocalComboCount >= (ScoringLevel.s_steps.ComboStepS * ScoringLevel.ComboReference / 100.0f))
        {
            scorePoint = 25 + extraCombo;
        }
        scoringData.ComboPoints = (scorePoint);

        return scorePoint;
    }

    /// <summary>
    /// Same exact-value grading as ComboRank, applied to TimePoints' output.
    /// </summary>
    private static string TimeRank(int timePoints)
    {
        string result = "D";
        int TimeNote = timePoints;
        if (TimeNote == 10)
        {
            result = "C";
        }
        if (TimeNote == 15)
        {
            result = "B";
        }
        if (TimeNote == 25)
        {
            result = "A";
        }
        if (TimeNote > 25)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Shorter assaults score higher: 5, 10, 15 or 25 as the duration falls to each step × 120 /
    /// 100. In the S band, each unit under 120 adds 2, clamped to 25–100. For example, a duration
    /// of 90 gives 25 + 60 = 85, and 70 gives 125, clamped to 100.
    /// </summary>
    private static int TimePoints(ref ScoringMicroData scoringData)
    {

        int scorePoint = 5;
        float movingTimeLimit = AssaultDuration - TimeReference;
        if (AssaultDuration <= (ScoringLevel.s_steps.TimeStepC * ScoringLevel.TimeReference / 100.0f))
        {
            scorePoint = 10;
        }
        if (AssaultDuration <= (ScoringLevel.s_steps.TimeStepB * ScoringLevel.TimeReference / 100.0f))
        {
            scorePoint = 15;
        }
        if (AssaultDuration <= (ScoringLevel.s_steps.TimeStepA * ScoringLevel.TimeReference / 100.0f))
        {
            scorePoint = 25;
        }
        if (AssaultDuration <= (ScoringLevel.s_steps.TimeStepS * ScoringLevel.TimeReference / 100.0f))
        {
            scorePoint = (int)Mathf.Clamp(25 - movingTimeLimit * 2, 25, 100);
        }

        scoringData.TimePoint = scorePoint;

        return scorePoint;
    }

    /// <summary>
    /// Turns the medal multiplier back into a grade by near-equal comparison; a multiplier of 1
    /// stays D.
    /// </summary>
    private static string MedalRank(float medalPoints)
    {
        string result = "D";
        if (System.Math.Abs(medalPoints - 1.1f) < 0.001f)
        {
            result = "C";
        }
        if (System.Math.Abs(medalPoints - 1.25f) < 0.001f)
        {
            result = "B";
        }
        if (System.Math.Abs(medalPoints - 1.5f) < 0.001f)
        {
            result = "A";
        }
        if (System.Math.Abs(medalPoints - 1.75f) < 0.001f)
        {
            result = "S";
        }
        return result;
    }

    /// <summary>
    /// Multiplier for the whole score: 1, then 1.1, 1.25, 1.5 or 1.75 as the medal count reaches
    /// each step × 34 / 100.
    /// </summary>
    private static float MedalPoints(ref ScoringMicroData scoringData)
    {
        float result = 1;
        if (LocalMedalCount >= (ScoringLevel.s_steps.MedalStepC * ScoringLevel.MedalReference / 100.0f))
        {
            result = 1.1f;
        }
        if (LocalMedalCount >= (ScoringLevel.s_steps.MedalStepB * ScoringLevel.MedalReference / 100.0f))
        {
            result = 1.25f;
        }
        if (LocalMedalCount >= (ScoringLevel.s_steps.MedalStepA * ScoringLevel.MedalReference / 100.0f))
        {
            result = 1.5f;
        }
        if (LocalMedalCount >= (ScoringLevel.s_steps.MedalStepS * ScoringLevel.MedalReference / 100.0f))
        {
            result = 1.75f;
        }
        scoringData.MedalPoints = (result);
        return result;
    }
    #endregion
}
