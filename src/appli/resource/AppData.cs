/*
 * Declares the state carried by AppData: system and game save properties, platform strings, image
 * arrays, sound, player and map managers, game data tables, rankings and news text, fixed-event
 * progress, debug and sound-test state, menu and picture-book focus positions, play points,
 * drawing colors and small scratch buffers. Constants give fixed numbers used alongside these
 * fields. The private constructor only calls _init, so instances can be created only from inside
 * the class. Setup beyond the inline initializers is left to _init or to later assignment.
 */
using System.Collections.Generic;
using mySystem.ui;
using mySystem.util;
using mySystem.lib.graphics;
using mySystem.resource;
using appli.objectBase;
using appli.obj;
using appli.script;

namespace appli.resource
{
	public partial class AppData
	{
		public const int SYSSAVEB_IAPPLI = 0;
		public const int SYSSAVEB_END = 1;
		public const int EV_MSG_FOOD_SIZE_UP = 25;
		public const int EV_MSG_WORK_POINT_SIZE_UP = 26;
		public const int EV_MSG_MONEY_SIZE_UP = 27;
		public const int EV_MSG_CARD_SIZE_UP = 28;
		public const int MENU_W = 70;
		public const int MENU_H = 32;
		
		public Property sysSave_;
		public Property save_;
		public string platform_;
		public string os_;
		
		/// <summary>
		/// Static, so one value is shared by every AppData instance; it starts at 0 until something
		/// assigns it.
		/// </summary>
		public static int currentSaveSlot_;

		/// <summary>
		/// Private, so only code inside AppData can construct it; instance field initializers run
		/// before this body, so _init already sees the created lists and the sized arrays.
		/// </summary>
		private AppData()
		{
			_init();
		}
		
		/// <summary>
		/// These image arrays stay null until assigned; only the title and common sets can be
		/// reached from outside the class.
		/// </summary>
		public	Image[] titleImgMana_;
		private	Image[] mapImgMana_;
		private	Image[] humanImgMana_;
		private	Image[] vehicleImgMana_;
		private	Image[] fishingAreaImgMana_;
		private	Image[] fishImgMana_;
		public	Image[] commonImgMana_;

		public 	Image[] resCom_;

		public	SoundManager sndManager;
		public	Player player;
		public	FieldMapManager fieldMapMana;
		public 	FishAreaManager fishAreaMana;
		public	int[][] mapDataAllList;
		/// <summary>
		/// Created inline, so both lists are empty but not null right after construction; their
		/// element type object lets them hold entries of any type.
		/// </summary>
		public 	List<object> fixedEventStock = new List<object>();
		public 	List<object> subEvent = new List<object>();
		/// <summary>
		/// These step counters begin at named initial constants rather than 0, so a fresh instance
		/// starts each flow at a defined step.
		/// </summary>
		private	int debugExeNum_ = DEBUG_PRO_INIT;
		/// <summary>
		/// Sized by a constant, with every flag false at first.
		/// </summary>
		public	bool[] debugFlag = new bool[DEBUG_FLAG_ALL_NUM];
		public	int inProExeNum_ = IN_PROCESS_INIT;
		public 	int menuExeNum_ = MENU_WINDOW_OPEN;

		//--------------------------------------------------
		// データ群
		//--------------------------------------------------
		
		public Fish[] defFishData;		// 魚の初期値を格納しておくデータ
		
		public int[] systemSettingInfo_;
		public string[] systemSettingString_;
		
		
		public string[] talkCoad;
		public TalkData[] talkList;

		public EvMsgData[] evMsgList;
		public string[] manualList;

		public PanelData[] panelEventList;
		public WorkList[] workList;
		public CarList[] carList;
		public TitleList[] titleList;
		public CardList[] cardList;
		public ChangeList[] changeList;
		public HotelList[] hotelList;
		public FishSizeList[] sizeList;
		public HumanList[] humanList;
		public TourList[] tourList;
		public ParadeList[] paradeList;
		public InfoOffice[] officeList;
		public GuestEvent[] guestEvent;
		public Research[] researchList;
		
