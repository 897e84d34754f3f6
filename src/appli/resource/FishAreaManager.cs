/*
 * Runs a side-view fishing minigame for one fishing-area chip. init builds a 40x12 terrain grid
 * from the area type, spawns the stocked fish and one card box per filled card slot, and derives
 * reel speed, line strength and lure skill from the player's best gear. process is called every
 * frame and steps a state machine from aiming through cast, lure, fight and result, with a menu
 * state that takes over input; draw renders whichever state is current. hitRect and speed use
 * 1/4096-pixel fixed point, the map uses 8-pixel cells, and colMapSpeedY trims vertical speed so
 * the lure and fish stop at the floor and rocks. getLockOnState and findLure together let a single
 * fish at a time begin chasing the lure.
 */
using System;
using System.Collections.Generic;
using appli.obj;
using appli.objectBase;
using appli.surface;
using mySystem.io;
using mySystem.lib.geom;
using mySystem.surface;
using mySystem.ui;
using mySystem.util;

namespace appli.resource
{
	/**
	 * 釣り場（釣りのミニゲーム）。釣り場のパネルを横から見た水中で、岸の釣り人がルアーを投げ、
	 * 巻いて魚に追わせ、食いついたら合わせてやりとりし、岸まで寄せたら釣り上げる。
	 *
	 * 座標：x は岸（0）から沖へ、y は水面（0）から下へ。hitRect / speed は 1/4096 ピクセル、
	 * drawInfo はピクセル。水中は fishAreaMap（FISH_AREA_MAP_CHIP_SIZE 四方のマス）で、
	 * LINE_TYPE_FLOOR（川底）と LINE_TYPE_RECT（岩）は通れない。
	 *
	 * 操作：左右で投げる位置、上下でルアーに付ける餌の数、決定で投げる。水中では決定で巻く。
	 * 魚が食いついたら（！）決定で合わせ、決定で巻いて岸まで寄せる。糸の張りが限界を超えると切れる。
	 * ソフトキー1でメニュー（PRO_MENU）、ソフトキー2で釣りをやめる（水中なら回収）。
	 * 釣った魚は図鑑（＝釣りの記録）に付け、道具に経験値が入り、プレイポイントを更新する。
	 * カードの箱（釣り場に落ちたカード）を釣るとカードが手に入る。
	 */
	public class FishAreaManager
	{
		public const int FISH_AREA_MAP_CHIP_SIZE = 8;			// マスの大きさ（ピクセル）
		public const int LINE_TYPE_NONE = 0;					// 水
		public const int LINE_TYPE_FLOOR = 1;					// 川底
		public const int LINE_TYPE_RECT = 2;					// 岩
		/// <summary>
		/// This is two pixels in fixed point. The lure is pushed back down whenever its top rises
		/// above it.
		/// </summary>
		public const int SURFACE_OF_THE_WATER = 2 * 0x1000;		// 魚とルアーが上がれる高さ（水面の少し下）

		// 処理
		public const int PRO_READY = 0;		// 投げる前
		public const int PRO_CAST = 1;		// ルアーが飛んでいる
		public const int PRO_LURE = 2;		// ルアーが水中
		public const int PRO_FIGHT = 3;		// やりとり
		public const int PRO_RESULT = 4;	// 釣果
		public const int PRO_MENU = 5;		// メニュー（AppData のメニュー）
		public const int PRO_END = 6;		// 終わり

		/// <summary>
		/// 40 columns of 8 pixels make the 320-pixel maxLength.
		/// </summary>
		private const int MAP_W = 40;						// マスの数（横）
		private const int MAP_H = 12;						// マスの数（縦）
		// 釣り場の種類ごとの一番深いところ（マス）：池, 川, 湖, 大きな川, 渓谷, 海
		private static readonly int[] MAX_DEPTH = { 7, 8, 10, 10, 6, 11 };
		// 種類ごとの岩の位置（マス x）
		private static readonly int[][] ROCKS = {
			new int[] { 24 },
			new int[] { 14, 30 },
			new int[] { 20 },
			new int[] { 12, 26, 34 },
			new int[] { 9, 10, 21, 22, 31 },
			new int[] { 28 }
		};

		private const int SHORE_SCREEN_X = 48;				// 画面上の岸の位置
		private const int WATER_SCREEN_Y = 104;				// 画面上の水面の位置
		private const int ROD_TIP_X = -6;					// 竿先（釣り人の右上）
		private const int ROD_TIP_Y = -38;
		private const int PLAYER_X = -36;					// 釣り人の左上
		private const int PLAYER_Y = -40;
		private const int PLAYER_ANIME_STAND = 0;			// fishManAnime の先頭（構え）
		private const int LURE_SIZE = 6;
		private const int AIM_STEP = 8;						// 投げる位置の刻み
		private const int AIM_MIN = 16;
		private const int AIM_TOUCH_W = 16;					// 投げる位置を触る幅
		private const int CAST_FRAME = 16;					// 投げてから着水まで
		private const int SINK_SPEED = 0x1000;				// ルアーの沈む速さ
		private const int REEL_SPEED = 0x1800;				// 巻く速さ（道具なし）
		private const int REEL_FRAME = 10;					// 一回の決定で巻くフレーム
		private const int LURE_BACK_X = 4;					// ここまで寄ったら回収
		private const int CATCH_X = 6;						// 魚がここまで寄ったら釣り上げ
		private const int BITE_FRAME = 20;					// 食いついてから合わせられる時間
		private const int BITE_MIN_FRAME = 8;
		private const int TENSION_MAX = 100;				// 糸の強さ（道具なし）
		private const int TENSION_DOWN = 3;					// 巻かない時に緩む分
		private const int FIGHT_REEL_RATE = 2;				// やりとりの時は強く巻く
		private const int FOOD_DOUBT_WAIT = 40;				// 餌を疑ったあと、もう一度見るまで
		private const int LURE_FOOD_MAX = 9;
		private const int MESSAGE_FRAME = 40;

