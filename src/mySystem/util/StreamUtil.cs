using System.IO;
using mySystem.io;

namespace mySystem.util
{
	/// <summary>
	/// ストリームの読み書き補助(数値はビッグエンディアン)
	/// 「長さ付き」は 4 バイトの長さの後にデータが続く形
	/// </summary>
	public class StreamUtil
	{
		private StreamUtil()
		{
		}

		/// <summary>
		/// ストリームの終わりまで読み込む
		/// </summary>
		public static byte[] read(InputStream input)
		{
			ByteArrayOutputStream bout = new ByteArrayOutputStream();
			byte[] b = new byte[1024];
			int len;
			while ((len = input.read(b, 0, b.Length)) > 0)
			{
				bout.write(b, 0, len);
			}
			byte[] data = bout.toByteArray();
			bout.close();
			return data;
		}

		/// <summary>
		/// 読み込む
		/// </summary>
		/// <param name="input">読み込み元</param>
		/// <param name="withLength">true=長さ付きのデータを 1 つ読む / false=終わりまで読む</param>
		public static byte[] read(InputStream input, bool withLength)
		{
			if (withLength)
			{
				return read(input, readInt(input));
			}
			return read(input);
		}

		/// <summary>
		/// 指定したバイト数をちょうど読み込む
		/// </summary>
		/// <exception cref="EndOfStreamException">途中でストリームが終わった場合</exception>
		public static byte[] read(InputStream input, int len)
		{
			byte[] b = new byte[len];
			int pos = 0;
			while (pos < len)
			{
				int n = input.read(b, pos, len - pos);
				if (n <= 0)
				{
					throw new EndOfStreamException("StreamUtil.read: " + pos + "/" + len + " bytes");
				}
				pos += n;
			}
			return b;
		}

		/// <summary>
		/// 1 バイト読み込む
		/// </summary>
		public static sbyte readByte(InputStream input)
		{
			return (sbyte)read(input, 1)[0];
		}

		/// <summary>
		/// 4 バイトの整数を読み込む
		/// </summary>
		public static int readInt(InputStream input)
		{
			return EncodeUtil.byteAryToInt(read(input, 4));
		}

		/// <summary>
		/// 8 バイトの整数を読み込む
		/// </summary>
		public static long readLong(InputStream input)
		{
			return EncodeUtil.byteAryToLong(read(input, 8));
		}

		/// <summary>
		/// 書き込む
		/// </summary>
		/// <param name="os">書き込み先</param>
		/// <param name="data">データ</param>
		/// <param name="withLength">true=前に 4 バイトの長さを付ける</param>
		public static void write(OutputStream os, byte[] data, bool withLength)
		{
			if (withLength)
			{
				writeInt(os, data.Length);
			}
			os.write(data, 0, data.Length);
		}

		/// <summary>
		/// 4 バイトの整数を書き込む
		/// </summary>
		public static void writeInt(OutputStream os, int value)
		{
			os.write(EncodeUtil.intToByteAry(value), 0, 4);
		}

		/// <summary>
		/// 8 バイトの整数を書き込む
		/// </summary>
		public static void writeLong(OutputStream os, long value)
		{
			os.write(EncodeUtil.longToByteAry(value), 0, 8);
		}
	}
}
