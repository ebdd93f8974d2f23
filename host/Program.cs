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
	// player, the headquarters map, an attack (continue, retry, quit) and a lost boss challenge.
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

		static IEnumerator Script()
		{
			yield return Scene("Splash");
			// A new player: the title screen's Start, the intro video, the micro tutorial to its end.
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
				RaiseRecord();
			}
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
			yield return ShopOnTheMap();

			// An attack on another player, started as the debrief's revenge button starts one (the first commit's opponent
			// search, FindOpponentButton, never asks for one): Captain-Pink, the new player's first opponent, whose map
			// gets a second area held by three tanks.
			Opponent();
			// Its first area won, the reward chest opened (or, without a key, the key's offer declined), then continued
			// from the scoring to the second.
			yield return AttackArea(true, 1);
			yield return Chest();
			yield return ScoringVideo();
			yield return Press("ContinueButton");
			// The second area lost (the squad stays at its start, the tanks come), retried (bought with prisms), then quit.
			yield return AttackArea(false, 2);
			yield return MercenaryRetry();
			yield return Press("RetryButton");
			for (int frame = 0; frame < 30 * 15 && Application.loadedLevelName != "VersusScene" && GameObject.Find("OpenShopCurrencyPack") == null; frame++)
				yield return null;
			if (Application.loadedLevelName == "VersusScene")
				yield return Fought(false);
			else
				Debug.Log("[play] the retry was not bought (prisms short, or no answer to the purchase): the scoring stays");
			yield return ShortOfPrisms();
			yield return Press("QuitButton");
			yield return Scene("Empty_Scene");
			yield return Scene("CreationMap");

			// A boss challenge on that second area, lost: the boss retry screen shows over the fight.
			Opponent();
			ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Challenge;
			yield return AttackArea(false, 2, false);
			yield return Until("BossRetry shown", () => s_shown.Contains("BossRetry"), 30f);
		}

		// The new player's record on the server stand-in, as a player who has played on: level 2 (the scoring's video shows
		// from there; nothing in the fragment raises a level) and the GatlingLite mercenary's three cards (the scoring
		// recommends a mercenary to a player who owns one).
		static void RaiseRecord()
		{
			string body = "{\"name\":\"" + GameTools.GetPlayerPseudo() + "\",\"hash\":\"" + GameTools.GetPlayerHash() + "\",\"fields\":{\"level\":2,"
				+ "\"collection\":{\"02\":{\"unlocked\":[{\"id\":0},{\"id\":1},{\"id\":2}],\"not_collected\":[]}}}}";
			using var http = new System.Net.Http.HttpClient();
			http.PostAsync(Environment.GetEnvironmentVariable("TACTILEWARS_SERVER") + "/json/TactileWars/v1/Player/Update", new System.Net.Http.StringContent(body)).Wait();
			Debug.Log("[play] the player's record on the server: level 2, the GatlingLite mercenary");
		}

		static GameObject ShopPage => GameObject.Find("ShopRoot/Window/Pages/" + Builders.ShopBuilders.CurrencyPage);

		// The map's shop (online: offline the catalogue never loads): its prism packs, one tried (the store answers
		// unpaid, and the shop says so), its video for gold, closed back to the map.
		static IEnumerator ShopOnTheMap()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Until("the shop's catalogue", () => ShopInfo.Instance != null && ShopInfo.Instance.IsReady);
			yield return Press("ShopButton");
			Transform grid = ShopPage.transform.Find("Grid");
			Debug.Log("[play] the shop's prisms page lists " + string.Join(", ", grid.Cast<Transform>().Select(t => t.name)));
			yield return Press(grid.GetChild(0).name);
			UILabel message = GameObject.Find("ShopRoot/Window/Message").GetComponent<UILabel>();
			yield return Until("the shop says: " + ShopArticle.PurchaseRefused, () => message.OriginalText == ShopArticle.PurchaseRefused);
			int money = (int)GameTools.Player.Money;
			yield return Press("VideoButton");
			yield return Until("the shop's video watched: gold " + money + " and more", () => (int)GameTools.Player.Money > money);
			yield return Press("CloseButton");
			yield return Until("the shop closed, the map's front menu back", () => ShopPage == null && GameObject.Find("FrontUI") != null);
		}

		// At level 2 the scoring's video, once offered (the chest opened), adds 10 to the gold won.
		static IEnumerator ScoringVideo()
		{
			if (GameTools.Player.Level < 2)
				yield break;
			yield return Until("the scoring's video offered", () => GameObject.Find("VideoAdButton") != null && GameObject.Find("ContinueButton") != null);
			int before = ScoringLevel.MedalToAdd;
			yield return Press("VideoAdButton");
			yield return Until("the scoring's video watched: gold " + before + " + 10", () => ScoringLevel.MedalToAdd == before + 10);
		}

		static IEnumerator Recommended()
		{
			yield return Until("a mercenary recommended", () => Find<ScoringLevel>().Recommendation.transform.localScale == Vector3.one);
		}

		// The lost fight retried with the recommended mercenary: the purchase denied once, then confirmed (paid in prisms).
		static IEnumerator MercenaryRetry()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Recommended();
			yield return Press("RetryMercsButton");
			yield return Press("DenyButton");
			yield return Recommended();
			yield return Press("RetryMercsButton");
			yield return Press("ConfirmButton");
			yield return Fought(false);
			Debug.Log("[play] retried with mercenary " + MercenariesManager.MercenarySelected + ", prisms left " + GameTools.Player.HardCurrency);
		}

		// Prisms spent: "not enough prisms" refused (the retry), then accepted (the retry with a mercenary), which opens
		// the shop's prisms page; no key for the chest, one bought, which leads to the shop too.
		static IEnumerator ShortOfPrisms()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Recommended();
			yield return Press("RetryButton");
			yield return Press("RefuseButton");
			yield return Until("the popup refused, closed", () => GameObject.Find("OpenShopCurrencyPack") == null);
			yield return Press("RetryMercsButton");
			yield return Press("AcceptButton");
			yield return Until("the popup accepted: the shop's prisms page", () => ShopPage != null);
			yield return Press("CloseButton");
			yield return Press("Chest");
			yield return Press("ValidateButton");
			yield return Until("a key bought: the shop's prisms page", () => ShopPage != null);
			yield return Press("CloseButton");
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
	}
}
