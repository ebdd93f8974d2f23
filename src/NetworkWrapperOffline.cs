/*
 * Overrides the NetworkWrapper request API with local versions that make no network call. Most
 * overrides return at once without doing anything. A few call the caller's handler right away with
 * a SimpleJSON node parsed from a fixed string, and some of those strings are filled in from local
 * state. OldCreateAccount stores the chosen color in m_colorID. Later replies read that color
 * back: the opponent list leaves out the entry of that color, and the pulled profile reports it.
 * Scores are kept in scores.txt under Application.persistentDataPath: StoreGame rewrites the file
 * after a won game that beats the stored best, and GetTopsByLeague reads it back through
 * LoadListRanking to build a league table.
 */
using System;
using System.Collections.Generic;
using BestHTTP.Extensions;
using SimpleJSON;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Each method that replies does so synchronously, calling the handler before it returns and
/// passing a freshly constructed ConnectionState. Methods with empty bodies never call their
/// handler, so a caller waiting on a callback from one of them waits forever.
/// </summary>
public class NetworkWrapperOffline : NetworkWrapper
{
    /// <summary>
    /// Nothing is set up here, so m_colorID keeps its default of zero until OldCreateAccount
    /// assigns it.
    /// </summary>
    public NetworkWrapperOffline()
    {
    }

