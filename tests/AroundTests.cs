using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

// The game around the battle, through its scenes (host builders) and the game-server stand-in.
[Collection("Engine")]
public class AroundTests : IClassFixture<GameServerFixture>
{
	public AroundTests(GameServerFixture server)
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", server.Url);
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		Environment.SetEnvironmentVariable("GAMESERVER_MAINTENANCE", null);
		TestEngine.Fresh();
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
	}

	static void Offline()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
	}

	// Runs frames (30 fps) until done; server answers come over real HTTP, so real time passes too.
	static void RunUntil(Func<bool> done, float seconds = 20f)
	{
		var clock = Stopwatch.StartNew();
		for (int frame = 0; !done(); frame++)
		{
			Assert.True(frame < seconds * 30 && clock.ElapsedMilliseconds < 20000, "timed out");
			Engine.Step(1f / 30f);
			Thread.Sleep(1);
		}
	}

	static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	static NetworkPlayer FakePlayer(string file, string name)
	{
		return new NetworkPlayer(name, ((TextAsset)Resources.Load("FakePlayer/" + file)).text);
	}

	static SceneIntro TitleScreenReady()
	{
		Application.LoadLevel("Intro");
		SceneIntro intro = Find<SceneIntro>();
		RunUntil(() => intro.Preload);
		Engine.Run(60);
		intro.StartClicked();
		return intro;
	}

	[Fact]
	public void TitleScreen_SendsANewPlayerToTheIntroVideo()
	{
		Offline();
		TitleScreenReady();
		RunUntil(() => Application.loadedLevelName == "Video");
		Assert.Equal("Captain-Pink", LevelAttack.PlayerToAttack.Name);
	}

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
		GameTools.Player = FakePlayer("FakePlayerReceived", "Sergent-Orange");
		LevelAttack.PlayerToAttack = FakePlayer("FakePlayerReceivedDef", "Captain-Pink");
		VersusScene.SceneToLoad = "Empty_Scene";
		EmptySceneControler.SceneToLoad = "Intro";
		LoadingScreen.LoadLevel("VersusScene");
		RunUntil(() => Application.loadedLevelName == "VersusScene");
		Assert.Equal("Captain-Pink", Find<VersusScene>().OpponentInfos.LabelLogin.text);
		Assert.Equal(PlayerProgression.GetLife(3).ToString(), Find<VersusScene>().OpponentInfos.LabelLife.text);
		RunUntil(() => Application.loadedLevelName == "Intro");
	}
}
