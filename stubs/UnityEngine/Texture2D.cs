// Stand-in for Unity's Texture2D (UnityEngine): real pixel data (row 0 at the bottom, as in Unity), read back from the
// active RenderTexture and encoded to a real PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// The mipmap and linear arguments are ignored, so no mip levels exist and the format is
		/// only recorded.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		public Color GetPixel(int x, int y) => Pixel(x, y);
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
		}
		public Color[] GetPixels() => (Color[])Pixels.Clone();
		public void SetPixels(Color[] colors)
			=> Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
		/// <summary>
		/// Empty, because reads use the pixel array directly, with no upload as in Unity.
		/// </summary>
		public void Apply() { }

		// Copies `source` (pixels, origin bottom-left) of the active render target to (destX, destY) of this texture.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			if (rt == null) return;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, rt.Pixel((int)source.x + x, (int)source.y + y));
		}

		/// <summary>
		/// Always writes 8-bit RGBA whatever the format, while Unity leaves out alpha for RGB24
		/// textures.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			int i = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[i++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = Pixels[y * width + x];
					raw[i++] = Byte(c.r); raw[i++] = Byte(c.g); raw[i++] = Byte(c.b); raw[i++] = Byte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static byte Byte(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int k = 0; k < 4; k++) head[4 + k] = (byte)type[k];
			uint crc = 0xFFFFFFFFu;
			for (int k = 4; k < 8 + data.Length; k++)
			{
				crc ^= k < 8 ? head[k] : data[k - 8];
				for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(head); s.Write(data); s.Write(tail);
		}
	}
}
