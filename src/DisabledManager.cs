using System.Collections.Generic;
using UnityEngine;

// Holds the menus that a page (shop, collection) hides, and shows them again by name.
public class DisabledManager : MonoBehaviour
{
	public static DisabledManager Instance;

	public List<GameObject> DisabledObjects = new List<GameObject>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void EnabledObject(string objectName)
	{
		foreach (GameObject go in DisabledObjects)
		{
			if (go != null && go.name == objectName)
				go.SetActive(true);
		}
	}
}
