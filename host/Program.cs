using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace TactileWarsHost
{
	// Does Unity's part: registers the builders of each scene and prefab, loads the first scene and runs the frame loop.
	// Usage: TactileWarsHost [scene] [frames]   (default: Splash, 600 frames at 30 fps, kept to real time)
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
			}
			Debug.Log("[host] ran " + frames + " frames, last scene " + Application.loadedLevelName);
			return 0;
		}
	}
}
