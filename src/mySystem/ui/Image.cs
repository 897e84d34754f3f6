/*
 * A bitmap decoded from PNG data (Texture2D.LoadImage). The pixels are kept top row first so
 * Graphics can copy regions of them into its frame buffer.
 */
using UnityEngine;

namespace mySystem.ui
{
	public class Image
	{
		private int width_;
		private int height_;
		private Color32[] pixels_;	// top row first

		private Image()
		{
		}

		/// <summary>Decodes PNG data.</summary>
		public static Image load(byte[] data)
		{
			Texture2D tex = new Texture2D(2, 2);
			tex.LoadImage(data);
			Image img = new Image();
			img.width_ = tex.width;
			img.height_ = tex.height;
			// Texture rows start at the bottom; turn them so row 0 is the top.
			Color32[] rows = tex.GetPixels32();
			img.pixels_ = new Color32[rows.Length];
			for (int y = 0; y < img.height_; y++)
			{
				System.Array.Copy(rows, (img.height_ - 1 - y) * img.width_, img.pixels_, y * img.width_, img.width_);
			}
			return img;
		}

		public int getWidth()
		{
			return width_;
		}

		public int getHeight()
		{
			return height_;
		}

		/// <summary>Releases the pixels; the image can't be drawn afterwards.</summary>
		public void dispose()
		{
			pixels_ = null;
		}

		// Pixels, top row first (index y * width + x); Graphics reads them.
		internal Color32[] getPixels()
		{
			return pixels_;
		}
	}
}
