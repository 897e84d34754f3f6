/*
 * Reads Java-style data from another stream. read and close pass straight through, readInt and
 * readLong take big-endian values through StreamUtil, and readUTF decodes a two-byte length
 * followed by modified UTF-8.
 */
using System.IO;
using System.Text;
using mySystem.util;

namespace mySystem.io
{
	/// <summary>
	/// Java の DataInputStream 相当(ビッグエンディアン、文字列は Java の修正 UTF-8 で 2 バイトの長さ付き)
	/// </summary>
	public class DataInputStream : InputStream
	{
		private InputStream in_;

		public DataInputStream(InputStream input)
		{
			in_ = input;
		}

		public override int read(byte[] b)
		{
			return in_.read(b);
		}

		public override int read(byte[] b, int off, int len)
		{
			return in_.read(b, off, len);
		}

		public override void close()
		{
			in_.close();
		}

		/// <summary>
		/// 4 バイトの整数を読み込む
		/// </summary>
		public int readInt()
		{
			return StreamUtil.readInt(in_);
		}

		/// <summary>
		/// 8 バイトの整数を読み込む
		/// </summary>
		public long readLong()
		{
			return StreamUtil.readLong(in_);
		}

		/// <summary>
		/// 2 バイトの長さと修正 UTF-8 の文字列を読み込む
		/// </summary>
		public string readUTF()
		{
			byte[] len = StreamUtil.read(in_, 2);
			// The length is an unsigned big-endian short, so the bytes 0x01 0x02 give 258.
			byte[] b = StreamUtil.read(in_, ((len[0] & 0xff) << 8) | (len[1] & 0xff));
			StringBuilder sb = new StringBuilder(b.Length);
			int i = 0;
			while (i < b.Length)
			{
				int c = b[i] & 0xff;
				if (c < 0x80)
				{
					sb.Append((char)c);
					i += 1;
				}
				else if ((c & 0xe0) == 0xc0)
				{
					// A two-byte form takes 5 bits from the lead byte and 6 from the next, so C3
					// A9 gives (0x03 << 6) | 0x29 = 0xE9.
					sb.Append((char)(((c & 0x1f) << 6) | (b[i + 1] & 0x3f)));
					i += 2;
				}
				else if ((c & 0xf0) == 0xe0)
				{
					sb.Append((char)(((c & 0x0f) << 12) | ((b[i + 1] & 0x3f) << 6) | (b[i + 2] & 0x3f)));
					i += 3;
				}
				else
				{
					// Any lead byte that is not 0xxxxxxx, 110xxxxx or 1110xxxx ends up here, such
					// as a continuation byte or a four-byte lead.
					throw new IOException("DataInputStream.readUTF: malformed input");
				}
			}
			return sb.ToString();
		}
	}
}
