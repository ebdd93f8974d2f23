// The rate popup is offered once, when the player reaches the level stored at account creation ("ratePopupLevel").
public static class RateUtils
{
	public static bool AllowShowRatePopup()
	{
		int level;
		if (GameTools.Player == null || !int.TryParse(UnityEngine.PlayerPrefs.GetString("ratePopupLevel"), out level))
			return false;
		return GameTools.Player.Level >= level;
	}
}
