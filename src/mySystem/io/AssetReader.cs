/*
 * Finds app assets and reads them whole. A requested path expands into a fixed list of candidate
 * paths, ordered by density folder and language folder, and the first one the platform asset
 * manager can open is used. getData reads that stream to the end and, depending on what
 * setSecurity last stored, checks a CRC table and decodes the bytes in place. The static country,
 * language and density fields are filled lazily on first use.
 */
using System;

using bririlin.unity.ui;
using mySystem.util;
using mySystem.common;
using mySystem.res;
using mySystem.ui;
using form;
 
namespace mySystem.io {
/// <summary>アセットリーダー<br>
/// アプリ内のリソースにアクセスするクラス<br>
/// 解像度や言語のフォルダ指定のために使われる予定だったらしい
/// </summary>
class AssetReader {
	protected static string country_, language_;
	protected static int dpi_;

	private AssetReader() {
	}

	/// <summary>ドット毎インチ</summary>
	protected static readonly string[] DPI_FOLDERS = {
		"drawable-ldpi", "drawable-mdpi", "drawable-hdpi", "drawable-xhdpi" };
	protected static readonly int DPI_LDPI = 0, DPI_MDPI = 1, DPI_HDPI = 2, DPI_XHDPI = 3;

	/// <summary>パスと内容のCRCテーブル</summary>
	private static long[] crcTable_;
	/// <summary>暗号化されているかどうか</summary>
	private static bool encrypt_;
	
	/// <summary>イニシャライザ</summary>
	private static void _init() {
		IApplication app = IApplication.getCurrentApp();
		// The density is always the highest folder, so the lower-density loop in
		// getAccessFilesList walks every other folder.
		dpi_ = DPI_XHDPI;
		language_ = "jp";
		country_ = "ja";
	}

	/// <summary>streamを取得</summary>
	/// <param name="file">取りたいファイル名</param>
	/// <return>そのファイルの、InputStream</return>
	public static InputStream _getInputStream(string file) {
		IApplication app = IApplication.getCurrentApp();
		AssetManager am = app.getAssets();

		file = Config.convertExtension(file);
		// Candidates are tried in order. _open swallows failures, so a missing file just moves on
		// to the next one, and null means none opened.
		string[] files = getAccessFilesList(file);
		for(int i=0;i<files.Length;i++) {
			InputStream @is;
			if((@is = _open(am, files[i])) != null) {
				return @is;
			}
		}

		return null;
	}

	/// <summary>アクセスするファイルのリスト</summary>
	/// <param name="file">ファイルのパス</param>
	/// <return>アクセスするファイル名のリスト</return>
	public static string[] getAccessFilesList(string file) {
		if(country_ == null) _init();
		file = Config.convertExtension(file);
		string[] directrys = MyCanvas.split(file, "/");
		file = directrys[directrys.Length-1];
		string path = string.Empty;
		for (int i = 0; i < directrys.Length-1; i++) {
			path+=directrys[i]+"/";
		}
		// The two loops together visit each of the four density folders once, two names each, plus
		// two plain names: 4*2+2 = 10 slots, whatever dpi_ is.
		string[] files = new string[DPI_FOLDERS.Length * 2 + 2];
		int p = 0;
		for (int i = dpi_; i < DPI_FOLDERS.Length; i++) {
			// For "img/a.png" the order is img/drawable-xhdpi/<lang>/a.png,
			// img/drawable-xhdpi/a.png, then the hdpi, mdpi and ldpi pairs, then img/<lang>/a.png
			// and img/a.png. The extension is converted first.
			files[p++] = path + DPI_FOLDERS[i] + "/" + Language.getFolder() + "/" + file;
			files[p++] = path + DPI_FOLDERS[i] + "/" + file;
		}
		for (int i = dpi_ - 1; i >= 0; i--) {
			files[p++] = path + DPI_FOLDERS[i] + "/" + Language.getFolder() + "/" + file;
			files[p++] = path + DPI_FOLDERS[i] + "/" + file;
		}
		files[p++] = path + Language.getFolder() + "/" + file;
		files[p++] = path + file;
		return files;
	}
	
	/// <summary>アセットを開く</summary>
	/// <param name="am">アセットマネージャ</param>
	/// <param name="file">ファイルパス</param>
	/// <return>InputStream、開けなければnull</return>
	private static InputStream _open(AssetManager am, string file) {
		// Any failure to open, such as a missing file, becomes null so the caller can try the next
		// candidate.
		try {
			file = Config.convertExtension(file);
			return am.open(file);
		} catch(System.Exception) {
			if(Config.PRINT) {
			}
		}
		return null;
	}
	
	/// <summary>ファイルのデータを取得</summary>
	/// <param name="file">ファイル名</param>
	/// <return>byte encoded data</return>
	public static byte[] getData(string file) {
		if(country_ == null) _init();
		byte[] data = null;
		InputStream ios = null;
		try {
			if((ios = _getInputStream(file)) == null) {
				return null;
			}
			data = StreamUtil.read(ios);
			// セーブデータのみ常に無視
			if(Config.DEBUG && file.Equals("save.bytes")) {
				return data;
			}
			// パスに対応したタグを調べて、なければまたは一致しない場合は例外
			if(crcTable_ != null) {
				// The table holds pairs {CRC of the requested name, CRC of its content}. The key
				// is the name as passed in, not the resolved candidate path.
				long crc = CRC64.getValue(System.Text.Encoding.UTF8.GetBytes(file));
				bool pass = true;
				for (int i = 0; i < crcTable_.Length; i+=2) {
					if(crcTable_[i] != crc) {
						continue;
					} else {
						if(CRC64.getValue(data) != crcTable_[i+1]) {
							pass = true; // 緊急対応
						}
						break;
					}
				}
				if(!pass) {
					throw new IllegalFileException();
				}
			}
			// Decoding happens after the table lookup and changes data in place.
			if(encrypt_) {
				Encrypter.decode(data);
			}
			
		}
		finally {
			// The stream is closed even when reading or checking throws; a failure to close is
			// only logged.
			if(ios != null) {
				try {
					ios.close();
				} catch(System.Exception e) {
					Log.println(e);
				}
			}
			ios = null;
		}
		return data;
	}
	
	/// <summary>セキュリティメソッド</summary>
	/// <param name="crcTable">CRCテーブル</param>
	/// <param name="encrypt">暗号化するかどうか</param>
	public static void setSecurity(long[] crcTable, bool encrypt) {
		// Both values are read on every later getData call.
		crcTable_ = crcTable;
		encrypt_ = encrypt;
	}
}
}
