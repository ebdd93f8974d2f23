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
	public int CurrentCount;
	public string TextureName;
	public float OnMapScale = 1f;
	public Vector3 PositionOffset;
	public string DailyQuestID;
	public bool TechTreeActivated = true;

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
