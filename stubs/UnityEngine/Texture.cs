// Stand-in for the Unity engine's textures and sprites (not rebuilt; there is no renderer): a texture
// holds real pixels, PNG files are read and written through the BigGustave package. Rows run bottom-up
// as in Unity.
using System.IO;
using BigGustave;

namespace UnityEngine {

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object {
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture {
		private Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// Format and mipmap are ignored: every texture keeps float colors and has no mip levels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		private void Resize(int w, int h) {
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		public Color GetPixel(int x, int y) {
			// Out-of-range coordinates always clamp here. Unity clamps or repeats by the texture's
			// wrap mode.
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
			if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height) throw new UnityException("Texture rectangle is out of bounds (" + x + "," + y + "," + blockWidth + "," + blockHeight + ") for " + width + "x" + height);
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) {
				System.Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			}
			return block;
		}
		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
			for (int j = 0; j < blockHeight; j++) {
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
			}
		}
		public Color32[] GetPixels32() {
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
			return result;
		}
		public void SetPixels32(Color32[] colors) {
			for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
		}
		/// <summary>Copies from RenderTexture.active; nothing is rendered here, so its pixels are blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++) {
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, from == null ? Color.clear : from.GetPixel((int)source.x + x, (int)source.y + y));
			}
		}
		public void Apply() { }

		/// <summary>
		/// Only PNG is read here, while Unity's LoadImage also takes JPG.
		/// </summary>
		public bool LoadImage(byte[] data) {
			Png png;
			try {
				png = Png.Open(new MemoryStream(data));
			} catch (System.Exception) {
				return false;
			}
			Resize(png.Width, png.Height);
			for (int y = 0; y < png.Height; y++) {
				for (int x = 0; x < png.Width; x++) {
					Pixel p = png.GetPixel(x, y);
					pixels[(png.Height - 1 - y) * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG() {
			PngBuilder builder = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = pixels[(height - 1 - y) * width + x];
					builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, y);
				}
			}
			return builder.Save();
		}

		private static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }

		/// <summary>Missing art: a blank (transparent) texture of the size the code cuts from.</summary>
		public static Texture2D Blank(string name, int width, int height) {
			return new Texture2D(width, height) { name = name };
		}
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32(Color c) { return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a)); }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		private static byte ToByte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		internal Color GetPixel(int x, int y) { return Color.clear; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "Sprite" : texture.name };
		}
	}

	public class UnityException : System.Exception {
		public UnityException(string message) : base(message) { }
	}
}
