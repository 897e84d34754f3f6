/*
 * Support screen that shows the version, platform and OS, followed by the exception passed in or,
 * when there is none, by the error text kept in the system save. init builds this text once and
 * splits it into lines. update scrolls one line per key between the first and the last line and
 * pops on select or back. draw paints from the scroll line downward.
 */
using System;
using appli.resource;
using mySystem.ui;

namespace form
{
	/**
	 * サポート用画面。
	 * 異常終了の時（#を押したまま）は渡されたエラーを、タイトルの「网站」長押しの時は保存されたエラー記録を、
	 * 版と機種の情報と一緒に表示する。上下で送り、決定か「返回」で戻る
	 */
	public class SpForm : MyFormBase
	{
		private const int FORMID_SP = 100;		// AppData.FORMID_* と重ならない番号
		private const int LINE_H = 14;

		private Exception e_;
		private string[] lines_;
		private int scroll_;

		public SpForm() : this(null)
		{
		}

		public SpForm(Exception e) : base(FORMID_SP)
		{
			e_ = e;
		}

		public override bool init()
		{
			base.init();

			string info = "ver." + AppData.APPLI_VERSION + "\n" + apdat_.platform_ + " " + apdat_.os_ + "\n";
			if (e_ != null)
			{
				info += e_.ToString();
			}
			else
			{
				info += apdat_.sysSave_.strs[AppData.SYSSAVES_ERROR];
			}
			lines_ = MyCanvas.split(info, "\n");
			scroll_ = 0;

			setSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[AppData.SOFT_MODORU]);
			return true;
		}

		public override bool update()
		{
			base.update();

			if (gc_.getKeyDtoA(MyCanvas.KEY_UP) && 0 < scroll_)
			{
				scroll_--;
			}
			if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN) && scroll_ < lines_.Length - 1)
			{
				scroll_++;
			}
			if (gc_.getKeyD(MyCanvas.KEY_SELECT) || apdat_.isPushSoftLabel(AppData.SOFT_MODORU))
			{
				return pop();
			}
			return true;
		}

		public override void draw(Graphics g)
		{
			base.draw(g);

			int h = view_.getGameHeight();
			g.setColor(0, 0, 60);
			g.fillRect(0, 0, view_.getGameWidth(), h);
			g.setColor(255, 255, 255);
			g.drawString("支持信息", 8, 18);
			for (int i = scroll_; i < lines_.Length; i++)
			{
				// Lines sit 14 pixels apart from y 40, so the loop stops once a line would start
				// below the game height.
				int y = 40 + (i - scroll_) * LINE_H;
				if (h < y)
				{
					break;
				}
				g.drawString(lines_[i], 8, y);
			}
		}
	}
}
