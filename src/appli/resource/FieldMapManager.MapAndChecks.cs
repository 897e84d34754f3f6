/*
 * The state part of FieldMapManager: the map data, the cursor and camera, the process states
 * (proExeNum_ and PRO_*) with the sub-states of every job, the lists the other parts share, and
 * the helpers the other parts call: map loading, cursor and camera, chip searches, steward lines,
 * the weekly and monthly rules, the discovery checks and the tour creation.
 *
 * Map pack (RSRES_MAP), read by loadMap:
 *   map.txt       one line per map row y (top row first), the chip numbers of that row from x = 0,
 *                 separated by commas (MapChip2.TYPE_*, e.g. 0 empty field, 18 hotel, 21 info
 *                 office, 24 road, 22 bus stop, 28 railway, 26 station, 32 pond, 31 sea port).
 *                 Every row has the same length; mapData[y][x] is the chip of line y, column x.
 *                 The map is at least 11 x 11, because init fixes the lot (the cells the key
 *                 cursor may reach) to 1..9.
 *   unlockdat.txt the same shape: the unlock group of each chip. 0 = open from the start; n > 0 =
 *                 locked until a research bonus BONUS_SCR_MAP_OK n (or the train/sea bonuses, which
 *                 open chips 26-28 / 29-31 whatever their group) opens it.
 * Empty lines are dropped by the loader. Cars run up the column of the bus stop from the bottom
 * row, trains up the column of the station (vehicleCreatePos).
 */
using System;
using System.Collections.Generic;
using appli.obj;
using appli.objectBase;
using appli.script;
using appli.surface;
using mySystem.lib.counter;
using mySystem.lib.geom;
using mySystem.surface;
using mySystem.ui;

namespace appli.resource
{
	public partial class FieldMapManager
	{
		//--------------------------------------------------
		// 処理の状態 (proExeNum_)
		//--------------------------------------------------
		public const int GO_TO_THIS = 0;

		/// <summary>
		/// Values of proExeNum_, one per top-level job of the field map. Code in this part compares
		/// proExeNum_ only with PRO_MAP_SELECT, in moveCursor, to decide whether the camera follows
		/// the cursor when no key is held.
		/// </summary>
		public const int PRO_MAP_SELECT = 0;		// マップ（init が 0 にする）
		public const int PRO_MENU_MODE = 1;
		public const int PRO_SELECT_MAP_CHIP = 2;
		public const int PRO_SAVE = 3;
		public const int PRO_USE_CARD_MODE = 4;
		public const int PRO_TOUR_DELETE_CHECK = 5;
		public const int PRO_WORK_END = 6;
		public const int PRO_FUN_ADD = 7;
		public const int PRO_GET_TITLE = 8;
		public const int PRO_GET_SERVICE = 9;
		public const int PRO_FIND_NEW_FISH = 10;
		public const int PRO_FINE_NEW_TITLE = 11;
		public const int PRO_WORK_SELECT = 12;
		public const int PRO_CREATE_TOUR = 13;
		public const int PRO_FIND_NEW_TOUR = 14;
		public const int PRO_FISHING = 15;
		public const int PRO_RESEARCH_END = 16;
		public const int PRO_RIVER_WITH_FISH = 17;

		// タイルメニュー
		public const int SELECT_MAP_CHIP_INIT = 0;
		public const int SELECT_MAP_CHIP_SELECT = 1;
		public const int SELECT_MAP_CHIP_EXE = 2;
		public const int SELECT_MAP_CHIP_ERR_DIALOG = 3;
		public const int SELECT_MAP_CHIP_END = 4;
		/// <summary>
		/// Return codes are numbered separately from the SELECT_MAP_CHIP_* steps above. Both sets
		/// start at 0, so a step value and a return value must be kept in different variables and
		/// never compared with each other.
		/// </summary>
		public const int SELECT_MAP_CHIP_RETURN_STATE_THIS = 0;
		public const int SELECT_MAP_CHIP_RETURN_STATE_MAP = 1;
		public const int SELECT_MAP_CHIP_RETURN_STATE_FISH_AREA = 2;

		// タイルメニューのコマンド（selectMapCommandList_ の番号でもある）
		public const int COMMAND_NONE = 0;
		/// <summary>
		/// Each COMMAND_* value is also an index into selectMapCommandList_. A new command needs
		/// its label at the same index there, or the tile menu shows the wrong word.
		/// </summary>
		public const int COMMAND_GO_FISHING_AREA = 1;
		public const int COMMAND_CHANGE_FISH = 2;
		public const int COMMAND_ADD_FOOD = 3;
		public const int COMMAND_WORK = 4;
		public const int COMMAND_USE_CARD = 5;
		public const int COMMAND_CHANGE_SERVICE = 6;
		public const int COMMAND_INFO_CHANGE_SERVICE = 7;

		// 案内所とホテルは同じ番号の並び（案内所の空き行は HOTEL_LIST_SELECT に進むため）
		public const int OFFICE_INIT = 0;
		public const int OFFICE_SELECT = 1;
		public const int OFFICE_LIST_SELECT = 2;
		public const int OFFICE_DELETE_CHECK = 3;
		public const int OFFICE_END = 4;
		public const int HOTEL_INIT = 0;
		public const int HOTEL_SELECT = 1;
		public const int HOTEL_LIST_SELECT = 2;
		public const int HOTEL_DELETE_CHECK = 3;
		public const int HOTEL_END = 4;

		// 放流
		public const int FISH_CHANGE_INIT = 0;
		public const int FISH_CHANGE_SELECT = 1;
		public const int FISH_CHANGE_LIST_SELECT = 2;
		public const int FISH_CHANGE_DIALOG = 3;
		public const int FISH_CHANGE_END = 4;

		// 餌まき
		public const int ADD_FOOD_INIT = 0;
		public const int ADD_FOOD_SELECT = 1;
		public const int ADD_FOOD_THROW_FOOD = 2;
		public const int ADD_FOOD_THROW_END = 3;
		public const int ADD_FOOD_RESULT = 4;
		public const int ADD_FOOD_RESULT_END = 5;
		public const int ADD_FOOD_ERR = 6;
		public const int ADD_FOOD_END = 7;

		// カード使用
		public const int USE_CARD_INIT = 0;
		public const int USE_CARD_SELECT = 1;
		public const int USE_CARD_CONNECT_PANEL = 2;
		public const int USE_CARD_NEAR_PANEL = 3;
		public const int USE_CARD_CARD_DROP = 4;
		public const int USE_CARD_EFFECT_BALLOON = 5;
		public const int USE_CARD_DIALOG = 6;
		public const int USE_CARD_END = 7;
		public const int USE_CARD_DROP_WAIT = 10;
		public const int USE_CARD_RETURN_STATE_THIS = 0;
		public const int USE_CARD_RETURN_STATE_COMPLETE = 1;
		public const int USE_CARD_RETURN_STATE_RETURN = 2;

		/// <summary>
		/// Kinds of card effect held in cardChangeType_, which starts as CARD_CHANGE_TYPE_NONE.
		/// </summary>
		public const int CARD_CHANGE_TYPE_NONE = 0;
		public const int CARD_CHANGE_TYPE_ADD = 1;
		public const int CARD_CHANGE_TYPE_CONNECT = 2;

		// 水辺のつながり（なしは AppData.ERR_NUM）
		public const int WATER_CONNECT_TYPE_RIVER = 0;
		public const int WATER_CONNECT_TYPE_BIG_RIVER = 1;
		public const int WATER_CONNECT_TYPE_LAKE = 2;

		// 工事の選択
		public const int WORK_SELECT_INIT = 0;
		public const int WORK_SELECT_SELECT = 1;
		public const int WORK_SELECT_WINDOW = 2;
		public const int WORK_SELECT_END = 3;
		public const int WORK_INIT = 0;
		public const int WORK_SELECT = 1;
		public const int WORK_DIALOG = 2;
		public const int WORK_END = 3;

		// 工事の終了
		public const int WORK_END_PRO_INIT = 0;
		public const int WORK_END_PRO_ANIME = 1;
		public const int WORK_END_PRO_SELECT = 2;
		public const int WORK_END_PRO_LV_UP_PAGE_1 = 3;
		public const int WORK_END_PRO_LV_UP_PAGE_2 = 4;
		public const int WORK_END_PRO_END = 5;

		// ツアー詳細
		public const int IN_PROCESS_INIT = 0;
		public const int IN_PROCESS_RUN = 1;
		public const int IN_PROCESS_END = 2;

		// ツアー作成（proCreateTour）
		private const int CREATE_TOUR_INIT = 0;
		private const int CREATE_TOUR_LIST = 1;
		private const int CREATE_TOUR_PLACE = 2;
		private const int CREATE_TOUR_END = 3;
		/// <summary>
		/// Rows per tour page. The page count is a ceiling division: 7 tours give (7 + 4) / 5 = 2
		/// pages, the second with 2 filled rows.
		/// </summary>
		private const int CREATE_TOUR_ROW = 5;			// 1ページの行数
		/// <summary>
		/// startTour stores STATE_DAY + 4 in TOUR_OPEN_TIME. A tour started in week 10 therefore
		/// ends in week 14.
		/// </summary>
		private const int TOUR_TERM_WEEK = 4;			// ツアーの開催週数

		//--------------------------------------------------
		// 表の添字
		//--------------------------------------------------
		public const int PARAM_NATURE = 0;
		public const int PARAM_SIGHTSEEING = 1;
		public const int PARAM_POPULAR = 2;
		private const int PARAM_ALL_NUM = 3;
		public const int MAX_PARAM = 999;				// パネル1枚の値の上限

		/// <summary>
		/// Indexes for the first dimension of funList_ and funExpList. The constructor creates
		/// HUMAN_TYPE_ALL_NUM = 4 rows in each.
		/// </summary>
		public const int HUMAN_TYPE_NEAR = 0;
		public const int HUMAN_TYPE_CAR = 1;
		public const int HUMAN_TYPE_CITY = 2;
		public const int HUMAN_TYPE_FOREIGN = 3;
		private const int HUMAN_TYPE_ALL_NUM = 4;

		// funExpList[客の種類][経験値 男, 経験値 女, Lv 男, Lv 女]
		public const int MAN_LV = 2;
		public const int WOMAN_LV = 3;

		// tourList の int[]
		public const int TOUR_INFO_ID = 0;
		public const int TOUR_INFO_POS_X = 1;
		public const int TOUR_INFO_POS_Y = 2;
		public const int TOUR_INFO_PRICE = 3;
		public const int TOUR_PANEL_ID = 4;
		public const int TOUR_OPEN_TIME = 5;			// 終了する週（STATE_DAY）
		public const int TOUR_INFO_GUEST = 6;
		public const int TOUR_INFO_ALL_NUM = 7;

		// Zソート表
		public const int GOBJP_TYPE = 0;
		public const int GOBJP_ID = 1;
		public const int GOBJP_POS_Y = 2;
		public const int GOBJP_ANGLE = 3;
		private const int GOBJP_ALL_NUM = 4;
		private const int ZSORT_MAX = 512;

