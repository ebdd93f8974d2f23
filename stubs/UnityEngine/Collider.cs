// Stand-in for Unity's Collider (UnityEngine): base of the shapes Physics queries and overlaps for triggers.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public abstract Bounds bounds { get; }

		// The point of this collider nearest to p (p itself when inside).
		public abstract Vector3 ClosestPoint(Vector3 p);

		// First entry of a sphere of `radius` swept from ray.origin along ray.direction (a plain ray when radius is 0);
		// false when the ray starts inside (the caller handles starting overlaps).
		internal abstract bool Sweep(Ray ray, float radius, out float distance, out Vector3 normal);

		internal static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));

		// Ray against a capsule (segment a-b inflated by r; a sphere when a == b): first entry distance.
		internal static bool RayCapsule(Ray ray, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
		{
			Vector3 o = ray.origin, d = ray.direction;
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((ClosestOnSegment(o, a, b) - o).sqrMagnitude <= r * r) return false;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba);
			if (baba > 1E-10f)
			{
				float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
				float k2 = baba - bard * bard, k1 = baba * Vector3.Dot(d, oa) - baoa * bard, k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float h = k1 * k1 - k2 * k0;
				if (k2 > 1E-10f && h >= 0f)
				{
					float t = (-k1 - Mathf.Sqrt(h)) / k2, y = baoa + t * bard;
					if (t >= 0f && y > 0f && y < baba) distance = t;
				}
			}
			RaySphere(o, d, a, r, ref distance);
			RaySphere(o, d, b, r, ref distance);
			if (float.IsPositiveInfinity(distance)) return false;
			Vector3 p = o + d * distance;
			normal = (p - ClosestOnSegment(p, a, b)).normalized;
			return true;
		}

		static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float distance)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(d, oc), h = b * b - (Vector3.Dot(oc, oc) - r * r);
			if (h < 0f) return;
			float t = -b - Mathf.Sqrt(h);
			if (t >= 0f && t < distance) distance = t;
		}

		internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot(ab, ab);
			return len < 1E-10f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
		}

		internal static Vector3 ClosestOnCapsule(Vector3 p, Vector3 a, Vector3 b, float r)
		{
			Vector3 q = ClosestOnSegment(p, a, b), d = p - q;
			return d.sqrMagnitude <= r * r ? p : q + d.normalized * r;
		}

		internal static Bounds CapsuleBounds(Vector3 a, Vector3 b, float r)
		{
			Bounds res = new Bounds(a, Vector3.zero);
			res.Encapsulate(b);
			res.extents += new Vector3(r, r, r);
			return res;
		}
	}
}
