// Stand-in for the game's Google Play Games achievements bridge: started once signed in, it only writes to the log.
using UnityEngine;

public static class TWGooglePlayGamesSuccess
{
	public static bool Initialized { get; internal set; }

	public static void Initialize()
	{
		Initialized = GPGManager.Authenticated;
		Debug.Log("[GPG] achievements " + (Initialized ? "ready" : "unavailable: not signed in"));
	}
}
