/*
 * Runs the game screen's touch layer as a singleton surface. During each paint pass the drawing
 * code calls the static addTouch overloads between beginTouchRegist and endTouchRegist. _addTouch
 * draws image widgets such as arrows, plus and minus, track bars and scroll bars, then widens each
 * region by its margins, clamps it to the screen and splits it against overlapping regions already
 * registered. endTouchRegist then adjusts list and scroll bar regions, adds scroll buttons and a
 * full-screen unmarker, and draws the marker highlights that _addTouch queued. onTouchEvent sends
 * each event to a handler that either emulates a key on the canvas or writes a value through the
 * top form's TouchValueAccessor.
 */
using mySystem.ui;
using mySystem.surface;
using mySystem.util;
using System.Collections.Generic;

namespace appli.surface {
	/// <summary>
	/// load must fill images_ before any image widget is drawn, and getInstance must run before the
	/// static addTouch overloads, because they use instance_ without a null check.
	/// </summary>
	public class GameView : SurfaceBase {
		/// <summary>
		/// Value types step by 0x10000 so they fill the upper 16 bits; a touch value is a type ORed
		/// with a small index, and get/set mask the type with ~0xffff.
		/// </summary>
		public const int VALUE_KEY = 0x10000;			// キー入力（同時系）
		public const int FLAG_RIGHT = VALUE_KEY;		// KEYID_* | FLAG_RIGHT: the key click goes through the top form's setTouchValue

		public const int VALUE_SELECT = 0x20000;		// 選択
		public const int VALUE_SELMENU = 0x30000;		// メニュー選択

		public const int VALUE_SCROLL = 0x40000;		// スクロール

		public const int VALUE_BUILDCATEGORY = 0x50000;	// ビルドカテゴリ選択

		public const int VALUE_QUALITY = 0x60000;		// 読み込み品質選択

		public const int VALUE_GAMESPEED = 0x70000;	    // gamespeed

		public const int VALUE_BGM_VOLUME = 0x80000;	// BGMの音量
		public const int VALUE_SE_VOLUME = 0x90000;		// SE音量

		public const int VALUE_CURRENCY = 0xA0000;		// 通貨選択

		public const int VALUE_ORIENTATION = 0xB0000;	// 縦横固定

		public const int VALUE_VIB = 0xC0000;			// バイブ

		public const int VALUE_MINI_MENU_STATE = 0xD0000; // 最小画面状態（FTRPG）
		public const int VALUE_MINI_MENU_SELECT = 0xE0000; // 最小画面SELECT（FTRPG）

		/// <summary>
		/// Each ID is also the row index into TOUCHPARAMS, so the two lists must stay in the same
		/// order. The collision code in _addTouch uses the ID as a bit position.
		/// </summary>
		public const int ID_TITLEMENU = 0;			//< タイトルメニュー
		public const int ID_DLGPAGE = 1;			//< ダイアログページ
		public const int ID_DLGCMD = 2;				//< ダイアログコマンド
		public const int ID_DLGSEL = 3;				//< ダイアログ選択肢
		public const int ID_KEYCLICK = 4;			//< ソフトキー（クリック版）
		public const int ID_KEYPRESS = 5;			//< ソフトキー（プレス版)
		public const int ID_KEYDOWN = 6;			//< ソフトキー（ダウン版）
		public const int ID_KEYUP = 7;				//< ソフトキー（アップ版）
		public const int ID_MAINMENU = 8;			//< メインメニュー
		public const int ID_SUBMENU = 9;			//< サブメニュー
		public const int ID_LIST = 10;				//< リスト
		public const int ID_SLIST = 11;				//< スクロールリスト
		public const int ID_VSCROLLBAR = 12;		//< 垂直スクロールバー
		public const int ID_VSCROLLBTN = 13;		//< 垂直スクロールバーボタン
		public const int ID_VSCROLLBAR2 = 14;		//< 垂直スクロールバー2
		public const int ID_VSCROLLBAR3 = 15;		//< 垂直スクロールバー3
		public const int ID_UNMARKER = 16;          //< アンマーカー
		public const int ID_CAMERA = 17;			//< カメラ切替
		public const int ID_ARROW = 18;				//< 左右矢印
		public const int ID_TRACKBAR = 19;			//< トラックバー
		public const int ID_PLUS = 20;				//< プラス
		public const int ID_MINUS = 21;				//< マイナス
		public const int ID_OVER = 22;				//< かぶせ
		public const int ID_ARROWPRESS = 23;		//< 左右矢印（プレス版）
		public const int ID_NOTES = 24;				//< ノーツ
		public const int ID_SHORTCUT = 25;			//< ショートカット
		public const int ID_ENTER = 26;				//< エンター
		public const int ID_EXT_BUTTON = 27;		//< ボタン（拡張）
		public const int ID_DRUG_CLICK = 28;		//< ドラッグクリック
		public const int ID_ARROW_UD = 29;			//< 上下矢印
		public const int ID_ARROW_UD_PRESS = 30;	//< 上下矢印（プレス版）
		public const int ID_BUTTON = 31;			//< ボタン
		public const int ID_SIDE_KEY = 32;			//< (未使用)

		// Add image
		protected static readonly string[] FILENAMES = {	//< 使用する画像
			"buttoneffect.png",
			"notes.png",
		};
	
		/// <summary>
		/// Reference width the TEXTURES coordinates were laid out against; drawScaledImage and
		/// addEffect divide the loaded image's real width by it. For example, a 256-pixel
		/// buttoneffect.png gives a factor of 2, so source V 57 becomes 114.
		/// </summary>
		protected static readonly int[] IMAGE_WIDTH = {	//< 画像ごとの横サイズ
			128,		// buttoneffect.png
			63,			// notes.png
		};
	
		/// <summary>
		/// Row indices into TEXTURES, passed as imgId to drawImage, drawScaledImage and addEffect.
		/// </summary>
		public static readonly int TEX_LEFT_ARW = 0;	// 左矢印
		public static readonly int TEX_RIGHT_ARW = 1;	// 右矢印
		public static readonly int TEX_LEFT_ARW_L = 2;	// 左矢印（押下）
		public static readonly int TEX_RIGHT_ARW_L = 3;	// 右矢印（押下）

		public static readonly int TEX_MINUS = 4;		// -
		
		public static readonly int TEX_PLUS = 5;		// +
		public static readonly int TEX_MINUS_L = 6;		// -(押下)
		public static readonly int TEX_PLUS_L = 7;		// +(押下)
		public static readonly int TEX_MARKER_LEFT = 8;	// maker背景左側
		public static readonly int TEX_MARKER_CENTER = 9; // maker背景中央
		public static readonly int TEX_MARKER_RIGHT = 10; // maker背景右側

		public static readonly int TEX_TRACK_BAR = 11;	// トラックバーのバー
		public static readonly int TEX_NOTES = 12;		// ノーツ

		public static readonly int TEX_UP_ARW = 13;		// 上矢印
		public static readonly int TEX_DOWN_ARW = 14;	// 下矢印
		public static readonly int TEX_UP_ARW_L = 15;	// 上矢印（押下）
		public static readonly int TEX_DOWN_ARW_L = 16;	// 下矢印（押下）

		/// <summary>
		/// Column 0 selects a slot in images_ (and FILENAMES). X and Y are the draw offsets from
		/// the anchor point, scaled by 0.75 when drawn. U, V, W and H form the source rectangle in
		/// IMAGE_WIDTH coordinates.
		/// </summary>
		public static readonly int[][] TEXTURES = {		//< テクスチャデータ {画像番号,Ｘ座標,Ｙ座標,Ｕ座標,Ｖ座標,横幅,縦幅}
			new int[]{0,  -5,-8,  0,57,15,20},	// 左矢印
			new int[]{0,  -4,-8, 15,57,15,20},	// 右矢印
			new int[]{0,  -9,-12, 31,57,20,26},	// 左矢印（押下）
			new int[]{0,  -6,-12, 52,57,20,26},	// 右矢印（押下）
			new int[]{0, -11,-11,  1,85,22,21},	// マイナス
			new int[]{0, -11,-11, 24,85,22,21},	// プラス
			new int[]{0, -14,-14, 47,85,28,28},	// マイナス(押下)
			new int[]{0, -14,-14, 76,85,28,28},	// プラス(押下)
			new int[]{0,   0,  0, 70,  1,  7,26},	// maker背景左側
			new int[]{0,   0,  0, 78,  1,  8,26},	// maker背景中央
			new int[]{0,   0,  0, 87,  1,  7,26},	// maker背景右側
			new int[]{0,  -2,-13, 73,57,  9,23},	// トラックバーのバー
			new int[]{1,   0,  0,  0,  0,  63,22},	// ノーツ
			new int[]{0,  -8,-15,  0,  0, 20,18},	// 上矢印
			new int[]{0,  -8,  0,  0, 19, 20,18},	// 下矢印
			new int[]{0, -13,-15, 21,  0, 26,19},	// 上矢印（押下）
			new int[]{0, -13, -4, 21, 20, 26,19},	// 下矢印（押下）
		};
		/// <summary>
		/// Column indices into a TEXTURES row.
		/// </summary>
		protected static readonly int T_IMG = 0;	// 画像番号
		protected static readonly int T_X = 1;	// Ｘ座標
		protected static readonly int T_Y = 2;	// Ｙ座標
		protected static readonly int T_U = 3;	// Ｕ座標
		protected static readonly int T_V = 4;	// Ｖ座標
		protected static readonly int T_W = 5;	// 横幅
		protected static readonly int T_H = 6;	// 縦幅

