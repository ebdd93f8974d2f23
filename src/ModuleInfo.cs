/*
 * Describes one boss module and the upgrades unlocked for it, stored as a bitmask in UpgradeField.
 * EquipedModuleInfo pairs a definition with the chosen upgrade. It derives sprite names and
 * Resources paths for preview textures by appending an upgrade suffix.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ModuleInfo
{
    public string Name;

    public string SpriteName;

    public int ID;

    public List<PreviewTextureInfo> PreviewTextureInfo;
    public string PreviewTextureName;
    /// <summary>
    /// Bits 0 to 2 flag the three upgrades; GetUpgradeArray treats a negative value as nothing
    /// unlocked.
    /// </summary>
    public int UpgradeField;

    public ModuleType ModuleType;
    public bool HasUpgrade = true;

    /// <summary>
    /// Takes powers of two from 4 down to 1 while they fit: 5 gives [true, false, true]. A value of
    /// 8 or more sets every flag, since 9 leaves room for 4, then 2, then 1. Negative values give
    /// all false.
    /// </summary>
    public bool[] GetUpgradeArray()
    {
        int value = UpgradeField;
        bool[] upgrades = new bool[3];
        for (int i = 2; i >= 0; --i)
        {
            if (Mathf.Pow(2, i) <= value)
            {
                upgrades[i] = true;
                value -= (int)Mathf.Pow(2, i);
            }
        }
        return upgrades;
    }
}

[Serializable]
public class PreviewTextureInfo
{
    public BossMonoBehavior.BossPartCannonType Upgrade;
    public int PreviewTextureCount;
}

[Serializable]
public class EquipedModuleInfo
{
    public ModuleInfo Info;

    public string GetSpriteName()
    {
        return GetSpriteName(Upgrade);
    }

    public BossMonoBehavior.BossPartCannonType Upgrade;

    public string GetSpriteName(BossMonoBehavior.BossPartCannonType upgrade, bool needExtention = false)
    {
        string upgradeName = GetUpgradeName(upgrade, needExtention);
        return Info.SpriteName + upgradeName;
    }

    /// <summary>
    /// Index 0 clears all upgrades; indexes 1 to 3 set bit index-1 if it is not already set, so
    /// index 2 on field 1 gives 3. The flags are read before a negative field is raised to 0.
    /// </summary>
    public void AddUpgrade(int upgradeIndex)
    {
        bool[] upgrades = Info.GetUpgradeArray();

        if (Info.UpgradeField < 0)
        {
            Info.UpgradeField = 0;
        }

        if (upgradeIndex == 0) //Retour au cannon de base
        {
            Info.UpgradeField = 0;
        }
        else if (!upgrades[upgradeIndex - 1])
        {
            Info.UpgradeField += (int)Mathf.Pow(2, upgradeIndex - 1);
        }
    }

    /// <summary>
    /// The last PreviewTextureInfo matching the upgrade sets the count, and no match gives an empty
    /// list. UpgradeB with a count of 2 loads PreviewTextureName followed by _P2_2_IMG_1, then
    /// _P2_2_IMG_2.
    /// </summary>
    public List<Texture> GetPreviewTextures(BossMonoBehavior.BossPartCannonType upgrade)
    {
        int previewTextureCount = 0;

        foreach (PreviewTextureInfo tex in Info.PreviewTextureInfo)
        {
            if (tex.Upgrade != upgrade)
                continue;

            previewTextureCount = tex.PreviewTextureCount;
        }

        string upgradeName = GetUpgradeName(upgrade, true);

        List<Texture> textures = new List<Texture>();
        for (int i = 0; i < previewTextureCount; ++i)
        {
            string texturePath = Info.PreviewTextureName + upgradeName + "_IMG_" + (i + 1);
            textures.Add(Resources.Load<Texture>(texturePath));
        }
        return textures;
    }

    /// <summary>
    /// Basic maps to _P1; the three upgrades share _P2 and differ only with needExtention, which
    /// adds _1, _2 or _3. Other values give null, which string concatenation treats as empty.
    /// </summary>
    private static string GetUpgradeName(BossMonoBehavior.BossPartCannonType upgrade, bool needExtention = false)
    {
        string upgradeName = null;
        switch (upgrade)
        {
            case BossMonoBehavior.BossPartCannonType.Basic:
                upgradeName = "_P1";
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeA:
                upgradeName = "_P2" + (needExtention ? "_1" : string.Empty);
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeB:
                upgradeName = "_P2" + (needExtention ? "_2" : string.Empty);
                break;
            case BossMonoBehavior.BossPartCannonType.UpgradeC:
                upgradeName = "_P2" + (needExtention ? "_3" : string.Empty);
                break;
        }
        return upgradeName;
    }
}
