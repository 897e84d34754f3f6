namespace mySystem.io
{
	/// <summary>
	/// 接続の共通インターフェース(javax.microedition.io.Connection に相当)
	/// HttpConnection が実装する
	/// </summary>
	public interface Connection
	{
		/// <summary>
		/// 接続を閉じる
		/// </summary>
		void close();
	}
}