		// タッチパラメータ
		protected static readonly int[][] TOUCHPARAMS = {		//< タッチ領域パラメータ{左マージン,右マージン,上マージン,下マージン,当り判定有無,全画面有無}
			new int[]{10,10,10,10, 1,1},	// ID_TITLEMENU	// タイトルメニュー
			new int[]{120,120,120,10, 1,1},	// ID_DLGPAGE	// ダイアログページ
			new int[]{31,31,18,18, 1,1},	// ID_DLGCMD	// ダイアログコマンド
			new int[]{16,16,8,8, 1,1},	// ID_DLGSEL	// ダイアログ選択肢
			new int[]{0,0,0,0, 0,1},	// ID_KEYCLICK	// ソフトキー（クリック版）
			new int[]{0,0,0,0, 0,1},	// ID_KEYPRESS	// ソフトキー（プレス版)
			new int[]{0,0,0,0, 1,1},	// ID_KEYDOWN	// ソフトキー（ダウン版）
			new int[]{0,0,0,0, 1,1},	// ID_KEYUP		// ソフトキー（アップ版）
			new int[]{10,10,10,10, 1,1},	// ID_MAINMENU	// メインメニュー
			new int[]{40,40,10,10, 1,1},	// ID_SUBMENU	// サブメニュー
			new int[]{240,240,0,0, 1,1},	// ID_LIST		// リスト
			new int[]{80,-10,3,3, 1,1},	// ID_SLIST		// スクロールリスト
			new int[]{20,40,0,0,0,1},	// ID_VSCROLLBAR	// 垂直スクロールバー
			new int[]{0,0,0,0, 0,0},	// ID_VSCROLLBTN	// 垂直スクロールバーボタン
			new int[]{20,40,0,0,0,1},	// ID_VSCROLLBAR2	// 垂直スクロールバー2
			new int[]{20,40,0,0,0,1},	// ID_VSCROLLBAR3	// 垂直スクロールバー3
			new int[]{0,0,0,0, 0,1},	// ID_UNMARKER	// アンマーカー
			new int[]{0,0,0,0, 0,1},	// ID_CAMERA	// カメラ切替
			new int[]{0,0,0,0, 1,1},	// ID_ARROW		// 左右矢印
			new int[]{0,0,0,0, 0,0},	// ID_TRACKBAR	// トラックバー
			new int[]{0,0,0,0, 1,1},	// ID_PLUS		// プラス
			new int[]{0,0,0,0, 1,1},	// ID_MINUS		// マイナス
			new int[]{0,0,0,0, 1,1},	// ID_OVER		// かぶせ
			new int[]{0,0,0,0, 1,1},	// ID_ARROWPRESS	// 左右矢印（プレス版）
			new int[]{0,0,0,0, 1,1},	// ID_NOTES		// ノーツ
			new int[]{0,0,0,0, 0,1},	// ID_SHORTCUT	// ショートカット
			new int[]{10,10,10,10, 1,0},	// ID_ENTER		// エンター
			new int[]{5,5,5,5, 1,0},	// ID_EXT_BUTTON// ボタン（拡張）
			new int[]{0,0,0,0, 1,1},	// ID_DRUG_CLICK// ドラッグクリック
			new int[]{0,0,0,0, 1,1},	// ID_ARROW_UD	// 上下矢印
			new int[]{0,0,0,0, 1,1},	// ID_ARROW_UD_PRESS	// 上下矢印（プレス版）
			new int[]{0,0,0,0, 1,1},	// ID_BUTTON	// ボタン
			new int[]{0,0,0,0, 1,0},	// ID_SIDE_KEY	// (未使用)
		};
		/// <summary>
		/// Column indices into a TOUCHPARAMS row, or into opt.margin_ when that replaces it.
		/// Margins widen the region in _addTouch, and a negative margin such as ID_SLIST's right
		/// margin of -10 narrows it. The collision column enables overlap splitting, and the screen
		/// column enables clamping to the screen.
		/// </summary>
		static readonly int TPARAM_LEFT = 0;		//< 左マージン
		static readonly int TPARAM_RIGHT = 1;		//< 右マージン
		static readonly int TPARAM_TOP = 2;			//< 上マージン
		static readonly int TPARAM_BOTTOM = 3;		//< 下マージン
		static readonly int TPARAM_COLLISION = 4;	//< 当り判定有無
		static readonly int TPARAM_SCREEN = 5;		//< 全画面有無

		/// <summary>
		/// Key IDs are bit positions: the handlers send 1 &lt;&lt; v to the canvas, so KEYID_LEFT
		/// (0x0c) becomes key mask 0x1000. Any value whose upper part is zero is treated as a key,
		/// and 0 is mapped to KEYID_SELECT.
		/// </summary>
		public static readonly int KEYID_0 = 0x00;
		public static readonly int KEYID_1 = 0x01;
		public static readonly int KEYID_2 = 0x02;
		public static readonly int KEYID_3 = 0x03;
		public static readonly int KEYID_4 = 0x04;
		public static readonly int KEYID_5 = 0x05;
		public static readonly int KEYID_6 = 0x06;
		public static readonly int KEYID_7 = 0x07;
		public static readonly int KEYID_8 = 0x08;
		public static readonly int KEYID_9 = 0x09;
		public static readonly int KEYID_ASTERISK = 0x0a;
		public static readonly int KEYID_POUND = 0x0b;
		public static readonly int KEYID_LEFT = 0x0c;
		public static readonly int KEYID_UP = 0x0d;
		public static readonly int KEYID_RIGHT = 0x0e;
		public static readonly int KEYID_DOWN = 0x0f;
		public static readonly int KEYID_SELECT = 0x10;
		public static readonly int KEYID_SOFT1 = 0x11;
		public static readonly int KEYID_SOFT2 = 0x12;
		public static readonly int KEYID_APP = 0x17;

		/// <summary>
		/// Shared by every instance and filled by load. The slot for a file missing from the jar
		/// stays null.
		/// </summary>
		protected static Image[] images_;           //< 読み込んだ画像オブジェクト配列
		/// <summary>
		/// 画像の読み込み
		/// </summary>
		public static void load(mySystem.util.JarInflater jar) {
			// Allocates one slot per file and loads only the files whose getSize is not -1. Any
			// exception is logged and swallowed, so the array may be left partly filled.
			try{
				images_ = new Image[FILENAMES.Length];
				for (int i = 0; i < images_.Length; ++i) {
					if (jar.getSize(FILENAMES[i]) != -1) {
						images_[i] = Image.load(jar.getData(FILENAMES[i]));
					}
				}
			} catch(System.Exception e) {
				mySystem.util.Log.println(e);
			}
		}

		/// <summary>
		/// Created lazily by getInstance; the private constructor stops any other instance being
		/// made.
		/// </summary>
		protected static GameView instance_;
		protected bririlin.unity.ui.IApplication app_;
		protected MyCanvas canvas_;
		protected TouchEffectManager effMan_;
		protected form.FormManager formMan_;
		protected Image render_;
		protected Graphics g_;
		protected Font font_;
		/// <summary>
		/// -1 means no marker. Otherwise it holds the TouchComponent.getKey(id, value) of the
		/// marked list row, which checkMarker compares against.
		/// </summary>
		private long markComponentKey_;				//< マーカーが付いているコンポーネントのキー
		/// <summary>
		/// Counts up once for each marker drawn in endTouchRegist and sets the blink phase;
		/// clearMarker and an unmarker DOWN reset it to 0.
		/// </summary>
		private int markComponentFrame_;			//< マーカーの点滅フレーム
		private bool capture_;
		private string captureFile_;
		private int captureScale_;
		private string toastText_;
		/// <summary>
		/// Set by _addTouch each time a scroll bar is registered, and read by later ID_SLIST
		/// registrations. The flag therefore reaches a list only if its scroll bar was registered
		/// first in the same pass.
		/// </summary>
		private bool addScrollMargin_;
		/// <summary>
		/// Advances once per endTouchRegist. It drives the focus-rectangle pulse and the
		/// touch-rectangle flicker in _addTouch.
		/// </summary>
		private int loopFrame_;
		/// <summary>
		/// Each entry is {kind, x, y, w, h}; only kind 0, the marker, is drawn. endTouchRegist
		/// drains the buffer and clears it every pass.
		/// </summary>
		protected List<int[]> delayPaintBuffer_ = new List<int[]>();	//< 遅延描画バッファ

		/// <summary>
		/// Not synchronized; the first call creates the instance and later calls return the same
		/// one.
		/// </summary>
		public static GameView getInstance() {
			if (instance_ == null) instance_ = new GameView();
			return instance_;
		}

		/// <summary>
		/// Captures the shared canvas, effect manager and form manager, and takes the app's scale
		/// ratio as this surface's own. The marker starts cleared (-1).
		/// </summary>
		private GameView() {
			this.app_ = bririlin.unity.ui.IApplication.getCurrentApp();
			canvas_ = MyCanvas.getInstance();
			effMan_ = TouchEffectManager.getInstance();
			formMan_ = form.FormManager.getInstance();
			bririlin.unity.ui.IApplication a = bririlin.unity.ui.IApplication.getCurrentApp();
			setScaleRatio(a.getScaleRatio());
			font_ = new Font();
			this.markComponentKey_ = -1;
			this.markComponentFrame_ = 0;
		}
		
		/// <summary>
		/// ゲーム領域の横幅を取得する(キー領域を含まない)
		/// </summary>
		public int getGameWidth() {
			// The scale ratio is a percentage, so pixels are converted to game units; for example,
			// width 960 at ratio 200 gives 480.
			return getWidth() * 100 / getScaleRatio();
		}
		
		/// <summary>
		/// ゲーム領域の縦幅を取得する(キー領域を含まない)
		/// </summary>
		public int getGameHeight() {
			return getHeight() * 100 / getScaleRatio();
		}
		
