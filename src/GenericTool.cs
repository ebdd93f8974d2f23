using System.Collections;
using UnityEngine;

// Small maths, hierarchy and tween helpers used everywhere.
public static class GenericTool
{
	// Signed angle in degrees from v1 to v2 around the normal n.
	public static float AngleSigned(this Vector3 v1, Vector3 v2, Vector3 n)
	{
		return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

	// Shortest signed turn, in radians, from angle 'from' to angle 'to'.
	public static float GetDistanceAngle(float from, float to)
	{
		float d = (to - from) % (2f * Mathf.PI);
		if (d > Mathf.PI)
			d -= 2f * Mathf.PI;
		else if (d < -Mathf.PI)
			d += 2f * Mathf.PI;
		return d;
	}

	public static float GetDistanceWithoutYSq(this Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x, dz = a.z - b.z;
		return dx * dx + dz * dz;
	}

	public static float GetDistanceWithoutY(this Vector3 a, Vector3 b)
	{
		return Mathf.Sqrt(GetDistanceWithoutYSq(a, b));
	}

	// Unity's built-in navmesh layers.
	public static int GetNavmeshMaskFromLayer(string layerName)
	{
		switch (layerName)
		{
			case "Default": return 1 << 0;
			case "Not Walkable": return 1 << 1;
			case "Jump": return 1 << 2;
			default: return -1;
		}
	}

	// target with the x and z of source.
	public static Vector3 SetXZ(Vector3 target, Vector3 source)
	{
		return new Vector3(source.x, target.y, source.z);
	}

	public static void SetX(this Transform transform, float x)
	{
		Vector3 p = transform.position;
		p.x = x;
		transform.position = p;
	}

	public static void SetY(this Transform transform, float y)
	{
		Vector3 p = transform.position;
		p.y = y;
		transform.position = p;
	}

	public static void SetXLocal(Transform transform, float x)
	{
		Vector3 p = transform.localPosition;
		p.x = x;
		transform.localPosition = p;
	}

	public static Transform FindInChildren(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child;
			Transform found = FindInChildren(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	// Puts an NGUI widget under parent where it stands, keeping the parent's layer and unit scale.
	public static void SetParentNGUI(GameObject child, GameObject parent)
	{
		child.transform.parent = parent.transform;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		child.layer = parent.layer;
	}

	// Fades the screen to black and back, hiding a menu change.
	public static IEnumerator FadeAndFakeScreenOutEnumerator()
	{
		CameraFade.StartAlphaFade(Color.black, false, 0.3f);
		yield return new WaitForSeconds(0.3f);
		CameraFade.StartAlphaFade(Color.black, true, 0.3f);
		yield return new WaitForSeconds(0.3f);
	}

	// Scale from 'from' (or from the bump scale when already shown) back to one.
	public static void TweenBumpBounce(GameObject go, float duration, float from, float bump, bool ignoreTimeScale = false)
	{
		TweenScale tween = TweenScale.Begin(go, duration, Vector3.one);
		tween.from = Vector3.one * Mathf.Min(from, bump);
		tween.ignoreTimeScale = ignoreTimeScale;
		go.transform.localScale = tween.from;
	}

	// Grows to scale with an overshoot (bump) and an optional undershoot (rebound) before settling.
	public static void TweenScaleBump(GameObject go, Vector3 scale, float duration, float bump, float rebound)
	{
		TweenScale tween = TweenScale.Begin(go, duration, scale);
		tween.from = Vector3.zero;
		go.transform.localScale = Vector3.zero;
		tween.animationCurve.AddKey(0.6f, bump);
		if (rebound > 0f)
			tween.animationCurve.AddKey(0.85f, rebound);
	}

	public static void TweenScaleBumpIn(GameObject go, Vector3 scale)
	{
		TweenScaleBump(go, scale, 0.3f, 1.1f, 0f);
	}
}
