namespace mySystem.util {
/// <summary>暗号化ユーティリティ</summary>
public class Encrypter {

	private Encrypter() {
	}
	
	private static byte[] key_ = new byte[1];

	/// <summary>暗号鍵を設定</summary>
	/// <param name="key">暗号鍵</param>
	public static void setEncryptionKey(byte[] key) {
		key_ = key;
	}
	
	/// <summary>暗号化</summary>
	/// <param name="src">暗号化するバイト配列</param>
	public static void encode(byte[] src) {
		encode(src, key_);
	}

	/// <summary>暗号化</summary>
	/// <param name="src">暗号化するバイト配列</param>
	/// <param name="key">暗号鍵</param>
	public static void encode(byte[] src, byte[] key) {
		for(int i=0;i<src.Length;i++) {
			src[i] = (byte)(src[i] ^ key[i % key.Length]);
		}
	}
	
	/// <summary>複合化</summary>
	/// <param name="src">複合化するバイト配列</param>
	public static void decode(byte[] src) {
		decode(src, key_);
	}

	/// <summary>複合化</summary>
	/// <param name="src">複合化するバイト配列</param>
	/// <param name="key">暗号鍵</param>
	public static void decode(byte[] src, byte[] key) {
		encode(src, key);
	}
}
}
