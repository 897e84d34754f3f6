// Stand-in for the C# side of the studio's native plug-in (BririlinPlugin): MainPanel is the native
// text-input panel. show() blocks on the device until the player confirms or cancels; here it prints
// the title and returns the text the host queued (EngineHost.QueueText), or null (cancel) when the
// host queued a cancel or nothing.
using UnityEngine;

public class BririlinPlugin
{
	public class MainPanel
	{
		private readonly string title_;
		private readonly string defaultText_;

		public MainPanel(string title, string defaultText)
		{
			title_ = title;
			defaultText_ = defaultText;
		}

		/// <summary>The entered text, or null when the input was cancelled.</summary>
		public string show()
		{
			string text = EngineHost.nextText();
			EngineHost.print("[TextInput] " + title_ + " (" + defaultText_ + ") -> " + (text == null ? "(cancel)" : text));
			return text;
		}
	}
}