		/// <summary>
		/// サイドキーの横幅を取得する
		/// </summary>
		public int getSideSoftWidth() {
			// 82 units at the pad's scale are converted to this surface's scale, so a pad ratio of
			// 150 and a surface ratio of 100 give 123. The result is zero unless the pad is in
			// overlap mode.
			GamePad pad = GamePad.getInstance();
			if (pad.getMode() == GamePad.MODE_OVERLAP) {
				return 82 * pad.getScaleRatio() / getScaleRatio();
			}
			return 0;
		}
		
		/// <summary>
		/// サイドキーの縦幅を取得する
		/// </summary>
		public int getSideSoftHeight() {
			// Same conversion as the width, using a base of 35 units.
			GamePad pad = GamePad.getInstance();
			if (pad.getMode() == GamePad.MODE_OVERLAP) {
				return 35 * pad.getScaleRatio() / getScaleRatio();
			}
			return 0;
		}
		
		/// <summary>
		/// ゲーム面のサーフェイスかどうか
		/// </summary>
		public override bool isGameSurface() {
			return true;
		}
		/// <summary>
		/// タッチ領域登録開始
		/// </summary>
		public override void beginTouchRegist(Graphics g) {
			base.beginTouchRegist(g);
		}
		/// <summary>
		/// タッチ領域登録終了
		/// </summary>
		public override void endTouchRegist(Graphics g) {
			// Runs after every region of the pass has been registered, so the list rows and scroll
			// bar it searches for are all present.
			TouchComponent upper = null;	// リストの最小アイテム
			TouchComponent lower = null;	// リストの最大アイテム
			TouchComponent scroll = null;	// スクロールバー
			TouchComponent focus = null;	// フォーカスリスト

			int touchCount = getComponentLength();
			for(int i=0;i<touchCount;++i) {
				TouchComponent c = getComponent(i);

				// スクロールバーとリストの上下端を探す
				if (c.id == ID_VSCROLLBAR || c.id == ID_VSCROLLBAR3) {
					scroll = c;
				} else if (c.id == ID_SLIST || c.id == ID_LIST) {
					// A list row's index comes from BitUtil.split(value)[1]. The row with the
					// smallest index becomes upper and the one with the largest becomes lower.
					int index = BitUtil.split(c.value)[1];

					if (upper == null || BitUtil.split(upper.value)[1] > index) {
						upper = c;
					}
					if (lower == null || BitUtil.split(lower.value)[1] < index) {
						lower = c;
					}
				}
				// マーカーがあれば、アンマーカIDを追加(最大１つを想定)
				if (c.check(TouchOption.FLAG_MARKER)) {
					focus = c;
				}
			}

			// Extends the first row 10 units upward and the last row 10 units downward, so the
			// list's edges are easier to hit.
			if (upper != null) {
				upper.y -= 10;
				upper.height += 10;
			}
			if (lower != null) {
				lower.height += 10;
			}
			// スクロールボタンを追加
			if (upper != null && scroll != null) {
				// スクロールボタン用オプション（クローンして個別オプションを設定)
				int[] args = new int[scroll.option.args.Length];
				// Copies args into a new array so the buttons get a TouchOption of their own
				// instead of sharing the scroll bar's.
				System.Array.Copy(scroll.option.args, 0, args, 0, args.Length);
				TouchOption opt = TouchOption.create(args);

				// The up button (low value bit 0) covers from y 0 down to the first row. The down
				// button (bit 1) starts below the last row and is 240 units tall. Each is added
				// only while its end row or the button itself is being touched.
				if (checkTouch(ID_SLIST, upper.value) || checkTouch(ID_VSCROLLBTN, scroll.value | 0)) {
					addTouchComponent(ID_VSCROLLBTN, upper.x, 0, upper.width, upper.y,
						scroll.value | 0, opt);
				}
				if (checkTouch(ID_SLIST, lower.value) || checkTouch(ID_VSCROLLBTN, scroll.value | 1)) {
					addTouchComponent(ID_VSCROLLBTN, lower.x, lower.y + lower.height, lower.width, 240,
						scroll.value | 1, opt);
				}
			}
			// スクロールバを最大表示にするとき、領域を調整する
			if (scroll != null) {
				// When every item fits (all <= shw), the bar drops to minimum priority and moves
				// 20 units right, and each scroll-list row widens by 20 to use the space.
				int all = scroll.option.args[0];		// 全体数
				int shw = scroll.option.args[1];		// 表示可能数
				if (all <= shw) {
					scroll.option.flag_ |= TouchOption.FLAG_MIN_PRIORITY;
					scroll.x += 20;
					for(int i=0;i<touchCount;++i) {
						TouchComponent c = getComponent(i);
						if (c.id == ID_SLIST) {
							c.width += 20;
						}
					}
				}
			}
			// マーカーがあるときはUnmarkerを追加
			if (focus != null) {
				// Added last with FLAG_THROUGH so that a touch anywhere in the game area also
				// reaches onTouchUnMarker, which decides whether to clear the marker.
				addTouchComponent(ID_UNMARKER, 
					0, 0, getGameWidth(), getGameHeight(), 0,
					TouchOption.create(TouchOption.FLAG_THROUGH));
			}

			// Saves the caller's origin and scale, then draws the queued markers in this surface's
			// own origin and scale. Both are restored before base.endTouchRegist runs.
			int originX = g.getOriginX();
			int originY = g.getOriginY();
			int scale = g.getScale();

			g.setOrigin(getX() * 100 / app_.getScaleRatio(), getY() * 100 / app_.getScaleRatio());
			g.scale(getScaleRatio());

			for(int i=0;i<delayPaintBuffer_.Count;++i) {
				int [] p = delayPaintBuffer_[i];

				// The blink cycles through six opacity levels. SPEED is the number of drawn frames
				// each level is held.
				if (p[0] == 0) {	// マーカー
					int OPACITY_COUNT = 6;
					int SPEED = 2;
					int EDGE_MIN = 2;
					int EDGE_MAX = 3;
					int x = p[1];
					int y = p[2];
					int w = p[3];
					int h = p[4];
					// Boxes larger than 30 by 30 are inset before drawing (x+4, y+3, w-8, h-6) and
					// blink more slowly. For example, 100x40 at (10,10) becomes 92x34 at (14,13).
					if (p[3] > 30 && p[4] > 30) {
						EDGE_MIN = 2;		// テキストボックスは少し厚めにして見やすくしておく
						EDGE_MAX = 3;
						x += EDGE_MIN * 2;
						y += EDGE_MAX;
						w -= EDGE_MIN * 4;
						h -= EDGE_MAX * 2;
						SPEED = 3;
					}

					// For example, frame 7 with SPEED 2 gives 7/2 = 3 and 3 % 6 = 3, which selects
					// opacity 160.
					int opacityIndex = markComponentFrame_ / SPEED % OPACITY_COUNT;
					int opacity;
					if (opacityIndex == 0) {
						opacity = 255;
					} else if (opacityIndex == 1) {
						opacity = 224;
					} else if (opacityIndex == 2) {
						opacity = 192;
					} else if (opacityIndex == 3) {
						opacity = 160;
					} else if (opacityIndex == 4) {
						opacity = 128;
					}else {
						opacity = 96;
					}

					// The frame has three parts: a 5-wide left cap just left of dx, a centre dw
					// wide, and a 5-wide right cap at dx+dw. Its height reaches EDGE_MAX beyond
					// both the top and bottom edges.
					int dx = x + EDGE_MIN;
					int dy = y - EDGE_MAX;
					int dw = w - EDGE_MIN * 2;
					int dh = h + EDGE_MAX * 2;
					g.setRenderMode(Graphics.OP_ADD, opacity, 255 - opacity);
					drawScaledImage(g, dx - 5, dy, 5, dh, TEX_MARKER_LEFT);
					drawScaledImage(g, dx, dy, dw, dh, TEX_MARKER_CENTER);
					drawScaledImage(g, dx + dw, dy, 5, dh, TEX_MARKER_RIGHT);
					// From level 1 on, a second outline grows by opacityIndex on every side, so
					// the marker pulses outward as it fades.
					if (opacityIndex > 0) {
						drawScaledImage(g, dx - 5 - opacityIndex, dy - opacityIndex, 5, dh + opacityIndex * 2, TEX_MARKER_LEFT);
						drawScaledImage(g, dx - opacityIndex, dy - opacityIndex, dw + opacityIndex * 2, dh + opacityIndex * 2, TEX_MARKER_CENTER);
						drawScaledImage(g, dx + dw + opacityIndex, dy - opacityIndex, 5, dh + opacityIndex * 2, TEX_MARKER_RIGHT);
					}
					g.setRenderMode(Graphics.OP_REPL, 255, 0);

					// Adding 1 and taking modulo int.MaxValue wraps the counter to 0 when it
					// reaches int.MaxValue, instead of overflowing to a negative number.
					markComponentFrame_ = (markComponentFrame_ + 1) % int.MaxValue;
				}
			}
			delayPaintBuffer_.Clear();
			// Wraps the same way as markComponentFrame_ and advances once per registration pass.
			loopFrame_ = (loopFrame_ + 1) % int.MaxValue;

			g.scale(scale);
			g.setOrigin(originX, originY);
			base.endTouchRegist(g);
		}

		/// <summary>
		/// 画面作成・破棄
		/// </summary>
		public override void doEnd() {
			base.doEnd();
		}

