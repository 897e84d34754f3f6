/*
 * Estimates text width and height for GUI drawing without measuring glyphs. Each character counts
 * as half or full width, scaled by a pixel size that setSize takes from a size index or uses as
 * given. Toast uses stringWidth to size its box.
 */
using System;
using UnityEngine;

namespace mySystem.ui {
public class Font {
	public static readonly int SIZE_SMALL  = 0;
	public static readonly int SIZE_MEDIUM = 1;
	public static readonly int SIZE_LARGE  = 2;
	public static readonly int SIZE_TINY   = 3;

	public static readonly int STYLE_PLAIN     = 0;
	public static readonly int STYLE_BOLD      = 1;
	public static readonly int STYLE_ITALIC    = 2;

	public static readonly int FACE_SYSTEM  = 0;
	public static readonly int FACE_MONOSPACE = 1;
	public static readonly int FACE_PROPORTIONAL = 2;

	private int size_;
	private int style_;
	private int usedSize_;
	private float scale_;

	public Font() {
		init();
	}
	
	public Font(Font font) {
		setSize(font.size_);
	}
	
	 protected void init()
	{
		setSize(SIZE_SMALL);
	}

	/// <summary>
	/// Pixel sizes for SIZE_SMALL, SIZE_MEDIUM and SIZE_LARGE. setSize uses any other value
	/// directly as pixels, so 12 stays 12.
	/// </summary>
	private static readonly int[] HEIGHT = { 12, 24, 30 };

	public static Font getFont(int type) {
		return new Font();
	}

	public int stringWidth(string str)
	{
		return stringWidth(null, str);
	}

	public int stringWidth(TextFormat lf, String text) {
		if (text == null) return 0;
		return (int)(stringWidthF(lf, text) + 0.01f);
	}

	public float stringWidthF(string text)
	{
		return stringWidthF(null, text);
	}

	public float stringWidthF(TextFormat lf, string text) {
		int size = 0;
		for (int i = 0; i < text.Length; ++i) {
			char ch = text[i];
			// ASCII up to tilde, yen, overline and halfwidth katakana count as one unit; every
			// other character counts as two. The total times usedSize_ is halved with integer
			// division, so "abc" at size 12 gives 18 and "a" at size 13 gives 6.
			if ((ch <= '\u007e') || (ch == '\u00a5') || (ch == '\u203e')
			   || (('\uff61' <= ch) && (ch <= '\uff9f'))) {
				size += 1;
			} else {
				size += 2;
			}
		}
		return (size * usedSize_) / 2;
	}

	public int getDescent() {
		return usedSize_;
	}

	public int getHeight()
	{
		return usedSize_;
	}

	public static Font getDefaultFont() {
		// The initializer runs after the constructor, so size_ becomes 12 while usedSize_ keeps
		// the 12 that SIZE_SMALL mapped to.
		return new Font() {size_ = 12};
	}
	
	public void draw(Graphics g, string text, float x, float y) {
		Font currentFont = g.getFont();
		
		// Uses this font only for this one drawString call and then puts back the caller's font.
		g.setFont(this);
		g.drawString(text, x, y);		
		g.setFont(currentFont);
	}

	public int getSize()
	{
		return size_;
	}

	public void setSize(int size)
	{
		size_ = size;
		usedSize_ = size;
		if (size_ < HEIGHT.Length) usedSize_ = HEIGHT[size];
	}

	public int getStyle() {
		return style_;
	}

	public void setStyle(int style) {
	}

	public void dispose()
	{
	}

	public void copy(Font font) {
		this.size_ = font.size_;
		this.usedSize_ = font.usedSize_;
		this.scale_ = font.scale_;
	}

	public void adjustFontSize(float scaleRatio) {
		scale_ = scaleRatio / 100;
		float size = usedSize_ * scale_;
	}
}
}//namespace mySystem.ui
