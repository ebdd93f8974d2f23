// Stand-in for Unity's CapsuleCollider (UnityEngine): capsule along local X/Y/Z (direction 0/1/2); the radius scales
// with the largest of the two other axes, the height with the capsule's own axis.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		void World(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[direction] = 1f;
			float along = Mathf.Abs(s[direction]);
			r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			float half = Mathf.Max(height * along * 0.5f, r) - r;
			Vector3 c = transform.TransformPoint(center), dir = transform.rotation * axis;
			a = c - dir * half;
			b = c + dir * half;
		}

		public override Bounds bounds { get { World(out Vector3 a, out Vector3 b, out float r); return CapsuleBounds(a, b, r); } }
		public override Vector3 ClosestPoint(Vector3 p) { World(out Vector3 a, out Vector3 b, out float r); return ClosestOnCapsule(p, a, b, r); }
		internal override bool Sweep(Ray ray, float radius, out float distance, out Vector3 normal)
		{
			World(out Vector3 a, out Vector3 b, out float r);
			return RayCapsule(ray, a, b, r + radius, out distance, out normal);
		}
	}
}
