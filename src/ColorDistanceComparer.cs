using UnityEngine;

// Two teams must be told apart on screen: their colours must be far enough from each other.
public static class ColorDistanceComparer
{
	public const float MinDistance = 0.3f;

	public static bool IsColorDistanceValid(Color a, Color b)
	{
		float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b;
		return Mathf.Sqrt(dr * dr + dg * dg + db * db) >= MinDistance;
	}
}
