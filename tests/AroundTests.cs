/*
 * xUnit tests that drive the game around the battle through its scenes, using a game-server
 * fixture shared by every test of the class. Before each test the constructor calls
 * TestEngine.FreshOnline with the server's URL and clears the menu flag. After each test, Dispose
 * clears the offline variable, the player, the player to attack and the menu flag again, so one
 * test's state does not reach the next. Each test loads a level or sets a player, advances frames
 * with Engine.Run, RunUntil or RunUntilAnswered, and then checks scene objects and player state.
 * Offline tests set a process environment variable first; the rest reach the server through
 * NetworkWrapper.
 */
using static TestEngine;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SimpleJSON;
using TactileWarsHost.Builders;
using UnityEngine;
using Xunit;

// The game around the battle, through its scenes (host builders) and the game-server stand-in.
[Collection("Engine")]
public class AroundTests : IClassFixture<GameServerFixture>, IDisposable
{
	/// <summary>
	/// xUnit builds one GameServerFixture for the class and hands the same instance to every test's
	/// constructor.
	/// </summary>
	readonly GameServerFixture m_server;

	/// <summary>
	/// xUnit makes a new instance for each test, so this reset runs before every test, not once per
	/// class.
	/// </summary>
	public AroundTests(GameServerFixture server)
	{
		m_server = server;
		TestEngine.FreshOnline(server.Url);
		MenusManager.Instance.IsUsed = false;
	}

	// Leaves no offline mode nor player behind for the other tests.
	public void Dispose()
	{
		// The variable lives in the process environment, so a test that called Offline would leave
		// later tests offline without this reset.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
		MenusManager.Instance.IsUsed = false;
	}

	static void Offline()
	{
		// Tests call this before loading any scene or pressing start; Dispose undoes it.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
	}


