/*
 * Owns the six equipment slots of the boss editor. Load pushes saved module IDs into the slots,
 * then Initialise wires the upgrade redraw callback and opens the long-cannon slot. GetSaveData
 * goes the other way: it copies each slot into the save data only when its module or chosen
 * upgrade is unlocked, then saves.
 */
using UnityEngine;

public class BossModuleRoot : MonoBehaviour
{
    public ModuleUpgradeRoot UpgradeRoot;
    
    public ModuleSlot MoveModule;
    public ModuleSlot ShortModuleLeft;
    public ModuleSlot ShortModuleRight;
    public ModuleSlot LongModule;
    public ModuleSlot FrontModule;
    public ModuleSlot BackModule;

    string m_legsPath = "BossGeneric/Legs/";
    string m_bodyPath = "BossGeneric/";
    string m_longPath = "BossGeneric/LongCannon/";
    string m_shortPath = "BossGeneric/Cannon/";

    /// <summary>
    /// Only the move, short and long slots get the redraw callback; the deco slots do not.
    /// </summary>
    public void Initialise()
    {
        MoveModule.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        ShortModuleLeft.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        ShortModuleRight.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        LongModule.NeedRefreshAction = UpgradeRoot.RedrawUpgrade;
        LongModule.OnClic();
    }

    /// <summary>
    /// Mutates and returns the same data object, and slots whose content is not owned keep their
    /// previous save entries. The right short slot maps to Cannon0 and the left to Cannon1,
    /// matching Load.
    /// </summary>
    public BossSaveData GetSaveData(BossSaveData data, BossCollectionData collection)
    { 
        if (MoveModule.HasInfo())
        {
            // The move slot checks only that the collection holds a non-negative upgrade value,
            // not the chosen upgrade.
            if (collection.GetUpgrades(MoveModule.GetInfo().Info.ID) >= 0)
                data.Legs.ChangeModule(MoveModule.GetInfo());
        }
        
        if (ShortModuleLeft.HasInfo())
        {
            bool unlock = OwnUpgrade(ShortModuleLeft);
            if (unlock)
                data.Cannon1.ChangeModule(ShortModuleLeft.GetInfo());
        }

        if (ShortModuleRight.HasInfo())
        {
            bool unlock = OwnUpgrade(ShortModuleRight);
            if (unlock)
                data.Cannon0.ChangeModule(ShortModuleRight.GetInfo());
        }

        if (LongModule.HasInfo())
        {
            bool unlock = OwnUpgrade(LongModule);
            if (unlock)
                data.LongCannon.ChangeModule(LongModule.GetInfo());
        }

        if (FrontModule.HasInfo())
        {
            bool unlock = OwnUpgrade(FrontModule);
            if (unlock)
                data.FrontDeco.ChangeModule(FrontModule.GetInfo());
        }

        if (BackModule.HasInfo())
        {
            bool unlock = OwnUpgrade(BackModule);
            if (unlock)
                data.BackDeco.ChangeModule(BackModule.GetInfo());
        }
        data.Save();
        return data;
    }

    /// <summary>
    /// An upgrade casting to 0 gives index -1, which counts as owned when UpgradeField is not
    /// negative. Otherwise the flag below it decides; for example, an upgrade value of 2 reads
    /// GetUpgradeArray()[1].
    /// </summary>
    private bool OwnUpgrade(ModuleSlot slot)
    {
        int upgradeIndex = (int)slot.GetInfo().Upgrade - 1; //otherWise basic is 0 and array don't have to 
        bool unlock = false;
        if (upgradeIndex == -1)
            unlock = slot.GetInfo().Info.UpgradeField >= 0;
        else
            unlock = slot.GetInfo().Info.GetUpgradeArray()[upgradeIndex];
        return unlock;
    }

    public void Load(BossSaveData bossData, BossModuleInfo infos)
    {
        if (bossData == null)
            return;
        // Only ID 0 is skipped; the -1 of an empty save entry still goes through the lookup.
        if (bossData.Legs.Id != 0)
        {
            MoveModule.ChangeModule(infos.GetModule(MoveModule.ModuleType, bossData.Legs.Id));
        }

        if (bossData.Cannon0.Id != 0)
        {
            ShortModuleRight.ChangeModule(infos.GetModule(ShortModuleRight.ModuleType, bossData.Cannon0.Id));
        }

        if (bossData.Cannon1.Id != 0)
        {
            ShortModuleLeft.ChangeModule(infos.GetModule(ShortModuleLeft.ModuleType, bossData.Cannon1.Id));
        }

        if (bossData.LongCannon.Id != 0)
        {
            LongModule.ChangeModule(infos.GetModule(LongModule.ModuleType, bossData.LongCannon.Id));
        }

        if (bossData.FrontDeco.Id != 0)
        {
            FrontModule.ChangeModule(infos.GetModule(FrontModule.ModuleType, bossData.FrontDeco.Id));
        }

        if (bossData.BackDeco.Id != 0)
        {
            BackModule.ChangeModule(infos.GetModule(BackModule.ModuleType, bossData.BackDeco.Id));
        }
        // Runs after the slots are filled, so the opening click on the long slot sees its loaded
        // module.
        Initialise();
    }
}