		/// <summary>
		/// シンプルのタッチ領域を登録
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>タッチ情報</returns>
		public static TouchComponent addTouch(int id) {
			// Covers the whole game area at value 0 with no Graphics, so nothing is drawn and no
			// origin offset is applied.
			return instance_._addTouch(null, id, 0,0,instance_.getGameWidth(),instance_.getGameHeight(), 0, null);
		}
		public static TouchComponent addTouch(int id, TouchOption opt) {
			return instance_._addTouch(null, id, 0,0,instance_.getGameWidth(),instance_.getGameHeight(), 0, opt);
		}
		public static TouchComponent addTouch(int id, int value, TouchOption opt) {
			return instance_._addTouch(null, id, 0,0,instance_.getGameWidth(),instance_.getGameHeight(), value, opt);
		}
		/// <summary>
		/// Grapics付きタッチ領域登録
		/// </summary>
		public static TouchComponent addTouch(Graphics g, int id,int x,int y,int w,int h, int value) {
			// Coordinates are relative to g's origin; _addTouch adds that origin to make them
			// absolute.
			return instance_._addTouch(g, id, x,y,w,h, value, null);
		}
		public static TouchComponent addTouch(Graphics g, int id,int x,int y,int w,int h, int value, TouchOption opt) {
			return instance_._addTouch(g, id, x,y,w,h, value, opt);
		}
		/// <summary>
		/// Same as the next overload without options.
		/// </summary>
		public static TouchComponent addTouch(Graphics g, int id,int x,int y,Seb seb,int frame, int value) {
			return addTouch(g, id,x,y,seb,frame,value, null);
		}
		/// <summary>
		/// Seb.rect_ is read as {x offset, y offset, width, height} and added to x,y to form the
		/// region. Frame 3 picks the left arrow and frame 2 the up arrow; any other frame draws the
		/// right or down arrow.
		/// </summary>
		public static TouchComponent addTouch(Graphics g, int id,int x,int y,Seb seb,int frame, int value, TouchOption opt) {
			short[] p = Seb.rect_;
			// 画像系はここを変更
			if (g != null) {
				switch(id) {
				case ID_DLGPAGE:		// ダイアログページ
				case ID_ARROW:			// 左右矢印
				case ID_ARROWPRESS:		// 左右矢印（プレス版）
					// checkTouch reports the region as held, so the larger pressed arrow is drawn
					// in its place.
					if (instance_.checkTouch(id, value)) {
						instance_.drawImage(g, x,y, frame==3 ? TEX_LEFT_ARW_L : TEX_RIGHT_ARW_L);
					} else {
						instance_.drawImage(g, x,y, frame==3 ? TEX_LEFT_ARW : TEX_RIGHT_ARW);
					}
					break;
				}
			}
			if (g != null && (id == ID_ARROW_UD || id == ID_ARROW_UD_PRESS)) {
				if (instance_.checkTouch(id, value)) {
					instance_.drawImage(g, x,y, frame==2 ? TEX_UP_ARW_L : TEX_DOWN_ARW_L);
				} else {
					instance_.drawImage(g, x,y, frame==2 ? TEX_UP_ARW : TEX_DOWN_ARW);
				}
			}

			// Returns null when _addTouch refuses the region. Otherwise the paint position is
			// stored in absolute coordinates, and the arrow handlers later spawn their effect
			// there from paintX, paintY and paintFrame.
			TouchComponent tc = instance_._addTouch(g, id, x + p[0],y + p[1],p[2],p[3], value, opt);
			if (tc == null) {
				return null;
			}
			if (g == null) {
				tc.setPaint(x,y,frame);
			} else {
				tc.setPaint(g.getOriginX() + x,g.getOriginY() + y,frame);
			}
			return tc;
		}

