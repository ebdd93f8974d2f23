using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The loader of a battle level: it reads the area of the attacked player's map (LevelAttack.PlayerToAttack), puts its
/// defence items on the level's tiles (spawn points "Tile0".."Tile11", 3 columns by 4 lines), asks the server for the
/// attack's card drops, then starts the gameplay, the UI and the level's script.
/// </summary>
public class CommonLoader : MonoBehaviour
{
	public enum SpecialItem
	{
		None,
		Soldiers,
		Tank,
		Turret,
		Canon,
		Bunker,
		Bomb,
		Geyser,
		DalleTrap,
		Tesla,
		Ruche,
		Turtle,
		Van,
		RotoTank,
		Sniper,
	}

	const int TileCount = 12;
	const int ColumnCount = 3;

	public static CommonLoader Instance;

	// The item on each tile of the attacked area (null on an empty tile), by tile index.
	public static List<ItemInfos> ItemInfos;
	public static int TerritoryID;
	public static int PiecesCircle1;
	public static int PiecesCircle2;

	public List<string> ScriptsToPrecache = new List<string>();
	public string LevelScript;
	public int DifficultyIndex = 1;
	public GoAction.Direction InitialDirection = GoAction.Direction.Up;
	public CameraFade.AnimationType TransitionType = CameraFade.AnimationType.Fade;
	// Every item a player can place (ItemInfos.Index is the map's item id - 1).
	public List<ItemInfos> Items = new List<ItemInfos>();

	FireWorksManager m_fireworks;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Start()
	{
		m_fireworks = new FireWorksManager();
		m_fireworks.Initialize();
		ReadAttackedArea();
		ClassicGameplay.Instance.Initialize();
		CreateMapItems();
		UI.Instance.Initialize();
		ClassicGameplay.Instance.Initialized = true;
		StartCoroutine(ClassicGameplay.Instance.PostInitialize());

		if (!string.IsNullOrEmpty(LevelScript))
		{
			ScriptBehavior script = gameObject.AddComponent<ScriptBehavior>();
			script.Initialize(ScriptAssetsManager.GetScript(LevelScript));
			script.Execute(null);
		}
	}

	void Update()
	{
		if (FireWorksManager.Instance == m_fireworks)
			m_fireworks.Update();
	}

	void ReadAttackedArea()
	{
		ItemInfos = new List<ItemInfos>();
		for (int i = 0; i < TileCount; i++)
			ItemInfos.Add(null);
		DropConfig.DropInformations.Clear();

		NetworkPlayer defender = LevelAttack.PlayerToAttack;
		if (defender == null)
			return;
		TerritoryID = LevelAttack.CurrentMapToAttackSelected;
		AreaDescription area = new MapDescription(defender.LevelDescription).GetArea(TerritoryID);
		if (area != null)
		{
			DifficultyIndex = area.Difficulty;
			for (int i = 0; i < area.Items.Count && i < TileCount; i++)
			{
				if (area.Items[i] > 0)
					ItemInfos[i] = Items.Find(item => item.Index == area.Items[i] - 1);
				string script = ItemInfos[i] != null ? AIScriptName(ItemInfos[i].MicroItem, ItemInfos[i].UpgradeIndex) : null;
				if (script != null && !ScriptsToPrecache.Contains(script))
					ScriptsToPrecache.Add(script);
			}
		}
		PiecesCircle1 = defender.PillagingPieces1 != null && defender.PillagingPieces1.ContainsKey(TerritoryID) ? defender.PillagingPieces1[TerritoryID] : 0;
		PiecesCircle2 = defender.PillagingPieces2 != null && defender.PillagingPieces2.ContainsKey(TerritoryID) ? defender.PillagingPieces2[TerritoryID] : 0;

		NetworkWrapper.Instance.StartAttack(defender.ID, 0, TerritoryID, StartAttackHandler);
	}

