// Stand-in for Unity's GL (UnityEngine): keeps the matrices Graphics.DrawTexture draws with and clears the active
// RenderTexture; nothing reaches a GPU.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GL
	{
		internal static Matrix4x4 model = Matrix4x4.identity;
		internal static Vector4 pixelMatrix = new Vector4(float.NaN, 0f, 0f, 0f);
		static readonly Stack<(Matrix4x4, Vector4)> s_stack = new Stack<(Matrix4x4, Vector4)>();

		public static void PushMatrix() => s_stack.Push((model, pixelMatrix));
		public static void PopMatrix() { if (s_stack.Count > 0) (model, pixelMatrix) = s_stack.Pop(); }

		// Sets the model matrix (Unity's GL.MultMatrix replaces it).
		public static void MultMatrix(Matrix4x4 m) => model = m;

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
			=> pixelMatrix = new Vector4(left, right, bottom, top);

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			RenderTexture rt = RenderTexture.active;
			if (clearColor && rt != null) System.Array.Fill(rt.Pixels, backgroundColor);
		}
	}
}
