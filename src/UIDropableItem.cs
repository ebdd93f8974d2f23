using UnityEngine;

// An item dragged over the creation map: released on a free tile it becomes a map item there.
public class UIDropableItem : MonoBehaviour
{
	public ItemInfos ItemInfos;

	bool m_dragging;

	public void StartDragging()
	{
		m_dragging = true;
		if (LevelCreation.Instance != null)
			LevelCreation.Instance.StartDragging(gameObject);
	}

	void Update()
	{
		if (!m_dragging)
			return;
		if (InputsManager.Instance.InputScreen0.IsDown)
			return;
		m_dragging = false;
		TileMacro tile = null;
		RaycastHit hit;
		if (Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(InputsManager.Instance.InputScreen0.Position), out hit))
			tile = hit.collider.GetComponent<TileMacro>();
		if (tile != null && !tile.Locked)
		{
			GameObject mapItem = Instantiate(Resources.Load("Macro3/MacroDropableItem"), tile.transform.position, Quaternion.identity) as GameObject;
			MacroDropableItem item = mapItem.GetComponent<MacroDropableItem>();
			item.ItemInfos = ItemInfos;
			ItemInfos.CurrentCount++;
			tile.GetArea().UpdateCost(ItemInfos.GetCost());
			item.SetDrag(tile);
			tile.GetArea().UpdateCost();
		}
		else if (LevelCreation.Instance != null)
		{
			// One picked up from a tile has left the map.
			MacroLevelCommon.Instance.SaveLevel(true, null);
			LevelCreation.Instance.EndDragging();
		}
		Destroy(gameObject);
	}
}
