// Stand-in for Unity's TextureFormat (UnityEngine): the formats the game asks for (pixels are kept as Color either way).
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
}
