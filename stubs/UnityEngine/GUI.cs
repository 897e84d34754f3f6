// Stand-in for UnityEngine.GUI, GUIStyle, GUIStyleState, FontStyle and ScreenCapture (immediate-mode
// GUI). GUI calls record what the frame shows (GUI rects: top-left origin, screen pixels); the last
// completed frame can be written as a PNG (textures scaled into their rects and alpha-blended over
// black, boxes as translucent dark fills; text is not rasterised) plus a .txt with one line per
// label or box text: "x,y,w,h<TAB>text".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		private enum Kind { Texture, Label, Box }

		private struct Item
		{
			public Kind kind;
			public Rect rect;
			public Texture texture;
			public Color color;
			public string text;
		}

		private static List<Item> current_ = new List<Item>();
		private static List<Item> last_ = new List<Item>();

		/// <summary>Tint applied to what GUI draws.</summary>
		public static Color color { get; set; } = Color.white;

		public static void DrawTexture(Rect position, Texture image)
		{
			check();
			if (image != null)
			{
				current_.Add(new Item { kind = Kind.Texture, rect = position, texture = image, color = color });
			}
		}

		public static void Label(Rect position, string text)
		{
			check();
			current_.Add(new Item { kind = Kind.Label, rect = position, text = text, color = color });
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			check();
			current_.Add(new Item { kind = Kind.Label, rect = position, text = text, color = color * style.normal.textColor });
		}

		public static void Box(Rect position, string text)
		{
			check();
			current_.Add(new Item { kind = Kind.Box, rect = position, text = text, color = color });
		}

		private static void check()
		{
			if (!EngineHost.inGUI_)
			{
				throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
			}
		}

		internal static void beginFrame()
		{
			current_ = new List<Item>();
		}

		internal static void endFrame()
		{
			last_ = current_;
		}

		internal static void clear()
		{
			current_ = new List<Item>();
			last_ = new List<Item>();
			color = Color.white;
		}

		internal static string frameText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Item item in last_)
			{
				if (item.kind != Kind.Texture && !string.IsNullOrEmpty(item.text))
				{
					Rect r = item.rect;
					sb.Append(num(r.x)).Append(',').Append(num(r.y)).Append(',').Append(num(r.width)).Append(',').Append(num(r.height))
						.Append('\t').Append(item.text.Replace("\r", "").Replace("\n", "\\n")).Append('\n');
				}
			}
			return sb.ToString();
		}

		private static string num(float v)
		{
			return v.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>The last completed frame as Screen-size RGBA pixels, top row first.</summary>
		internal static Color32[] frameImage()
		{
			int sw = Screen.width, sh = Screen.height;
			Color32[] screen = new Color32[sw * sh];
			Array.Fill(screen, new Color32(0, 0, 0, 255));
			foreach (Item item in last_)
			{
				if (item.kind == Kind.Label)
				{
					continue;
				}
				Texture2D tex = item.texture as Texture2D;
				Rect r = item.rect;
				int x0 = Math.Max(0, (int)Math.Floor(Math.Min(r.x, r.x + r.width)));
				int x1 = Math.Min(sw, (int)Math.Ceiling(Math.Max(r.x, r.x + r.width)));
				int y0 = Math.Max(0, (int)Math.Floor(Math.Min(r.y, r.y + r.height)));
				int y1 = Math.Min(sh, (int)Math.Ceiling(Math.Max(r.y, r.y + r.height)));
				for (int py = y0; py < y1; ++py)
				{
					for (int px = x0; px < x1; ++px)
					{
						Color src;
						if (tex == null)
						{
							src = new Color(0, 0, 0, 0.5f) * item.color;
						}
						else
						{
							// Nearest texel; the texture's row 0 is its bottom, the rect's top is v = 0.
							int u = (int)Math.Floor((px + 0.5f - r.x) / r.width * tex.width);
							int v = (int)Math.Floor((py + 0.5f - r.y) / r.height * tex.height);
							if (u < 0 || v < 0 || u >= tex.width || v >= tex.height)
							{
								continue;
							}
							src = (Color)tex.applied_[(tex.height - 1 - v) * tex.width + u] * item.color;
						}
						Color32 dst = screen[py * sw + px];
						float a = Mathf.Clamp01(src.a);
						screen[py * sw + px] = new Color(src.r * a + dst.r / 255f * (1 - a), src.g * a + dst.g / 255f * (1 - a),
							src.b * a + dst.b / 255f * (1 - a), 1f);
					}
				}
			}
			return screen;
		}
	}

	public static class ScreenCapture
	{
		/// <summary>Writes the last completed frame to filename (PNG) and its texts to the same name with .txt.</summary>
		public static void CaptureScreenshot(string filename)
		{
			string full = Path.GetFullPath(filename);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, Texture2D.encodePNG(GUI.frameImage(), Screen.width, Screen.height, false));
			File.WriteAllText(Path.ChangeExtension(full, ".txt"), GUI.frameText(), new UTF8Encoding(false));
		}
	}
}