		/// <summary>
		/// 内部タッチ領域登録
		/// </summary>
		protected TouchComponent _addTouch(Graphics g, int id,int x,int y,int w,int h, int value, TouchOption opt) {
			// 画像系はここを変更
			if (g != null) {
				// When g is given, image widgets are drawn before any check, so a region that is
				// then refused is still drawn. The minus icon sits 15 units inside the right edge
				// and the plus icon 15 units inside the left, both vertically centred.
				if (id == ID_MINUS) {		// マイナス
					if (checkTouch(id, value)) {
						drawImage(g, x+w-15, y+h/2, TEX_MINUS_L);
					} else {
						drawImage(g, x+w-15, y+h/2, TEX_MINUS);
					}
				} else if (id == ID_PLUS) {	// プラス
					if (checkTouch(id, value)) {
						drawImage(g, x+15, y+h/2, TEX_PLUS_L);
					} else {
						drawImage(g, x+15, y+h/2, TEX_PLUS);
					}
				} else if (id == ID_TRACKBAR) {		// トラックバー
					// Draws a 4-unit dark groove with rounded ends, then places the knob at value
					// * pos. The region shrinks to 32 wide starting 15 units before the knob. For
					// example, w 102 with 11 cells gives pos 10, so value 3 places the knob at
					// x+30 and the region at x+15. opt and opt.dragCell must be non-null here.
					int ly = y + (h - 4) / 2;
					g.setColor(30,30,30);
					g.fillRect(x + 1, ly, w - 2, 4);
					g.fillRect(x, ly + 1, w, 2);
					int pos = (w - 2) / (opt.dragCell[4] - 1);
					drawImage(g, x + get(value) * pos, ly + 2, TEX_TRACK_BAR);
					x = x + get(value) * pos - 15;
					w = 32;
				} else if (id == ID_VSCROLLBAR ||		// スクロールバー
					id == ID_VSCROLLBAR2 ||				// 垂直スクロールバー2
					id == ID_VSCROLLBAR3) {				// 垂直スクロールバー3
					int all = opt.args[0];		// 全体数
					int shw = opt.args[1];		// 表示可能数

					bool bFirstTouch = checkFirstTouch(id, value);
					int[] pos = null;

					// 個数不足の場合にはタッチ無しにしておく
					if (all <= shw) {
						// When everything fits there is nothing to drag, so the bar is never shown
						// as grabbed.
						bFirstTouch = false;
					}

					// スクロール再タッチ時にマーカーを消化する
					if (bFirstTouch) {
						// Grabbing the bar again removes any list marker.
						clearMarker();
					}

					addScrollMargin_ = opt != null && ((opt.flag_ & TouchOption.FLAG_SCROLL_BAR_ADD_MARGIN) != 0);
					// Only bar types 1 and 2 are drawn here, in styles 0 and 1. For ID_VSCROLLBAR3
					// pos stays null, so its region is neither expanded nor shrunk to the thumb.
					if (id == ID_VSCROLLBAR || id == ID_VSCROLLBAR2) {
						pos = drawVerticalScroll(g,x,y,w,h,get(value),all-1,shw, 
						bFirstTouch, id == ID_VSCROLLBAR ? 0 : 1);
					}
					if (pos != null) {
						// While grabbed and scrollable, the option gets maximum priority and skips
						// screen clamping. The region becomes a tall strip (x-30, y -1000, 125
						// wide, 2000 tall) so a drag keeps tracking after the finger leaves the
						// bar.
						if (bFirstTouch && all - shw > 0) {
							opt.flag_ |= TouchOption.FLAG_MAX_PRIORITY | TouchOption.FLAG_CANCEL_SCREEN_LIMIT;	// 優先度アップ
							if (id == ID_VSCROLLBAR3) {
								int cx = x;
								int cy = y;
								int cw = w;
								int ch = h;
								int px = 0;
								int py = 0;
								if (g != null) {
									px = g.getOriginX();
									py = g.getOriginY();
									cx += px;
									cy += py;
								}

								// When g's scale differs from the surface's, offsets from the
								// origin are multiplied by g scale / surface scale; for example,
								// 150/100 gives 1.5. The render rect's offset, converted to game
								// units, is then added.
								if (g != null && g.getScale() != getScaleRatio()) {
									double bit = (double)g.getScale() / (double)getScaleRatio();	
									cx = px + (int)((cx - px) * bit);
									cy = py + (int)((cy - py) * bit);
									cw = (int)(cw * bit);
									ch = (int)(ch * bit);

									cx += g.getRenderRect()[0] * 100 / getScaleRatio();		// 右上の描画基準座標は左上
									cy += g.getRenderRect()[1] * 100 / getScaleRatio();		// 右上の描画基準座標は左上
								}
								// Drag area layout: {x, y, w, h, 0, total, current top index,
								// visible count}.
								opt.dragCell = new int[]{cx,cy,cw,ch, 0, all, get(value), shw};	// ドラッグ領域
							} else {
								int cx = x;
								int cy = y;
								if (g != null) {
									cx += g.getOriginX();
									cy += g.getOriginY();
								}
								// With one visible row the drag area is the bar itself. Otherwise
								// dragGridH is the number of units per scroll step, (h - thumb
								// height) / (all - shw), and never less than 1. For example, h
								// 200, thumb 50, all 13 and shw 3 give 15.
								if (shw == 1) {
									opt.dragCell = new int[]{cx,cy,w,h, 0, all};	// ドラッグ領域
								} else {
									opt.dragGridH = (h - pos[1]) / (all - shw);
									if (opt.dragGridH <= 0) {
										opt.dragGridH = 1;
									}
								}
							}
							x -= 30;
							y =  -1000;
							w = 125;
							h = 2000;
						} else {
							// When not grabbed, the region shrinks to the thumb: from its top, as
							// tall as the thumb, and 5 units wide.
							y = pos[0];
							w = 5;
							h = pos[1];
						}
					}
				}
			}
			// プッシュ前面のスタックが表示されている場合は、操作できない
			if (formMan_.getCurrentForm() != formMan_.getTopForm()) {
				// If another form is stacked over the current one, registration is refused. It is
				// allowed only when the top and current forms share an ID, both are FORMID_SUB,
				// and both report isMenu().
				bririlin.unity.form.FormBase frmWrap = formMan_.getTopForm();
				bririlin.unity.form.FormBase frm = formMan_.getCurrentForm();
				if ((frmWrap.getId() != frm.getId()) || 		// プッシュスタック
					(frmWrap.getId() != appli.resource.AppData.FORMID_SUB) || !((form.SubForm)frmWrap).isMenu() ||		// サブメニューでない
					(frm.getId() != appli.resource.AppData.FORMID_SUB) || !((form.SubForm)frm).isMenu()) {			// サブメニューでない
					return null;
				}
			}
			// 描画制限
			if (opt != null && (opt.flag_ & TouchOption.FLAG_CANCEL_COMPONENT) != 0) {
				// The widget may already be drawn above, but it gets no touch region.
				return null;
			}
			// 値チェック
			if (value < 0 && mySystem.common.Config.PRINT) {
				// A negative value is fatal only when Config.PRINT is set, which shows a warning
				// dialog and terminates the app; otherwise the negative value goes through.
				mySystem.util.Log.println("valueの値が不正です(value=" + value + ")");
				Dialog dlg = new Dialog(Dialog.DIALOG_WARNING, "GameTouch._addTouch");
				dlg.setText("valueの値が不正です(value=" + value + ")");
				dlg.show();

				app_.terminate();
				return null;
			}
			// The coordinates are made absolute and the origin zeroed while registering. The
			// finally block restores the origin on every return after this point.
			int originX = 0;
			int originY = 0;
			if (g != null) {
				originX = g.getOriginX();
				originY = g.getOriginY();

				x += originX;
				y += originY;

				g.setOrigin(0, 0);
			}
			// マーカー遅延処理
			int oldX = x;
			// oldX and oldY keep the position before margins and clamping, and become the
			// component's paint position.
			int oldY = y;
			try {
				if (g != null && opt != null) {
					if ((opt.flag_ & TouchOption.FLAG_MARKER) != 0 &&	// マーカーフラグ
						checkMarker(id, value) && !isTouch()) {			// マーカー
						// A marker is queued only for the marked component and only while nothing
						// is being touched, so it disappears during a touch.
						delayPaintBuffer_.Add(new int[]{0,
							x + g.getOriginX(),y + g.getOriginY(),w,h});	// ORIGIN補正した値を渡し、遅延描画する
					}
					// フォーカスフラグが立っている場合は外側をオレンジ表示する
					int c = g.getColor();
					int col = Graphics.getColorOfRGB(0xef,0x9a,0x16);
					// The pulse is drawn when the index stored for this value's type differs from
					// the component's own index. Opacity is 96 * sin((loopFrame_ % 45) * 4
					// degrees); for example, frame 22 gives 88 degrees, about 95.
					if ((opt.flag_ & TouchOption.FLAG_TOUCH_F_RECT) != 0 && get(value) != (value & 0xffff)) {
						g.setColor(col);
						int opacity = (int)(96 * System.Math.Sin((loopFrame_ % 45) * 4 * 3.1415926535897932384626433832795 / 180));
						g.setRenderMode(Graphics.OP_ADD, opacity, 255 - opacity);
						if (opt.args != null) {
							// When args are given they supply the rectangle, relative to the
							// caller's original origin, in place of the touch region.
							g.fillRect(opt.args[0] + originX, opt.args[1] + originY, opt.args[2], opt.args[3]);
						} else {
							g.fillRect(x, y, w, h);
						}
						g.setRenderMode();
					}
					if ((opt.flag_ & TouchOption.FLAG_TOUCH_RECT) != 0) {	// 選択領域RECT可視フラグ
						g.setColor(col);

						int TOUCH_RECT_SPEED = 12;
						// The outline shifts inward by one unit every 12 passes, so it flickers
						// between two sizes.
						int opacity = (loopFrame_ / TOUCH_RECT_SPEED) % 2;

						int dx = x + opacity;
						int dy = y + opacity;
						int dw = w - opacity * 2;
						int dh = h - opacity * 2;
						g.drawRect(dx, dy, dw, dh);
					}
						g.setColor(c);
				}
				// With registTouch false, drawing still happens above but no region is created.
				if (!registTouch) {
					return null;
				}

				// パラメータを取得する
			    int[] tp = TOUCHPARAMS[id];
				// opt.margin_ replaces only the margins; the collision and screen flags are still
				// read from TOUCHPARAMS[id].
				if (opt != null && opt.margin_ != null) {
					tp = opt.margin_;
				}

				// 領域調整
				int left = x - tp[TPARAM_LEFT];
				int right = x + w + tp[TPARAM_RIGHT];
				int top = y - tp[TPARAM_TOP];
				int bottom = y + h + tp[TPARAM_BOTTOM];
				appli.resource.AppData d = appli.resource.AppData.getInstance();
				switch(id) {
				case ID_MAINMENU:		// メインメニューキー
					// The right margin is dropped while another form is pushed or a sub menu is
					// open, so the main menu does not reach into it.
					if (formMan_.getCurrentForm() != formMan_.getTopForm() || d.subMenuIsOpen()) {
						right = x + w;
					}
					break;
				case ID_SUBMENU:		// サブメニュー
					// The left margin is dropped only if a main menu region was already registered
					// in this pass, so the result depends on registration order.
					if (getComponentId(ID_MAINMENU) != null) {
						left = x;
					}
					break;
				// Trims a scroll button so it does not cover dialog commands or choices. For the
				// up button (low value 0) the top moves below the overlapping item; for the down
				// button (1) the bottom moves above it.
				case ID_VSCROLLBTN:		// 垂直スクロールバーボタン
					int cnt = getComponentLength();
					for(int i=0;i<cnt;++i) {
						TouchComponent other = getComponent(i);
						if (other.id != ID_DLGCMD && other.id != ID_DLGSEL) continue;
						int value2 = value & 0xffff;
						if (value2 == 0 && checkHitRect(left,top,right-left,bottom-top, other.x,other.y,other.width,other.height)) {
							top = other.y + other.height; continue;
						} else if (value2 == 1 && checkHitRect(left,top,right-left,bottom-top, other.x,other.y,other.width,other.height)) {
							bottom = other.y; continue;
						}
					}
					break; 
				case ID_VSCROLLBAR:		// 垂直スクロールバー
				case ID_VSCROLLBAR2:	// 垂直スクロールバー2
				case ID_VSCROLLBAR3:	// 垂直スクロールバー3
					// 最初のタッチで最上位できるようにする
					if (checkFirstTouch(id, value)) {
						if (opt == null) {
							opt = new TouchOption();
						}
						opt.flag_ |= TouchOption.FLAG_TOP_PRIORITY;
					} else {			// 優先オーバーレイは同じところを塞いでしまうので邪魔
						top -= 20;
						bottom += 20;
					}
					break;
				case ID_TRACKBAR:		// トラックバー
					// 最初のタッチで最上位できるようにする
					if (checkFirstTouch(id, value)) {
						// On first touch the track bar covers the whole game area so the drag
						// continues anywhere; opt must be non-null.
						opt.flag_ |= TouchOption.FLAG_TOP_PRIORITY;
						left = 0;
						top = 0;
						right = getGameWidth();
						bottom = getGameHeight();
					}
					break;
				case ID_SLIST:			// スクロールリスト
					// Adds 120 units on the right when the last registered scroll bar asked for a
					// margin.
					if (addScrollMargin_) {
						right += 120;
					}
					break;
				}
				// スケール補正
				if (g != null) {
					// The render rect offset is converted to game units, then multiplied by
					// surface scale / g scale. For example, offset 40 at ratio 200 with g scale
					// 100 gives 40 * 100 / 200 * 2 = 40.
					int[] pt = g.getRenderRect();
					double rdc = (double)getScaleRatio() / (double)g.getScale();
					int opx = (int)(pt[0] * 100 / getScaleRatio() * rdc);
					int opy = (int)(pt[1] * 100 / getScaleRatio() * rdc);

					left += opx;
					right += opx;
					top += opy;
					bottom += opy;
				}

				// 全画面ありのときは画面内に収める
				if (TOUCHPARAMS[id][TPARAM_SCREEN] == 1) {
						// Clamps the region to the screen at g's scale, or at the surface's scale
						// when g is null, unless the option carries FLAG_CANCEL_SCREEN_LIMIT.
						bool bScreenLimit = opt == null || (opt.flag_ & TouchOption.FLAG_CANCEL_SCREEN_LIMIT) == 0;
						if (bScreenLimit) {
							int scaleRatio = g != null ? g.getScale() : getScaleRatio();
							int w2 = getWidth() * 100 / scaleRatio;
							int h2 = getHeight() * 100 / scaleRatio;
	
							if (left < 0) left = 0;
							if (top < 0) top = 0;
							if (right > w2) right = w2;
							if (bottom > h2) bottom = h2;
						}
				}

				// 再設定
				x = left; y = top;
				// Rebuilds x, y, w and h from the adjusted edges.
				w = right - left;
				h = bottom - top;

				// Rescales the final rectangle around the caller's original origin, in the same
				// way as the scroll bar drag area.
				if (g != null && g.getScale() != getScaleRatio()) {
					double bit = (double)g.getScale() / (double)getScaleRatio();	
					x = originX + (int)((x - originX) * bit);
					y = originY + (int)((y - originY) * bit);
					w = (int)(w * bit);
					h = (int)(h * bit);
				}

				// コンポーネント登録
				TouchComponent tc = addTouchComponent(id,x,y,w,h, value, opt);
				// Records where the widget was drawn, before margins were added.
				tc.setPaint(oldX, oldY);

				// 当り判定する
				int cBits = 0;
				// Each side's mask is the bit for its own ID when TOUCHPARAMS enables collision,
				// plus its option's collisionBits. A pair is split when either mask holds the
				// other's ID, the priorities are equal, and the rectangles touch.
				if (TOUCHPARAMS[id][TPARAM_COLLISION] == 1) {
					cBits |= 1<<(id & 0x1F);
				}
				if (opt != null) {
					cBits |= opt.collisionBits;
				}
				int ln = getComponentLength();
				for(int i=0;i<ln;++i) {
					TouchComponent c2 = getComponent(i);
					if (c2 == tc) continue;

					int cBits2 = 0;
					if (TOUCHPARAMS[c2.id][TPARAM_COLLISION] == 1) {
						cBits2 |= 1<<(c2.id & 0x1F);
					}
					if (c2.option != null) {
						cBits2 |= c2.option.collisionBits;
					}

					if (((cBits2 & (1<<tc.id)) != 0 || (cBits & (1<<c2.id)) != 0) &&
						tc.getPriority() == c2.getPriority() &&
						checkHitRect(tc.x,tc.y,tc.width,tc.height, c2.x,c2.y,c2.width,c2.height)) {
						// rw and rh are the overlap widths. For example, tc at x 0 and c2 at x 80,
						// both 100 wide, overlap by 20.
						int rw = tc.width - (c2.x - tc.x);
						if (c2.x < tc.x) {
							rw = c2.width - (tc.x - c2.x);
						}

						int rh = tc.height - (c2.y - tc.y);
						if (c2.y < tc.y) {
							rh = c2.height - (tc.y - c2.y);
						}

						// The overlap is split along the narrower axis. Rectangles in the same
						// column always split vertically, and rectangles in the same row always
						// split horizontally.
						bool bXy = rw < rh;			// true: X軸での判定, false: Y軸判定
						if (tc.x == c2.x && tc.width == c2.width) bXy = false;
						if (tc.y == c2.y && tc.height == c2.height) bXy = true;

						TouchComponent c = tc;
						TouchComponent c3 = c2;
						// The left or upper one loses half, rounded down, and the other starts
						// after the rest. For example, rw 21 cuts 10 from the left one and moves
						// the right one by 11.
						if (bXy) {			// X軸での判定
							if (c3.x < c.x) {
								c = c2;
								c3 = tc;
							}
							c.width -= rw / 2;
							rw -= rw / 2;
							c3.x += rw;
							c3.width -= rw;
						} else {			// Y軸
							if (c3.y < c.y) {
								c = c2;
								c3 = tc;
							}
							c.height -= rh / 2;
							rh -= rh / 2;
							c3.y += rh;
							c3.height -= rh;
						}
					}
				}
				// The returned component may still have its bounds trimmed when later regions are
				// registered.
				return tc;
			} finally {
				// GraphicsのOriginに戻す
				if (g != null) {
					g.setOrigin(originX, originY);
				}
			}
		}
		/// <summary>
		/// マーカーが付いているかどうか
		/// </summary>
		public static bool checkMarker(int id, int value) {
			// Returns false before getInstance has run.
			if (instance_ == null) {
				return false;
			}
			return instance_.markComponentKey_ == TouchComponent.getKey(id, value);
		}
		/// <summary>
		/// マーカーをクリアする
		/// </summary>
		public static void clearMarker() {
			if (instance_ == null) {
				return;
			}
			// Resets the blink phase as well, so the next marker starts at full opacity.
			instance_.markComponentKey_ = -1;
			instance_.markComponentFrame_ = 0;
		}