		/// <summary>
		/// The field is static, so the image pack is read once and shared by every instance.
		/// </summary>
		private static Image[] areaImg_;					// 釣り場パックの背景（種類の番号順）

		public int proExeNum_;
		public int[][] fishAreaMap;
		public bool[][] fishPosMap;
		public int maxLength;								// 釣り場の長さ（ピクセル）。魚もルアーもここまで
		public ObjectBase fishPlayer_;						// 釣り人

		private AppData ap_;
		private MyCanvas gc_;
		private string areaName_;
		private MapChip2 chip_;
		private List<Fish> fishes_ = new List<Fish>();
		private Dictionary<Fish, int> cardSlot_ = new Dictionary<Fish, int>();	// カードの箱 → fishingAreaCardList の番号
		private ObjectBase lure_;

		/// <summary>
		/// Aim position in pixels from the shore. It is clamped in processReady and setTouchValue.
		/// </summary>
		private int aimX_ = 64;
		private int castCount_;
		private int reelCount_;
		private int reelSpeed_;
		private int tensionMax_;
		private int lureSkill_;
		/// <summary>
		/// Tension rises while reeling during a fight and falls by TENSION_DOWN per frame
		/// otherwise. Reaching tensionMax_ breaks the line.
		/// </summary>
		private int tension_;
		/// <summary>
		/// biteFish_ has bitten but is not yet hooked, and hookedFish_ is the one in the fight.
		/// Each field holds at most one fish.
		/// </summary>
		private Fish biteFish_;
		private int biteCount_;
		private Fish hookedFish_;
		private int camX_;
		private string message_ = string.Empty;
		private int messageCount_;
		private string[] result_;

		public FishAreaManager(string areaName)
		{
			ap_ = AppData.getInstance();
			gc_ = MyCanvas.getInstance();
			areaName_ = areaName;
			fishPlayer_ = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
			fishPlayer_.drawInfo.x = PLAYER_X;
			fishPlayer_.drawInfo.y = PLAYER_Y;
			lure_ = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
			// The lure's hitbox is 6x6 pixels in fixed point.
			lure_.hitRect.w = LURE_SIZE * 0x1000;
			lure_.hitRect.h = LURE_SIZE * 0x1000;
			resetLure();
		}

		/** 釣り場を作る：地形、放流してある魚、落ちているカードの箱 */
		public void init(MapChip2 chip)
		{
			chip_ = chip;
			makeMap(chip.fishingAreaType);
			// 40 cells times 8 pixels gives 320.
			maxLength = MAP_W * FISH_AREA_MAP_CHIP_SIZE;

			for (int i = 0; i < chip.setFishInfo.Count; i++)
			{
				int[] info = (int[])chip.setFishInfo[i];
				// Each stocking entry spawns FISH_NUM copies of its species. liftOut raises any
				// copy that spawned inside the terrain.
				for (int j = 0; j < info[MapChip2.SET_FISH_INFO_FISH_NUM]; j++)
				{
					Fish fish = new Fish(areaName_, ap_.defFishData[info[MapChip2.SET_FISH_INFO_FISH_ID]], chip);
					fish.init(this);
					liftOut(fish);
					fishes_.Add(fish);
				}
			}
			for (int i = 0; i < chip.fishingAreaCardList.Length; i++)
			{
				if (chip.fishingAreaCardList[i] != AppData.ERR_NUM)
				{
					// A card box reuses fish definition 0 with its type switched to a card object.
					// cardSlot_ records which fishingAreaCardList slot the box stands for, so the
					// right card is given and cleared when it is caught.
					Fish box = new Fish(areaName_, ap_.defFishData[0], chip);
					box.fishType = Fish.FISH_TYPE_CARD_OBJ;
					box.init(this);
					fishes_.Add(box);
					cardSlot_[box] = i;
				}
			}

			// Example: reel skill 4 gives 0x1800+0x400 = 0x1C00 per frame, and line skill 5 raises
			// the tension limit to 150.
			reelSpeed_ = REEL_SPEED + getItemSkill(Item.TYPE_REEL) * 0x100;
			tensionMax_ = TENSION_MAX + getItemSkill(Item.TYPE_LINE) * 10;
			// The lure counts double and the rod once. The sum widens how far fish can see the
			// lure.
			lureSkill_ = getItemSkill(Item.TYPE_LURE) * 2 + getItemSkill(Item.TYPE_ROD);
			proExeNum_ = PRO_READY;
		}

		/** 釣り場の種類の地形：岸から深くなり、所々に岩がある */
		private void makeMap(int areaType)
		{
			fishAreaMap = new int[MAP_H][];
			fishPosMap = new bool[MAP_H][];
			for (int y = 0; y < MAP_H; y++)
			{
				fishAreaMap[y] = new int[MAP_W];
				fishPosMap[y] = new bool[MAP_W];
			}
			int maxDepth = MAX_DEPTH[areaType];
			for (int x = 0; x < MAP_W; x++)
			{
				// Depth grows by one cell every two columns from 2 and is capped by the area's
				// maximum. Columns where x%7 is 3 lose one cell when deeper than 3. Example for a
				// pond (maximum 7): x 10 gives 7, then 6 after the bump.
				int depth = 2 + x / 2;
				if (maxDepth < depth)
				{
					depth = maxDepth;
				}
				if (x % 7 == 3 && 3 < depth)
				{
					depth--;
				}
				for (int y = 0; y < MAP_H; y++)
				{
					// Rows above the column's depth are water; the rest are floor.
					fishAreaMap[y][x] = y < depth ? LINE_TYPE_NONE : LINE_TYPE_FLOOR;
				}
			}
			int[] rocks = ROCKS[areaType];
			for (int i = 0; i < rocks.Length; i++)
			{
				int x = rocks[i];
				int y = 0;
				// Finds the first non-water row in the rock's column, then marks up to two cells
				// above it as rock. Rows 0 to 2 are never marked. Example: floor at row 7 makes
				// rows 6 and 5 rock; floor at row 4 makes only row 3.
				while (y < MAP_H && fishAreaMap[y][x] == LINE_TYPE_NONE)
				{
					y++;
				}
				for (int k = 1; k <= 2 && 2 < y - k; k++)
				{
					fishAreaMap[y - k][x] = LINE_TYPE_RECT;
				}
			}
		}

