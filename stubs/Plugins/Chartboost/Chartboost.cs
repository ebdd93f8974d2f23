// Stand-in for the Chartboost SDK (ChartboostSDK): interstitials are cached and shown only in the log.
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation LevelComplete = new CBLocation("Level Complete");

		readonly string m_name;

		CBLocation(string name) { m_name = name; }
		public override string ToString() => m_name;
	}

	public static class Chartboost
	{
		static readonly HashSet<CBLocation> s_cached = new HashSet<CBLocation>();

		internal static void Reset() => s_cached.Clear();

		public static bool hasInterstitial(CBLocation location) => s_cached.Contains(location);

		public static void cacheInterstitial(CBLocation location)
		{
			// The interstitial is cached at once here, so hasInterstitial is true straight away,
			// whereas the real SDK fetches the ad in the background.
			s_cached.Add(location);
			Debug.Log("[Chartboost] cacheInterstitial " + location);
		}

		public static void showInterstitial(CBLocation location)
		{
			s_cached.Remove(location);
			Debug.Log("[Chartboost] showInterstitial " + location);
		}
	}
}
