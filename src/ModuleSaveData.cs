/*
 * Saved state of one boss module: its id and its cannon upgrade. It is written as {"id","upgrade"}
 * and read back from that shape. PrefabPath maps the module's catalogue type to a resource folder.
 */
using SimpleJSON;
using UnityEngine;

public class ModuleSaveData
{
    public int Id;
    public BossMonoBehavior.BossPartCannonType Upgrade = BossMonoBehavior.BossPartCannonType.Basic;

    public ModuleSaveData(int id)
    {
        Id = id;
    }

    public string PrefabPath
    {
        get
        {
            ModuleInfo info = BossModuleInfo.GetModuleInfo().GetModule(Id);
            // An id missing from the module catalogue gives an empty path.
            if (info == null)
                return string.Empty;
            switch (info.ModuleType)
            {
                case ModuleType.MOVE:
                    return "BossGeneric/Legs/" + info.Name;
                case ModuleType.SHORT:
                    return "BossGeneric/Cannon/" + info.Name;
                case ModuleType.LONG:
                    return "BossGeneric/LongCannon/" + info.Name;
                case ModuleType.FRONT_DECO:
                    return "BossGeneric/Deco_front/" + info.Name;
                // BACK_DECO, and any other value, falls into the Deco_back folder.
                default:
                    return "BossGeneric/Deco_back/" + info.Name;
            }
        }
    }

    public void ChangeModule(EquipedModuleInfo info)
    {
        Id = info.Info.ID;
        Upgrade = info.Upgrade;
    }

    public JSONNode ToNode()
    {
        JSONClass node = new JSONClass();
        node.Add("id", new JSONData(Id));
        // The upgrade is stored as its enum integer and cast back on load.
        node.Add("upgrade", new JSONData((int)Upgrade));
        return node;
    }

    public void LoadFormJson(JSONNode node)
    {
        // A null node resets the module to id 0 and the Basic upgrade.
        Id = node != null ? node["id"].AsInt : 0;
        Upgrade = node != null ? (BossMonoBehavior.BossPartCannonType)node["upgrade"].AsInt : BossMonoBehavior.BossPartCannonType.Basic;
    }
}
