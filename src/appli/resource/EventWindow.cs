/*
 * Builds and runs the game's modal message, dialog and list windows. A static create method fills
 * one instance for a window kind and prepares its text pages or row list up front. Some create
 * methods also change game state at creation time: applying fun-list changes, handing out a
 * present or clearing the chosen card. The owner calls process each frame to read keys and move
 * focus or pages, and draw to paint the window through AppData.drawWindow and register touch areas
 * whose taps come back through setTouchValue. focus_ and scroll_ serve every list kind, and
 * returnState_ stays fixed once the window closes.
 */
using System;
using System.Collections.Generic;
using appli.obj;
using appli.script;
using appli.surface;
using mySystem.surface;
using mySystem.ui;

namespace appli.resource
{
	/**
	 * イベント窓。会話・イベント・ダイアログ・ニュース・称号・盛り上がり・プレゼント・
	 * カード使用・カード補給品店・プレイポイントの窓を create*Window で作り、AppData.subEvent に積む。
	 *
	 * process() は毎フレーム呼ばれ、開いている間は RETURN_STATE_THIS、閉じたら
	 * RETURN_STATE_END（ダイアログは RETURN_STATE_DIALOG_YES / NO）を返す。一度閉じた窓は
	 * 同じ値を返し続ける。afterExeNum は閉じた後に FieldMapManager が移る処理（-1 = そのまま）。
	 *
	 * 文章は "\n" で改行、"\@" で改ページ。配列の各要素は新しいページから始まる。
	 * "<0>" などは置き換え文字列（タブ区切り）で置き換える（MyCanvas.replace）。
	 */
	public class EventWindow
	{
		// process の戻り値
		public const int RETURN_STATE_THIS = 0;			// 表示中
		public const int RETURN_STATE_END = 1;			// 閉じた
		public const int RETURN_STATE_DIALOG_YES = 2;	// 「是」（OKダイアログの確認も）
		public const int RETURN_STATE_DIALOG_NO = 3;	// 「否」

		// ダイアログの種類
		public const int DIALOG_TYPE_OK = 0;
		public const int DIALOG_TYPE_YES_NO = 1;

		// イベント窓の種類（出す絵と題名）
		public const int EVENT_TYPE_MESSAGE = 0;		// evMsgList の文
		public const int EVENT_TYPE_GET_RANKING = 1;	// ランキング入り
		public const int EVENT_TYPE_OPEN_SERVICE = 2;	// 案内所サービスの発見
		public const int EVENT_TYPE_OPEN_DISH = 3;		// 料理の発見
		public const int EVENT_TYPE_OPNE_PANEL = 4;		// パネルの誕生

		// 盛り上がり窓：値を足し引きして数え上げる
		public const int FUN_LIST_MODE_UP_DOWN = 0;

		// 話す人
		public const int TALK_CHAR_HITUJI = 0;			// ヒツジさん（管理人）

		/// <summary>
		/// Internal window kinds; process and draw branch on these to pick input handling and
		/// layout.
		/// </summary>
		private const int WINDOW_TALK = 0;
		private const int WINDOW_EVENT = 1;
		private const int WINDOW_DIALOG = 2;
		private const int WINDOW_NEWS = 3;
		private const int WINDOW_TITLE = 4;
		private const int WINDOW_FUN_LIST = 5;
		private const int WINDOW_PRESENT = 6;
		private const int WINDOW_USE_CARD = 7;
		private const int WINDOW_CARD_SHOP = 8;
		private const int WINDOW_PLAY_POINT = 9;

		private const int TALK_W = 232;
		private const int TALK_H = 100;
		/// <summary>
		/// TALK_ROW and TALK_WIDTH are the lines per page and characters per line passed to
		/// makePages; NEWS_ROW and NEWS_WIDTH do the same for the taller news window.
		/// </summary>
		private const int TALK_ROW = 3;
		private const int TALK_WIDTH = 16;				// 全角文字数
		private const int NEWS_W = 188;
		private const int NEWS_H = 196;
		private const int NEWS_ROW = 7;
		private const int NEWS_WIDTH = 14;
		private const int DIALOG_W = 200;
		private const int DIALOG_WIDTH = 14;
		private const int LIST_W = 224;
		private const int LIST_H = 200;
		/// <summary>
		/// listRows derives its counts from this: five for the card shop, which spends a line on
		/// money, and three for play points, whose entries take two lines each.
		/// </summary>
		private const int LIST_ROW = 6;					// 一度に見せる行数
		private const int LINE_H = 16;
		private const int BUTTON_W = 60;
		private const int BUTTON_H = 16;
		/// <summary>
		/// funFrame_ counts from 0 up to this value, and drawFunList interpolates by funFrame_ /
		/// FUN_ANIME_FRAME.
		/// </summary>
		private const int FUN_ANIME_FRAME = 20;			// 盛り上がりの数え上げにかかるフレーム
		/// <summary>
		/// Must equal the number of entries getPlayPointValues returns, which is thirteen; the
		/// points array is sized from it.
		/// </summary>
		private const int PLAY_POINT_ROW_NUM = 13;		// プレイポイントの行数（RankForm と同じ並び）

		private static readonly string HITUJI_NAME = "羊管家";

		public int afterExeNum;				// 閉じた後の proExeNum_（-1 = 変えない）
		/// <summary>
		/// Callers set this after creation; getPanelImage ignores values outside the map image
		/// range.
		/// </summary>
		public int eventOpenPanelType;		// イベント窓に出すパネルのチップ番号（ERR_NUM = なし）

		private AppData ap_;
		private MyCanvas gc_;

		private int windowType_;
		/// <summary>
		/// Once set to anything other than RETURN_STATE_THIS, process returns it without reading
		/// keys again.
		/// </summary>
		private int returnState_ = RETURN_STATE_THIS;
		private int eventType_;
		private string title_ = string.Empty;
		/// <summary>
		/// Lines grouped by page; page_ indexes the page drawPages shows. Dialogs keep all their
		/// lines in page 0.
		/// </summary>
		private string[][] pages_;
		private int page_;

