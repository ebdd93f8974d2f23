using System.Collections.Generic;
using UnityEngine;
using static TactileWarsHost.Builders.AroundBuilders;

namespace TactileWarsHost.Builders
{
	// Parts of the headquarters map (CreationMap, from AroundBuilders.BuildCreationMap): the map's camera and its bounds,
	// the options window's buttons and the one that opens it, the territories' choices and costs with each area's
	// difficulty selector (prefab Territories/DifficultySelector), and the bar of defence items to drag onto the tiles.
	public static class HeadquartersBuilders
	{
		// Made last, the map is put under the UI root's scale (a pixel of its layout is 0.01 world unit), in front of its orthographic
		// camera, the first area in the middle of the screen; the camera's bounds are MinCameraEnd and MaxCameraEnd.
		internal static void Build(GameObject root, GameObject map, LevelCreation creation)
		{
			Camera camera = root.transform.Find("Camera").GetComponent<Camera>();
			camera.orthographic = true;
			// A size of 2 shows 4 world units of height, which is 400 layout pixels at the map's
			// 0.01 scale.
			camera.orthographicSize = 2f;
			creation.CameraUpdater = camera.gameObject.AddComponent<CreationCameraUpdater>();
			// The camera stays between these two points, a box 13.5 units wide and 5.2 high.
			Child(root, "MinCameraEnd").transform.localPosition = new Vector3(-4f, -2.6f, 0f);
			Child(root, "MaxCameraEnd").transform.localPosition = new Vector3(9.5f, 2.6f, 0f);
			Options(map.transform.Find("Options").gameObject, creation.FrontMenu);
			Territories(map);
			ItemBar(creation.FrontMenu, map.GetComponent<MacroItemInfos>().Items);
			// Placed only after its parts are built. With scale 0.01 a layout pixel is 0.01 world
			// unit, so x -7.5 is 750 pixels left. z 10 keeps it in front of the camera.
			map.transform.localPosition = new Vector3(-7.5f, 0.9f, 10f);
			map.transform.localScale = Vector3.one * 0.01f;
		}

		// The options window's buttons: its switches, one per language, the logout, the close; the map's button opens it.
		static void Options(GameObject go, GameObject front)
		{
			OptionMenu options = go.GetComponent<OptionMenu>();
			Button<UIButton>(front, "OptionsButton").gameObject.AddComponent<UIButtonActivate>().target = go;
			FlowBuilders.Message(options.SoundFXObject, go, "OnSoundFXValueChanged");
			Child<UILabel>(options.SoundFXObject, "Label").text = "Options_Sound";
			FlowBuilders.Message(options.MusicObject, go, "OnMusicValueChanged");
			Child<UILabel>(options.MusicObject, "Label").text = "Options_Music";
			FlowBuilders.Message(options.ReplayObject, go, "OnClickReplay");
			FlowBuilders.Message(options.CreditsObject, go, "OnClickCredits");
			FlowBuilders.Message(options.CloseButton.gameObject, go, "Close");
			// The options button sets the window active and this one sets it inactive, so open and
			// close go through the same component.
			UIButtonActivate close = options.CloseButton.gameObject.AddComponent<UIButtonActivate>();
			close.target = go;
			close.state = false;
			GameObject languages = Child(go, "Languages");
			foreach (string lang in new[] { "FR", "EN", "IT", "SP", "GE", "CH", "JP", "RU", "PT" })
			{
				LangageManager language = Button<LangageManager>(languages, "Lang_" + lang);
				language.extention = lang;
				FlowBuilders.Message(language.gameObject, language.gameObject, "ChangeLangage");
			}
			GameObject logout = Child<LogoutButton>(go, "Logout").gameObject;
			Child<UILabel>(logout, "Label").text = "Options_Logout";
		}

