// Stand-in for the game's wrapper over the Facebook SDK: Login signs in a local user and reports it through OnLoginComplete.
using System;
using UnityEngine;

public static class FacebookManager
{
	public static event Action OnLoginComplete;

	public static bool Initialized { get; private set; }

	internal static void Reset()
	{
		OnLoginComplete = null;
		Initialized = false;
	}

	public static void Initialize()
	{
		Initialized = true;
		Debug.Log("[Facebook] initialized");
	}

	public static void Login()
	{
		FB.IsLoggedIn = true;
		FB.UserId = "local-facebook-user";
		Debug.Log("[Facebook] logged in as " + FB.UserId);
		OnLoginComplete?.Invoke();
	}

	public static void InviteFriends()
	{
		Debug.Log("[Facebook] invite friends requested" + (FB.IsLoggedIn ? "" : " (not logged in)"));
	}
}
