/*
 * Each test makes a player on the GameServerFixture, then reopens the CreationMap scene through
 * OpenMap, which pulls the player's record from the server. Presses go through UICamera.Click on
 * objects found by path, while drags and pinches are fed into the mouse and touch input between
 * engine steps. Every change the map makes is checked twice: in the server's record, read through
 * Record or pulled fresh by Pulled, and after a second OpenMap that stands for a restart. Dispose
 * removes the tech trees left behind and unsets TACTILEWARS_SERVER.
 */
using static TestEngine;
using System;
using System.Linq;
using SimpleJSON;
using TechTreeSpace;
using UnityEngine;
using Xunit;

// The headquarters map's options, territories, item bar and camera, reached by presses and drags, against the server stand-in.
[Collection("Engine")]
public class HeadquartersTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;

	public HeadquartersTests(GameServerFixture server)
	{
		m_server = server;
		// xUnit builds a new instance for each test, so every test starts fresh against the same
		// server.
		FreshOnline(server.Url);
	}

	// The tech tree is kept from scene to scene: destroyed, it leaves GlobalsVariables as it found them.
	public void Dispose()
	{
		// DestroyImmediate rather than Destroy, so the trees are gone before the next test starts
		// instead of at the end of a frame.
		foreach (TechTree tree in UnityEngine.Object.FindObjectsOfType<TechTree>())
			UnityEngine.Object.DestroyImmediate(tree.gameObject);
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", null);
	}

	// A player made on the server, with these fields set there, saved as the device's player.
	string SavedPlayer(string fields = "{}")
	{
		var (name, hash) = m_server.DevicePlayer("H");
		// The fields text is spliced into the request as raw JSON, so it must be a valid JSON
		// object.
		m_server.Post("Player/Update", "{\"name\":\"" + name + "\",\"hash\":\"" + hash + "\",\"fields\":" + fields + "}");
		return name;
	}

	// The map of the device's player as the game starts it again: his record pulled from the server.
	internal static LevelCreation OpenMap()
	{
		// Clearing the player makes the wait below succeed only once the scene has loaded him
		// again.
		GameTools.Player = null;
		SceneManager.ForcedAwake = true;
		Application.LoadLevel("CreationMap");
		// Waits until the scene's instance exists and both the player and his collection are
		// loaded.
		RunUntilAnswered(() => LevelCreation.Instance != null && GameTools.Player != null && GameTools.Player.Collection != null);
		Engine.Run(5);
		return LevelCreation.Instance;
	}

	internal static void Press(string path)
	{
		// The path is the failure message, naming the object when it is missing or the click is
		// refused.
		Assert.True(UICamera.Click(GameObject.Find(path)), path);
		// Two frames let the press take effect before the caller checks it.
		Engine.Run(2);
	}

	// A finger put down at a screen point (pressing what is there, if given), moved to another in a few frames, lifted.
	static void Drag(Vector3 from, Vector3 to, GameObject pressed = null)
	{
		Input.SetMousePosition(from);
		Input.SetMouseButton(0, true);
		// Clicking the pressed object while the button is down drags that item or tile; without it
		// the drag pans the camera.
		if (pressed != null)
			Assert.True(UICamera.Click(pressed));
		Engine.Run(2);
		// Five equal moves of two frames each: from x 100 to x 600 the finger passes 200, 300,
		// 400, 500 and 600.
		for (int i = 1; i <= 5; i++)
		{
			Input.SetMousePosition(Vector3.Lerp(from, to, i / 5f));
			Engine.Run(2);
		}
		Input.SetMouseButton(0, false);
		// Three frames after the release let the drop be handled.
		Engine.Run(3);
	}

	/// <summary>
	/// Gives the screen point Drag needs, from the object's world position through the main camera.
	/// </summary>
	static Vector3 OnScreen(GameObject go) => Camera.main.WorldToScreenPoint(go.transform.position);

	[Fact]
	public void Options_OpenFromTheMap_SwitchTheVolumes_ShowTheVersionAndGiftCode_AndCloseAgain()
	{
		// From level 10 the gift code is the one the server gives the player.
		string name = SavedPlayer("{\"level\":10}");
		OptionMenu options = OpenMap().GetComponentInChildren<OptionMenu>(true);
		// The code must arrive before the label is compared with the server's record.
		RunUntilAnswered(() => !string.IsNullOrEmpty(GameTools.Player.GiftCode));
		Press("OptionsButton");
		Assert.True(options.gameObject.activeInHierarchy);
		Assert.Equal("v " + CurrentBundleVersion.Version, options.VersionLabel.text);
		Assert.Equal(m_server.Record(name)["gift_code"].Value, options.CrossCodeLabel.text);

		Press("Options/SoundFX");
		Press("Options/Music");
		Engine.Run(10);
		// Each press turns one volume from its default of 1 down to 0, both in PlayerPrefs and in
		// its audio category.
		Assert.Equal(0f, PlayerPrefs.GetFloat("FXVolume", 1f));
		Assert.Equal(0f, AudioController.GetCategory("fight").Volume);
		Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume", 1f));
		Assert.Equal(0f, AudioController.GetCategory("musics").Volume);
		Press("Options/Close");
		Assert.False(options.gameObject.activeInHierarchy);
	}

	[Fact]
	public void Options_AnotherLanguage_ChangesTheLabelsShown_AndIsKept()
	{
		SavedPlayer();
		OpenMap();
		Press("OptionsButton");
		// Taken once, before any switch, so the same label is read after each language press.
		UILabel sound = GameObject.Find("Options/SoundFX/Label").GetComponent<UILabel>();
		Press("Options/Languages/Lang_EN");
		Assert.Equal("Sound", sound.text);
		Press("Options/Languages/Lang_FR");
		Assert.Equal("Son", sound.text);
		Assert.Equal("FR", PlayerPrefs.GetString("Lang"));
	}

	// A player whose headquarters branch of the tech tree reaches the difficulty change (its 7th node, at level 11).
	[Fact]
	public void Territory_ADifficultyBoughtWithMoney_IsTheAreasAndOwnedAfterARestart_AnotherTooDearStaysLocked()
	{
		// The techtree field is itself a JSON string inside the fields object, so its quotes are
		// escaped twice.
		SavedPlayer("{\"level\":11,\"techtree\":\"{\\\"HQ\\\":{\\\"count\\\":\\\"7\\\"}}\"}");
		OpenMap();
		RunUntil(() => GameObject.Find("Level1/DifficultySelector/Show") != null);
		int money = GameTools.Player.Money;
		Press("Level1/DifficultySelector/Show");
		Press("Level1/DifficultySelector/Choices/Difficulty4");
		// Difficulty4 is refused: the money is unchanged and the difficulty is not owned after the
		// restart.
		Assert.Equal(money, (int)GameTools.Player.Money);
		Press("Level1/DifficultySelector/Choices/Difficulty2");
		// Difficulty2 costs 100, and its lock is hidden once it is bought.
		Assert.Equal(money - 100, (int)GameTools.Player.Money);
		Assert.False(GameObject.Find("Level1/DifficultySelector/Choices/Difficulty2").transform.Find("Lock").gameObject.activeSelf);
		// Waits until the server holds both the ownership and area 1's difficulty of 2.
		RunUntilAnswered(() => Pulled().OwnTerritoryDifficulty(1, 2) && new MapDescription(Pulled().LevelDescription).GetArea(1)?.Difficulty == 2);

		OpenMap();
		Assert.True(GameTools.Player.OwnTerritoryDifficulty(1, 2));
		Assert.False(GameTools.Player.OwnTerritoryDifficulty(1, 4));
		Assert.Equal(money - 100, (int)GameTools.Player.Money);
		Assert.Equal(2, LevelCreation.Instance.Areas.Find(a => a.AreaId == 1).SubId);
	}

	static NetworkPlayer Pulled()
	{
		NetworkPlayer player = null;
		// PullPlayer answers through the callback, and the wait below blocks until it has, so
		// Pulled returns the server's state, not the local one.
		NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
		RunUntilAnswered(() => player != null);
		return player;
	}

	[Fact]
	public void ItemBar_TwoItemsDraggedOntoTiles_AreThere_TheAreaCostsThem_AndTheyComeBackAfterARestart()
	{
		SavedPlayer();
		OpenMap();
		GameObject soldiers = GameObject.Find("ItemBar/Grid/Item00"), mine = GameObject.Find("ItemBar/Grid/Item05");
		Assert.NotNull(soldiers);
		Assert.NotNull(mine);
		Assert.Null(GameObject.Find("ItemBar/Grid/Item03"));
		Vector3 camera = Camera.main.transform.position;
		Drag(OnScreen(soldiers), OnScreen(GameObject.Find("Level1/Points/Tile5")), soldiers);
		Drag(OnScreen(mine), OnScreen(GameObject.Find("Level1/Points/Tile6")), mine);
		// The camera stayed put: a drag that starts on an item places it rather than panning.
		Assert.Equal(camera, Camera.main.transform.position);
		Assert.Equal("10", GameObject.Find("Level1/CostSpriteArea/LabelCost").GetComponent<UILabel>().text);
		Assert.Equal(GameObject.Find("Level1/Points/Tile6").transform.position, GameObject.Find("Level1/Points/Tile6").GetComponentInChildren<MacroDropableItem>().transform.position);
		// Items is indexed by tile, so Skip(5).Take(2) reads tiles 5 and 6, which must hold 1 and
		// 6, the soldier and the mine.
		RunUntilAnswered(() => new MapDescription(Pulled().LevelDescription).GetArea(1)?.Items.Skip(5).Take(2).SequenceEqual(new[] { 1, 6 }) == true);

		OpenMap();
		AreaBehavior area = LevelCreation.Instance.Areas.Find(a => a.AreaId == 1);
		Assert.Equal(CommonLoader.SpecialItem.Soldiers, area.GetTileMacro(5).GetComponentInChildren<MacroDropableItem>().ItemInfos.MicroItem);
		Assert.Equal(CommonLoader.SpecialItem.Bomb, area.GetTileMacro(6).GetComponentInChildren<MacroDropableItem>().ItemInfos.MicroItem);
		Assert.Equal(10, area.CurrentCost);
		Assert.Equal(area.GetTileMacro(5).transform.position, area.GetTileMacro(5).GetComponentInChildren<MacroDropableItem>().transform.position);
	}

	[Fact]
	public void ItemBar_AnItemDroppedOntoATileThatHoldsAnother_ReplacesIt_AndTheNewOneComesBackAfterARestart()
	{
		SavedPlayer();
		OpenMap();
		GameObject tile = GameObject.Find("Level1/Points/Tile5");
		foreach (GameObject entry in new[] { GameObject.Find("ItemBar/Grid/Item00"), GameObject.Find("ItemBar/Grid/Item05") })
			Drag(OnScreen(entry), OnScreen(tile), entry);
		Assert.Equal(CommonLoader.SpecialItem.Bomb, tile.GetComponentInChildren<MacroDropableItem>().ItemInfos.MicroItem);
		// The second drop replaced the first, so tile 5 now holds the mine's 6.
		RunUntilAnswered(() => new MapDescription(Pulled().LevelDescription).GetArea(1)?.Items[5] == 6);

		OpenMap();
		Assert.Equal(CommonLoader.SpecialItem.Bomb, GameObject.Find("Level1/Points/Tile5").GetComponentInChildren<MacroDropableItem>().ItemInfos.MicroItem);
	}

	// The player owns 3 squads of soldiers and 3 mines (the server's start_items).
	[Fact]
	public void ItemBar_OffersWhatTheMapLeaves_AsItemsArePlaced_PickedUp_Moved_TakenOff_OrReplaced_AndAfterARestart()
	{
		SavedPlayer();
		OpenMap();
		GameObject soldiers = GameObject.Find("ItemBar/Grid/Item00"), mine = GameObject.Find("ItemBar/Grid/Item05");
		ItemInfos soldier = soldiers.GetComponent<ItemSelector>().ItemInfos;
		GameObject Tile(int i) => GameObject.Find("Level1/Points/Tile" + i);
		// Three soldiers on tiles 0, 1 and 2 use up all three owned, which hides their entry.
		for (int i = 0; i < 3; i++)
			Drag(OnScreen(soldiers), OnScreen(Tile(i)), soldiers);
		Assert.False(soldiers.activeSelf, "3 soldiers of 3 placed, the bar still offers them");

		Vector3 camera = Camera.main.transform.position;
		// Pressing the placed soldier on tile 0 and dragging it to tile 4 moves it without panning
		// and without freeing it.
		Drag(OnScreen(Tile(0)), OnScreen(Tile(4)), Tile(0));
		Assert.Equal(camera, Camera.main.transform.position);
		Assert.Null(Tile(0).GetComponentInChildren<MacroDropableItem>());
		Assert.Equal(soldier, Tile(4).GetComponentInChildren<MacroDropableItem>().ItemInfos);
		Assert.False(soldiers.activeSelf, "a soldier moved to another tile came back to the bar");

		// Dropped at screen point (5, 5), off the map, the soldier goes back to the inventory,
		// leaving 1.
		Drag(OnScreen(Tile(1)), new Vector3(5, 5, 0), Tile(1));
		Assert.Null(Tile(1).GetComponentInChildren<MacroDropableItem>());
		Assert.True(soldiers.activeSelf, "a soldier taken off the map did not come back to the bar");
		Assert.Equal(1, LevelCreation.Instance.Inventory.GetRemainingItem(soldier));

		// The mine replaces the soldier on tile 2, which returns to the bar, making 2.
		Drag(OnScreen(mine), OnScreen(Tile(2)), mine);
		Assert.Equal(2, LevelCreation.Instance.Inventory.GetRemainingItem(soldier));
		// Tiles 0 to 4 as the server holds them: 0 and 1 empty, the mine on 2, 3 empty, the
		// soldier on 4.
		RunUntilAnswered(() => new MapDescription(Pulled().LevelDescription).GetArea(1)?.Items.Take(5).SequenceEqual(new[] { 0, 0, 6, 0, 1 }) == true);

		OpenMap();
		// After the restart, 2 of each remain: 3 soldiers minus the one on tile 4, and 3 mines
		// minus the one on tile 2.
		Assert.Equal(new[] { 2, 2 }, new[] { "Item00", "Item05" }.Select(entry => LevelCreation.Instance.Inventory.GetRemainingItem(GameObject.Find("ItemBar/Grid/" + entry).GetComponent<ItemSelector>().ItemInfos)));
	}

	[Fact]
	public void Camera_ADragPansTheMap_APinchZoomsIt_WithinItsBounds()
	{
		SavedPlayer();
		OpenMap();
		Camera camera = Camera.main;
		Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		// Dragging 500 pixels to the left moves the camera right, past x = 1.
		Drag(centre, centre - new Vector3(500, 0, 0));
		Engine.Run(60);
		Assert.True(camera.transform.position.x > 1f, "the map did not pan: " + camera.transform.position);
		for (int i = 0; i < 3; i++)
			Drag(centre, centre - new Vector3(600, 0, 0));
		Engine.Run(60);
		float right = GameObject.Find("MaxCameraEnd").transform.position.x;
		Assert.True(camera.ViewportToWorldPoint(Vector3.one).x <= right + 0.01f, "the map panned past its end");

		// Fingers spreading apart give ZoomMin, and closing them gives ZoomMax, each compared to 2
		// decimal places.
		Pinch(100, 500);
		Assert.Equal(CreationCameraUpdater.ZoomMin, camera.orthographicSize, 2);
		Pinch(500, 100);
		Assert.Equal(CreationCameraUpdater.ZoomMax, camera.orthographicSize, 2);
		Assert.True(camera.ViewportToWorldPoint(Vector3.one).x <= right + 0.01f, "the zoom showed past the map's end");
	}

	// Two fingers from this distance apart to that one, then lifted.
	static void Pinch(float from, float to)
	{
		Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
		// Six touch frames, i from 0 to 5; for 100 to 500 the gap goes 100, 180, 260 and on to
		// 500, each finger half the gap from the centre.
		for (int i = 0; i <= 5; i++)
		{
			float half = Mathf.Lerp(from, to, i / 5f) / 2;
			Input.SetTouches(new Touch { position = centre - new Vector2(half, 0) }, new Touch { position = centre + new Vector2(half, 0) });
			Engine.Run(2);
		}
		// No touches lifts both fingers, and 90 frames let the zoom settle before it is read.
		Input.SetTouches();
		Engine.Run(90);
	}
}
