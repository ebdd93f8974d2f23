/*
 * Holds one player's ranking row, built either from a server JSON entry or from a live
 * NetworkPlayer. It keeps the previous rank next to the current one so rank movement can be shown.
 * Every constructor and SetParameter set SortParameter equal to Elo, and CompareTo orders by it in
 * descending order.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class RankingEntry : System.IComparable<RankingEntry>
{
    public int Elo;
    public int SortParameter;
    public string Name;
    public int Rank;
    public int OlderRank;
    public JSONNode JsonNode;
    public int TitleID;
    public List<int> MedalsID;
    public HiddenCollectionManager HiddenCollection;

    public RankingEntry(JSONNode entry)
    {
        JsonNode = entry;
        Elo = entry["player_elo"].AsInt;
        Rank = entry["player_global_rank"].AsInt;
        Name = entry["player_name"];
        // Title and medals are read only when their nodes compare non-null; otherwise TitleID
        // stays 0 and MedalsID stays null.
        if (entry["player_current_title"] != null)
        {
            TitleID = entry["player_current_title"].AsInt;
        }
        if (entry["player_current_grade_medals"] != null)
        {
            MedalsID = StringToInts(entry["player_current_grade_medals"]);
        }
        // A literal "Null" previous rank means no earlier rank, so the entry shows no movement.
        if (entry["player_older_global_rank"] == "Null")
        {
            OlderRank = Rank;
        }
        else
        {
            OlderRank = entry["player_older_global_rank"].AsInt;
        }
        HiddenCollection = new HiddenCollectionManager(entry["player_hidden_collection"]);
        SortParameter = Elo;
    }

    /// <summary>
    /// Runs the two-argument constructor first, then replaces OlderRank with the given start rank.
    /// </summary>
    public RankingEntry(NetworkPlayer player, int realTimeRank, int StartRank) : this(player, realTimeRank)
    {
        OlderRank = StartRank;
    }

    public RankingEntry(NetworkPlayer player, int realTimeRank)
    {
        Name = player.Name;
        Elo = player.Elo;
        SortParameter = Elo;
        // A GlobalRankOnTick of 0 counts as no recorded rank, so the old rank falls back to the
        // live one.
        if (player.GlobalRankOnTick == 0)
        {
            OlderRank = realTimeRank;
        }
        else
        {
            OlderRank = player.GlobalRankOnTick;
        }
        Rank = realTimeRank;
    }


    public bool colorName
    {
        get
        {
            if (HiddenCollection == null)
                return false;
            return HiddenCollection.HasItem("Gold_Name");
        }
    }

    List<int> StringToInts(string strList)
    {
        List<int> MedalsID = new List<int>();
        // Reads a space-separated list: "3 7 12" gives [3, 7, 12]. Empty input or the text "null"
        // gives an empty list. int.Parse throws on a token that is not a number.
        if (!string.IsNullOrEmpty(strList) && strList != "null")
        {
            string[] ids = strList.Split(new char[1] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            string i;
            int id;
            for (int index = 0; index < ids.Length; index++)
            {
                i = ids[index];
                id = int.Parse(i);
                MedalsID.Add(id);
            }
        }
        return MedalsID;
    }
    public void SetParameter(int realTimeRank, int elo)
    {
        Rank = realTimeRank;
        // An OlderRank of 0 means unset, so the first rank assigned here also becomes the
        // baseline.
        if (OlderRank == 0)
        {
            OlderRank = Rank;
        }
        Elo = elo;
        SortParameter = Elo;
    }

    public int CompareTo(RankingEntry other)
    {
        // Compares other against this to reverse the order, so List.Sort puts Elo 1500 before
        // 1200.
        return other.SortParameter.CompareTo(SortParameter);
    }
}
