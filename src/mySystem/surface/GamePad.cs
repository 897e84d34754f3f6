/*
 * The on-screen pad: a surface over the whole screen whose keys sit at its bottom, in pad units
 * (320 units across the screen's short side). MODE_OVERLAP puts the two soft keys over the bottom
 * corners of the game view (82 x 35, as GameView.getSideSoftWidth/Height count them), MODE_PLAIN a
 * row of soft keys and select under the view, MODE_FULL that row over a row of direction keys.
 * A soft key shows the canvas's soft label and is left out while the label is empty; a touch that
 * began on it clicks it when released on it. Touching another key holds it down on the canvas
 * until the touch that began on it ends.
 */
using mySystem.ui;
using mySystem.util;

namespace mySystem.surface
{
	public class GamePad : SurfaceBase
	{
		public const int MODE_FULL = 0;
		public const int MODE_PLAIN = 1;
		public const int MODE_OVERLAP = 2;

		/// <summary>Height of the pad's keys in pad units, per mode.</summary>
		public const int SIZE_FULL = 120;
		public const int SIZE_PLAIN = 35;
		public const int SIZE_PLAIN_MIN = 24;

		private const int SOFT_W = 82;
		private const int ROW_H = 35;

		/// <summary>Key face: the key up on the left half, pressed on the right half.</summary>
		private const string FILENAME = "gamepad.png";

		private static Image image_;
		private static GamePad instance_;

		private int mode_;
		private int pressed_;	// bits 1 << Display.KEY_* of the keys held by a touch

		/// <summary>Outline the touch components while touching (SurfaceManager.drawComponents).</summary>
		public bool visibleTouchRange_;

		public static GamePad getInstance()
		{
			if (instance_ == null)
			{
				instance_ = new GamePad();
			}
			return instance_;
		}

		private GamePad()
		{
			mode_ = MODE_OVERLAP;
		}

		public static void load(JarInflater jar)
		{
			if (jar.getSize(FILENAME) != -1)
			{
				image_ = Image.load(jar.getData(FILENAME));
			}
		}

		public int getMode()
		{
			return mode_;
		}

		public override bool isGameSurface()
		{
			return false;
		}

		/// <summary>The keys of the mode: {Display key, x, y, width, height} in pad units.</summary>
		private int[][] getKeys()
		{
			int w = getWidth() * 100 / getScaleRatio();
			int h = getHeight() * 100 / getScaleRatio();
			if (mode_ == MODE_OVERLAP)
			{
				return new int[][] {
					new int[] { Display.KEY_SOFT1, 0, h - ROW_H, SOFT_W, ROW_H },
					new int[] { Display.KEY_SOFT2, w - SOFT_W, h - ROW_H, SOFT_W, ROW_H },
				};
			}
			int y = h - (mode_ == MODE_FULL ? SIZE_FULL : SIZE_PLAIN);
			int[][] row = {
				new int[] { Display.KEY_SOFT1, 0, y, SOFT_W, ROW_H },
				new int[] { Display.KEY_SELECT, SOFT_W, y, w - SOFT_W * 2, ROW_H },
				new int[] { Display.KEY_SOFT2, w - SOFT_W, y, SOFT_W, ROW_H },
			};
			if (mode_ == MODE_PLAIN)
			{
				return row;
			}
			int y2 = y + ROW_H;
			int h2 = SIZE_FULL - ROW_H;
			return new int[][] {
				row[0], row[1], row[2],
				new int[] { Display.KEY_LEFT, 0, y2, w / 4, h2 },
				new int[] { Display.KEY_UP, w / 4, y2, w / 4, h2 },
				new int[] { Display.KEY_DOWN, w / 2, y2, w / 4, h2 },
				new int[] { Display.KEY_RIGHT, w * 3 / 4, y2, w - w * 3 / 4, h2 },
			};
		}

		private static string getLabel(int key)
		{
			MyCanvas canvas = MyCanvas.getInstance();
			if (key == Display.KEY_SOFT1) return canvas.getSoftLabelL();
			if (key == Display.KEY_SOFT2) return canvas.getSoftLabelR();
			if (key == Display.KEY_SELECT) return "OK";
			if (key == Display.KEY_LEFT) return "←";
			if (key == Display.KEY_UP) return "↑";
			if (key == Display.KEY_DOWN) return "↓";
			return "→";
		}

		public override void draw(Graphics g)
		{
			int[][] keys = getKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				int[] k = keys[i];
				string label = getLabel(k[0]);
				if (string.IsNullOrEmpty(label))
				{
					continue;
				}
				bool down = (pressed_ & (1 << k[0])) != 0;
				if (image_ != null)
				{
					int fw = image_.getWidth() / 2;
					g.drawScaledImage(image_, k[1], k[2], k[3], k[4], down ? fw : 0, 0, fw, image_.getHeight());
				}
				else
				{
					g.setColor(down ? Graphics.getColorOfRGB(110, 130, 170) : Graphics.getColorOfRGB(50, 74, 132));
					g.fillRect(k[1], k[2], k[3], k[4]);
					g.setColor(255, 255, 255);
					g.drawRect(k[1], k[2], k[3] - 1, k[4] - 1);
				}
				g.setColor(255, 255, 255);
				g.drawString(label, k[1] + k[3] / 2, k[2] + k[4] / 2, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
				addTouchComponent(k[0], k[1], k[2], k[3], k[4], k[0], null);
			}
		}

		protected override void onTouchEvent(TouchEvent e)
		{
			int key = 1 << e.component.value;
			// A soft key clicks on release, as the game view's key touches do: a press held over the
			// frames it takes to open a window would be read by that window as its own soft key.
			bool soft = e.component.value == Display.KEY_SOFT1 || e.component.value == Display.KEY_SOFT2;
			switch (e.type)
			{
			case TouchEvent.TYPE_DOWN:
				pressed_ |= key;
				if (!soft) MyCanvas.getInstance().keyDown(key);
				break;
			case TouchEvent.TYPE_RELEASE:
				if (soft && (pressed_ & key) != 0) MyCanvas.getInstance().keyClick(key);	// only a touch that began on it
				break;
			case TouchEvent.TYPE_CANCEL:
			case TouchEvent.TYPE_HIDE:
				pressed_ &= ~key;
				if (!soft) MyCanvas.getInstance().keyUp(key);
				break;
			}
		}
	}
}
