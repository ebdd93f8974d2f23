/*
 * Switches TranslationBase to this component's language and saves the choice under the PlayerPrefs
 * key "Lang".
 */
using UnityEngine;
using Logger = DebugLogger.Logger;

public class LangageManager : MonoBehaviour
{
	public string extention;

	public void ChangeLangage()
	{
		TranslationBase.Instance.ChangeLangage(this.extention);
		PlayerPrefs.SetString("Lang", this.extention);
	}
}
