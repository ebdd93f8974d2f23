/*
 * Checks the pieces under the battle one at a time: a vehicle built by hand in a one-unit squad,
 * the object pool, the sprite animator, and, inside a level loaded with an empty map, soldier
 * death, mercenary revival and the swap of one power-up for another. Most tests begin with
 * TestEngine.Fresh. Frames pairs each engine step with a direct UpdateInternal call on the unit,
 * so the vehicle's motion and flash advance 0.05 s per step. Dispose zeroes the scoring statics
 * after each test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The classes the battle units rest on: units, their animations, pools and animated sprites.
[Collection("Engine")]
public class BattleUnitsTests : IDisposable
{
	// A battle counts its soldiers in the scoring's statics until the Scoring scene clears them: no battle here goes that far.
	public void Dispose()
	{
		ScoringLevel.LocalTotalSoldier = 0;
		ScoringLevel.LocalCurrentSolidier = 0;
	}

	// A vehicle of a behaviour tree (van, rototank) built as its prefab would be, in an enemy squad.
	static GenericUnit MakeVehicle(out MeshRenderer mesh)
	{
		// The mesh sits on a "Visual" child so the hit flash can be read from its material's
		// _AddColor.
		GameObject go = new GameObject("Van");
		GenericUnitMonoBehavior mono = go.AddComponent<GenericUnitMonoBehavior>();
		mono.InitialLife = 100;
		GameObject visual = new GameObject("Visual");
		visual.transform.parent = go.transform;
		mesh = visual.AddComponent<MeshRenderer>();
		mesh.sharedMaterial = new Material((Shader)null);
		// The MonoBehaviour is initialized first, which supplies mono.Unit; the unit then joins
		// the squad and is placed at the origin before its own Initialize.
		mono.Initialize();

		Squad squad = new Squad(100, 1, true);
		// A ShootProtection of 2 takes 2 off every hit, as the first test traces.
		squad.TeamInformation = new TeamInformation { ShootProtection = 2 };
		squad.Add(mono.Unit);
		mono.Unit.InitializePosition(Vector3.zero);
		mono.Unit.Initialize();
		return (GenericUnit)mono.Unit;
	}

	/// <summary>
	/// With the default dt, 10 frames are half a second.
	/// </summary>
	static void Frames(Unit unit, int count, float dt = 0.05f)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step(dt);
			unit.UpdateInternal(false);
		}
	}

	[Fact]
	public void HitVehicleLosesLifeLessProtectionAndFlashesWhite()
	{
		TestEngine.Fresh();
		GenericUnit van = MakeVehicle(out MeshRenderer mesh);

		van.Hit(10);
		// 100 - (10 - 2) = 92.
		Assert.Equal(92, van.Life);

		Frames(van, 1);
		// One frame after the hit the additive colour's red is above 0.5; five frames later it is
		// back to black and the hit animation is gone.
		Assert.True(mesh.material.GetColor("_AddColor").r > 0.5f);
		Frames(van, 5);
		Assert.Equal(new Color(0f, 0f, 0f, 1f), mesh.material.GetColor("_AddColor"));
		Assert.Null(van.GetAnimation<UnitAnimationHit>());
	}

	[Fact]
	public void VehicleDrivesToItsDestinationAtItsSpeed()
	{
		TestEngine.Fresh();
		GenericUnit van = MakeVehicle(out _);
		van.Speed = 10f;
		Vector3 destination = new Vector3(10f, 0f, 0f);

		Assert.True(van.SetDestination(ref destination));
		Frames(van, 10);
		// 10 frames of 0.05 s at speed 10 cover 5 units, with one waypoint still left.
		Assert.InRange(van.Position.x, 4.9f, 5.1f);
		Assert.Equal(1, van.WayPointCount());

		Frames(van, 12);
		// After 22 frames (1.1 s, enough for 11 units) the van stands on x = 10, with no waypoint
		// left and no longer moving.
		Assert.Equal(10f, van.Position.x, 3);
		Assert.Equal(0, van.WayPointCount());
		Assert.False(van.IsMoving());
	}

	[Fact]
	public void DespawnedExplosionIsCleanedAndSpawnedAgain()
	{
		TestEngine.Fresh();
		GameObject prefab = new GameObject("LittleExplosion");
		prefab.AddComponent<LittleExplosion>();

		GameObject first = PoolManager.Spawn(prefab, Vector3.one, Quaternion.identity);
		Engine.Step(0.05f);
		first.transform.localScale = new Vector3(3f, 3f, 3f);
		// Despawn deactivates the object and resets the scale of 3 back to one.
		first.GetComponent<PoolObject>().Despawn();
		Assert.False(first.activeSelf);
		Assert.Equal(Vector3.one, first.transform.localScale);

		GameObject second = PoolManager.Spawn(prefab, new Vector3(5f, 0f, 0f), Quaternion.identity);
		// The next spawn reuses the despawned object, active again and placed at the new position.
		Assert.Same(first, second);
		Assert.True(second.activeSelf);
		Assert.Equal(new Vector3(5f, 0f, 0f), second.transform.position);
		// While that one is active, a third spawn has to build a new object.
		Assert.NotSame(first, PoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void SpriteAnimablePlaysItsDefaultAnimationThenTheNextOne()
	{
		TestEngine.Fresh();
		GameObject go = new GameObject("Warning");
		GameObject part = new GameObject("Sprite");
		part.transform.parent = go.transform;
		SpriteAnimable animable = go.AddComponent<SpriteAnimable>();
		// The curve runs from 0 to 1 over one second, and the amplitude of 4 scales it, so x = 4t
		// during "Appear".
		SpritePartAnimable move = new SpritePartAnimable { Part = part, CurveX = new SpritePartCurve { Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)), Amplitude = 4f } };
		animable.Animations.Add(new SpriteAnimableAnimation { Name = "Appear", AnimDuration = 1f, NextAnimationName = "Idle", AnimableParts = { move } });
		animable.Animations.Add(new SpriteAnimableAnimation { Name = "Idle", AnimDuration = 1f, Loop = true });
		animable.DefaultAnimation = "Appear";

		Engine.Run(6, 0.1f);
		Assert.Equal("Appear", animable.GetCurrentAnimation().Name);
		// At 0.6 s, x is about 2.4, inside the range 1 to 3.
		Assert.InRange(part.transform.localPosition.x, 1f, 3f);

		Engine.Run(8, 0.1f);
		Assert.Equal("Idle", animable.GetCurrentAnimation().Name);
		// At 1.4 s "Appear" has ended after its 1 s and handed over to "Idle"; x rests at the
		// curve's end, 4.
		Assert.Equal(4f, part.transform.localPosition.x, 3);
	}

	// The level scene of the host, against a defender with an empty map, run until the battle is playing.
	static void StartBattle()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		GameTools.Player = new NetworkPlayer("Attacker") { ID = 1, Level = 1, TutorialStep = 50 };
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":2,\"items\":[]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Easy_0");
		for (int frame = 0; ClassicGameplay.Instance == null || ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing; frame++)
		{
			// The same 300-frame limit (ten seconds) as BattleTests.
			Assert.True(frame < 300, "the battle did not start");
			Engine.Step(1f / 30f);
		}
	}

	[Fact]
	public void SoldierHitLosesLifeThenFadesOutAndLeavesItsSquad()
	{
		TestEngine.Fresh();
		StartBattle();
		Squad player = SoldiersManager.Instance.CurrentSquad;
		int count = player.Count;
		Soldier soldier = (Soldier)player.Units[1];

		soldier.Hit(3);
		// The first hit takes exactly 3 off the team's full life, and the second takes what is
		// left.
		Assert.Equal(soldier.TeamInformation.Life - 3, soldier.Life);
		soldier.Hit(soldier.Life);
		Assert.True(soldier.IsDead);

		Engine.Run(5);
		// After 5 frames the sprite is fading, with alpha no higher than 0.9; 10 frames later the
		// soldier has left the squad and counts as the one soldier lost.
		Assert.InRange(soldier.Sprite.color.a, 0f, 0.9f);
		Engine.Run(10);
		Assert.Equal(count - 1, player.Count);
		Assert.Equal(1, ClassicGameplay.Instance.SoldiersLost);
	}

	[Fact]
	public void MercenaryComesBackToLifeAsManyTimesAsTheTechTreeAllowsThenDies()
	{
		TestEngine.Fresh();
		MercenariesManager.MercenarySelected = 2;
		// One revive is allowed and the mercenary chosen before the level loads; both are reset in
		// finally.
		GlobalsVariables.MercsReviveCount = 1;
		try
		{
			StartBattle();
			Mercenary mercenary = SoldiersManager.Instance.GetCurrentMercenary();
			Squad squad = mercenary.Squad;
			int life = mercenary.Life;

			mercenary.Hit(life);
			Assert.True(mercenary.IsDead);
			Assert.Equal(1, ClassicGameplay.Instance.MercenaryLost);
			// After the first lethal hit, the death beam is marked to revive; 75 frames later the
			// mercenary is back at full life and still in its squad.
			Assert.True(UnityEngine.Object.FindObjectOfType<MercenaryDeathBeam>().Revive);
			Engine.Run(75);
			Assert.False(mercenary.IsDead);
			Assert.Equal(life, mercenary.Life);
			Assert.Contains(mercenary, squad.Units);

			// The second lethal hit has no revive left, so after 30 frames the mercenary is out of
			// the squad and no current mercenary remains.
			mercenary.Hit(life);
			Engine.Run(30);
			Assert.DoesNotContain(mercenary, squad.Units);
			Assert.Null(SoldiersManager.Instance.GetCurrentMercenary());
		}
		finally
		{
			MercenariesManager.MercenarySelected = -1;
			GlobalsVariables.MercsReviveCount = 0;
		}
	}

	[Fact]
	public void ShootRatePowerUpSpeedsTheSquadUpUntilInvincibilityReplacesIt()
	{
		TestEngine.Fresh();
		StartBattle();
		PowerUpsManager manager = PowerUpsManager.Instance;
		PowerUpsManager.PowerUpsInfos shootRate = manager.GetPowerUpInfos(PowerUpsManager.PowerUpsType.ShootFrequency);
		// ShootFrequency's animation infos are replaced with a single Resize of 1.5, so the unit
		// size can be checked against a known factor.
		shootRate.AnimationsInfos = new[] { new PowerUpsManager.AnimationsInfos { Infos = new List<PowerUpsManager.PowerUpsAnimationsInfos> {
			new PowerUpsManager.PowerUpsAnimationsInfos { Name = PowerUpsManager.AnimationTypes.Resize, Value = 1.5f } } } };
		Squad player = SoldiersManager.Instance.CurrentSquad;
		float rate = player.TeamInformation.ShootRate;

		BattleTests.Tap(ClassicGameplay.Instance.SpawnPowerUp(player.CenterOfMass, true));
		Assert.Equal(PowerUpsManager.PowerUpsType.ShootFrequency, manager.PowerUpActual);
		// The rate is divided by the power-up's Value.
		Assert.Equal(rate / shootRate.Value, player.TeamInformation.ShootRate, 4);
		Assert.Equal(player.FirstUnit.UnitDefaultSizeX * 1.5f, player.FirstUnit.UnitSizeX, 4);

		// Taking invincibility undoes the earlier effect: 10 frames later the rate and the unit
		// size are back to their starting values.
		manager.PowerUpConsumption(PowerUpsManager.PowerUpsType.Invincibility, 10f, PowerUpsManager.PowerUpsType.Invincibility, false);
		Engine.Run(10);
		Assert.Equal(PowerUpsManager.PowerUpsType.Invincibility, manager.PowerUpActual);
		Assert.Equal(rate, player.TeamInformation.ShootRate, 4);
		Assert.Equal(player.FirstUnit.UnitDefaultSizeX, player.FirstUnit.UnitSizeX, 4);
		Assert.True(player.PowerUpConsumed);

		// While invincible, a shell bursting on the squad kills no one.
		GameObject bomb = new GameObject("Bomb");
		bomb.transform.position = player.CenterOfMass;
		Shell.ShellExplosion(bomb.AddComponent<RemoveTimer>(), 10000, 20f, 0f, true, noExplosion: true);
		// Two frames after the burst, no unit of the squad may be dead.
		Engine.Run(2);
		Assert.DoesNotContain(player.Units, unit => unit.IsDead);
	}
}
