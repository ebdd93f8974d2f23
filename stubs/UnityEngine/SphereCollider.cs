// Stand-in for Unity's SphereCollider (UnityEngine): sphere of `radius` around `center`, scaled by the largest lossy scale axis.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		Vector3 WorldCenter => transform.TransformPoint(center);
		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(MaxAbs(s.x, s.y), Mathf.Abs(s.z)); }
		}

		public override Bounds bounds => CapsuleBounds(WorldCenter, WorldCenter, WorldRadius);
		public override Vector3 ClosestPoint(Vector3 p) => ClosestOnCapsule(p, WorldCenter, WorldCenter, WorldRadius);
		internal override bool Sweep(Ray ray, float r, out float distance, out Vector3 normal)
			=> RayCapsule(ray, WorldCenter, WorldCenter, WorldRadius + r, out distance, out normal);
	}
}
