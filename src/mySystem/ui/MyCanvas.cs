/*
 * Serves as the game's canvas and shared helper hub: Awake stores the first instance in gc_, and
 * Start runs _init, which builds the key bit masks and the three scene forms. After that, Update
 * drives every frame. It stops the app when no forms are left, runs the form manager and
 * vibration, restores music after a jingle, and turns any exception into an error dialog plus a
 * trimmed stack trace kept in the system save. Input flows from getKeypadState and the virtual
 * keyDown/keyUp/keyClick bits into UpdataKey, which derives held, pressed-this-frame and
 * released-this-frame flags per key index for the getKey* queries. Drawing wrappers add the static
 * drawOffsetPos_x/y to every coordinate, and useCamera sets that offset from the camera position,
 * which centerCamera or frameMoveCamera move in 4096-scaled units within optional min/max bounds.
 * The rest are static utilities: a table-based integer sine, integer square root, string
 * splitting, wrapping and replacing, a row quick sort, and random helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;

using java.lang;

using bririlin.unity.ui;
using appli.resource;
using appli.surface;


using System.Xml.Linq;



using System.Linq;

using form;
using mySystem.common;
using mySystem.lib.geom;
using mySystem.lib.graphics;
using mySystem.resource;
using mySystem.util;

namespace mySystem.ui {
/**
 * キャンバスクラス
 */
public class MyCanvas : Canvas_
{
    /// <summary>
    /// Shared by all getRand variants and by getRangeRandArray through getRand(int, int).
    /// </summary>
    System.Random m_Rand=new System.Random();

    /// <summary>
    /// Filled lazily by beginPaint from getGraphics and reused on later calls.
    /// </summary>
    protected    Graphics      graphics_;
    /// <summary>
    /// When set, it is told about key presses from UpdataKey, keyDown and keyClick and about
    /// releases from keyUp; null means no notifications.
    /// </summary>
    private mySystem.surface.SurfaceManagerBase surfaceManager_;
    private string platform_;
    /// <summary>
    /// Static, so a font chosen through setFontSize or setDefFont on any instance is the one every
    /// drawString and width measurement uses afterwards.
    /// </summary>
    private static Font  font_;

    //-------------------------------------------------
    // 振動
    ////-------------------------------------------------
    int VibWait_;
    /// <summary>
    /// Number of UpdataVibration calls the vibrator stays on, compared against the VibWait_
    /// counter.
    /// </summary>
    int VibTime_;
    /// <summary>
    /// When false, UpdataVibration sends the off attribute every call but leaves VibSwitch_
    /// untouched, so a requested run starts once vibration is enabled again.
    /// </summary>
    bool UseVib_ = true;
    /// <summary>
    /// Set by VibStart and cleared by UpdataVibration once VibWait_ reaches VibTime_.
    /// </summary>
    bool VibSwitch_;


    //========================================
    // フレームワークのimpl
    //========================================

    private string label_1;
    /// <summary>
    /// Last soft-key labels sent to the base class; setSoftLabel compares against them so an
    /// unchanged label is not sent again.
    /// </summary>
    private string label_2;

    /// <summary>
    /// Indexed by the SCENE_* constants; _init fills the three slots.
    /// </summary>
    public MyFormBase[] forms_;
    /// <summary>
    /// Index into forms_ returned by getMyProcess.
    /// </summary>
    private int ExeSceneNum = AppData.FORMID_BOOT;
    public string[] SceneName = { "BOOT", "TITLE", "GAME" };


    private long     nextTime_ = java.lang.System.currentTimeMillis()+1000L; // fpsカウント初期値
    private int FrameCount;
    private int    fpsCountstart_;		// fps start
    private int    fpsCountold_;		// fps end
    private bool     fpsChange_ = true; // fps on
    private bool debugFps_ = false;    // debugFps on

    private long aveUseViewMemory_ = 0; // 平均使用メモリ量

    //描画ズレオフセット
    public static int   drawOffsetPos_x=0; //描画X位置ズレ
    public static int   drawOffsetPos_y=0; //描画Y位置ズレ

    /// <summary>
    /// Checked at the start of each Update; once true, the app is terminated on that frame.
    /// </summary>
    private bool AppliTerminateFlag_;

    private static long oldTime_ = 0;   // FPS計測用
    private long     sleepTime;		// ゲームループ内でスリープした時間
    public  bool     debugUseCameraFlag;	// (デバッグ用) MyCanvasを利用したカメラ操作

    private long     oldUseMemory_;	// 1フレーム前の使用メモリ量
    private long     aveUseMemory_ = 0; // 平均使用メモリ量

    /// <summary>
    /// Update only starts counting down jingleWait_ after this presenter reports AUDIO_PAUSED, then
    /// calls setJingle(null) to bring back the BGM volume.
    /// </summary>
    public static SoundManager.AudioPresenter jingle_; // ジングル中のサンプル再生を表すクラス
    public static int      jingleWait_;  // ジングル再生のウェイト

    //エラー表示用ダイアログ
    private Dialog errorDialog_;

    /// <summary>
    /// When true, the eight-argument drawImage skips images that lie wholly outside drawAreaRect;
    /// when false it always draws.
    /// </summary>
    public  bool drawJudge_;// 描画範囲内判定フラグ

    //==========================================
    //●キー処理  //●key angle 「 key assignment」
    //==========================================
    private int[] usekey=new int[ALL_KEY_NUM];
    /// <summary>
    /// For each key index (0 to 20): usekey holds the hardware bit mask, result the held state,
    /// result_one true only on the update the key became held, releasedKeyFlag true only on the
    /// update it stopped being held, and keyWaitBuff_ a hold counter advanced by the
    /// getKeyA/getKeyDtoA calls.
    /// </summary>
    private bool[] result=new bool[ALL_KEY_NUM]; // key input in made
    private bool[] result_one=new bool[ALL_KEY_NUM]; // key input in made
    private bool[] releasedKeyFlag=new bool[ALL_KEY_NUM];
    private int[] keyWaitBuff_=new int[ALL_KEY_NUM];
    /// <summary>
    /// Bits added by keyDown and keyClick; UpdataKey clears them at the end of every update, so a
    /// keyClick is seen by exactly one update.
    /// </summary>
    private int keyStateWork_;	// 入力キーのワーク
    /// <summary>
    /// Bits set by keyDown and cleared only by keyUp, so a virtual key stays held across updates
    /// until released.
    /// </summary>
    private int keyEventState_;	// バーチャルキーによるキー操作制御

    /// <summary>
    /// When false, UpdataKey clears all key state instead of reading input; toggled by
    /// stopUpDataKey and reStartUpDataKey.
    /// </summary>
    private bool updataKeyFlag_ = true;

    private bool imeOpen_ = false;// IME入力欄表示中
    private string imeText_ = null; // IMEで入力されたテキスト

    /// <summary>
    /// Set by the first Awake; static helpers such as useCamera and several drawing wrappers call
    /// through it, so they need an instance to have woken first.
    /// </summary>
    protected static MyCanvas gc_=null;    //このクラスのインスタンス
    private static AppData ap_ = null; //!< アプリデータのインスタンス
    //-------------------------------------------
    //キーパッドの値
    //----------------------------------------------
    private static readonly int KEYID_0				= 0;
    /// <summary>
    /// Together with KEYID_0 above, these indices 0 through 20 address the per-key arrays and are
    /// the bit positions of the public KEY_* masks.
    /// </summary>
    private static readonly int KEYID_1				= 1;
    private static readonly int KEYID_2				= 2;
    private static readonly int KEYID_3				= 3;
    private static readonly int KEYID_4				= 4;
    private static readonly int KEYID_5				= 5;
    private static readonly int KEYID_6				= 6;
    private static readonly int KEYID_7				= 7;
    private static readonly int KEYID_8				= 8;
    private static readonly int KEYID_9				= 9;
    private static readonly int KEYID_ASTERISK		= 10;
    private static readonly int KEYID_POUND			= 11;
    private static readonly int KEYID_LEFT			= 12;
    private static readonly int KEYID_UP			= 13;
    private static readonly int KEYID_RIGHT			= 14;
    private static readonly int KEYID_DOWN			= 15;
    private static readonly int KEYID_SELECT		= 16;
    private static readonly int KEYID_SOFT1			= 17;
    private static readonly int KEYID_SOFT2			= 18;
    private static readonly int KEYID_BACK			= 19;
    private static readonly int KEYID_MENU			= 20;

    //--------------------------------------------------------
    //●キー入力定数  //●key input constant 「  int 」
    //----------------------

    public static readonly  int KEY_0		 		= 1 << KEYID_0;
    /// <summary>
    /// Each KEY_* (starting with KEY_0 above) has a single bit at its KEYID position; the getKey*
    /// queries turn it back into the array index with _key, e.g. KEY_UP = 1 &lt;&lt; 13 maps to
    /// index 13.
    /// </summary>
    public static readonly  int KEY_1		 		= 1 << KEYID_1;
    public static readonly  int KEY_2		 		= 1 << KEYID_2;
    public static readonly  int KEY_3		 		= 1 << KEYID_3;
    public static readonly  int KEY_4		 		= 1 << KEYID_4;
    public static readonly  int KEY_5		 		= 1 << KEYID_5;
    public static readonly  int KEY_6				= 1 << KEYID_6;
    public static readonly  int KEY_7				= 1 << KEYID_7;
    public static readonly  int KEY_8				= 1 << KEYID_8;
    public static readonly  int KEY_9				= 1 << KEYID_9;
    public static readonly  int KEY_AST				= 1 << KEYID_ASTERISK;
    public static readonly  int KEY_SHA				= 1 << KEYID_POUND;
    public static readonly  int KEY_LEFT			= 1 << KEYID_LEFT;
    public static readonly  int KEY_UP				= 1 << KEYID_UP;
    public static readonly  int KEY_RIGHT			= 1 << KEYID_RIGHT;
    public static readonly  int KEY_DOWN			= 1 << KEYID_DOWN;
    public static readonly  int KEY_SELECT			= 1 << KEYID_SELECT;
    public static readonly  int KEY_SOFT_1			= 1 << KEYID_SOFT1;
    public static readonly  int KEY_SOFT_2			= 1 << KEYID_SOFT2;
    public static readonly  int KEY_BACK			= 1 << KEYID_BACK;
    public static readonly  int KEY_MENU			= 1 << KEYID_MENU;
    /// <summary>
    /// Length of every per-key array; it must match the number of KEYID indices 0 through 20.
    /// </summary>
    public static readonly  int ALL_KEY_NUM			= 21;

    /// <summary>
    /// Hold-counter threshold used by getKeyDtoA(int) before auto-repeat begins.
    /// </summary>
    private static readonly int KEY_DEF_WAIT 		= 10;


    //フォントサイズ逆補正・フォントは全機種共通とする。

    private static int  fontOffset_=0;

    //┌────────┐
    //│ Scene番号 │
    //├────┬───┤
    //│定数名      │値  │
    //├────┼───┤
    //│SCENE_BOOT│ 0 │
    //│SCENE_TITLE│ 1 │
    //│SCENE_GAME│ 2 │
    //│SCENE_ALL_NUM│ 3 │
    //└────┴───┘

    public static readonly  int SCENE_BOOT		 = 0;
    /// <summary>
    /// Slot indices for forms_; SCENE_ALL_NUM sizes that array.
    /// </summary>
    public static readonly  int SCENE_TITLE		 = 1;
    public static readonly  int SCENE_GAME		 = 2;
    public static readonly  int SCENE_ALL_NUM	 = 3;

