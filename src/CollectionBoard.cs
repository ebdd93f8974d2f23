using UnityEngine;

// The page of one collection item: its cards, the "buy the missing cards" button and, for titles, medals and skins, the equip switch.
public class CollectionBoard : MonoBehaviour
{
	public CollectionItem Item;

	// The shop's key of a card of the item: its id and rarity.
	public static string CardKey(CollectionItem item, CollectionPart part)
	{
		return string.Format("TACTILEWARS_{0}_{1}", item.ID, (int)part.Rarity + 1);
	}

	// Prisms for one missing card: the shop's price when it sells the card, else by rarity.
	public static int GetPartPrice(CollectionPart part)
	{
		int price;
		if (part.Parent != null && ShopInfo.Instance != null && ShopInfo.Instance.DictionaryCardPrice.TryGetValue(CardKey(part.Parent, part), out price))
			return price;
		switch (part.Rarity)
		{
			case CollectionRarity.Gold: return 20;
			case CollectionRarity.Platinium: return 50;
			default: return 10;
		}
	}

	public int GetMissingPartsPrice()
	{
		int total = 0;
		foreach (CollectionPart part in Item.Parts)
		{
			if (!part.Unlocked)
				total += GetPartPrice(part);
		}
		return total;
	}

	public bool CheckMoneyAmong()
	{
		return GameTools.Player != null && GameTools.Player.HardCurrency >= GetMissingPartsPrice();
	}

	public string GetButtonText(bool completed)
	{
		return completed ? "Collection_Completed" : GetMissingPartsPrice().ToString();
	}

	public bool GetEquipState()
	{
		int id = int.Parse(Item.ID);
		switch (Item.CollecType)
		{
			case CollectionType.Title: return GameTools.Player.IsTitlePinned(id);
			case CollectionType.GradeMedal: return GameTools.Player.IsMedalPinned(id);
			case CollectionType.Skin:
			case CollectionType.Skin_Premium: return GameTools.Player.IsSkinPinned(id);
			default: return false;
		}
	}

	// Equips (or takes off) the title, medal or skin of a completed item.
	public void ClicEquipButton()
	{
		if (!Item.IsAvailable(false))
			return;
		int id = int.Parse(Item.ID);
		switch (Item.CollecType)
		{
			case CollectionType.Title: GameTools.Player.SwitchPinTitle(id); break;
			case CollectionType.GradeMedal: GameTools.Player.SwitchPinMedal(id); break;
			case CollectionType.Skin:
			case CollectionType.Skin_Premium: GameTools.Player.SwitchSkin(id); break;
		}
		GetComponentInParent<GridCollection>().ShowEquipStates();
	}
}
