/*
 * Collects written bytes in a list of fixed 256-byte chunks instead of one reallocated buffer. The
 * write methods fill chunk clst_ from offset cidx_ and move to the next chunk only when a full
 * chunk must take another byte, with _expand adding one chunk whenever the list runs out. count_
 * holds the total written, and toByteArray reads back exactly that many bytes across the chunks
 * into one contiguous array. reset shrinks storage back to the first chunk so the object can be
 * reused.
 */
using System;

namespace mySystem.io
{
	/**
	 * byte[]のリストを用いたバッファ管理を行う。
	 * 当然ながら close した後は使い物にならないなどの制限があるので、それを踏まえたうえで利用すること。
	 */
	public class ByteListOutputStream : OutputStream {
		/// <summary>
		/// Size of every chunk; the index arithmetic in toByteArray(int, int, byte[]) and the
		/// full-chunk checks in write depend on all chunks having this length.
		/// </summary>
		protected static readonly int BUFFER_SIZE = 256;
		protected byte[][] list_; //データ
		protected int count_; //全体のサイズ
		protected int clst_, cidx_; //カレント（カレントリスト、カレントインデックス）

		public ByteListOutputStream() {
			_init(1);
		}

		public ByteListOutputStream(int size) {
			// Ceiling division, so the requested size fits in whole chunks: size 300 gives
			// (300+255)/256 = 2 chunks, and size 256 gives exactly 1.
			int listNum = (size + BUFFER_SIZE - 1) / BUFFER_SIZE;
			_init(listNum);
		}

		protected void _init(int listNum) {
			list_ = new byte[listNum][];
			for (int i=0; i<list_.Length; i++)
				list_[i] = new byte[ByteListOutputStream.BUFFER_SIZE];
			count_ = 0;
			clst_ = cidx_ = 0;
		}

		/**
		 * OutputStream.close()
		 */
		public override void close() {
			for (int i=list_.Length-1; i>=1; i--)
				list_[i] = null;
			list_ = null;
			count_ = 0;
			clst_ = cidx_ = 0;
		}

		/**
		 * データをリセットして、再度利用可能にする。
		 */
		public void reset() {
			for (int i=list_.Length-1; i>=1; i--)
				list_[i] = null;
			// Only the first chunk's array is kept. Its old bytes stay in place but are
			// overwritten by later writes because count_ and cidx_ restart at 0, and capacity
			// beyond 256 bytes is regrown chunk by chunk through _expand.
			list_ = new byte[][]{list_[0]};
			count_ = 0;
			clst_ = cidx_ = 0;
		}

		/**
		 * 現在のバイト数を返す
		 */
		public int size() {
			return count_;
		}

		/**
		 * byteの配列に変換して返す
		 */
		public byte[] toByteArray() {
			byte[] dst = new byte[count_];
			// Whole chunks are copied until count_ bytes are done, so only the last one is
			// partial: with count_ 300, 256 bytes come from chunk 0 and 44 from chunk 1.
			for (int p=0, i=0; i<list_.Length && p<dst.Length; i++) {
				byte[] s = list_[i];
				int l = dst.Length - p;
				if (l > s.Length) l = s.Length;
				Array.Copy(s, 0, dst, p, l);
				p += l;
			}
			return dst;
		}

		/**
		 * byteの配列に変換して返す
		 */
		public byte[] toByteArray(int index, int length) {
			return toByteArray(index, length, null);
		}

		/**
		 * byteの配列に変換して返す
		 * dstがnullのときは新規に作成する。
		 */
		public byte[] toByteArray(int index, int length, byte[] dst) {
			if (dst == null) dst = new byte[length];
			// Splits the flat index into a chunk and an offset: index 300 is chunk 1, offset 44.
			// Only the first chunk starts at that offset; pos is cleared after it. Bytes always
			// land from dst[0], so a supplied dst needs at least length elements.
			int start = index / BUFFER_SIZE;
			int pos = index % BUFFER_SIZE;
			for (int p=0, i=start; i<list_.Length && p<length; i++) {
				byte[] s = list_[i];
				int l = length - p;
				if (l > s.Length - pos) l = s.Length - pos;
				Array.Copy(s, pos, dst, p, l);
				p += l;
				pos = 0;
			}
			return dst;
		}

		/**
		 * OutputStream.write(byte[]b, int off, int len)
		 */
		public override void write(byte[] b, int off, int len) {
			int pos = off;
			while (len > 0) {
				//容量足らない
				if (cidx_ >= BUFFER_SIZE) {
					clst_++;
					cidx_ = 0;
					if (clst_ >= list_.Length) _expand();
				}
				// Copies no more than the room left in the current chunk; the loop continues with
				// the rest of len in the next chunk.
				int l = ByteListOutputStream.BUFFER_SIZE - cidx_;
				if (l > len) l = len;
				Array.Copy(b, pos, list_[clst_], cidx_, l);
				cidx_ += l;
				count_ += l;
				len -= l;
				pos += l;
			}
		}

		/**
		 * OutputStream.write(byte[]b)
		 */
		public override void write(byte[] b) {
			write(b, 0, b.Length);
		}

		/**
		 * OutputStream.write(int b)
		 */
		public override void write(int b) {
			//容量足らない
			if (cidx_ >= BUFFER_SIZE) {
				clst_++;
				cidx_ = 0;
				if (clst_ >= list_.Length) _expand();
			}
			// Only the low 8 bits of the int are stored, so 0x1FF is written as 0xFF.
			list_[clst_][cidx_] = (byte)(b & 0xff);
			cidx_++;
			count_++;
		}

		/**
		 * OutputStream.flush()
		 */
		public void flush() {
		}

		/**
		 * リストを拡張する
		 */
		protected void _expand() {
			// The outer array grows by exactly one slot. Array.Copy moves only the chunk
			// references, so the existing chunks keep their data without being copied.
			byte[][] tmp = new byte[list_.Length+1][];
			Array.Copy(list_, 0, tmp, 0, list_.Length);
			tmp[tmp.Length-1] = new byte[ByteListOutputStream.BUFFER_SIZE];
			list_ = tmp;
		}	
	}
}