		private int dialogType_;
		/// <summary>
		/// Also read and written by touch through getTouchValue and setTouchValue.
		/// </summary>
		private int focus_;					// ダイアログのボタン（0 = 是）／リストの行
		private int scroll_;				// リストの先頭行
		private int blink_;					// 改ページ印の点滅

		/// <summary>
		/// Holds the caller's table itself, already updated to the new values by
		/// createFunListWindow.
		/// </summary>
		private int[][] funList_;			// 盛り上がり（足した後の値、FieldMapManager の表そのもの）
		private int[][] funAdd_;			// 足した値
		private int funFrame_;

		/// <summary>
		/// In the title window this holds title indices, not card types.
		/// </summary>
		private List<int> cardList_;		// 使用・販売するカードの種類
		private string notice_ = string.Empty;	// 店・プレゼントのお知らせ

		/// <summary>
		/// Only the create methods call this. eventOpenPanelType starts at ERR_NUM, so event
		/// windows show no picture unless the caller sets one.
		/// </summary>
		private EventWindow(int type, int afterExeNum)
		{
			ap_ = AppData.getInstance();
			gc_ = MyCanvas.getInstance();
			windowType_ = type;
			this.afterExeNum = afterExeNum;
			eventOpenPanelType = AppData.ERR_NUM;
		}

		//--------------------------------------------------
		// 生成
		//--------------------------------------------------

		/** 会話窓（一つの文） */
		public static EventWindow createTalkWindow(int afterExeNum, int charID, string charName, string talk, string replace)
		{
			return createTalkWindow(afterExeNum, charID, charName, new string[] { talk }, replace);
		}

		/** 会話窓。charName が空でヒツジさんなら管理人の名前を出す。-1 は地の文 */
		public static EventWindow createTalkWindow(int afterExeNum, int charID, string charName, string[] talk, string replace)
		{
			EventWindow ew = new EventWindow(WINDOW_TALK, afterExeNum);
			ew.title_ = charName;
			// The default name is used only when no name was given and the speaker is
			// TALK_CHAR_HITUJI; any other empty name leaves the title empty.
			if (string.IsNullOrEmpty(charName) && charID == TALK_CHAR_HITUJI)
			{
				ew.title_ = HITUJI_NAME;
			}
			ew.pages_ = makePages(talk, replace, TALK_ROW, TALK_WIDTH);
			return ew;
		}

		/** evMsgList の msgNo 番のメッセージ窓 */
		public static EventWindow createEventWindow(int afterExeNum, int msgNo, string replace)
		{
			EventWindow ew = new EventWindow(WINDOW_EVENT, afterExeNum);
			ew.eventType_ = EVENT_TYPE_MESSAGE;
			ew.title_ = getEventTitle(EVENT_TYPE_MESSAGE);
			// msgNo indexes evMsgList directly, so it must be a valid index.
			ew.pages_ = makePages(new string[] { ew.ap_.evMsgList[msgNo].text }, replace, TALK_ROW, TALK_WIDTH);
			return ew;
		}

		/** eventType の絵と題名で text を出すイベント窓 */
		public static EventWindow createEventWindow(int afterExeNum, int eventType, string text, string replace)
		{
			EventWindow ew = new EventWindow(WINDOW_EVENT, afterExeNum);
			ew.eventType_ = eventType;
			ew.title_ = getEventTitle(eventType);
			ew.pages_ = makePages(new string[] { text }, replace, TALK_ROW, TALK_WIDTH);
			return ew;
		}

		/** 確認ダイアログ（是／否は「是」から） */
		public static EventWindow createDialogWindow(int afterExeNum, string text, int dialogType)
		{
			return createDialogWindow(afterExeNum, text, dialogType, AppData.YES);
		}

		/** 確認ダイアログ。defFocus は最初に選んでおく答え（AppData.YES / NO） */
		public static EventWindow createDialogWindow(int afterExeNum, string text, int dialogType, int defFocus)
		{
			EventWindow ew = new EventWindow(WINDOW_DIALOG, afterExeNum);
			ew.dialogType_ = dialogType;
			ew.title_ = "信息";
			// Dialog text is wrapped at DIALOG_WIDTH and merged into one page, so every line shows
			// at once and the window grows with the line count. This overload applies no
			// replacement string.
			ew.pages_ = new string[][] { flatLines(makePages(new string[] { text }, string.Empty, TALK_ROW, DIALOG_WIDTH)) };
			ew.focus_ = 0;
			// focus_ 1 means No; defFocus matters only for yes/no dialogs.
			if (dialogType == DIALOG_TYPE_YES_NO && defFocus == AppData.NO)
			{
				ew.focus_ = 1;
			}
			return ew;
		}

		/** イベントのダイアログ（了解だけ）。replace で置き換える */
		public static EventWindow createDialogWindow(int afterExeNum, string text, string replace)
		{
			EventWindow ew = new EventWindow(WINDOW_DIALOG, afterExeNum);
			ew.dialogType_ = DIALOG_TYPE_OK;
			ew.title_ = "信息";
			ew.pages_ = new string[][] { flatLines(makePages(new string[] { text }, replace, TALK_ROW, DIALOG_WIDTH)) };
			return ew;
		}

		/** ニュース窓。title が空なら「新闻」 */
		public static EventWindow createNewsWindow(int afterExeNum, string title, string news, string replace)
		{
			EventWindow ew = new EventWindow(WINDOW_NEWS, afterExeNum);
			ew.title_ = string.IsNullOrEmpty(title) ? "新闻" : title;
			ew.pages_ = makePages(new string[] { news }, replace, NEWS_ROW, NEWS_WIDTH);
			return ew;
		}

		/** 称号の一覧（挑戦中の称号の条件と進み具合） */
		public static EventWindow createTitleWindow(int afterExeNum)
		{
			EventWindow ew = new EventWindow(WINDOW_TITLE, afterExeNum);
			ew.title_ = "称号";
			ew.cardList_ = new List<int>();
			Player player = ew.ap_.player;
			for (int i = 0; i < player.openTitle.Length; i++)
			{
				// Lists titles that are open or already obtained, in index order, and starts focus
				// on the current challenge title. With titles 0, 2 and 5 listed and title 5 in
				// challenge, focus_ becomes 2.
				if (player.openTitle[i] == AppData.YES || player.getTitleList[i] != AppData.ERR_NUM)
				{
					ew.cardList_.Add(i);
					if (i == player.getTitleFocus)
					{
						ew.focus_ = ew.cardList_.Count - 1;
					}
				}
			}
			ew.fixScroll();
			return ew;
		}