    /// <summary>
    /// Bit flags meant to be OR-ed together and read by getAnchorPos; the WIDTH_CENTER and
    /// HEIGHT_CENTER bits center only one axis.
    /// </summary>
    public static readonly  int ANCHOR_LEFT			= 1 << 0;
    public static readonly  int ANCHOR_TOP			= 1 << 1;
    public static readonly  int ANCHOR_RIGHT		= 1 << 2;
    public static readonly  int ANCHOR_BOTTOM		= 1 << 3;
    public static readonly  int ANCHOR_CENTER		= 1 << 4;
    public static readonly  int ANCHOR_WIDTH_CENTER	= 1 << 8;
    public static readonly  int ANCHOR_HEIGHT_CENTER	= 1 << 9;


    //--------------------------------------------------------
    //●表示関係共通  //●display relations common 「 display constant 」
    //--------------------------------------------
    public static readonly int DISPLAY_AREA_WIDTH = 240;	// 表示全体領域の幅
    /// <summary>
    /// Unlike the width it is not readonly; fillPolygon uses it as its vertical bound and it sizes
    /// the initial drawAreaRect.
    /// </summary>
    public static       int DISPLAY_AREA_HEIGHT = 240;	// 表示全体領域の高さ
    public static readonly      int DEFAULT_COLOR_BLACK = Graphics.getColorOfRGB( 30, 30,  30);	// 専用色・黒
    public static readonly      int DEFAULT_COLOR_RED = Graphics.getColorOfRGB(255,  0,   0);	// 専用色・赤
    public static readonly      int DEFAULT_COLOR_BLUE = Graphics.getColorOfRGB( 60, 100, 200);	// 専用色・青
    public static readonly      int DEFAULT_COLOR_GRAY = Graphics.getColorOfRGB(179, 179, 179);	// 専用色・灰色
    public static readonly      int DEFAULT_CURSOR_COLOR = Graphics.getColorOfRGB(255, 184, 97);	// 専用色・カーソル

    /// <summary>
    /// Computed by initSystemGraphics so that the 240-wide display area is centered on the actual
    /// screen.
    /// </summary>
    public static          int drawOriginPos_x=0; // 表示起点位置Ｘ
    public static          int drawOriginPos_y=0; // 表示起点位置Ｙ

    /// <summary>
    /// Culling rectangle for the eight-argument drawImage (when drawJudge_ is set) and the colored
    /// fillRect; the setDrawArea and setDefDrawArea methods change it without clipping the
    /// Graphics.
    /// </summary>
    public static         Rect drawAreaRect=new Rect(0,0,DISPLAY_AREA_WIDTH,DISPLAY_AREA_HEIGHT);//描画範囲


    //カメラ用関係

    private static Vector2D cameraPos_=new Vector2D();
    /// <summary>
    /// Camera bounds in 4096-scaled units as stored by setCameraMinMaxArea; null disables the
    /// matching clamp in centerCamera and frameMoveCamera.
    /// </summary>
    private static Vector2D minCameraArea_=null;
    private static Vector2D maxCameraArea_=null;

    /// <summary>
    /// Rewritten by every frameMoveCamera call with the follow frame divided by 4096.
    /// </summary>
    public static         Rect cameraFrameRect=new Rect();//カメラ移動判定枠

    /**
     * 演算子
     */
    public static readonly  int OP_REPL			= 0;
    /// <summary>
    /// Operator codes passed through setRenderMode and setRenderMode2 unchanged.
    /// </summary>
    public static readonly  int OP_ADD			= 1;
    public static readonly  int OP_SUB			= 2;

    /**
     * フォントサイズ
     */
    public static readonly  int FONT_SIZE_S		= 0;		//!< 小フォント
    /// <summary>
    /// Selectors for setFontSize; any other value keeps the current font.
    /// </summary>
    public static readonly  int FONT_SIZE_M		= 1;		//!< 中フォント
    public static readonly  int FONT_SIZE_L		= 2;		//!< 大フォント
    public static readonly  int FONT_SIZE_T		= 3;		//!< TM用フォント

    /**
     * 三角関数データ. y=10000*sin(x)
     * [0]:0 - [90]:1
     */
    private static readonly  int[/*91*/] sin_angle={
            0	,	175	,	349	,	523	,	698	,	872	,	1045,
            1219,	1392,	1564,	1736,	1908,	2079,	2250,	2419,
            2588,	2756,	2924,	3090,	3256,	3420,	3584,	3746,
            3907,	4067,	4226,	4384,	4540,	4695,	4848,	5000,
            5150,	5299,	5446,	5592,	5736,	5878,	6018,	6157,
            6293,	6428,	6561,	6691,	6820,	6947,	7071,	7193,
            7314,	7431,	7547,	7660,	7771,	7880,	7986,	8090,
            8192,	8290,	8387,	8480,	8572,	8660,	8746,	8829,
            8910,	8988,	9063,	9135,	9205,	9272,	9336,	9397,
            9455,	9511,	9563,	9613,	9659,	9703,	9744,	9781,
            9816,	9848,	9877,	9903,	9925,	9945,	9962,	9976,
            9986,	9994,	9998,	10000
    };//get_sin

    // Use this for initialization
    void Awake(){
        // Only the first instance to wake is kept, so later MyCanvas objects never replace gc_.
        if (gc_ == null)
        {
            gc_ = this;
        }
        
    }

    /// <summary>
    /// The base Start has to run before _init sets up fonts, keys and forms.
    /// </summary>
    protected override void Start(){
        base.Start();
        _init();
    }

    public static MyCanvas getInstance(){
        return gc_;
    }


    // 初期化処理
    private void _init() {
        // Any exception here is swallowed and printed only when AppData.DEBUG_PRINT is set, so
        // setup may end half done, for example with forms_ only partly filled.
        try {
            font_ = Font.getDefaultFont();
            // The default-font lookup is overwritten at once by the tiny system font, which is
            // what the rest of the class starts with.
            font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_TINY);

            // キーの登録
            usekey[KEYID_0]			= 1 << Display.KEY_0;
            // usekey stores a mask with a bit at each Display key code, starting with KEYID_0
            // above, so UpdataKey can test the raw getKeypadState value against it per index.
            usekey[KEYID_1]			= 1 << Display.KEY_1;
            usekey[KEYID_2]			= 1 << Display.KEY_2;
            usekey[KEYID_3]			= 1 << Display.KEY_3;
            usekey[KEYID_4]			= 1 << Display.KEY_4;
            usekey[KEYID_5]			= 1 << Display.KEY_5;
            usekey[KEYID_6]			= 1 << Display.KEY_6;
            usekey[KEYID_7]			= 1 << Display.KEY_7;
            usekey[KEYID_8]			= 1 << Display.KEY_8;
            usekey[KEYID_9]			= 1 << Display.KEY_9;
            usekey[KEYID_ASTERISK]	= 1 << Display.KEY_ASTERISK;
            usekey[KEYID_POUND]		= 1 << Display.KEY_POUND;
            usekey[KEYID_LEFT]		= 1 << Display.KEY_LEFT;
            usekey[KEYID_UP]		= 1 << Display.KEY_UP;
            usekey[KEYID_RIGHT]		= 1 << Display.KEY_RIGHT;
            usekey[KEYID_DOWN]		= 1 << Display.KEY_DOWN;
            usekey[KEYID_SELECT]	= 1 << Display.KEY_SELECT;
            usekey[KEYID_SOFT1]		= 1 << Display.KEY_SOFT1;
            usekey[KEYID_SOFT2]		= 1 << Display.KEY_SOFT2;
            usekey[KEYID_BACK]		= 1 << Display.KEY_BACK;
            usekey[KEYID_MENU]		= 1 << Display.KEY_MENU;

            label_1 = string.Empty;
            label_2 = string.Empty;
            updataKeyFlag_ = true;

            // 画面枠初期化
            forms_=new MyFormBase[SCENE_ALL_NUM];
            // Each scene gets one form object created up front; getMyProcess returns one of them
            // by index.
            forms_[SCENE_BOOT]=new BootForm();
            forms_[SCENE_TITLE]   =new TitleForm();
            forms_[SCENE_GAME]   =new GameForm();

            AppliTerminateFlag_=false;

            drawOffsetPos_x=0; // 描画X位置ズレ
            drawOffsetPos_y=0; // 描画Y位置ズレ
            // Runs a full collection once setup has allocated its objects.
            System.GC.Collect(); // ガベージ回収

        }
        catch (System.Exception e){
            if (AppData.DEBUG_PRINT) {
                mySystem.util.Log.println("init err");
                mySystem.util.Log.println(e);
            }
        }
    }

    /// <summary>
    /// Must run before text is drawn, because it sets fontOffset_. For a 320-pixel-wide screen the
    /// origin x is (320 - 240) / 2 = 40, and the clip is then set to the game size relative to that
    /// origin.
    /// </summary>
    public void initSystemGraphics(Graphics g)
    {
        // 原点を設定
        drawOriginPos_x = (getWidth() - DISPLAY_AREA_WIDTH) / 2;
        drawOriginPos_y = (getHeight() - DISPLAY_AREA_HEIGHT) / 2;

        //描画境界

        GameView gv = GameView.getInstance();

        g.setOrigin(drawOriginPos_x, drawOriginPos_y);

        g.setClip(0, 0, gv.getGameWidth(), gv.getGameHeight());
        g.setFont(font_);
        // Moves text up by the font descent minus one; with a descent of 3 every wrapper-drawn
        // string is shifted by -2.
        fontOffset_ = - font_.getDescent() + 1;
    }


    //teminateフラグセット
    public void setAppliTerminateFlag(bool flag){
        AppliTerminateFlag_=flag;
    }

