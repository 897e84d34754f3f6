/*
 * Returns one shared static 4-element array for every frame, so all callers see the same array.
 */
using mySystem.io;
using mySystem.surface;
using mySystem.util;

namespace mySystem.ui {
	/// <summary>
	/// 当たり判定情報リーダ
	/// </summary>
	public class Seb {
		public Seb() {
		}

		public static readonly short[] rect_ = new short[4];
		/// <summary>指定frameの矩形情報を取得し返します。</summary>
		/// <param name="frame">取得するframeの値</param>
		/// <returns>指定frameの矩形情報。</returns>
		public short[] getBoundingRect(int frame) {
			return rect_;
		}
	}
}
