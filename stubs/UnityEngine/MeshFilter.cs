// Stand-in for Unity's MeshFilter (UnityEngine): the mesh a MeshRenderer shows.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		// Unity creates and assigns a new mesh when none is set.
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}
}
