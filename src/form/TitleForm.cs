/*
 * Runs the title screen: it loads the title images, animates the background scene, and handles the
 * start, high-score and web buttons, the save-slot picker and the new-game, continue and delete
 * flows. init loads resources and resets state. Each frame, update calls main, which advances
 * counters and animations, reads keys and dialog results, and switches mode through titleExeNum_.
 * draw then renders the current mode and registers touch areas. onTouchEvent and the
 * get/setTouchValue overrides turn those touches into button states, effects and cursor values.
 * The fields that main writes (frame counters, mode, cursor and button states) are what _draw and
 * onTouchEvent read.
 */
using System;
using bririlin.unity.form;
using mySystem.common;
using mySystem.graph;
using mySystem.io;
using mySystem.resource;
using mySystem.surface;
using mySystem.ui;
using mySystem.util;
using appli.panel;
using appli.resource;
using appli.surface;
using Application = UnityEngine.Application;
using RuntimePlatform = UnityEngine.RuntimePlatform;

namespace form
{
	/**
	 * タイトル画面
	 */
	public class TitleForm : MyFormBase
	{
		/// <summary>
		/// Shared application data, fetched in init; used here for title images, sound and system
		/// settings.
		/// </summary>
		AppData ap_;

		/// <summary>
		/// Indexes into buttonStates_ and buttonBrightnesses_; BUTTON_END is the array length.
		/// </summary>
		private static readonly int BUTTON_START = 0;
		private static readonly int BUTTON_L = 1;
		private static readonly int BUTTON_R = 2;
		private static readonly int BUTTON_END = 3;

		/// <summary>
		/// A pressed button dims toward 128 and a released one brightens back to 255 (see
		/// updateButtons).
		/// </summary>
		private static readonly int BUTTON_STATE_NONE = 0;
		private static readonly int BUTTON_STATE_PRESS = 1;

		/// <summary>
		/// Row indexes into TEXTURES, passed to drawImage.
		/// </summary>
		private static readonly int TEX_BACK = 0;
		private static readonly int TEX_START_BUTTON = 1;
		private static readonly int TEX_ICON_KAIROKUN = 2;
		private static readonly int TEX_ICON_TREE = 3;
		private static readonly int TEX_ICON_FISH_RED = 4;
		private static readonly int TEX_ICON_FISH_BLUE = 5;
		private static readonly int TEX_BUTTON_R = 6;
		private static readonly int TEX_BUTTON_L = 7;
		private static readonly int TEX_LOGO = 8;
		/// <summary>
		/// Each row is an image index, an x and y draw offset, a source u and v, and a width and
		/// height, read through the T_* indexes below.
		/// </summary>
		private static readonly int[][] TEXTURES = {
			new int[] { AppData.TITLE_IMA_TITLE, 0, 0, 0, 0, 240, 480 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 0, 0, 152, 74 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 155, 0, 19, 15 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 175, 0, 19, 15 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 194, 0, 19, 15 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 213, 0, 19, 15 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 155, 16, 78, 29 },
			new int[] { AppData.TITLE_IMA_SET, 0, 0, 155, 45, 78, 29 },
			new int[] { AppData.TITLE_IMA_LOGO, 0, 0, 0, 0, 232, 135 },
		};

		/// <summary>
		/// Column indexes shared by TEXTURES rows and ANIMES frames.
		/// </summary>
		protected static readonly int T_IMG = 0;
		protected static readonly int T_X = 1;
		protected static readonly int T_Y = 2;
		protected static readonly int T_U = 3;
		protected static readonly int T_V = 4;
		protected static readonly int T_W = 5;
		protected static readonly int T_H = 6;

		/// <summary>
		/// Row indexes into ANIMES; ANIM_END is the number of animations and sizes animFrames_ and
		/// animWaits_.
		/// </summary>
		private static readonly int ANIM_ANGLER = 0;
		private static readonly int ANIM_CHICKEN = 1;
		private static readonly int ANIM_KUMAX = 2;
		private static readonly int ANIM_FISH = 3;
		private static readonly int ANIM_END = 4;
		/// <summary>
		/// Each animation is a list of frames laid out like a TEXTURES row plus a wait count at
		/// A_WAIT. The fish's last frame has image index -1, which drawAnim skips, so the fish
		/// vanishes for 100 ticks after its four 4-tick frames.
		/// </summary>
		private static readonly int[][][] ANIMES = {
			new int[][] { new int[] { AppData.TITLE_IMA_CHARA, -8, -25, 0, 0, 91, 43, 10 }, new int[] { AppData.TITLE_IMA_CHARA, -8, -25, 0, 43, 91, 43, 10 }, },
			new int[][] { new int[] { AppData.TITLE_IMA_CHARA, -9, -18, 91, 0, 17, 19, 10 }, new int[] { AppData.TITLE_IMA_CHARA, -9, -18, 91, 19, 17, 19, 10 }, },
			new int[][] { new int[] { AppData.TITLE_IMA_CHARA, -9, -25, 91, 38, 17, 25, 10 }, new int[] { AppData.TITLE_IMA_CHARA, -9, -25, 91, 63, 17, 25, 10 }, },
			new int[][] { new int[] { AppData.TITLE_IMA_CHARA, -21, -14, 0, 88, 27, 16, 4 }, new int[] { AppData.TITLE_IMA_CHARA, -21, -14, 27, 88, 27, 16, 4 }, new int[] { AppData.TITLE_IMA_CHARA, -21, -14, 54, 88, 27, 16, 4 }, new int[] { AppData.TITLE_IMA_CHARA, -21, -14, 81, 88, 27, 16, 4 }, new int[] { -1, 0, 0, 0, 0, 0, 0, 100 }, },
		};
		/// <summary>
		/// Column of an animation frame that holds how many main ticks the frame stays on screen.
		/// </summary>
		protected static readonly int A_WAIT = 7;

