using System;
using UnityEngine;
using Xunit;

// The defender's traps in the battle (Level_Easy_0 against a defender's map): the player's squad walks into each and it fires.
[Collection("Engine")]
public class TrapTests : IDisposable
{
	// The battle tests' set-up: offline, an attacker player.
	readonly BattleTests battle = new BattleTests();

	public void Dispose()
	{
		battle.Dispose();
	}

	static bool LostFromTile(int tile)
	{
		// Value > 0 skips entries in which the item took no soldier.
		return GameHistoriesManager.Instance.GetCurentHistory().Actions.Exists(action => action.ActionType == GameAction.GameActionType.LoseSoldierFromItem && action.Value > 0 && action.Value2 == tile);
	}

	// The first soldiers on the mine set it off: it blinks, then bursts, kills the squad around it and is gone.
	[Fact]
	public void MineBlinksThenBurstsUnderTheSquad()
	{
		BattleTests.StartBattle(0, 6);
		MineFieldBehavior mine = UnityEngine.Object.FindObjectOfType<MineFieldBehavior>();
		exSprite sprite = mine.GetComponentInChildren<exSprite>();
		Squad squad = BattleTests.Player;
		SoldiersManager.Instance.MoveCurrentSquad(mine.transform.position);

		// Waiting for the blink first lets the next line show that no soldier dies before the
		// burst.
		TestEngine.RunUntil(() => sprite.spriteName == "Mine_Off_0", "the mine never went off");
		Assert.Equal(9, squad.Count);
		// 30 frames give the burst 1 s of game time after the blink.
		TestEngine.RunUntil(() => mine == null, "the mine never burst", 30);
		// All nine soldiers counted above are lost.
		Assert.Equal(9, ClassicGameplay.Instance.SoldiersLost);
		Assert.True(LostFromTile(1));
	}

	// The slab shakes under the first soldiers on it and throws those on its hexagon up: they fall on others, both die.
	// With the tech tree's reactivation delay, it comes back down, crushes those under it and lies at rest again.
	[Fact]
	public void DalleThrowsTheSoldiersOnItThenComesBackDownWithTheReactivationDelay()
	{
		BattleTests.StartBattle(0, 11);
		// Set after StartBattle; the finally puts the global back so a failed assertion cannot
		// pass the delay to a later test.
		GlobalsVariables.DalleTrapReactivationDelay = 1f;
		try
		{
			DalleTrapFieldBehavior dalle = UnityEngine.Object.FindObjectOfType<DalleTrapFieldBehavior>();
			Squad squad = BattleTests.Player;
			Assert.False(dalle.OnSprite.enabled);
			SoldiersManager.Instance.MoveCurrentSquad(dalle.transform.position);

			// A paralyzed soldier is the sign that one was thrown.
			TestEngine.RunUntil(() => squad.Units.Exists(unit => unit.IsParalyzed), "no soldier thrown");
			Assert.True(dalle.OnSprite.enabled);
			Assert.Equal("Dalle_Under", dalle.UnderSprite.spriteName);
			Assert.True(LostFromTile(1));
			// 150 frames are 5 s of game time against the 1 s delay.
			TestEngine.RunUntil(() => !dalle.OnSprite.enabled, "the slab stayed up", 150);
			Assert.Equal("Dalle_OnGround", dalle.UnderSprite.spriteName);
			// At least the thrown soldier and the one he falls on.
			Assert.True(ClassicGameplay.Instance.SoldiersLost >= 2);
		}
		finally
		{
			GlobalsVariables.DalleTrapReactivationDelay = -1;
		}
	}

	// Two teslas on neighbour tiles: the lightning between them strikes the soldiers under it.
	[Fact]
	public void TeslaLightningStrikesTheSoldiersBetweenTwoTeslas()
	{
		BattleTests.StartBattle(0, 13, 13);
		// The midpoint of the two tiles, under the lightning.
		SoldiersManager.Instance.MoveCurrentSquad((GameObject.Find("Tile1").transform.position + GameObject.Find("Tile2").transform.position) / 2f);

		TestEngine.RunUntil(() => ClassicGameplay.Instance.SoldiersLost > 0, "the lightning hit no one");
	}

	// A helicopter's bomb falling onto the target (as HeliPigment.LaunchBomb drops it).
	static ShellFieldBehavior DropBomb(Vector3 target)
	{
		HeliPigmentMonoBehavior helicopter = (Resources.Load("HeliPigment") as GameObject).GetComponent<HeliPigmentMonoBehavior>();
		ShellFieldBehavior shell = PoolManager.Spawn(Resources.Load("Soldiers/HeliShell") as GameObject).GetComponent<ShellFieldBehavior>();
		// It starts 8 up and to one side, so it falls in from above.
		shell.transform.position = target + new Vector3(-4f, 8f, 4f);
		shell.Damage = helicopter.ShootDamage;
		shell.DamagingArea = helicopter.DamagingAreaRadius;
		shell.EnableFall(target, helicopter.BombAnimationDuration, helicopter);
		return shell;
	}

	// A bomb landing among soldiers bursts at once; one landing beside them lies blinking, then bursts on its own time
	// and kills those who walked into it.
	[Fact]
	public void HelicopterBombBurstsOnLandingAmongSoldiersElseBlinksUntilItsTime()
	{
		BattleTests.StartBattle(0);
		Squad squad = BattleTests.Player;
		// 7 to the side, clear of the squad.
		ShellFieldBehavior aside = DropBomb(squad.CenterOfMass + new Vector3(7f, 0f, 0f));
		// About 4.2 from the centre, among the soldiers.
		ShellFieldBehavior onto = DropBomb(squad.CenterOfMass + new Vector3(-3f, 0f, -3f));

		TestEngine.RunUntil(() => onto == null, "the bomb on the squad never burst", 30);
		int lost = ClassicGameplay.Instance.SoldiersLost;
		// At least one soldier lost, and at most eight.
		Assert.InRange(lost, 1, 8);
		TestEngine.RunUntil(() => aside.Visual.spriteName == "Shell_Off", "the bomb beside never blinked", 10);
		// Still lying there while it blinks.
		Assert.False(aside.Exploded());
		SoldiersManager.Instance.MoveCurrentSquad(aside.transform.position);
		// 90 frames, 3 s of game time, for it to burst on its own time.
		TestEngine.RunUntil(() => aside == null, "the bomb beside never burst", 90);
		Assert.True(ClassicGameplay.Instance.SoldiersLost > lost);
	}
}
