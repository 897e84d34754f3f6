/*
 * Keeps a Java-like output stream shape over a BinaryWriter; the byte-array version collects
 * writes in a MemoryStream.
 */
using System.IO;

using mySystem.util;
using mySystem.ui;

namespace mySystem.io {
	internal class ByteArrayOutputStream : OutputStream {

		public ByteArrayOutputStream() {
			writer_ = new BinaryWriter(new MemoryStream());
		}
		public override void write(int b) {
			// Only the low 8 bits are written, so 0x1FF writes 0xFF.
			writer_.Write((byte)(b & 0xff));
		}
		public byte[] toByteArray() {
			// MemoryStream.ToArray returns a copy of the written bytes and still works after
			// close.
			return ((System.IO.MemoryStream)writer_.BaseStream).ToArray();
		}
		public override void close() {
			writer_.BaseStream.Close();
		}
	}
	/// <summary>バイナリ出力ストリーム</summary>
	public abstract class OutputStream {
		public BinaryWriter writer_;
		
		/// <summary>１バイト出力する</summary>
		/// <param name="b">出力するデータ</param>
		public abstract void write(int b);

		/// <summary>ストリームを閉じる。</summary>
		public abstract void close();
		protected OutputStream() {
		}
		public virtual void write(byte[] b, int off, int len) {
			writer_.Write(b, off, len);
		}
		public virtual void write(byte[] b) {
			write(b, 0, b.Length);
		}
	}
}
