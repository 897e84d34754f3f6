using System.IO;
using mySystem.util;

namespace mySystem.io
{
	/// <summary>
	/// 媒体を指定してファイルを読むクラス
	/// MEDIA_RESOURCE はアプリ内リソース(AssetReader 経由で Resources/Data の TextAsset)
	/// </summary>
	public class Storage
	{
		/// <summary>アプリ内リソース</summary>
		public const int MEDIA_RESOURCE = 0;

		private Storage()
		{
		}

		/// <summary>
		/// ファイルを読む
		/// </summary>
		/// <param name="media">媒体(MEDIA_RESOURCE)</param>
		/// <param name="withLength">true=ファイル先頭の長さ付きデータ(4 バイトの長さ+データ)を返す / false=ファイル全体を返す</param>
		/// <param name="name">ファイル名("system.dat" など、拡張子は Config.convertExtension で変換される)</param>
		/// <exception cref="FileNotFoundException">ファイルがない場合</exception>
		public static byte[] read(int media, bool withLength, string name)
		{
			byte[] data = null;
			if (media == MEDIA_RESOURCE)
			{
				data = AssetReader.getData(name);
			}
			if (data == null)
			{
				throw new FileNotFoundException("Storage.read: " + name + " not found", name);
			}
			if (!withLength)
			{
				return data;
			}
			ByteArrayInputStream input = new ByteArrayInputStream(data);
			try
			{
				return StreamUtil.read(input, true);
			}
			finally
			{
				input.close();
			}
		}
	}
}
