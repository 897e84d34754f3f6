/*
 * Stands in for numbered record stores with one file per record under AppData's persistent data
 * path. Each record is stored as an 8-byte CRC64 of the payload plus the payload, XOR-encoded by
 * Encrypter, then Base64 text. readRecord reverses this and throws IllegalFileException when the
 * CRC does not match. Store 1 becomes a read-only view of resource files once setResourceFiles has
 * been given a list.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

using mySystem.util;
using bririlin.unity.form;
using bririlin.unity.ui;
using appli.resource;

namespace mySystem.io {
/// <summary>
/// Java ME のレコードストアAPIの代替実装<br>
/// Java ME record store API implementation
/// </summary>
class RecordStore {

	private int rsId_;
	private static string[] resourceFiles_;

	public RecordStore(int rsId) {
		this.rsId_ = rsId;
	}

	static readonly int ADDR_EXIST_FLAG = -4;
	static readonly int ADDR_NUM_RECORDS = -8;
	static readonly int RSTORE_MAX = 5;
	static readonly int RINFO_SIZE = 25;
	static readonly int RSINFO_SIZE = 8;
	static readonly int CRC_SIZE = 8;

	public static bool setup() {
		fileToPreferences();
		return true;
	}

	public static void createRecordStore() {
		setup();
	}

	/// <summary>
	/// 実質ファイル数からRecordStoreの存在確認だが、ファイル形式をいじっているので<br>
	/// makeFileに頼る処理も無くすために常時true扱いに
	/// </summary>
	/// <returns>true/false</returns>
	private static bool _existRecordStore() {
		return true;
	}

	/// <summary> rsに新規レコードを追加。</summary>
	public int addRecord(int size) {
		// In store 1's resource mode, add and write calls are refused, and count and size report
		// 0.
		if(rsId_ == 1 && resourceFiles_ != null) {
			return -1;
		}
		IApplication app = IApplication.getCurrentApp();

		// The new record id is one past the highest id found on disk; an empty file is created to
		// reserve it.
		int rcId = getNumRecords();
		string fileName = getFileName(rsId_, rcId);
		putPreferences(fileName, new byte[0]);

		return rcId;
	}
	public int addRecord(byte[] data) {
		if(rsId_ == 1 && resourceFiles_ != null) {
			return -1;
		}
		// The payload is written after the empty record exists, so the new id is already taken.
		int rcId = addRecord(data.Length);
		this.writeRecord(rcId, data);
		return rcId;
	}
	public void writeRecord(int rcId, byte[] data) {
		writeRecord(rcId, new byte[][] {data});
	}
	public void writeRecord(int rcId, byte[][] data) {
		if(rsId_ == 1 && resourceFiles_ != null) {
			return;
		}
		IApplication app = IApplication.getCurrentApp();

		string fileName = getFileName(rsId_, rcId);
		byte[] writeData = data[0];
		// The caller's array slot is cleared, so the array passed in loses its payload reference.
		data[0] = null;
		data = null;

		// 検査コードとしてCRCを付けて、暗号化しておく
		byte[] buf = new byte[writeData.Length + CRC_SIZE];
		// The CRC is computed on the plain payload before the whole buffer, CRC included, is
		// encoded.
		Array.Copy(EncodeUtil.longToByteAry(CRC64.getValue(writeData)), 0, buf, 0, CRC_SIZE);
		Array.Copy(writeData, 0, buf, CRC_SIZE, writeData.Length);
		Encrypter.encode(buf);

		putPreferences(fileName, buf);
	}
	public byte[] readRecord(int rcId) {
		if(rsId_ == 1 && resourceFiles_ != null) {
			//リソースから
			//レコードIDからファイル名を局所取得
			return Storage.read(Storage.MEDIA_RESOURCE, false, resourceFiles_[rcId] + (resourceFiles_[rcId].EndsWith(".dat") ? string.Empty : ".dat"));
		}
		IApplication app = IApplication.getCurrentApp();

		string fileName = getFileName(rsId_, rcId);
		try {
			byte[] data = getPreferences(fileName);
			// A missing record reads as an empty array, and so does an empty one, such as a record
			// reserved by addRecord.
			if(data == null) {
				data = new byte[0];
			}
			if(data.Length == 0) {
				return data;
			}
			// 復号化
			Encrypter.decode(data);
			// After decoding, the first 8 bytes hold the stored CRC and the rest is the payload.
			long crc = EncodeUtil.byteAryToLong(data);
			// CRCを除く
			byte[] retAry = new byte[data.Length - CRC_SIZE];
			Array.Copy(data, CRC_SIZE, retAry, 0, retAry.Length);
			data = null;
			// 検査コードCRCの比較
			if(CRC64.getValue(retAry) != crc) {
				Log.println("data="+retAry.Length+",crc="+crc);
				// エラーが起きた場合
				throw new IllegalFileException();
			}
			return retAry;
		} finally {
		}
	}
	public int getRecordSize(int rcId) {
		if(rsId_ == 1 && resourceFiles_ != null) {
			return 0;
		}
		byte[] br = readRecord(rcId);
		if(br == null) {
			return 0;
		} else {
			return br.Length;
		}
	}

	public int getNumRecords() {
		// The count comes from file names, not from any stored counter, so it depends on files in
		// the directory matching the name format.
		if(rsId_ == 1 && resourceFiles_ != null) {
			return 0;
		}
		IApplication app = IApplication.getCurrentApp();
		int count = 0;
		string path = _getPath();
		string[] names = null;
		try {
			names = Directory.GetFiles(path);
		} catch(System.IO.DirectoryNotFoundException e) {
			Log.println(e);
			return 0;
		}
		if(names != null && names.Length > 0) {
			foreach(string name in names) {
				string pathTmp = Path.GetFileName(name);
				// Only names starting with the store's digit count. '0' + rsId works only for
				// single-digit ids.
				if(pathTmp[0] != (char)(48+rsId_)) { // 0-9
					continue;
				}
				// The value modulo 1000 drops the leading store digit and leaves the three-digit
				// record id.
				int rcId = int.Parse(pathTmp) % 1000;
				if(count <= rcId) {
					count = rcId + 1;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// A name is the store id followed by the record id formatted to width 3 with '0'.
	/// getNumRecords relies on this format.
	/// </summary>
	private static string getFileName(int rsId, int rcId) {
		return ""+rsId+StringUtil.formatString(""+rcId, 3, '0', false);
	}
	public static void setResourceFiles(string[] files) {
		resourceFiles_ = files;
	}

	//===============================================================
	private static void putPreferences(string key, byte[] data)
	{
		if(data == null){ data = new byte[0]; }

		// Bytes are stored as Base64 text. An empty or null payload gives an empty file.
		var datatmp = System.Convert.ToBase64String(data);

		var path = _getPath();
		if(!System.IO.File.Exists(path)){
			Directory.CreateDirectory(path);
		}
		path = path + "/" + key;

		var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
		var writer = new StreamWriter(fs);
		try{
			writer.Write(datatmp);
		}catch(Exception e){
			Log.println(e);
			throw e;
		}
		writer.Close();
		fs.Close();
	}

	private static byte[] getPreferences(string key)
	{
		var path = _getPath() + "/" + key;
		FileStream fs = null;
		StreamReader reader = null;
		string data = null;
		try{
			fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			reader = new StreamReader(fs);
			data = reader.ReadToEnd();
		}catch(DirectoryNotFoundException e) {
			Log.println(e);
			return null;
		}catch(FileNotFoundException e) {
			Log.println(e);
			return null;
		}catch(System.IO.IsolatedStorage.IsolatedStorageException e) {
			Log.println(e);
			return null;
		}
		finally {
			if(reader != null) {
				reader.Close();
				reader = null;
			}
			if(fs != null) {
				fs.Close();
			}
		}
		// A missing directory or file, or a storage error, gives null. Other I/O exceptions
		// propagate.
		if(data == null) return null;
		return System.Convert.FromBase64String(data);
	}

	/// <summary>指定したIDのレコードストアを開く。</summary>
	/// <param name="rsId">オープンするレコードストアの名前。（レコードストアへの書込み操作にこの引数を使用）</param>
	/// <returns>オープンしたレコードストア</returns>
	public static RecordStore openRecordStore(int rsId) {

		return new RecordStore(rsId);
	}

	/// <summary>指定した名前のレコードストアを開く。</summary>
	/// <param name="rsId">オープンするレコードストアの名前。</param>
	/// <param name="rcId">保存するレコードＩＤ</param>
	/// <param name="data">保存するデータ</param>
	public static void writeRecord(int rsId, int rcId, byte[] data) {
		// Wraps open, write and close for one call; closing runs even if the write throws.
		RecordStore rs = null;
		try {
			rs = openRecordStore(rsId);
			rs.writeRecord(rcId, data);
		} finally {
			if(rs != null) {
				rs.closeRecordStore();
			}
			rs = null;
		}
	}
	public static byte[] readRecord(int rsId, int rcId) {
		RecordStore rs = null;
		try {
			rs = openRecordStore(rsId);
			return rs.readRecord(rcId);
		}
		finally {
			if(rs != null) {
				rs.closeRecordStore();
				rs = null;
			}
		}
	}

	/// <summary>
	/// Java MEエミュレーション用に作ったのだが、実質何もしないので、使わないように注意！
	/// </summary>
	public void closeRecordStore() {
	}

	public static void fileToPreferences() {
	}

	static string _getPath() {
		return AppData.getInstance().persistentDataPath_;
	}
}
}
