/*
 * Checks the typed name, then asks the server to finalize the account with that name and the
 * selected colour. On success it stores the name as "Pseudo" and loads the map creation level; on
 * error it passes the server's reason to the login controller.
 */
using System.Text.RegularExpressions;
using UnityEngine;

// The "join" button of the login screen: names are 2 to 13 letters, digits, '-' or '_'.
public class CreateNewProfilButton : MonoBehaviour
{
	public UIInput LoginInput;

	public bool IsNameValid(string name)
	{
		// For example, "ab" and "x_9-Z" pass, while "a" (too short) and "a b" (space) fail.
		return name != null && Regex.IsMatch(name, "^[A-Za-z0-9_-]{2,13}$");
	}

	void OnClick()
	{
		if (!IsNameValid(LoginInput.text))
			return;
		string name = LoginInput.text;
		NetworkWrapper.Instance.FinalizeAccount(name, ColorSelector.SelectedColorIndex, (state, node) =>
		{
			if (state.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
			{
				// With no response body there is no reason to show, so the error only stops the
				// flow.
				if (node != null)
					GetComponentInParent<LoginSceneController>().SendMessage("NewProfileError", node["reason"].Value);
				return;
			}
			PlayerPrefs.SetString("Pseudo", name);
			LoadingScreen.LoadLevel("CreationMap");
		});
	}
}
