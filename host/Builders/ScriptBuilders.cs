using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The micro tutorial's scene and the prefabs the behaviour-tree nodes and the tutorial instantiate: the "Go" spoon
	// that GoAction shows for a while at a level's start, and the tutorial's text and hand.
	public static class ScriptBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("scene_tuto_micro", BuildTutorial);
			Engine.RegisterPrefab("Resources/Feedbacks/Go", () => new GameObject("Go").AddComponent<DestroyDelay>().gameObject);
			Engine.RegisterPrefab("Resources/Tuto/HandTutoRoot", HandTutoRoot);
		}

		// The tutorial's text, and its hand that points at what to do: a UI root of its own (its camera, its anchor at the
		// screen's bottom left, where the hand's position counts in pixels), which ClassicGameplay puts under the battle's.
		static GameObject HandTutoRoot()
		{
			GameObject root = new GameObject("HandTutoRoot");
			UIRoot ui = root.AddComponent<UIRoot>();
			AroundBuilders.Child<UILabel>(root, "TutoTxt");
			Camera camera = AroundBuilders.Child<Camera>(root, "HandCamera");
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 10f;
			GameObject anchor = AroundBuilders.Child(root, "AnchorBottomLeft");
			anchor.transform.localPosition = new Vector3(-camera.aspect * ui.manualHeight / 2f, -ui.manualHeight / 2f, 0f);
			GameObject handUi = AroundBuilders.Child(anchor, "HandTutoUI");
			TutorialHandManager hand = handUi.AddComponent<TutorialHandManager>();
			handUi.AddComponent<TutorialHand>();
			hand.HandCamera = camera;
			hand.Root = ui;
			hand.SpriteRoot = AroundBuilders.Child(handUi, "SpriteRoot");
			AroundBuilders.Child<UISprite>(hand.SpriteRoot, "Sprite");
			// Its animations move its SpriteRoot; each loops or goes back to Idle, so that one always plays.
			SpriteAnimable animable = hand.SpriteRoot.AddComponent<SpriteAnimable>();
			animable.DefaultAnimation = "Idle";
			foreach (string animation in new[] { "Idle", "Point", "PointPrisonner", "Tap", "Move", "Good", "Good_2", "Victory", "Hide" })
			{
				bool loop = animation == "Idle" || animation == "Point" || animation == "PointPrisonner" || animation == "Tap" || animation == "Hide";
				animable.Animations.Add(new SpriteAnimableAnimation
				{
					Name = animation, AnimDuration = 0.5f, Loop = loop, NextAnimationName = loop ? null : "Idle",
					AnimableParts = { new SpritePartAnimable { Part = hand.SpriteRoot } },
				});
			}
			root.transform.localScale = Vector3.one * (2f / ui.manualHeight);
			return root;
		}

		// The battle level led by the tutorial's first script (MicroTuto sets the tutorial's colours), with the tutorial's
		// spawn points, its capture point running the tutorial's capture script.
		static void BuildTutorial()
		{
			new GameObject("MicroTuto").AddComponent<MicroTuto>();
			BattleBuilders.BuildLevel("TutoMicroStart_1");
			GameObject spawnPoints = GameObject.Find("SpawnPoints");
			// The spot that the first step asks the player to tap, and the ground point that the hand follows when it points
			// in the world (SetHandToWorld).
			AroundBuilders.Child(spawnPoints, "TutoTapPoint").transform.position = new Vector3(0f, 0f, 20f);
			new GameObject("HandTarget").AddComponent<TweenPosition>().enabled = false;
			AroundBuilders.Child(spawnPoints, "TutoSpawn1").transform.position = new Vector3(-15f, 0f, 20f);
			AroundBuilders.Child(spawnPoints, "TutoSpawn2").transform.position = new Vector3(15f, 0f, 20f);
			AroundBuilders.Child(spawnPoints, "TutoSpawn3").transform.position = new Vector3(0f, 0f, 75f);
			GameObject.Find("CapturePoint").GetComponent<ScriptBehavior>().Initialize(ScriptAssetsManager.Precache("TutoCapture"));
		}
	}
}
