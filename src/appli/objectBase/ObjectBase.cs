/*
 * Holds the state of short-lived on-screen objects in one class, with objType picking which fields
 * count for a given object. The static factories and initSplash fill in the fields for one kind.
 * Each kind then has a per-frame step that returns true once it has finished (moveIconPro,
 * proBottomWindow, workerProcess, funAddProcess, splashPro) and a matching draw method. The
 * playAnime overloads move animeCount forward; drawAnime reads its pass count back through
 * frameIndex. Positions live in hitRect in 1/4096 units, and upDataPos turns them into pixels in
 * drawInfo.
 */
using System;
using appli.obj;
using appli.resource;
using appli.surface;
using mySystem.graph;
using mySystem.lib.counter;
using mySystem.lib.geom;
using mySystem.lib.graphics;
using mySystem.ui;

namespace appli.objectBase
{
	/**
	 * Base of the moving objects and icons of the map and the fishing area: fish and the lure
	 * (hitRect/speed in 1/4096 pixels, drawInfo in pixels), rising icons ("+money", harvest numbers,
	 * balloons), the steward's bottom window, construction workers, fun-exp numbers, feed and
	 * splashes.
	 *
	 * Anime tables (AppData.workerAnime, cardEffectAnime, fishManAnime: [state][frame][7]):
	 * each frame is { image index, x offset, y offset, u, v, w, h } like a MySprite.
	 * AppData.fishAnime is [animeID][state][cells]: each value is a cell index, drawn from
	 * image drawInfo.imageID at u = cell * drawInfo.w, v = drawInfo.v, size drawInfo.w x drawInfo.h.
	 * animeCount.getPassCount() is the current frame.
	 */
	public class ObjectBase
	{
		/// <summary>
		/// Values for objType. Only OBJ_TYPE_BOTTOM_INFO_WINDO_2 changes what the constructor does.
		/// The worker and fun-number kinds are private, so those objects come only from
		/// createWorker and createFunAddNumAnime.
		/// </summary>
		public const int OBJ_TYPE_NONE = 0;
		public const int OBJ_TYPE_FISH = 1;
		public const int OBJ_TYPE_SPLASH = 2;
		public const int OBJ_TYPE_COL_ICON_ANIME = 3;
		public const int OBJ_TYPE_MOVE_ICON_2 = 4;
		public const int OBJ_TYPE_BOTTOM_INFO_WINDO_2 = 5;
		private const int OBJ_TYPE_WORKER = 6;
		private const int OBJ_TYPE_FUN_ADD_NUM = 7;

		// ヒツジさんの話の種類
		public const int HITUJI_TALK_TYPE_OTHERS = 0;
		public const int HITUJI_TALK_TYPE_WORK = 1;
		public const int HITUJI_TALK_TYPE_USE_CARD = 2;
		public const int HITUJI_TALK_TYPE_SELECT_PLACE = 3;
		public const int HITUJI_TALK_TYPE_CARD_BIRTH = 4;

		// 職人の仕事
		public const int WORKER_WORK_HAMMER = 0;

		// anime frame data
		private const int ANIME_IMG = 0;
		private const int ANIME_X = 1;
		private const int ANIME_Y = 2;
		private const int ANIME_U = 3;
		private const int ANIME_V = 4;
		private const int ANIME_W = 5;
		private const int ANIME_H = 6;
		/// <summary>
		/// Number of frames per cell used by the short playAnime overloads, and the starting
		/// interval of animeCount. animeInterval_ starts equal to it, so playFrames calls
		/// setInterval only when a different interval is asked for.
		/// </summary>
		private const int ANIME_DEF_INTERVAL = 2;

		// rising icons
		private const int MOVE_ICON_RISE_HEIGHT = 16;
		/// <summary>
		/// With these defaults and no delay, moveIconPro returns false 10 times while rising and 10
		/// times while waiting, then returns true on its 21st call.
		/// </summary>
		private const int MOVE_ICON_DEF_DIV_RATE = 10;
		private const int MOVE_ICON_DEF_WAIT_TIME = 10;

		// bottom window
		private const int BOTTOM_WINDOW_H = 36;
		/// <summary>
		/// proBottomWindow ends once its count reaches 4 * 2 + moveIconWaitTime, which is 68 frames
		/// with the constructor's 60: 4 frames to slide in, 60 shown and 4 to slide out.
		/// </summary>
		private const int BOTTOM_WINDOW_MOVE_FRAME = 4;
		private const int BOTTOM_WINDOW_SHOW_TIME = 60;
		private const int BOTTOM_WINDOW_LINE_H = 14;

