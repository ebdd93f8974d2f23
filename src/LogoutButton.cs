/*
 * On click, clears success data and all PlayerPrefs, then reloads the Splash scene.
 */
using UnityEngine;

public class LogoutButton : MonoBehaviour 
{
	public void OnClick()
	{
        Logger.LogError("LogoutButton");
		SuccesManager.Instance.ClearDatas();
		PlayerPrefs.DeleteAll();
		Application.LoadLevel("Splash");
    }
}
