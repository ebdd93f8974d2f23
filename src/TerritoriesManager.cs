/*
 * Keeps the scene's list of areas, each holding territories of several difficulties, and answers
 * lookups on it through a static Instance set in Awake and cleared in OnDestroy. Lookups by area
 * or sub-id log an error and fall back to a first entry instead of returning null, so callers get
 * an entry as long as the lists are not empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TerritoriesManager : MonoBehaviour {

    public static TerritoriesManager Instance;

    public List<TerritoryChoice> TerritoryChoices;

    void OnDestroy()
    {
        Instance = null;
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets the premium cost by difficulty alone: difficulty 3 costs 5, difficulty 4 costs 25, and
    /// any other difficulty keeps its serialized value.
    /// </summary>
    public void InitTerritoryStrongCost()
    {
        int difficultyHard = 3;
        int difficultyMaster = 4;
        foreach(TerritoryChoice area in TerritoryChoices)
        {
            foreach(TerritoryInfos infos in area.Territories)
            {
                if(infos.Difficulty == difficultyHard)
                {
                    infos.StrongMoneyCost = 5;
                }
                else if(infos.Difficulty == difficultyMaster)
                {
                    infos.StrongMoneyCost = 25;
                }
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first area whose AreaID matches. An unknown id logs an error
    /// and yields the first area in the list.
    /// </summary>
    public TerritoryChoice GetTerritoryChoice(int areaId)
    {
        foreach (TerritoryChoice choice in TerritoryChoices)
        {
            if (choice.AreaID == areaId)
                return choice;
        }

        Logger.LogError("Can't find area " + areaId);

        return TerritoryChoices[0];
    }

    public int GetLowestLevel(int areaId)
    {
        TerritoryChoice choices = GetTerritoryChoice(areaId);
        if (choices == null)
        {
            Logger.LogError("can't find areaId " + areaId);
            return 0;
        }

        // Starts at int.MaxValue, which is what comes back when the area has no territories.
        int lMin = int.MaxValue;
        foreach(TerritoryInfos infos in choices.Territories)
        {
            if(infos.Difficulty < lMin)
                lMin = infos.Difficulty;
        }
        return lMin;
    }

    /// <summary>
    /// Collects each area that holds at least one difficulty-1 territory; the break keeps an area
    /// from being added twice.
    /// </summary>
    public List<TerritoryChoice> GetLevel1Territories()
    {
        int difficultyEasy = 1;

        List<TerritoryChoice> levelMins = new List<TerritoryChoice>();
        foreach(TerritoryChoice choice in TerritoryChoices)
        {
            foreach(TerritoryInfos infos in choice.Territories)
            {
                if(infos.Difficulty == difficultyEasy)
                {
                    levelMins.Add(choice);
                    break;
                }
            }
        }

        return levelMins;
    }

    /// <summary>
    /// subId is matched against Difficulty, not against a list position. With no match, the area's
    /// first territory is returned after logging.
    /// </summary>
    public TerritoryInfos GetTerritoryInfos(int areaId, int subId)
    {
        TerritoryChoice area = GetTerritoryChoice(areaId);
        
        if(area == null)
        {
            Logger.LogError("can't find areaId "+areaId);
            return GetTerritoryChoice(1).Territories[0];
        }
        foreach(TerritoryInfos infos in area.Territories)
        {
            if(infos.Difficulty == subId)
                return infos;
        }
        Logger.LogError("can't find subId " + areaId + " " + subId);
        return area.Territories[0];
    }

    /// <summary>
    /// Checks areas 1 through 9 against scene objects named Level1 to Level9, and keeps the
    /// WildArea of each available area whose object has one.
    /// </summary>
    public List<WildArea> GetAreasAvailable()
    {
        List<WildArea> areas = new List<WildArea>();
        for (int i = 1; i < 10; i++)
        {
            GameObject map = GameObject.Find("Level" + i);
            if (Instance.GetTerritoryChoice(i).Available)
            {
                WildArea wi = map.GetComponent<WildArea>();
                if (wi != null)
                {
                    areas.Add(wi);
                }
            }
        }

        return areas;

    }
}

/// <summary>
/// Serializable so areas can be edited in the inspector; AreaID is the key GetTerritoryChoice
/// searches by.
/// </summary>
[System.Serializable]
public class TerritoryChoice
{
    public int AreaID;
    public bool Available = true;
    public int LevelMin = 1;
    public List<TerritoryInfos> Territories;
}

/// <summary>
/// One map within an area; Difficulty also serves as the sub-id in GetTerritoryInfos.
/// </summary>
[System.Serializable]
public class TerritoryInfos
{
    public string MapName;
    public int Difficulty;
    public int MoneyCost;
    public int StrongMoneyCost;
}
