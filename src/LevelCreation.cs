using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The player's headquarters map ("CreationMap" scene): loads the player, shows his money and keys,
// lets him drag defence items onto his tiles and opens the shop, collection and ranking menus.
public class LevelCreation : MacroLevelCommon
{
	public enum LevelCreationState
	{
		Idle,
		Dragging,
		ChooseDifficulty,
		ValidateTerritory,
		Menu,
	}

	public static new LevelCreation Instance;
	public static bool ShowFade = false;

	public LevelCreationState State = LevelCreationState.Idle;
	public int CostMax = 100;
	public bool BlockMapModification;
	public bool DarkMoney;
	public Inventory Inventory;

	public UILabel MoneyLabel;
	public UILabel PrismLabel;
	public UILabel KeysLabel;
	public GameObject FrontMenu;
	public GameObject CollectionMenu;
	public GameObject ShopMenu;
	public GameObject WorkshopMenu;
	public RankingPanelController RankingPanel;
	public UIPanel SuccesMenu;
	public CollectionManagerUI CollectionUI;
	public GameObject DebriefItemsParent;
	public DefenderScore Debrief;
	public CreationCameraUpdater CameraUpdater;

	// Back button on the map leaves the game.
	public static void CheckApplicationQuit()
	{
		if (BackButtonHelper.IsBackDown())
			Application.Quit();
	}

	// An interstitial ad is shown every third finished fight.
	public static void RefreshInterstitialCount()
	{
		PlayerPrefs.SetInt("InterstitialCount", 3);
	}

	// A pillaged item grows back on its tile.
	public static void TileItemRespawn(GameObject item, float delay)
	{
		Vector3 scale = item.transform.localScale;
		item.transform.localScale = Vector3.zero;
		TweenScale tween = TweenScale.Begin(item, 0.3f, scale);
		tween.from = Vector3.zero;
		tween.delay = delay;
	}

	void Awake()
	{
		Instance = this;
		MacroLevelCommon.Instance = this;
	}

