// Stand-in for Unity's Input (UnityEngine): state fed by the host/tests through the Set* methods (stand-in API);
// GetKeyDown lasts one frame; touches stay until the next SetTouches (SetTouches() lifts every finger).
using System.Collections.Generic;

namespace UnityEngine;

public static class Input
{
	static readonly HashSet<int> buttons = new();
	static readonly HashSet<KeyCode> keys = new(), keysDown = new();
	static Touch[] touchList = new Touch[0];

	public static Vector3 mousePosition { get; private set; }
	public static bool GetMouseButton(int button) => buttons.Contains(button);
	public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	public static int touchCount => touchList.Length;
	public static Touch GetTouch(int index) => touchList[index];
	public static Gyroscope gyro { get; } = new Gyroscope();

	// Stand-in API: how many times a finger (or the left button) went down on the screen.
	public static int pressCount { get; private set; }

	public static void SetMousePosition(Vector3 position) => mousePosition = position;
	public static void SetMouseButton(int button, bool down)
	{
		if (down && buttons.Add(button) && button == 0 && touchList.Length == 0) pressCount++;
		else if (!down) buttons.Remove(button);
	}
	public static void SetKey(KeyCode key, bool down)
	{
		if (!down) keys.Remove(key);
		else if (keys.Add(key)) keysDown.Add(key);
	}
	public static void SetTouches(params Touch[] touches)
	{
		if (touchList.Length == 0 && touches != null && touches.Length > 0 && !buttons.Contains(0)) pressCount++;
		touchList = touches ?? new Touch[0];
	}

	internal static void EndFrame() => keysDown.Clear();

	internal static void Reset()
	{
		keysDown.Clear(); buttons.Clear(); keys.Clear(); touchList = new Touch[0];
		mousePosition = Vector3.zero; gyro.enabled = false; pressCount = 0;
	}
}
