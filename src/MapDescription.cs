/*
 * Turns the server's map JSON into one AreaDescription per top-level key, then answers lookups by
 * area id and counts how many placed items in an area belong to a sales group. Item ids are
 * matched against the MacroItemInfos catalogue with an offset of one.
 */
using System.Collections.Generic;
using SimpleJSON;

// A player's map as the server stores it: {"<area id>":{"difficulty":d,"items":[{"id":i},...]},...}.
public class MapDescription
{
	public List<AreaDescription> AreasDescription = new List<AreaDescription>();

	public MapDescription(string description)
	{
		// An empty string or the literal text "null" leaves the area list empty instead of
		// reaching the parser.
		if (string.IsNullOrEmpty(description) || description == "null")
			return;
		JSONNode node = JSON.Parse(description);
		if (node == null)
			return;
		foreach (KeyValuePair<string, JSONNode> pair in node.ChildrenDict)
		{
			AreaDescription area = new AreaDescription();
			// A key that is not an integer leaves AreaID at 0, since TryParse writes 0 when it
			// fails.
			int.TryParse(pair.Key, out area.AreaID);
			area.Difficulty = pair.Value["difficulty"].AsInt;
			JSONArray items = pair.Value["items"].AsArray;
			if (items != null)
			{
				foreach (JSONNode item in items.Childs)
					area.Items.Add(item["id"].AsInt);
			}
			AreasDescription.Add(area);
		}
	}

	public AreaDescription GetArea(int areaID)
	{
		// Returns the first area with this id, or null when none matches.
		return AreasDescription.Find(area => area.AreaID == areaID);
	}

	// Number of items of this sales group placed in the area.
	public int GetCountItemsCategory(SalesGroups group, int areaID)
	{
		AreaDescription area = GetArea(areaID);
		if (area == null || MacroItemInfos.Instance == null)
			return 0;
		int count = 0;
		foreach (int id in area.Items)
		{
			if (id == 0)
				continue;
			// Stored ids are one above the catalogue Index, so id 5 matches Index 4; id 0 was
			// skipped above.
			ItemInfos infos = MacroItemInfos.Instance.Items.Find(item => item.Index == id - 1);
			if (infos != null && infos.Family == group)
				count++;
		}
		return count;
	}
}
