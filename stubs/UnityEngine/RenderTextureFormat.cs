// Stand-in for Unity's RenderTextureFormat (UnityEngine).
namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
}