		/**
		 * 盛り上がりの変化を見せる窓。add を funList に足し（0 未満にはしない）、
		 * 前の値から新しい値へ数え上げて見せる。
		 */
		public static EventWindow createFunListWindow(int afterExeNum, int mode, int[][] funList, int[][] add)
		{
			EventWindow ew = new EventWindow(WINDOW_FUN_LIST, afterExeNum);
			ew.title_ = "热闹度";
			ew.funList_ = funList;
			ew.funAdd_ = new int[funList.Length][];
			// Applies add to the caller's table in place and records the change actually made.
			// With old 3 and add −5, the clamp gives 0, so funAdd_ holds −3 and the count runs
			// from 3 down to 0. In any other mode the values stay and every change is 0.
			for (int i = 0; i < funList.Length; i++)
			{
				ew.funAdd_[i] = new int[funList[i].Length];
				for (int j = 0; j < funList[i].Length; j++)
				{
					int old = funList[i][j];
					int now = old;
					if (mode == FUN_LIST_MODE_UP_DOWN)
					{
						now = AppData.clampMin(old + add[i][j], 0);
					}
					funList[i][j] = now;
					ew.funAdd_[i][j] = now - old;
				}
			}
			return ew;
		}

		/** パネルのプレゼントを受け取る窓。受け取りはこの時点で済ませる */
		public static EventWindow createPresentWindow(int afterExeNum, MapChip2 chip)
		{
			EventWindow ew = new EventWindow(WINDOW_PRESENT, afterExeNum);
			ew.title_ = "礼物";
			// The present is given here, while the window is created and before it is shown.
			ew.pages_ = makePages(new string[] { ew.receivePresent(chip) }, string.Empty, TALK_ROW, TALK_WIDTH);
			return ew;
		}

		/** 使うカードを選ぶ窓。選んだ種類を player.useCardTypeFocus_ に入れる（やめたら ERR_NUM） */
		public static EventWindow createUseCardWindow(int afterExeNum)
		{
			EventWindow ew = new EventWindow(WINDOW_USE_CARD, afterExeNum);
			ew.title_ = "使用卡片";
			ew.cardList_ = new List<int>();
			for (int i = 0; i < ew.ap_.cardList.Length; i++)
			{
				if (0 < ew.ap_.player.getCardsNum(i))
				{
					ew.cardList_.Add(i);
				}
			}
			// Cleared at creation, so the value is set only when the player confirms a row.
			ew.ap_.player.useCardTypeFocus_ = AppData.ERR_NUM;
			return ew;
		}

		/** カード補給品店。在庫（shopHaveNum）のあるカードを値段（price）で売る */
		public static EventWindow createCardShopWindow(int afterExeNum)
		{
			EventWindow ew = new EventWindow(WINDOW_CARD_SHOP, afterExeNum);
			ew.title_ = "卡片补给品店";
			ew.cardList_ = new List<int>();
			for (int i = 0; i < ew.ap_.cardList.Length; i++)
			{
				if (0 < ew.ap_.cardList[i].shopHaveNum)
				{
					ew.cardList_.Add(i);
				}
			}
			// The notice starts as a greeting, or, when nothing is in stock, as the message drawn
			// in place of the list.
			ew.notice_ = ew.cardList_.Count == 0 ? "今天没有卡片卖" : "欢迎光临";
			return ew;
		}

		/** プレイポイントの内訳 */
		public static EventWindow createPlayPointWindow(int afterExeNum)
		{
			EventWindow ew = new EventWindow(WINDOW_PLAY_POINT, afterExeNum);
			ew.title_ = "得分详情";
			return ew;
		}

		//--------------------------------------------------
		// 処理
		//--------------------------------------------------

