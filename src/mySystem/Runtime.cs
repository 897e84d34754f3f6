using System;

namespace mySystem {
	/// <summary>
	/// システムの基本情報を管理するクラス
	/// </summary>
	internal class Runtime {
		/// <summary>
		/// インスタンス
		/// </summary>
		private static Runtime	instance_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private Runtime() {
		}

		/// <summary>
		/// インスタンスを取得する
		/// </summary>
		public static Runtime getRuntime() {
			if (instance_ == null) {
				instance_ = new Runtime();
			}
			return instance_;
		}

		/// <summary>
		/// 利用可能メモリを取得する
		/// </summary>
		/// <returns>利用可能メモリ</returns>
		public long freeMemory() {
			return totalMemory() - GC.GetTotalMemory(false)/1024;
		}

		/// <summary>
		/// システムのメモリを取得する
		/// </summary>
		/// <returns>システムのメモリ</returns>
		public long totalMemory() {
			return UnityEngine.SystemInfo.systemMemorySize * 1024;
		}
	}
}
