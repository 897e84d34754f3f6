using System.IO;

namespace mySystem.io {
	/// <summary>
	/// ファイルに出力を行うストリーム
	/// </summary>
	internal class FileOutputStream : OutputStream {
		// ファイル
		private FileStream	file_;

		/// <summary>
		/// FileOutputStreamを構築する
		/// </summary>
		/// <param name="name">ファイルの名前</param>
		public FileOutputStream( string name) {
			file_ = new FileStream( name, FileMode.Create, FileAccess.Write);
		}

		/// <summary>
		/// FileOutputStreamを構築する
		/// </summary>
		/// <param name="file">ファイルのFileStream</param>
		public FileOutputStream( FileStream file) {
			file_ = file;
		}

		/// <summary>
		/// 配列の指定要素から指定要素長をこのファイルに書き込む
		/// </summary>
		/// <param name="b">配列</param>
		/// <param name="off">配列の先頭からの開始要素</param>
		/// <param name="len">書き込むデータの要素長</param>
		public override void write( byte[] b, int off, int len)
		{
			file_.Write( b, off, len);
		}

		/// <summary>
		/// 指定されたデータをこのファイルに書き込む
		/// </summary>
		/// <param name="b">記録するデータ</param>
		public override void write( int b)
		{
			file_.WriteByte((byte)(b & 0xff));
		}

		/// <summary>
		/// 出力ストリームを閉じてこのファイルに関連するシステム的資源を開放する
		/// </summary>
		public override void close() {
			if (file_ != null) {
				file_.Close();
				file_.Dispose();
			}
		}
	}
}