		// construction worker
		private const int WORKER_HAMMER_INTERVAL = 3;
		/// <summary>
		/// The hammer cell changes every 3 frames. After the gauge reaches workerTo_, the worker
		/// stays for 20 more frames before workerProcess returns true.
		/// </summary>
		private const int WORKER_END_WAIT = 20;
		private const int WORKER_GAUGE_W = 24;
		private const int WORKER_GAUGE_H = 3;

		// fun exp number
		private const int FUN_ADD_RISE_FRAME = 15;
		private const int FUN_ADD_WAIT_TIME = 10;

		// splash (COMMON_IMG_COOLER_BOX, frames side by side from SPLASH_V)
		private const int SPLASH_V = 24;
		/// <summary>
		/// The splash cells sit side by side on one row of the cooler-box image at v = 24, so cell
		/// n starts at u = n * 16 (0, 16, 32, 48).
		/// </summary>
		private const int SPLASH_W = 16;
		private const int SPLASH_H = 12;
		private const int SPLASH_FRAME_NUM = 4;
		private const int SPLASH_INTERVAL = 2;

		/// <summary>
		/// Both are taken from their singletons when the object is built. AppData.getInstance
		/// creates the AppData on first use.
		/// </summary>
		protected AppData ap_ = AppData.getInstance();
		protected MyCanvas gc_ = MyCanvas.getInstance();

		public int objType;
		/// <summary>
		/// Pixel draw position and size; hitRect holds the moving position in 1/4096 pixel units.
		/// </summary>
		public MySprite drawInfo = new MySprite(0, 0, 0, 0, 0, 0);
		public Rect hitRect = new Rect();
		public Vector2D speed = new Vector2D();
		public Vector2D drawOffSetPos = new Vector2D();
		public int angle;

		/// <summary>
		/// Its pass count is the index of the current animation cell. playFrames resets it whenever
		/// the played state changes.
		/// </summary>
		public Counter animeCount = new Counter(ANIME_DEF_INTERVAL);
		private int animeInterval_ = ANIME_DEF_INTERVAL;
		/// <summary>
		/// Starts at -1, so the first playFrames call with any non-negative state resets the
		/// counter.
		/// </summary>
		private int playState_ = -1;

		public int lureMoveState;		// ルアーが動いているか（0 = 止まっている）

		public int flyingCount;			// 餌が飛んでいる進み具合（0～4096）
		public bool splashFlag;			// 水しぶきを出したか

		/// <summary>
		/// drawIcon draws this text on one line. drawBottomWindow splits it on "\n" and draws one
		/// line every 14 pixels.
		/// </summary>
		public string moveIconStr = string.Empty;
		/// <summary>
		/// While positive, moveIconPro only counts it down, so a caller can make the rise start
		/// later.
		/// </summary>
		public int moveIconDelayFrame_;
		public int moveIconDivRate_ = MOVE_ICON_DEF_DIV_RATE;
		public int moveIconWaitTime = MOVE_ICON_DEF_WAIT_TIME;
		public int moveIconWaitCount;
		public bool moveIconDrawFlag = true;
		/// <summary>
		/// Frames of rise done so far, and the current lift in pixels taken from Graph.easing. Both
		/// are private, so a caller can only restart them by building a new object.
		/// </summary>
		private int moveIconRiseCount_;
		private int moveIconHeight_;

		/// <summary>
		/// Frames since the window was created. Both proBottomWindow and drawBottomWindow derive
		/// the window's state from this one count.
		/// </summary>
		private int bottomWindowCount_;

		public int workerWorkType;
		public Vector2D workerArrayPos = new Vector2D();
		public int workerHarvestNum_;
		public int workerHarvestType_;
		/// <summary>
		/// Gauge percent. It starts at from and goes up by 1 per workerProcess call until it
		/// reaches workerTo_, so going from 30 to 50 takes 20 calls.
		/// </summary>
		private int workerRate_;
		private int workerTo_;
		private int workerEndCount_;

		public int funHumanType_;
		public int funHumanSex_;
		private int funAddNum_;

		/// <summary>
		/// Only the bottom window changes moveIconWaitTime here, to 60 frames; every other kind
		/// keeps 10 unless a factory overrides it.
		/// </summary>
		public ObjectBase(int objType)
		{
			this.objType = objType;
			if (objType == OBJ_TYPE_BOTTOM_INFO_WINDO_2)
			{
				moveIconWaitTime = BOTTOM_WINDOW_SHOW_TIME;
			}
		}

		//--------------------------------------------------
		// 生成
		//--------------------------------------------------

