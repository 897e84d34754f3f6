/*
 * Runs pop-up forms over the game or title screen: confirmation dialogs and the
 * continue/new/delete save menu, with type_ choosing the behaviour. init sets soft-key labels from
 * the configData_ row for type_ and fills the save menu; update reads keys each frame or hands the
 * save menu to updateSaveMenu; draw and _draw decide visibility and paint. Touch regions tagged
 * _SELECT_REPEAT plus an index are mapped onto select_ by getTouchValue and setTouchValue. A
 * choice goes back to the pushing form through result_, read after this form is popped.
 */
using System;
using bririlin.unity.form;
using mySystem.ui;
using mySystem.surface;
using mySystem.util;
using mySystem.common;
using appli.resource;
using appli.surface;
namespace form
{
	public class SubForm:MyFormBase
	{
		public static readonly int TYPE_TALK = 0;

		public static readonly int TYPE_DIALOG = 1;

		public static readonly int TYPE_MAIN_MENU = 2;

		public static readonly int TYPE_INFO_MENU = 3;

		public static readonly int TYPE_SYSTEM_MENU = 4;

		public static readonly int TYPE_EVENT = 5;

		public static readonly int TYPE_CONFIG = 6;

		public static readonly int TYPE_MANUAL = 7;

		public static readonly int TYPE_SAVE = 8;

		public static readonly int TYPE_NEWS = 9;

		public static readonly int TYPE_WAIT = 10;

		public static readonly int TYPE_CLEARPOINT = 11;

		public static readonly int TYPE_ENDING = 12;

		public static readonly int TYPE_NO_MYMENU = 13;

		public static readonly int TYPE_SAVE_MENU = 14;

		public static readonly int TYPE_SORT_MENU = 15;

		/// <summary>
		/// One row per TYPE_ constant, indexed by type_, so it needs sixteen rows in TYPE_ order;
		/// columns 0 and 1 are the left and right soft-label indexes init uses. For example
		/// TYPE_SYSTEM_MENU, 4, gets SOFT_SITE and SOFT_MODORU.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{new int[]{AppData.SOFT_NONE, AppData.SOFT_NONE, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 13}, new int[]{AppData.SOFT_SAVE, AppData.SOFT_MODORU, 3}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 3}, new int[]{AppData.SOFT_SITE, AppData.SOFT_MODORU, 3}, new int[]{AppData.SOFT_NONE, AppData.SOFT_NONE, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 12}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_NONE, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 0}, new int[]{AppData.SOFT_NONE, AppData.SOFT_NONE, 0}, new int[]{AppData.SOFT_NONE, AppData.SOFT_NONE, 13}, new int[]{AppData.SOFT_NONE, AppData.SOFT_MODORU, 0}, new int[]{AppData.SOFT_MODORU, AppData.SOFT_MODORU, 0}};

		/// <summary>
		/// Menu ids double as indexes into MENU_STR and are the first element of each menus_ row;
		/// MENU_CONTINUE, 6, is drawn with MENU_STR[6].
		/// </summary>
		private static readonly int MENU_SYSTEM = 0;

		private static readonly int MENU_SAVE = 1;

		private static readonly int MENU_CONFIG = 2;

		private static readonly int MENU_TUTORIAL = 3;

		private static readonly int MENU_RANKING = 4;

		private static readonly int MENU_EXIT = 5;

		private static readonly int MENU_CONTINUE = 6;

		private static readonly int MENU_NEWGAME = 7;

		private static readonly int MENU_DELETE = 8;

		private static readonly int MENU_BUILD = 9;

		private static readonly int MENU_INFO = 10;

		private static readonly int MENU_HOTEL_INFO = 11;

		private static readonly int MENU_REPORT = 12;

		private static readonly int MENU_CUSTOMER = 13;

		private static readonly int MENU_PURCHASE = 14;

		private static readonly int MENU_INVEST = 15;

		private static readonly int MENU_ITEM = 16;

		private static readonly int MENU_TITLE = 17;

		private static readonly int MENU_GUIDEBOOK = 18;

		private static readonly int MENU_FACILITY_LIST = 19;

		private static readonly int MENU_CUSTOMER_LIST = 20;

		private static readonly int MENU_DICTIONARY = 21;

		private static readonly int MENU_SORT_POPULARITY = 22;

		private static readonly int MENU_SORT_MOOD = 23;

