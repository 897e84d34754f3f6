// line: vehicleType,openTerm,enterMaxNum,humanMaxNum,nHuman,useHuman...
using mySystem.ui;

namespace appli.script
{
	/**
	 * 車・電車の種類ごとの定義
	 */
	public class CarList
	{
		public int vehicleType;		// Vehicle.TYPE_CAR / TYPE_TRAIN
		public int openTerm;		// 出てくる条件（電車は駅のある時 1）
		public int enterMaxMum;		// マップに同時に出られる台数
		public int humanMaxNum;		// 乗ってくる客の数
		public int[] useHuman;		// 乗ってくる客の種類

		/// <summary>
		/// Reads the fields in fixed order from one comma-separated line. The fifth value is a
		/// count n, and exactly n more values fill useHuman, so a line with fewer values fails on
		/// the array index.
		/// </summary>
		public static CarList load(string text)
		{
			CarList list = new CarList();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			list.vehicleType = int.Parse(data[i++]);
			list.openTerm = int.Parse(data[i++]);
			list.enterMaxMum = int.Parse(data[i++]);
			list.humanMaxNum = int.Parse(data[i++]);
			// Example: "0,1,3,5,2,7,9" gives useHuman {7, 9}, and a count of 0 leaves useHuman
			// empty.
			list.useHuman = new int[int.Parse(data[i++])];
			for (int j = 0; j < list.useHuman.Length; j++)
			{
				list.useHuman[j] = int.Parse(data[i++]);
			}
			return list;
		}
	}
}
