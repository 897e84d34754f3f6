// line: name,termGuest,termMoney,nOpen,(len,ints...)...,nGet,(len,ints...)...,nBonus,(len,ints...)...
using mySystem.ui;

namespace appli.script
{
	/**
	 * 称号の定義
	 */
	public class TitleList
	{
		// bonusScript の種類 {種類, 数} / {BONUS_SCR_CARD, カード番号, 枚数}
		public const int BONUS_SCR_CARD = 0;
		public const int BONUS_SCR_WORK = 1;
		public const int BONUS_SCR_FOOD = 2;
		public const int BONUS_SCR_MONEY = 3;

		public string name = string.Empty;
		public int termGuest;			// 取るのに要る来客数
		/// <summary>
		/// Parsed with long.Parse, so the required money can go past the int range.
		/// </summary>
		public long termMoney;			// 取るのに要る所持金
		public int[][] openScript;		// 挑戦が始まった時のスクリプト
		public int[][] getScript;		// 取った時のスクリプト
		public int[][] bonusScript;		// 取った時の報酬

		public static TitleList load(string text)
		{
			TitleList list = new TitleList();
			string[] data = MyCanvas.split(text, ",");
			int p = 0;
			list.name = data[p++];
			list.termGuest = int.Parse(data[p++]);
			list.termMoney = long.Parse(data[p++]);
			// The three scripts sit back to back in the line. Their order is open, get, bonus, and
			// each one starts where readScript left p after the one before.
			list.openScript = readScript(data, ref p);
			list.getScript = readScript(data, ref p);
			list.bonusScript = readScript(data, ref p);
			return list;
		}

		// 行数、各行は長さと数値
		private static int[][] readScript(string[] data, ref int p)
		{
			// Example: "2,1,9,3,0,4,5" is a count of 2, then row {9} (length 1) and row {0,4,5}
			// (length 3), and p ends just past 5. A count of 0 gives an empty array and uses up
			// only that one value.
			int[][] scr = new int[int.Parse(data[p++])][];
			for (int i = 0; i < scr.Length; i++)
			{
				scr[i] = new int[int.Parse(data[p++])];
				for (int j = 0; j < scr[i].Length; j++)
				{
					scr[i][j] = int.Parse(data[p++]);
				}
			}
			return scr;
		}
	}
}
