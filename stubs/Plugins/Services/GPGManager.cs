// Stand-in for the game's wrapper over Google Play Games sign-in: not signed in until Login, which completes through OnLoginComplete.
using System;
using UnityEngine;

public static class GPGManager
{
	public static event Action OnLoginComplete;

	public static bool Initialized { get; private set; }
	public static bool Authenticated { get; private set; }

	internal static void Reset()
	{
		OnLoginComplete = null;
		Initialized = Authenticated = false;
	}

	public static void Initialize()
	{
		Initialized = true;
	}

	public static void Login()
	{
		Authenticated = true;
		Debug.Log("[GPG] signed in");
		OnLoginComplete?.Invoke();
	}

	// The signed-in player's picture: a plain texture, or null before sign-in.
	public static Texture2D GetPortrait() => Authenticated ? new Texture2D(96, 96) : null;
}