		/** 地形に埋まって生まれた魚を水の中へ上げる */
		private void liftOut(Fish fish)
		{
			// Tests the cell just above the fish's bottom at its horizontal centre. While that
			// cell is solid and the fish is below the surface level, the fish is raised one whole
			// cell.
			while (SURFACE_OF_THE_WATER < fish.hitRect.y && isSolid((fish.hitRect.x + fish.hitRect.w / 2) / 0x1000, (fish.hitRect.y + fish.hitRect.h) / 0x1000 - 1))
			{
				fish.hitRect.y -= FISH_AREA_MAP_CHIP_SIZE * 0x1000;
			}
			fish.upDataPos(true);
		}

		/** 持っている一番良い道具のその時の力（経験値でレベルが上がる） */
		private int getItemSkill(int type)
		{
			// The item's level, taken from its experience, indexes addSkilPoint. With no item
			// owned, the skill is 0.
			int[] best = getBestItem(type);
			if (best == null)
			{
				return 0;
			}
			Item item = ap_.player.fishingItemList[type][best[0]];
			return item.addSkilPoint[getItemLv(item, best[1])];
		}

		/** { 番号, 経験値 }（持っていなければ null） */
		private int[] getBestItem(int type)
		{
			int[][] items = ap_.player.itemList[type];
			// Scans from the last index, so the highest-numbered owned item counts as the best.
			for (int i = items.Length - 1; 0 <= i; i--)
			{
				if (items[i][Item.HAVE] == AppData.YES)
				{
					return new int[] { i, items[i][Item.EXP] };
				}
			}
			return null;
		}

		private static int getItemLv(Item item, int exp)
		{
			int lv = 0;
			// The level is the number of nextLvExp thresholds the experience has reached, capped
			// at MAX_LV-1. Example: thresholds 10 and 30 with exp 25 give level 1.
			while (lv < Item.MAX_LV - 1 && item.nextLvExp[lv] <= exp)
			{
				lv++;
			}
			return lv;
		}

		//--------------------------------------------------
		// 当たり
		//--------------------------------------------------

		private bool isSolid(int px, int py)
		{
			// Anything above the map is open. Columns past either side use the edge column, and
			// rows below the map are solid, so nothing sinks out of the grid.
			if (py < 0)
			{
				return false;
			}
			int cx = AppData.clamp(px / FISH_AREA_MAP_CHIP_SIZE, 0, MAP_W - 1);
			int cy = py / FISH_AREA_MAP_CHIP_SIZE;
			if (MAP_H <= cy)
			{
				return true;
			}
			return fishAreaMap[cy][cx] != LINE_TYPE_NONE;
		}

		/** ピクセル left～right の横一列（高さ py）に通れないマスがあるか */
		private bool isSolidRow(int left, int right, int py)
		{
			// Steps one cell at a time, then checks the right edge itself, so a span that is not
			// cell-aligned still tests its last cell.
			for (int px = left; px <= right; px += FISH_AREA_MAP_CHIP_SIZE)
			{
				if (isSolid(px, py))
				{
					return true;
				}
			}
			return isSolid(right, py);
		}

		/** obj の speed.y を、川底・岩にめり込まない値にして返す */
		public int colMapLine(Fish obj)
		{
			// Public entry for fish; the lure calls colMapSpeedY directly.
			return colMapSpeedY(obj);
		}

		private int colMapSpeedY(ObjectBase obj)
		{
			int vy = obj.speed.y;
			int left = obj.hitRect.x / 0x1000;
			// The last covered pixel is right-1, so a box that ends exactly on a pixel boundary
			// does not count the next column. A box narrower than a pixel collapses to the left
			// column.
			int right = (obj.hitRect.x + obj.hitRect.w) / 0x1000 - 1;
			if (right < left)
			{
				right = left;
			}
			// Moving down scans each pixel row from the current bottom to the one it would reach.
			// The first solid row shortens vy to land exactly on it. Example: bottom 0x14800 and
			// vy 0x2000 reach row 22; if row 22 is solid, vy becomes 0x16000-0x14800 = 0x1800.
			if (0 <= vy)
			{
				int bottom = obj.hitRect.y + obj.hitRect.h;
				int next = (bottom + vy) / 0x1000;
				for (int py = bottom / 0x1000; py <= next; py++)
				{
					if (isSolidRow(left, right, py))
					{
						vy = py * 0x1000 - bottom;
						return vy < 0 ? 0 : vy;
					}
				}
			}
			else
			{
				// Moving up scans the rows above the top. The first solid row stops the top just
				// below it, and the result is never positive.
				int top = obj.hitRect.y;
				int next = (top + vy) / 0x1000;
				for (int py = top / 0x1000 - 1; next <= py; py--)
				{
					if (isSolidRow(left, right, py))
					{
						vy = (py + 1) * 0x1000 - top;
						return 0 < vy ? 0 : vy;
					}
				}
			}
			return vy;
		}

		//--------------------------------------------------
		// 処理
		//--------------------------------------------------

		/** 毎フレーム。釣りをやめたら true */
		public bool process()
		{
			// While the menu is open, AppData's menu owns input and the fishing state is frozen.
			// Closing it, or choosing work or tour, returns to aiming; other results keep the menu
			// open.
			if (proExeNum_ == PRO_MENU)
			{
				int ret = ap_.proMenu();
				if (ret == AppData.MENU_RETURN_STATE_CLOSE || ret == AppData.MENU_RETURN_STATE_WORK || ret == AppData.MENU_RETURN_STATE_TOUR)
				{
					proExeNum_ = PRO_READY;
				}
				return false;
			}
			// The message timer counts down each frame outside the menu.
			if (0 < messageCount_)
			{
				messageCount_--;
			}
			if (proExeNum_ == PRO_READY)
			{
				processReady();
			}
			else if (proExeNum_ == PRO_CAST)
			{
				processCast();
			}
			else if (proExeNum_ == PRO_LURE)
			{
				processLure();
			}
			else if (proExeNum_ == PRO_FIGHT)
			{
				processFight();
			}
			else if (proExeNum_ == PRO_RESULT)
			{
				gc_.setSoftLabel(string.Empty, string.Empty);
				if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					proExeNum_ = PRO_READY;
				}
			}
			// Returns true only once soft key 2 has been pressed while aiming.
			return proExeNum_ == PRO_END;
		}