		private static readonly int MENU_SORT_CHARGE = 24;

		private static readonly int MENU_SORT_VISITOR = 25;

		private static readonly int MENU_SORT_PROFIT = 26;

		private static readonly int MENU_FRIEND = 27;

		private static readonly int MENU_MATCHING = 28;

		private static readonly int MENUSTATE_DISABLE = 0;

		private static readonly int MENUSTATE_ENABLE = 1;

		/// <summary>
		/// Must hold exactly one label per MENU_ id in id order, 29 in all, since drawMenu indexes
		/// it by id.
		/// </summary>
		private static readonly string[] MENU_STR = new string[]{"系统", "记录", "设定变更", "玩法", "Net排行榜", "游戏结束", "继续游戏", 
			"最初开始", "删除", "建筑", "信息", "旅馆情报", "收支报告", "客层", "购入", "投资", "道具", "前往标题", "向导书", "施设一览", 
			"宿泊一览", "相性辞典", "人气", "景色", "费用", "利用", "利益", "朋友", "他的旅馆"};

		/// <summary>
		/// Tab-separated, so after initDialog yes is button 0 and no is button 1; result_ 0
		/// therefore means yes.
		/// </summary>
		public static readonly string BUTTONSTR_HAI_IIE = "是\t否";

		private static readonly int NEWS_LINES = 6;

		public static readonly int BUILDUPMODE_SELECT = 0;

		public static readonly int BUILDUPMODE_POWERUP = 1;

		public static readonly int HOTELINFOPAGE_MAIN = 0;

		public static readonly int HOTELINFOPAGE_REPORT = 1;

		public static readonly int HOTELINFOPAGE_LOG = 2;

		public static readonly int HOTELINFOPAGE_END = 3;

		protected static readonly int CONFIG_QUALITY = 0;

		protected static readonly int CONFIG_SPEED = 1;

		protected static readonly int CONFIG_BGM = 2;

		protected static readonly int CONFIG_SE = 3;

		protected static readonly int CONFIG_CURRENCY = 4;

		protected static readonly int CONFIG_ORIENTATION = 5;

		protected static readonly string[] CONFIG_NAMES = new string[]{"画面", "速度", "BGM", "效果音", "通货单位", "画面回转"};

		protected static readonly string[][] CONFIG_VALUE_NAMES = new string[][]{new string[]{"描画优先", "速度优先"}, new string[]{"高速", "普通"}, new string[0], new string[0], new string[]{"円", "美元"}, new string[]{"自动", "固定"}};

		protected static readonly int[] CONFIG_VALUES = new int[]{393216, 458752, 524288, 589824, 655360, 720896};

		protected static readonly bool[] CONFIG_VALUE_REVERSE = new bool[]{true, true, false, false, false, false};

		protected static readonly int[] CONFIG_VALUE_MAX = new int[]{2, 2, 6, 6, 2, 2};

		/// <summary>
		/// One of the TYPE_ constants and the row index into configData_, so a value outside 0 to
		/// 15 makes init throw.
		/// </summary>
		public int type_;

		private int scrollMaximum_;

		private int scrollValue_;

		/// <summary>
		/// Set by every constructor and cleared on the first update, so _draw paints nothing before
		/// the form has been updated once.
		/// </summary>
		public bool untilActiveHide_;

		/// <summary>
		/// Highlighted button or menu row; keys move it with wrap-around and touch regions write it
		/// through setTouchValue.
		/// </summary>
		private int select_;

		private int[] selectPosition_;

		private int x_;

		private int y_;

		private int loopCounter_;

		/// <summary>
		/// Opening animation step from 0 to 3; frameMenu raises it each frame and drawMenu scales
		/// each row by frame_/3.
		/// </summary>
		private int frame_;

		private int frame2_;

		private System.String name_;

		private int[][] menus_;

		private System.String[] selectButtons_;

		public int value1_;

		public int value2_;

		public int value3_;

		private System.String text_;

		private System.String[] textAry_;

		private int textIdx_;

		private int pagesNum_;

		public int page_;

		public int humanCharaIndex_;

		public int dialogId_ = - 1;

		/// <summary>
		/// Stays -1 until a choice: dialogs store the chosen button index, and the save menu stores
		/// 0, 1 or 2 for continue, new game or delete.
		/// </summary>
		public int result_ = - 1;

