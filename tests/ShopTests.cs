using static TestEngine;
using System;
using System.Linq;
using System.Net.Http;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The shop window and what leads to it, reached by presses from the title screen, against the game-server stand-in.
[Collection("Engine")]
public class ShopTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;
	string m_name, m_hash;

	public ShopTests(GameServerFixture server)
	{
		m_server = server;
		TestEngine.FreshOnline(server.Url);
		// Cleared here and in Dispose, so each test starts and ends with the menus free.
		MenusManager.Instance.IsUsed = false;
	}

	public void Dispose()
	{
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
		MenusManager.Instance.IsUsed = false;
		// -1 means no mercenary chosen, the value the too-few-prisms test expects after the shop
		// closes.
		MercenariesManager.MercenarySelected = -1;
	}

	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>
	/// Player/Pull with the name and hash gives the server's record, wrapped as a NetworkPlayer so
	/// its fields compare directly with GameTools.Player's.
	/// </summary>
	NetworkPlayer Saved() => new NetworkPlayer(m_name, m_server.Post("Player/Pull", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\"}"));

	// A returning player, made on the server at this level, with these fields, owning the GatlingLite mercenary (and,
	// short of prisms, having spent 25 of his 30), on his headquarters map once the title screen's Start is pressed, the
	// shop's catalogue loaded.
	void OnTheMap(int level = 1, string fields = "", bool short_ = false)
	{
		(m_name, m_hash) = m_server.DevicePlayer("Buyer");
		// The caller's fields are spliced in before "level" and must end with a comma:
		// "\"player_keys\":1," gives {"player_keys":1,"level":1,...}. The three unlocked parts of
		// item 02 are the owned mercenary.
		m_server.Post("Player/Update", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\",\"fields\":{" + fields + "\"level\":" + level + ",\"tutorial_step\":50,"
			+ "\"collection\":{\"02\":{\"unlocked\":[{\"id\":0},{\"id\":1},{\"id\":2}],\"not_collected\":[]}}}}");
		if (short_)
		{
			// A session is opened so the store route accepts the buy.
			int session = m_server.Post("Player/Connect", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\"}")["session_id"].AsInt;
			using var http = new HttpClient();
			// One article 7414 bought takes 25 of the 30 prisms, leaving the 5 the shop's account
			// later shows; .Wait blocks until done, and the answer is ignored.
			http.GetStringAsync(m_server.Url + "/json/Store/v2/Shop/Buy?session_id=" + session + "&data=" + Uri.EscapeDataString("[{\"id\":7414,\"quantity\":1}]")).Wait();
		}
		Started();
	}

	// The game started: the title screen's Start pressed, the headquarters map shown, the shop's catalogue loaded.
	internal static void Started()
	{
		// Cleared so the boot loads the player from the server instead of keeping the last test's
		// one.
		GameTools.Player = null;
		Application.LoadLevel("Splash");
		RunUntil(() => Find<SceneIntro>() != null && Find<SceneIntro>().UIRoot.activeInHierarchy, "no title screen", 3000);
		Press("Start");
		RunUntil(() => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy && GameTools.Player != null
			&& ShopInfo.Instance != null && ShopInfo.Instance.IsReady, "no map", 3000);
	}

	// An attack on Captain-Pink's second area, held by three tanks (started as Play starts one, as the debrief's revenge
	// button does), lost as the squad waits at its start: its scoring, once its buttons show.
	static ScoringLevel LostAttack()
	{
		NetworkPlayer enemy = new NetworkPlayer("Captain-Pink", ((TextAsset)Resources.Load("FakePlayer/FakePlayerReceivedDef")).text);
		// Replaces the fake enemy's areas, so area 2 holds three items of id 5.
		enemy.LevelDescription = "{\"2\":{\"difficulty\":1,\"items\":[{\"id\":5},{\"id\":5},{\"id\":5}]}}";
		GameTools.EnemyColor = enemy.Color;
		LevelAttack.PlayerToAttack = enemy;
		LevelAttack.StartNewAttack();
		LoadingScreen.LoadLevel("LevelAttack");
		// The click is retried on each check until the scene is loaded, the Show button exists and
		// takes it.
		RunUntil(() => Application.loadedLevelName == "LevelAttack" && UICamera.Click(GameObject.Find("Level2")?.transform.Find("DifficultyViewer/Show")?.gameObject),
			"no area to attack", 3000);
		// A longer limit, 30 * 300, since the squad only waits until the fight is lost.
		RunUntil(() => Find<ScoringLevel>() != null && Find<ScoringLevel>().QuitButton.activeInHierarchy, "no scoring", 30 * 300);
		return Find<ScoringLevel>();
	}

	[Fact]
	public void MapShop_ListsThePrismPacks_TellsAnUnpaidPurchase_ItsVideoGivesGoldTwice_AndClosesBackToTheMap()
	{
		OnTheMap();
		Press("ShopButton");
		Transform grid = GameObject.Find("TresorGridHardOnly/Grid").transform;
		// Exactly these two packs, in this order, are the grid's children; the map's FrontUI is
		// gone while the shop is open.
		Assert.Equal(new[] { "PRISMS_PACK_1", "PRISMS_PACK_2" }, grid.Cast<Transform>().Select(t => t.name).ToArray());
		Assert.Null(GameObject.Find("FrontUI"));

		int prisms = GameTools.Player.HardCurrency;
		Press("PRISMS_PACK_1");
		UILabel message = GameObject.Find("ShopRoot/Window/Message").GetComponent<UILabel>();
		RunUntilAnswered(() => message.text != "");
		Assert.Equal("Payment refused: nothing was paid", message.text);
		// A refused payment leaves the prisms as they were.
		Assert.Equal(prisms, GameTools.Player.HardCurrency);

		// The video watched twice: the provider reports its end on a later frame, and the next video is ready then.
		for (int video = 0; video < 2; video++)
		{
			int money = (int)GameTools.Player.Money;
			Press("VideoButton");
			RunUntil(() => (int)GameTools.Player.Money > money);
			// Each video gives between 10 and 30 gold.
			Assert.InRange((int)GameTools.Player.Money - money, 10, 30);
		}
		// Waits until the server's gold matches the local total after both videos.
		RunUntilAnswered(() => (int)Saved().Money == (int)GameTools.Player.Money);

		Press("CloseButton");
		Assert.Null(GameObject.Find("TresorGridHardOnly"));
		Assert.NotNull(GameObject.Find("FrontUI"));
		Assert.False(CreationCameraUpdater.DisableCamera);
	}

	[Fact]
	public void LostAttack_RetriedWithPrisms_AtTheShopsRetryPrice()
	{
		OnTheMap();
		ScoringLevel scoring = LostAttack();
		int prisms = GameTools.Player.HardCurrency;
		RunUntil(() => scoring.RetryButton.activeSelf);
		int price = int.Parse(scoring.RetryLabel.text);
		// The price shown is the shop's retry article at index 1.
		Assert.Equal(ShopInfo.Instance.GetRetryArticlePriceByIndex(1), price);
		Press("RetryButton");
		RunUntil(() => Application.loadedLevelName == "VersusScene", "no retry", 3000);
		Assert.Equal(prisms - price, GameTools.Player.HardCurrency);
		// The price is taken once, locally and on the server.
		Assert.Equal(prisms - price, Saved().HardCurrency);
	}

	[Fact]
	public void LostAttack_RetriedWithTheRecommendedMercenary_DeniedOnce_ThenBoughtWithPrisms()
	{
		OnTheMap();
		ScoringLevel scoring = LostAttack();
		int prisms = GameTools.Player.HardCurrency;
		RunUntil(() => scoring.Recommendation.transform.localScale == Vector3.one);
		Assert.Equal("20", scoring.Recommendation.PriceLabel.text);
		Press("RetryMercsButton");
		Assert.Equal("20", GameObject.Find("ShopConfirmation/Price").GetComponent<UILabel>().text);
		Press("DenyButton");
		Assert.Null(GameObject.Find("ShopConfirmation"));
		// Denying brings the recommendation back, so it can be pressed again below.
		RunUntil(() => scoring.Recommendation.transform.localScale == Vector3.one);

		Press("RetryMercsButton");
		Press("ConfirmButton");
		RunUntil(() => Application.loadedLevelName == "VersusScene", "no retry", 3000);
		// Mercenary 13 is the one recommended and bought; the map bar shows it as "1_Mercenary13"
		// after the restart.
		Assert.Equal(13, MercenariesManager.MercenarySelected);
		Assert.Equal(prisms - 20, GameTools.Player.HardCurrency);
		Assert.Equal(prisms - 20, Saved().HardCurrency);
		RunUntil(() => Find<MercenaryMonoBehavior>() != null, "no mercenary in the fight", 3000);

		// He is the player's: after a restart, his entry shows in the map's mercenary bar; the prisms were taken once.
		Started();
		Assert.NotNull(GameObject.Find("Mercs/Grid/1_Mercenary13"));
		Assert.Equal(prisms - 20, GameTools.Player.HardCurrency);
	}

	[Fact]
	public void TooFewPrismsForTheMercenary_ThePopupRefusedCloses_AcceptedOpensTheShopsPrismsPage()
	{
		// With 5 prisms left, the 20-prism mercenary cannot be bought, so the popup opens instead
		// of the confirmation.
		OnTheMap(short_: true);
		ScoringLevel scoring = LostAttack();
		RunUntil(() => scoring.Recommendation.transform.localScale == Vector3.one);
		Press("RetryMercsButton");
		RunUntil(() => GameObject.Find("OpenShopCurrencyPack/Popup/Text") != null);
		Assert.Equal("Not enough prisms", GameObject.Find("OpenShopCurrencyPack/Popup/Text").GetComponent<UILabel>().text);
		Press("RefuseButton");
		RunUntil(() => GameObject.Find("OpenShopCurrencyPack") == null);
		Assert.Null(GameObject.Find("TresorGridHardOnly"));

		Press("RetryMercsButton");
		Press("AcceptButton");
		RunUntil(() => GameObject.Find("TresorGridHardOnly") != null && GameObject.Find("OpenShopCurrencyPack") == null);
		Assert.Equal("5", GameObject.Find("ShopRoot/Window/Account/Strong/Count").GetComponent<UILabel>().text);
		Press("CloseButton");
		Assert.Null(GameObject.Find("TresorGridHardOnly"));
		// Closing the shop leaves no mercenary chosen.
		Assert.Equal(-1, MercenariesManager.MercenarySelected);
	}

	[Fact]
	public void TheChestOpensWithAKey_WhichIsSpentAndSaved()
	{
		OnTheMap(fields: "\"player_keys\":1,");
		LostAttack();
		Press("Chest");
		// Opening the chest spends the one key at once, with no key-purchase popup.
		Assert.Equal(0, GameTools.Player.Keys);
		Assert.Null(Find<ShopValidationKey>());
		RunUntilAnswered(() => Saved().Keys == 0);
	}

	[Fact]
	public void NoKeyForTheChest_RefusingToBuyOneClosesThePopup_AndTheChest()
	{
		OnTheMap(fields: "\"player_keys\":0,");
		ScoringLevel scoring = LostAttack();
		Press("Chest");
		Press("CancelButton");
		Assert.Null(Find<ShopValidationKey>());
		// After the refusal, the chest no longer takes a press and the scoring's Quit stays shown.
		Assert.False(UICamera.Click(scoring.Chest));
		Assert.True(scoring.QuitButton.activeSelf);
	}

	[Fact]
	public void NoKeyForTheChest_BuyingOneLeadsToTheShopsPrismsPage()
	{
		OnTheMap(fields: "\"player_keys\":0,");
		LostAttack();
		Press("Chest");
		Press("ValidateButton");
		RunUntil(() => GameObject.Find("TresorGridHardOnly") != null);
		Assert.Null(Find<ShopValidationKey>());
	}

	[Fact]
	public void AtLevelTwo_TheScoringsVideoGivesItsGold()
	{
		// Level 2 is the one at which the scoring shows its video button.
		OnTheMap(level: 2);
		LostAttack();
		UILabel gold = GameObject.Find("MedalCount").GetComponent<UILabel>();
		Assert.Equal("0", gold.text);
		Press("VideoAdButton");
		RunUntil(() => gold.text == "10");
		RunUntil(() => GameObject.Find("BoostGold") != null);
		Assert.Equal("+10", GameObject.Find("BoostGold").GetComponentInChildren<UILabel>().text);
		// After its reward, the video button is hidden.
		Assert.False(GameObject.Find("VideoAdButtonParent").transform.Find("VideoAdButton").gameObject.activeSelf);
	}
}
