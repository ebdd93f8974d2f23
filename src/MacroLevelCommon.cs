using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The player's map: its areas and their tiles, and its saving
/// </summary>
public class MacroLevelCommon : MonoBehaviour
{
	public static MacroLevelCommon Instance;

	private List<AreaBehavior> m_areas;

	// The map's areas, in their order
	public List<AreaBehavior> Areas
	{
		get
		{
			if (m_areas == null || m_areas.Count == 0)
			{
				m_areas = new List<AreaBehavior>(FindObjectsOfType<AreaBehavior>());
				m_areas.Sort((a, b) => a.OrderId.CompareTo(b.OrderId));
			}
			return m_areas;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public TileMacro GetTile(int areaId, int tile)
	{
		AreaBehavior area = Areas.Find(a => a.AreaId == areaId);
		return area != null ? area.GetTileMacro(tile) : null;
	}

	/// <summary>
	/// Sends the map as it is now: {"area id":{"difficulty":d,"items":[{"id":item index + 1 or 0},...]},...}
	/// </summary>
	public void SaveLevel(bool checkSucces, System.Action handler)
	{
		MapDescription previous = new MapDescription(GameTools.Player.LevelDescription);
		JSONClass map = new JSONClass();
		foreach (AreaBehavior area in Areas)
		{
			AreaDescription areaDescription = previous.GetArea(area.AreaId);
			JSONArray items = new JSONArray();
			foreach (TileMacro tile in area.Tiles)
			{
				// The tile shows its last item: one it replaced is destroyed only at the frame's end.
				List<TileItem> tileItems = tile.GetItems();
				JSONClass item = new JSONClass();
				item.Add("id", new JSONData(tileItems.Count > 0 ? tileItems[tileItems.Count - 1].ItemInfos.Index + 1 : 0));
				items.Add(item);
			}
			JSONClass node = new JSONClass();
			node.Add("difficulty", new JSONData(area.SubId > 0 ? area.SubId : areaDescription != null ? areaDescription.Difficulty : 1));
			node.Add("items", items);
			map.Add(area.AreaId.ToString(), node);
		}
		GameTools.Player.LevelDescription = map.ToString();

		if (checkSucces)
			SuccesManager.Instance.SaveLevelHandler();

		NetworkWrapper.Instance.UpdatePlayerMap(GameTools.Player.GetExtensionString(), map, (state, result) =>
		{
			if (handler != null)
				handler();
		});
	}
}