		/// <summary>
		/// Confirmation pushed by the save menu; while set, updateSaveMenu checks its result before
		/// anything else.
		/// </summary>
		private SubForm dialog_;

		private System.String talkArg_;

		private int nextIndex_;

		public int humanIndex_;

		private bool guideBookExplain_;

		private int guideBookExplainFrame_;

		public int buildFrame_;

		public int workerFrame_;

		public int[] list1_;

		public int[] list2_;

		public int[] list3_;

		public int[][] qlist1_;

		private int saveState_;

		public int arg1_;

		public int arg2_;

		/// <summary>
		/// Frames still to wait: update redraws and counts down, and _draw shows nothing while it
		/// is above zero.
		/// </summary>
		public int wait_;

		private bool inputMode_;

		private int inputFig_;

		public int buildupMode_;

		public int buildupValue_;

		/// <summary>
		/// Millisecond time; for 500 ms after it, draw clears the touch regions just registered, so
		/// taps on this form are ignored.
		/// </summary>
		public long touchInvalidTime_;

		public System.Object notes_;

		public SubForm():base(AppData.FORMID_SUB)
		{
			untilActiveHide_ = true;
		}

		public SubForm(int type):base(AppData.FORMID_SUB)
		{
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}

		public SubForm(int type, int x, int y):base(AppData.FORMID_SUB)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			untilActiveHide_ = true;
		}

		public System.String toString()
		{
            return "SubForm:" + type_;
		}

		/// <param name="buttons">タブ区切りのボタンリスト
		/// </param>
		public void  initDialog(System.String text, System.String buttons)
		{
			// Resets position and selection. buttons must not be null; an empty string gives a
			// single acknowledge button, otherwise each tab-separated label becomes one button.
			x_ = 0;
			y_ = 0;
			select_ = 0;
			text_ = text;
			if (buttons.Length == 0)
				buttons = "了解";
			selectButtons_ = StringUtil.split(buttons, "\t");
		}

		public static SubForm makeDialog(System.String text, System.String buttons)
		{
			SubForm form = new SubForm();
			form.type_ = TYPE_DIALOG;
			form.initDialog(text, buttons);
			return form;
		}

		public static SubForm makeDialog(System.String text)
		{
			// 「是」「否」でなく、了解の場合
			return SubForm.makeDialog(text, System.String.Empty);
		}

		/// <summary>
		/// defaultSelect is not range-checked; the save menu passes 1 so no is highlighted first.
		/// </summary>
		public static SubForm makeDialog(System.String text, System.String buttons, int defaultSelect)
		{
			SubForm form = SubForm.makeDialog(text, buttons);
			form.select_ = defaultSelect;
			return form;
		}

		/// <summary>
		/// A yes/no dialog whose yes, in update, also opens a browser page chosen by
		/// MyFormBase.jp().
		/// </summary>
		public static SubForm makeNoMymenu(System.String text)
		{
			SubForm form = SubForm.makeDialog(text, "是\t否");
			form.type_ = TYPE_NO_MYMENU;
			return form;
		}

		/// <summary> ワークオブジェクトを構築します。
		/// 
		/// </summary>
		/// <seealso cref="MyForm#FormParts">
		/// </seealso>
		public override bool init()
		{
			// Must run once per form: each call appends three more save-menu entries through
			// initSaveMenu.
			base.init();
			frame_ = 0;
			int btn1 = configData_[type_][0];
			int btn2 = configData_[type_][1];
			// Trial builds put SOFT_SITE on the left key of every menu type, overriding the
			// configData_ row.
			if (Config.TRIAL_VERSION && isMenu())
			{
				btn1 = AppData.SOFT_SITE;
			}
			setSoftLabel(AppData.softLabels_[btn1], AppData.softLabels_[btn2]);
			if (type_ == TYPE_SAVE_MENU)
			{
				initSaveMenu();
			}
			return true;
		}

