/*
 * A text layout format from a string "size,x,y[,anchor]" (e.g. "10,,+2"): the font size to draw
 * with (empty = keep the current one), offsets added to x and y, and optionally anchor letters as
 * in TextLayout's <po=> tag (l, c, r, t, m, b). MyFormBase.LF builds these to fit translated text.
 */
using System.Globalization;

namespace mySystem.ui
{
	public class TextFormat
	{
		private int font_ = -1;
		private float x_;
		private float y_;
		private int anchor_ = -1;

		private TextFormat()
		{
		}

		public static TextFormat create(string format)
		{
			TextFormat tf = new TextFormat();
			string[] f = format.Split(',');
			if (f.Length > 0 && f[0].Trim().Length > 0)
			{
				tf.font_ = int.Parse(f[0].Trim(), CultureInfo.InvariantCulture);
			}
			if (f.Length > 1 && f[1].Trim().Length > 0)
			{
				tf.x_ = float.Parse(f[1].Trim(), CultureInfo.InvariantCulture);
			}
			if (f.Length > 2 && f[2].Trim().Length > 0)
			{
				tf.y_ = float.Parse(f[2].Trim(), CultureInfo.InvariantCulture);
			}
			if (f.Length > 3 && f[3].Trim().Length > 0)
			{
				tf.anchor_ = parseAnchor(f[3]);
			}
			return tf;
		}

		/// <summary>Font size of the format, -1 when it keeps the current size.</summary>
		public int getFont()
		{
			return font_;
		}

		public float getX(float x)
		{
			return x + x_;
		}

		public float getY(float y)
		{
			return y + y_;
		}

		/// <summary>The format's anchor, or the given one when the format has none.</summary>
		public int getAnchor(int anchor)
		{
			return anchor_ != -1 ? anchor_ : anchor;
		}

		private static int parseAnchor(string s)
		{
			int h = Graphics.ANCHOR_LEFT;
			int v = Graphics.ANCHOR_TOP;
			if (s.IndexOf('c') != -1)
			{
				h = Graphics.ANCHOR_CENTER;
			}
			if (s.IndexOf('r') != -1)
			{
				h = Graphics.ANCHOR_RIGHT;
			}
			if (s.IndexOf('m') != -1)
			{
				v = Graphics.ANCHOR_MIDDLE;
			}
			if (s.IndexOf('b') != -1)
			{
				v = Graphics.ANCHOR_BOTTOM;
			}
			return h | v;
		}
	}
}