		//--------------------------------------------------
		// 画面
		//--------------------------------------------------
		public const int VIEW_X = 0;
		public const int VIEW_Y = 21;					// 上の時計バーの下
		public const int VIEW_W = 240;
		public const int MAP_VIEW_AREA_X = 0;
		public const int MAP_VIEW_AREA_Y = 21;
		public const int MAP_VIEW_AREA_W = 240;
		/// <summary>
		/// Static and shared by every instance. The start value is 240 - 21 - 15 - 18 = 186, the
		/// same result updateViewRange gives for a 240-high game area with a soft-key height of 0.
		/// </summary>
		public static int MAP_VIEW_AREA_H = 240 - 21 - 15 - 18;	// updateViewRange で画面に合わせる

		public const int MINI_MENU_W = 50;
		public const int MINI_MENU_FRAME_LENGTH = 8;
		public const int PINCH_SACLE_PADDING = 20;

		public const int CURSOR_TYPE_1 = 1;			// 端に来たらカメラが付いてくる
		public const int CURSOR_TYPE_3 = 3;			// カメラをカーソルの真ん中に置く
		public const int CURSOR_MODE_NORMAL = 0;		// カーソルを見せる
		/// <summary>
		/// With 4 per frame, holding RIGHT for 10 frames moves cursorX_ by 40 map pixels, unless
		/// moveCursor's lot check stops it.
		/// </summary>
		private const int CURSOR_STEP = 4;				// キー1フレームの移動量
		/// <summary>
		/// cursorPro with CURSOR_TYPE_1 keeps the cursor at least 40 map pixels from the left and
		/// right edges of the view and 30 from the top and bottom.
		/// </summary>
		private const int CURSOR_MARGIN_X = 40;
		private const int CURSOR_MARGIN_Y = 30;
		private const int CURSOR_HIDE = 32;			// cursorInvisibleCount_ がこれ以上で非表示

		/** 1週間の長さ（process の回数） */
		public static int TimeDayWidth = 700;

		/** 週の時間帯（day % 4）の色 0xAARRGGBB */
		public static int[] TIME_ZONE_COLORS = {
			0x00000000,
			0x18FFE0A0,
			0x30FF9040,
			0x50102060
		};

		/** 上にマップチップが重なっていたら上のセルとみなす（getCellLocation） */
		public static int[][] CHECK = {
			new int[] { 1, 1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 }
		};

		public static string notDishStr = "这家旅馆还没有设置料理。\\@请选择要提供的料理吧。";
		public static string notServiceStr = "这个案内所还没有设置服务。\\@请选择要提供的服务吧。";

		//--------------------------------------------------
		// 共通
		//--------------------------------------------------
		public AppData ap_ = AppData.getInstance();
		public AppData apdat_ = AppData.getInstance();
		public MyCanvas gc_ = MyCanvas.getInstance();
		public MyCanvas canvas_ = MyCanvas.getInstance();
		internal GameView view_ = GameView.getInstance();

		/// <summary>
		/// Current top-level job, one of the PRO_* values. oldExeNum_ starts at -1, which lies
		/// outside the PRO_* range 0..17.
		/// </summary>
		public int proExeNum_;
		public int oldExeNum_ = -1;

		//--------------------------------------------------
		// マップ
		//--------------------------------------------------
		public MapChip2[][] mapData;
		/// <summary>
		/// setCursor and setCameraPosition clamp only when mapBBox.w &gt; 0. colMapBBox must
		/// therefore run after loadMap before any clamping takes effect.
		/// </summary>
		public mySystem.lib.geom.Rect mapBBox = new mySystem.lib.geom.Rect();
		/// <summary>
		/// Lot bounds in cell indexes, inclusive at both ends as inLot tests them. With lotLeft_ =
		/// 1 and lotRight_ = 9, columns 1 to 9 are reachable with keys and columns 0 and 10 are
		/// not.
		/// </summary>
		public int lotLeft_;
		public int lotTop_;
		public int lotRight_;
		public int lotBottom_;
		public int[] mapNowParam_ = new int[PARAM_ALL_NUM];
		public int[] mapMaxParam_ = new int[PARAM_ALL_NUM];
		public List<MapChip2> connectInfo_ = new List<MapChip2>();
		/// <summary>
		/// Built by loadMap with the same row and column shape as mapData. Every cell gets an array
		/// of two Human slots.
		/// </summary>
		public Human[][][] stayTable_;
		public int[][] ZSrotList;
		public int ZsortCount_;
		public int maxSortNum_;
		/// <summary>
		/// Set to true by proCreateTour when a tour is chosen and when it ends, so the map image is
		/// redrawn for the changed selection or tour flags.
		/// </summary>
		public bool updateOffscreenMapFlag = true;
		public bool flashDrawFlag_ = true;
		public bool autoSave_;

		//--------------------------------------------------
		// カーソルとカメラ
		//--------------------------------------------------
		public Vector2D arrayPos_ = new Vector2D();
		/// <summary>
		/// Cursor position in map pixel coordinates, the same space as MapChip2.pos. setCursor
		/// always updates arrayPos_, the cell index, from these values, so the two never drift
		/// apart.
		/// </summary>
		public int cursorX_;
		public int cursorY_;
		public int cursorHideWait_;
		/// <summary>
		/// Once this reaches CURSOR_HIDE the cursor counts as hidden. moveCursor then moves it back
		/// to the view centre before applying a key step, and cursorPro in CURSOR_MODE_NORMAL
		/// resets it to 0.
		/// </summary>
		public int cursorInvisibleCount_;
		/// <summary>
		/// Mode from the most recent cursorPro call. moveCursor passes it on again when no key is
		/// held, so an idle frame keeps the mode that is in effect.
		/// </summary>
		private int cursorMode_ = CURSOR_MODE_NORMAL;
		/// <summary>
		/// Top-left corner of the view in map coordinates, limited by setCameraPosition.
		/// drawCreateTour passes it to MyCanvas.setCamera multiplied by 4096.
		/// </summary>
		public int camX_;
		public int camY_;
		/// <summary>
		/// Zoom in percent. drawCreateTour applies scale_ * view_.getScaleRatio() / 100 while it
		/// draws in map space.
		/// </summary>
		public int scale_ = 100;
		public int pinchScaleValue_ = 100;
		public Vector2D panleCamera_ = new Vector2D();
		public Vector2D panelCameraPos_ = new Vector2D();
		public Vector2D curCamera_ = new Vector2D();
		public Vector2D curCameraPos_ = new Vector2D();
		public Vector2D curDrawPos_ = new Vector2D();
		public Vector2D oldCameraPos_ = new Vector2D();
		public Vector2D miniWindowCamera_ = new Vector2D();
		public int[] getScaleRange_tmp = new int[2];
		public int[] getCellLocation_tmp = new int[2];
		public int[] getCurCellLocation_tmp = new int[2];

		// タッチ
		public List<int[]> touchCameraPoint_ = new List<int[]>();
		public UnityEngine.Vector3 touchCameraSpeed_;
		public UnityEngine.Vector3 touchCameraDecimal_;
		public bool touchDragCamera_;
		public bool touchBuildDrag_;
		public int touchBuildDragFrame_;
		public bool touchCursorRevision_;
		public bool touchSkip_;
		public int dragX_;
		public int dragY_;
		public int buildDownX_;
		public int buildDownY_;
		public bool buildLock_;
		public int buildTouchFrame_;
		public bool isBuildTrack_;
		public int catchFrame_;
		public MapChip2 catchMapChip_;
		public Human catchHuman_;
		public int catchStartCursorX_;
		public int catchStartCursorY_;
		public bool trackingFocus_;
		public object focus_;
		/// <summary>
		/// Row focus shared between jobs. proCreateTour uses it as the row within the current page,
		/// 0..4, and resets it to 0 on each entry.
		/// </summary>
		public int select_;

		// ミニメニュー
		public bool hideMiniMenu_ = true;
		public int miniMenuFrame_;
		/// <summary>
		/// Starts at minus MINI_MENU_W, which is the menu's full width to the left of offset 0.
		/// </summary>
		public int miniMenuOffsetX_ = -MINI_MENU_W;
		public int miniMenuSelect_;
		public List<object> miniMenuList_;

		//--------------------------------------------------
		// 人、乗り物、職人、アイコン
		//--------------------------------------------------
		public List<object> humans_ = new List<object>();
		public List<object> trains_ = new List<object>();
		public List<object> workers_ = new List<object>();
		public List<Worker> drawWorker_ = new List<Worker>();
		public List<object> moveIcon = new List<object>();
		public List<object> moveBalloon_ = new List<object>();
		public int ballonCount_;
		public int[] balloonPosTable_ = { 0, -1, -2, -1 };
		public int carNowCount_;
		public int carNextCount_;
		public int trainNowCount_;
		public int trainNextCount_;
		public int[] vehicleMana_;
		public int[] eventParadeList = { AppData.ERR_NUM, AppData.ERR_NUM, AppData.ERR_NUM, AppData.ERR_NUM, AppData.ERR_NUM };
		public ParadeList paradeList;
		public bool paradeBGMFlag_;

		// ヒツジさんの下窓の種類（moveBalloon_ の窓ごと）
		private Dictionary<object, int> stewardTalkType_ = new Dictionary<object, int>();

		//--------------------------------------------------
		// 盛り上がり
		//--------------------------------------------------
		public int[][] funList_;
		/// <summary>
		/// Each row holds {male experience, female experience, male level, female level}. The
		/// constructor starts both levels at 1 and both experience values at 0.
		/// </summary>
		public int[][] funExpList;
		public List<object> funExpAddNum = new List<object>();

		//--------------------------------------------------
		// ツアー
		//--------------------------------------------------
		public List<object> tourList = new List<object>();
		public int proTourDetailsExeNum_;
		public int proTourDetailsFocus_;
		/// <summary>
		/// State of proCreateTour, one of the CREATE_TOUR_* values.
		/// </summary>
		private int createTourExeNum_;
		private int createTourPage_;
		/// <summary>
		/// Indexes into ap_.tourList of tours that have been found and are not running. The list is
		/// rebuilt each time proCreateTour enters CREATE_TOUR_INIT.
		/// </summary>
		private List<int> createTourList_ = new List<int>();
		/// <summary>
		/// Tour chosen in the list, or AppData.ERR_NUM while none is chosen. It is reset to ERR_NUM
		/// both on entry and at the end.
		/// </summary>
		private int createTourSelect_ = AppData.ERR_NUM;
		/// <summary>
		/// Stays null until initOpenTour allocates it on first use, sized to ap_.tourList.Length.
		/// </summary>
		private bool[] openTour_;		// 発見したツアー（checkOpenTour）

		//--------------------------------------------------
		// 日付
		//--------------------------------------------------
		public int oldYear_;
		public int oldMonth_;
		public int oldWeek_;
		public int old2Week_;
		/// <summary>
		/// These start at -1, a value no count or non-negative amount takes, so the first
		/// comparison with a real value sees a difference.
		/// </summary>
		public int oldTime_ = -1;
		public long oldMoney_ = -1;
		public int oldFoodNum_ = -1;
		public int oldWorkPoint_ = -1;
		public int oldCardAllNum_ = -1;
		public int oldHumanNum_ = -1;
		public int getTitlefocus_;

