/*
 * Plays whole battles through the engine. Each test writes a defender map as JSON, loads the level
 * scene and steps frames at 1/30 s until the gameplay is Playing. It then feeds mouse and touch
 * input and checks squads, gauges, power-ups and the game state. The constructor and Dispose reset
 * the process-wide statics, and tests that change further globals put them back in finally blocks,
 * so the next test in the shared "Engine" collection starts from zero. StartBattle must run before
 * Player, Drag or Tap, since those read singletons that the loaded scene creates.
 */
using System;
using UnityEngine;
using Xunit;

// The battle, through the level scene that the host builds ("Level_Easy_0"), against a defender whose map is given.
[Collection("Engine")]
public class BattleTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts on a fresh engine with the
	/// attacker already set.
	/// </summary>
	public BattleTests()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		TestEngine.Fresh();
		GameTools.Player = new NetworkPlayer("Attacker") { ID = 1, Level = 1, TutorialStep = 50 };
	}

	/// <summary>
	/// Clears the statics set here and in StartBattle so they don't leak into the next test of the
	/// collection.
	/// </summary>
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
	}

	// Loads the level against a defender whose area 1 holds these item ids on its tiles (index + 1 in
	// Resources/Macro/MacroItems.csv, 0: empty) and runs frames until the battle is playing.
	internal static void StartBattle(params int[] tiles)
	{
		// Each id becomes one JSON object, kept in tile order; for example, tiles (0, 4) give
		// {"id":0},{"id":4}.
		string items = string.Join(",", Array.ConvertAll(tiles, id => "{\"id\":" + id + "}"));
		// The description is keyed by area "1" to match CurrentMapToAttackSelected below, and
		// difficulty 2 is the value the first test reads back as DifficultyIndex.
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":2,\"items\":[" + items + "]}}" };
		LevelAttack.PlayerToAttack.TechTree = SimpleJSON.JSON.Parse("{\"id0\":{\"count\":1},\"DalleTrapRoot\":{\"count\":1}}");
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Easy_0");
		// At 1/30 s a frame, the 300-frame limit is ten seconds of game time.
		RunUntil(() => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing, 300);
	}

	/// <summary>
	/// The condition is checked before each step, so nothing runs when it already holds; the
	/// assertion fails once maxFrames steps have passed without it, for example on frame 300 when
	/// the limit is 300.
	/// </summary>
	static void RunUntil(Func<bool> done, int maxFrames)
	{
		for (int frame = 0; !done(); frame++)
		{
			Assert.True(frame < maxFrames, "timed out");
			Engine.Step(1f / 30f);
		}
	}

	/// <summary>
	/// Fixed 1/30 s steps turn frame counts into time: Run(150) is five seconds.
	/// </summary>
	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			Engine.Step(1f / 30f);
	}

	/// <summary>
	/// Read again on every use, so after a tap or a pinch changes the current squad it names the
	/// new one, as the check after the tap on the other half relies on.
	/// </summary>
	internal static Squad Player
	{
		get { return SoldiersManager.Instance.CurrentSquad; }
	}

	// Presses the screen over the first world point, drags it over the others (a frame each) and lets go.
	internal static void Drag(params Vector3[] points)
	{
		// The button stays down while the pointer moves, two frames per point, so the points form
		// one continuous line; a single point gives a press and release in place, which acts as a
		// tap on the world.
		foreach (Vector3 point in points)
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(point));
			Input.SetMouseButton(0, true);
			Run(2);
		}
		// Two frames after the release let the game act on the finished line before the caller
		// goes on.
		Input.SetMouseButton(0, false);
		Run(2);
	}

	// A tap on a widget of the battle's UI (a leader's bubble, a medal, a power-up) where it shows on the screen.
	internal static void Tap(Component widget)
	{
		// Widgets are placed through the UI camera, not Camera.main, which is why their screen
		// point differs from Drag's.
		Input.SetMousePosition(UI.Instance.CameraUI.WorldToScreenPoint(widget.transform.position));
		Input.SetMouseButton(0, true);
		Run(2);
		Input.SetMouseButton(0, false);
		Run(1);
	}

	// The beaten leaders' bubbles that show, each tapped.
	internal static void TapBubbles()
	{
		// The array is taken before any tap, and a tap can destroy a bubble, so Unity's overloaded
		// null check skips objects destroyed in the meantime.
		foreach (PrisonnerSoldier bubble in UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>())
			if (bubble != null)
				Tap(bubble);
	}

	[Fact]
	public void BattleStartsWithTheSquadAtStartAndTheDefendersItems()
	{
		// Items 4, 7, 9 and 10 sit on tiles 1, 4, 7 and 10; the checks below expect them back, in
		// that order, as the tank (on tile index 1), turret, canon and bunker.
		StartBattle(0, 4, 0, 0, 7, 0, 0, 9, 0, 0, 10, 0);

		// Nine is the starting squad size that other tests here also count on.
		Assert.Equal(9, Player.Count);
		Assert.True(Vector3.Distance(Player.CenterOfMass, GameObject.Find("Start").transform.position) < 5f);
		Assert.Equal(2, CommonLoader.Instance.DifficultyIndex);
		Assert.IsType<Tank>(SoldiersManager.Instance.GetSquad(0, 100).FirstUnit);
		Assert.Equal(1, SoldiersManager.Instance.GetSquad(0, 100).MacroItemInformations.MacroTileIndex);
		Assert.Equal("Turret", SoldiersManager.Instance.GetSquad(1, 100).FirstUnit.GetType().Name);
		Assert.Equal("Canon", SoldiersManager.Instance.GetSquad(2, 100).FirstUnit.GetType().Name);
		Assert.Equal("Bunker", SoldiersManager.Instance.GetSquad(3, 100).FirstUnit.GetType().Name);
		Assert.True(ClassicGameplay.Instance.Initialized);
		Assert.NotNull(Camera.main);
	}

	[Fact]
	public void DrawnLineMovesTheSquadAlongIt()
	{
		StartBattle(0);
		Vector3 start = Player.CenterOfMass;

		// The line runs straight ahead for 8 units, then bends out to (10, 0, 16).
		Drag(start, start + new Vector3(0f, 0f, 4f), start + new Vector3(0f, 0f, 8f), start + new Vector3(5f, 0f, 12f), start + new Vector3(10f, 0f, 16f));
		Run(150);

		// The soldiers stand along the line, from its start to its end.
		Assert.Contains(Player.Units, unit => Vector3.Distance(unit.Position, start + new Vector3(10f, 0f, 16f)) < 3f);
		Assert.Contains(Player.Units, unit => Vector3.Distance(unit.Position, start) < 3f);
		// With the soldiers spread over the whole path, their centre lies near its middle, about
		// (4, 0, 8) from the start, within 3 units.
		Assert.True(Vector3.Distance(Player.CenterOfMass, start + new Vector3(4f, 0f, 8f)) < 3f, "the squad went to " + Player.CenterOfMass);
	}

	// Two fingers on the screen over these world points for a few frames, then lifted.
	static void Pinch(Vector3 first, Vector3 second)
	{
		// The same two touches are set on each of three frames, then SetTouches() with no
		// arguments lifts them, and 30 frames let the split or join settle.
		for (int i = 0; i < 3; i++)
		{
			Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(first) }, new Touch { position = Camera.main.WorldToScreenPoint(second) });
			Run(1);
		}
		Input.SetTouches();
		Run(30);
	}

	[Fact]
	public void PinchSplitsTheSquadThenJoinsTheHalvesAndATapSelectsOrMoves()
	{
		// Splitting depends on this static; the finally block sets it back because it outlives the
		// test.
		GlobalsVariables.DividEnable = true;
		try
		{
			StartBattle(0);
			Vector3 center = Player.CenterOfMass;

			// The fingers sit on opposite sides of the centre, 4 units apart on each axis, which
			// splits the squad; pinching on the two halves' centres later joins them.
			Pinch(center + new Vector3(-2f, 0f, 2f), center + new Vector3(2f, 0f, -2f));
			Squad first = SoldiersManager.Instance.GetSquad(0, 0);
			Squad second = SoldiersManager.Instance.GetSquad(1, 0);
			Assert.NotNull(second);
			// Together the halves still hold all 9 soldiers.
			Assert.Equal(9, first.Count + second.Count);

			// The half that is not current is picked, so the tap on it must make it current.
			Squad other = Player == first ? second : first;
			Drag(other.CenterOfMass);
			Assert.Same(other, Player);
			// The difference between the two centres, flattened to y = 0, normalizes to a ground
			// direction; the target is 15 units out from this half, away from the other one.
			Vector3 away = other.CenterOfMass - (other == first ? second : first).CenterOfMass;
			away.y = 0f;
			Vector3 target = other.CenterOfMass + away.normalized * 15f;
			Drag(target);
			Run(120);
			Assert.True(Vector3.Distance(other.CenterOfMass, target) < 4f, "the squad went to " + other.CenterOfMass);

			Pinch(first.CenterOfMass, second.CenterOfMass);
			// After the join, no second squad remains and the current one holds all 9 soldiers
			// again.
			Assert.Null(SoldiersManager.Instance.GetSquad(1, 0));
			Assert.Equal(9, Player.Count);
		}
		finally
		{
			GlobalsVariables.DividEnable = false;
		}
	}

	[Fact]
	public void TakingTheCapturePointWinsThenTheScoringShows()
	{
		StartBattle(0);
		// The scoring statics build up across battles, so the test reads them first and checks the
		// changes.
		int total = ScoringLevel.LocalTotalSoldier;
		int current = ScoringLevel.LocalCurrentSolidier;
		// Thirty more soldiers, so both scoring counts rise by 30, the current one less the
		// soldiers lost on the way.
		ClassicGameplay.Instance.AddSoldiers(Player, 30);
		Vector3 point = GameObject.Find("CapturePoint").transform.position;
		Drag(Player.CenterOfMass, Vector3.Lerp(Player.CenterOfMass, point, 0.5f), point);

		// The beaten leaders are captured as their bubbles show (the player taps them).
		RunUntil(() =>
		{
			// Bubbles show at moments the test can't foresee, so it taps every frame inside the
			// condition, for up to 2400 frames (80 seconds).
			TapBubbles();
			return ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing;
		}, 2400);
		Assert.Equal(ClassicGameplay.GameState.Victory, ClassicGameplay.Instance.State);
		// Any of the five ranks passes.
		Assert.Contains(GameObject.Find("TotalRank").GetComponent<UILabel>().text, new[] { "S", "A", "B", "C", "D" });
		Assert.True(ScoringLevel.Win);
		Assert.True(AttackState.Instance.Victory);
		Assert.Equal(total + 30, ScoringLevel.LocalTotalSoldier);
		Assert.Equal(current + 30 - ClassicGameplay.Instance.SoldiersLost, ScoringLevel.LocalCurrentSolidier);
		// The scoring object shows only some frames after the state turns to Victory.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ScoringLevel>() != null, 300);
	}

	[Fact]
	public void LosingEverySoldierIsADefeatThenTheScoringShows()
	{
		// Three tanks on the first three tiles, and the squad gets no orders: it must be wiped out
		// within 600 frames (20 seconds).
		StartBattle(4, 4, 4);

		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver, 600);
		Assert.Equal(0, SoldiersManager.Instance.GetTeamSoldierCount(0));
		Assert.False(ScoringLevel.Win);
		Assert.False(AttackState.Instance.Victory);
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ScoringLevel>() != null, 300);
		// No retry while the score counts: the walk shows it at its end.
		Assert.False(UICamera.Click(UnityEngine.Object.FindObjectOfType<ScoringLevel>().RetryButton));
	}

	[Fact]
	public void SoldiersShootAndKillAndCapturedLeadersMakeCombosThatDropMedalsAndAPowerUp()
	{
		// The level is set before the battle loads and put back to 0 in finally, as it is static.
		GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency] = 1;
		try
		{
			// Item 1 sits on tiles 0 and 2; the squad, reinforced by 30, is sent 15 units ahead
			// along z.
			StartBattle(1, 0, 1);
			ClassicGameplay.Instance.AddSoldiers(Player, 30);
			SoldiersManager.Instance.MoveCurrentSquad(Player.CenterOfMass + new Vector3(0f, 0f, 15f));

			// Fights until two enemy leaders are beaten: their squads wait for the player to take them.
			RunUntil(() => UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>().Length >= 2 && ClassicGameplay.Instance.NbKills > 0, 1500);
			// One more frame before the gauge's fill is read.
			Run(1);
			Assert.True(GameObject.Find("Reserve2").GetComponent<UISprite>().fillAmount > 0f, "the kills fill the reserve gauge");
			// The squad count before the captures; taking two bubbles must remove at least two
			// squads.
			int enemySquads = SoldiersManager.Instance.SquadCount;

			// A chance of 100 is set after the battle starts, so the captures that follow drop a
			// power-up; exactly one is expected among the medals' children.
			PowerUpsManager.Instance.DropChance = 100;
			TapBubbles();
			Run(60);

			Assert.True(SoldiersManager.Instance.SquadCount <= enemySquads - 2);
			Assert.True(ScoringLevel.LocalComboCount >= 1);
			Assert.True(PowerUpsManager.Instance.DroppedPowerUp);
			PowerUp powerUp = Assert.Single(ClassicGameplay.Instance.MedalsParent.GetComponentsInChildren<PowerUp>());
			Medal medal = ClassicGameplay.Instance.MedalsParent.GetComponentInChildren<Medal>();
			Assert.NotNull(medal);

			// The medal and the power-up taken by a tap where they show: the medal counts once into the fight's medals, which
			// the scoring reads; the power-up speeds the squad's fire.
			int medals = ScoringLevel.LocalMedalCount;
			Tap(medal);
			// The second tap must not count again: the medal count rises by exactly 1.
			Tap(medal);
			Assert.False(medal.GetComponent<Collider>().enabled, "the medal was not taken");
			Assert.Equal(medals + 1, ScoringLevel.LocalMedalCount);
			float rate = Player.TeamInformation.ShootRate;
			Tap(powerUp);
			// Unity's overloaded equality makes a destroyed power-up compare equal to null.
			Assert.True(powerUp == null, "the power-up was not taken");
			Assert.Equal(PowerUpsManager.PowerUpsType.ShootFrequency, PowerUpsManager.Instance.PowerUpActual);
			// The ShootRate value halves, for example 1.0 becomes 0.5.
			Assert.Equal(rate / 2f, Player.TeamInformation.ShootRate);
		}
		finally
		{
			GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency] = 0;
		}
	}

	[Fact]
	public void FullReserveGaugeBringsReinforcementsToTheSquad()
	{
		StartBattle(0);
		// With the gauge empty, the reserve can't be used.
		Assert.False(ClassicGameplay.Instance.UseReserve());

		// Ten steps' worth of kills fill the gauge before the reserve widget is tapped.
		ClassicGameplay.Instance.AddGauge(10 * ClassicGameplay.Instance.KillToNextStep);
		Tap(GameObject.Find("Reserve2").transform);

		// The squad gains 10 soldiers plus the support boost (19 when the boost is 0), and the
		// gauge goes back to 0.
		Assert.Equal(9 + 10 + GlobalsVariables.SoldierSupportBoost, Player.Count);
		Assert.Equal(0, ClassicGameplay.Instance.GetCurrentGauge());
	}

	[Fact]
	public void EnemyTouchingAPlayerSoldierKillsHim()
	{
		StartBattle(0);
		Unit soldier = Player.Units[0];
		// An enemy squad is created right on the soldier's position so that they touch at once.
		Squad enemy = SoldiersManager.Instance.CreateASquadOf(null, 1, soldier.Position, null, 0, false);

		Run(8);

		Assert.True(soldier.IsDead);
		// A death by contact is flagged as a hard death.
		Assert.True(soldier.HardDeath);
		Assert.True(ClassicGameplay.Instance.SoldiersLost >= 1);
	}

	// Under the invincibility power-up the enemy that touches a soldier dies instead, and no soldier is counted lost.
	[Fact]
	public void EnemyTouchingAnInvinciblePlayerSoldierDiesInstead()
	{
		StartBattle(0);
		// Invincibility is applied for 10 s through PowerUpConsumption before the enemy appears.
		PowerUpsManager.Instance.PowerUpConsumption(PowerUpsManager.PowerUpsType.Invincibility, 10f, PowerUpsManager.PowerUpsType.Invincibility, false);
		Unit soldier = Player.Units[0];
		Squad enemy = SoldiersManager.Instance.CreateASquadOf(null, 1, soldier.Position, null, 0, false);

		Run(8);

		Assert.False(soldier.IsDead);
		// The enemy counts as dead whether its unit has already left the squad (null) or is still
		// there and dead.
		Assert.True(enemy.FirstUnit == null || enemy.FirstUnit.IsDead);
		// The history must hold no LoseSoldierFromItem action whose Value2 is -1.
		Assert.DoesNotContain(GameHistoriesManager.Instance.GetCurentHistory().Actions, action =>
			action.ActionType == GameAction.GameActionType.LoseSoldierFromItem && action.Value2 == -1);
	}

	// The defence items that DefenceTests and TrapTests leave out, on tile 1, and the squad walking up to it: each kills
	// soldiers (geyser, van, rototank, sniper, turtles), and the vehicles drive to the squad.
	[Theory]
	[InlineData(12)]
	[InlineData(16)]
	[InlineData(17)]
	[InlineData(18)]
	[InlineData(20)]
	public void EachDefenceItemDoesItsPart(int item)
	{
		// Tile 0 is left empty and the item goes on tile 1; GetSquad(0, 100) returns its squad, as
		// in the first test.
		StartBattle(0, item);
		Vector3 itemPosition = GameObject.Find("Tile1").transform.position;
		Squad itemSquad = SoldiersManager.Instance.GetSquad(0, 100);
		// A one-point drag sends the squad 5 units past the item along z.
		Drag(itemPosition + new Vector3(0f, 0f, 5f));

		// Waits for a LoseSoldierFromItem action with a positive Value and a Value2 of 1.
		TestEngine.RunUntil(() => GameHistoriesManager.Instance.GetCurentHistory().Actions.Exists(action => action.ActionType == GameAction.GameActionType.LoseSoldierFromItem && action.Value > 0 && action.Value2 == 1), "the item killed no one");
		// Items 16 and 17 must have left their tile by more than 3 units.
		if (item == 16 || item == 17)
			Assert.True(Vector3.Distance(itemSquad.FirstUnit.Position, itemPosition) > 3f, "the vehicle drives to the squad");
	}

	[Fact]
	public void ChosenMercenaryFightsInThePlayersSquad()
	{
		// The mercenary is chosen before the level loads, and -1 is put back in finally.
		MercenariesManager.MercenarySelected = 2;
		try
		{
			StartBattle(0);
			Mercenary mercenary = SoldiersManager.Instance.GetCurrentMercenary();
			Assert.NotNull(mercenary);
			Assert.Same(Player, mercenary.Squad);
			// The mercenary counts inside the squad's 9.
			Assert.Equal(9, Player.Count);

			// An enemy squad of four in a quad formation, 8 units off on both axes; the wait ends
			// once any of its units has less than its team's full life.
			Squad enemy = SoldiersManager.Instance.CreateASquadOf(null, 1, mercenary.Position + new Vector3(8f, 0f, 8f), FormationsManager.QuadFormation(4), 0, false);
			RunUntil(() => enemy.Units.Exists(unit => unit.Life < unit.TeamInformation.Life), 300);
		}
		finally
		{
			MercenariesManager.MercenarySelected = -1;
		}
	}

	[Fact]
	public void TankStrikePowerUpShellsTheEnemiesInView()
	{
		// With Logistic at level 1, the power-up spawned below is the one that shells the enemy,
		// and the level is reset in finally.
		GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.Logistic] = 1;
		try
		{
			StartBattle(0);
			// On screen, out of the soldiers' range.
			Squad enemy = SoldiersManager.Instance.CreateASquadOf(null, 1, Player.CenterOfMass + new Vector3(16f, 0f, -16f), FormationsManager.QuadFormation(4), 0, false);

			// SpawnPowerUp returns the power-up, and Tap takes it at once.
			Tap(ClassicGameplay.Instance.SpawnPowerUp(Player.CenterOfMass));
			// Within 60 frames (2 seconds) the whole enemy squad must be dead, while the player's
			// squad keeps all 9 soldiers.
			TestEngine.RunUntil(() => enemy.Units.TrueForAll(unit => unit.IsDead), "the strike spared the enemies", 60);
			Assert.Equal(9, Player.Count);
		}
		finally
		{
			GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.Logistic] = 0;
		}
	}

	[Fact]
	public void TakenPowerUpDoublesTheSquadsShootRateForItsTime()
	{
		GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency] = 1;
		try
		{
			StartBattle(0);
			float rate = Player.TeamInformation.ShootRate;

			Tap(ClassicGameplay.Instance.SpawnPowerUp(Player.CenterOfMass));
			Assert.Equal(PowerUpsManager.PowerUpsType.ShootFrequency, PowerUpsManager.Instance.PowerUpActual);
			Assert.Equal(rate / 2f, Player.TeamInformation.ShootRate);

			// 270 frames is nine seconds; by then the effect has run out, the active power-up is
			// None and the rate is back to its start.
			Run(9 * 30);
			Assert.Equal(PowerUpsManager.PowerUpsType.None, PowerUpsManager.Instance.PowerUpActual);
			Assert.Equal(rate, Player.TeamInformation.ShootRate);
		}
		finally
		{
			GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency] = 0;
		}
	}
}
