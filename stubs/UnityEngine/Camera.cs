// Stand-in for Unity's Camera (UnityEngine): no rendering, but the real orthographic/perspective projection between
// world, viewport and screen (Screen.width x Screen.height pixels) points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Behaviour
{
	internal static readonly List<Camera> all = new();
	float? fixedAspect;

	public Camera() { all.Add(this); }

	/// The first enabled camera tagged "MainCamera".
	public static Camera main
	{
		get
		{
			all.RemoveAll(c => c.destroyed);
			return all.FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
		}
	}

	public bool orthographic { get; set; }
	public float orthographicSize { get; set; } = 5f;
	public float fieldOfView { get; set; } = 60f;
	public float nearClipPlane { get; set; } = 0.3f;
	public float farClipPlane { get; set; } = 1000f;
	public float aspect { get => fixedAspect ?? (float)pixelWidth / pixelHeight; set => fixedAspect = value; }
	/// <summary>
	/// pixelWidth and pixelHeight are always the whole Screen size in this stub, unlike Unity,
	/// where they are the size of the camera's own viewport rect in pixels.
	/// </summary>
	public int pixelWidth => Screen.width;
	public int pixelHeight => Screen.height;

	float HalfHeight(float distance) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;

	public Vector3 ViewportToWorldPoint(Vector3 p)
	{
		float h = HalfHeight(p.z);
		return transform.position + transform.rotation * new Vector3((p.x * 2f - 1f) * h * aspect, (p.y * 2f - 1f) * h, p.z);
	}
	public Vector3 WorldToViewportPoint(Vector3 p)
	{
		var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
		float h = HalfHeight(l.z);
		return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
	}
	public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
	public Vector3 WorldToScreenPoint(Vector3 p)
	{
		var v = WorldToViewportPoint(p);
		return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
	}
	public Ray ViewportPointToRay(Vector3 p)
	{
		var origin = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
		return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
	}
	public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, 0f));
}
