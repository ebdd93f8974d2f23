// Stand-in only (no plug-in has it): puts the plug-in and service stand-ins' static state back to the start, for the
// host/tests next to Engine.Reset: signed out, no currency, no cached ad, no login listeners, UI input on.
public static class StandIns
{
	public static void Reset()
	{
		FB.IsLoggedIn = false;
		FB.UserId = "";
		TWGooglePlayGamesSuccess.Initialized = false;
		FacebookManager.Reset();
		GPGManager.Reset();
		UniBillManager.Reset();
		ChartboostSDK.Chartboost.Reset();
		UICamera.hoveredObject = null;
		UICamera.DisableTouch = false;
	}
}
