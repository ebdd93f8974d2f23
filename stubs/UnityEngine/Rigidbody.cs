// Stand-in for Unity's Rigidbody (UnityEngine): forces change the velocity (as over one 0.02 s fixed step);
// Physics.Step moves non-kinematic bodies by velocity and gravity. There is no collision response.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		const float FixedStep = 0.02f;

		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force) => velocity += force / mass * FixedStep;

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			Vector3 pos = transform.position, from = explosionPosition - Vector3.up * upwardsModifier, dir = pos - from;
			float dist = dir.magnitude;
			if (explosionRadius > 0f && (pos - explosionPosition).magnitude > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - (pos - explosionPosition).magnitude / explosionRadius : 1f;
			AddForce((dist > 0f ? dir / dist : Vector3.up) * explosionForce * scale);
		}
	}
}
