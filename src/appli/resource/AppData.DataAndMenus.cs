/*
 * The third part of AppData: the constants and tables the game shares (form ids, soft labels,
 * the string table STRTBL and its STR_ rows, record stores and their records, save layouts,
 * sounds, images, animations, fixed events), the singleton and its start-up, the system save
 * defaults, the game saves (two auto and two record slots), the in-game main menu and system menu
 * (save, settings, how to play, net ranking, back to title), the fixed events, play points and
 * high scores, and small drawing and geometry helpers.
 *
 * Game save record (RS_SYSTEM, RSSYS_AUTO1 + slot or RSSYS_SAVE1 + slot): a Property built from
 * defSave*: ints SAVEI_*, lngs SAVEL_*, strs SAVES_*, bins[SAVEB_MAP] = the map stream written by
 * FieldMapManager.save, bins[SAVEB_GAME] = the player, fixed events, menu new marks, card shop
 * stock and research prices (writeGameData).
 */
using System;
using System.Collections.Generic;
using bririlin.unity.form;
using form;
using mySystem.common;
using mySystem.io;
using mySystem.lib.geom;
using mySystem.resource;
using mySystem.surface;
using mySystem.ui;
using mySystem.util;
using appli.obj;
using appli.script;
using appli.surface;

namespace appli.resource
{
	public partial class AppData
	{
		//--------------------------------------------------
		// 基本
		//--------------------------------------------------
		public const int YES = 0;						// SubForm の「是」(result_ 0) と同じ値
		/// <summary>
		/// Flag arrays store these ints, and YES is 0. An int array that was only zero-filled would
		/// therefore read as all YES, which is why Player fills its flag lists with NO explicitly.
		/// </summary>
		public const int NO = 1;
		/// <summary>
		/// Marks "none" in index-like fields, such as an unopened work type or an empty save date.
		/// </summary>
		public const int ERR_NUM = -1;

		public const int APPLI_VERSION = 101;			// 1.01
		/** マイナーバージョン(APPLI_VERSION % 100)ごとのリソースのバージョン */
		public static int[] APPLI_VERSION_RESOURCE = { 0, 1 };

		/// <summary>
		/// Read once from Config when the type is first used.
		/// </summary>
		public static bool DEBUG_PRINT = Config.PRINT;
		public static bool DEBUG_INFO = Config.DEBUG;
		public const int DEBUG_PRO_INIT = 0;
		public const int DEBUG_FLAG_ALL_NUM = 4;

		public const int REGIST_WAIT = 5;				// 登録後、次の登録まで起動回数

		//--------------------------------------------------
		// フォーム
		//--------------------------------------------------
		public const int FORMID_BOOT = 0;				// MyCanvas.forms_ の番号と同じ
		/// <summary>
		/// _init takes the title form as gc_.forms_[FORMID_TITLE], so these values must follow the
		/// order of the forms array.
		/// </summary>
		public const int FORMID_TITLE = 1;
		public const int FORMID_GAME = 2;
		public const int FORMID_SUB = 3;
		public const int FORMID_RANK = 4;

		//--------------------------------------------------
		// ソフトキー
		//--------------------------------------------------
		public const int SOFT_NONE = 0;
		/// <summary>
		/// Indexes into softLabels_. SOFT_NONE has an empty label, so isPushSoftLabel always
		/// returns false for it.
		/// </summary>
		public const int SOFT_MODORU = 1;
		public const int SOFT_SAVE = 2;
		public const int SOFT_SITE = 3;
		/** 「返回」は Android の戻るキーが探すラベル */
		public static string[] softLabels_ = { string.Empty, "返回", "记录", "网站" };

		//--------------------------------------------------
		// タッチ値の種類（上位16ビット）
		//--------------------------------------------------
		public const int TOUCH_ALL = unchecked((int)0xFFFF0000);
		/// <summary>
		/// Drawing code builds touch ids as kind | index. For example TOUCH_MENU_LIST | 3 is
		/// 0x40003, and masking with TOUCH_ALL gets back 0x40000.
		/// </summary>
		public const int TOUCH_SELECT = 0x20000;
		public const int TOUCH_LIST = 0x30000;
		private const int TOUCH_KEY = 0x10000;
		private const int TOUCH_MENU_LIST = 0x40000;
		private const int TOUCH_GAME_SPEED = 0x70000;
		private const int TOUCH_BGM_VOLUME = 0x80000;
		private const int TOUCH_SE_VOLUME = 0x90000;
		private const int TOUCH_USE_VIB = 0xC0000;

		//--------------------------------------------------
		// レコードストア
		//--------------------------------------------------
		public const int RS_SYSTEM = 0;
		public const int RS_RESOURCE = 1;				// RecordStore がリソースパックとして読む

		/// <summary>
		/// Record ids inside RS_SYSTEM: 0 is the system save, 1 and 2 are the auto slots, 3 and 4
		/// the record slots, so RSSYS_SAVE2 is RSSYS_SAVE1 + 1.
		/// </summary>
		public const int RSSYS_SYSSAVE = 0;
		public const int RSSYS_AUTO1 = 1;				// +slot (2つ)
		public const int RSSYS_SAVE1 = 3;				// +slot (2つ)
		public const int RSSYS_SAVE2 = 4;

		/** リソースパック（Resources/Data/<名前>.bytes）、RSRES_* の順 */
		public const int RSRES_MAP = 0;
		public const int RSRES_HUMAN = 1;
		public const int RSRES_VEHICLE = 2;
		public const int RSRES_FISHING_AREA = 3;
		public const int RSRES_FISH = 4;
		public const int RSRES_COM = 5;
		public const int RSRES_SOUND = 6;
		public const int RSRES_XLS = 7;
		public const int RSRES_TITLE = 8;
		/// <summary>
		/// Must follow the RSRES_* order, because a resource id is used as an index into this list;
		/// _init hands it to RecordStore before any pack is read.
		/// </summary>
		private static readonly string[] RESOURCE_FILES = { "map", "human", "vehicle", "fishingarea", "fish", "common", "sound", "xls", "title" };

		//--------------------------------------------------
		// システムセーブ（sysSave_）
		//--------------------------------------------------
		public const int SYSSAVEI_VER = 0;
		public const int SYSSAVEI_REGIST_WAIT = 1;
		public const int SYSSAVEI_CURRENT_SAVE = 2;
		/// <summary>
		/// Slot dates sit next to each other (auto at 3 and 4, record at 5 and 6), so a date is
		/// found as base + slot. The value uses the same year*48 + month*4 + week encoding that
		/// saveGame writes.
		/// </summary>
		public const int SYSSAVEI_AUTO1_DATE = 3;		// +slot、日付 = 年*48+月*4+週、-1 = なし
		public const int SYSSAVEI_SAVE1_DATE = 5;		// +slot
		public const int SYSSAVEI_SAVE2_DATE = 6;
		public const int SYSSAVEI_FPS_MAX = 7;
		/// <summary>
		/// defSysSaveI_ starts this at 999 while the FPS maximum and average start at 0.
		/// </summary>
		public const int SYSSAVEI_FPS_MIN = 8;
		public const int SYSSAVEI_FPS_AVE = 9;
		private const int SYSSAVEI_ALL_NUM = 10;

		private const int SYSSAVEL_LOCAL_HIGHSCORE = 0;
		private const int SYSSAVEL_LOOK_HIGHSCORE = 1;
		private const int SYSSAVEL_NET_HIGHSCORE = 2;
		private const int SYSSAVEL_ALL_NUM = 3;

		/// <summary>
		/// Names sit at 0 to 3 and money at 4 to 7, with money kept as decimal text that
		/// drawSystemMenu parses with long.Parse. SYSSAVES_ERROR holds the last 1024 characters of
		/// addLog.
		/// </summary>
		public const int SYSSAVES_AUTO1_NAME = 0;		// +slot
		public const int SYSSAVES_SAVE1_NAME = 2;		// +slot
		public const int SYSSAVES_SAVE2_NAME = 3;
		public const int SYSSAVES_AUTO1_MONEY = 4;		// +slot
		public const int SYSSAVES_SAVE1_MONEY = 6;		// +slot
		public const int SYSSAVES_SAVE2_MONEY = 7;
		public const int SYSSAVES_ERROR = 8;
		private const int SYSSAVES_ALL_NUM = 9;

		public const int SETTING_SAVE_START_STAMP = 20150224;
		public const int SETTING_SAVE_END_STAMP = 42205102;

		public Property[] defSysSaveP_ = null;
		/// <summary>
		/// Ten entries, in SYSSAVEI_* order. The four slot dates start at -1, which is how
		/// drawSystemMenu recognises an empty slot.
		/// </summary>
		public int[] defSysSaveI_ = { APPLI_VERSION, 0, 0, -1, -1, -1, -1, 0, 999, 0 };
		public long[] defSysSaveL_ = new long[SYSSAVEL_ALL_NUM];
		/// <summary>
		/// Nine entries, in SYSSAVES_* order; the money texts default to "0", so long.Parse gets a
		/// number.
		/// </summary>
		public string[] defSysSaveS_ = { string.Empty, string.Empty, string.Empty, string.Empty, "0", "0", "0", "0", string.Empty };
		public byte[][] defSysSaveB_ = { new byte[0] };

		/** systemSettingInfo_ */
		public const int SYSTEM_VERSION_INFO = 0;
		public const int SYSTEM_FIRST_BOOT_CHECK = 1;
		public const int SYSTEM_SE_VOLUME = 2;			// 0～5
		public const int SYSTEM_BGM_VOLUME = 3;			// 0～5
		public const int SYSTEM_GAME_SPEED = 4;			// 0 普通、1 高速
		public const int SYSTEM_USE_VIB = 5;			// 0 なし、1 あり
		public const int SYSTEM_CM_ID = 6;
		public const int SYSTEM_NEXT_REGIST_CHECK_NUM = 7;
		public const int SYSTEM_ENDING_ALREADY = 8;
		public const int SYSTEM_ALL_NUM = 9;
		/// <summary>
		/// changeConfig and the touch arrows clamp volumes to 0 through 5; initSystemInfo starts
		/// both volumes at 3.
		/// </summary>
		private const int VOLUME_MAX = 5;
		private const int VOLUME_DEF = 3;

		/** systemSettingString_ */
		public const int SYSTEMSTR_HIGHSCORE_NAME = 0;
		public const int SYSTEMSTR_PLAY_NAME = 1;
		/// <summary>
		/// newGame reads SYSTEMSTR_ED_CARDS as comma-separated card counts in card-type order, and
		/// SYSTEMSTR_ED_STOCK_MAX as four comma-separated maxima (food, materials, cards, money).
		/// Both are used only when SYSTEM_ENDING_ALREADY is 1.
		/// </summary>
		public const int SYSTEMSTR_ED_CARDS = 2;
		public const int SYSTEMSTR_ED_STOCK_MAX = 3;
		public const int SYSTEMSTR_ALL_NUM = 4;

		//--------------------------------------------------
		// ゲームセーブ（save_）
		//--------------------------------------------------
		public const int SAVEI_YEAR = 0;				// 0～
		public const int SAVEI_MONTH = 1;				// 0～11
		public const int SAVEI_WEEK = 2;				// 0～3
		public const int SAVEI_CURSOR_X = 3;
		public const int SAVEI_CURSOR_Y = 4;
		/// <summary>
		/// Player's clamp and addCard methods read these maxima through save_, so save_ must exist
		/// before those calls.
		/// </summary>
		public const int SAVEI_FOOD_STOCK_MAX = 5;
		public const int SAVEI_WORK_STOCK_MAX = 6;
		public const int SAVEI_CARD_STOCK_MAX = 7;
		private const int SAVEI_ALL_NUM = 8;

		/// <summary>
		/// saveGame writes the money here as a copy. loadGame restores money from the SAVEB_GAME
		/// stream instead.
		/// </summary>
		public const int SAVEL_MONEY = 0;
		public const int SAVEL_MONEY_STOCK_MAX = 1;

		public const int SAVES_NAME = 0;

		/// <summary>
		/// bins[0] holds the map stream and bins[1] the game stream; saveGame fills them in this
		/// order.
		/// </summary>
		private const int SAVEB_MAP = 0;
		private const int SAVEB_GAME = 1;

		private const int DEF_FOOD_STOCK_MAX = 300;
		private const int DEF_WORK_STOCK_MAX = 300;
		private const int DEF_CARD_STOCK_MAX = 20;
		private const long DEF_MONEY_STOCK_MAX = 99999999L;
		/// <summary>
		/// newGame adds these through Player's add methods after any ending carry-over has raised
		/// the maxima, so the money cap is the raised one.
		/// </summary>
		private const int START_MONEY = 500000;
		private const int START_FOOD = 50;
		private const int START_WORK_POINT = 100;

		public static Property[] defSaveP_ = null;
		/// <summary>
		/// Eight entries in SAVEI_* order; initGameData and loadGame both build save_ from these
		/// default arrays.
		/// </summary>
		public static int[] defSaveI_ = { 0, 0, 0, 0, 0, DEF_FOOD_STOCK_MAX, DEF_WORK_STOCK_MAX, DEF_CARD_STOCK_MAX };
		public static long[] defSaveL_ = { 0L, DEF_MONEY_STOCK_MAX };
		public static string[] defSaveS_ = { string.Empty };
		public static byte[][] defSaveB_ = { new byte[0], new byte[0] };

		//--------------------------------------------------
		// プレイポイント（playPoint、最高記録）
		//--------------------------------------------------
		public const int PLAY_POINT_TITLE_ALL_OK = 0;	// 全称号を取った週（0 = まだ）
		/// <summary>
		/// Indexes into playPoint. raisePlayPoint only ever raises these values, so they hold bests
		/// across games.
		/// </summary>
		public const int PLAY_POINT_MAX_GUEST = 1;
		public const int PLAY_POINT_OPEN_PANEL_NUM = 2;
		public const int PLAY_POINT_OPEN_TOUR_NUM = 3;
		public const int PLAY_POINT_OPEN_DISH = 4;
		public const int PLAY_POINT_OPEN_WORK = 5;
		public const int PLAY_POINT_OPEN_FISH_NUM = 6;
		public const int PLAY_POINT_OPEN_HARVEST = 7;
		public const int PLAY_POINT_OPNE_SERVICE = 8;
		public const int PLAY_POINT_OPEN_RESEARCH = 9;
		public const int PLAY_POINT_FISH_NUM = 10;
		public const int PLAY_POINT_MAX_FISH_SIZE = 11;
		public const int PLAY_POINT_ALL_NUM = 12;

		//--------------------------------------------------
		// サウンド（bgmlist.txt / selist.txt の行番号）
		//--------------------------------------------------
		public const int BGM_TITLE = 0;
		public const int BGM_MAP = 1;
		public const int BGM_FISHING = 2;
		public const int BGM_PRADE = 3;

		public const int SE_7 = 0;
		public const int SE_CARD_EFFECT = 1;
		public const int SE_FOOD_THROW = 2;

