// Stand-in for the Facebook SDK's FB: not logged in until FacebookManager.Login is called; nothing leaves the machine.
public static class FB
{
	public static bool IsLoggedIn { get; internal set; }
	public static string UserId { get; internal set; } = "";

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = "";
		UnityEngine.Debug.Log("[Facebook] logged out");
	}
}