//teminateフラグ取得
    public bool getAppliTerminateFlag(){
        return AppliTerminateFlag_;
    }


    //実行
    public void run(){
    }

    /// <summary>
    /// Per-frame driver: waits for a pending error dialog, terminates on an empty form stack or the
    /// terminate flag, otherwise runs the forms, vibration and jingle handling inside one try
    /// block.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        AppData ad = AppData.getInstance();
        FormManager fm = FormManager.getInstance();

        //エラーダイアログからの応答待ち
        if (errorDialog_ != null)
        {
            // A result of -1 means the dialog is still open, so the whole frame is skipped; once
            // it returns, the app is terminated.
            if (errorDialog_.getResult() == -1)
            {
                return;     // まだエラーダイアログが戻ってきてない
            }
            errorDialog_ = null;
            IApplication app = IApplication.getCurrentApp();
            app.terminate();
        }

        //実行中ずっと
        try{
            // An empty form stack also ends the app, so the last form closing acts as an exit.
            if (fm.getFormsNum() <= 0 || AppliTerminateFlag_)
            {
                IApplication.getCurrentApp().terminate();
                return;
            }
            // Forms run before vibration and jingle handling, so a VibStart or setJingle call made
            // inside a form takes effect this same frame.
            fm.execute();
            UpdataVibration();

            //---------------------------
            // ジングルが鳴り終わった時にBGMを元に戻す
            //---------------------------
            if (jingle_ != null && jingle_.getState() == SoundManager.AudioPresenter.AUDIO_PAUSED) {
                // Post-decrement: with jingleWait_ at 20 the check succeeds on the 21st paused
                // frame, which restores the BGM.
                if (jingleWait_-- <= 0) {
                    setJingle(null);
                }
            }
        }
        catch (System.Exception e){
            mySystem.util.Log.println(e);

            // In the Windows editor the exception is only logged; no dialog is shown and the next
            // frame runs the forms again.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                // そのままでは、Debug Log出力してからの再取得でも例外発生してしまうため、素直に落とす（エディタ用）
                return;
            }

            bool retry = false;
            // Without a loaded save the dialog shows just the message, plus the exception text
            // when Config.DEBUG is set, and nothing is stored.
            if (ad.save_ == null)
            {
                errorDialog_ = new Dialog(Dialog.DIALOG_INFO, "错误");
                errorDialog_.setText("发生了错误。" + (Config.DEBUG ? "\n" + e : ""));
                errorDialog_.show();
                // Retry is chosen when the KEY_SHA bit is set in the raw keypad state at the
                // moment of the error.
                if ((getKeypadState() & KEY_SHA) != 0)
                {
                    retry = true;
                }
            }
            else
            {
                // エラーログを作る
                string activities = "";
                // Builds a list of the active forms, one per line, which is appended after the
                // stack trace.
                for (int i = 0; i < fm.getFormsNum(); i++)
                {
                    activities += fm.getForm(i) + "\n";
                }
                // Shortens stack lines that start with "at" by cutting from two characters after
                // the first ')' through the last backslash; "at F() x\y\Z.cs:5" becomes "  at F()
                // Z.cs:5".
                string[] stackTrace = StringUtil.split(e.ToString(), "\n");
                for (int i = 0; i < stackTrace.Length; i++)
                {
                    if (stackTrace[i].StartsWith("at"))
                    {
                        int index = stackTrace[i].IndexOf(")") + 2;
                        int lastIndex = stackTrace[i].LastIndexOf("\\");
                        if (lastIndex >= index)
                        {
                            stackTrace[i] = "  " + stackTrace[i].Remove(index, lastIndex - index + 1);
                        }
                    }
                    // Appends to the stored error text instead of replacing it, so traces from
                    // earlier errors stay ahead of this one.
                    ad.sysSave_.strs[AppData.SYSSAVES_ERROR] += stackTrace[i] + "\n";
                }
                ad.sysSave_.strs[AppData.SYSSAVES_ERROR] += ":" + activities;
                mySystem.util.Log.println(ad.sysSave_.strs[AppData.SYSSAVES_ERROR]);
                // Keeps only the last 1024 characters, so the newest trace and form list survive
                // the cut.
                if (ad.sysSave_.strs[AppData.SYSSAVES_ERROR].Length > 1024)
                {
                    ad.sysSave_.strs[AppData.SYSSAVES_ERROR] = ad.sysSave_.strs[AppData.SYSSAVES_ERROR].Substring(ad.sysSave_.strs[AppData.SYSSAVES_ERROR].Length - 1024);
                }
                // A failing save is only logged, so the error dialog below is still shown.
                try
                {
                    ad.saveSystem();
                }
                catch (System.Exception ex)
                {
                    mySystem.util.Log.println(ex);
                }

                errorDialog_ = new Dialog(Dialog.DIALOG_INFO, "错误");
                errorDialog_.setText("发生了错误。" + (Config.DEBUG ? "\n" + ad.sysSave_.strs[AppData.SYSSAVES_ERROR] : ""));
                errorDialog_.show();
                if ((getKeypadState() & KEY_SHA) != 0)
                {
                    retry = true;
                }
            }

            // On retry every form is removed and a single SpForm holding the exception is pushed;
            // errorDialog_ is still set, so later frames wait for it and then terminate.
            if (retry)
            {
                retry = false;
                fm.removeAllForms();
                fm.push(new SpForm(e));
            }
        }

    }


    /// <summary>
    /// BGMの代わりにジングルを鳴らす。
    /// </summary>
    /// <param name="sound">null の場合は、ジングルを終了してBGMの状態を元に戻す</param>
    public static void setJingle(mySystem.resource.SoundManager.AudioPresenter sound)
    {
        // jingleWait_ is reset to 20 in both cases. A null sound stops the jingle and puts BGM
        // back to the volume in the system settings; any other sound silences BGM while it plays.
        AppData ad = AppData.getInstance();
        jingle_ = sound;
        jingleWait_ = 20;
        if (jingle_ == null)
        {
            ad.sndManager.setJingle(null);
            ad.sndManager.setVol(SoundManager.SOUND_BGM, SoundManager.toVol(ad.systemSettingInfo_[AppData.SYSTEM_BGM_VOLUME]));
        }
        else
        {
            ad.sndManager.setVol(SoundManager.SOUND_BGM, 0);
        }
    }

    //アクティブな画面を返す
    public MyFormBase getMyProcess(){
        // Returns the form in the slot named by ExeSceneNum.
        return forms_[ExeSceneNum];
    }

    /// <summary>
    /// メッセージをダイアログ表示する。TYPE_INFOとして表示する。
    /// </summary>
    /// <param name="title">taitle</param>
    /// <param name="message">message</param>
    public static int showDialog(string title, string message){
        // Shortcut that always uses the info dialog type.
        return showDialog(title, message, Dialog.DIALOG_INFO);
    }

    /// <summary>
    /// メッセージをダイアログ表示する。
    /// </summary>
    /// <param name="title">taitle</param>
    /// <param name="message">message</param>
    /// <para name="type">Dialog.TYPE_INFO / TYPE_CONFIRM / TYPE_YN</param>
    public static int showDialog(string title, string message, int type){
        // Returns whatever Dialog.show returns, so the caller gets the dialog's answer.
        Dialog dialog = new Dialog(type, title);
        dialog.setText(message);
        return dialog.show();
    }

    /// <summary>
    /// Returns true only when the label for KEY_SOFT_1 or KEY_SOFT_2 actually changes; an equal
    /// label or any other key value returns false and sends nothing to the base class.
    /// </summary>
    public new bool setSoftLabel(int key,string s){
        bool result=false;
        if (key == KEY_SOFT_1 && label_1 != s){
            label_1 = s;
            base.setSoftLabel(Frame.SOFT_KEY_1, s);
            return true;
        }
        if (key == KEY_SOFT_2 && label_2 != s){
            label_2 = s;
            base.setSoftLabel(Frame.SOFT_KEY_2, s);
            return true;
        }
        return result;
    }

    /// <summary>
    /// Uses |= so the second label is always applied even when the first one changed.
    /// </summary>
    public bool setSoftLabel(string s1,string s2){
        bool result=setSoftLabel(KEY_SOFT_1,s1);
        result|=setSoftLabel(KEY_SOFT_2,s2);
        return result;
    }
    //描画領域を設定する。
    // @param x 左上X座標
    // @param y 左上Y座標
    // @param w 領域の横幅
    // @param h 領域の高さ
    public static void setDrawArea(int x, int y, int w, int h) {
        // Only moves the culling rectangle; the Graphics clip is left as it is.
        drawAreaRect.set(x, y, w, h);
    }

    // 指定したGraphicsに描画領域を設定する。
    // @param g Graphics
    // @param x 左上X座標
    // @param y 左上Y座標
    // @param w 領域の横幅
    // @param h 領域の高さ
    public static void setDrawArea( Graphics g, int x, int y, int w, int h) {
        // Clips with the given coordinates as they are, without drawOffsetPos_x/y.
        g.setClip(x, y, w, h);
    }

    /**
     * 描画領域を設定する。
     * @param x 左上X座標
     * @param y 左上Y座標
     * @param w 領域の横幅
     * @param h 領域の高さ
     */
    public void setClip(Graphics g,int x,int y,int w,int h){
        // Adds the current draw offset, so the clip follows the camera like the drawing wrappers
        // do.
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        g.setClip(x, y, w, h);
    }

    // @param x 左上X座標
    // @param y 左上Y座標
    // @param w 領域の横幅
    // @param h 領域の高さ
    ///クリップ画領域を設定する（描画系にしか使わない）
    public void clipRect(Graphics g,int x, int y, int w, int h){
        // Same offset handling as setClip, but it calls clipRect on the Graphics instead of
        // setClip.
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        g.clipRect(x, y, w, h);
    }

    /**
    * クリップ画領域の取り消し（描画系にしか使わない）
    * @param g Graphicsクラスの変数
    */
    public void clearClip(Graphics g){
        g.clearClip();
    }

    //描画領域を初期値に戻す。
    public static void setDefDrawArea() {
        // Width stays fixed at the display width, while height is the game height minus the side
        // soft-key height.
        GameView gv = GameView.getInstance();
        drawAreaRect.set(0, 0,DISPLAY_AREA_WIDTH,gv.getGameHeight() - gv.getSideSoftHeight());
    }

    // 指定したGraphicsの描画領域を初期値に戻す。
    // @param g Graphics
    public static void setDefDrawArea(Graphics g) {
        GameView gv = GameView.getInstance();
        drawAreaRect.set(0, 0,DISPLAY_AREA_WIDTH,gv.getGameHeight() - gv.getSideSoftHeight());
        // Same rectangle reset as setDefDrawArea(), and it also removes the clip on the Graphics.
        g.clearClip();
    }
    //------------------------------------------------------
    //●バッファ処理  //●buffer processing 「 buffer process 」
    //------------------------------------------------------

    /**
    *描画処理（実際の描画処理はここに書く）
    *標準的には、描画領域を設定し、その後、標準の描画を行う
    */
    public void paint(Graphics g){
    }

    //--------------------------------------------------------------------------------------
    //●カメラルーチン  // 「 camera routine 」
    //------------------------
    /**
     * カメラの座標のみ変更します (特定の座標を画面の中心に見せます）
     * @param obj カメラ移動を関わるオブジェクトの座標（基準）
     * @param drawArea_w 一画面の横幅
     * @param drawArea_h 一画面の縦幅
     * @param nearRate 距離と近づく速度の比 nearRate10なら距離の10分の1の距離を近づく数
     * @param margin マージン
     */
    public static void centerCamera(Vector2D cameraPos, Vector2D obj,int drawArea_w,int drawArea_h,int nearRate,int margin) {
        // Half the view size in the 4096-scaled units of the positions; a 240-pixel width gives
        // 240 * 4096 / 2 = 491520.
        int drawArea_w_Int=drawArea_w*4096/2;
        int drawArea_h_Int=drawArea_h*4096/2;

        // Target camera position that puts obj at the center of the view.
        int nx = obj.x - drawArea_w_Int;
        int ny = obj.y - drawArea_h_Int;
        //速度0の距離瞬時
        if (nearRate <= 100) {
            //乗算の必要なし
            cameraPos.x = nx;
            // Any nearRate of 100 or less snaps the camera onto the target at once.
            cameraPos.y = ny;
        }
        else {
            //乗算処理
            int diffX = (obj.x - cameraPos.x) * 100;   // X方向の差
            // Both branches below give diffX = 100 * (obj.x - cameraPos.x - half width), the
            // signed gap to the centered position, scaled by 100 so dividing by nearRate keeps
            // precision. The ×100 is done in int, so the gap must stay below about 21.4 million
            // scaled units.
            drawArea_w_Int *= 100;
            if (drawArea_w_Int < diffX) {
                diffX -= drawArea_w_Int;
            }
            else {
                diffX =- (drawArea_w_Int - diffX);
            }
            // Moves only when the gap exceeds margin * 4096 and the step is nonzero. For a gap of
            // 40960 with margin 5 and nearRate 200 the camera moves 4096000 / 200 = 20480, half
            // the gap.
            if (margin * 4096 < System.Math.Abs(diffX/100) && diffX/nearRate != 0 ) {
                diffX /= nearRate;
                cameraPos.x += diffX;
            }

            // Same easing on the Y axis with the view height.
            int diffY = (obj.y - cameraPos.y) * 100;   // Y方向の差
            drawArea_h_Int *= 100;
            if (drawArea_h_Int < diffY)
            {
                diffY -= drawArea_h_Int;
            }
            else
            {
                diffY = -(drawArea_h_Int - diffY);
            }
            if (margin * 4096 < System.Math.Abs(diffY/100) && diffY/nearRate != 0 ) {
                diffY /= nearRate;
                cameraPos.y += diffY;
            }
        }
        //カメラの座標が可動域を越えてないかチェック
        if (minCameraArea_ != null){
            // The minimum bound clamps the camera's top-left corner directly.
            if (cameraPos.x < minCameraArea_.x) {
                cameraPos.x = minCameraArea_.x;
            }
            if (cameraPos.y < minCameraArea_.y) {
                cameraPos.y = minCameraArea_.y;
            }
        }
        if (maxCameraArea_ != null){
            // The maximum bound clamps the far edge: camera position plus the view span may not
            // pass maxCameraArea_.
            if (maxCameraArea_.x < cameraPos.x + drawArea_w*4096) {
                cameraPos.x = maxCameraArea_.x -	drawArea_w*4096;
            }
            if (maxCameraArea_.y < cameraPos.y + drawArea_h*4096) {
                cameraPos.y = maxCameraArea_.y -  drawArea_h*4096;
            }
        }
    }

    /**
     * カメラの座標のみ変更します
     * @param obj カメラ移動を関わるオブジェクトの座標（基準）
     * @param fx 当たり判定の左上座標X(一つ設定)
     * @param fy 当たり判定の左上座標Y(一つ設定)
     * @param fw 当たり判定の横幅(一つ設定)
     * @param fh 当たり判定の縦幅(一つ設定)
     * @param nearRate カメラを近づかせる速度（一つ設定）
     */
    public static void frameMoveCamera(Vector2D cameraPos, Vector2D obj,int fx, int fy, int fw, int fh, int nearRate) {
        //当たり判定枠を作成
        cameraFrameRect.set(fx/4096, fy/4096, fw/4096, fh/4096);
        // Offset of the object from the camera in scaled units, compared against the frame
        // fx..fx+fw and fy..fy+fh.
        int dx = obj.x - cameraPos.x;   // X方向の差
        int dy = obj.y - cameraPos.y;   // Y方向の差
        int scrX = 0;
        int scrY = 0;
        // scrX becomes how far the object sits outside the frame (negative to the left, positive
        // to the right) and stays 0 while it is inside.
        if (dx < fx) {// （カメラの座標のX）より小さい
            scrX -= fx - dx;
        }
        if (fx + fw < dx) {
            scrX += dx - (fx + fw);
        }
        if (dy < fy) {// （カメラの座標のY）より小さい
            scrY -= fy - dy;
        }
        if (fy + fh < dy) {
            scrY += dy - (fy + fh);
        }
        int stepDx;
        // When scrX / nearRate rounds to 0, scrX % nearRate equals scrX itself, so small gaps are
        // closed in one step; with nearRate 8 a gap of 20 moves 2 and a gap of 5 moves 5. nearRate
        // must not be 0.
        if (scrX / nearRate == 0) {//剰余演算
            stepDx = scrX % nearRate;
        }
        else {
            stepDx = scrX / nearRate;
        }
        int stepDy;
        if (scrY / nearRate == 0) {//剰余演算
            stepDy = scrY % nearRate;
        }
        else {
            stepDy = scrY / nearRate;
        }
        cameraPos.x += stepDx;// X方向に移動
        cameraPos.y += stepDy;// Y方向に移動
        //カメラの座標が可動域を越えてないかチェック
        if (minCameraArea_ != null) { //*カメラの最小摂取範囲のXとY
            if (cameraPos.x < minCameraArea_.x) {
                cameraPos.x = minCameraArea_.x;
            }
            if (cameraPos.y < minCameraArea_.y) {
                cameraPos.y = minCameraArea_.y;
            }
        }
        if (maxCameraArea_ != null) {
            // Unlike centerCamera, the far-edge clamp here uses the fixed span 983040 on both axes
            // rather than a span passed in by the caller.
            if (maxCameraArea_.x < cameraPos.x + 983040) {
                //カメラの最大摂取範囲を上回りそうになったら、上回らないように制御
                cameraPos.x = maxCameraArea_.x - 983040;
            }
            if (maxCameraArea_.y < cameraPos.y + 983040) {
                //カメラの最大摂取範囲を上回りそうになったら、上回らないように制御
                cameraPos.y = maxCameraArea_.y - 983040;
            }
        }
    }

    /**
     * カメラの移動制限をかける範囲を指定する
     * @param minx 最小摂取範囲のX座標
     * @param miny	最小摂取範囲のY座標
     * @param maxx	最大摂取範囲のX座標
     * @param maxy	最大摂取範囲のY座標
     * @return なし
     */
    public static void setCameraMinMaxArea(int minx, int miny, int maxx, int maxy) {
        // Inputs are multiplied by 4096 to match the camera units; the existing objects are reused
        // only when both bounds already exist.
        if(minCameraArea_ == null || maxCameraArea_ == null) {
            minCameraArea_ = new Vector2D(minx*4096, miny*4096);
            maxCameraArea_ = new Vector2D(maxx*4096, maxy*4096);
        }
        else {
            minCameraArea_.setPos(minx*4096, miny*4096);
            maxCameraArea_.setPos(maxx*4096, maxy*4096);
        }
    }

    /**
     * カメラの移動制限をかける範囲を解除する
     */
    public static void deleteCameraMinMaxArea() {
        // With both bounds null the camera routines skip their clamping.
        minCameraArea_ = null;
        maxCameraArea_ = null;
    }

    /**
     * 最小摂取範囲を設定する
     */
    public static void setCameraMinArea(int x, int y) {
        // Stores x and y as given, without the 4096 scaling that setCameraMinMaxArea applies, and
        // leaves the maximum bound as it is.
        minCameraArea_ = new Vector2D(x, y);
    }

    /**
     * カメラ座標を取得する
     */
    public static Vector2D getCamera() {
        // Returns the shared object itself, so a caller that changes it moves the camera used by
        // useCamera.
        return cameraPos_;
    }

    /**
     * カメラ座標を調整する
     */
    public static void setCamera(Vector2D camera) {
        // Divides the scaled position by 4096; a camera x of 409600 becomes 100.
        cameraPos_.x = camera.x/4096;
        cameraPos_.y = camera.y/4096;
    }

    /**
     *カメラを使用する
     */
    public static void useCamera() {
        // Sets the draw offset to the negative camera position, so a point at x 150 is drawn at 50
        // when the camera is at 100; call unuseCamera to draw fixed screen elements.
        gc_.setOffsetPos(-cameraPos_.x, -cameraPos_.y);
    }

    /**
     *カメラを使用する
     */
    public static void unuseCamera() {
        // Clears the offset so later drawing ignores the camera.
        gc_.setOffsetPos(0, 0);
    }
    //alpha theing
    /**
     * @param g Graphics2クラス
     * @param op OP_ADD OP_SUB OP_REPL
     * @param src 元画像に対するOPの割合
     * @param dst 描画済みの描画面に対するOPの割合
     */
    public void setRenderMode(Graphics2 g, int op, int src, int dst) {
        // Passes the values through without any range check or conversion.
        g.setRenderMode(op, src, dst);
    }

    /**
     * アルファブレンド処理を行うためのセットRenderMode更新
     * @param g Graphicsクラスの変数
     * @param op OP_ADD OP_SUB OP_REPL
     * @param src 元画像に対するOPの割合(0.0～100.0)を2550倍した値
     * @param dst 描画済みの描画面に対するOPの割合(0.0～100.0)を2550倍した値
     */
    public void setRenderMode2(Graphics g, int op, int src, int dst) {
        //src = 数値 * 透過度 （0～100）:
        if (src < 0)
            src = 0;
        // Clamps both factors to 0..100 and then scales them to 0..255: 50 becomes 25500 * 50 /
        // 10000 = 127 after integer division.
        if (100 < src)
            src = 100;
        if (dst < 0)
            dst = 0;
        if (100 < dst)
            dst = 100;
        src = 25500 * src / 10000;
        dst = 25500 * dst / 10000;
        g.setRenderMode(op, src, dst);
    }


    //--------------------------------------------------------------------
    //●スパイトクラス処理  //●sprite class 「 sprite class object-oriented program 」
    //-------------------------------------------------------------------

    /**
     * Changes the drawing position offset settings.
     * @param x Drawing position offset X
     * @param y Drawing position offset Y
     */
    public void setOffsetPos(int x, int y) {
        // The offset is static, so it applies to every instance and to the static helpers until
        // changed.
        drawOffsetPos_x = x;
        drawOffsetPos_y = y;
    }


    /**
     * 画像を指定座標に描画する
     * @param g Graphics
     * @param img 描画する画像
     * @param x 描画先Ｘ座標
     * @param y 描画先Ｙ座標
     */
    public void drawImage(Graphics g,Image img,int clipX ,int clipY) {
        // Draws the whole image at the offset position with no culling.
        g.drawImage(img, clipX + drawOffsetPos_x, clipY + drawOffsetPos_y);
    }

    /**
     * 画像のクリップ処理を指定して描画（描画可能範囲内であれば描画、範囲外であれば描画不可となる）
     * @param g Graphics
     * @param img 描画する画像
     * @param x 描画先Ｘ座標
     * @param y 描画先Ｙ座標
     * @param U 描画する元となる画像のU（X）座標
     * @param V 描画する元となる画像のV（Y）座標
     * @param Width 描画する元となる画像の横幅
     * @param Height 描画する元となる画像の縦幅
     * @return true : 描画した, false : 描画しない
     */
    public bool drawImage(Graphics g,Image img, int clipX, int clipY, int U, int V, int Width, int Height) {
        // 描画しない
        bool result = false;
        // MyCanvasドローオフセット計算
        int dest_x = clipX + drawOffsetPos_x;
        // Overlap test with strict inequalities, so an image only touching the edge of
        // drawAreaRect is skipped; an image 16 wide at dest_x -16 has a right edge of 0 and is not
        // drawn.
        int dest_y = clipY + drawOffsetPos_y;

        if(drawJudge_) {
            if (drawAreaRect.x < dest_x + Width && dest_x < drawAreaRect.x + drawAreaRect.w && drawAreaRect.y < dest_y + Height && dest_y < drawAreaRect.y + drawAreaRect.h) {
                result = true;
                g.drawImage(img, dest_x, dest_y, U, V, Width, Height);
            }
        }
        else {
            result = true;
            g.drawImage(img, dest_x, dest_y, U, V, Width, Height);
        }
        return result;
    }


    /**
     * 画像のクリップ処理を指定して描画（描画可能範囲内であれば描画、範囲外であれば描画不可となる）
     * @param g Graphics
     * @param img 描画する画像
     * @param x 描画先Ｘ座標
     * @param y 描画先Ｙ座標
     * @param uvwh 描画する元となる画像の座標と縦横を配列で渡す
     */
    public void drawImage(Graphics g, Image img, int clipX, int clipY,int[] uvwh) {
        // uvwh must hold at least four values (u, v, w, h); this overload applies no culling.
        g.drawImage(img, clipX + drawOffsetPos_x, clipY + drawOffsetPos_y, uvwh[0], uvwh[1], uvwh[2], uvwh[3]);
    }

    /**
     * 指定したデータを使用して画像を描画。
     * @param g Graphics
     * @param img 描画する画像
 	 * @param sprite 画像情報
     * @param offx 基準からX方向へのオフセット
     * @param offy 基準からY方向へのオフセット
     */
    public void drawImage(Graphics g,Image img, MySprite sp, int offx, int offy) {
        // Routes through gc_, not this, adding the sprite position to the offset, so drawJudge_
        // culling of the gc_ instance applies.
        gc_.drawImage(g,img,offx + sp.x, offy + sp.y, sp.u, sp.v, sp.w, sp.h);
    }

    /**
     * 指定された位置へ指定されたサイズで画像の指定された領域を描画します。
     * @param g Graphics
     * @param img Image
     * @param dx ソースの左上隅の点のデスティネーションコンポーネントサーフェス
     * @param dy ソースの左上隅の点のデスティネーションコンポーネントサーフェス
     * @param width 指定されたソース矩形からデスティネーションコンポーネントサーフェスにサンプリングされたデータが渡される幅
     * @param height 指定されたソース矩形からデスティネーションコンポーネントサーフェスにサンプリングされたデータが渡される高さ
     * @param sx ソースの左上隅の点のソース画像
     * @param sy ソースの左上隅の点のソース画像
     * @param swidth ソース連結領域の幅、 width が0でないときはスケーリングに使用される
     * @param sheight ソース連結領域の高さ、 height が0でないときはスケーリングに使用される
     */
    public void drawScaledImage(Graphics g, Image img, int dx, int dy, int width, int height, int sx, int sy, int swidth, int sheight) {
        // Only the destination point is offset; the source rectangle and the sizes pass through
        // unchanged.
        g.drawScaledImage(img, dx + drawOffsetPos_x, dy + drawOffsetPos_y, width, height, sx, sy, swidth, sheight);
    }

    //--------------------------------------------------------
    //●文字列処理（画像フォント処理）
    //--------------------------------------------------------

    /**
     * フォントサイズをデフォルトに戻す
     * @param g Graphicsクラスの変数
     */
    public void setDefFont(Graphics g){
        // Restores the same tiny system font that _init selects; fontOffset_ is not recomputed
        // here.
        font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_TINY);
        g.setFont(font_);
    }

    /**
     * フォントサイズを指定する
     * @param g Graphicsクラスの変数
     * @param size 指定するフォントサイズ
     */
    public void setFontSize(Graphics g, int size) {
        // An unrecognized size keeps the current font_ but still applies it to g; fontOffset_
        // keeps the value set by initSystemGraphics.
        if (size == FONT_SIZE_S) {
            font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_SMALL);
        }
        else if (size == FONT_SIZE_M) {
            font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_MEDIUM);
        }
        else if (size == FONT_SIZE_L) {
            font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_LARGE);
        }
        else if (size == FONT_SIZE_T) {
            font_ = Font.getFont(Font.FACE_SYSTEM | Font.STYLE_PLAIN | Font.SIZE_TINY);
        }
        g.setFont(font_);
    }