		public Ranking[] fishRankList;
		public Ranking[] popularRankList;
		public Ranking[] natureRankList;
		
		public string[] newsList;
		
		public string[] dialogList;
		
		/// <summary>
		/// Three levels of jagged arrays, null until built; each inner array may have its own
		/// length.
		/// </summary>
		public int[][][] fixedEvent;				// 固定イベントで進んでいる場合の値を格納しておく
		public int[] endFixedEventCount;
		
		//--------------------------------------------------
		// デバッグ
		//--------------------------------------------------

		public	bool debugModeFlag;	// デバッグメニューを表示するか
		
		/// <summary>
		/// Static, so this list is shared by all instances rather than stored per object.
		/// </summary>
		private static string[] debugList_;
		private int debugFocus_;				// デバッグモードのフォーカス先
		public	bool debugExeFishingScene;		// 常に釣りシーンにいる
		private MyString debugTestStr_;

		private static string[] soundTestList;
		private int soundBGMFocus_;				// サウンドテストのフォーカス先
		private int soundSEFocus_;				// サウンドテストのフォーカス先

		public int mapOpenMaxNum;
		public int mapOpenNum;
		public int debugHarvestFocus_;
		
		//--------------------------------------------------
		// ゲーム内設定系
		//--------------------------------------------------
		
		private static int fingerSelectArrowCount_;		// フリック時に、矢印を表示するためのカウント
		private int systemMenuExeNum_;				// システムメニューの実行位置たち
		
			public	int inProFocus_;					// 実行中のシーンのインターフェース上のフォーカス先
			public	int saveLine_;						// セーブの現在の段数
			
			private int loopCounter_;					// タイトル文字の点滅用のカウンター
			
			public MyString manualText_;
			public 	int manualPage_;
			
			private int aboutFrame_;					// クレジット表示用
			
			private NetRank.RankSample netRank_;
			
			//--------------------------------------------------
			// メニュー画面
			//--------------------------------------------------
			
			private int menuOpenTime_;					// メニュー画面を開いているときのいつ開いたのかの時間
			private int subMenuOpenTime_;					// 図鑑メニュー画面を開いているときのいつ開いたのかの時間
			
			public List<object> menuExeList;
			
			public	int menuMainFocus_;
			public 	int subMenuFocus_;
			private string[] menuMainList;
			private string[] subMenuList;
			
			
			//--------------------------------------------------
			// 図鑑メニュー用
			//--------------------------------------------------
			
			private int[][] fishPictureBook_;
			private int pictureBookFocus_;
			private int pictureBookPageFocus_;
		
			public 	int fishHistoryFocus_;
			public 	int fishHistoryWorkFocus_;
			
		//--------------------------------------------------
		// 姿見用
		//--------------------------------------------------
		private ObjectBase drawChar;
		
		/// <summary>
		/// One slot for each index below PLAY_POINT_ALL_NUM, all zero at start.
		/// </summary>
		public int[] playPoint = new int[PLAY_POINT_ALL_NUM];
		
		//--------------------------------------------------
		// 自動送信用
		//--------------------------------------------------
		private int sendState_;
		private string text_;
		private string date_;
		
		public long playPointMaxMoney;				// 所持金の最大プレイポイント加算数
		
		//--------------------------------------------------
		// 数値元
		//--------------------------------------------------
		
		private int str_r = 30;
		/// <summary>
		/// Equal red, green and blue values of 30 make the text color a dark gray.
		/// </summary>
		private int str_g = 30;
		private int	str_b = 30;
		private int rect_r = 255;
		private int rect_g = 184;
		private int	rect_b = 97;

		//--------------------------------------------------
		// 毎フレーム取得値を格納しておく用
		// getIsometricView
		//--------------------------------------------------
		private int[] getIsometricView_tmp = new int[2];
		/// <summary>
		/// Each buffer is allocated once per instance and reused, so a reference kept from one use
		/// holds whatever a later use writes into it.
		/// </summary>
		private int[] getCellLocation_tmp = new int[2];
		private int[] transormTopView_tmp = new int[2];
		
		private int[] getEvenlyDivisionArea_tmp_ = new int[2];
		
		
	}
}
