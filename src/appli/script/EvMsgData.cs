// line: type,talkNo,text   (talkNo: index into the talk table shown after the message, -1 = none)
using appli.resource;
using mySystem.ui;

namespace appli.script
{
	/**
	 * イベントメッセージの定義（会話の後に読むこと）
	 */
	public class EvMsgData
	{
		public int type;					// 窓の種類（出す絵）
		public TalkData talk;				// 続けて出す会話（なければ null）
		public string text = string.Empty;	// メッセージ

		public static EvMsgData load(string text)
		{
			EvMsgData msg = new EvMsgData();
			string[] data = MyCanvas.split(text, ",");
			int i = 0;
			msg.type = int.Parse(data[i++]);
			int talkNo = int.Parse(data[i++]);
			if (talkNo != AppData.ERR_NUM)
			{
				msg.talk = AppData.getInstance().talkList[talkNo];
			}
			msg.text = data[i++];
			return msg;
		}
	}
}
