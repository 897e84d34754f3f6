/*
 * Tests, sets and clears bit masks, and packs two halves into an integer twice as wide or splits
 * one back, for byte, short and int halves. Each split overload returns the same static array on
 * every call, so a result must be copied before that overload is called again.
 */
namespace mySystem.util
{
	public class BitUtil
	{
		/// <summary>ユーティリティ用（split用）</summary>
		private static byte[] split_tmpB = new byte[2];
		/// <summary>ユーティリティ用（split用）</summary>
		private static short[] split_tmpS = new short[2];
		/// <summary>ユーティリティ用（split用）</summary>
		private static int[] split_tmpI = new int[2];

		private BitUtil()
		{
		}

		/// <summary>ビットチェック</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>ビットが８なら bit&8 のチェック</returns>
		public static bool check(int v, int bit)
		{
			return ((v & bit) != 0);
		}

		/// <summary>ビットを立てる</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を |した値</returns>
		public static int on(int v, int bit)
		{
			return v | bit;
		}

		/// <summary>ビットを落とす</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を&!した値</returns>
		public static int off(int v, int bit)
		{
			// The result comes only from the return value; the assignment changes just the
			// parameter, not the caller's variable.
			return v = v & ~ bit;
		}

		/// <summary>ビットを立てる</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を |した値</returns>
		public static int on(byte v, byte bit)
		{
			// byte operands are promoted to int, so this overload returns int rather than byte.
			return v | bit;
		}

		/// <summary>ビットを落とす</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を&!した値</returns>
		public static byte off(byte v, byte bit)
		{
			return v = (byte) (v & (byte) ~ bit);
		}

		/// <summary>ビットを立てる</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を |した値</returns>
		public static short on(short v, short bit)
		{
			return (short) (v | bit);
		}

		/// <summary>ビットを落とす</summary>
		/// <param name="v">値</param>
		/// <param name="bit">ビット</param>
		/// <returns>bit を&!した値</returns>
		public static short off(short v, short bit)
		{
			return v = (short) (v & (short) ~ bit);
		}

		/// <summary>分割された数字から元に戻す</summary>
		/// <param name="high">5hhh000</param>
		/// <param name="low">00000ll0</param>
		/// <returns>16ビットint 5hhhll0</returns>
		public static short join(byte high, byte low)
		{
			// High byte goes to bits 8 to 15: join(0x12, 0x34) is 0x1234, and a high byte of 0x80
			// or more gives a negative short.
			return (short) (((high & 0xff) << 8) | ((low & 0xff)));
		}

		/// <summary>上位と下位に分割する</summary>
		/// <param name="value">16ビットint 5hhhll0</param>
		/// <returns>5hhh000 or 00000ll0</returns>
		public static byte[] split(short value)
		{
			// The short is sign-extended to int first; masking with 0xff00 keeps only its high
			// byte, so -1 splits into 255 and 255.
			split_tmpB[0] = (byte) ((value & 0xff00) >> 8);
			split_tmpB[1] = (byte) ((value & 0x00ff));
			return split_tmpB;
		}

		/// <summary>分割された数字から元に戻す</summary>
		/// <param name="high">5hhh000</param>
		/// <param name="low">00000ll0</param>
		/// <returns>16ビットint 5hhhll0</returns>
		public static int join(short high, short low)
		{
			// Masking with 65535 drops the sign extension of negative halves: join(1, -1) is
			// 0x0001FFFF, 131071.
			return (((high & 65535) << 16) | ((low & 65535)));
		}

		/// <summary>上位と下位に分割する</summary>
		/// <param name="value">16ビットint 5hhhll0</param>
		/// <returns>5hhh000 or 00000ll0</returns>
		public static short[] split(int value)
		{
			// 0xffff0000 is an unsigned literal, so the and is done in long and the shift brings
			// in no sign bits; the cast back to short wraps, so -1 splits into -1 and -1.
			split_tmpS[0] = (short) ((value & 0xffff0000) >> 16);
			split_tmpS[1] = (short) (value & 0x0000ffff);
			return split_tmpS;
		}

		/// <summary>分割された数字から元に戻す</summary>
		/// <param name="high">5hhh000</param>
		/// <param name="low">00000ll0</param>
		/// <returns>16ビットint 5hhhll0</returns>
		public static long join(int high, int low)
		{
			return (((high & 4294967295L) << 32) | ((low & 4294967295L)));
		}

		/// <summary>上位と下位に分割する</summary>
		/// <param name="value">16ビットint 5hhhll0</param>
		/// <returns>5hhh000 or 00000ll0</returns>
		public static int[] split(long value)
		{
			// The shift may copy the sign bit, but the cast to int keeps only the low 32 bits,
			// which are the high word.
			split_tmpI[0] = (int) ((value & unchecked((long) 0xffffffff00000000L)) >> 32);
			split_tmpI[1] = (int) (value & 0x00000000ffffffffL);
			return split_tmpI;
		}
	}
}
