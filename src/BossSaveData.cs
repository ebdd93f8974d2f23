/*
 * Holds the boss loadout as one ModuleSaveData per part, with -1 as the empty ID. Save writes the
 * parts to a JSON object named definition and sends it through NetworkWrapper. Load reads the same
 * keys back from a JSON node or from the LocalBoss string in PlayerPrefs. IsBossFull and
 * GetUpgradeForModule look only at the equipped legs and cannons.
 */
using SimpleJSON;
using UnityEngine;

public class BossSaveData
{
    public ModuleSaveData Legs;
    public ModuleSaveData Body;
    public ModuleSaveData LongCannon;
    public ModuleSaveData Cannon0;
    public ModuleSaveData Cannon1;
    public ModuleSaveData FrontDeco;
    public ModuleSaveData BackDeco;

    public BossSaveData()
    {
        Legs = new ModuleSaveData(-1);
        LongCannon = new ModuleSaveData(-1);
        Cannon0 = new ModuleSaveData(-1);
        Cannon1 = new ModuleSaveData(-1);
        FrontDeco = new ModuleSaveData(-1);
        BackDeco = new ModuleSaveData(-1);
    }

    /// <summary>
    /// Copies IDs and upgrades; a null source or a missing part falls back to -1 and Basic.
    /// Decoration parts get their IDs only.
    /// </summary>
    public BossSaveData(BossSaveData clone)
    {
        if (clone == null)
        {
            Legs = new ModuleSaveData(-1);
            LongCannon = new ModuleSaveData(-1);
            Cannon0 = new ModuleSaveData(-1);
            Cannon1 = new ModuleSaveData(-1);
            FrontDeco = new ModuleSaveData(-1);
            BackDeco = new ModuleSaveData(-1);
        }
        else
        {
            Legs = new ModuleSaveData(clone.Legs != null ? clone.Legs.Id : -1);
            Legs.Upgrade = clone.Legs != null ? clone.Legs.Upgrade : BossMonoBehavior.BossPartCannonType.Basic;

            LongCannon = new ModuleSaveData(clone.LongCannon != null ? clone.LongCannon.Id : -1);
            LongCannon.Upgrade = clone.LongCannon != null ? clone.LongCannon.Upgrade : BossMonoBehavior.BossPartCannonType.Basic;

            Cannon0 = new ModuleSaveData(clone.Cannon0 != null ? clone.Cannon0.Id : -1);
            Cannon0.Upgrade = clone.Cannon0 != null ? clone.Cannon0.Upgrade : BossMonoBehavior.BossPartCannonType.Basic;

            Cannon1 = new ModuleSaveData(clone.Cannon1 != null ? clone.Cannon1.Id : -1);
            Cannon1.Upgrade = clone.Cannon1 != null ? clone.Cannon1.Upgrade : BossMonoBehavior.BossPartCannonType.Basic;

            FrontDeco = new ModuleSaveData(clone.FrontDeco != null ? clone.FrontDeco.Id : -1);
            BackDeco = new ModuleSaveData(clone.BackDeco != null ? clone.BackDeco.Id : -1);
        }
    }

    public static BossSaveData EmptyData
    {
        get
        {
            return new BossSaveData();
        }
    }

    /// <summary>
    /// Builds a fresh object on every read, so callers may modify it.
    /// </summary>
    public static BossSaveData DefaultData
    {
        get
        {
            BossSaveData result = new BossSaveData();
            result.Legs = new ModuleSaveData(800);
            result.LongCannon = new ModuleSaveData(900);
            result.Cannon0 = new ModuleSaveData(850);
            result.Cannon1 = new ModuleSaveData(851);
            result.FrontDeco = new ModuleSaveData(851);
            result.BackDeco = new ModuleSaveData(851);
            return result;
        }
    }

    /// <summary>
    /// True only when the legs, the long cannon and both cannons each hold a positive ID whose
    /// chosen upgrade the collection owns; deco slots are ignored.
    /// </summary>
    public bool IsBossFull(BossCollectionData data)
    {
        bool result = true;
        result &= Legs != null && Legs.Id > 0 && data.HasUpgrade(Legs.Id, (int)Legs.Upgrade);
        result &= LongCannon != null && LongCannon.Id > 0 && data.HasUpgrade(LongCannon.Id, (int)LongCannon.Upgrade);
        result &= Cannon0 != null && Cannon0.Id > 0 && data.HasUpgrade(Cannon0.Id, (int)Cannon0.Upgrade);
        result &= Cannon1 != null && Cannon1.Id > 0 && data.HasUpgrade(Cannon1.Id, (int)Cannon1.Upgrade);
        return result;
    }

    public void Save()
    {
        // These key names must match the ones Load reads.
        JSONClass module = new JSONClass();
        module.Add("Leg", Legs.ToNode());
        module.Add("Long", LongCannon.ToNode());
        module.Add("Cannon0", Cannon0.ToNode());
        module.Add("Cannon1", Cannon1.ToNode());
        module.Add("FrontDeco", FrontDeco.ToNode());
        module.Add("BackDeco", BackDeco.ToNode());
        module.Name = "definition";

        // Any deco ID other than 0 counts, once the tutorial step is past 4.
        if ((FrontDeco != null && FrontDeco.Id != 0) || (BackDeco != null && BackDeco.Id != 0))
        {
            if (GameTools.Player.BossTutoStep > 4)
                SuccesManager.Instance.SetVarData("AP038", 1, true);
        }

        NetworkWrapper.Instance.UpdateBoss(module, SaveBossHandler);
    }

    public void SaveBossHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
    {
    }

    public void Load()
    {
        // Returns without change when the stored string does not parse to a node.
        JSONNode BossDef = JSON.Parse(PlayerPrefs.GetString("LocalBoss"));
        if (BossDef == null)
            return;
        Load(BossDef);
    }

    /// <summary>
    /// Reads into the existing part objects, so the constructor must already have created them.
    /// </summary>
    public void Load(JSONNode node)
    {
        Legs.LoadFormJson(node["Leg"]);
        LongCannon.LoadFormJson(node["Long"]);
        Cannon0.LoadFormJson(node["Cannon0"]);
        Cannon1.LoadFormJson(node["Cannon1"]);
        FrontDeco.LoadFormJson(node["FrontDeco"]);
        BackDeco.LoadFormJson(node["BackDeco"]);
    }
    /// <summary>
    /// Checks legs, long cannon, Cannon0 and Cannon1 in that order and returns the first match;
    /// unmatched IDs, decos included, give Basic.
    /// </summary>
    public BossMonoBehavior.BossPartCannonType GetUpgradeForModule(int iD)
    {
        if (Legs.Id == iD)
            return Legs.Upgrade;
        if (LongCannon.Id == iD)
            return LongCannon.Upgrade;

        if (Cannon0.Id == iD)
            return Cannon0.Upgrade;

        if (Cannon1.Id == iD)
            return Cannon1.Upgrade;

        return BossMonoBehavior.BossPartCannonType.Basic;
    }
}
