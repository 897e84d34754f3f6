/*
 * Offers a static interface for reading and writing ints, longs, byte arrays and streams in an
 * area chosen by spid at a byte position. In the code shown, every method returns null or 0 or
 * does nothing.
 */
using System;

namespace mySystem.io
{
	public class ScratchPad {
		/// <summary>
		/// A protected constructor blocks instantiation from outside while still allowing
		/// subclasses.
		/// </summary>
		protected ScratchPad() {}

		public static DataInputStream openDataInputStream(int spid, int pos, int length) {
			return null;
		}

		public static DataOutputStream openDataOutputStream(int spid, int pos, int length) {
			return null;
		}

		public static System.Object open(int spid, int pos, int length, int mode) {
			return null;
		}

		public static byte[] readByteArray(int spid, int pos, int length) {
			return null;
		}

		public static void writeByteArray(int spid, int pos, byte[] data) {
		}

		public static int readInt(int spid, int pos) {
			return 0;
		}

		public static void writeInt(int spid, int pos, int data) {
		}

		public static Int64 readLong(int spid, int pos) {
			return 0L;
		}

		public static void writeLong(int spid, int pos, Int64 data) {
		}

		public static int getSPSize(int spid) {
			return 0;
		}
	}
}
