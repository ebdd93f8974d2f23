using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Every engine test shares the static engine and its globals, so the collection runs one test at a
/// time.
/// </summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// Each test starts from an empty engine with every host builder registered, its own data folder, one random seed and
// scenes that wake as they load (as before the title screen's preload), so that a test plays the same each run.
public static class TestEngine
{
	public static void Fresh()
	{
		Engine.Reset();
		StandIns.Reset();
		UnityEngine.Random.seed = 1;
		SceneManager.ForcedAwake = true;
		// A new temp folder on each call, so one test's saved files never reach the next.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("tw").FullName;
		TactileWarsHost.Program.RegisterAll();
	}

	// Fresh, against the game server at url, online, with no player loaded nor attacked.
	public static void FreshOnline(string url)
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", url);
		// A null value removes the variable, so an offline or maintenance flag left from an
		// earlier run does not carry over.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		Environment.SetEnvironmentVariable("GAMESERVER_MAINTENANCE", null);
		Fresh();
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
	}

	// Runs frames until the server's answer makes done true: bound by the 20 s alone, as a busy machine answers late.
	public static void RunUntilAnswered(Func<bool> done)
	{
		// int.MaxValue means the frame count never ends the wait.
		RunUntil(done, "no answer from the server", int.MaxValue);
	}

	// A button pressed once it shows and takes the press (found by name, or as given).
	public static void Press(string name, Func<GameObject> find = null)
	{
		find = find ?? (() => GameObject.Find(name));
		// find runs again each frame, so a button created late is still found; the wait ends once
		// the click is taken.
		RunUntil(() => UICamera.Click(find()), "no button " + name);
	}

	// Runs frames until done, at most maxFrames and 20 s, leaving a moment each frame for server answers.
	public static void RunUntil(Func<bool> done, string what = "timed out", int maxFrames = 900)
	{
		var clock = Stopwatch.StartNew();
		for (int frame = 0; !done(); frame++)
		{
			// Checked before each step; at 1/30 s a step, the default 900 frames are 30 s of game
			// time. The first three engine errors go in the message.
			Assert.True(frame < maxFrames && clock.ElapsedMilliseconds < 20000, what + "\n" + string.Join("\n", Engine.Errors.Take(3)));
			Engine.Step(1f / 30f);
			Thread.Sleep(1);
		}
	}
}
