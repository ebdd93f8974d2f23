using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestEngine;

// The boss fight, in the boss level that the host builds ("Level_Boss"): its VictoryAction runs BossMode.
[Collection("Engine")]
public class BossTests : IDisposable
{
	public BossTests()
	{
		// Each test gets its own setup here, and Dispose puts these statics back.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		Fresh();
		GameTools.Player = new NetworkPlayer("Attacker") { ID = 1, Level = 10, TutorialStep = 50 };
	}

	public void Dispose()
	{
		// Null removes the variable.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
		ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
		GameTools.Player = null;
		LevelAttack.PlayerToAttack = null;
	}

	// The defender's boss as the server sends it (wheels, two cannons, the missile launcher upgraded): in the
	// fight, BossMode spawns it and its AI starts.
	static BossGeneric StartFight(ClassicGameplay.BossModeState mode,
		string modules = "{\"Leg\":{\"id\":801},\"Cannon0\":{\"id\":850},\"Cannon1\":{\"id\":851},\"Long\":{\"id\":900,\"upgrade\":1}}", bool shielded = true)
	{
		BossSaveData saved = new BossSaveData();
		saved.Load(SimpleJSON.JSON.Parse(modules));
		// A fight is an attack on the defender who owns the boss; a challenge is against the player's own boss.
		if (mode == ClassicGameplay.BossModeState.Challenge)
			BossGeneric.BossData = saved;
		else
			LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":1,\"items\":[]}}", SaveBossData = saved };
		// Both branches fight map 1.
		LevelAttack.CurrentMapToAttackSelected = 1;
		ClassicGameplay.BossModeActive = mode;
		Application.LoadLevel("Level_Boss");
		// Shielded, the player's squad, which nothing kills then and which holds its fire (the test hits the boss), walks off from under the falling boss.
		RunUntil(() => SoldiersManager.Instance?.CurrentSquad != null, "the squad", 100);
		if (shielded)
		{
			SoldiersManager.Instance.CurrentSquad.Invulnerable = true;
			SoldiersManager.Instance.CurrentSquad.DisableShoot = true;
			SoldiersManager.Instance.MoveCurrentSquad(GameObject.Find("Start").transform.position + new Vector3(0f, 0f, 25f));
		}
		// This is cleared so that the wait below ends on the boss's squad and not an earlier one.
		SpawnAction.LastCreatedSquad = null;
		RunUntil(() => SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric && SpawnAction.LastCreatedSquad.AITree != null
			&& !SpawnAction.LastCreatedSquad.Paused && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing, "the boss comes", 300);
		return (BossGeneric)SpawnAction.LastCreatedSquad.FirstUnit;
	}

	[Fact]
	public void DefendersSavedBossIsBuiltFromItsModulesInTheFight()
	{
		BossGeneric boss = StartFight(ClassicGameplay.BossModeState.None);

		// Mode None, given to a defender's saved boss, becomes a Fight once the level runs.
		Assert.Equal(ClassicGameplay.BossModeState.Fight, ClassicGameplay.BossModeActive);
		BossGenericMonoBehavior parts = boss.BossMonoBehavior;
		Assert.IsType<LegsWheels>(parts.Legs);
		Assert.Equal(new[] { "LightCannon(Clone)", "HeavyCannon(Clone)", "MissileLauncher(Clone)" },
			new[] { parts.Cannons[0].name, parts.Cannons[1].name, parts.LongCannon.name });
		Assert.Equal(BossMonoBehavior.BossPartCannonType.UpgradeA, parts.UpgradeLongCannon);
	}

	[Fact]
	public void BossMovesGoesToPhase2DropsLootAndDies()
	{
		BossGeneric boss = StartFight(ClassicGameplay.BossModeState.None);
		Vector3 spawn = boss.Position;

		RunUntil(() => (boss.Position - spawn).magnitude > 3f, "the boss moves", 900);
		// Phase 2 begins where the boss stops: it is hit then.
		RunUntil(() => boss.GetAnimationState() == BossGeneric.AnimationState.None, "the boss stops", 900);

		boss.Hit(boss.InitialLife);
		// The hit takes the full life but leaves half: the boss cannot fall below half until phase
		// 2 ends and MinimumLife is -1.
		Assert.Equal(boss.InitialLife / 2, boss.Life);
		RunUntil(() => boss.GetAnimationState() == BossGeneric.AnimationState.PhaseAnimation, "phase 2", 900);
		RunUntil(() => boss.GetAnimationState() == BossGeneric.AnimationState.None && boss.MinimumLife == -1, "phase 2 ends", 900);

		// A loot crate falls on one of the level's crate points.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<BossLootMonobehavior>() != null, "loot", 1500);
		boss.Hit(boss.InitialLife);
		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory, "victory", 300);
		Assert.Equal(BossGeneric.AnimationState.Dead, boss.GetAnimationState());
		// Winning clears the defender's saved boss data.
		Assert.Null(LevelAttack.PlayerToAttack.SaveBossData);
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception") || e.Contains("can't find"));
	}

	// The crate the boss drops 35 s into the fight: the squad, led by lines to the boss's side (where the boss stays and
	// fires rather than running it over), then up to the crate, shoots it open, and the defender's soldiers come out.
	// Each line ends at its farthest point on the screen, if any.
	[Fact]
	public void BossCrateShotOpenSendsItsSoldiers()
	{
		BossGeneric boss = StartFight(ClassicGameplay.BossModeState.None, shielded: false);
		Func<BossLootMonobehavior> crate = () => UnityEngine.Object.FindObjectOfType<BossLootMonobehavior>();
		Func<Vector3, bool> shown = world =>
		{
			Vector3 at = Camera.main.WorldToScreenPoint(world);
			return at.x >= 0f && at.x <= Screen.width && at.y >= 0f && at.y <= Screen.height;
		};
		Action<Vector3> line = to =>
		{
			Vector3 from = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
			// Each try moves the end 80% of the way from the squad. After 10 tries it is 0.8^10,
			// about a tenth, of the first distance.
			for (int i = 0; i < 10 && !shown(to); i++)
				to = Vector3.Lerp(from, to, 0.8f);
			// If no point is on screen, no line is drawn.
			if (shown(to))
				BattleTests.Drag(from, to);
		};
		// Lines drawn every 2 s until done, the fight going on.
		Action<Func<Vector3>, Func<bool>, int, string> lead = (to, done, maxFrames, what) =>
		{
			for (int frame = 0; !done(); frame++)
			{
				Assert.True(frame < maxFrames && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing, what + " (" + ClassicGameplay.Instance.State + ")");
				// 60 frames at 1/30 s is one line every 2 s.
				if (frame % 60 == 0)
					line(to());
				Engine.Step(1f / 30f);
			}
		};
		lead(() => new Vector3(-30f, 0f, boss.Position.z), () => crate() != null, 1500, "no crate");
		BossLootMonobehavior shut = crate();
		// The crate's tag is read now, since the crate is gone once opened.
		string spot = shut.WorldTagName;
		// The aim is 8 units from the crate, on the squad's side.
		lead(() => shut.transform.position + (SoldiersManager.Instance.CurrentSquad.CenterOfMass - shut.transform.position).normalized * 8f,
			() => shut == null, 600, "the crate stays shut");
		// The crate's soldiers are the enabled squad that defends the crate's tag.
		Func<Squad> soldiers = () => Enumerable.Range(0, SoldiersManager.Instance.SquadCount).Select(i => SoldiersManager.Instance.GetSquad(i))
			.FirstOrDefault(squad => squad.FirstUnit?.AreaToDefend == spot && squad.Enabled);
		RunUntil(() => soldiers() != null, "no soldiers from the crate", 150);
		Assert.True(soldiers().Count > 0);
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));
	}

	// The player's squad, made vulnerable again, stands at 'distance' from where the boss landed; runs until the boss hits one of its soldiers.
	static void BossHitsTheSquadAt(float distance, Func<bool> fired, string weapon)
	{
		Squad squad = SoldiersManager.Instance.CurrentSquad;
		SoldiersManager.Instance.MoveCurrentSquad(GameObject.Find("Start").transform.position + new Vector3(0f, 0f, distance));
		// The squad is made vulnerable only after it has moved.
		squad.Invulnerable = false;
		RunUntil(fired, weapon, 900);
		// The count is taken after the weapon has fired, so only a later loss counts.
		int soldiers = squad.Count;
		RunUntil(() => squad.Count < soldiers || squad.Units.Exists(u => u.Life < u.InitialLife), "a soldier hit", 900);
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));
	}

	[Fact]
	public void BossRocketsHitTheSquadNearIt()
	{
		StartFight(ClassicGameplay.BossModeState.None);
		BossHitsTheSquadAt(25f, () => UnityEngine.Object.FindObjectOfType<Missile>() != null, "a rocket");
	}

	// Out of its side cannons' range, the boss's long cannon sends planes that bomb the squad.
	[Fact]
	public void BossPlanesBombTheSquadFarFromIt()
	{
		StartFight(ClassicGameplay.BossModeState.None);
		// A rocket in flight means the side cannons fired, so a plane counts only when no rocket
		// is there.
		BossHitsTheSquadAt(60f, () => UnityEngine.Object.FindObjectOfType<BossPlane>() != null && UnityEngine.Object.FindObjectOfType<Missile>() == null, "a plane");
	}

	// A boss whose only weapon is the paint brush sweeps it round over the squad. Then, the boss held still (as in its
	// phase change) and the squad vulnerable, the poison trail alone kills the soldiers out of the boss's reach.
	[Fact]
	public void BossPaintBrushTrailPoisonsTheSquad()
	{
		BossGeneric boss = StartFight(ClassicGameplay.BossModeState.None, "{\"Leg\":{\"id\":801},\"Cannon0\":{\"id\":852}}");
		Assert.IsType<CannonPaintBrush>(boss.BossMonoBehavior.Cannons[0]);
		Squad squad = SoldiersManager.Instance.CurrentSquad;
		SoldiersManager.Instance.MoveCurrentSquad(GameObject.Find("Start").transform.position + new Vector3(0f, 0f, 9f));
		bool swept = false;
		// 'swept' keeps the sight of a Shooting state, so the wait ends on the first None after a
		// sweep and not on the None before it.
		RunUntil(() => (swept |= boss.GetAnimationState() == BossGeneric.AnimationState.Shooting) && boss.GetAnimationState() == BossGeneric.AnimationState.None, "the sweep", 600);
		boss.Squad.Paused = true;
		// Soldiers farther than the boss's radius from it are out of its reach.
		Func<int> outOfReach = () => squad.Units.FindAll(u => (u.Position - boss.Position).magnitude > boss.Radius).Count;
		int soldiers = outOfReach();
		squad.Invulnerable = false;
		// With the boss paused, any soldier lost within 30 frames fell to the trail.
		RunUntil(() => outOfReach() < soldiers, "poisoned", 30);
		Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));
	}

	[Fact]
	public void LostBossChallengeLoadsBossRetry()
	{
		StartFight(ClassicGameplay.BossModeState.Challenge);

		ClassicGameplay.Instance.GameOver();
		// The boss's life at the defeat is kept for the achievements: untouched, it counts for AA028.
		Assert.Equal(1, SuccesManager.Instance.GetVarData("AA028"));
		RunUntil(() => GameObject.Find("BossRetryRoot") != null, "BossRetry", 600);
		Assert.False(ScoringLevel.Win);
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScoringLevel>());
	}
}
