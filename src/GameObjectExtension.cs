/*
 * Loads prefabs from Resources by path into a static cache and instantiates them, logging an error
 * and returning null when a path loads nothing; the NGUI parenting extension hands off to
 * GenericTool.
 */
using System.Collections.Generic;
using UnityEngine;

// Instantiates prefabs of the Resources folder by path, keeping the loaded prefabs.
public static class GameObjectExtension
{
	static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

	public static void PreloadPrefab(string path)
	{
		GetPrefab(path);
	}

	public static GameObject Instantiate(string path, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = GetPrefab(path);
		if (prefab == null)
		{
			Logger.LogError("Prefab not found: " + path);
			return null;
		}
		return Object.Instantiate(prefab, position, rotation) as GameObject;
	}

	public static void SetParentNGUI(this GameObject child, GameObject parent)
	{
		GenericTool.SetParentNGUI(child, parent);
	}

	static GameObject GetPrefab(string path)
	{
		GameObject prefab;
		// A cached null, from a failed load or a destroyed prefab, is retried with Resources.Load
		// on every call instead of being kept as a miss.
		if (!s_prefabs.TryGetValue(path, out prefab) || prefab == null)
		{
			prefab = Resources.Load(path) as GameObject;
			s_prefabs[path] = prefab;
		}
		return prefab;
	}
}