		/// <summary>
		/// Touch type codes live in the upper 16 bits and an index in the lower bits, so
		/// TOUCH_TYPE_SAVE | 1 is 0x20001; get/setTouchValue mask off the index.
		/// </summary>
		private const int TOUCH_TYPE_SAVE = 0x20000;
		private const int TOUCH_TYPE_MENU = 0x30000;

		/// <summary>
		/// Current frame index of each animation; it starts at 0 for every animation.
		/// </summary>
		int[] animFrames_ = new int[ANIM_END];
		/// <summary>
		/// Ticks left before each animation moves to its next frame; seeded from frame 0 in
		/// initAnimes.
		/// </summary>
		int[] animWaits_ = new int[ANIM_END];

		/// <summary>
		/// Values of titleExeNum_, the mode main branches on.
		/// </summary>
		private static readonly int TITLE_PRO_SELECT = 0;
		public static readonly int TITLE_PRO_SAVE_SLOT = 1;
		private static readonly int TITLE_PRO_NETRANK = 2;
		private static readonly int TITLE_PRO_GO_SITE = 3;
		private static readonly int TITEL_PRO_ERR = 4;
		public int titleExeNum_ = TITLE_PRO_SELECT;	//タイトル画面モード
		/// <summary>
		/// Mode that the error mode returns to when select is pressed.
		/// </summary>
		private int titleOldExeNum_ = -99;

		/// <summary>
		/// Tick counter wrapped by modulo in main; drives blinking cursors and icon wobble.
		/// </summary>
		private int frame_;
		/// <summary>
		/// Intro counter that stops at 80; below 75 the logo and buttons are hidden and the scene
		/// is still easing in.
		/// </summary>
		private int frame2_;

		private int[] buttonStates_;
		private int[] buttonBrightnesses_;

		/// <summary>
		/// Time the web button was pressed, in milliseconds, or 0 when no long press is being
		/// timed.
		/// </summary>
		private long webTouchBegin_;

		public TitleForm() : base(AppData.FORMID_TITLE) {
		}

		/// <summary>
		/// Dialog pushed by the save-slot screen; main reads its result on the next pass with it
		/// set, then clears it.
		/// </summary>
		private SubForm dialog_;	//画面

		/// <summary>
		/// 0 selects the interrupted (auto) save row, 1 the manual save row.
		/// </summary>
		private int selectSaveType_;
		/// <summary>
		/// Save page, 0 or 1; added to the AUTO1 and SAVE1 base indexes to pick a slot.
		/// </summary>
		private int selectSave_;

		public string newGameName_;

		public int newGameFrame1_;
		public int newGameFrame2_;

		/// <summary>
		/// Whether the save screen shows its start-over and delete buttons; set and cleared in
		/// main, read in _draw.
		/// </summary>
		private bool drawSubButton_;

		private int titleSelectFocus_;

		private static string[] titleSelectStr;

		private NameInputPanel titlePanel;

		private string ver_;

		/// <summary>
		/// Resets all title state. The resource load must come before anything draws, because
		/// drawImage and drawAnim index the images that loadResource stores.
		/// </summary>
		public override bool init()
		{
			base.init();

			// アプリデータのクラスのインスタンスを生成
			ap_ = AppData.getInstance();

			gc_ = MyCanvas.getInstance();
			loadResource();

			newGameName_ = LT("健康自然公园") + (char)0x08;

			titleExeNum_ = TITLE_PRO_SELECT;
			titleSelectFocus_ = 0;

			// Opens the save picker on the page that was last in use.
			selectSave_ = apdat_.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE];
			//カーソル位置0:オートセーブ スタートボタンフラグ
			selectSaveType_ = 1;

			frame_ = 0;
			frame2_ = 0;

			NetRank.init();
			// Decrements a stored counter on every title entry; when it reaches 0 or less, a
			// registration sample starts, and main polls it until its update returns true.
			if (--ap_.systemSettingInfo_[AppData.SYSTEM_NEXT_REGIST_CHECK_NUM] <= 0) {
				regist_ = new NetRank.RegistSample();
				regist_.start();
			}

			// Menu labels come from one comma-separated string-table entry.
			titleSelectStr = MyCanvas.split(AppData.STRTBL[AppData.STR_TITLE_MENUS], ",", false, false, false);
			setSoftLabel(AppData.softLabels_[AppData.SOFT_SITE], AppData.softLabels_[AppData.SOFT_NONE]);

			initAnimes();
			initButtons();

			return true;
		}

		/// <summary>
		/// Reads the title resource archive from the record store, loads every image listed in its
		/// readFileList.txt, and hands the array to AppData, where drawImage reads it by index.
		/// </summary>
		void loadResource()
		{
			JarInflater jar = new JarInflater(RecordStore.readRecord(AppData.RS_RESOURCE, AppData.RSRES_TITLE));
			string[] fileList = StringUtil.loadStringArray(jar, "readFileList.txt", true);
			ap_.setTitleImg(MyConnection.loadImageArray(jar, fileList));
			jar.close();
			jar = null;
		}

		/// <summary>
		/// Seeds each animation's countdown with the wait of its first frame so frame 0 lasts its
		/// full time.
		/// </summary>
		void initAnimes()
		{
			for (int i = 0; i < animWaits_.Length; i++) {
				animWaits_[i] = ANIMES[i][0][A_WAIT];
			}
		}

		/// <summary>
		/// Every button starts released and at full brightness 255.
		/// </summary>
		void initButtons()
		{
			buttonStates_ = new int[BUTTON_END];
			buttonBrightnesses_ = new int[BUTTON_END];
			for (int i = 0; i < buttonStates_.Length; i++) {
				buttonStates_[i] = BUTTON_STATE_NONE;
				buttonBrightnesses_[i] = 255;
			}
		}


