using System.Collections.Generic;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The game around the battle: the title screen ("Intro", the scene the Splash loads), the headquarters map
	// ("CreationMap"), the intro video, the versus splash, the loading screen, the empty relay scene, the attacked
	// player's map ("LevelAttack") and the scoring screen, with the prefabs these scenes instantiate.
	public static class AroundBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("Intro", BuildIntro);
			Engine.RegisterScene("CreationMap", BuildCreationMap);
			Engine.RegisterScene("Video", () => new GameObject("VideoManager").AddComponent<VideoManager>());
			Engine.RegisterScene("VersusScene", BuildVersus);
			Engine.RegisterScene("Loading", BuildLoading);
			Engine.RegisterScene("Empty_Scene", () => new GameObject("EmptySceneControler").AddComponent<EmptySceneControler>());
			Engine.RegisterPrefab("Resources/RootLoading", () => new GameObject("RootLoading").AddComponent<RootLoading>().gameObject);
			Engine.RegisterPrefab("Resources/Feedbacks/newItemPastille", () => new GameObject("newItemPastille").AddComponent<NewPastilleBehavior>().gameObject);
			Engine.RegisterScene("Scoring", BuildScoring);
			Engine.RegisterPrefab("Resources/Shop/ShopBuyKey", () => new GameObject("ShopBuyKey").AddComponent<ShopValidationKey>().gameObject);
			Engine.RegisterPrefab("Resources/MicroPiece", () => BuildPiece("MicroPiece"));
			Engine.RegisterPrefab("Resources/MicroXP", () => BuildPiece("MicroXP"));
			Engine.RegisterPrefab("Resources/Collection/ScoreCollectionCard", () => Child<InGameCollectionCard>(new GameObject("ScoreCollectionCard"), "Card").transform.parent.gameObject);
			Engine.RegisterPrefab("Resources/ArcadeToCreationMap", () => new GameObject("ArcadeToCreationMap"));
		}

		internal static GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.SetActive(active);
			return go;
		}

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
			intro.sceneLoader = code.AddComponent<SceneManager>();

			intro.UIRoot = Child(root, "UIRoot", false);
			intro.UIRoot.AddComponent<Animator>();
			Child(intro.UIRoot, "Start");
			intro.ToolTips = Child(root, "ToolTips");
			Child<UILabel>(intro.ToolTips, "Label");
			intro.ToolTipTimer = Child(root, "ToolTipTimer");
			intro.LoadingRoot = Child(root, "LoadingRoot");
			intro.LoadingWheels = new List<GameObject>();
			intro.ButtonFacebook = Child(root, "ButtonFacebook");
			intro.ButtonFacebookLoggedIn = Child(root, "ButtonFacebookLoggedIn", false);
			intro.ButtonGPGLoggedIn = Child<UIButton>(root, "ButtonGPGLoggedIn");
			intro.ButtonGPGLoggedIn.gameObject.AddComponent<UITexture>();

			intro.TextureModifier = Child(root, "TexturesModifier", false);
			intro.TextureModifier.AddComponent<TexturesModifier>().DisableModification = true;
		}

		// Headquarters map. Its content waits under CreationMapRoot until the scene loader activates it
		// (SceneIntro after the title screen, or the root's own SceneManager when loaded on its own).
		static void BuildCreationMap()
		{
			GameObject root = new GameObject("CreationMapRoot");
			root.AddComponent<SceneManager>();
			GameObject map = Child(root, "Map", false);
			LevelCreation creation = map.AddComponent<LevelCreation>();
			map.AddComponent<MacroItemInfos>();
			GameObject front = Child(map, "FrontUI");
			creation.FrontMenu = front;
			creation.MoneyLabel = Child<UILabel>(front, "MoneyLabel");
			creation.PrismLabel = Child<UILabel>(front, "PrismLabel");
			creation.KeysLabel = Child<UILabel>(front, "KeysLabel");
			Child(map, "DebriefPastilleRoot");
			Child(map, "CollecPastilleRoot");
		}

		static void BuildVersus()
		{
			GameObject uiRoot = new GameObject("UIRoot");
			VersusScene versus = new GameObject("VersusScene").AddComponent<VersusScene>();
			versus.UIRoot = uiRoot;
			versus.LoadingScreen = Child<UITexture>(uiRoot, "LoadingScreen");
			versus.LoadingScreen.material = new Material(Shader.Find("Versus"));
			versus.LoadingScreen.gameObject.SetActive(false);
			versus.CameraToResize = Child<Camera>(uiRoot, "Camera");
			versus.Tips = new List<string> { "Tip_1", "Tip_2" };
			versus.TipsLabel = Child<UILabel>(uiRoot, "Tips");
			versus.TexturesName = new[] { "Versus_0" };
			versus.CustomTexturesName = new[] { "Versus_Custom_0" };
			versus.SpriteTimer = Child<UISprite>(uiRoot, "Timer");
			versus.PlayerInfos = PlayerInfos(uiRoot, "PlayerInfos");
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
			foreach (string name in path.Split('/'))
			{
				Transform child = parent.transform.Find(name);
				parent = child != null ? child.gameObject : Child(parent, name);
			}
			return parent;
		}

		internal static T Path<T>(GameObject parent, string path) where T : Component
		{
			return Path(parent, path).AddComponent<T>();
		}

		static GameObject BuildPiece(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<SpriteAnimable>();
			go.AddComponent<Piece>();
			Child<UISprite>(go, "Sprite");
			return go;
		}

		// Scoring screen, loaded over the fight: the walk along the areas, the ranks, the reward chest and the buttons.
		static void BuildScoring()
		{
			GameObject root = new GameObject("scoring");
			root.AddComponent<UIPlayTween>();
			root.AddComponent<TweenScale>().enabled = false;
			foreach (string label in new[] { "XPCount", "MedalCount", "EloCount", "EloSign", "TotalRank" })
				Child<UILabel>(root, label);
			Child(root, "ProgressFlou");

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
			foreach (string note in new[] { "S", "A", "B", "C", "D" })
				Path(scoring.ProgressArea, "AreaDetails/NoteContainer/Note" + note).SetActive(false);
			scoring.AreaGrid = Child<UIGrid>(root, "AreaGrid");
			scoring.OpenChestButton = Child(root, "OpenChestButton");
			scoring.MedalsContainer = Child(root, "MedalsContainer");
			scoring.MedalsContainer.AddComponent<UIPlayTween>();
			scoring.DefeatSprite = Child(root, "DefeatSprite");
			Child<UILabel>(scoring.DefeatSprite, "Label");
			scoring.WinSprite = Child(root, "WinSprite");
			scoring.RetryButton = Button(root, "RetryButton");
			scoring.QuitButton = Button(root, "QuitButton");
			scoring.ContinueButton = Button(root, "ContinueButton");
			scoring.RetryMercsButton = Button(root, "RetryMercsButton");
			scoring.RetryMercsButton.AddComponent<UIButton>();
			scoring.FacebookButton = Child(root, "FacebookButton");
			scoring.VideoAdButtonParent = Child(root, "VideoAdButtonParent");
			scoring.VideoAdButton = Child<UIButton>(scoring.VideoAdButtonParent, "VideoAdButton");
			scoring.Chest = Button(root, "Chest");
			scoring.Chest.AddComponent<SpriteAnimable>();
			Path<UISprite>(scoring.Chest, "Visual/Sprites/Base");
			Path<UISprite>(scoring.Chest, "Visual/Sprites/Closed");
			scoring.KeysParent = Child(root, "KeysParent");
			scoring.LabelKeysCount = Child<UILabel>(scoring.KeysParent, "KeysCount");
			scoring.Stamps = new List<GameObject>();
			for (int i = 0; i < 4; i++)
				scoring.Stamps.Add(Child(root, "Stamp" + i));
			scoring.Recommendation = Child<ScoringRecommendation>(root, "Recommendation");
			scoring.ScoringDatas = Child(root, "ScoringDatas");
			scoring.ScoringDatas.AddComponent<ScoringDatas>().Steps = ScoringStepsData();
			go.SetActive(true);
		}

		static GameObject Button(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<BoxCollider>();
			return go;
		}

		// The ranks' thresholds, inspector values of ScoringDatas kept in Resources/Scoring/ScoringSteps.json.
		internal static ScoringSteps ScoringStepsData()
		{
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
			LoadingScreen loading = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
			loading.Root = root;
		}
	}
}
