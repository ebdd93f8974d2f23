/*
 * Loads the LevelCreation scene when FadeFinish is received; presses do nothing.
 */
using UnityEngine;

public class LoginButton : MonoBehaviour 
{
	void OnPress (bool isPressed)
	{
	}

	void FadeFinish()
	{
		Application.LoadLevel("LevelCreation");
	}
}	
