using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class ScratchBTTests
{
	readonly ITestOutputHelper o;
	public ScratchBTTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		TestEngine.Fresh();
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":2,\"items\":[]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Easy_0");
		for (int f = 0; f < 600; f++)
		{
			Engine.Step(1f / 30f);
			if (f % 30 == 0)
			{
				string s = "f" + f + " state=" + (ClassicGameplay.Instance == null ? "-" : ClassicGameplay.Instance.State.ToString());
				if (SoldiersManager.Instance != null)
					for (int i = 0; i < SoldiersManager.Instance.SquadCount; i++)
					{
						Squad q = SoldiersManager.Instance.GetSquad(i);
						s += " | t" + q.Team + " n" + q.Count + " c" + q.CenterOfMass + (q.AITree != null ? " ai" : "") + " life" + (q.Count > 0 ? q.Units[0].Life : 0);
					}
				o.WriteLine(s);
			}
		}
		foreach (var e in Engine.Errors) o.WriteLine("ERR " + e);
	}
}
