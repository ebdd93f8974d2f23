/*
 * Keeps the ids of the shop items the player owns outside the card collection, read once from a
 * JSON node. HasItem only reads the local list, while each real change made through UnlockItem
 * rewrites the whole id list and sends it to the server.
 */
using System.Collections.Generic;
using SimpleJSON;

// Items bought in the shop that are not cards (e.g. "Gold_Name"): a JSON array of their ids.
public class HiddenCollectionManager
{
	readonly List<string> m_items = new List<string>();

	public HiddenCollectionManager(JSONNode node)
	{
		if (node == null)
			return;
		JSONArray items = node.AsArray;
		// A node that is not an array but holds text is parsed again as JSON, so an array sent as
		// a string also loads.
		if (items == null && !string.IsNullOrEmpty(node.Value) && node.Value != "null")
		{
			JSONNode parsed = JSON.Parse(node.Value);
			items = parsed != null ? parsed.AsArray : null;
		}
		if (items == null)
			return;
		foreach (JSONNode item in items.Childs)
			m_items.Add(item.Value);
	}

	public bool HasItem(string id)
	{
		return m_items.Contains(id);
	}

	public void UnlockItem(string id, bool unlock)
	{
		// Adding an owned id or removing a missing one changes nothing and sends nothing.
		if (unlock == m_items.Contains(id))
			return;
		if (unlock)
			m_items.Add(id);
		else
			m_items.Remove(id);
		JSONArray itemIds = new JSONArray();
		foreach (string itemId in m_items)
			itemIds.Add(new JSONData(itemId));
		NetworkWrapper.Instance.UpdatePlayerHiddenCollection(itemIds);
	}
}