		/// <summary>
		/// キーダウンイベント
		/// </summary>
		public override void onKeyDown(int key) {
			// マーカーを消す
			clearMarker();
		}

		/// <summary>
		/// タッチ値更新
		/// </summary>
		protected void set(int value, TouchComponent c) {
			set(getTouchValueAccessor(), value & ~0xffff, BitUtil.split(value)[1], c);
		}
		/// <summary>
		/// Splits a combined value: the type is value &amp; ~0xffff and the index is
		/// BitUtil.split(value)[1].
		/// </summary>
		protected void set(TouchValueAccessor va, int value, TouchComponent c) {
			set(va, value & ~0xffff, BitUtil.split(value)[1], c);
		}
		/// <summary>
		/// Writes to the top form's accessor.
		/// </summary>
		protected void set(int type, int value, TouchComponent c) {
			set(getTouchValueAccessor(), type, value, c);
		}
		/// <summary>
		/// A type of 0 writes nothing, so a plain key value only triggers the extended values. Each
		/// extendValues_ entry is written after the main value and is itself split into type and
		/// index.
		/// </summary>
		protected void set(TouchValueAccessor va, int type, int value, TouchComponent c) {
			type &= ~0xffff;

			if (type != 0) {
				va.setTouchValue(type, value);
			}
			// 拡張指定
			if (c != null && c.option != null && c.option.extendValues_ != null) {
				int[] ex = c.option.extendValues_;
				for(int j=0;j<ex.Length;++j) {	// テーブル指定
					va.setTouchValue(ex[j] & ~0xffff, BitUtil.split(ex[j])[1]);
				}
			}
		}
		/// <summary>
		/// タッチ値取得
		/// </summary>
		protected int get(int type) {
			// Reads from the top form's accessor.
			return get(getTouchValueAccessor(), type);
		}
		/// <summary>
		/// Only the type part of the argument is used, and the default is 0.
		/// </summary>
		protected int get(TouchValueAccessor va, int type) {
			type &= ~0xffff;
			return va.getTouchValue(type, 0);
		}

		/// <summary>
		/// 矩方向の当り判定
		/// </summary>
		protected bool checkHitRect(int x1,int y1,int w1,int h1, int x2,int y2,int w2,int h2) {
			// Edges are inclusive, so rectangles that only touch count as hitting; for example, x
			// 0 with w 10 hits x 10.
			return 	(x1 <= x2 + w2 &&
					 y1 <= y2 + h2 &&
					 x1 + w1 >= x2 &&
					 y1 + h1 >= y2);
		}

		protected TouchValueAccessor getTouchValueAccessor() {
			// Touch values are read from and written to the topmost form.
			return formMan_.getTopForm();
		}

		/// <summary>
		/// 未加工のタッチイベント受信
		/// @param [in] イベント
		/// </summary>
		protected override void onTouchEvent(TouchEvent e) {
			// A top form that is a MyFormBase sees the event first and can stop dispatch by
			// returning false. IDs without a case here, such as ID_KEYUP, ID_NOTES and ID_BUTTON,
			// are ignored.
			TouchComponent tc = e.component;
			if (formMan_.getTopForm() is form.MyFormBase) {
				form.MyFormBase frm = (form.MyFormBase)formMan_.getTopForm();
				if (!frm.onTouchEvent(e)) {
					return;
				}
			}

			switch(tc.id) {
			case ID_TITLEMENU:			// タイトルメニュー
				onTouchTitleMenu(e.type, tc.value, e);
				break;
			case ID_DLGPAGE:			// ダイアログページ
			case ID_ARROW:				// 左右矢印
				onTouchDlgPage(e.type, tc.value, e);
				break;
			case ID_DLGCMD:				// ダイアログコマンド
				onTouchDlgCmd(e.type, tc.value, e);
				break;
			case ID_DLGSEL:				// ダイアログ選択肢
				onTouchDlgSel(e.type, tc.value, e);
				break;
			case ID_KEYCLICK:			// ソフトキー（クリック版）
				onTouchKeyClick(e.type, tc.value, e);
				break;
			case ID_KEYPRESS:			// ソフトキー（プレス版)
			case ID_ARROWPRESS:			// 左右矢印（プレス版）
				onTouchKeyPress(e.type, tc.value, e);
				break;
			case ID_KEYDOWN:			// ソフトキー（ダウン版）
				onTouchKeyDown(e.type, tc.value, e);
				break;
			case ID_MAINMENU:			// メインメニュー
				onTouchMainMenu(e.type, tc.value, e);
				break;
			case ID_SUBMENU:			// サブメニュー
				onTouchSubMenu(e.type, tc.value, e);
				break;
			case ID_LIST:				// リスト
				onTouchList(e.type, tc.value, e);
				break;
			case ID_SLIST:				// スクロールリスト
				onTouchScrollList(e.type, tc.value, e);
				break;
			case ID_VSCROLLBAR:			// 垂直スクロールバー
			case ID_VSCROLLBAR2:		// 垂直スクロールバー2
			case ID_VSCROLLBAR3:		// 垂直スクロールバー3
				onTouchVScrollBar(e.type, tc.value, e);
				break;
			case ID_VSCROLLBTN:			// 垂直スクロールバーボタン
				onTouchVScrollButton(e.type, tc.value, e);
				break;
			case ID_UNMARKER:			// アンマーカー
				onTouchUnMarker(e.type, tc.value, e);
				break;
			case ID_CAMERA:				// カメラ切替
				onTouchCamera(e.type, tc.value, e);
				break;
			case ID_TRACKBAR:			// トラックバー
				onTouchTrackBar(e.type, tc.value, e);
				break;
			case ID_PLUS:				// プラス
				onTouchKeyClick(e.type, tc.value, e);
				break;
			case ID_MINUS:				// マイナス
				onTouchKeyClick(e.type, tc.value, e);
				break;
			case ID_OVER:				// かぶせ
				onTouchOver(e.type, tc.value, e);
				break;
			case ID_ARROW_UD:			// 上下矢印
			case ID_ARROW_UD_PRESS:		// 上下矢印（プレス版）
				onTouchUpDownArrow(e.type, tc.value, e, tc.id == ID_ARROW_UD_PRESS);
				break;
			}
		}

