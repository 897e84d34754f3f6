/*
 * Computes a checksum over a byte array with a lazily built 256-entry table. getValue starts from
 * 0xFFFFFFFF, folds in each byte through update, and XORs the result with 0xFFFFFFFF.
 * IllegalFileException is an IOException type that takes an optional message.
 */
namespace mySystem.util {
	/// <summary>
	/// CRC64計算クラス
	/// </summary>
	public class CRC64 {

		// コンストラクタ
		private CRC64() {
		}

		// 値長
		public static readonly int SIZE = 8;

		// テーブル生成
		private static void	makeCrcTable() {
			// Built on the first update call and reused afterwards.
			crcTable_ = new long[256];
			{
				long	crc;
				for (int n = 0; n < 256; n++) {
					crc = n;
					for (int k = 0; k < 8; k++) {
						if ((crc & 1) == 0) {
							crc = 0xEDB88320 ^ (crc >> 1);
						} else {
							crc = crc >> 1;
						}
					}
					crcTable_[n] = crc;
				}
			}
		}

		private static long	update( long crc, byte[] buf, int len)
		{
			long	c = crc;
			if (crcTable_ == null) {
				makeCrcTable();
			}
			for (int n = 0; n < len; n++) {
				// Each byte indexes the table with the low 8 bits of c XOR the byte, so 0x12 and
				// 0x34 select entry 0x26, and c then shifts right by 8.
				c = crcTable_[(((int)c)^buf[n]) & 0xFF] ^ (c >> 8);
			}
			return c;
		}

		/// <summary>
		/// CRC値を求める。
		/// </summary>
		/// <param name="buf">処理するデータの配列</param>
		/// <returns>CRC値</returns>
		public static long getValue( byte[] buf)
		{
			// The whole array is processed.
			return update(0xFFFFFFFFL, buf, buf.Length) ^ 0xFFFFFFFFL;
		}

		// CRCテーブル
		private static long[]	crcTable_ = null;
	}


	/// <summary>
	/// ファイルの不正を検知したときの例外
	/// </summary>
	public class IllegalFileException : System.IO.IOException {
		public IllegalFileException() : base() {}
		public IllegalFileException( string msg) : base( msg) {}
	};
}
