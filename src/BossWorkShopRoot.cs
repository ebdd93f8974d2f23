/*
 * Runs the boss workshop screen. Start makes sure the player has boss save data, then gives the
 * module table, that save data and the collection to the inventory and to the module slots.
 * RebuildBoss builds a preview from BossSaveData made from the saved data, sets each filled slot's
 * module on it, replaces the previous preview model and then takes the slots' save data.
 * UnlockModule records a bought upgrade, then refreshes the save data and the inventory.
 */
using UnityEngine;

public class BossWorkShopRoot : MonoBehaviour
{
    public BossInventory Inventory;
    public BossModuleRoot ModuleRoot;
    public GameObject BossPreviewPrefab;
    public Transform BossPreviewRoot;

    private BossModuleInfo m_infos;
    private BossCollectionData m_collection;
    private BossSaveData m_saveData;
    private GameObject m_boss;

    public void Start()
    {
        // This must run before SaveBossData is read below, so a first visit gets a new
        // BossSaveData instead of null.
        if (GameTools.Player.SaveBossData == null)
            GameTools.Player.SaveBossData = new BossSaveData();

        m_infos = BossModuleInfo.GetModuleInfo();
        m_collection = new BossCollectionData();
        m_saveData = GameTools.Player.SaveBossData;

        Inventory.Initialise(m_infos, m_saveData, m_collection);
        ModuleRoot.Load(m_saveData, m_infos);
    }

    /// <summary>
    /// Shows the boss as the slots are set, and saves the parts the player owns
    /// </summary>
    public void RebuildBoss(EquipedModuleInfo info, BossMonoBehavior.BossPartCannonType upgrade)
    {
        info.Upgrade = upgrade;

        BossSaveData preview = new BossSaveData(m_saveData);
        SetPreview(preview.Legs, ModuleRoot.MoveModule);
        SetPreview(preview.Cannon0, ModuleRoot.ShortModuleRight);
        SetPreview(preview.Cannon1, ModuleRoot.ShortModuleLeft);
        SetPreview(preview.LongCannon, ModuleRoot.LongModule);
        SetPreview(preview.FrontDeco, ModuleRoot.FrontModule);
        SetPreview(preview.BackDeco, ModuleRoot.BackModule);

        // The previous preview is destroyed, so repeated rebuilds leave one boss model under
        // BossPreviewRoot.
        if (m_boss != null)
            Destroy(m_boss);
        m_boss = Instantiate(BossPreviewPrefab) as GameObject;
        m_boss.transform.parent = BossPreviewRoot;
        m_boss.transform.localPosition = Vector3.zero;
        BossGeneric.BuildBossModel(m_boss, preview, false);

        m_saveData = ModuleRoot.GetSaveData(m_saveData, m_collection);
    }

    /// <summary>
    /// An empty slot leaves that part's module as the save data already had it.
    /// </summary>
    private static void SetPreview(ModuleSaveData data, ModuleSlot slot)
    {
        if (slot.HasInfo())
            data.ChangeModule(slot.GetInfo());
    }

    /// <summary>
    /// A module (or one of its upgrades) was bought
    /// </summary>
    public void UnlockModule(EquipedModuleInfo info, int upgrade)
    {
        // Only a positive upgrade is recorded; 0 adds nothing to the collection here.
        if (upgrade > 0)
            CollectionManager.SetUpgradeIndex(info.Info.ID, upgrade);

        // The save data is taken again after the purchase, then the inventory's collection and the
        // module's category are refreshed to show it.
        m_saveData = ModuleRoot.GetSaveData(m_saveData, m_collection);
        Inventory.ResetCollection(m_collection);
        Inventory.ResetCategory(info.Info.ModuleType, info);
    }
}
