/*
 * Fills the player's collection from a semicolon-separated table. Each row becomes an item with
 * one card per rarity letter. Its cards take their unlocked and just-unlocked state from the
 * collection, and the item is then added to it. When a grid is set, a board for each item is
 * placed under it.
 */
using System.Collections.Generic;
using UnityEngine;

// Builds the collection from its table (Resources/Collection/CollectionItems: ID;Title;Category;Type;card rarities S/G/P)
// and the player's cards, and puts one board per item in the grid.
public class CollectionManagerUI : MonoBehaviour
{
	public GridCollection Grid;

	public void Initialise(TextAsset table)
	{
		// A null table falls back to the built-in resource.
		if (table == null)
			table = Resources.Load("Collection/CollectionItems") as TextAsset;
		CollectionManager collection = GameTools.Player.Collection;
		collection.BuildCollection();
		foreach (CollectionItem item in ReadItems(table.text))
		{
			foreach (CollectionPart part in item.Parts)
				part.Unlocked = collection.GetPartState(item.ID + "_" + part.ID);
			foreach (CollectionPart part in item.Parts)
				part.JustUnlocked = part.Unlocked && collection.IsItemJustUnlocked(item.ID + "_" + part.ID);
			collection.AddItem(item);
			if (Grid != null)
			{
				GameObject board = GameObjectExtension.Instantiate("Collection/CollectionBoard", Vector3.zero, Quaternion.identity);
				if (board != null)
				{
					GenericTool.SetParentNGUI(board, Grid.gameObject);
					board.GetComponent<CollectionBoard>().Item = item;
				}
			}
		}
	}

	static List<CollectionItem> ReadItems(string text)
	{
		List<CollectionItem> items = new List<CollectionItem>();
		string[] lines = text.Split('\n');
		// The loop starts at 1 because the first line is a header.
		for (int l = 1; l < lines.Length; ++l)
		{
			// Trim removes a trailing carriage return. Rows with fewer than five cells, such as a
			// blank last line, are skipped.
			string[] cells = lines[l].Trim().Split(';');
			if (cells.Length < 5)
				continue;
			CollectionItem item = new CollectionItem();
			item.ID = cells[0];
			// index is the item's position among the kept rows, not its line number in the table.
			item.index = items.Count;
			item.Title = cells[1];
			item.Name = cells[1];
			item.SetCategoryFromString(cells[2]);
			item.SetTypeFromString(cells[3]);
			item.Parts = new List<CollectionPart>();
			string[] rarities = cells[4].Split(',');
			for (int p = 0; p < rarities.Length; ++p)
			{
				CollectionPart part = new CollectionPart();
				part.ID = p;
				part.Parent = item;
				// Any letter other than P or G gives Silver; for example "S,G,P" gives cards 0, 1
				// and 2 as Silver, Gold and Platinium.
				part.Rarity = rarities[p] == "P" ? CollectionRarity.Platinium : (rarities[p] == "G" ? CollectionRarity.Gold : CollectionRarity.Silver);
				item.Parts.Add(part);
			}
			items.Add(item);
		}
		return items;
	}
}
