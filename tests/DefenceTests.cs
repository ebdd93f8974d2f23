/*
 * Each test starts an offline battle with one defensive item and steps the engine until that item
 * acts on the player's squad. It checks where the item moves, aims or fires, then that the
 * soldiers' summed life drops or a kill is recorded. Tile1's position is the item's home point for
 * every distance and angle check. Each wait carries a message naming what never happened, so a
 * stalled item fails with a readable reason.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The defender's items in the battle scene (BattleTests.StartBattle: the item on tile 1), each doing its job.
[Collection("Engine")]
public class DefenceTests : IDisposable
{
	// The battle tests' set-up: offline, an attacker player.
	readonly BattleTests battle = new BattleTests();

	/// <summary>
	/// Hands the clean-up to the BattleTests instance whose constructor did the set-up.
	/// </summary>
	public void Dispose()
	{
		battle.Dispose();
	}

	static Vector3 Tile1
	{
		// Found by name on each read rather than cached, so it always belongs to the scene now
		// loaded.
		get { return GameObject.Find("Tile1").transform.position; }
	}

	static int PlayerLife()
	{
		// Summed over the attacking squad's units, so a wound to any soldier lowers it; tests take
		// it before an item fires and compare after.
		return BattleTests.Player.Units.Sum(unit => unit.Life);
	}

	[Fact]
	public void TankDrivesToTheSquadAndItsShellBurstsOnTheSoldiers()
	{
		BattleTests.StartBattle(0, 4);
		Unit tank = SoldiersManager.Instance.GetSquad(0, 100).FirstUnit;
		int life = PlayerLife();

		TestEngine.RunUntil(() => GameObject.Find("TankBullet") != null, "the tank never fired", 300);
		Shell shell = GameObject.Find("TankBullet").GetComponent<Shell>();
		// By the time it fires, the tank must have left its tile and aimed its shell within 1 unit
		// of a soldier.
		Assert.True(Vector3.Distance(tank.Position, Tile1) > 5f, "the tank stayed on its tile");
		Assert.True(BattleTests.Player.Units.Exists(unit => Vector3.Distance(unit.Position, shell.Target) < 1f), "the tank aims at " + shell.Target);
		// Life is unchanged at the firing: the damage comes only from the burst.
		Assert.Equal(life, PlayerLife());

		// A destroyed Unity object compares equal to null, so this waits for the shell to be
		// destroyed, which must happen soon after the shot.
		TestEngine.RunUntil(() => shell == null, "the shell never burst", 60);
		Assert.True(PlayerLife() < life);
	}

	[Fact]
	public void TurretTurnsToTheSquadAndLobsAShellOnIt()
	{
		BattleTests.StartBattle(0, 7);
		Transform turret = SoldiersManager.Instance.GetSquad(0, 100).FirstUnit.GameObject.transform.Find("Tourelle_");
		Vector3 aside = new Vector3(15f, 0f, -10f);
		// The turret starts more than 45° away from where the squad is sent, so the later check
		// under 20° shows it really turned.
		Assert.True(Vector3.Angle(turret.forward, aside) > 45f);
		BattleTests.Drag(Tile1 + aside);
		int life = PlayerLife();

		// Its first shell falls where its warning stands, on the soldiers.
		TestEngine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Shell>() != null, "the turret never fired", 300);
		Shell shell = UnityEngine.Object.FindObjectOfType<Shell>();
		// The landing point is allowed 2 units from a soldier, looser than the tank's 1.
		Assert.True(BattleTests.Player.Units.Exists(unit => Vector3.Distance(unit.Position, shell.PathInfos.PositionEnd) < 2f), "the shell falls at " + shell.PathInfos.PositionEnd);
		Vector3 toSquad = BattleTests.Player.CenterOfMass - Tile1;
		// Height is dropped so only the horizontal direction to the squad is compared.
		toSquad.y = 0f;
		Assert.True(Vector3.Angle(turret.forward, toSquad) < 20f, "the turret looks at " + turret.forward);
		TestEngine.RunUntil(() => PlayerLife() < life, "the shell hurt no one", 60);

		// The living turret's canon (TurretDead) crushes no one when the battle scene unloads.
		Engine.Errors.Clear();
		Application.LoadLevel("Empty_Scene");
		// The errors were cleared just before, so only what the unload itself logs is checked.
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CanonFiresAlongItsLineAtTheSoldiersOnIt()
	{
		BattleTests.StartBattle(0, 9);
		BattleTests.Drag(Tile1 + new Vector3(0f, 0f, -10f));
		int life = PlayerLife();

		TestEngine.RunUntil(() => UnityEngine.Object.FindObjectOfType<CanonBullet>() != null, "the canon never fired", 300);
		Transform bullet = UnityEngine.Object.FindObjectOfType<CanonBullet>().transform;
		Vector3 from = bullet.position;
		// Two runs let the ball travel, so its displacement gives its flight direction.
		Engine.Run(2);
		// Towards its target, TargetCanon_1, straight behind the tile.
		Vector3 target = GameObject.Find("TargetCanon_1").transform.position;
		Assert.True(Vector3.Angle(bullet.position - from, target - Tile1) < 1f, "the ball flies from " + from + " to " + bullet.position);
		TestEngine.RunUntil(() => PlayerLife() < life, "the canon hurt no one", 60);
	}

	[Fact]
	public void BunkerSendsASquadAfterTheAttackersEveryFewSeconds()
	{
		BattleTests.StartBattle(0, 10);
		// Counted before the drag: the squad's first move makes the bunker spawn one more squad at
		// once.
		int squads = SoldiersManager.Instance.SquadCount;
		BattleTests.Drag(BattleTests.Player.CenterOfMass + new Vector3(-5f, 0f, 0f));

		Squad first = SpawnAction.LastCreatedSquad;
		Assert.Equal(squads + 1, SoldiersManager.Instance.SquadCount);
		Assert.True(Vector3.Distance(first.CenterOfMass, Tile1) < 5f);
		Assert.Equal(1, first.MacroItemInformations.MacroTileIndex);
		// The starting gap; by the second spawn the first squad must have closed it by over 5
		// units, unless none of its soldiers is left.
		float distance = Vector3.Distance(first.CenterOfMass, BattleTests.Player.CenterOfMass);

		TestEngine.RunUntil(() => SpawnAction.LastCreatedSquad != first, "no second squad", 400);
		Assert.True(first.Count == 0 || Vector3.Distance(first.CenterOfMass, BattleTests.Player.CenterOfMass) < distance - 5f, "the squad stayed by the bunker");
	}

	[Fact]
	public void HelicoptersLeaveTheirHiveAndTheirBombsKillSoldiers()
	{
		BattleTests.StartBattle(0, 19);
		BattleTests.Drag(Tile1 + new Vector3(0f, 0f, -15f));
		HeliPigmentMonoBehavior[] helicopters = UnityEngine.Object.FindObjectsOfType<HeliPigmentMonoBehavior>();
		// Exactly three helicopters start in the hive.
		Assert.Equal(3, helicopters.Length);

		TestEngine.RunUntil(() => helicopters.Any(heli => Vector3.Distance(heli.transform.position, Tile1) > 15f), "no helicopter left the hive", 120);
		// A bomb falls ahead of its helicopter and lies blinking on the ground before it bursts.
		ShellFieldBehavior fallen = null;
		// Assigned inside the predicate so the bomb found is kept: one below height 1 and more
		// than 5 units from the hive's tile.
		TestEngine.RunUntil(() => (fallen = UnityEngine.Object.FindObjectsOfType<ShellFieldBehavior>().FirstOrDefault(bomb =>
			bomb.transform.position.y < 1f && Vector3.Distance(bomb.transform.position, Tile1) > 5f)) != null, "no bomb fell", 120);
		// Thirty steps later it must still lie on the ground, showing it waits before bursting.
		Engine.Run(30);
		Assert.True(fallen.transform.position.y < 1f, "the bomb is at " + fallen.transform.position);
		// The kill is read from the current game history, not from the squad's life.
		TestEngine.RunUntil(() => GameHistoriesManager.Instance.GetCurentHistory().Actions.Exists(action =>
			action.ActionType == GameAction.GameActionType.LoseSoldierFromItem && action.Value > 0 && action.Value2 == 1), "no bomb killed a soldier", 300);
	}

	// The turtles come at the squad, which shoots them (it can't be killed here) until their block falls.
	[Fact]
	public void TurtlesComeAtTheSquadAndFallToItsFire()
	{
		BattleTests.StartBattle(0, 20);
		Squad turtles = SoldiersManager.Instance.GetSquad(0, 102);
		BattleTests.Player.Invulnerable = true;
		// Their summed life shows the first hit; a Count of 0 then shows every turtle was removed.
		int life = turtles.Units.Sum(unit => unit.Life);

		TestEngine.RunUntil(() => turtles.Units.Sum(unit => unit.Life) < life, "no turtle hit", 120);
		TestEngine.RunUntil(() => turtles.Count == 0, "the turtles stand", 600);
	}
}
