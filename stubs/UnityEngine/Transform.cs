// Stand-in for Unity's Transform (UnityEngine): position/rotation/scale in a parent-child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
	internal Transform parentT;
	internal readonly List<Transform> children = new();

	public Vector3 localPosition { get; set; } = Vector3.zero;
	public Quaternion localRotation { get; set; } = Quaternion.identity;
	public Vector3 localScale { get; set; } = Vector3.one;

	public Transform parent { get => parentT; set => SetParent(value, true); }
	internal Transform root => parentT is null ? this : parentT.root;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

	public void SetParent(Transform newParent) => SetParent(newParent, true);
	public void SetParent(Transform newParent, bool worldPositionStays)
	{
		if (newParent is not null && newParent.destroyed) newParent = null;
		if (ReferenceEquals(newParent, parentT)) return;
		for (var t = newParent; t is not null; t = t.parentT) if (ReferenceEquals(t, this)) return;
		Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
		bool wasActive = gameObject.activeInHierarchy;
		parentT?.children.Remove(this);
		parentT = newParent;
		newParent?.children.Add(this);
		if (worldPositionStays)
		{
			position = pos; rotation = rot;
			var ps = newParent is null ? Vector3.one : newParent.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		if (wasActive != gameObject.activeInHierarchy)
		{
			if (wasActive) Engine.Deactivate(gameObject); else Engine.Activate(gameObject);
		}
	}
	static float Div(float a, float b) => b == 0f ? a : a / b;

	public Transform Find(string path)
	{
		var t = this;
		foreach (var part in path.Split('/'))
		{
			if (part.Length == 0) continue;
			t = part == ".." ? t.parentT : t.children.Find(c => c.gameObject.name == part);
			if (t is null) return null;
		}
		return t;
	}
	public Transform FindChild(string path) => Find(path);

	public Vector3 position
	{
		get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
		set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
	}
	public Quaternion rotation
	{
		get => parentT is null ? localRotation : parentT.rotation * localRotation;
		set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
	}
	/// <summary>
	/// Multiplies local scales component by component and ignores rotation, so under a rotated
	/// parent with non-uniform scale the result differs from Unity's lossyScale.
	/// </summary>
	public Vector3 lossyScale
	{
		get
		{
			var s = localScale;
			for (var t = parentT; t is not null; t = t.parentT) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
			return s;
		}
	}
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
	public Vector3 forward => rotation * Vector3.forward;
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;

	public Vector3 TransformPoint(Vector3 p)
	{
		var s = localScale;
		var w = localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + localPosition;
		return parentT is null ? w : parentT.TransformPoint(w);
	}
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		if (parentT is not null) p = parentT.InverseTransformPoint(p);
		var l = Quaternion.Inverse(localRotation) * (p - localPosition);
		var s = localScale;
		return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
	}
	public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
	public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
	public void RotateAround(Vector3 point, Vector3 axis, float angle)
	{
		var q = Quaternion.AngleAxis(angle, axis);
		position = point + q * (position - point);
		rotation = q * rotation;
	}
}
