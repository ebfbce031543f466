// Stand-in for Unity's Texture, Texture2D, RenderTexture and TextureFormat (UnityEngine engine): pixels kept in memory, PNG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public abstract class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	// Pixels are stored bottom row first, as Unity addresses them (0,0 is the lower left corner).
	public class Texture2D : Texture
	{
		Color[] pixels;
		TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			if (width < 0 || height < 0)
			{
				throw new ArgumentException("Texture size must not be negative");
			}
			m_Width = width;
			m_Height = height;
			this.format = format;
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			x = Math.Max(0, Math.Min(m_Width - 1, x));
			y = Math.Max(0, Math.Min(m_Height - 1, y));
			return pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return;
			}
			if (format == TextureFormat.RGB24)
			{
				color.a = 1f;
			}
			pixels[y * m_Width + x] = color;
		}

		// Copies the rectangle of the active RenderTexture (or the screen, which the stand-in renderer leaves blank) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			int sx0 = (int)source.x;
			int sy0 = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					Color c = rt != null ? rt.PixelAt(sx0 + x, sy0 + y) : new Color(0f, 0f, 0f, 1f);
					SetPixel(destX + x, destY + y, c);
				}
			}
		}

		// Hands the pixels to the renderer, which draws nothing in the stand-in.
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			int comp = format == TextureFormat.RGB24 ? 3 : 4;
			byte[] data = new byte[m_Width * m_Height * comp];
			for (int y = 0; y < m_Height; y++)
			{
				int row = (m_Height - 1 - y) * m_Width * comp;
				for (int x = 0; x < m_Width; x++)
				{
					Color c = pixels[y * m_Width + x];
					int o = row + x * comp;
					data[o] = ToByte(c.r);
					data[o + 1] = ToByte(c.g);
					data[o + 2] = ToByte(c.b);
					if (comp == 4)
					{
						data[o + 3] = ToByte(c.a);
					}
				}
			}
			using (MemoryStream ms = new MemoryStream())
			{
				ImageWriter writer = new ImageWriter();
				writer.WritePng(data, m_Width, m_Height, comp == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		// Decodes PNG or JPG data; null when the bytes are not an image.
		internal static Texture2D Decode(byte[] bytes)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return null;
			}
			Texture2D tex = new Texture2D(img.Width, img.Height);
			for (int y = 0; y < img.Height; y++)
			{
				int row = (img.Height - 1 - y) * img.Width * 4;
				for (int x = 0; x < img.Width; x++)
				{
					int o = row + x * 4;
					tex.pixels[y * img.Width + x] = new Color(img.Data[o] / 255f, img.Data[o + 1] / 255f, img.Data[o + 2] / 255f, img.Data[o + 3] / 255f);
				}
			}
			return tex;
		}
	}

	// A render target: Camera.Render clears it to blank pixels (the stand-in draws nothing).
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}

		internal void Clear(Color color)
		{
			if (pixels == null)
			{
				pixels = new Color[m_Width * m_Height];
			}
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = color;
			}
		}

		internal Color PixelAt(int x, int y)
		{
			if (pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return new Color(0f, 0f, 0f, 1f);
			}
			return pixels[y * m_Width + x];
		}
	}
}
