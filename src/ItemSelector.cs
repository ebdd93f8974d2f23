using UnityEngine;

// An entry of the creation map's item bar: hidden while the player has none of its item left.
public class ItemSelector : MonoBehaviour
{
	public ItemInfos ItemInfos;

	public bool IsHided()
	{
		return !gameObject.activeSelf;
	}

	// Pressed: the item leaves the bar under the finger.
	void OnPress(bool pressed)
	{
		if (!pressed || LevelCreation.Instance == null || LevelCreation.Instance.Inventory.GetRemainingItem(ItemInfos) <= 0)
			return;
		GameObject dragged = Instantiate(Resources.Load("Macro3/UIDropableItem"), Vector3.zero, Quaternion.identity) as GameObject;
		UIDropableItem item = dragged.GetComponent<UIDropableItem>();
		item.ItemInfos = ItemInfos;
		item.StartDragging();
	}
}
