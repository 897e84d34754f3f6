/*
 * Opens a data asset by name. It strips .dat and .bytes, trims the result, loads the TextAsset at
 * Resources "Data/" plus that name, and returns its bytes as a ByteArrayInputStream, or null if
 * none exists.
 */
using System;
using System.IO;
using mySystem;
using mySystem.io;

namespace mySystem.res {
	/// <summary>
	/// Assetリソースにアクセスするクラス
	/// </summary>
	public class AssetManager {
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AssetManager() {
		}

		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public InputStream open(string fileName) {
			try {
				fileName = fileName.Replace(".dat", string.Empty);
				fileName = fileName.Replace(".bytes", string.Empty);
				UnityEngine.TextAsset txt = UnityEngine.Resources.Load("Data/"+fileName.Trim()) as UnityEngine.TextAsset;
				if (txt == null) return null;
				return new ByteArrayInputStream(txt.bytes);
			} catch (FileNotFoundException e) {
				mySystem.util.Log.println(e);
			}
			return null;
		}
	}
}
