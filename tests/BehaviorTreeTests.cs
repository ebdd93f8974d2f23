/*
 * Tests of the behaviour trees. Small scripts are built as XML strings, parsed into ScriptAssets,
 * attached through ScriptBehavior and executed, then stepped with Engine.Run; results are read
 * back from AIManager's shared variables. The later tests load whole battle scenes through
 * StartLevel and follow each enemy wave through SpawnAction.LastCreatedSquad, killing squads so
 * the scripts move on. Each test starts from TestEngine.Fresh, directly or through StartLevel. The
 * xUnit Collection attribute keeps these tests from running in parallel with each other.
 */
using static TestEngine;
using System;
using UnityEngine;
using Xunit;

// The behaviour trees: scripts read from XML, the trees that AIManager and the squads tick, and the scripts that
// triggers, levels and tutorials start.
[Collection("Engine")]
public class BehaviorTreeTests
{
	/// <summary>
	/// Wraps the action nodes and root sequences in one ScriptAsset document and deserializes it
	/// with ScriptAssetsManager.Serializer. It declares the xsi namespace so that each node's
	/// xsi:type attribute can be read. With roots left empty, RootSequences is an empty element.
	/// </summary>
	static ScriptAsset Parse(string actions, string roots = "")
	{
		return new SimpleXmlSerializer().LoadFromString<ScriptAsset>("<ScriptAsset xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><Actions>"
			+ actions + "</Actions><RootSequences>" + roots + "</RootSequences></ScriptAsset>", ScriptAssetsManager.Serializer);
	}

	/// <summary>
	/// Builds one BehaviorNode element whose xsi:type names the node class; fields is raw inner
	/// XML, for example Node("WaitAction", "&lt;TimeToWait&gt;0.5&lt;/TimeToWait&gt;").
	/// </summary>
	static string Node(string type, string fields = "")
	{
		return "<BehaviorNode xsi:type='" + type + "'>" + fields + "</BehaviorNode>";
	}

	static string Seq(params string[] nodes)
	{
		return Node("Sequence", "<m_children>" + string.Concat(nodes) + "</m_children>");
	}

	/// <summary>
	/// SetVar("count", 1, "Add") yields a SetVariableAction with Name count, Type Add and Value 1;
	/// the default type Set assigns the value instead.
	/// </summary>
	static string SetVar(string name, float value = 1, string type = "Set")
	{
		return Node("SetVariableAction", "<Name>" + name + "</Name><Type>" + type + "</Type><Value>" + value + "</Value>");
	}

	/// <summary>
	/// The tests expect a variable that was never set to read as 0.
	/// </summary>
	static float Var(string name)
	{
		return AIManager.Instance.GetVariable(name);
	}

	/// <summary>
	/// Initialize runs before BehaviorTreeName is assigned; Execute on the returned component gives
	/// the running tree.
	/// </summary>
	static ScriptBehavior Script(GameObject go, ScriptAsset asset, string name = null)
	{
		ScriptBehavior script = go.AddComponent<ScriptBehavior>();
		script.Initialize(asset, 0f);
		script.BehaviorTreeName = name;
		return script;
	}

	[Fact]
	public void ScriptIsLoadedOnceCachedAndCopiedForEachOwner()
	{
		TestEngine.Fresh();
		// Every script listed here must be found and precached.
		foreach (string name in new[] { "SquadFollowPlayer", "TankAI1", "TankAI2", "TankAI3", "CanonAI1", "CanonAI2", "CanonAI3",
			"TurretAI1", "TurretAI2", "TurretAI3", "BossMode", "BossAI", "Level_1", "CaptureDefense", "TutoFight1",
			"TutoMicroStart_1", "TutoMicroStart_2", "TutoCapture", "Def", "Crazy" })
			Assert.NotNull(ScriptAssetsManager.Precache(name));

		ScriptAsset asset = ScriptAssetsManager.GetScript("Level_1");
		// A second Precache of the same name must return the instance GetScript already holds, so
		// each asset is loaded once.
		Assert.Same(asset, ScriptAssetsManager.Precache("Level_1"));

		// Each owner gets its own tree whose nodes, children included, are copies distinct from
		// the asset's and from each other. Fields such as NodeDestinationGuid and Guid carry over
		// into the copies.
		BehaviorTree first = Script(new GameObject("A"), asset).Execute(null);
		BehaviorTree second = Script(new GameObject("B"), asset).Execute(null);
		Sequence a = (Sequence)first.GetActions()[0], b = (Sequence)second.GetActions()[0];
		Assert.NotSame(a, b);
		Assert.NotSame(asset.Actions[0], a);
		Assert.NotSame(a.m_children[0], b.m_children[0]);
		Assert.Equal("wave-1", ((SpawnAction)b.m_children[0]).NodeDestinationGuid);
		Assert.Equal("wave-1", b.m_children[1].Guid);
	}

