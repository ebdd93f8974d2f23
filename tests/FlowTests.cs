using System;
using System.IO;
using System.Linq;
using TactileWarsHost;
using UnityEngine;
using Xunit;

// The game run end to end from the host's start, offline, with the input the host's --play mode gives.
[Collection("Engine")]
public class FlowTests : IDisposable
{
	public FlowTests()
	{
		// Cleared again in Dispose so that it does not reach the other test classes.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		TestEngine.Fresh();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		// Static game state outlives this test. It is reset here so later tests do not start
		// inside a boss challenge or with this player.
		ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
	}

	[Fact]
	public void FromTheSplash_ANewPlayerEndsTheTutorial_ThenAttacksAnOpponentFoundByColourContinuesQuitsAndLosesABossChallenge()
	{
		Application.LoadLevel("Splash");
		Play.Start();
		for (int frame = 0; Play.Step(); frame++)
		{
			// 15000 frames at 1/30 s each is 500 s of game time.
			Assert.True(frame < 15000, "stuck in " + Application.loadedLevelName);
			Engine.Step(1f / 30f);
		}
		Assert.True(Play.Failure == null, Play.Failure);

		string[] path = { "Splash", "Intro", "Video", "scene_tuto_micro", "Login", "CreationMap", "Splash", "Intro", "CreationMap", "LevelAttack",
			"VersusScene", "Level_Easy_0", "Scoring", "Loading", "LevelAttack", "VersusScene", "Level_Easy_0", "Scoring",
			"Empty_Scene", "CreationMap", "LevelAttack", "VersusScene", "Level_Easy_0", "BossRetry", "Splash", "Intro", "CreationMap", "Splash" };
		// The path must appear in order within Play.Reached, though other scenes may come between
		// its entries. For example, A > X > B matches the path A, B.
		int next = 0;
		foreach (string scene in Play.Reached)
			if (next < path.Length && scene == path[next])
				next++;
		Assert.True(next == path.Length, "reached " + string.Join(" > ", Play.Reached) + ", missing " + path.ElementAtOrDefault(next));
		// The boss challenge was lost (BossRetry), then the player logged out from the map's options.
		Assert.False(ScoringLevel.Win);
		// An empty pseudo means that no player is logged in any more.
		Assert.Equal("", GameTools.GetPlayerPseudo());
		// The name joined with came back after the restart, his map read his achievements again, and the won attack's
		// score is written under his name.
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("SuccesManager.ReadDescription"));
		Assert.Matches("^Recruit[0-9]+/-/", File.ReadAllText(Path.Combine(Application.persistentDataPath, "scores.txt")));
		// Each fight's scoring read that fight's history alone.
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("GameHistories.Count > 1"));
	}
}
