using System;
using UnityEngine;

// A defence item that a player can place on a tile of his map: what it becomes in the battle (MicroItem, UpgradeIndex)
// and how the map shows it.
[Serializable]
public class ItemInfos : IComparable<ItemInfos>
{
	public int Index;
	public CommonLoader.SpecialItem MicroItem;
	public int UpgradeIndex;
	public SalesGroups Family;
	public int Cost;
	public string TextureName;
	public float OnMapScale = 1f;
	public Vector3 PositionOffset;
	public string DailyQuestID;
	public bool TechTreeActivated = true;

	// How many of the item the map holds: its inventory's used count, which the item bar takes off what the player owns.
	public int CurrentCount
	{
		get { int used; return LevelCreation.Instance.Inventory.usedItem.TryGetValue(this, out used) ? used : 0; }
		set { LevelCreation.Instance.Inventory.usedItem[this] = value; }
	}

	public int GetCost()
	{
		return Cost;
	}

	// Inventory lists the items in index order.
	public int CompareTo(ItemInfos other)
	{
		return other == null ? 1 : Index.CompareTo(other.Index);
	}
}
