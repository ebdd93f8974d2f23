using System.Collections;
using UnityEngine;

// The collection window: collects the new cards when it closes and opens the shop to buy missing cards.
public class CollectionRoot : MonoBehaviour
{
	public GameObject GatlingPopup;
	public OpenShopButton ShopButton;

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

	public void PlayShop(CollectionBoard board)
	{
		if (ShopButton == null)
			return;
		ShopButton.PageToOpen = "Cards_" + board.Item.ID;
		ShopButton.TryOpenShop();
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