		/** 投げる位置と餌の数を決めて投げる */
		private void processReady()
		{
			gc_.setSoftLabel("菜单", AppData.STRTBL[AppData.STR_MODORU]);
			// Fish keep swimming while the player aims; passing null skips none of them.
			processFishes(null);
			if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
			{
				proExeNum_ = PRO_END;
				return;
			}
			if (gc_.getKeyD(MyCanvas.KEY_SOFT_1))
			{
				ap_.menuExeList = ap_.createMenuExeList();
				proExeNum_ = PRO_MENU;
				return;
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_LEFT))
			{
				aimX_ -= AIM_STEP;
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_RIGHT))
			{
				aimX_ += AIM_STEP;
			}
			// Keeps the aim between 16 and 312 pixels.
			aimX_ = AppData.clamp(aimX_, AIM_MIN, maxLength - AIM_STEP);
			if (gc_.getKeyDtoA(MyCanvas.KEY_UP))
			{
				// Bait per cast stays between 1 and 9.
				ap_.player.itemLure_.lureUseFood = AppData.clamp(ap_.player.itemLure_.lureUseFood + 1, 1, LURE_FOOD_MAX);
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN))
			{
				ap_.player.itemLure_.lureUseFood = AppData.clamp(ap_.player.itemLure_.lureUseFood - 1, 1, LURE_FOOD_MAX);
			}
			if (gc_.getKeyD(MyCanvas.KEY_SELECT))
			{
				// 投げるたびにルアーに付けた餌を使う
				int food = ap_.player.itemLure_.lureUseFood;
				// Bait is spent at the cast. If there is too little, a message shows and nothing
				// is spent. The amount spent is also added to the food spending table.
				if (ap_.player.getFoodsNum() < food)
				{
					showMessage(AppData.STRTBL[AppData.STR_ESAGA_ARIMASEN]);
					return;
				}
				ap_.player.subFood(food);
				ap_.player.moneyTableAdd[Player.TABLE_FOOD][Player.TABLE_MONEY_OUT] += food;
				castCount_ = 0;
				proExeNum_ = PRO_CAST;
			}
		}

		/** 竿先から投げた位置まで弧を描いて飛ぶ */
		private void processCast()
		{
			gc_.setSoftLabel(string.Empty, string.Empty);
			fishPlayer_.playAnime(AppData.fishManAnime, AppData.PLAYER_ANIME_ID_NO_THROW, 2, false);
			castCount_++;
			// t rises by 256 per frame and reaches 4096 at frame 16. The control point lies
			// halfway between rod and aim, 80 pixels above the water, so the lure arcs. The curve
			// point marks the lure's bottom centre.
			int t = castCount_ * 4096 / CAST_FRAME;
			int[] pos = AppData.bezier(ROD_TIP_X * 4096L, ROD_TIP_Y * 4096L, (ROD_TIP_X + aimX_) / 2 * 4096L, -80 * 4096L, aimX_ * 4096L, 0, t, null);
			setLurePos(pos[0] - lure_.hitRect.w / 2, pos[1] - lure_.hitRect.h);
			if (CAST_FRAME <= castCount_)
			{
				// On landing, the lure snaps to the aim point at the surface level, whatever the
				// curve's final point was.
				setLurePos(aimX_ * 0x1000 - lure_.hitRect.w / 2, SURFACE_OF_THE_WATER);
				reelCount_ = 0;
				proExeNum_ = PRO_LURE;
			}
			processFishes(null);
		}

		/** 水中のルアー：巻くと岸へ寄って動き、止めると沈む。食いついたら合わせる */
		private void processLure()
		{
			gc_.setSoftLabel(string.Empty, "收线");
			if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
			{
				// Soft key 2 abandons the cast and lets any biting fish go.
				releaseBite();
				resetLure();
				proExeNum_ = PRO_READY;
				return;
			}
			if (biteFish_ != null)
			{
				// With a bite pending, select hooks the fish and starts the fight with zero
				// tension. Otherwise the bite window counts down, and when it runs out the fish is
				// lost.
				if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					hookedFish_ = biteFish_;
					biteFish_ = null;
					hookedFish_.fishOnFlag = false;
					hookedFish_.actionState = Fish.ACTION_STATE_HIT;
					hookedFish_.faintNowCount = 0;
					hookedFish_.escapeNowTime = 0;
					tension_ = 0;
					showMessage("上钩了！");
					proExeNum_ = PRO_FIGHT;
					return;
				}
				biteCount_--;
				if (biteCount_ <= 0)
				{
					releaseBite();
					showMessage("被跑掉了…");
				}
			}
			else
			{
				// Pressing or holding select refills the reel timer to 10 frames, so the lure
				// keeps moving briefly after release.
				if (gc_.getKeyD(MyCanvas.KEY_SELECT) || gc_.checkKeyState(MyCanvas.KEY_SELECT))
				{
					reelCount_ = REEL_FRAME;
				}
				if (0 < reelCount_)
				{
					reelCount_--;
					// State 1 marks the lure as moving; findLure ignores a still lure.
					lure_.lureMoveState = 1;
					Vector2D v = getReelVector(lure_, reelSpeed_);
					lure_.speed.setPos(v.x, v.y);
				}
				else
				{
					lure_.lureMoveState = 0;
					lure_.speed.setPos(0, SINK_SPEED);
				}
				// Only the vertical part of the speed is trimmed against the floor and rocks.
				lure_.speed.y = colMapSpeedY(lure_);
				lure_.upDataPos(true);
				if (lure_.hitRect.y < SURFACE_OF_THE_WATER)
				{
					setLurePos(lure_.hitRect.x, SURFACE_OF_THE_WATER);
				}
				// A lure reeled to within 4 pixels of the shore is retrieved, and aiming resumes.
				if (lure_.hitRect.x / 0x1000 <= LURE_BACK_X)
				{
					resetLure();
					proExeNum_ = PRO_READY;
					return;
				}
			}

			processFishes(null);

			// The first fish found in the eating motion becomes the biter. Its window is 20 frames
			// minus twice its actionLv, with a floor of 8. Example: level 3 gives 14 frames, and
			// level 8 gives 8. Reeling stops so the lure rests.
			if (biteFish_ == null)
			{
				for (int i = 0; i < fishes_.Count; i++)
				{
					Fish fish = fishes_[i];
					if (fish.actionState == Fish.ACTION_STATE_MOTION_EAT)
					{
						biteFish_ = fish;
						fish.fishOnFlag = true;
						biteCount_ = BITE_FRAME - fish.actionLv * 2;
						if (biteCount_ < BITE_MIN_FRAME)
						{
							biteCount_ = BITE_MIN_FRAME;
						}
						reelCount_ = 0;
						lure_.lureMoveState = 0;
						break;
					}
				}
			}
		}

		/** 合わせられなかった：魚は逃げ、カードの箱は元の場所に戻る */
		private void releaseBite()
		{
			if (biteFish_ == null)
			{
				return;
			}
			biteFish_.fishOnFlag = false;
			// Real fish flee; card boxes go back to their place.
			biteFish_.actionState = biteFish_.fishType == Fish.FISH_TYPE_FISH ? Fish.ACTION_STATE_ESCAPE : Fish.ACTION_STATE_RETURN_PLACE;
			biteFish_ = null;
		}

		/**
		 * やりとり。魚は getFightMove で暴れ、巻くと岸へ寄る。暴れている時に巻くと糸が張り、
		 * 巻かないと緩む。巻き続けると魚は弱る。張りすぎると糸が切れ、長く巻かないと逃げられる。
		 */
		private void processFight()
		{
			gc_.setSoftLabel(string.Empty, string.Empty);
			Fish fish = hookedFish_;
			// HIT becomes FISH_ON on the first fight frame.
			if (fish.actionState == Fish.ACTION_STATE_HIT)
			{
				fish.actionState = Fish.ACTION_STATE_FISH_ON;
			}
			if (gc_.getKeyD(MyCanvas.KEY_SELECT) || gc_.checkKeyState(MyCanvas.KEY_SELECT))
			{
				reelCount_ = REEL_FRAME;
			}
			bool reel = 0 < reelCount_;
			if (reel)
			{
				reelCount_--;
			}
			// Reeling in a fight is twice as fast as reeling the lure.
			Vector2D reelVec = getReelVector(fish, reelSpeed_ * FIGHT_REEL_RATE);

			if (fish.fishType == Fish.FISH_TYPE_FISH)
			{
				// 掛かった魚の力は泳ぐ速さの半分、弱ったらさらに半分
				Vector2D move = fish.getFightMove();
				// Example: a fight move of (0x1000, -0x800) becomes (0x800, -0x400), and then
				// (0x400, -0x200) once faintNowCount reaches faintMaxCount.
				int mx = move.x / 2;
				int my = move.y / 2;
				if (fish.faintMaxCount <= fish.faintNowCount)
				{
					mx /= 2;
					my /= 2;
				}
				if (reel)
				{
					fish.speed.setPos(mx + reelVec.x, my + reelVec.y);
					// Reeling while the fish pulls away from shore (mx positive) adds 1+actionLv
					// to the tension; any other reeled frame adds 1. Each reeled frame tires the
					// fish and clears its escape timer.
					tension_ += 0 < mx ? 1 + fish.actionLv : 1;
					fish.faintNowCount++;
					fish.escapeNowTime = 0;
				}
				else
				{
					fish.speed.setPos(mx, my);
					// Not reeling loosens the line by 3, down to a floor of 0, and lets the escape
					// timer run.
					tension_ = AppData.clampMin(tension_ - TENSION_DOWN, 0);
					fish.escapeNowTime++;
				}
				fish.process(this, lure_, Fish.LOCK_ON_STATE_BITE);
				// The fish cannot pass the far end of the area.
				if (maxLength * 0x1000 < fish.hitRect.x + fish.hitRect.w)
				{
					fish.hitRect.x = maxLength * 0x1000 - fish.hitRect.w;
					fish.upDataPos(true);
				}
				// The line-break check comes first, so a frame that meets both conditions reports
				// the snapped line.
				if (tensionMax_ <= tension_)
				{
					loseFish("线断了…");
					return;
				}
				if (fish.escapeMaxTime < fish.escapeNowTime)
				{
					loseFish("被跑掉了…");
					return;
				}
			}
			else
			{
				// カードの箱は暴れない
				fish.speed.setPos(reel ? reelVec.x : 0, reel ? reelVec.y : 0);
				fish.upDataPos(true);
			}
			// The lure follows the hooked object.
			setLurePos(fish.hitRect.x, fish.hitRect.y);
			// The hooked object is skipped here because it was already moved above.
			processFishes(fish);

			// An object within 6 pixels of the shore is landed.
			if (fish.hitRect.x / 0x1000 <= CATCH_X)
			{
				catchFish(fish);
			}
		}

		private void loseFish(string message)
		{
			hookedFish_.actionState = Fish.ACTION_STATE_ESCAPE;
			hookedFish_ = null;
			tension_ = 0;
			resetLure();
			showMessage(message);
			proExeNum_ = PRO_READY;
		}

		/** 釣り上げ：図鑑（釣った数・最大の大きさ・NEW）、道具の経験値、プレイポイント。カードは箱へ */
		private void catchFish(Fish fish)
		{
			// The object leaves the list before rewards are given. A card box gives its card and
			// ends in the result screen.
			fishes_.Remove(fish);
			hookedFish_ = null;
			tension_ = 0;
			resetLure();
			if (fish.fishType == Fish.FISH_TYPE_CARD_OBJ)
			{
				int slot = cardSlot_[fish];
				int cardType = chip_.fishingAreaCardList[slot];
				cardSlot_.Remove(fish);
				ap_.player.addCard(cardType, 1);
				clearCardSlot(slot);
				result_ = new string[] { ap_.cardList[cardType].name, "钓到了卡片！" };
				proExeNum_ = PRO_RESULT;
				return;
			}
			int id = fish.fishState[Fish.STATE_ID];
			int size = fish.fishState[Fish.STATE_SIZE];
			int[] book = ap_.player.fishPictureBook[id];
			string note = string.Empty;
			// A first catch sets the NEW flag. Otherwise a size above the stored maximum earns the
			// record note. The count and the maximum are updated in both cases.
			if (book[Player.FISHING_NUM] == 0)
			{
				book[Player.FISHING_NEW_ICON] = AppData.YES;
				note = "新登录到图鉴了！";
			}
			else if (book[Player.FISHING_MAX_SIZE] < size)
			{
				note = "最大纪录！";
			}
			book[Player.FISHING_NUM]++;
			if (book[Player.FISHING_MAX_SIZE] < size)
			{
				book[Player.FISHING_MAX_SIZE] = size;
			}
			// The best owned item of every gear type gains the fish's experience.
			for (int type = 0; type < Item.TYPE_ALL_NUM; type++)
			{
				int[] best = getBestItem(type);
				if (best != null)
				{
					ap_.player.itemList[type][best[0]][Item.EXP] += fish.mainExp;
				}
			}
			ap_.updatePlayPoint();
			result_ = new string[] { fish.name, size + "cm", note };
			proExeNum_ = PRO_RESULT;
		}

		/** 釣ったカードを、つながっている釣り場のマス全部から消す */
		private void clearCardSlot(int slot)
		{
			// Every fishing-area chip connected to this one holds the same card list, so the slot
			// is cleared in each of them.
			chip_.fishingAreaCardList[slot] = AppData.ERR_NUM;
			FieldMapManager map = ap_.fieldMapMana;
			List<object> list = new List<object>();
			map.searchEqualDefTypeChip(list, MapChip2.DEF_TYPE_FISHING_AREA, chip_.connectID, chip_.Apos.x, chip_.Apos.y);
			map.initSearchFlag();
			for (int i = 0; i < list.Count; i++)
			{
				((MapChip2)list[i]).fishingAreaCardList[slot] = AppData.ERR_NUM;
			}
		}

		/** 魚たちを動かす。ルアーを追う魚は一匹だけ（lockOnState） */
		private void processFishes(Fish except)
		{
			// Lock-on is computed once before the loop. The first fish that finds the lure raises
			// it to FIND, so later fish in the same pass cannot find it too.
			int lockOn = getLockOnState();
			for (int i = 0; i < fishes_.Count; i++)
			{
				Fish fish = fishes_[i];
				if (fish == except)
				{
					continue;
				}
				if (lockOn == Fish.LOCK_ON_STATE_NONE && findLure(fish))
				{
					lockOn = Fish.LOCK_ON_STATE_FIND;
				}
				fish.process(this, lure_, lockOn);
			}
		}

		private int getLockOnState()
		{
			int state = Fish.LOCK_ON_STATE_NONE;
			for (int i = 0; i < fishes_.Count; i++)
			{
				int a = fishes_[i].actionState;
				// Any fish that is eating or hooked returns BITE at once. Any fish that is
				// noticing or chasing the lure gives FIND. Otherwise the result is NONE.
				if (a == Fish.ACTION_STATE_EAT || a == Fish.ACTION_STATE_MOTION_EAT || a == Fish.ACTION_STATE_HIT || a == Fish.ACTION_STATE_FISH_ON)
				{
					return Fish.LOCK_ON_STATE_BITE;
				}
				if (a == Fish.ACTION_STATE_LURE_FIND || a == Fish.ACTION_STATE_QUESTION_WAIT || a == Fish.ACTION_STATE_QUESTION_PURSUITE ||
					a == Fish.ACTION_STATE_PURSUITE || a == Fish.ACTION_STATE_START_EAT)
				{
					state = Fish.LOCK_ON_STATE_FIND;
				}
			}
			return state;
		}

		/**
		 * 泳いでいる魚が、見える所（viewArea＋ルアーの力、ボーナス週は1.5倍）で動くルアーを見つける。
		 * 餌の数が好み（foodLowerLimit～foodUpperLimit）でなければ疑って寄ってこない
		 */
		private bool findLure(Fish fish)
		{
			// Only free real fish can find the lure, only while it is underwater and moving, and
			// only when lureFindTime_ is negative.
			if (proExeNum_ != PRO_LURE || fish.fishType != Fish.FISH_TYPE_FISH || fish.actionState != Fish.ACTION_STATE_FREE ||
				lure_.lureMoveState == 0 || 0 <= fish.lureFindTime_)
			{
				return false;
			}
			// A fish that doubted the bait ignores the lure until its foodDoubtTime reaches 40.
			if (fish.foodDoubtFlag == AppData.YES && fish.foodDoubtTime < FOOD_DOUBT_WAIT)
			{
				return false;
			}
			// Example: view 40 plus lure skill 6 gives 46 pixels. The bonus-week rate is then
			// applied as a percentage.
			int length = fish.viewArea + lureSkill_;
			if (fish.isBonusWeek(ap_.player.getWeek()))
			{
				length = length * Fish.BONUS_WEEK_RATE / 100;
			}
			fish.lureFindLength = length;
			Vector2D a = fish.hitRect.getCenter();
			Vector2D b = lure_.hitRect.getCenter();
			int dx = (a.x - b.x) / 0x1000;
			int dy = (a.y - b.y) / 0x1000;
			if (length < MyCanvas.sqrt(dx * dx + dy * dy))
			{
				return false;
			}
			int food = ap_.player.itemLure_.lureUseFood;
			// If the bait count is outside the fish's range, the fish doubts it and restarts its
			// doubt timer.
			if (food < fish.foodLowerLimit || fish.foodUpperLimit < food)
			{
				fish.foodDoubtFlag = AppData.YES;
				fish.foodDoubtTime = 0;
				return false;
			}
			fish.foodDoubtFlag = AppData.NO;
			fish.actionState = Fish.ACTION_STATE_LURE_FIND;
			return true;
		}

		/** obj から竿の下の水面（岸）へ向かう speed の速さの向き */
		private Vector2D getReelVector(ObjectBase obj, int speed)
		{
			// The target is x 0 at the surface level, and the result has the length of speed.
			// Example: 30 pixels out and 40 below at speed 6144 gives (-3686, -4915).
			int dx = -obj.hitRect.x / 0x1000;
			int dy = (SURFACE_OF_THE_WATER - obj.hitRect.y) / 0x1000;
			int length = MyCanvas.sqrt(dx * dx + dy * dy);
			// At the target, a zero vector is returned, which also avoids dividing by zero.
			if (length == 0)
			{
				return new Vector2D(0, 0);
			}
			return new Vector2D(dx * speed / length, dy * speed / length);
		}

		private void setLurePos(int x, int y)
		{
			lure_.hitRect.x = x;
			lure_.hitRect.y = y;
			// Placing the lure also stops it.
			lure_.speed.setPos(0, 0);
			lure_.upDataPos(true);
		}

		/** ルアーを竿先に戻す */
		private void resetLure()
		{
			lure_.lureMoveState = 0;
			reelCount_ = 0;
			setLurePos(ROD_TIP_X * 0x1000, ROD_TIP_Y * 0x1000);
			fishPlayer_.drawInfo.animeState = PLAYER_ANIME_STAND;
		}

		private void showMessage(string message)
		{
			message_ = message;
			messageCount_ = MESSAGE_FRAME;
		}

		/** ルアー（投げる前は投げる位置）が画面の真ん中あたりに来るように */
		private void updateCamera(int w)
		{
			int viewW = w - SHORE_SCREEN_X;
			// The target centres the aim (or the lure) in the view right of the shore, clamped to
			// the map. The camera moves a quarter of the gap each frame; a gap of 40 moves it 10.
			int target = (proExeNum_ == PRO_READY ? aimX_ : lure_.hitRect.x / 0x1000) - viewW / 2;
			target = AppData.clamp(target, 0, AppData.clampMin(maxLength - viewW, 0));
			camX_ += (target - camX_) / 4;
		}

		//--------------------------------------------------
		// タッチ
		//--------------------------------------------------

		/** VALUE_SELECT：投げる位置（AIM_TOUCH_W ごとの番号） */
		public int getTouchValue(int type, int index)
		{
			// The low 16 bits carry the index and are stripped before the type is compared.
			type &= ~0xffff;
			if (type == GameView.VALUE_SELECT)
			{
				// The aim maps to its 16-pixel touch column, and setTouchValue puts the aim at
				// that column's centre. Example: column 5 gives 88.
				return aimX_ / AIM_TOUCH_W;
			}
			return 0;
		}

		public void setTouchValue(int type, int value)
		{
			type &= ~0xffff;
			if (type == GameView.VALUE_SELECT && proExeNum_ == PRO_READY)
			{
				aimX_ = AppData.clamp(value * AIM_TOUCH_W + AIM_TOUCH_W / 2, AIM_MIN, maxLength - AIM_STEP);
			}
			else if (type == GameView.VALUE_KEY)
			{
				// The key value is a bit index into the key mask.
				gc_.keyClick(1 << value);
			}
		}

		//--------------------------------------------------
		// 描画
		//--------------------------------------------------

		public void draw(Graphics g)
		{
			GameView view = GameView.getInstance();
			int w = view.getGameWidth();
			int h = view.getGameHeight();
			int waterH = MAP_H * FISH_AREA_MAP_CHIP_SIZE;
			updateCamera(w);

			gc_.setOffsetPos(0, 0);
			gc_.setColor(g, 176, 220, 255);
			gc_.fillRect(g, 0, 0, w, h);
			Image back = getAreaImage();
			if (back != null)
			{
				gc_.drawImage(g, back, 0, 0);
			}

			// The map's origin is the shore at water level, shifted left by the camera.
			gc_.setOffsetPos(SHORE_SCREEN_X - camX_, WATER_SCREEN_Y);
			// 岸と水
			gc_.setColor(g, 150, 120, 80);
			gc_.fillRect(g, -SHORE_SCREEN_X - w, 0, SHORE_SCREEN_X + w, h);
			gc_.setColor(g, 70, 130, 200);
			gc_.fillRect(g, 0, 0, maxLength, waterH);
			gc_.setColor(g, 120, 100, 70);
			gc_.fillRect(g, 0, waterH, maxLength + w, h);
			for (int y = 0; y < MAP_H; y++)
			{
				for (int x = 0; x < MAP_W; x++)
				{
					if (fishAreaMap[y][x] == LINE_TYPE_FLOOR)
					{
						gc_.setColor(g, 160, 140, 90);
						gc_.fillRect(g, x * FISH_AREA_MAP_CHIP_SIZE, y * FISH_AREA_MAP_CHIP_SIZE, FISH_AREA_MAP_CHIP_SIZE, FISH_AREA_MAP_CHIP_SIZE);
					}
					else if (fishAreaMap[y][x] == LINE_TYPE_RECT)
					{
						gc_.setColor(g, 110, 110, 110);
						gc_.fillRect(g, x * FISH_AREA_MAP_CHIP_SIZE, y * FISH_AREA_MAP_CHIP_SIZE, FISH_AREA_MAP_CHIP_SIZE, FISH_AREA_MAP_CHIP_SIZE);
					}
				}
			}

			for (int i = 0; i < fishes_.Count; i++)
			{
				fishes_[i].draw(g);
			}
			fishPlayer_.drawAnime(g, ap_.getCommonImg(), AppData.fishManAnime[fishPlayer_.drawInfo.animeState]);

			if (proExeNum_ == PRO_READY)
			{
				// 投げる位置
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
				gc_.drawLine(g, aimX_ - 4, -6, aimX_, 0);
				gc_.drawLine(g, aimX_ + 4, -6, aimX_, 0);
			}
			else
			{
				// 糸とルアー
				int lx = lure_.drawInfo.x + LURE_SIZE / 2;
				int ly = lure_.drawInfo.y;
				gc_.setColor(g, tensionColor());
				gc_.drawLine(g, ROD_TIP_X, ROD_TIP_Y, lx, ly);
				gc_.setColor(g, 240, 200, 40);
				gc_.fillRect(g, lure_.drawInfo.x, lure_.drawInfo.y, LURE_SIZE, LURE_SIZE);
			}
			gc_.setOffsetPos(0, 0);

			drawStatus(g, w, WATER_SCREEN_Y + waterH + 6);

			if (proExeNum_ == PRO_READY)
			{
				// 水を触ると、そこへ投げる
				int first = camX_ / AIM_TOUCH_W;
				// Touch columns are registered only for the visible range, and none past the map's
				// last column.
				int last = AppData.clampMax((camX_ + w) / AIM_TOUCH_W, (maxLength - 1) / AIM_TOUCH_W);
				for (int i = first; i <= last; i++)
				{
					GameView.addTouch(g, GameView.ID_LIST, SHORE_SCREEN_X - camX_ + i * AIM_TOUCH_W, WATER_SCREEN_Y, AIM_TOUCH_W, waterH, GameView.VALUE_SELECT | i);
				}
			}
			else if (proExeNum_ == PRO_LURE || proExeNum_ == PRO_FIGHT)
			{
				// Registers a minimum-priority select-key touch, so a tap reels.
				GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SELECT, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
			}
			else if (proExeNum_ == PRO_RESULT)
			{
				drawResult(g);
			}
			else if (proExeNum_ == PRO_MENU)
			{
				ap_.drawMenu(g);
			}
		}

		/** 上：釣り場の名前と餌。下：操作の案内、糸の張り、お知らせ */
		private void drawStatus(Graphics g, int w, int y)
		{
			gc_.setColor(g, 40, 60, 90);
			gc_.fillRect(g, 0, FieldMapManager.VIEW_Y, w, 18);
			gc_.setColor(g, Graphics.WHITE);
			gc_.drawString(g, areaName_, 6, FieldMapManager.VIEW_Y + 2);
			gc_.drawAnchorString(g, "饵料 " + ap_.player.getFoodsNum() + "  鱼饵 " + ap_.player.itemLure_.lureUseFood, 0, FieldMapManager.VIEW_Y + 2, w - 6, 0, MyCanvas.ANCHOR_RIGHT);

			gc_.setColor(g, Graphics.WHITE);
			string guide = string.Empty;
			if (proExeNum_ == PRO_READY)
			{
				guide = "←→:位置  ↑↓:鱼饵  决定:抛竿";
			}
			else if (proExeNum_ == PRO_LURE)
			{
				guide = biteFish_ != null ? "！ 按决定键" : "决定:收线";
			}
			else if (proExeNum_ == PRO_FIGHT)
			{
				guide = "决定:收线";
				gc_.setColor(g, 60, 60, 60);
				gc_.fillRect(g, 6, y + 18, w - 12, 6);
				gc_.setColor(g, tensionColor());
				// The bar's width is proportional to tension and capped at full width.
				gc_.fillRect(g, 6, y + 18, (w - 12) * AppData.clampMax(tension_, tensionMax_) / tensionMax_, 6);
				gc_.setColor(g, Graphics.WHITE);
			}
			gc_.drawString(g, guide, 6, y);
			if (0 < messageCount_)
			{
				gc_.setColor(g, 255, 230, 60);
				gc_.drawString(g, message_, 6, y + 28);
			}
		}

		/** 糸の色（張るほど赤） */
		private int tensionColor()
		{
			// Example: tension 50 of 100 gives rate 127, a colour of red 127 and green 128.
			int rate = tension_ * 255 / tensionMax_;
			return Graphics.getColorOfRGB(AppData.clampMax(rate, 255), 255 - AppData.clampMax(rate, 255), 60);
		}

		private void drawResult(Graphics g)
		{
			int lineH = 16;
			// The window grows 16 pixels per result line.
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, "钓到了！", 180, 40 + result_.Length * lineH, 0, null);
			int bar = ap_.getCommonImg(AppData.COMMON_IMG_SYSTEM_WINDOW_BAR).getHeight();
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			for (int i = 0; i < result_.Length; i++)
			{
				gc_.drawAnchorString(g, result_[i], pos[0], pos[1] + bar + 12 + i * lineH, 180, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			}
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SELECT, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/**
		 * 釣り場パック（RSRES_FISHING_AREA）の背景。readFileList.txt の並びは釣り場の種類の番号順。
		 * 初めて使う時に一度だけ読む
		 */
		private Image getAreaImage()
		{
			if (areaImg_ == null)
			{
				// The pack is read on first use, and the inflater is closed even if loading
				// throws.
				JarInflater ji = new JarInflater(RecordStore.readRecord(AppData.RS_RESOURCE, AppData.RSRES_FISHING_AREA));
				try
				{
					areaImg_ = MyConnection.loadImageArray(ji, StringUtil.loadStringArray(ji, "readFileList.txt", true));
				}
				finally
				{
					ji.close();
				}
			}
			// Returns null when there is no chip or no image for this area type; draw then skips
			// the background.
			if (chip_ == null || areaImg_.Length <= chip_.fishingAreaType)
			{
				return null;
			}
			return areaImg_[chip_.fishingAreaType];
		}
	}
}
