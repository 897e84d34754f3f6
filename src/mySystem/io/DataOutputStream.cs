using System.IO;
using mySystem.util;

namespace mySystem.io
{
	/// <summary>
	/// Java の DataOutputStream 相当(ビッグエンディアン、文字列は Java の修正 UTF-8 で 2 バイトの長さ付き)
	/// </summary>
	public class DataOutputStream : OutputStream
	{
		private OutputStream out_;

		public DataOutputStream(OutputStream output)
		{
			out_ = output;
		}

		public override void write(int b)
		{
			out_.write(b);
		}

		public override void write(byte[] b, int off, int len)
		{
			out_.write(b, off, len);
		}

		public override void close()
		{
			out_.close();
		}

		/// <summary>
		/// 4 バイトの整数を書き込む
		/// </summary>
		public void writeInt(int v)
		{
			StreamUtil.writeInt(out_, v);
		}

		/// <summary>
		/// 8 バイトの整数を書き込む
		/// </summary>
		public void writeLong(long v)
		{
			StreamUtil.writeLong(out_, v);
		}

		/// <summary>
		/// 2 バイトの長さと修正 UTF-8 の文字列を書き込む
		/// (U+0000 と U+0080～U+07FF は 2 バイト、U+0800 以上は 3 バイト、サロゲートは 1 文字ずつ)
		/// </summary>
		public void writeUTF(string s)
		{
			byte[] b = new byte[s.Length * 3];
			int n = 0;
			for (int i = 0; i < s.Length; i++)
			{
				int c = s[i];
				if (c >= 0x0001 && c <= 0x007f)
				{
					b[n++] = (byte)c;
				}
				else if (c <= 0x07ff)
				{
					b[n++] = (byte)(0xc0 | (c >> 6));
					b[n++] = (byte)(0x80 | (c & 0x3f));
				}
				else
				{
					b[n++] = (byte)(0xe0 | (c >> 12));
					b[n++] = (byte)(0x80 | ((c >> 6) & 0x3f));
					b[n++] = (byte)(0x80 | (c & 0x3f));
				}
			}
			if (n > 0xffff)
			{
				throw new IOException("DataOutputStream.writeUTF: string too long");
			}
			out_.write((n >> 8) & 0xff);
			out_.write(n & 0xff);
			out_.write(b, 0, n);
		}
	}
}
