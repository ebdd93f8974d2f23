// Stand-in for Unity's Texture (UnityEngine): size and sampling settings; holds the pixels (bottom row first) that
// Texture2D and RenderTexture share, since there is no GPU.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		Color[] m_pixels;

		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		internal Color[] Pixels => m_pixels ??= new Color[Math.Max(0, width * height)];

		protected void FreePixels() => m_pixels = null;

		internal Color Pixel(int x, int y)
			=> width > 0 && height > 0 ? Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)] : Color.clear;
	}
}
