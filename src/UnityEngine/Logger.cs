namespace UnityEngine
{
	// The older place of the game's log: files that name Logger under `using UnityEngine;` reach DebugLogger.Logger.
	public class Logger : DebugLogger.Logger
	{
	}
}
