/*
 * These tests make a new server player per case, connect him and load his headquarters map. The
 * workshop and mercenary bar buttons are then pressed through UICamera clicks, with one frame
 * stepped after each press. Purchases are confirmed in the validation window and awaited until the
 * player's hard currency shows the price paid. The boss the server holds is read back with Get,
 * and Restart reloads the game to check what persists. The last test saves a boss with one account
 * and loads Level_Boss as a second account attacking it. Dispose resets the static selections and
 * the server variable.
 */
using static TestEngine;
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The headquarters' boss workshop and mercenary bar, pressed on the map that the host builds, against the game-server
// stand-in; a new player there owns the boss's default modules and the GatlingLite mercenary.
[Collection("Engine")]
public class WorkshopTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;
	/// <summary>
	/// These are set by MapOfNewPlayer and reused by Restart, so Restart reconnects whichever
	/// account was made last.
	/// </summary>
	string m_name, m_hash;

	public WorkshopTests(GameServerFixture server)
	{
		m_server = server;
		FreshOnline(server.Url);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", null);
		MercenariesManager.MercenarySelected = -1;
		ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.None;
		LevelAttack.PlayerToAttack = null;
	}

	// A player made on the server, whose game then starts on his headquarters map (pulled, connected for the shop).
	string MapOfNewPlayer()
	{
		(m_name, m_hash) = m_server.DevicePlayer("Work");
		Restart();
		return m_name;
	}

	// His game started again, on his headquarters map.
	void Restart()
	{
		// The player is cleared so that the wait below passes only once the map has loaded him
		// again from the server.
		GameTools.Player = null;
		NetworkWrapper.Instance.ConnectPlayer(m_name, m_hash);
		Application.LoadLevel("CreationMap");
		RunUntilAnswered(() => GameTools.Player != null && ShopInfo.Instance != null && ShopInfo.Instance.IsReady && NetworkWrapper.Instance.Connected);
	}

	static NetworkPlayer Get(string name)
	{
		NetworkPlayer player = null;
		NetworkWrapper.Instance.GetPlayer(name, (state, node) => player = new NetworkPlayer(node));
		RunUntilAnswered(() => player != null);
		return player;
	}

	static void Press(string path)
	{
		// The path is the failure message, so a press that lands on nothing names the object it
		// looked for.
		Assert.True(UICamera.Click(GameObject.Find(path)), path);
		Engine.Step(1f / 30f);
	}

	// The slot pressed, then the inventory's entry of the module.
	static void Pick(string slot, int module)
	{
		Press("BossWorkshop/Modules/" + slot);
		BossInventory inventory = UnityEngine.Object.FindObjectOfType<BossInventory>();
		// The inventory entry is looked up by module id and by the type of the slot just pressed.
		Assert.True(UICamera.Click(inventory.GetModule(module, GameObject.Find("BossWorkshop/Modules/" + slot).GetComponent<ModuleSlot>().ModuleType)));
		Engine.Step(1f / 30f);
	}

	[Fact]
	public void Workshop_OpenedFromTheMap_PicksLegsCannonsAndAnUpgrade_BuysMissingLegs_AndSavesTheBoss()
	{
		string name = MapOfNewPlayer();
		Press("WorkshopButton");
		// Passing true also searches inactive children, so the buy button is found even while it
		// is hidden.
		EquipeModuleButton buy = UnityEngine.Object.FindObjectOfType<BossWorkShopRoot>().GetComponentInChildren<EquipeModuleButton>(true);

		// The jumpers are not his: bought for their two cards' 30 prisms, confirmed.
		Pick("Legs", 802);
		// The new player starts with 30 prisms. These jumpers cost 30, leaving 0, and the upgrade
		// in the next test costs 10, leaving 20.
		Assert.Equal("30", buy.PriceLabel.text);
		Press("BossWorkshop/EquipButton");
		Press("ValidationWindow(Clone)/AcceptButton");
		RunUntilAnswered(() => GameTools.Player.HardCurrency == 0);
		Pick("CannonLeft", 851);
		Pick("CannonRight", 850);
		Pick("LongCannon", 900);
		BossSaveData saved = null;
		// The wait repeats Get until the server shows 850 in Cannon0. The right slot's pick goes
		// to Cannon0 and the left slot's goes to Cannon1.
		RunUntilAnswered(() => (saved = Get(name).SaveBossData) != null && saved.Cannon0.Id == 850);
		Assert.Equal(new[] { 802, 850, 851, 900 }, new[] { saved.Legs.Id, saved.Cannon0.Id, saved.Cannon1.Id, saved.LongCannon.Id });

		// Upgrade C of the long cannon is not his either: with no prism left, the currency popup offers the shop.
		Press("BossWorkshop/Upgrades/UpgradeC");
		Assert.Equal("10", buy.PriceLabel.text);
		Assert.Equal("LegsJumpers", UnityEngine.Object.FindObjectOfType<BossRender>().GetComponentInChildren<BossLegsMonoBehavior>().GetType().Name);
		Press("BossWorkshop/EquipButton");
		// With 0 prisms against a price of 10, the equip press opens the currency popup.
		Assert.NotNull(GameObject.Find("OpenShopCurrencyPack/Popup"));

		// After a restart the jumpers are his, paid once.
		Restart();
		// After the restart the collection gives 802 an upgrade value of zero or more, and the
		// prisms stay at 0, so the legs were paid once.
		Assert.True(new BossCollectionData().GetUpgrades(802) >= 0);
		Assert.Equal(0, GameTools.Player.HardCurrency);
	}

	[Fact]
	public void Workshop_TheLongCannonsUpgradeA_BoughtWithPrisms_IsHisAfterARestart()
	{
		MapOfNewPlayer();
		Press("WorkshopButton");
		Pick("LongCannon", 900);
		Press("BossWorkshop/Upgrades/UpgradeA");
		Assert.Equal("10", UnityEngine.Object.FindObjectOfType<EquipeModuleButton>().PriceLabel.text);
		Press("BossWorkshop/EquipButton");
		Press("ValidationWindow(Clone)/AcceptButton");
		RunUntilAnswered(() => GameTools.Player.HardCurrency == 20);
		Restart();
		Assert.True(new BossCollectionData().HasUpgrade(900, 1));
		Assert.Equal(20, GameTools.Player.HardCurrency);
	}

	[Fact]
	public void Workshop_ADragOverThePreviewTurnsTheBoss_AFullTurnCountsForAP036()
	{
		MapOfNewPlayer();
		Press("WorkshopButton");
		Pick("Legs", 800);
		Transform boss = UnityEngine.Object.FindObjectOfType<BossRender>().GetComponentInChildren<AutoRotate>().transform;
		bool turned = false;
		SuccesManager.Instance.OnVarDataUpdated += (id, value) => turned |= id == "AP036";

		Camera camera = GameObject.Find("BossWorkshop/UICamera").GetComponent<Camera>();
		Vector3 at = camera.WorldToScreenPoint(GameObject.Find("BossWorkshop/BossRealView").transform.position);
		// The button is held over five frames while the pointer moves right 10 pixels each frame,
		// from 0 to 40.
		for (int x = 0; x <= 40; x += 10)
		{
			Input.SetMousePosition(at + new Vector3(x, 0f, 0f));
			Input.SetMouseButton(0, true);
			Engine.Step(1f / 30f);
		}
		Input.SetMouseButton(0, false);
		Engine.Step(1f / 30f);
		Assert.NotEqual(Quaternion.identity, boss.localRotation);
		RunUntil(() => turned, "no full turn", 300);
	}

	[Fact]
	public void MercenaryBar_ShowsTheOwnedMercenaries_APressPicksOneForTheNextAttack()
	{
		MapOfNewPlayer();
		Engine.Step(1f / 30f);
		// Mercenary04 has no entry in the grid, while the owned Mercenary02 can be pressed.
		Assert.False(GameObject.Find("Mercs/Grid/1_Mercenary04") != null);
		Press("Mercs/Grid/1_Mercenary02");
		Assert.Equal(2, MercenariesManager.MercenarySelected);

		LevelAttack.PlayerToAttack = new NetworkPlayer("Defender") { ID = 7, LevelDescription = "{\"1\":{\"difficulty\":1,\"items\":[]}}" };
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Easy_0");
		RunUntil(() => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing);
		Mercenary mercenary = SoldiersManager.Instance.GetCurrentMercenary();
		Assert.Same(SoldiersManager.Instance.CurrentSquad, mercenary.Squad);
		Assert.Equal(MercenaryType.GatlingLite, mercenary.GameObject.GetComponent<MercenaryMonoBehavior>().Infos.Type);
	}

	[Fact]
	public void SavedBoss_IsMetByASecondAccountAttackingItsOwner()
	{
		string owner = MapOfNewPlayer();
		// Upgrade 2 of the long cannon comes back in the battle as UpgradeB at 725.
		string boss = "{\"Leg\":{\"id\":803},\"Cannon0\":{\"id\":850},\"Cannon1\":{\"id\":852},\"Long\":{\"id\":900,\"upgrade\":2}}";
		NetworkWrapper.Instance.UpdateBoss(SimpleJSON.JSON.Parse(boss));
		RunUntilAnswered(() => Get(owner).SaveBossData != null);

		// The second account attacks him, as the revenge button does: his player from the server.
		MapOfNewPlayer();
		LevelAttack.PlayerToAttack = Get(owner);
		LevelAttack.CurrentMapToAttackSelected = 1;
		Application.LoadLevel("Level_Boss");
		// The null-conditional lets the wait run before any squad exists.
		RunUntil(() => SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric, "the boss comes", 300);
		BossGenericMonoBehavior parts = ((BossGeneric)SpawnAction.LastCreatedSquad.FirstUnit).BossMonoBehavior;
		Assert.IsType<LegsBossBall>(parts.Legs);
		Assert.Equal(new[] { "LightCannon(Clone)", "PaintBrush(Clone)", "MissileLauncher(Clone)" },
			new[] { parts.Cannons[0].name, parts.Cannons[1].name, parts.LongCannon.name });
		Assert.Equal(BossMonoBehavior.BossPartCannonType.UpgradeB, parts.UpgradeLongCannon);
	}
}
