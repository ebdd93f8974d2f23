using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TactileWarsHost
{
	// Does Unity's part: registers the builders of each scene and prefab, loads the first scene and runs the frame loop.
	// Usage: TactileWarsHost [scene] [frames]   (default: Splash, 600 frames at 30 fps)
	public static class Program
	{
		public static void RegisterAll()
		{
			foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => t.Namespace == "TactileWarsHost.Builders"))
				type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
		}

		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "Splash";
			int frames = args.Length > 1 ? int.Parse(args[1]) : 600;
			RegisterAll();
			Application.LoadLevel(scene);
			for (int i = 0; i < frames; i++)
			{
				string before = Application.loadedLevelName;
				Engine.Step(1f / 30f);
				if (Application.loadedLevelName != before)
					Debug.Log("[host] frame " + i + ": scene " + Application.loadedLevelName);
			}
			Debug.Log("[host] ran " + frames + " frames, last scene " + Application.loadedLevelName);
			return 0;
		}
	}
}
