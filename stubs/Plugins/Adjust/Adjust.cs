// Stand-in for the Adjust SDK (com.adjust.sdk): events are written to the log instead of being sent.
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;

		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust] trackEvent " + adjustEvent.eventToken);
		}
	}
}
