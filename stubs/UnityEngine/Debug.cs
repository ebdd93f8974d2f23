// Stand-in for Unity's Debug (UnityEngine): logs to the console; errors are also kept in Engine.Errors. Drawing is a no-op.
using System;

namespace UnityEngine;

public static class Debug
{
	public static void Log(object message) => Console.WriteLine(message);
	public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
	public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Console.WriteLine("Error: " + message); }
	public static void LogException(Exception exception) { Engine.Errors.Add(exception?.ToString()); Console.WriteLine("Exception: " + exception); }
	public static void Break() { }
	public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
}
