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
			// Only types in the Builders namespace with a public static Register are called. Types
			// without one are passed over by the null check.
			foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => t.Namespace == "TactileWarsHost.Builders"))
				type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
		}

		public static int Main(string[] args)
		{
			// "--play" is taken out before the positional arguments are read, so it can stand
			// anywhere on the command line.
			bool play = args.Contains("--play");
			args = args.Where(a => a != "--play").ToArray();
			string scene = args.Length > 0 ? args[0] : "Splash";
			// With --play and no frame count, the limit is int.MaxValue, so only the end of the
			// player's path (or a failure) stops the run. A frame count that is not a number makes
			// int.Parse throw.
			int frames = args.Length > 1 ? int.Parse(args[1]) : play ? int.MaxValue : 600;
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
				// The level name read before the step shows whether this frame changed scene.
				if (Application.loadedLevelName != before)
					Debug.Log("[host] frame " + i + ": scene " + Application.loadedLevelName);
				// Input for the next frame is given after the engine's step, so each wait in the
				// script sees the state of the frame just run.
				if (play && !Play.Step())
				{
					Debug.Log("[host] frame " + i + ": " + (Play.Failure ?? "the player's path is done"));
					return Play.Failure == null ? 0 : 1;
				}
			}
			Debug.Log("[host] ran " + frames + " frames, last scene " + Application.loadedLevelName);
			// In play mode, running out of frames before the path ends counts as a failure.
			return play ? 1 : 0;
		}
	}

	// Scripted input, as a player gives it (taps on the title's Start, the tutorial's tap and lines, button presses
	// through UICamera.Click), down the chain: a new player's title, video, micro tutorial and login screen; then, as a returning
	// player, the headquarters map (shop, options, item bar, camera), an attack on an opponent found on the colour-war map
	// (continue, retry, quit), the map's windows, a second account (online: the boss workshop, a mercenary picked, a raid on
	// the first, who takes his revenge), a lost boss challenge and a logout.
	public static class Play
	{
		/// <summary>
		/// Null while the path runs and after it ends well; otherwise it holds the message of the
		/// wait that timed out.
		/// </summary>
		public static string Failure;
		// The scenes reached, in order: each scene loaded, and each scene shown over another.
		public static readonly List<string> Reached = new List<string>();
		/// <summary>
		/// Null at the start, so the first Step records the first scene.
		/// </summary>
		static string s_level;
		/// <summary>
		/// Nested coroutines: the top one runs, and one it yields is pushed and run at once in the
		/// same frame.
		/// </summary>
		static readonly Stack<IEnumerator> s_stack = new Stack<IEnumerator>();
		/// <summary>
		/// Overlays shown last frame. An overlay leaves this set once it is gone, so showing it
		/// again adds it to Reached again.
		/// </summary>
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
			// Everything is reset, so a second Start runs the path from its beginning.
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
				// Add is false while the overlay stays shown, so it is logged only on the frame it
				// appears.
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
				// A finished coroutine is popped and its parent resumes in the same frame. Any
				// yielded value that is not an IEnumerator ends the frame. An empty stack means
				// the path is done, with Failure still null.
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
				// Only a TimeoutException ends the path here; any other exception goes on up to
				// Main.
				Failure = e.Message;
			}
			return false;
		}

		/// <summary>
		/// Waits are counted in frames at 30 per second. With the 60 s default, it throws on frame
		/// 1801. A condition already true returns in the same frame, without yielding.
		/// </summary>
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
			// By default the button is found by name. It is looked up again on every try, and
			// pressed each frame until UICamera.Click takes it.
			find = find ?? (() => GameObject.Find(button));
			yield return Until("button " + button + " pressed", () => find() != null && UICamera.Click(find()));
		}

		// A finger on the screen over these world points, a frame on each, then lifted: a tap, or a drawn line.
		static IEnumerator Touch(params Vector3[] points)
		{
			// Each point is held down for two frames, so that the game sees both the position and
			// the press. Three points take 3 * 2 + 1 = 7 frames, counting the release.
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

		// The headquarters map shown, its player loaded.
		static bool OnTheMap => LevelCreation.Instance != null && LevelCreation.Instance.gameObject.activeInHierarchy && GameTools.Player != null;

		static bool Fighting => ClassicGameplay.Instance != null && ClassicGameplay.Instance.State == ClassicGameplay.GameState.Playing;

		// A tap on a widget of the battle's UI, where it shows on the screen (through the UI camera).
		static IEnumerator TapUI(GameObject widget)
		{
			// Battle UI widgets are placed by the UI camera, not the main one, so their screen
			// point comes from that camera.
			Input.SetMousePosition(UI.Instance.CameraUI.WorldToScreenPoint(widget.transform.position));
			Input.SetMouseButton(0, true);
			yield return null;
			yield return null;
			Input.SetMouseButton(0, false);
			yield return null;
		}

		// The medals taken by taps in the fight.
		static int s_medalsTaken;

		// A fight: to win, a line drawn from the squad to the point to take, leaders' bubbles, medals and power-ups tapped
		// as they show; to lose, nothing done; to its end.
		static IEnumerator Fight(bool win)
		{
			yield return Until("the fight starts", () => Fighting);
			s_medalsTaken = 0;
			List<Squad> taken = new List<Squad>();
			// Here, frame counts turns of the loop. The touches and taps it waits on add frames,
			// so the 90-turn interval is at least 3 s and the limit at least four minutes.
			for (int frame = 0; Fighting; frame++)
			{
				// The line goes to a beaten leader off the screen, to bring him into view, else to the point.
				Squad squad = SoldiersManager.Instance.CurrentSquad;
				if (win && frame % 90 == 0 && squad != null)
				{
					// A beaten leader off the screen takes the line before the capture point.
					PrisonnerSoldier away = UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>().FirstOrDefault(b => b.Squad != null && !OnScreen(b));
					Vector3 from = squad.CenterOfMass, to = away != null ? away.Squad.LeaderPosition : GameObject.Find("CapturePoint").transform.position;
					yield return Touch(from, Vector3.Lerp(from, to, 0.5f), to);
				}
				if (win)
					yield return Taps(taken);
				// The list is copied with ToArray, so squads can be removed from it inside the
				// loop.
				foreach (Squad down in taken.Where(s => s.Count == 0).ToArray())
				{
					taken.Remove(down);
					Debug.Log("[play] the taken leader's squad is down");
				}
				if (frame > 30 * 240)
					throw new TimeoutException("the fight went on for four minutes");
				yield return null;
			}
			Debug.Log("[play] fight ended: " + ClassicGameplay.Instance.State);
		}

		static bool OnScreen(Component widget) => Inside(UI.Instance.CameraUI.WorldToScreenPoint(widget.transform.position));

		/// <summary>
		/// Screen edges count as inside.
		/// </summary>
		static bool Inside(Vector3 at) => at.x >= 0f && at.x <= Screen.width && at.y >= 0f && at.y <= Screen.height;

		// The beaten leaders' bubbles, the medals, the full reserve gauge and the power-up that show on the screen, each tapped.
		static IEnumerator Taps(List<Squad> taken)
		{
			foreach (PrisonnerSoldier bubble in UnityEngine.Object.FindObjectsOfType<PrisonnerSoldier>())
			{
				// The null checks use Unity's test for destroyed objects. A leader already taken
				// is not tapped again.
				if (bubble == null || bubble.Squad == null || taken.Contains(bubble.Squad) || !OnScreen(bubble))
					continue;
				Squad leaders = bubble.Squad;
				Vector3 at = UI.Instance.CameraUI.WorldToScreenPoint(bubble.transform.position);
				yield return TapUI(bubble.gameObject);
				// A bubble destroyed by the tap means its leader was taken.
				if (bubble == null)
				{
					taken.Add(leaders);
					Debug.Log("[play] leader's bubble tapped at (" + (int)at.x + ", " + (int)at.y + "): leader taken, his squad of " + leaders.Count + " falls");
				}
			}
			// A tap takes each medal under the finger (a combo drops them in a pile).
			Func<int> takenMedals = () => UnityEngine.Object.FindObjectsOfType<Medal>().Count(m => !m.GetComponent<Collider>().enabled);
			foreach (Medal medal in UnityEngine.Object.FindObjectsOfType<Medal>())
			{
				if (medal == null || !medal.GetComponent<Collider>().enabled || !OnScreen(medal))
					continue;
				int before = takenMedals();
				yield return TapUI(medal.gameObject);
				int takenNow = takenMedals() - before;
				if (takenNow > 0)
					Debug.Log("[play] medal tapped: " + takenNow + " taken (" + (s_medalsTaken += takenNow) + " in this fight)");
			}
			GameObject reserve = GameObject.Find("Reserve2");
			Squad squad = SoldiersManager.Instance.CurrentSquad;
			// A gauge of 10 or more counts as full. An empty squad has nothing to reinforce, so
			// the gauge is not tapped.
			if (reserve != null && ClassicGameplay.Instance.GetCurrentGauge() >= 10 && squad != null && squad.Count > 0)
			{
				int count = squad.Count;
				yield return TapUI(reserve);
				Debug.Log("[play] full reserve gauge tapped: the squad of " + count + " is now " + squad.Count);
			}
			PowerUp powerUp = Find<PowerUp>();
			if (powerUp != null && OnScreen(powerUp))
			{
				yield return TapUI(powerUp.gameObject);
				// The five frames also let the tap act before the check below, where a destroyed
				// power-up shows it was taken.
				for (int frame = 0; frame < 5; frame++) // one running ends before the next starts
					yield return null;
				if (powerUp == null)
					Debug.Log("[play] power-up tapped: " + PowerUpsManager.Instance.PowerUpActual + " acts");
			}
		}

		// A new player: the title screen's Start, the intro video, the micro tutorial, the login screen.
		static IEnumerator NewPlayer(int color = 2)
		{
			yield return Until("title screen shows", () => Find<SceneIntro>() != null && Find<SceneIntro>().UIRoot.activeInHierarchy);
			yield return Press("Start");
			yield return Scene("Video");
			yield return Scene("scene_tuto_micro");
			// Its first step waits for a tap near (0, 0, 20), where the hand points, on the screen; the squad goes there.
			Vector3 tap = new Vector3(0f, 0f, 20f);
			GameObject hand = null;
			Func<Vector3> pointed = () => hand.GetComponent<TutorialHandManager>().HandCamera.WorldToScreenPoint(hand.transform.position);
			// hand is set inside the condition, before pointed() uses it; the && order keeps
			// pointed() from running while hand is null. The hand must be within 20 px of the
			// spot, and the spot must be on the screen.
			yield return Until("the tutorial's hand points at the spot to tap, on the screen", () => (hand = GameObject.Find("HandTutoUI")) != null && Fighting
				&& Vector2.Distance(pointed(), Camera.main.WorldToScreenPoint(tap)) < 20f && Inside(Camera.main.WorldToScreenPoint(tap)), 10f);
			Vector3 spot = Camera.main.WorldToScreenPoint(tap), at = pointed();
			Debug.Log("[play] the spot to tap shows at (" + (int)spot.x + ", " + (int)spot.y + ") on the " + Screen.width + "x" + Screen.height
				+ " screen, the hand at (" + (int)at.x + ", " + (int)at.y + ")");
			// Taps are repeated about every 33 frames (the touch's three plus 30) until the
			// squad's centre is within 5 units of the spot. The 62nd try throws.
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

			yield return Join(color);
			// The record is raised only once the join has given the account a name and hash to
			// post with.
			if (!OfflineVersion.IsOffline)
				RaiseRecord();
		}

		static IEnumerator Script()
		{
			yield return Scene("Splash");
			yield return NewPlayer();
			// The game started again: a returning player, whom the title screen sends to his headquarters map.
			yield return Restart();
			TutorialPassed();
			yield return ShopOnTheMap();

			yield return Headquarters();

			// An attack on another player, found on the colour-war map: online the player of colour 3 who took a name
			// (his map, Captain-Pink's, has a second area held by three tanks), offline one of the canned list.
			yield return FindOpponent(3);
			// Its first area won (the card hidden under one of its items, when that item falls, is won), the reward chest
			// opened (or, without a key, the key's offer declined), then continued from the scoring to the second.
			List<string> owned = OwnedCards();
			// Cards owned before the fight are compared with those after, so only the cards this
			// fight won are kept.
			yield return AttackArea(true, 1);
			s_won = OwnedCards().Except(owned).ToList();
			Debug.Log("[play] cards won in the fight: " + (s_won.Count > 0 ? string.Join(", ", s_won) : "none"));
			yield return Chest();
			yield return ScoringVideo();
			yield return Press("ContinueButton");
			// The second area lost (the squad stays at its start, the tanks come), retried (bought with prisms), then quit.
			yield return AttackArea(false, 2);
			yield return MercenaryRetry();
			yield return Retry();
			yield return ShortOfPrisms();
			yield return Press("QuitButton");
			yield return Scene("Empty_Scene");
			yield return Scene("CreationMap");
			yield return MapWindows();
			yield return SecondAccount();

			// A boss challenge on that second area, lost: the boss retry screen shows over the fight.
			yield return FindOpponent(3);
			// The boss mode is set before the attack, so the fight starts as a challenge.
			ClassicGameplay.BossModeActive = ClassicGameplay.BossModeState.Challenge;
			yield return AttackArea(false, 2, false);
			yield return Until("BossRetry shown", () => s_shown.Contains("BossRetry"), 30f);
			yield return Logout();
		}

		static List<string> s_won;

		/// <summary>
		/// Only collection parts whose value is true count as owned.
		/// </summary>
		static List<string> OwnedCards() => GameTools.Player.Collection.GetAllCollectionParts().Where(part => part.Value).Select(part => part.Key).ToList();

		// The game started again by a returning player, up to his headquarters map.
		static IEnumerator Restart()
		{
			// Loading Splash again replays the start of the game, as a restart on a device would.
			Application.LoadLevel("Splash");
			yield return Scene("Splash");
			yield return Scene("Intro");
			yield return Until("title screen shows", () => Find<SceneIntro>().UIRoot.activeInHierarchy);
			yield return Press("Start");
			yield return Until("headquarters map (CreationMap) active", () => s_shown.Contains("CreationMap") && GameTools.Player != null);
		}

		// A finger put down at a screen point (pressing what is there, if given), moved to another over a few frames, lifted.
		static IEnumerator Drag(Vector3 from, Vector3 to, GameObject pressed = null)
		{
			// The pressed object is clicked on the first frame, while the finger is down. The
			// finger then passes through 6 points, from 0 to 1 in steps of 1/5, each held two
			// frames; with the 3 frames after the release, that is 15 frames.
			Input.SetMousePosition(from);
			Input.SetMouseButton(0, true);
			if (pressed != null)
				UICamera.Click(pressed);
			for (int i = 0; i <= 5; i++)
			{
				Input.SetMousePosition(Vector3.Lerp(from, to, i / 5f));
				yield return null;
				yield return null;
			}
			Input.SetMouseButton(0, false);
			for (int frame = 0; frame < 3; frame++)
				yield return null;
		}

		/// <summary>
		/// Map tiles are placed by the main camera, unlike the battle UI's widgets.
		/// </summary>
		static Vector3 OnScreen(string path) => Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position);

		static string Label(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

		// What the item bar's shown entries have left.
		static string Offered() => string.Join(", ", UnityEngine.Object.FindObjectsOfType<ItemSelector>().Select(e => e.ItemInfos.MicroItem + " " + LevelCreation.Instance.Inventory.GetRemainingItem(e.ItemInfos)));

		static string ItemOn(int tile)
		{
			MacroDropableItem item = GameObject.Find("Level1/Points/Tile" + tile).GetComponentInChildren<MacroDropableItem>();
			return item != null ? item.ItemInfos.MicroItem.ToString() : "nothing";
		}

		// On the headquarters map: the options (volumes, version, gift code, language), an area's difficulty, two items
		// dragged from the bar onto tiles, the first placed until none is left, one of them picked up and moved, then all
		// taken off, the camera panned and zoomed; then, the game started again, what was saved.
		static IEnumerator Headquarters()
		{
			yield return Press("OptionsButton");
			OptionMenu options = Find<OptionMenu>();
			yield return null;
			Debug.Log("[play] options open: version '" + options.VersionLabel.text + "', gift code '" + options.CrossCodeLabel.text + "'");
			yield return Press("SoundFX", () => GameObject.Find("Options/SoundFX"));
			yield return Press("Music", () => GameObject.Find("Options/Music"));
			// With a default of 1, a volume that was never saved does not read as off.
			yield return Until("sound and music volumes off", () => PlayerPrefs.GetFloat("FXVolume", 1f) == 0f && PlayerPrefs.GetFloat("MusicVolume", 1f) == 0f, 5f);
			string sound = Label("Options/SoundFX/Label");
			yield return Press("Lang_FR");
			Debug.Log("[play] language FR: the sound switch reads '" + Label("Options/SoundFX/Label") + "' (was '" + sound + "')");
			yield return Press("Lang_EN");
			yield return Press("Close", () => GameObject.Find("Options/Close"));

			// Money is read before the purchase, so the log shows the difficulty's cost.
			int money = GameTools.Player.Money;
			if (GameObject.Find("Level1/DifficultySelector/Show") == null)
				Debug.Log("[play] no difficulty selector: the tech tree's difficulty change (headquarters branch, level 11) is not the player's");
			else
			{
				yield return Press("Show", () => GameObject.Find("Level1/DifficultySelector/Show"));
				yield return Press("Difficulty2", () => GameObject.Find("Level1/DifficultySelector/Choices/Difficulty2"));
				Debug.Log("[play] area 1 difficulty 2 bought: money " + money + " -> " + (int)GameTools.Player.Money);
			}

			ItemSelector[] entries = UnityEngine.Object.FindObjectsOfType<ItemSelector>();
			if (entries.Length < 2)
				Debug.Log("[play] the item bar has " + entries.Length + " entries (offline the player owns no items): nothing placed");
			else
			{
				yield return Drag(Camera.main.WorldToScreenPoint(entries[0].transform.position), OnScreen("Level1/Points/Tile5"), entries[0].gameObject);
				yield return Drag(Camera.main.WorldToScreenPoint(entries[1].transform.position), OnScreen("Level1/Points/Tile6"), entries[1].gameObject);
				Debug.Log("[play] dragged from the item bar: Tile5 holds " + ItemOn(5) + ", Tile6 " + ItemOn(6) + "; area 1 costs " + Label("Level1/CostSpriteArea/LabelCost"));
				string held = ItemOn(5);
				yield return Drag(Camera.main.WorldToScreenPoint(entries[1].transform.position), OnScreen("Level1/Points/Tile5"), entries[1].gameObject);
				Debug.Log("[play] dropped onto Tile5, which held " + held + ": Tile5 holds " + ItemOn(5) + "; the bar offers " + Offered());
				// The first entry placed until none is left, one of them moved to another tile, then all taken off the map.
				GameObject first = entries[0].gameObject;
				List<int> placed = new List<int>();
				// Tiles 0 to 4 are tried, and the loop stops once the entry hides, when none is
				// left. placed keeps the tiles used, in order.
				for (int tile = 0; first.activeSelf && tile < 5; placed.Add(tile++))
					yield return Drag(Camera.main.WorldToScreenPoint(first.transform.position), OnScreen("Level1/Points/Tile" + tile), first);
				Debug.Log("[play] " + placed.Count + " more placed: the bar offers " + Offered() + ", the entry " + (first.activeSelf ? "shown" : "hidden, a press on it " + (UICamera.Click(first) ? "taken" : "refused")));
				yield return Drag(OnScreen("Level1/Points/Tile0"), OnScreen("Level1/Points/Tile4"), GameObject.Find("Level1/Points/Tile0"));
				// The list follows the item moved from Tile0 to Tile4, so it is taken off from its
				// new tile.
				placed[0] = 4;
				Debug.Log("[play] picked up from Tile0 onto Tile4: Tile0 holds " + ItemOn(0) + ", Tile4 " + ItemOn(4) + "; the bar offers " + Offered());
				foreach (int tile in placed)
					yield return Drag(OnScreen("Level1/Points/Tile" + tile), new Vector3(5, 5, 0), GameObject.Find("Level1/Points/Tile" + tile));
				Debug.Log("[play] taken off the map: the bar offers " + Offered() + ", the entry " + (first.activeSelf ? "shown" : "hidden"));
			}

			Camera camera = Camera.main;
			// Integer division: a 1280 x 720 screen gives a centre of (640, 360).
			Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			yield return Drag(centre, centre - new Vector3(500, 0, 0));
			for (int frame = 0; frame < 60; frame++)
				yield return null;
			Debug.Log("[play] map panned by a drag: camera x 0 -> " + camera.transform.position.x.ToString("0.00"));
			foreach (float[] pinch in new[] { new[] { 100f, 500f }, new[] { 500f, 100f } })
			{
				for (int i = 0; i <= 5; i++)
				{
					// The two fingers are half the gap from the centre on each side. At step 1 of
					// the opening pinch, the gap is Lerp(100, 500, 0.2) = 180, so each finger is
					// 90 px from the centre.
					float half = Mathf.Lerp(pinch[0], pinch[1], i / 5f) / 2;
					Input.SetTouches(new Touch { position = new Vector2(centre.x - half, centre.y) }, new Touch { position = new Vector2(centre.x + half, centre.y) });
					yield return null;
					yield return null;
				}
				// No touches, so the next pinch starts afresh.
				Input.SetTouches();
				for (int frame = 0; frame < 90; frame++)
					yield return null;
				Debug.Log("[play] map pinched " + (pinch[0] < pinch[1] ? "open" : "shut") + ": zoom (orthographic size) " + camera.orthographicSize.ToString("0.00")
					+ ", bounds " + CreationCameraUpdater.ZoomMin + " to " + CreationCameraUpdater.ZoomMax);
			}

			// The restart check needs the server's saved record, so it runs only online.
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Restart();
			Debug.Log("[play] after the restart: Tile5 holds " + ItemOn(5) + ", Tile6 " + ItemOn(6) + ", the bar offers " + Offered() + "; area 1 difficulty " + MacroLevelCommon.Instance.Areas[0].SubId
				+ (GameTools.Player.OwnTerritoryDifficulty(1, 2) ? " (difficulty 2 owned)" : "") + "; the booster's cards " + (s_booster.All(GameTools.Player.Collection.GetPartState) ? "owned" : "lost")
				+ ", prisms " + GameTools.Player.HardCurrency);
			SimpleJSON.JSONNode saved = null;
			// The callback fills saved; the wait below gives the server 20 s to answer.
			NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => saved = node);
			yield return Until("the server's record of the player", () => saved != null, 20f);
			Debug.Log("[play] on the server: map " + (string)saved["map_informations"] + ", territories '" + (string)saved["map_unlocked"] + "', money " + (string)saved["money"]);
		}

		// Logs out from the options of the map, as a returning player: the saved player is wiped and the game goes back to Splash.
		static IEnumerator Logout()
		{
			yield return Restart();
			Debug.Log("[play] after the restart: title " + GameTools.Player.CurrentTitle + ", medals " + string.Join(", ", GameTools.Player.GetAllMedals())
				+ ", money " + (int)GameTools.Player.Money + "; the cards won " + (s_won.All(GameTools.Player.Collection.GetPartState) ? "owned" : "lost") + ", the mercenary bought for the retry "
				+ (GameObject.Find("Mercs/Grid/1_Mercenary13") != null ? "in the mercenary bar" : "not in the mercenary bar") + ", prisms " + GameTools.Player.HardCurrency);
			yield return Press("OptionsButton");
			yield return Press("Logout");
			yield return Scene("Splash");
			yield return null;
			Debug.Log("[play] logged out: the saved player's name is now '" + GameTools.GetPlayerPseudo() + "'");
		}

		static GameObject BoardPart(string item, string part) => Array.Find(LevelCreation.Instance.CollectionUI.GetComponentsInChildren<CollectionBoard>(), b => b.Item.ID == item)?.transform.Find(part).gameObject;

		// The collection's buy button of the rookie's title, which shows its missing card's price, pressed: bought with prisms.
		static IEnumerator CollectionPurchase()
		{
			yield return Press("CollectionMenuButton");
			yield return Press("TabFame");
			Debug.Log("[play] the rookie's title's buy button shows " + BoardPart("200", "BuyButton/BuySprites/Price").GetComponent<UILabel>().text + " (prisms " + GameTools.Player.HardCurrency + ")");
			yield return Press("BuyButton", () => BoardPart("200", "BuyButton"));
			yield return Until("the rookie's title bought with prisms", () => CollectionManager.HasItem("200"), 20f);
			yield return Press("CollectionCloseButton");
		}

		// Back on the map: the collection (the won cards collected as it closes), the achievements (an unlocked one's reward
		// collected) and the ranking (the league's best, then the friends' plate), each opened from the front menu and closed.
		static IEnumerator MapWindows()
		{
			yield return Until("headquarters map active", () => OnTheMap);
			// A title and a medal, as a booster's rewards give them (the booster bought deals its cards at random; nothing else gives a title).
			GameTools.Player.Collection.UnlockSpecificCard(200, 0);
			GameTools.Player.Collection.UnlockSpecificCard(250, 0);
			yield return Press("CollectionMenuButton");
			Debug.Log("[play] the collection's tabs marked new: " + string.Join(", ", LevelCreation.Instance.CollectionMenu.GetComponentsInChildren<CollectionCategoryButton>().Where(t => t.UnlockedItemIndicator.activeSelf).Select(t => t.Category)));
			yield return Press("TabFame");
			foreach (string item in new[] { "200", "250" })
				yield return Press("EquipSwitch", () => BoardPart(item, "EquipSwitch"));
			Debug.Log("[play] title " + GameTools.Player.CurrentTitle + " and medals " + string.Join(", ", GameTools.Player.GetAllMedals()) + " equipped");
			yield return Press("TabAttack");
			yield return Press("CollectionCloseButton");
			yield return Until("the won cards collected", () => !CollectionManager.HasJustUnlockedCard(CollectionCategory.Attack) && !CollectionManager.HasJustUnlockedCard(CollectionCategory.Fame));

			yield return Press("SuccesMenuButton");
			List<SuccessUIContainer> boards = LevelCreation.Instance.SuccesMenu.GetComponentInChildren<SuccesGridManager>().Containers;
			// Only the first two boards shown are listed and logged.
			Func<IEnumerable<SuccessUIContainer>> shown = () => boards.Where(b => b.gameObject.activeInHierarchy).Take(2);
			yield return Until("achievements listed with their progress", () => shown().Count() == 2 && shown().All(b => !string.IsNullOrEmpty(b.ProgressLabel.text)));
			foreach (SuccessUIContainer board in shown())
				Debug.Log("[play] achievement " + board.SuccesComponent.ID + ": " + board.SuccesComponent.State + ", progress \"" + board.ProgressLabel.text + "\"");
			SuccessUIContainer unlocked = boards.Find(b => b.gameObject.activeInHierarchy && b.SuccesComponent.State == SuccesState.Unlocked);
			if (unlocked != null)
			{
				// Money is read before the press; the wait below needs the reward's gold to raise
				// it.
				int money = GameTools.Player.Money;
				yield return Press("RewardButton", () => unlocked.RewardButton.gameObject);
				yield return Until("the reward's gold the player's", () => GameTools.Player.Money > money, 5f);
				Debug.Log("[play] achievement " + unlocked.SuccesComponent.ID + " reward collected: " + unlocked.SuccesComponent.State + "; money " + money + " -> " + (int)GameTools.Player.Money);
			}
			yield return Press("SuccesCloseButton");

			RankingPanelController ranking = LevelCreation.Instance.RankingPanel;
			RankingUIEntryContainer first = null;
			yield return Press("RankingMenuButton");
			// first is set inside the condition. The logs and the friends' plate check below read
			// that same entry.
			yield return Until("the league's best players", () => ranking.ListPanel.gameObject.activeInHierarchy
				&& (first = ranking.Grid.transform.Find("Entry_001").GetComponent<RankingUIEntryContainer>()).gameObject.activeSelf && !string.IsNullOrEmpty(first.GetPlayerName()));
			Debug.Log("[play] ranking: " + first.RankLabel.text + ". " + first.NameLabel.text + " " + first.EloLabel.text);
			for (int frame = 0; frame < 70; frame++)
				yield return null;
			yield return Press("Plate4");
			yield return Until("the friends' plate", () => first.NameLabel.text == "Invite_Friends", 5f);
			yield return Press("CloseButton", () => ranking.CloseButton.gameObject);
			yield return Until("the map's front menu back", () => LevelCreation.Instance.FrontMenu.activeSelf, 5f);
		}

		// The login screen over the tutorial's end: the player picks his colour as soon as the panel shows, types names that
		// the screen refuses (each shows its label; the join sends nothing) and, online, one another player already has
		// (the server's reason shows), then his own, and joins, which names his account and takes him to his headquarters
		// map, in the colour saved with it.
		static IEnumerator Join(int color)
		{
			yield return Until("login screen shows", () => Find<LoginSceneController>() != null && Find<LoginSceneController>().LoginPanel.activeInHierarchy, 10f);
			LoginSceneController login = Find<LoginSceneController>();
			yield return Press("Color" + color);
			yield return Until("join button shows", () => login.JoinButton.activeInHierarchy);
			// Each of these names must be refused on the device. Neither a loading screen nor a
			// saved player name may follow.
			foreach (string wrong in new[] { "Q", "Bad Name", "Abcdefghijklmn", "" })
			{
				login.LoginInput.text = wrong;
				yield return Press("JoinButton");
				for (int frame = 0; frame < 30; frame++)
					yield return null;
				if (Find<LoadingScreen>() != null || GameTools.GetPlayerPseudo() != "")
					throw new TimeoutException("the name \"" + wrong + "\" was sent");
				Debug.Log("[play] name \"" + wrong + "\" refused: LabelError \"" + login.LabelError.text + "\", nothing sent");
			}
			// Names built from the clock's hours, minutes and seconds differ from one run to the
			// next, unless two runs start in the same second of the day.
			string name = "Recruit" + DateTime.Now.ToString("HHmmss");
			if (!OfflineVersion.IsOffline)
			{
				// Another player, on another device, has already taken a name, in colour 3, and built his map.
				string taken = "Taken" + DateTime.Now.ToString("HHmmss");
				// The other player's hash is his name. Colour 3 is the colour that FindOpponent(3)
				// presses later.
				ServerPost("Player/Create", "{\"name\":\"" + taken + "\",\"hash\":\"" + taken + "\",\"color\":3}");
				ServerPost("Player/Update", "{\"name\":\"" + taken + "\",\"hash\":\"" + taken + "\",\"fields\":{\"map_informations\":"
					+ System.Text.Json.JsonSerializer.Serialize(OpponentMap()) + "}}");
				login.LoginInput.text = taken;
				yield return Press("JoinButton");
				// The error label fills only when the server's refusal arrives.
				yield return Until("the server's answer to \"" + taken + "\"", () => login.LabelError.text != "", 20f);
				Debug.Log("[play] name \"" + taken + "\" refused by the server: LabelError \"" + login.LabelError.text + "\"");
			}
			login.LoginInput.text = name;
			yield return Press("JoinButton");
			yield return Scene("CreationMap", 20f);
			yield return Until("the new player's headquarters map", () => OnTheMap, 20f);
			Debug.Log("[play] " + GameTools.GetPlayerPseudo() + " joined in colour " + color + "; his account's colour: " + GameTools.Player.ColorID);
		}

		// The retry that the scoring's walk shows at its end after a defeat, when the shop gives its price (offline it has none).
		static IEnumerator Retry()
		{
			// The retry button is awaited for up to 600 frames (20 s).
			for (int frame = 0; frame < 30 * 20 && GameObject.Find("RetryButton") == null; frame++)
				yield return null;
			if (GameObject.Find("RetryButton") == null)
			{
				Debug.Log("[play] no retry offered (no retry price from the shop): the scoring stays");
				yield break;
			}
			yield return Press("RetryButton");
			// Up to 450 frames (15 s) for either the fight to load or the currency popup to show.
			for (int frame = 0; frame < 30 * 15 && Application.loadedLevelName != "VersusScene" && GameObject.Find("OpenShopCurrencyPack") == null; frame++)
				yield return null;
			if (Application.loadedLevelName == "VersusScene")
				yield return Fought(false);
			else
				Debug.Log("[play] the retry was not bought (prisms short, or no answer to the purchase): the scoring stays");
		}

		// A call to the game server's routes, made outside the game (another player's device, the server's own records).
		static void ServerPost(string route, string body)
		{
			// The base address comes from TACTILEWARS_SERVER. Wait blocks the frame until the post
			// is done.
			using var http = new System.Net.Http.HttpClient();
			http.PostAsync(Environment.GetEnvironmentVariable("TACTILEWARS_SERVER") + "/json/TactileWars/v1/" + route, new System.Net.Http.StringContent(body)).Wait();
		}

		// The new player's record on the server stand-in, as a player who has played on: level 11 (the scoring's video shows
		// from level 2; nothing in the fragment raises a level), his tech tree's headquarters branch up to the difficulty
		// change (its 7th node) and its power-ups' branch up to their drop rate (its 2nd; nothing in the fragment unlocks a
		// node: TechTree.Unlock has no caller).
		static void RaiseRecord()
		{
			// techtree is a JSON string inside the JSON, so its quotes are escaped twice. Once the
			// outer JSON is read, its value is {"HQ":{"count":"7"},"PowerUps":{"count":"2"}}.
			ServerPost("Player/Update", "{\"name\":\"" + GameTools.GetPlayerPseudo() + "\",\"hash\":\"" + GameTools.GetPlayerHash()
				+ "\",\"fields\":{\"level\":11,\"techtree\":\"{\\\"HQ\\\":{\\\"count\\\":\\\"7\\\"},\\\"PowerUps\\\":{\\\"count\\\":\\\"2\\\"}}\"}}");
			Debug.Log("[play] the player's record on the server: level 11, the headquarters branch up to the difficulty change, the power-ups' up to their drop rate");
		}

		static GameObject ShopPage => GameObject.Find("ShopRoot/Window/Pages/" + Builders.ShopBuilders.CurrencyPage);

		// The map's shop (online: offline the catalogue never loads): its prism packs, one tried (the store answers
		// unpaid, and the shop says so), its video for gold, its boosters' page; closed back to the map, the booster bought
		// there opened.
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
			// The original text is compared, so the message matches in any language.
			yield return Until("the shop says: " + ShopArticle.PurchaseRefused, () => message.OriginalText == ShopArticle.PurchaseRefused);
			// Two videos in a row, and each must raise the gold on its own.
			for (int video = 1; video <= 2; video++)
			{
				int money = (int)GameTools.Player.Money;
				yield return Press("VideoButton");
				yield return Until("the shop's video watched (" + video + "): gold " + money + " and more", () => (int)GameTools.Player.Money > money);
			}
			// The boosters' page: a Silver booster bought with prisms, a Gold one refused (too few prisms left).
			yield return Press("BoostersButton");
			grid = GameObject.Find("ShopRoot/Window/Pages/" + Builders.ShopBuilders.BoostersPage + "/Grid").transform;
			Debug.Log("[play] the shop's boosters page lists " + string.Join(", ", grid.Cast<Transform>().Select(t => t.name)) + "; prisms " + GameTools.Player.HardCurrency);
			// Cards owned before the purchase, so that those the booster deals can be told apart.
			List<string> owned = OwnedCards();
			yield return Press("BOOSTER_SILVER");
			yield return Until("the Silver booster bought: it waits on the map", () => Find<MacroBooster>() != null);
			Debug.Log("[play] Silver booster bought, prisms " + GameTools.Player.HardCurrency);
			yield return Press("BOOSTER_GOLD");
			yield return Until("the Gold booster refused: the shop says " + ShopArticle.PurchaseRefused, () => message.OriginalText == ShopArticle.PurchaseRefused);
			yield return Press("CloseButton");
			yield return Until("the shop closed, the map's front menu back", () => ShopPage == null && GameObject.Find("FrontUI") != null);
			// The booster is pressed only once it sits in the centre.
			yield return Until("the booster in the centre", () => Find<MacroBooster>().transform.parent.name == "CenterAnchor");
			int gold = (int)GameTools.Player.Money;
			yield return Press("MacroBooster", () => Find<MacroBooster>().gameObject);
			yield return Until("the booster opened", () => Find<MacroBooster>() == null, 20f);
			s_booster = OwnedCards().Except(owned).ToList();
			Debug.Log("[play] the booster's cards: " + string.Join(", ", s_booster) + "; money " + gold + " -> " + (int)GameTools.Player.Money + ", prisms " + GameTools.Player.HardCurrency);
		}

		static List<string> s_booster = new List<string>();

		// At level 2 the scoring's video, once offered (the chest opened), adds 10 to the gold won.
		static IEnumerator ScoringVideo()
		{
			// Below level 2 the scoring offers no video.
			if (GameTools.Player.Level < 2)
				yield break;
			yield return Until("the scoring's video offered", () => GameObject.Find("VideoAdButton") != null && GameObject.Find("ContinueButton") != null);
			int before = ScoringLevel.MedalToAdd;
			yield return Press("VideoAdButton");
			// before is read before the press, so the wait needs exactly 10 more.
			yield return Until("the scoring's video watched: gold " + before + " + 10", () => ScoringLevel.MedalToAdd == before + 10);
		}

		static IEnumerator Recommended()
		{
			// A full scale of one means the recommendation has finished showing.
			yield return Until("a mercenary recommended", () => Find<ScoringLevel>().Recommendation.transform.localScale == Vector3.one);
		}

		// The lost fight retried with the recommended mercenary: the purchase denied once, then confirmed (paid in prisms).
		static IEnumerator MercenaryRetry()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			yield return Recommended();
			Debug.Log("[play] mercenary " + Find<ScoringLevel>().Recommendation.MercenarySprite.spriteName + " recommended at " + Find<ScoringLevel>().Recommendation.PriceLabel.text + " prisms");
			yield return Press("RetryMercsButton");
			yield return Press("DenyButton");
			yield return Recommended();
			yield return Press("RetryMercsButton");
			yield return Press("ConfirmButton");
			yield return Fought(false);
			Debug.Log("[play] retried with mercenary " + MercenariesManager.MercenarySelected + ", prisms left " + GameTools.Player.HardCurrency);
		}

		// Prisms spent: "not enough prisms" for the retry (already shown when the booster's cards left too few for the retry),
		// refused (no mercenary is recommended now: the one bought for the first retry is the player's); no key for the chest,
		// one bought, which leads to the shop's prisms page.
		static IEnumerator ShortOfPrisms()
		{
			if (OfflineVersion.IsOffline)
				yield break;
			// The popup may already show; otherwise the retry's press brings it up.
			if (GameObject.Find("OpenShopCurrencyPack") == null)
				yield return Press("RetryButton");
			yield return Press("RefuseButton");
			yield return Until("the popup refused, closed", () => GameObject.Find("OpenShopCurrencyPack") == null);
			yield return Press("Chest");
			yield return Press("ValidateButton");
			yield return Until("a key bought: the shop's prisms page", () => ShopPage != null);
			yield return Press("CloseButton");
		}

		// The macro tutorial that the map leads a new player through (steps up to 17) is not this path: the player is
		// taken past it, at the step the offline account starts at.
		static void TutorialPassed()
		{
			// The step is only raised, never lowered, so a player already past 50 keeps his step.
			if (GameTools.Player.TutorialStep < 50)
			{
				GameTools.Player.TutorialStep = 50;
				Debug.Log("[play] tutorial steps passed (50)");
			}
		}

		static IEnumerator Chest()
		{
			yield return Press("Chest");
			// Without a key, the chest shows the key's offer, which is declined.
			if (Find<ShopValidationKey>() != null)
				yield return Press("CancelButton");
		}

		// Captain-Pink's map (the game's fake opponent), given a second area held by three tanks.
		static string OpponentMap()
		{
			NetworkPlayer enemy = new NetworkPlayer("Captain-Pink", ((TextAsset)Resources.Load("FakePlayer/FakePlayerReceivedDef")).text);
			// The first five characters and the last one are dropped. For example, a description
			// 40 characters long keeps 34, from index 5.
			string area = enemy.LevelDescription.Substring(5, enemy.LevelDescription.Length - 6);
			return "{\"1\":" + area + ",\"2\":{\"difficulty\":1,\"items\":[{\"id\":5},{\"id\":5},{\"id\":5}]}}";
		}

		// The colour-war map, opened from the ready headquarters map (its tutorial popup, when it shows, paged through
		// and closed), and a colour pressed: the opponent found for it is attacked.
		static IEnumerator FindOpponent(int color)
		{
			yield return Until("the headquarters map ready", () => OnTheMap && Find<LoadingScreen>() == null);
			yield return Press("ColorWarButton");
			ColorWarTutoPopup popup = Find<ColorWarTutoPopup>();
			if (popup != null)
			{
				// One press per page after the first. Three steps take two presses, then the
				// close.
				for (int page = 1; page < popup.StepsList.Count; page++)
					yield return Press("ColorWarTutoPopup", () => popup.gameObject);
				yield return Press("the popup's close", () => popup.CloseButton);
			}
			yield return Press("FindOpponent" + color);
			yield return Scene("LevelAttack");
			Debug.Log("[play] colour " + color + " pressed: " + LevelAttack.PlayerToAttack.Name + ", of colour " + LevelAttack.PlayerToAttack.ColorID + ", to attack");
		}

		// On the attacked map: the next area's selector, the versus splash, the fight, the scoring.
		static IEnumerator AttackArea(bool win, int area, bool scoring = true)
		{
			yield return Scene("LevelAttack");
			// The null-conditional lookups leave Press retrying until the area's level and its
			// selector exist.
			yield return Press("Show", () => GameObject.Find("Level" + area)?.transform.Find("DifficultyViewer/Show")?.gameObject);
			yield return Fought(win, scoring);
		}

		static IEnumerator Fought(bool win, bool scoring = true)
		{
			yield return Scene("VersusScene");
			// One frame lets the versus screen fill its tip.
			yield return null;
			Debug.Log("[play] the versus screen's tip: " + Find<VersusScene>().TipsLabel.text);
			// SceneToLoad is read only after the versus scene has loaded.
			yield return Scene(VersusScene.SceneToLoad);
			yield return Fight(win);
			if (!scoring)
				yield break;
			yield return Until("Scoring shown", () => s_shown.Contains("Scoring"), 30f);
			if (win)
				Debug.Log("[play] Scoring counts the fight's medals: ScoringLevel.LocalMedalCount " + ScoringLevel.LocalMedalCount + ", " + s_medalsTaken + " taken by taps");
		}

		// The boss workshop, opened from the map: the legs, two cannons and the long cannon picked (online, the missing
		// paint brush and the long cannon's upgrade A bought with prisms), the preview turned by a drag to a full turn, the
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
			yield return Press("UpgradeA", () => GameObject.Find("BossWorkshop/Upgrades/UpgradeA"));
			yield return Buy("upgrade A of the long cannon", () => new BossCollectionData().HasUpgrade(900, 1));

			bool turned = false;
			// turned is set once an update of AP036 arrives.
			SuccesManager.Instance.OnVarDataUpdated += (id, value) => turned |= id == "AP036";
			Camera camera = GameObject.Find("BossWorkshop/UICamera").GetComponent<Camera>();
			Vector3 at = camera.WorldToScreenPoint(GameObject.Find("BossWorkshop/BossRealView").transform.position);
			// A 60 px drag is enough; the wait below takes the AP036 update as the sign of a full
			// turn.
			yield return Drag(at, at + new Vector3(60f, 0f, 0f));
			yield return Until("the preview dragged round a full turn (AP036)", () => turned, 10f);

			yield return Pick("Legs", 802);
			yield return Press("EquipButton", () => GameObject.Find("BossWorkshop/EquipButton"));
			yield return Until("the jumpers' purchase shows", () => GameObject.Find("OpenShopCurrencyPack/Popup") != null || GameObject.Find("ValidationWindow(Clone)") != null, 5f);
			Debug.Log("[play] the jumpers cost " + Find<EquipeModuleButton>().PriceLabel.text + ": " + (GameObject.Find("OpenShopCurrencyPack/Popup") != null
				? "too few prisms (" + GameTools.Player.HardCurrency + "), the currency popup shows" : "their price asks for confirmation"));
			if (GameObject.Find("OpenShopCurrencyPack/Popup") != null)
				yield return Press("RefuseButton", () => GameObject.Find("OpenShopCurrencyPack/Popup/RefuseButton"));
			if (!OfflineVersion.IsOffline)
			{
				NetworkPlayer saved = null;
				// The server is asked again, up to 21 times, until the saved boss's long cannon
				// shows upgrade A. saved is cleared before each request, so each wait needs a
				// fresh answer.
				for (int i = 0; saved == null || saved.SaveBossData == null || saved.SaveBossData.LongCannon.Upgrade != BossMonoBehavior.BossPartCannonType.UpgradeA; i++)
				{
					if (i > 20)
						throw new TimeoutException("the boss was never saved on the server");
					saved = null;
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
			yield return Press("AcceptButton", () => GameObject.Find("ValidationWindow(Clone)/AcceptButton"));
			yield return Until(what + " bought with prisms", bought, 20f);
			Debug.Log("[play] prisms left: " + GameTools.Player.HardCurrency);
		}

		// A slot of the workshop pressed, then its module in the inventory.
		static IEnumerator Pick(string slot, int module)
		{
			yield return Press(slot, () => GameObject.Find("BossWorkshop/Modules/" + slot));
			// The module is looked up for the slot's own type.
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

		// Online: the mercenary let go, a second player, on another device (its own data folder), joins in colour 4, builds
		// his boss, picks a mercenary and, on the colour-war map, finds the first player by his colour and raids him; then
		// the first player, back on his own device, sees the raid in his debrief and takes his revenge, where he meets the
		// second player's boss.
		static IEnumerator SecondAccount()
		{
			if (OfflineVersion.IsOffline)
			{
				yield return Workshop();
				yield return PickMercenary();
				yield break;
			}
			yield return Until("the headquarters map again", () => OnTheMap, 20f);
			string owner = GameTools.Player.Name, device = Application.persistentDataPath;
			int ownerColor = GameTools.Player.ColorID;
			// While a mercenary is selected (−1 means none), the bar is awaited for up to 150
			// frames.
			for (int frame = 0; MercenariesManager.MercenarySelected != -1 && OwnedMercenary == null && frame < 150; frame++)
				yield return null;
			if (MercenariesManager.MercenarySelected != -1 && OwnedMercenary != null)
				yield return Press("the picked mercenary, let go", () => OwnedMercenary);
			// The second account gets its own data folder, so the first player's saved data stays
			// as it was.
			Application.persistentDataPath = System.IO.Path.Combine(device, "second device");
			Application.LoadLevel("Splash");
			yield return Scene("Splash");
			yield return NewPlayer(4);
			yield return Restart();
			TutorialPassed();
			yield return Workshop();
			yield return CollectionPurchase();
			yield return Restart();
			Debug.Log("[play] after the restart: the paint brush " + (new BossCollectionData().GetUpgrades(852) >= 0 ? "owned" : "not owned") + ", the long cannon's upgrade A "
				+ (new BossCollectionData().HasUpgrade(900, 1) ? "owned" : "not owned") + ", the rookie's title " + (CollectionManager.HasItem("200") ? "owned" : "not owned") + ", prisms " + GameTools.Player.HardCurrency);
			yield return PickMercenary();
			// The raider's name is read once the second account has joined.
			string raider = GameTools.Player.Name;
			yield return FindOpponent(ownerColor);
			yield return Raid(owner);
			// The first player's folder is restored before the restart, so the game starts as him
			// again.
			Application.persistentDataPath = device;
			yield return Restart();
			yield return Revenge(raider);
		}

		// An attack on the found player's first area, the mercenary seen in the squad and, when the player has saved a boss,
		// his boss met; then back to the map.
		static IEnumerator Raid(string owner)
		{
			yield return Press("Show", () => GameObject.Find("Level1")?.transform.Find("DifficultyViewer/Show")?.gameObject);
			yield return Scene("VersusScene");
			yield return Scene(VersusScene.SceneToLoad);
			yield return Until("the fight starts", () => Fighting);
			MercenaryFought();
			// Cleared first, so a squad created before the fight cannot pass for the boss.
			SpawnAction.LastCreatedSquad = null;
			List<Squad> taken = new List<Squad>();
			for (int frame = 0; !(SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric); frame++)
			{
				GameObject point = GameObject.Find("CapturePoint");
				if (frame % 90 == 0 && point != null && SoldiersManager.Instance.CurrentSquad != null)
				{
					Vector3 from = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
					yield return Touch(from, Vector3.Lerp(from, point.transform.position, 0.5f), point.transform.position);
				}
				yield return Taps(taken);
				if (frame > 30 * 120)
					throw new TimeoutException("the boss never came");
				// The fight may end first (the area's waves retake the point, or the player has no boss).
				if (!Fighting)
					break;
				yield return null;
			}
			if (SpawnAction.LastCreatedSquad?.FirstUnit is BossGeneric boss)
			{
				BossGenericMonoBehavior parts = boss.BossMonoBehavior;
				Debug.Log("[play] " + owner + "'s boss comes: " + parts.Legs.GetType().Name + ", " + parts.Cannons[0].name + ", " + parts.Cannons[1].name + ", " + parts.LongCannon.name + " " + parts.UpgradeLongCannon);
				yield return BossCrate(boss);
			}
			else
				Debug.Log("[play] the fight ended (" + ClassicGameplay.Instance.State + ") before " + owner + "'s boss came (" + ClassicGameplay.BossModeActive + " mode)");
			yield return Until("the fight ends", () => !Fighting, 180f);
			// Lost to the waves, the attack goes back to the map; otherwise the scoring's quit does.
			yield return Until("Scoring shown, or the map", () => s_shown.Contains("Scoring") || Application.loadedLevelName == "CreationMap", 30f);
			// Only a won fight's scoring offers the chest.
			if (s_shown.Contains("Scoring") && ScoringLevel.Win)
				yield return Chest();
			if (s_shown.Contains("Scoring"))
				yield return Press("QuitButton");
			yield return Scene("CreationMap");
		}

		// A boss fight: the squad keeps to the boss's side, in reach of its cannons (so that it stays and fires rather than
		// running the squad over), until the boss's crate falls, 35 s in; then it goes up to the crate and shoots it open,
		// and the defender's soldiers inside come out to fight. Each line ends at its farthest point on the screen, if any.
		static IEnumerator BossCrate(BossGeneric boss)
		{
			IEnumerator Line(Vector3 to)
			{
				Vector3 from = SoldiersManager.Instance.CurrentSquad.CenterOfMass;
				// A point off the screen is pulled toward the squad by 0.8, up to ten times. A
				// distance of 100 becomes 80, then 64, and about 10.7 after ten pulls. If the
				// point is still off the screen, no line is drawn.
				for (int i = 0; i < 10 && !Inside(Camera.main.WorldToScreenPoint(to)); i++)
					to = Vector3.Lerp(from, to, 0.8f);
				if (Inside(Camera.main.WorldToScreenPoint(to)))
					yield return Touch(from, Vector3.Lerp(from, to, 0.5f), to);
			}
			// Lines drawn every 2 s until done, the fight going on.
			IEnumerator Lead(Func<Vector3> to, Func<bool> done, string what)
			{
				for (int frame = 0; !done(); frame++)
				{
					if (!Fighting)
						throw new TimeoutException("the boss fight ended before " + what);
					// A line is drawn on every 60th turn of the loop.
					if (frame % 60 == 0)
						yield return Line(to());
					yield return null;
				}
			}
			BossLootMonobehavior crate = null;
			// The squad is sent 30 units from x = 0, on the side it is already on, at the boss's
			// depth.
			yield return Lead(() => new Vector3(SoldiersManager.Instance.CurrentSquad.CenterOfMass.x > 0f ? 30f : -30f, 0f, boss.Position.z),
				() => (crate = Find<BossLootMonobehavior>()) != null, "his crate fell");
			// The crate's tag is read now, while the crate is there. It names the area its
			// soldiers defend.
			string spot = crate.WorldTagName;
			Debug.Log("[play] the boss's crate falls at " + spot + ", the squad of " + SoldiersManager.Instance.CurrentSquad.Count + " goes to it");
			// The squad is sent 8 units short of the crate, on its own side.
			yield return Lead(() => crate.transform.position + (SoldiersManager.Instance.CurrentSquad.CenterOfMass - crate.transform.position).normalized * 8f,
				() => crate == null, "his crate opened");
			// The crate's soldiers are the enabled squad that defends the crate's tag.
			Func<Squad> soldiers = () => Enumerable.Range(0, SoldiersManager.Instance.SquadCount).Select(i => SoldiersManager.Instance.GetSquad(i))
				.FirstOrDefault(squad => squad.FirstUnit?.AreaToDefend == spot && squad.Enabled);
			yield return Until("the crate shot open, its soldiers out", () => soldiers() != null, 10f);
			Debug.Log("[play] " + soldiers().Count + " soldiers of team " + soldiers().FirstUnit.Team + " come out of the crate to fight");
		}

		// The raid listed in the debrief with its revenge button: pressed, it attacks the raider back; back on the map,
		// the button is gone.
		static IEnumerator Revenge(string raider)
		{
			Func<DebriefItem> raid = () => UnityEngine.Object.FindObjectsOfType<DebriefItem>().FirstOrDefault(item => item.LabelPseudo.text == raider);
			yield return Until("the raid by " + raider + " in the debrief, with its revenge button", () => raid() != null && raid().RevengeButton.activeSelf, 20f);
			yield return Press("RevengeButton", () => raid().RevengeButton);
			yield return Scene("LevelAttack");
			yield return Raid(raider);
			// The revenge button must be hidden and its "not available" mark shown.
			yield return Until("the revenge button gone", () => raid() != null && !raid().RevengeButton.activeSelf && raid().RevengeNotAvailable.activeSelf, 20f);
		}
	}
}
