/*
 * Draws the shared pieces of the game screen and stores the system settings. The arrow helpers
 * make an arrow bob by stepping a shared static counter through an offset table on each call with
 * move set. They then either draw the arrow image or register a GameView touch area at the shifted
 * spot. The menu painters draw rows, icons, new marks and a blinking cursor, and register one
 * touch per row. drawWindow centers a framed window in the game area and returns its top-left
 * corner for callers to place contents. saveSystem and loadSystem write and read the same field
 * sequence in bins[0] of sysSave_ inside the RS_SYSTEM record store.
 */
namespace appli.resource
{
	using System;

	using appli.surface;

	using mySystem.io;
	using mySystem.surface;
	using mySystem.ui;
	using mySystem.util;

	public partial class AppData
	{
		/// <summary>
		/// Registers only a touch area, with no image, at the right arrow's bobbing spot: x + w
		/// plus the current offset from the posTable field at smallLRMoveArrowCount_, shifted by
		/// MyCanvas.drawOffsetPos so the area lines up with the drawn arrow. With repeat set,
		/// ID_ARROWPRESS is used instead of ID_ARROW.
		/// </summary>
		public static void smallRightMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, bool move, TouchOption opt, bool repeat)
		{
			appli.surface.GameView.addTouch(g, repeat ? GameView.ID_ARROWPRESS : GameView.ID_ARROW, x + w + posTable[smallLRMoveArrowCount_] + MyCanvas.drawOffsetPos_x, y + 4 + MyCanvas.drawOffsetPos_y, null, 1, GameView.KEYID_RIGHT, opt);
		}

