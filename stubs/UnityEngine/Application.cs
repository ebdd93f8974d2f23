// Stand-in for Unity's Application (UnityEngine): scene loading through Engine's scene builders, data folder, platform facts.
using System;
using System.IO;

namespace UnityEngine;

public static class Application
{
	static string dataPath;

	public static string loadedLevelName { get; private set; } = "";
	/// <summary>
	/// Always false here; Unity gives true while running inside the Editor.
	/// </summary>
	public static bool isEditor => false;
	public static int targetFrameRate { get; set; } = -1;
	public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

	/// Settable stand-in: defaults to $TACTILEWARS_DATA or a folder under the temp directory.
	public static string persistentDataPath
	{
		get
		{
			if (dataPath == null)
			{
				var env = Environment.GetEnvironmentVariable("TACTILEWARS_DATA");
				dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "TactileWars") : env;
			}
			Directory.CreateDirectory(dataPath);
			return dataPath;
		}
		set { dataPath = value; PlayerPrefs.Reset(); }
	}

	/// <summary>
	/// Outside Engine.Step the scene loads before this returns; Unity's LoadLevel never finishes a
	/// load within the call.
	/// </summary>
	public static void LoadLevel(string name) => Engine.RequestLoad(name, false);
	public static void LoadLevelAdditive(string name) => Engine.RequestLoad(name, true);
	public static AsyncOperation LoadLevelAsync(string name) => LoadAsync(name, false);
	public static AsyncOperation LoadLevelAdditiveAsync(string name) => LoadAsync(name, true);

	static AsyncOperation LoadAsync(string name, bool additive)
	{
		var op = new AsyncOperation { scene = name, additive = additive };
		if (Engine.HasScene(name)) Engine.loads.Add(op);
		else
		{
			Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			op.isDone = true; op.progress = 1f;
		}
		return op;
	}

	public static void Quit() => Debug.Log("[Application] Quit requested (ignored by the stand-in)");

	internal static void SetLoaded(string name) => loadedLevelName = name;

	internal static void Reset()
	{
		loadedLevelName = ""; targetFrameRate = -1;
		backgroundLoadingPriority = ThreadPriority.BelowNormal; dataPath = null;
	}
}
