// Stand-in for UnityEngine.Texture and Texture2D: RGBA pixels in memory, row 0 at the BOTTOM as in
// Unity (index = y * width + x). Like Unity, drawing uses what the last Apply() uploaded; LoadImage
// applies by itself. PNG goes through StbImageSharp / StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int width_, height_;

		public int width
		{
			get { return width_; }
		}

		public int height
		{
			get { return height_; }
		}
	}

	public class Texture2D : Texture
	{
		private Color32[] pixels_;
		/// <summary>The pixels as of the last Apply (what GUI.DrawTexture shows).</summary>
		internal Color32[] applied_;

		public Texture2D(int width, int height)
		{
			width_ = width;
			height_ = height;
			pixels_ = new Color32[width * height];
			applied_ = new Color32[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width_ && y < height_)
			{
				pixels_[y * width_ + x] = color;
			}
		}

		/// <summary>Coordinates outside the texture repeat (Unity's default wrap mode).</summary>
		public Color GetPixel(int x, int y)
		{
			x = ((x % width_) + width_) % width_;
			y = ((y % height_) + height_) % height_;
			return pixels_[y * width_ + x];
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels_.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels_.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			Array.Copy(colors, pixels_, pixels_.Length);
		}

		public void Apply()
		{
			Array.Copy(pixels_, applied_, pixels_.Length);
		}

		/// <summary>Replaces size and pixels with the decoded PNG/JPG; false (texture unchanged) if it can't be read.</summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			width_ = image.Width;
			height_ = image.Height;
			pixels_ = new Color32[width_ * height_];
			applied_ = new Color32[width_ * height_];
			byte[] d = image.Data;
			for (int y = 0; y < height_; ++y)
			{
				int src = (height_ - 1 - y) * width_ * 4;
				for (int x = 0; x < width_; ++x, src += 4)
				{
					pixels_[y * width_ + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
				}
			}
			Apply();
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return encodePNG(pixels_, width_, height_, true);
		}

		/// <summary>RGBA pixels to PNG bytes; bottomUp when row 0 is the bottom row.</summary>
		internal static byte[] encodePNG(Color32[] pixels, int width, int height, bool bottomUp)
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; ++y)
			{
				int row = bottomUp ? height - 1 - y : y;
				for (int x = 0; x < width; ++x)
				{
					Color32 c = pixels[row * width + x];
					int o = (y * width + x) * 4;
					data[o] = c.r;
					data[o + 1] = c.g;
					data[o + 2] = c.b;
					data[o + 3] = c.a;
				}
			}
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}
}