		//--------------------------------------------------
		// 画像（各パックの readFileList.txt の行番号）
		//--------------------------------------------------
		public const int COMMON_IMG_ALL_INFO_WINDOW = 0;
		public const int COMMON_IMG_BAIT_BACK = 1;
		public const int COMMON_IMG_BALLOON = 2;
		public const int COMMON_IMG_COMMON = 3;
		public const int COMMON_IMG_COOLER_BOX = 4;
		public const int COMMON_IMG_CURSOR_NO = 5;
		public const int COMMON_IMG_FISH_ICON = 6;
		public const int COMMON_IMG_FISH_INFO_WINDOW = 7;
		public const int COMMON_IMG_FUN_LIST = 8;
		public const int COMMON_IMG_HAPPY_BACK = 9;
		public const int COMMON_IMG_HARVEST_ICON = 10;
		public const int COMMON_IMG_MAIN_MENU = 11;
		public const int COMMON_IMG_MENU_ICON = 12;
		public const int COMMON_IMG_MENU_LIST = 13;
		public const int COMMON_IMG_MINI_MENU_00 = 14;
		public const int COMMON_IMG_NEW_ICON = 15;
		public const int COMMON_IMG_PARAM_ICON = 16;
		public const int COMMON_IMG_SAVE_LOAD = 17;
		public const int COMMON_IMG_SELECT_PANEL = 18;
		public const int COMMON_IMG_SUB_MENU = 19;
		public const int COMMON_IMG_SYSTEM_WINDOW_BAR = 20;
		public const int COMMON_IMG_USE_CARD_2 = 21;
		public const int COMMON_IMG_WORK_END = 22;
		public const int COMMON_IMG_WORKER_FLAME = 23;

		public const int TITLE_IMA_TITLE = 0;
		public const int TITLE_IMA_SET = 1;
		public const int TITLE_IMA_LOGO = 2;
		public const int TITLE_IMA_CHARA = 3;

		/// <summary>
		/// Fish image 0 is the fish sheet that ObjectBase.drawAnime cuts cells from.
		/// </summary>
		public const int FISH_IMG_FEELING_ICON = 1;	// 0 は魚の絵
		public const int FISH_IMG_FOOD_ICON = 2;

		/** マップ画像の最後（MapChip2.drawInfo にならない1枚）：隠しチップ */
		public const int MAP_IMG_HIDE_CHIP = 51;

		//--------------------------------------------------
		// 向き（セルの隣：angleList と同じ順）
		//--------------------------------------------------
		public const int ANGLE_TOP = 0;					// 右上
		/// <summary>
		/// Index into angleList. ANGLE_RIGHT moves one cell along xi, which getIsometric turns into
		/// +STEP_X, +STEP_Y on screen, that is down and to the right.
		/// </summary>
		public const int ANGLE_RIGHT = 1;				// 右下
		public const int ANGLE_DOWN = 2;				// 左下
		public const int ANGLE_LEFT = 3;				// 左上
		/// <summary>
		/// Cell offsets { dx, dy } indexed by ANGLE_*; for example ANGLE_TOP is yi - 1.
		/// </summary>
		public static int[][] angleList = {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};

		/** drawNumImage の揃え */
		private const int ANCHOR_LEFT = 0;
		/// <summary>
		/// Any value other than RIGHT or CENTER draws left-aligned in drawNumImage.
		/// </summary>
		public const int ANCHOR_CENTER = 1;
		public const int ANCHOR_RIGHT = 2;