	[Fact]
	public void DetachedAndParallelTreesRunInAIManager()
	{
		TestEngine.Fresh();
		// The main sequence starts root "side" in parallel, waits for side to reach 1, then sets
		// main; the side root waits 0.5 before setting side.
		BehaviorTree main = Script(new GameObject("Script"), Parse(
			Seq(Node("PlayParalleleBehaviorNode", "<NodeDestinationGuid>side</NodeDestinationGuid>"),
				Node("WaitVariableAction", "<Name>side</Name><Value>1</Value>"), SetVar("main")),
			"<RootSequence><Guid>side</Guid><m_children>" + Node("WaitAction", "<TimeToWait>0.5</TimeToWait>") + SetVar("side")
			+ "</m_children></RootSequence>"), "Main").Execute(null);
		// A tree with no owner, registered directly with AIManager rather than through a script.
		BehaviorTree detached = new BehaviorTree(null, 0.016f);
		detached.AddChild(new WaitAction(0.2f));
		AIManager.Instance.AddBehaviorTree(detached);

		// Three frames finish neither wait; twenty more finish both trees.
		Engine.Run(3);
		Assert.False(detached.Done);
		Assert.Equal(0f, Var("side"));
		Engine.Run(20);
		Assert.True(detached.Done);
		Assert.Equal(1f, Var("side"));
		Assert.Equal(1f, Var("main"));
		Assert.True(main.Done);
	}

	[Fact]
	public void VariablesAndOutObjectsPassBetweenNodes()
	{
		TestEngine.Fresh();
		// Two Add steps take count from 0 to 2, so the check passes; the parallel root then gives
		// TankAI1 to whatever is registered under the out object "squads".
		BehaviorTree tree = Script(new GameObject("Script"), Parse(
			Seq(SetVar("count", 1, "Add"), SetVar("count", 1, "Add"),
				Node("CheckVariableCondition", "<Name>count</Name><Value>2</Value>"),
				Node("PlayParalleleBehaviorNode", "<NodeDestinationGuid>side</NodeDestinationGuid>")),
			"<RootSequence><Guid>side</Guid><m_children>" + Node("SquadSetAIAction", "<Guid>squads</Guid><AIScript>TankAI1</AIScript>")
			+ SetVar("done") + "</m_children></RootSequence>")).Execute(null);
		Squad squad = new Squad(100, 1, true);
		// The out object is registered after Execute but before any frame runs, so the
		// SquadSetAIAction finds the squad by that Guid when it ticks.
		tree.AddOutObject("squads", squad);

		Engine.Run(5);
		Assert.Equal(2f, Var("count"));
		Assert.Equal(1f, Var("done"));
		Assert.NotNull(squad.AITree);
		Assert.IsType<Sequence>(squad.AITree.GetActions()[0]);
	}

	[Fact]
	public void GeyserStartsItsScriptAfterItsDelay()
	{
		TestEngine.Fresh();
		GameObject geyser = new GameObject("Geyser");
		Script(geyser, Parse(SetVar("started")));
		// The script only starts once the StartScriptBehavior on the same object has waited its
		// 0.5 delay: ten frames are not enough and twenty are.
		geyser.AddComponent<StartScriptBehavior>().StartDelay = 0.5f;

		Engine.Run(10);
		Assert.Equal(0f, Var("started"));
		Engine.Run(10);
		Assert.Equal(1f, Var("started"));
	}

