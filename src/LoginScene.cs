/*
 * Caps the frame rate at 60 and hides the EnableAfterLoadings objects on Awake. Each frame, unless
 * a Players object exists, it polls InputsManager and loads levelCreation when screen input 0 goes
 * down.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginScene : MonoBehaviour
{
	public List<GameObject> EnableAfterLoadings;
	public List<GameObject> DisableAfterLoadings;

	//--------------------------------------------------------------
	// Unity Behaviour
	//--------------------------------------------------------------
	void Awake()
	{	
		Application.targetFrameRate = 60;

		foreach(GameObject go in EnableAfterLoadings)
			go.SetActive(false);
	}

	void Start()
	{


	}

    void Update()
    {
        GameObject players = GameObject.Find("Players");
        if (players != null)
            return;

        if (GameObject.Find("Players") != null)
            return;

        // InputsManager is updated by hand here, before its OnDown flag is read.
        InputsManager.Instance.Update();
        if (InputsManager.Instance.InputScreen0.OnDown)
        {
            Application.LoadLevel("levelCreation");
        }
    }
}
