// Stand-in for Unity's NavMesh (UnityEngine): there is no baked navigation mesh, so the whole ground is walkable and a
// path is the straight line from source to target.
namespace UnityEngine
{
	public static class NavMesh
	{
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
