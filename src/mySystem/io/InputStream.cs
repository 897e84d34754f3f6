/*
 * Keeps a Java-like input stream shape over a BinaryReader; the byte-array version reads from a
 * MemoryStream wrapped around the given buffer.
 */
using System.IO;
using mySystem.util;
using mySystem.ui;

namespace mySystem.io {
	internal class ByteArrayInputStream : InputStream {
		public ByteArrayInputStream(byte[] buf) {
			reader_ = new BinaryReader(new MemoryStream(buf));
		}

		public override int read(byte[] b) {
			return read(b, 0, b.Length);
		}
		public override int read(byte[] b, int off, int len) {
			return reader_.Read(b, off, len);
		}
		public override void close() {
			reader_.BaseStream.Close();
		}
		public long skip(long n) {
			// Skips by reading and discarding up to n bytes, so the result is the number actually
			// skipped. n is cast to int.
			return reader_.ReadBytes((int)n).Length;
		}
	}
	
	/// <summary>入力ストリーム</summary>
	public abstract class InputStream {
	public System.IO.BinaryReader reader_;
	
	/// <summary>バイト配列に読み込む</summary>
	public abstract int read(byte[] b);
	public abstract int read(byte[] b, int off, int len);
	/// <summary>利用終了を宣言する</summary>
	public abstract void close();
	
	protected InputStream() {
	}
}
}
