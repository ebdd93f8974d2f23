using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TactileWarsHost
{
	// Does Unity's part: registers the builders of each scene and prefab, loads the first scene and runs the frame loop.
	// Usage: TactileWarsHost [scene] [frames] [--play]   (default: Splash, 600 frames at 30 fps, kept to real time;
	// --play: the input of a player, given by Play, until its path ends)
	public static class Program
	{
		public static void RegisterAll()
		{
			foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => t.Namespace == "TactileWarsHost.Builders"))
				type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
		}

		public static int Main(string[] args)
		{
			bool play = args.Contains("--play");
			args = args.Where(a => a != "--play").ToArray();
			string scene = args.Length > 0 ? args[0] : "Splash";
			int frames = args.Length > 1 ? int.Parse(args[1]) : 600;
			RegisterAll();
			Application.LoadLevel(scene);
			if (play)
				Play.Start();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < frames; i++)
			{
				string before = Application.loadedLevelName;
				Engine.Step(1f / 30f);
				// Frames keep to real time, as on a device, so that server answers arrive within the frames that wait for them.
				int ahead = (int)((i + 1) * 1000 / 30 - clock.ElapsedMilliseconds);
				if (ahead > 0)
					System.Threading.Thread.Sleep(ahead);
				if (Application.loadedLevelName != before)
					Debug.Log("[host] frame " + i + ": scene " + Application.loadedLevelName);
				if (play && !Play.Step())
				{
					Debug.Log("[host] frame " + i + ": " + (Play.Failure ?? "the player's path is done"));
					return Play.Failure == null ? 0 : 1;
				}
			}
			Debug.Log("[host] ran " + frames + " frames, last scene " + Application.loadedLevelName);
			return 0;
		}
	}

	// Scripted input, as a player gives it (taps on the title's Start, the tutorial's tap and lines, button presses
	// through UICamera.Click), down the chain: a new player's title, video, micro tutorial and login screen; then, as a returning
	// player, the headquarters map (the boss workshop, a mercenary picked), an attack (continue, retry, quit), online a second
	// account attacking the first, and a lost boss challenge.
	public static class Play
	{
		public static string Failure;
		// The scenes reached, in order: each scene loaded, and each scene shown over another.
		public static readonly List<string> Reached = new List<string>();
		static string s_level;
		static readonly Stack<IEnumerator> s_stack = new Stack<IEnumerator>();
		static readonly HashSet<string> s_shown = new HashSet<string>();

		// Scenes loaded over others (additively), seen by what they hold.
		static readonly (string Scene, Func<bool> Shown)[] s_overlays =
		{
			("CreationMap", () => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy),
			("Loading", () => UnityEngine.Object.FindObjectOfType<LoadingScreen>() != null),
			("Scoring", () => UnityEngine.Object.FindObjectOfType<ScoringLevel>() != null),
			("BossRetry", () => GameObject.Find("BossRetryRoot") != null),
			("Login", () => GameObject.Find("LoginRoot") != null),
		};

		public static void Start()
		{
			Failure = null;
			s_stack.Clear();
			s_shown.Clear();
			Reached.Clear();
			s_level = null;
			s_stack.Push(Script());
		}

		// One frame of input: false once the path is done or a wait failed (Failure says which).
		public static bool Step()
		{
			if (Application.loadedLevelName != s_level)
				Reached.Add(s_level = Application.loadedLevelName);
			foreach (var overlay in s_overlays)
			{
				bool shown = overlay.Shown();
				if (shown && s_shown.Add(overlay.Scene))
				{
					Reached.Add(overlay.Scene);
					Debug.Log("[play] scene " + overlay.Scene + " shown over " + Application.loadedLevelName);
				}
				else if (!shown)
					s_shown.Remove(overlay.Scene);
			}
			try
			{
				while (s_stack.Count > 0)
				{
					IEnumerator top = s_stack.Peek();
					if (!top.MoveNext())
						s_stack.Pop();
					else if (top.Current is IEnumerator inner)
						s_stack.Push(inner);
					else
						return true;
				}
			}
			catch (TimeoutException e)
			{
				Failure = e.Message;
			}
			return false;
		}

		static IEnumerator Until(string what, Func<bool> done, float seconds = 60f)
		{
			for (int frame = 0; !done(); frame++)
			{
				if (frame > seconds * 30)
					throw new TimeoutException("waited in vain for " + what + " (scene " + Application.loadedLevelName + ")");
				yield return null;
			}
			Debug.Log("[play] " + what);
		}

		static IEnumerator Scene(string name, float seconds = 60f)
		{
			return Until("scene " + name, () => Application.loadedLevelName == name, seconds);
		}

		static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// A button press, once the button shows and takes it.
		static IEnumerator Press(string button, Func<GameObject> find = null)
		{
			find = find ?? (() => GameObject.Find(button));
			yield return Until("button " + button + " pressed", () => find() != null && UICamera.Click(find()));
		}

		// A finger on the screen over these world points, a frame on each, then lifted: a tap, or a drawn line.
		static IEnumerator Touch(params Vector3[] points)
		{
			foreach (Vector3 point in points)
			{
				Input.SetMousePosition(Camera.main.WorldToScreenPoint(point));
				Input.SetMouseButton(0, true);
				yield return null;
				yield return null;
			}
			Input.SetMouseButton(0, false);
			yield return null;
		}

		static bool Fighting => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing;

		// A fight: a line drawn from the squad to the point to take, leaders' bubbles tapped as they show, to its end.
		static IEnumerator Fight(bool win)
		{
			yield return Until("the fight starts", () => Fighting);
			for (int frame = 0; Fighting; frame++)
			{
				Squad squad = SoldiersManager.Instance.CurrentSquad;
				if (win && frame % 90 == 0 && squad != null)
				{
					Vector3 from = squad.CenterOfMass, to = GameObject.Find("CapturePoint").transform.position;
					yield return Touch(from, Vector3.Lerp(from, to, 0.5f), to);
				}
				foreach (PrisonnerSoldier prisonner in UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>())
					prisonner.ClickPrisonner();
				if (frame > 30 * 240)
					throw new TimeoutException("the fight went on for four minutes");
				yield return null;
			}
			Debug.Log("[play] fight ended: " + ClassicGameplay.Instance.State);
		}

		// A new player: the title screen's Start, the intro video, the micro tutorial, the login screen.
		static IEnumerator NewPlayer()
		{
			yield return Until("title screen shows", () => Find<SceneIntro>() != null && Find<SceneIntro>().UIRoot.activeInHierarchy);
			yield return Press("Start");
			yield return Scene("Video");
			yield return Scene("scene_tuto_micro");
			// Its first step waits for a tap near (0, 0, 20); the squad goes there.
			Vector3 tap = new Vector3(0f, 0f, 20f);
			for (int i = 0; SoldiersManager.Instance == null || SoldiersManager.Instance.CurrentSquad == null
				|| Vector3.Distance(SoldiersManager.Instance.CurrentSquad.CenterOfMass, tap) > 5f; i++)
			{
				if (i > 60)
					throw new TimeoutException("the tutorial's squad never went where tapped");
				yield return Touch(tap);
				for (int frame = 0; frame < 30; frame++)
					yield return null;
			}
			Debug.Log("[play] tutorial's squad moved where tapped");
			yield return Fight(true);
			yield return Until("tutorial's end (victory)", () => ClassicGameplay.Instance.State == ClassicGameplay.GameState.Victory, 5f);

			// The login screen over the tutorial's end: the player picks his colour and his name, and joins, which names his
			// account and takes him to his headquarters map. Offline the account is the device's (NetworkWrapperOffline's
			// FinalizeAccount never answers), so the name is kept as the offline account keeps it.
			yield return Until("login screen shows", () => Find<LoginSceneController>() != null && Find<LoginSceneController>().LoginPanel.activeInHierarchy, 10f);
			LoginSceneController login = Find<LoginSceneController>();
			if (!login.JoinButton.activeInHierarchy)
				yield return Press("Color2");
			string name = "Recruit" + DateTime.Now.ToString("HHmmss");
			login.LoginInput.text = name;
			yield return Press("JoinButton");
			if (OfflineVersion.IsOffline)
			{
				OfflineVersion.UserName = name;
				OfflineVersion.Hash = "OFFLINE_SECURITY_HASH_PLACEHOLDER";
			}
			else
			{
				yield return Scene("CreationMap", 20f);
				yield return Until("the new player's headquarters map", () => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy && GameTools.Player != null, 20f);
			}
		}

		static IEnumerator Script()
		{
			yield return Scene("Splash");
			yield return NewPlayer();
			// The game started again: a returning player, whom the title screen sends to his headquarters map.
			Application.LoadLevel("Splash");
			yield return Scene("Splash");
			yield return Scene("Intro");
			yield return Until("title screen shows", () => Find<SceneIntro>().UIRoot.activeInHierarchy);
			yield return Press("Start");
			yield return Until("headquarters map (CreationMap) active", () => s_shown.Contains("CreationMap") && GameTools.Player != null);
			// The macro tutorial that the map leads a new player through (steps up to 17) is not this path: the player is
			// taken past it, at the step the offline account starts at.
			if (GameTools.Player.TutorialStep < 50)
			{
				GameTools.Player.TutorialStep = 50;
				Debug.Log("[play] tutorial steps passed (50)");
			}
			yield return Workshop();
			yield return PickMercenary();

			// An attack on another player, started as the debrief's revenge button starts one (the first commit's opponent
			// search, FindOpponentButton, never asks for one): Captain-Pink, the new player's first opponent, whose map
			// gets a second area held by three tanks.
			Opponent();
			// Its first area won, the reward chest opened (or, without a key, the key's offer declined), then continued
			// from the scoring to the second.
			yield return AttackArea(true, 1);
			MercenaryFought();
			yield return Chest();
			yield return Press("ContinueButton");
			// The second area lost (the squad stays at its start, the tanks come), retried (bought with prisms), then quit.
			yield return AttackArea(false, 2);
			yield return Press("RetryButton");
			for (int frame = 0; frame < 30 * 15 && Application.loadedLevelName != "VersusScene" && GameObject.Find("OpenShopCurrencyPack") == null; frame++)
				yield return null;
			if (Application.loadedLevelName == "VersusScene")
				yield return Fought(false);
			else
				Debug.Log("[play] the retry was not bought (prisms short, or no answer to the purchase): the scoring stays");
			yield return Press("QuitButton");
			yield return Scene("Empty_Scene");
			yield return Scene("CreationMap");
			yield return SecondAccount();

			// A boss challenge on that second area, lost: the boss retry screen shows over the fight.
			Opponent();
			ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Challenge;
			yield return AttackArea(false, 2, false);
			yield return Until("BossRetry shown", () => s_shown.Contains("BossRetry"), 30f);
		}

		static IEnumerator Chest()
		{
			yield return Press("Chest");
			if (Find<ShopValidationKey>() != null)
				yield return Press("CancelButton");
		}

		static void Opponent()
		{
			NetworkPlayer enemy = new NetworkPlayer("Captain-Pink", ((TextAsset)Resources.Load("FakePlayer/FakePlayerReceivedDef")).text);
			string area = enemy.LevelDescription.Substring(5, enemy.LevelDescription.Length - 6);
			enemy.LevelDescription = "{\"1\":" + area + ",\"2\":{\"difficulty\":1,\"items\":[{\"id\":5},{\"id\":5},{\"id\":5}]}}";
			Attack(enemy);
		}

		static void Attack(NetworkPlayer enemy)
		{
			GameTools.EnemyColor = enemy.Color;
			LevelAttack.PlayerToAttack = enemy;
			LevelAttack.StartNewAttack();
			LoadingScreen.LoadLevel("LevelAttack");
		}

		// On the attacked map: the next area's selector, the versus splash, the fight, the scoring.
		static IEnumerator AttackArea(bool win, int area, bool scoring = true)
		{
			yield return Scene("LevelAttack");
			yield return Press("Show", () => GameObject.Find("Level" + area)?.transform.Find("DifficultyViewer/Show")?.gameObject);
			yield return Fought(win, scoring);
		}

		static IEnumerator Fought(bool win, bool scoring = true)
		{
			yield return Scene("VersusScene");
			yield return Scene(VersusScene.SceneToLoad);
			yield return Fight(win);
			if (scoring)
				yield return Until("Scoring shown", () => s_shown.Contains("Scoring"), 30f);
		}

		// The boss workshop, opened from the map: the legs, two cannons and the long cannon picked (online, the missing
		// paint brush and the long cannon's upgrade C bought with prisms), the preview turned by a drag to a full turn, the
		// missing jumpers tried: too few prisms.
		static IEnumerator Workshop()
		{
			yield return Press("WorkshopButton");
			yield return Until("the workshop shows its inventory", () => Find<BossInventory>() != null && Find<BossInventory>().InventoryGrid.transform.childCount > 0, 5f);
			yield return Pick("Legs", 800);
			yield return Pick("CannonLeft", 852);
			yield return Buy("the paint brush", () => new BossCollectionData().GetUpgrades(852) >= 0);
			yield return Pick("CannonRight", 850);
			yield return Pick("LongCannon", 900);
			yield return Press("UpgradeC", () => GameObject.Find("BossWorkshop/Upgrades/UpgradeC"));
			yield return Buy("upgrade C of the long cannon", () => new BossCollectionData().HasUpgrade(900, 3));

			bool turned = false;
			SuccesManager.Instance.OnVarDataUpdated += (id, value) => turned |= id == "AP036";
			Camera camera = GameObject.Find("BossWorkshop/UICamera").GetComponent<Camera>();
			Vector3 at = camera.WorldToScreenPoint(GameObject.Find("BossWorkshop/BossRealView").transform.position);
			for (int x = 0; x <= 60; x += 10)
			{
				Input.SetMousePosition(at + new Vector3(x, 0f, 0f));
				Input.SetMouseButton(0, true);
				yield return null;
			}
			Input.SetMouseButton(0, false);
			yield return Until("the preview dragged round a full turn (AP036)", () => turned, 10f);

			yield return Pick("Legs", 802);
			yield return Press("EquipButton", () => GameObject.Find("BossWorkshop/EquipButton"));
			yield return Until("the jumpers' purchase shows", () => GameObject.Find("OpenShopCurrencyPack/Popup") != null || GameObject.Find("ValidationWindow(Clone)") != null, 5f);
			Debug.Log("[play] the jumpers cost " + Find<EquipeModuleButton>().PriceLabel.text + ": " + (GameObject.Find("OpenShopCurrencyPack/Popup") != null
				? "too few prisms (" + GameTools.Player.HardCurrency + "), the currency popup shows" : "their price asks for confirmation"));
			if (!OfflineVersion.IsOffline)
			{
				NetworkPlayer saved = null;
				for (int i = 0; saved == null || saved.SaveBossData == null || saved.SaveBossData.LongCannon.Upgrade != BossMonoBehavior.BossPartCannonType.UpgradeC; i++)
				{
					if (i > 20)
						throw new TimeoutException("the boss was never saved on the server");
					NetworkWrapper.Instance.GetPlayer(GameTools.Player.Name, (state, node) => saved = new NetworkPlayer(node));
					yield return Until("the server answers", () => saved != null, 20f);
				}
				BossSaveData boss = saved.SaveBossData;
				Debug.Log("[play] the boss saved on the server: legs " + boss.Legs.Id + ", cannons " + boss.Cannon0.Id + " and " + boss.Cannon1.Id + ", long cannon " + boss.LongCannon.Id + " " + boss.LongCannon.Upgrade);
			}
		}

		// The workshop's purchase of the module or upgrade picked, confirmed (online: offline, purchases never answer).
		static IEnumerator Buy(string what, Func<bool> bought)
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Press("EquipButton", () => GameObject.Find("BossWorkshop/EquipButton"));
			yield return Press("ValidateButton", () => GameObject.Find("ValidationWindow(Clone)/ValidateButton"));
			yield return Until(what + " bought with prisms", bought, 20f);
			Debug.Log("[play] prisms left: " + GameTools.Player.HardCurrency);
		}

		// A slot of the workshop pressed, then its module in the inventory.
		static IEnumerator Pick(string slot, int module)
		{
			yield return Press(slot, () => GameObject.Find("BossWorkshop/Modules/" + slot));
			yield return Press("module " + module, () => Find<BossInventory>().GetModule(module, GameObject.Find("BossWorkshop/Modules/" + slot).GetComponent<ModuleSlot>().ModuleType));
		}

		// The mercenary bar beside the map's front menu: the first mercenary the player owns, picked for the next attack.
		static GameObject OwnedMercenary => GameObject.Find("Mercs/Grid")?.GetComponentInChildren<MercenarySelector>()?.gameObject;

		static IEnumerator PickMercenary()
		{
			if (OwnedMercenary == null)
			{
				Debug.Log("[play] the mercenary bar shows none: the player owns no mercenary");
				yield break;
			}
			yield return Press(OwnedMercenary.name, () => OwnedMercenary);
		}

		static void MercenaryFought()
		{
			Mercenary mercenary = SoldiersManager.Instance.GetCurrentMercenary();
			if (mercenary != null)
				Debug.Log("[play] the mercenary " + mercenary.GameObject.GetComponent<MercenaryMonoBehavior>().Infos.Type + " fought in the squad: life " + mercenary.Life
					+ (mercenary.Target != null ? ", shooting at " + mercenary.Target.GameObject.name : ""));
		}

		// Online: the mercenary let go, the player logs out and a second account, made as a new player, attacks the first
		// as the revenge button does (his player from the server), takes his area and meets his boss.
		static IEnumerator SecondAccount()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Until("the headquarters map again", () => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy && GameTools.Player != null, 20f);
			string owner = GameTools.Player.Name;
			for (int frame = 0; MercenariesManager.MercenarySelected != -1 && OwnedMercenary == null && frame < 150; frame++)
				yield return null;
			if (MercenariesManager.MercenarySelected != -1 && OwnedMercenary != null)
				yield return Press("the picked mercenary, let go", () => OwnedMercenary);
			yield return Press("Logout");
			yield return Scene("Splash");
			yield return NewPlayer();
			NetworkPlayer enemy = null;
			NetworkWrapper.Instance.GetPlayer(owner, (state, node) => enemy = new NetworkPlayer(node));
			yield return Until("the first account's player, from the server", () => enemy != null, 20f);
			Attack(enemy);
			yield return Scene("LevelAttack");
			yield return Press("Show", () => GameObject.Find("Level1")?.transform.Find("DifficultyViewer/Show")?.gameObject);
			yield return Scene("VersusScene");
			yield return Scene(VersusScene.SceneToLoad);
			yield return Until("the fight starts", () => Fighting);
			SpawnAction.LastCreatedSquad = null;
			for (int frame = 0; !(SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric); frame++)
			{
				GameObject point = GameObject.Find("CapturePoint");
				if (frame % 90 == 0 && point != null && SoldiersManager.Instance.CurrentSquad != null)
				{
					Vector3 from = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
					yield return Touch(from, Vector3.Lerp(from, point.transform.position, 0.5f), point.transform.position);
				}
				if (frame > 30 * 120)
					throw new TimeoutException("the boss never came");
				// The area's waves may retake the point first: the fight is lost before the boss.
				if (ClassicGameplay.Instance.State == ClassicGameplay.GameState.GameOver)
					break;
				yield return null;
			}
			if (SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric boss)
			{
				BossGenericMonoBehavior parts = boss.BossMonoBehavior;
				Debug.Log("[play] " + owner + "'s boss comes: " + parts.Legs.GetType().Name + ", " + parts.Cannons[0].name + ", " + parts.Cannons[1].name + ", " + parts.LongCannon.name + " " + parts.UpgradeLongCannon);
			}
			else
				Debug.Log("[play] the area's waves retook the point before " + owner + "'s boss came (" + ClassicGameplay.BossModeActive + " mode)");
			yield return Until("the fight ends", () => !Fighting, 180f);
			// Lost to the waves, the attack goes back to the map; otherwise the scoring's quit does.
			yield return Until("Scoring shown, or the map", () => s_shown.Contains("Scoring") || Application.loadedLevelName == "CreationMap", 30f);
			if (s_shown.Contains("Scoring"))
				yield return Press("QuitButton");
			yield return Scene("CreationMap");
		}
	}
}
