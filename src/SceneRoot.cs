/*
 * Unless SceneManager.ForcedAwake is set, Awake deactivates every direct child, keeps the root
 * itself active, and resets position, rotation and scale to identity. It logs a warning for each
 * of these that was off.
 */
using UnityEngine;

[AddComponentMenu("Robotnik/Scene Root")]
public class SceneRoot : MonoBehaviour
{	

	//--------------------------------------------------------------
	// Unity Behaviour
	//--------------------------------------------------------------
	void Awake()
	{
        //disable all children gameObject
        if(SceneManager.ForcedAwake)
            return;

        // The children stay inactive until something activates them, such as SceneManager.Activate
        // with depth 1.
        for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}

		gameObject.SetActive(true);
		
		if (transform.position != Vector3.zero)
		{
			Logger.LogWarning(gameObject.name + " was not at position (0,0,0).");
			transform.position = Vector3.zero;
		}

		if (transform.rotation != Quaternion.identity)
		{
			Logger.LogWarning(gameObject.name + " had not rotation (0,0,0).");
			transform.rotation = Quaternion.identity;
		}

		if (transform.localScale != Vector3.one)
		{
			Logger.LogWarning(gameObject.name + " had not scale (1,1,1).");
			transform.localScale = Vector3.one;
		}
	}

	void OnDestroy()
	{
	}
}
