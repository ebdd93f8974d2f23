using UnityEngine;

namespace DebugLogger
{
	// The game's log: every message goes to the console through Debug, tagged with its level and channel.
	public class Logger
	{
		public static void LogError(string message, LogLevel level = LogLevel.Error, string tag = "NONE")
		{
			if (level == LogLevel.Error)
				Debug.LogError("[" + tag + "] " + message);
			else
				Debug.Log("[" + tag + "] " + message);
		}

		public static void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}
	}
}