		/** 工事中のパネルで働く職人。from%からto%まで進み具合を見せる */
		public static ObjectBase createWorker(int workType, int from, int to, int x, int y)
		{
			ObjectBase ob = new ObjectBase(OBJ_TYPE_WORKER);
			ob.workerWorkType = workType;
			ob.workerArrayPos = new Vector2D(x, y);
			ob.workerRate_ = from;
			ob.workerTo_ = to;
			// Isometric cell origin, the same formula as AppData.getIsometric. Half a chip is
			// added and half the character width subtracted to centre the worker across the chip;
			// the y line places the character's bottom at the chip's middle.
			ob.drawInfo.x = x * MapChip2.STEP_X - y * MapChip2.STEP_X + MapChip2.CHIP_SIZE_W / 2 - Worker.CHAR_W / 2;
			ob.drawInfo.y = y * MapChip2.STEP_Y + x * MapChip2.STEP_Y + MapChip2.CHIP_SIZE_H / 2 - Worker.CHAR_H;
			// workerProcess plays this same state. Because playState_ starts at -1, the first call
			// still resets animeCount.
			ob.drawInfo.animeState = AppData.WORKER_ANIME_HARVEST;
			return ob;
		}

		/** 客の盛り上がり経験値。盛り上がりバーの上に「+num」を出してから経験値に足す */
		public static ObjectBase createFunAddNumAnime(int humanType, int sex, int num)
		{
			ObjectBase ob = new ObjectBase(OBJ_TYPE_FUN_ADD_NUM);
			ob.funHumanType_ = humanType;
			ob.funHumanSex_ = sex;
			ob.funAddNum_ = num;
			// Rises over 15 frames and waits 10, so funAddProcess adds the number on its 26th
			// call.
			ob.moveIconDivRate_ = FUN_ADD_RISE_FRAME;
			ob.moveIconWaitTime = FUN_ADD_WAIT_TIME;
			return ob;
		}

		/** 水面の x（1/4096）に水しぶきを置く */
		public void initSplash(int x)
		{
			drawInfo.imageID = AppData.COMMON_IMG_COOLER_BOX;
			// Turns 1/4096 units into pixels and centres the 16-pixel splash; for example x =
			// 409600 gives 100 - 8 = 92. y = -12 puts its bottom at water level 0.
			drawInfo.x = x / 4096 - SPLASH_W / 2;
			drawInfo.y = -SPLASH_H;
			drawInfo.u = 0;
			drawInfo.v = SPLASH_V;
			drawInfo.w = SPLASH_W;
			drawInfo.h = SPLASH_H;
			animeCount.reset();
			animeCount.setInterval(SPLASH_INTERVAL);
			// Kept equal to the counter's interval, so a later playFrames call with interval 2
			// does not set it again.
			animeInterval_ = SPLASH_INTERVAL;
		}

		//--------------------------------------------------
		// 移動
		//--------------------------------------------------

		/** speed だけ進める。draw が true なら描画位置も hitRect に合わせる */
		public void upDataPos(bool draw)
		{
			hitRect.x += speed.x;
			hitRect.y += speed.y;
			if (draw)
			{
				// Integer division truncates toward zero: hitRect.x = 10240 gives 2 pixels before
				// drawOffSetPos is added, and -10240 gives -2.
				drawInfo.x = hitRect.x / 4096 + drawOffSetPos.x;
				drawInfo.y = hitRect.y / 4096 + drawOffSetPos.y;
			}
		}

		//--------------------------------------------------
		// アニメ
		//--------------------------------------------------

		/** 今の状態（drawInfo.animeState）を標準の速さでループ再生。一周したら true */
		public bool playAnime(int[][][] anime)
		{
			return playAnime(anime, drawInfo.animeState, ANIME_DEF_INTERVAL, true);
		}

		/** state を一回だけ再生。終わったら true */
		public bool playAnime(int[][][] anime, int state)
		{
			return playAnime(anime, state, ANIME_DEF_INTERVAL, false);
		}

		public bool playAnime(int[][][] anime, int state, int interval, bool loop)
		{
			// The 3D tables ([state][frame][7]) and the 2D fish tables ([state][cells]) only need
			// the number of frames in anime[state]; playFrames does all the timing.
			return playFrames(anime[state].Length, state, interval, loop);
		}

		public bool playAnime(int[][] anime, int state, int interval, bool loop)
		{
			return playFrames(anime[state].Length, state, interval, loop);
		}

