// Stand-in for the engine (UnityEngine.dll): textures with real pixel data (images decoded through System.Drawing), cubemaps, text assets.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Texture2D keeps one byte array of RGBA pixels, written by SetPixel, SetPixels and LoadImage
	/// and read by GetPixel and GetPixels, and Alloc replaces that array on construction, Resize
	/// and LoadImage; Cubemap keeps one colour array per face, and RenderTexture and TextAsset only
	/// hold their size or their content.
	/// </summary>
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public partial class Texture
	{
		internal int m_width, m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	// Pixels are held as 8-bit RGBA, row 0 at the bottom, as the engine keeps them.
	public partial class Texture2D
	{
		byte[] m_data;
		TextureFormat m_format;
		bool m_mipmap;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Alloc(width, height, format, mipmap);
			name = "";
		}

		void Alloc(int w, int h, TextureFormat format, bool mipmap)
		{
			m_width = Math.Max(w, 0); m_height = Math.Max(h, 0);
			m_format = format; m_mipmap = mipmap;
			m_data = new byte[m_width * m_height * 4];
		}

		public TextureFormat format { get { return m_format; } }

		static byte B(float f) { return (byte)(Mathf.Clamp01(f) * 255f + 0.5f); }
		static float F(byte b) { return b / 255f; }

		Color At(int i) { return new Color(F(m_data[i]), F(m_data[i + 1]), F(m_data[i + 2]), F(m_data[i + 3])); }
		void Put(int i, Color c)
		{
			m_data[i] = B(c.r); m_data[i + 1] = B(c.g); m_data[i + 2] = B(c.b);
			m_data[i + 3] = HasAlpha ? B(c.a) : (byte)255;
		}
		bool HasAlpha { get { return m_format != TextureFormat.RGB24 && m_format != TextureFormat.RGB565 && m_format != TextureFormat.DXT1; } }

		// Out-of-range coordinates repeat (the default wrap mode).
		static int Wrap(int v, int size)
		{
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return new Color(0, 0, 0, 0);
			return At((Wrap(y, m_height) * m_width + Wrap(x, m_width)) * 4);
		}
		// u and v from 0 to 1; the four nearest pixel centres are blended, wrapping as GetPixel does.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
			int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
			Color bottom = Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), fx - x);
			Color top = Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), fx - x);
			return Color.Lerp(bottom, top, fy - y);
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (m_width == 0 || m_height == 0) return;
			Put((Wrap(y, m_height) * m_width + Wrap(x, m_width)) * 4, color);
		}

		public Color[] GetPixels() { return GetPixels(0, 0, m_width, m_height); }
		/// <summary>
		/// Only level 0 holds pixels: any other level gives an array of that level's size filled
		/// with clear black, where Unity returns that level's pixels.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return miplevel == 0 ? GetPixels() : new Color[Math.Max(m_width >> miplevel, 1) * Math.Max(m_height >> miplevel, 1)]; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
			{
				Debug.LogError("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + m_width + ") or (" + y + " + " + blockHeight + " > " + m_height + ")");
				return new Color[0];
			}
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					r[j * blockWidth + i] = At(((y + j) * m_width + x + i) * 4);
			return r;
		}

		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		public void SetPixels(Color[] colors, int miplevel)
		{
			// Levels other than 0 are ignored here, where Unity writes into that mip level.
			if (miplevel != 0) return;
			SetPixels(0, 0, m_width, m_height, colors);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null || colors.Length != blockWidth * blockHeight)
			{
				Debug.LogError("SetPixels called with invalid number of pixels in the array");
				return;
			}
			if (x < 0 || y < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
			{
				Debug.LogError("Texture rectangle is out of bounds");
				return;
			}
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					Put(((y + j) * m_width + x + i) * 4, colors[j * blockWidth + i]);
		}

		/// <summary>
		/// Pixels are read from and written to the array directly, so this has nothing to do, where
		/// Unity uploads the changes to the GPU.
		/// </summary>
		public void Apply() { }

		// The engine leaves the contents undefined after a resize: here they start cleared.
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Alloc(width, height, format, hasMipMap); return true; }

		// PNG loads as ARGB32, JPG (and the other formats) as RGB24, as the engine does; the size follows the image.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				using (MemoryStream ms = new MemoryStream(data))
				using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(ms))
				{
					bool png = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
					int w = src.Width, h = src.Height;
					Alloc(w, h, png ? TextureFormat.ARGB32 : TextureFormat.RGB24, m_mipmap);
					using (System.Drawing.Bitmap bmp = src.Clone(new System.Drawing.Rectangle(0, 0, w, h), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
					{
						System.Drawing.Imaging.BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
						try
						{
							byte[] row = new byte[w * 4];
							for (int y = 0; y < h; y++)
							{
								System.Runtime.InteropServices.Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row, 0, w * 4);
								int o = (h - 1 - y) * w * 4;
								for (int x = 0; x < w; x++)
								{
									m_data[o + x * 4] = row[x * 4 + 2];
									m_data[o + x * 4 + 1] = row[x * 4 + 1];
									m_data[o + x * 4 + 2] = row[x * 4];
									m_data[o + x * 4 + 3] = png ? row[x * 4 + 3] : (byte)255;
								}
							}
						}
						finally { bmp.UnlockBits(bd); }
					}
				}
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError("LoadImage failed: " + e.Message);
				return false;
			}
		}

		// For the loaders of the stand-in (Resources, WWW): a texture read from an image file, null if it cannot be read.
		internal static Texture2D LoadImageFile(string path)
		{
			if (!File.Exists(path)) return null;
			Texture2D t = new Texture2D(2, 2);
			if (!t.LoadImage(File.ReadAllBytes(path))) return null;
			t.name = Path.GetFileNameWithoutExtension(path);
			return t;
		}
	}

	public partial class Cubemap
	{
		Color[][] m_faces = new Color[6][];

		public Cubemap(int size, TextureFormat format, bool mipmap)
		{
			m_width = m_height = size;
			for (int i = 0; i < 6; i++) m_faces[i] = new Color[size * size];
			name = "";
		}

		public void SetPixels(Color[] colors, CubemapFace face) { SetPixels(colors, face, 0); }
		public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
		{
			if (miplevel != 0) return;
			if (colors == null || colors.Length != m_width * m_width)
			{
				Debug.LogError("SetPixels called with invalid number of pixels in the array");
				return;
			}
			m_faces[(int)face] = (Color[])colors.Clone();
		}

		public void Apply() { }
	}

	// A render target: its size only, nothing is rendered into it.
	public partial class RenderTexture
	{
		public RenderTexture(int width, int height, int depth)
		{
			// The depth argument is ignored, where Unity allocates a depth buffer with that many
			// bits.
			m_width = width; m_height = height;
			name = "";
		}
		public void Release() { }
	}

	public partial class TextAsset
	{
		string m_text;
		byte[] m_bytes;

		internal TextAsset(string text) { m_text = text ?? ""; m_bytes = System.Text.Encoding.UTF8.GetBytes(m_text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; m_text = System.Text.Encoding.UTF8.GetString(m_bytes); }

		public string text { get { return m_text; } }
		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
	}

	public partial class GUITexture
	{
		public Texture texture { get; set; }
	}
}
