/*
 * Lays out tagged text into positioned runs and reveals it a few characters per frame. setText
 * stores the string and calls _makeTextBlocks, which translates it, turns br into newlines,
 * applies the tags listed in TAG, wraps lines against width_ and anchors each line and the whole
 * box. The result is a set of TextBlock runs, each with one font, colour and blink interval. frame
 * advances pos_, counted in thousandths of a character, by speed_, and draw renders that many
 * characters through the runs, clipped to the box. Anchor, colour, line space and font changes
 * reach the runs only when _makeTextBlocks runs again. The static draw overloads reuse fully shown
 * layouts from a small round-robin cache.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using mySystem;
using mySystem.common;
using mySystem.util;
using appli.surface;
using bririlin.unity.ui;

namespace mySystem.ui
{
	/// <summary>
	/// テキストの表示を実装します。
	/// </summary>
	public class TextLayout
	{
		/// <summary>
		/// One run of characters on a single line sharing a font, colour and blink interval; x_ and
		/// y_ are offsets from the draw origin, and width_ is the measured width of text_.
		/// </summary>
		private class TextBlock
		{
			public Font font_;											// フォント
			public int color_;											// 色
			public string text_;										// 文字列
			public float x_, y_;										// X,Y座標
			public int blink_;											// 点滅間隔
			public int blinkCnt_;										// 点滅カウンタ
			public float width_;										// 幅

			public TextBlock( Font font, int color, float x, float y, int blink)
			{
				// Keeps its own Font instance built from the argument, because _makeTextBlocks
				// keeps changing the font it passes in as later tags are parsed.
				font_    = new Font(font);
				color_   = color;
				x_       = x;
				y_       = y;
				blink_   = blink;
				text_    = string.Empty;
			}

			/// <summary>
			/// Draws up to len characters and returns min(len, text length) so the caller can
			/// deduct it from the characters still to reveal; for len 5 and text "abc" it returns
			/// 3. A run hidden by blinking or lying outside the box still reports its characters,
			/// which keeps the reveal count consistent.
			/// </summary>
			public int draw( Graphics g, float x, float y, float boxY, float boxH, int len)
			{
				int getLen = len;
				if (getLen > text_.Length) {
					getLen = text_.Length;
				}

				// The run is hidden for the second half of each blink cycle. frame cycles
				// blinkCnt_ through 0 to 2*blink_-1, so with blink_ 10 the run shows at counts 0
				// to 9 and hides at 10 to 19. A len of 0 draws nothing.
				if (blink_ > 0 && blinkCnt_ >= blink_ || len == 0) {
					return getLen;
				}

				// 表示領域を超えていたら描画しない
				if (boxH != -1) {
					if (y + y_ + font_.getHeight() < boxY || boxY + boxH < y + y_) {
						return getLen;
					}
				}

				g.setColor(color_);
				if (len >= text_.Length) {
					font_.draw(g, text_, x + x_, y + y_);
				} else {
					// For a partly revealed run, only its first len characters are drawn.
					font_.draw(g, text_.Substring(0, len), x + x_, y + y_);
				}

				return getLen;
			}

			public void dispose()
			{
				font_.dispose();
				font_ = null;
				text_ = null;
			}
		}

		// フォント情報
		private Font font_;
		// 描画色
		private int color_;

		// 描画文字列
		private string text_;
		// 描画文字列のハッシュ値
		private int textHashCode_;
		// 描画文字数
		private int length_;
		// 表示領域の幅
		private float width_;
		// 表示領域の高さ
		private float height_;

		// 現在位置
		private int pos_;
		// 表示速度
		private int speed_;
		// 行間
		private int lineSpace_;

		// アンカー
		private int anchor_;

		// 表示領域の幅など
		private float textWidth_;
		// 改行が句読点と被らないように自動制御する
		private bool format_;

		// 自動最適化
		private bool autoScale_;
		// 端末倍率
		private float scaleRatio_;
		// 文字サイズチェック
		private int textCheckSize_;

		// タグ
		private static readonly string[] TAG = new string[] {
			"<co=>", "</co>", "<si=>", "</si>", "<st=>", "</st>", "<bl=>", "</bl>", "<po=>"
		};

		/// <summary>
		/// Stays empty until setText runs, so before that getHeight returns 0 and draw shows
		/// nothing.
		/// </summary>
		private TextBlock[] textBlocks_ = new TextBlock[0];

		private static readonly int DEFAULT_CACHE_SIZE = 8;
		/// <summary>
		/// Shared by every instance; the static draw overloads keep up to this many finished
		/// layouts here.
		/// </summary>
		private static TextLayout[] cache_ = new TextLayout[DEFAULT_CACHE_SIZE];
		/// <summary>
		/// Slot that the next addCache overwrites; it advances round-robin whether or not a layout
		/// was recently used.
		/// </summary>
		private static int cachePointer_ = 0;
		/// <summary>
		/// Disposes every cached layout before replacing the array, so the cache restarts empty
		/// with the pointer at slot 0.
		/// </summary>
		public static void setCacheSize(int size) {
			for (int i=0; i<cache_.Length; i++) {
				if (cache_[i] != null) {
					cache_[i].dispose();
				}
				cache_[i] = null;
			}
			cache_ = new TextLayout[size];
			cachePointer_ = 0;
		}

		// コンストラクタ
		public TextLayout() : this(!Language.japanese()) {
		}

		/// <summary>
		/// With autoScale set, setText shrinks the font until the text fits height_; the
		/// parameterless constructor enables this only when the language is not Japanese.
		/// </summary>
		public TextLayout(bool autoScale)
		{
			init();
			autoScale_ = autoScale;
		}

		// 初期化
		public void init()
		{
			font_     = new Font();
			color_    = Graphics.getColorOfRGB(0,0,0);

			text_     = string.Empty;
			// Keeps textHashCode_ in step with text_, since searchCache compares the hash first.
			textHashCode_ = text_.GetHashCode();

			pos_      = 0;
			// A width or height of -1 means unbounded: no wrapping, no clipping, and anchors taken
			// relative to the origin.
			width_    = -1;
			height_   = -1;
			// speed_ is in thousandths of a character per frame, so 1000 reveals one character
			// each frame.
			speed_    = 1000;
			lineSpace_ = 0;
		
			textWidth_ = 0;

			anchor_   = Graphics.ANCHOR_LEFT | Graphics.ANCHOR_TOP;

			format_ = false;

			// draw rebuilds the runs whenever the Graphics scale differs from this value.
			setGraphicsScale(IApplication.getCurrentApp().getScaleRatio());
		}

		/// <summary>
		/// テキストを設定します。
		/// </summary>
		/// <param name="text">received text</param>
		public void setText( string text)
		{
			// null is treated as an empty string.
			if (text == null) {
				text = string.Empty;
			}
			text_ = text;
			textHashCode_ = text_.GetHashCode();
			// New text always restarts the reveal from the first character.
			pos_ = 0;

			_makeTextBlocks();

			// Holds the requested font so it can be restored after the shrink loop. The runs built
			// in the loop keep the reduced size, which getRenderingFontSize reports.
			Font tmpFont = new Font(font_);
			if (autoScale_ && height_ > 0) {
				// 高さオーバーしていたら、文字サイズを縮小する
				while (height_ + 1 < getHeight()) {
					int size = font_.getHeight() - 1;
					font_.setSize(size);
					_makeTextBlocks();
					// Gives up at size 3 even if the text still overflows.
					if (size == 3) {
						break;
					}
				}
				// If the text still overflows, height_ is raised to the text height so the clip in
				// draw does not cut it off.
				if (height_ < getHeight()) {
					height_ = getHeight();
				}
			}

			// length_ counts only characters placed in runs, so tags, line breaks and zero-width
			// characters never delay the reveal.
			length_ = 0;
			for (int i=0; i<textBlocks_.Length; i++) {
				length_ += textBlocks_[i].text_.Length;
			}

			// フォントのサイズを戻す
			font_ = tmpFont;
		}

		/// <summary>
		/// テキストを取得します。
		/// </summary>
		/// <returns>テキスト</returns>
		public string getText()
		{
			return text_;
		}

		/// <summary>
		/// Rebuilds textBlocks_ from text_ using the current font, colour, anchor, size, line space
		/// and scale, and recomputes textWidth_ as the widest line. Runs collect in tb and are
		/// positioned once their line ends.
		/// </summary>
		private void _makeTextBlocks()
		{
			// 文字列が無ければ即終了
			if (text_.Length == 0) {
				textBlocks_ = new TextBlock[0];
				return;
			}

			// Blink interval given to new runs; the bl tag sets it and its closing tag clears it.
			int blinkCnt = 0;
			// 色
			int color = color_;
			// テキストの横方向のアンカー
			int lineAnchor_ = anchor_ & (Graphics.ANCHOR_LEFT|Graphics.ANCHOR_CENTER|Graphics.ANCHOR_RIGHT);
			// テキストの縦方向のアンカー
			int boxAnchor_ = anchor_ & (Graphics.ANCHOR_TOP|Graphics.ANCHOR_MIDDLE|Graphics.ANCHOR_BOTTOM);
			// フォント
			Font font = new Font(font_);
			// Working font scaled by scaleRatio_. Tags change this font, while font_ keeps the
			// base values that the closing tags return to.
			font.adjustFontSize( scaleRatio_);

			// Height of the tallest font on the current line, used as the line height.
			int stringHeight = font.getHeight();
			// X where the next run of the current line starts; aligning the finished line sets it.
			float boxX = 0;
			// Top of the current line. After the loop it holds the total text height until the box
			// anchor turns it into an offset.
			float boxY = 0;
			// Width of the current line so far.
			float xpos = 0;
			// Index in tb of the first run of the current line.
			int nSave = 0;

			textWidth_ = 0;

			// テキスト整形
			string replaceString = Language.translateText(text_);
			replaceString = StringUtil.replace(replaceString, "<br>", "\n");

			// TextBlockの先頭フラグ
			bool isHead = true;
			// 単語の先頭フラグ
			bool isOneWordHead = true;

			// Run currently receiving characters.
			TextBlock tmpTb = null;
			// TextBlockリスト
			List<object> tb = new List<object>();

			// 文字分解
			for (int i=0; i<replaceString.Length; i++) {
				char c = replaceString[i];
				int tail = 0;
				// TAG文字判定
				if (c == '<') {
					// A '<' with no later '>' is laid out as ordinary text.
					if ((tail = replaceString.IndexOf('>', i)) != -1) {
						// 特殊文字検索
						if (tail-i > 32) {
							// 32は仮決め定数
							tail = i;
						}
						int tag = -1;
						// When the span was longer than 32 characters, tail equals i, so tagStr is
						// a lone '<' that matches no tag and is drawn.
						string tagStr = replaceString.Substring(i, tail+1-i);
						for (int j=0; j<TAG.Length; j++) {
							// Closing tags need an exact match. Tags that carry a value match on
							// their prefix up to '=', so a co tag with value ff0000 matches entry
							// 0.
							if (TAG[j].CompareTo(tagStr) == 0 ||
								(TAG[j].IndexOf('=')!=-1 && tagStr.IndexOf('=')!=-1 && 
								tagStr.StartsWith(TAG[j].Substring(0,TAG[j].IndexOf('=')+1)))) {
								tag = j;
								break;
							}
						}
						// TAGパース
						if (tag != -1) {
							// i moves to the '>', and the loop's increment steps past it.
							i   = tail;
							int     n   = 0;
							int     num = 0;
							string  data = string.Empty;
							if (tagStr.IndexOf('=') != -1) {
								// data is the text between '=' and the closing '>', for example
								// "24" for a si tag of 24.
								data = tagStr.Substring( tagStr.IndexOf('=')+1, tagStr.Length-1-(tagStr.IndexOf('=')+1));
								try {
									// Both parses are tried on every value, and a failed parse
									// leaves 0: "24" gives n 24 and num 0x24, while "ff0000" gives
									// n 0 and num 0xFF0000.
									n = int.Parse(data);
								} catch (Exception) {
								}
								try {
									num = int.Parse( data, NumberStyles.HexNumber);
								} catch (Exception) {
								}
								// Comma form for colours: with "255,128,0" both parses fail, so
								// the parts are packed as 255<<16 | 128<<8 | 0.
								if (tag == 0 && num == 0 && data.IndexOf(',') != -1) {
									string[] commaStr_ = StringUtil.split(data, ",");
									if (0 < commaStr_.Length) {
										num |= int.Parse( commaStr_[0]) << 16;
									}
									if (1 < commaStr_.Length) {
										num |= int.Parse( commaStr_[1]) << 8;
									}
									if (2 < commaStr_.Length) {
										num |= int.Parse( commaStr_[2]);
									}
								}
							}
							switch (tag) {
							case 0: // <co=n> 色の指定
								color = Graphics.getColorOfRGB(num >> 16 & 0xff, num >> 8 & 0xff, num & 0xff);
								break;

							case 1: // </co> 色を指定色に戻す
								color = color_;
								break;

							case 2: // <si=n> 文字サイズの指定
								font.setSize(n);
								// The line height grows to fit the tallest size used on the line.
								if (stringHeight < font.getHeight()) {
									stringHeight = font.getHeight();
								}
								break;

							case 3: // </si> 文字サイズを指定サイズに戻す
								// Returns to the base size held by font_.
								font.setSize(font_.getSize());
								if (stringHeight < font.getHeight()) {
									stringHeight = font.getHeight();
								}
								break;

							case 4: // <st=n> 文字スタイルの指定
								font.setStyle(n);
								break;

							case 5: // </st> 文字スタイルを指定スタイルに戻す
								font.setStyle(font_.getStyle());
								break;

							case 6: // <bl=n> 点滅文字に切り替える
								// n is the number of frames that each shown and hidden phase
								// lasts.
								blinkCnt = n;
								break;

							case 7: // </bl> 点滅文字を戻す
								blinkCnt = 0;
								break;

							case 8: // <po=>位置指定
								// Letters are checked in the order l, c, r and then t, m, b, so
								// the last letter of each group wins: "cb" gives horizontal centre
								// and bottom. The line position also restarts at the box origin.
								if (data.IndexOf('l') != -1) {
									lineAnchor_ = Graphics.ANCHOR_LEFT;
								}
								if (data.IndexOf('c') != -1) {
									lineAnchor_ = Graphics.ANCHOR_CENTER;
								}
								if (data.IndexOf('r') != -1) {
									lineAnchor_ = Graphics.ANCHOR_RIGHT;
								}
								if (data.IndexOf('t') != -1) {
									boxAnchor_ = Graphics.ANCHOR_TOP;
								}
								if (data.IndexOf('m') != -1) {
									boxAnchor_ = Graphics.ANCHOR_MIDDLE;
								}
								if (data.IndexOf('b') != -1) {
									boxAnchor_ = Graphics.ANCHOR_BOTTOM;
								}
								boxX = 0;
								boxY = 0;
								break;
							}
							// 改行でテキスト出力
							isHead = true;
							// The next visible character starts a new run, so the changed font,
							// colour or blink applies from there.
							continue;
						}
					}
				}

				float charWidth = 0;
				// A character's width is how much the whole run grows when it is appended, so
				// spacing between neighbours is counted. Line breaks add no width and never start
				// a run.
				if (c != '\n' && c != '\r') {
					if (tmpTb != null) {
						charWidth = font.stringWidthF(tmpTb.text_ + c) - tmpTb.width_;
					} else {
						charWidth = font.stringWidthF(c.ToString());
					}
				}

				// 改行判定
				bool returnFlag = (c == '\n');
				// Wraps when this character would pass the right edge: width_ 100, xpos 95 and
				// charWidth 8 break the line before it.
				if (!returnFlag && width_ != -1 && xpos+charWidth > width_-boxX) {
					// フォーマット設定時は次の文字が句読点だったら禁則する
					if (format_ && (c == 12290 || c == 12289)) {
						returnFlag = false;
					} else {
						returnFlag = true;
					}
				}

				// 改行単語判定
				// 日本語以外でフラグ初期化ではない、単語の先頭だったら改行判定
				if (!Language.japanese() && isOneWordHead && c != ' ') {
					int wordTail = replaceString.Length;
					for (int j=i; j<replaceString.Length; j++) {
						if (replaceString[j] == ' ' || replaceString[j] == '\n' ||
							replaceString.Substring(j).StartsWith("<br>")) {
							wordTail = j;
							break;
						}
					}
					if (wordTail - i > 0) {
						// 改行判定
						float wordWidth = 0;
						for (int j=i; j<wordTail; j++) {
							char oneWordChar = replaceString[j];
							if (oneWordChar == '<') {
								if (replaceString.Substring(j).StartsWith("<co=") ||
									replaceString.Substring(j).StartsWith("<si=") ||
									replaceString.Substring(j).StartsWith("<st=") ||
									replaceString.Substring(j).StartsWith("<po=") ||
									replaceString.Substring(j).StartsWith("<bl=") ||
									replaceString.Substring(j).StartsWith("</") ||
									replaceString.Substring(j).StartsWith("<br>")) {
									// 文字列が見付からなかった時はタグをそのまま表示
									int nextJ = replaceString.IndexOf('>', j+1);
									// A tag prefix with no closing '>' is measured as ordinary
									// characters.
									if (nextJ != -1) {
										j = nextJ;
										continue;
									}
								}
							}
							wordWidth += font.stringWidthF(oneWordChar.ToString());
						}

						if (width_ != -1 && xpos + wordWidth > width_-boxX) {
							returnFlag = true;
						}
					}
					// Only the first character of a word triggers this check.
					isOneWordHead = false;
				}

				// 日本語以外で空白だったら、単語の先頭フラグを立てる
				if (!Language.japanese() && c == ' ') {
					isOneWordHead = true;

					// 空白文字の改行だったら、空白文字をリセットする
					if (returnFlag) {
						// A space that caused the break gets no width, so it is dropped instead of
						// starting the next line.
						charWidth = 0;
					}
				}

				if (returnFlag) {
					if (lineAnchor_ == Graphics.ANCHOR_CENTER) {
						if (width_ == -1) {
							boxX -= xpos / 2;
						} else {
							boxX = boxX + (width_-boxX) / 2 - xpos/2;
						}
					}
					if (lineAnchor_ == Graphics.ANCHOR_RIGHT) {
						if (width_ == -1) {
							boxX -= xpos;
						} else {
							boxX = width_ - xpos;
						}
					}
					for (int j=nSave; j<tb.Count; j++) {
						TextBlock tex = (TextBlock)tb[j];
						tex.x_ = boxX;
						// Each run is centred vertically within the line height using integer
						// halving, so smaller tagged sizes sit mid-line.
						tex.y_ = boxY + (stringHeight-tex.font_.getHeight())/2;
						boxX += tex.width_;
					}
					xpos = 0;
					nSave = tb.Count;
					boxX = 0;
					// lineSpace_ is added only between lines, never after the last one.
					boxY += stringHeight + lineSpace_;
					// The next line starts at the current working font's height.
					stringHeight = font.getHeight();
					isHead = true;
				}
				// A new run starts at the first visible character after a tag or a line break.
				if (charWidth > 0 && isHead) {
					tmpTb = new TextBlock( font, color, 0, 0, blinkCnt);
					tb.Add(tmpTb);
					isHead = false;
				}
				if (charWidth > 0) {
					// Measured again because a run created just above makes the earlier
					// measurement, taken against the previous run, stale.
					charWidth = font.stringWidthF(tmpTb.text_ + c) - tmpTb.width_;
					tmpTb.text_ += c;
					tmpTb.width_ += charWidth;
					xpos += charWidth;
					if (textWidth_ < xpos) {
						textWidth_ = xpos;
					}
				}
			}
			// Positions the final line the same way; no line break follows it.
			if (nSave < tb.Count) {
				if (lineAnchor_ == Graphics.ANCHOR_CENTER) {
					if (width_ == -1) {
						boxX -= xpos / 2;
					} else {
						boxX = boxX + (width_-boxX) / 2 - xpos/2;
					}
				}
				if (lineAnchor_ == Graphics.ANCHOR_RIGHT) {
					if (width_ == -1) {
						boxX -= xpos;
					} else {
						boxX = width_ - xpos;
					}
				}
				for (int j=nSave; j<tb.Count; j++) {
					TextBlock tex = (TextBlock)tb[j];
					tex.x_ = boxX;
					tex.y_ = boxY + (stringHeight-tex.font_.getHeight())/2;
					boxX += tex.width_;
				}
				boxY += stringHeight;
			}
			// boxY holds the total text height here and becomes the vertical offset: height_ 100
			// and text 60 give 20 for middle and 40 for bottom. With no height, the text is
			// centred or bottom-aligned on the origin.
			if (boxAnchor_ == Graphics.ANCHOR_MIDDLE) {
				if (height_ == -1) {
					boxY = -boxY/2;
				} else {
					boxY = (height_-boxY)/2;
				}
			} else if (boxAnchor_ == Graphics.ANCHOR_BOTTOM) {
				if (height_ == -1) {
					boxY = -boxY;
				} else {
					boxY = height_-boxY;
				}
			} else { // Graphics.ANCHOR_TOP
				boxY = 0;
			}
			// In a bounded box, text taller than the box starts at the top rather than above it.
			if (height_ != -1 && boxY < 0) {
				boxY = 0;
			}
			textBlocks_ = new TextBlock[tb.Count];
			for (int i=0; i<textBlocks_.Length; i++) {
				textBlocks_[i] = (TextBlock)tb[i];
				textBlocks_[i].y_ += boxY;
			}
		}

		/// <summary>
		/// 文字列の高さを取得します。
		/// </summary>
		/// <returns>文字列の高さ</returns>
		public int getHeight()
		{
			// Bottom edge of the lowest non-empty run.
			float height = 0;
			for (int i=0; i<textBlocks_.Length; i++) {
				TextBlock tb = textBlocks_[i];
				if (tb.text_.Length != 0 && tb.y_ + tb.font_.getHeight() > height) {
					height = tb.y_ + tb.font_.getHeight();
				}
			}
			// Adds 0.9 before truncating, so 40.2 becomes 41 while 40.05 stays 40.
			return (int)(height+0.9f);
		}

		/// <summary>
		/// 次フレームの文字列の高さを取得します。
		/// </summary>
		/// <returns>次フレームの文字列の高さ</returns>
		public int getNextHeight()
		{
			// Height after the next frame's advance, capped at the full text; a run that is only
			// partly revealed counts in full.
			int getPos = pos_ + speed_;
			if (getPos > length_ * 1000) {
				getPos = length_ * 1000;
			}

			int height = 0;
			int len = getPos / 1000;
			for (int i=0; i<textBlocks_.Length; i++) {
				if (len <= 0) {
					break;
				}
				TextBlock tb = textBlocks_[i];
				len -= tb.text_.Length;
				if (tb.text_.Length != 0 && tb.y_ + tb.font_.getHeight() > height) {
					height = (int)(tb.y_ + tb.font_.getHeight());
				}
			}
			return height;
		}

		/// <summary>
		/// テキストを描画します
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="dx">x座標</param>
		/// <param name="dy">y座標</param>
		public void draw(Graphics g, float dx, float dy)
		{
			draw(g, dx, dy, 0);
		}

		/// <summary>
		/// scrollV moves the text up while the clip stays at dy.
		/// </summary>
		public void draw( Graphics g, float dx, float dy, int scrollV)
		{
			// 端末倍率が変わっていたら、TextBlockを再構成する
			if (g.getScale() != scaleRatio_) {
				// The runs depend on scaleRatio_, so a change of Graphics scale rebuilds them.
				setGraphicsScale(g.getScale());
				_makeTextBlocks();
			}

			int touonThou = 0;
			if (!Language.japanese() && 0 < height_) {
				// 現状の日本語以外だと、頭文字が少しでも
				// ディスプレイ領域外だと描画してくれないので、少し領域オーバーしている
				touonThou = 2;
			}

			// テキストのサイズ測定
			if (textCheckSize_ != 0 && autoScale_ && width_ != -1 && height_ != -1) {
				int checkSize = textCheckSize_;
				if (checkSize == -1) {
					checkSize = font_.getHeight();
				}
				int renderingFontSize = getRenderingFontSize();
				if (renderingFontSize != -1 && renderingFontSize != font_.getHeight() && renderingFontSize < checkSize) {
					g.setColor(255, 0, 0);
					g.drawRect2(dx - 2, dy - 2, width_ + 4, height_ + 4);
					g.drawRect2(dx - 3, dy - 3, width_ + 6, height_ + 6);
				}
			}

			// 表示領域設定
			if (width_ != -1) {
				// Clipping applies only when a width is set.
				g.clipRect(dx, dy, width_, height_ + touonThou);
			}

			// Whole characters revealed so far; each run subtracts the characters it covered.
			int len = pos_ / 1000;
			for (int i=0; i<textBlocks_.Length; i++) {
				if (len <= 0) {
					break;
				}
				len -= textBlocks_[i].draw(g, dx, dy - scrollV, dy, height_, len);
			}

			// 表示領域解除
			if (width_ != -1) {
				g.popClip();
			}
		}

		/// <summary>
		/// テキスト表示を進めます。
		/// </summary>
		public void frame()
		{
			// With speed_ 1000 and length_ 12, pos_ moves to 1000, 2000 and so on up to the cap of
			// 12000.
			pos_ += speed_;
			if (pos_ > length_ * 1000) {
				pos_ = length_ * 1000;
			}

			// 点滅処理
			for (int i=0; i<textBlocks_.Length; i++) {
				if (textBlocks_[i].blink_ > 0) {
					// The counter wraps at twice the interval, giving equal shown and hidden
					// phases.
					textBlocks_[i].blinkCnt_ = (textBlocks_[i].blinkCnt_+1) % (textBlocks_[i].blink_*2);
				}
			}
		}

		/// <summary>
		/// テキストを最初から表示させます。
		/// </summary>
		public void reset()
		{
			pos_     = 0;
		}

		/// <summary>
		/// 文字列の表示速度を指定します。
		/// </summary>
		/// <param name="speed">速度</param>
		public void setSpeed( int speed)
		{
			speed_ = speed;
			if (!Language.japanese()) {
				// Outside Japanese the speed is multiplied by 3 before halving in integer
				// arithmetic: 1000 becomes 1500 and 3 becomes 4.
				speed_ = speed_ * 3/2;
			}
		}

		/// <summary>
		/// 文字列の表示速度を取得します。
		/// </summary>
		/// <returns>速度</returns>
		public int getSpeed()
		{
			return speed_;
		}

		/// <summary>
		/// 文字列の描画色を設定します。
		/// </summary>
		/// <param name="color">色RGB値</param>
		public void setColor( int color)
		{
			color_    = color;
		}

		/// <summary>
		/// 文字列の描画色を取得します。
		/// </summary>
		public int getColor()
		{
			return color_;
		}

		/// <summary>
		/// 文字列のフォントサイズを設定します。
		/// </summary>
		/// <param name="size">サイズ</param>
		public void setFontSize(int size)
		{
			font_.setSize(size);
		}

		/// <summary>
		/// 描画に使用するフォントを設定します。
		/// </summary>
		public void setFont( Font font)
		{
			// Stores a Font built from the argument rather than the argument itself.
			font_ = new Font(font);
		}

		/// <summary>
		/// 描画に使用するフォントを取得します。
		/// </summary>
		public Font getFont()
		{
			// Returns the current instance. setText replaces font_ with another instance, so a
			// reference taken earlier no longer affects layout.
			return font_;
		}

		/// <summary>
		/// 文字列の配置を設定します。
		/// </summary>
		/// <param name="anchor">配置</param>
		public void setAnchor( int anchor)
		{
			anchor_    = anchor;
		}

		/// <summary>
		/// 文字列の配置を取得します。
		/// </summary>
		public int getAnchor()
		{
			return anchor_;
		}

		/// <summary>
		/// 画面の更新抑止を解除し、文字列をすべて表示させます。
		/// </summary>
		public void flush()
		{
			// Reveals all characters at once, so isEnd becomes true.
			pos_ = length_ * 1000;
		}

		/// <summary>
		/// 文章表示が完了したかどうか取得します。
		/// </summary>
		public bool isEnd()
		{
			// Done when pos_ has reached length_*1000 or is -1; empty text counts as done
			// immediately.
			return pos_ == -1 || !(pos_ < length_ * 1000);
		}

		/// <summary>
		/// サイズを指定します。
		/// </summary>
		/// <param name="w">描画領域の幅</param>
		/// <param name="h">描画領域の高さ</param>
		public void setSize(float w, float h) {
			// The clip in draw uses the new size at once, but wrapping and anchoring change only
			// after the next layout.
			width_ = w;
			height_ = h;
		}

		/// <summary>
		/// 行間を指定のピクセル数に設定します。
		/// </summary>
		public void setLineSpace(int lineSpace) {
			lineSpace_ = lineSpace;
		}

		/// <summary>
		/// テキストの句読点の描画を調整します。
		/// </summary>
		/// <param name="enable">trueで調整する</param>
		public void setTextFormat(bool enable) {
			format_ = enable;
		}

		/// <summary>
		/// リソースを破棄します。
		/// </summary>
		public void dispose()
		{
			// Releases the runs and the font; font_ is null afterwards.
			for (int i=textBlocks_.Length-1; i>=0; i--) {
				textBlocks_[i].dispose();
				textBlocks_[i] = null;
			}
			font_.dispose();
			font_ = null;
			text_ = string.Empty;
		}

		//----------------------------------------------------------------------
		// スタティック

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="color">色</param>
		public static void	draw( Graphics g, string text, int x, int y, int color)
		{
			draw(null, g, text, x, y, -1, -1, color, 0, Graphics.ANCHOR_LEFT|Graphics.ANCHOR_TOP);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="lf">広告レイアウトフォーマット</param>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="color">色</param>
		public static void	draw( TextFormat lf, Graphics g, string text, int x, int y, int color)
		{
			draw(lf, g, text, x, y, -1, -1, color, 0, Graphics.ANCHOR_LEFT|Graphics.ANCHOR_TOP);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="color">色</param>
		/// <param name="anchor">配置</param>
		public static void	draw( Graphics g, string text, int x, int y, int color, int anchor)
		{
			draw(null, g, text, x, y, -1, -1, color, 0, anchor);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="lf">広告レイアウトフォーマット</param>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="color">色</param>
		/// <param name="anchor">配置</param>
		public static void	draw( TextFormat lf, Graphics g, string text, float x, float y, int color, int anchor)
		{
			draw(lf, g, text, x, y, -1, -1, color, 0, anchor);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="w">フレーム幅</param>
		/// <param name="h">フレーム高さ</param>
		/// <param name="color">色</param>
		/// <param name="lineSpace">行間</param>
		public static void	draw( Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace)
		{
			draw(null, g, text, x, y, w, h, color, lineSpace, Graphics.ANCHOR_LEFT|Graphics.ANCHOR_TOP);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="lf">広告レイアウトフォーマット</param>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="w">フレーム幅</param>
		/// <param name="h">フレーム高さ</param>
		/// <param name="color">色</param>
		/// <param name="lineSpace">行間</param>
		public static void	draw( TextFormat lf, Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace)
		{
			draw(lf, g, text, x, y, w, h, color, lineSpace, Graphics.ANCHOR_LEFT|Graphics.ANCHOR_TOP);
		}

		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="w">フレーム幅</param>
		/// <param name="h">フレーム高さ</param>
		/// <param name="color">色</param>
		/// <param name="lineSpace">行間</param>
		/// <param name="anchor">配置</param>
		public static void	draw( Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			draw(null, g, text, x, y, w, h, color, lineSpace, anchor);
		}


		/// <summary>
		/// テキストを描画します。
		/// </summary>
		/// <param name="lf">広告レイアウトフォーマット</param>
		/// <param name="g">Graphics</param>
		/// <param name="text">テキスト</param>
		/// <param name="x">描画X座標</param>
		/// <param name="y">描画Y座標</param>
		/// <param name="w">フレーム幅</param>
		/// <param name="h">フレーム高さ</param>
		/// <param name="color">色</param>
		/// <param name="lineSpace">行間</param>
		/// <param name="anchor">配置</param>
		public static void	draw( TextFormat lf, Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			// Uses the Graphics font's size, and the Graphics scale for both the cache lookup and
			// the layout.
			Font   f = g.getFont();
			float  s = g.getScale();
			// 描画サイズの変更
			int fontSize = -1;
			// The layout format applies only outside Japanese. It may change the Graphics font
			// size for this call and remaps position and anchor; adding 0.01 keeps a value like
			// 9.999 from truncating to 9.
			if (!Language.japanese() && lf != null) {
				if (lf.getFont() != -1 && lf.getFont() != f.getSize()) {
					fontSize = f.getSize();
					f.setSize(lf.getFont());
				}
				x = (int)(lf.getX(x)+0.01f);
				y = (int)(lf.getY(y)+0.01f);
				anchor = lf.getAnchor(anchor);
			}

			// The cache key is the text plus every layout parameter, including font size and
			// scale.
			TextLayout lay = searchCache(text, w, h, color, lineSpace, anchor, f.getSize(), s);
			if (lay != null) {
				lay.draw(g, x, y);
			} else {
				// New layouts shrink to fit, are shown fully at once and are cached. setText comes
				// after every setter because the layout is built there.
				lay = new TextLayout(true);
				lay.setGraphicsScale(s);
				lay.setSize(w, h);
				lay.setFontSize(f.getSize());
				lay.setColor(color);
				lay.setLineSpace(lineSpace);
				lay.setAnchor(anchor);
				lay.setText(text);
				lay.flush();
				addCache(lay);
				lay.draw(g, x, y);
			}

			// Restores the Graphics font size changed above.
			if (fontSize != -1) {
				f.setSize(fontSize);
			}
		}

		/// <summary>
		/// キャッシュを検索します。
		/// </summary>
		/// <returns>見付かればインスタンスを返し、見付からなかったらnullを返す</returns>
		private static TextLayout searchCache(string text, float w, float h, int color, int lineSpace, int anchor, int font, float scaleRatio) {
			int textHashCode = text.GetHashCode();
			for (int i=0; i<cache_.Length; i++) {
				TextLayout tmp = cache_[i];
				if (tmp == null) {
					continue;
				}

				// Hash and length reject cheaply before Equals. After setText, font_ holds the
				// requested size again, so it matches f.getSize.
				if (tmp.textHashCode_ == textHashCode
					&& tmp.text_.Length == text.Length
					&& tmp.text_.Equals(text)
					&& tmp.width_ == w
					&& tmp.height_ == h
					&& tmp.color_ == color
					&& tmp.lineSpace_ == lineSpace
					&& tmp.anchor_ == anchor
					&& tmp.font_.getSize() == font
					&& tmp.scaleRatio_ == scaleRatio
				) {
					return tmp;
				}
			}
			return null;
		}

		/// <summary>
		/// キャッシュ管理に追加します。
		/// </summary>
		private static void addCache(TextLayout lay) {
			// 新しいリソースで上書きし、次のポインタを指定する
			if (cache_[cachePointer_] != null) {
				// The evicted layout is disposed.
				cache_[cachePointer_].dispose();
			}
			cache_[cachePointer_] = lay;
			// With 8 slots, pointer 7 wraps to 0.
			cachePointer_ = (cachePointer_+1)%cache_.Length;
		}

		/// <summary>
		/// テキストの表示領域の幅を取得する。
		/// </summary>
		public int getTextWidth() {
			// Rounds the widest line width the same way getHeight rounds.
			return (int)(textWidth_+0.9f);
		}

		/// <summary>
		/// TextLayoutで行う表示の拡大率を設定する。
		/// </summary>
		public void setGraphicsScale(float scaleRatio) {
			scaleRatio_ = scaleRatio;
		}

		/// <summary>
		/// 実際に描画に使用された文字サイズを取得する。
		/// 品質の悪い描画にならないように調整された文字サイズを取得する。
		/// </summary>
		public int getRenderingFontSize() {
			if (0 < textBlocks_.Length) {
				// The first run's font height, which after auto-shrinking can be smaller than
				// font_; -1 when there is no text.
				return textBlocks_[0].font_.getHeight();
			}
			return -1;
		}

		/// <summary>
		/// 表示領域の幅を取得する。
		/// </summary>
		public int getRenderingWidth() {
			// Returns -1 when the width is unbounded.
			return (int)width_;
		}

		/// <summary>
		/// 表示領域の高さを取得する。
		/// </summary>
		public int getRenderingHeight() {
			return (int)height_;
		}

		/// <summary>
		/// 表示領域の幅を取得する。
		/// </summary>
		public float getRenderingWidthF() {
			return width_;
		}

		/// <summary>
		/// 表示領域の高さを取得する。
		/// </summary>
		public float getRenderingHeightF() {
			return height_;
		}

		/// <summary>
		/// テキストの文字サイズ測定用フレームのサイズを設定する。
		/// </summary>
		/// <param name="size">サイズ</param>
		public void setTextCheckSize(int size) {
			// Outside Config.DEBUG the size stays 0, so draw never shows the frame.
			if (Config.DEBUG) {
				textCheckSize_ = size;
			}
		}

		/// <summary>
		/// テキストの文字サイズ測定のフレームのサイズを、
		/// オートリサイズ機能で設定されたものにする。
		/// </summary>
		public void setTextCheckSize() {
			// -1 makes draw use font_'s height as the check size.
			setTextCheckSize(-1);
		}
	};
}
