/*
 * Exposes the most recently awakened instance through the static Instance, with references to
 * shared scene objects. Destroying any instance clears Instance.
 */
using UnityEngine;

public class StartCommon : MonoBehaviour 
{
	public static StartCommon Instance;

	public GameObject CommonObject;
	public GameObject Camera;
	public TexturesModifier TexturesModifier;


	void OnDestroy()
	{
		Instance = null;
	}

	void Awake() 
	{
		Instance = this;
	}
}
