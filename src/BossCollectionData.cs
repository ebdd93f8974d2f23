using UnityEngine;

public class BossCollectionData
{
    /// <summary>
    /// -1 if the module isn't owned, else its owned upgrades as a bit field (bit 0 = UpgradeA)
    /// </summary>
    public int GetUpgrades(int id)
    {
        if (!CollectionManager.HasItem(id, false))
            return -1;
        return CollectionManager.GetUpgradeIndex(id);
    }

    public bool HasUpgrade(int id, int upgrade)
    {
        int upgrades = GetUpgrades(id);
        if (upgrades < 0)
            return false;
        return upgrade == 0 || (upgrades & (1 << (upgrade - 1))) != 0;
    }
}
