// Stand-in for the game's wrapper over Unibill (in-app billing): the store answers at once with no currency and nothing paid.
using System;
using UnityEngine;

public static class UniBillManager
{
	static string s_currency = "";

	public static bool IsReady { get; set; }

	internal static void Reset()
	{
		IsReady = false;
		s_currency = "";
	}

	public static void Initialize()
	{
		IsReady = true;
		Debug.Log("[Unibill] initialized: no store, nothing purchasable");
	}

	// A purchase of the store's product: the stand-in's store takes no payment, so the purchase fails (onPaid, with the
	// store's receipt, is never called).
	public static void Purchase(string productId, Action<string> onPaid, Action onFailed)
	{
		Debug.Log("[Unibill] purchase of " + productId + " failed: not paid");
		onFailed?.Invoke();
	}

	public static bool HasCurrency() => !string.IsNullOrEmpty(s_currency);

	public static string GetCurrency() => s_currency;

	public static void ForceCurrency(string currency)
	{
		s_currency = currency ?? "";
	}
}