	[Fact]
	public void FailingStepRestartsTheSequenceAndStopsNothingElse()
	{
		TestEngine.Fresh();
		// A sequence plus a separate top-level SetVar. While open is 0, the check fails and the
		// sequence restarts, adding one try per frame.
		BehaviorTree tree = Script(new GameObject("Script"), Parse(
			Seq(SetVar("tries", 1, "Add"), Node("CheckVariableCondition", "<Name>open</Name><Value>1</Value>"), SetVar("passed"))
			+ SetVar("other"))).Execute(null);

		// Three frames give three tries, and "other" still runs despite the failing sequence.
		Engine.Run(3);
		Assert.Equal(3f, Var("tries"));
		Assert.Equal(0f, Var("passed"));
		Assert.Equal(1f, Var("other"));
		Assert.False(tree.Done);

		// Once open is 1, the fourth try passes, passed is set and the whole tree is done.
		AIManager.Instance.Variables["open"] = 1;
		Engine.Run(3);
		Assert.Equal(4f, Var("tries"));
		Assert.Equal(1f, Var("passed"));
		Assert.True(tree.Done);
	}

	// A blocking special action is done once its unit has shot: the squad's tree goes on.
	[Fact]
	public void BlockingSpecialActionsLetTheTreeGoOn()
	{
		TestEngine.Fresh();
		string blocking = "<IsBlockingAction>true</IsBlockingAction>";
		// The tree is executed with a squad as its owner; both special actions are blocking.
		Script(new GameObject("Script"), Parse(Seq(Node("SquadSpecialAction", blocking), Node("PrepareMoveToDestination", blocking),
			SetVar("done")))).Execute(new Squad(100, 1, true));

		Engine.Run(10);
		Assert.Equal(1f, Var("done"));
	}

	// A battle scene the host builds, initialized and in the given state, with or without its level script.
	static Squad StartLevel(string scene = "Level_Easy_0", bool levelScript = true, ClassicGameplay.GameState state = ClassicGameplay.GameState.Playing)
	{
		// The offline flag is set before the scene loads. Player and LastCreatedSquad are cleared
		// so that NextWave(null) waits for the first spawn of this battle.
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		TestEngine.Fresh();
		GameTools.Player = null;
		SpawnAction.LastCreatedSquad = null;
		// The player to attack has ID 7 and a level description for map 1 with no items.
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"items\":[]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel(scene);
		// Without the level script, the only waves are those started from the scene itself, such
		// as the capture point's.
		if (!levelScript)
			CommonLoader.Instance.LevelScript = null;
		// The tutorial scene waits for Cinematic here rather than Playing.
		RunUntil(() => ClassicGameplay.Instance != null && ClassicGameplay.Instance.Initialized && ClassicGameplay.Instance.State == state, "the battle did not start");
		return SoldiersManager.Instance.CurrentSquad;
	}


	// Runs frames until a new enemy squad comes.
	static Squad NextWave(Squad last, int frames = 300)
	{
		// Compares references, so it returns the first squad created after last, failing after the
		// given number of frames.
		RunUntil(() => SpawnAction.LastCreatedSquad != last, "no wave came", frames);
		return SpawnAction.LastCreatedSquad;
	}

	static void Kill(Squad squad)
	{
		// Loops over a copy taken by ToArray, not over squad.Units itself.
		foreach (Unit unit in squad.Units.ToArray())
			unit.Kill(true);
	}

	static float Distance(Squad squad, string spawnPoint)
	{
		return Vector3.Distance(squad.CenterOfMass, GameObject.Find(spawnPoint).transform.position);
	}

	[Fact]
	public void EnemySquadComesToThePlayerAndShootsIt()
	{
		Squad player = StartLevel();
		// The player holds fire so the enemy lives long enough to close in.
		player.DisableShoot = true;
		Squad enemy = NextWave(null);
		float distance = Vector3.Distance(enemy.CenterOfMass, player.CenterOfMass);
		Assert.NotNull(enemy.AITree);

		Engine.Run(300);
		Assert.True(Vector3.Distance(enemy.CenterOfMass, player.CenterOfMass) < distance / 2);
		// A hit shows as a unit lost (fewer than 9) or a unit below 10 life.
		Assert.True(player.Count < 9 || player.Units.Exists(unit => unit.Life < 10));
	}

