using UnityEngine;

// The grid of the collection window: shows the boards of one category.
public class GridCollection : MonoBehaviour
{
	public void ShowCategory(CollectionCategory category)
	{
		foreach (CollectionBoard board in GetComponentsInChildren<CollectionBoard>(true))
			board.gameObject.SetActive(board.Item != null && board.Item.Category == category);
		// An item with missing cards shows its buy button with their price.
		foreach (BuyCardButton buy in GetComponentsInChildren<BuyCardButton>())
			buy.SetButtonState(buy.ItemParent.Item.IsAvailable(false));
		ShowEquipStates();
	}

	// Each equip switch shows whether its item is equipped (a title equipped takes another off).
	public void ShowEquipStates()
	{
		foreach (CollectionFamePin pin in GetComponentsInChildren<CollectionFamePin>(true))
			pin.SetEquipState();
	}
}