		// interval フレームごとに1コマ進める。loop なら最後のコマの次で先頭に戻して true、
		// そうでなければ最後のコマで止まり true を返し続ける
		private bool playFrames(int num, int state, int interval, bool loop)
		{
			// A new state, or a drawInfo.animeState changed from outside, restarts the counter, so
			// the new animation begins at its first cell.
			if (playState_ != state || drawInfo.animeState != state)
			{
				playState_ = state;
				drawInfo.animeState = state;
				animeCount.reset();
			}
			if (animeInterval_ != interval)
			{
				animeInterval_ = interval;
				animeCount.setInterval(interval);
			}
			// A one-shot animation that has finished returns true without counting. The pass count
			// stays at its end, and frameIndex keeps showing the last cell.
			if (!loop && num <= animeCount.getPassCount())
			{
				return true;
			}
			animeCount.count();
			if (num <= animeCount.getPassCount())
			{
				if (loop)
				{
					// A looping animation goes back to cell 0 on the same call that reports the
					// wrap.
					animeCount.resetPassCount();
				}
				return true;
			}
			return false;
		}

		private int frameIndex(int num)
		{
			int frame = animeCount.getPassCount();
			if (num <= frame)
			{
				// Clamps to the last cell, which holds a finished one-shot animation and keeps a
				// shorter table from being read past its end.
				frame = num - 1;
			}
			return frame;
		}

		/** セル番号の並びのアニメ（魚）を drawInfo の位置・大きさ・v で描く */
		public void drawAnime(Graphics g, Image[] imgs, int[] anime)
		{
			// The cell number picks the column: fish cell 13 with a drawInfo.w of 32 draws from u
			// = 416 on row drawInfo.v.
			int cell = anime[frameIndex(anime.Length)];
			gc_.drawImage(g, imgs[drawInfo.imageID], drawInfo.x, drawInfo.y,
						cell * drawInfo.w, drawInfo.v, drawInfo.w, drawInfo.h);
		}

		public void drawAnime(Graphics g, Image[] imgs, int[][] anime)
		{
			drawAnime(g, imgs, anime, drawInfo.x, drawInfo.y);
		}

		public void drawAnime(Graphics g, Image[] imgs, int[][] anime, int x, int y)
		{
			int[] frame = anime[frameIndex(anime.Length)];
			// The frame's x/y offsets move the sprite relative to the given point; the table's u,
			// v, w and h cut the source rectangle.
			gc_.drawImage(g, imgs[frame[ANIME_IMG]], x + frame[ANIME_X], y + frame[ANIME_Y],
						frame[ANIME_U], frame[ANIME_V], frame[ANIME_W], frame[ANIME_H]);
		}

		//--------------------------------------------------
		// 浮かび上がるアイコン
		//--------------------------------------------------

		/**
		 * moveIconDelayFrame_ 待ってから moveIconDivRate_ フレームで浮かび上がり、
		 * moveIconWaitTime フレーム留まる。終わったら true
		 */
		public bool moveIconPro()
		{
			if (0 < moveIconDelayFrame_)
			{
				moveIconDelayFrame_--;
				return false;
			}
			if (moveIconRiseCount_ < moveIconDivRate_)
			{
				moveIconRiseCount_++;
				// The lift is recomputed from the step count each frame; it grows from 0 to
				// MOVE_ICON_RISE_HEIGHT pixels as moveIconRiseCount_ reaches moveIconDivRate_.
				moveIconHeight_ = Graph.easing(0, MOVE_ICON_RISE_HEIGHT, moveIconDivRate_, moveIconRiseCount_, 80);
				return false;
			}
			if (moveIconWaitCount < moveIconWaitTime)
			{
				moveIconWaitCount++;
				return false;
			}
			// Keeps returning true on every later call, because none of the counters are reset.
			return true;
		}

		/** y を基準にした今のアイコンの高さ（drawInfo.y + y から浮かんだ分を引く） */
		public int getMoveIconHeight(int y)
		{
			// Screen y grows downward, so subtracting the lift moves the icon up.
			return drawInfo.y + y - moveIconHeight_;
		}

		/** 「+金額」などの文字アイコン */
		public void drawIcon(Graphics g)
		{
			if (!moveIconDrawFlag)
			{
				return;
			}
			gc_.drawStringBold(g, moveIconStr, drawInfo.x, getMoveIconHeight(0), Graphics.getColorOfRGB(255, 230, 60));
		}

		//--------------------------------------------------
		// ヒツジさんの下窓
		//--------------------------------------------------

		/** 下から出てきて moveIconWaitTime フレーム表示し、引っ込んだら true */
		public bool proBottomWindow()
		{
			bottomWindowCount_++;
			return BOTTOM_WINDOW_MOVE_FRAME * 2 + moveIconWaitTime <= bottomWindowCount_;
		}

