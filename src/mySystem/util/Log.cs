using System;
using UnityEngine;

namespace mySystem.util
{
	/// <summary>
	/// ログ出力(UnityEngine.Debug.Log へ出す)
	/// </summary>
	public class Log
	{
		private Log()
		{
		}

		/// <summary>
		/// 文字列を出力する
		/// </summary>
		public static void println(string str)
		{
			Debug.Log(str);
		}

		/// <summary>
		/// 例外を種類・メッセージ・スタックトレース付きで出力する
		/// </summary>
		public static void println(Exception e)
		{
			Debug.Log(e.ToString());
		}
	}
}
