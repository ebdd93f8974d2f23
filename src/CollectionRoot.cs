using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The collection window: collects the new cards when it closes and buys an item's missing cards with prisms.
public class CollectionRoot : MonoBehaviour
{
	public GameObject GatlingPopup;

	// New cards seen in the window are collected.
	public IEnumerator OnClose()
	{
		foreach (CollectionBoard board in GetComponentsInChildren<CollectionBoard>(true))
		{
			if (board.Item == null)
				continue;
			foreach (CollectionPart part in board.Item.Parts)
			{
				if (part.JustUnlocked)
				{
					GameTools.Player.Collection.CollectPart(board.Item.ID, part.ID);
					yield return null;
				}
			}
		}
	}

	// The item's missing cards bought with prisms, as the shop sells them: once the server answers, they join the collection.
	public void PlayShop(CollectionBoard board)
	{
		List<CollectionPart> missing = board.Item.Parts.FindAll(part => !part.Unlocked);
		List<int> references = missing.ConvertAll(part => ShopInfo.Instance.DictionaryCards[CollectionBoard.CardKey(board.Item, part)]);
		int price = board.GetMissingPartsPrice();
		NetworkWrapper.Instance.Buy(references, (state, node) =>
		{
			if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
				return;
			LevelCreation.Instance.ModifyPlayerHardMoney(-price);
			foreach (CollectionPart part in missing)
			{
				GameTools.Player.Collection.UnlockSpecificCard(int.Parse(board.Item.ID), part.ID);
				GameTools.Player.Collection.CollectPart(board.Item.ID, part.ID);
			}
			board.GetComponentInChildren<BuyCardButton>().SetButtonState(true);
		});
	}

	// The gatling's last card is given by the tutorial popup instead of the shop.
	public void SimulateGatlingPopup(CollectionBoard board)
	{
		if (GatlingPopup != null)
			GatlingPopup.SetActive(true);
		foreach (CollectionPart part in board.Item.Parts)
		{
			if (!part.Unlocked)
				GameTools.Player.Collection.UnlockSpecificCard(int.Parse(board.Item.ID), part.ID);
		}
	}
}
