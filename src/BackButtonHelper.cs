using UnityEngine;

// The Android back button (Escape). With consume, only the first caller of a frame sees it.
public static class BackButtonHelper
{
	static int s_consumedFrame = -1;

	public static bool IsBackDown(bool consume = true)
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || s_consumedFrame == Time.frameCount)
			return false;
		if (consume)
			s_consumedFrame = Time.frameCount;
		return true;
	}
}