//文字表示機能
    /**
     * 指定した文字列を描画する
     * @param g 描画するGraphicsクラスの変数
     * @param str 描画する文字列
     * @param clipX 描画先Ｘ座標
     * @param clipY 描画先Ｙ座標
     */
    public void drawString(Graphics g, string str, int clipX, int clipY){
        // Adds fontOffset_ so y names the text's top line, as set up in initSystemGraphics.
        g.drawString(str, clipX + drawOffsetPos_x, clipY + fontOffset_ + drawOffsetPos_y);
    }

    /// <summary>
    /// -1 or the center-anchor bit centers the text on X, 0 draws it left-aligned and 1
    /// right-aligned at X; a value that matches none of these draws nothing. This overload does not
    /// add drawOffsetPos_x/y.
    /// </summary>
    public void drawString(Graphics g,string Str,int X,int Y,int TMode){
        if(TMode == -1 || BitUtil.check(TMode, Graphics.ANCHOR_CENTER)) {
            g.drawString(Str, X - font_.stringWidth(Str) / 2,Y+- font_.getDescent()+1);
        } else if(TMode == 0) {
            g.drawString(Str, X,Y+- font_.getDescent()+1);
        } else if(TMode == 1) {
            g.drawString(Str, X - font_.stringWidth(Str),Y+- font_.getDescent()+1);
        }
    }

  /**
   * 指定した文字列を影付きで描画する。
   * @param g 描画するGraphicsクラスの変数
   * @param str 描画する文字列
   * @param clipX 描画先Ｘ座標
   * @param clipY 描画先Ｙ座標
   * @param color 影の色
   */
    public void drawStringBold(Graphics g,string str,int clipX,int clipY,int color){
        // On top of the font offset, the text is drawn 11 pixels lower than the given y.
        g.drawStringBold(str, clipX + drawOffsetPos_x, clipY + fontOffset_ + drawOffsetPos_y+11, color);
    }

    public void drawStringBold(Graphics g, string str, int x, int y, int color, int anchor){
        // Same placement as the five-argument drawStringBold, with the anchor passed on to the
        // Graphics call.
        g.drawStringBold(str, x + drawOffsetPos_x, y + fontOffset_ + drawOffsetPos_y+11, color, anchor);
    }

    public void drawStringAnchor(Graphics g, string str, int x, int y, int anchor){
        // Adds the draw and font offsets, then leaves the anchor meaning to Graphics.drawString.
        g.drawString(str, x + drawOffsetPos_x, y + fontOffset_ + drawOffsetPos_y, anchor);
    }

    //Anchorを指定し、文字列を描画する。
    public int[] drawAnchorString( Graphics g, string str, int offSet_x, int offSet_y, int drawArea_w, int drawArea_h, int anchor) {
        // Measures with the shared font_, then draws at the computed position; the returned
        // position leaves out the draw and font offsets.
        int[] pos = getAnchorPos(font_.stringWidth(str), font_.getHeight(), offSet_x, offSet_y, drawArea_w, drawArea_h, anchor);
        g.drawString(str, pos[0] + drawOffsetPos_x, pos[1]+fontOffset_ + drawOffsetPos_y);
        return pos;
    }

    /**
     * Anchorとオフセットから描画位置を求める
     */
    public static int[] getAnchorPos(int object_w, int object_h, int offSet_x, int offSet_y, int drawArea_w, int drawArea_h, int anchor) {
        // The checks run in a fixed order, so later flags override earlier ones: TOP/BOTTOM
        // replace a centered y, LEFT/RIGHT replace a centered x, and BOTTOM beats TOP, RIGHT beats
        // LEFT. In a 100-wide area a 40-wide object with CENTER|RIGHT gets x 60; with no flags
        // both values start at 0.
        int[] pos = new int[2];

        // anchor値の取得
        if ((anchor & ANCHOR_CENTER) != 0) {			// center
            pos[0] = (drawArea_w - object_w) / 2;
            pos[1] = (drawArea_h - object_h) / 2;
        }
        if ((anchor & ANCHOR_WIDTH_CENTER) != 0) {		// width_center
            pos[0] = (drawArea_w - object_w) / 2;
        }
        if ((anchor & ANCHOR_HEIGHT_CENTER) != 0) {		// height_center
            pos[1] = (drawArea_h - object_h) / 2;
        }
        if ((anchor & ANCHOR_TOP) != 0) {				// top
            pos[1] = 0;
        }
        if ((anchor & ANCHOR_BOTTOM) != 0) {				// bottom
            pos[1] = drawArea_h - object_h;
        }
        if ((anchor & ANCHOR_LEFT) != 0) {				// left
            pos[0] = 0;
        }
        if ((anchor & ANCHOR_RIGHT) != 0) {				// right
            pos[0] = drawArea_w - object_w;
        }
        // オフセット値の取得
        pos[0] += offSet_x;
        pos[1] += offSet_y;

        return pos;
    }

    /**
     * 指定されたフォントオブジェクトを現在のフォントにして返す。
     * @return
     */
    public Font getFont(){
        // Returns the static font currently in use by every instance.
        return font_;
    }


    //--------------------------------------------------------
    //●描画処理（画像・動画関係）
    //--------------------------------------------------------
    /**
     * 指定した座標に１ピクセルの点を描画します
     * @param x 表示位置Ｘ座標
     * @param y 表示位置Ｙ座標
     */