		//--------------------------------------------------
		// アニメ：{ 画像, x, y, u, v, w, h }
		//--------------------------------------------------
		public const int WORKER_ANIME_RIGHT_MOVE = 0;
		public const int WORKER_ANIME_LEFT_MOVE = 1;
		public const int WORKER_ANIME_HARVEST = 2;
		public const int WORKER_ANIME_HAPPY = 3;
		/// <summary>
		/// Each state has 2 frames of 16x20 from the worker sheet at v = 34, with u going up by 16
		/// per frame. The -8/-20 offsets put the frame's bottom centre on the draw point; the
		/// 22-pixel happy frame uses -22 so its bottom lines up too.
		/// </summary>
		public static int[][][] workerAnime = {
			new int[][] { new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 0, 34, 16, 20 }, new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 16, 34, 16, 20 } },
			new int[][] { new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 32, 34, 16, 20 }, new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 48, 34, 16, 20 } },
			new int[][] { new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 64, 34, 16, 20 }, new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 80, 34, 16, 20 } },
			new int[][] { new int[] { COMMON_IMG_WORKER_FLAME, -8, -22, 96, 34, 16, 22 }, new int[] { COMMON_IMG_WORKER_FLAME, -8, -20, 112, 34, 16, 20 } },
		};

		/// <summary>
		/// One state of 8 frames of 80x64, read in rows of three at v = 40, 104 and 168, with the
		/// last row holding two.
		/// </summary>
		public static int[][][] cardEffectAnime = {
			new int[][] {
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 0, 40, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 80, 40, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 160, 40, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 0, 104, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 80, 104, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 160, 104, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 0, 168, 80, 64 },
				new int[] { COMMON_IMG_USE_CARD_2, 0, -20, 80, 168, 80, 64 },
			},
		};

		private const int PLAYER_ANIME_ID_STAND = 0;
		public const int PLAYER_ANIME_ID_NO_THROW = 1;		// 餌を投げる
		/// <summary>
		/// Standing is one 32x40 frame; the throw is three frames to the right of it at v = 80.
		/// </summary>
		public static int[][][] fishManAnime = {
			new int[][] { new int[] { COMMON_IMG_BAIT_BACK, 0, 0, 0, 80, 32, 40 } },
			new int[][] { new int[] { COMMON_IMG_BAIT_BACK, 0, 0, 32, 80, 32, 40 }, new int[] { COMMON_IMG_BAIT_BACK, 0, 0, 64, 80, 32, 40 }, new int[] { COMMON_IMG_BAIT_BACK, 0, 0, 96, 80, 32, 40 } },
		};

		/** 魚：[大きさ][動き] = セル番号の並び */
		public const int FISH_ANIME_ID_SIZE_S = 0;
		public const int FISH_ANIME_ID_SIZE_M = 1;
		public const int FISH_ANIME_ID_SIZE_L = 2;
		public const int FISH_ANIME_ID_SIZE_LL = 3;
		public const int FISH_ANIME_ID_BRIRILIN = 4;
		public const int FISH_ANIME_LEFT_MOVE = 0;
		public const int FISH_ANIME_RIGHT_MOVE = 1;
		public const int FISH_ANIME_LEFT_GO_BITE = 2;
		public const int FISH_ANIME_RIGHT_GO_BITE = 3;
		public const int FISH_ANIME_LEFT_MOVE_BITE = 4;
		public const int FISH_ANIME_RIGHT_MOVE_BITE = 5;
		/// <summary>
		/// Animation ID i uses cells 12*i through 12*i+11 of the fish sheet.
		/// </summary>
		public static int[][][] fishAnime = {
			makeFishAnime(0), makeFishAnime(1), makeFishAnime(2), makeFishAnime(3), makeFishAnime(4),
		};

		/** 大きさごとに12セル：左泳ぎ2、右泳ぎ2、左食いつき2、右食いつき2、左で暴れ2、右で暴れ2 */
		private static int[][] makeFishAnime(int size)
		{
			// Example: size 2 (L) gives b = 24, so FISH_ANIME_RIGHT_GO_BITE (row 3) plays cells 30
			// and 31.
			int b = size * 12;
			return new int[][] {
				new int[] { b + 0, b + 1 },
				new int[] { b + 2, b + 3 },
				new int[] { b + 4, b + 5 },
				new int[] { b + 6, b + 7 },
				new int[] { b + 8, b + 9 },
				new int[] { b + 10, b + 11 },
			};
		}

		//--------------------------------------------------
		// 描画
		//--------------------------------------------------
		public const int ARROW_TYPE_S = 0;
		public const int ARROW_TYPE_M = 1;
		public const int MOVE_LR_ARROW_LEFT = 0;
		public const int MOVE_LR_ARROW_RIGHT = 1;
		public const int MOVE_LR_ARROW_LR = 2;
		public const int MOVE_TB_ARROW_TOP = 0;
		public const int MOVE_TB_ARROW_BOTTOM = 1;
		public const int MOVE_TB_ARROW_TB = 2;

		public const int WINDOW_TYPE_NORMAL = 0;
		public const int WINDOW_TYPE_TALK = 1;
		public const int WINDOW_TYPE_INFO = 2;
		public const int WINDOW_TYPE_INFO_ADD_SCROLLBAR = 3;
		public const int WINDOW_TYPE_NEWS = 4;

		public static float FILL_MARGIN_W = 2f;
		public const int FILL_MARGIN_H = 2;

		/// <summary>
		/// Offsets of 0 to 2 pixels added to the arrow's position, read at smallLRMoveArrowCount_,
		/// so that counter has to stay between 0 and 7.
		/// </summary>
		public static int[] posTable = { 0, 0, 1, 1, 2, 1, 1, 0 };
		public static int smallLRMoveArrowCount_;
		public static int smallTBMoveArrowCount_;
		public static int KeyAnimeT_;

		/// <summary>
		/// _init sets these statics. The static drawing helpers below draw through gc_ and ap_, so
		/// they need _init to have run.
		/// </summary>
		public static MyCanvas gc_;
		public static AppData ap_;
		public static Graphics offScreenGra;
		/// <summary>
		/// _init fills every row with an empty string, so a lookup made before the table is read
		/// gives "" rather than null.
		/// </summary>
		public static string[] STRTBL;

		//--------------------------------------------------
		// メニュー
		//--------------------------------------------------
		public const int MENU_WINDOW_OPEN = 0;			// 次の proMenu で開く
		public const int MENU_MAIN_SELECT = 1;			// メイン（とサブ）メニュー選択中
		public const int MENU_INFO_FISHING_HISTORY = 2;
		public const int MENU_INFO_PICTURE_BOOK = 3;
		/// <summary>
		/// Reached only through exeMenu or startSystemMenu; inProExeNum_ then picks which screen
		/// proMenu and drawMenu run.
		/// </summary>
		private const int MENU_EXE = 4;					// inProExeNum_ の処理中

		/// <summary>
		/// Values proMenu returns. In main select it returns THIS unless closeMenu set something
		/// else during that frame.
		/// </summary>
		public const int MENU_RETURN_STATE_THIS = 0;
		public const int MENU_RETURN_STATE_EXE_MENU = 1;
		public const int MENU_RETURN_STATE_CLOSE = 2;
		public const int MENU_RETURN_STATE_WORK = 3;
		public const int MENU_RETURN_STATE_TOUR = 4;

		public const int IN_PROCESS_INIT = 0;
		public const int IN_PROCESS_END = 1;
		private const int IN_PROCESS_RESEARCH = 2;
		private const int IN_PROCESS_ITEM = 3;
		private const int IN_PROCESS_INFO = 4;
		private const int IN_PROCESS_SYSTEM = 5;

		/** メニュー項目（メインとサブで同じ番号空間、新着マークもこの番号） */
		private const int CALL_MENU_ACTION = 0;
		public const int CALL_MENU_RESEARCH = 1;
		private const int CALL_MENU_FISH = 2;
		private const int CALL_MENU_INFO = 3;
		private const int CALL_MENU_SYSTEM = 4;
		public const int CALL_MENU_ACTION_WORK = 5;
		private const int CALL_MENU_ACTION_CARD = 6;
		private const int CALL_MENU_ACTION_TOUR = 7;
		public const int CALL_MENU_ACTION_TITLE = 8;
		private const int CALL_MENU_FISH_PICTURE_BOOK = 9;
		private const int CALL_MENU_FISH_HISTORY = 10;
		public const int CALL_MENU_FISH_CHANGE_ITEM = 11;
		private const int CALL_MENU_INFO_MONEY = 12;
		private const int CALL_MENU_INFO_PLAY_POINT = 13;
		private const int CALL_MENU_SYSTEM_SAVE = 14;
		private const int CALL_MENU_SYSTEM_CONFIG = 15;
		private const int CALL_MENU_SYSTEM_MANUAL = 16;
		private const int CALL_MENU_SYSTEM_NETRANK = 17;
		private const int CALL_MENU_SYSTEM_TITLE = 18;
		private const int CALL_MENU_ALL_NUM = 19;
		private static readonly string[] CALL_MENU_NAMES = {
			"行动", "研究", "钓鱼", "信息", "系统",
			"工事", "卡片", "观光", "称号",
			"图鉴", "钓鱼记录", "道具",
			"收支报告", "游戏点数",
			"记录", "设定变更", "玩法", "Net排行榜", "前往标题",
		};
		/** 項目の親（メインは自分） */
		private static readonly int[] CALL_MENU_PARENT = {
			CALL_MENU_ACTION, CALL_MENU_RESEARCH, CALL_MENU_FISH, CALL_MENU_INFO, CALL_MENU_SYSTEM,
			CALL_MENU_ACTION, CALL_MENU_ACTION, CALL_MENU_ACTION, CALL_MENU_ACTION,
			CALL_MENU_FISH, CALL_MENU_FISH, CALL_MENU_FISH,
			CALL_MENU_INFO, CALL_MENU_INFO,
			CALL_MENU_SYSTEM, CALL_MENU_SYSTEM, CALL_MENU_SYSTEM, CALL_MENU_SYSTEM, CALL_MENU_SYSTEM,
		};
		/** COMMON_IMG_MENU_ICON の行（項目番号で引く） */
		public static int[] MENU_ICONS = { 0, 1, 2, 3, 4, 0, 0, 0, 0, 2, 2, 2, 3, 3, 4, 4, 4, 4, 4 };

		/** システムメニュー（systemMenuExeNum_） */
		private const int SYSTEM_MENU_NONE = 0;
		public const int SYSTEM_MENU_SAVE = 1;
		/// <summary>
		/// Shown after a save. It closes on select, back, or once systemFrame_ passes 40.
		/// </summary>
		private const int SYSTEM_MENU_SAVE_END = 2;
		private const int SYSTEM_MENU_CONFIG = 3;
		private const int SYSTEM_MENU_MANUAL = 4;
		private const int SYSTEM_MENU_NETRANK = 5;
		private const int SYSTEM_MENU_TITLE = 6;

		private const int CONFIG_ROW_NUM = 4;			// 速度、BGM、効果音、振動
		/// <summary>
		/// Rows visible at once in drawListWindow, which makes its window 52 + 6 * 16 = 148 pixels
		/// tall.
		/// </summary>
		private const int LIST_ROWS = 6;
		/// <summary>
		/// Step for one left or right press on the research screen; proMenu clamps the monthly
		/// amount between 0 and the research's maxMoney.
		/// </summary>
		private const int RESEARCH_STEP = 10000;

		//--------------------------------------------------
		// 文字列テーブル STRTBL の行番号（xls パックの文字列テーブル、1行1文字列、この順）
		//--------------------------------------------------
		public const int STR_ADD_COOK = 0;
		public const int STR_ADD_SAKANA = 1;
		public const int STR_ALREADY_KOUZI = 2;
		public const int STR_ANNAIZYO_HOKYU = 3;
		public const int STR_ANNAIZYO_NOUSE = 4;
		public const int STR_BUILD_INC2 = 5;
		public const int STR_CARD = 6;
		public const int STR_CARD_HASSEI = 7;
		public const int STR_CHIMEIDO = 8;
		public const int STR_CM = 9;
		public const int STR_COOK_HENKOU = 10;
		public const int STR_ERROR = 11;
		public const int STR_ERROR_HASSEI = 12;
		public const int STR_ESA_WO = 13;
		public const int STR_ESAGA = 14;
		public const int STR_ESAGA_ARIMASEN = 15;
		public const int STR_FISHING_AREA_NAMES = 16;
		public const int STR_FISHING_ZERO = 17;
		public const int STR_GA_ARIMASEN = 18;
		public const int STR_GA_TANZYOU = 19;
		public const int STR_GOUKEI = 20;
		public const int STR_HARVEST_NOTHING = 21;
		public const int STR_HARVEST_NUM = 22;
		public const int STR_HENKANASHI = 23;
		public const int STR_HENKOUSIMASUKA = 24;
		public const int STR_HIGHSCORE = 25;
		public const int STR_HIKI = 26;
		public const int STR_HOTEL = 27;
		public const int STR_I = 28;
		public const int STR_I_S = 29;
		public const int STR_I_SLA = 30;
		public const int STR_IKESU = 31;
		public const int STR_INC_SAKANA = 32;
		public const int STR_ITSUNO_RANKING = 33;
		public const int STR_IZEN_SCORE = 34;
		public const int STR_JOIN_EFFECT = 35;
		public const int STR_JOINED = 36;
		public const int STR_KAI = 37;
		public const int STR_KAIRYOU_KOUZI = 38;
		public const int STR_KANKYOU = 39;
		public const int STR_KANKYOUGA_S = 40;
		public const int STR_KAZU = 41;
		public const int STR_KETTEI = 42;
		public const int STR_KO = 43;
		public const int STR_KO_OKURAREMASITA = 44;
		public const int STR_KO_TOUNYU = 45;
		public const int STR_KOTOSI_KEKKA1 = 46;
		public const int STR_KOTOSI_KEKKA2 = 47;
		public const int STR_KOUKA_NASI = 48;
		public const int STR_KOUZI_PANEL_SENTAKU = 49;
		public const int STR_KOUZITYU = 50;
		public const int STR_KOUZITYU_NOUSE = 51;
		public const int STR_LEVEL_GA_AGARI = 52;
		public const int STR_LEVELUP = 53;
		public const int STR_LOAD_DEKIRU_DATA = 54;
		public const int STR_MAI_OKURAREMASITA = 55;
		public const int STR_MEISYOU = 56;
		public const int STR_MESSAGE_L = 57;
		public const int STR_MINSYUKU = 58;
		public const int STR_MISYUTOKU = 59;
		public const int STR_MITOUROKU = 60;
		public const int STR_MODORU = 61;
		public const int STR_MONTH = 62;
		public const int STR_MONTH_SLA_S = 63;
		public const int STR_NAMAE = 64;
		public const int STR_NEN_SYUTOKU = 65;
		public const int STR_NENKAN_RAIKYAKU = 66;
		public const int STR_NET_RANKING = 67;
		public const int STR_NEW_COOK1 = 68;
		public const int STR_NEW_COOK2 = 69;
		public const int STR_NEW_SERVICE1 = 70;
		public const int STR_NEW_SERVICE2 = 71;
		public const int STR_NEW_TOUR1 = 72;
		public const int STR_NEW_TOUR2 = 73;
		public const int STR_NEWTOUR_BUILD = 74;
		public const int STR_NEWTOUR_FISH = 75;
		public const int STR_NEWTOUR_HARVEST1 = 76;
		public const int STR_NEWTOUR_HARVEST2 = 77;
		public const int STR_NEWTOUR_LEVEL1 = 78;
		public const int STR_NEWTOUR_LEVEL2 = 79;
		public const int STR_NI_NARIMASITA = 80;
		public const int STR_NIN = 81;
		public const int STR_NINKI = 82;
		public const int STR_NO_ADD_COOK = 83;
		public const int STR_NO_ADD_SAKANA = 84;
		public const int STR_NO_ADD_SERVICE = 85;
		public const int STR_NO_RANKING = 86;
		public const int STR_NOTKOUZI_ANNAIZYO = 87;
		public const int STR_NOTKOUZI_ARECHI = 88;
		public const int STR_NOTKOUZI_TOUR = 89;
		public const int STR_ONSENYADO = 90;
		public const int STR_PANEL_NOUSE = 91;
		public const int STR_PER_UP = 92;
		public const int STR_PLAYPOINT_DETAIL = 93;
		public const int STR_PLAYPOINT_KIROKU = 94;
		public const int STR_RAIKYAKUSU = 95;
		public const int STR_RANK_PAGE = 96;
		public const int STR_RANK_TOP_MENUS = 97;
		public const int STR_RYOUKAI = 98;
		public const int STR_RYOUKIN = 99;
		public const int STR_S_AKKA = 100;
		public const int STR_S_KOUZITYU = 101;
		public const int STR_S_NIN = 102;
		public const int STR_S_YEN = 103;
		public const int STR_SAIDAI_SIZE = 104;
		public const int STR_SAIKOU_PLAYPOINT = 105;
		public const int STR_SAKANA = 106;
		public const int STR_SAKANA_HENKOU = 107;
		public const int STR_SAKANA_INC_DETAIL = 108;
		public const int STR_SAKANA_NAMAE = 109;
		public const int STR_SERVICE_HENKOU = 110;
		public const int STR_SERVICE_TUIKA = 111;
		public const int STR_SIZAIGA = 112;
		public const int STR_SOFT_MENU = 113;
		public const int STR_SOFT_SAVE = 114;
		public const int STR_SOFT_SITE = 115;
		public const int STR_SOFT_ZYOUI = 116;
		public const int STR_SYOUKIN = 117;
		public const int STR_SYU_TUIKA_KANOU = 118;
		public const int STR_SYURUI = 119;
		public const int STR_SYURYUI = 120;
		public const int STR_SYUURYOU_BI = 121;
		public const int STR_TITLE_MENUS = 122;
		public const int STR_TOUR_DETAILS = 123;
		public const int STR_TOUR_KEKKA1 = 124;
		public const int STR_TOUR_KEKKA2 = 125;
		public const int STR_TOUR_KEKKA3 = 126;
		public const int STR_TOUR_KEKKA4 = 127;
		public const int STR_TOUR_SENTAKU = 128;
		public const int STR_TOUR_SIMASYOU = 129;
		public const int STR_TOUR_SYUURYOU = 130;
		public const int STR_TOUR_SYUURYOU_TOZIRU = 131;
		public const int STR_TOURPLACE_NOUSE = 132;
		public const int STR_TURI_SU = 133;
		public const int STR_TUUSINTYU = 134;
		public const int STR_UMI = 135;
		public const int STR_UMI_EXPL = 136;
		public const int STR_UPKEEP = 137;
		public const int STR_WA_KOUZI_DEKINAI = 138;
		public const int STR_WEEK = 139;
		public const int STR_WO = 140;
		public const int STR_WO_KAISI = 141;
		public const int STR_WO_MIMASUKA = 142;
		public const int STR_WO_SYUTOKU = 143;
		public const int STR_YEAR = 144;
		public const int STR_YEN = 145;
		public const int STR_ZEN = 146;
		public const int STR_ZIBUN = 147;
		public const int STR_ZOUKA = 148;
		public const int STR_ZUKAN = 149;
		public const int STR_ZYUNNI = 150;
		private const int STR_ALL_NUM = 151;

		//--------------------------------------------------
		// 固定イベントの番号（システムイベント表の行番号）
		//--------------------------------------------------
		public const int EVENT_BREAK_INFFO_OFFICE = 0;
		public const int EVENT_COME_GUEST_CAR = 1;
		public const int EVENT_COME_GUEST_CITY = 2;
		public const int EVENT_COME_GUEST_FOREIGN = 3;
		public const int EVENT_CREATE_LAKE = 4;
		public const int EVENT_FIRST_CARD = 5;
		public const int EVENT_FIRST_CARD_PARAM_UP = 6;
		public const int EVENT_FIRST_CREATE_RIVER = 7;
		public const int EVENT_FIRST_FOOD = 8;
		public const int EVENT_FIRST_GET_CARD = 9;
		public const int EVENT_FIRST_GET_HARVEST = 10;
		public const int EVENT_FIRST_GET_PRESENT = 11;
		public const int EVENT_FIRST_HARVEST = 12;
		public const int EVENT_FIRST_NEW_FISH = 13;
		public const int EVENT_FIRST_NEWS = 14;
		public const int EVENT_FIRST_OPEN_SERVICE = 15;
		public const int EVENT_FIRST_OPNE_DISH = 16;
		public const int EVENT_FIRST_POLLUTION = 17;
		public const int EVENT_FIRST_TALK = 18;
		public const int EVENT_FIRST_WORK_SELECT = 19;
		public const int EVENT_FISH_FIRST_BALLOON = 20;
		public const int EVENT_FISH_RANK_IN = 21;
		public const int EVENT_GET_AFTER_RANK_TALK = 22;
		public const int EVENT_GET_BEFORE_RANK_TALK = 23;
		public const int EVENT_NATUR_RANK_IN = 24;
		public const int EVENT_NEWS_1_11_1 = 25;
		public const int EVENT_NEWS_2_11_1 = 26;
		public const int EVENT_NEWS_3_11_1 = 27;
		public const int EVENT_NEWS_4_10_1 = 28;
		public const int EVENT_NEWS_5_11_1 = 29;
		public const int EVENT_NEWS_7_11_1 = 30;
		public const int EVENT_ONE_YEAR_END = 31;
		public const int EVENT_PANEL_LV = 32;
		public const int EVENT_POPLUR_RANK_IN = 33;
		public const int EVENT_RANKING_EXP = 34;
		public const int EVENT_SECOND_NEW_FISH = 35;
		public const int EVENT_SELECT_INFO_OFFICE = 36;
		public const int EVENT_SELECT_LAKE = 37;
		public const int EVNET_NO_MONEY = 38;
		/// <summary>
		/// Minimum size of both event arrays, even when the event table has fewer lines, so every
		/// EVENT_* id has a slot.
		/// </summary>
		private const int EVENT_ALL_NUM = 39;

		//--------------------------------------------------
		// インスタンスの項目
		//--------------------------------------------------
		public FormBase frmTitle_;						// MyCanvas.forms_ のタイトル
		/// <summary>
		/// goTitle sets this to null when the game is left.
		/// </summary>
		public FormBase frmGame_;						// 遊んでいるゲーム画面
		public string persistentDataPath_;				// RecordStore の保存先

		/** メニューの状態（menuExeNum_ と同じ） */
		public int menuState
		{
			get { return menuExeNum_; }
		}

		/// <summary>
		/// Whether the sub column is showing. proMenu then routes keys to subMenuFocus_ rather than
		/// menuMainFocus_.
		/// </summary>
		private bool subMenuOpen_;
		/// <summary>
		/// New marks per menu id. initGameData resets them, and writeGameData stores them as YES/NO
		/// ints.
		/// </summary>
		private bool[] menuNewFlag_ = new bool[CALL_MENU_ALL_NUM];
		/// <summary>
		/// Reset by setSystemMenuExeNum and after a save; the save-done screen closes on its own
		/// once this passes 40.
		/// </summary>
		private int systemFrame_;						// システムメニューの表示用カウンター
		/// <summary>
		/// setSystemMenuExeNum clears this, so startSystemMenu sets it afterwards. endSystemMenu
		/// restores the menu's soft label only when it is true.
		/// </summary>
		private bool systemMenuReturn_;				// true：システムメニューの後にメニューへ戻る
		/// <summary>
		/// Captured on the first initGameData and copied back into researchList and cardList on
		/// every later one.
		/// </summary>
		private int[] defResearchMaxMoney_;				// 新しいゲームでの研究費
		private int[] defShopHaveNum_;					// 新しいゲームでのカード屋の在庫

		//--------------------------------------------------
		// インスタンス・初期化
		//--------------------------------------------------

		public static AppData getInstance()
		{
			if (ap_ == null)
			{
				// Created on first request. _init also stores its own instance here.
				ap_ = new AppData();
			}
			return ap_;
		}

		private void _init()
		{
			// Makes getInstance return the instance being set up, even when it was built some
			// other way.
			ap_ = this;
			persistentDataPath_ = UnityEngine.Application.persistentDataPath;
			// Must happen before any readRecord on RS_RESOURCE, such as the map pack read in
			// newGame.
			RecordStore.setResourceFiles(RESOURCE_FILES);

			gc_ = MyCanvas.getInstance();
			// Depends on gc_.forms_ already holding the title form at FORMID_TITLE.
			frmTitle_ = gc_.forms_[FORMID_TITLE];
			offScreenGra = gc_.getGraphics();
			platform_ = bririlin.unity.ui.IApplication.getProperty("microedition.platform");	// the device the app's start read
			os_ = UnityEngine.SystemInfo.operatingSystem;

			STRTBL = new string[STR_ALL_NUM];
			for (int i = 0; i < STRTBL.Length; i++)
			{
				STRTBL[i] = string.Empty;
			}

			initSystemInfo();
			// Event arrays start with EVENT_ALL_NUM empty scripts, so checkExeEvent and
			// exeFixedEvent accept every EVENT_* id before loadEvent; an empty script adds no
			// windows.
			endFixedEventCount = new int[EVENT_ALL_NUM];
			fixedEvent = new int[EVENT_ALL_NUM][][];
			for (int i = 0; i < fixedEvent.Length; i++)
			{
				fixedEvent[i] = new int[0][];
			}
			// Left empty, so the first openMenu builds the item list from the current player.
			menuExeList = new List<object>();
		}

		/** 設定・記録を初期値にする（最初の起動） */
		public void initSystemInfo()
		{
			systemSettingInfo_ = new int[SYSTEM_ALL_NUM];
			systemSettingInfo_[SYSTEM_VERSION_INFO] = APPLI_VERSION;
			// Starts as YES, which is 0.
			systemSettingInfo_[SYSTEM_FIRST_BOOT_CHECK] = YES;
			systemSettingInfo_[SYSTEM_SE_VOLUME] = VOLUME_DEF;
			systemSettingInfo_[SYSTEM_BGM_VOLUME] = VOLUME_DEF;
			systemSettingInfo_[SYSTEM_GAME_SPEED] = 0;
			systemSettingInfo_[SYSTEM_USE_VIB] = 1;
			// -1 marks that no id has been set yet.
			systemSettingInfo_[SYSTEM_CM_ID] = -1;
			systemSettingInfo_[SYSTEM_NEXT_REGIST_CHECK_NUM] = 0;
			systemSettingInfo_[SYSTEM_ENDING_ALREADY] = 0;

			systemSettingString_ = new string[SYSTEMSTR_ALL_NUM];
			for (int i = 0; i < systemSettingString_.Length; i++)
			{
				systemSettingString_[i] = string.Empty;
			}

			// Clearing playPoint and playPointMaxMoney resets the play-point bests and with them
			// getPlayHighscore.
			playPoint = new int[PLAY_POINT_ALL_NUM];
			playPointMaxMoney = 0;
		}

		public void addLog(string text)
		{
			Log.println(text);
			// Before the system save exists, the text is only printed.
			if (sysSave_ != null)
			{
				string log = sysSave_.strs[SYSSAVES_ERROR] + text + "\n";
				// Keeps the newest 1024 characters: 1000 stored plus 30 new plus the newline gives
				// 1031, so the first 7 are dropped.
				if (log.Length > 1024)
				{
					log = log.Substring(log.Length - 1024);
				}
				sysSave_.strs[SYSSAVES_ERROR] = log;
			}
		}

		//--------------------------------------------------
		// 画像
		//--------------------------------------------------

		public Image getCommonImg(int id) { return commonImgMana_[id]; }
		/// <summary>
		/// The getters return the stored arrays themselves, and the setters replace them.
		/// </summary>
		public Image[] getCommonImg() { return commonImgMana_; }
		public void setCommonImg(Image[] imgs) { commonImgMana_ = imgs; }
		public Image getMapImg(int id) { return mapImgMana_[id]; }
		public Image[] getMapImg() { return mapImgMana_; }
		public void setMapImg(Image[] imgs) { mapImgMana_ = imgs; }
		public Image getHumanImg(int id) { return humanImgMana_[id]; }
		public void setHumanImg(Image[] imgs) { humanImgMana_ = imgs; }
		public Image getVehicleImg(int id) { return vehicleImgMana_[id]; }
		public void setVehicleImg(Image[] imgs) { vehicleImgMana_ = imgs; }
		public Image getFishImg(int id) { return fishImgMana_[id]; }
		public Image[] getFishImg() { return fishImgMana_; }
		public void setFishImg(Image[] imgs) { fishImgMana_ = imgs; }
		public void setFishingAreaImg(Image[] imgs) { fishingAreaImgMana_ = imgs; }
		public Image getTitleImg(int id) { return titleImgMana_[id]; }
		public Image[] getTitleImg() { return titleImgMana_; }
		public void setTitleImg(Image[] imgs) { titleImgMana_ = imgs; }

		public static void disposeImg(Image[] imgs)
		{
			if (imgs == null)
			{
				return;
			}
			for (int i = 0; i < imgs.Length; i++)
			{
				// Entries are set to null after dispose, so a second call over the same array
				// skips them; a null array is ignored.
				if (imgs[i] != null)
				{
					imgs[i].dispose();
					imgs[i] = null;
				}
			}
		}

		//--------------------------------------------------
		// フォーム・ソフトキー
		//--------------------------------------------------

		public bool isTopForm(MyFormBase frm)
		{
			// Compares references with the form manager's top form.
			return frm == form.FormManager.getInstance().getTopForm();
		}

		/** ラベル softLabels_[soft] のソフトキーが押されたか */
		public bool isPushSoftLabel(int soft)
		{
			// A label press counts only when the label is the one currently on the left or right
			// soft key and that key was pulsed this frame. openMenu sets the right label to
			// softLabels_[SOFT_MODORU], so SOFT_MODORU then matches KEY_SOFT_2.
			string label = softLabels_[soft];
			if (label.Length == 0)
			{
				return false;
			}
			if (label == gc_.getSoftLabelL() && gc_.checkKeyPulse(MyCanvas.KEY_SOFT_1))
			{
				return true;
			}
			if (label == gc_.getSoftLabelR() && gc_.checkKeyPulse(MyCanvas.KEY_SOFT_2))
			{
				return true;
			}
			return false;
		}

		//--------------------------------------------------
		// 通信
		//--------------------------------------------------

		/** 起動時の登録。NetRank の URL はここで決める */
		public byte[] cgiRegist(string cm, string r)
		{
			// NetRank is set up on the first registration, detected by URL_CGI still being null.
			if (NetRank.URL_CGI == null)
			{
				NetRank.init();
			}
			return NetRank.cgiRegist(cm, r);
		}

		public string getHttpErrorText()
		{
			return NetRank.getHttpErrorText();
		}

		//--------------------------------------------------
		// ハイスコア
		//--------------------------------------------------

		public long getLocalHighscore() { return sysSave_.lngs[SYSSAVEL_LOCAL_HIGHSCORE]; }
		/// <summary>
		/// These read and write sysSave_.lngs, so they need the system save to be loaded.
		/// </summary>
		public void setLocalHighscore(long score) { sysSave_.lngs[SYSSAVEL_LOCAL_HIGHSCORE] = score; }
		public long getLookHighscore() { return sysSave_.lngs[SYSSAVEL_LOOK_HIGHSCORE]; }
		public void setLookHighscore(long score) { sysSave_.lngs[SYSSAVEL_LOOK_HIGHSCORE] = score; }
		public long getNetHighscore() { return sysSave_.lngs[SYSSAVEL_NET_HIGHSCORE]; }
		public void setNetHighscore(long score) { sysSave_.lngs[SYSSAVEL_NET_HIGHSCORE] = score; }

		/** プレイポイントの記録から計算した点数（RankForm の詳細と同じ配点） */
		public long getPlayHighscore()
		{
			long titleBonus = 0;
			int allOk = playPoint[PLAY_POINT_TITLE_ALL_OK];
			if (allOk != 0)
			{
				// Bonus for getting every title early: 21 minus the 1-based year of that week,
				// floored at 0. A week of 100 is year 3 (100 / 48 = 2, plus 1), giving 18, which
				// adds 18,000,000.
				titleBonus = 21 - (allOk / 48 + 1);
				if (titleBonus < 0)
				{
					titleBonus = 0;
				}
			}
			long score = titleBonus * 1000000L;
			// Best money counts 1 point per 1000; guests 100 each; every unlocked panel, tour,
			// dish, work, fish kind, harvest, service or research 10,000; each fish caught 1000;
			// the largest size 2000 per unit.
			score += playPointMaxMoney / 1000;
			score += playPoint[PLAY_POINT_MAX_GUEST] * 100L;
			score += (playPoint[PLAY_POINT_OPEN_PANEL_NUM] + playPoint[PLAY_POINT_OPEN_TOUR_NUM] + playPoint[PLAY_POINT_OPEN_DISH]
				+ playPoint[PLAY_POINT_OPEN_WORK] + playPoint[PLAY_POINT_OPEN_FISH_NUM] + playPoint[PLAY_POINT_OPEN_HARVEST]
				+ playPoint[PLAY_POINT_OPNE_SERVICE] + playPoint[PLAY_POINT_OPEN_RESEARCH]) * 10000L;
			score += playPoint[PLAY_POINT_FISH_NUM] * 1000L;
			score += playPoint[PLAY_POINT_MAX_FISH_SIZE] * 2000L;
			return score;
		}

		/** 遊んでいるゲームからプレイポイントの最高記録を更新し、ハイスコアを上げる */
		public void updatePlayPoint()
		{
			// Without a game (no player or save_) there is nothing to measure.
			if (player == null || save_ == null)
			{
				return;
			}
			int i;
			int num;
			num = 0;
			for (i = 0; i < player.openPanel.Length; i++) if (player.openPanel[i] == YES) num++;
			raisePlayPoint(PLAY_POINT_OPEN_PANEL_NUM, num);
			// Tours are counted only once a map exists.
			if (fieldMapMana != null && fieldMapMana.tourList != null)
			{
				raisePlayPoint(PLAY_POINT_OPEN_TOUR_NUM, fieldMapMana.tourList.Count);
			}
			num = 0;
			for (i = 0; i < player.openDish.Length; i++) if (player.openDish[i] == YES) num++;
			raisePlayPoint(PLAY_POINT_OPEN_DISH, num);
			num = 0;
			// Counts open work types, which hold their own number rather than ERR_NUM.
			for (i = 0; i < player.openWorkType.Length; i++) if (player.openWorkType[i] != ERR_NUM) num++;
			raisePlayPoint(PLAY_POINT_OPEN_WORK, num);
			num = 0;
			for (i = 0; i < player.harvestList.Length; i++) if (player.harvestList[i][1] == YES) num++;
			raisePlayPoint(PLAY_POINT_OPEN_HARVEST, num);
			num = 0;
			for (i = 0; i < player.openService.Length; i++) if (player.openService[i] == YES) num++;
			raisePlayPoint(PLAY_POINT_OPNE_SERVICE, num);
			num = 0;
			// Counts researches whose level (index 1) is above 0.
			for (i = 0; i < player.openResearch.Length; i++) if (0 < player.openResearch[i][1]) num++;
			raisePlayPoint(PLAY_POINT_OPEN_RESEARCH, num);
			int kinds = 0;
			int fishNum = 0;
			int maxSize = 0;
			// One pass over the picture book finds the kinds with any catch, the total caught and
			// the largest size.
			for (i = 0; i < player.fishPictureBook.Length; i++)
			{
				if (0 < player.fishPictureBook[i][Player.FISHING_NUM])
				{
					kinds++;
				}
				fishNum += player.fishPictureBook[i][Player.FISHING_NUM];
				if (maxSize < player.fishPictureBook[i][Player.FISHING_MAX_SIZE])
				{
					maxSize = player.fishPictureBook[i][Player.FISHING_MAX_SIZE];
				}
			}
			raisePlayPoint(PLAY_POINT_OPEN_FISH_NUM, kinds);
			raisePlayPoint(PLAY_POINT_FISH_NUM, fishNum);
			raisePlayPoint(PLAY_POINT_MAX_FISH_SIZE, maxSize);
			// The best value of this year's guest counter.
			raisePlayPoint(PLAY_POINT_MAX_GUEST, player.stateList[Player.STATE_GUEST_YEAR]);
			if (playPointMaxMoney < player.getMoney())
			{
				playPointMaxMoney = player.getMoney();
			}

			// The play name is always written. The highscore name changes only when the local
			// highscore rises.
			systemSettingString_[SYSTEMSTR_PLAY_NAME] = player.playerName;
			long score = getPlayHighscore();
			if (getLocalHighscore() < score)
			{
				setLocalHighscore(score);
				systemSettingString_[SYSTEMSTR_HIGHSCORE_NAME] = player.playerName;
			}
		}

		private void raisePlayPoint(int id, int value)
		{
			// Only raises the value, so starting a new game never lowers a best.
			if (playPoint[id] < value)
			{
				playPoint[id] = value;
			}
		}

		//--------------------------------------------------
		// ゲームのセーブ・ロード
		//--------------------------------------------------

		/** 遊ぶ前の状態に戻す（メニュー、イベント待ち、システムメニュー） */
		public void init()
		{
			// Resets only menu and event-queue state; save_, player and the map are left as they
			// are.
			subEvent.Clear();
			fixedEventStock.Clear();
			menuExeList = new List<object>();
			menuExeNum_ = MENU_WINDOW_OPEN;
			inProExeNum_ = IN_PROCESS_INIT;
			systemMenuExeNum_ = SYSTEM_MENU_NONE;
			subMenuOpen_ = false;
			menuMainFocus_ = 0;
			subMenuFocus_ = 0;
			inProFocus_ = 0;
			saveLine_ = 0;
			manualPage_ = 0;
			pictureBookFocus_ = 0;
			fishHistoryWorkFocus_ = 0;
			netRank_ = null;
			// Applies the stored vibration setting to the canvas.
			gc_.setUseVib(systemSettingInfo_[SYSTEM_USE_VIB] == 1);
		}

		/** ゲームのデータを新しいゲームの値にする */
		public void initGameData()
		{
			save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			// Player's constructor reads ap.player, which is still the previous player at this
			// point, and copies its fishingItemList. The new player therefore takes the item
			// catalogue from the old one before the assignment replaces it.
			player = new Player();
			// Same size that loadEvent gives it, so an event table longer than EVENT_ALL_NUM keeps
			// a counter for every line.
			endFixedEventCount = new int[Math.Max(EVENT_ALL_NUM, fixedEvent.Length)];
			menuNewFlag_ = new bool[CALL_MENU_ALL_NUM];

			// 研究費とカード屋の在庫はゲーム中に変わるので、最初の値を覚えておいて戻す
			if (defResearchMaxMoney_ == null)
			{
				defResearchMaxMoney_ = new int[researchList.Length];
				for (int i = 0; i < researchList.Length; i++)
				{
					defResearchMaxMoney_[i] = researchList[i].maxMoney;
				}
				defShopHaveNum_ = new int[cardList.Length];
				for (int i = 0; i < cardList.Length; i++)
				{
					defShopHaveNum_[i] = cardList[i].shopHaveNum;
				}
			}
			for (int i = 0; i < researchList.Length; i++)
			{
				researchList[i].maxMoney = defResearchMaxMoney_[i];
			}
			for (int i = 0; i < cardList.Length; i++)
			{
				cardList[i].shopHaveNum = defShopHaveNum_[i];
			}
		}

		/** slot（0/1）に新しいゲームを始める。エンディング後は在庫の上限とカードを引き継ぐ */
		public void newGame(int slot, string name)
		{
			init();
			initGameData();
			currentSaveSlot_ = slot;
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;

			save_.strs[SAVES_NAME] = name;
			player.playerName = name;

			int[] takeOverCards = null;
			// After an ending, the stored maxima can only raise the defaults (Math.Max).
			// "400,300,30,99999999" raises the food maximum to 400 and the card box to 30. A field
			// that is not a number makes int.Parse or long.Parse throw.
			if (systemSettingInfo_[SYSTEM_ENDING_ALREADY] == 1)
			{
				string[] max = StringUtil.split(systemSettingString_[SYSTEMSTR_ED_STOCK_MAX], ",");
				if (max.Length == 4)
				{
					save_.ints[SAVEI_FOOD_STOCK_MAX] = Math.Max(save_.ints[SAVEI_FOOD_STOCK_MAX], int.Parse(max[0]));
					save_.ints[SAVEI_WORK_STOCK_MAX] = Math.Max(save_.ints[SAVEI_WORK_STOCK_MAX], int.Parse(max[1]));
					save_.ints[SAVEI_CARD_STOCK_MAX] = Math.Max(save_.ints[SAVEI_CARD_STOCK_MAX], int.Parse(max[2]));
					save_.lngs[SAVEL_MONEY_STOCK_MAX] = Math.Max(save_.lngs[SAVEL_MONEY_STOCK_MAX], long.Parse(max[3]));
				}
				// Carried-over cards are kept per card type and added to firstHaveNum below.
				string[] cards = StringUtil.split(systemSettingString_[SYSTEMSTR_ED_CARDS], ",");
				takeOverCards = new int[cards.Length];
				for (int i = 0; i < cards.Length; i++)
				{
					takeOverCards[i] = int.Parse(cards[i]);
				}
			}

			// The money cap is the possibly raised money maximum set above; addFood and
			// addWorkPoint do not clamp to the stock maxima.
			player.addMoney(START_MONEY);
			player.addFood(START_FOOD);
			player.addWorkPoint(START_WORK_POINT);
			for (int i = 0; i < cardList.Length; i++)
			{
				int num = cardList[i].firstHaveNum;
				if (takeOverCards != null && i < takeOverCards.Length)
				{
					num += takeOverCards[i];
				}
				if (0 < num)
				{
					// addCard drops whatever does not fit in the card box and sets giveUpCard_.
					player.addCard(i, num);
				}
			}
			// Cleared so starting a game does not leave the overflow flag set.
			player.giveUpCard_ = false;

			JarInflater ji = null;
			try
			{
				// The map pack is opened from the resource store; the finally block closes it even
				// when reading or FieldMapManager.init throws.
				ji = new JarInflater(RecordStore.readRecord(RS_RESOURCE, RSRES_MAP));
				string[] map = StringUtil.loadStringArray(ji, "map.txt", true);
				string[] unlock = StringUtil.loadStringArray(ji, "unlockdat.txt", true);
				fieldMapMana = new FieldMapManager();
				fieldMapMana.init(map, unlock);
			}
			finally
			{
				if (ji != null)
				{
					ji.close();
				}
			}

			// A new game is written straight away to record slot RSSYS_SAVE1 + slot, not to an
			// auto slot.
			saveGame(false);
		}

		/** slot（0/1）のオートセーブ（auto）か記録データを読む */
		public void loadGame(int slot, bool auto)
		{
			currentSaveSlot_ = slot;
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;

			// auto reads record 1 + slot, otherwise 3 + slot.
			byte[] data = RecordStore.readRecord(RS_SYSTEM, (auto ? RSSYS_AUTO1 : RSSYS_SAVE1) + slot);
			save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			// save_ starts from the defaults and is then overwritten by the stored record. It has
			// to be loaded before readGameData, whose add calls cap values against save_'s maxima.
			save_.load(data);

			player = new Player();
			DataInputStream input = new DataInputStream(new ByteArrayInputStream(save_.bins[SAVEB_GAME]));
			try
			{
				// The finally blocks close each stream even when reading throws.
				readGameData(input);
			}
			finally
			{
				input.close();
			}

			input = new DataInputStream(new ByteArrayInputStream(save_.bins[SAVEB_MAP]));
			try
			{
				fieldMapMana = FieldMapManager.load(input);
			}
			finally
			{
				input.close();
			}
			fieldMapMana.setCursor(save_.ints[SAVEI_CURSOR_X], save_.ints[SAVEI_CURSOR_Y]);
			// Saves the system record, which holds the slot just chosen as current.
			saveSystem();
		}

		/** 今のゲームをオートセーブ（auto）か記録データの今のスロットに書く */
		public void saveGame(bool auto)
		{
			int slot = currentSaveSlot_;
			int day = player.stateList[Player.STATE_DAY];
			// Example: day 101 gives year 2, month 25 - 24 = 1 and week 1. The slot date 2*48 +
			// 1*4 + 1 then comes back to 101.
			save_.ints[SAVEI_YEAR] = day / 48;
			save_.ints[SAVEI_MONTH] = day / 4 - (day / 48) * 12;
			save_.ints[SAVEI_WEEK] = day % 4;
			save_.lngs[SAVEL_MONEY] = player.getMoney();
			save_.strs[SAVES_NAME] = player.playerName;

			ByteArrayOutputStream bout = new ByteArrayOutputStream();
			DataOutputStream output = new DataOutputStream(bout);
			// The map goes into bins[SAVEB_MAP] and the player data into bins[SAVEB_GAME];
			// loadGame reads the two streams back in the same order.
			fieldMapMana.save(output);
			save_.bins[SAVEB_MAP] = bout.toByteArray();
			output.close();

			bout = new ByteArrayOutputStream();
			output = new DataOutputStream(bout);
			writeGameData(output);
			save_.bins[SAVEB_GAME] = bout.toByteArray();
			output.close();

			RecordStore.writeRecord(RS_SYSTEM, (auto ? RSSYS_AUTO1 : RSSYS_SAVE1) + slot, save_.toByteArray());

			int date = save_.ints[SAVEI_YEAR] * 48 + save_.ints[SAVEI_MONTH] * 4 + save_.ints[SAVEI_WEEK];
			// Slot summaries that the save screen shows without loading the record. Money is
			// stored as text.
			sysSave_.ints[(auto ? SYSSAVEI_AUTO1_DATE : SYSSAVEI_SAVE1_DATE) + slot] = date;
			sysSave_.strs[(auto ? SYSSAVES_AUTO1_NAME : SYSSAVES_SAVE1_NAME) + slot] = player.playerName;
			sysSave_.strs[(auto ? SYSSAVES_AUTO1_MONEY : SYSSAVES_SAVE1_MONEY) + slot] = "" + player.getMoney();
			sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = slot;
			// Play points are updated before saveSystem, so a raised highscore is saved together
			// with the slot summary.
			updatePlayPoint();
			saveSystem();
		}

		/** プレイヤー、固定イベント、新着マーク、カード屋の在庫、研究費 */
		private void writeGameData(DataOutputStream output)
		{
			// Field order here must match readGameData exactly, because the stream carries no
			// field names.
			MyConnection.writeStringArrayToSp(output, new string[] { player.playerName });
			MyConnection.writeLongToSp(output, player.getMoney());
			MyConnection.writeIntToSp(output, player.getFoodsNum());
			MyConnection.writeIntToSp(output, player.getWorkPoint());
			// One count per entry in cardList, in card-type order.
			int[] cards = new int[cardList.Length];
			for (int i = 0; i < cards.Length; i++)
			{
				cards[i] = player.getCardsNum(i);
			}
			MyConnection.writeIntArrayToSp(output, cards);
			MyConnection.writeIntToSp(output, player.useCardTypeFocus_);
			MyConnection.writeIntArrayToSp(output, player.stateList);
			// The number of tables is written first, and readGameData reads it back as its loop
			// count.
			MyConnection.writeIntToSp(output, player.moneyTable.Length);
			for (int i = 0; i < player.moneyTable.Length; i++)
			{
				writeTable(output, player.moneyTable[i]);
			}
			MyConnection.writeIntArrayToSp(output, player.openWorkType);
			MyConnection.writeIntArrayToSp(output, player.openPanel);
			MyConnection.writeIntArrayToSp(output, player.openService);
			MyConnection.writeIntArrayToSp(output, player.openDish);
			MyConnection.writeIntArrayToSp(output, player.openTitle);
			writeTable(output, player.openResearch);
			MyConnection.writeIntArrayToSp(output, player.getTitleList);
			MyConnection.writeIntToSp(output, player.getTitleFocus);
			MyConnection.writeLongToSp(output, player.getTitleTermMoney);
			MyConnection.writeIntToSp(output, player.getTitleTermGuest);
			writeTable(output, player.getRankList);
			writeTable(output, player.fishPictureBook);
			writeTable(output, player.harvestList);
			MyConnection.writeIntToSp(output, player.itemList.Length);
			for (int i = 0; i < player.itemList.Length; i++)
			{
				writeTable(output, player.itemList[i]);
			}

			// After the player come the event counters, the new marks as YES/NO, then each card's
			// and each research's own data, in list order.
			MyConnection.writeIntArrayToSp(output, endFixedEventCount);
			int[] flags = new int[menuNewFlag_.Length];
			for (int i = 0; i < flags.Length; i++)
			{
				flags[i] = menuNewFlag_[i] ? YES : NO;
			}
			MyConnection.writeIntArrayToSp(output, flags);
			for (int i = 0; i < cardList.Length; i++)
			{
				cardList[i].save(output);
			}
			for (int i = 0; i < researchList.Length; i++)
			{
				researchList[i].save(output);
			}
		}

		private void readGameData(DataInputStream input)
		{
			player.playerName = MyConnection.readStringArrayFromSp(input)[0];
			long money = MyConnection.readLongFromSp(input);
			int food = MyConnection.readIntFromSp(input);
			int workPoint = MyConnection.readIntFromSp(input);
			int[] cards = MyConnection.readIntArrayFromSp(input);
			// The values go through the add methods of a fresh, empty Player, so money is capped
			// at the loaded money maximum and cards beyond the card box are dropped.
			player.addMoney((int)money);
			player.addFood(food);
			player.addWorkPoint(workPoint);
			// Only the types present in both the stored list and the current cardList are
			// restored.
			for (int i = 0; i < cards.Length && i < cardList.Length; i++)
			{
				if (0 < cards[i])
				{
					player.addCard(i, cards[i]);
				}
			}
			// Cleared so the cards dropped while reloading do not leave the overflow flag set.
			player.giveUpCard_ = false;
			player.useCardTypeFocus_ = MyConnection.readIntFromSp(input);
			// copyInto takes the shorter length, so entries the stored data lacks keep the Player
			// constructor's defaults.
			copyInto(MyConnection.readIntArrayFromSp(input), player.stateList);
			int tables = MyConnection.readIntFromSp(input);
			for (int i = 0; i < tables; i++)
			{
				readTable(input, player.moneyTable[i]);
			}
			copyInto(MyConnection.readIntArrayFromSp(input), player.openWorkType);
			copyInto(MyConnection.readIntArrayFromSp(input), player.openPanel);
			copyInto(MyConnection.readIntArrayFromSp(input), player.openService);
			copyInto(MyConnection.readIntArrayFromSp(input), player.openDish);
			copyInto(MyConnection.readIntArrayFromSp(input), player.openTitle);
			readTable(input, player.openResearch);
			copyInto(MyConnection.readIntArrayFromSp(input), player.getTitleList);
			player.getTitleFocus = MyConnection.readIntFromSp(input);
			player.getTitleTermMoney = MyConnection.readLongFromSp(input);
			player.getTitleTermGuest = MyConnection.readIntFromSp(input);
			readTable(input, player.getRankList);
			readTable(input, player.fishPictureBook);
			readTable(input, player.harvestList);
			int types = MyConnection.readIntFromSp(input);
			for (int i = 0; i < types; i++)
			{
				readTable(input, player.itemList[i]);
			}

			// The counters are copied into the array that initGameData or loadEvent created.
			copyInto(MyConnection.readIntArrayFromSp(input), endFixedEventCount);
			int[] flags = MyConnection.readIntArrayFromSp(input);
			for (int i = 0; i < flags.Length && i < menuNewFlag_.Length; i++)
			{
				menuNewFlag_[i] = flags[i] == YES;
			}
			for (int i = 0; i < cardList.Length; i++)
			{
				cardList[i].load(input);
			}
			for (int i = 0; i < researchList.Length; i++)
			{
				researchList[i].load(input);
			}
		}

		private static void writeTable(DataOutputStream output, int[][] table)
		{
			// Writes the row count first and then each row, the layout readTable expects.
			MyConnection.writeIntToSp(output, table.Length);
			for (int i = 0; i < table.Length; i++)
			{
				MyConnection.writeIntArrayToSp(output, table[i]);
			}
		}

		/** 書いた行を今の表に写す（表の方が小さければはみ出した分は捨てる） */
		private static void readTable(DataInputStream input, int[][] table)
		{
			int rows = MyConnection.readIntFromSp(input);
			for (int i = 0; i < rows; i++)
			{
				// Every stored row is read, even ones the current table has no room for, so the
				// stream stays aligned for the fields that follow.
				int[] row = MyConnection.readIntArrayFromSp(input);
				if (i < table.Length)
				{
					copyInto(row, table[i]);
				}
			}
		}

		private static void copyInto(int[] src, int[] dst)
		{
			// Copies min(src, dst) entries: 5 stored into 7 leaves the last 2 as they were; 7
			// stored into 5 drops 2.
			Array.Copy(src, 0, dst, 0, Math.Min(src.Length, dst.Length));
		}

		//--------------------------------------------------
		// 固定イベント
		//--------------------------------------------------

		/**
		 * システムイベント表を読む。1行が1イベント（行番号 = EVENT_*）：
		 * 「手順数,(種類,番号)…」、種類は Research.EVENT_TYPE_*（1 メッセージ、2 ダイアログ、3 ニュース、4 会話）
		 */
		public void loadEvent(string[] lines)
		{
			// Line i becomes the script of event i. Ids without a line keep an empty script.
			fixedEvent = new int[Math.Max(EVENT_ALL_NUM, lines.Length)][][];
			for (int i = 0; i < fixedEvent.Length; i++)
			{
				fixedEvent[i] = new int[0][];
			}
			for (int i = 0; i < lines.Length; i++)
			{
				string[] data = MyCanvas.split(lines[i], ",", true);
				int p = 0;
				// The first field is the step count, followed by that many (type, number) pairs:
				// "2,1,5,4,3" gives {1,5} and {4,3}.
				fixedEvent[i] = new int[int.Parse(data[p++])][];
				for (int j = 0; j < fixedEvent[i].Length; j++)
				{
					fixedEvent[i][j] = new int[2];
					fixedEvent[i][j][0] = int.Parse(data[p++]);
					fixedEvent[i][j][1] = int.Parse(data[p++]);
				}
			}
			// Resets every counter to zero, so this must run before a game is loaded for the
			// loaded counts to survive.
			endFixedEventCount = new int[fixedEvent.Length];
		}

		/** まだ一度も起きていないイベントか */
		public bool checkExeEvent(int id)
		{
			return endFixedEventCount[id] < 1;
		}

		/** イベントの手順をウィンドウにして subEvent に積む */
		public void exeFixedEvent(int id)
		{
			// The count goes up before any window is built. A type other than the four below adds
			// no window.
			endFixedEventCount[id]++;
			fixedEventStock.Clear();
			int[][] script = fixedEvent[id];
			for (int i = 0; i < script.Length; i++)
			{
				int[] eventData = script[i];
				if (eventData[0] == Research.EVENT_TYPE_TALK)
				{
					TalkData talk = talkList[eventData[1]];
					fixedEventStock.Add(EventWindow.createTalkWindow(-1, talk.charID, talk.charName, talk.talkList, player.playerName));
				}
				if (eventData[0] == Research.EVENT_TYPE_MESSAGE)
				{
					fixedEventStock.Add(EventWindow.createEventWindow(-1, eventData[1], player.playerName));
				}
				if (eventData[0] == Research.EVENT_TYPE_DIALOG)
				{
					fixedEventStock.Add(EventWindow.createDialogWindow(-1, dialogList[eventData[1]], player.playerName));
				}
				if (eventData[0] == Research.EVENT_TYPE_NEWS)
				{
					fixedEventStock.Add(EventWindow.createNewsWindow(-1, string.Empty, newsList[eventData[1]], player.playerName));
				}
			}
			// Windows are appended in script order behind whatever subEvent already holds.
			for (int i = 0; i < fixedEventStock.Count; i++)
			{
				subEvent.Add(fixedEventStock[i]);
			}
			fixedEventStock.Clear();
		}

		//--------------------------------------------------
		// メインメニュー
		//--------------------------------------------------

		/** メニューの並び：{ { メイン項目 }, { サブ項目… } } */
		public List<object> createMenuExeList()
		{
			// Each entry is { { main id }, { sub ids } }. openMenu rebuilds the list only when it
			// is empty, so the tour item shows up from the first menu after init once
			// STATE_TOUR_OPEN is YES.
			List<object> list = new List<object>();
			List<int> action = new List<int>();
			action.Add(CALL_MENU_ACTION_WORK);
			action.Add(CALL_MENU_ACTION_CARD);
			if (player.stateList[Player.STATE_TOUR_OPEN] == YES)
			{
				action.Add(CALL_MENU_ACTION_TOUR);
			}
			action.Add(CALL_MENU_ACTION_TITLE);
			list.Add(new int[][] { new int[] { CALL_MENU_ACTION }, action.ToArray() });
			// Research has no sub items, so onSelectMenu runs it directly.
			list.Add(new int[][] { new int[] { CALL_MENU_RESEARCH }, new int[0] });
			list.Add(new int[][] { new int[] { CALL_MENU_FISH }, new int[] { CALL_MENU_FISH_PICTURE_BOOK, CALL_MENU_FISH_HISTORY, CALL_MENU_FISH_CHANGE_ITEM } });
			list.Add(new int[][] { new int[] { CALL_MENU_INFO }, new int[] { CALL_MENU_INFO_MONEY, CALL_MENU_INFO_PLAY_POINT } });
			list.Add(new int[][] { new int[] { CALL_MENU_SYSTEM }, new int[] { CALL_MENU_SYSTEM_SAVE, CALL_MENU_SYSTEM_CONFIG, CALL_MENU_SYSTEM_MANUAL, CALL_MENU_SYSTEM_NETRANK, CALL_MENU_SYSTEM_TITLE } });
			return list;
		}

		private static string[] menuNames(int[] ids)
		{
			string[] names = new string[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				names[i] = CALL_MENU_NAMES[ids[i]];
			}
			return names;
		}

		private int[] getMenuRow(int main)
		{
			// Sub-item ids of the main entry at that position.
			return ((int[][])menuExeList[main])[1];
		}

		/** メニューを開く（menuMainFocus_ の項目にカーソル） */
		public void openMenu()
		{
			// Built on first open after init, because init leaves an empty list.
			if (menuExeList == null || menuExeList.Count == 0)
			{
				menuExeList = createMenuExeList();
			}
			int[] mains = new int[menuExeList.Count];
			for (int i = 0; i < mains.Length; i++)
			{
				mains[i] = ((int[][])menuExeList[i])[0][0];
			}
			menuMainList = menuNames(mains);
			// Keeps the remembered focus inside the current number of main items.
			menuMainFocus_ = clamp(menuMainFocus_, 0, mains.Length - 1);
			subMenuFocus_ = 0;
			subMenuOpen_ = false;
			menuOpenTime_ = 0;
			subMenuOpenTime_ = 0;
			inProExeNum_ = IN_PROCESS_INIT;
			menuExeNum_ = MENU_MAIN_SELECT;
			// The right soft key gets the back label, which isPushSoftLabel(SOFT_MODORU) then
			// detects.
			gc_.setSoftLabel(string.Empty, softLabels_[SOFT_MODORU]);
		}

		public bool subMenuIsOpen()
		{
			return subMenuOpen_;
		}

		public void closeSubMenu()
		{
			subMenuOpen_ = false;
			subMenuFocus_ = 0;
			subMenuOpenTime_ = 0;
		}

		/** フォーカスしている項目を選ぶ：メインならサブメニューを開き、サブなら実行する */
		public void onSelectMenu()
		{
			if (!subMenuOpen_)
			{
				int[] row = getMenuRow(menuMainFocus_);
				// A main item with no sub row runs its own id.
				if (row.Length == 0)
				{
					exeMenu(((int[][])menuExeList[menuMainFocus_])[0][0]);
					return;
				}
				subMenuList = menuNames(row);
				subMenuOpen_ = true;
				subMenuFocus_ = 0;
				subMenuOpenTime_ = 0;
				return;
			}
			exeMenu(getMenuRow(menuMainFocus_)[subMenuFocus_]);
		}

		/** 項目を実行する。結果は menuResult_ で proMenu が返す */
		private int menuResult_ = MENU_RETURN_STATE_THIS;

		private void exeMenu(int id)
		{
			// Every screen opened from here starts its list at the top.
			inProFocus_ = 0;
			switch (id)
			{
			// Work, card, title and play-point items leave the menu with a result for proMenu to
			// return. The tour item is the only one of them that keeps its new mark.
			case CALL_MENU_ACTION_WORK:
				deleteMenuNewMark(id);
				closeMenu(MENU_RETURN_STATE_WORK);
				break;
			case CALL_MENU_ACTION_TOUR:
				closeMenu(MENU_RETURN_STATE_TOUR);
				break;
			case CALL_MENU_ACTION_CARD:
				subEvent.Add(EventWindow.createUseCardWindow(FieldMapManager.PRO_USE_CARD_MODE));
				closeMenu(MENU_RETURN_STATE_CLOSE);
				break;
			case CALL_MENU_ACTION_TITLE:
				deleteMenuNewMark(id);
				subEvent.Add(EventWindow.createTitleWindow(-1));
				closeMenu(MENU_RETURN_STATE_CLOSE);
				break;
			case CALL_MENU_INFO_PLAY_POINT:
				updatePlayPoint();
				subEvent.Add(EventWindow.createPlayPointWindow(-1));
				closeMenu(MENU_RETURN_STATE_CLOSE);
				break;
			// These stay inside the menu as MENU_EXE screens, run by proMenu on later frames.
			case CALL_MENU_RESEARCH:
				deleteMenuNewMark(id);
				menuExeNum_ = MENU_EXE;
				inProExeNum_ = IN_PROCESS_RESEARCH;
				break;
			case CALL_MENU_FISH_CHANGE_ITEM:
				deleteMenuNewMark(id);
				menuExeNum_ = MENU_EXE;
				inProExeNum_ = IN_PROCESS_ITEM;
				break;
			case CALL_MENU_INFO_MONEY:
				menuExeNum_ = MENU_EXE;
				inProExeNum_ = IN_PROCESS_INFO;
				break;
			// The two fish lists use their own menu states rather than MENU_EXE.
			case CALL_MENU_FISH_PICTURE_BOOK:
				pictureBookFocus_ = 0;
				menuExeNum_ = MENU_INFO_PICTURE_BOOK;
				break;
			case CALL_MENU_FISH_HISTORY:
				fishHistoryWorkFocus_ = 0;
				menuExeNum_ = MENU_INFO_FISHING_HISTORY;
				break;
			case CALL_MENU_SYSTEM_SAVE:
				startSystemMenu(SYSTEM_MENU_SAVE);
				break;
			case CALL_MENU_SYSTEM_CONFIG:
				startSystemMenu(SYSTEM_MENU_CONFIG);
				break;
			case CALL_MENU_SYSTEM_MANUAL:
				startSystemMenu(SYSTEM_MENU_MANUAL);
				break;
			case CALL_MENU_SYSTEM_NETRANK:
				startSystemMenu(SYSTEM_MENU_NETRANK);
				break;
			case CALL_MENU_SYSTEM_TITLE:
				startSystemMenu(SYSTEM_MENU_TITLE);
				break;
			}
		}

		private void startSystemMenu(int num)
		{
			menuExeNum_ = MENU_EXE;
			// Must come before the flag below, because setSystemMenuExeNum resets
			// systemMenuReturn_ to false.
			setSystemMenuExeNum(num);
			systemMenuReturn_ = true;
		}

		private void closeMenu(int result)
		{
			// MENU_WINDOW_OPEN makes the next proMenu call open the menu again from scratch.
			menuExeNum_ = MENU_WINDOW_OPEN;
			inProExeNum_ = IN_PROCESS_INIT;
			subMenuOpen_ = false;
			menuResult_ = result;
		}

		/** メニュー中の処理（毎フレーム）。MENU_RETURN_STATE_* を返す */
		public int proMenu()
		{
			// Cleared each frame; exeMenu or closeMenu may set it during this call.
			menuResult_ = MENU_RETURN_STATE_THIS;
			if (menuExeNum_ == MENU_WINDOW_OPEN)
			{
				openMenu();
				return MENU_RETURN_STATE_EXE_MENU;
			}
			if (menuExeNum_ == MENU_MAIN_SELECT)
			{
				menuOpenTime_++;
				if (subMenuOpen_)
				{
					subMenuOpenTime_++;
					int[] row = getMenuRow(menuMainFocus_);
					if (gc_.checkKeyRepeat(MyCanvas.KEY_UP))
					{
						// Wraps around: with 3 items, up from 0 goes to 2.
						subMenuFocus_ = (subMenuFocus_ + row.Length - 1) % row.Length;
					}
					else if (gc_.checkKeyRepeat(MyCanvas.KEY_DOWN))
					{
						subMenuFocus_ = (subMenuFocus_ + 1) % row.Length;
					}
					else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT) || gc_.checkKeyPulse(MyCanvas.KEY_RIGHT))
					{
						onSelectMenu();
					}
					else if (gc_.checkKeyPulse(MyCanvas.KEY_LEFT) || isPushSoftLabel(SOFT_MODORU))
					{
						closeSubMenu();
					}
				}
				else
				{
					int num = menuExeList.Count;
					if (gc_.checkKeyRepeat(MyCanvas.KEY_UP))
					{
						menuMainFocus_ = (menuMainFocus_ + num - 1) % num;
					}
					else if (gc_.checkKeyRepeat(MyCanvas.KEY_DOWN))
					{
						menuMainFocus_ = (menuMainFocus_ + 1) % num;
					}
					else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT) || gc_.checkKeyPulse(MyCanvas.KEY_RIGHT))
					{
						onSelectMenu();
					}
					else if (gc_.checkKeyPulse(MyCanvas.KEY_LEFT) || isPushSoftLabel(SOFT_MODORU))
					{
						closeMenu(MENU_RETURN_STATE_CLOSE);
					}
				}
				return menuResult_;
			}
			if (menuExeNum_ == MENU_INFO_PICTURE_BOOK)
			{
				pictureBookFocus_ = moveFocus(pictureBookFocus_, defFishData.Length);
				// Select also counts as back on these read-only lists.
				if (isBack())
				{
					menuExeNum_ = MENU_MAIN_SELECT;
				}
				return MENU_RETURN_STATE_EXE_MENU;
			}
			if (menuExeNum_ == MENU_INFO_FISHING_HISTORY)
			{
				fishHistoryWorkFocus_ = moveFocus(fishHistoryWorkFocus_, defFishData.Length);
				if (isBack())
				{
					menuExeNum_ = MENU_MAIN_SELECT;
				}
				return MENU_RETURN_STATE_EXE_MENU;
			}

			// MENU_EXE
			if (inProExeNum_ == IN_PROCESS_SYSTEM)
			{
				// When the system menu finishes, the menu returns to main select unless the
				// finished screen (going to the title) already moved menuExeNum_ elsewhere.
				if (systemMenuPro())
				{
					if (menuExeNum_ == MENU_EXE)
					{
						menuExeNum_ = MENU_MAIN_SELECT;
					}
					// A result set by closeMenu during this frame, such as CLOSE after going to
					// the title, takes priority.
					return menuResult_ == MENU_RETURN_STATE_THIS ? MENU_RETURN_STATE_EXE_MENU : menuResult_;
				}
				return menuResult_;
			}
			if (inProExeNum_ == IN_PROCESS_RESEARCH)
			{
				int[] open = getOpenResearch();
				if (0 < open.Length)
				{
					inProFocus_ = moveFocus(inProFocus_, open.Length);
					// Index 2 of the research row is the monthly amount. With a maximum of 35,000,
					// pressing right at 30,000 gives 35,000.
					int[] research = player.openResearch[open[inProFocus_]];
					int max = researchList[open[inProFocus_]].maxMoney;
					if (gc_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
					{
						research[2] = clampMax(research[2] + RESEARCH_STEP, max);
					}
					else if (gc_.checkKeyRepeat(MyCanvas.KEY_LEFT))
					{
						research[2] = clampMin(research[2] - RESEARCH_STEP, 0);
					}
				}
			}
			else if (inProExeNum_ == IN_PROCESS_ITEM)
			{
				inProFocus_ = moveFocus(inProFocus_, getOwnItems().Count);
			}
			if (isBack())
			{
				// Left and right change research amounts on this screen, so only select or back
				// leaves it.
				inProExeNum_ = IN_PROCESS_END;
				menuExeNum_ = MENU_MAIN_SELECT;
			}
			return MENU_RETURN_STATE_EXE_MENU;
		}

		private bool isBack()
		{
			return isPushSoftLabel(SOFT_MODORU) || gc_.checkKeyPulse(MyCanvas.KEY_SELECT);
		}

		private int moveFocus(int focus, int num)
		{
			// An empty list always gives focus 0.
			if (num <= 0)
			{
				return 0;
			}
			if (gc_.checkKeyRepeat(MyCanvas.KEY_UP))
			{
				focus = (focus + num - 1) % num;
			}
			else if (gc_.checkKeyRepeat(MyCanvas.KEY_DOWN))
			{
				focus = (focus + 1) % num;
			}
			// The final clamp also fixes a focus that a touch set outside the list.
			return clamp(focus, 0, num - 1);
		}

		/** 開いている研究の番号 */
		private int[] getOpenResearch()
		{
			List<int> open = new List<int>();
			for (int i = 0; i < player.openResearch.Length; i++)
			{
				// Index 0 of a research row is its open flag.
				if (player.openResearch[i][0] == YES)
				{
					open.Add(i);
				}
			}
			return open.ToArray();
		}

		/** 持っている道具 { 種類, 番号 } */
		private List<int[]> getOwnItems()
		{
			List<int[]> items = new List<int[]>();
			for (int i = 0; i < player.itemList.Length; i++)
			{
				for (int j = 0; j < player.itemList[i].Length; j++)
				{
					// Returns { type, id } pairs in catalogue order; drawMenu and the item focus
					// use the same order.
					if (player.itemList[i][j][Item.HAVE] == YES)
					{
						items.Add(new int[] { i, j });
					}
				}
			}
			return items;
		}

		//--------------------------------------------------
		// 新着マーク
		//--------------------------------------------------

		public void addMenuNewMark(int id)
		{
			menuNewFlag_[id] = true;
		}

		public void deleteMenuNewMark(int id)
		{
			menuNewFlag_[id] = false;
		}

		/** 項目に新着があるか（メイン項目はサブ項目のどれかにあれば） */
		public bool checkMenuNewFlag(int id)
		{
			if (menuNewFlag_[id])
			{
				return true;
			}
			// A main item is its own parent. It shows a mark when any of its children has one, so
			// a mark on CALL_MENU_FISH_CHANGE_ITEM also lights CALL_MENU_FISH.
			if (CALL_MENU_PARENT[id] == id)
			{
				for (int i = 0; i < CALL_MENU_ALL_NUM; i++)
				{
					if (i != id && CALL_MENU_PARENT[i] == id && menuNewFlag_[i])
					{
						return true;
					}
				}
			}
			return false;
		}

		//--------------------------------------------------
		// システムメニュー（記録、設定変更、玩法、Net排行榜、前往标题）
		//--------------------------------------------------

		public void setSystemMenuExeNum(int num)
		{
			systemMenuExeNum_ = num;
			systemFrame_ = 0;
			systemMenuReturn_ = false;
			inProExeNum_ = IN_PROCESS_SYSTEM;
			inProFocus_ = 0;
			// The save screen starts on the current slot.
			saveLine_ = currentSaveSlot_;
			manualPage_ = 0;
			if (num == SYSTEM_MENU_TITLE)
			{
				// Focus 1 equals NO and picks the second button.
				inProFocus_ = 1;		// 「否」から
			}
			if (num == SYSTEM_MENU_NETRANK)
			{
				// A fresh ranking sample is built and set up every time the ranking screen opens.
				netRank_ = new NetRank.RankSample();
				netRank_.init();
			}
			gc_.setSoftLabel(string.Empty, softLabels_[SOFT_MODORU]);
		}

		/** システムメニューの処理（毎フレーム）。終わったら true */
		public bool systemMenuPro()
		{
			systemFrame_++;
			switch (systemMenuExeNum_)
			{
			case SYSTEM_MENU_NONE:
				// With nothing running, the system menu reports that it has finished at once.
				return true;

			case SYSTEM_MENU_SAVE:
				if (gc_.checkKeyRepeat(MyCanvas.KEY_UP) || gc_.checkKeyRepeat(MyCanvas.KEY_DOWN)
					|| gc_.checkKeyRepeat(MyCanvas.KEY_LEFT) || gc_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
				{
					// With only two slots, any direction switches between them.
					saveLine_ = (saveLine_ + 1) % 2;
				}
				else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT))
				{
					// The chosen slot becomes current, so later autosaves and going to the title
					// also use it.
					currentSaveSlot_ = saveLine_;
					saveGame(false);
					systemMenuExeNum_ = SYSTEM_MENU_SAVE_END;
					systemFrame_ = 0;
				}
				else if (isPushSoftLabel(SOFT_MODORU))
				{
					return endSystemMenu();
				}
				return false;

			case SYSTEM_MENU_SAVE_END:
				if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT) || isPushSoftLabel(SOFT_MODORU) || 40 < systemFrame_)
				{
					return endSystemMenu();
				}
				return false;

			case SYSTEM_MENU_CONFIG:
				inProFocus_ = moveFocus(inProFocus_, CONFIG_ROW_NUM);
				if (gc_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
				{
					// Changes apply at once through setConfig; select or back only saves the
					// settings and leaves.
					changeConfig(inProFocus_, 1);
				}
				else if (gc_.checkKeyRepeat(MyCanvas.KEY_LEFT))
				{
					changeConfig(inProFocus_, -1);
				}
				else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT) || isPushSoftLabel(SOFT_MODORU))
				{
					saveSettingData();
					return endSystemMenu();
				}
				return false;

			case SYSTEM_MENU_MANUAL:
				if (gc_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
				{
					// Pages wrap in both directions.
					manualPage_ = (manualPage_ + 1) % manualList.Length;
				}
				else if (gc_.checkKeyRepeat(MyCanvas.KEY_LEFT))
				{
					manualPage_ = (manualPage_ + manualList.Length - 1) % manualList.Length;
				}
				else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT) || isPushSoftLabel(SOFT_MODORU))
				{
					return endSystemMenu();
				}
				return false;

			case SYSTEM_MENU_NETRANK:
				if (netRank_.errState != NetRank.RankSample.ERR_STATE_NONE)
				{
					Dialog dialog = new Dialog(Dialog.DIALOG_INFO, STRTBL[STR_ERROR]);
					dialog.setText(netRank_.errState == NetRank.RankSample.ERR_STATE_SCORE_ZERO ? "还没有得分记录" : getHttpErrorText());
					dialog.show();
					// The error is cleared after its dialog is shown, so each error produces one
					// dialog.
					netRank_.errState = NetRank.RankSample.ERR_STATE_NONE;
				}
				if (netRank_.update())
				{
					return endSystemMenu();
				}
				return false;

			case SYSTEM_MENU_TITLE:
				if (gc_.checkKeyRepeat(MyCanvas.KEY_LEFT) || gc_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
				{
					inProFocus_ = (inProFocus_ + 1) % 2;
				}
				else if (gc_.checkKeyPulse(MyCanvas.KEY_SELECT))
				{
					// Read before endSystemMenu, since YES is 0, the first button. goTitle runs
					// last; its closeMenu leaves the menu to reopen with a CLOSE result.
					bool yes = inProFocus_ == YES;
					endSystemMenu();
					if (yes)
					{
						goTitle();
					}
					return true;
				}
				else if (isPushSoftLabel(SOFT_MODORU))
				{
					return endSystemMenu();
				}
				return false;
			}
			return true;
		}

		private bool endSystemMenu()
		{
			systemMenuExeNum_ = SYSTEM_MENU_NONE;
			// IN_PROCESS_END tells proMenu that the system screen has finished.
			inProExeNum_ = IN_PROCESS_END;
			netRank_ = null;
			if (systemMenuReturn_)
			{
				gc_.setSoftLabel(string.Empty, softLabels_[SOFT_MODORU]);
			}
			return true;
		}

		/** ゲームを中断データに書いてタイトルへ戻る */
		private void goTitle()
		{
			// Auto-saves to the current slot before leaving, then stops music, drops queued
			// windows and switches to the title form.
			saveGame(true);
			sndManager.stopBgm();
			subEvent.Clear();
			closeMenu(MENU_RETURN_STATE_CLOSE);
			form.FormManager.getInstance().changeCurrentForm(frmTitle_);
			frmGame_ = null;
		}

		/** 設定の行 row の値を add だけ変える（端で止まる） */
		private void changeConfig(int row, int add)
		{
			int id = configId(row);
			// Volumes go from 0 to 5; speed and vibration from 0 to 1. BGM at 5 plus 1 stays at 5.
			int max = (id == SYSTEM_BGM_VOLUME || id == SYSTEM_SE_VOLUME) ? VOLUME_MAX : 1;
			setConfig(id, clamp(systemSettingInfo_[id] + add, 0, max));
		}

		private static int configId(int row)
		{
			switch (row)
			{
			// Row order matches the names drawn on the config screen and the types array there.
			case 0: return SYSTEM_GAME_SPEED;
			case 1: return SYSTEM_BGM_VOLUME;
			case 2: return SYSTEM_SE_VOLUME;
			default: return SYSTEM_USE_VIB;
			}
		}

		private void setConfig(int id, int value)
		{
			systemSettingInfo_[id] = value;
			// Vibration is reapplied on every call, whichever setting changed. Volumes are sent to
			// the sound manager only when it exists.
			gc_.setUseVib(systemSettingInfo_[SYSTEM_USE_VIB] == 1);
			if (sndManager != null)
			{
				if (id == SYSTEM_BGM_VOLUME)
				{
					sndManager.setVol(SoundManager.SOUND_BGM, SoundManager.toVol(value));
				}
				if (id == SYSTEM_SE_VOLUME)
				{
					sndManager.setVol(SoundManager.SOUND_SE, SoundManager.toVol(value));
				}
			}
		}

		public void drawSystemMenu(Graphics g)
		{
			int[] pos;
			int x;
			int y;
			switch (systemMenuExeNum_)
			{
			case SYSTEM_MENU_SAVE:
				pos = drawWindow(g, WINDOW_TYPE_NORMAL, "记录", 200, 130, 0, null);
				x = pos[0] + 12;
				y = pos[1] + 26;
				gc_.setColor(g, Graphics.getColorOfRGB(60, 100, 200));
				gc_.drawString(g, "请选择记录的位置", x, y + 12);
				for (int n = 0; n < 2; n++)
				{
					// Slots are drawn 36 pixels apart, each with a touch area that carries
					// TOUCH_MENU_LIST | slot.
					int ry = y + 22 + n * 36;
					if (n == saveLine_)
					{
						gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
						gc_.fillRect(g, x - 2, ry - 1, 176, 34);
					}
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					int date = sysSave_.ints[SYSSAVEI_SAVE1_DATE + n];
					gc_.drawString(g, "存档栏" + (n + 1), x, ry + 12);
					// -1 is the empty date set in defSysSaveI_.
					if (date == -1)
					{
						gc_.drawString(g, "空存档", x + 60, ry + 12);
					}
					else
					{
						gc_.drawString(g, sysSave_.strs[SYSSAVES_SAVE1_NAME + n], x + 60, ry + 12);
						// Decodes the slot date back into 1-based parts: 101 shows year 3, month
						// 2, week 2.
						gc_.drawString(g, (date / 48 + 1) + "年" + (date / 4 - date / 48 * 12 + 1) + "月" + (date % 4 + 1) + "周  "
							+ MyCanvas.commaSeparate(long.Parse(sysSave_.strs[SYSSAVES_SAVE1_MONEY + n])) + "円", x + 8, ry + 28);
					}
					GameView.addTouch(g, GameView.ID_LIST, x - 2, ry - 1, 176, 34, TOUCH_MENU_LIST | n);
				}
				break;

			case SYSTEM_MENU_SAVE_END:
				pos = drawWindow(g, WINDOW_TYPE_NORMAL, "记录", 160, 70, 0, null);
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, "存档栏" + (currentSaveSlot_ + 1) + "记录完毕", pos[0] + 80, pos[1] + 44, Graphics.ANCHOR_CENTER);
				GameView.addTouch(2);
				break;

			case SYSTEM_MENU_CONFIG:
				pos = drawWindow(g, WINDOW_TYPE_NORMAL, "设定变更", 200, 110, 0, null);
				x = pos[0] + 12;
				y = pos[1] + 28;
				string[] names = { "速度", "BGM", "效果音", "振动" };
				int[] types = { TOUCH_GAME_SPEED, TOUCH_BGM_VOLUME, TOUCH_SE_VOLUME, TOUCH_USE_VIB };
				for (int i = 0; i < CONFIG_ROW_NUM; i++)
				{
					int ry = y + i * 18;
					int id = configId(i);
					int value = systemSettingInfo_[id];
					if (i == inProFocus_)
					{
						gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
						gc_.fillRect(g, x - 2, ry - 1, 176, 16);
					}
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, names[i], x, ry + 12);
					string text;
					if (id == SYSTEM_GAME_SPEED)
					{
						text = value == 1 ? "高速" : "普通";
					}
					else if (id == SYSTEM_USE_VIB)
					{
						text = value == 1 ? "开" : "关";
					}
					else
					{
						text = value + "/" + VOLUME_MAX;
					}
					gc_.drawString(g, text, x + 120, ry + 12, Graphics.ANCHOR_CENTER);
					GameView.addTouch(g, GameView.ID_KEYCLICK, x - 2, ry - 1, 80, 16, TOUCH_MENU_LIST | i);
					// 値の左右：押すと値を直接書く
					int max = (id == SYSTEM_GAME_SPEED || id == SYSTEM_USE_VIB) ? 1 : VOLUME_MAX;
					// The areas left and right of the value store value - 1 and value + 1 clamped
					// to the row's range, so at volume 0 the left area still sends 0.
					GameView.addTouch(g, GameView.ID_KEYCLICK, x + 80, ry - 1, 20, 16, types[i] | clamp(value - 1, 0, max));
					GameView.addTouch(g, GameView.ID_KEYCLICK, x + 140, ry - 1, 20, 16, types[i] | clamp(value + 1, 0, max));
				}
				// The arrow follows the focused row, 18 pixels per row.
				smallLRMoveArrow(g, ARROW_TYPE_M, MOVE_LR_ARROW_LR, x + 90, y + inProFocus_ * 18 + 2, 60, true);
				break;

			case SYSTEM_MENU_MANUAL:
				pos = drawWindow(g, WINDOW_TYPE_NORMAL, "玩法 " + (manualPage_ + 1) + "/" + manualList.Length, 210, 180, 0, null);
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				string[] lines = MyCanvas.split(manualList[manualPage_], "\n");
				for (int i = 0; i < lines.Length; i++)
				{
					gc_.drawString(g, lines[i], pos[0] + 12, pos[1] + 38 + i * 15);
				}
				// Arrows appear only when there is more than one page.
				if (1 < manualList.Length)
				{
					smallLRMoveArrow(g, ARROW_TYPE_M, MOVE_LR_ARROW_LR, pos[0] + 8, pos[1] + 4, 194, true);
				}
				break;

			case SYSTEM_MENU_NETRANK:
				netRank_.draw(g);
				break;

			case SYSTEM_MENU_TITLE:
				pos = drawWindow(g, WINDOW_TYPE_NORMAL, "前往标题", 180, 90, 0, null);
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, "中断数据记录后", pos[0] + 90, pos[1] + 36, Graphics.ANCHOR_CENTER);
				gc_.drawString(g, "返回标题吗？", pos[0] + 90, pos[1] + 52, Graphics.ANCHOR_CENTER);
				string[] buttons = { "是", "否" };
				for (int i = 0; i < 2; i++)
				{
					int bx = pos[0] + 30 + i * 80;
					int by = pos[1] + 62;
					if (i == inProFocus_)
					{
						gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
						gc_.fillRect(g, bx - 2, by, 44, 16);
					}
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, buttons[i], bx + 20, by + 13, Graphics.ANCHOR_CENTER);
					GameView.addTouch(g, GameView.ID_DLGSEL, bx - 2, by, 44, 16, TOUCH_MENU_LIST | i);
				}
				break;
			}
		}

		//--------------------------------------------------
		// タッチの値（GameForm から）
		//--------------------------------------------------

		public int getTouchValue(int type, int index)
		{
			// Only the kind bits are compared. For lists, the active list is picked in this order:
			// save screen, picture book, fishing history, then inProFocus_.
			type &= TOUCH_ALL;
			switch (type)
			{
			case TOUCH_MENU_LIST:
				if (systemMenuExeNum_ == SYSTEM_MENU_SAVE)
				{
					return saveLine_;
				}
				if (menuExeNum_ == MENU_INFO_PICTURE_BOOK)
				{
					return pictureBookFocus_;
				}
				if (menuExeNum_ == MENU_INFO_FISHING_HISTORY)
				{
					return fishHistoryWorkFocus_;
				}
				return inProFocus_;
			case TOUCH_GAME_SPEED:
				return systemSettingInfo_[SYSTEM_GAME_SPEED];
			case TOUCH_BGM_VOLUME:
				return systemSettingInfo_[SYSTEM_BGM_VOLUME];
			case TOUCH_SE_VOLUME:
				return systemSettingInfo_[SYSTEM_SE_VOLUME];
			case TOUCH_USE_VIB:
				return systemSettingInfo_[SYSTEM_USE_VIB];
			}
			// Kinds not handled here read as 0.
			return 0;
		}

		public void setTouchValue(int type, int value)
		{
			type &= TOUCH_ALL;
			switch (type)
			{
			case TOUCH_KEY:
				// The value is a key bit number: value 4 clicks key mask 16.
				gc_.keyClick(1 << value);
				break;
			case TOUCH_MENU_LIST:
				// Uses the same order of priority as getTouchValue, so a touch writes the focus
				// that is currently read.
				if (systemMenuExeNum_ == SYSTEM_MENU_SAVE)
				{
					saveLine_ = value;
				}
				else if (menuExeNum_ == MENU_INFO_PICTURE_BOOK)
				{
					pictureBookFocus_ = value;
				}
				else if (menuExeNum_ == MENU_INFO_FISHING_HISTORY)
				{
					fishHistoryWorkFocus_ = value;
				}
				else
				{
					inProFocus_ = value;
				}
				break;
			case TOUCH_GAME_SPEED:
				setConfig(SYSTEM_GAME_SPEED, value);
				break;
			case TOUCH_BGM_VOLUME:
				setConfig(SYSTEM_BGM_VOLUME, value);
				break;
			case TOUCH_SE_VOLUME:
				setConfig(SYSTEM_SE_VOLUME, value);
				break;
			case TOUCH_USE_VIB:
				setConfig(SYSTEM_USE_VIB, value);
				break;
			}
		}

		//--------------------------------------------------
		// メニューの描画
		//--------------------------------------------------

		public void drawMenu(Graphics g)
		{
			int tx = 5;
			int ty = FieldMapManager.VIEW_Y + 1;
			if (menuExeNum_ == MENU_MAIN_SELECT)
			{
				drawMenu(g, menuMainList, tx, ty, menuMainFocus_, menuOpenTime_, !subMenuOpen_);
				if (subMenuOpen_)
				{
					// The sub column opens beside the main column, level with the focused main
					// row.
					drawSubMenu(g, subMenuList, tx + MENU_W + 2, ty + menuMainFocus_ * MENU_H, subMenuFocus_, subMenuOpenTime_, menuOpenTime_);
				}
				return;
			}
			if (menuExeNum_ == MENU_INFO_PICTURE_BOOK)
			{
				string[] rows = new string[defFishData.Length];
				for (int i = 0; i < rows.Length; i++)
				{
					int[] book = player.fishPictureBook[i];
					// Fish never caught are listed without their name.
					rows[i] = (i + 1) + "  " + (0 < book[Player.FISHING_NUM] ? defFishData[i].name : "？？？");
				}
				drawListWindow(g, "图鉴", rows, pictureBookFocus_, string.Empty);
				return;
			}
			if (menuExeNum_ == MENU_INFO_FISHING_HISTORY)
			{
				string[] rows = new string[defFishData.Length];
				for (int i = 0; i < rows.Length; i++)
				{
					int[] book = player.fishPictureBook[i];
					if (0 < book[Player.FISHING_NUM])
					{
						rows[i] = defFishData[i].name + "  " + book[Player.FISHING_NUM] + "只  " + book[Player.FISHING_MAX_SIZE] + "cm";
					}
					else
					{
						rows[i] = "？？？  0只";
					}
				}
				drawListWindow(g, "钓鱼记录", rows, fishHistoryWorkFocus_, string.Empty);
				return;
			}
			if (menuExeNum_ != MENU_EXE)
			{
				return;
			}
			if (inProExeNum_ == IN_PROCESS_SYSTEM)
			{
				drawSystemMenu(g);
			}
			else if (inProExeNum_ == IN_PROCESS_RESEARCH)
			{
				int[] open = getOpenResearch();
				string[] rows = new string[open.Length];
				for (int i = 0; i < open.Length; i++)
				{
					int[] research = player.openResearch[open[i]];
					rows[i] = researchList[open[i]].name + " Lv" + research[1] + " 每月" + MyCanvas.commaSeparate(research[2]) + "円";
				}
				string footer = string.Empty;
				if (0 < open.Length)
				{
					// The footer shows the money stored so far (index 3) against the research's
					// maximum.
					int[] focus = player.openResearch[open[inProFocus_]];
					footer = MyCanvas.commaSeparate(focus[3]) + " / " + MyCanvas.commaSeparate(researchList[open[inProFocus_]].maxMoney) + "円";
				}
				int[] pos = drawListWindow(g, "研究", rows, inProFocus_, footer);
				if (0 < open.Length)
				{
					// The arrow sits just below the last visible row.
					smallLRMoveArrow(g, ARROW_TYPE_M, MOVE_LR_ARROW_LR, pos[0] + 8, pos[1] + 26 + LIST_ROWS * 16 + 4, 184, true);
				}
			}
			else if (inProExeNum_ == IN_PROCESS_ITEM)
			{
				List<int[]> items = getOwnItems();
				string[] rows = new string[items.Count];
				for (int i = 0; i < rows.Length; i++)
				{
					int[] item = items[i];
					rows[i] = player.fishingItemList[item[0]][item[1]].name + "  EXP " + player.itemList[item[0]][item[1]][Item.EXP];
				}
				drawListWindow(g, "道具", rows, inProFocus_, string.Empty);
			}
			else if (inProExeNum_ == IN_PROCESS_INFO)
			{
				int[] pos = drawWindow(g, WINDOW_TYPE_NORMAL, "收支报告", 200, 120, 0, null);
				int[][] month = player.moneyTable[Player.TABLE_TIME_MONTH];
				int[][] year = player.moneyTable[Player.TABLE_TIME_YEAR];
				long monthIn = 0, monthOut = 0, yearIn = 0, yearOut = 0;
				for (int i = 0; i < Player.TABLE_GUEST; i++)	// the money rows: the kinds from TABLE_GUEST on count guests and goods
				{
					monthIn += month[i][Player.TABLE_MONEY_IN];
					monthOut += month[i][Player.TABLE_MONEY_OUT];
					yearIn += year[i][Player.TABLE_MONEY_IN];
					yearOut += year[i][Player.TABLE_MONEY_OUT];
				}
				string[] labels = { "所持金", "本月收入", "本月支出", "今年收入", "今年支出" };
				long[] values = { player.getMoney(), monthIn, monthOut, yearIn, yearOut };
				for (int i = 0; i < labels.Length; i++)
				{
					int ry = pos[1] + 38 + i * 17;
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, labels[i], pos[0] + 14, ry);
					gc_.drawString(g, MyCanvas.commaSeparate(values[i]) + "円", pos[0] + 186, ry, 1);		// MyCanvas の 1 = 右寄せ
				}
			}
		}

		/** 項目の一覧ウィンドウ（LIST_ROWS 行ずつ、focus が見えるようにずらす） */
		private int[] drawListWindow(Graphics g, string title, string[] rows, int focus, string footer)
		{
			int w = 200;
			int h = 52 + LIST_ROWS * 16;
			int[] pos = drawWindow(g, WINDOW_TYPE_NORMAL, title, w, h, 0, null);
			int x = pos[0] + 12;
			int y = pos[1] + 26;
			if (rows.Length == 0)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, "没有", x, y + 12);
				return pos;
			}
			// Scrolls only as far as needed to keep the focus on the last visible row. With 10
			// rows, focus 8 gives top 3 and shows rows 3 to 8; focus 2 gives top 0.
			int top = clamp(focus - LIST_ROWS + 1, 0, Math.Max(0, rows.Length - LIST_ROWS));
			for (int i = 0; i < LIST_ROWS && top + i < rows.Length; i++)
			{
				int n = top + i;
				if (n == focus)
				{
					gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
					gc_.fillRect(g, x - 2, y + i * 16 - 1, w - 32, 15);
				}
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, rows[n], x, y + i * 16 + 12);
				// The touch value is the absolute row index, not its position on screen.
				GameView.addTouch(g, GameView.ID_KEYCLICK, x - 2, y + i * 16 - 1, w - 32, 15, TOUCH_MENU_LIST | n);
			}
			if (LIST_ROWS < rows.Length)
			{
				// A scrollbar is drawn only when the rows do not all fit.
				drawVerticalScroll(g, pos[0] + w - 16, y, 5, LIST_ROWS * 16, top, rows.Length, LIST_ROWS);
			}
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			gc_.drawString(g, footer, pos[0] + w / 2, y + LIST_ROWS * 16 + 12, Graphics.ANCHOR_CENTER);
			return pos;
		}

		//--------------------------------------------------
		// 描画の道具
		//--------------------------------------------------

		public static int[] drawWindow(Graphics g, int type, string title, int w, int h, int buttonNum)
		{
			// The six-argument form passes null as the last argument.
			return drawWindow(g, type, title, w, h, buttonNum, null);
		}

		/**
		 * 数字の画像で str を描く。数字 n は (u + n * w, v)、数字以外（- など）は 10 番目の絵。
		 * space は文字の間、anchor は ANCHOR_RIGHT / ANCHOR_CENTER / 左
		 */
		public static void drawNumImage(Graphics g, Image img, string str, int x, int y, int u, int v, int w, int h, int space, int anchor)
		{
			// "123" with w 8 and space 1 is 3*8 + 2 = 26 pixels wide, so centring starts at x -
			// 13.
			int width = str.Length * w + (str.Length - 1) * space;
			int dx = x;
			if (anchor == ANCHOR_RIGHT)
			{
				dx = x - width;
			}
			else if (anchor == ANCHOR_CENTER)
			{
				dx = x - width / 2;
			}
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				// A digit n uses cell n; anything else uses cell 10, at u + 10*w.
				int cell = ('0' <= c && c <= '9') ? c - '0' : 10;
				gc_.drawImage(g, img, dx + i * (w + space), y, u + cell * w, v, w, h);
			}
		}

		/** per（0～100）だけ下から満ちるゲージ */
		public static void drawVerticalGaugeImage(Graphics g, Image img, int x, int y, int u, int v, int w, int h, int per)
		{
			// per 25 with h 40 fills 10 pixels, taken from the bottom 10 rows of the source and
			// drawn at the bottom.
			int fill = h * clamp(per, 0, 100) / 100;
			if (0 < fill)
			{
				gc_.drawImage(g, img, x, y + h - fill, u, v + h - fill, w, fill);
			}
		}

		/** per（0～100）だけ左から満ちるゲージ */
		public static void drawHorizontalGaugeImage(Graphics g, Image img, int x, int y, int u, int v, int w, int h, int per)
		{
			// The same idea from the left: per 50 with w 60 draws the first 30 source columns.
			int fill = w * clamp(per, 0, 100) / 100;
			if (0 < fill)
			{
				gc_.drawImage(g, img, x, y, u, v, fill, h);
			}
		}

		/** 指の矢印。angle の向きを指して、move なら揺れる */
		public static void drawFingerSelectArrow(Graphics g, int angle, bool move, int x, int y)
		{
			if (move)
			{
				// The counter wraps at 100000. The offset is 0 for counts 0 to 5 and 1 for 6 to
				// 11, so the arrow moves one pixel every 6 frames.
				fingerSelectArrowCount_ = (fingerSelectArrowCount_ + 1) % 100000;
			}
			int ofs = fingerSelectArrowCount_ / 6 % 2;
			Image img = ap_.getCommonImg(COMMON_IMG_COMMON);
			if (angle == ANGLE_LEFT)
			{
				gc_.drawImage(g, img, x + ofs, y, 174, 50, 16, 10);
			}
			else if (angle == ANGLE_RIGHT)
			{
				// The left-pointing image is flipped to point right, and the flip is turned off
				// again straight after.
				g.setFlipMode(Graphics.FLIP_HORIZONTAL);
				gc_.drawImage(g, img, x - ofs, y, 174, 50, 16, 10);
				g.setFlipMode(Graphics.FLIP_NONE);
			}
			else if (angle == ANGLE_TOP)
			{
				gc_.drawImage(g, img, x, y - ofs, 190, 54, 8, 4);
			}
			else
			{
				gc_.drawImage(g, img, x, y + ofs, 190, 50, 8, 4);
			}
		}

		/** 縦のスクロールバー：all 行のうち value 行目から vmax 行が見えている */
		public static void drawVerticalScroll(Graphics g, int x, int y, int w, int h, int value, int all, int vmax)
		{
			gc_.setColor(g, 200, 200, 200);
			gc_.fillRect(g, x, y, w, h);
			// No bar when every row fits, which also keeps the division below from using a zero
			// divisor.
			if (all <= vmax || all <= 0)
			{
				return;
			}
			// Bar height is proportional and at least 4. With h 96, vmax 6 and all 10: barH 57,
			// and value 4 puts it at y + 39 * 4 / 4 = y + 39.
			int barH = clampMin(h * vmax / all, 4);
			int barY = y + (h - barH) * clamp(value, 0, all - vmax) / (all - vmax);
			gc_.setColor(g, 80, 140, 220);
			gc_.fillRect(g, x, barY, w, barH);
		}

		public static void smallLeftMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, bool move, TouchOption opt, bool repeat)
		{
			// Registers only the touch area, moved left by the posTable offset plus the canvas
			// draw offset.
			appli.surface.GameView.addTouch(g, repeat ? GameView.ID_ARROWPRESS : GameView.ID_ARROW, x - posTable[smallLRMoveArrowCount_] + MyCanvas.drawOffsetPos_x, y + 4 + MyCanvas.drawOffsetPos_y, (Seb)null, 3, GameView.KEYID_LEFT, opt);
		}

		public static void smallLRMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, bool move)
		{
			// Both arrows get a 10-pixel touch margin on every side and do not repeat while held.
			smallLRMoveArrow(g, imgType, type, x, y, w, posTable, move, TouchOption.create().margin(10, 10, 10, 10), TouchOption.create().margin(10, 10, 10, 10), false);
		}

		/** 押し続けで値が動く版 */
		public static void smallLRMoveArrow(Graphics g, int imgType, int type, int x, int y, int w, bool move, TouchOption leftOpt, TouchOption rightOpt)
		{
			smallLRMoveArrow(g, imgType, type, x, y, w, posTable, move, leftOpt, rightOpt, true);
		}

		//--------------------------------------------------
		// 計算
		//--------------------------------------------------

		public static int clamp(int value, int min, int max)
		{
			// min is checked first, so when min exceeds max the result is min.
			if (value < min)
			{
				return min;
			}
			if (max < value)
			{
				return max;
			}
			return value;
		}

		public static int clampMax(int value, int max)
		{
			return value < max ? value : max;
		}

		public static int clampMin(int value, int min)
		{
			return min < value ? value : min;
		}

		/** 矩形同士が重なるか */
		public static bool checkHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			// Edges are half-open: a box at x 0 wide 10 does not touch one starting at x 10.
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		/** speed だけ動かした a と b の重なり（重ならなければ null） */
		public static Rect checkHitRect(Vector2D speed, Rect a, Rect b)
		{
			// Tests a at its position after moving by speed and returns the overlapping rectangle.
			// a at (0,0) 10x10 moved by (5,0) against b at (12,0) 10x10 gives (12,0) 3x10.
			int ax = a.x + speed.x;
			int ay = a.y + speed.y;
			if (!checkHitRect(ax, ay, a.w, a.h, b.x, b.y, b.w, b.h))
			{
				return null;
			}
			int left = Math.Max(ax, b.x);
			int top = Math.Max(ay, b.y);
			int right = Math.Min(ax + a.w, b.x + b.w);
			int bottom = Math.Min(ay + a.h, b.y + b.h);
			return new Rect(left, top, right - left, bottom - top);
		}

		/** 4桁の数字 { 千, 百, 十, 一 } */
		public static int[] colScore_4(int value)
		{
			// Keeps the last four digits: 12345 gives { 2, 3, 4, 5 }.
			return new int[] { value / 1000 % 10, value / 100 % 10, value / 10 % 10, value % 10 };
		}

		/**
		 * マップ上の点 (x, y) があるセル番号 { xi, yi }。
		 * セル (xi, yi) の左上は ((xi - yi) * STEP_X, (xi + yi) * STEP_Y)、菱形の中心はそこから (STEP_X, STEP_Y)
		 */
		public static int[] getCellLocation(int x, int y, int[] result)
		{
			if (result == null)
			{
				result = new int[2];
			}
			int sx = MapChip2.STEP_X;
			int sy = MapChip2.STEP_Y;
			// Measures from the diamond centre, then undoes the isometric projection. xi is (dx/sx
			// + dy/sy)/2 over a shared denominator, and the added sx*sy rounds to the nearest
			// cell. If STEP_X were 32 and STEP_Y 16, the point (64,32) would give xi 1536/1024 = 1
			// and yi 512/1024 = 0.
			int dx = x - sx;
			int dy = y - sy;
			int unit = 2 * sx * sy;
			result[0] = floorDiv(dx * sy + dy * sx + sx * sy, unit);
			result[1] = floorDiv(dy * sx - dx * sy + sx * sy, unit);
			return result;
		}

		public int[] getCellLocation(int x, int y)
		{
			// Writes into and returns the one shared getCellLocation_tmp array, so the next call
			// overwrites a previous result.
			return getCellLocation(x, y, getCellLocation_tmp);
		}

		private static int floorDiv(int a, int b)
		{
			// Rounds toward negative infinity: -3/2 is -1 in C# and steps to -2, so points left of
			// or above the origin land in negative cells.
			int q = a / b;
			if ((a % b != 0) && ((a < 0) != (b < 0)))
			{
				q--;
			}
			return q;
		}

		/** セル番号 (xi, yi) の左上のマップ座標 */
		public int[] getIsometric(int xi, int yi)
		{
			// Returns a shared array that the next call overwrites.
			getIsometricView_tmp[0] = (xi - yi) * MapChip2.STEP_X;
			getIsometricView_tmp[1] = (xi + yi) * MapChip2.STEP_Y;
			return getIsometricView_tmp;
		}

		/** マップ座標をセルの軸に沿った（真上から見た）座標にする：菱形が軸に平行な四角になる */
		public int[] transormTopView(int x, int y)
		{
			int sx = MapChip2.STEP_X;
			int sy = MapChip2.STEP_Y;
			// Integer division truncates. If STEP_X were 32 and STEP_Y 16, (32,16) would become
			// (32,0) and (-32,16) would become (0,32), so the diamond's edges lie along the axes.
			transormTopView_tmp[0] = (x * sy + y * sx) / sx;
			transormTopView_tmp[1] = (y * sx - x * sy) / sx;
			return transormTopView_tmp;
		}
	}
}