		/** bottom の上に moveIconStr を出す窓を描く */
		public void drawBottomWindow(Graphics g, int bottom)
		{
			// open counts up from creation and close counts down to the end; the smaller of the
			// two, capped at 4, is how far the window is out. At count 2 this gives y = bottom -
			// 36 * 2 / 4 = bottom - 18.
			int open = bottomWindowCount_;
			int close = BOTTOM_WINDOW_MOVE_FRAME * 2 + moveIconWaitTime - bottomWindowCount_;
			if (close < open)
			{
				open = close;
			}
			if (BOTTOM_WINDOW_MOVE_FRAME < open)
			{
				open = BOTTOM_WINDOW_MOVE_FRAME;
			}
			int y = bottom - BOTTOM_WINDOW_H * open / BOTTOM_WINDOW_MOVE_FRAME;
			// Box 232 pixels wide at x = 4, starting 2 pixels below the sliding top and 4 pixels
			// shorter than the window height.
			AppData.drawBox(g, 4, y + 2, 232, BOTTOM_WINDOW_H - 4);
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			string[] lines = MyCanvas.split(moveIconStr, "\n");
			for (int i = 0; i < lines.Length; i++)
			{
				gc_.drawString(g, lines[i], 10, y + 15 + i * BOTTOM_WINDOW_LINE_H);
			}
		}

		//--------------------------------------------------
		// 工事の職人
		//--------------------------------------------------

		/** 金槌を振りながら進み具合を to% まで伸ばし、少し見せたら true */
		public bool workerProcess(FieldMapManager mapMana)
		{
			// The hammer animation loops on every call, both while the gauge is growing and during
			// the end wait.
			playAnime(AppData.workerAnime, AppData.WORKER_ANIME_HARVEST, WORKER_HAMMER_INTERVAL, true);
			if (workerRate_ < workerTo_)
			{
				workerRate_++;
				return false;
			}
			workerEndCount_++;
			return WORKER_END_WAIT <= workerEndCount_;
		}

		public void drawWoker(Graphics g)
		{
			drawAnime(g, ap_.getCommonImg(), AppData.workerAnime[AppData.WORKER_ANIME_HARVEST], drawInfo.x, drawInfo.y);

			int rate = workerRate_;
			// A target above 100 keeps growing workerRate_ but stops the drawn gauge at full
			// width.
			if (100 < rate)
			{
				rate = 100;
			}
			int gx = drawInfo.x + Worker.CHAR_W / 2 - WORKER_GAUGE_W / 2;
			int gy = drawInfo.y + Worker.CHAR_H + 2;
			gc_.setColor(g, 60, 60, 60);
			gc_.fillRect(g, gx, gy, WORKER_GAUGE_W, WORKER_GAUGE_H);
			gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
			// Filled part of the 24-pixel gauge: 50 percent gives 12 pixels.
			gc_.fillRect(g, gx, gy, WORKER_GAUGE_W * rate / 100, WORKER_GAUGE_H);
		}

		//--------------------------------------------------
		// 盛り上がり経験値
		//--------------------------------------------------

		/** 数字が浮かび終わったら経験値に足して true */
		public bool funAddProcess(FieldMapManager mapMana)
		{
			if (moveIconPro())
			{
				// The number is added on every call where moveIconPro returns true, which is every
				// call from the first true onward.
				mapMana.funExpList[funHumanType_][funHumanSex_] += funAddNum_;
				return true;
			}
			return false;
		}

		/** 盛り上がりバー（画面下、客の種類ごとに59ドット、男女2段）の上に「+num」 */
		public void drawFunAddNum(Graphics g)
		{
			GameView view = GameView.getInstance();
			int barY = view.getGameHeight() - view.getSideSoftHeight() - 33;
			// One 59-pixel column per guest type, starting at 18, with the text 38 pixels into the
			// column; sex picks a row 6 pixels lower. Type 2, sex 1 gives x = 174 and y = barY +
			// 10.
			int x = 18 + 59 * funHumanType_ + 38;
			int y = barY + 4 + 6 * funHumanSex_;
			gc_.drawStringBold(g, "+" + funAddNum_, x, getMoveIconHeight(y), Graphics.getColorOfRGB(255, 120, 60));
		}

		//--------------------------------------------------
		// 水しぶき
		//--------------------------------------------------

		/** コマを進める。最後のコマを見せ終わったら true */
		public bool splashPro()
		{
			animeCount.count();
			// Once the pass count reaches 4, no fifth cell is set; the object reports that it has
			// finished.
			if (SPLASH_FRAME_NUM <= animeCount.getPassCount())
			{
				return true;
			}
			drawInfo.u = animeCount.getPassCount() * SPLASH_W;
			return false;
		}
	}
}