//@brief 指定した座標に１ピクセルの点を描画する
//@param g
//@param x
//@param y
    public void setPixel(Graphics g, int x, int y) {
        // The point is shifted by the current draw offset.
        g.setPixel(x + drawOffsetPos_x, y + drawOffsetPos_y);
    }

    /**
     * 始点と終点を指定した直線を描画します
     * @param
     */
//@brief 指定された位置から指定された位置へ直線描画を行う
//@param g
//@param start_x 開始Ｘ座標
//@param start_y 開始Ｙ座標
//@param end_x 終了Ｘ座標
//@param end_y 終了Ｙ座標
    public void drawLine(Graphics g, int start_x, int start_y, int end_x, int end_y) {
        // Both endpoints get the same offset, so the line moves with the camera.
        g.drawLine(start_x + drawOffsetPos_x, start_y + drawOffsetPos_y, end_x + drawOffsetPos_x, end_y + drawOffsetPos_y);
    }
    /**
     * 始点と終点を指定した直線を描画します
     * @param
     */
    public void drawLine(Graphics g, Line line) {
        // Uses the line's start and end positions with the same offset as the four-coordinate
        // overload.
        g.drawLine(line.startPos.x + drawOffsetPos_x, line.startPos.y + drawOffsetPos_y, line.endPos.x + drawOffsetPos_x, line.endPos.y + drawOffsetPos_y);
    }
    /**
     * 複数の座標指定から囲んだ領域をまとめて描画する
     * @param x 座標Ｘ
     * @param y 座標Ｙ
     * @param vertexNum 配列の要素数
     * @return 描画できた場合は、trueを返す
     */
    public bool fillPolygon(Graphics g, float[] x, float[] y, int vertexNum) {
        // MyCanvasオフセット値
        float result_x1 = x[0] + drawOffsetPos_x;
        // The bounds start from the first vertex, so both arrays must hold at least one element.
        float result_y1 = y[0] + drawOffsetPos_y;
        float result_x2 = x[0] + drawOffsetPos_x;
        float result_y2 = y[0] + drawOffsetPos_y;

        // Works on copies, so the caller's arrays keep their unshifted coordinates.
        x = (float[])x.Clone();
        y = (float[])y.Clone();
        for (int i = 0; i < x.Length; i++) {
            x[i] += drawOffsetPos_x;
            if (x[i] < result_x1) {
                result_x1 = x[i];
            }
            if (result_x2 < x[i]) {
                result_x2 = x[i];
            }
        }
        for (int i = 0; i < y.Length; i++) {
            y[i] += drawOffsetPos_y;
            if (y[i] < result_y1) {
                result_y1 = y[i];
            }
            if (result_y2 < y[i]) {
                result_y2 = y[i];
            }
        }
        // Culls against the fixed 0..DISPLAY_AREA_WIDTH/HEIGHT box rather than drawAreaRect; a
        // polygon whose bounding box lies wholly outside it is skipped and false is returned.
        if (result_x1 < DISPLAY_AREA_WIDTH && 0 < result_x2  && result_y1 < DISPLAY_AREA_HEIGHT && 0 < result_y2) {
            g.fillPolygon(x, y, vertexNum);
            return true;
        }
        return false;
    }

    /**
     * 点(x,y)を起点とする、Width、Heightの矩形を輪郭線のみ描画する。
     * @param x x座標
     * @param y y座標
     * @param Width 幅
     * @param Height 高さ
     */
    public void drawRect(Graphics g, int x, int y, int w, int h){
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        // Outline only, shifted by the draw offset with no culling.
        g.drawRect(x, y, w, h);
    }
    /**
     * 点(x,y)を起点とする、Width、Heightの矩形を塗りつぶしで描画する。
     * @param x x座標
     * @param y y座標
     * @param Width 幅
     * @param Height 高さ
     */
    public void fillRect(Graphics g,int x, int y, int Width, int Height){
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        // Filled rectangle in the current color, shifted by the draw offset with no culling.
        g.fillRect(x, y, Width, Height);
    }

    /**
     * 点(x,y)を起点とする、Width、Heightの矩形を塗りつぶしで描画する。
     * @param x x座標
     * @param y y座標
     * @param Width 幅
     * @param Height 高さ
     */
    public void fillRect(Graphics g,int x, int y, int w, int h, int cr, int cg,int cb){
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        // Culls against drawAreaRect after the offset; the color is set only when the rectangle is
        // drawn, so a skipped call leaves the previous color in place.
        if (drawAreaRect.x < x + w && x < drawAreaRect.x + drawAreaRect.w && drawAreaRect.y < y + h && y < drawAreaRect.y + drawAreaRect.h)
        {
            gc_.setColor(g, cr, cg, cb);
            g.fillRect(x, y, w, h);
        }
    }
    public void drawArcRect(Graphics g, int x, int y, int w, int h, int r) {
        // Draws the four edges shortened by r at each end, then four quarter arcs whose 2r-by-2r
        // bounding squares sit in the corners to close the gaps.
        x += drawOffsetPos_x;
        y += drawOffsetPos_y;
        g.drawLine(x, y + r, x, y + h - r);//①
        g.drawLine(x + w, y + r, x + w, y + h - r);//②
        g.drawLine(x + r, y, x + w - r, y);//④
        g.drawLine(x + r, y + h, x + w - r, y + h);//⑤
        g.drawArc(x, y, r * 2, r * 2, 90, 90);//③

        g.drawArc(x, y + h - r * 2, r * 2, r * 2, 180, 90);//⑥
        g.drawArc(x + w - r * 2, y, r * 2, r * 2, 0, 90);//⑦
        g.drawArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 270, 90);//⑧
    }
    //--------------------------------------------------------
    //●色関係
    //----------

    /**
     * 1ピクセルあたりのRGB値を指定します
     * @param r Ｒ値
     * @param g Ｇ値
     * @param b Ｂ値
     */
    public void setColor(Graphics gr,int r, int g, int b) {
        // Packs the three components with Graphics.getColorOfRGB before setting them.
        gr.setColor(Graphics.getColorOfRGB(r, g, b));
    }

    /**
     * 1ピクセルあたりのRGB値を指定します
     * @param r Ｒ値
     * @param g Ｇ値
     * @param b Ｂ値
     */
    public void setColor(Graphics g,int color) {
        g.setColor(color);
    }

