using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The collection cards of the current attack (DropInformations, by map tile, or negative for a boss's cards): a card
// shows and is unlocked when its defence item is destroyed, or when the boss dies.
public class DropConfig : MonoBehaviour
{
	public static Dictionary<int, DropInformation> DropInformations = new Dictionary<int, DropInformation>();

	public void TryUnlockCard(Vector3 position, int tileIndex)
	{
		DropInformation info;
		if (!DropInformations.TryGetValue(tileIndex, out info))
			return;
		DropInformations.Remove(tileIndex);
		UnlockCard(position, info);
	}

	public static IEnumerator TryUnlockBossCard(Vector3 position)
	{
		List<int> keys = new List<int>(DropInformations.Keys);
		foreach (int key in keys)
		{
			if (key >= 0)
				continue;
			DropInformation info = DropInformations[key];
			DropInformations.Remove(key);
			UnlockCard(position, info);
			yield return new WaitForSeconds(0.5f);
		}
	}

	static void UnlockCard(Vector3 position, DropInformation info)
	{
		CollectionRarity rarity = (CollectionRarity)Mathf.Clamp(info.Rarity, 0, (int)CollectionRarity.Platinium);
		InGameCollectionCard card = ClassicGameplay.Instance.SpawnCollectionCard(position);
		if (card != null)
			card.Rarity = rarity;
		string partId = info.ItemId + "_" + info.CardID;
		if (GameTools.Player != null && GameTools.Player.Collection != null)
			GameTools.Player.Collection.SetPartState(partId, true);
		CollectionManager.JustUnlockedPart(partId, rarity, true);
		AudioController.Play("Gui_Collection_Card_Drop");
	}
}
