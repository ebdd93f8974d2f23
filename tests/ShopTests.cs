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
		MenusManager.Instance.IsUsed = false;
	}

	public void Dispose()
	{
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
		MenusManager.Instance.IsUsed = false;
		MercenariesManager.MercenarySelected = -1;
	}

	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	static void Press(string button)
	{
		RunUntil(() => GameObject.Find(button) != null && UICamera.Click(GameObject.Find(button)), "no button " + button);
	}

	JSONNode Post(string route, string body)
	{
		using var http = new HttpClient();
		return JSON.Parse(http.PostAsync(m_server.Url + "/json/TactileWars/v1/" + route, new StringContent(body)).Result.Content.ReadAsStringAsync().Result);
	}

	NetworkPlayer Saved() => new NetworkPlayer(m_name, Post("Player/Pull", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\"}"));

	// A returning player, made on the server at this level and owning the GatlingLite mercenary, on his headquarters map
	// once the title screen's Start is pressed, the shop's catalogue loaded.
	void OnTheMap(int level = 1)
	{
		m_name = "Buyer" + Guid.NewGuid().ToString("N").Substring(0, 6);
		m_hash = Guid.NewGuid().ToString("N");
		JSONNode created = Post("Player/Create", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\",\"color\":2}");
		Post("Player/Update", "{\"name\":\"" + m_name + "\",\"hash\":\"" + m_hash + "\",\"fields\":{\"level\":" + level + ",\"tutorial_step\":50,"
			+ "\"collection\":\"{\\\"02\\\":{\\\"unlocked\\\":[{\\\"id\\\":0},{\\\"id\\\":1},{\\\"id\\\":2}]}}\"}}");
		PlayerPrefs.SetString("Pseudo", m_name);
		PlayerPrefs.SetString("Hash", m_hash);
		PlayerPrefs.SetInt("PlayerID", created["id"].AsInt);
		Application.LoadLevel("Splash");
		RunUntil(() => Find<SceneIntro>() != null && Find<SceneIntro>().UIRoot.activeInHierarchy, "no title screen", 3000);
		Press("Start");
		RunUntil(() => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy && GameTools.Player != null
			&& ShopInfo.Instance != null && ShopInfo.Instance.IsReady, "no map", 3000);
	}

	[Fact]
	public void MapShop_ListsThePrismPacks_TellsAnUnpaidPurchase_ItsVideoGivesGold_AndClosesBackToTheMap()
	{
		OnTheMap();
		Press("ShopButton");
		Transform grid = GameObject.Find("TresorGridHardOnly/Grid").transform;
		Assert.Equal(new[] { "PRISMS_PACK_1", "PRISMS_PACK_2" }, grid.Cast<Transform>().Select(t => t.name).ToArray());
		Assert.Null(GameObject.Find("FrontUI"));

		int prisms = GameTools.Player.HardCurrency;
		Press("PRISMS_PACK_1");
		UILabel message = GameObject.Find("ShopRoot/Window/Message").GetComponent<UILabel>();
		RunUntilAnswered(() => message.text != "");
		Assert.Equal("Payment refused: nothing was paid", message.text);
		Assert.Equal(prisms, GameTools.Player.HardCurrency);

		int money = (int)GameTools.Player.Money;
		Press("VideoButton");
		RunUntil(() => (int)GameTools.Player.Money > money);
		Assert.InRange((int)GameTools.Player.Money - money, 10, 30);
		RunUntilAnswered(() => (int)Saved().Money == (int)GameTools.Player.Money);

		Press("CloseButton");
		Assert.Null(GameObject.Find("TresorGridHardOnly"));
		Assert.NotNull(GameObject.Find("FrontUI"));
		Assert.False(CreationCameraUpdater.DisableCamera);
	}
}
