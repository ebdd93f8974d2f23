using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The boss level (its script's VictoryAction runs BossMode) and the cinematic bands of the boss's phase 2.
	public static class BossBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("Level_Boss", () => BattleBuilders.BuildLevel("BossLevel"));
			Engine.RegisterPrefab("Resources/Micro/CinematicMode", CinematicMode);
			Engine.RegisterPrefab("Resources/clignotant", () => new GameObject("clignotant"));
		}

		// Its tweens of group 0 bring the bands in, those of group 1 take them out.
		static GameObject CinematicMode()
		{
			GameObject go = new GameObject("CinematicMode");
			for (int group = 0; group < 2; group++)
				AroundBuilders.Child<TweenAlpha>(go, "Bands" + group).tweenGroup = group;
			return go;
		}
	}
}
