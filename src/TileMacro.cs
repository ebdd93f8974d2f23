using System;
using System.Collections.Generic;
using UnityEngine;

// A hexagonal tile of an area of the map; its children are the items placed on it.
public class TileMacro : MonoBehaviour, IComparable<TileMacro>
{
	public static Color DefaultColor = Color.white;

	public int Index;
	public bool Locked;
	public PillagingPieceMacro PillagingPiece;

	public AreaBehavior GetArea()
	{
		return GetComponentInParent<AreaBehavior>();
	}

	public GameObject GetTileItem()
	{
		foreach (TileItem item in GetItems())
			return item.gameObject;
		return null;
	}

	public List<TileItem> GetItems()
	{
		List<TileItem> items = new List<TileItem>();
		foreach (Transform child in transform)
		{
			TileItem item = child.GetComponent<TileItem>();
			if (item != null)
				items.Add(item);
		}
		return items;
	}

	// Pressed while the map may be changed: the item it holds is picked up under the finger.
	void OnPress(bool pressed)
	{
		MacroDropableItem item = GetComponentInChildren<MacroDropableItem>();
		if (pressed && item != null && LevelCreation.Instance != null && !LevelCreation.Instance.BlockMapModification)
			item.IsDragging = true;
	}

	public void Unlock()
	{
		Locked = false;
		TweenColor.Begin(gameObject, 0.5f, DefaultColor);
	}

	public int CompareTo(TileMacro other)
	{
		return other == null ? 1 : Index.CompareTo(other.Index);
	}
}