		//--------------------------------------------------
		// タイルメニュー
		//--------------------------------------------------
		public int selectMapChipExeNum_;
		public int selectMapChipFocus_;
		public int selectMapChipExeFocus_;
		public int[][] selectMapCommand_;
		/// <summary>
		/// Labels indexed by COMMAND_*. Index 0, COMMAND_NONE, is an empty label.
		/// </summary>
		public string[] selectMapCommandList_ = {
			"",			// COMMAND_NONE
			"钓鱼",		// COMMAND_GO_FISHING_AREA
			"放流",		// COMMAND_CHANGE_FISH
			"撒饵料",		// COMMAND_ADD_FOOD
			"工事",		// COMMAND_WORK
			"卡片",		// COMMAND_USE_CARD
			"料理",		// COMMAND_CHANGE_SERVICE
			"服务"		// COMMAND_INFO_CHANGE_SERVICE
		};
		internal EventWindow selectMapChipDialog;
		public MapChip2 selectPanel_;
		public Vector2D selectPanelPos_ = new Vector2D();
		public int selectPanelConnectAddRatio_;
		public Counter blink_ = new Counter(6);

		// 案内所
		public int officeExeNum_;
		public int officeFocus_;
		public int officeChangeFocus_;
		public int officePageFocus_;
		public List<object> officeList_ = new List<object>();

		// ホテル
		public int hotelProExeNum_;
		public int hotelFocus_;
		public int hotelPageFocus_;
		public int hotelSelectFocus_;
		public List<object> hotelSelectList_ = new List<object>();

		// 放流、図鑑
		public int fishChangeExeNum_;
		public int fishChangeFocus_;
		public int fishChangeWorkFocus_;
		public int fishChangeSetMaxNum_;
		public List<object> fishPictureBook_ = new List<object>();
		public int pictureBookFocus_;
		public int pictureBookPageFocus_;

		// 餌まき
		public int addFoodExeNum_;
		public int addFoodFocus_;
		public int addFoodDicedeFocus_;
		public int addFoodEndCount_;
		public int addFoodEndFontAnime_;
		public int addFoodWordFocus_;
		public int addFoodPollution_;
		public int addFoodNewFishBalloonCount_;
		public bool addFoodAddFishCheck_;
		public bool addFoodSECheck_;
		public int[] addFoodAddFish_;
		public int[] addFoodAddFishAnime_;
		public int[] addFoodAddOrgFishNum_;
		public List<object> addFoods_;
		public List<object> addFoodSplash_;
		public Counter throwCount_ = new Counter(3);
		public int flyingStartPos_x_;
		public int flyingStartPos_y_;

		// 釣り
		internal FishAreaManager fishArea_;
		public bool fishAreaFirstDrawFrame_;
		public bool updataFishingArea;

		//--------------------------------------------------
		// カード使用
		//--------------------------------------------------
		public int useCardExeNum_;
		/// <summary>
		/// Starts as AppData.ERR_NUM, a value different from every USE_CARD_* step.
		/// </summary>
		public int useCardOldExeNum_ = AppData.ERR_NUM;
		public int useCardAnimeCount_;
		public int useCardDropCount_;
		public int useCardInfoOfficeNum_;
		public Vector2D useCardArrayPos_;
		public Vector2D useCardConnectPos_;
		public Vector2D useCardNearPos_;
		public Counter useCardBlinkCount_ = new Counter(4);
		internal EventWindow useCardDialog;
		public bool cardChangeCheck_;
		public int[] cardChangeList_;
		/// <summary>
		/// cardChangeScrNum_ starts as AppData.ERR_NUM and cardChangeType_ as
		/// CARD_CHANGE_TYPE_NONE.
		/// </summary>
		public int cardChangeScrNum_ = AppData.ERR_NUM;
		public int cardChangeType_ = CARD_CHANGE_TYPE_NONE;
		public ObjectBase cardEffect_;
		public List<object> cardEffectBalloon_ = new List<object>();
		public List<object> cardEffectList_ = new List<object>();
		public bool isChangeNone_;
		/// <summary>
		/// Stays AppData.ERR_NUM until refreshWaterWay sets WATER_CONNECT_TYPE_RIVER.
		/// waterConnectNum_ then holds the size of the connected list at that moment, counting
		/// non-river chips too.
		/// </summary>
		public int waterConnectType_ = AppData.ERR_NUM;
		public int waterConnectNum_;

		//--------------------------------------------------
		// 工事
		//--------------------------------------------------
		public int workSelectExeNum_;
		public int workProExeNum_;
		public int workProFocus_;
		public int workProPageFocus_;
		public int[] workList_;
		public int workEndExeNum_;
		public int workEndType_;
		public Vector2D workEndArrayPos_ = new Vector2D();
		public int[] workEndAddPoint_;
		public int[] workEndAnimeCount_;
		public int[] workEndOrgPoint_;
		public int workEndChipFocus_;
		public int workEndConnectAddFlag_;
		public int workEndConnectAddRatio_;
		public int workEndBigBonusType;
		public bool workEndLvUpCheck;
		public int workEndLvUpWorkPoint_;
		public int workEndLvUpFoodPoint_;
		public int workEndNewHarvest_;
		public int workEndNewOpenWork_;
		public int workEndNotUpFlag_;
		public ObjectBase workerHappy_;
		public int workLvAnimeCount_;
		public Counter workLvAnimeBlink_ = new Counter(4);
		public Counter workLvAnimeBlinkCount_ = new Counter(4);

		/// <summary>
		/// Field initialisers run before this body, so ap_ is already set when vehicleMana_ is
		/// sized from ap_.carList.
		/// </summary>
		public FieldMapManager()
		{
			funList_ = new int[HUMAN_TYPE_ALL_NUM][];
			funExpList = new int[HUMAN_TYPE_ALL_NUM][];
			for (int i = 0; i < HUMAN_TYPE_ALL_NUM; i++)
			{
				funList_[i] = new int[2];
				// Experience starts at 0 and both levels at 1 for each human type.
				funExpList[i] = new int[] { 0, 0, 1, 1 };
			}
			// Every Z-sort row is allocated here up front.
			ZSrotList = new int[ZSORT_MAX][];
			for (int i = 0; i < ZSrotList.Length; i++)
			{
				ZSrotList[i] = new int[GOBJP_ALL_NUM];
			}
			// One vehicleMana_ entry per entry of ap_.carList.
			vehicleMana_ = new int[ap_.carList.Length];
		}

		//==================================================
		// マップの読み込み
		//==================================================

		/** map.txt / unlockdat.txt の行から mapData を作る（書式はファイルの先頭） */
		public void loadMap(string[] map, string[] unlock)
		{
			// Each string in map is one map row, so mapData.Length is the number of rows.
			// stayTable_ is rebuilt in the same shape, and any earlier map is replaced completely.
			mapData = new MapChip2[map.Length][];
			stayTable_ = new Human[map.Length][][];
			for (int y = 0; y < map.Length; y++)
			{
				// Each row is trimmed and split on commas. int.Parse below throws on any piece
				// that is not an integer, and loading stops with mapData only partly built.
				string[] chips = MyCanvas.split(map[y].Trim(), ",");
				string[] locks = null;
				// unlock may be null or have fewer rows than map. Missing rows, and missing
				// columns further down, leave unLockNum at 0, which means open from the start.
				if (unlock != null && y < unlock.Length)
				{
					locks = MyCanvas.split(unlock[y].Trim(), ",");
				}
				// Each row takes its own length from its own line. Rows are not checked against
				// each other, and getMapChip bounds-checks each row on its own.
				mapData[y] = new MapChip2[chips.Length];
				stayTable_[y] = new Human[chips.Length][];
				for (int x = 0; x < chips.Length; x++)
				{
					MapChip2 chip = new MapChip2(int.Parse(chips[x].Trim()));
					chip.Apos = new Vector2D(x, y);
					// Isometric placement: pos.x = (x - y) * STEP_X and pos.y = (x + y) * STEP_Y.
					// Cell (3, 1) lands at (2 * STEP_X, 4 * STEP_Y). A step in x goes down and
					// right on screen, and a step in y goes down and left.
					chip.pos = new Vector2D(x * MapChip2.STEP_X - y * MapChip2.STEP_X, y * MapChip2.STEP_Y + x * MapChip2.STEP_Y);
					chip.unLockNum = 0;
					if (locks != null && x < locks.Length)
					{
						chip.unLockNum = int.Parse(locks[x].Trim());
					}
					// Group 0 gives UNLOCK_STATE_OFF, which means open, and any other group gives
					// UNLOCK_STATE_ON, which means locked. The rest of this part follows the same
					// reading: getMapChip() and getOpenChip treat ON as closed.
					chip.unLockState = chip.unLockNum == 0 ? MapChip2.UNLOCK_STATE_OFF : MapChip2.UNLOCK_STATE_ON;
					mapData[y][x] = chip;
					stayTable_[y][x] = new Human[2];
				}
			}
		}

