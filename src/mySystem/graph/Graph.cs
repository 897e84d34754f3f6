namespace mySystem.graph
{
	/// <summary>
	/// 画面上でのアニメーションの実装において使われる関数群
	/// 線型補完、イージング、2次ベジェ曲線
	/// </summary>
	public class Graph
	{
		private Graph ()
		{
		}

		/// <returns> 補間された座標 (x, y)</returns>
		public static int[] bezier (long x1, long y1, long x2, long y2, long x3, long y3, int t, int[] result)
		{
			if (result == null) {
				result = new int[2];
			}
			long x = (x1 * (4096 - t) * (4096 - t) + 2 * x2 * t * (4096 - t) + x3 * t * t);
			long y = (y1 * (4096 - t) * (4096 - t) + 2 * y2 * t * (4096 - t) + y3 * t * t);
			result [0] = (int)(x / (1 << 24));
			result [1] = (int)(y / (1 << 24));
			return result;
		}

		/// <summary>
		/// 線型補完。 </summary>
		/// <param name="v1"> カーブの初項 </param>
		/// <param name="v2"> カーブの末項 </param>
		/// <param name="length"> データの列の長さ </param>
		/// <param name="frame"> 現在のフレーム数 </param>
		public static int lerp (int v1, int v2, int length, int frame)
		{
			if (frame >= length) {
				frame = length - 1;
			}
			long v00 = v1 * 100000000L;
			long v11 = v2 * 100000000L;
			long sa = v11 - v00;
			// 増分値の列の末項
			long da = sa / ((length + 1) * length / 2);
			// 増分値の初項
			long d = da * (long)length;
			long i = v00;
			for (int range = 0; range < frame; ++range) {
				i += d;
				d -= da;
			}
			return (int)(i / 100000000L);
		}

		/// <summary>
		/// イージング </summary>
		/// <param name="v0"> 始点 </param>
		/// <param name="v1"> 終点 </param>
		/// <param name="length"> データの列の長さ </param>
		/// <param name="frame"> 現在のフレーム数 </param>
		/// <param name="edging"> 補正量 </param>
		public static int easing (int v0, int v1, int length, int frame, int edging)
		{
			if (frame < 0) {
				return v0;
			}
			if (frame >= length) {
				return v1;
			}
			float t = ((float)frame) / ((float)length);
			float sinF = ((float)System.Math.Sin(3.1415927f * t));
			float value = v0 + (v1 - v0) * (t + edging / 314.15927f * sinF);
			int iValue = (int)value;
			if (v0 < v1) {
				if (iValue < v0) {
					iValue = v0;
				}
				if (iValue > v1) {
					iValue = v1;
				}
			}
			else {
				if (iValue > v0) {
					iValue = v0;
				}
				if (iValue < v1) {
					iValue = v1;
				}
			}
			return iValue;
		}

		/// <summary>
		/// イージング </summary>
		/// <param name="v0"> 始点 </param>
		/// <param name="v1"> 終点 </param>
		/// <param name="length"> データの列の長さ </param>
		/// <param name="frame"> 現在のフレーム数 </param>
		/// <param name="edging"> 補正量 </param>
		public static long easing (long v0, long v1, long length, long frame, int edging)
		{
			if (frame < 0) {
				return v0;
			}
			if (frame >= length) {
				return v1;
			}
			float t = ((float)frame) / ((float)length);
			float sinF = ((float)System.Math.Sin(3.1415927f * t));
			float value = v0 + (v1 - v0) * (t + edging / 314.15927f * sinF);
			long lValue = (long)value;
			if (v0 < v1) {
				if (lValue < v0) {
					lValue = v0;
				}
				if (lValue > v1) {
					lValue = v1;
				}
			}
			else {
				if (lValue > v0) {
					lValue = v0;
				}
				if (lValue < v1) {
					lValue = v1;
				}
			}
			return lValue;
		}

		/// <summary>
		/// イージング </summary>
		/// <param name="v0"> 始点 </param>
		/// <param name="v1"> 終点 </param>
		/// <param name="length"> データの列の長さ </param>
		/// <param name="frame"> 現在のフレーム数 </param>
		/// <param name="edging"> 補正量 </param>
		public static float easing (float v0, float v1, float length, float frame, float edging)
		{
			if (frame < 0) {
				return v0;
			}
			if (frame >= length) {
				return v1;
			}
			float t = ((float)frame) / ((float)length);
			float sinF = ((float)System.Math.Sin(3.1415927f * t));
			float value = v0 + (v1 - v0) * (t + edging / 314.15927f * sinF);
			float iValue = value;
			if (v0 < v1) {
				if (iValue < v0) {
					iValue = v0;
				}
				if (iValue > v1) {
					iValue = v1;
				}
			}
			else {
				if (iValue > v0) {
					iValue = v0;
				}
				if (iValue < v1) {
					iValue = v1;
				}
			}
			return iValue;
		}
	}
}
