/*
 * These tests build the tech tree through the host's builder and feed it players whose "techtree"
 * JSON gives a count of owned nodes per branch. They check the GlobalsVariables those nodes set,
 * both right after the tree's first frame and inside a battle on Level_Easy_0. Other tests check
 * that an emptied tree restores the defaults and that the level-up feedback fills its slots. They
 * also check that unlocks follow branch order and reach the server, and that a map save keeps item
 * slots and area difficulty. Dispose destroys every tree left behind and clears the server and
 * offline variables that the tests set.
 */
using static TestEngine;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SimpleJSON;
using TactileWarsHost.Builders;
using TechTreeSpace;
using UnityEngine;
using Xunit;

// The tech tree (host prefab TechTree/TechTree) and the boss workshop (Workshop/BossWorkshop), with the game-server stand-in.
[Collection("Engine")]
public class TechTreeTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;

	public TechTreeTests(GameServerFixture server)
	{
		m_server = server;
		// Each test gets its own instance, so the engine is reset and pointed at the fixture's URL
		// before every test.
		TestEngine.FreshOnline(server.Url);
	}

	// Leaves GlobalsVariables as the tree found them, for the other tests.
	public void Dispose()
	{
		// DestroyImmediate removes each tree within the call, so no tree outlives the test into
		// the next one's scene.
		foreach (TechTree tree in UnityEngine.Object.FindObjectsOfType<TechTree>())
			UnityEngine.Object.DestroyImmediate(tree.gameObject);
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", null);
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", null);
	}


	// The player as the server sends him, with his tech tree ("techtree": branch id -> count of nodes owned).
	static NetworkPlayer Player(int level, string techtree)
	{
		// The tech tree travels as a JSON string inside the player object, so its quotes are
		// escaped first: {"a":1} becomes "{\"a\":1}" within the outer braces.
		return new NetworkPlayer("Tester", JSON.Parse("{\"level\":" + level + ",\"tutorial_step\":50,\"techtree\":\"" + techtree.Replace("\"", "\\\"") + "\"}"));
	}

	static TechTree LoadTree()
	{
		TechTree tree = TechTreeBuilders.Tree();
		// One 1/30 s frame runs before the tree is returned, so the callers' assertions see the
		// state after its first update.
		Engine.Step(1f / 30f);
		return tree;
	}

	/// <summary>
	/// Five branches are listed here, with two nodes of id0 and one of each other branch. The
	/// emergency test derives its tree from this one by raising Support to 2.
	/// </summary>
	const string Tree = "{\"id0\":{\"count\":\"2\"},\"DalleTrapRoot\":{\"count\":\"1\"},\"Bunker\":{\"count\":\"1\"},\"Support\":{\"count\":\"1\"},\"PowerUps\":{\"count\":\"1\"}}";

	[Fact]
	public void PlayerTrees_ApplyTheFirstNodesOfEachBranch_AndTheFightReadsThem()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		GameTools.Player = Player(5, Tree);
		LoadTree();
		Assert.Equal(5, GlobalsVariables.SoldierSupportBoost);
		Assert.Equal(1.5f, GlobalsVariables.MineBurstAreaMultiplicator);

		// Against a player whose tree has the bigger slab traps: his defensive nodes, the attacker's offensive ones
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":1,\"items\":[{\"id\":11}]}}",
			TechTree = JSON.Parse("{\"DalleTrapRoot\":{\"count\":\"1\"}}") };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Engine.Step(1f / 30f);
		Application.LoadLevel("Level_Easy_0");
		RunUntil(() => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing);

		// In the battle, the defender's single slab node gives size 2 and the slab's scale at 252.
		// The mine multiplier reads 1 here, though the attacker's own tree had set it to 1.5 at
		// 237.
		Assert.Equal(2f, GlobalsVariables.DalleTrapSize);
		Assert.Equal(1f, GlobalsVariables.MineBurstAreaMultiplicator);
		Assert.Equal(0f, GlobalsVariables.BunkerSpawnRate);
		Assert.Equal(5, GlobalsVariables.SoldierSupportBoost);
		Assert.Contains(PowerUpsManager.PowerUpsType.ShootFrequency, PowerUpsManager.Instance.AvailablePowerUps);
		Assert.Equal(Vector3.one * 2f, UnityEngine.Object.FindObjectOfType<DalleTrapFieldBehavior>().transform.localScale);
		Squad squad = SoldiersManager.Instance.CurrentSquad;
		int count = squad.Count;
		ClassicGameplay.Instance.AddGauge(10 * ClassicGameplay.Instance.KillToNextStep);
		Assert.True(ClassicGameplay.Instance.UseReserve());
		Engine.Run(2);
		// Ten steps of gauge are filled, so one reserve call brings in 10 soldiers. The support
		// boost of 5, checked at 250, adds five more, giving count + 15.
		Assert.Equal(count + 10 + 5, squad.Count);
	}

	[Fact]
	public void EmergencyNode_KillsFillTheReserveGaugeWithItsBonus()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_OFFLINE", "1");
		// The Support branch's second node: +5% gauge per kill while the attacker has 10 soldiers or fewer
		GameTools.Player = Player(5, Tree.Replace("\"Support\":{\"count\":\"1\"}", "\"Support\":{\"count\":\"2\"}"));
		LoadTree();
		Assert.Equal(5, GlobalsVariables.SupportBoostOnEmergency);
		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":1,\"items\":[]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Engine.Step(1f / 30f);
		Application.LoadLevel("Level_Easy_0");
		RunUntil(() => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing);
		// The emergency bonus applies only while team 0 has at most the threshold of soldiers, so
		// this precondition is checked before the kills.
		Assert.True(SoldiersManager.Instance.GetTeamSoldierCount(0) <= GlobalsVariables.SoldierEmergencyTreshold);

		// 10 kills, the gauge shown after each: 10 * 1.05 (under its cap of 12)
		for (int i = 0; i < 10; i++)
		{
			ClassicGameplay.Instance.AddGauge(ClassicGameplay.Instance.ReservePerKill, true);
			Engine.Step(1f / 30f);
		}
		// Each kill adds 1.05 with the node's 5%, so ten kills give 10.5, compared here to three
		// decimal places.
		Assert.Equal(10.5f, ClassicGameplay.Instance.NbKills, 3);
	}

	[Fact]
	public void TreeChange_UnAppliesTheNodes_BackToTheDefaults()
	{
		GameTools.Player = Player(5, Tree);
		LoadTree();

		GameTools.Player.TechTree = JSON.Parse("{}");
		// After the player's tree is replaced by an empty object, one frame lets the tree undo
		// every node; the values below are the defaults it restores.
		Engine.Step(1f / 30f);

		Assert.Equal(1.5f, GlobalsVariables.DalleTrapSize);
		Assert.Equal(1f, GlobalsVariables.MineBurstDelay);
		Assert.Equal(1f, GlobalsVariables.MineBurstAreaMultiplicator);
		Assert.Equal(0, GlobalsVariables.SoldierSupportBoost);
		Assert.Equal(0, GlobalsVariables.PowerUpsLevel[(int)PowerUpsManager.PowerUpsType.ShootFrequency]);
	}

	[Fact]
	public void LevelUpFeedback_ShowsTheNodesNewAtTheLevel_ThatThePlayerCanUnlock()
	{
		GameTools.Player = Player(5, Tree);
		TechTree tree = LoadTree();
		new GameObject("AnchorLeft");
		GameObject feedback = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Feedbacks/LevelUpFeedback"));
		feedback.GetComponent<LevelUpFeedbackManager>().Initialize(4, tree, null);
		Engine.Step(1f / 30f);

		// New at level 5: three are next in their branch; IncreaseTrackersShootRangeNode and MapCostNode wait (red)
		Assert.Equal(5, tree.GetNewNodesAtLevel(5).Count);
		// Of the five nodes new at level 5, three are next in their branch and take slots 0 to 2,
		// each named by its icon's third child. The two waiting nodes leave Slot3's icon with no
		// children.
		Assert.Equal(new[] { "TT_DalleTrapActivationSpeed", "TT_BunkerSpawnRateUp", "TT_PUpSpawnRate" },
			new[] { 0, 1, 2 }.Select(i => feedback.transform.Find("NewNodes/Slot" + i + "/Icon").GetChild(2).name).ToArray());
		Assert.Equal(0, feedback.transform.Find("NewNodes/Slot3/Icon").childCount);
	}

	[Fact]
	public void Unlock_TheNextNodeOfABranch_AppliesAndSavesIt_ALockedOneIsRefused()
	{
		GameTools.Player = ServerPlayer();
		// The level is raised only on the local player, so nodes up to level 5 can be unlocked.
		GameTools.Player.Level = 5;
		TechTree tree = LoadTree();
		TechTreeNode support = tree.GetNewNodesAtLevel(2).Find(node => node is SupportSoldierCountBoostNode);
		TechTreeNode emergency = tree.GetNewNodesAtLevel(4).Find(node => node is EmergencySupportBoostNode);

		// Emergency sits after the support node in its branch, so it is refused until the support
		// node is unlocked and applied.
		Assert.False(tree.Unlock(emergency));
		Assert.True(tree.Unlock(support));
		Assert.Equal(5, GlobalsVariables.SoldierSupportBoost);
		// The wait ends only when a fresh pull from the server shows the Support branch at level
		// 1, which proves the unlock was saved.
		RunUntil(() => Pull().TechTreeBranchLevel("Support") == 1);
		Assert.True(tree.Unlock(emergency));

		// A node's first unlock does its one-off part: the map cost node's pushes the daily quest of unlocking it.
		GameTools.Player.DailyQuestManager.Create(JSON.Parse("{\"id\":\"M1044\",\"variable_count\":0,\"state\":0}"), 0, JSON.Parse("{\"count\":2}"));
		foreach (int level in new[] { 2, 3, 5 })
			Assert.True(tree.Unlock(tree.GetNewNodesAtLevel(level).Find(node => node is UnlockFirstTiles || node is DailyQuestEnableNode || node is MapCostNode)));
		Assert.Equal(1, GameTools.Player.DailyQuestManager.VariableCount);
	}

	[Fact]
	public void MapSave_SendsEachTilesItem_KeepingTheAreasDifficulty()
	{
		GameTools.Player = ServerPlayer();
		GameTools.Player.LevelDescription = "{\"1\":{\"difficulty\":3,\"items\":[]}}";
		Application.LoadLevel("CreationMap");
		RunUntil(() => LevelCreation.Instance != null);
		TileItem item = new GameObject("DalleTrap").AddComponent<TileItem>();
		item.ItemInfos = MacroItemInfos.Instance.GetItemFromType(CommonLoader.SpecialItem.DalleTrap, 1);
		// The item is parented by hand to tile (1, 2). The save then writes Index + 1 at that
		// tile's slot, position 2 of area 1, and 0 in the neighbouring slots.
		item.transform.parent = MacroLevelCommon.Instance.GetTile(1, 2).transform;

		bool saved = false;
		MacroLevelCommon.Instance.SaveLevel(false, () => saved = true);
		RunUntil(() => saved);
		MapDescription map = new MapDescription(Pull().LevelDescription);
		// The saved map keeps area 1's difficulty of 3 from the description, and area 2 reads 1.
		Assert.Equal(new[] { 3, 1 }, new[] { map.GetArea(1).Difficulty, map.GetArea(2).Difficulty });
		Assert.Equal(new[] { 0, 0, item.ItemInfos.Index + 1, 0 }, map.GetArea(1).Items.GetRange(0, 4));
	}

	// A player made on the server, connected (session for the shop) and pulled as the game does.
	NetworkPlayer ServerPlayer()
	{
		var (name, hash) = m_server.DevicePlayer("Boss");
		NetworkWrapper.Instance.ConnectPlayer(name, hash);
		// Connecting opens the session that the shop needs. The wait has no frame cap, only the 20
		// s bound.
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		return Pull();
	}

	static NetworkPlayer Pull()
	{
		NetworkPlayer player = null;
		// The pull uses the pseudo and hash the game holds for the device, ignores the state and
		// wraps the returned node in a new player.
		NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
		RunUntilAnswered(() => player != null);
		return player;
	}
}
