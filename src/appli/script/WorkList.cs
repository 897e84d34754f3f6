// line: workName,type,termEventType,termLv,workCost,workPoint,workTime,addSightseeing,addPopular,addNature,cardCreateRate,cardCreateType_A,cardCreateType_B,cardCreateType_C
using mySystem.ui;

namespace appli.script
{
	/**
	 * 改良工事の定義
	 */
	public class WorkList
	{
		// addPoint の並び（CardList.addPoints_ も同じ並び）
		public const int ADD_SIGHTSEEING = 0;
		public const int ADD_POPULAR = 1;
		public const int ADD_NATURE = 2;

		public string workName = string.Empty;
		public int type;				// 0:どのパネルでも 1:釣り場だけ
		public int[] term;				// 開放条件 {パネルの事件番号, レベル}
		public int workCost;			// お金
		public int workPoint;			// 資材
		public int workTime;			// 工期（10で1週）
		public int[] addPoint;			// 終わった時に上がるパラメータ
		public int cardCreateRate;		// カードができる確率（%）
		public int cardCreateType_A;	// できるカードの分類
		public int cardCreateType_B;
		public int cardCreateType_C;

		// 工事でできるカードの表（work-add の表から読む）
		public static int[] getCardClass;
		/// <summary>
		/// These tables are static, so every WorkList shares them; they are not held per row.
		/// </summary>
		public static int[] getCardType;
		public static int[] getCardAbsNum;

		/// <summary>
		/// Builds one work entry from a single CSV row whose fields follow the column order of the
		/// header line. The row needs at least fourteen fields, and a non-numeric field makes
		/// int.Parse throw.
		/// </summary>
		public static WorkList load(string text)
		{
			WorkList list = new WorkList();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			list.workName = data[i++];
			list.type = int.Parse(data[i++]);
			list.term = new int[2];
			list.term[0] = int.Parse(data[i++]);
			list.term[1] = int.Parse(data[i++]);
			list.workCost = int.Parse(data[i++]);
			list.workPoint = int.Parse(data[i++]);
			// On the scale of 10 per week, a workTime of 20 is two weeks.
			list.workTime = int.Parse(data[i++]);
			// The three raise values go into the slots named by the ADD_* constants, so the values
			// 5, 0 and 2 in those columns give addPoint {5, 0, 2}.
			list.addPoint = new int[3];
			list.addPoint[ADD_SIGHTSEEING] = int.Parse(data[i++]);
			list.addPoint[ADD_POPULAR] = int.Parse(data[i++]);
			list.addPoint[ADD_NATURE] = int.Parse(data[i++]);
			list.cardCreateRate = int.Parse(data[i++]);
			list.cardCreateType_A = int.Parse(data[i++]);
			list.cardCreateType_B = int.Parse(data[i++]);
			list.cardCreateType_C = int.Parse(data[i++]);
			return list;
		}
	}
}