	void Start()
	{
		if (ShowFade)
			CameraFade.ShowFade(CameraFade.AnimationType.UnFade);
		ShowFade = false;
		if (GameTools.Player == null)
			NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), PlayerPulled);
		else
			OnPlayerReady();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
		if (MacroLevelCommon.Instance == this)
			MacroLevelCommon.Instance = null;
	}

	void PlayerPulled(HttpServiceJSONCall.ConnectionState state, SimpleJSON.JSONNode node)
	{
		if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			return;
		GameTools.Player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node);
		OnPlayerReady();
	}

	void OnPlayerReady()
	{
		NetworkPlayer player = GameTools.Player;
		if (player.Collection == null)
		{
			player.Collection = new CollectionManager();
			player.Collection.Initialise(player.CollectionRawData);
		}
		player.CheckGiftCode();
		Inventory = player.Inventory != null ? new Inventory(player.Inventory) : new Inventory();
		LoadMap(new MapDescription(player.LevelDescription));
		UpdateInventoryCount(Inventory.inventoryTotalCount);
		// A new player's map, never saved, is the one his headquarters shows him: saved, so that an attacker finds it.
		if (string.IsNullOrEmpty(player.LevelDescription))
			SaveLevel(false, null);
		SpawnPillagingPieces(player.PillagingPieces1, 0);
		SpawnPillagingPieces(player.PillagingPieces2, 1);
		if (CollectionUI != null)
			CollectionUI.Initialise(null);
		// The mercenary bar shows the mercenaries of the player's collection.
		foreach (MercenarySelector selector in GetComponentsInChildren<MercenarySelector>(true))
			selector.gameObject.SetActive(CollectionManager.HasItem(selector.MercenaryIndex));
		if (SuccesManager.Instance != null)
		{
			SuccesManager.Instance.ReadDescription();
			SuccesManager.Instance.PauseSuccesOnly = false;
		}
		// Games played against the player's map since he last looked.
		Debrief = new DefenderScore();
		Debrief.DebriefItemsParent = DebriefItemsParent;
		if (DebriefItemsParent != null)
		{
			Debrief.ReceiveUnviewedGame(player.UnviewedGame);
			// Seen once: the map shown again lists them from the disk.
			player.UnviewedGame = null;
		}
		ColorTool.SetColorForCreationMap();
		MusicsManager.Instance.PlayNormalMusic(Application.loadedLevelName);
		RefreshLabels();
		// The loading screen that brought the map (LoadingScreen.LoadLevel("CreationMap")) waits for it to be ready.
		if (LoadingScreen.Instance != null)
			StartCoroutine(LoadingScreen.Instance.EndLoading());
	}

	// Puts the saved items back on their tiles.
	void LoadMap(MapDescription map)
	{
		foreach (AreaBehavior area in Areas)
		{
			AreaDescription description = map.GetArea(area.AreaId);
			area.SubId = description != null ? description.Difficulty : 1;
			if (description == null)
				continue;
			for (int i = 0; i < description.Items.Count && i < area.Tiles.Count; ++i)
			{
				ItemInfos infos = description.Items[i] == 0 ? null : MacroItemInfos.Instance.Items.Find(item => item.Index == description.Items[i] - 1);
				if (infos == null)
					continue;
				GameObject go = GameObjectExtension.Instantiate("Macro3/MacroDropableItem", area.Tiles[i].transform.position, Quaternion.identity);
				go.GetComponent<MacroDropableItem>().ItemInfos = infos;
				infos.CurrentCount++;
				GenericTool.SetParentNGUI(go, area.Tiles[i].gameObject);
			}
			area.UpdateCost();
		}
	}

	// Coins left by attackers in the capture circles of each territory (circle 0 and 1), to be picked up.
	void SpawnPillagingPieces(Dictionary<int, int> pieces, int circleIndex)
	{
		if (pieces == null)
			return;
		foreach (KeyValuePair<int, int> territory in pieces)
		{
			AreaBehavior area = Areas.Find(a => a.AreaId == territory.Key);
			if (area == null || territory.Value <= 0 || area.Tiles.Count <= circleIndex)
				continue;
			TileMacro tile = area.Tiles[circleIndex];
			GameObject go = GameObjectExtension.Instantiate("Macro3/PillagingPiece", tile.transform.position, Quaternion.identity);
			PillagingPieceMacro piece = go.GetComponent<PillagingPieceMacro>();
			piece.PiecesCount = territory.Value;
			piece.CircleIndex = circleIndex;
			piece.Area = area;
			piece.TileID = tile.Index;
			tile.PillagingPiece = piece;
			GenericTool.SetParentNGUI(go, tile.gameObject);
		}
	}

	void Update()
	{
		InputsManager.Instance.Update();
		if (CameraUpdater != null)
			CameraUpdater.ManualUpdate();
		// Once the tech tree allows it, each area shows its difficulty selector.
		if (GlobalsVariables.EnableDifficultyChange && GameTools.Player != null)
			foreach (AreaBehavior area in Areas)
				if (area.DifficultySelector == null)
					area.CreateTerritoryButtons(true);
		if (GameTools.Player != null && GameTools.Player.Collection != null)
			GameTools.Player.Collection.Update();
		// The gold and XP left to add by a scoring or an achievement's reward (ScoringLevel's), less what was already added.
		if (GameTools.Player != null && (ScoringLevel.MedalToAdd != ScoringLevel.MedalAlreadyAdded || ScoringLevel.XPToAdd != ScoringLevel.XPAlreadyAdded))
		{
			StartCoroutine(AddPlayerMoney(ScoringLevel.MedalToAdd - ScoringLevel.MedalAlreadyAdded, ScoringLevel.XPToAdd - ScoringLevel.XPAlreadyAdded, 0f, true));
			ScoringLevel.MedalToAdd = ScoringLevel.MedalAlreadyAdded = ScoringLevel.XPToAdd = ScoringLevel.XPAlreadyAdded = 0;
		}
		CheckApplicationQuit();
	}

	void RefreshLabels()
	{
		NetworkPlayer player = GameTools.Player;
		if (player == null)
			return;
		if (MoneyLabel != null)
			MoneyLabel.text = ((int)player.Money).ToString();
		if (PrismLabel != null)
			PrismLabel.text = player.HardCurrency.ToString();
		if (KeysLabel != null)
			KeysLabel.text = player.Keys.ToString();
	}

	public IEnumerator AddPlayerMoney(int amount, int xp, float delay, bool save)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		GameTools.Player.Xp += xp;
		if (save && xp != 0)
			NetworkWrapper.Instance.UpdatePlayerXP(GameTools.Player.Level, GameTools.Player.Xp);
		ModifyPlayerMoney(amount, save, true);
	}

	// Prisms given by a booster: the server counted them already.
	public IEnumerator AddPlayerPrism(int amount, int xp, float delay)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		GameTools.Player.Xp += xp;
		ModifyPlayerHardMoney(amount);
	}

	public void ModifyPlayerMoney(int amount, bool save, bool animate)
	{
		GameTools.Player.Money.AddValue(amount);
		if (save)
			NetworkWrapper.Instance.UpdatePlayerMoney((int)GameTools.Player.Money);
		if (animate && MoneyLabel != null)
			GenericTool.TweenBumpBounce(MoneyLabel.gameObject, 0.15f, 1f, 0.9f);
		RefreshLabels();
	}

	public void ModifyPlayerHardMoney(int amount)
	{
		GameTools.Player.HardCurrency += amount;
		RefreshLabels();
	}

	public void UpdateKeys()
	{
		RefreshLabels();
	}

	// Items given (achievement rewards...) or taken off the map: their entries of the item bar show again, or hide with none left.
	public void UpdateInventoryCount(Dictionary<ItemInfos, int> newItems)
	{
		foreach (ItemSelector selector in GetComponentsInChildren<ItemSelector>(true))
		{
			if (selector.ItemInfos != null && newItems.ContainsKey(selector.ItemInfos))
				selector.gameObject.SetActive(Inventory.GetRemainingItem(selector.ItemInfos) > 0);
		}
	}

	public void StartDragging(GameObject item)
	{
		State = LevelCreationState.Dragging;
	}

	// The item bar shows what the map now leaves of each item.
	public void EndDragging()
	{
		State = LevelCreationState.Idle;
		UpdateInventoryCount(Inventory.inventoryTotalCount);
	}

	// The league's ranking: its elo/rank curve and its best players, then the panel.
	public IEnumerator AskLeagueRanking(int leagueID)
	{
		if (RankingPanel == null)
			yield break;
		ShowMenu(RankingPanel.gameObject);
		RankingPanel.GetCurveElo(leagueID);
		bool received = false;
		NetworkWrapper.Instance.GetTopsByLeague((state, node) =>
		{
			if (state.Status != HttpServiceJSONCall.ConnectionStateStatus.Error)
				RankingPanel.PreloadLeague(node["list"].AsArray);
			received = true;
		}, leagueID, 50);
		while (!received)
			yield return null;
		yield return StartCoroutine(RankingPanel.PopulatePanelEnumerator(leagueID));
	}

	public void ShowFriendsRanking(int leagueID)
	{
		ShowMenu(RankingPanel != null ? RankingPanel.gameObject : null);
		if (RankingPanel != null)
			RankingPanel.PopulatePanelFriends();
	}

	public void CollectionToShop()
	{
		SetActive(CollectionMenu, false);
		SetActive(ShopMenu, true);
	}

	public void ShopToCollection()
	{
		SetActive(ShopMenu, false);
		SetActive(CollectionMenu, true);
	}

	public void ShopToWorkshop()
	{
		SetActive(ShopMenu, false);
		SetActive(WorkshopMenu, true);
	}

	public void HideCollection()
	{
		SetActive(CollectionMenu, false);
		State = LevelCreationState.Idle;
	}

	// The front menu's collection button.
	public void ShowCollection()
	{
		ShowMenu(CollectionMenu);
		foreach (CollectionCategoryButton tab in CollectionMenu.GetComponentsInChildren<CollectionCategoryButton>())
			tab.VerifyUnlockedCollection();
	}

	// The front menu's achievements button: the list is made on the first opening, on the category with an unlocked one.
	public void ShowSucces()
	{
		ShowMenu(SuccesMenu.gameObject);
		SuccesGridManager grid = SuccesMenu.GetComponentInChildren<SuccesGridManager>();
		if (grid.Containers == null)
			SuccesMenu.GetComponent<SuccesManagerUI>().PopulatePanel(SuccesMenu);
		grid.ShowCategory(SuccesManager.Instance.GetUnlockedInCategory());
	}

	public void HideSucces()
	{
		HideMenu(SuccesMenu.gameObject);
	}

	// The front menu's ranking button: once its plates have started, the player's league is asked for.
	public void ShowRanking()
	{
		ShowMenu(RankingPanel.gameObject);
		StartCoroutine(SelectPlayerLeague());
	}

	IEnumerator SelectPlayerLeague()
	{
		yield return null;
		PlateButton.TimerRankingOpen = Time.realtimeSinceStartup;
		RankingPanel.InitializePlates();
		RankingPanel.CallAwake();
	}

	public void HideRanking()
	{
		HideMenu(RankingPanel.gameObject);
	}

	void HideMenu(GameObject menu)
	{
		SetActive(menu, false);
		State = LevelCreationState.Idle;
		OnHideFrontMenu();
	}

	public void OnHideFrontMenu()
	{
		SetActive(FrontMenu, true);
		RefreshLabels();
	}

	void ShowMenu(GameObject menu)
	{
		State = LevelCreationState.Menu;
		SetActive(FrontMenu, false);
		SetActive(menu, true);
	}

	static void SetActive(GameObject go, bool active)
	{
		if (go != null)
			go.SetActive(active);
	}
}