		public int process()
		{
			if (returnState_ != RETURN_STATE_THIS)
			{
				return returnState_;
			}
			// Page windows advance one page per select press. Past the last page, page_ is put
			// back on the last page so draw stays valid, and the window ends. With two pages,
			// pressing on page 1 gives 2, which is reset to 1, and RETURN_STATE_END is returned.
			if (windowType_ == WINDOW_TALK || windowType_ == WINDOW_EVENT || windowType_ == WINDOW_NEWS || windowType_ == WINDOW_PRESENT)
			{
				gc_.setSoftLabel(string.Empty, string.Empty);
				if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					page_++;
					if (pages_.Length <= page_)
					{
						page_ = pages_.Length - 1;
						returnState_ = RETURN_STATE_END;
					}
				}
			}
			else if (windowType_ == WINDOW_DIALOG)
			{
				processDialog();
			}
			else if (windowType_ == WINDOW_FUN_LIST)
			{
				gc_.setSoftLabel(string.Empty, string.Empty);
				// The count-up runs for FUN_ANIME_FRAME frames. A select press during it jumps to
				// the final values without closing; a later select closes the window.
				if (funFrame_ < FUN_ANIME_FRAME)
				{
					funFrame_++;
					if (gc_.getKeyD(MyCanvas.KEY_SELECT))
					{
						funFrame_ = FUN_ANIME_FRAME;
					}
				}
				else if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					returnState_ = RETURN_STATE_END;
				}
			}
			else if (windowType_ == WINDOW_TITLE)
			{
				// Title and play-point windows only browse; select or soft key 2 closes them.
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				moveFocus(cardList_.Count);
				if (gc_.getKeyD(MyCanvas.KEY_SELECT) || gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					returnState_ = RETURN_STATE_END;
				}
			}
			else if (windowType_ == WINDOW_PLAY_POINT)
			{
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				moveFocus(PLAY_POINT_ROW_NUM);
				if (gc_.getKeyD(MyCanvas.KEY_SELECT) || gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					returnState_ = RETURN_STATE_END;
				}
			}
			else if (windowType_ == WINDOW_USE_CARD)
			{
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				moveFocus(cardList_.Count);
				// Soft key 2 cancels and leaves useCardTypeFocus_ at ERR_NUM.
				if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					ap_.player.useCardTypeFocus_ = AppData.ERR_NUM;
					returnState_ = RETURN_STATE_END;
				}
				else if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					ap_.player.useCardTypeFocus_ = AppData.ERR_NUM;
					// The bound check covers an empty list, where select closes with no card
					// chosen.
					if (focus_ < cardList_.Count)
					{
						ap_.player.useCardTypeFocus_ = cardList_[focus_];
					}
					returnState_ = RETURN_STATE_END;
				}
			}
			else if (windowType_ == WINDOW_CARD_SHOP)
			{
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				moveFocus(cardList_.Count);
				// The shop closes on soft key 2, or on select when nothing is for sale. Otherwise
				// select buys one of the focused card and the window stays open for more.
				if (gc_.getKeyD(MyCanvas.KEY_SOFT_2) || (cardList_.Count == 0 && gc_.getKeyD(MyCanvas.KEY_SELECT)))
				{
					returnState_ = RETURN_STATE_END;
				}
				else if (gc_.getKeyD(MyCanvas.KEY_SELECT))
				{
					// moveFocus has just clamped focus_ into the list, so the index is in range
					// here.
					buyCard(cardList_[focus_]);
				}
			}
			return returnState_;
		}

		/** 是／否：左右で選び決定。1キー＝是、2キー＝否、戻る＝否。OKは決定か1キーか戻る */
		private void processDialog()
		{
			gc_.setSoftLabel(string.Empty, string.Empty);
			if (dialogType_ == DIALOG_TYPE_OK)
			{
				if (gc_.getKeyD(MyCanvas.KEY_SELECT) || gc_.getKeyD(MyCanvas.KEY_1) || gc_.getKeyD(MyCanvas.KEY_SOFT_2))
				{
					returnState_ = RETURN_STATE_DIALOG_YES;
				}
				return;
			}
			// Left or right flips focus between Yes (0) and No (1).
			if (gc_.getKeyDtoA(MyCanvas.KEY_LEFT) || gc_.getKeyDtoA(MyCanvas.KEY_RIGHT))
			{
				focus_ = 1 - focus_;
			}
			// Number keys answer directly and are checked before select, so key 1 wins if both
			// arrive in the same frame; soft key 2 counts as No.
			if (gc_.getKeyD(MyCanvas.KEY_1))
			{
				focus_ = 0;
				returnState_ = RETURN_STATE_DIALOG_YES;
			}
			else if (gc_.getKeyD(MyCanvas.KEY_2) || gc_.getKeyD(MyCanvas.KEY_SOFT_2))
			{
				focus_ = 1;
				returnState_ = RETURN_STATE_DIALOG_NO;
			}
			else if (gc_.getKeyD(MyCanvas.KEY_SELECT))
			{
				returnState_ = focus_ == 0 ? RETURN_STATE_DIALOG_YES : RETURN_STATE_DIALOG_NO;
			}
		}

		/** 上下でリストの行を動かす（端で回る） */
		private void moveFocus(int num)
		{
			// An empty list pins focus to 0; callers guard against indexing with it.
			if (num <= 0)
			{
				focus_ = 0;
				return;
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_UP))
			{
				// Up and down wrap around. With five rows, up from 0 gives (0 + 4) % 5 = 4, and
				// down from 4 gives 0.
				focus_ = (focus_ + num - 1) % num;
			}
			else if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN))
			{
				focus_ = (focus_ + 1) % num;
			}
			// The clamp catches a focus_ left out of range when no key was pressed, for example
			// one set by touch.
			focus_ = AppData.clamp(focus_, 0, num - 1);
			fixScroll();
		}

		/// <summary>
		/// Moves scroll_ only as far as needed to keep focus_ among the visible rows. With six
		/// rows, scroll_ 0 and focus_ 8, scroll_ becomes 3, so rows 3 to 8 show.
		/// </summary>
		private void fixScroll()
		{
			int rows = listRows();
			if (focus_ < scroll_)
			{
				scroll_ = focus_;
			}
			if (scroll_ + rows <= focus_)
			{
				scroll_ = focus_ - rows + 1;
			}
		}

		/** 一度に見せるリストの行数 */
		private int listRows()
		{
			if (windowType_ == WINDOW_CARD_SHOP)
			{
				return LIST_ROW - 1;
			}
			if (windowType_ == WINDOW_PLAY_POINT)
			{
				return LIST_ROW / 2;
			}
			return LIST_ROW;
		}

		/** 一枚買う。お金・箱の空き・在庫を見る */
		private void buyCard(int type)
		{
			// Checks run in order: shop stock, money, then card box space against
			// SAVEI_CARD_STOCK_MAX. The first failed check only sets the notice. On success, money
			// is subtracted and logged as spending in moneyTableAdd, one card is added, and shop
			// stock drops by one.
			CardList card = ap_.cardList[type];
			if (card.shopHaveNum <= 0)
			{
				notice_ = "已经卖完了";
			}
			else if (ap_.player.getMoney() < card.price)
			{
				notice_ = "资金不足";
			}
			else if (ap_.save_.ints[AppData.SAVEI_CARD_STOCK_MAX] <= ap_.player.getAllCardsNum())
			{
				notice_ = "卡片箱已经满了";
			}
			else
			{
				ap_.player.subMoney(card.price);
				ap_.player.moneyTableAdd[Player.TABLE_AOTHR][Player.TABLE_MONEY_OUT] += card.price;
				ap_.player.addCard(type, 1);
				card.shopHaveNum--;
				notice_ = "购买了" + card.name;
			}
		}

		/** プレゼントをもらう（パネルの presentScript から一つ）。お知らせの文を返す */
		private string receivePresent(MapChip2 chip)
		{
			// The flag is cleared first, so the present is used up even when the script list is
			// empty.
			chip.presentFlag = AppData.NO;
			int[][] script = ap_.panelEventList[chip.getEventType()].presentScript;
			if (script == null || script.Length == 0)
			{
				return "什么也没有";
			}
			// Each script entry is a pair: present type, then an amount or index.
			int[] present = script[gc_.getRandInt(script.Length)];
			int type = present[0];
			int value = present[1];
			Player player = ap_.player;
			// Food, work points and money are also logged as income in moneyTableAdd; cards and
			// harvests are not.
			if (type == PanelData.PRESENT_TYPE_FOOD)
			{
				player.addFood(value);
				player.moneyTableAdd[Player.TABLE_FOOD][Player.TABLE_MONEY_IN] += value;
				return AppData.STRTBL[AppData.STR_ESAGA] + value + AppData.STRTBL[AppData.STR_KO_OKURAREMASITA];
			}
			if (type == PanelData.PRESENT_TYPE_WORK_POINT)
			{
				player.addWorkPoint(value);
				player.moneyTableAdd[Player.TABLE_WORK_POINT][Player.TABLE_MONEY_IN] += value;
				return AppData.STRTBL[AppData.STR_SIZAIGA] + value + AppData.STRTBL[AppData.STR_KO_OKURAREMASITA];
			}
			if (type == PanelData.PRESENT_TYPE_MONEY)
			{
				player.addMoney(value);
				player.moneyTableAdd[Player.TABLE_AOTHR][Player.TABLE_MONEY_IN] += value;
				return MyCanvas.commaSeparate(value) + AppData.STRTBL[AppData.STR_SYOUKIN];
			}
			if (type == PanelData.PRESENT_TYPE_CARD)
			{
				player.addCard(value, 1);
				return ap_.cardList[value].name + " 1" + AppData.STRTBL[AppData.STR_MAI_OKURAREMASITA];
			}
			if (type == PanelData.PRESENT_TYPE_HARVEST)
			{
				// Harvest entry [0] counts items and [1] marks the harvest as obtained.
				player.harvestList[value][0]++;
				player.harvestList[value][1] = AppData.YES;
				return PanelData.harvestNameList[value] + " 1" + AppData.STRTBL[AppData.STR_KO_OKURAREMASITA];
			}
			// Any other type gives nothing, and the present flag is already cleared.
			return "什么也没有";
		}

		//--------------------------------------------------
		// タッチ
		//--------------------------------------------------

		public int getTouchValue(int type, int index)
		{
			// Rows pack their index into the low 16 bits (VALUE_SELECT | index in drawListRow);
			// clearing those bits leaves only the kind to compare.
			type &= ~0xffff;
			if (type == GameView.VALUE_SELECT)
			{
				return focus_;
			}
			return 0;
		}

		public void setTouchValue(int type, int value)
		{
			type &= ~0xffff;
			if (type == GameView.VALUE_KEY)
			{
				// Key touches arrive as a key id, which is turned into its bit and passed to
				// keyClick as if the key were pressed.
				gc_.keyClick(1 << value);
			}
			else if (type == GameView.VALUE_SELECT)
			{
				// A row tap sets focus_ and scrolls it into view.
				focus_ = value;
				fixScroll();
			}
		}

		//--------------------------------------------------
		// 描画
		//--------------------------------------------------

		public void draw(Graphics g)
		{
			// Present windows reuse the talk layout; event windows use the normal frame with an
			// optional panel picture above the text.
			if (windowType_ == WINDOW_TALK || windowType_ == WINDOW_PRESENT)
			{
				drawPages(g, AppData.WINDOW_TYPE_TALK, TALK_W, TALK_H, null);
			}
			else if (windowType_ == WINDOW_EVENT)
			{
				drawPages(g, AppData.WINDOW_TYPE_NORMAL, TALK_W, TALK_H, getPanelImage());
			}
			else if (windowType_ == WINDOW_NEWS)
			{
				drawPages(g, AppData.WINDOW_TYPE_NEWS, NEWS_W, NEWS_H, null);
			}
			else if (windowType_ == WINDOW_DIALOG)
			{
				drawDialog(g);
			}
			else if (windowType_ == WINDOW_FUN_LIST)
			{
				drawFunList(g);
			}
			else if (windowType_ == WINDOW_TITLE)
			{
				drawTitleList(g);
			}
			else if (windowType_ == WINDOW_USE_CARD || windowType_ == WINDOW_CARD_SHOP)
			{
				drawCardList(g);
			}
			else if (windowType_ == WINDOW_PLAY_POINT)
			{
				drawPlayPoint(g);
			}
		}

		private int getBarHeight()
		{
			return ap_.getCommonImg(AppData.COMMON_IMG_SYSTEM_WINDOW_BAR).getHeight();
		}

		/** イベント窓に出すパネルの絵（なければ null） */
		private Image getPanelImage()
		{
			// Returns a picture only for an index inside the map image array.
			if (eventOpenPanelType == AppData.ERR_NUM || ap_.getMapImg().Length <= eventOpenPanelType)
			{
				return null;
			}
			return ap_.getMapImg(eventOpenPanelType);
		}

		/** ページ送りの窓。画面のどこを触っても次へ */
		private void drawPages(Graphics g, int winType, int w, int h, Image picture)
		{
			// A picture adds its height plus an 8-pixel gap to the window.
			int picH = picture != null ? picture.getHeight() + 8 : 0;
			int[] pos = AppData.drawWindow(g, winType, title_, w, h + picH, 0, null);
			int bar = getBarHeight();
			int y = pos[1] + bar + 14;
			// News text starts lower so it sits inside the news box, which drawWindow places 37
			// pixels below the bar.
			if (windowType_ == WINDOW_NEWS)
			{
				y = pos[1] + bar + 42;
			}
			if (picture != null)
			{
				gc_.drawImage(g, picture, pos[0] + (w - picture.getWidth()) / 2, y);
				y += picH;
			}
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			string[] lines = pages_[page_];
			for (int i = 0; i < lines.Length; i++)
			{
				gc_.drawString(g, lines[i], pos[0] + 12, y + i * LINE_H);
			}
			// The next-page mark blinks on a 16-frame cycle, showing for 10 frames, and appears
			// only while pages remain.
			blink_ = (blink_ + 1) % 16;
			if (page_ < pages_.Length - 1 && blink_ < 10)
			{
				gc_.drawString(g, "▼", pos[0] + w - 24, pos[1] + h + picH - 20);
			}
			// A lowest-priority touch over everything acts as select, so a tap anywhere turns the
			// page.
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SELECT, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/** ダイアログ：文と「是」「否」（OK は「了解」）のボタン */
		private void drawDialog(Graphics g)
		{
			string[] lines = pages_[0];
			// Height grows with the line count. If the bar were 16 pixels tall, three lines would
			// give 16 + 24 + 48 + 16 + 16 = 120.
			int h = getBarHeight() + 24 + lines.Length * LINE_H + BUTTON_H + 16;
			// buttonNum 1 makes drawWindow leave 18 pixels below its inner box for the buttons.
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, title_, DIALOG_W, h, 1, null);
			int y = pos[1] + getBarHeight() + 14;
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			for (int i = 0; i < lines.Length; i++)
			{
				gc_.drawAnchorString(g, lines[i], pos[0], y + i * LINE_H, DIALOG_W, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			}
			int by = pos[1] + h - BUTTON_H - 6;
			if (dialogType_ == DIALOG_TYPE_OK)
			{
				drawButton(g, "了解", pos[0] + (DIALOG_W - BUTTON_W) / 2, by, true, GameView.KEYID_1);
			}
			else
			{
				// Yes sits left of center and No right of it, 16 pixels apart. With DIALOG_W 200,
				// Yes starts 32 pixels in and No starts 108 pixels in.
				drawButton(g, "是", pos[0] + DIALOG_W / 2 - BUTTON_W - 8, by, focus_ == 0, GameView.KEYID_1);
				drawButton(g, "否", pos[0] + DIALOG_W / 2 + 8, by, focus_ == 1, GameView.KEYID_2);
			}
		}

		/// <summary>
		/// The focused button is filled with the cursor color, others with light gray.
		/// </summary>
		private void drawButton(Graphics g, string label, int x, int y, bool focus, int keyID)
		{
			gc_.setColor(g, focus ? MyCanvas.DEFAULT_CURSOR_COLOR : Graphics.getColorOfRGB(220, 220, 220));
			gc_.fillRect(g, x, y, BUTTON_W, BUTTON_H);
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			gc_.drawRect(g, x, y, BUTTON_W, BUTTON_H);
			gc_.drawAnchorString(g, label, x, y + 2, BUTTON_W, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			// Touching a button clicks KEYID_1 or KEYID_2, which processDialog treats as an
			// immediate answer rather than a focus change.
			GameView.addTouch(g, GameView.ID_KEYCLICK, x + MyCanvas.drawOffsetPos_x, y + MyCanvas.drawOffsetPos_y, BUTTON_W, BUTTON_H, keyID);
		}

		/** 客の種類ごと（男・女）に前の値から今の値へ数え上げる */
		private void drawFunList(Graphics g)
		{
			// Names are stored at the HUMAN_TYPE indices, so funList_ must have a row at each of
			// them.
			string[] names = new string[funList_.Length];
			names[FieldMapManager.HUMAN_TYPE_NEAR] = "附近";
			names[FieldMapManager.HUMAN_TYPE_CAR] = "开车";
			names[FieldMapManager.HUMAN_TYPE_CITY] = "城市";
			names[FieldMapManager.HUMAN_TYPE_FOREIGN] = "外国";
			int h = getBarHeight() + 40 + funList_.Length * LINE_H;
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, title_, LIST_W, h, 0, null);
			int y = pos[1] + getBarHeight() + 12;
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
			gc_.drawString(g, "男", pos[0] + 90, y);
			gc_.drawString(g, "女", pos[0] + 160, y);
			for (int i = 0; i < funList_.Length; i++)
			{
				int ly = y + (i + 1) * LINE_H;
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
				gc_.drawString(g, names[i], pos[0] + 16, ly);
				for (int j = 0; j < 2; j++)
				{
					int add = funAdd_[i][j];
					// funList_ already holds the new value, so the starting value is the new value
					// minus add. With new 10, add 4 and funFrame_ 10 of 20, 6 + 4·10/20 = 8 is
					// shown.
					int shown = funList_[i][j] - add + add * funFrame_ / FUN_ANIME_FRAME;
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, "" + shown, pos[0] + 80 + j * 70, ly);
					if (add != 0)
					{
						gc_.setColor(g, add > 0 ? MyCanvas.DEFAULT_COLOR_RED : MyCanvas.DEFAULT_COLOR_BLUE);
						gc_.drawString(g, (add > 0 ? "+" : "") + add, pos[0] + 110 + j * 70, ly);
					}
				}
			}
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SELECT, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/** 称号の一覧と、選んでいる称号の条件・進み具合・取った日 */
		private void drawTitleList(Graphics g)
		{
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, title_, LIST_W, LIST_H, 0, null);
			int y = pos[1] + getBarHeight() + 12;
			Player player = ap_.player;
			if (cardList_.Count == 0)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, "还没有称号", pos[0] + 16, y);
			}
			// Draws at most LIST_ROW rows, starting at scroll_.
			for (int i = scroll_; i < cardList_.Count && i < scroll_ + LIST_ROW; i++)
			{
				int ly = y + (i - scroll_) * LINE_H;
				int no = cardList_[i];
				string state = string.Empty;
				// A title counts as obtained when getTitleList holds something other than ERR_NUM;
				// that value is the day shown through dateString below.
				if (player.getTitleList[no] != AppData.ERR_NUM)
				{
					state = "取得";
				}
				else if (no == player.getTitleFocus)
				{
					state = "挑战中";
				}
				drawListRow(g, pos, i, ly, ap_.titleList[no].name, state);
			}
			if (focus_ < cardList_.Count)
			{
				int no = cardList_[focus_];
				TitleList title = ap_.titleList[no];
				int dy = y + LIST_ROW * LINE_H + 8;
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				if (player.getTitleList[no] != AppData.ERR_NUM)
				{
					gc_.drawString(g, "取得日 " + dateString(player.getTitleList[no]), pos[0] + 16, dy);
				}
				else
				{
					int guest = title.termGuest;
					long money = title.termMoney;
					// Progress shows only for the current challenge title; other unobtained titles
					// show zero against their targets.
					int nowGuest = no == player.getTitleFocus ? player.getTitleTermGuest : 0;
					long nowMoney = no == player.getTitleFocus ? player.getTitleTermMoney : 0;
					gc_.drawString(g, "来客 " + nowGuest + " / " + guest + AppData.STRTBL[AppData.STR_S_NIN], pos[0] + 16, dy);
					gc_.drawString(g, "资金 " + MyCanvas.commaSeparate(nowMoney) + " / " + MyCanvas.commaSeparate(money), pos[0] + 16, dy + LINE_H);
				}
			}
			// A tap outside the rows acts as soft key 2, which closes the window.
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/** カードの一覧（使用：持っている枚数、店：値段と在庫）と説明 */
		private void drawCardList(Graphics g)
		{
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, title_, LIST_W, LIST_H, 0, null);
			int y = pos[1] + getBarHeight() + 12;
			if (windowType_ == WINDOW_CARD_SHOP)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
				gc_.drawString(g, "资金 " + MyCanvas.commaSeparate(ap_.player.getMoney()) + AppData.STRTBL[AppData.STR_YEN], pos[0] + 16, y);
				y += LINE_H;
			}
			// With an empty list, a message replaces the rows and a tap anywhere acts as select,
			// which process treats as closing.
			if (cardList_.Count == 0)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawString(g, windowType_ == WINDOW_USE_CARD ? "没有卡片" : notice_, pos[0] + 16, y);
				GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SELECT, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
				return;
			}
			int rows = listRows();
			for (int i = scroll_; i < cardList_.Count && i < scroll_ + rows; i++)
			{
				CardList card = ap_.cardList[cardList_[i]];
				string right;
				if (windowType_ == WINDOW_USE_CARD)
				{
					right = "×" + ap_.player.getCardsNum(card.ID);
				}
				else
				{
					right = MyCanvas.commaSeparate(card.price) + AppData.STRTBL[AppData.STR_YEN] + " 剩" + card.shopHaveNum;
				}
				drawListRow(g, pos, i, y + (i - scroll_) * LINE_H, card.name, right);
			}
			int dy = y + rows * LINE_H + 8;
			// The focused card's explanation is wrapped into two-line pages of TALK_WIDTH
			// characters, and only the first page is drawn.
			CardList focusCard = ap_.cardList[cardList_[focus_]];
			string[][] explain = MyCanvas.toStrCustomArray(new string[] { focusCard.explain }, 2, TALK_WIDTH);
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			for (int i = 0; i < explain[0].Length; i++)
			{
				gc_.drawString(g, explain[0][i], pos[0] + 16, dy + i * LINE_H);
			}
			if (windowType_ == WINDOW_CARD_SHOP)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
				// The shop adds the latest notice and how many of the focused card the player has.
				gc_.drawString(g, notice_ + "（持有" + ap_.player.getCardsNum(focusCard.ID) + "）", pos[0] + 16, dy + 2 * LINE_H);
			}
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		/** リストの一行：選んでいる行は色を付ける。触ると選び（マーカー）、もう一度で決定 */
		private void drawListRow(Graphics g, int[] pos, int index, int y, string left, string right)
		{
			int x = pos[0] + 12;
			int w = LIST_W - 24;
			// Only the focused row gets the cursor fill.
			if (index == focus_)
			{
				gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
				gc_.fillRect(g, x, y - 1, w, LINE_H - 1);
			}
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			gc_.drawString(g, left, x + 4, y);
			gc_.drawAnchorString(g, right, x, y, w - 4, 0, MyCanvas.ANCHOR_RIGHT);
			GameView.addTouch(g, GameView.ID_LIST, x + MyCanvas.drawOffsetPos_x, y - 1 + MyCanvas.drawOffsetPos_y, w, LINE_H - 1, GameView.VALUE_SELECT | index, TouchOption.create(TouchOption.FLAG_MARKER));
		}

		/** プレイポイントの各行の値（並びは STR_PLAYPOINT_DETAIL）。points に行ごとの点を入れる */
		private string[] getPlayPointValues(long[] points)
		{
			int[] pp = ap_.playPoint;
			string title = AppData.STRTBL[AppData.STR_MISYUTOKU];
			long titleBonus = 0;
			int allTitle = pp[AppData.PLAY_POINT_TITLE_ALL_OK];
			if (allTitle != 0)
			{
				// allTitle uses dateString's 48-per-year scale. The bonus is 21 minus the year,
				// never below 0: allTitle 100 is year 3, giving 18, which becomes 18,000,000
				// points.
				titleBonus = AppData.clampMin(21 - (allTitle / 48 + 1), 0);
				title = (allTitle / 48 + 1) + AppData.STRTBL[AppData.STR_NEN_SYUTOKU];
			}
			string[] values = {
				title,
				MyCanvas.commaSeparate(ap_.playPointMaxMoney) + AppData.STRTBL[AppData.STR_S_YEN],
				pp[AppData.PLAY_POINT_MAX_GUEST] + AppData.STRTBL[AppData.STR_S_NIN],
				pp[AppData.PLAY_POINT_OPEN_PANEL_NUM] + " /" + ap_.panelEventList.Length,
				pp[AppData.PLAY_POINT_OPEN_TOUR_NUM] + " /" + ap_.tourList.Length,
				pp[AppData.PLAY_POINT_OPEN_DISH] + " /" + ap_.hotelList.Length,
				pp[AppData.PLAY_POINT_OPEN_WORK] + " /" + ap_.workList.Length,
				pp[AppData.PLAY_POINT_OPEN_FISH_NUM] + " /" + ap_.defFishData.Length,
				pp[AppData.PLAY_POINT_OPEN_HARVEST] + " /" + (PanelData.harvestNameList.Length - 2),
				pp[AppData.PLAY_POINT_OPNE_SERVICE] + " /" + ap_.officeList.Length,
				pp[AppData.PLAY_POINT_OPEN_RESEARCH] + " /" + ap_.researchList.Length,
				pp[AppData.PLAY_POINT_FISH_NUM] + " 只",
				pp[AppData.PLAY_POINT_MAX_FISH_SIZE] + " cm"
			};
			if (points != null)
			{
				// Each row's points are its value times a fixed weight, except max money, which is
				// divided by 1000; for example, 250 max guests give 25,000 points.
				points[0] = titleBonus * 1000000;
				points[1] = ap_.playPointMaxMoney / 1000;
				points[2] = pp[AppData.PLAY_POINT_MAX_GUEST] * 100L;
				points[3] = pp[AppData.PLAY_POINT_OPEN_PANEL_NUM] * 10000L;
				points[4] = pp[AppData.PLAY_POINT_OPEN_TOUR_NUM] * 10000L;
				points[5] = pp[AppData.PLAY_POINT_OPEN_DISH] * 10000L;
				points[6] = pp[AppData.PLAY_POINT_OPEN_WORK] * 10000L;
				points[7] = pp[AppData.PLAY_POINT_OPEN_FISH_NUM] * 10000L;
				points[8] = pp[AppData.PLAY_POINT_OPEN_HARVEST] * 10000L;
				points[9] = pp[AppData.PLAY_POINT_OPNE_SERVICE] * 10000L;
				points[10] = pp[AppData.PLAY_POINT_OPEN_RESEARCH] * 10000L;
				points[11] = pp[AppData.PLAY_POINT_FISH_NUM] * 1000L;
				points[12] = pp[AppData.PLAY_POINT_MAX_FISH_SIZE] * 2000L;
			}
			return values;
		}

		/** プレイポイント：合計と、行ごとの値→点 */
		private void drawPlayPoint(Graphics g)
		{
			// Row names come from one comma-separated string; if it has fewer entries than rows,
			// the missing names are blank.
			string[] names = MyCanvas.split(AppData.STRTBL[AppData.STR_PLAYPOINT_DETAIL], ",");
			long[] points = new long[PLAY_POINT_ROW_NUM];
			string[] values = getPlayPointValues(points);
			long total = 0;
			// The total sums every row, not only the visible ones.
			for (int i = 0; i < points.Length; i++)
			{
				total += points[i];
			}
			int[] pos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, title_, LIST_W, LIST_H, 0, null);
			int y = pos[1] + getBarHeight() + 12;
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
			gc_.drawString(g, ap_.systemSettingString_[AppData.SYSTEMSTR_PLAY_NAME], pos[0] + 16, y);
			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
			gc_.drawAnchorString(g, MyCanvas.commaSeparate(total) + "P", pos[0], y, LIST_W - 16, 0, MyCanvas.ANCHOR_RIGHT);
			y += LINE_H + 4;
			int shown = listRows();
			for (int i = scroll_; i < values.Length && i < scroll_ + shown; i++)
			{
				// Each entry spans two lines: the name and value row, then its points on the line
				// below.
				int ly = y + (i - scroll_) * LINE_H * 2;
				drawListRow(g, pos, i, ly, i < names.Length ? names[i] : string.Empty, values[i]);
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
				gc_.drawAnchorString(g, "→ " + MyCanvas.commaSeparate(points[i]) + "P", pos[0], ly + LINE_H, LIST_W - 16, 0, MyCanvas.ANCHOR_RIGHT);
			}
			GameView.addTouch(GameView.ID_KEYCLICK, GameView.KEYID_SOFT2, TouchOption.create(TouchOption.FLAG_MIN_PRIORITY));
		}

		//--------------------------------------------------
		// 文字
		//--------------------------------------------------

		/** 置き換え→改行で分け→ページに分ける。要素ごとに新しいページ */
		private static string[][] makePages(string[] texts, string replace, int row, int width)
		{
			List<string[]> pages = new List<string[]>();
			for (int i = 0; i < texts.Length; i++)
			{
				// Null text or a null replacement is treated as empty. The text is substituted
				// first, then split at newlines, then paged into row lines of width characters.
				string text = MyCanvas.replace(texts[i] == null ? string.Empty : texts[i], replace == null ? string.Empty : replace);
				pages.AddRange(MyCanvas.toStrCustomArray(MyCanvas.split(text, "\n"), row, width));
			}
			// Guarantees at least one page, so pages_[page_] and the dialog's pages_[0] exist even
			// when no page was produced.
			if (pages.Count == 0)
			{
				pages.Add(new string[0]);
			}
			return pages.ToArray();
		}

		/** ページをまとめて一つの行の並びにする（ダイアログ用） */
		private static string[] flatLines(string[][] pages)
		{
			List<string> lines = new List<string>();
			for (int i = 0; i < pages.Length; i++)
			{
				lines.AddRange(pages[i]);
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Unlisted types, including EVENT_TYPE_MESSAGE, get the generic title.
		/// </summary>
		private static string getEventTitle(int eventType)
		{
			if (eventType == EVENT_TYPE_GET_RANKING)
			{
				return "排行榜";
			}
			if (eventType == EVENT_TYPE_OPEN_SERVICE)
			{
				return "新服务";
			}
			if (eventType == EVENT_TYPE_OPEN_DISH)
			{
				return "新料理";
			}
			if (eventType == EVENT_TYPE_OPNE_PANEL)
			{
				return "新面板";
			}
			return "信息";
		}

		/** STATE_DAY の値を「年月周」にする */
		private static string dateString(int day)
		{
			// Uses 48 days per year and 4 per month, numbered from 1. Day 53 gives year 2, month
			// 53/4 − 12 + 1 = 2, and week 53 % 4 + 1 = 2.
			return (day / 48 + 1) + AppData.STRTBL[AppData.STR_YEAR] + (day / 4 - day / 48 * 12 + 1) + AppData.STRTBL[AppData.STR_MONTH] + (day % 4 + 1) + AppData.STRTBL[AppData.STR_WEEK];
		}
	}
}
