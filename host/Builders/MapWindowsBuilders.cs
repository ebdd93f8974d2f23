using System;
using System.Collections.Generic;
using UnityEngine;
using static TactileWarsHost.Builders.AroundBuilders;

namespace TactileWarsHost.Builders
{
	// Windows of the headquarters map ("CreationMap") opened from its front menu: the collection (with the
	// Collection/CollectionBoard prefab), the achievements and their unlock popup, and the ranking's opener
	// (AroundBuilders builds the ranking panel).
	public static class MapWindowsBuilders
	{
		// A front-menu button sending 'function' to the map's LevelCreation.
		static GameObject Opener(GameObject front, GameObject map, string name, string function)
		{
			GameObject go = Button<UIButton>(front, name).gameObject;
			go.AddComponent<UISprite>();
			FlowBuilders.Message(go, map, function);
			return go;
		}

		// The collection window: its boards in a draggable grid, a tab per category, the close button that collects the
		// new cards, the shop button the boards' buy buttons go through; its front-menu button, pressable once a card is owned.
		internal static void Collection(LevelCreation creation, GameObject map, GameObject front)
		{
			GameObject go = Child(map, "Collection", false);
			creation.CollectionMenu = go;
			creation.CollectionUI = go.AddComponent<CollectionManagerUI>();
			CollectionRoot root = go.AddComponent<CollectionRoot>();
			UIDraggablePanel panel = Child<UIDraggablePanel>(go, "Panel");
			panel.gameObject.AddComponent<UIPanel>();
			panel.verticalScrollBar = Child<UIScrollBar>(go, "ScrollBar");
			GridCollection grid = Child<GridCollection>(panel.gameObject, "Grid");
			grid.gameObject.AddComponent<UIGrid>();
			creation.CollectionUI.Grid = grid;
			foreach (CollectionCategory category in Enum.GetValues(typeof(CollectionCategory)))
			{
				CollectionCategoryButton tab = Button<CollectionCategoryButton>(go, "Tab" + category);
				tab.Category = category;
				tab.Grid = grid;
				tab.Thumbnail = tab.gameObject.AddComponent<UISprite>();
				tab.Deco1 = Child<UISprite>(tab.gameObject, "Deco1");
				tab.Deco2 = Child<UISprite>(tab.gameObject, "Deco2");
				tab.DecoCenter = Child<UISprite>(tab.gameObject, "DecoCenter");
				tab.DecoPastille = Child<UISprite>(tab.gameObject, "DecoPastille");
				tab.Outline = Child<UISprite>(tab.gameObject, "Outline");
				tab.progressBar = Child<UISlider>(tab.gameObject, "ProgressBar");
				tab.UnlockedItemIndicator = Child(tab.gameObject, "NewIndicator", false);
			}
			CloseCollectionButton close = Button<CloseCollectionButton>(go, "CollectionCloseButton");
			close.DragPanel = panel;
			close.Root = root;
			FlowBuilders.Message(close.gameObject, close.gameObject, "CloseCollection");
			root.GatlingPopup = Child(go, "GatlingPopup", false);

			Opener(front, map, "CollectionMenuButton", "ShowCollection").AddComponent<CollectionButtonEnabler>();
		}

		// Collection/CollectionBoard: one item's page, with the equip switch (titles, medals, skins) and the button that
		// buys its missing cards.
		internal static GameObject CollectionBoard()
		{
			GameObject go = new GameObject("CollectionBoard");
			CollectionBoard board = go.AddComponent<CollectionBoard>();
			Child<UILabel>(go, "Title");
			CollectionFamePin pin = Button<CollectionFamePin>(go, "EquipSwitch");
			pin.ItemParent = board;
			pin.EquipBG = Child<UISprite>(pin.gameObject, "EquipBG").gameObject;
			pin.ColoredSprite = Child<UISprite>(pin.gameObject, "Colored");
			pin.EquipThumb = Child<UISprite>(pin.gameObject, "EquipThumb").gameObject;
			pin.OffPosition = new Vector3(-40f, 0f, 0f);
			pin.OnPosition = new Vector3(40f, 0f, 0f);
			BuyCardButton buy = Button<BuyCardButton>(go, "BuyButton");
			buy.ItemParent = board;
			buy.BuySprites = Child(buy.gameObject, "BuySprites");
			Child<UILabel>(buy.BuySprites, "Price");
			buy.SpritePrism = Child<UISprite>(buy.BuySprites, "Prism");
			buy.Feedback = Child(buy.gameObject, "Feedback", false);
			FlowBuilders.Message(buy.gameObject, buy.gameObject, "ButtonClic");
			return go;
		}

		// The achievements window: its list (chgt/PanelDiary, filled by SuccesManagerUI on the first opening) with a tab per
		// category, the close button, the boards it fills the list with, and its front-menu button.
		internal static void Succes(LevelCreation creation, GameObject map, GameObject front)
		{
			GameObject go = Child(map, "SuccesPanel", false);
			creation.SuccesMenu = go.AddComponent<UIPanel>();
			SuccesManagerUI ui = go.AddComponent<SuccesManagerUI>();
			GameObject diary = Path(go, "chgt/PanelDiary");
			diary.AddComponent<UIPanel>();
			diary.AddComponent<UIDraggablePanel>();
			SuccesGridManager grid = Child<SuccesGridManager>(diary, "Grid");
			grid.gameObject.AddComponent<UIGrid>();
			grid.AttBtn = SuccesTab(go, grid, SuccesCat.Attack);
			grid.DefBtn = SuccesTab(go, grid, SuccesCat.Defence);
			grid.ProBtn = SuccesTab(go, grid, SuccesCat.Progress);
			(grid.AttBtn.other_1, grid.AttBtn.other_2) = (grid.DefBtn, grid.ProBtn);
			(grid.DefBtn.other_1, grid.DefBtn.other_2) = (grid.AttBtn, grid.ProBtn);
			(grid.ProBtn.other_1, grid.ProBtn.other_2) = (grid.AttBtn, grid.DefBtn);
			ui.CloseButton = Button<UIButton>(go, "SuccesCloseButton");
			FlowBuilders.Message(ui.CloseButton.gameObject, map, "HideSucces");
			// The boards' prefabs, kept out of the scene's life.
			GameObject prefabs = Child(go, "Prefabs", false);
			ui.SuccesBoard = SuccesBoard(prefabs, "SuccesBoard");
			ui.MetaSuccesBoard = SuccesBoard(prefabs, "MetaSuccesBoard");

			Opener(front, map, "SuccesMenuButton", "ShowSucces");
			SuccesPopup();
		}

