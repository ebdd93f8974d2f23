using UnityEngine;

namespace TactileWarsHost.Builders
{
	// Scenes of the game's chain that no area builds: "BossRetry", loaded additively over a lost boss challenge
	// (ClassicGameplay.OnFinishAttack). The first commit has no script for it, so it holds only its UI root.
	public static class FlowBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("BossRetry", () => new GameObject("BossRetryRoot").AddComponent<UIPanel>());
		}

		// Ties a button to its handler, as the scenes do in the inspector: a click sends 'function' to 'target'.
		internal static void Message(GameObject button, GameObject target, string function)
		{
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
		}
	}
}
