// Stand-in for Unity's Physics (UnityEngine): ray/sphere queries against the live colliders' real shapes, and the
// per-frame trigger pass (Step). Unity only reports triggers when one side has a Rigidbody; the game's scenes come
// from builders that add none (the only Rigidbody src adds is for boss debris), so here any overlapping pair where
// one collider is a trigger reports OnTriggerEnter/Stay/Exit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Live(int layerMask)
			=> Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);

		static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live(layerMask))
			{
				if (radius > 0f && (c.ClosestPoint(ray.origin) - ray.origin).sqrMagnitude <= radius * radius)
					hits.Add(new RaycastHit { collider = c, distance = 0f, normal = -ray.direction, point = Vector3.zero });
				else if (c.Sweep(ray, radius, out float distance, out Vector3 normal) && distance <= maxDistance)
				{
					Vector3 at = ray.GetPoint(distance);
					hits.Add(new RaycastHit { collider = c, distance = distance, normal = normal, point = radius > 0f ? c.ClosestPoint(at) : at });
				}
			}
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			RaycastHit[] hits = Cast(ray, 0f, maxDistance, layerMask);
			if (hits.Length == 0) return false;
			hitInfo = hits.OrderBy(h => h.distance).First();
			return true;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, 0f, maxDistance, layerMask).Length > 0;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, 0f, maxDistance, layerMask);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(new Ray(origin, direction), 0f, maxDistance, layerMask);

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, radius, maxDistance, layerMask);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
			=> Live(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

		// Called by Engine.Step once per frame after Update: moves free rigidbodies, then reports trigger contacts.
		internal static void Step()
		{
			float dt = Time.deltaTime;
			// Bodies move once per rendered frame by the scaled frame time, not in Unity's
			// fixed-step loop, and pass through colliders.
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}

			Collider[] all = Live(AllLayers).ToArray();
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (!bounds[i].Intersects(bounds[j]) || a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
					if (Overlap(a, b)) now.Add(s_touching.Contains((b, a)) ? (b, a) : (a, b));
				}
			foreach ((Collider a, Collider b) in s_touching.ToArray())
				if (!now.Contains((a, b)))
				{
					s_touching.Remove((a, b));
					Send(a, b, "OnTriggerExit");
				}
			foreach ((Collider a, Collider b) in now)
				Send(a, b, s_touching.Add((a, b)) ? "OnTriggerEnter" : "OnTriggerStay");
		}

		// Convex shapes overlap when alternating projections onto each reach a common point.
		static bool Overlap(Collider a, Collider b)
		{
			Vector3 p = a.bounds.center;
			for (int i = 0; i < 24; i++)
			{
				Vector3 q = b.ClosestPoint(p);
				p = a.ClosestPoint(q);
				if ((p - q).sqrMagnitude < 1E-8f) return true;
			}
			return false;
		}

		static void Send(Collider a, Collider b, string message)
		{
			Notify(a, b, message);
			Notify(b, a, message);
		}

		static void Notify(Collider self, Collider other, string message)
		{
			if (self == null || !self.gameObject.activeInHierarchy) return;
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject)
				rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
