// A stand-in for the Unity engine's textures. Pixels are kept with the bottom row first, as the
// engine keeps them; images are decoded with StbImageSharp and encoded with StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
		internal Color[] pixels;

		internal void Resize(int w, int h) {
			width = w;
			height = h;
			pixels = new Color[w * h];
		}
	}

	/// <summary>Holds transparent black pixels: the stand-in renders nothing into it.</summary>
	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { Resize(width, height); }
		public void Release() { }
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { Resize(width, height); }

		public bool LoadImage(byte[] data) {
			StbImageSharp.ImageResult image;
			try {
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			Resize(image.Width, image.Height);
			for (int i = 0; i < pixels.Length; i++) {
				int p = ((height - 1 - i / width) * width + i % width) * 4;
				pixels[i] = new Color(image.Data[p] / 255f, image.Data[p + 1] / 255f, image.Data[p + 2] / 255f, image.Data[p + 3] / 255f);
			}
			return true;
		}

		public byte[] EncodeToPNG() {
			var data = new byte[pixels.Length * 4];
			for (int i = 0; i < pixels.Length; i++) {
				Color c = pixels[(height - 1 - i / width) * width + i % width];
				int p = i * 4;
				data[p] = Byte(c.r); data[p + 1] = Byte(c.g); data[p + 2] = Byte(c.b); data[p + 3] = Byte(c.a);
			}
			using var stream = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray();
		}

		static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);

		/// <summary>Bilinear sample at normalized (u, v), wrapping around at the edges.</summary>
		public Color GetPixelBilinear(float u, float v) {
			float x = u * width - .5f, y = v * height - .5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			// Indexes always wrap here, whatever the texture's wrap mode; Unity follows wrapMode
			// and clamps at the edges when it is Clamp.
			Color Pixel(int px, int py) => pixels[((py % height + height) % height) * width + (px % width + width) % width];
			return Color.Lerp(Color.Lerp(Pixel(x0, y0), Pixel(x0 + 1, y0), fx), Color.Lerp(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx), fy);
		}

		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
		}

		public void Apply() { }
	}
}