		// The territories' difficulties and what each costs (inspector data of TerritoriesManager), for the map's two areas.
		static void Territories(GameObject map)
		{
			TerritoriesManager territories = Child<TerritoriesManager>(map, "TerritoriesManager");
			territories.TerritoryChoices = new List<TerritoryChoice>();
			// Indexed by difficulty - 1, so difficulty 3 costs 250 and difficulty 1 is free.
			int[] costs = { 0, 100, 250, 500 };
			for (int areaId = 1; areaId <= 2; areaId++)
			{
				TerritoryChoice choice = new TerritoryChoice { AreaID = areaId, Territories = new List<TerritoryInfos>() };
				for (int difficulty = 1; difficulty <= 4; difficulty++)
					choice.Territories.Add(new TerritoryInfos { MapName = "Level_Easy_0", Difficulty = difficulty, MoneyCost = costs[difficulty - 1] });
				territories.TerritoryChoices.Add(choice);
			}
		}

		// An area's difficulty button ("Show"): on the attacked map it starts the attack, on the player's own it shows
		// the four difficulties, each with its lock and cost.
		internal static GameObject DifficultySelector()
		{
			GameObject go = new GameObject("DifficultySelector");
			ShowDifficultySelector show = Child<ShowDifficultySelector>(go, "Show");
			show.Choices = Child(go, "Choices", false);
			for (int difficulty = 1; difficulty <= 4; difficulty++)
			{
				DifficultyChoice choice = Child<DifficultyChoice>(show.Choices, "Difficulty" + difficulty);
				choice.Difficulty = difficulty;
				// Places the choices 60 pixels apart, from x 60 for difficulty 1 to x 240 for
				// difficulty 4.
				choice.transform.localPosition = new Vector3(difficulty * 60, 0, 0);
				DifficultyViewer viewer = choice.gameObject.AddComponent<DifficultyViewer>();
				viewer.Difficulty = difficulty;
				viewer.Viewer = choice.gameObject.AddComponent<UISprite>();
				choice.CostLabel = Child<UILabel>(choice.gameObject, "Cost");
				choice.Lock = Child(choice.gameObject, "Lock");
			}
			return go;
		}

		// The item bar: an entry per defence item, shown while the player has some left (between two unselectable
		// ends), and its arrows, which blink while entries are hidden beyond them.
		static void ItemBar(GameObject front, List<ItemInfos> items)
		{
			GameObject bar = Child<UISprite>(front, "ItemBar").gameObject;
			bar.transform.localPosition = new Vector3(750, -250, 0);
			UIGrid grid = Child<UIGrid>(bar, "Grid");
			grid.cellWidth = 80;
			// Added before the entries, and "End" after them, so the ends bracket the entries in
			// child order.
			Child(grid.gameObject, "Begin");
			foreach (ItemInfos infos in items)
			{
				// A two-digit index keeps the names in order, so Index 7 gives "Item07", placed at
				// x 560 with 80-pixel cells.
				GameObject entry = Child(grid.gameObject, "Item" + infos.Index.ToString("00"), false);
				entry.transform.localPosition = new Vector3(infos.Index * grid.cellWidth, 0, 0);
				entry.AddComponent<ItemSelector>().ItemInfos = infos;
				entry.AddComponent<UISprite>().spriteName = infos.TextureName;
				entry.AddComponent<UIButton>();
				// At 70 the collider is narrower than the 80-pixel cell, which leaves a gap
				// between neighbouring entries.
				entry.AddComponent<BoxCollider>().size = new Vector3(70, 70, 1);
			}
			Child(grid.gameObject, "End");
			foreach (ArrowBarBehavior.SideType side in new[] { ArrowBarBehavior.SideType.Left, ArrowBarBehavior.SideType.Right })
			{
				ArrowBarBehavior arrow = Child<ArrowBarBehavior>(bar, "Arrow" + side);
				arrow.gameObject.AddComponent<UISprite>();
				arrow.Side = side;
				arrow.Type = ArrowBarBehavior.DraggableType.ItemSelector;
				arrow.Grid = grid.transform;
			}
		}
	}
}
