/*
 * Configures a breakable loot crate and picks what it drops. GetRandomItem makes a weighted random
 * choice among items whose soldier requirement is met by team 0's current soldier count.
 * BossLootUnit reads the gauge amount, the explosion effect and the world tag from this component
 * when the crate is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossLootMonobehavior : UnitMonoBehaviour
{
    public List<BossLootItemInformation> ItemInfos;

    public int FirstSpawnTimer = 35;
    public int SpawnTimer = 40;
    public int PowerUpFrequency = 5;
    public int GaugeToAdd = 50;
    public GameObject PrefabExplosion;
    public Vector3 OffsetExplosion;

    /// <summary>
    /// Passed to spawned squads as their world tag and the area they defend.
    /// </summary>
    [HideInInspector]
    public string WorldTagName;

    [Serializable]
    public class BossLootItemInformation
    {
        public CommonLoader.SpecialItem Item;
        /// <summary>
        /// Minimum team-0 soldier count before this item can drop.
        /// </summary>
        public int RequiredSolider;
        public int Upgrade = 1;
        public float Weight = 1f;
    }

    protected override Unit CreateUnit()
    {
        return new BossLootUnit();
    }

    public bool TryGetPowerUp()
    {
        return ClassicGameplay.Instance.CanSpawnPowerUp();
    }

    public BossLootItemInformation GetRandomItem()
    {
        // Weighted roulette. Example: eligible weights 1 and 3 give a total of 4, and a roll of
        // 2.5 becomes 1.5 after the first item and -1.5 after the second, so the second item is
        // chosen.
        int teamSoldierCount = SoldiersManager.Instance.GetTeamSoldierCount(0);
        List<BossLootItemInformation> availableItemInfos = new List<BossLootItemInformation>();
        float totalWeight = 0f;

        foreach (BossLootItemInformation itemInfo in ItemInfos)
        {
            if (itemInfo.RequiredSolider <= teamSoldierCount)
            {
                totalWeight += itemInfo.Weight;
                availableItemInfos.Add(itemInfo);
            }
        }

        float rnd = UnityEngine.Random.Range(0f, totalWeight);

        foreach (BossLootItemInformation itemInfo in availableItemInfos)
        {
            rnd -= itemInfo.Weight;

            if (rnd <= 0f)
            {
                return itemInfo;
            }
        }

        // This should not happen
        Debug.LogError("Marcel tu sais pas compter");
        return availableItemInfos[0];
    }
}