	static void NoErrors()
	{
		// The assertion message joins every recorded error with newlines, so a failure shows all
		// of them at once.
		Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors));
	}

	static T Find<T>() where T : UnityEngine.Object
	{
		// The result is null when no such object exists, and several tests wait on that null to
		// see an object appear or go away.
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static NetworkPlayer FakePlayer(string file, string name)
	{
		// The file names a text resource under FakePlayer; its text is the player data handed to
		// NetworkPlayer with the given display name.
		return new NetworkPlayer(name, ((TextAsset)Resources.Load("FakePlayer/" + file)).text);
	}

	// A player made on the server, saved as the device's player and pulled as the game does.
	NetworkPlayer ServerPlayer(int color = 2)
	{
		var (name, hash) = m_server.DevicePlayer("T", color);
		NetworkWrapper.Instance.ConnectPlayer(name, hash);
		// Connects first and waits until Connected is true; only then does it pull the player data
		// with the same name and hash.
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		return Pull(name, hash);
	}

	static NetworkPlayer Pull(string name, string hash)
	{
		JSONNode node = null;
		// The callback's first argument is ignored; the frames run until the node arrives, and
		// that node builds the player.
		NetworkWrapper.Instance.PullPlayer(name, hash, (s, n) => node = n);
		RunUntilAnswered(() => node != null);
		return new NetworkPlayer(name, node);
	}

	static SceneIntro TitleScreenReady()
	{
		Application.LoadLevel("Intro");
		SceneIntro intro = Find<SceneIntro>();
		// The start click is made only after Preload is true and 60 more frames have run.
		RunUntil(() => intro.Preload);
		Engine.Run(60);
		intro.StartClicked();
		return intro;
	}

	/// <summary>
	/// With no offline user name set, starting goes to the Video level with Captain-Pink as the
	/// player to attack.
	/// </summary>
	[Fact]
	public void TitleScreen_SendsANewPlayerToTheIntroVideo()
	{
		Offline();
		TitleScreenReady();
		RunUntil(() => Application.loadedLevelName == "Video");
		Assert.Equal("Captain-Pink", LevelAttack.PlayerToAttack.Name);
	}

	/// <summary>
	/// With an offline user name and hash set, starting stays in the Intro level and loads Bob as
	/// the player once LevelCreation exists.
	/// </summary>
	[Fact]
	public void TitleScreen_SendsAReturningPlayerToTheCreationMap()
	{
		Offline();
		OfflineVersion.UserName = "Bob";
		OfflineVersion.Hash = "OFFLINE_SECURITY_HASH_PLACEHOLDER";
		TitleScreenReady();
		RunUntil(() => LevelCreation.Instance != null && GameTools.Player != null);
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.Equal("Bob", GameTools.Player.Name);
	}

	[Fact]
	public void VersusSplash_ShowsBothPlayers_ThenLoadsTheFight_ThroughTheLoadingScreen()
	{
		// The translations, kept from the first scene on.
		Application.LoadLevel("Splash");
		Engine.Run(1);
		// Both players must be set before the loading screen starts, since the versus scene shows
		// the opponent's name and life.
		GameTools.Player = FakePlayer("FakePlayerReceived", "Sergent-Orange");
		LevelAttack.PlayerToAttack = FakePlayer("FakePlayerReceivedDef", "Captain-Pink");
		// The chain is LoadingScreen to VersusScene, then Empty_Scene, then Intro; the last wait
		// checks that the whole chain completes.
		VersusScene.SceneToLoad = "Empty_Scene";
		EmptySceneControler.SceneToLoad = "Intro";
		LoadingScreen.LoadLevel("VersusScene");
		RunUntil(() => Application.loadedLevelName == "VersusScene");
		Assert.Equal("Captain-Pink", Find<VersusScene>().OpponentInfos.LabelLogin.text);
		Assert.Equal(PlayerProgression.GetLife(3).ToString(), Find<VersusScene>().OpponentInfos.LabelLife.text);
		Engine.Run(2);
		// Two frames after the first checks, the tips label must hold text containing a space.
		Assert.Contains(" ", Find<VersusScene>().TipsLabel.text);
		RunUntil(() => Application.loadedLevelName == "Intro");
	}

	// A Silver booster (3 silver cards, 5 prisms of the 30 a new player has) bought in the map's shop by a player who owns
	// every silver card but the Gatling's first: it waits while the shop shows, then a tap opens it; the card he lacked
	// joins his collection and the two doubles are paid back in gold (10 each), still so after a restart; a Gold booster
	// (50 prisms), short of prisms, is refused.
	[Fact]
	public void BoughtBooster_OpensItsCards_IntoTheCollection()
	{
		var (name, hash) = m_server.DevicePlayer("T");
		// The [1..] slice drops the first line of the collection item list; every other line is
		// one item split on ';'.
		string[] items = ((TextAsset)Resources.Load("Collection/CollectionItems")).text.Trim().Split('\n')[1..];
		// cells[0] is the item id and cells[4] lists one rarity per card index; only "S" cards are
		// kept, except "13_0". For example, a line "13;…;S,S,G" becomes
		// "13":{"not_collected":[],"unlocked":[{"id":1}]}.
		string silver = string.Join(",", items.Select(line => line.Trim().Split(';')).Select(cells => "\"" + cells[0] + "\":{\"not_collected\":[],\"unlocked\":["
			+ string.Join(",", cells[4].Split(',').Select((rarity, card) => (rarity, card)).Where(c => c.rarity == "S" && cells[0] + "_" + c.card != "13_0").Select(c => "{\"id\":" + c.card + "}")) + "]}"));
		// Writes tutorial step 50 and the built collection straight to the server before the game
		// starts, so the started game loads them.
		m_server.Post("Player/Update", "{\"name\":\"" + name + "\",\"hash\":\"" + hash + "\",\"fields\":{\"tutorial_step\":50,\"collection\":{" + silver + "}}}");
		ShopTests.Started();
		// Money and the owned-part count are taken after start, so the later asserts measure only
		// what the booster changed.
		int money = GameTools.Player.Money, owned = GameTools.Player.Collection.GetAllCollectionParts().Count(part => part.Value);
		Press("ShopButton");
		Press("BoostersButton");
		Press("BOOSTER_SILVER");
		RunUntilAnswered(() => Find<MacroBooster>() != null);
		Assert.Equal(25, GameTools.Player.HardCurrency);
		Engine.Run(10);
		// While the shop is still showing, the booster is not yet under CenterAnchor; closing the
		// shop is what moves it there.
		Assert.NotEqual("CenterAnchor", Find<MacroBooster>().transform.parent.name);
		Press("CloseButton");
		RunUntil(() => Find<MacroBooster>().transform.parent.name == "CenterAnchor");
		// The getter makes the press tap the booster object itself.
		Press("MacroBooster", () => Find<MacroBooster>().gameObject);
		RunUntil(() => Find<MacroBooster>() == null);
		Assert.True(GameTools.Player.Collection.GetPartState("13_0"));
		Assert.Equal(owned + 1, GameTools.Player.Collection.GetAllCollectionParts().Count(part => part.Value));
		Assert.Equal(money + 20, (int)GameTools.Player.Money);
		NoErrors();

		Press("ShopButton");
		Press("BoostersButton");
		Press("BOOSTER_GOLD");
		// The message label is looked up before the refusal arrives; the wait ends when its text
		// stops being empty.
		UILabel message = GameObject.Find("ShopRoot/Window/Message").GetComponent<UILabel>();
		RunUntilAnswered(() => message.text != "");
		Assert.Equal("Payment refused: nothing was paid", message.text);
		Assert.Null(Find<MacroBooster>());

		// Starting again, the checks show that the card, the 25 prisms and money + 20 are still
		// there, and that the refused gold booster took nothing.
		ShopTests.Started();
		Assert.True(GameTools.Player.Collection.GetPartState("13_0"));
		Assert.Equal(25, GameTools.Player.HardCurrency);
		Assert.Equal(money + 20, (int)GameTools.Player.Money);
	}

	/// <summary>
	/// Only pushes for the chosen quest's id count. Here 60 is added, M1046 adds nothing, and then
	/// 60 + 50 = 110 stops at the target of 100, which turns State to 1.
	/// </summary>
	[Fact]
	public void DailyQuest_Advances_UntilItsCountIsReached()
	{
		Offline();
		// The enabling effect is applied before any push and undone at the end, so other tests do
		// not see daily quests enabled.
		new DailyQuestEnableNode().ApplyEffect();
		GameTools.Player = new NetworkPlayer("Bob", JSON.Parse("{\"id\":939,\"color\":1,\"chosen_quest\":{\"id\":\"M2014\",\"variable_count\":0,\"state\":0},\"daily_quest\":{\"count\":100}}"));
		DailyQuestSingleton.Instance.PushDailyQuest("M2014", 60);
		DailyQuestSingleton.Instance.PushDailyQuest("M1046", 1);
		Assert.Equal(60, GameTools.Player.DailyQuestManager.VariableCount);
		Assert.Equal(0, GameTools.Player.DailyQuestManager.State);
		DailyQuestSingleton.Instance.PushDailyQuest("M2014", 50);
		Assert.Equal(100, GameTools.Player.DailyQuestManager.VariableCount);
		Assert.Equal(1, GameTools.Player.DailyQuestManager.State);
		new DailyQuestEnableNode().UnApplyEffect();
	}

	/// <summary>
	/// One unviewed defence game sets up the debrief. Its elo offset "-12" must show as "12", and
	/// its revenge button must carry the attacker's id 948.
	/// </summary>
	[Fact]
	public void DefenceDebrief_ListsTheUnviewedGames_WithARevengeButton()
	{
		Offline();
		string infos = "{\"name\":\"Captain-Pink\",\"id\":948,\"color\":3,\"win\":true,\"results\":\"A\",\"SoldierSkin\":\"SoldierSkin_000\","
			+ "\"defender_score\":\"X\",\"attacker_step\":3,\"attacker_elo\":900,\"maps\":{\"1\":{\"difficulty\":1,\"items\":[{\"id\":6}]}},\"map_attacked\":1,"
			+ "\"history\":\"5 1 0;6 1 0;\"}";
		string unviewed = "[{\"informations\":" + infos + ",\"date\":\"2026-12-10 10:00:00\",\"game_elo_offset_defender\":\"-12\",\"destructions\":\"1 1 0 \",\"version\":\"3\"}]";
		GameTools.Player = new NetworkPlayer("Bob", JSON.Parse("{\"id\":939,\"color\":1,\"unviewed\":" + unviewed + "}"));
		SceneManager.ForcedAwake = true;
		Application.LoadLevel("CreationMap");
		RunUntil(() => Find<DebriefItem>() != null);
		DebriefItem item = Find<DebriefItem>();
		Assert.Equal("Captain-Pink", item.LabelPseudo.text);
		Assert.Equal("12", item.LabelRank.text);
		Assert.True(item.RevengeButton.activeSelf);
		Assert.Equal(948, item.RevengeButton.GetComponent<ButtonRevenge>().PlayerID);
		// From the destructions "1 1 0 " and map_attacked 1, the debrief must list only item index
		// 0 as destroyed on map 1.
		Assert.Equal(new[] { 0 }, LevelCreation.Instance.Debrief.DestroyedTileItems[1].ToArray());
		// Opening the debrief leaves GamePlayedInformations.json in the persistent data folder.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "GamePlayedInformations.json")));
	}

	[Fact]
	public void PillagedCoins_LeftOnTheMap_AreCollected()
	{
		Offline();
		OfflineVersion.UserName = "Bob";
		OfflineVersion.Hash = "OFFLINE_SECURITY_HASH_PLACEHOLDER";
		SceneManager.ForcedAwake = true;
		Application.LoadLevel("CreationMap");
		// Loading CreationMap as the offline player Bob must spawn a pillaged-coins object on the
		// map.
		RunUntil(() => Find<PillagingPieceMacro>() != null);
		PillagingPieceMacro coins = Find<PillagingPieceMacro>();
		int money = GameTools.Player.Money;
		// Click must report that the object took the tap.
		Assert.True(UICamera.Click(coins.gameObject));
		// Money was read before the click, so the wait ends once exactly PiecesCount coins have
		// been added.
		RunUntil(() => GameTools.Player.Money == money + coins.PiecesCount);
		// This relies on the collected coins object comparing equal to null once it is destroyed.
		RunUntil(() => coins == null);
		// Collecting the coins must leave no menu marked as in use.
		Assert.False(MenusManager.Instance.IsUsed);
	}
}
