using System;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// Start of the game and the network popups: the Splash scene (server status check, then the intro scene) and the
	// maintenance, inactivity and connection-troubles popups.
	public static class NetworkBuilders
	{
		// Scene the Splash loads when the server is up, whatever the screen ratio.
		public const string IntroScene = "Intro";

		public static void Register()
		{
			// The game's server is the stand-in on this machine unless TACTILEWARS_SERVER names another.
			if (Environment.GetEnvironmentVariable("TACTILEWARS_SERVER") == null)
				Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", "http://127.0.0.1:5080");
			Engine.RegisterScene("Splash", BuildSplash);
			Engine.RegisterPrefab("Resources/ServerMaintenance", BuildServerMaintenance);
			Engine.RegisterPrefab("Resources/DisconnectionInactivity", () => new GameObject("DisconnectionInactivity").AddComponent<DisconnectionInactivity>().gameObject);
			Engine.RegisterPrefab("Resources/ConnectionTroubles", () => new GameObject("ConnectionTroubles").AddComponent<ConnectionTroubles>().gameObject);
		}

		static void BuildSplash()
		{
			GameObject uiRoot = new GameObject("UIRoot");
			// The localisation prefab, kept from the first scene on (the login screen's errors are translated).
			AroundBuilders.Translations();
			Camera camera = new GameObject("SplashCamera").AddComponent<Camera>();
			camera.transform.parent = uiRoot.transform;

			GameObject go = new GameObject("SplashScene");
			go.SetActive(false);
			SplashScene splash = go.AddComponent<SplashScene>();
			splash.UIRoot = uiRoot;
			splash.SplashCamera = camera;
			splash.Scene4_3 = splash.Scene16_9 = splash.Scene16_10 = IntroScene;
			go.SetActive(true);
		}

		static GameObject BuildServerMaintenance()
		{
			GameObject go = new GameObject("ServerMaintenance");
			ServerMaintenance popup = go.AddComponent<ServerMaintenance>();
			popup.Message = new GameObject("Message").AddComponent<UILabel>();
			popup.Message.transform.parent = go.transform;
			return go;
		}
	}
}
