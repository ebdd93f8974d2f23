/*
 * Builds one selector object per module definition under a shared grid. It keeps the selectors in
 * five per-category lists and shows one category at a time in a scrollable panel. Initialise must
 * run first: it creates the lists, destroying any from an earlier call, and writes saved upgrades
 * onto the matching selectors' EquipedModuleInfo objects, which GetEquipedInfo later hands out by
 * reference. FillInventory hides every grid child and reactivates one category, selecting the
 * equipped module. CenterModule then arms a per-frame scroll in Update that eases the panel until
 * the chosen selector sits at the origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossInventory : MonoBehaviour
{
    public GameObject ModuleSelectorPrefab;

    public UIGrid InventoryGrid;

    public UIDraggablePanel DragPanel;

    public UIPanel Panel;

    /// <summary>
    /// UIPanel on the DragPanel object, fetched on the first CenterModule call; Update moves its
    /// clip range together with the content.
    /// </summary>
    private UIPanel m_dragUIPanel;

    /// <summary>
    /// Selector the panel is scrolling toward; null scrolls the content back to its origin.
    /// </summary>
    private ModuleSelector m_moduleToCenter;

    [System.NonSerialized]
    [HideInInspector]
    public ModuleSlot CurrentEditedSlot;

    /// <summary>
    /// True while Update is easing the panel toward m_moduleToCenter; cleared once the target is
    /// within 1 unit.
    /// </summary>
    private bool m_dragAutoEnable = false;

    private BossModuleInfo m_moduleInfos = null;
    private ModuleType m_curentType;

    /// <summary>
    /// Must be set before selectors are built, since CreateModuleSelector and ResetCategory read
    /// unlocked upgrades from it.
    /// </summary>
    private BossCollectionData m_collectionData = null;
    private BossSaveData m_saveData = null;

    /// <summary>
    /// Selector objects per category, all parented to InventoryGrid; they stay null until
    /// Initialise, so FillInventory and the lookups need Initialise to have run.
    /// </summary>
    private List<GameObject> m_MoveModuls = null;
    private List<GameObject> m_ShortModuls = null;
    private List<GameObject> m_LongModuls = null;
    private List<GameObject> m_backDeco = null;
    private List<GameObject> m_frontDeco = null;

    private bool m_initialised = false;

    public void Initialise(BossModuleInfo infos, BossSaveData data, BossCollectionData collectionData)
    {
        // A second call first resets the three weapon categories against the old data, then
        // destroys every old selector so the grid does not hold two sets.
        if(m_initialised)
        {
            ResetCategory(ModuleType.MOVE, null);
            ResetCategory(ModuleType.SHORT, null);
            ResetCategory(ModuleType.LONG, null);
            DestroyModules(m_MoveModuls);
            DestroyModules(m_ShortModuls);
            DestroyModules(m_LongModuls);
            DestroyModules(m_backDeco);
            DestroyModules(m_frontDeco);
        }
        m_initialised = true;
        m_moduleInfos = infos;
        m_collectionData = collectionData;
        m_saveData = data;

        m_MoveModuls = CreateModuleSelector(m_moduleInfos.MoveInfos);
        m_ShortModuls = CreateModuleSelector(m_moduleInfos.ShortRangeInfos);
        m_LongModuls = CreateModuleSelector(m_moduleInfos.LongRangeInfos);
        m_backDeco = CreateModuleSelector(m_moduleInfos.BackDecoInfos);
        m_frontDeco = CreateModuleSelector(m_moduleInfos.FrontDecoInfos);

        // GetEquipedInfo returns the EquipedModuleInfo stored inside the selector, so setting
        // Upgrade here changes what that selector shows and what later lookups return. Both
        // cannons search the short list; if they hold the same module ID, Cannon1's upgrade is
        // written last and wins. A null module lookup or an ID of -1 yields null and is skipped.
        EquipedModuleInfo tmpModule = this.GetEquipedInfo(infos.GetModule(data.Legs.Id), ModuleType.MOVE);
        if(tmpModule != null) 
            tmpModule.Upgrade = data.Legs.Upgrade;

        tmpModule = this.GetEquipedInfo(infos.GetModule(data.Cannon0.Id), ModuleType.SHORT);
        if (tmpModule != null) 
            tmpModule.Upgrade = data.Cannon0.Upgrade;
        
        tmpModule = this.GetEquipedInfo(infos.GetModule(data.Cannon1.Id), ModuleType.SHORT);
        if (tmpModule != null) 
            tmpModule.Upgrade = data.Cannon1.Upgrade;

        tmpModule = this.GetEquipedInfo(infos.GetModule(data.LongCannon.Id), ModuleType.LONG);
        if (tmpModule != null)
            tmpModule.Upgrade = data.LongCannon.Upgrade;

        // Starts with every selector hidden until FillInventory picks a category.
        this.ClearInventory();
    }

    public void ResetCollection(BossCollectionData collectionDatas)
    {
        m_collectionData = collectionDatas;
    }
    
    public void SetSaveData(BossSaveData bossData)
    {
        m_saveData = bossData;
    }

    /// <summary>
    /// forbiddenSelector is read only for SHORT and must then be non-null; the other categories
    /// ignore it.
    /// </summary>
    public void FillInventory(ModuleType moduleType, EquipedModuleInfo currentInfo, ModuleSlot forbiddenSelector)
    {
        ModuleType moduleCategory = moduleType;
        ClearInventory();
        switch (moduleCategory)
        {
            case ModuleType.MOVE:
                EnableCategory(m_MoveModuls, currentInfo, string.Empty);
                break;
            case ModuleType.SHORT:
                // Hides the short selector whose module name equals the module in the other short
                // slot; an empty slot gives an empty string, which turns the filter off.
                string forbiddenModule = forbiddenSelector.GetInfo() != null ? forbiddenSelector.GetInfo().Info.Name : string.Empty;
                EnableCategory(m_ShortModuls, currentInfo, forbiddenModule);
                break;
            case ModuleType.LONG:
                EnableCategory(m_LongModuls, currentInfo, string.Empty);
                break;
            case ModuleType.FRONT_DECO:
                EnableCategory(m_frontDeco, currentInfo, string.Empty);
                break;
            case ModuleType.BACK_DECO:
                EnableCategory(m_backDeco, currentInfo, string.Empty);
                break;
        }
        m_curentType = moduleCategory;
    }

    /// <summary>
    /// Lays selectors in a row 64 units apart, so the third lands at x = 128; the grid repositions
    /// them later in EnableCategory. Each selector starts with the collection's upgrade value for
    /// its module ID.
    /// </summary>
    private List<GameObject> CreateModuleSelector(List<ModuleInfo> infos)
    {
        List<GameObject> modules = new List<GameObject>();

        int i = 0;
        foreach (ModuleInfo info in infos)
        {
            GameObject selectorObject = Instantiate(ModuleSelectorPrefab) as GameObject;
            selectorObject.transform.parent = InventoryGrid.transform;
            selectorObject.transform.localPosition = new Vector3(i * 64, 0, 0);
            selectorObject.transform.localScale = Vector3.one;

            selectorObject.GetComponent<ModuleSelector>().Initialise(info, m_collectionData.GetUpgrades(info.ID));
            modules.Add(selectorObject);
            ++i;
        }
        return modules;
    }

    private void DestroyModules(List<GameObject> modules)
    {
        foreach (GameObject module in modules)
            Destroy(module);
    }

    private void ClearInventory()
    {
        // Deactivates every child of the grid, whatever category it belongs to.
        for (int i = InventoryGrid.transform.childCount - 1; i >= 0; --i)
        {
            InventoryGrid.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the category's selectors except the forbidden name and selects the one whose ID
    /// matches currentInfo; if several match, the last one wins. Without a match, the panel scrolls
    /// back to its origin through CenterModule(null).
    /// </summary>
    private void EnableCategory(List<GameObject> modules, EquipedModuleInfo currentInfo, string forbiddenModule)
    {
        bool centered = false;
        ModuleSelector selectorToSelect = null;

        foreach (GameObject module in modules)
        {
            ModuleSelector selector = module.GetComponent<ModuleSelector>();
            if (forbiddenModule == string.Empty || forbiddenModule != selector.GetModuleName())
            {
                module.SetActive(true);
                bool selected = currentInfo != null && selector.GetEquipedInfo().Info.ID == currentInfo.Info.ID;
                if (selected)
                {
                    selectorToSelect = selector;
                    centered = true;
                }
            }
        }
        // Asks the grid to lay out the now-active children on its next update.
        InventoryGrid.repositionNow = true;

        if (selectorToSelect != null)
            selectorToSelect.OnSelection();
        else
            CenterModule(null);
    }

    public void ResetCategory(ModuleType moduleType, EquipedModuleInfo currentInfo)
    {
        switch (moduleType)
        {
            case ModuleType.MOVE:
                ResetCategory(m_MoveModuls, currentInfo);
                break;
            case ModuleType.SHORT:
                ResetCategory(m_ShortModuls, currentInfo);
                break;
            case ModuleType.LONG:
                ResetCategory(m_LongModuls, currentInfo);
                break;
            case ModuleType.FRONT_DECO:
                ResetCategory(m_frontDeco, currentInfo);
                break;
            case ModuleType.BACK_DECO:
                ResetCategory(m_backDeco, currentInfo);
                break;
        }
    }

    /// <summary>
    /// Refreshes each selector's unlocked state from the collection. For the selector matching
    /// currentInfo, it reloads the upgrade from save data and redraws it; on all others it hides
    /// the outline. The null check on GetEquipedInfo returns from the whole method rather than
    /// skipping one selector.
    /// </summary>
    private void ResetCategory(List<GameObject> modules, EquipedModuleInfo currentInfo)
    {
        foreach (GameObject module in modules)
        {
            ModuleSelector selector = module.GetComponent<ModuleSelector>();
            selector.CheckUnlockedModule(m_collectionData.GetUpgrades(selector.GetEquipedInfo().Info.ID));

            if (selector.GetEquipedInfo() == null)
                return;

            bool selected = currentInfo != null && selector.GetEquipedInfo().Info.ID == currentInfo.Info.ID;
            if (selected)
            {
                selector.GetEquipedInfo().Upgrade = m_saveData.GetUpgradeForModule(selector.GetEquipedInfo().Info.ID);
                selector.UpgradeRoot.RedrawUpgrade(currentInfo);
            }
            else
            {
                selector.Outline.SetActive(false);
                
            }
         }
    }

    public EquipedModuleInfo GetEquipedInfo(ModuleInfo info, ModuleType type)
    {
        if (info == null)
            return null;
        return GetEquipedInfo(info.ID, type);
    }

    /// <summary>
    /// -1 marks an empty slot in save data and returns null without a search; an unlisted type also
    /// returns null.
    /// </summary>
    public EquipedModuleInfo GetEquipedInfo(int ID, ModuleType type)
    {
        if (ID == -1)
            return null;

        switch (type)
        {
            case ModuleType.MOVE:
                return GetItemInList(m_MoveModuls, ID);
            case ModuleType.SHORT:
                return GetItemInList(m_ShortModuls, ID);
            case ModuleType.LONG:
                return GetItemInList(m_LongModuls, ID);
            case ModuleType.BACK_DECO:
                return GetItemInList(m_backDeco, ID);
            case ModuleType.FRONT_DECO:
                return GetItemInList(m_frontDeco, ID);
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetEquipedInfo, but returns the selector's GameObject instead of its info.
    /// </summary>
    public GameObject GetModule(int ID, ModuleType type)
    {
        if (ID == -1)
            return null;
        
        switch (type)
        {
            case ModuleType.MOVE:
                return GetObjectInList(m_MoveModuls, ID);
            case ModuleType.SHORT:
                return GetObjectInList(m_ShortModuls, ID);
            case ModuleType.LONG:
                return GetObjectInList(m_LongModuls, ID);
            case ModuleType.BACK_DECO:
                return GetObjectInList(m_backDeco, ID);
            case ModuleType.FRONT_DECO:
                return GetObjectInList(m_frontDeco, ID);
        }
        return null;
    }

    private GameObject GetObjectInList(List<GameObject> modules, int id)
    {
        foreach (GameObject module in modules)
        {
            if (module.GetComponent<ModuleSelector>().GetEquipedInfo().Info.ID == id)
                return module;
        }
        return null;
    }

    /// <summary>
    /// Linear scan by module ID; the first selector with that ID wins.
    /// </summary>
    private EquipedModuleInfo GetItemInList(List<GameObject> modules, int id)
    {
        foreach (GameObject module in modules)
        {
            if (module.GetComponent<ModuleSelector>().GetEquipedInfo().Info.ID == id)
                return module.GetComponent<ModuleSelector>().GetEquipedInfo();
        }
        return null;
    }

    /// <summary>
    /// Only arms the animation; Update does the moving. restrictWithinPanel is turned off so the
    /// panel can be placed past its normal scroll limits while easing.
    /// </summary>
    public void CenterModule(ModuleSelector moduleToCenter)
    {
        m_moduleToCenter = moduleToCenter;
        DragPanel.restrictWithinPanel = false;

        if (m_dragUIPanel == null)
            m_dragUIPanel = DragPanel.GetComponent<UIPanel>();

        m_dragAutoEnable = true;
    }

    /// <summary>
    /// Each armed frame stops any drag momentum and moves the panel 30% of the remaining way, so
    /// the target's local position ends up opposite the panel offset. It also shifts the clip range
    /// x by the same amount. Example: target at x = 128 with the panel at 0 gives 38.4, so the
    /// panel goes to -38.4; the next frame gives 65.28.
    /// </summary>
    public void Update()
    {
        Vector3 vectorToMove = Vector3.zero;
        if (m_moduleToCenter != null)
            vectorToMove = m_moduleToCenter.transform.localPosition;

        if (m_dragAutoEnable)
        {
            DragPanel.StopPanel();

            Vector3 positionOfCentered = vectorToMove + DragPanel.transform.localPosition;

            // Target plus panel offset is zero once centered; the flag is cleared here, but the
            // step below still runs this frame.
            if (positionOfCentered.magnitude < 1)
            {
                m_dragAutoEnable = false;
            }

            Vector3 newPosition = Vector3.Lerp(-DragPanel.transform.localPosition, vectorToMove, 0.3f);

            DragPanel.transform.localPosition = -newPosition;

            Vector4 newRestriction = m_dragUIPanel.clipRange;
            newRestriction.x = newPosition.x;
            m_dragUIPanel.clipRange = newRestriction;
        }
    }
}
