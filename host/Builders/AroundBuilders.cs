/*
 * Builds the game's non-battle scenes and their prefabs in code and hands each builder to Engine
 * under a scene name or a "Resources/..." path. Each builder creates a GameObject tree with Child,
 * Path and Button, attaches the game's components, and fills their fields directly or from CSV and
 * JSON text assets read through Resources.Load. Prefab builders often load other prefabs by the
 * same path without the "Resources/" prefix: BuildMacroBooster loads "Macro3/BoosterReward", which
 * is registered here as "Resources/Macro3/BoosterReward". Persistent singletons are made only when
 * no object of their name exists. Translations also installs the static UILabel.Localize delegate
 * that every label uses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The game around the battle: the title screen ("Intro", the scene the Splash loads), the headquarters map
	// ("CreationMap"), the intro video, the versus splash, the loading screen, the empty relay scene, the attacked
	// player's map ("LevelAttack") and the scoring screen, with the prefabs these scenes instantiate.
	public static class AroundBuilders
	{
		/// <summary>
		/// Only hands factories to Engine; the MacroBooster, BoosterReward, RankingEntry and
		/// LittleExplosion builders resolve each other through Resources.Load with these same
		/// paths, minus the "Resources/" prefix.
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene("Intro", BuildIntro);
			Engine.RegisterScene("CreationMap", BuildCreationMap);
			Engine.RegisterScene("Video", () => new GameObject("VideoManager").AddComponent<VideoManager>());
			Engine.RegisterScene("VersusScene", BuildVersus);
			Engine.RegisterScene("Loading", BuildLoading);
			Engine.RegisterScene("Empty_Scene", () => new GameObject("EmptySceneControler").AddComponent<EmptySceneControler>());
			// The two children exist before RootLoading is added. Unity runs Awake inside
			// AddComponent on an active object, so RootLoading's Awake can already see them.
			Engine.RegisterPrefab("Resources/RootLoading", () =>
			{
				GameObject go = new GameObject("RootLoading");
				Child(go, "loadArrow");
				Child(go, "TurretDady");
				return go.AddComponent<RootLoading>().gameObject;
			});
			Engine.RegisterPrefab("Resources/Feedbacks/newItemPastille", () => new GameObject("newItemPastille").AddComponent<NewPastilleBehavior>().gameObject);
			Engine.RegisterScene("Scoring", BuildScoring);
			Engine.RegisterScene("LevelAttack", BuildLevelAttack);
			Engine.RegisterPrefab("Resources/Macro3/TrainingButton", () => new GameObject("TrainingButton").AddComponent<AttackMyselfButton>().gameObject);
			Engine.RegisterPrefab("Resources/Macro3/MacroDropableItem", BuildMacroItem);
			Engine.RegisterPrefab("Resources/Macro3/UIDropableItem", BuildDropableItem);
			Engine.RegisterPrefab("Resources/Macro3/DebriefItem", BuildDebriefItem);
			Engine.RegisterPrefab("Resources/Territories/DifficultySelector", HeadquartersBuilders.DifficultySelector);
			Engine.RegisterPrefab("Resources/Ranking/RankingEntry", () => RankingEntry(null));
			Engine.RegisterPrefab("Resources/Macro3/MacroBooster", BuildMacroBooster);
			// The boosters' art (MacroBooster.loadTexture), blank.
			foreach (string texture in new[] { "Booster_Free_Bronze", "Booster_Random_Silver", "Booster_Random_Gold", "Booster_Random_Platinium", "Booster_Cat_Prog", "Booster_Cat_Mercs", "Booster_Cat_Custom", "Booster_Cat_Boss" })
				Engine.RegisterAsset("Resources/Boosters/" + texture, () => new Texture2D(1, 1) { name = texture });
			Engine.RegisterPrefab("Resources/Macro3/BoosterReward", () => new GameObject("BoosterReward").AddComponent<MapCreationBoosterReward>().gameObject);
			Engine.RegisterPrefab("Resources/Macro3/PillagingPiece", BuildPillagingPiece);
			Engine.RegisterPrefab("Resources/Collection/CollectionBoard", MapWindowsBuilders.CollectionBoard);
			// FlowBuilders.Message gets each button, the ShopBuyKey root and a method name.
			// ShopValidationKey, which sits on that root, is added last.
			Engine.RegisterPrefab("Resources/Shop/ShopBuyKey", () =>
			{
				GameObject go = new GameObject("ShopBuyKey");
				FlowBuilders.Message(Child(go, "ValidateButton"), go, "OnValidateClicked");
				FlowBuilders.Message(Child(go, "CancelButton"), go, "OnCancelClicked");
				return go.AddComponent<ShopValidationKey>().gameObject;
			});
			Engine.RegisterPrefab("Resources/MicroPiece", () => BuildPiece("MicroPiece"));
			Engine.RegisterPrefab("Resources/MicroXP", () => BuildPiece("MicroXP"));
			// Child<T> returns the InGameCollectionCard on the "Card" child, so the code climbs to
			// its parent to return the ScoreCollectionCard root as the prefab.
			Engine.RegisterPrefab("Resources/Collection/ScoreCollectionCard", () => Child<InGameCollectionCard>(new GameObject("ScoreCollectionCard"), "Card").transform.parent.gameObject);
			Engine.RegisterPrefab("Resources/ArcadeToCreationMap", () => new GameObject("ArcadeToCreationMap"));
		}

		/// <summary>
		/// Assigning transform.parent keeps the new object's world pose, so a child made under a
		/// parent that has already been moved or scaled gets compensating local values. Passing
		/// active = false deactivates the child and everything later made under it.
		/// </summary>
		internal static GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Returns the component rather than the object, which is why callers reach the object
		/// through .gameObject.
		/// </summary>
		internal static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		// Title screen: IntroAnimRoot/Code holds the SceneIntro (found by the Splash) and the scene loader that
		// preloads the creation map for a returning player.
		static void BuildIntro()
		{
			GameObject root = new GameObject("IntroAnimRoot");
			GameObject code = Child(root, "Code");
			SceneIntro intro = code.AddComponent<SceneIntro>();
			// The loader sits on the same Code object as SceneIntro. The Start button below sends
			// its message to this object.
			intro.sceneLoader = code.AddComponent<SceneManager>();

			// UIRoot starts inactive, so its Animator and the Start button under it stay hidden
			// until something activates UIRoot.
			intro.UIRoot = Child(root, "UIRoot", false);
			intro.UIRoot.AddComponent<Animator>();
			FlowBuilders.Message(Child(intro.UIRoot, "Start"), code, "StartClicked");
			intro.ToolTips = Child(root, "ToolTips");
			Child<UILabel>(intro.ToolTips, "Label");
			intro.ToolTipTimer = Child(root, "ToolTipTimer");
			intro.LoadingRoot = Child(root, "LoadingRoot");
			// No loading wheels are built, so the list stays empty.
			intro.LoadingWheels = new List<GameObject>();
			intro.ButtonFacebook = Child(root, "ButtonFacebook");
			intro.ButtonFacebookLoggedIn = Child(root, "ButtonFacebookLoggedIn", false);
			intro.ButtonGPGLoggedIn = Child<UIButton>(root, "ButtonGPGLoggedIn");
			intro.ButtonGPGLoggedIn.gameObject.AddComponent<UITexture>();

			// The TexturesModifier object starts inactive; TeamColourBuilders.TeamColours fills
			// its component while it is still off.
			intro.TextureModifier = Child(root, "TexturesModifier", false);
			TeamColourBuilders.TeamColours(intro.TextureModifier.AddComponent<TexturesModifier>());
		}

		// Headquarters map. Its content waits under CreationMapRoot until the scene loader activates it
		// (SceneIntro after the title screen, or the root's own SceneManager when loaded on its own).
		static void BuildCreationMap()
		{
			GameObject root = new GameObject("CreationMapRoot");
			root.AddComponent<SceneManager>();
			// These singletons are made at the top level, not under CreationMapRoot. Persistent
			// skips Achievements and Shop when an object of the same name already exists, and
			// Translations skips when the tagged object exists. Reloading the map therefore does
			// not duplicate them.
			Achievements();
			Shop();
			Translations();
			Camera camera = Child<Camera>(root, "Camera");
			camera.gameObject.tag = "MainCamera";
			// Only the size is set here. The camera's projection keeps its default.
			camera.orthographicSize = 4f;

			// Map is made inactive, so Unity holds back the Awake of LevelCreation and of every
			// component below until activation. By then every field assigned below is already set.
			GameObject map = Child(root, "Map", false);
			LevelCreation creation = map.AddComponent<LevelCreation>();
			TechTreeBuilders.Tree();
			creation.WorkshopMenu = TechTreeBuilders.Workshop(map);
			MacroItemInfos items = map.AddComponent<MacroItemInfos>();
			items.Items = MacroItems();
			map.AddComponent<DisabledManager>();
			map.AddComponent<MercenariesManager>().Mercenaries = Mercenaries();
			GameObject front = Child(Child(map, "Root_Front"), "FrontUI");
			creation.FrontMenu = front;
			creation.MoneyLabel = Child<UILabel>(front, "MoneyLabel");
			creation.PrismLabel = Child<UILabel>(front, "PrismLabel");
			creation.KeysLabel = Child<UILabel>(front, "KeysLabel");
			// The three pastille roots are empty anchors under the front menu.
			foreach (string pastille in new[] { "DebriefPastilleRoot", "CollecPastilleRoot", "SuccesPastilleRoot" })
				Child(front, pastille);
			creation.ShopMenu = ShopBuilders.CreationMap(map, front);
			creation.DebriefItemsParent = Child(map, "DebriefItems");
			MapWindowsBuilders.Collection(creation, map, front);
			MapWindowsBuilders.Succes(creation, map, front);
			creation.RankingPanel = Ranking(map);
			MapWindowsBuilders.RankingOpener(map, front);
			WorkshopBuilders.Map(map, creation);
			Boosters(map);
			Options(map);
			// Builds Level1 and Level2, which Area places at x = 600 and x = 1200.
			for (int areaId = 1; areaId <= 2; areaId++)
				Area(map, areaId);
			ColorWarBuilders.Build(map, front);
			HeadquartersBuilders.Build(root, map, creation);
			// The workshop's menu keeps its own unit scale: its preview's cameras and view are laid out in world units.
			creation.WorkshopMenu.transform.localScale = Vector3.one * 100f;
		}

		// Where bought boosters come to be opened.
		static void Boosters(GameObject map)
		{
			GameObject go = Child(map, "BoosterArea");
			// The tag is the only thing set on the object itself; the BoosterArea fields below
			// point to children made here.
			go.tag = "BoosterMacroManager";
			BoosterArea area = go.AddComponent<BoosterArea>();
			area.LeftAnchor = Child(go, "LeftAnchor");
			area.BottomLeftAnchor = Child(go, "BottomLeftAnchor");
			area.CenterAnchor = Child(go, "CenterAnchor");
			area.Grey = Child<UITexture>(go, "Grey").gameObject;
			area.CollectionButton = Child<UISprite>(go, "CollectionButton").gameObject;
			area.DoubleLabel = Child<UILabel>(go, "DoubleLabel").gameObject;
			area.DoubleLabel.AddComponent<SpriteAnimable>();
			// Loads the MacroBooster prefab registered in Register, which BuildMacroBooster
			// builds.
			area.MacroBoosterPrefab = (GameObject)Resources.Load("Macro3/MacroBooster");
		}

		static GameObject BuildMacroBooster()
		{
			GameObject go = new GameObject("MacroBooster");
			go.AddComponent<UIButton>();
			go.AddComponent<BoxCollider>();
			go.AddComponent<SpriteAnimable>();
			MacroBooster booster = go.AddComponent<MacroBooster>();
			booster.Visual = Child<UITexture>(go, "Visual");
			// Loads the BoosterReward prefab registered in Register and keeps its
			// MapCreationBoosterReward component rather than the object.
			booster.MacroBoosterRewardPrefab = ((GameObject)Resources.Load("Macro3/BoosterReward")).GetComponent<MapCreationBoosterReward>();
			// The booster is both the source and the target, so a click on it goes to "OnClic" on
			// its own object.
			FlowBuilders.Message(go, go, "OnClic");
			return go;
		}

		// Coins an attacker left in a capture circle of the player's territory; its animations make them jump when picked.
		static GameObject BuildPillagingPiece()
		{
			GameObject go = new GameObject("PillagingPiece");
			go.AddComponent<BoxCollider>();
			PillagingPieceMacro piece = go.AddComponent<PillagingPieceMacro>();
			piece.SpriteAnimable = go.AddComponent<SpriteAnimable>();
			GameObject group = Child(go, "Visuals");
			// Five coins, Coin0 to Coin4, under one Visuals group.
			piece.Visuals = new UISprite[5];
			for (int i = 0; i < piece.Visuals.Length; i++)
				piece.Visuals[i] = Child<UISprite>(group, "Coin" + i);
			// Click0 and Click1 each get one part per coin, each with an empty SpritePartCurve for
			// its angle: 2 animations × 5 coins give 10 parts.
			foreach (string name in new[] { "Click0", "Click1" })
			{
				SpriteAnimableAnimation animation = new SpriteAnimableAnimation { Name = name };
				foreach (UISprite coin in piece.Visuals)
					animation.AnimableParts.Add(new SpritePartAnimable { Part = coin.gameObject, Angle = new SpritePartCurve() });
				piece.SpriteAnimable.Animations.Add(animation);
			}
			return go;
		}

		// The options window: sound and music switches, the game's version and the player's gift code.
		static void Options(GameObject map)
		{
			// The window is built inactive, and its Offline container is inactive too.
			GameObject go = Child(map, "Options", false);
			OptionMenu options = go.AddComponent<OptionMenu>();
			options.SoundFXObject = Child(go, "SoundFX");
			Child<ToogleButtonVisual>(options.SoundFXObject, "Toggle");
			options.MusicObject = Child(go, "Music");
			Child<ToogleButtonVisual>(options.MusicObject, "Toggle");
			options.ReplayObject = Child(go, "Replay");
			options.CreditsObject = Child(go, "Credits");
			options.FacebookContainer = Child(go, "Facebook");
			options.OfflineContainer = Child(go, "Offline", false);
			options.CloseButton = Child<UIButton>(go, "Close");
			options.CrossCodeLabel = Child<UILabel>(go, "GiftCode");
			options.VersionLabel = Child<UILabel>(go, "Version");
		}

		// The ranking window, closed until the front menu opens it: the league plates (the last one the friends'), the list
		// of the league's best players, the player's own line and the close button.
		static RankingPanelController Ranking(GameObject map)
		{
			GameObject go = Child(map, "RankingTweenPanel", false);
			RankingPanelController panel = go.AddComponent<RankingPanelController>();
			panel.RankingEntryPrefab = (GameObject)Resources.Load("Ranking/RankingEntry");
			panel.ListPanel = Child<UIPanel>(go, "ListPanel");
			panel.ListPanel.gameObject.AddComponent<UIDraggablePanel>();
			panel.Grid = Child<UIGrid>(panel.ListPanel.gameObject, "Grid");
			panel.LoadingParent = Child(go, "Loading");
			panel.OutOfListPersoContainer = Child(go, "OutOfList");
			// The player's own line, used when they fall outside the listed players, is a full
			// RankingEntry nested in OutOfList.
			RankingEntry(panel.OutOfListPersoContainer);
			panel.CloseButton = Child<UIButton>(go, "CloseButton");
			// The close button sends "HideRanking" to the map object, not to the panel.
			FlowBuilders.Message(panel.CloseButton.gameObject, map, "HideRanking");
			panel.PlateLeague = new List<PlateButton>();
			for (int league = 0; league < 5; league++)
			{
				PlateButton plate = Child<PlateButton>(go, "Plate" + league);
				plate.gameObject.AddComponent<UISprite>();
				FlowBuilders.Message(plate.gameObject, plate.gameObject, "OnClic");
				Child(plate.gameObject, "outline_BG", false);
				plate.Indicator = Child(plate.gameObject, "Indicator");
				plate.Indicator.AddComponent<UISprite>();
				// Plates 0 to 3 carry league ids 0 to 3; the fifth plate, index 4, gets -1.
				plate.LeagueID = league < 4 ? league : -1;
				panel.PlateLeague.Add(plate);
			}
			// Each plate needs all five plates, itself included. This runs as a second pass,
			// because the later plates do not exist while the first ones are being built.
			foreach (PlateButton plate in panel.PlateLeague)
			{
				plate.Plate1 = panel.PlateLeague[0];
				plate.Plate2 = panel.PlateLeague[1];
				plate.Plate3 = panel.PlateLeague[2];
				plate.Plate4 = panel.PlateLeague[3];
				plate.Plate5 = panel.PlateLeague[4];
			}
			return panel;
		}

		static GameObject RankingEntry(GameObject parent)
		{
			// A null parent makes a free-standing root, which is the prefab form registered in
			// Register. Otherwise the entry is nested under the given parent.
			GameObject go = parent != null ? Child(parent, "RankingEntry") : new GameObject("RankingEntry");
			RankingUIEntryContainer entry = go.AddComponent<RankingUIEntryContainer>();
			entry.RankLabel = Child<UILabel>(go, "Rank");
			entry.NameLabel = Child<UILabel>(go, "Name");
			entry.EloLabel = Child<UILabel>(go, "Elo");
			entry.TitleLabel = Child<UILabel>(go, "Title");
			entry.ColorSprite = Child<UISprite>(go, "Color");
			entry.VariationSprite = Child<UISprite>(go, "Variation");
			// Four medal sprites, Medal0 to Medal3, appended to the list the container already
			// holds.
			for (int i = 0; i < 4; i++)
				entry.MedalSprites.Add(Child<UISprite>(go, "Medal" + i));
			entry.InviteFriends = Child(go, "InviteFriends", false);
			entry.InviteFriendsHC = Child(go, "InviteFriendsHC", false);
			return go;
		}

		// The attacked player's map: his areas, each offering to attack it.
		static void BuildLevelAttack()
		{
			GameObject root = new GameObject("LevelAttackRoot");
			Camera camera = Child<Camera>(root, "Camera");
			camera.gameObject.tag = "MainCamera";
			// Map stays inactive until the end, so LevelAttack, MacroItemInfos and the areas wake
			// only once they are complete. Each Area activates itself, but stays inactive in the
			// hierarchy until this parent is turned on.
			GameObject map = Child(root, "Map", false);
			map.AddComponent<LevelAttack>();
			map.AddComponent<MacroItemInfos>().Items = MacroItems();
			for (int areaId = 1; areaId <= 2; areaId++)
				Area(map, areaId);
			map.SetActive(true);
		}

		// The achievements manager and its table (Resources/Succes/Achievements.csv), kept from scene to scene.
		public static void Achievements()
		{
			// The manager receives a one-element list holding the achievements table.
			Persistent<SuccesManager>("SuccesManager", m => m.CSVFiles = new List<TextAsset> { (TextAsset)Resources.Load("Succes/Achievements") });
		}

		// The shop's catalogue, loaded from the shop server once the player is known; kept from scene to scene.
		public static void Shop()
		{
			// ShopInfo needs no setup here, so the action is empty.
			Persistent<ShopInfo>("ShopInfo", shop => { });
		}

		// A persistent singleton of the game (DontDestroyOnLoad in its Awake), made once.
		public static void Persistent<T>(string name, System.Action<T> setup) where T : MonoBehaviour
		{
			// GameObject.Find sees only active objects, so an inactive object with this name does
			// not stop a second one from being made. When one is found, setup is not run again.
			if (GameObject.Find(name) != null)
				return;
			T component = new GameObject(name).AddComponent<T>();
			// setup runs after AddComponent, so on an active object its values arrive after the
			// component's Awake.
			setup(component);
		}

		// The translation tables (Resources/Translations/Translations.csv: Key;FR;EN;...), inspector data of TranslationBase.
		internal static void Translations()
		{
			// The delegate is installed on every call, before the early return below, so it is in
			// place even when the Localisation object already exists. Without a TranslationBase
			// instance the key itself is shown. With label parameters and a non-null text, the
			// text is formatted: "{0} gold" with parameters [5] becomes "5 gold".
			UILabel.Localize = (label, key) =>
			{
				string text = TranslationBase.Instance != null ? TranslationBase.Instance.GetTranslationFor(key) : key;
				UILabelParameters parameters = label.GetComponent<UILabelParameters>();
				return parameters != null && parameters.Parameters.Count > 0 && text != null ? string.Format(text, parameters.Parameters.ToArray()) : text;
			};
			// The tag marks an existing translation object, so a second scene build does not load
			// the tables again.
			if (GameObject.FindGameObjectWithTag("LocalisationPrefab") != null)
				return;
			GameObject go = new GameObject("Localisation");
			go.tag = "LocalisationPrefab";
			TranslationBase translations = go.AddComponent<TranslationBase>();
			translations.Encyclopedias = new List<Encyclopedia>();
			// The first line is the header: its first cell is "Key" and the rest are the language
			// names. Each line is trimmed, which also drops a "\r" left by CRLF files.
			string[] lines = ((TextAsset)Resources.Load("Translations/Translations")).text.Split('\n');
			string[] langs = lines[0].Trim().Split(';');
			// Makes one Encyclopedia per language column, each with a single "Game" page, and
			// scans every line once per language.
			for (int l = 1; l < langs.Length; l++)
			{
				Encyclopedia encyclopedia = new Encyclopedia(langs[l]);
				EncyclopediaPages page = new EncyclopediaPages("Game");
				foreach (string line in lines)
				{
					string[] cells = line.Trim().Split(';');
					// Keeps a line only if it has exactly as many cells as the header and is not
					// the header itself. With the header "Key;FR;EN", the line "Hi;Salut;Hi" adds
					// (Hi, Salut) to FR and (Hi, Hi) to EN. A line with an extra ';' in its text
					// is dropped.
					if (cells.Length == langs.Length && cells[0] != "Key")
						page.Add(new Definition(cells[0], cells[l], string.Empty, string.Empty));
				}
				encyclopedia.Pages.Add(page);
				translations.Encyclopedias.Add(encyclopedia);
			}
		}

		// The items a player can place on his map (inspector data of MacroItemInfos, Resources/Macro/MacroItems.csv).
		internal static List<ItemInfos> MacroItems()
		{
			List<ItemInfos> items = new List<ItemInfos>();
			// The file is read and parsed again on every call. The first line is skipped as a
			// header.
			string[] lines = ((TextAsset)Resources.Load("Macro/MacroItems")).text.Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] c = lines[i].Trim().Split(';');
				// Lines with fewer than 7 cells, such as a trailing empty line, are skipped. The
				// columns are Index; MicroItem; UpgradeIndex; Family; Cost; TextureName;
				// OnMapScale. A malformed number or an unknown enum name throws.
				if (c.Length < 7)
					continue;
				items.Add(new ItemInfos
				{
					Index = int.Parse(c[0]),
					MicroItem = (CommonLoader.SpecialItem)System.Enum.Parse(typeof(CommonLoader.SpecialItem), c[1]),
					UpgradeIndex = int.Parse(c[2]),
					Family = (SalesGroups)System.Enum.Parse(typeof(SalesGroups), c[3]),
					Cost = int.Parse(c[4]),
					TextureName = c[5],
					OnMapScale = float.Parse(c[6], System.Globalization.CultureInfo.InvariantCulture),
				});
			}
			return items;
		}

		internal static List<MercenariesManager.MercenaryInfos> Mercenaries()
		{
			// Four mercenaries, each built against one special item (stored as its int value).
			// Each index matches the number in its texture names.
			return new List<MercenariesManager.MercenaryInfos>
			{
				new MercenariesManager.MercenaryInfos { Index = 2, Type = MercenaryType.GatlingLite, TextureName = "Mercenari_0002", UITextureName = "Mercenari_0002", Against = (int)CommonLoader.SpecialItem.Soldiers },
				new MercenariesManager.MercenaryInfos { Index = 4, Type = MercenaryType.AntiCanon, TextureName = "Mercenari_0004", UITextureName = "Mercenari_0004", Against = (int)CommonLoader.SpecialItem.Canon },
				new MercenariesManager.MercenaryInfos { Index = 5, Type = MercenaryType.AntiGeyser, TextureName = "Mercenari_0005", UITextureName = "Mercenari_0005", Against = (int)CommonLoader.SpecialItem.Geyser },
				new MercenariesManager.MercenaryInfos { Index = 13, Type = MercenaryType.Gatling, TextureName = "Mercenari_0013", UITextureName = "Mercenari_0013", Against = (int)CommonLoader.SpecialItem.Tank },
			};
		}

		// An area of the map ("Level<id>") with 12 tiles (a press on one picks up its item, the map not panning under it), the points its buttons appear at, and its cost panel.
		static AreaBehavior Area(GameObject map, int areaId)
		{
			// The area is built inactive and activated once it is complete.
			GameObject go = Child(map, "Level" + areaId, false);
			go.AddComponent<WildArea>();
			AreaBehavior area = go.AddComponent<AreaBehavior>();
			area.AreaId = areaId;
			area.OrderId = areaId;
			area.Tiles = new List<TileMacro>();
			Child(go, "Locks");
			GameObject points = Child(go, "Points");
			for (int i = 0; i < 12; i++)
			{
				// Twelve tiles, Tile0 to Tile11, indexed in creation order.
				TileMacro tile = Child<TileMacro>(points, "Tile" + i);
				tile.Index = i;
				// A grid of 4 columns by 3 rows, 100 units apart across and 90 units down. Tile 5
				// lands at (100, -90) and tile 11 at (300, -180).
				tile.transform.localPosition = new Vector3((i % 4) * 100, -(i / 4) * 90, 0);
				// The 90×80 boxes are smaller than the 100×90 spacing, so neighbouring tiles keep
				// a 10-unit gap between their colliders.
				tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(90, 80, 10);
				tile.gameObject.AddComponent<UISprite>();
				tile.gameObject.AddComponent<CameraBlocker>();
			}
			Child(go, "Center");
			area.TrainingStartPoint = Child(go, "TrainingStartPoint");
			area.CostPoint = Child(go, "CostPoint");
			area.DifficultyPoint = Child(go, "DifficultyPoint");
			GameObject cost = Child(go, "CostSpriteArea", false);
			cost.AddComponent<CostSprite>();
			Child<UILabel>(cost, "LabelCost");
			Child<UILabel>(cost, "LabelCostMax");
			// Areas sit 600 units apart along x: areaId 1 at 600, areaId 2 at 1200.
			go.transform.localPosition = new Vector3(areaId * 600, 0, 0);
			go.SetActive(true);
			return area;
		}

		static void BuildVersus()
		{
			// The UI root and the VersusScene component are separate top-level objects; the
			// component reaches the UI through its UIRoot field.
			GameObject uiRoot = new GameObject("UIRoot");
			VersusScene versus = new GameObject("VersusScene").AddComponent<VersusScene>();
			versus.UIRoot = uiRoot;
			versus.LoadingScreen = Child<UITexture>(uiRoot, "LoadingScreen");
			// The loading texture gets a material using the "Versus" shader and starts hidden.
			versus.LoadingScreen.material = new Material(Shader.Find("Versus"));
			versus.LoadingScreen.gameObject.SetActive(false);
			versus.CameraToResize = Child<Camera>(uiRoot, "Camera");
			versus.Tips = new List<string> { "Tip_14", "Tip_15", "Tip_16" };
			versus.TipsLabel = Child<UILabel>(uiRoot, "Tips");
			versus.TexturesName = new[] { "Versus_0" };
			versus.CustomTexturesName = new[] { "Versus_Custom_0" };
			versus.SpriteTimer = Child<UISprite>(uiRoot, "Timer");
			versus.PlayerInfos = PlayerInfos(uiRoot, "PlayerInfos");
			// The player and the opponent get the same panel built by PlayerInfos, each with one
			// colour sprite.
			versus.OpponentInfos = PlayerInfos(uiRoot, "OpponentInfos");
		}

		static VersusPlayerInfos PlayerInfos(GameObject parent, string name)
		{
			VersusPlayerInfos infos = Child<VersusPlayerInfos>(parent, name);
			infos.LabelLogin = Child<UILabel>(infos.gameObject, "Login");
			infos.LabelLevel = Child<UILabel>(infos.gameObject, "Level");
			infos.LabelLife = Child<UILabel>(infos.gameObject, "Life");
			infos.LabelDamage = Child<UILabel>(infos.gameObject, "Damage");
			infos.SpriteTargetColors = new[] { Child<UISprite>(infos.gameObject, "Color") };
			return infos;
		}

		// Path("a/b/c") under parent, made as needed.
		internal static GameObject Path(GameObject parent, string path)
		{
			// A name that already exists as a direct child is reused, and a missing one is made
			// active with Child. With "a/b" under X and a child "a" already there, "a" is reused
			// and "b" is created under it.
			foreach (string name in path.Split('/'))
			{
				Transform child = parent.transform.Find(name);
				parent = child != null ? child.gameObject : Child(parent, name);
			}
			return parent;
		}

		internal static T Path<T>(GameObject parent, string path) where T : Component
		{
			// A new T is added every time, even when every object on the path already existed.
			return Path(parent, path).AddComponent<T>();
		}

		// A defence item on a map tile.
		static GameObject BuildMacroItem()
		{
			GameObject go = new GameObject("MacroDropableItem");
			MacroDropableItem item = go.AddComponent<MacroDropableItem>();
			// The visual sits on a child; the three smoke puffs are inactive children whose tweens
			// start disabled.
			item.Visual = Child(go, "Visual");
			item.Visual.AddComponent<UISprite>();
			item.Smoke1 = Smoke(go, "Smoke1");
			item.Smoke2 = Smoke(go, "Smoke2");
			item.Smoke3 = Smoke(go, "Smoke3");
			return go;
		}

		// An item under the finger, its sprite from the map items' atlas (blank sprites named after their textures).
		static GameObject BuildDropableItem()
		{
			GameObject go = new GameObject("UIDropableItem");
			UIAtlas atlas = Child<UIAtlas>(go, "Atlas");
			// One blank atlas sprite per macro item, named after its texture, so that the sprite
			// can take the name of any map item.
			atlas.spriteList = MacroItems().ConvertAll(infos => new UIAtlas.Sprite { name = infos.TextureName });
			Child<UISprite>(go, "Sprite").atlas = atlas;
			return go.AddComponent<UIDropableItem>().gameObject;
		}

		static GameObject Smoke(GameObject parent, string name)
		{
			// The smoke starts inactive, and its fade and move tweens start disabled until they
			// are turned on.
			GameObject go = Child(parent, name, false);
			go.AddComponent<UISprite>();
			go.AddComponent<TweenAlpha>().enabled = false;
			go.AddComponent<TweenPosition>().enabled = false;
			return go;
		}

		// A line of the defence debrief.
		static GameObject BuildDebriefItem()
		{
			GameObject go = new GameObject("DebriefItem");
			go.AddComponent<UIDragPanelContents>();
			DebriefItem item = go.AddComponent<DebriefItem>();
			Child<ButtonShowReplay>(go, "ButtonShowReplay");
			item.LabelPseudo = Child<UILabel>(go, "Pseudo");
			item.LabelPlusRank = Child<UILabel>(go, "PlusRank");
			item.LabelRank = Child<UILabel>(go, "Rank");
			item.LabelDate = Child<UILabel>(go, "Date");
			// UILabelParameters on the date label means UILabel.Localize formats its text with the
			// label's parameters.
			item.LabelDate.gameObject.AddComponent<UILabelParameters>();
			item.LabelMedals = Child<UILabel>(go, "Medals");
			item.LabelXP = Child<UILabel>(go, "XP");
			item.SpriteLeague = Child<UISprite>(go, "League");
			item.ColoredArea = Child<UISprite>(go, "ColoredArea");
			item.Flag = Child<UISprite>(go, "Flag");
			item.Medal = Child<UISprite>(go, "Medal");
			item.Medal.atlas = Child<UIAtlas>(go, "Atlas");
			// Medal sprites "Scoring_Medal_1" to "Scoring_Medal_5", each with a 64×64 inner
			// rectangle, in an atlas made on a child.
			for (int i = 1; i <= 5; i++)
				item.Medal.atlas.spriteList.Add(new UIAtlas.Sprite { name = "Scoring_Medal_" + i, inner = new Rect(0, 0, 64, 64) });
			// Four stars (inactive) and four area sprites on each side, then ten area positions.
			for (int i = 0; i < 4; i++)
			{
				item.Stars.Add(Child(go, "Star" + i, false));
				item.AreasLeft.Add(Child<UISprite>(go, "AreaLeft" + i));
				item.AreasRight.Add(Child<UISprite>(go, "AreaRight" + i));
			}
			for (int i = 0; i < 10; i++)
				item.AreaPositions.Add(Child(go, "AreaPosition" + i));
			item.SpritesPlayer.Add(Child<UISprite>(go, "PlayerColor"));
			item.SpriteEnemies.Add(Child<UISprite>(go, "EnemyColor"));
			item.RevengeButton = Child(go, "RevengeButton");
			item.RevengeButton.AddComponent<ButtonRevenge>();
			item.RevengeNotAvailable = Child(go, "RevengeNotAvailable");
			item.Victory = Child(go, "Victory");
			item.Defeat = Child(go, "Defeat");
			item.Defeat.AddComponent<UISprite>();
			item.RIP = Child(go, "RIP", false);
			return go;
		}

		static GameObject BuildPiece(string name)
		{
			// MicroPiece and MicroXP share this shape and differ only in their names.
			GameObject go = new GameObject(name);
			go.AddComponent<SpriteAnimable>();
			go.AddComponent<Piece>();
			Child<UISprite>(go, "Sprite");
			// A 40×40-pixel box takes the taps.
			BattleBuilders.Tappable(go, 40f);
			return go;
		}

		// Scoring screen, loaded over the fight: the walk along the areas, the ranks, the reward chest and the buttons.
		static void BuildScoring()
		{
			// Made here as well as on the map, so that the achievements manager exists when the
			// scoring scene is loaded on its own.
			Achievements();
			GameObject root = new GameObject("scoring");
			root.AddComponent<UIPlayTween>();
			root.AddComponent<TweenScale>().enabled = false;
			foreach (string label in new[] { "XPCount", "MedalCount", "EloCount", "EloSign" })
				Child<UILabel>(root, label);
			Child(root, "ProgressFlou");

			// ScoringLevel sits on an inactive child, so it wakes only at the end, after every
			// field is set. The buttons send their messages to this object.
			GameObject go = Child(root, "ScoringLevel", false);
			ScoringLevel scoring = go.AddComponent<ScoringLevel>();
			scoring.RetryLabel = Child<UILabel>(root, "RetryLabel");
			scoring.Soldier = Child(root, "Soldier");
			Path<SpriteAnimable>(scoring.Soldier, "SoldierRoot");
			scoring.SoldierDef = Child(root, "SoldierDef");
			Path<SpriteAnimable>(scoring.SoldierDef, "SoldierDefRoot");
			scoring.BoostXP = Child(root, "BoostXP", false);
			Child<UILabel>(scoring.BoostXP, "Label");
			scoring.BoostGold = Child(root, "BoostGold", false);
			Child<UILabel>(scoring.BoostGold, "Label");
			GameObject details = Child(root, "DetailIcons");
			scoring.DetailIcons = details.transform;
			foreach (string stamp in new[] { "SurvivorStamp", "ComboStamp", "MedalStamp", "TimeStamp" })
				Path<UILabel>(details, "AreaButtonDetails/" + stamp + "/Note");
			scoring.ProgressArea = Child(root, "ProgressArea");
			scoring.ProgressArea.AddComponent<UIPlayTween>();
			Path<UISprite>(scoring.ProgressArea, "Progress");
			Path<UISprite>(scoring.ProgressArea, "ProgressBG");
			Path<UISprite>(scoring.ProgressArea, "flag_pole/FLAG");
			// Note objects NoteS, NoteA, NoteB, NoteC and NoteD, all inactive, under
			// AreaDetails/NoteContainer.
			foreach (string note in new[] { "S", "A", "B", "C", "D" })
				Path(scoring.ProgressArea, "AreaDetails/NoteContainer/Note" + note).SetActive(false);
			scoring.AreaGrid = Child<UIGrid>(root, "AreaGrid");
			scoring.OpenChestButton = Child(root, "OpenChestButton");
			scoring.MedalsContainer = Child(root, "MedalsContainer");
			scoring.MedalsContainer.AddComponent<UIPlayTween>();
			scoring.DefeatSprite = Child(root, "DefeatSprite");
			Child<UILabel>(scoring.DefeatSprite, "Label");
			scoring.WinSprite = Child(root, "WinSprite");
			// Hidden until the end of the walk, where ScoringLevel shows it after a defeat that a retry can follow.
			scoring.RetryButton = Button(root, "RetryButton");
			scoring.RetryButton.SetActive(false);
			scoring.QuitButton = Button(root, "QuitButton");
			scoring.ContinueButton = Button(root, "ContinueButton");
			scoring.RetryMercsButton = Button(root, "RetryMercsButton");
			scoring.RetryMercsButton.AddComponent<UIButton>();
			FlowBuilders.Message(scoring.RetryButton, go, "OnRetry");
			FlowBuilders.Message(scoring.QuitButton, go, "OnScoringLevelOK");
			FlowBuilders.Message(scoring.ContinueButton, go, "OnContinue");
			scoring.FacebookButton = Child(root, "FacebookButton");
			scoring.VideoAdButtonParent = Child(root, "VideoAdButtonParent");
			scoring.VideoAdButton = Child<UIButton>(scoring.VideoAdButtonParent, "VideoAdButton");
			scoring.Chest = Button(root, "Chest");
			FlowBuilders.Message(scoring.Chest, go, "OpenChest");
			scoring.Chest.AddComponent<SpriteAnimable>();
			Path<UISprite>(scoring.Chest, "Visual/Sprites/Base");
			Path<UISprite>(scoring.Chest, "Visual/Sprites/Closed");
			scoring.KeysParent = Child(root, "KeysParent");
			scoring.LabelKeysCount = Child<UILabel>(scoring.KeysParent, "KeysCount");
			scoring.Stamps = new List<GameObject>();
			for (int i = 0; i < 4; i++)
				scoring.Stamps.Add(Child(root, "Stamp" + i));
			scoring.Recommendation = Child<ScoringRecommendation>(root, "Recommendation");
			scoring.Recommendation.PriceLabel = Child<UILabel>(scoring.Recommendation.gameObject, "PriceLabel");
			scoring.Recommendation.MercenarySprite = Child<UISprite>(scoring.Recommendation.gameObject, "MercenarySprite");
			scoring.Recommendation.EnemySprite = Child<UISprite>(scoring.Recommendation.gameObject, "EnemySprite");
			scoring.ScoringDatas = Child(root, "ScoringDatas");
			// The thresholds come from the JSON read by ScoringStepsData.
			scoring.ScoringDatas.AddComponent<ScoringDatas>().Steps = ScoringStepsData();
			ShopBuilders.Scoring(root, scoring);
			go.SetActive(true);
		}

		internal static GameObject Button(GameObject parent, string name)
		{
			// The BoxCollider has Unity's default 1×1×1 size, because the object has no renderer
			// to size it from.
			GameObject go = Child(parent, name);
			go.AddComponent<BoxCollider>();
			return go;
		}

		// A pressable object: its collider takes the touch.
		internal static T Button<T>(GameObject parent, string name) where T : Component
		{
			T component = Child<T>(parent, name);
			component.gameObject.AddComponent<BoxCollider>();
			return component;
		}

		// The ranks' thresholds, inspector values of ScoringDatas kept in Resources/Scoring/ScoringSteps.json.
		public static ScoringSteps ScoringStepsData()
		{
			// Each public field of ScoringSteps is set from the JSON key of the same name. Every
			// such field must therefore be an int, or SetValue throws. In SimpleJSON a missing key
			// reads as 0.
			ScoringSteps steps = new ScoringSteps();
			SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("Scoring/ScoringSteps")).text);
			foreach (var field in typeof(ScoringSteps).GetFields())
				field.SetValue(steps, node[field.Name].AsInt);
			return steps;
		}

		// Loaded additively by LoadingScreen.LoadLevel: the screen shown while the next scene loads.
		static void BuildLoading()
		{
			GameObject root = new GameObject("LoadingRoot");
			// LoadingScreen is added before its Root field is set, so on an active object its
			// Awake runs with Root still unset.
			LoadingScreen loading = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
			loading.Root = root;
		}
	}
}
