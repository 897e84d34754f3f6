/*
 * Converts between signed integers and fixed-size big-endian byte arrays, most significant byte
 * first. Each to-array method has two overloads: one allocates a new array, and the other writes
 * into a caller-supplied buffer and returns that same buffer, so callers can reuse storage. The
 * from-array methods read only the first 2, 4 or 8 elements. An array written by the matching
 * to-array method therefore converts back to the same value.
 */
using System.IO.Compression;

namespace mySystem
{ 
namespace util
{
    /// <summary>
    /// バイナリ型と他の型の変換機能を提供する
    /// </summary>
    public class EncodeUtil
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private EncodeUtil()
        {
        }

        /// <summary>
        /// 長整数型(64ビット型=8バイト固定)から8バイトのバイナリ型に変換する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        /// <returns>変換結果</returns>
        public static byte[] longToByteAry(long data)
        {
            return longToByteAry(data, new byte[8]);
        }

        /// <summary>
        /// 長整数型(64ビット=8バイト固定)から8バイトのバイナリ型に変換して、
        /// 指定されたバイト配列に格納する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        ///<param name="buffer">変換結果を格納するバイト配列 サイズは8以上の配列とすること</param>
        ///<returns>引数に指定した配列</returns>
        public static byte[] longToByteAry(long data, byte[] buffer)
        {
            // The right shift copies the sign bit, but the 0xFF mask keeps one byte per step, so
            // -1 gives eight 0xFF bytes. A buffer shorter than 8 throws IndexOutOfRangeException
            // after the bytes that fit are written, and elements past index 7 are left untouched.
            buffer[0] = (byte)((data >> 56) & 0xFF);
            buffer[1] = (byte)((data >> 48) & 0xFF);
            buffer[2] = (byte)((data >> 40) & 0xFF);
            buffer[3] = (byte)((data >> 32) & 0xFF);
            buffer[4] = (byte)((data >> 24) & 0xFF);
            buffer[5] = (byte)((data >> 16) & 0xFF);
            buffer[6] = (byte)((data >> 8) & 0xFF);
            buffer[7] = (byte)(data & 0xFF);

            return buffer;
        }

        /// <summary>
        /// 整数型(32ビット型=4バイト固定)から4バイトのバイナリ型に変換する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        /// <returns>変換結果</returns>
        public static byte[] intToByteAry(int data)
        {
            return intToByteAry(data, new byte[4]);
        }

        /// <summary>
        /// 整数型(32ビット=4バイト固定)から4バイトのバイナリ型に変換して、
        /// 指定されたバイト配列に格納する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        /// <param name="buffer">変換結果を格納するバイト配列 サイズは4以上の配列とすること</param>
        /// <returns>引数に指定した配列</returns>
        public static byte[] intToByteAry(int data, byte[] buffer)
        {
            // Example: 0x01020304 gives {0x01, 0x02, 0x03, 0x04}, and a negative value sets the
            // top bit of buffer[0].
            buffer[0] = (byte)((data >> 24) & 0xFF);
            buffer[1] = (byte)((data >> 16) & 0xFF);
            buffer[2] = (byte)((data >> 8) & 0xFF);
            buffer[3] = (byte)(data & 0xFF);

            return buffer;
        }

        /// <summary>
        /// 短整数型(16ビット型=2バイト固定)から2バイトのバイナリ型に変換する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        /// <returns>変換結果</returns>
        public static byte[] shortToByteAry(short data)
        {
            return shortToByteAry(data, new byte[2]);
        }

        /// <summary>
        /// 短整数型(16ビット=2バイト固定)から2バイトのバイナリ型に変換して、
        /// 指定されたバイト配列に格納する。
        /// </summary>
        /// <param name="data">変換対象の固定型</param>
        /// <param name="buffer">変換結果を格納するバイト配列 サイズは2以上の配列とすること</param>
        /// <returns>引数に指定した配列</returns>
        public static byte[] shortToByteAry(short data, byte[] buffer)
        {
            // The short is promoted to int before shifting, so -2 >> 8 is -1 and masks to 0xFF,
            // making -2 into {0xFF, 0xFE}.
            buffer[0] = (byte)((data >> 8) & 0xFF);
            buffer[1] = (byte)(data & 0xFF);

            return buffer;
        }

        /// <summary>
        /// 8バイトのバイナリ型から長整数(64ビット)に変換する
        /// </summary>
        /// <param name="data">変換対象のバイナリ長</param>
        /// <returns>変換結果</returns>
        public static long byteAryToLong(byte[] data)
        {
            // Each byte is widened to long before shifting, because an int shift by 56 would use
            // only the low five bits of the count (24) and put the byte in the wrong place. A null
            // array throws NullReferenceException, and one shorter than 8 throws
            // IndexOutOfRangeException.
            return ((long)(data[0] & 0xFF) << 56)
                 | ((long)(data[1] & 0xFF) << 48)
                 | ((long)(data[2] & 0xFF) << 40)
                 | ((long)(data[3] & 0xFF) << 32)
                 | ((long)(data[4] & 0xFF) << 24)
                 | ((long)(data[5] & 0xFF) << 16)
                 | ((long)(data[6] & 0xFF) << 8)
                 | ((long)(data[7] & 0xFF));
        }

        /// <summary>
        /// 4バイトのバイナリ型から整数(32ビット)に変換する
        /// </summary>
        /// <param name="data">変換対象のバイナリ</param>
        /// <returns>変換結果</returns>
        public static int byteAryToInt(byte[] data)
        {
            // A first byte of 0x80 or more lands in the sign bit, so {0x80, 0, 0, 0} yields
            // int.MinValue; shifts never raise an overflow error.
            return (((data[0] & 0xFF) << 24)
                 | ((data[1] & 0xFF) << 16)
                 | ((data[2] & 0xFF) << 8) 
                 | (data[3] & 0xFF));
        }

        /// <summary>
        /// 2バイトのバイナリ型から短整数(16ビット)に変換する
        /// </summary>
        /// <param name="data">変換対象のバイナリ</param>
        /// <returns>変換結果</returns>
        public static short byteAryToShort(byte[] data)
        {
            // The bytes combine into an int from 0 to 65535, then the cast keeps the low 16 bits:
            // {0xFF, 0xFE} is 0xFFFE, which becomes -2.
            return (short)(((data[0] & 0xFF) << 8) | (data[1] & 0xFF));
        }
    }
}
}