		/// <summary> 描画処理をここに記述してください。
		/// 
		/// </summary>
		/// <seealso cref="MyForm#paint">
		/// </seealso>
		public override void  draw(Graphics g)
		{
			base.draw(g);

			FormBase topForm = formMan_.getForm(0);
			int topFormId = topForm.getId();
			int xx = x_;
			int yy = y_;
			if (topForm == apdat_.frmGame_)
			{
				yy += configData_[type_][2];
			}
			if (view_.getGameWidth() > 240 || view_.getGameHeight() > 240)
			{
                if (topFormId == AppData.FORMID_GAME && isMenu() && type_ != TYPE_SORT_MENU)
                //　240*240以外のサイズで表示している時に、ポーズ画面はポーズ画面の右横に表示する
				{
				}
				else if (topFormId == AppData.FORMID_TITLE && type_ == TYPE_SAVE_MENU)
				{
					// 240*240以外のサイズで表示している時に、タイトルの続きからは中央に表示する
					xx += (view_.getGameWidth() - 240) / 2;
				}
				else if (topFormId == AppData.FORMID_TITLE && view_.getGameHeight() > 240 && (1 >= formMan_.getFormsNum() || formMan_.getForm(1).getId() != AppData.FORMID_RANK))
				{
					//　240*240以外のサイズで表示している時に、タイトルのメニュー表示のy座標を横にはみ出さない様に調整する
					yy += 40;
				}
				else if (this.type_ == TYPE_CONFIG)
				{
					// 240*240以外のサイズで表示している時に、コンフィグ画面は中央に表示
					xx += (view_.getGameWidth() - 240) / 2;
					yy += (view_.getGameHeight() - 240) / 2;
					if (yy + 213 >= view_.getGameHeight())
					{
						yy = (view_.getGameHeight() - 216) / 2;
					}
				}
				else
				{
					// 240*240以外のサイズで表示している時に、ポーズ画面等は中央に表示
					xx += (view_.getGameWidth() - 240) / 2;
					yy += (view_.getGameHeight() - 240) / 2;
				}
			}

			if (topFormId == AppData.FORMID_TITLE && type_ == TYPE_SAVE_MENU)
			{
				g.setOriginEnabled(true);
			}
			// The finally block resets the origin even if _draw throws, so forms drawn afterwards
			// are not offset.
			try
			{
				_draw(g);
			}
			finally
			{
				g.setOrigin(0, 0);
				g.setOriginEnabled(false);

				if (this.touchInvalidTime_ != 0 && (System.DateTime.Now.Ticks - 621355968000000000) / 10000 - this.touchInvalidTime_ < 500)
				{
					GameView.getInstance().clearTouchComponent();
				}
			}
		}

		private void _draw(Graphics g)
		{
			if (untilActiveHide_ || wait_ > 0)
				return ;
			// A non-menu form that is not on top is drawn only when the top is a SubForm that is a
			// menu or has the same type_, and every form met before this one is a menu SubForm.
			if (!isMenu() && !apdat_.isTopForm(this))
			{
				FormBase topForm = formMan_.getTopForm();
				if (topForm.getId() != AppData.FORMID_SUB)
					return ;

				SubForm top = (SubForm) topForm;
				if (!top.isMenu() && top.type_ != type_)
					return ;

				// Walks the stack from index getFormsNum() - 2 down until it reaches this form;
				// any other kind of form met first hides this one.
				for (int i = formMan_.getFormsNum() - 2; i >= 0; i--)
				{
					FormBase form = formMan_.getForm(i);
					if (form == this)
						break;

					if (form.getId() != AppData.FORMID_SUB || !((SubForm) form).isMenu())
						return ;
				}
			}
			if (isMenu() && type_ != TYPE_MAIN_MENU && !active())
				return ;

			Font oldFont = g.getFont();
			if (type_ == TYPE_DIALOG || type_ == TYPE_SAVE || type_ == TYPE_NO_MYMENU)
			{
				// DrawWindow returns the window's position; the origin shift makes the box at
				// local (26, 90) land 11 px right of and 27 px below it.
				int[] area = apdat_.DrawWindow(g, 210, 110, 0, "信息");

				g.setOriginEnabled(true);
				g.setOrigin(area[0] - 26 + 11, area[1] - 90 + 27);

				apdat_.DrawBox(g, 26, 90, 26 + 187, 148);

				TextLayout.draw(g, text_, 26, 105, 187, 32, Graphics.getColorOfRGB(37, 35, 54), 6, Graphics.ANCHOR_CENTER | Graphics.ANCHOR_MIDDLE);

				if (type_ != TYPE_SAVE || saveState_ == 2)
				{
					// Every button uses the widest label plus 2 px, so all highlights are the same
					// width.
					float selectButtonStringWidth = 0.0F;
					for (int i = 0; i < selectButtons_.Length; i++)
					{
						float w = oldFont.stringWidthF(selectButtons_[i]);
						if (selectButtonStringWidth < w)
						{
							selectButtonStringWidth = w;
						}
					}
					selectButtonStringWidth += 2;
					for (int i = 0; i < selectButtons_.Length; i++)
					{
						// Buttons are 65 px apart, centred on x 120: two buttons sit at 88 and
						// 153, since 65 / 2 truncates to 32; one button sits at 120.
						int base_x = 120 - (selectButtons_.Length - 1) * 65 / 2 + i * 65;
						if (i == select_)
						{
							g.setColor(Graphics.getColorOfRGB(255, 157, 187));
							g.fillRect(base_x - selectButtonStringWidth / 2 - 5 - AppData.FILL_MARGIN_W, 154 - AppData.FILL_MARGIN_H, selectButtonStringWidth + 10 + AppData.FILL_MARGIN_W * 2, 14 + AppData.FILL_MARGIN_H * 2);
						}
						g.setColor(Graphics.getColorOfRGB(37, 35, 54));
						g.drawString(selectButtons_[i], base_x, 155, Graphics.ANCHOR_CENTER);
						// A single button registers addTouch(2) with no rectangle; several buttons
						// each get a rectangle tagged _SELECT_REPEAT | i, whose low 16 bits carry
						// the index.
						if (selectButtons_.Length == 1)
						{
							appli.surface.GameView.addTouch(2);
						}
						else
						{
							appli.surface.GameView.addTouch(g, 2, (int) (base_x - selectButtonStringWidth / 2 - 5), 154, (int) (selectButtonStringWidth + 10), 14, _SELECT_REPEAT | i);
						}
					}
				}
				g.setOriginEnabled(false);
			}
			else if (type_ == TYPE_SAVE_MENU)
			{
				drawSaveMenu(g);
			}
		}