	// The server's "current_drop": {"<tile index>":{"item_id":..,"card_id":..,"rarity":..},...}
	void StartAttackHandler(HttpServiceJSONCall.ConnectionState state, JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error || node == null || node["current_drop"] == null)
			return;
		foreach (KeyValuePair<string, JSONNode> drop in node["current_drop"].ChildrenDict)
		{
			DropInformation info = new DropInformation();
			int.TryParse(drop.Key, out info.TileIndex);
			info.ItemId = drop.Value["item_id"].Value;
			info.CardID = drop.Value["card_id"].AsInt;
			info.Rarity = drop.Value["rarity"].AsInt - 1;
			DropConfig.DropInformations[info.TileIndex] = info;
		}
	}

	void CreateMapItems()
	{
		TeslaFieldBehavior.ResetPositions();
		DalleTrapFieldBehavior.ResetList();
		Dictionary<SpecialItem, int> swept = new Dictionary<SpecialItem, int>();
		for (int tile = 0; tile < ItemInfos.Count; tile++)
		{
			ItemInfos item = ItemInfos[tile];
			if (item == null || item.MicroItem == SpecialItem.None || !item.TechTreeActivated)
				continue;
			int count;
			swept.TryGetValue(item.MicroItem, out count);
			if (count < SweptCount(item.MicroItem) || Random.value < SweptPercent(item.MicroItem))
			{
				swept[item.MicroItem] = count + 1;
				continue;
			}

			string tileName = "Tile" + tile;
			Transform spawnPoint = GameplayHelper.GetSpawnPoint(tileName);
			if (spawnPoint == null)
			{
				Logger.LogError("can't find the tile " + tileName);
				continue;
			}
			Squad squad = CreateSquadFromSpecialItem(item.MicroItem, item.UpgradeIndex, tile % ColumnCount, tile / ColumnCount, tileName, null, tile);
			if (squad != null)
			{
				squad.MacroItemInformations.MacroTileIndex = tile;
				squad.DailyQuestWhenDead = item.DailyQuestID;
			}
		}
	}

	// The behaviour tree script of a defence item's squad.
	static string AIScriptName(SpecialItem item, int upgrade)
	{
		switch (item)
		{
			case SpecialItem.Soldiers: return "SquadFollowPlayer";
			case SpecialItem.Tank:
			case SpecialItem.Turret:
			case SpecialItem.Canon:
			case SpecialItem.Van:
			case SpecialItem.RotoTank:
			case SpecialItem.Sniper: return item + "AI" + upgrade;
			default: return null;
		}
	}

	static float SweptCount(SpecialItem item)
	{
		switch (item)
		{
			case SpecialItem.Turret: return GlobalsVariables.TurretSweepedCount;
			case SpecialItem.Tank: return GlobalsVariables.TankSweepedCount;
			case SpecialItem.Canon: return GlobalsVariables.CanonSweepedCount;
			case SpecialItem.RotoTank: return GlobalsVariables.RotoTankSweepedCount;
			case SpecialItem.Van: return GlobalsVariables.VanSweepedCount;
			case SpecialItem.Bunker: return GlobalsVariables.BunkerSweepedCount;
			case SpecialItem.Sniper: return GlobalsVariables.SniperSweepedCount;
			case SpecialItem.Ruche: return GlobalsVariables.RucheSweepedCount;
			default: return 0;
		}
	}

	static float SweptPercent(SpecialItem item)
	{
		switch (item)
		{
			case SpecialItem.Bomb: return GlobalsVariables.MineSweepedPercent;
			case SpecialItem.Geyser: return GlobalsVariables.GeyserSweepedPercent;
			case SpecialItem.DalleTrap: return GlobalsVariables.DalleTrapSweepedPercent;
			default: return 0;
		}
	}

	public Squad CreateSquadFromSpecialItem(SpecialItem item, int upgrade, int column, int line, string worldTagName, GameObject spawn)
	{
		return CreateSquadFromSpecialItem(item, upgrade, column, line, worldTagName, spawn, -1);
	}

	// The defence item at the spawn object (or the named spawn point): a squad of the defender's team, or null for the
	// items that are no squad (traps, helicopter hive), whose objects then carry their tile index.
	Squad CreateSquadFromSpecialItem(SpecialItem item, int upgrade, int column, int line, string worldTagName, GameObject spawn, int tile)
	{
		Vector3 position = spawn != null ? spawn.transform.position : GameplayHelper.GetSpawnPoint(worldTagName).position;
		Squad squad;
		switch (item)
		{
			case SpecialItem.Tank:
				return Tank.Create(spawn != null ? spawn.name : worldTagName, upgrade);
			case SpecialItem.Turret:
				return Turret.Create(position, upgrade);
			case SpecialItem.Canon:
				return Canon.Create(position, upgrade, column, line);
			case SpecialItem.Bunker:
				return Bunker.Create(position, upgrade);
			case SpecialItem.Soldiers:
				squad = SoldiersManager.Instance.CreateASquadOf(null, TeamInformations.Instance.CurrentEnemyTeam, position, FormationsManager.QuadFormation(4 + 2 * upgrade));
				squad.FirstUnit.AreaToDefend = worldTagName;
				squad.AddAI(AIScriptName(item, upgrade));
				return squad;
			case SpecialItem.Turtle:
				List<Vector3> formation = FormationsManager.QuadFormation(4, 4f);
				squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Turtle" + upgrade), 102, position, formation);
				squad.SquadContainer.AddComponent<TurtleSquad>().Initialize(position, squad, formation);
				return squad;
			case SpecialItem.Van:
			case SpecialItem.RotoTank:
			case SpecialItem.Sniper:
				squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load(item.ToString() + upgrade), TeamInformations.TeamEnemyNoIndex, position);
				squad.FirstUnit.AreaToDefend = worldTagName;
				squad.AddAI(AIScriptName(item, upgrade));
				return squad;
			default:
				// Traps and the helicopter hive: level objects that make their own units.
				GameObject prefab = Resources.Load(item == SpecialItem.Ruche ? "Ruche" + upgrade : item.ToString()) as GameObject;
				GameObject go = (GameObject)Instantiate(prefab, position, Quaternion.identity);
				GameObject terrains = GameObject.Find("terrainsParent");
				if (terrains != null)
					go.transform.parent = terrains.transform;
				go.AddComponent<MacroItemInformation>().MacroTileIndex = tile;
				// The teslas of the map make one group, each arcing to the one of the next tile.
				if (item == SpecialItem.Tesla && terrains != null)
					go.GetComponent<TeslaFieldBehavior>().SetGroup(terrains.transform, tile);
				if (item == SpecialItem.Ruche)
					StartCoroutine(MarkHelicopters(go.GetComponent<HeliTower>(), tile));
				return null;
		}
	}

	// The hive makes its helicopters when it starts: their squads stand for its tile.
	IEnumerator MarkHelicopters(HeliTower hive, int tile)
	{
		yield return null;
		foreach (HeliPigment helicopter in hive.Helicopters)
			helicopter.Squad.MacroItemInformations.MacroTileIndex = tile;
	}

	public void PlayFireworks()
	{
		if (ClassicGameplay.Instance.FadeFireworks != null)
			ClassicGameplay.Instance.FadeFireworks.SetActive(true);
		m_fireworks.Play();
	}

	// The battle is lost: the next transition is a plain fade, whatever the level's weather.
	public void SetEndFade()
	{
		TransitionType = CameraFade.AnimationType.Fade;
	}
}
