/*
 * Debug menu that adds money, food, materials and cards to the player and toggles two debug flags.
 * update moves the focus with up and down, wrapping at both ends, runs the focused entry through
 * exe on select, and pops the form when the back soft label is pushed. draw paints a box with
 * every entry and a highlight bar behind the focused one. The MENU_* values must follow the order
 * of MENU_STR, because exe and draw both work by position.
 */
using appli.obj;
using appli.resource;
using mySystem.ui;

namespace form
{
	/**
	 * デバッグメニュー（Config.DEBUG の時だけゲーム画面から開く）。
	 * 上下で選び、決定でプレイヤーの持ち物を増やしたりデバッグ用の旗を切り替える。「返回」で戻る
	 */
	public class DebugForm : MyFormBase
	{
		private const int FORMID_DEBUG = 101;	// AppData.FORMID_* と重ならない番号
		private const int LINE_H = 16;

		private const int MENU_MONEY = 0;
		private const int MENU_FOOD = 1;
		private const int MENU_WORK_POINT = 2;
		private const int MENU_CARD = 3;
		private const int MENU_DEBUG_MODE = 4;
		private const int MENU_FISHING_SCENE = 5;

		private static readonly string[] MENU_STR = {
			"所持金 +1,000,000",
			"饵料 +100",
			"资材 +100",
			"卡片 各+1",
			"调试显示 ON/OFF",
			"一直钓鱼 ON/OFF",
		};

		private int focus_;

		public DebugForm() : base(FORMID_DEBUG)
		{
		}

		public override bool init()
		{
			base.init();
			focus_ = 0;
			setSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[AppData.SOFT_MODORU]);
			return true;
		}

		public override bool update()
		{
			base.update();

			if (gc_.getKeyDtoA(MyCanvas.KEY_UP))
			{
				// Adding the length before the modulo keeps the index from going negative: from 0
				// the focus goes to (0 - 1 + 6) % 6 = 5, the last entry.
				focus_ = (focus_ - 1 + MENU_STR.Length) % MENU_STR.Length;
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN))
			{
				focus_ = (focus_ + 1) % MENU_STR.Length;
			}
			if (gc_.getKeyD(MyCanvas.KEY_SELECT))
			{
				exe(focus_);
			}
			if (apdat_.isPushSoftLabel(AppData.SOFT_MODORU))
			{
				return pop();
			}
			return true;
		}

		private void exe(int menu)
		{
			Player player = apdat_.player;
			if (menu == MENU_MONEY)
			{
				player.addMoney(1000000);
			}
			else if (menu == MENU_FOOD)
			{
				player.addFood(100);
			}
			else if (menu == MENU_WORK_POINT)
			{
				player.addWorkPoint(100);
			}
			else if (menu == MENU_CARD)
			{
				// Gives one of every card, by index from 0 up to the length of the card list.
				for (int i = 0; i < apdat_.cardList.Length; i++)
				{
					player.addCard(i, 1);
				}
			}
			else if (menu == MENU_DEBUG_MODE)
			{
				apdat_.debugModeFlag = !apdat_.debugModeFlag;
			}
			else if (menu == MENU_FISHING_SCENE)
			{
				apdat_.debugExeFishingScene = !apdat_.debugExeFishingScene;
			}
		}

		public override void draw(Graphics g)
		{
			base.draw(g);

			int x = 20;
			int y = 20;
			// The box grows with the number of entries: 24 for the title plus 16 per entry, so 24
			// + 6 * 16 = 120 for six entries.
			AppData.drawBox(g, x, y, 200, 24 + MENU_STR.Length * LINE_H);
			g.setColor(MyCanvas.DEFAULT_COLOR_BLACK);
			g.drawString("DEBUG", x + 8, y + 16);
			for (int i = 0; i < MENU_STR.Length; i++)
			{
				int ly = y + 24 + i * LINE_H;
				if (i == focus_)
				{
					g.setColor(MyCanvas.DEFAULT_CURSOR_COLOR);
					g.fillRect(x + 4, ly, 192, LINE_H);
				}
				g.setColor(MyCanvas.DEFAULT_COLOR_BLACK);
				g.drawString(MENU_STR[i], x + 8, ly + 13);
			}
		}
	}
}
