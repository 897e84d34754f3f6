/*
 * The game's drawing surface, a component that Canvas_ adds to the canvas object. Drawing is done in
 * software into a screen-size frame buffer; texts are kept as a list. OnGUI uploads the buffer into
 * a Texture2D, shows it over the whole screen and puts each text on top with GUI.Label. The first
 * drawing call after OnGUI starts a new frame (buffer cleared to black, texts dropped); a frame in
 * which nothing is drawn keeps showing the previous picture.
 *
 * Coordinates are game units. A screen pixel is origin + unit * scale / 100, where scale starts at
 * the app's scale ratio (the shorter screen side over 240, in percent) so that 240 units span the
 * screen. The origin and the clip are kept in screen pixels: once set they stay where they are on
 * the screen when the scale changes (scale(s, true) instead keeps the origin's unit value).
 *
 * Colours are ints 0xAARRGGBB (getColorOfRGB gives alpha 255). A render mode mixes what is drawn
 * (src) with what is already there (dst), ratios 0 to 255: OP_REPL gives src * srcRatio, OP_ADD
 * src * srcRatio + dst * dstRatio (so OP_ADD, a, 255 - a is an alpha blend); the colour's or
 * image pixel's own alpha then blends that result over dst.
 *
 * drawString's y is the top of the text; drawStringBold's y is its bottom line (MyCanvas adds the
 * font height less one to top positions before calling it). ANCHOR_MIDDLE makes y the vertical
 * centre for both, ANCHOR_TOP / ANCHOR_BOTTOM the top / bottom.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace mySystem.ui
{
	public class Graphics : MonoBehaviour
	{
		public const int ANCHOR_LEFT = 1 << 0;
		public const int ANCHOR_CENTER = 1 << 1;
		public const int ANCHOR_RIGHT = 1 << 2;
		public const int ANCHOR_TOP = 1 << 3;
		public const int ANCHOR_MIDDLE = 1 << 4;
		public const int ANCHOR_BOTTOM = 1 << 5;

		public const int BLACK = unchecked((int)0xFF000000);
		public const int WHITE = unchecked((int)0xFFFFFFFF);

		public const int OP_REPL = 0;
		public const int OP_ADD = 1;
		private const int OP_SUB = 2;	// MyCanvas.OP_SUB: dst * dstRatio - src * srcRatio

		public const int FLIP_NONE = 0;
		public const int FLIP_HORIZONTAL = 1;

		private class TextItem
		{
			public string text;
			public UnityEngine.Rect rect;
			public Color32 color;
			public int size;
			public bool bold;
		}

		private int width_;
		private int height_;
		private Color32[] pixels_;			// frame buffer, top row first
		private Color32[] upload_;			// the same turned bottom row first for the texture
		private Texture2D texture_;
		private List<TextItem> texts_ = new List<TextItem>();
		private GUIStyle style_;
		private bool frameShown_;			// OnGUI has shown the frame; the next drawing starts a new one
		private bool dirty_;

		private int color_ = BLACK;
		private Font font_ = new Font();
		private int scale_ = 100;			// percent
		private int originX_;				// screen pixels
		private int originY_;
		private bool originEnabled_ = true;
		private int clipX_;					// screen pixels
		private int clipY_;
		private int clipW_;
		private int clipH_;
		private Stack<int[]> clipStack_ = new Stack<int[]>();
		private int renderOp_ = OP_REPL;
		private int srcRatio_ = 255;
		private int dstRatio_ = 0;
		private int flipMode_ = FLIP_NONE;

		protected virtual void Awake()
		{
			resize();
			scale_ = Math.Min(width_, height_) * 100 / 240;
		}

		protected virtual void OnGUI()
		{
			if (pixels_ == null)
			{
				return;
			}
			if (dirty_)
			{
				for (int y = 0; y < height_; y++)
				{
					Array.Copy(pixels_, y * width_, upload_, (height_ - 1 - y) * width_, width_);
				}
				texture_.SetPixels32(upload_);
				texture_.Apply();
				dirty_ = false;
			}
			GUI.DrawTexture(new UnityEngine.Rect(0, 0, width_, height_), texture_);
			if (style_ == null)
			{
				style_ = new GUIStyle();
			}
			for (int i = 0; i < texts_.Count; i++)
			{
				TextItem t = texts_[i];
				style_.fontSize = t.size;
				style_.fontStyle = t.bold ? FontStyle.Bold : FontStyle.Normal;
				style_.normal.textColor = t.color;
				GUI.Label(t.rect, t.text, style_);
			}
			frameShown_ = true;
			clipStack_.Clear();
		}

		//------------------------------------------------------------
		// colour
		//------------------------------------------------------------

		public static int getColorOfRGB(int r, int g, int b)
		{
			return getColorOfRGB(r, g, b, 255);
		}

		public static int getColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
		}

		/// <summary>The colour of a colour name (BLACK, WHITE): its RGB, fully opaque.</summary>
		public static int getColorOfName(int name)
		{
			return BLACK | (name & 0xFFFFFF);
		}

		public void setColor(int color)
		{
			color_ = color;
		}

		public void setColor(int r, int g, int b)
		{
			color_ = getColorOfRGB(r, g, b);
		}

		public void setColor(int r, int g, int b, int a)
		{
			color_ = getColorOfRGB(r, g, b, a);
		}

		public int getColor()
		{
			return color_;
		}

		//------------------------------------------------------------
		// modes, font, origin, scale, clip
		//------------------------------------------------------------

		/// <summary>Back to plain drawing (OP_REPL, 255, 0).</summary>
		public void setRenderMode()
		{
			setRenderMode(OP_REPL, 255, 0);
		}

		/// <summary>srcRatio for what is drawn and 255 - srcRatio for what is there.</summary>
		public void setRenderMode(int op, int srcRatio)
		{
			setRenderMode(op, srcRatio, 255 - srcRatio);
		}

		public virtual void setRenderMode(int op, int srcRatio, int dstRatio)
		{
			renderOp_ = op;
			srcRatio_ = srcRatio;
			dstRatio_ = dstRatio;
		}

		/// <summary>FLIP_HORIZONTAL mirrors images (each source region) left to right.</summary>
		public void setFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		public void setFont(Font font)
		{
			font_ = font;
		}

		public Font getFont()
		{
			return font_;
		}

		/// <summary>Puts the origin at (x, y) units (at the current scale).</summary>
		public void setOrigin(int x, int y)
		{
			originX_ = (int)Math.Floor(x * scale_ / 100.0 + 0.5);
			originY_ = (int)Math.Floor(y * scale_ / 100.0 + 0.5);
		}

		/// <summary>Turns the origin on or off; while off, drawing is not moved and getOriginX/Y are 0.</summary>
		public void setOriginEnabled(bool enabled)
		{
			originEnabled_ = enabled;
		}

		public int getOriginX()
		{
			return originEnabled_ ? (int)Math.Floor(originX_ * 100.0 / scale_ + 0.5) : 0;
		}

		public int getOriginY()
		{
			return originEnabled_ ? (int)Math.Floor(originY_ * 100.0 / scale_ + 0.5) : 0;
		}

		/// <summary>Sets the scale (percent); the origin keeps its place on the screen.</summary>
		public void scale(int ratio)
		{
			scale(ratio, false);
		}

		/// <summary>Sets the scale (percent); with scaleOrigin the origin keeps its unit value instead.</summary>
		public void scale(int ratio, bool scaleOrigin)
		{
			if (scaleOrigin)
			{
				originX_ = (int)Math.Floor(originX_ * (double)ratio / scale_ + 0.5);
				originY_ = (int)Math.Floor(originY_ * (double)ratio / scale_ + 0.5);
			}
			scale_ = ratio;
		}

		public int getScale()
		{
			return scale_;
		}

		/// <summary>The screen rectangle drawn into, in pixels: x, y, width, height.</summary>
		public int[] getRenderRect()
		{
			return new int[] { 0, 0, width_, height_ };
		}

		/// <summary>Clips to the rectangle (units, from the origin) within the screen.</summary>
		public void setClip(int x, int y, int w, int h)
		{
			int x0 = pxX(x), y0 = pxY(y), x1 = pxX(x + w), y1 = pxY(y + h);
			setClipPx(Math.Max(x0, 0), Math.Max(y0, 0), Math.Min(x1, width_), Math.Min(y1, height_));
		}

		/// <summary>Narrows the clip to its overlap with the rectangle; popClip brings back the clip before.</summary>
		public void clipRect(float x, float y, float w, float h)
		{
			clipStack_.Push(new int[] { clipX_, clipY_, clipW_, clipH_ });
			int x0 = pxX(x), y0 = pxY(y), x1 = pxX(x + w), y1 = pxY(y + h);
			setClipPx(Math.Max(x0, clipX_), Math.Max(y0, clipY_), Math.Min(x1, clipX_ + clipW_), Math.Min(y1, clipY_ + clipH_));
		}

		/// <summary>Brings back the clip from before the last clipRect (the whole screen if there is none).</summary>
		public void popClip()
		{
			if (clipStack_.Count == 0)
			{
				clearClip();
				return;
			}
			int[] c = clipStack_.Pop();
			clipX_ = c[0];
			clipY_ = c[1];
			clipW_ = c[2];
			clipH_ = c[3];
		}

		/// <summary>Clips to the whole screen.</summary>
		public void clearClip()
		{
			setClipPx(0, 0, width_, height_);
		}

		//------------------------------------------------------------
		// shapes
		//------------------------------------------------------------

		public void fillRect(float x, float y, float w, float h)
		{
			beginDraw();
			fillPx(pxX(x), pxY(y), pxX(x + w), pxY(y + h), color_);
		}

		/// <summary>Outline whose right and bottom edges are at x + w and y + h (w + 1 by h + 1 units).</summary>
		public void drawRect(int x, int y, int w, int h)
		{
			if (w < 0 || h < 0)
			{
				return;
			}
			fillRect(x, y, w + 1, 1);
			fillRect(x, y + h, w + 1, 1);
			fillRect(x, y + 1, 1, h - 1);
			fillRect(x + w, y + 1, 1, h - 1);
		}

		/// <summary>Outline exactly w by h units.</summary>
		public void drawRect2(float x, float y, float w, float h)
		{
			fillRect(x, y, w, 1);
			fillRect(x, y + h - 1, w, 1);
			fillRect(x, y + 1, 1, h - 2);
			fillRect(x + w - 1, y + 1, 1, h - 2);
		}

		/// <summary>Line of one-unit dots from (x1, y1) to (x2, y2), both ends included.</summary>
		public void drawLine(int x1, int y1, int x2, int y2)
		{
			int dx = Math.Abs(x2 - x1), dy = -Math.Abs(y2 - y1);
			int sx = x1 < x2 ? 1 : -1, sy = y1 < y2 ? 1 : -1;
			int err = dx + dy;
			while (true)
			{
				fillRect(x1, y1, 1, 1);
				if (x1 == x2 && y1 == y2)
				{
					break;
				}
				int e2 = 2 * err;
				if (e2 >= dy)
				{
					err += dy;
					x1 += sx;
				}
				if (e2 <= dx)
				{
					err += dx;
					y1 += sy;
				}
			}
		}

		/// <summary>
		/// Outline of the part of the ellipse in the box (x, y, w, h) from startAngle through
		/// arcAngle degrees, counter-clockwise from 3 o'clock.
		/// </summary>
		public void drawArc(int x, int y, int w, int h, int startAngle, int arcAngle)
		{
			double cx = x + w / 2.0, cy = y + h / 2.0, rx = w / 2.0, ry = h / 2.0;
			int steps = Math.Max(4, (int)(Math.Abs(arcAngle) / 360.0 * Math.PI * (w + h)) * 2);
			int lastX = int.MinValue, lastY = int.MinValue;
			for (int i = 0; i <= steps; i++)
			{
				double a = (startAngle + arcAngle * (double)i / steps) * Math.PI / 180.0;
				int px = (int)Math.Floor(cx + rx * Math.Cos(a) + 0.5);
				int py = (int)Math.Floor(cy - ry * Math.Sin(a) + 0.5);
				if (px != lastX || py != lastY)
				{
					fillRect(px, py, 1, 1);
					lastX = px;
					lastY = py;
				}
			}
		}

		/// <summary>Fills the polygon of the first n points.</summary>
		public void fillPolygon(float[] xs, float[] ys, int n)
		{
			beginDraw();
			double[] px = new double[n];
			double[] py = new double[n];
			double minY = double.MaxValue, maxY = double.MinValue;
			for (int i = 0; i < n; i++)
			{
				px[i] = ox() + xs[i] * scale_ / 100.0;
				py[i] = oy() + ys[i] * scale_ / 100.0;
				minY = Math.Min(minY, py[i]);
				maxY = Math.Max(maxY, py[i]);
			}
			int y0 = Math.Max(clipY_, (int)Math.Floor(minY));
			int y1 = Math.Min(clipY_ + clipH_, (int)Math.Ceiling(maxY));
			List<double> cross = new List<double>();
			for (int y = y0; y < y1; y++)
			{
				// Crossings of the pixel row's centre line; fill between each pair.
				double sy = y + 0.5;
				cross.Clear();
				for (int i = 0, j = n - 1; i < n; j = i++)
				{
					if ((py[i] <= sy && sy < py[j]) || (py[j] <= sy && sy < py[i]))
					{
						cross.Add(px[i] + (sy - py[i]) * (px[j] - px[i]) / (py[j] - py[i]));
					}
				}
				cross.Sort();
				for (int k = 0; k + 1 < cross.Count; k += 2)
				{
					fillPx((int)Math.Ceiling(cross[k] - 0.5), y, (int)Math.Ceiling(cross[k + 1] - 0.5), y + 1, color_);
				}
			}
		}

		/// <summary>One unit dot at (x, y).</summary>
		public void setPixel(int x, int y)
		{
			fillRect(x, y, 1, 1);
		}

		//------------------------------------------------------------
		// images
		//------------------------------------------------------------

		public void drawImage(Image img, float x, float y)
		{
			drawImage(img, x, y, 0, 0, img.getWidth(), img.getHeight());
		}

		/// <summary>Draws the region (u, v, w, h) of the image at (x, y), unscaled.</summary>
		public void drawImage(Image img, float x, float y, int u, int v, float w, float h)
		{
			blit(img, x, y, w, h, u, v, (int)w, (int)h);
		}

		/// <summary>
		/// Draws the region (sx, sy, sw, sh) of the image stretched over (x, y, w, h); a width or
		/// height of 0 takes the region's.
		/// </summary>
		public void drawScaledImage(Image img, float x, float y, float w, float h, int sx, int sy, int sw, int sh)
		{
			blit(img, x, y, w == 0 ? sw : w, h == 0 ? sh : h, sx, sy, sw, sh);
		}

		//------------------------------------------------------------
		// text
		//------------------------------------------------------------

		public void drawString(string str, float x, float y)
		{
			drawString(str, x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		public void drawString(string str, float x, float y, int anchor)
		{
			queueText(str, x, y, anchor, false, textColor(color_), false);
		}

		/// <summary>Draws with the format's font size and offsets (see TextFormat).</summary>
		public void drawString(TextFormat lf, string str, int x, int y)
		{
			if (lf == null)
			{
				drawString(str, x, y);
				return;
			}
			int size = font_.getSize();
			if (lf.getFont() != -1)
			{
				font_.setSize(lf.getFont());
			}
			drawString(str, lf.getX(x), lf.getY(y), lf.getAnchor(ANCHOR_LEFT | ANCHOR_TOP));
			font_.setSize(size);
		}

		/// <summary>Bold text in the current colour edged with color; y is its bottom line.</summary>
		public void drawStringBold(string str, float x, float y, int color)
		{
			drawStringBold(str, x, y, color, ANCHOR_LEFT);
		}

		public void drawStringBold(string str, float x, float y, int color, int anchor)
		{
			// The edge: the text one screen pixel left, right, above and below.
			Color32 edge = textColor(color);
			float d = 100f / scale_;
			queueText(str, x - d, y, anchor, true, edge, true);
			queueText(str, x + d, y, anchor, true, edge, true);
			queueText(str, x, y - d, anchor, true, edge, true);
			queueText(str, x, y + d, anchor, true, edge, true);
			queueText(str, x, y, anchor, true, textColor(color_), true);
		}

		//------------------------------------------------------------
		// internals
		//------------------------------------------------------------

		// Screen pixel of a unit coordinate.
		private int pxX(float x)
		{
			return (int)Math.Floor(ox() + x * scale_ / 100.0 + 0.5);
		}

		private int pxY(float y)
		{
			return (int)Math.Floor(oy() + y * scale_ / 100.0 + 0.5);
		}

		private int ox()
		{
			return originEnabled_ ? originX_ : 0;
		}

		private int oy()
		{
			return originEnabled_ ? originY_ : 0;
		}

		private void setClipPx(int x0, int y0, int x1, int y1)
		{
			clipX_ = x0;
			clipY_ = y0;
			clipW_ = Math.Max(0, x1 - x0);
			clipH_ = Math.Max(0, y1 - y0);
		}

		// Makes the buffer match the screen size (the clip becomes the whole screen).
		private void resize()
		{
			width_ = Screen.width;
			height_ = Screen.height;
			pixels_ = new Color32[width_ * height_];
			upload_ = new Color32[width_ * height_];
			texture_ = new Texture2D(width_, height_);
			clearClip();
			clear();
		}

		private void clear()
		{
			Color32 black = new Color32(0, 0, 0, 255);
			for (int i = 0; i < pixels_.Length; i++)
			{
				pixels_[i] = black;
			}
			texts_.Clear();
		}

		// Called by every drawing call: the first one after OnGUI starts a new frame.
		private void beginDraw()
		{
			if (Screen.width != width_ || Screen.height != height_)
			{
				resize();
			}
			else if (frameShown_)
			{
				clear();
			}
			frameShown_ = false;
			dirty_ = true;
		}

		// Fills screen pixels [x0, x1) x [y0, y1) inside the clip with an 0xAARRGGBB colour.
		private void fillPx(int x0, int y0, int x1, int y1, int color)
		{
			x0 = Math.Max(x0, clipX_);
			y0 = Math.Max(y0, clipY_);
			x1 = Math.Min(x1, clipX_ + clipW_);
			y1 = Math.Min(y1, clipY_ + clipH_);
			int a = (color >> 24) & 0xFF, r = (color >> 16) & 0xFF, g = (color >> 8) & 0xFF, b = color & 0xFF;
			for (int y = y0; y < y1; y++)
			{
				int row = y * width_;
				for (int x = x0; x < x1; x++)
				{
					blend(row + x, r, g, b, a);
				}
			}
		}

		// Copies the image region (u, v, sw, sh) stretched over the unit rectangle (x, y, w, h).
		private void blit(Image img, float x, float y, float w, float h, int u, int v, int sw, int sh)
		{
			beginDraw();
			int x0 = pxX(x), y0 = pxY(y), x1 = pxX(x + w), y1 = pxY(y + h);
			if (x1 <= x0 || y1 <= y0 || sw <= 0 || sh <= 0)
			{
				return;
			}
			Color32[] src = img.getPixels();
			int iw = img.getWidth(), ih = img.getHeight();
			int cx0 = Math.Max(x0, clipX_), cy0 = Math.Max(y0, clipY_);
			int cx1 = Math.Min(x1, clipX_ + clipW_), cy1 = Math.Min(y1, clipY_ + clipH_);
			for (int py = cy0; py < cy1; py++)
			{
				int ty = v + (int)((py - y0 + 0.5) * sh / (y1 - y0));
				if (ty < 0 || ty >= ih)
				{
					continue;
				}
				for (int px = cx0; px < cx1; px++)
				{
					int tx = (int)((px - x0 + 0.5) * sw / (x1 - x0));
					if (flipMode_ == FLIP_HORIZONTAL)
					{
						tx = sw - 1 - tx;
					}
					tx += u;
					if (tx < 0 || tx >= iw)
					{
						continue;
					}
					Color32 c = src[ty * iw + tx];
					if (c.a != 0)
					{
						blend(py * width_ + px, c.r, c.g, c.b, c.a);
					}
				}
			}
		}

		// Mixes one source pixel into the buffer by the render mode, then by its alpha.
		private void blend(int i, int r, int g, int b, int a)
		{
			Color32 d = pixels_[i];
			int nr, ng, nb;
			if (renderOp_ == OP_ADD)
			{
				nr = Math.Min(255, r * srcRatio_ / 255 + d.r * dstRatio_ / 255);
				ng = Math.Min(255, g * srcRatio_ / 255 + d.g * dstRatio_ / 255);
				nb = Math.Min(255, b * srcRatio_ / 255 + d.b * dstRatio_ / 255);
			}
			else if (renderOp_ == OP_SUB)
			{
				nr = Math.Max(0, d.r * dstRatio_ / 255 - r * srcRatio_ / 255);
				ng = Math.Max(0, d.g * dstRatio_ / 255 - g * srcRatio_ / 255);
				nb = Math.Max(0, d.b * dstRatio_ / 255 - b * srcRatio_ / 255);
			}
			else
			{
				nr = r * srcRatio_ / 255;
				ng = g * srcRatio_ / 255;
				nb = b * srcRatio_ / 255;
			}
			if (a < 255)
			{
				nr = d.r + (nr - d.r) * a / 255;
				ng = d.g + (ng - d.g) * a / 255;
				nb = d.b + (nb - d.b) * a / 255;
			}
			pixels_[i] = new Color32((byte)nr, (byte)ng, (byte)nb, 255);
		}

		// Text can't be mixed per pixel: OP_REPL scales its colour by srcRatio, OP_ADD its alpha.
		private Color32 textColor(int color)
		{
			int a = (color >> 24) & 0xFF, r = (color >> 16) & 0xFF, g = (color >> 8) & 0xFF, b = color & 0xFF;
			if (renderOp_ == OP_ADD)
			{
				a = a * srcRatio_ / 255;
			}
			else if (renderOp_ == OP_REPL)
			{
				r = r * srcRatio_ / 255;
				g = g * srcRatio_ / 255;
				b = b * srcRatio_ / 255;
			}
			return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
		}

		// Places a text by its anchor and queues it for OnGUI if it reaches into the clip.
		// bottomLine: without ANCHOR_TOP or ANCHOR_MIDDLE, y is the text's bottom line.
		private void queueText(string str, float x, float y, int anchor, bool bottomLine, Color32 color, bool bold)
		{
			beginDraw();
			if (str.Length == 0)
			{
				return;
			}
			float w = font_.stringWidthF(str);
			float h = font_.getHeight();
			if ((anchor & ANCHOR_CENTER) != 0)
			{
				x -= w / 2;
			}
			else if ((anchor & ANCHOR_RIGHT) != 0)
			{
				x -= w;
			}
			if ((anchor & ANCHOR_MIDDLE) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & ANCHOR_BOTTOM) != 0)
			{
				y -= h;
			}
			else if (bottomLine && (anchor & ANCHOR_TOP) == 0)
			{
				y -= h - 1;
			}
			int x0 = pxX(x), y0 = pxY(y), x1 = pxX(x + w), y1 = pxY(y + h);
			if (x1 < clipX_ || x0 >= clipX_ + clipW_ || y1 <= clipY_ || y0 >= clipY_ + clipH_)
			{
				return;
			}
			int size = Math.Max(1, y1 - y0);
			TextItem t = new TextItem();
			t.text = str;
			t.rect = new UnityEngine.Rect(x0, y0, x1 - x0 + size, size + size / 2);
			t.color = color;
			t.size = size;
			t.bold = bold;
			texts_.Add(t);
		}
	}
}
