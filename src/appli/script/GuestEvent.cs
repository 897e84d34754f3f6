// line: humanType,sex,lv,nScr,(eventType,no)...   (eventType as Research.EVENT_TYPE_*)
using mySystem.ui;

namespace appli.script
{
	/**
	 * 客の盛り上がりレベルが上がった時のイベント
	 */
	public class GuestEvent
	{
		public int humanType;		// 客の種類（FieldMapManager.HUMAN_TYPE_*）
		public int sex;				// Human.TYPE_MAN / TYPE_WOMAN
		public int lv;				// このレベルになった時
		public int[][] script;		// {イベントの種類, 番号}

		/// <summary>
		/// Reads three fixed values, then a count and that many two-value pairs, stored as
		/// script[j][0] and script[j][1].
		/// </summary>
		public static GuestEvent load(string text)
		{
			GuestEvent ev = new GuestEvent();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			ev.humanType = int.Parse(data[i++]);
			ev.sex = int.Parse(data[i++]);
			ev.lv = int.Parse(data[i++]);
			// Example: "2,0,3,1,5,7" gives humanType 2, sex 0, lv 3 and script {{5,7}}.
			ev.script = new int[int.Parse(data[i++])][];
			for (int j = 0; j < ev.script.Length; j++)
			{
				ev.script[j] = new int[2];
				ev.script[j][0] = int.Parse(data[i++]);
				ev.script[j][1] = int.Parse(data[i++]);
			}
			return ev;
		}
	}
}
