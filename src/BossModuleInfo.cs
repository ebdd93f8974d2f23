/*
 * Holds the module definitions for the boss in five category lists and offers lookups by ID. Awake
 * stamps the category onto the move, short-range and long-range entries. GetModuleInfo finds the
 * shared instance by tag or creates one from Resources, and the ID lookups search a combined list
 * built on first use.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossModuleInfo : MonoBehaviour
{
    public List<ModuleInfo> MoveInfos;
    public List<ModuleInfo> ShortRangeInfos;
    public List<ModuleInfo> LongRangeInfos;
    public List<ModuleInfo> FrontDecoInfos;
    public List<ModuleInfo> BackDecoInfos;
    private List<ModuleInfo> m_allModules;

    public void Awake()
    {
        foreach (ModuleInfo moveInfo in MoveInfos)
        {
            moveInfo.ModuleType = ModuleType.MOVE;
        }

        foreach (ModuleInfo shortInfo in ShortRangeInfos)
        {
            shortInfo.ModuleType = ModuleType.SHORT;
        }

        foreach (ModuleInfo longInfo in LongRangeInfos)
        {
            longInfo.ModuleType = ModuleType.LONG;
        }
    }

    public static BossModuleInfo GetModuleInfo()
    {
        // Reuses an object tagged BossInfo if one exists; otherwise it instantiates the prefab
        // from Resources, whose object must carry this component.
        GameObject modulesInfo = GameObject.FindWithTag("BossInfo");

        if (modulesInfo == null)
        {
            modulesInfo = Instantiate(Resources.Load("BossInfo/BossModuleInfo")) as GameObject;
        }
        return modulesInfo.GetComponent<BossModuleInfo>();
    }

    public ModuleInfo GetModule(int id)
    {
        // Built once, so entries added to the category lists afterward are not found.
        if (m_allModules == null)
            buildAllModulesList();

        for (int i = 0; i < m_allModules.Count; ++i)
        {
            if (m_allModules[i].ID == id)
                return m_allModules[i];

        }
        return null;
    }


    /// <summary>
    /// Matches on ID alone across the combined list, like GetModule(int).
    /// </summary>
    public ModuleInfo GetModule(ModuleType moduleType, int id)
    {
        if (m_allModules == null)
            buildAllModulesList();

        for (int i = 0; i < m_allModules.Count; ++i)
        {
            if (m_allModules[i].ID == id)
                return m_allModules[i];

        }
        return null;
    }

    /// <summary>
    /// Order is move, short, long, front deco, back deco; with duplicate IDs the earliest entry
    /// wins.
    /// </summary>
    private void buildAllModulesList()
    {
        m_allModules = new List<ModuleInfo>();
        m_allModules.AddRange(MoveInfos);
        m_allModules.AddRange(ShortRangeInfos);
        m_allModules.AddRange(LongRangeInfos);
        m_allModules.AddRange(FrontDecoInfos);
        m_allModules.AddRange(BackDecoInfos);
    }

    private ModuleInfo GetModuleInList(List<ModuleInfo> infos, int id)
    {
        for (int i = 0; i < infos.Count; ++i)
        {
            if (infos[i].ID == id)
                return infos[i];
        }
        return null;
    }
}
