using UnityEngine;

// A sub-menu of the creation map (shop, collection...): while one is shown the map waits.
public class LevelCreationSubMenus : MonoBehaviour
{
	public static bool MenuActivated;

	void OnEnable()
	{
		MenuActivated = true;
	}

	void OnDisable()
	{
		MenuActivated = false;
	}
}