		static SuccesCatergoryButton SuccesTab(GameObject parent, SuccesGridManager grid, SuccesCat category)
		{
			SuccesCatergoryButton tab = Button<SuccesCatergoryButton>(parent, "Tab" + category);
			tab.Category = category;
			tab.Grid = grid;
			tab.Thumbnail = tab.gameObject.AddComponent<UISprite>();
			tab.IconSprite = Child<UISprite>(tab.gameObject, "Icon");
			tab.IconSpriteBorder = Child<UISprite>(tab.gameObject, "IconBorder");
			tab.Outline = Child<UISprite>(tab.gameObject, "Outline");
			tab.ProgressBar_BG = Child<UISprite>(tab.gameObject, "ProgressBG");
			tab.ProgressBar_FG = Child<UISprite>(tab.gameObject, "ProgressFG");
			tab.UnlockedItemIndicator = Child(tab.gameObject, "NewIndicator", false);
			return tab;
		}

		// One achievement's board: title, description, steps' stars, progress, rewards and the button that collects them.
		static GameObject SuccesBoard(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			SuccessUIContainer board = go.AddComponent<SuccessUIContainer>();
			board.Title = Child<UILabel>(go, "Title");
			board.Description = Child<UILabel>(go, "Description");
			board.RewardButton = Button<UIButton>(go, "RewardButton");
			FlowBuilders.Message(board.RewardButton.gameObject, go, "GetReward");
			board.RewardGrid = Child<UIGrid>(go, "RewardGrid");
			board.StepsParent = Child(go, "Steps");
			for (int i = 1; i <= 4; i++)
				Child<UISprite>(Child(board.StepsParent, "Step0" + i), "Star");
			board.RewardCountLabel = Child<UILabel>(go, "RewardCount");
			board.XPRewardObj = Child<UILabel>(go, "XP").gameObject;
			board.SCRewardObj = Child<UISprite>(go, "SC").gameObject;
			Child<UILabel>(board.SCRewardObj, "Label");
			board.HCRewardObj = Child<UISprite>(go, "HC").gameObject;
			Child<UILabel>(board.HCRewardObj, "Label");
			board.MineRewardObj = Child<UISprite>(go, "Mine").gameObject;
			board.GeyserObj = Child<UISprite>(go, "Geyser").gameObject;
			board.Tank1Obj = Child<UISprite>(go, "Tank1").gameObject;
			board.Tank2Obj = Child<UISprite>(go, "Tank2").gameObject;
			board.Tank3Obj = Child<UISprite>(go, "Tank3").gameObject;
			board.Soldier1Obj = Child<UISprite>(go, "Soldier1").gameObject;
			board.Soldier2Obj = Child<UISprite>(go, "Soldier2").gameObject;
			board.Soldier3Obj = Child<UISprite>(go, "Soldier3").gameObject;
			board.Turret3Obj = Child<UISprite>(go, "Turret3").gameObject;
			board.Card = Child<UISprite>(go, "Card").gameObject;
			board.FinishObj = Child(go, "Finish");
			Child<UILabel>(board.FinishObj, "Label");
			board.IconAtt = Child(go, "IconAtt");
			board.IconDef = Child(go, "IconDef");
			board.IconPro = Child(go, "IconPro");
			board.XSprite = Child<UISprite>(go, "X").gameObject;
			board.RewardRect = Child(go, "RewardRect");
			board.ProgressBar = Child<UISlider>(go, "ProgressBar");
			board.ProgressLabel = Child<UILabel>(go, "ProgressLabel");
			return go;
		}

		// The popup shown when an achievement unlocks: a root of its own, which its listener keeps from scene to scene
		// (the copy that the map's next loading makes takes itself away).
		static void SuccesPopup()
		{
			GameObject root = new GameObject("SuccesPopupRoot");
			SuccesPanelEventListener listener = Child<SuccesPanelEventListener>(root, "SuccesPopup");
			listener.Root = root;
			listener.SuccesTitle = Child<UILabel>(listener.gameObject, "Title");
			listener.SuccesDesc = Child<UILabel>(listener.gameObject, "Description");
			listener.BorderToTint = Child<UISprite>(listener.gameObject, "Border");
			SpriteAnimable animable = Child<SpriteAnimable>(listener.gameObject, "Visual");
			foreach (string animation in new[] { "Show", "Hide" })
				animable.Animations.Add(new SpriteAnimableAnimation { Name = animation });
		}

		// The ranking's front-menu button (AroundBuilders builds the panel).
		internal static void RankingOpener(GameObject map, GameObject front)
		{
			Opener(front, map, "RankingMenuButton", "ShowRanking");
		}
	}
}
