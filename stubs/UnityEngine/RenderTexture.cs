// Stand-in for Unity's RenderTexture (UnityEngine): a pixel buffer that GL.Clear and Graphics.DrawTexture write into
// while it is the active target, and Texture2D.ReadPixels reads back.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		// Frees the pixels; a later draw into it starts from a cleared buffer, as Unity recreates a released one
		public void Release() => FreePixels();
	}
}
