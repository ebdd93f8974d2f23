using static TestEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using HttpServiceJSONCall;
using Microsoft.AspNetCore.Builder;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The game-server stand-in on a free port, shared by the network tests.
public sealed class GameServerFixture : IDisposable
{
	public readonly string Url;
	readonly WebApplication m_app;

	public GameServerFixture()
	{
		Url = FreeUrl();
		// The server runs from the fixture's creation until Dispose stops it, so every test of the
		// class talks to the same instance and its records.
		m_app = GameServer.Program.Start(Url);
	}

	// An address on this machine where nothing listens yet.
	public static string FreeUrl()
	{
		// Port 0 asks the system for any unused port; the listener is stopped at once so the port
		// is free for whoever binds it next.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return "http://127.0.0.1:" + port;
	}

	// A call to the server's game routes, as the game makes it: its JSON answer.
	public SimpleJSON.JSONNode Post(string route, string body)
	{
		using var http = new HttpClient();
		// The route is appended to the game prefix, e.g. "Player/Get" goes to Url +
		// "/json/TactileWars/v1/Player/Get"; .Result blocks until the answer arrives, and the body
		// is parsed whatever the HTTP status.
		return SimpleJSON.JSON.Parse(http.PostAsync(Url + "/json/TactileWars/v1/" + route, new StringContent(body)).Result.Content.ReadAsStringAsync().Result);
	}

	// The player's record on the server, as Player/Get shows it.
	public SimpleJSON.JSONNode Record(string name) => Post("Player/Get", "{\"player_to_get\":\"" + name + "\"}");

	// A named player made on the server in the colour given, saved as the device's player (as the game saves a new one).
	public (string name, string hash) DevicePlayer(string prefix, int color = 2)
	{
		// The name is the prefix plus six hex digits of a new GUID, e.g. "Tester3f9a1c", and the
		// hash a full 32-digit GUID, so players made by different tests on the shared server never
		// collide.
		string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 6), hash = Guid.NewGuid().ToString("N");
		SimpleJSON.JSONNode created = Post("Player/Create", "{\"name\":\"" + name + "\",\"hash\":\"" + hash + "\",\"color\":" + color + "}");
		// Writing these three keys makes the next boot take the returning-player path; the tests
		// read them back through GameTools.
		PlayerPrefs.SetString("Pseudo", name);
		PlayerPrefs.SetString("Hash", hash);
		PlayerPrefs.SetInt("PlayerID", created["id"].AsInt);
		return (name, hash);
	}

	public void Dispose() => m_app.StopAsync().Wait();
}

