// Stand-in for Unity's RaycastHit (UnityEngine): what Physics casts report.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
	}
}
