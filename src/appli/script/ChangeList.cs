// line: changeType,changeTargetType,changeAfter,n,(effectType,effectNum)...
using mySystem.ui;

namespace appli.script
{
	/**
	 * パネルの変化の規則（カードを使った枚数、またはつながったパネルの数で別のパネルになる）
	 */
	public class ChangeList
	{
		public const int CHANGE_TYPE_CARD = 0;		// カードの使用枚数で変化
		public const int CHENGE_TYPE_CONNECT = 1;	// つながったパネルの数で変化

		// changeScript[i][...]
		public const int EFFECT_TYPE = 0;			// カード番号 / パネルの事件番号
		public const int EFFECT_NUM = 1;			// 要る数

		public int changeType;
		public int changeTargetType;	// 変化するパネルの事件番号
		public int changeAfter;			// 変化後のパネル
		public int[][] changeScript;

		/// <summary>
		/// Reads three fixed values, then a count n and n (effectType, effectNum) pairs, so the
		/// line holds 4 + 2n values. Any values after them are not read.
		/// </summary>
		public static ChangeList load(string text)
		{
			ChangeList list = new ChangeList();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			list.changeType = int.Parse(data[i++]);
			list.changeTargetType = int.Parse(data[i++]);
			list.changeAfter = int.Parse(data[i++]);
			// Example: "1,4,6,2,3,5,8,1" gives changeScript {{3,5},{8,1}}, with each row read
			// through EFFECT_TYPE and EFFECT_NUM.
			list.changeScript = new int[int.Parse(data[i++])][];
			for (int j = 0; j < list.changeScript.Length; j++)
			{
				list.changeScript[j] = new int[2];
				list.changeScript[j][EFFECT_TYPE] = int.Parse(data[i++]);
				list.changeScript[j][EFFECT_NUM] = int.Parse(data[i++]);
			}
			return list;
		}
	}
}