		/// <summary>
		/// UP moves the title selection (VALUE_SELMENU plus index); CLICK emulates the select key.
		/// </summary>
		protected void onTouchTitleMenu(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_UP:
				set(VALUE_SELMENU, v, e.component);
				break;
			case TouchEvent.TYPE_CLICK:
				canvas_.keyClick(MyCanvas.KEY_SELECT);
				break;
			}
		}
		protected void onTouchDlgPage(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch(type) {
			case TouchEvent.TYPE_RELEASE:		// キーイベントの取得を終了する
				// v is a KEYID, so the key is clicked as its bit mask. The pressed arrow image is
				// then spawned as an effect moving 10 units, to the left for KEYID_LEFT.
				canvas_.keyClick(1 << v);

				TouchEffect ef = addEffect(TouchEffect.ID_BUTTON, c.paintX, c.paintY,
					c.paintFrame == 3 ? TEX_LEFT_ARW_L : TEX_RIGHT_ARW_L, c);
				ef.vx_ = 10;
				if (v == KEYID_LEFT) {
					ef.vx_ *= -1;
				}

				break;
			}
		}
		/// <summary>
		/// UP only moves the selection; CLICK also emulates select.
		/// </summary>
		protected void onTouchDlgCmd(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				// 値を更新
				set(v, e.component);
				if (type == TouchEvent.TYPE_CLICK) {
					// キーxをエミュレートする(本来、２つ以上は指定できない)
					canvas_.keyClick(MyCanvas.KEY_SELECT);
				}
				break;
			}
		}
		protected void onTouchDlgSel(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				// 値を更新
				set(v, e.component);
				if (type == TouchEvent.TYPE_CLICK) {
					// キーxをエミュレートする(本来、２つ以上は指定できない)
					canvas_.keyClick(MyCanvas.KEY_SELECT);
				}
				break;
			}
		}
		protected void onTouchKeyClick(int type, int v, TouchEvent e) {
			// A value whose BitUtil.split(v)[0] is zero is a key: KEYID_RIGHT (0x0e) clicks mask
			// 0x4000. Any other value is written with set instead.
			if (v == 0) v = KEYID_SELECT;
			bool bKey = BitUtil.split(v)[0] == 0;	// K_は上位ビットが立っている
			switch(type) {
			case TouchEvent.TYPE_RELEASE:			// クリックしたら1つのキーのみ押下可能
				if (bKey) {
					canvas_.keyClick(1 << v);
				} else {
					set(v, e.component);
				}
				break;
			}
		}
		/// <summary>
		/// The key goes down on DOWN and comes up only on CANCEL or HIDE; no other type releases
		/// it.
		/// </summary>
		protected void onTouchKeyPress(int type, int v, TouchEvent e) {
			if (v == 0) v = KEYID_SELECT;
			bool bKey = BitUtil.split(v)[0] == 0;	// K_は上位ビットが立っている
			switch(type) {
			case TouchEvent.TYPE_DOWN:
				if (bKey) {
					canvas_.keyDown(1 << v);
				} else {
					set(v, e.component);
				}
				break;
			case TouchEvent.TYPE_CANCEL:	// キャンセル
			case TouchEvent.TYPE_HIDE:		// 非表示
				if (bKey) {
					canvas_.keyUp(1 << v);
				}
				break;
			}
		}
		/// <summary>
		/// Only DOWN is handled, so the key is never released here.
		/// </summary>
		protected void onTouchKeyDown(int type, int v, TouchEvent e) {
			if (v == 0) v = KEYID_SELECT;
			bool bKey = BitUtil.split(v)[0] == 0;	// K_は上位ビットが立っている
			switch(type) {
			case TouchEvent.TYPE_DOWN:
				if (bKey) {
					canvas_.keyDown(1 << v);
				} else {
					set(v, e.component);
				}
				break;
			}
		}
		protected void onTouchMainMenu(int type, int v, TouchEvent e) {
			// With no sub menu registered this behaves like a normal menu. With one open, touching
			// a different item closes the sub menu and writes the value to the game form instead
			// of the top form, so the same item is not opened twice.
			bririlin.unity.form.FormBase game = appli.resource.AppData.getInstance().frmGame_;
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				if (getComponentId(ID_SUBMENU) == null) {	// サブメニューがないとき
					set(v, e.component);
					if (type == TouchEvent.TYPE_CLICK) {
						canvas_.keyClick(MyCanvas.KEY_SELECT);
					}
				} else if (get(game, v) != (v & 0xffff)) {// カーソル上のメニュに合わせて閉じる２度押下を防ぐ
					appli.resource.AppData.getInstance().closeSubMenu();
					set(game, v, e.component);
				}
				break;
			}
		}
		protected void onTouchSubMenu(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				set(v, e.component);
				if (type == TouchEvent.TYPE_CLICK) {
					canvas_.keyClick(MyCanvas.KEY_SELECT);
				}
				break;
			}
		}
		protected void onTouchList(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				set(v, e.component);
				if (type == TouchEvent.TYPE_CLICK) {		// クリックすれば決定
					// The first click on a marker-enabled row only places the marker; a click on
					// the row that already has it emulates select.
					if (c.check(TouchOption.FLAG_MARKER) && markComponentKey_ != c.getKey()) {	// マーカーがついている
						markComponentKey_ = e.component.getKey();
					} else {
						canvas_.keyClick(MyCanvas.KEY_SELECT);
					}
				}
				break;
			}
		}
		protected void onTouchScrollList(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch(type) {
			case TouchEvent.TYPE_UP:
			case TouchEvent.TYPE_CLICK:
				set(v, e.component);
				if (type == TouchEvent.TYPE_CLICK) {		// クリックすれば決定
					if (c.check(TouchOption.FLAG_MARKER) && markComponentKey_ != c.getKey()) {	// マーカーがついている
						markComponentKey_ = e.component.getKey();
					} else {
						canvas_.keyClick(MyCanvas.KEY_SELECT);
					}
				}
				break;
			}
		}
		protected void onTouchVScrollBar(int type, int v, TouchEvent e) {
			TouchComponent tc = e.component;
			// DRAG_UP adds e.dy to the current top, DRAG_DOWN takes e.dy as the new top, and the
			// 0x7fffffff sentinel makes every other event return. The result is clamped to [0,
			// all-shw]; for example, all 10, shw 4 and a drag to 8 give 6.
			int[] opt = e.component.option.args;
			int all = opt[0];		// 全体数
			int shw = opt[1];		// 表示可能数
			int vs = 2 < opt.Length ? opt[2] : -1; 		// 連動フォーカス先
			int value = 0x7fffffff;
			switch(type) {
			case TouchEvent.TYPE_DRAG_UP:
				value = get(v) + e.dy;
				break;
			case TouchEvent.TYPE_DRAG_DOWN:
				value = e.dy;
				break;
			}
			if (value == 0x7fffffff) return;

			if (value > all - shw) value = all - shw;
			if (value < 0) value = 0;
			if (get(v) != value) {
				int diff = value - get(v);
				set(v, value, e.component);

				// The linked index moves by the same difference, doubled for ID_VSCROLLBAR2, which
				// is only clamped at 0. Other bars keep it within [0, all-1].
				if (vs != -1) {
					int value2 = get(vs);
					if (tc.id == ID_VSCROLLBAR2) {
						value2 += diff * 2;
						if (value2 < 0) {
							value2 = 0;
						}
					} else {
						value2 += diff;
						if (value2 < 0) {
							value2 = 0;
						}
						if (value2 >= all) {
							value2 = all - 1;
						}
					}

					set(vs, value2, e.component);
				}
			}
		}
		/// <summary>
		/// Each TOUCH_MOVE_E moves the linked index one step, then moves the top so the index stays
		/// visible. For example, all 10, shw 4, top 3 and index 6 moved down give index 7 and top
		/// 4.
		/// </summary>
		protected void onTouchVScrollButton(int type, int v, TouchEvent e) {
			TouchOption opt = e.component.option;
			int all = opt.args[0];			// 全体数
			int shw = opt.args[1];			// 表示可能数
			int vs = 2 < opt.args.Length ? opt.args[2] : -1; 		// 連動対象
			if (vs == -1) return;

			int id = v & 0xffff;
			switch(type) {
			case TouchEvent.TOUCH_MOVE_E:
				// 上下１つずつ動かす
				if (id == 0 && get(vs) > 0) {
					set(vs, get(vs) - 1, e.component);
				}
				if (id == 1 && get(vs) < all-1) {
					set(vs, get(vs) + 1, e.component);
				}
				if (get(vs) >= get(v) + shw) {	// 下回りが表示から外れる
					set(v, get(vs) - (shw - 1), e.component);
				}
				if (get(vs) < get(v)) {			// 上回りが表示から外れる
					set(v, get(vs), e.component);
				}
				// Pulls the top back so the window never passes the end of the list.
				while (get(v) > 0 && all < get(v) + shw) {
					set(v, get(v) - 1, e.component);
				}
				break;
			}
		}
		/// <summary>
		/// DOWN resets the blink and keeps the marker if a scroll bar or the marked component got
		/// the same DOWN; otherwise it clears the marker. OUT and CLICK clear it unless the marked
		/// component (or, for CLICK, a scroll bar) got the same event.
		/// </summary>
		protected void onTouchUnMarker(int type, int v, TouchEvent e) {
			TouchEvent p = null;

			switch(type) {
			case TouchEvent.TYPE_DOWN:		// マーカー消去
				markComponentFrame_ = 0;

				p = getTouchEventId(ID_VSCROLLBAR, TouchEvent.TYPE_DOWN);	// 垂直スクロールバー

				if (p != null) break;
				p = getTouchEventId(ID_VSCROLLBAR2, TouchEvent.TYPE_DOWN);
				// 関連するとき
				if (p != null) break;
				p = getTouchEventId(ID_VSCROLLBAR3, TouchEvent.TYPE_DOWN);	// 垂直スクロールバー3

				if (p != null) break;

				if (markComponentKey_ != -1) {
					p = getTouchEventKey(markComponentKey_, TouchEvent.TYPE_DOWN);
					// タッチしているとき
					if (p != null) break;
				}
				clearMarker();
				break;
			case TouchEvent.TYPE_OUT:
				if (markComponentKey_ == -1) break;
				p = getTouchEventKey(markComponentKey_, TouchEvent.TYPE_OUT);
				if (p == null) {
					clearMarker();
				}
				break;
			case TouchEvent.TYPE_CLICK:		// マーカー消去
				if (markComponentKey_ == -1) break;
				// タッチしているとき以外
				p = getTouchEventId(ID_VSCROLLBAR, TouchEvent.TYPE_CLICK);	// 垂直スクロールバー
				// 関連があるとき
				if (p != null) break;
				p = getTouchEventId(ID_VSCROLLBAR2, TouchEvent.TYPE_CLICK);
				// 関連があるとき
				if (p != null) break;
				p = getTouchEventId(ID_VSCROLLBAR3, TouchEvent.TYPE_CLICK);	// 垂直スクロールバー3
				// 関連があるとき
				if (p != null) break;
				p = getTouchEventKey(markComponentKey_, TouchEvent.TYPE_CLICK);
				// タッチしているとき
				if (p != null) break;
				clearMarker();
				break;
			}
		}
		protected void onTouchCamera(int type, int v, TouchEvent e) {
		}
		/// <summary>
		/// Dragging writes e.dx as the new index; DOWN does nothing.
		/// </summary>
		protected void onTouchTrackBar(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TYPE_DOWN:		// トラックバー
				break;
			case TouchEvent.TYPE_DRAG_DOWN:
				set(v, e.dx, e.component);
				break;
			}
		}
		/// <summary>
		/// Writes the value each time a touch moves onto the region.
		/// </summary>
		protected void onTouchOver(int type, int v, TouchEvent e) {
			switch(type) {
			case TouchEvent.TOUCH_MOVE_E:
				set(v, e.component);
				break;
			}
		}
		/// <summary>
		/// The press form acts like a pressed soft key and adds a pressed arrow effect moving 10
		/// units vertically, upward for KEYID_UP. The click form clicks 1 &lt;&lt; v on RELEASE
		/// without mapping 0 to select.
		/// </summary>
		protected void onTouchUpDownArrow(int type, int v, TouchEvent e, bool press) {
			TouchComponent c = e.component;
			if (press) {
				if (v == 0) v = KEYID_SELECT;
				bool bKey = BitUtil.split(v)[0] == 0;	// K_は上位ビットが立っている
				switch(type) {
				case TouchEvent.TYPE_DOWN:
					if (bKey) {
						canvas_.keyDown(1 << v);
					} else {
						set(v, e.component);
					}
					break;
				case TouchEvent.TYPE_CANCEL:	// キャンセル
				case TouchEvent.TYPE_HIDE:		// 非表示
					if (bKey) {
						canvas_.keyUp(1 << v);
					}
					TouchEffect ef = addEffect(TouchEffect.ID_BUTTON, c.paintX, c.paintY,
						c.paintFrame == 2 ? TEX_UP_ARW_L : TEX_DOWN_ARW_L, c);
					ef.vy_ = 10;
					if (v == KEYID_UP) {
						ef.vy_ *= -1;
					}

					break;
				}
			} else {
				switch(type) {
				case TouchEvent.TYPE_RELEASE:				// クリックしたら1つのキーのみ押下可能
					canvas_.keyClick(1 << v);
					TouchEffect ef = addEffect(TouchEffect.ID_BUTTON, c.paintX, c.paintY,
						c.paintFrame == 2 ? TEX_UP_ARW_L : TEX_DOWN_ARW_L, c);
					ef.vy_ = 10;
					if (v == KEYID_UP) {
						ef.vy_ *= -1;
					}
					break;
				}
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public override void draw(Graphics g) {
			// canvas_.beginPaint may return a different Graphics, which is kept in g_. The form
			// manager draws through it, and that drawing is where the addTouch calls are made.
			g_ = g;
			g_ = canvas_.beginPaint(g_);
			g_.setFont(font_);

			formMan_.draw(g_);
			canvas_.endPaint(g_);
		}

		/// <summary>
		/// 画像描画
		/// </summary>
		private void drawImage(Graphics g, float x, float y, int imgId) {
			// Draws at 75 percent of the texture's listed size.
			int[] tex = TEXTURES[imgId];
			float per = 0.75f;

			drawScaledImage(g, x, y, tex[T_W] * per, tex[T_H] * per, imgId);
		}
		private void drawScaledImage(Graphics g, float x, float y, float w, float h, int imgId) {
			int[] tex = TEXTURES[imgId];
			Image img = images_[tex[T_IMG]];
			// per converts the reference UVs to real image pixels, rounding to nearest; the draw
			// offsets are scaled by 0.75.
			float per = (float)img.getWidth() / (float)IMAGE_WIDTH[tex[T_IMG]];
			float per2 = 0.75f;

			g.drawScaledImage(img, x + tex[T_X] * per2, y + tex[T_Y] * per2, w, h,
				(int)(tex[T_U] * per + 0.5f), (int)(tex[T_V] * per + 0.5f),
				(int)(tex[T_W] * per + 0.5f), (int)(tex[T_H] * per + 0.5f));
		}
		/// <summary>
		/// Returned by every call, so a caller must read it before the next call overwrites it.
		/// </summary>
		private int[] drawVerticalScroll_tmp = new int[2];
		/// <summary>
		/// maximum is the last index (callers pass all-1), and the result is [thumb top, thumb
		/// height] or null. For example, with type 1, y 0, h 100, value 2, maximum 9 and
		/// largeChange 4, the thumb is at 20 and 40 tall.
		/// </summary>
		public int[] drawVerticalScroll(Graphics g, int x,int y,int w,int h, int value, int maximum, int largeChange, bool touch, int type) {
			// Keeps at least one page of range, so the thumb never grows taller than the track.
			if(maximum < largeChange - 1) {
				maximum = largeChange - 1;
			}

			// Type 0 is inset by one unit on the left and shrinks by two in height before anything
			// is drawn.
			if (type == 0) {
				x++;
				h -= 2;
			}

			if (type == 0) {
				g.setColor(Graphics.getColorOfRGB(230, 235, 158));
				g.drawRect2(x,y,w,h);
				g.setColor(Graphics.getColorOfRGB(79, 67, 13));
				g.fillRect(x+1,y+1,w-2,h-2);
			} else {
				g.setColor(Graphics.getColorOfRGB(168, 95, 80));
				g.fillRect(x,y-1,w+2,h+2);
				g.setColor(Graphics.getColorOfRGB(202, 150, 66));
				g.fillRect(x + w/2, y, 1, h - 2);
				g.setColor(Graphics.getColorOfRGB(202, 150, 66));
				g.fillRect(x, y, w, 1);
				g.setColor(Graphics.getColorOfRGB(202, 150, 66));
				g.fillRect(x, y-1 + h - 2, w, 1);
			}

			if (maximum < 0) {
				maximum = 0;
			}

			int barX = y + value * h / (maximum + 1);
			int barHeight = largeChange * h / (maximum + 1);

			// Clips the thumb to the track's last unit so it never draws past the end.
			if(barX + barHeight > y + h) barHeight = y + h - barX;

			// はみ出した分を補正
			int plus = barX + barHeight - (y + h - 1);
			if (plus > 0) {
				barHeight -= plus;
			}

			// Returns null when no thumb fits, and _addTouch then leaves the bar's region
			// unchanged.
			if (barHeight <= 0) {
				return null;
			}

			int c1 = 0;
			int c2 = 0;
			if (type == 0) {
				int clr = touch 
					? Graphics.getColorOfRGB(175, 255, 61)
					: Graphics.getColorOfRGB(255, 178, 16);

				c2 = clr;
				c1 = clr;
			} else if (type == 1) {
				if (touch) {
					c1 = Graphics.getColorOfRGB(175, 255, 61);
					c2 = Graphics.getColorOfRGB(175, 255, 61);
				} else {
					c1 = Graphics.getColorOfRGB(255, 178, 16);
					c2 = Graphics.getColorOfRGB(255, 178, 16);
				}
			}
			g.setColor(c1);
			g.fillRect(x+1,barX+1,w-2,barHeight-1);
			drawVerticalScroll_tmp[0] = barX;
			drawVerticalScroll_tmp[1] = barHeight;
			return drawVerticalScroll_tmp;
		}

		/// <summary>
		/// エフェクトをタッチ領域から生成
		/// </summary>
		public TouchEffect addEffect(int id, int x, int y, int imgId, TouchComponent c) {
			// imgId -1 spawns an effect without an image. Otherwise info is {image, [display w, h,
			// source u, v, source w, h]}, and the position is offset by the texture's X and Y at
			// 0.75 scale.
			if (imgId == -1) {
				return effMan_.addEffect(this, id, x, y, c, null);
			}

			int[] tex = TEXTURES[imgId];
			Image img = images_[tex[T_IMG]];
			float per = (float)img.getWidth() / (float)IMAGE_WIDTH[tex[T_IMG]];
			float per2_3 = 0.75f;

			object[] info = {images_[tex[T_IMG]],
				new float[]{ tex[T_W] * per2_3,tex[T_H] * per2_3,		// 表示
				             tex[T_U] * per,tex[T_V] * per,			// 基本座標
				             tex[T_W] * per,tex[T_H] * per }
				};

			return effMan_.addEffect(this, id, x + tex[T_X] * per2_3, y + tex[T_Y] * per2_3, c, info);
		}
	}
}
