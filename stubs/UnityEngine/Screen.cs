// Stand-in for Unity's Screen (UnityEngine): display size (1280x720 by default; width/height settable by host/tests).
namespace UnityEngine;

public static class Screen
{
	public static int width { get; set; } = 1280;
	public static int height { get; set; } = 720;
	public static float dpi { get; set; } = 160f;
	public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }

	internal static void Reset() { width = 1280; height = 720; dpi = 160f; sleepTimeout = SleepTimeout.SystemSetting; }
}

public static class SleepTimeout
{
	public const int NeverSleep = -1;
	public const int SystemSetting = -2;
}