		/// <summary>
		/// Wraps titleSelectFocus_ so TOUCH_TYPE_MENU touches read and write the menu cursor.
		/// </summary>
		private int selMenu_ {
			get {
				return titleSelectFocus_;
			}
			set {
				titleSelectFocus_ = value;
			}
		}

		/// <summary>
		/// Runs one frame of logic. Form changes made inside main go through push or
		/// changeCurrentForm directly, besides the id check here.
		/// </summary>
		public override bool update()
		{
			base.update();

			int nextForm = main(0);
			// 次のフォームIDが、現在と異なる場合は遷移する
			if (nextForm != id_) {
				// フォームマネージャにフォーム遷移要求をする
				formMan_.changeCurrentForm(gc_.forms_[nextForm]);
			}

			return true;
		}

		int logoCount_;
		NetRank.RegistSample regist_;

		/// <summary>
		/// One logic tick: advance counters, animations, button fades and the background
		/// registration, keep the title BGM playing, then handle input for the current mode.
		/// </summary>
		public int main(int count)
		{
			// The modulo keeps the counter from overflowing: at int.MaxValue - 1 it becomes
			// int.MaxValue % int.MaxValue, which is 0.
			frame_ = (frame_ + 1) % int.MaxValue;

			// Stops at 80, where the intro easing in _draw ends.
			frame2_++;
			if (frame2_ > 80) {
				frame2_ = 80;
			}

			updateAnimes();
			updateButtons();
			if (regist_ != null && regist_.update()) {
				regist_ = null;
			}
			ap_.sndManager.playBgm(AppData.BGM_TITLE, true);
			// Mode 0: the main title menu.
			if (titleExeNum_ == TITLE_PRO_SELECT) {
				gc_.setSoftLabel(AppData.STRTBL[AppData.STR_SOFT_SITE], string.Empty);

				//タイトル画面開始操作待ち
				if (frame2_ < 75) {
					//クリックしたら飛ばす
					if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT)) {
						// Pressing select during the intro jumps straight to the point where the
						// logo and buttons show.
						frame2_ = 75;
					} else {
						return getMyNum();
					}
				} else {
					// Select opens the save-slot picker; soft key 1 opens the high-score form and
					// soft key 2 opens the site in the browser.
					if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT)) {
						gc_.setSoftLabel(string.Empty, AppData.softLabels_[AppData.SOFT_MODORU]);
						titleExeNum_ = titleSelectFocus_ + 1;
						titleExeNum_ = TITLE_PRO_SAVE_SLOT;
						return getMyNum();
					} else if (gc_.checkKeyPulse(MyCanvas.KEY_SOFT_1)) {
						gc_.setSoftLabel(string.Empty, string.Empty);
						titleExeNum_ = TITLE_PRO_SELECT;
						push(new RankForm());
					} else if (gc_.checkKeyPulse(MyCanvas.KEY_SOFT_2)) {
						gc_.setSoftLabel(string.Empty, string.Empty);
						MyCanvas.openBrowser(Config.URL_SITE);
					}
				}
			} else if (titleExeNum_ == TITLE_PRO_SAVE_SLOT) {
				gc_.setSoftLabel(string.Empty, AppData.softLabels_[AppData.SOFT_MODORU]);

				// Key repeat lets a held key keep moving the cursor.
				bool left = canvas_.checkKeyRepeat(MyCanvas.KEY_LEFT);
				bool right = canvas_.checkKeyRepeat(MyCanvas.KEY_RIGHT);
				bool up = canvas_.checkKeyRepeat(MyCanvas.KEY_UP);
				bool down = canvas_.checkKeyRepeat(MyCanvas.KEY_DOWN);

				if (left) {
					// Adding 2 before the modulo keeps the result positive: page 0 minus 1 is (−1
					// + 2) % 2 = 1, so both axes wrap between the two values.
					selectSave_ = ((selectSave_ - 1) + 2) % 2;
				}
				if (right) {
					selectSave_ = ((selectSave_ + 1) + 2) % 2;
				}
				if (up) {
					selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;
				}
				if (down) {
					selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;
				}

				// An empty auto row (date -1) cannot stay selected, so the cursor falls back to
				// the manual row.
				if (selectSaveType_ == 0 && apdat_.sysSave_.ints[AppData.SYSSAVEI_AUTO1_DATE + selectSave_] == -1) {
					selectSaveType_ = 1;
				}

				bool osakiMarker = GameView.checkMarker(10, TOUCH_TYPE_SAVE | 1);
				if (!drawSubButton_) {
					drawSubButton_ = osakiMarker;
				}
				// The sub buttons are hidden after any cursor move, while the auto row is
				// selected, on key 3, or when there is no marker, no touch and neither sub button
				// is held.
				if (left || right || up || down || selectSaveType_ == 0 || canvas_.checkKeyPulse(MyCanvas.KEY_3) || (!osakiMarker && !view_.isTouch() && !view_.checkTouch(4, GameView.FLAG_RIGHT | GameView.KEYID_1) && !view_.checkTouch(4, GameView.FLAG_RIGHT | GameView.KEYID_2))) {
					drawSubButton_ = false;
				}

				// A dialog left from an earlier frame is answered here: id 99 is the overwrite
				// question and starts a new game, id 98 is the delete question and clears the
				// slot. Any other answer just closes it.
				if (dialog_ != null) {
					if (dialog_.dialogId_ == 99) {
						if (dialog_.result_ == AppData.YES) {
							newGame();
						}
					} else if (dialog_.dialogId_ == 98) {
						if (dialog_.result_ == AppData.YES) {
							deleteGame();
						}
					}
					dialog_ = null;

					return getMyNum();
				}

				// A slot with a stored date continues; an empty one starts a new game in it.
				if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT)) {
					//決定
					if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] != -1) {
						//つづきから
						continueGame();
						return getMyNum();
					} else {
						//開始
						newGame();
						return getMyNum();
					}
				} else if (canvas_.checkKeyPulse(MyCanvas.KEY_1)) {
					// Key 1 asks before overwriting the slot with a new game, key 2 before
					// deleting it; the answer is handled on a later pass through the dialog_
					// branch above.
					dialog_ = SubForm.makeDialog("覆盖刚才的\n数据", SubForm.BUTTONSTR_HAI_IIE, 1);
					dialog_.dialogId_ = 99;

					push(dialog_);

					return getMyNum();
				} else if (canvas_.checkKeyPulse(MyCanvas.KEY_2)) {
					dialog_ = SubForm.makeDialog("刚才的记录数据\n将会消失", SubForm.BUTTONSTR_HAI_IIE, 1);
					dialog_.dialogId_ = 98;

					push(dialog_);

					return getMyNum();
				}
				if (apdat_.isPushSoftLabel(AppData.SOFT_MODORU)) {
					titleExeNum_ = TITLE_PRO_SELECT;
				}
			} else if (titleExeNum_ == TITLE_PRO_NETRANK) {
				titleExeNum_ = TITLE_PRO_SELECT;
			} else if (titleExeNum_ == TITLE_PRO_GO_SITE) {
				// Stays in site mode until the system menu routine reports it is done.
				if (ap_.systemMenuPro()) {
					titleExeNum_ = TITLE_PRO_SELECT;
				}
			} else if (titleExeNum_ == TITEL_PRO_ERR && gc_.getKeyD(MyCanvas.KEY_SELECT)) {
				titleExeNum_ = titleOldExeNum_;
			}

			return getMyNum();
		}

		/// <summary>
		/// Loads the selected slot and switches to the game form. A failed load clears the save,
		/// logs, and shows a failure dialog, leaving the title screen active.
		/// </summary>
		void continueGame()
		{
			if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] != -1) {
				try {
					// ソフトキーを変更
					canvas_.setSoftLabel(string.Empty, string.Empty);
					canvas_.updateSoftLabel();

					// AppData is reset and its game data cleared before loading, so nothing from
					// an earlier session mixes into the loaded save.
					apdat_.init();
					apdat_.initGameData();

					// The second argument is true when the auto row is the one being loaded.
					apdat_.loadGame(selectSave_, (selectSaveType_ == 0));

					ap_.sndManager.stopBgm();

					apdat_.frmGame_ = new GameForm();
					formMan_.changeCurrentForm(apdat_.frmGame_);
				} catch (Exception e) {
					apdat_.save_ = null;
					if (Config.PRINT)
						Log.println(e);
					formMan_.push(SubForm.makeDialog("读取失败"));
				}
			} else {
				formMan_.push(SubForm.makeDialog("没有记录数据"));
			}
		}


		/// <summary>
		/// Asks for a park name and starts a new game in the selected page's slot. A null name
		/// means the input was cancelled, and nothing starts.
		/// </summary>
		void newGame()
		{
			try
			{
				string str = null;

				setSoftLabel(string.Empty, string.Empty);
				canvas_.updateSoftLabel();

				// Only iOS and Android show the native name panel, prefilled with the last name;
				// other platforms use a fixed name.
				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					try
					{
						BririlinPlugin.MainPanel panel = new BririlinPlugin.MainPanel("观光地的名字", newGameName_);
						str = panel.show();
					}
					finally
					{
						// Restores the soft labels whether the panel returns or throws.
						setSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[AppData.SOFT_MODORU]);
					}
				}
				else
				{
					str = "健康自然公园";
				}

				if (str == null)
				{
					return;
				}

				newGameName_ = str;

				apdat_.newGame(selectSave_, newGameName_);
			}
			catch (Exception e)
			{
				apdat_.save_ = null;

				if (Config.PRINT)
				{
					Log.println(e);
				}

				apdat_.save_ = null;

				push(SubForm.makeDialog("开始游戏失败"));

				return;
			}

			// Reached only after newGame succeeded; the failure path returns earlier.
			apdat_.frmGame_ = new GameForm();
			formMan_.changeCurrentForm(apdat_.frmGame_);
		}

		/// <summary>
		/// Marks the selected slot empty, persists the system save, then blanks the slot's own
		/// record. A failure saving the system data is logged and the record is still overwritten.
		/// </summary>
		void deleteGame()
		{
			apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] = -1;

			try {
				apdat_.saveSystem();
			} catch (Exception ex) {
				Log.println(ex);
			}

			RecordStore.writeRecord(AppData.RS_SYSTEM, (selectSaveType_ == 0 ? AppData.RSSYS_AUTO1 : AppData.RSSYS_SAVE1) + selectSave_, new byte[0]);
		}

		void updateAnimes()
		{
			for (int i = 0; i < ANIM_END; i++) {
				animFrame(i);
			}
		}

		/// <summary>
		/// Moves each button's brightness one step: pressed buttons fall 20 per tick to a floor of
		/// 128, so from 255 they reach the floor after 7 ticks; released buttons rise 40 per tick,
		/// so from 128 they are back at 255 after 4 ticks (128, 168, 208, 248, then clamped).
		/// </summary>
		void updateButtons()
		{
			for (int i = 0; i < BUTTON_END; i++) {
				if (buttonStates_[i] == BUTTON_STATE_NONE) {
					buttonBrightnesses_[i] += 40;
					if (buttonBrightnesses_[i] > 255) {
						buttonBrightnesses_[i] = 255;
					}
				} else if (buttonStates_[i] == BUTTON_STATE_PRESS) {
					buttonBrightnesses_[i] -= 20;
					if (buttonBrightnesses_[i] < 128) {
						buttonBrightnesses_[i] = 128;
					}
				}
			}
		}

		/// <summary>
		/// Exceptions from drawing are logged and then rethrown to the caller.
		/// </summary>
		public override void draw(Graphics g)
		{
			base.draw(g);

			try {
				_draw(g, 0);
			} catch (Exception e) {
				Log.println(e);

				throw e;
			}
		}

		/// <summary>
		/// Draws the scene and the overlay for the current mode and registers the touch areas that
		/// onTouchEvent and get/setTouchValue respond to.
		/// </summary>
		void _draw(Graphics g, int frameCount)
		{
			int w = view_.getGameWidth();
			int h = view_.getGameHeight();

			Image img = ap_.getTitleImg(AppData.TITLE_IMA_TITLE);

			// Vertical offset eased by Graph.easing from the image's extra height toward 0 as
			// frame2_ advances, so the background slides into place during the intro.
			int y = Graph.easing(img.getHeight() - h, 0, 60, frame2_, 80);

			drawImage(g, 0, y + h - TEXTURES[TEX_BACK][T_H], TEX_BACK);

			drawAnim(g, 16, y + h - 93, ANIM_ANGLER);
			drawAnim(g, 123, y + h - 47, ANIM_CHICKEN);
			drawAnim(g, 206, y + h - 94, ANIM_KUMAX);
			drawAnim(g, 158, y + h - 79, ANIM_FISH);

			// White overlay whose alpha is eased from 255 toward 0 over the same intro, fading the
			// scene in; it is not drawn once alpha reaches 0.
			int alpha = Graph.easing(255, 0, 50, frame2_, 80);
			if (alpha > 0) {
				g.setColor(255, 255, 255, alpha);
				g.fillRect(0, 0, w, h);
			}

			if (frame2_ >= 75) {
				//logo
				logoCount_++;
				// The logo bobs up and down by a small offset taken from the sine of the logo
				// counter.
				int logoOfs = 4 * MyCanvas.sin(logoCount_ * 4) / 10000;
				drawImage(g, 4, h - 344 + logoOfs, TEX_LOGO);

				//start
				drawStartButton(g);

				//最高得点
				drawButtonL(g, "最高得分", TEX_ICON_TREE);

				//web
				drawButtonR(g, "网站", TEX_ICON_KAIROKUN);
			} else {
				if (titleExeNum_ == TITLE_PRO_SELECT) {
					// During the intro in menu mode, a touch of id 2 is registered through
					// GameView.addTouch.
					GameView.addTouch(2);
				}
			}

			if (titleExeNum_ == TITLE_PRO_SAVE_SLOT) {
				// The save window is drawn only while this form is on top or a menu sub-form
				// covers it.
				if (apdat_.isTopForm(this) || (formMan_.getTopForm().getId() == AppData.FORMID_SUB && ((SubForm)formMan_.getTopForm()).isMenu())) {
					int y2 = 0;

					int[] dy = apdat_.DrawWindow(g, 198, 146, y2, "存档栏" + (selectSave_ + 1) + "/2");

					g.setOriginEnabled(true);
					// Slot contents are drawn relative to the window position returned by
					// DrawWindow; origin mode is switched off again after the slots.
					g.setOrigin(dy[0] - 21, dy[1] - 45);

					if (active()) {
						// The page arrows nudge 0–3 px on a 20-tick cycle and have wide touch
						// margins.
						GameView.addTouch(g, 1, 34 - frame_ % 20 / 5, 54, (Seb)null, 3, GameView.KEYID_LEFT, TouchOption.create().margin(120, 120, 120, 20));
						GameView.addTouch(g, 1, 203 + frame_ % 20 / 5, 54, (Seb)null, 1, GameView.KEYID_RIGHT, TouchOption.create().margin(120, 120, 120, 20));
					}

					y = y2 + 74 + 6;

					g.setColor(60, 100, 200);
					if (selectSaveType_ == 0) {
						g.drawString("从中断数据再开", 120, y - 11, Graphics.ANCHOR_CENTER);
					} else {
						g.drawString("读取记录数据", 120, y - 11, Graphics.ANCHOR_CENTER);
					}

					int x = 29;
					int slotW = 181;
					int slotH = 41;

					y += 4;

					// Row 0 is the auto save and row 1 the manual save of the current page, 47 px
					// apart.
					for (int n = 0; n < 2; n++) {
						//枠
						apdat_.DrawBox(g, x, y, x + slotW, y + slotH);
						int date = apdat_.sysSave_.ints[(n == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_];
						// An empty auto row is drawn dimmed and gets no touch area, so it cannot
						// be picked by touch.
						if (date == -1 && n == 0) {
							g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_SAVE_LOAD], x + 10 - 4, y + 15 - 2 - 10, 2, 23, 25, 20);
							g.setColor(Graphics.getColorOfRGB(30, 30, 30));
							g.drawString("无中断数据", 0 + x + slotW / 2 + 7, y + 15, Graphics.ANCHOR_CENTER);

							g.setRenderMode(Graphics.OP_ADD, 128);
							g.setColor(0, 0, 0);
							g.fillRect(x, y, slotW, slotH);
							g.setRenderMode();

							if (selectSaveType_ == n && apdat_.isTopForm(this)) {
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 7 + x + slotW - 40 - 11 + frame_ / 6 % 2, y + 21 - 4, 174, 50, 16, 10);
							}
						} else if (date == -1 && n == 1) {
							if (selectSaveType_ == n) {
								g.setColor(Graphics.getColorOfRGB(200, 200, 255));
								g.fillRect(7 + x + slotW / 2 - 36 - 5, y + 15 - 1, 82, 14);
							}

							GameView.addTouch(g, GameView.ID_LIST, x, y - 2, slotW, slotH + 2, TOUCH_TYPE_SAVE | n);

							g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_SAVE_LOAD], x + 10, y + 15 - 10, 6, 3, 16, 16);
							g.setColor(Graphics.getColorOfRGB(30, 30, 30));
							g.drawString("空存档", 0 + x + slotW / 2 + 7, y + 15, Graphics.ANCHOR_CENTER);
							if (selectSaveType_ == n && apdat_.isTopForm(this)) {
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 7 + x + slotW - 40 - 11 + frame_ / 6 % 2, y + 21 - 4, 174, 50, 16, 10);
							}
						} else {
							if (selectSaveType_ == n) {
								g.setColor(Graphics.getColorOfRGB(200, 200, 255));
								g.fillRect(7 + x + 90 - 42 - 5, y + 7 - 1, 94, 14);
							}

							// Only the manual row's touch area carries the marker flag, which main
							// checks to decide whether to show the sub buttons.
							GameView.addTouch(g, GameView.ID_LIST, x, y - 2, slotW, slotH + 2, TOUCH_TYPE_SAVE | n, TouchOption.create(n == 1 ? TouchOption.FLAG_MARKER : 0));

							if (n == 0) {
								g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_SAVE_LOAD], x + 10 - 4, y + 15 - 2 - 10, 2, 23, 25, 20);
							} else {
								g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_SAVE_LOAD], x + 10, y + 15 - 10, 6, 3, 16, 16);
							}
							g.setColor(Graphics.getColorOfRGB(30, 30, 30));
							g.drawString(apdat_.sysSave_.strs[(n == 0 ? AppData.SYSSAVES_AUTO1_NAME : AppData.SYSSAVES_SAVE1_NAME) + selectSave_], 0 + x + 90 + 7, y + 7, Graphics.ANCHOR_CENTER);
							// The date packs 4 weeks per month and 48 per year: 53 gives d = 1, m
							// = 13 − 12 = 1, ww = 1, shown as year 2, month 2, week 2.
							int d = date / 48;
							int m = (date / 4) - (date / 48 * 12);
							int ww = (date % 4);

							g.setColor(Graphics.getColorOfRGB(30, 30, 30));
							g.drawString(LF("10,,+2"), LT("<0>年<1>月<2>周", StringUtil.formatString((d + 1).ToString(), 2, ' ') + "\t" + StringUtil.formatString((m + 1).ToString(), 2, ' ', false) + "\t" + (ww + 1).ToString()), 7 + x + 70 - 72, y + 24);
							g.drawString(YEN("円", long.Parse(apdat_.sysSave_.strs[(n == 0 ? AppData.SYSSAVES_AUTO1_MONEY : AppData.SYSSAVES_SAVE1_MONEY) + selectSave_])), x + 172, y + 24, Graphics.ANCHOR_RIGHT);

							if (selectSaveType_ == n && apdat_.isTopForm(this)) {
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 7 + x + 145 - 11 + frame_ / 6 % 2, y + 12 - 4, 174, 50, 16, 10);
							}
						}

						y += 47;
					}

					y -= 2;

					g.setColor(Graphics.getColorOfRGB(125, 158, 116));
					g.drawString("请选择数据", 120, y, Graphics.ANCHOR_CENTER);

					g.setOriginEnabled(false);

					// Start-over and delete buttons, registered as right-flagged key clicks with
					// ids 1 and 2.
					if (drawSubButton_) {
						int btnY = view_.getGameHeight() - 92;

						int btnW = 70;
						int btnH = 32;

						g.setColor(255, 255, 255);

						int btnX;

						btnX = 33;
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), btnX, btnY, 0, 0, btnW, btnH);
						gc_.drawStringBold(g, "最初开始", btnX + 7, btnY + 10, Graphics.getColorOfRGB(50, 74, 132));
						GameView.addTouch(g, GameView.ID_KEYCLICK, btnX, btnY, btnW, btnH, GameView.FLAG_RIGHT | GameView.KEYID_1);

						btnX = 137;
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), btnX, btnY, 0, 0, btnW, btnH);
						gc_.drawStringBold(g, "删除", btnX + 7, btnY + 10, Graphics.getColorOfRGB(50, 74, 132));
						GameView.addTouch(g, GameView.ID_KEYCLICK, btnX, btnY, btnW, btnH, GameView.FLAG_RIGHT | GameView.KEYID_2);
					}

					// A full-screen, lowest-priority click area for key 3, so tapping anywhere
					// else reaches the key-3 check in main that hides the sub buttons.
					GameView.addTouch(g, GameView.ID_KEYCLICK, 0, 0, w, h, GameView.FLAG_RIGHT | GameView.KEYID_3, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
				}
			} else if (titleExeNum_ == TITEL_PRO_ERR) {
				AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, AppData.STRTBL[AppData.STR_MESSAGE_L], 200, 110, 1, (string[])null);

				gc_.drawString(g, AppData.STRTBL[AppData.STR_LOAD_DEKIRU_DATA], 120, 117, -1);
				gc_.drawString(g, AppData.STRTBL[AppData.STR_GA_ARIMASEN], 120, 133, -1);

				gc_.setColor(g, 175, 175, 255);
				gc_.fillRect(g, 107, 155, 26, 14);
				gc_.setColor(g, 0, 0, 0);
				gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKAI], 120, 168, -1);

				GameView.addTouch(2);
			}

			//開発用
			if (Config.DEBUG && Config.SHOW_DEBUG && !Config.PTW && !formMan_.isPause()) {
				if (ver_ == null) {
					// The version integer is split at 100 with a zero-padded minor part: 105
					// becomes "ver [1.05]".
					ver_ = "ver [" + AppData.APPLI_VERSION / 100 + "." + StringUtil.formatString((AppData.APPLI_VERSION % 100).ToString(), 2, '0') + "]";
				}
				g.setColor(Graphics.getColorOfRGB(255, 0, 0));
				g.drawString(ver_, 2, 2);
				g.drawString("DEBUG MODE", view_.getGameWidth() - 2, 2, Graphics.ANCHOR_RIGHT);
				g.drawStringBold("2015/02/24 22:33:36", view_.getGameWidth() - 2, 19, Graphics.getColorOfRGB(255, 255, 255), Graphics.ANCHOR_RIGHT);
			}

			g.clearClip();
		}

		/// <summary>
		/// Draws the start button at the brightness set by its press state, with two fish icons
		/// that shift 1 px in opposite directions every 10 ticks.
		/// </summary>
		void drawStartButton(Graphics g)
		{
			int w = view_.getGameWidth();
			int h = view_.getGameHeight();

			//StartView
			int fw = TEXTURES[TEX_START_BUTTON][T_W];
			int fh = TEXTURES[TEX_START_BUTTON][T_H];
			int x = (w - fw) / 2;
			int y = h - 211;
			g.setRenderMode(Graphics.OP_REPL, buttonBrightnesses_[BUTTON_START], 0);
			drawImage(g, x, y, TEX_START_BUTTON);
			Font font = g.getFont();
			int fontSize = font.getSize();
			// The font size is raised to 20 for the label and put back afterwards, so later text
			// keeps its earlier size.
			font.setSize(20);
			g.setFont(font);
			g.setColor(Graphics.WHITE);
			g.drawStringBold("开始", x + fw / 2, y + fh / 2 - 3, Graphics.getColorOfRGB(255, 145, 16), Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);
			font.setSize(fontSize);
			g.setFont(font);

			drawImage(g, x + 18 + frame_ / 10 % 2, y + 26, TEX_ICON_FISH_BLUE);
			drawImage(g, x + 118 - frame_ / 10 % 2, y + 26, TEX_ICON_FISH_RED);

			g.setRenderMode();

			if (titleExeNum_ == TITLE_PRO_SELECT) {
				// Id 0 with value 0 is how onTouchEvent recognises the start button.
				GameView.addTouch(g, 0, x, y, fw, fh, 0);
			}
		}

		/// <summary>
		/// Draws the left button, labelled and with an icon, and while in menu mode registers it as
		/// a soft-key-1 click.
		/// </summary>
		void drawButtonL(Graphics g, string str, int iconImgId)
		{
			int h = view_.getGameHeight();

			int x = 4;
			int y = h - 43;
			g.setRenderMode(Graphics.OP_REPL, buttonBrightnesses_[BUTTON_L], 0);
			drawImage(g, x, y, TEX_BUTTON_L);
			g.setColor(Graphics.WHITE);
			g.drawString(str, x + 29, y + 8, Graphics.ANCHOR_CENTER);
			drawImage(g, x + 55, y + 6, iconImgId);
			g.setRenderMode();

			if (titleExeNum_ == TITLE_PRO_SELECT) {
				GameView.addTouch(g, GameView.ID_KEYCLICK, x, y, TEXTURES[TEX_BUTTON_L][T_W], TEXTURES[TEX_BUTTON_L][T_H], GameView.FLAG_RIGHT | GameView.KEYID_SOFT1);
			}
		}

		/// <summary>
		/// Mirror of drawButtonL on the right edge, bound to soft key 2.
		/// </summary>
		void drawButtonR(Graphics g, string str, int iconImgId)
		{
			int w = view_.getGameWidth();
			int h = view_.getGameHeight();

			int x = w - 82;
			int y = h - 43;
			g.setRenderMode(Graphics.OP_REPL, buttonBrightnesses_[BUTTON_R], 0);
			drawImage(g, x, y, TEX_BUTTON_R);
			g.setColor(Graphics.WHITE);
			g.drawString(str, x + 49, y + 8, Graphics.ANCHOR_CENTER);
			drawImage(g, x + 6, y + 6, iconImgId);
			g.setRenderMode();

			if (titleExeNum_ == TITLE_PRO_SELECT) {
				GameView.addTouch(g, GameView.ID_KEYCLICK, x, y, TEXTURES[TEX_BUTTON_R][T_W], TEXTURES[TEX_BUTTON_R][T_H], GameView.FLAG_RIGHT | GameView.KEYID_SOFT2);
			}
		}

		/// <summary>
		/// Releases the title images loaded in init.
		/// </summary>
		public override bool finish()
		{
			AppData.disposeImg(ap_.getTitleImg());

			return true;
		}

		/// <summary>
		/// Restarts the BGM when returning to this form, if a sound manager exists.
		/// </summary>
		public override bool resume()
		{
			if(ap_.sndManager != null) {
				ap_.sndManager.replay(SoundManager.SOUND_BGM);
			}

			return true;
		}

		/// <summary>
		/// Draws one TEXTURES entry at the given position, adding the entry's own offset.
		/// </summary>
		private void drawImage(Graphics g, int x, int y, int imgId)
		{
			int[] data = TEXTURES[imgId];
			Image img = apdat_.titleImgMana_[data[T_IMG]];
			g.drawImage(img, x + data[T_X], y + data[T_Y], data[T_U], data[T_V], data[T_W], data[T_H]);
		}

		/// <summary>
		/// Counts one tick off the animation's wait; when it runs out, the animation steps to the
		/// next frame, wraps to 0 past the last frame, and reloads the wait from the new frame.
		/// </summary>
		void animFrame(int animId)
		{
			animWaits_[animId]--;
			if (animWaits_[animId] <= 0) {
				animFrames_[animId]++;
				int[][] frames = ANIMES[animId];
				if (animFrames_[animId] >= frames.Length) {
					animFrames_[animId] = 0;
				}
				animWaits_[animId] = frames[animFrames_[animId]][A_WAIT];
			}
		}

		/// <summary>
		/// Draws an animation's current frame; frames with image index -1 are deliberately left
		/// blank.
		/// </summary>
		void drawAnim(Graphics g, int x, int y, int animId)
		{
			int[][] frames = ANIMES[animId];
			int[] data = frames[animFrames_[animId]];
			if (data[T_IMG] == -1) {
				return;
			}
			Image img= apdat_.titleImgMana_[data[T_IMG]];
			g.drawImage(img, x + data[T_X], y + data[T_Y], data[T_U], data[T_V], data[T_W], data[T_H]);
		}

		/// <summary>
		/// Reads the value behind a touch type: the menu cursor for menu touches, the save row for
		/// save touches; other types go to the base form.
		/// </summary>
		public override int getTouchValue(int type, int index)
		{
			type &= unchecked((int)0xffff0000);
			switch (type) {
			case TOUCH_TYPE_MENU:
				return selMenu_;
			case TOUCH_TYPE_SAVE:
				return selectSaveType_;
			}

			return base.getTouchValue(type, index);
		}

		/// <summary>
		/// Writes a touched value back, so tapping a save row moves the selectSaveType_ cursor.
		/// </summary>
		public override void setTouchValue(int type, int value)
		{
			type &= unchecked((int)0xffff0000);
			switch (type) {
			case TOUCH_TYPE_MENU:
				selMenu_ = value;
				break;
			case TOUCH_TYPE_SAVE:
				selectSaveType_ = value;
				break;
			default:
				base.setTouchValue(type, value);
				break;
			}
		}

		/// <summary>
		/// Tracks press and release for the three title buttons, times a long press on the web
		/// button, and spawns the press effect.
		/// </summary>
		public override bool onTouchEvent(TouchEvent e)
		{
			TouchComponent c = e.component;

			int id = c.id;
			int t = e.type;
			// Keeps only the lower 16 bits, the key or index part of the component value.
			int v = c.value & 0xffff;

			//Web
			if (id == GameView.ID_KEYCLICK && v == GameView.KEYID_SOFT2) {
				if (t == TouchEvent.TYPE_CLICK) {
					canvas_.keyClick(v);
				}

				FormManager formMan_ = FormManager.getInstance();
				bririlin.unity.form.FormBase topForm = formMan_.getTopForm();
				if (t == TouchEvent.TYPE_DOWN) {
					webTouchBegin_ = java.lang.System.currentTimeMillis();
				}
				// Holding the web button for over 5 seconds and moving, while the title is the top
				// form and this is the first touch, opens SpForm and resets the right button to
				// released.
				if (t == TouchEvent.TOUCH_MOVE_E && webTouchBegin_ > 0 && view_.checkFirstTouch(id) && topForm.getId() == AppData.FORMID_TITLE && ((java.lang.System.currentTimeMillis() - webTouchBegin_) > 5000)) {
					webTouchBegin_ = 0;
					formMan_.push(new SpForm());
					buttonStates_[BUTTON_R] = BUTTON_STATE_NONE;
				}
				if (t == 10 || t == 6) {
					webTouchBegin_ = 0;
				}
			}

			// Type 0 marks a button as pressed; types 1, 3, 6 and 10 release it, and updateButtons
			// fades its brightness accordingly.
			if (t == 0) {
				if (v == GameView.KEYID_SOFT1) {
					buttonStates_[BUTTON_L] = BUTTON_STATE_PRESS;
				} else if (v == GameView.KEYID_SOFT2) {
					buttonStates_[BUTTON_R] = BUTTON_STATE_PRESS;
				} else if (id == 0 && v == 0) {
					buttonStates_[BUTTON_START] = BUTTON_STATE_PRESS;
				}
			}
			if (t == 1 || t == 6 || t == 10 || t == 3) {
				if (v == GameView.KEYID_SOFT1) {
					buttonStates_[BUTTON_L] = BUTTON_STATE_NONE;
				} else if (v == GameView.KEYID_SOFT2) {
					buttonStates_[BUTTON_R] = BUTTON_STATE_NONE;
				} else if (id == 0 && v == 0) {
					buttonStates_[BUTTON_START] = BUTTON_STATE_NONE;
				}
			}

			//エフェクト
			if (t == 0 && c.paintX != int.MaxValue) {
				int imgId;
				if (v == GameView.KEYID_SOFT1) {
					imgId = TEX_BUTTON_L;
				} else if (v == GameView.KEYID_SOFT2) {
					imgId = TEX_BUTTON_R;
				} else if (id == 0 && v == 0) {
					imgId = TEX_START_BUTTON;
				} else {
					imgId = -1;
				}

				if (imgId != -1) {
					int[] data = TEXTURES[imgId];
					Image img = apdat_.titleImgMana_[data[T_IMG]];
					float ratio = 1.0F;
					// With ratio 1.0, the source rectangle passes to the effect unscaled.
					object param = new object[] { img, new float[] { data[T_W], data[T_H], data[T_U] * ratio, data[T_V] * ratio, data[T_W] * ratio, data[T_H] * ratio } };
					TouchEffectManager effectMan = TouchEffectManager.getInstance();
					effectMan.addEffect(view_, TouchEffect.ID_BUTTON, c.paintX + data[T_X], c.paintY + data[T_Y], c, param);
				}
			}

			return true;
		}
	}
}
