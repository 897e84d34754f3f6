using System.IO;

namespace mySystem.io
{
	/// <summary>
	/// URL 形式の名前から入力ストリームを開く(javax.microedition.io.Connector に相当)
	/// "resource:///名前" はアプリ内リソース(AssetReader)を開く
	/// </summary>
	public class Connector
	{
		private const string RESOURCE = "resource:///";

		private Connector()
		{
		}

		/// <summary>
		/// 入力ストリームを開く
		/// </summary>
		/// <param name="name">"resource:///arw.gif" のような名前</param>
		/// <returns>入力ストリーム</returns>
		/// <exception cref="IOException">開けなかった場合</exception>
		public static InputStream openInputStream(string name)
		{
			InputStream input = null;
			if (name.StartsWith(RESOURCE))
			{
				input = AssetReader._getInputStream(name.Substring(RESOURCE.Length));
			}
			if (input == null)
			{
				throw new IOException("Connector.openInputStream: " + name + " not found");
			}
			return input;
		}
	}
}
