/*
 * A title-and-name holder whose only logic is setName, which the constructor also calls, so
 * getName never returns more than 10 characters.
 */
namespace appli.panel
{
	/**
	 * 観光地の名前を入れる欄（ネイティブの文字入力が使えない時の代わり）。
	 * 題と入力中の名前を持ち、名前は前後の空白を除いて NAME_MAX_LENGTH 文字までにする
	 */
	public class NameInputPanel
	{
		private const int NAME_MAX_LENGTH = 10;

		private string title_;
		private string name_;

		public NameInputPanel(string title, string name)
		{
			title_ = title;
			setName(name);
		}

		public string getTitle()
		{
			return title_;
		}

		public string getName()
		{
			return name_;
		}

		public void setName(string name)
		{
			// name must not be null, because Trim is called on it. An all-space name becomes
			// empty; the limit counts UTF-16 code units.
			name_ = name.Trim();
			if (NAME_MAX_LENGTH < name_.Length)
			{
				name_ = name_.Substring(0, NAME_MAX_LENGTH);
			}
		}
	}
}
