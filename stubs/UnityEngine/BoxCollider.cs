// Stand-in for Unity's BoxCollider (UnityEngine): box of `size` around `center` in the transform's (rotated, scaled) space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				Bounds res = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					res.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return res;
			}
		}

		public override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center, h = size * 0.5f;
			return transform.TransformPoint(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
		}

		// Slab test in the box's local space; a swept sphere is tested against the box grown by its radius on every side.
		internal override bool Sweep(Ray ray, float radius, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o, s = transform.lossyScale;
			o -= center;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				// Growing each half-size by the radius leaves square edges and corners. So near
				// them, a swept sphere hits here where Unity's SphereCast, whose swept shape is
				// rounded there, would hit later or miss.
				float h = size[i] * 0.5f + (s[i] != 0f ? radius / Mathf.Abs(s[i]) : 0f);
				if (Mathf.Abs(d[i]) < 1E-9f)
				{
					if (o[i] < -h || o[i] > h) return false;
					continue;
				}
				float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = (transform.rotation * n).normalized;
			distance = tmin;
			return true;
		}
	}
}