		/// <summary> 終了処理をここに記述してください。
		/// 
		/// </summary>
		/// <seealso cref="MyForm#terminate">
		/// </seealso>
		public override bool finish()
		{
			base.finish();
			return true;
		}

		/// <summary> 復帰した際の処理を記述してください。
		/// 
		/// </summary>
		/// <seealso cref="MyForm#activate">
		/// </seealso>
		public override bool resume()
		{
			base.resume();
			return true;
		}

		/// <summary> ゲームのメインルーチンを記述してください。
		/// 
		/// </summary>
		/// <seealso cref="MyForm#mainLoop">
		/// </seealso>
		public override bool update()
		{
			base.update();

			FormManager fm = FormManager.getInstance();
			untilActiveHide_ = false;
			// While waiting, only redraw; input is handled on the frame the count reaches zero.
			if (wait_ > 0)
			{
				formMan_.drawAllForms();
				wait_--;
				if (wait_ > 0)
					return true;
			}

			int dirNum = 0;
			if (canvas_.checkKeyState(MyCanvas.KEY_UP))
				dirNum++;
			if (canvas_.checkKeyState(MyCanvas.KEY_DOWN))
				dirNum++;
			if (canvas_.checkKeyState(MyCanvas.KEY_LEFT))
				dirNum++;
			if (canvas_.checkKeyState(MyCanvas.KEY_RIGHT))
				dirNum++;
			// Holding more than one direction at once clears the key buffer, so combined
			// directions do nothing.
			if (dirNum > 1)
				canvas_.clearKeyBuffer();

			// Kept below int.MaxValue; drawMenu uses it to make the cursor blink, moving 1 px
			// every 6 frames.
			loopCounter_ = (loopCounter_ + 1) % 0x7fffffff;
			if (type_ == TYPE_DIALOG || type_ == TYPE_NO_MYMENU)
			{
				formMan_.drawAllForms();
				if (canvas_.checkKeyRepeat(MyCanvas.KEY_RIGHT))
				{
					// Left and right wrap around: with two buttons, left from 0 gives (0 - 1 + 2)
					// % 2 = 1.
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.checkKeyRepeat(MyCanvas.KEY_LEFT))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT) || (Config.DEBUG_CMD && canvas_.checkKeyState(MyCanvas.KEY_6)))
				{
					// result_ is set before popping so the pushing form can read the choice.
					result_ = select_;
					fm.pop();
					if (type_ == TYPE_NO_MYMENU && result_ == 0)
					{
						if (MyFormBase.jp())
						{
							mySystem.ui.MyCanvas.openBrowser("http://games.example/android/faq.html#licence");
						}
						else
						{
							mySystem.ui.MyCanvas.openBrowser("http://games.example/android/en/faq.html#licence");
						}
					}
				}
				else if (apdat_.isPushSoftLabel(AppData.SOFT_MODORU))
				{
					// The back key pops without touching result_, which stays -1 for a fresh
					// dialog.
					fm.pop();
				}
			}
			else if (type_ == TYPE_SAVE_MENU)
			{
				return updateSaveMenu();
			}
			return true;
		}

		private void initSaveMenu()
		{
			// Entry order fixes select_: 0 continue, 1 new game, 2 delete.
			addMenu(MENU_CONTINUE, MENUSTATE_ENABLE);
			addMenu(MENU_NEWGAME, MENUSTATE_ENABLE);
			addMenu(MENU_DELETE, MENUSTATE_ENABLE);
		}

		private bool updateSaveMenu()
		{
			if (dialog_ != null)
			{
				// Yes on the confirmation also pops the menu, keeping result_ at 1 or 2 from the
				// entry that pushed the dialog; any other result drops the dialog and the menu
				// stays.
				if (dialog_.result_ == 0)
				{
					return pop();
				}
				dialog_ = null;
			}

			int[] result = frameMenu();
			if (result != null)
			{
				int menuId = result[0];
				int menuState = result[1];
				if (menuId == MENU_CONTINUE)
				{
					// Continue needs no confirmation and pops at once with result_ 0.
					result_ = 0;
					return pop();
				}
				else if (menuId == MENU_NEWGAME)
				{
					result_ = 1;
					// Default selection 1 highlights no, so pressing select right away keeps the
					// current save.
					dialog_ = makeDialog("覆盖刚才的\n数据", BUTTONSTR_HAI_IIE, 1);
					return push(dialog_);
				}
				else if (menuId == MENU_DELETE)
				{
					result_ = 2;
					dialog_ = makeDialog("刚才的记录数据\n将会消失", BUTTONSTR_HAI_IIE, 1);
					return push(dialog_);
				}
			}
			return true;
		}

		private void drawSaveMenu(Graphics g)
		{
			// Type 1 chooses the 75 px row width; the soft key 2 touch is registered after the
			// rows with FLAG_MIN_PRIORITY.
			drawMenu(g, 1);
			appli.surface.GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		private void  addMenu(int menuId, int state)
		{
			// Copies into an array one longer each time, so entries keep call order; a null menus_
			// starts as empty.
			if (menus_ == null)
			{
				menus_ = new int[0][];
			}
			int[][] menuWork = new int[menus_.Length + 1][];
			if (menus_.Length > 0)
			{
				System.Array.Copy(menus_, 0, menuWork, 0, menus_.Length);
			}
			menuWork[menuWork.Length - 1] = new int[]{menuId, state};
			this.menus_ = menuWork;
		}

		private void  drawMenu(Graphics g, int type)
		{
			g.setOriginEnabled(true);
			g.setOrigin(x_, y_);
			// Rows are 32 px tall; type picks the row width from unitWidth, 82, 75 or 42, used for
			// the touch region and the cursor position.
			const int height = 32;
			int wWork = height * menus_.Length + 3;
			int[] unitWidth = new int[]{82, 75, 42};
			int unitw = unitWidth[type];

			int offsetX = 0;
			int offsetY = 0;

			for (int i = 0; i < menus_.Length; i++)
			{
				int[] item = menus_[i];
				int mx = 1000 * frame_ / 3;
				int ck = type * 2;
				if (i == select_)
				{
					ck++;
				}

				if (i == select_)
				{
					// The selected row draws from offset 0, 32 of the sub-menu image and others
					// from 0, 0; size grows with frame_, 23 by 10 at step 1 and the full 70 by 32
					// at step 3.
					g.drawImage(apdat_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), (float) (offsetX + 1), (float) (offsetY + 1 + height * i), 0, 32, (float) (70 * frame_ / 3), (float) (32 * frame_ / 3));
				}
				else
				{
					g.drawImage(apdat_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), (float) (offsetX + 1), (float) (offsetY + 1 + height * i), 0, 0, (float) (70 * frame_ / 3), (float) (32 * frame_ / 3));
				}
				int mx2 = 10;
				if (type == 0)
				{
					mx2 += 10;
				}
				int my2 = offsetY + 5 + height * i;

				int x = 0;
				// 文字位置調整
				int y = my2 + 6;

				// Text x depends on type_: the save menu gets mx2 - 2, which is 8 for type 1; the
				// main menu keeps 0 and registers no touch regions.
				if (type_ == TYPE_MAIN_MENU)
				{
				}
				else if (type_ == TYPE_SAVE_MENU)
				{
					x = mx2 - 2;
				}
				else if (type_ == TYPE_SORT_MENU)
				{
					x = mx2 - 6;
				}
				else
				{
					x = mx2;
				}

				if (type_ != TYPE_MAIN_MENU)
				{
					appli.surface.GameView.addTouch(g, 9, offsetX, offsetY + height * i, unitw, height, _SELECT_REPEAT | i);
				}

				if (i == select_)
				{
					y -= 1;
				}
				gc_.setColor(g, Graphics.WHITE);
				gc_.drawStringBold(g, MENU_STR[item[0]], x, y, Graphics.getColorOfRGB(50, 74, 132));
				// The cursor arrow is drawn only while this form is on top; its x alternates by 1
				// px as loopCounter_ / 6 changes parity, and type 2 moves it 3 px further right.
				if (i == select_ && apdat_.isTopForm(this))
				{
					int py = 0;
					if (type == 2)
						py = 3;
					g.drawImage(apdat_.getCommonImg(AppData.COMMON_IMG_COMMON), (float) (offsetX + 1 + unitw + 1 + py + loopCounter_ / 6 % 2 - 12), (float) (offsetY + 5 + height * i + 8), 174, 50, 16, 10);
				}
			}
			g.setOriginEnabled(false);
		}

		private int[] frameMenu()
		{
			return frameMenu(- 1);
		}

		private int[] frameMenu(int backResult)
		{
			frame_++;
			if (frame_ > 3)
				frame_ = 3;

			formMan_.drawAllForms();

			// Up and down wrap; menus_ must not be empty, or the modulo divides by zero.
			if (canvas_.checkKeyRepeat(MyCanvas.KEY_UP))
				select_ = (select_ + menus_.Length - 1) % menus_.Length;
			if (canvas_.checkKeyRepeat(MyCanvas.KEY_DOWN))
				select_ = (select_ + 1) % menus_.Length;
			// Select, or right on main, system and info menus, returns the highlighted {menuId,
			// state} row after drawing the fully open frame.
			if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_INFO_MENU) && canvas_.checkKeyPulse(MyCanvas.KEY_RIGHT)))
			{
				frame_ = 3;
				formMan_.drawAllForms();
				return menus_[select_];
			}
			else if (apdat_.isPushSoftLabel(AppData.SOFT_MODORU) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_INFO_MENU) && canvas_.checkKeyPulse(MyCanvas.KEY_LEFT)))
			{
				// Back, or left on those menus, pops with result_ set to backResult, -1 for the
				// no-argument overload.
				result_ = backResult;
				pop();
			}
			else if (apdat_.isPushSoftLabel(AppData.SOFT_SITE))
			{
				mySystem.ui.MyCanvas.openBrowser(Config.URL_SITE);
			}
			return null;
		}

		public bool isMenu()
		{
			// Menu types skip the stacking check in _draw and get the trial soft label in init.
			return type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_SAVE_MENU || type_ == TYPE_INFO_MENU || type_ == TYPE_SORT_MENU;
		}

		public override int getTouchValue(int type, int index)
		{
			// Only the high 16 bits pick the case, so _SELECT_REPEAT | i matches for every index i
			// and returns the current select_.
			type &= unchecked((int) 0xffff0000);
			switch (type)
			{
				case _SELECT_REPEAT: 
					return this.select_;

				case _PAGE_REPEAT: 
					return this.scrollValue_;

				default: 
					return base.getTouchValue(type, index);
			}
		}

		public override void setTouchValue(int type, int value)
		{
			// A tap on a select region writes its value into select_; page regions write
			// scrollValue_, and other types go to the base form.
			type &= unchecked((int) 0xffff0000);
			switch (type)
			{
				case _SELECT_REPEAT: 
					this.select_ = value;
					break;

				case _PAGE_REPEAT: 
					this.scrollValue_ = value;
					break;

				default: 
					base.setTouchValue(type, value);
					break;
			}
		}
	}
}
