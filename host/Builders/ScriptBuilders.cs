using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The prefabs the behaviour-tree nodes instantiate: the "Go" spoon that GoAction shows at a level's start.
	public static class ScriptBuilders
	{
		public static void Register()
		{
			Engine.RegisterPrefab("Resources/Feedbacks/Go", () => new GameObject("Go"));
		}
	}
}