		/** 全マップチップの描画位置を囲む矩形 */
		public void colMapBBox()
		{
			// Starting at the extreme values lets the first chip set all four bounds.
			int minX = int.MaxValue;
			int minY = int.MaxValue;
			int maxX = int.MinValue;
			int maxY = int.MinValue;
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					Vector2D p = mapData[i][j].pos;
					minX = Math.Min(minX, p.x);
					minY = Math.Min(minY, p.y);
					// Right and bottom edges add the chip image size, so the box covers each
					// chip's full image and not just its top-left point. A one-chip map at (0, 0)
					// gives Rect(0, 0, CHIP_SIZE_W, CHIP_SIZE_H).
					maxX = Math.Max(maxX, p.x + MapChip2.CHIP_SIZE_W);
					maxY = Math.Max(maxY, p.y + MapChip2.CHIP_SIZE_H);
				}
			}
			mapBBox = new mySystem.lib.geom.Rect(minX, minY, maxX - minX, maxY - minY);
		}

		/** マップ表示域の高さを画面に合わせる */
		public void updateViewRange()
		{
			// Example: a game height of 240 with a soft-key height of 20 gives 240 - 20 - 21 - 15
			// - 18 = 166. The value is static, so every instance sees the new height.
			MAP_VIEW_AREA_H = view_.getGameHeight() - view_.getSideSoftHeight() - MAP_VIEW_AREA_Y - 15 - 18;
		}

		//==================================================
		// カーソルとカメラ
		//==================================================

		/** カーソルをマップ座標 (x, y) に置き、その下のセルを arrayPos_ にする */
		public void setCursor(int x, int y)
		{
			if (mapBBox.w > 0)
			{
				// The cursor is kept inside the map's drawing box, from mapBBox.x to mapBBox.x + w
				// and likewise for y, before it is turned into a cell.
				x = AppData.clamp(x, mapBBox.x, mapBBox.x + mapBBox.w);
				y = AppData.clamp(y, mapBBox.y, mapBBox.y + mapBBox.h);
			}
			cursorX_ = x;
			cursorY_ = y;
			// arrayPos_ is derived from the clamped pixel position here. Callers read arrayPos_
			// for the cell under the cursor right after calling setCursor.
			int[] location = getCellLocation(x, y);
			arrayPos_.setPos(location[0], location[1]);
		}

		/** カーソルの状態を最初に戻す */
		public void resetCursor()
		{
			// Clears hiding, dragging and catching state but moves neither the cursor nor the
			// camera.
			cursorInvisibleCount_ = 0;
			cursorHideWait_ = 0;
			isBuildTrack_ = false;
			catchMapChip_ = null;
			touchDragCamera_ = false;
			touchBuildDrag_ = false;
			touchCameraPoint_.Clear();
			dragX_ = 0;
			dragY_ = 0;
		}

		/** カメラ（画面左上のマップ座標）を置く。視野の真ん中がマップの外に出ない */
		public void setCameraPosition(int x, int y)
		{
			if (mapBBox.w > 0)
			{
				// The limits keep the view centre, camX_ + halfW, inside the map box. With halfW =
				// 120 and a box x of -500 and w of 1000, camX_ is limited to -620..380, so the
				// centre stays within -500..500.
				int halfW = getGameWidth() / 2;
				int halfH = getGameHeight() / 2;
				x = AppData.clamp(x, mapBBox.x - halfW, mapBBox.x + mapBBox.w - halfW);
				y = AppData.clamp(y, mapBBox.y - halfH, mapBBox.y + mapBBox.h - halfH);
			}
			camX_ = x;
			camY_ = y;
		}

		/**
		 * カーソルに合わせたカメラの処理。CURSOR_TYPE_3 はカメラをカーソルの真ん中に置き、
		 * CURSOR_TYPE_1 はカーソルが視野の端に来た分だけカメラを動かす。
		 * CURSOR_MODE_NORMAL はカーソルを見せる。
		 */
		public void cursorPro(int type, int mode)
		{
			// The mode is stored even when the camera does not move, and moveCursor passes it on
			// again on frames without key input.
			cursorMode_ = mode;
			if (mode == CURSOR_MODE_NORMAL)
			{
				cursorInvisibleCount_ = 0;
				cursorHideWait_ = 0;
			}
			int gw = getGameWidth();
			int gh = getGameHeight();
			// CURSOR_TYPE_3 centres the camera on the cursor at once and skips the margin logic
			// below.
			if (type == CURSOR_TYPE_3)
			{
				setCameraPosition(cursorX_ - gw / 2, cursorY_ - gh / 2);
				return;
			}
			int cx = camX_;
			int cy = camY_;
			// Example: gw = 240 and camX_ = 0. A cursorX_ of 210 is past 0 + 240 - 40 = 200, so cx
			// = 210 - 240 + 40 = 10, which puts the cursor exactly 40 pixels from the right edge.
			// The x and y axes are handled separately.
			if (cursorX_ < camX_ + CURSOR_MARGIN_X)
			{
				cx = cursorX_ - CURSOR_MARGIN_X;
			}
			if (camX_ + gw - CURSOR_MARGIN_X < cursorX_)
			{
				cx = cursorX_ - gw + CURSOR_MARGIN_X;
			}
			if (cursorY_ < camY_ + CURSOR_MARGIN_Y)
			{
				cy = cursorY_ - CURSOR_MARGIN_Y;
			}
			if (camY_ + gh - CURSOR_MARGIN_Y < cursorY_)
			{
				cy = cursorY_ - gh + CURSOR_MARGIN_Y;
			}
			// While the cursor stays within the margins the camera is left as it is, and
			// setCameraPosition's clamp is not run again.
			if (cx != camX_ || cy != camY_)
			{
				setCameraPosition(cx, cy);
			}
		}

		/**
		 * 十字キーでカーソルを動かす（押している間 CURSOR_STEP ずつ、画面の上下左右へ）。
		 * 区画（lotLeft_..lotRight_, lotTop_..lotBottom_）の外のセルには入らない。
		 * タッチで隠れていたカーソルは、動かし始めに視野の真ん中へ戻る。
		 */
		public void moveCursor()
		{
			// Opposite keys held together cancel out. LEFT plus RIGHT gives dx = 0, which counts
			// as no horizontal input.
			int dx = 0;
			int dy = 0;
			if (gc_.getKeyA(MyCanvas.KEY_LEFT))
			{
				dx -= CURSOR_STEP;
			}
			if (gc_.getKeyA(MyCanvas.KEY_RIGHT))
			{
				dx += CURSOR_STEP;
			}
			if (gc_.getKeyA(MyCanvas.KEY_UP))
			{
				dy -= CURSOR_STEP;
			}
			if (gc_.getKeyA(MyCanvas.KEY_DOWN))
			{
				dy += CURSOR_STEP;
			}
			// With no net movement the cursor stays where it is. The camera may still catch up to
			// it through cursorPro unless the cursor is hidden or the map-select job is running.
			if (dx == 0 && dy == 0)
			{
				// マップ選択中はタッチでカメラを動かすので付いていかない（タップ位置がずれないように）
				if (proExeNum_ != PRO_MAP_SELECT && cursorInvisibleCount_ < CURSOR_HIDE)
				{
					cursorPro(CURSOR_TYPE_1, cursorMode_);
				}
				return;
			}
			// A hidden cursor first jumps to the middle of the current view, so the key step
			// starts from what is on screen and not from where it was when it was hidden.
			if (CURSOR_HIDE <= cursorInvisibleCount_)
			{
				setCursor(camX_ + getGameWidth() / 2, camY_ + getGameHeight() / 2);
			}
			int oldX = cursorX_;
			int oldY = cursorY_;
			// The full diagonal step is tried first. If it leaves the lot, the x part alone is
			// tried, then the y part alone, and otherwise the cursor goes back to where it was. At
			// the right edge of the lot, UP+RIGHT fails twice and then slides the cursor upward
			// along the edge.
			setCursor(oldX + dx, oldY + dy);
			if (!inLot(arrayPos_.x, arrayPos_.y))
			{
				// 片方の向きだけなら区画に残れるか
				setCursor(oldX + dx, oldY);
				if (!inLot(arrayPos_.x, arrayPos_.y))
				{
					setCursor(oldX, oldY + dy);
					if (!inLot(arrayPos_.x, arrayPos_.y))
					{
						setCursor(oldX, oldY);
					}
				}
			}
			// CURSOR_MODE_NORMAL resets the hiding counters, so the cursor becomes visible after
			// any key move.
			cursorPro(CURSOR_TYPE_1, CURSOR_MODE_NORMAL);
		}

		/// <summary>
		/// Bounds are inclusive on both sides and compare cell indexes, not pixels.
		/// </summary>
		private bool inLot(int x, int y)
		{
			return lotLeft_ <= x && x <= lotRight_ && lotTop_ <= y && y <= lotBottom_;
		}

		//==================================================
		// マップチップの取得と探索
		//==================================================

		/** カーソルの下のチップ（マップの外か、まだ閉じているチップなら null） */
		public MapChip2 getMapChip()
		{
			// Locked chips, those with UNLOCK_STATE_ON, are reported as null just like cells
			// outside the map. Callers cannot tell the two cases apart.
			MapChip2 chip = getMapChip(arrayPos_.x, arrayPos_.y);
			if (chip == null || chip.unLockState == MapChip2.UNLOCK_STATE_ON)
			{
				return null;
			}
			return chip;
		}

		/** セル (x, y) のチップ（マップの外なら null） */
		public MapChip2 getMapChip(int x, int y)
		{
			// Each row is bounds-checked by its own length. A null mapData also gives null, so
			// this is usable before loadMap.
			if (mapData == null || y < 0 || mapData.Length <= y || x < 0 || mapData[y].Length <= x)
			{
				return null;
			}
			return mapData[y][x];
		}

		/**
		 * 隣の4マス。添字は AppData.ANGLE_TOP (x, y-1) / ANGLE_RIGHT (x+1, y) /
		 * ANGLE_DOWN (x, y+1) / ANGLE_LEFT (x-1, y)。マップの外と閉じたチップは null。
		 */
		public MapChip2[] getAngleChip(int x, int y)
		{
			// Neighbours go through getOpenChip, so a locked neighbour is reported as null like a
			// cell outside the map.
			MapChip2[] ret = new MapChip2[4];
			ret[AppData.ANGLE_TOP] = getOpenChip(x, y - 1);
			ret[AppData.ANGLE_RIGHT] = getOpenChip(x + 1, y);
			ret[AppData.ANGLE_DOWN] = getOpenChip(x, y + 1);
			ret[AppData.ANGLE_LEFT] = getOpenChip(x - 1, y);
			return ret;
		}

		private MapChip2 getOpenChip(int x, int y)
		{
			MapChip2 chip = getMapChip(x, y);
			if (chip != null && chip.unLockState == MapChip2.UNLOCK_STATE_OFF)
			{
				return chip;
			}
			return null;
		}

		/**
		 * 釣り場の親パネル：(x, y) がつながった釣り場の1枚なら、その釣り場で
		 * fishingAreaParent が YES のチップ。釣り場でないか、つながっていなければ null。
		 */
		public MapChip2 getParentPanel(int x, int y)
		{
			// A connectID of -1 marks a chip that is not part of a connected group, and such a
			// chip has no parent.
			MapChip2 chip = getMapChip(x, y);
			if (chip == null || chip.defType != MapChip2.DEF_TYPE_FISHING_AREA || chip.connectID == -1)
			{
				return null;
			}
			List<MapChip2> group = new List<MapChip2>();
			// A fresh visited table is used here, so searchFindFlag stays untouched and no
			// initSearchFlag call is needed afterwards.
			bool[][] visited = new bool[mapData.Length][];
			for (int i = 0; i < visited.Length; i++)
			{
				visited[i] = new bool[mapData[i].Length];
			}
			collectGroup(group, visited, MapChip2.DEF_TYPE_FISHING_AREA, chip.connectID, x, y);
			// The group is gathered depth-first in the order top, right, down, left from (x, y).
			// The first chip in that order with fishingAreaParent YES is returned. A group without
			// such a chip gives null.
			for (int i = 0; i < group.Count; i++)
			{
				if (group[i].fishingAreaParent == AppData.YES)
				{
					return group[i];
				}
			}
			return null;
		}

		// searchFindFlag を使わない探索（getParentPanel 用）
		private void collectGroup(List<MapChip2> list, bool[][] visited, int defType, int connectID, int x, int y)
		{
			// The walk stops at cells outside the map, locked cells, cells already visited, and
			// cells with another connectID or defType. Recursion depth can grow to the size of the
			// group.
			MapChip2 chip = getOpenChip(x, y);
			if (chip == null || visited[y][x] || chip.connectID != connectID || chip.defType != defType)
			{
				return;
			}
			visited[y][x] = true;
			list.Add(chip);
			collectGroup(list, visited, defType, connectID, x, y - 1);
			collectGroup(list, visited, defType, connectID, x + 1, y);
			collectGroup(list, visited, defType, connectID, x, y + 1);
			collectGroup(list, visited, defType, connectID, x - 1, y);
		}

		/**
		 * (x, y) から上下左右にたどり、connectID が同じ開いたチップを list に入れる（(x, y) を含む）。
		 * 見つけたチップは searchFindFlag が立ち、二度は入らない。connectID が -1 なら何も入らない。
		 * 後で initSearchFlag を呼ぶこと。
		 */
		public void searchConnectChip(List<object> list, int connectID, int x, int y)
		{
			searchChip(list, null, -1, connectID, x, y);
		}

		public void searchConnectChip(List<MapChip2> list, int connectID, int x, int y)
		{
			searchChip(null, list, -1, connectID, x, y);
		}

		/** searchConnectChip と同じで、defType も同じチップだけをたどる */
		public void searchEqualDefTypeChip(List<object> list, int defType, int connectID, int x, int y)
		{
			searchChip(list, null, defType, connectID, x, y);
		}

		private void searchChip(List<object> list, List<MapChip2> list2, int defType, int connectID, int x, int y)
		{
			// -1 is the connectID of unconnected chips. Searching for it would join every such
			// chip, so nothing is collected.
			if (connectID == -1)
			{
				return;
			}
			MapChip2 chip = getOpenChip(x, y);
			// searchFindFlag prevents both endless recursion and duplicates. Flags stay set after
			// the search, so a second search before initSearchFlag skips every chip the first one
			// reached.
			if (chip == null || chip.searchFindFlag || chip.connectID != connectID)
			{
				return;
			}
			// A defType of -1 means any defType, which is how searchConnectChip calls this method.
			if (defType != -1 && chip.defType != defType)
			{
				return;
			}
			chip.searchFindFlag = true;
			// Either list may be null. When both are given, each found chip goes into both in the
			// same order.
			if (list != null)
			{
				list.Add(chip);
			}
			if (list2 != null)
			{
				list2.Add(chip);
			}
			searchChip(list, list2, defType, connectID, x, y - 1);
			searchChip(list, list2, defType, connectID, x + 1, y);
			searchChip(list, list2, defType, connectID, x, y + 1);
			searchChip(list, list2, defType, connectID, x - 1, y);
		}

		public void initSearchFlag()
		{
			// Clears the flag on every chip, locked ones included. Every searchConnectChip or
			// searchEqualDefTypeChip call must be followed by this before the next search.
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					mapData[i][j].searchFindFlag = false;
				}
			}
		}

		/**
		 * つながった釣り場（list）の池と川のチップを、同じ釣り場の隣がある向きの川の絵にする。
		 * 向き: T = (x, y-1), R = (x+1, y), D = (x, y+1), L = (x-1, y)。湖、渓谷、海は変えない。
		 * 池が川になった時は「川」のお知らせ（waterConnectType_）を出す。
		 */
		public void refreshWaterWay(List<object> list)
		{
			// An empty list or a lone chip has no neighbours to connect, so its images stay as
			// they are.
			if (list.Count < 2)
			{
				return;
			}
			bool becameRiver = false;
			for (int i = 0; i < list.Count; i++)
			{
				MapChip2 chip = (MapChip2)list[i];
				// Only ponds and existing river pieces are redrawn. Other water kinds in the list
				// still count as neighbours for the pieces next to them.
				if (!isRiverChip(chip))
				{
					continue;
				}
				int x = chip.Apos.x;
				int y = chip.Apos.y;
				// A neighbour counts only if it is in list itself, not just if it shares a
				// connectID. Each Contains is a linear scan, so the method is quadratic in the
				// list size.
				bool t = list.Contains(getMapChip(x, y - 1));
				bool r = list.Contains(getMapChip(x + 1, y));
				bool d = list.Contains(getMapChip(x, y + 1));
				bool l = list.Contains(getMapChip(x - 1, y));
				// The first matching rule wins, and three-way shapes are tested first. All four
				// neighbours give T_D_R. Top and right give T_R. Left alone gives L_R. Top alone,
				// or no neighbour in the list, keeps the default T_D.
				int type = MapChip2.TYPE_RIVER_T_D;
				if (t && d && r)
				{
					type = MapChip2.TYPE_RIVER_T_D_R;
				}
				else if (t && d && l)
				{
					type = MapChip2.TYPE_RIVER_T_D_L;
				}
				else if (l && r && t)
				{
					type = MapChip2.TYPE_RIVER_L_R_T;
				}
				else if (l && r && d)
				{
					type = MapChip2.TYPE_RIVER_L_R_D;
				}
				else if (t && r)
				{
					type = MapChip2.TYPE_RIVER_T_R;
				}
				else if (d && r)
				{
					type = MapChip2.TYPE_RIVER_D_R;
				}
				else if (t && l)
				{
					type = MapChip2.TYPE_RIVER_T_L;
				}
				else if (d && l)
				{
					type = MapChip2.TYPE_RIVER_D_L;
				}
				else if (l || r)
				{
					type = MapChip2.TYPE_RIVER_L_R;
				}
				// Only a pond, TYPE_LAKE, changing into a river piece raises the notice. Chips
				// that were already river pieces are just redrawn.
				if (chip.chipType == MapChip2.TYPE_LAKE)
				{
					becameRiver = true;
				}
				chip.chipType = type;
				// A large river keeps its fishing-area type. A pond or river chip becomes
				// FISHING_AREA_TYPE_RIVER.
				if (chip.fishingAreaType != MapChip2.FISHING_AREA_TYPE_LARGE_RIVER)
				{
					chip.fishingAreaType = MapChip2.FISHING_AREA_TYPE_RIVER;
				}
			}
			// The notice is raised only if none is waiting. waterConnectNum_ is the whole list's
			// size, e.g. 4 for a pond joined to three river chips.
			if (becameRiver && waterConnectType_ == AppData.ERR_NUM)
			{
				waterConnectType_ = WATER_CONNECT_TYPE_RIVER;
				waterConnectNum_ = list.Count;
			}
		}

		private bool isRiverChip(MapChip2 chip)
		{
			if (chip.defType != MapChip2.DEF_TYPE_FISHING_AREA)
			{
				return false;
			}
			// A TYPE_LAKE chip counts as river material only when its fishing area is a pond.
			if (chip.chipType == MapChip2.TYPE_LAKE)
			{
				return chip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_POND;
			}
			// This range test relies on the TYPE_RIVER_* values running contiguously from
			// TYPE_RIVER_T_D to TYPE_RIVER_L_R_D.
			return MapChip2.TYPE_RIVER_T_D <= chip.chipType && chip.chipType <= MapChip2.TYPE_RIVER_L_R_D;
		}

		/** 乗り物の出てくるセル：車はバス停、電車は駅のある列の、上り（ANGLE_TOP）なら一番下の行 */
		public Vector2D vehicleCreatePos(int type, int angle)
		{
			// Trains look for the station stop and railway, and every other type looks for the bus
			// stop and car road.
			int stop = type == Vehicle.TYPE_TRAIN ? MapChip2.VEHICLE_STOP_TYPE_TRAIN : MapChip2.VEHICLE_STOP_TYPE_CAR;
			int road = type == Vehicle.TYPE_TRAIN ? MapChip2.ROAD_TYPE_RAILWAY : MapChip2.ROAD_TYPE_CAR_ROAD;
			int column = AppData.ERR_NUM;
			// The stop is searched row by row from the top, and the column of the first match is
			// used. Locked chips count as well.
			for (int i = 0; i < mapData.Length && column == AppData.ERR_NUM; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					if (mapData[i][j].vehicleStopType == stop)
					{
						column = j;
						break;
					}
				}
			}
			// This runs only if no stop was found and takes the column of the first matching road
			// chip.
			for (int i = 0; i < mapData.Length && column == AppData.ERR_NUM; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					if (mapData[i][j].roadType == road)
					{
						column = j;
						break;
					}
				}
			}
			// With neither a stop nor a road, column 0 is used.
			if (column == AppData.ERR_NUM)
			{
				column = 0;
			}
			// ANGLE_DOWN starts at row 1. Any other angle starts at the bottom row. A station in
			// column 5 of a 12-row map gives (5, 11) for ANGLE_TOP.
			if (angle == AppData.ANGLE_DOWN)
			{
				return new Vector2D(column, 1);
			}
			return new Vector2D(column, mapData.Length - 1);
		}

		//==================================================
		// ヒツジさんの下窓
		//==================================================

		/**
		 * ヒツジさんの一言を下窓の列（moveBalloon_）に足す。now が true（断りの言葉）なら
		 * 列の先頭に入れてすぐに見せ、false なら後ろに並べる。type は ObjectBase.HITUJI_TALK_TYPE_*。
		 */
		public void addStewardWindow(string str, bool now, int type)
		{
			// Entries whose window is no longer in moveBalloon_, for example one proCreateTour
			// removed after it finished, are dropped first so stewardTalkType_ does not grow. They
			// are collected before removal because a Dictionary cannot be changed during its own
			// foreach.
			List<object> gone = new List<object>();
			foreach (object key in stewardTalkType_.Keys)
			{
				if (!moveBalloon_.Contains(key))
				{
					gone.Add(key);
				}
			}
			for (int i = 0; i < gone.Count; i++)
			{
				stewardTalkType_.Remove(gone[i]);
			}

			ObjectBase window = new ObjectBase(ObjectBase.OBJ_TYPE_BOTTOM_INFO_WINDO_2);
			window.moveIconStr = str;
			// The window object itself is the key, so deleteStewardWindow can find the windows of
			// one type.
			stewardTalkType_[window] = type;
			if (now)
			{
				// Inserting at index 0 makes the window the next one shown, ahead of any queued
				// windows.
				moveBalloon_.Insert(0, window);
			}
			else
			{
				moveBalloon_.Add(window);
			}
		}

		/** type の下窓を列から消す */
		public void deleteStewardWindow(int type)
		{
			// The loop walks backwards so RemoveAt does not skip the element after a removed one.
			// Windows added to moveBalloon_ without an entry here are never removed.
			for (int i = moveBalloon_.Count - 1; 0 <= i; i--)
			{
				object window = moveBalloon_[i];
				int t;
				if (stewardTalkType_.TryGetValue(window, out t) && t == type)
				{
					moveBalloon_.RemoveAt(i);
					stewardTalkType_.Remove(window);
				}
			}
		}

		//==================================================
		// 週と月の決まり
		//==================================================

		/**
		 * 週が変わった時（STATE_DAY が増えた直後）:
		 * ・餌で寄ってきた新しい魚（addNewFishID）が、その釣り場に1匹住みつく
		 * ・釣り場の魚は、魚表の bonusWeek 週ごとに1匹ずつ増える（2匹以上いる種類だけ、FISH_MAX_NUM まで）
		 * 増えた分だけ、魚の自然・観光・人気がパネルに足される（餌まきと同じ）。
		 */
		public void oneWeekProcess()
		{
			// day is the week number after the change. The breeding test below uses it.
			int day = ap_.player.stateList[Player.STATE_DAY];
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					MapChip2 chip = mapData[i][j];
					// Only open fishing-area chips are processed.
					if (chip.unLockState != MapChip2.UNLOCK_STATE_OFF || chip.defType != MapChip2.DEF_TYPE_FISHING_AREA)
					{
						continue;
					}
					// In a connected area only the parent chip is processed, so a group's fish
					// settle and breed once per week. Unconnected chips, with connectID -1, handle
					// themselves.
					if (chip.connectID != -1 && chip.fishingAreaParent != AppData.YES)
					{
						continue;
					}
					for (int k = 0; k < chip.addNewFishID.Length; k++)
					{
						int id = chip.addNewFishID[k];
						if (id == AppData.ERR_NUM)
						{
							continue;
						}
						// The slot is emptied whether or not the fish already lives here. A fish
						// that is already present adds nothing.
						chip.addNewFishID[k] = AppData.ERR_NUM;
						if (findFishInfo(chip, id) == null)
						{
							chip.setFishInfo.Add(new int[] { id, 1 });
							addFishParam(chip, id, 2);	// 放流と同じく種類の分と、住みついた1匹の分
						}
					}
					for (int k = 0; k < chip.setFishInfo.Count; k++)
					{
						int[] info = (int[])chip.setFishInfo[k];
						Fish fish = ap_.defFishData[info[MapChip2.SET_FISH_INFO_FISH_ID]];
						// Breeding needs at least 2 fish, fewer than FISH_MAX_NUM, and a positive
						// bonusWeek that divides day. The positive check keeps the modulo from
						// dividing by 0. With bonusWeek 3 the count grows in weeks 3, 6, 9 and so
						// on. A fish that settled this week has a count of 1 and does not breed.
						if (2 <= info[MapChip2.SET_FISH_INFO_FISH_NUM] && info[MapChip2.SET_FISH_INFO_FISH_NUM] < MapChip2.FISH_MAX_NUM
							&& 0 < fish.bonusWeek_ && day % fish.bonusWeek_ == 0)
						{
							info[MapChip2.SET_FISH_INFO_FISH_NUM]++;
							addFishParam(chip, info[MapChip2.SET_FISH_INFO_FISH_ID], 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear search by fish id. It returns the stored array itself, or null when the fish is
		/// not present.
		/// </summary>
		private int[] findFishInfo(MapChip2 chip, int id)
		{
			for (int i = 0; i < chip.setFishInfo.Count; i++)
			{
				int[] info = (int[])chip.setFishInfo[i];
				if (info[MapChip2.SET_FISH_INFO_FISH_ID] == id)
				{
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the fish's per-fish values times num to the chip's base parameters. A num of 2 adds
		/// each value twice.
		/// </summary>
		private void addFishParam(MapChip2 chip, int id, int num)
		{
			Fish fish = ap_.defFishData[id];
			chip.defParamSightseeing += fish.addParamSightseeing * num;
			chip.defParamNature += fish.addParamNature * num;
			chip.defPramaPopular += fish.addPramaPopular * num;
		}

		/**
		 * 1ヶ月の維持費：開いているホテルに置いた料理の cost（HotelList.cost）と
		 * 案内所に置いたサービスの cost（InfoOffice.cost）の合計。
		 */
		public int colAllCost()
		{
			// Sums over open chips only. Each setHotelInfo or setInfoOffice entry is an int[]
			// whose [0] indexes ap_.hotelList or ap_.officeList. Two dishes costing 100 and 250
			// add 350.
			int cost = 0;
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					MapChip2 chip = mapData[i][j];
					if (chip.unLockState != MapChip2.UNLOCK_STATE_OFF)
					{
						continue;
					}
					if (chip.defType == MapChip2.DEF_TYPE_HOTEL)
					{
						for (int k = 0; k < chip.setHotelInfo.Count; k++)
						{
							cost += ap_.hotelList[((int[])chip.setHotelInfo[k])[0]].cost;
						}
					}
					if (chip.defType == MapChip2.DEF_TYPE_INFO_OFFICE)
					{
						for (int k = 0; k < chip.setInfoOffice.Count; k++)
						{
							cost += ap_.officeList[((int[])chip.setInfoOffice[k])[0]].cost;
						}
					}
				}
			}
			return cost;
		}

		//==================================================
		// 発見のチェック
		//==================================================

		/** 魚 id を num 匹以上釣ったか（図鑑） */
		private bool isFishCaught(int id, int num)
		{
			// An id outside the picture book counts as not caught.
			if (id < 0 || ap_.player.fishPictureBook.Length <= id)
			{
				return false;
			}
			// A num of 0 or less still needs one catch. A num of 3 needs FISHING_NUM to be 3 or
			// more.
			return Math.Max(num, 1) <= ap_.player.fishPictureBook[id][Player.FISHING_NUM];
		}

		/** 収穫物 id を num 回以上取ったか */
		private bool isHarvested(int id, int num)
		{
			if (id < 0 || ap_.player.harvestList.Length <= id)
			{
				return false;
			}
			// A num of 0 or less checks the flag in column 1 instead of the count in column 0.
			if (num <= 0)
			{
				return ap_.player.harvestList[id][1] == AppData.YES;
			}
			return num <= ap_.player.harvestList[id][0];
		}

		/** 種類 eventType のパネルが Lv（1から）以上で開いているか */
		private bool hasPanel(int eventType, int lv)
		{
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					MapChip2 chip = mapData[i][j];
					// Roads never count. The level test is lv - 1 <= getLv(), so a lv of 3 needs a
					// getLv() of at least 2.
					if (chip.unLockState == MapChip2.UNLOCK_STATE_OFF && chip.defType != MapChip2.DEF_TYPE_ROAD
						&& chip.getEventType() == eventType && lv - 1 <= chip.getLv())
					{
						return true;
					}
				}
			}
			return false;
		}

		/**
		 * まだ見つけていない案内所サービスのうち、スクリプトの条件（魚を num 匹釣った /
		 * 収穫物を num 回取った）を全部満たした最初の番号。num が ERR_NUM でなければその番号だけ見る。
		 * なければ -1。SCR_TYPE_NONE のサービスは最初からパネルにあるので対象外。
		 */
		public int checkNewService(int num)
		{
			for (int i = 0; i < ap_.officeList.Length; i++)
			{
				// A num of AppData.ERR_NUM checks every service, and any other value checks only
				// that index. Services already open are skipped.
				if ((num != AppData.ERR_NUM && num != i) || ap_.player.openService[i] == AppData.YES)
				{
					continue;
				}
				int[][] scr = ap_.officeList[i].script;
				// A service whose first script row is SCR_TYPE_NONE is skipped as a whole.
				if (scr[0][InfoOffice.COMMAND_TYPE] == InfoOffice.SCR_TYPE_NONE)
				{
					continue;
				}
				// Every row must pass. Row types other than fish and harvest leave ok unchanged.
				bool ok = true;
				for (int j = 0; j < scr.Length; j++)
				{
					int type = scr[j][InfoOffice.COMMAND_TYPE];
					int name = scr[j][InfoOffice.COMMAND_NAME];
					int cnt = scr[j][InfoOffice.COMMAND_NUM];
					if (type == InfoOffice.SCR_TYPE_FISH && !isFishCaught(name, cnt))
					{
						ok = false;
					}
					if (type == InfoOffice.SCR_TYPE_HARVEST && !isHarvested(name, cnt))
					{
						ok = false;
					}
				}
				if (ok)
				{
					// The lowest qualifying index wins. openService is not set here, so the same
					// index comes back until something marks it YES.
					return i;
				}
			}
			return -1;
		}

		/**
		 * まだ見つけていない料理のうち、条件を全部満たした最初の番号（なければ -1）:
		 * SCR_TYPE_FISH 魚 effType を effNum 匹釣った / SCR_TYPE_HARVEST 収穫物 effType を effNum 回取った /
		 * SCR_TYPE_CONNECT その料理の宿（18 + hotelType）が種類 effType のパネル effNum 枚以上とつながっている。
		 */
		public int checkOpenDish(int num)
		{
			for (int i = 0; i < ap_.hotelList.Length; i++)
			{
				// Uses the same num filter as checkNewService, with ERR_NUM meaning every dish.
				if ((num != AppData.ERR_NUM && num != i) || ap_.player.openDish[i] == AppData.YES)
				{
					continue;
				}
				HotelList dish = ap_.hotelList[i];
				if (dish.script[0][HotelList.CHECK_SCR_TYPE] == HotelList.SCR_TYPE_NONE)
				{
					continue;
				}
				bool ok = true;
				for (int j = 0; j < dish.script.Length; j++)
				{
					int type = dish.script[j][HotelList.CHECK_SCR_TYPE];
					int eff = dish.script[j][HotelList.CHECK_EFFECT_TYPE];
					int cnt = dish.script[j][HotelList.CHECK_EFFECT_NUM];
					if (type == HotelList.SCR_TYPE_FISH && !isFishCaught(eff, cnt))
					{
						ok = false;
					}
					if (type == HotelList.SCR_TYPE_HARVEST && !isHarvested(eff, cnt))
					{
						ok = false;
					}
					// The hotel chip type is TYPE_HOTEL_LV_1 plus the dish's hotelType. Only chips
					// of exactly that type are checked.
					if (type == HotelList.SCR_TYPE_CONNECT && !isHotelConnected(MapChip2.TYPE_HOTEL_LV_1 + dish.hotelType, eff, cnt))
					{
						ok = false;
					}
				}
				if (ok)
				{
					return i;
				}
			}
			return -1;
		}

		private bool isHotelConnected(int hotelType, int eventType, int cnt)
		{
			for (int i = 0; i < mapData.Length; i++)
			{
				for (int j = 0; j < mapData[i].Length; j++)
				{
					MapChip2 chip = mapData[i][j];
					// Each open hotel chip of the exact type is tested on its own, and the first
					// one that satisfies the count is enough.
					if (chip.unLockState != MapChip2.UNLOCK_STATE_OFF || chip.chipType != hotelType)
					{
						continue;
					}
					List<object> list = new List<object>();
					// The group includes the hotel chip itself. A connectID of -1 gives an empty
					// group and a count of 0. initSearchFlag runs at once so the next hotel's
					// search starts with clean flags.
					searchConnectChip(list, chip.connectID, j, i);
					initSearchFlag();
					int n = 0;
					for (int k = 0; k < list.Count; k++)
					{
						if (((MapChip2)list[k]).getEventType() == eventType)
						{
							n++;
						}
					}
					// A cnt of 0 or less still needs one matching panel.
					if (Math.Max(cnt, 1) <= n)
					{
						return true;
					}
				}
			}
			return false;
		}

		/**
		 * 新しく見つかったツアーの番号（なければ -1）。findScript の行を全部満たすと見つかる:
		 * 0 パネル NAME が Lv PARAM 以上 / 1 収穫物 NAME を PARAM 回 / 2 魚 NAME を PARAM 匹。
		 * 見つけたツアーは覚えて（openTour_）二度は返さない。num が ERR_NUM でなければその番号だけ見る。
		 * 覚えは保存されないので、読み込み直後に今の条件で満たしているものは見つけ済みとする。
		 */
		public int checkOpenTour(int num)
		{
			// The found table is prepared on first use.
			initOpenTour();
			for (int i = 0; i < openTour_.Length; i++)
			{
				if ((num != AppData.ERR_NUM && num != i) || openTour_[i])
				{
					continue;
				}
				if (isTourFound(i))
				{
					// Unlike the service and dish checks, this records the tour as found, so each
					// tour is returned at most once per FieldMapManager instance.
					openTour_[i] = true;
					return i;
				}
			}
			return -1;
		}

		private void initOpenTour()
		{
			// Runs only once. Each tour's conditions are evaluated a single time to seed the
			// table.
			if (openTour_ == null)
			{
				openTour_ = new bool[ap_.tourList.Length];
				for (int i = 0; i < openTour_.Length; i++)
				{
					openTour_[i] = isTourFound(i);
				}
			}
		}

		private bool isTourFound(int num)
		{
			// An empty findScript counts as found. Command values other than 0, 1 and 2 are
			// ignored.
			int[][] scr = ap_.tourList[num].findScript;
			for (int i = 0; i < scr.Length; i++)
			{
				int cmd = scr[i][TourList.FIND_SCRIPT_COMMAND];
				int name = scr[i][TourList.FIND_SCRIPT_NAME];
				int param = scr[i][TourList.FIND_SCRIPT_PARAM];
				// Panel rows need at least level 1, even when PARAM is 0.
				if (cmd == 0 && !hasPanel(name, Math.Max(param, 1)))
				{
					return false;
				}
				if (cmd == 1 && !isHarvested(name, param))
				{
					return false;
				}
				if (cmd == 2 && !isFishCaught(name, param))
				{
					return false;
				}
			}
			return true;
		}

		/**
		 * まだ始まっていない研究（openResearch[i][0] が NO）のうち、findScript の行を全部満たした
		 * 最初の番号（なければ -1）。行は {種類, 値...}:
		 * FIND_SCR_TITLE 称号 a を取った / FIND_SCR_PANEL 種類 a のパネルが Lv b 以上 /
		 * FIND_SCR_FISH 魚 a を b 匹 / FIND_SCR_HARVEST 収穫物 a を b 回 /
		 * FIND_SCR_MONEY 所持金 a 円以上 / FIND_SCR_RESEARCH 研究 a を1回以上終えた。
		 */
		public int researchOpenCheck()
		{
			for (int i = 0; i < ap_.researchList.Length; i++)
			{
				// Research whose column 0 is already YES is skipped.
				if (ap_.player.openResearch[i][0] == AppData.YES)
				{
					continue;
				}
				int[][] scr = ap_.researchList[i].findScript;
				bool ok = true;
				// The loop stops at the first failing row. Types not listed below leave ok as the
				// previous row set it, and an empty script passes immediately.
				for (int j = 0; j < scr.Length && ok; j++)
				{
					int[] s = scr[j];
					// Missing values default to 0. A row of {FIND_SCR_MONEY, 5000} gives a = 5000
					// and b = 0.
					int a = 1 < s.Length ? s[1] : 0;
					int b = 2 < s.Length ? s[2] : 0;
					if (s[0] == Research.FIND_SCR_TITLE)
					{
						// A title counts as obtained when its entry is not AppData.ERR_NUM. An
						// out-of-range index fails.
						ok = 0 <= a && a < ap_.player.getTitleList.Length && ap_.player.getTitleList[a] != AppData.ERR_NUM;
					}
					else if (s[0] == Research.FIND_SCR_PANEL)
					{
						ok = hasPanel(a, Math.Max(b, 1));
					}
					else if (s[0] == Research.FIND_SCR_FISH)
					{
						ok = isFishCaught(a, b);
					}
					else if (s[0] == Research.FIND_SCR_HARVEST)
					{
						ok = isHarvested(a, b);
					}
					else if (s[0] == Research.FIND_SCR_MONEY)
					{
						ok = a <= ap_.player.getMoney();
					}
					else if (s[0] == Research.FIND_SCR_RESEARCH)
					{
						// Needs a completion count above 0 in column 1 of research a.
						ok = 0 <= a && a < ap_.player.openResearch.Length && 0 < ap_.player.openResearch[a][1];
					}
				}
				if (ok)
				{
					return i;
				}
			}
			return -1;
		}

		/**
		 * 餌まきで新しい魚が寄ってきたか。まだこの釣り場にいない魚のうち、魚表の panelCheck
		 * {釣り場の種類, 釣り場 Lv} に合うものが、増えた数 × 10 % の確率で1種類やってくる。
		 * やってきた魚は addNewFishID に入り（翌週に住みつく、oneWeekProcess）、新魚の吹き出しが出る。
		 */
		public bool checkNewFish(MapChip2 chip, int[] addFish)
		{
			int total = 0;
			for (int i = 0; i < addFish.Length; i++)
			{
				total += addFish[i];
			}
			// Nothing added means no random draw and no new fish.
			if (total <= 0)
			{
				return false;
			}
			// Uses the first empty slot. If every slot is waiting for a fish, nothing new can
			// come.
			int slot = AppData.ERR_NUM;
			for (int i = 0; i < chip.addNewFishID.Length; i++)
			{
				if (chip.addNewFishID[i] == AppData.ERR_NUM)
				{
					slot = i;
					break;
				}
			}
			// The draw must be below total * 10. With 3 fish added, only draws of 0 to 29 go on.
			// With 10 or more added, every draw below 100 passes.
			if (slot == AppData.ERR_NUM || total * 10 <= gc_.getRandInt(100))
			{
				return false;
			}
			List<int> candidate = new List<int>();
			// Ids start at 1, so defFishData[0] is never picked. Fish already living here or
			// already waiting are excluded.
			for (int id = 1; id < ap_.defFishData.Length; id++)
			{
				Fish fish = ap_.defFishData[id];
				if (findFishInfo(chip, id) != null || Array.IndexOf(chip.addNewFishID, id) != -1)
				{
					continue;
				}
				// The fish's area kind must match exactly, and its required level must be at most
				// the chip's level.
				if (fish.panelCheck[0] == chip.fishingAreaType && fish.panelCheck[1] <= chip.fishingAreaLv)
				{
					candidate.Add(id);
				}
			}
			if (candidate.Count <= 0)
			{
				return false;
			}
			// One candidate is picked at random from the list.
			chip.addNewFishID[slot] = candidate[gc_.getRandInt(candidate.Count)];
			chip.newFishBalloonCount = MapChip2.BALLOON_COUNT;
			List<object> area = new List<object>();
			// The pick is copied into the same slot of every chip in the connected area.
			// oneWeekProcess, which reads only the parent, finds it whichever chip was fed. For an
			// unconnected chip the search finds nothing, and only the chip itself holds it.
			searchEqualDefTypeChip(area, MapChip2.DEF_TYPE_FISHING_AREA, chip.connectID, chip.Apos.x, chip.Apos.y);
			initSearchFlag();
			for (int i = 0; i < area.Count; i++)
			{
				MapChip2 c = (MapChip2)area[i];
				c.newFishBalloonCount = MapChip2.BALLOON_COUNT;
				c.addNewFishID[slot] = chip.addNewFishID[slot];
			}
			return true;
		}

		/**
		 * 今のマップで開ける工事：[i] は、種類 term[0] のチップが Lv term[1] - 1 以上あれば i、
		 * なければ ERR_NUM（工事を開く時と同じ条件）
		 */
		public int[] getOpenWorkList()
		{
			// Every chip is scanned, locked ones included. Entry i is i once any chip matches.
			// With term {t, 2}, a chip of event type t with getLv() of at least 1 qualifies.
			int[] ret = new int[ap_.workList.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = AppData.ERR_NUM;
				for (int j = 0; j < mapData.Length; j++)
				{
					for (int k = 0; k < mapData[j].Length; k++)
					{
						if (ap_.workList[i].term[0] == mapData[j][k].getEventType() && ap_.workList[i].term[1] - 1 <= mapData[j][k].getLv())
						{
							ret[i] = i;
						}
					}
				}
			}
			return ret;
		}

		//==================================================
		// スクリプトの実行
		//==================================================

		// {種類, 番号} のイベントを1つ ap_.subEvent に並べる（Research.EVENT_TYPE_*）
		private void addScriptEvent(int[] eventData, string name)
		{
			// Each type appends at most one window. A type not listed here adds nothing.
			// eventData[1] indexes the talk, dialog or news table, while a message passes the
			// number straight to createEventWindow.
			if (eventData[0] == Research.EVENT_TYPE_TALK)
			{
				TalkData talk = ap_.talkList[eventData[1]];
				ap_.subEvent.Add(EventWindow.createTalkWindow(-1, talk.charID, talk.charName, talk.talkList, name));
			}
			if (eventData[0] == Research.EVENT_TYPE_MESSAGE)
			{
				ap_.subEvent.Add(EventWindow.createEventWindow(-1, eventData[1], name));
			}
			if (eventData[0] == Research.EVENT_TYPE_DIALOG)
			{
				ap_.subEvent.Add(EventWindow.createDialogWindow(-1, ap_.dialogList[eventData[1]], name));
			}
			if (eventData[0] == Research.EVENT_TYPE_NEWS)
			{
				ap_.subEvent.Add(EventWindow.createNewsWindow(-1, string.Empty, ap_.newsList[eventData[1]], name));
			}
		}

		/** 称号のスクリプト（{Research.EVENT_TYPE_*, 番号} の行）を順にイベントとして並べる */
		public void exeTitleScript(int[][] scr)
		{
			for (int i = 0; i < scr.Length; i++)
			{
				// Rows are queued in script order with the player's name.
				addScriptEvent(scr[i], ap_.player.playerName);
			}
		}

		/**
		 * 客の盛り上がり Lv が上がった時：客の種類 type、性別 sex で、今の Lv と同じ lv を持つ
		 * GuestEvent のスクリプトをイベントとして並べる。
		 */
		public void exeGuestEvent(int type, int sex)
		{
			// The level is read after the increase, so events for the level just reached are
			// picked. Every matching GuestEvent is queued, and each script row becomes its own
			// window.
			int lv = funExpList[type][MAN_LV + sex];
			for (int i = 0; i < ap_.guestEvent.Length; i++)
			{
				GuestEvent ev = ap_.guestEvent[i];
				if (ev.humanType == type && ev.sex == sex && ev.lv == lv)
				{
					for (int j = 0; j < ev.script.Length; j++)
					{
						addScriptEvent(ev.script[j], ap_.player.playerName);
					}
				}
			}
		}

		/** 研究が終わった時の報酬（readBonusScript(num, false): パネルは開く演出つき） */
		public bool readBonusScript(int num)
		{
			// Passes false as the second argument, so the panel-opening effect is shown.
			return readBonusScript(num, false);
		}

		//==================================================
		// ツアーの作成
		//==================================================

		/**
		 * 見つけたツアー（まだ開いていないもの）を選び、開く場所を選んで開く。
		 * LIST: 上下で選ぶ（5行、左右でページ）、SELECT で場所選びへ、ソフトキー2で終わり。
		 * PLACE: カーソルでパネルを選ぶ。パネル（釣り場は親）が地面か釣り場で、ツアー・工事中でなく、
		 * ツアーの openPanel に種類がある（空なら何でもよい）と、openPrice を払ってツアーを置く。
		 * 終わる週は今から TOUR_TERM_WEEK 週後。ソフトキー2で LIST に戻る。
		 */
		public bool proCreateTour()
		{
			// Returns true only on the call that finishes. Every other call returns false and the
			// caller keeps calling.
			if (createTourExeNum_ == CREATE_TOUR_INIT)
			{
				// The list is rebuilt on every entry, so tours that started or were found since
				// the last visit are taken into account.
				createTourList_.Clear();
				initOpenTour();
				for (int i = 0; i < openTour_.Length; i++)
				{
					if (openTour_[i] && !isTourRunning(i))
					{
						createTourList_.Add(i);
					}
				}
				select_ = 0;
				createTourPage_ = 0;
				createTourSelect_ = AppData.ERR_NUM;
				// With nothing to offer, the steward says so and the job ends on this same call,
				// which returns true at once.
				if (createTourList_.Count <= 0)
				{
					addStewardWindow("现在没有可以举办的旅行团", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
					createTourExeNum_ = CREATE_TOUR_END;
				}
				else
				{
					createTourExeNum_ = CREATE_TOUR_LIST;
				}
			}
			else if (createTourExeNum_ == CREATE_TOUR_LIST)
			{
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				// pageNum is at least 1 here because LIST is entered only with a non-empty list,
				// so the page modulo below never divides by 0.
				int pageNum = (createTourList_.Count + CREATE_TOUR_ROW - 1) / CREATE_TOUR_ROW;
				if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					createTourExeNum_ = CREATE_TOUR_END;
				}
				else
				{
					if (gc_.getKeyDtoA(MyCanvas.KEY_UP))
					{
						// select_ cycles through 0..4 even on a short last page. Empty rows can be
						// focused but not chosen.
						select_ = (select_ - 1 + CREATE_TOUR_ROW) % CREATE_TOUR_ROW;
					}
					if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN))
					{
						select_ = (select_ + 1) % CREATE_TOUR_ROW;
					}
					if (gc_.getKeyDtoA(MyCanvas.KEY_LEFT))
					{
						createTourPage_ = (createTourPage_ - 1 + pageNum) % pageNum;
					}
					if (gc_.getKeyDtoA(MyCanvas.KEY_RIGHT))
					{
						createTourPage_ = (createTourPage_ + 1) % pageNum;
					}
					int index = createTourPage_ * CREATE_TOUR_ROW + select_;
					// Example: 7 tours, page 1, select_ 3 gives index 8, which is 7 or more, so
					// SELECT does nothing.
					if (gc_.getKeyD(MyCanvas.KEY_SELECT) && index < createTourList_.Count)
					{
						createTourSelect_ = createTourList_[index];
						// The map is redrawn for the place-selection view.
						flashDrawFlag_ = true;
						updateOffscreenMapFlag = true;
						addStewardWindow("请选择举办「" + ap_.tourList[createTourSelect_].name + "」的场所", false, ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE);
						createTourExeNum_ = CREATE_TOUR_PLACE;
					}
				}
			}
			else if (createTourExeNum_ == CREATE_TOUR_PLACE)
			{
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE);
					createTourExeNum_ = CREATE_TOUR_LIST;
				}
				else
				{
					// The first steward window is advanced each frame and removed once
					// proBottomWindow returns true.
					if (0 < moveBalloon_.Count)
					{
						ObjectBase window = (ObjectBase)moveBalloon_[0];
						if (window.proBottomWindow())
						{
							moveBalloon_.Remove(window);
						}
					}
					moveCursor();
					if (gc_.getKeyD(MyCanvas.KEY_SELECT))
					{
						deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE);
						// A fishing area is judged by its parent chip. Otherwise the open chip
						// under the cursor is used, and that is null for a locked cell or a cell
						// outside the map.
						MapChip2 chip = getParentPanel(arrayPos_.x, arrayPos_.y);
						if (chip == null)
						{
							chip = getMapChip();
						}
						// All three tests must pass before money is spent. drawCreateTour applies
						// the same test to show the refusal cursor.
						if (chip != null && currentChipIsCreatableTour() && isTourPanel(createTourSelect_, chip))
						{
							startTour(createTourSelect_, chip);
							createTourExeNum_ = CREATE_TOUR_END;
						}
						else
						{
							// now = true puts the refusal in front of any queued window.
							addStewardWindow("这里不能举办旅行团", true, ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE);
						}
					}
				}
			}

			if (createTourExeNum_ == CREATE_TOUR_END)
			{
				// Resetting to INIT makes the next call rebuild the list.
				createTourExeNum_ = CREATE_TOUR_INIT;
				createTourSelect_ = AppData.ERR_NUM;
				updateOffscreenMapFlag = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Linear scan of the running tours by TOUR_INFO_ID.
		/// </summary>
		private bool isTourRunning(int id)
		{
			for (int i = 0; i < tourList.Count; i++)
			{
				if (((int[])tourList[i])[TOUR_INFO_ID] == id)
				{
					return true;
				}
			}
			return false;
		}

		private bool isTourPanel(int id, MapChip2 chip)
		{
			int[] panels = ap_.tourList[id].openPanel;
			// An empty openPanel accepts any panel type.
			if (panels.Length == 0)
			{
				return true;
			}
			return Array.IndexOf(panels, chip.getEventType()) != -1;
		}

		private void startTour(int id, MapChip2 chip)
		{
			TourList tour = ap_.tourList[id];
			// The opening price is subtracted and also recorded as tour spending in moneyTableAdd.
			ap_.player.subMoney(tour.openPrice);
			ap_.player.moneyTableAdd[Player.TABLE_TOUR][Player.TABLE_MONEY_OUT] += tour.openPrice;

			int[] info = new int[TOUR_INFO_ALL_NUM];
			info[TOUR_INFO_ID] = id;
			info[TOUR_INFO_POS_X] = chip.Apos.x;
			info[TOUR_INFO_POS_Y] = chip.Apos.y;
			info[TOUR_INFO_PRICE] = tour.guestPrice;
			info[TOUR_PANEL_ID] = chip.getEventType();
			// The tour ends TOUR_TERM_WEEK weeks after the current STATE_DAY.
			info[TOUR_OPEN_TIME] = ap_.player.stateList[Player.STATE_DAY] + TOUR_TERM_WEEK;
			info[TOUR_INFO_GUEST] = 0;
			tourList.Add(info);

			// The chip is marked as hosting tour id with no guest staying and no parade humans.
			chip.tourFlag = AppData.YES;
			chip.tourFocus = id;
			chip.tourStayNow = AppData.NO;
			chip.tourParadeHumanList = 0;
			// STATE_TOUR_WAIT is reset to 0 whenever a tour starts.
			ap_.player.stateList[Player.STATE_TOUR_WAIT] = 0;
			addStewardWindow("「" + tour.name + "」开始了", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
		}

		/** proCreateTour の画面。LIST はツアーの一覧窓、PLACE は場所選びのカーソルとパネル情報 */
		public void drawCreateTour(Graphics g)
		{
			if (createTourExeNum_ == CREATE_TOUR_PLACE)
			{
				// On the first touch the camera-drag area covers -1000..1000 with top priority and
				// no screen limit. After that it covers only the map view.
				if (view_.checkFirstTouch(GameView.ID_CAMERA))
				{
					GameView.addTouch(g, GameView.ID_CAMERA, -1000, -1000, 2000, 2000, 0,
						TouchOption.drag(1, 1).flag(TouchOption.FLAG_CANCEL_SCREEN_LIMIT | TouchOption.FLAG_TOP_PRIORITY));
				}
				else
				{
					GameView.addTouch(g, GameView.ID_CAMERA, VIEW_X, VIEW_Y, VIEW_W, MAP_VIEW_AREA_H, 0, TouchOption.drag(1, 1));
				}
				gc_.setClip(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);
				// The scale is saved and restored around the map-space drawing, so the panel info
				// bar below is drawn unscaled.
				int scaleBak = g.getScale();
				g.scale(scale_ * view_.getScaleRatio() / 100, false);
				MyCanvas.setCamera(new Vector2D(camX_ * 4096, camY_ * 4096));
				MyCanvas.useCamera();
				// Uses the same choice as proCreateTour: the parent panel first, otherwise the
				// open chip under the cursor.
				MapChip2 chip = getParentPanel(arrayPos_.x, arrayPos_.y);
				if (chip == null)
				{
					chip = getMapChip();
				}
				// The refusal cursor shows exactly where SELECT in proCreateTour would answer with
				// the refusal message.
				if (chip == null || !currentChipIsCreatableTour() || !isTourPanel(createTourSelect_, chip))
				{
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_CURSOR_NO), cursorX_ - 10, cursorY_ - 12);
				}
				g.scale(scaleBak);
				MyCanvas.unuseCamera();
				// Panel info is shown for the open chip under the cursor, not for its parent.
				drawUpBarPanelInfo(g, getMapChip(), true);
				MyCanvas.setDefDrawArea(g);
			}
			else if (createTourExeNum_ == CREATE_TOUR_LIST)
			{
				// Fixed window position passed to AppData.drawWindow. The returned origin becomes
				// the drawing offset for everything until setOffsetPos(0, 0).
				int offX = 227;
				int offY = 169;
				// Same ceiling division as proCreateTour. The page number appears in the title
				// only when there is more than one page.
				int pageNum = (createTourList_.Count + CREATE_TOUR_ROW - 1) / CREATE_TOUR_ROW;
				string title = "旅行团";
				if (1 < pageNum)
				{
					title += " " + (createTourPage_ + 1) + "/" + pageNum;
				}
				int[] p = AppData.drawWindow(g, -1, title, offX, offY, 1, null);
				gc_.setOffsetPos(p[0], p[1]);
				AppData.drawBox(g, 11, 27, 206, 89);
				AppData.drawBox(g, 11, 122, 206, 40);

				gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
				// The highlight is 16 pixels per row, so select_ 2 fills from y = 63.
				gc_.fillRect(g, 13, 31 + select_ * 16, 203, 17);
				int row = 0;
				// Always loops over five rows. row advances even for empty rows, so the drawn rows
				// stay aligned with select_.
				for (int i = createTourPage_ * CREATE_TOUR_ROW; i < createTourPage_ * CREATE_TOUR_ROW + CREATE_TOUR_ROW; i++)
				{
					if (i < createTourList_.Count)
					{
						TourList tour = ap_.tourList[createTourList_[i]];
						// The touch value carries the row number 0..4 within the page, not the
						// tour index.
						GameView.addTouch(g, GameView.ID_LIST, 13 + MyCanvas.drawOffsetPos_x, 31 + row * 16 + MyCanvas.drawOffsetPos_y, 203, 17, GameView.VALUE_SELECT | row,
							TouchOption.create(TouchOption.FLAG_MARKER));
						// Tours costing more than the current money are drawn in red.
						gc_.setColor(g, tour.openPrice <= ap_.player.getMoney() ? MyCanvas.DEFAULT_COLOR_BLACK : MyCanvas.DEFAULT_COLOR_RED);
						gc_.drawString(g, tour.name, 18, 45 + row * 16);
						gc_.drawAnchorString(g, MyCanvas.commaSeparate(tour.openPrice) + AppData.STRTBL[AppData.STR_YEN], 110, 45 + row * 16, 100, 0, MyCanvas.ANCHOR_RIGHT);
					}
					row++;
				}
				// The detail box below the list shows popularity, nature and the per-guest price
				// of the focused tour, and only when the focused row holds a tour.
				int index = createTourPage_ * CREATE_TOUR_ROW + select_;
				if (index < createTourList_.Count)
				{
					TourList tour = ap_.tourList[createTourList_[index]];
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_NINKI] + " +" + tour.addPopular, 20, 140);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_KANKYOU] + " +" + tour.addNature, 121, 140);
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, "1人 " + MyCanvas.commaSeparate(tour.guestPrice) + AppData.STRTBL[AppData.STR_YEN], 20, 156);
				}
				// Resets the offset taken from drawWindow so later drawing is not shifted.
				gc_.setOffsetPos(0, 0);
			}
		}
	}
}
