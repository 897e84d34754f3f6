/*
 * Groups a blocking HTTP exchange over Unity's WWW, the Sp binary format helpers and loading from
 * resource packs. connect clears the shared error state and waits for the transfer. It then strips
 * an optional <!--MC=...--> header, reading the code in it only when check is set, and cuts the
 * rest into length-prefixed packs, which it returns apart or joined. The static error fields
 * describe only the last connect call, so they must be read right after it. Each Sp write method
 * has a matching read method, and reads must come in the order of the writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using mySystem.ui;
using mySystem.util;

namespace mySystem.io
{
	/// <summary>
	/// サーバー通信と、スクラッチパッド形式(Sp)の読み書き、リソースパックからの読み込みをまとめたクラス
	///
	/// 通信の応答の形:
	///   &lt;!--MC=コード,エラーURL,エラーテキスト--&gt; に続いて、パックが並ぶ
	///   パック = 4 バイト(ビッグエンディアン)の長さ + データ
	///   コードは Http.HTTP_OK(0)、HTTP_NOMYMENU(-1)、HTTP_NG(-98)、HTTP_PERMISSION(-99)
	///   エラーURL・エラーテキスト(UTF-8)は空でもよい
	///
	/// Sp 形式(DataOutputStream/DataInputStream):
	///   int/long = ビッグエンディアン、文字列 = writeUTF(null は空文字列として書く)、
	///   配列 = 要素数(null は -1) + 各要素
	/// </summary>
	public class MyConnection
	{
		/// <summary>正常終了コード(Http.HTTP_OK と同じ)</summary>
		public const int HTTP_OK = 0;
		/// <summary>非会員(Http.HTTP_NOMYMENU と同じ)</summary>
		public const int HTTP_NOMYMENU = -1;
		/// <summary>通信そのものの失敗、または応答にヘッダーがない</summary>
		private const int HTTP_CONNECT_ERROR = -100;

		/// <summary>
		/// The markers are matched as ASCII bytes against the raw response, not as decoded text.
		/// </summary>
		private const string MC_HEAD = "<!--MC=";
		private const string MC_TAIL = "-->";

		/// <summary>最後の通信のエラーコード</summary>
		public static int errorCode_ = HTTP_OK;
		/// <summary>最後の通信のエラーテキスト(停波メッセージ等)、なければ null</summary>
		public static string errorText_;
		/// <summary>最後の通信のエラーURL、なければ null</summary>
		private static string errorUrl_;

		private MyConnection()
		{
		}

		/// <summary>
		/// 指定したURLへ送り、応答をまとめて返す
		/// </summary>
		/// <param name="url">送り先</param>
		/// <param name="send">送るデータ(null なら GET、あれば POST)</param>
		/// <param name="check">true=先頭の「&lt;!--MC=」をチェックする</param>
		/// <returns>応答のパックをつないだもの</returns>
		public static byte[] connect(string url, byte[] send, bool check)
		{
			// Asks for the joined form, which comes back as a one-element array.
			return connect(url, send, check, false)[0];
		}

		/// <summary>
		/// 指定したURLへ送り、応答を返す
		/// check=true のとき、先頭に「&lt;!--MC=」がなければ、またはコードが HTTP_OK でなければ
		/// errorCode_/errorText_/エラーURL を設定して IOException を投げる。
		/// check=false のとき、ヘッダーがあれば読み飛ばすだけ。
		/// 呼んだスレッドで完了まで待つ。WWW はバックグラウンドで転送されるので、
		/// (WWWManager.Update を待つ HttpConnection.connect と違い)フレームループが止まっていても完了する。
		/// </summary>
		/// <param name="url">送り先</param>
		/// <param name="send">送るデータ(null なら GET、あれば POST)</param>
		/// <param name="check">true=先頭の「&lt;!--MC=」をチェックする</param>
		/// <param name="split">true=パックごとに分けて返す / false=1 つにまとめて返す</param>
		/// <returns>応答部</returns>
		public static byte[][] connect(string url, byte[] send, bool check, bool split)
		{
			// Cleared first so that an earlier call's error is not reported for this one.
			errorCode_ = HTTP_OK;
			errorText_ = null;
			errorUrl_ = null;

			WWW www = (send == null) ? new WWW(url) : new WWW(url, send);
			// Polls every 10 ms, so the calling thread stays blocked until the transfer ends.
			while (!www.isDone)
			{
				Thread.Sleep(10);
			}
			if (www.error != null)
			{
				errorCode_ = HTTP_CONNECT_ERROR;
				throw new IOException("MyConnection.connect: " + url + ": " + www.error);
			}
			byte[] recv = www.bytes;

			int pos = 0;
			if (_startsWith(recv, MC_HEAD))
			{
				int end = _indexOf(recv, MC_TAIL, MC_HEAD.Length);
				if (check)
				{
					// The header text is the bytes between the marker and '-->', decoded as UTF-8.
					// With check off, the header is skipped and the error fields are left
					// untouched.
					_readHeader(Encoding.UTF8.GetString(recv, MC_HEAD.Length, end - MC_HEAD.Length));
				}
				pos = end + MC_TAIL.Length;
			}
			else if (check)
			{
				errorCode_ = HTTP_CONNECT_ERROR;
				throw new IOException("MyConnection.connect: " + url + ": no " + MC_HEAD + " header");
			}
			// A non-OK code reaches this point only when check parsed one. For example, the header
			// '<!--MC=-99,,-->' throws with error -99.
			if (errorCode_ != HTTP_OK)
			{
				throw new IOException("MyConnection.connect: " + url + ": error " + errorCode_);
			}

			List<byte[]> packs = new List<byte[]>();
			ByteArrayInputStream input = new ByteArrayInputStream(recv);
			input.skip(pos);
			// Each pack is a four-byte length followed by that many bytes, so pos moves on by 4
			// plus the pack length: a 3-byte pack read at pos 10 moves pos to 17.
			while (pos < recv.Length)
			{
				byte[] pack = StreamUtil.read(input, true);
				packs.Add(pack);
				pos += 4 + pack.Length;
			}
			input.close();

			if (split)
			{
				return packs.ToArray();
			}
			ByteArrayOutputStream bout = new ByteArrayOutputStream();
			foreach (byte[] pack in packs)
			{
				bout.write(pack, 0, pack.Length);
			}
			byte[] all = bout.toByteArray();
			bout.close();
			return new byte[][] { all };
		}

		/// <summary>
		/// ヘッダーの中身「コード,エラーURL,エラーテキスト」を読む
		/// </summary>
		private static void _readHeader(string header)
		{
			// The limit of 3 keeps any commas inside the error text, so '0,,a,b' gives code 0, no
			// URL and the text 'a,b'.
			string[] f = header.Split(new char[] { ',' }, 3);
			// Trim lets spaces around the code through, while a code that is not numeric makes
			// int.Parse throw.
			errorCode_ = int.Parse(f[0].Trim());
			if (f.Length > 1 && f[1].Length > 0)
			{
				errorUrl_ = f[1];
			}
			if (f.Length > 2 && f[2].Length > 0)
			{
				errorText_ = f[2];
			}
		}

		private static bool _startsWith(byte[] data, string head)
		{
			return _indexOf(data, head, 0) == 0;
		}

		private static int _indexOf(byte[] data, string str, int from)
		{
			byte[] s = Encoding.ASCII.GetBytes(str);
			// Plain byte search starting at from. It returns -1 when no full match fits before the
			// end of the data.
			for (int i = from; i + s.Length <= data.Length; i++)
			{
				int j = 0;
				while (j < s.Length && data[i + j] == s[j])
				{
					j++;
				}
				if (j == s.Length)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 最後の通信のエラーコード
		/// </summary>
		public static int getErrorCode()
		{
			return errorCode_;
		}

		/// <summary>
		/// 最後の通信のエラーテキスト(停波メッセージ等)
		/// </summary>
		public static string getErrorText()
		{
			return errorText_;
		}

		/// <summary>
		/// 最後の通信のエラーURL
		/// </summary>
		public static string getErrorUrl()
		{
			return errorUrl_;
		}

		/// <summary>
		/// リソースパックから画像をまとめて読み込む
		/// </summary>
		/// <param name="ji">リソースパック</param>
		/// <param name="names">画像のエントリ名</param>
		public static Image[] loadImageArray(JarInflater ji, string[] names)
		{
			Image[] images = new Image[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// Each entry name is looked up in the pack and its bytes are turned into an image
				// through MediaManager.
				MediaImage mediaImage = MediaManager.getImage(ji.getData(names[i]));
				mediaImage.use();
				images[i] = mediaImage.getImage();
			}
			return images;
		}

		/// <summary>
		/// リソースパックのテキスト(UTF-8)を区切り文字で分け、前後の空白を取り、空の要素を除いて返す
		/// </summary>
		/// <param name="ji">リソースパック</param>
		/// <param name="name">エントリ名</param>
		/// <param name="sep">区切り文字</param>
		/// <returns>文字列の配列、エントリがなければ null</returns>
		public static string[] loadStringArray(JarInflater ji, string name, string sep)
		{
			byte[] data = ji.getData(name);
			if (data == null)
			{
				return null;
			}
			return StringUtil.split(Encoding.UTF8.GetString(data), sep, true, true, false);
		}

		public static void writeIntToSp(DataOutputStream dos, int value)
		{
			dos.writeInt(value);
		}

		public static int readIntFromSp(DataInputStream dis)
		{
			return dis.readInt();
		}

		public static void writeLongToSp(DataOutputStream dos, long value)
		{
			dos.writeLong(value);
		}

		public static long readLongFromSp(DataInputStream dis)
		{
			return dis.readLong();
		}

		/// <summary>
		/// 数値を文字列として書く(readStringToSp で文字列として読める)
		/// </summary>
		public static void writeStringToSp(DataOutputStream dos, int value)
		{
			// Written with writeUTF, so the int 42 is stored as the length 0x0002 followed by the
			// bytes '4' and '2'.
			_writeString(dos, value.ToString());
		}

		public static string readStringToSp(DataInputStream dis)
		{
			return dis.readUTF();
		}

		public static void writeIntArrayToSp(DataOutputStream dos, int[] values)
		{
			if (values == null)
			{
				// -1 marks a null array, which is told apart from an empty array written with a
				// count of 0.
				dos.writeInt(-1);
				return;
			}
			dos.writeInt(values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				dos.writeInt(values[i]);
			}
		}

		public static int[] readIntArrayFromSp(DataInputStream dis)
		{
			int len = dis.readInt();
			// Any negative count reads back as null, matching the -1 written for a null array.
			if (len < 0)
			{
				return null;
			}
			int[] values = new int[len];
			for (int i = 0; i < len; i++)
			{
				values[i] = dis.readInt();
			}
			return values;
		}

		public static void writeStringArrayToSp(DataOutputStream dos, string[] values)
		{
			if (values == null)
			{
				dos.writeInt(-1);
				return;
			}
			dos.writeInt(values.Length);
			for (int i = 0; i < values.Length; i++)
			{
				// Null entries are written as empty strings, so they read back as empty strings,
				// not as null.
				_writeString(dos, values[i]);
			}
		}

		public static string[] readStringArrayFromSp(DataInputStream dis)
		{
			int len = dis.readInt();
			if (len < 0)
			{
				return null;
			}
			string[] values = new string[len];
			for (int i = 0; i < len; i++)
			{
				values[i] = dis.readUTF();
			}
			return values;
		}

		private static void _writeString(DataOutputStream dos, string value)
		{
			dos.writeUTF(value == null ? string.Empty : value);
		}
	}
}