[Collection("Engine")]
public class NetworkTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;

	public NetworkTests(GameServerFixture server)
	{
		m_server = server;
		// Called first so that settings left by an earlier test are gone before this test's server
		// URL is set and the engine reset.
		Dispose();
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", server.Url);
		TestEngine.Fresh();
	}

	public void Dispose()
	{
		// Setting a variable to null removes it from the process environment.
		foreach (string setting in new[] { "TACTILEWARS_SERVER", "TACTILEWARS_OFFLINE", "GAMESERVER_MAINTENANCE" })
			Environment.SetEnvironmentVariable(setting, null);
	}


	/// <summary>
	/// The handler records the state and node; the engine runs until the state is set, the status
	/// is checked against expected (OK unless given), and the node is returned, which may be null
	/// on an error.
	/// </summary>
	static JSONNode Answer(Action<Action<ConnectionState, JSONNode>> call, ConnectionStateStatus expected = ConnectionStateStatus.OK)
	{
		ConnectionState state = null;
		JSONNode node = null;
		call((s, n) => { state = s; node = n; });
		RunUntilAnswered(() => state != null);
		Assert.Equal(expected, state.Status);
		return node;
	}

	[Fact]
	public void Boot_MaintenanceOn_ShowsTheServerMessage()
	{
		// Set before the Splash loads, so the boot's maintenance check sees it.
		Environment.SetEnvironmentVariable("GAMESERVER_MAINTENANCE", "1");
		Application.LoadLevel("Splash");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ServerMaintenance>() != null);
		Assert.Equal("The server is under maintenance.", UnityEngine.Object.FindObjectOfType<ServerMaintenance>().Message.text);
	}

	[Fact]
	public void Boot_MaintenanceOff_GoesOnToTheIntro()
	{
		Application.LoadLevel("Splash");
		RunUntil(() => Application.loadedLevelName == TactileWarsHost.Builders.NetworkBuilders.IntroScene);
		Assert.Null(UnityEngine.Object.FindObjectOfType<ServerMaintenance>());
	}

	[Fact]
	public void Boot_NoServer_TakesTheErrorPath()
	{
		// Nothing listens at this address, so the boot's first call fails.
		string url = GameServerFixture.FreeUrl();
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", url);
		Application.LoadLevel("Splash");
		RunUntil(() => Application.loadedLevelName == TactileWarsHost.Builders.NetworkBuilders.IntroScene);
		Assert.Contains(Engine.Errors, e => e.Contains(url.Substring(7)));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ServerMaintenance>());
	}

	[Fact]
	public void NewPlayer_IsCreatedThenConnected()
	{
		Application.LoadLevel("Splash");
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		Assert.NotEqual(0, GameTools.GetPlayerID());
		Assert.False(string.IsNullOrEmpty(GameTools.GetPlayerHash()));
		Assert.NotEqual(0, NetworkWrapper.Instance.SessionID);
	}

	[Fact]
	public void ReturningPlayer_IsConnectedWithTheSavedPseudoAndHash()
	{
		// The id is read before the boot so the test can show the Splash reconnects this player
		// instead of creating a new one.
		var (name, hash) = m_server.DevicePlayer("Tester");
		int id = GameTools.GetPlayerID();
		Application.LoadLevel("Splash");
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		Assert.NotEqual(0, NetworkWrapper.Instance.SessionID);
		Assert.Equal(id, GameTools.GetPlayerID());
	}

	[Fact]
	public void Connect_WithAWrongHash_IsRefused()
	{
		var (name, _) = m_server.DevicePlayer("Tester");
		// Right name, wrong hash: the refusal shows only as a logged error containing BAD_PLAYER.
		NetworkWrapper.Instance.ConnectPlayer(name, "wrong");
		RunUntil(() => Engine.Errors.Any(e => e.Contains("BAD_PLAYER")));
		Assert.False(NetworkWrapper.Instance.Connected);
	}

	[Fact]
	public void NetworkPlayer_UpdatesAreReadBackOnTheNextGet()
	{
		var (name, _) = m_server.DevicePlayer("Tester");
		var player = new NetworkPlayer(Answer(h => NetworkWrapper.Instance.GetPlayer(name, h)));
		// Made the current player before the updates below, which name no player themselves.
		GameTools.Player = player;
		Assert.Equal(name, player.Name);
		// 2 is DevicePlayer's default colour.
		Assert.Equal(2, player.ColorID);

		player.TutorialStep = 7;
		player.AddTooltip(3);
		NetworkWrapper.Instance.UpdatePlayerMoney(450);
		// A second Get reads the server's copy, so each assert shows one update reached it.
		var again = new NetworkPlayer(Answer(h => NetworkWrapper.Instance.GetPlayer(name, h)));
		Assert.Equal(7, again.TutorialStep);
		Assert.Equal(player.ToolTipId, again.ToolTipId);
		Assert.Equal(450, (int)again.Money);
	}

	[Fact]
	public void Shop_PurchaseIsCheckedAgainstTheBalance_AndAStoreReceiptIsRefused()
	{
		m_server.DevicePlayer("Tester");
		NetworkWrapper.Instance.ConnectPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash());
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		// Article 7414 costs 25 of a new player's 30 prisms: the first buy gets an order id, the
		// second finds only 5 left and is refused.
		Assert.NotEqual(0, Answer(h => NetworkWrapper.Instance.Buy(new List<int> { 7414 }, h))["order_id"].AsInt);
		Assert.Equal("NOT_ENOUGH_CURRENCY", (string)Answer(h => NetworkWrapper.Instance.Buy(new List<int> { 7414 }, h), ConnectionStateStatus.Error)["reason"]);
		Assert.Equal("PAIDFAILED", (string)Answer(h => NetworkWrapper.Instance.MobileValidateOrder("receipt", 1, UniBillManager.GetCurrency(), h), ConnectionStateStatus.Error)["reason"]);
	}

	[Fact]
	public void NoServer_CallFails_AndConnectionTroublesRetriesIt()
	{
		string url = GameServerFixture.FreeUrl();
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", url);
		var answers = new List<(ConnectionState state, JSONNode node)>();
		// Nothing listens at the new URL, so this call's handler gets an error and a null node.
		NetworkWrapper.Instance.GetRanks((s, n) => answers.Add((s, n)), 0);
		RunUntil(() => answers.Count == 1);
		Assert.Equal(ConnectionStateStatus.Error, answers[0].state.Status);
		Assert.Null(answers[0].node);

		// A server started on the same URL; the finally stops it even when the retry's wait fails.
		var back = GameServer.Program.Start(url);
		try
		{
			// Clicking the connection-troubles popup resends the failed call, and the same handler
			// receives a second answer.
			Assert.True(UICamera.Click(ConnectionTroubles.Instance.gameObject));
			RunUntil(() => answers.Count == 2);
		}
		finally { back.StopAsync().Wait(); }
		Assert.Equal(ConnectionStateStatus.OK, answers[1].state.Status);
		Assert.NotNull(answers[1].node["ranks"].AsArray);
	}

	[Fact]
	public void Offline_AnswersCannedOpponentsAndTheLocalScores()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		// The offline setting alone makes the wrapper instance the offline one.
		Assert.IsType<NetworkWrapperOffline>(NetworkWrapper.Instance);
		Assert.Equal("Purple", (string)Answer(h => NetworkWrapper.Instance.GetRandomPlayers(h, 0))["list"][0]["name"]);

		// Two lines in scores.txt; only one comes back for league 1, its name "Ann" without the
		// "@x" written in the file.
		System.IO.File.WriteAllLines(System.IO.Path.Combine(Application.persistentDataPath, "scores.txt"), new[] { "Ann@x/-/2/-/900", "Bob/-/1/-/500" });
		var tops = Answer(h => NetworkWrapper.Instance.GetTopsByLeague(h, 1, 10))["list"].AsArray;
		Assert.Single(tops.Childs);
		Assert.Equal("Ann", (string)tops[0]["player_name"]);
	}

	[Fact]
	public void Logout_FromTheMapsOptions_ClearsTheDataAndReturnsToSplash()
	{
		m_server.DevicePlayer("Tester");
		HeadquartersTests.OpenMap();
		HeadquartersTests.Press("OptionsButton");
		HeadquartersTests.Press("Options/Logout");
		// Logout empties the saved pseudo and returns to the Splash.
		Assert.Equal("", GameTools.GetPlayerPseudo());
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	[Fact]
	public void Inactivity_RaisesTheDisconnectionPopup_ThenSplash()
	{
		var (name, _) = m_server.DevicePlayer("Tester");
		GameTools.Player = new NetworkPlayer(Answer(h => NetworkWrapper.Instance.GetPlayer(name, h)));
		// SecondsBeforeDisconnection / 10 + 1 runs of 10f each go one run past the limit; integer
		// division drops a remainder, e.g. 305 gives 31.
		Engine.Run(NetworkWrapper.SecondsBeforeDisconnection / 10 + 1, 10f);
		Assert.NotNull(DisconnectionInactivity.Instance);
		// Four more runs let the popup lead back to the Splash.
		Engine.Run(4, 10f);
		Assert.Equal("Splash", Application.loadedLevelName);
	}
}
