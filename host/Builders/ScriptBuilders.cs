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

		// The tutorial's text, and its hand that points at what to do.
		static GameObject HandTutoRoot()
		{
			GameObject root = new GameObject("HandTutoRoot");
			AroundBuilders.Child<UILabel>(root, "TutoTxt");
			SpriteAnimable hand = AroundBuilders.Child<SpriteAnimable>(AroundBuilders.Child(root, "HandTutoUI"), "Hand");
			foreach (string animation in new[] { "Idle", "Tap", "Good", "Hide" })
				hand.Animations.Add(new SpriteAnimableAnimation { Name = animation, AnimDuration = 0.5f });
			return root;
		}

		// The battle level led by the tutorial's first script, with the tutorial's spawn points, its capture point running
		// the tutorial's capture script.
		static void BuildTutorial()
		{
			BattleBuilders.BuildLevel("TutoMicroStart_1");
			GameObject spawnPoints = GameObject.Find("SpawnPoints");
			AroundBuilders.Child(spawnPoints, "TutoSpawn1").transform.position = new Vector3(-15f, 0f, 20f);
			AroundBuilders.Child(spawnPoints, "TutoSpawn2").transform.position = new Vector3(15f, 0f, 20f);
			AroundBuilders.Child(spawnPoints, "TutoSpawn3").transform.position = new Vector3(0f, 0f, 75f);
			GameObject.Find("CapturePoint").GetComponent<ScriptBehavior>().Initialize(ScriptAssetsManager.Precache("TutoCapture"));
		}
	}
}
