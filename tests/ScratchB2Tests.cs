using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ScratchB2Tests
{
	[Fact]
	public void Scratch()
	{
		string map = Environment.GetEnvironmentVariable("B2_MAP");
		if (map == null) return;
		var writer = new StreamWriter("/tmp/b2/scratch.txt") { AutoFlush = true };
		Console.SetOut(writer);
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		TestEngine.Fresh();
		GameTools.Player = null;
		if (Environment.GetEnvironmentVariable("B2_PLAYER") != null)
			GameTools.Player = new NetworkPlayer("Attacker") { ID = 1, Level = 1, TutorialStep = 50 };
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":1,\"items\":[" + map + "]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Easy_0");
		int frames = int.Parse(Environment.GetEnvironmentVariable("B2_FRAMES") ?? "300");
		for (int i = 0; i < frames; i++)
		{
			Engine.Step(1f / 30f);
			if (i == 95 && Environment.GetEnvironmentVariable("B2_ADD") != null) ClassicGameplay.Instance.AddSoldiers(SoldiersManager.Instance.CurrentSquad, 30);
			string move = Environment.GetEnvironmentVariable("B2_MOVE");
			if (move != null && i == 100) { ClassicGameplay.Instance.FirstMoveDone = true; var xz = move.Split(','); SoldiersManager.Instance.MoveCurrentSquad(new Vector3(float.Parse(xz[0]), 0, float.Parse(xz[1]))); }
			if (i % 30 == 0 && SoldiersManager.Instance != null)
			{
				string s = "frame " + i + " state " + ClassicGameplay.Instance?.State + " squads:";
				for (int k = 0; k < SoldiersManager.Instance.SquadCount; k++) { var q = SoldiersManager.Instance.GetSquad(k); s += " [t" + q.Team + " n" + q.Count + " " + q.FirstUnit?.GetType().Name + " " + q.CenterOfMass + " life" + q.FirstUnit?.Life + "]"; } s += " bubbles=" + UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>().Length + " cp=" + (CapturePoint.CurrentPoint != null) + " idx=" + CapturePoint.CurrentPointIndex + " lost=" + ClassicGameplay.Instance.SoldiersLost + " kills=" + ClassicGameplay.Instance.NbKills + " scoring=" + (UnityEngine.Object.FindObjectOfType<ScoringLevel>() != null);
				Console.WriteLine(s);
			}
		}
		var h = GameHistoriesManager.Instance.GetCurentHistory();
		if (h != null) foreach (var a in h.Actions) Console.WriteLine("action " + a.ActionType + " " + a.Value + " " + a.Value2);
		writer.Flush();
	}
}
