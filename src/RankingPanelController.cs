/*
 * Drives the ranking list panel. It keeps a pool of fifty rows named Entry_001 to Entry_050 and
 * builds a per-league curve from Elo to rank out of server rank samples. A league view runs
 * DisableAllEntries, a short wait, then WaitForCurve, which waits for that league's curve.
 * PopulatePanel then turns the preloaded JSON into RankingEntry objects, works out the player's
 * live rank, adds or drops the player's own row, sorts, and calls CreateUIEntries. Calls within
 * one second of CallAwake are deferred and retried from Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HttpServiceJSONCall;
using SimpleJSON;

public class RankingPanelController : MonoBehaviour {
    /// <summary>
    /// Clip heights passed to SetSizePanel: the shorter one leaves room for the separate player
    /// row.
    /// </summary>
    public int OutOfListPanelSize = 460;
    public int InListPanelSize = 560;

    public Vector3 OutOfListPanelPosition = new Vector3(0,  0, 0);
    public Vector3 InListPanelPosition = new Vector3(0, -45f, 0);

    private List<RankingUIEntryContainer> m_entriesContainer = new List<RankingUIEntryContainer>();
    public GameObject RankingEntryPrefab = null;

    public UIGrid Grid = null;
    public GameObject LoadingParent = null;

    public List<PlateButton> PlateLeague = null;

    public UIPanel ListPanel;

    public GameObject OutOfListPersoContainer = null;
    public UIButton CloseButton;

    
    /// <summary>
    /// Rows keyed by name, filled once by PrecreateEntries; GetEntryContainer returns null for any
    /// other name.
    /// </summary>
    private Dictionary<string, RankingUIEntryContainer> containers;
    /// <summary>
    /// One preloaded entry array per league, stored by PreloadLeague under the league of its first
    /// entry.
    /// </summary>
    private JSONArray[] m_hardEntries;
    private JSONArray m_friendsEntries;

    private bool m_hasBuildCurve = false;
    private int m_currentLeagueID = 0;
    private int m_entryInLeague;
    private List<RankingEntry> m_Entries;
    private float m_awakeTime;
    private bool m_needPopulate = false;
    private bool m_showFriendEntries = false;
    private JSONArray m_entriesJson;
    
    /// <summary>
    /// One curve per league from Elo to rank; a null slot means that league's samples have not
    /// arrived, and WaitForCurve waits on it.
    /// </summary>
    public List<AnimationCurve> m_interpolationCurves; 

    /// <summary>
    /// The player's own row. It is kept between calls: friends mode re-appends it, and
    /// CreateUIEntries updates its rank.
    /// </summary>
    private RankingEntry playerEntry;

    /// <summary>
    /// Static, so rank samples fetched once are reused by GetCurveElo on any later panel without
    /// another server call.
    /// </summary>
    private static Dictionary<int, JSONNode> m_preloadedRanks = new Dictionary<int, JSONNode>();

    /// <summary>
    /// Set false by PlateButton before a league request; when true, CreateUIEntries uses the
    /// shorter panel size.
    /// </summary>
    public bool ShowInviteFriends { get; set; }
    public void Awake()
    {
        // Four array slots and four null curve slots, so league IDs 0 to 3 are the ones handled.
        m_hardEntries = new JSONArray[4];

        m_interpolationCurves = new List<AnimationCurve>();
        m_interpolationCurves.Add((AnimationCurve)null);
        m_interpolationCurves.Add((AnimationCurve)null);
        m_interpolationCurves.Add((AnimationCurve)null);
        m_interpolationCurves.Add((AnimationCurve)null);

        PrecreateEntries();
    }

    void PrecreateEntries()
    {
        containers = new Dictionary<string, RankingUIEntryContainer>();

        // Fills the pool with exactly rows 1 to 50. A child of Grid with the same name is reused;
        // otherwise a prefab copy is made.
        for (int i = 1; i < 51; i++)
        {
            // {0:d3} pads to three digits, so 7 becomes Entry_007, matching the names used for
            // lookup elsewhere.
            string entryName = "Entry_" + string.Format("{0:d3}", i);

            GameObject entry = null;

            Transform referenceEntry = Grid.transform.FindChild(entryName);
            bool ReferenceEntryIsFound = (referenceEntry != null);

            if (ReferenceEntryIsFound)
            {
                entry = referenceEntry.gameObject;
            }
            else
            {
                entry = Instantiate(RankingEntryPrefab) as GameObject;
            }

            entry.SetActive(true);

            entry.name = entryName;

            RankingUIEntryContainer entryContainer = entry.GetComponent<RankingUIEntryContainer>();
            m_entriesContainer.Add(entryContainer);

            GenericTool.SetParentNGUI(entryContainer.gameObject, Grid.gameObject);
            entryContainer.transform.localPosition = Vector3.zero;
            entryContainer.FindParent();

            containers.Add(entryName, entryContainer);
        }
    }
    public void InitializePlates()
    {
        for (int i = 0; i < PlateLeague.Count; ++i)
        {
            PlateLeague[i].HidePastille();
        }
    }
    public void CallAwake()
    {
        // Selects the player's league plate, which starts that plate's ranking request. The time
        // stored next makes PopulatePanel defer calls made in the following second.
        PlateLeague[GameTools.Player.PlayerLeagueID].ForceSelectMap();
        m_awakeTime = Time.realtimeSinceStartup;
        ListPanel.gameObject.SetActive(false);
    }
    public void Update()
    {
        // Back input presses the close button and skips any deferred population this frame.
        if (BackButtonHelper.IsBackDown())
        {
            CloseButton.OnPress(true);
            return;
        }
        // Retries the stored array on each frame until PopulatePanel is past its one-second
        // window.
        if (m_needPopulate)
        {
            PopulatePanel(m_entriesJson);
        }
    }

    public void PopulatePanel(int leagueID)
    {
        StartCoroutine(PopulatePanelEnumerator(leagueID));
    }
    
    public IEnumerator PopulatePanelEnumerator(int leagueID)
    {
        m_showFriendEntries = false;
        DisableAllEntries(leagueID);
        yield return new WaitForSeconds(0.02f); //super hacky, need to wait a frame to enable/disable gameobject once every frame
        StartCoroutine(WaitForCurve(leagueID));
        yield break;
    }

    IEnumerator WaitForCurve(int leagueID)
    {
        // Only IDs that have a curve slot (0 to 3) go on; a negative friends ID stops here.
        if (leagueID < 0 || leagueID >= m_interpolationCurves.Count)
        {
            Logger.LogError("WTF ? league ID");
            yield break;
        }
        // Polls every 0.1 s until CurvePointReceveid stores this league's curve, with no time
        // limit.
        while (m_interpolationCurves[leagueID] == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // A league with nothing preloaded gives a null slot here, which PopulatePanel treats as an
        // empty list.
        JSONArray hardEntries = (m_hardEntries != null && m_hardEntries.GetLength(0) != 0) ? m_hardEntries[leagueID] : new JSONArray() ;
        PopulatePanel(hardEntries);
        yield break;
    }

    public void PopulatePanelFriends()
    {
        // Friends mode makes PopulatePanel skip the curve lookup and re-add playerEntry instead.
        m_showFriendEntries = true;
        // Hides every pooled row first, because PopulatePanel may defer or return without touching
        // rows.
        for (int i = 1; i <= 50; i++)
        {
            string entryName = "Entry_" + string.Format("{0:d3}", i);
            RankingUIEntryContainer entry = GetEntryContainer(entryName); 
            if (entry != null)
            {
                entry.gameObject.SetActive(false);
            }
        }
        PopulatePanel(m_friendsEntries);
        int friendCount = 0;
        if (m_friendsEntries != null)
        {
            friendCount =  m_friendsEntries.Count;
        }
        int invite = GameTools.Player.InviteRemaining;
        // With fewer than 9 friends, rows from the one after the last friend up to Entry_008
        // become invite rows, so 3 friends give Entry_004 to Entry_008. With 9 or more, a single
        // invite row follows the friends.
        if (friendCount < 9)
        {
            for (int i = friendCount + 1; i < 9; i++)
            {
                string entryName = "Entry_" + string.Format("{0:d3}", i);
                RankingUIEntryContainer entry = GetEntryContainer(entryName);
                bool found = (entry != null);
                if (entry != null)
                {
                    entry.gameObject.SetActive(true);
                    entry.Initialise(null);
                    entry.SetInviteFriends();
                    entry.RemoveInvitFriendsHC();
                    invite--;
                }
            }
        }
        else
        {
            string entryName = "Entry_" + string.Format("{0:d3}", friendCount + 1);
            RankingUIEntryContainer entry = GetEntryContainer(entryName);
            if (entry != null)
            {
                entry.gameObject.SetActive(true);
                entry.Initialise(null);
                entry.SetInviteFriends();
                // In the single-row case the extra invite part is removed only when no invites
                // remain.
                if (invite <= 0)
                    entry.RemoveInvitFriendsHC();
            }
        }
    }


    public void PopulatePanel(JSONArray entryCompact)
    {
        bool isPlayerInside = false;
        // A call within one second of m_awakeTime only stores the array. For example, with awake
        // at 20.0, a call at 20.6 is retried from Update.
        if (Time.realtimeSinceStartup - 1 < m_awakeTime)
        {
            m_needPopulate = true;
            m_entriesJson = entryCompact;
            return;
        }
        ListPanel.gameObject.SetActive(true);
        ListPanel.alpha = 0;
        TweenAlpha.Begin(ListPanel.gameObject, 0.3f, 1);
        m_needPopulate = false;
        m_Entries = new List<RankingEntry>();
        if (entryCompact != null)
        {
            for (int i = 1; i < entryCompact.Count + 1; i++)
            {
                JSONNode entry = entryCompact[i - 1];
                RankingEntry newEntry = new RankingEntry(entry);
                // A case-insensitive name match marks the player's own server row.
                if (string.Compare(GameTools.Player.Name, newEntry.Name, true) == 0)
                {
                    isPlayerInside = true;
                    playerEntry = newEntry;
                }
                m_Entries.Add(newEntry);
            }
        }
        // Stays int.MaxValue in friends mode, where no rank is read from a curve.
        int realTimeRank = int.MaxValue;
        if (!m_showFriendEntries)
        {
            // Curve keys are sorted by Elo, so key 0 is the lowest sample. A player below it ranks
            // one past that sample: first key (800, 4000) and a player at 700 give 4001. Otherwise
            // the curve is evaluated at the player's Elo.
            if (m_interpolationCurves[m_currentLeagueID].keys[0].time > GameTools.Player.Elo)
            {
                realTimeRank = (int)m_interpolationCurves[m_currentLeagueID].keys[0].value + 1;
            }
            else
            {
                float evaluated = m_interpolationCurves[m_currentLeagueID].Evaluate(GameTools.Player.Elo);
                realTimeRank = (int)evaluated;
            }
        }
        else
        {
            if (playerEntry != null)
            {
                isPlayerInside = true;
                m_Entries.Add(playerEntry);
            }
        }

        if (m_Entries.Count == 0) // avoid crash if no rank ever by the user
            return;
        // Rank of the first entry minus one is the page's offset in the global ranking. A page
        // starting at rank 201 gives 200, and list position plus offset gives the global rank.
        int enduranceAddedIfNotOnline = m_Entries[0].Rank - 1;
        if (isPlayerInside)
        {
            // The first entry with Elo at or below the player's gives the player's live rank, so a
            // tied player takes that entry's rank.
            for (int i = 0; i < m_Entries.Count; i++)
            {
                // tie
                if (m_Entries[i].Elo <= GameTools.Player.Elo)
                {
                    realTimeRank = m_Entries[i].Rank;
                    break;
                }
            }
            if (!OfflineVersion.IsOffline)
            {
                playerEntry.SetParameter(realTimeRank, GameTools.Player.Elo);
                // The player's row is dropped when its rank is more than 50 past the offset, or
                // when this is not the player's league. With offset 200 and rank 260 the gap is
                // 60, so the separate out-of-list row is used instead.
                if (realTimeRank - enduranceAddedIfNotOnline > 50 || GameTools.Player.PlayerLeagueID != m_currentLeagueID)
                {
                    m_Entries.Remove(playerEntry);
                    isPlayerInside = false;
                }
            }
        }
        else
        {
            // A player row is made up only for the player's own league and only when online.
            if (GameTools.Player.PlayerLeagueID == m_currentLeagueID && !OfflineVersion.IsOffline)
            {
                bool hasBeenAdded = false;
                // place du joueur sans l'offset viendrai se mettre à la suite du classement
                if (realTimeRank < entryCompact.Count)
                {

                    int startRank = 0;
                    if (GameTools.Player.GlobalRankOnTick == 0)
                    {
                        float evaluated = 0;
                        if (m_interpolationCurves[0] != null)
                        {
                            evaluated = m_interpolationCurves[m_currentLeagueID].Evaluate(500);
                        }
                        startRank = (int)evaluated;
                        playerEntry = new RankingEntry(GameTools.Player, realTimeRank + enduranceAddedIfNotOnline, startRank + enduranceAddedIfNotOnline);
                    }
                    else
                    {
                        playerEntry = new RankingEntry(GameTools.Player, realTimeRank + enduranceAddedIfNotOnline);
                    }
                    m_Entries.Add(playerEntry);
                    hasBeenAdded = true;
                    isPlayerInside = true;
                }

                // Otherwise a player whose Elo is at least the last row's goes before the first
                // row with Elo at or below theirs. An insert at index 3 with offset 200 gives rank
                // 203.
                if (GameTools.Player.Elo >= m_Entries[m_Entries.Count - 1].Elo && hasBeenAdded == false)
                {
                    playerEntry = new RankingEntry(GameTools.Player, realTimeRank + enduranceAddedIfNotOnline);
                    for (int i = 0; i < m_Entries.Count; i++)
                    {
                        if (GameTools.Player.Elo >= m_Entries[i].Elo)
                        {
                            m_Entries.Insert(i, playerEntry);
                            playerEntry.Rank = enduranceAddedIfNotOnline + i;
                            break;
                        }
                    }
                    isPlayerInside = true;
                }
            }
        }
        // Offline the player is treated as inside the list, so the out-of-list row is not shown.
        if (OfflineVersion.IsOffline)
        {
            isPlayerInside = true;
        }
        // Uses RankingEntry.CompareTo, so higher Elo comes first.
        m_Entries.Sort();
       
        CreateUIEntries(isPlayerInside);
    }

    /// <summary>
    /// Fills rows in sorted order and hides unused pooled rows. It then sizes the panel, shows the
    /// out-of-list player row when needed, and scrolls toward the player's row.
    /// </summary>
    void CreateUIEntries(bool isPlayerInside)
    {
        // Nothing is drawn unless a draggable panel sits above the grid.
        UIDraggablePanel panel = Grid.GetComponentInParent<UIDraggablePanel>();
        if (panel == null)
            return;

        int indexPlayer = -1;
        int lastElo = -1;
        int realRank = 0;
        int enduranceAddedIfNotOnline = 0;

        if(m_Entries.Count > 0)
        {
            enduranceAddedIfNotOnline = m_Entries[0].Rank - 1;
        }
        // Entries past the fiftieth find no container and are skipped.
        for (int i = 1; i < m_Entries.Count + 1; i++)
        {
            string entryName = "Entry_" + string.Format("{0:d3}", i);

            RankingUIEntryContainer entry = GetEntryContainer(entryName);
            bool isCreation = (entry == null);

            if (entry != null)
            {
                entry.gameObject.SetActive(true);
                entry.Initialise(m_Entries[i - 1]);
                int elo = entry.GetElo();
                // Equal Elo keeps the previous displayed rank, so Elos 1500, 1400, 1400 and 1300
                // show 1, 2, 2 and 4.
                if (elo != lastElo)
                    realRank = i;
                lastElo = elo;
                entry.RankLabel.text = realRank.ToString();
                // The player's row is redrawn from local player data, and playerEntry's rank
                // becomes the displayed rank plus the page offset.
                if (string.Compare(GameTools.Player.Name, entry.GetPlayerName(), true) == 0)
                {
                    indexPlayer = i;
                    if (playerEntry != null)
                    {
                        playerEntry.Rank = realRank + enduranceAddedIfNotOnline;
                        entry.InitialiseMedal(GameTools.Player.GetAllMedals());
                        entry.InitialiseTitle(GameTools.Player.CurrentTitle); 
                        entry.InitialiseName(GameTools.Player.Name, GameTools.Player.HasHiddenItem("Gold_Name"), GameTools.Player.CurrentTitle == 600);
                        
                    }

                }
                entry.RankVariation();
                
                if (isCreation)
                {
                    m_entriesContainer.Add(entry);
                    GenericTool.SetParentNGUI(entry.gameObject,Grid.gameObject);
                    entry.transform.localPosition = Vector3.zero;
                    entry.FindParent();
                }
            }
        }

        // DESACTIVER LE RESTE     
        for (int i = m_Entries.Count + 1; i < 51; i++)
        {
            string entryName = "Entry_" + string.Format("{0:d3}", i);
            GameObject entry = null;
            Transform referenceEntry = Grid.transform.FindChild(entryName);
            bool ReferenceEntryIsFound = (referenceEntry != null);

            if (ReferenceEntryIsFound)
            {
                referenceEntry.gameObject.SetActive(false);
            }
        }

        ListPanel.gameObject.SetActive(true);
        Grid.repositionNow = true;
        panel.StopPanel();
        // Invite mode sets the shorter clip whatever the branch below does.
        if (ShowInviteFriends)
        {
            SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
        }
        // When the shown league is the player's and the player has no row, the separate container
        // shows them. Their rank comes from playerEntry when one exists, otherwise from the curve
        // at their Elo.
        if (m_currentLeagueID == GameTools.Player.PlayerLeagueID && !isPlayerInside)
        {
            SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
            OutOfListPersoContainer.SetActive(true);
            // we can hack for players below 50, when they don't appear in the ranking page
            int realTimeRank = (int)m_interpolationCurves[m_currentLeagueID].Evaluate(GameTools.Player.Elo);
            RankingUIEntryContainer entryContainer = OutOfListPersoContainer.GetComponentInChildren<RankingUIEntryContainer>();
            if (playerEntry != null)
            {
                realTimeRank = playerEntry.Rank - enduranceAddedIfNotOnline;
            }
            int startRank = 0;
            // With no recorded rank on tick, RankOnTick is seeded from the curve so the variation
            // shown has a baseline.
            if (GameTools.Player.GlobalRankOnTick == 0)
            {
                float evaluated = 0;
                if (m_interpolationCurves[0] != null)
                {
                    evaluated = m_interpolationCurves[m_currentLeagueID].Evaluate(500); // 500 is the current row ini the Elo graphe 
                }
                startRank = (int)evaluated;
                GameTools.Player.RankOnTick = startRank;
            }
            entryContainer.SetRank(realTimeRank, GameTools.Player.RankOnTick);
            entryContainer.RankVariation();
            entryContainer.RankLabel.text = realTimeRank.ToString();
            entryContainer.NameLabel.LocalisationAvailable = false; // the Player name isn't a key of localisation
            entryContainer.NameLabel.text = GameTools.Player.Name;         
            entryContainer.Initialise(GameTools.Player.Name, GameTools.Player.Elo, GameTools.Player.ColorID, GameTools.Player.CurrentTitle, GameTools.Player.GetAllMedals(), GameTools.Player.HasHiddenItem("Gold_Name"), GameTools.Player.CurrentTitle == 600);
        }
        else if(!ShowInviteFriends)
        {
            SetSizePanel(InListPanelSize, InListPanelPosition);
            OutOfListPersoContainer.SetActive(false);
        }
        Grid.repositionNow = true;
        
        // Scrolls so the player sits about five rows from the top. For the player at row 12, the
        // clip moves down and the panel moves up by 7 cell heights, which shifts the content but
        // not the visible area.
        if (indexPlayer != -1)
        {
            int positionAdjust = Mathf.Clamp(indexPlayer - 5, 0, 50);
            Vector4 clip = ListPanel.clipRange;
            clip.y -= positionAdjust * Grid.cellHeight;
            ListPanel.clipRange = clip;
            ListPanel.transform.localPosition += new Vector3(0, positionAdjust * Grid.cellHeight, 0);
        }

        ListPanel.gameObject.SetActive(true);
        
    }
    RankingUIEntryContainer GetEntryContainer(string key)
    {
        if (!containers.ContainsKey(key))
            return null;

        return containers[key];
    }

    public void SetSizePanel()
    {
        SetSizePanel(OutOfListPanelSize, OutOfListPanelPosition);
    }
    /// <summary>
    /// Sets the clip height and centre from the arguments, then puts the panel at y -50 whatever
    /// position was passed.
    /// </summary>
    private void SetSizePanel(float PanelSize, Vector3 PanelPosition)
    {
        Vector4 temp = ListPanel.clipRange;
        temp.w = PanelSize;
        temp.y = PanelPosition.y;
        ListPanel.clipRange = temp;
        ListPanel.transform.localPosition = new Vector3(0, -50, 0);
    }

    /// <summary>
    /// Records the league now shown and hides the list and the out-of-list row while loading;
    /// PopulatePanel shows the list again.
    /// </summary>
    public void DisableAllEntries(int leagueID)
    {
        OutOfListPersoContainer.SetActive(false);
        m_currentLeagueID = leagueID;
        m_hasBuildCurve = false;
        ListPanel.gameObject.SetActive(false);
        LoadingParent.SetActive(true);

    }
    /// <summary>
    /// Uses cached samples for the league when present, otherwise asks the server for 10; both
    /// paths end in CurvePointReceveid.
    /// </summary>
    public void GetCurveElo(int leagueID)
    {
        if (m_preloadedRanks.ContainsKey(leagueID))
        {
            CurvePointReceveid(new ConnectionState(), m_preloadedRanks[leagueID]);
        }
        else
        {
            NetworkWrapper.Instance.GetRanks(CurvePointReceveid, leagueID, 10);
        }
    }

    /// <summary>
    /// Each sample becomes a key at (Elo, rank), and a sample with the same Elo as the last kept
    /// key is skipped. The slope to the previous key is set as the new key's out tangent and the
    /// previous key's in tangent, so (1000, 500) then (1200, 300) gives -1. Error responses store
    /// nothing.
    /// </summary>
    private void CurvePointReceveid(ConnectionState state, JSONNode result)
    {
        int leagueID = -1;
        if (state.Status == ConnectionStateStatus.Error)
            return;
        JSONArray args = result["ranks"].AsArray;
        m_hasBuildCurve = true;
        List<Keyframe> keyframes = new List<Keyframe>();
        AnimationCurve curve = new AnimationCurve();
        for (int i = 1; i < args.Count + 1; i++)
        {
            JSONNode rank = args[i - 1];
            int elo = rank["player_elo"].AsInt;
            int realTimeRank = rank["player_rank"].AsInt;
            leagueID = rank["player_league"].AsInt;
            m_entryInLeague = realTimeRank;
            Keyframe frame = new Keyframe(elo, realTimeRank);
            if (i != 1)
            {
                Keyframe previous = keyframes[keyframes.Count - 1];
                if (previous.time == elo)
                    continue;
                frame.outTangent = (previous.value - frame.value) / (previous.time - frame.time);
                previous.inTangent = (previous.value - frame.value) / (previous.time - frame.time);
                keyframes[keyframes.Count - 1] = previous;

            }
            keyframes.Add(frame);
        }
        foreach (Keyframe keyframe in keyframes)
        {
            curve.AddKey(keyframe);
        }

        // The league comes from the last sample. The curve is stored only for IDs 0 to 3, but the
        // raw result is cached either way, and an empty sample list caches under -1.
        if (leagueID < m_interpolationCurves.Count && leagueID >= 0)
        {
            m_interpolationCurves[leagueID] = curve;
        }
        m_preloadedRanks[leagueID] = result;
    }

   /// <summary>
   /// Stores the array under the league read from its first entry and returns that ID; a null or
   /// empty array returns -1 and stores nothing.
   /// </summary>
   public int PreloadLeague(JSONArray listEntry)
    {
        if (listEntry == null || listEntry.Count == 0)
            return -1;
        JSONNode entry = listEntry[0];
        int league = entry["player_league"].AsInt;
        m_hardEntries[league] = listEntry;
        return league;
   }

    /// <summary>
    /// Clears earlier friends data first, so a null or empty array leaves the friends list empty.
    /// </summary>
    public void PreloadFriends(JSONArray listEntry)
    {
        m_friendsEntries = null;
        if (listEntry == null || listEntry.Count == 0)
            return;

        JSONNode entry = listEntry[0];
        int league = entry["player_league"].AsInt;
        m_friendsEntries = listEntry;
    }
    public void IniviteFriends()
    {
        FacebookManager.InviteFriends();
    }


}
