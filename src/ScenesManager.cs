/*
 * Loads a scene by name, first storing in LastScene either the current scene's name or a name the
 * caller gives.
 */
using UnityEngine;

class ScenesManager
{
	public static string LastScene;
	
	public static void LoadMicroLevel(string levelName)
	{
		LastScene = Application.loadedLevelName;
		Application.LoadLevel(levelName);
	}
	
	public static void LoadMicroLevel(string levelName, string lastScene)
	{
		LastScene = lastScene;
		Application.LoadLevel(levelName);
	}
}
