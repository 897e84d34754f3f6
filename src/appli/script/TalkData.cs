// lines: talks separated by an empty line; a talk is "charID,charName" then its text lines (joined with "\n")
using System.Collections.Generic;
using mySystem.ui;

namespace appli.script
{
	/**
	 * 会話の定義
	 */
	public class TalkData
	{
		public int charID;						// 話す人（-1 = なし）
		public string charName = string.Empty;	// 話す人の名前
		public string talkList = string.Empty;	// 話す文（行は "\n"、ページ送りは "\@"）

		public static TalkData[] load(string[] text)
		{
			List<TalkData> list = new List<TalkData>();
			TalkData talk = null;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i].Length == 0)
				{
					// 空行で一つの会話が終わる
					if (talk != null)
					{
						list.Add(talk);
						talk = null;
					}
				}
				else if (talk == null)
				{
					string[] data = MyCanvas.split(text[i], ",");
					talk = new TalkData();
					talk.charID = int.Parse(data[0]);
					talk.charName = data[1];
				}
				else if (talk.talkList.Length == 0)
				{
					talk.talkList = text[i];
				}
				else
				{
					talk.talkList += "\n" + text[i];
				}
			}
			if (talk != null)
			{
				list.Add(talk);
			}
			return list.ToArray();
		}
	}
}