    /// <summary>
    /// Returns without touching the handler, so no boost reply reaches the caller and no boost
    /// state changes.
    /// </summary>
    internal override void ActivateBoost(string boostID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Purchases are ignored: the item list is not read and the handler is not invoked.
    /// </summary>
    public override void Buy(List<int> items, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Order creation does nothing here; the handler is not called, so no order id comes back for
    /// GetOrderRewards or MobileValidateOrder to use.
    /// </summary>
    public override void CreateOrder(JSONArray datas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void SendPushToken(string pushToken)
    {
    }

    internal override void GetCardBoss(int index)
    {
    }

    public override void SetGameCenterID(string gameCenterID)
    {
    }

    /// <summary>
    /// Daily quest progress is dropped: none of id, variableCount or state is stored, and the
    /// handler is not called.
    /// </summary>
    public override void UpdateDailyQuest(string id, int variableCount, int state, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    internal override void CollectCard(string itemId, int cardId)
    {
    }

    public override void ConnectPlayer(string playerName, string hash)
    {
    }

    /// <summary>
    /// The handler is not called and no local record is removed; scores.txt keeps any entries under
    /// that name.
    /// </summary>
    public override void DeletePlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Delegates to OldCreateAccount, so finalizing has the same effects: the user name and hash
    /// are written to OfflineVersion, the color is stored and persisted, and the handler gets a
    /// success reply at once. The handler is invoked without a null check, so passing null throws a
    /// NullReferenceException.
    /// </summary>
    public override void FinalizeAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
        OldCreateAccount(username, colorID, handler);
    }

    public override void GetArticleID(List<int> iList, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    internal override void GetColorWarState(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void GetBoosterInCategory(int categoryName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void GetBoosterInCategoryKey(string categoryName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    internal override void GetCard(int tileIndex)
    {
    }

    public override void GetFacebookLinkedAccount(string accessToken, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// The friend list is not read and the handler is not called, so no friends ranking is
    /// produced.
    /// </summary>
    public override void GetFriendsRanking(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, List<SocialFriend> friendList)
    {
    }

    /// <summary>
    /// No hash is produced and the handler is not called. The only hash set here is the fixed
    /// string that OldCreateAccount writes to OfflineVersion.Hash.
    /// </summary>
    public override void GetHash(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void GetMyPieces(int territoryID, int circleIndex)
    {
    }

    public override void GetOrderRewards(int orderID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Returns without calling the handler; PullPlayer is the method that answers with profile
    /// data.
    /// </summary>
    public override void GetPlayer(string playerName, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Builds a list of canned opponent profiles, one per color, and leaves out the profile whose
    /// color matches m_colorID. The filter reads the m_colorID field set by OldCreateAccount, not
    /// the colorId argument. With m_colorID 3, the Pink block is skipped and the other five are
    /// appended. A value matching no block, such as 7, leaves all six in the list.
    /// </summary>
    public override void GetRandomPlayers(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int colorId)
    {
        // Opens the reply object with status 0 and an open list array; each guarded block below
        // appends one complete object followed by a comma.
        string result = "{\"status\":0,\"list\":[";

        // Skipped when m_colorID is 5, which is the value in this entry's own color field. Each
        // later block follows the same rule with its own color value.
        if (m_colorID != 5)
            result += "{\"name\":\"Purple\",\"id\":\"949\",\"level\":\"10\",\"xp\":\"3000\",\"money\":\"830\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"9\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":6},{\"id\":0},{\"id\":0},{\"id\":9},{\"id\":0},{\"id\":0},{\"id\":6},{\"id\":0},{\"id\":0}]},\"1\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":9},{\"id\":9},{\"id\":0},{\"id\":0},{\"id\":0}]}}\",\"map_id\":null,\"map_unlocked\":\"0 0 0 0 0 0 0 0 0 \",\"success\":\"{\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":0,\"state_id\":1,\"local_variable\":10},\"AP001\":{\"current_step\":0,\"state_id\":1,\"local_variable\":7},\"AP025\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":2},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":0,\"state_id\":1,\"local_variable\":0},\"AD001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD000\":{\"current_step\":0,\"state_id\":1,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"20\",\"color\":\"5\",\"items\":\"{\"id0\":{\"count\":3},\"id1\":{\"count\":0},\"id2\":{\"count\":0},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":3},\"id6\":{\"count\":0},\"id7\":{\"count\":0},\"id8\":{\"count\":3},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":0},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":0},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":23},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"2\"},\"id1\":{\"count\":\"0\"},\"id2\":{\"count\":\"1\"},\"id3\":{\"count\":\"1\"},\"id4\":{\"count\":\"0\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"0\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"2\"},\"id13\":{\"count\":\"3\"},\"id14\":{\"count\":\"1\"},\"id15\":{\"count\":\"1\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433331064 5 5 2 1433331064 5 5 3 1433331064 5 5 4 1433331064 5 5 6 1433331064 5 5 7 1433331064 5 5 9 1433331064 5 5\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]},";

        // Skipped when m_colorID is 3. This entry's color field is "3", so a player who picked
        // color 3 never sees it.
        if (m_colorID != 3)
            result += "{\"name\":\"Pink\",\"id\":\"948\",\"level\":\"6\",\"xp\":\"1000\",\"money\":\"346\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"1\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":1},{\"id\":1},{\"id\":2},{\"id\":2},{\"id\":2}]}}\",\"map_id\":null,\"map_unlocked\":\"0 1 0 0 0 0 0 0 0 \",\"success\":\"{\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":6},\"AP001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":3},\"AP025\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"20\",\"color\":\"3\",\"items\":\"{\"id0\":{\"count\":3},\"id1\":{\"count\":5},\"id2\":{\"count\":0},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":0},\"id6\":{\"count\":0},\"id7\":{\"count\":0},\"id8\":{\"count\":0},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":0},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":0},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":27},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"1\"},\"id1\":{\"count\":\"0\"},\"id2\":{\"count\":\"0\"},\"id3\":{\"count\":\"0\"},\"id4\":{\"count\":\"0\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"1\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"1\"},\"id13\":{\"count\":\"1\"},\"id14\":{\"count\":\"0\"},\"id15\":{\"count\":\"0\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433334403 5 5 2 1433334403 5 5 3 1433334403 5 5 4 1433334403 5 5 6 1433334403 5 5 7 1433334403 5 5 9 1433334403 5 5\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]},";

        // Skipped when m_colorID is 4. Unlike the other entries, this one also carries status and
        // time_server keys inside the player object.
        if (m_colorID != 4)
            result += "{\"name\":\"Orange\",\"status\":0,\"time_server\":{},\"id\":\"947\",\"level\":\"16\",\"xp\":\"9874\",\"money\":\"335\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"2\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":1},{\"id\":1},{\"id\":1},{\"id\":0},{\"id\":0}]},\"3\":{\"difficulty\":2,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":9},{\"id\":0},{\"id\":0},{\"id\":12},{\"id\":0},{\"id\":0},{\"id\":3},{\"id\":0},{\"id\":0}]},\"9\":{\"difficulty\":3,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":7},{\"id\":0},{\"id\":0}]}}\",\"map_id\":null,\"map_unlocked\":\"0 0 2 0 0 0 0 0 6 \",\"success\":\"{\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":5},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":1,\"state_id\":0,\"local_variable\":16},\"AP001\":{\"current_step\":2,\"state_id\":0,\"local_variable\":17},\"AP025\":{\"current_step\":0,\"state_id\":1,\"local_variable\":30},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":1,\"state_id\":0,\"local_variable\":2},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":3},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":1,\"state_id\":2,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":1,\"state_id\":2,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":1,\"state_id\":2,\"local_variable\":0},\"AD001\":{\"current_step\":1,\"state_id\":2,\"local_variable\":0},\"AD000\":{\"current_step\":1,\"state_id\":2,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"20\",\"color\":\"4\",\"items\":\"{\"id0\":{\"count\":10},\"id1\":{\"count\":5},\"id2\":{\"count\":3},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":3},\"id6\":{\"count\":3},\"id7\":{\"count\":0},\"id8\":{\"count\":3},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":12},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":5},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":21},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"4\"},\"id1\":{\"count\":\"3\"},\"id2\":{\"count\":\"2\"},\"id3\":{\"count\":\"1\"},\"id4\":{\"count\":\"1\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"2\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"3\"},\"id13\":{\"count\":\"4\"},\"id14\":{\"count\":\"1\"},\"id15\":{\"count\":\"1\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":5,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433416796 5 5 2 1433416869 2 2 3 1433416962 2 2 4 1433416796 5 5 6 1433416796 5 5 7 1433416796 5 5 9 1433416863 2 2\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]},";

        // Skipped when m_colorID is 2, matching this entry's color field "2".
        if (m_colorID != 2)
            result += "{\"name\":\"Yellow\",\"id\":\"946\",\"level\":\"7\",\"xp\":\"1600\",\"money\":\"943\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"3\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":0},{\"id\":0}]}}\",\"map_id\":null,\"map_unlocked\":\"0 0 0 0 0 0 0 0 0 \",\"success\":\"{\"AP001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":2},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP025\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":7},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"20\",\"color\":\"2\",\"items\":\"{\"id0\":{\"count\":8},\"id1\":{\"count\":0},\"id2\":{\"count\":0},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":0},\"id6\":{\"count\":0},\"id7\":{\"count\":0},\"id8\":{\"count\":0},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":0},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":0},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":31},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"2\"},\"id1\":{\"count\":\"0\"},\"id2\":{\"count\":\"0\"},\"id3\":{\"count\":\"0\"},\"id4\":{\"count\":\"0\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"0\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"1\"},\"id13\":{\"count\":\"0\"},\"id14\":{\"count\":\"0\"},\"id15\":{\"count\":\"0\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433333773 5 5 2 1433333773 5 5 3 1433333773 5 5 4 1433333773 5 5 6 1433333773 5 5 7 1433333773 5 5 9 1433333773 5 5\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]},";

        // Skipped when m_colorID is 1. This entry reports tutorial_step "17" where the first four
        // entries report "20".
        if (m_colorID != 1)
            result += "{\"name\":\"Green\",\"id\":\"945\",\"level\":\"13\",\"xp\":\"5200\",\"money\":\"1763\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"2\":{\"difficulty\":2,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":12},{\"id\":12},{\"id\":12},{\"id\":6},{\"id\":0},{\"id\":0}]},\"1\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":9},{\"id\":12},{\"id\":12},{\"id\":0},{\"id\":12},{\"id\":12}]}}\",\"map_id\":null,\"map_unlocked\":\"0 2 0 0 0 0 0 0 0 \",\"success\":\"{\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":0,\"state_id\":1,\"local_variable\":13},\"AP001\":{\"current_step\":0,\"state_id\":1,\"local_variable\":8},\"AP025\":{\"current_step\":0,\"state_id\":1,\"local_variable\":20},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":0,\"state_id\":1,\"local_variable\":1},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":2},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":0,\"state_id\":1,\"local_variable\":0},\"AD001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD000\":{\"current_step\":0,\"state_id\":1,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"17\",\"color\":\"1\",\"items\":\"{\"id0\":{\"count\":0},\"id1\":{\"count\":0},\"id2\":{\"count\":0},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":3},\"id6\":{\"count\":0},\"id7\":{\"count\":0},\"id8\":{\"count\":3},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":10},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":0},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":20},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"0\"},\"id1\":{\"count\":\"2\"},\"id2\":{\"count\":\"1\"},\"id3\":{\"count\":\"1\"},\"id4\":{\"count\":\"0\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"0\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"2\"},\"id13\":{\"count\":\"4\"},\"id14\":{\"count\":\"1\"},\"id15\":{\"count\":\"1\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433333664 3 3 2 1433333644 3 3 3 1433333172 5 5 4 1433333172 5 5 6 1433333172 5 5 7 1433333172 5 5 9 1433333172 5 5\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]},";

        // Skipped when m_colorID is 0. This is the last block, so its string ends without a
        // trailing comma.
        if (m_colorID != 0)
            result += "{\"name\":\"Blue\",\"id\":\"944\",\"level\":\"9\",\"xp\":\"2600\",\"money\":\"275\",\"logo\":null,\"elo\":\"500\",\"map_informations\":\"{\"2\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":0},{\"id\":1},{\"id\":1},{\"id\":1},{\"id\":6},{\"id\":0},{\"id\":0}]}}\",\"map_id\":null,\"map_unlocked\":\"0 0 0 0 0 0 0 0 0 \",\"success\":\"{\"AA099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP099\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":9},\"AP001\":{\"current_step\":0,\"state_id\":1,\"local_variable\":5},\"AP025\":{\"current_step\":0,\"state_id\":1,\"local_variable\":10},\"AP024\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AP002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD015\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD002\":{\"current_step\":0,\"state_id\":1,\"local_variable\":0},\"AD001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AD000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA023\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA022\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA021\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA020\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA019\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA018\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA017\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA016\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA014\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA013\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA012\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA011\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA010\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA009\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA008\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA007\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA006\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA005\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA004\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA003\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA002\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA001\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0},\"AA000\":{\"current_step\":0,\"state_id\":0,\"local_variable\":0}}\",\"tutorial_step\":\"17\",\"color\":\"0\",\"items\":\"{\"id0\":{\"count\":3},\"id1\":{\"count\":0},\"id2\":{\"count\":0},\"id3\":{\"count\":0},\"id4\":{\"count\":0},\"id5\":{\"count\":3},\"id6\":{\"count\":0},\"id7\":{\"count\":0},\"id8\":{\"count\":0},\"id9\":{\"count\":0},\"id10\":{\"count\":0},\"id11\":{\"count\":0},\"id12\":{\"count\":0},\"id13\":{\"count\":0},\"id14\":{\"count\":0},\"id15\":{\"count\":0},\"id16\":{\"count\":0},\"id17\":{\"count\":0},\"id18\":{\"count\":0},\"id19\":{\"count\":0}}\",\"data\":{\"ToolTipsId\":31},\"clothing\":null,\"techtree\":\"{\"id0\":{\"count\":\"2\"},\"id1\":{\"count\":\"0\"},\"id2\":{\"count\":\"1\"},\"id3\":{\"count\":\"0\"},\"id4\":{\"count\":\"0\"},\"id5\":{\"count\":\"0\"},\"id6\":{\"count\":\"0\"},\"id7\":{\"count\":\"0\"},\"id8\":{\"count\":\"0\"},\"id9\":{\"count\":\"0\"},\"id10\":{\"count\":\"0\"},\"id11\":{\"count\":\"0\"},\"id12\":{\"count\":\"1\"},\"id13\":{\"count\":\"2\"},\"id14\":{\"count\":\"1\"},\"id15\":{\"count\":\"1\"},\"id16\":{\"count\":\"0\"}}\",\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433332453 5 5 2 1433333108 3 3 3 1433332453 5 5 4 1433332453 5 5 6 1433332453 5 5 7 1433332453 5 5 9 1433332453 5 5\",\"rank\":{\"league\":\"35\",\"global\":\"51\"},\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]}";

        // Closes the list array and the outer object opened at the start of the method.
        result += "]}";

        // Parses the assembled text once and hands the resulting node to the handler before
        // returning; nothing is cached between calls.
        handler(new HttpServiceJSONCall.ConnectionState(), JSON.Parse(result));
    }

    /// <summary>
    /// Replies at once with a fixed table of ten ranked players whose player_rank runs from 1 to 10
    /// in list order. The reply does not change with pointCount.
    /// </summary>
    public override void GetRanks(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int league, int pointCount = 10)
    {
        // Only the tenth entry takes its player_league from the league argument; the other nine
        // always say "1". For example, league 3 gives nine entries with league "1" followed by one
        // with league "3".
        handler.Invoke(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"status\":0,\"ranks\":[{\"player_id\":\"363\",\"player_name\":\"RedFalcon\",\"player_level\":\"10\",\"player_xp\":\"3050\",\"player_elo\":\"1148\",\"player_color\":\"5\",\"player_league\":\"1\",\"player_rank\":\"1\",\"player_global_rank\":\"7\"},{\"player_id\":\"855\",\"player_name\":\"ferfr\",\"player_level\":\"39\",\"player_xp\":\"140\",\"player_elo\":\"1009\",\"player_color\":\"0\",\"player_league\":\"1\",\"player_rank\":\"2\",\"player_global_rank\":\"8\"},{\"player_id\":\"618\",\"player_name\":\"BlueTiger\",\"player_level\":\"34\",\"player_xp\":\"152976\",\"player_elo\":\"993\",\"player_color\":\"2\",\"player_league\":\"1\",\"player_rank\":\"3\",\"player_global_rank\":\"9\"},{\"player_id\":\"448\",\"player_name\":\"GreenOwl\",\"player_level\":\"14\",\"player_xp\":\"7060\",\"player_elo\":\"890\",\"player_color\":\"0\",\"player_league\":\"1\",\"player_rank\":\"4\",\"player_global_rank\":\"10\"},{\"player_id\":\"841\",\"player_name\":\"csdcdfccf\",\"player_level\":\"30\",\"player_xp\":\"1\",\"player_elo\":\"885\",\"player_color\":\"0\",\"player_league\":\"1\",\"player_rank\":\"5\",\"player_global_rank\":\"11\"},{\"player_id\":\"767\",\"player_name\":\"GreyWolf\",\"player_level\":\"0\",\"player_xp\":\"0\",\"player_elo\":\"883\",\"player_color\":\"1\",\"player_league\":\"1\",\"player_rank\":\"6\",\"player_global_rank\":\"12\"},{\"player_id\":\"847\",\"player_name\":\"AttackMe\",\"player_level\":\"12\",\"player_xp\":\"4800\",\"player_elo\":\"882\",\"player_color\":\"5\",\"player_league\":\"1\",\"player_rank\":\"7\",\"player_global_rank\":\"13\"},{\"player_id\":\"781\",\"player_name\":\"TestDrop--\",\"player_level\":\"8\",\"player_xp\":\"2395\",\"player_elo\":\"869\",\"player_color\":\"1\",\"player_league\":\"1\",\"player_rank\":\"8\",\"player_global_rank\":\"14\"},{\"player_id\":\"866\",\"player_name\":\"Tutomoon2\",\"player_level\":\"10\",\"player_xp\":\"3056\",\"player_elo\":\"838\",\"player_color\":\"1\",\"player_league\":\"1\",\"player_rank\":\"9\",\"player_global_rank\":\"15\"},{\"player_id\":\"869\",\"player_name\":\"TestPillage\",\"player_level\":\"9\",\"player_xp\":\"2690\",\"player_elo\":\"825\",\"player_color\":\"1\",\"player_league\":\"" + league + "\",\"player_rank\":\"10\",\"player_global_rank\":\"16\"}]}"));
    }

    public override void GetShopApiKey(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void GetShopCategoriesList(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Builds a league table from the locally saved scores. Only records whose stored difficulty,
    /// minus one, equals leagueID are included.
    /// </summary>
    public override void GetTopsByLeague(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, int leagueID, int limit)
    {
        // Reads scores.txt afresh on every call; when the file does not exist, the list is empty
        // and the reply carries an empty list.
        var data = LoadListRanking();

        // Starts the reply with status 0 and an open list array; entries are appended below and
        // the array is closed after the loop.
        string result = "{\"status\":0,\"list\":[";

        // Rank counter shared by player_rank and player_global_rank. It starts at 0 and advances
        // only for records that pass the league test.
        int nextIndex = 0;
        // Records are visited in file order, which is the order StoreGame appended them, not
        // sorted by score.
        foreach (var elem in data)
        {
            // The stored difficulty is offset by one against the league id: leagueID 0 selects
            // records with Difficulty 1, and leagueID 2 selects Difficulty 3. Records stored with
            // Difficulty 0 match only a leagueID of -1.
            if (elem.Difficulty - 1 == leagueID)
            {
                // Only the name, the score (placed in player_elo), the league and the rank vary
                // per entry; id, level, xp and color are fixed values shared by every entry.
                result += "{\"player_id\":\"363\",\"player_name\":\"" + elem.Name + "\",\"player_level\":\"10\",\"player_xp\":\"3050\",\"player_elo\":\"" + elem.Score + "\",\"player_color\":\"5\",\"player_league\":\"" + leagueID + "\",\"player_rank\":\"" + nextIndex + "\",\"player_global_rank\":\"" + nextIndex + "\"}";
                // Trace: with records A(1,200), B(2,500), C(1,300) and leagueID 0, A gets rank 0
                // and C gets rank 1, and B is skipped without advancing the counter.
                nextIndex++;
            }
        }


        result += "]}";
        // The parsed table goes straight to the handler before the method returns.
        handler(new HttpServiceJSONCall.ConnectionState(), JSONNode.Parse(result));
    }

    /// <summary>
    /// Receipts are not validated and the handler is not called.
    /// </summary>
    public override void MobileValidateOrder(string receipt, int orderID, string currency, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// The success array is discarded. The optional handler is never invoked, whether or not it is
    /// null.
    /// </summary>
    public override void ModifySuccess(JSONArray succesArray, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    /// <summary>
    /// Creates the offline account entirely in memory and preferences, then reports success. The
    /// handler must not be null, because it is invoked directly.
    /// </summary>
    internal override void OldCreateAccount(string username, int colorID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
        // OfflineVersion receives the user name as passed, with no trimming or validation.
        OfflineVersion.UserName = username;
        // The stored hash is the same fixed string that is returned as security_hash in the reply
        // below, so the two always agree.
        OfflineVersion.Hash = "OFFLINE_SECURITY_HASH_PLACEHOLDER";
        // Assigned before the handler runs, so a handler that immediately lists opponents or pulls
        // the player already sees the new color. The field is per instance and is not reloaded, so
        // a new NetworkWrapperOffline starts again at 0.
        m_colorID = colorID;
        // Persists the color across sessions through PlayerPrefsX under the key "PlayerColor",
        // converting the index with ColorTool.GetColorFromIndex. Only the converted color is saved
        // there, not the index itself.
        PlayerPrefsX.SetColor("PlayerColor", ColorTool.GetColorFromIndex(m_colorID));
        // Success reply with status 0, a fixed id and the same hash string stored above.
        handler.Invoke(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"status\":0,\"id\":938,\"security_hash\":\"OFFLINE_SECURITY_HASH_PLACEHOLDER\"}"));
    }

    public override void PillagePieces(int defenderID, int territoryID, int circleIndex)
    {
    }

    /// <summary>
    /// Ping never answers, because the handler is not invoked.
    /// </summary>
    public override void Ping(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void PreCreatePlayer()
    {
    }

    /// <summary>
    /// Returns a fixed starting profile regardless of playerName and hash: level 1, xp 0, money 0,
    /// tutorial_step 50 and mostly null collections.
    /// </summary>
    public override void PullPlayer(string playerName, string hash, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
        // The only variable part is the color, taken from m_colorID. After OldCreateAccount with
        // colorID 2, the reply contains "color":"2"; if no account was created on this instance,
        // it reports "0".
        handler.Invoke(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"status\":0,\"time_server\":{},\"id\":\"939\",\"level\":\"1\",\"xp\":\"0\",\"money\":\"0\",\"logo\":null,\"elo\":\"500\",\"map_informations\":null,\"map_id\":null,\"map_unlocked\":null,\"success\":null,\"tutorial_step\":50,\"color\":\"" + m_colorID + "\",\"items\":null,\"data\":[],\"clothing\":null,\"techtree\":null,\"mercenaries\":null,\"current_mercenary\":null,\"hard_currency\":0,\"collection\":null,\"hidden_collection\":null,\"pillaging_pieces\":\"7 1 1433168232 5 5 2 1433168232 5 5 3 1433168232 5 5 4 1433168232 5 5 6 1433168232 5 5 7 1433168232 5 5 9 1433168232 5 5\",\"rank\":null,\"unviewed\":[],\"external_id\":null,\"external_type\":null,\"current_title\":null,\"current_grade_medals\":null,\"current_boost\":[]}"));
    }

    public override void SendEvent(List<KeyValuePair<string, object>> parameters)
    {
    }

    public override void SetFacebookID(string facebookID)
    {
    }

    /// <summary>
    /// Key and data are not stored, so values set here do not appear in later PullPlayer replies.
    /// </summary>
    public override void SetPlayerData(string playerName, string hash, string key, object datas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    public override void SetTutorialStep(string playerName, string hash, int key)
    {
    }

    public override void SetUnlockedTerritories(string territories)
    {
    }

    /// <summary>
    /// Starts an attack with a fixed reply: status 0 and a current_drop holding a single entry
    /// keyed "3". The defender, eloLostIfLeave and areaID arguments do not affect it.
    /// </summary>
    public override void StartAttack(int defender, int eloLostIfLeave, int areaID, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
        // The handler is called before the method returns; passing a null handler throws a
        // NullReferenceException.
        handler.Invoke(new HttpServiceJSONCall.ConnectionState(), JSON.Parse("{\"current_drop\":{\"3\":{\"rarity\":2,\"item_id\":\"02\",\"card_id\":2}},\"status\":0}"));
    }

    /// <summary>
    /// Records the player's best score per difficulty in scores.txt after a win. The file is
    /// rewritten only when a new record is created or an existing one is beaten. The handler is
    /// never called, whether or not it is null.
    /// </summary>
    public override void StoreGame(GameStoreDatas gameDatas, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
        // Writes the win flag to standard output before the early return below.
        Console.WriteLine("try to store " + gameDatas.Win);
        // Losses return right away and leave scores.txt untouched.
        if (!gameDatas.Win)
        {
            return;
        }

        // Loads every stored record, including those of other names and difficulties, because the
        // whole list is rewritten below.
        var data = LoadListRanking();

        // Ends up as the record to save, or null when nothing needs writing.
        OfflineRankingInfo player = null;
        // If several records match, the last one in file order is kept, because each match
        // overwrites the previous.
        foreach (var elem in data)
        {
            // The name comparison is exact and case-sensitive against GameTools.GetPlayerPseudo().
            // Names were cut at the first "@" when loaded, so a pseudo containing "@" never
            // matches its own stored record. The enum cast and back leaves a plain integer
            // comparison with DifficultyIndex.
            if (elem.Name == GameTools.GetPlayerPseudo() && CommonLoader.Instance.DifficultyIndex == (int)((Difficulty)elem.Difficulty))
            {
                player = elem;
            }
        }

        // No record yet for this name and difficulty: a new one is created with the current total
        // and appended, so any first win causes a write.
        if (player == null)
        {
            player = new OfflineRankingInfo();
            player.Name = GameTools.GetPlayerPseudo();
            // Stores DifficultyIndex unconverted; GetTopsByLeague later subtracts one from it to
            // compare with a league id.
            player.Difficulty = (int)CommonLoader.Instance.DifficultyIndex;
            // The score comes from ScoringLevel.MapScoringData.TotalPoints as it stands at the
            // moment of the call.
            player.Score = ScoringLevel.MapScoringData.TotalPoints;
            data.Add(player);
        }
        else if(ScoringLevel.MapScoringData.TotalPoints > player.Score)
        {
            // Replaces a beaten best: a stored 300 followed by a new 450 becomes 450, and the file
            // is rewritten.
            player.Score = ScoringLevel.MapScoringData.TotalPoints;
        }
        else
        {
            // An equal or lower total counts as no improvement. A stored 300 followed by 300 or
            // 200 leaves the file as it was.
            player = null;
        }

        Console.WriteLine("try to store 1 ");
        // A non-null player means the list changed, either by an added record or a raised score.
        if (player != null)
        {
            Console.WriteLine("try to store 2 ");
            // Must stay the same path that LoadListRanking reads, or saved scores would never show
            // in the league table.
            var path = System.IO.Path.Combine(Application.persistentDataPath, "scores.txt");
            // Logs the target path and the number of records about to be written.
            Console.WriteLine("writr " + path + " " + data.Count);

            // With no existing file there is nothing to back up, and OpenWrite creates the file.
            if (File.Exists(path))
            {
                // Keeps the previous contents as "scores.txtold" beside it, overwriting any
                // earlier backup.
                File.Copy(path, path + "old", true);
                // File.OpenWrite does not truncate an existing file, so deleting it first stops a
                // shorter new list from leaving old trailing bytes that LoadListRanking would read
                // back as extra lines.
                File.Delete(path);
            }

            // The using block disposes the stream when writing ends, including when a write
            // throws.
            using (var fileStream = File.OpenWrite(path))
            {
                // Writes every record in list order, so existing records keep their positions and
                // a new record goes last.
                foreach (var line in data)
                {
                    // One line per record in the form name/-/difficulty/-/score, the exact layout
                    // LoadListRanking splits. For example, a record named abc at difficulty 2 with
                    // 450 points becomes abc/-/2/-/450.
                    fileStream.WriteLine(line.Name + "/-/" + line.Difficulty + "/-/" + line.Score);
                }
            }
        }
    }

    /// <summary>
    /// This overload records nothing and never calls its handler; only the GameStoreDatas overload
    /// above saves scores.
    /// </summary>
    public override void StoreGame(bool win, int attackerID, int defenderID, JSONNode infos, JSONNode stats, string destructions, int offsetEloAttaquer, int offsetEloDefender, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    /// <summary>
    /// The key/value pairs are not read, so player updates through this call have no local effect.
    /// </summary>
    public override void UpdatePlayer(Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler, params KeyValuePair<string, object>[] keyValues)
    {
    }

    public override void UpdatePlayerCollection(JSONNode collection)
    {
    }

    public override void UpdatePlayerColor(string playerName, int colorId, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    public override void UpdatePlayerHiddenCollection(JSONNode hiddenCollection)
    {
    }

    /// <summary>
    /// The inventory is discarded and the optional handler is left uncalled.
    /// </summary>
    public override void UpdatePlayerInventory(JSONNode inventory, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    public override void UpdatePlayerMap(string extensions, JSONNode levelDescription, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    public override void UpdatePlayerMapUnlocked(string extensions, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    /// <summary>
    /// Money is not stored locally, so PullPlayer keeps reporting a money value of "0".
    /// </summary>
    public override void UpdatePlayerMoney(int money, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    public override void UpdatePlayerTechtree(JSONNode techtree, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler = null)
    {
    }

    /// <summary>
    /// Level and xp are dropped; PullPlayer always reports level 1 and xp 0.
    /// </summary>
    public override void UpdatePlayerXP(int level, int xp, Action<HttpServiceJSONCall.ConnectionState, JSONNode> handler)
    {
    }

    /// <summary>
    /// Parses scores.txt into one OfflineRankingInfo per line, in file order. It is shared by
    /// StoreGame, which rewrites the list, and GetTopsByLeague, which filters it.
    /// </summary>
    private List<OfflineRankingInfo> LoadListRanking()
    {
        // A missing file yields this empty list, which lets the first win create the file and
        // makes GetTopsByLeague return an empty table.
        var ret = new List<OfflineRankingInfo>();
        // Same location StoreGame writes to; both build it from Application.persistentDataPath and
        // "scores.txt".
        var path = System.IO.Path.Combine(Application.persistentDataPath, "scores.txt");
        if (File.Exists(path))
        {
            // Reads the whole file at once; every line, including a blank last line, is parsed
            // below.
            var lines = File.ReadAllLines(path);

            // Parsing has no try/catch, so any exception raised for a line stops the load and
            // propagates to the caller, either StoreGame or GetTopsByLeague.
            foreach (var itemString in lines)
            {
                var item = new OfflineRankingInfo();
                // "/-/" contains no regex metacharacters, so the split is literal. For example,
                // abc/-/2/-/450 gives abc, 2 and 450, and any fields after the third are ignored.
                var displayData = Regex.Split(itemString, "/-/");
                var name = displayData[0];
                // Only the text before the first "@" is kept as the name: abc@def/-/1/-/300 loads
                // as abc. The shortened name is what StoreGame writes back on its next rewrite.
                if (name.Contains("@"))
                {
                    name = name.Split('@')[0];
                }
                item.Name = name;
                // A line with no separator, such as an empty line, has no second field, so
                // indexing it throws IndexOutOfRangeException. A non-numeric field makes
                // Int32.Parse throw FormatException.
                item.Difficulty = Int32.Parse(displayData[1]);
                // The third field is parsed the same way; a line with only one separator throws
                // here from the missing index.
                item.Score = Int32.Parse(displayData[2]);
                ret.Add(item);
            }
        }

        return ret;
    }

    /// <summary>
    /// Holds one parsed scores.txt line, the unit StoreGame matches and updates and GetTopsByLeague
    /// filters and ranks.
    /// </summary>
    class OfflineRankingInfo
    {
        /// <summary>
        /// Name as loaded, already cut at the first "@"; StoreGame compares it exactly with the
        /// player's pseudo.
        /// </summary>
        public string Name;
        /// <summary>
        /// The DifficultyIndex saved by StoreGame. GetTopsByLeague matches it against leagueID + 1.
        /// </summary>
        public int Difficulty;
        /// <summary>
        /// The best TotalPoints recorded for this name and difficulty, reported as player_elo in
        /// the league table.
        /// </summary>
        public int Score;
    }

    /// <summary>
    /// Color index chosen at account creation. GetRandomPlayers uses it to drop the matching
    /// opponent and PullPlayer reports it; it is 0 until OldCreateAccount runs.
    /// </summary>
    int m_colorID;
}
