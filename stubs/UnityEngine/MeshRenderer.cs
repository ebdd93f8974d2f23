// Stand-in for Unity's MeshRenderer (UnityEngine): renders a MeshFilter's mesh (nothing is drawn here).
namespace UnityEngine
{
	public class MeshRenderer : Renderer { }
}