		public static void smallLRMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, int[] posTable, bool move, TouchOption leftOpt, TouchOption rightOpt, bool repeat)
		{
			// The counter advances once per call with move set, so several helpers called with
			// move in one frame advance it several times. It is shared with drawLRMoveArrow.
			if (move)
			{
				smallLRMoveArrowCount_++;
			}
			// Wraps the counter after the last table entry; for an 8-entry table, step 7 plus one
			// gives 8, which resets to 0.
			if (posTable.Length - 1 < smallLRMoveArrowCount_)
			{
				smallLRMoveArrowCount_ = 0;
			}
			// MOVE_LR_ARROW_LR handles both sides; LEFT or RIGHT handles one.
			if (type == MOVE_LR_ARROW_LEFT || type == MOVE_LR_ARROW_LR)
			{
				smallLeftMoveArrow(g, imgType, type, x, y, w, move, leftOpt, repeat);
			}
			if (type == MOVE_LR_ARROW_RIGHT || type == MOVE_LR_ARROW_LR)
			{
				smallRightMoveArrow(g, imgType, type, x, y, w, move, rightOpt, repeat);
			}
		}

		/// <summary>
		/// Uses the same bobbing as smallLRMoveArrow but draws arrow images using the posTable
		/// field. Left arrows sit at x minus the offset and right arrows at x + w plus it, so they
		/// drift outward from the span and back. ARROW_TYPE_S and ARROW_TYPE_M take different
		/// sprite cells and sheets.
		/// </summary>
		public static void drawLRMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, bool move)
		{
			if (move)
			{
				smallLRMoveArrowCount_++;
			}
			if (posTable.Length - 1 < smallLRMoveArrowCount_)
			{
				smallLRMoveArrowCount_ = 0;
			}
			if (type == MOVE_LR_ARROW_LEFT || type == MOVE_LR_ARROW_LR)
			{
				if (imgType == ARROW_TYPE_S)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_FISH_INFO_WINDOW), x - posTable[smallLRMoveArrowCount_], y, 0, 66, 3, 5);
				}
				if (imgType == ARROW_TYPE_M)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), x - posTable[smallLRMoveArrowCount_], y, 128, 50, 4, 8);
				}
			}
			if (type == MOVE_LR_ARROW_RIGHT || type == MOVE_LR_ARROW_LR)
			{
				if (imgType == ARROW_TYPE_S)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_FISH_INFO_WINDOW), x + w + posTable[smallLRMoveArrowCount_], y, 4, 66, 3, 5);
				}
				if (imgType == ARROW_TYPE_M)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), x + w + posTable[smallLRMoveArrowCount_], y, 124, 50, 4, 8);
				}
			}
		}

		public static void smallTBMoveArrow(Graphics g, int imgType, int type, int x, int y, int h, bool move)
		{
			// Default vertical bob: the arrow moves 0, 0, 1, 1, 2, 1, 1, 0 pixels outward over
			// eight steps, then the counter wraps.
			int[] posTable = new int[]
			{
				0,
				0,
				1,
				1,
				2,
				1,
				1,
				0
			};
			smallTBMoveArrow(g, imgType, type, x, y, h, posTable, move);
		}

		public static void smallTBMoveArrow(Graphics g, int imgType, int type, int x, int y, int h, int[] posTable, bool move)
		{
			// Supplies default touch margins for the up and down areas.
			smallTBMoveArrow(g, imgType, type, x, y, h, posTable, move, TouchOption.create().margin(30, 30, 40, 5), TouchOption.create().margin(30, 30, 5, 30));
		}

		public static void smallTBMoveArrow(Graphics g, int imgType, int type, int x, int y, int h, int[] posTable, bool move, TouchOption upOpt, TouchOption downOpt)
		{
			if (move)
			{
				// Uses its own counter, smallTBMoveArrowCount_, separate from the left/right one.
				smallTBMoveArrowCount_++;
			}
			if (posTable.Length - 1 < smallTBMoveArrowCount_)
			{
				smallTBMoveArrowCount_ = 0;
			}
			if (type == MOVE_TB_ARROW_TOP || type == MOVE_TB_ARROW_TB)
			{
				// Small arrows only register touch areas, sent as KEYID_UP or KEYID_DOWN; medium
				// arrows are drawn as images with no touch area.
				if (imgType == ARROW_TYPE_S)
				{
					// The up arrow rises above y by the current offset.
					appli.surface.GameView.addTouch(g, GameView.ID_ARROW_UD_PRESS, x + MyCanvas.drawOffsetPos_x, y - posTable[smallTBMoveArrowCount_] + MyCanvas.drawOffsetPos_y, null, 2, GameView.KEYID_UP, upOpt);
				}
				if (imgType == ARROW_TYPE_M)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), x, y - posTable[smallTBMoveArrowCount_], 190, 54, 8, 4);
				}
			}
			if (type == MOVE_TB_ARROW_BOTTOM || type == MOVE_TB_ARROW_TB)
			{
				if (imgType == ARROW_TYPE_S)
				{
					// The down arrow starts at y + h and drops by the offset, away from the
					// content.
					appli.surface.GameView.addTouch(g, GameView.ID_ARROW_UD_PRESS, x + MyCanvas.drawOffsetPos_x, y + h + posTable[smallTBMoveArrowCount_] + MyCanvas.drawOffsetPos_y, null, 0, GameView.KEYID_DOWN, downOpt);
				}
				if (imgType == ARROW_TYPE_M)
				{
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), x, y + h + posTable[smallTBMoveArrowCount_], 190, 50, 8, 4);
				}
			}
		}

		/// <summary>
		/// Draws the main menu column. openTime is capped at 3 and scales unfocused rows: at
		/// openTime 1, row i is drawn MENU_W/3 by MENU_H/3 from its slot's top-left, and it reaches
		/// full size at 3. The focused row always uses the second image row at full size.
		/// </summary>
		public void drawMenu(Graphics g, string[] T_Menu, int tx, int ty, int curPos, int openTime, bool nowFocus)
		{
			if (3 < openTime)
			{
				openTime = 3;
			}
			{
				int i = 0;
				while (i < T_Menu.Length)
				{
					if (i == curPos)
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_MAIN_MENU), tx, ty + curPos * MENU_H, 0, MENU_H, MENU_W, MENU_H);
					}
					else
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_MAIN_MENU), tx, ty + i * MENU_H, 0, 0, MENU_W * openTime / 3, MENU_H * openTime / 3);
					}
					// Each menuExeList entry is an int[][] whose [0][0] is the menu id; it picks
					// the icon cell (20-pixel cells in MENU_ICONS) and the new flag.
					int menuId = ((int[][])menuExeList[i])[0][0];
					gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_MENU_ICON), tx + 6, ty + 7 + i * MENU_H, 0, MENU_ICONS[menuId] * 20, 20, 20);
					if (checkMenuNewFlag(menuId))
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_NEW_ICON), tx + 47, ty + 21 + i * MENU_H);
					}
					// The touch value combines VALUE_SELECT with the row index, so a tap reports
					// which row was hit.
					appli.surface.GameView.addTouch(g, GameView.ID_MAINMENU, tx, ty + i * MENU_H, MENU_W, MENU_H, GameView.VALUE_SELECT | i);
					i++;
				}
			}
			gc_.setColor(g, Graphics.WHITE);
			for (int i = 0; i < T_Menu.Length; i++)
			{
				gc_.drawStringBold(g, T_Menu[i], tx + 26 + 20, ty + 10 + i * MENU_H, Graphics.getColorOfRGB(50, 74, 132), Graphics.ANCHOR_CENTER);
			}
			if (nowFocus)
			{
				// The animation timer runs only while this menu has focus, and wrapping at 100000
				// keeps it bounded. KeyAnimeT_ / 6 % 2 alternates between 0 and 1 every six
				// frames, nudging the cursor one pixel.
				KeyAnimeT_++;
				KeyAnimeT_ %= 100000;
				gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), tx + 63 + KeyAnimeT_ / 6 % 2, ty + 15 + curPos * MENU_H, 174, 50, 16, 10);
			}
			// A lowest-priority touch for soft key 2 catches any tap that no row takes.
			appli.surface.GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/// <summary>
		/// Sub menu version: the timer always runs, rows have no icons, and ids come from entry
		/// [1][i] of the focused main menu (menuMainFocus_).
		/// </summary>
		public void drawSubMenu(Graphics g, string[] T_Menu, int tx, int ty, int curPos, int openTime, int parentTime)
		{
			KeyAnimeT_++;
			KeyAnimeT_ %= 100000;
			if (3 < openTime)
			{
				openTime = 3;
			}
			{
				int i = 0;
				while (i < T_Menu.Length)
				{
					if (i == curPos)
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_SUB_MENU), tx, ty + curPos * MENU_H, 0, MENU_H, MENU_W, MENU_H);
					}
					else
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_SUB_MENU), tx, ty + i * MENU_H, 0, 0, MENU_W * openTime / 3, MENU_H * openTime / 3);
					}
					int menuId = ((int[][])menuExeList[menuMainFocus_])[1][i];
					if (checkMenuNewFlag(menuId))
					{
						gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_NEW_ICON), tx + 47, ty + 21 + i * MENU_H);
					}
					// Because + binds tighter than |, the value is VALUE_SELECT | (i + 1000),
					// which keeps sub-menu taps distinct from main-menu rows.
					appli.surface.GameView.addTouch(g, GameView.ID_SUBMENU, tx, ty + i * MENU_H, MENU_W, MENU_H, GameView.VALUE_SELECT | i + 1000);
					i++;
				}
			}
			gc_.setColor(g, Graphics.WHITE);
			for (int i = 0; i < T_Menu.Length; i++)
			{
				gc_.drawStringBold(g, T_Menu[i], tx + 6, ty + 10 + i * MENU_H, Graphics.getColorOfRGB(50, 74, 132));
			}
			gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_COMMON), tx + 63 + KeyAnimeT_ / 6 % 2, ty + 15 + curPos * MENU_H, 174, 50, 16, 10);
		}

		public int[] DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S)
		{
			return drawWindow(g, -1, T_S, GWidth, GHeight, 0, null);
		}

		public static int[] drawWindow(Graphics g, int w, int h, int offset, string title)
		{
			return drawWindow(g, WINDOW_TYPE_NORMAL, title, w, h, 0, null);
		}

		public static int[] drawWindow(Graphics g, string title, int w, int h)
		{
			return drawWindow(g, WINDOW_TYPE_NORMAL, title, w, h, 0, null);
		}

		public static int[] drawWindow(Graphics g, int type, string title, int w, int h, int buttonNum, string[] s)
		{
			// Centers a w×h box in a 240×240 area, then shifts it by half the extra game width.
			// Vertically it shifts by half the height left after subtracting 15,
			// FieldMapManager.VIEW_Y and 18. The returned array is the window's top-left corner.
			int[] anchorPos = MyCanvas.getAnchorPos(w, h, 0, 0, 240, 240, MyCanvas.ANCHOR_CENTER);
			GameView instance = GameView.getInstance();
			anchorPos[0] += (instance.getGameWidth() - 240) / 2;
			anchorPos[1] += (instance.getGameHeight() - 15 - FieldMapManager.VIEW_Y - 18 - 240) / 2;
			int left = anchorPos[0];
			int top = anchorPos[1];
			int barH = ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getHeight();
			gc_.setColor(g, 80, 80, 80);
			gc_.drawRect(g, left, top, w, h);
			gc_.setColor(g, 228, 250, 227);
			gc_.fillRect(g, left + 1, top + 1 + barH, w - 1, h - 1 - barH);
			gc_.setColor(g, 144, 144, 144);
			gc_.drawLine(g, left + w - 1, top + 1, left + w - 1, top + h - 1);
			gc_.drawLine(g, left + 1, top + h - 1, left + w - 1, top + h - 1);
			// Each button line takes 18 pixels from the bottom of the inner box; the same 18-pixel
			// step places the s strings at the bottom.
			int buttonAreaH = buttonNum * 18;
			// Each window type picks where the inner light box goes; INFO, INFO_ADD_SCROLLBAR and
			// NEWS use fixed box sizes regardless of w and h.
			if (type == WINDOW_TYPE_NORMAL)
			{
				drawBox(g, left + 7 - 1, top + 6 - 1 + barH, w - 12, h - 12 - barH - buttonAreaH);
			}
			if (type == WINDOW_TYPE_TALK)
			{
				drawBox(g, left + 11, top + barH + 12, w - 22, h - barH - buttonAreaH - 26 + 3);
			}
			if (type == WINDOW_TYPE_INFO)
			{
				drawBox(g, left + 9 + 1, top + barH + 10 + 10 + 1, 201, 107);
			}
			if (type == WINDOW_TYPE_INFO_ADD_SCROLLBAR)
			{
				drawBox(g, left + 9 + 1, top + barH + 10 + 10 + 1, 197, 107);
			}
			if (type == WINDOW_TYPE_NEWS)
			{
				drawBox(g, left + 7 - 1, top + barH + 37, 176, 124);
			}
			// The title bar is tiled from the bar image: whole copies first, then a cut piece for
			// the remainder. With a 50-pixel-wide image and w 232, four copies are drawn and the
			// last piece is 31 pixels wide (32 minus 1), since the bar starts at left + 1.
			int barTiles = w / ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getWidth();
			int barRest = w - barTiles * ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getWidth();
			for (int i = 0; i < barTiles; i++)
			{
				gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR), left + 1 + i * ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getWidth(), top + 1, 0, 0, ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getWidth(), ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getHeight());
			}
			if (barRest != 0)
			{
				gc_.drawImage(g, ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR), left + 1 + barTiles * ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getWidth(), top + 1, 0, 0, barRest - 1, ap_.getCommonImg(COMMON_IMG_SYSTEM_WINDOW_BAR).getHeight());
			}
			gc_.setColor(g, 30, 30, 30);
			// The title baseline is fixed 16 pixels below the top and centered across w.
			gc_.drawAnchorString(g, title, left, top + 12 + 4, w, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			if (s != null)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				for (int j = 0; j < s.Length; j++)
				{
					gc_.drawAnchorString(g, s[j], left, top + h - 9 + 2 + j * 18, w, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
				}
			}
			return anchorPos;
		}

		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
		{
			DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}

		/// <summary>
		/// Converts two corner points to a width and height; head is not read.
		/// </summary>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			drawBox(g, BoxX1, BoxY1, BoxX2 - BoxX1, BoxY2 - BoxY1);
		}

		/// <summary>
		/// Draws an outline, then a rounded outline (radius 3) one pixel outside it, then fills the
		/// inside.
		/// </summary>
		public static void drawBox(Graphics g, int x, int y, int w, int h)
		{
			gc_.setColor(g, 182, 233, 255);
			gc_.drawRect(g, x, y, w, h);
			gc_.setColor(g, 185, 218, 184);
			gc_.drawArcRect(g, x - 1, y - 1, w + 2, h + 2, 3);
			gc_.setColor(g, 246, 246, 246);
			gc_.fillRect(g, x + 1, y + 1, w - 1, h - 1);
		}

		/// <summary>
		/// Computes a quadratic Bezier point in fixed point, with t running from 0 to 4096. The
		/// three weights sum to 4096², so dividing by 16777216 (4096²) scales the result back; at t
		/// = 2048 the point is (p1 + 2·p2 + p3) / 4. Inputs are long so the products fit. A passed
		/// result array is reused; otherwise a new one is made.
		/// </summary>
		public static int[] bezier(long x1, long y1, long x2, long y2, long x3, long y3, int t, int[] result)
		{
			if (result == null)
			{
				result = new int[2];
			}
			long bx = x1 * (4096 - t) * (4096 - t) + 2L * x2 * t * (4096 - t) + x3 * t * t;
			long by = y1 * (4096 - t) * (4096 - t) + 2L * y2 * t * (4096 - t) + y3 * t * t;
			result[0] = (int)(bx / 16777216L);
			result[1] = (int)(by / 16777216L);
			return result;
		}

		public void saveSettingData()
		{
			saveSystem();
		}

		public bool loadSettingData()
		{
			return loadSystem();
		}

		public void initSystemSaveData()
		{
			// Builds a fresh Property from the default tables. loadSystem calls this before load,
			// and saveSystem needs sysSave_ to already exist.
			sysSave_ = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
		}

		public bool loadSystem()
		{
			DataInputStream dataInputStream = null;
			RecordStore recordStore = null;
			try
			{
				recordStore = RecordStore.openRecordStore(RS_SYSTEM);
				// An empty store means nothing was saved; false tells the caller to keep the
				// defaults.
				if (recordStore.getNumRecords() == 0)
				{
					return false;
				}
				byte[] record = RecordStore.readRecord(RS_SYSTEM, RSSYS_SYSSAVE);
				initSystemSaveData();
				sysSave_.load(record);
				// Settings live in bins[0] and are read in the same order saveSystem writes them.
				dataInputStream = new DataInputStream(new ByteArrayInputStream(sysSave_.bins[0]));
				try
				{
					string stamp = MyConnection.readStringToSp(dataInputStream);
					// Arrays are allocated at the current sizes and then filled from the save, so
					// a shorter saved array leaves the tail at defaults (0 or null).
					systemSettingInfo_ = new int[SYSTEM_ALL_NUM];
					int[] savedInts = MyConnection.readIntArrayFromSp(dataInputStream);
					Array.Copy(savedInts, 0, systemSettingInfo_, 0, savedInts.Length);
					systemSettingString_ = new string[SYSTEMSTR_ALL_NUM];
					string[] savedStrings = MyConnection.readStringArrayFromSp(dataInputStream);
					Array.Copy(savedStrings, 0, systemSettingString_, 0, savedStrings.Length);
					playPointMaxMoney = MyConnection.readLongFromSp(dataInputStream);
					// playPoint takes the array exactly as read, with its saved length.
					playPoint = MyConnection.readIntArrayFromSp(dataInputStream);
					stamp = MyConnection.readStringToSp(dataInputStream);
				}
				catch (Exception ex)
				{
					// A read failure is logged and loading continues, so the method still returns
					// true with whatever fields were set before the failure.
					mySystem.util.Log.println(ex);
				}
			}
			finally
			{
				// The stream and the store are closed whether or not reading succeeded.
				if (dataInputStream != null)
				{
					dataInputStream.close();
					dataInputStream = null;
				}
				if (recordStore != null)
				{
					recordStore.closeRecordStore();
					recordStore = null;
				}
			}
			return true;
		}

		public void saveSystem()
		{
			RecordStore recordStore = null;
			ByteArrayOutputStream byteArrayOutputStream = null;
			DataOutputStream dataOutputStream = null;
			try
			{
				byteArrayOutputStream = new ByteArrayOutputStream();
				dataOutputStream = new DataOutputStream(byteArrayOutputStream);
				// Field order must match loadSystem: start stamp, settings ints, settings strings,
				// max money, play points, end stamp.
				MyConnection.writeStringToSp(dataOutputStream, SETTING_SAVE_START_STAMP);
				MyConnection.writeIntArrayToSp(dataOutputStream, systemSettingInfo_);
				MyConnection.writeStringArrayToSp(dataOutputStream, systemSettingString_);
				MyConnection.writeLongToSp(dataOutputStream, playPointMaxMoney);
				MyConnection.writeIntArrayToSp(dataOutputStream, playPoint);
				MyConnection.writeStringToSp(dataOutputStream, SETTING_SAVE_END_STAMP);
				// The encoded bytes replace bins[0], and the whole Property is then written as
				// record RSSYS_SYSSAVE.
				sysSave_.bins[0] = byteArrayOutputStream.toByteArray();
				byteArrayOutputStream.close();
				recordStore = RecordStore.openRecordStore(RS_SYSTEM);
				recordStore.writeRecord(RSSYS_SYSSAVE, sysSave_.toByteArray());
			}
			finally
			{
				if (dataOutputStream != null)
				{
					dataOutputStream.close();
					dataOutputStream = null;
				}
				if (recordStore != null)
				{
					recordStore.closeRecordStore();
					recordStore = null;
				}
			}
		}
	}
}
