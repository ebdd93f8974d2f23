// Stand-in for Unity's NavMeshPath (UnityEngine): the corners NavMesh.CalculatePath found, and their status.
using System;

namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = Array.Empty<Vector3>();
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public void ClearCorners()
		{
			corners = Array.Empty<Vector3>();
			status = NavMeshPathStatus.PathInvalid;
		}
	}
}
