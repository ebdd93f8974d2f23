using UnityEngine;

// Android's native "rate this game" dialog; it is asked only once.
public static class AndroidRatePopup
{
	public static void ShowRatePopup()
	{
		PlayerPrefs.SetString("ratePopupLevel", string.Empty);
		Debug.Log("Rate popup: " + (TranslationBase.Instance != null ? TranslationBase.Instance.GetTranslationFor("Rate_Popup") : "Rate_Popup"));
	}
}