	[Fact]
	public void LevelScriptSpawnsItsWavesAndEndsInVictory()
	{
		StartLevel();
		Squad first = NextWave(null);
		// The first wave spawns nearer Spawn1 and has four units.
		Assert.True(Distance(first, "Spawn1") < Distance(first, "Spawn2"));
		Assert.Equal(4, first.Count);

		// No new wave comes while the first one is alive.
		Engine.Run(30);
		Assert.Same(first, SpawnAction.LastCreatedSquad);
		Kill(first);
		Squad second = NextWave(first);
		// The second wave spawns nearer Spawn2.
		Assert.True(Distance(second, "Spawn2") < Distance(second, "Spawn1"));

		Kill(second);
		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory, "no victory", 100);
	}

	[Fact]
	public void CapturedPointStartsItsDefenceAndEndsWhenItsDefendersFall()
	{
		// Moving the player onto the point is the only thing that starts a wave here.
		Squad player = StartLevel(levelScript: false);
		CapturePoint point = UnityEngine.Object.FindObjectOfType<CapturePoint>();
		SoldiersManager.Instance.MoveSquad(player, point.transform.position);

		// A budget of 900 frames covers both the walk to the point and the spawn.
		Squad defenders = NextWave(null, 900);
		Assert.True(Distance(defenders, "CaptureSpawn") < 10f);
		Assert.Same(point, CapturePoint.CurrentPoint);
		Assert.True(point.Enabled);

		Kill(defenders);
		RunUntil(() => !point.Enabled, "the capture did not end", 100);
	}

	// Once taken, the point is lost to its defenders when they stand in it: the battle is lost.
	[Fact]
	public void CapturedPointRetakenByItsDefendersIsADefeat()
	{
		Squad player = StartLevel(levelScript: false);
		SoldiersManager.Instance.MoveSquad(player, UnityEngine.Object.FindObjectOfType<CapturePoint>().transform.position);
		NextWave(null, 900);
		// Neither side can kill the other, so the defenders stay on the point until the game is
		// over.
		player.DisableShoot = true;
		player.Invulnerable = true;

		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver, "the point was not retaken", 900);
		Assert.True(GameHistoriesManager.Instance.ContainsCapturePointGameOver());
	}

	[Fact]
	public void TutorialScriptsRunTheirStepsToVictory()
	{
		Squad player = StartLevel("scene_tuto_micro", state: ClassicGameplay.GameState.Cinematic);
		UILabel text = GameObject.Find("TutoTxt").GetComponent<UILabel>();
		Engine.Run(5);
		Assert.Equal("Tuto_1", text.text);
		Assert.True(player.InvulnerableTuto);
		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing, "the tutorial did not hand over");

		// The player's finger on the spot the tutorial asks for, while the camera moves.
		Input.SetMouseButton(0, true);
		// The first tutorial squad spawning is taken as the sign that the click was accepted.
		RunUntil(() =>
		{
			Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 20f)));
			return SpawnAction.LastCreatedSquad != null;
		}, "the click was not taken");
		Input.SetMouseButton(0, false);
		Squad first = SpawnAction.LastCreatedSquad;
		Assert.Equal("Tuto_2", text.text);
		Assert.True(Distance(first, "TutoSpawn1") < 5f);

		Kill(first);
		// Each wave's death moves the tutorial to its next text and wave.
		Squad second = NextWave(first);
		Assert.Equal("Tuto_3", text.text);
		Kill(second);
		RunUntil(() => text.text == "Tuto_4", "the fight did not end");

		SoldiersManager.Instance.MoveSquad(player, GameObject.Find("CapturePoint").transform.position);
		// The capture defence spawns near TutoSpawn3, and its fall ends the tutorial in victory.
		Squad defenders = NextWave(second, 900);
		Assert.True(Distance(defenders, "TutoSpawn3") < 5f);
		Kill(defenders);
		RunUntil(() => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory, "no victory", 100);
	}
}
