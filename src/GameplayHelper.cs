using System.Collections.Generic;
using UnityEngine;

// Finds the level's spawn points by name (the children of the level's "SpawnPoints" objects, or any named object of the
// scene) and places the battle's UI marks over the world.
public static class GameplayHelper
{
	static readonly List<Transform> s_spawnPointParents = new List<Transform>();

	public static void AddSpawnPointParent(Transform parent)
	{
		if (!s_spawnPointParents.Contains(parent))
			s_spawnPointParents.Add(parent);
	}

	public static Transform GetSpawnPoint(string name)
	{
		s_spawnPointParents.RemoveAll(parent => parent == null);
		if (s_spawnPointParents.Count == 0)
		{
			GameObject levelSpawnPoints = GameObject.Find("SpawnPoints");
			if (levelSpawnPoints != null)
				AddSpawnPointParent(levelSpawnPoints.transform);
		}
		foreach (Transform parent in s_spawnPointParents)
		{
			Transform spawnPoint = parent.FindChild(name);
			if (spawnPoint != null)
				return spawnPoint;
		}
		GameObject found = GameObject.Find(name);
		return found != null ? found.transform : null;
	}

	// Where a world position shows in the battle's UI (NGUI) camera.
	public static Vector3 WorldToUIPosition(Vector3 position)
	{
		Vector3 viewport = Camera.main.WorldToViewportPoint(position);
		viewport.z = 0f;
		return UI.Instance.CameraUI.ViewportToWorldPoint(viewport);
	}
}
