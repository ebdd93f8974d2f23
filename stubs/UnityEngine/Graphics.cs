// Stand-in for Unity's Graphics (UnityEngine): DrawTexture blends the texture's pixels (alpha "over") into the active
// RenderTexture through GL's model and pixel matrices, nearest sampling. Shaders can't run here: material and colour are ignored.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null)
			=> DrawTexture(screenRect, texture, new Rect(0f, 0f, 1f, 1f), leftBorder, rightBorder, topBorder, bottomBorder, Color.white, mat);

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat = null)
		{
			RenderTexture rt = RenderTexture.active;
			if (rt == null || texture == null || screenRect.width == 0f || screenRect.height == 0f) return;
			Vector4 p = GL.pixelMatrix;
			if (float.IsNaN(p.x)) p = new Vector4(0f, rt.width, rt.height, 0f);
			Matrix4x4 m = GL.model;
			float det = m.m00 * m.m11 - m.m01 * m.m10;
			if (det == 0f) return;
			for (int ty = 0; ty < rt.height; ty++)
				for (int tx = 0; tx < rt.width; tx++)
				{
					// Target pixel centre -> pixel-matrix space -> inverse model matrix -> position in screenRect.
					float px = p.x + (tx + 0.5f) / rt.width * (p.y - p.x), py = p.z + (ty + 0.5f) / rt.height * (p.w - p.z);
					float dx = px - m.m03, dy = py - m.m13;
					float lx = (m.m11 * dx - m.m01 * dy) / det, ly = (m.m00 * dy - m.m10 * dx) / det;
					float u = (lx - screenRect.x) / screenRect.width, v = (ly - screenRect.y) / screenRect.height;
					if (u < 0f || u >= 1f || v < 0f || v >= 1f) continue;
					if (p.w < p.z) v = 1f - v;
					u = sourceRect.x + u * sourceRect.width;
					v = sourceRect.y + v * sourceRect.height;
					Color src = texture.Pixel((int)(u * texture.width), (int)(v * texture.height)), dst = rt.Pixels[ty * rt.width + tx];
					Color res = src * src.a + dst * (1f - src.a);
					res.a = src.a + dst.a * (1f - src.a);
					rt.Pixels[ty * rt.width + tx] = res;
				}
		}
	}
}
