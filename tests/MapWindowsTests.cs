using static TestEngine;
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The headquarters map's windows (collection, achievements, ranking), reached from the Splash by a returning player's
// presses, against the game-server stand-in.
[Collection("Engine")]
public class MapWindowsTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;
	string m_name, m_hash;

	public MapWindowsTests(GameServerFixture server)
	{
		m_server = server;
		FreshOnline(server.Url);
	}

	public void Dispose()
	{
		GameTools.Player = null;
	}

	// A player past the tutorial, saved on the server and on this device, with his achievements' records changed as given.
	void ReturningPlayer(params (string id, int step, int state, int variable)[] achievements)
	{
		(m_name, m_hash) = m_server.DevicePlayer("W");
		// The achievements are stored as JSON text inside the record. They are parsed, changed and
		// written back as text below.
		JSONNode success = JSON.Parse(m_server.Record(m_name)["success"]);
		foreach (var a in achievements)
			success[a.id] = JSON.Parse("{\"current_step\":" + a.step + ",\"state_id\":" + a.state + ",\"local_variable\":" + a.variable + "}");
		// A tutorial step of 50 puts the player past the tutorial.
		JSONClass fields = new JSONClass { ["tutorial_step"] = new JSONData(50), ["success"] = new JSONData(success.ToString()) };
		m_server.Post("Player/Update", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\",\"fields\":" + fields + "}");
	}

	JSONNode Saved() => m_server.Record(m_name);

	// The game started: the title screen's Start, then the headquarters map.
	static void FromTheSplash()
	{
		GameTools.Player = null;
		Application.LoadLevel("Splash");
		// Start can only be pressed once the title screen's UI is active.
		RunUntilAnswered(() => UnityEngine.Object.FindObjectOfType<SceneIntro>()?.UIRoot.activeInHierarchy == true);
		Press("Start");
		RunUntilAnswered(() => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy
			&& GameTools.Player != null && GameTools.Player.Collection != null);
		Engine.Run(5);
	}

	static GameObject BoardPart(string itemID, string part)
	{
		// Boards are searched among inactive objects too, since their tab may be hidden.
		return Array.Find(LevelCreation.Instance.CollectionUI.GetComponentsInChildren<CollectionBoard>(true), b => b.Item.ID == itemID).transform.Find(part).gameObject;
	}

	[Fact]
	public void Collection_OpensOnceACardIsOwned_ShowsACategory_CollectsTheWonCards_AndEquipsATitleAndAMedal_KeptAfterARestart()
	{
		ReturningPlayer();
		FromTheSplash();
		Engine.Run(10);
		// Cards a fight or a booster won him: a title, a medal and a mercenary's.
		foreach (int item in new[] { 200, 250, 2 })
			GameTools.Player.Collection.UnlockSpecificCard(item, 0);
		Press("CollectionMenuButton");
		Assert.True(LevelCreation.Instance.CollectionMenu.activeInHierarchy);
		Assert.False(LevelCreation.Instance.FrontMenu.activeSelf);
		// The tabs with new cards are marked; the others not.
		Assert.True(GameObject.Find("TabFame").transform.Find("NewIndicator").gameObject.activeSelf);
		Assert.False(GameObject.Find("TabBoss").transform.Find("NewIndicator").gameObject.activeSelf);

		Press("TabFame");
		Assert.True(BoardPart("200", "EquipSwitch").activeInHierarchy);
		// Only cards of the fame category show an equip switch.
		Assert.False(BoardPart("02", "EquipSwitch").activeInHierarchy);
		Press("TabAttack");
		Assert.False(BoardPart("200", "EquipSwitch").activeInHierarchy);
		// The potion's two missing cards are bought with 20 of the 30 prisms a new player holds.
		Assert.Equal(30, GameTools.Player.HardCurrency);
		Assert.Equal("20", BoardPart("100", "BuyButton/BuySprites/Price").GetComponent<UILabel>().text);
		Press("BuyButton", () => BoardPart("100", "BuyButton"));
		RunUntilAnswered(() => GameTools.Player.Collection.GetPartState("100_0") && GameTools.Player.Collection.GetPartState("100_1"));
		Assert.Equal(10, GameTools.Player.HardCurrency);
		Assert.Equal(10, Saved()["hard_currency"].AsInt);
		Press("TabFame");
		Press("EquipSwitch", () => BoardPart("200", "EquipSwitch"));
		Press("EquipSwitch", () => BoardPart("250", "EquipSwitch"));
		Assert.Equal(200, GameTools.Player.CurrentTitle);
		Engine.Run(10);
		// At x = 40 the switch's thumb shows the card equipped.
		Assert.Equal(new Vector3(40f, 0f, 0f), BoardPart("250", "EquipSwitch/EquipThumb").transform.localPosition);

		Assert.True(CollectionManager.HasJustUnlockedCard(CollectionCategory.Fame));
		Press("CollectionCloseButton");
		// Closing the collection clears the new-card marks of both categories.
		RunUntil(() => !CollectionManager.HasJustUnlockedCard(CollectionCategory.Fame) && !CollectionManager.HasJustUnlockedCard(CollectionCategory.Attack));
		Assert.False(LevelCreation.Instance.CollectionMenu.activeSelf);
		Assert.True(LevelCreation.Instance.FrontMenu.activeSelf);

		// The equipped title and medal must reach the server before the restart reads them back.
		RunUntilAnswered(() => Saved()["current_title"].AsInt == 200 && Saved()["current_grade_medals"].Value.Contains("250"));
		FromTheSplash();
		Assert.Equal(200, GameTools.Player.CurrentTitle);
		Assert.Contains(250, GameTools.Player.GetAllMedals());
		// The potion's cards bought are his, paid once.
		Assert.True(CollectionManager.HasItem("100"));
		Assert.Equal(10, GameTools.Player.HardCurrency);
		// The equipped title's switch shows it on.
		Press("CollectionMenuButton");
		Press("TabFame");
		Engine.Run(10);
		Assert.Equal(new Vector3(40f, 0f, 0f), BoardPart("200", "EquipSwitch/EquipThumb").transform.localPosition);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ACardWonInAFight_CollectedAsTheCollectionCloses_IsStillHisAfterARestart()
	{
		// A player of colour 3 whose first area holds a squad of soldiers (item 1) on its second tile: the card of the
		// attack, one the attacker lacks, is under it.
		string defender = "Def" + Guid.NewGuid().ToString("N").Substring(0, 6);
		// The defender's hash is his name.
		m_server.Post("Player/Create", "{\"name\":\"" + defender + "\",\"hash\":\"" + defender + "\",\"color\":3}");
		m_server.Post("Player/Update", "{\"name\":\"" + defender + "\",\"hash\":\"" + defender + "\",\"fields\":{\"map_informations\":{\"1\":{\"difficulty\":1,\"items\":[{\"id\":0},{\"id\":1}]}}}}");
		ReturningPlayer();
		FromTheSplash();
		Press("ColorWarButton");
		Press("FindOpponent3");
		RunUntilAnswered(() => Application.loadedLevelName == "LevelAttack");
		Press("Show", () => GameObject.Find("Level1")?.transform.Find("DifficultyViewer/Show")?.gameObject);
		RunUntilAnswered(() => ClassicGameplay.Instance?.State == ClassicGameplay.GameState.Playing && DropConfig.DropInformations.ContainsKey(1));
		// A card is named by its item and part joined with "_", and split again below to find it
		// in the server's record.
		string card = DropConfig.DropInformations[1].ItemId + "_" + DropConfig.DropInformations[1].CardID;
		Assert.False(GameTools.Player.Collection.GetPartState(card));

		// The squad sent at the soldiers, their leader's bubble tapped: the card is won; the fight is then lost, quit.
		BattleTests.Drag(SoldiersManager.Instance.CurrentSquad.CenterOfMass, GameObject.Find("Tile1").transform.position);
		// The leader's bubble is tapped on every step until the card is won.
		RunUntil(() =>
		{
			BattleTests.TapBubbles();
			return GameTools.Player.Collection.GetPartState(card);
		}, "no card won", 3000);
		// The click fails while no scoring exists, so this keeps waiting until quit has been
		// pressed.
		RunUntil(() => UICamera.Click(UnityEngine.Object.FindObjectOfType<ScoringLevel>()?.QuitButton), "the fight never ended in its scoring", 6000);
		RunUntil(() => Application.loadedLevelName == "CreationMap" && LevelCreation.Instance?.gameObject.activeInHierarchy == true, "no map", 3000);
		Press("CollectionMenuButton");
		Press("CollectionCloseButton");
		string[] ids = card.Split('_');
		// The server's collection lists each item's unlocked parts by their id.
		RunUntilAnswered(() => Saved()["collection"][ids[0]]["unlocked"].Childs.Any(c => c["id"].Value == ids[1]));
		FromTheSplash();
		Assert.True(GameTools.Player.Collection.GetPartState(card));
	}

	[Fact]
	public void Achievements_ShowTheirProgress_ByCategory_TheUnlockedOnesRewardIsThePlayersAfterARestart_AndAnUnlockPopsUp()
	{
		// AA016 and AD004 on their way to their second step; AA000 unlocked; AP018's count reached, unlocked on the map.
		ReturningPlayer(("AA016", 1, 0, 4), ("AD004", 1, 0, 2), ("AA000", 0, 1, 1), ("AP018", 0, 0, 1));
		FromTheSplash();
		SuccesPanelEventListener popup = UnityEngine.Object.FindObjectOfType<SuccesPanelEventListener>();
		// AP018's count has been reached, so the map pops its unlock up as soon as it opens.
		RunUntil(() => popup.SuccesTitle.text == "AP018T");

		Press("SuccesMenuButton");
		var boards = LevelCreation.Instance.SuccesMenu.GetComponentInChildren<SuccesGridManager>().Containers;
		Func<string, SuccessUIContainer> board = id => boards.FirstOrDefault(b => b.SuccesComponent.ID == id && b.gameObject.activeInHierarchy);
		RunUntil(() => board("AA016") != null && board("AA016").ProgressLabel.text == "4/10");
		// AD004 belongs to the defence tab and is not shown among the attack achievements.
		Assert.Null(board("AD004"));
		Press("TabDefence");
		RunUntil(() => board("AD004") != null && board("AD004").ProgressLabel.text == "2/5");
		Press("TabAttack");

		// Its reward, 20 gold and 50 XP, is the player's and saved: the map shows the gold after a restart.
		int money = GameTools.Player.Money, xp = GameTools.Player.Xp;
		Press("RewardButton", () => board("AA000").RewardButton.gameObject);
		// A second press is refused, because the reward is given only once.
		Assert.False(UICamera.Click(board("AA000").RewardButton.gameObject));
		// A state id of 2 marks the reward as taken.
		RunUntilAnswered(() => JSON.Parse(Saved()["success"])["AA000"]["state_id"].AsInt == 2 && Saved()["money"].AsInt == money + 20 && Saved()["xp"].AsInt == xp + 50);
		Press("SuccesCloseButton");
		Assert.False(LevelCreation.Instance.SuccesMenu.gameObject.activeSelf);
		Assert.True(LevelCreation.Instance.FrontMenu.activeSelf);
		Assert.Equal((money + 20).ToString(), LevelCreation.Instance.MoneyLabel.text);
		Assert.Empty(Engine.Errors);
		FromTheSplash();
		Assert.Equal((money + 20).ToString(), LevelCreation.Instance.MoneyLabel.text);
	}

	[Fact]
	public void Ranking_ShowsTheLeaguesTopPlayersWithTheirElo_SwitchesToTheFriends_AndCloses()
	{
		ReturningPlayer();
		FromTheSplash();
		RankingPanelController panel = LevelCreation.Instance.RankingPanel;
		Assert.False(panel.gameObject.activeSelf);
		Press("RankingMenuButton");
		// The league's top player is asked of the server directly, to compare with the first
		// entry.
		JSONNode top = m_server.Post("Ladder/GetTopsByLeague", "{\"league\":0,\"limit\":50}")["list"][0];
		Func<RankingUIEntryContainer> first = () => panel.Grid.transform.Find("Entry_001").GetComponent<RankingUIEntryContainer>();
		RunUntilAnswered(() => panel.ListPanel.gameObject.activeSelf && first().gameObject.activeSelf && !string.IsNullOrEmpty(first().GetPlayerName()));
		Assert.Equal("1", first().RankLabel.text);
		Assert.Equal(top["player_name"].Value, first().NameLabel.text);
		Assert.Equal(top["player_elo"].Value, first().EloLabel.text);

		Engine.Run(60); // the plates take no press in the ranking's first 2 s
		Press("Plate4");
		// The friends' list has no friends here, so its first entry is the invitation.
		Assert.Equal("Invite_Friends", first().NameLabel.text);
		Press("CloseButton", () => panel.CloseButton.gameObject);
		Assert.False(panel.gameObject.activeSelf);
		Assert.True(LevelCreation.Instance.FrontMenu.activeSelf);
		Assert.Empty(Engine.Errors);
	}
}
