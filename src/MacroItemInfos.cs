using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items the player can put on his map (HQ scene)
/// </summary>
public class MacroItemInfos : MonoBehaviour
{
	public static MacroItemInfos Instance;

	public List<ItemInfos> Items = new List<ItemInfos>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public int GetitemCountInGroup(SalesGroups group)
	{
		return Items.FindAll(item => item.Family == group).Count;
	}

	public ItemInfos GetItemFromType(CommonLoader.SpecialItem item, int upgrade)
	{
		return Items.Find(info => info.MicroItem == item && info.UpgradeIndex == upgrade);
	}
}
