using UnityEngine;

// The menu bar of the creation map.
public class LevelCreation_Menu : MonoBehaviour
{
	public static LevelCreation_Menu Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
