namespace mySystem.util
{
	/// <summary>
	/// 文字列オブジェクト
	/// AppData のフィールドの型(debugTestStr_, manualText_)としてだけ使われ、メンバーを使うコードはない
	/// </summary>
	public class MyString
	{
	}
}