//--------------------------------------------------------
//●キー処理  //●key angle 「 key assignment」
//--------------------


    public void decideKeyState(){
        // Alias that makes one key update.
        UpdataKey();
    }

    public void UpdataKey() {
        // Call once per frame: the raw keypad, the one-frame click bits and the held virtual bits
        // are merged, then edges are found by comparing with result from the previous call.
        if(updataKeyFlag_){
            //キーが押されているかを確認する処理
            int key = getKeypadState() | keyStateWork_ | keyEventState_;

            //チェック前に該当配列をクリヤ
            for (int i = 0; i < ALL_KEY_NUM; i++) {
                // The edge flags last only one update, so they are cleared before the new state is
                // compared.
                result_one[i]			= false;
                releasedKeyFlag[i]		= false;
            }

            for (int i = 0; i < ALL_KEY_NUM; i++) {
                if ((usekey[i] & key) != 0) {    // ここで入力チェックしている
                    // Pressing on frame 1 sets result_one and result; on frame 2 only result stays
                    // true; releasing on frame 3 sets releasedKeyFlag.
                    if (!result[i]) {
                        result_one[i]	= true;    //生
                        //-------------------
                        // タッチ入力中はソフトキーの座標は空けておく
                        //-------------------
                        if (surfaceManager_ != null) {
                            // Passes the key index i, whereas keyDown and keyClick pass the
                            // caller's bit value.
                            surfaceManager_.onKeyDown(i);
                        }
                    }
                    result[i]			= true;
                }
                else {
                    if (result[i]) {
                        releasedKeyFlag[i]	= true;
                    }
                    result[i]			= false;     //生
                }
            }
        }
        else {
            // While updating is stopped every flag and hold counter stays cleared, so no key reads
            // as held.
            for (int i = 0; i < ALL_KEY_NUM; i++) {
                result[i]			= false;
                result_one[i]		= false;
                releasedKeyFlag[i]	= false;
                keyWaitBuff_[i]		= 0;
            }
        }
        // Click bits are consumed here, so keyClick presses last for exactly one update.
        keyStateWork_				= 0;
    }

    /**
     * 全ての入力のバッファをクリアする
     */
    public void clearKeyBuffer(){
        // Same reset as the stopped branch of UpdataKey, without stopping updates.
        for(int i = 0; i < ALL_KEY_NUM; i++) {
            result[i]			= false;
            result_one[i]		= false;
            releasedKeyFlag[i]	= false;
            keyWaitBuff_[i]		= 0;
        }
    }

    /**
     * キーの入力状態の更新を止める。デバイスを最小化するときに使用する。
     */
    public void stopUpDataKey(){
        updataKeyFlag_ = false;	// キー入力を止める。
    }

    /**
     * キーの入力状態の更新した。デバイスが最小化解除されイベントを再開するときに使用する。
     */
    public void reStartUpDataKey(){
        updataKeyFlag_ = true;	// キー入力を再開する。
    }

    private int _key(int key) {
        // Converts a single-bit KEY_* mask into its array index through the base-2 logarithm, so
        // it expects a value with exactly one bit set.
        return (int) System.Math.Log(key, 2);
    }

    /**
     * 指定したキーが押されているかどうか調べる
     */
    public bool getKeyA(int k, bool count) {
        k = _key(k);
        // The counter grows once per call while held, so it counts calls rather than frames;
        // querying the same key twice in a frame advances it twice.
        if (count) {
            if (result[k]) {
                keyWaitBuff_[k]++;
            }
            else {
                keyWaitBuff_[k] = 0;
            }
        }
        return result[k];
    }

    /**
     * 指定したキーが押されているかどうか調べる
     */
    public bool getKeyA(int k) {
        return getKeyA(k, true);
    }


    //押した瞬間のみの値を返却する
    public bool getKeyD(int k) {
        // True only on the update when the key became held.
        return result_one[_key(k)];
    }


    public bool checkKeyState(int key){
        return getKeyA(key);
    }

    public bool checkKeyPulse(int key){
        // Reports the release edge, not a continuous state.
        return getReleasedKey(key);
    }

    public bool checkKeyRepeat(int key){
        // Press edge plus auto-repeat after KEY_DEF_WAIT calls.
        return getKeyDtoA(key);
    }

    /**
     * 指定したキーが離された状態になったかどうか調べる
     *
     * @param k
     */
    public bool getReleasedKey(int k) {
        // 0 has no bit to convert, so it is answered with false before _key runs.
        if (k == 0) {
            return false;
        }
        k = _key(k);
        // A release also resets the hold counter.
        if (releasedKeyFlag[k]) {
            keyWaitBuff_[k] = 0;
        }
        return releasedKeyFlag[k];
    }

    /**
     * 瞬間だけtrue、あまりに長時間たったらtrueを返す入力関数。
     */
    public bool getKeyDtoA(int k, int dis) {
        k = _key(k);
        if (result[k]) {
            keyWaitBuff_[k]++;
        }
        else {
            keyWaitBuff_[k] = 0;
        }

        // With dis 10 the first call on the press frame returns true through result_one, calls 2
        // to 10 return false, and from the 11th call on it returns true on every call while the
        // key stays held.
        if (keyWaitBuff_[k] > dis) {
            return result[k];
        }
        else {
            return result_one[k];
        }

    }

    //押した瞬間”だけ” trueを返す。
    //いわゆる「デジタル入力」と呼ばれる場合がある。デジタルは0 or 1 → 点滅(押し続けると1)
    public bool getKeyDtoA(int k) {
        k = _key(k);
        if (result[k]) {
            keyWaitBuff_[k]++;
        }
        else {
            keyWaitBuff_[k] = 0;
        }

        // Same logic as getKeyDtoA(int, int) with KEY_DEF_WAIT as the threshold.
        if (keyWaitBuff_[k] > KEY_DEF_WAIT) {
            return result[k];
        }
        else {
            return result_one[k];
        }

    }

    /**
     * キーが押され続けている時間を調べる
     *
     * @param k
     */
    public int getKeyWaitTime(int k) {
        k = _key(k);
        // Hold count as advanced by getKeyA and getKeyDtoA calls.
        return keyWaitBuff_[k];
    }

    /**
     * 指定したキーの押下時間をクリアする
     */
    public void setKeyWaitTime(int k, int num) {
        k = _key(k);
        // num is not read; the counter is always set to 0.
        keyWaitBuff_[k] = 0;
    }

    /**
     * 画面上に空きスペースがない場合が発生し、なんともならないのでやむなく実装
     * getKeyの短縮だが、一部の挙動解析時に確認用として役立った。
     */
    public void keyDown(int key) {
        // -1 is ignored; other values are combined with the hardware keypad state, so they must
        // use the same bit layout as usekey.
        if(key == -1) {
            return;
        }
        // Sets both the held bits and the one-frame bits, so the key shows as newly pressed on the
        // next UpdataKey and stays held until keyUp.
        keyEventState_ |= key;
        keyStateWork_ |= key;
        //-------------------
        // タッチ入力中はソフトキーの座標は空けておく
        //-------------------
        if (surfaceManager_ != null) {
            surfaceManager_.onKeyDown(key);
        }
    }
    public void keyUp(int key) {
        if(key == -1) {
            return;
        }
        // Clears the same bits from both sets, so the next UpdataKey reports a release unless the
        // hardware key is still down.
        keyEventState_ &= ~key;
        keyStateWork_ &= ~key;
        if (surfaceManager_ != null) {
            surfaceManager_.onKeyUp(key);
        }
    }
    public void keyClick(int key) {
        if(key == -1) {
            return;
        }
        // Sets only the one-frame bits, so the press lasts a single update and releases on the one
        // after it.
        keyStateWork_ |= key;
        //-------------------
        // タッチ入力中はソフトキーの座標は空けておく
        //-------------------
        if (surfaceManager_ != null) {
            surfaceManager_.onKeyDown(key);
        }
    }
    //--------------------------------------------------------
    //●セオリー的なもの  // 「 theoretical thing 」
    //--------------------

    /**
     *「セオリー的なもの」振動処理、乱数処理...
     */
    public void UpdataVibration() {
        // Runs once per frame from Update. A request turns the vibrator on and sets VibWait_ to 1,
        // then counts up, turning it off when the count reaches VibTime_; VibStart(3) stays on for
        // three calls, while any VibTime_ of 1 or less turns off in the same call.
        if(UseVib_) {
            if( VibSwitch_ ) {
                if (VibWait_ == 0) {
                    PhoneSystem.setAttribute(PhoneSystem.DEV_VIBRATOR, PhoneSystem.ATTR_VIBRATOR_ON);
                    VibWait_ = 1;
                } else if (VibWait_ > 0) {
                    VibWait_++;
                }

                if (VibWait_ >= VibTime_) {
                    PhoneSystem.setAttribute(PhoneSystem.DEV_VIBRATOR, PhoneSystem.ATTR_VIBRATOR_OFF);
                    VibWait_ = 0;
                    VibSwitch_ = false;
                }
            }
        }
        else {
            PhoneSystem.setAttribute(PhoneSystem.DEV_VIBRATOR, PhoneSystem.ATTR_VIBRATOR_OFF);
        }
    }

    /**
     * バイブレーターを起動する
     *
     * @param t 時間
     */
    public void VibStart(int t){
        // VibWait_ is not reset, so calling this during a run keeps counting from the current
        // value toward the new time.
        VibTime_ = t;
        VibSwitch_ = true;
    }

    public void setUseVib(bool b){
        UseVib_=b;
    }

    public bool getUseVib(){
        return UseVib_;
    }

    public int getRand(int range){
        // Next() is never negative, so a positive range gives 0..range-1; a range of 0 throws
        // DivideByZeroException.
        return m_Rand.Next() % range;
    }

    public int getRandInt(int range){
        return System.Math.Abs(m_Rand.Next() % range);
    }

    public int getRand(int range1, int range2){
        int result = 0;

        int upper = 0;
        int lower = 0;
        // Orders the bounds, then draws from 0..upper and discards draws below lower; (5, 3)
        // accepts only 3, 4 or 5, so a narrow range far from 0 needs many retries.
        if (range1 >= range2) {
            upper = range1;
            lower = range2;
        }
        else if (range1 <= range2) {
            upper = range2;
            lower = range1;
        }

        while(true) {
            result = getRand(upper + 1);

            if (lower <= result && result <= upper) {
                break;
            }
        }

        return result;
    }




    /**
     * n文字になるのに、String#s の何文字必要かを調べる。
     */
    public static int getStrLenIndex(string s, int n) {
        int sLen= s.Length;
        // Budget in half-width units: simple characters cost 1 and all others 2.
        int wLen= n * 2;	// 全角半角とも同一文字分の幅を持つようにする
        for (int i = 0; i < sLen; i++) {
            if (isSimpleChara(s[i])) {
                wLen-= 1;
            }
            else{
                wLen-=2;
            }
            // Returns the index of the first character that no longer fits. With n 2 (budget 4),
            // "ab" followed by two full-width characters returns 3, so three characters fit.
            if(wLen< 0) {
                return i;
            }
        }
        return sLen;
    }

    /**
     * charがシンプルな文字かどうかを調べる
     */
    public static bool isSimpleChara(char c) {
        // Printable ASCII 32..126 and the half-width katakana range U+FF61..U+FF9F count as one
        // unit wide.
        if ((c < 127 && c >= 32) // 通常文字
            || (65376 < c && c <= 65439)) { // 半角カタカナ
            return true;
        }
        return false;
    }

    /**
     * Stringを指定の幅で改行して、文字列配列を返す
     * @param s
     * @param row
     * @param width
     * @return
     */
    public static string[][] toStrCustomArray(string[] s, int row, int width){
        // Wraps each string to width (a width of 3 allows 6 half-width or 3 full-width characters)
        // and groups the lines into pages of at most row lines; strLine holds the current page and
        // allLines the finished pages, padded with nulls.
        List< object> strLine = new List< object>(row);
        List< object> allLines = new List< object>();
        string[][] retStr2 = null;

        //空行は処理できないので、
        //空行だった場合は空文字列を入れておく
        if (s == null) {
            return null;
        }
        else {
            for (int i = 0; i < s.Length; i++) {
                string text = s[i];
                if (text == null) {
                    // A null entry adds an empty line and can close a page like any other line.
                    strLine.Add(string.Empty);
                    if (strLine.Count >= row) {
                        string[] str = new string[row];
                        strLine.CopyTo(str);
                        allLines.Add(str);
                        strLine.Clear();
                    }
                    continue;
                }

                // \@ を区切りとして行を分割する

                do {
                    //一行にindexで指定した文字を入れる
                    int atmarkIndex = text.IndexOf("\\@", 0);
                    int dirs, dire;
                    bool endFlag = false;
                    dirs = dire = getStrLenIndex(text, width);
                    // A \@ marker that falls inside the width cuts the line there, drops the
                    // marker and ends the page even if it is not full.
                    if (atmarkIndex >= 0 && dirs > atmarkIndex) {
                        dirs = atmarkIndex;
                        dire = atmarkIndex + "\\@".Length;
                        endFlag = true;
                    }
                    if (dirs < text.Length) {
                        // "abcdefgh" with width 3 yields "abcdef" and then "gh" on the next pass.
                        strLine.Add(text.Substring(0, dirs));
                        text = text.Substring(dire);
                    }
                    else {
                        strLine.Add(text);
                        text = string.Empty;
                    }

                    //改行の制御
                    if (endFlag || strLine.Count >= row) {
                        string[] str = new string[row];
                        strLine.CopyTo(str);
                        allLines.Add(str);
                        strLine.Clear();
                    }
                }while(!string.Empty.Equals(text));
            }
            //最後の行を含める
            if(strLine.Count != 0) {
                // A partly filled last page is kept.
                string[] str = new string[row];
                strLine.CopyTo(str);
                allLines.Add(str);
                strLine.Clear();
            }

            //不要な領域を省き、配列化する
            retStr2 = new string[allLines.Count][];
            // Trims each page to its non-null lines; the filled slots are always at the front, so
            // index j is valid in the shorter array.
            for (int i = 0; i < allLines.Count; i++) {
                string[] tempStr = (string[])allLines[i];
                int count = 0;
                for (int j = 0; j < tempStr.Length; j++) {
                    if (tempStr[j] != null) {
                        count++;
                    }
                }
                retStr2[i] = new string[count];
                for (int j = 0; j < tempStr.Length; j++) {
                    if (tempStr[j] != null) {
                        retStr2[i][j] = string.Copy(tempStr[j]);
                    }
                }
            }
            return retStr2;
        }
    }

    /**
     * 四捨五入した三角関数のsin値を返します
     * @param angle 角度
     * @return sin値
     */
    public static int sin(int angle) {
        //角度は必ず０～３６０にしてやる。
        while(angle < 0) {angle+=360;}
        // Brings the angle into 0..360; 360 itself is kept and maps to the table's index 0 via the
        // last branch.
        while(angle > 360){angle-=360;}

        int f=0;
        //90度以下なら、
        if(angle <= 90){
            f = sin_angle[angle];
        }
        //180度以下なら、
        else if(angle <= 180) {
            // Uses quadrant symmetry on the 0..90 table: sin(150) reads index 30, sin(200) gives
            // -index 20 and sin(-30), normalized to 330, gives -index 30.
            f = sin_angle[180 - angle];
        }
        //270度以下なら、
        else if(angle <= 270) {
            f = -sin_angle[angle - 180];
        }
        //360度以下なら、
        else {
            f = -sin_angle[360 - angle];
        }
        return f;
    }

    /**
     * 四捨五入した三角関数のcos値を返します
     * @param angle 角度
     * @return cos値
     */
    public static int cos(int angle) {
        // cos(300) becomes sin(390), which is normalized to sin(30).
        return sin(angle + 90);
    }


    /**
     * 10回分の...でルート計算をして返す。
     * @param c
     * @return
     */
    public static int sqrt(int c) {
        //無効値なら
        if (c <= 0) {
            return 0;
        }

        //複雑な計算方法をしてます
        int x,i;
        // Integer square root: the loop finds the smallest x with x*x >= c, then ten Newton steps
        // x = (x + c/x) / 2 refine it; c 10 starts at 4 and settles on 3, while c 16 stays at 4.
        // The first loop takes about sqrt(c) steps.
        int n = 10;
        x = 0;
        do{
            x++;
        }while(x * x < c);
        for(i=0;i<n;i++) {
            x = (x + c/x)/2;
        }
        return x;
    }

    /**
     * 数値にカンマを挿入する
     * @param num 入力値
     * @return カンマが挿入された文字列
     */
    public static string commaSeparate(long value) {
        // Groups digits from the right in threes and puts the sign back afterwards; -1234567 gives
        // "-1,234,567".
        bool isMinus = value < 0;
        if(isMinus) {
            value = -value;
        }

        string _str = string.Empty + value;
        string _commaed = string.Empty;
        int _cnt = 0;
        for(int index = _str.Length-1; index >= 0; index--) {
            if(_cnt > 0 && _cnt%3 == 0) {
                _commaed = ',' + _commaed;
            }
            _commaed = _str[index] + _commaed;
            _cnt++;
        }
        if(isMinus) {
            _commaed = "-" + _commaed;
        }
        return _commaed;
    }

    /**
     * 文字列の置き換えを行う
     * @param value 置き換えるもとの値
     * @param args 置き換え後の値
     * @return 置き換えた後の文字列
     */
    public static string replace(string value, string args) {
        // args is tab-separated and the i-th part replaces every "<i>" marker; "HP <0>/<1>" with
        // "12\t30" gives "HP 12/30". Parts are trimmed by split.
        string[] param = split(args, "\t");
        for(int i = 0; i < param.Length; i++) {
            value = replace(value, "<" + i + ">", param[i]);
        }
        return value;
    }

    /**
     * 文字列の置き換えを行う
     * @param value 置き換えるもとの値
     * @param oldStr 置き換える前の文字列
     * @param newStr 置き換え後の文字列
     * @return 置き換えた後の文字列
     */
    public static string replace(string value, string oldStr, string newStr) {
        for(;;) {
            // Each pass searches from the start of the current string, so text inserted by a
            // replacement is searched again.
            int index = value.IndexOf(oldStr);
            if(index == -1) {
                break;
            }
            value = value.Substring(0, index) + newStr + value.Substring(index + oldStr.Length);
        }
        return value;
    }

    /**
     * 文字列を指定した文字列で分割し、文字列配列で返す
     * <pre>(例)
     * value="ABC:DEF:GHI:JKL"
     * zeroSkip=false
     * に対し、
     * sep=":"の場合
     * split(value, sep, zeroSkip)="ABC","DEF","GHI","JKL"
     * sep="C:",の場合
     * split(value, sep, zeroSkip)="AB","DEF:GHI:JKL"
     * </pre>
     * @param value 文字列
     * @param sep 区切り文字
     * @return 文字列配列
     */
    public static string[] split(string value, string sep) {
        // Defaults: parts are trimmed, empty parts are kept and backslash escapes are not
        // processed.
        return split(value, sep, true, false, false);
    }

    /**
     * 文字列を指定した文字列で分割し、文字列配列で返す。
     * <pre>(例)
     * value="ABC:DEF:GHI:JKL"
     * に対し、
     * sep=":"，zeroSkip=false
     * の場合： split(value, sep, zeroSkip)="ABC","DEF","GHI","JKL"
     * sep=":"，zeroSkip=false
     * の場合： split(value, sep, zeroSkip)="ABC","DEF","GHI","JKL"
     * sep="C:",zeroSkip=false
     * の場合： split(value, sep, zeroSkip)="AB","DEF:GHI:JKL"
     * </pre>
     * @param value 文字列
     * @param sep 区切り文字
     * @param zeroSkip true=文字列の長さ0の要素はスキップ、false=長さ0の要素もスキップしない。
     * @return 文字列配列
     */
    public static string[] split(string value, string sep, bool zeroSkip) {
        // Trims parts and skips escape handling; zeroSkip decides whether empty parts are dropped.
        return split(value, sep, true, zeroSkip, false);
    }

    /**
     * 文字列を指定した文字列で分割し、文字列配列で返す。
     */
    public static string[] split(string text,string sep,bool trim,bool excludeZeroLength,bool escapes)  {
        // Each separator ends a part; after the last separator the rest of the text forms the
        // final part, so an empty text still yields one empty part unless empty parts are
        // excluded.
        List< object> vec=new List< object>();
        int start=0;
        string buffer=string.Empty;
        while(true) {
            int index=text.IndexOf(sep, start);
            if(index==-1) {
                buffer+=text.Substring(start);
            }else {
                if (escapes) {
                    bool match = true;
                    //エスケープ処理
                    for (int i = index - 1; i >= start; i--) {
                        if (text[i] == '\\') {
                            match = !match;
                        }
                        else {
                            break;
                        }
                    }
                    if (!match) {
                        // Keeps the text before the escaping backslash plus the separator and
                        // keeps collecting into the same part.
                        buffer += text.Substring(start, index - 1 - start) + sep;
                        start = index + sep.Length;
                        continue;
                    }
                }
                buffer += text.Substring(start, index - start);
                start=index+sep.Length;
            }
            if (escapes) {
                // Escape sequences are decoded before trimming, so a decoded tab or newline at
                // either end is trimmed away.
                buffer = escape(buffer);
            }
            if(trim) {
                buffer=buffer.Trim();
            }
            if(!excludeZeroLength || buffer.Length>0) {
                vec.Add(buffer);
            }
            buffer=string.Empty;
            if(index==-1) {
                break;
            }
        }

        string[] array=new string[vec.Count];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = (string)vec[i];
        }
        return array;
    }

    public static string escape(string text)  {
        StringBuilder buf=new StringBuilder();
        // Decodes \\, \t and \n; a backslash followed by any other character drops both ("x\qy"
        // gives "xy"), and a trailing lone backslash is dropped.
        for(int i=0;i<text.Length;) {
            int index=text.IndexOf('\\', i);
            if(index==-1) {
                buf.Append(text.Substring(i));
                break;
            }
            buf.Append(text.Substring(i, index - i));
            if (index + 1 < text.Length)
            {
                char c = text[index + 1];
                if (c == '\\') {
                    buf.Append('\\');
                }
                else if (c == 't') {
                    buf.Append('\t');
                }
                else if (c == 'n') {
                    buf.Append('\n');
                }
            }
            i = index + 2;
        }
        return buf.ToString();
    }

    /// <summary>quick sort</summary>
    /// <param name="data">対象二次元配列（現状リーグ戦順位に使用している）</param>
    /// <param name="target">対象配列要素数（0～）</param>
    /// <param name="upOrDown">TRUE：降順　FALSE：昇順</param>
    public static int[][] qSort(int[][] data, int target, bool upOrDown ) {
        int[][] sortData = null;
        // Sorts the rows in place in ascending order of column target. When upOrDown is false a
        // new outer array is returned with the rows in reverse order; when true the sorted input
        // array itself is returned. Both share the same row arrays.
        quickSort(data, 0, data.Length - 1, target);
        if ( upOrDown == false ) {
            sortData = new int[data.Length][];
            for (int i = 0; i < sortData.Length; i++) {
                sortData[i] = data[sortData.Length - i - 1];
            }
        }
        else {
            sortData = data;
        }
        return sortData;
    }

    private static int pivot(int[][] a, int i, int j , int target ) {
        // Returns the index of the larger of the first two distinct keys in a[i..j], or -1 when
        // all keys there are equal and nothing needs sorting.
        int k = i + 1;
        while (k <= j && a[i][target] == a[k][target]) {k++;}
        if (k > j) {return -1;}
        if (a[i][target] >= a[k][target]) {return i;}
        return k;
    }

    private static int partition(int[][] a, int i, int j, int x, int target) {
        // Moves rows with a key below x to the left and returns the first index of the part
        // holding keys >= x; keys [3,1,2] with x 3 become [2,1,3] and 2 is returned.
        int l = i;
        int r = j;
        while (l <= r) {
            while (l <= j && a[l][target] < x) {l++;}
            while (r >= i && a[r][target] >= x) {r--;}
            if (l > r) {break;}
            int[] tmp = a[l];
            a[l] = a[r];
            a[r] = tmp;
        }
        return l;
    }

    private static void quickSort(int[][] a, int i, int j, int target ) {
        //もうこれ以上
        if (i == j) {
            return;
        }

        int p = pivot(a, i, j, target);
        if (p != -1) {
            // Because the pivot is the larger of two distinct keys, both parts are non-empty, so
            // each recursion works on a smaller range.
            int k = partition(a, i, j, a[p][target], target);
            quickSort(a, i, k - 1, target);
            quickSort(a, k, j, target);
        }
    }

    /// <summary>
    /// MyCanvas.getRand(int,int)を改善したもの。
    /// range1,から range2 で乱数生成を行う（ただし重複なし）
    /// </summary>
    /// <param name="range1"></param>
    /// <param name="range2"></param>
    public int[] getRangeRandArray(int range1, int range2)
    {
        // Equal bounds give null; otherwise the method tries to return every integer between the
        // bounds once in random order.
        if (range1 == range2)
        {
            return null;
        }

        int absValueRange1 = range1;
        int absValueRange2 = range2;
        if (absValueRange1 < 0)
        {
            absValueRange1 = absValueRange1 * -1;
        }
        if (absValueRange2 < 0)
        {
            absValueRange2 = absValueRange2 * -1;
        }
        // MaxRange + 1 is the count of integers between the bounds, e.g. -2..3 gives 5 + 1 = 6 and
        // 1..3 gives 2 + 1 = 3.
        int MaxRange = absValueRange1 + absValueRange2;
        if ((0 < range1 && 0 < range2) || (range1 < 0 && range2 < 0))
        {
            if (absValueRange1 < absValueRange2)
            {
                MaxRange = absValueRange2 - absValueRange1;
            }
            else
            {
                MaxRange = absValueRange1 - absValueRange2;
            }
        }
        int[] allData = new int[MaxRange + 1];
        int[] retData = new int[MaxRange + 1];
        int maxDataIndex = 0;
        if (range1 < range2)
        {
            // One below the lower bound; it marks a slot in allData as already drawn.
            maxDataIndex = range1 - 1;
        }
        else
        {
            maxDataIndex = range2 - 1;
        }
        int allDataIndex = 0;
        if (range1 < range2)
        {
            // allData holds every integer from the lower to the upper bound in order.
            for (int indexTemp = range1; indexTemp <= range2; indexTemp++)
            {
                allData[allDataIndex] = indexTemp;
                allDataIndex++;
            }
        }
        else
        {
            for (int indexTemp = range2; indexTemp <= range1; indexTemp++)
            {
                allData[allDataIndex] = indexTemp;
                allDataIndex++;
            }
        }

        allDataIndex = 0;
        if (range1 < range2 && 0 < range2)
        {
            range2 = range2 + 1;
        }
        if (range2 < range1 && 0 < range1)
        {
            range1 = range1 + 1;
        }

        while (true)
        {
            // Each draw is looked up in allData; a value not yet taken is copied into retData and
            // its slot set to the marker, and the loop ends once retData is full.
            int rValue = getRand(range1, range2);
            int searchIndex = 0;
            for (int i = 0; i < allData.Length; i++)
            {
                if (rValue == allData[i])
                {
                    searchIndex = i;
                    break;
                }
            }

            // 該当するデータ番号を退避
            if (allData[searchIndex] != maxDataIndex)
            {
                retData[allDataIndex] = allData[searchIndex];
                // 該当データを最大値に入れ替え
                allData[searchIndex] = maxDataIndex;
                allDataIndex++;
            }

            // 全てのデータを抽出した場合
            if (allDataIndex >= allData.Length)
            {
                break;
            }
        }
        return retData;
    }

    /** 
     * surfaceManagerのセットアップを行う。
     */
    public void setSurfaceManager(mySystem.surface.SurfaceManagerBase surfaceManager) {
        // Stored for the key handlers; pass null to stop their notifications.
        surfaceManager_ = surfaceManager;
    }

    public mySystem.surface.SurfaceManagerBase getSurfaceManager() {
        return surfaceManager_;
    }

    /**
     * MyCanvas.getWidth()の代用メソッドです
     * 何かの事情があって、getWidthだけでは管理しきれない場合はこれを使ってください
     */
    public int getWidth2() {
        // Size taken from the current application rather than from this canvas.
        IApplication app = IApplication.getCurrentApp();
        return app.getWidth();
    }


    /**
     * MyCanvas.getHeight()の代用メソッドです
     * 何かの事情があって、getHeightだけでは管理しきれない場合はこれを使ってください
     */
    public int getHeight2() {
        IApplication app = IApplication.getCurrentApp();
        return app.getHeight();
    }

    /**
     * 端末のバイブレーターを起動・停止する
     * @param on true=起動／false=停止
     */
    public static void vibrator(bool on){
    }

    //バックライトを起動・停止する機能
    public static void backLight(bool on) {
    }

    /**
     * ブラウザを起動する
     * @param url
     * @return
     */
    public static bool openBrowser(string url) {
        // Returns true when OpenURL raises no exception; a failure is logged only when
        // Config.PRINT is set and then false is returned.
        try {
            IApplication app = IApplication.getCurrentApp();
            UnityEngine.Application.OpenURL(url);
            return true;
        }
        catch (System.Exception) {
            if (Config.PRINT) {
                Log.println("启动浏览器失败了。" + url);
            }
        }
        return false;
    }

    public void updateSoftLabel() {
    }

    public Graphics beginPaint() {
        // Passes the cached graphics_; the first call fetches it with getGraphics and later calls
        // return the cached object.
        return beginPaint(graphics_);
    }

    public Graphics beginPaint(Graphics g) {
        // With a null argument a Graphics is fetched and cached only while nothing is cached yet;
        // once graphics_ is set, a null argument returns null.
        if (g == null) {
            if(graphics_!=null) {
                return null;
            }
            if (graphics_ == null) {
                graphics_ = getGraphics();
            }
            g = graphics_;
        }
        return g;
    }
    public void endPaint() {
        endPaint(graphics_);
    }

    public void endPaint(Graphics g) {

    }
    //メインからブロックでIMEを呼ぶ
    public string imeOnBlock(string text, int displayMode, int inputMode) {
        IApplication app = IApplication.getCurrentApp();
        // Returns the stored imeText_, which starts as null; the arguments are not read.
        return imeText_;
    }

    public void drawTextButton(Graphics g,string text,int x,int y,int w,int h,int rectColor,int fillColor,int textColor,int key) {
        drawBoxText(g,text,x,y,w,h,rectColor,fillColor,textColor);
        // Draws the button, then registers a touch area at the offset-adjusted position, with the
        // key value combined with 65536 and the given margins.
        GameView.addTouch(g, 4, x + drawOffsetPos_x, y + drawOffsetPos_y, w, h, 65536 | key, mySystem.surface.TouchOption.create().margin(20, 20, 20, 10));
    }

    public void drawBoxText(Graphics g,string text,int x,int y,int w,int h,int rectColor,int fillColor,int textColor) {
        drawBox(g,x,y,w,h,rectColor,fillColor);
        setColor(g,textColor);
        // Subtracts fontOffset_ because drawStringAnchor adds it back, which leaves the text
        // anchored at the box's center.
        drawStringAnchor(g,text,x+w/2,y+h/2-fontOffset_,Graphics.ANCHOR_CENTER|Graphics.ANCHOR_MIDDLE);
    }
    
    public void drawBox(Graphics g,int x,int y,int w,int h,int rectColor,int fillColor) {
        setColor(g,rectColor);
        drawRect(g,x,y,w,h);
        setColor(g,fillColor);
        // The fill is inset by one pixel on each side so it does not cover the outline drawn just
        // before it.
        fillRect(g,x+1,y+1,w-2,h-2);
    }
}

}
