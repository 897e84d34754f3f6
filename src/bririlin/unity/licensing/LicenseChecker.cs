/*
 * Wraps a Java license checker object built on the current Unity activity and forwards each call
 * through AndroidJavaObject. getState tells whether a result has arrived, so doCheck comes first
 * and getResult, getErrorCode and getResponseCode are read once getState returns STATE_RECEIVED.
 * On any platform other than Android no Java object is created, and every getter returns a fixed
 * value that reads as a finished, allowed check.
 */
using UnityEngine;
using mySystem.util;

namespace bririlin.unity.licensing
{
	/// <summary>
	/// LicenseCheckerのラッパークラス。
	/// </summary>
	internal class LicenseChecker
	{
		/// <summary>
		/// 状態
		/// </summary>
		public const int STATE_CHECKING = 0;
		/// <summary>
		/// getState returns one of these; off Android it is always STATE_RECEIVED.
		/// </summary>
		public const int STATE_RECEIVED = 1;
		/// <summary>
		/// 結果
		/// </summary>
		public const int RESULT_APPLICATION_ERROR = 0;
		/// <summary>
		/// Off Android getResult always returns RESULT_ALLOW.
		/// </summary>
		public const int RESULT_ALLOW = 1;
		public const int RESULT_DONT_ALLOW = 2;
		/// <summary>
		/// レスポンス
		/// </summary>
		public const int RESPONSE_LICENSED = 0;
		/// <summary>
		/// Codes that getResponseCode can be matched against; off Android it returns 0, which
		/// equals RESPONSE_LICENSED.
		/// </summary>
		public const int RESPONSE_NOT_LICENSED = 1;
		public const int RESPONSE_LICENSED_OLD_KEY = 2;
		public const int RESPONSE_ERROR_NOT_MARKET_MANAGED = 3;
		public const int RESPONSE_ERROR_SERVER_FAILURE = 4;
		public const int RESPONSE_ERROR_OVER_QUOTA = 5;
		public const int RESPONSE_ERROR_CONTACTING_SERVER = 257;
		public const int RESPONSE_ERROR_INVALID_PACKAGE_NAME = 258;
		public const int RESPONSE_ERROR_NON_MATCHING_UID = 259;
		/// <summary>
		/// LicenseCheckerインスタンス
		/// </summary>
		private AndroidJavaObject checker_;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LicenseChecker() {
			// Androidの場合
			if (Application.platform == RuntimePlatform.Android) {
				// Fetches the running activity from UnityPlayer so the Java checker can be
				// constructed with it.
				AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity_ = ajc.GetStatic<AndroidJavaObject>("currentActivity");
				// checker_ is assigned only here and stays null on other platforms, which is why
				// every method repeats the platform test before using it.
				checker_ = new AndroidJavaObject("bririlin.android.licensing.LicenseChecker", activity_);
			}
		}
		/// <summary>
		/// チェックを開始する。
		/// </summary>
		public void doCheck() {
			// Androidの場合のみ動作
			if (Application.platform == RuntimePlatform.Android) {
				// Off Android this does nothing.
				checker_.Call("doCheck");
			}
		}
		/// <summary>
		/// 現在の状態を取得する。
		/// </summary>
		public int getState() {
			// Androidの場合のみ動作
			if (Application.platform == RuntimePlatform.Android) {
				return checker_.Call<int>("getState");
			}
			return STATE_RECEIVED;
		}
		/// <summary>
		/// 認可かどうかの検証結果を取得する。
		/// </summary>
		public int getResult() {
			// Androidの場合のみ動作
			if (Application.platform == RuntimePlatform.Android) {
				return checker_.Call<int>("getResult");
			}
			return RESULT_ALLOW;
		}
		/// <summary>
		/// エラーコードを取得する。
		/// </summary>
		public string getErrorCode() {
			// Androidの場合のみ動作
			if (Application.platform == RuntimePlatform.Android) {
				return checker_.Call<string>("getErrorCode");
			}
			return string.Empty;
		}
		/// <summary>
		/// レスポンスコードを取得する。
		/// </summary>
		public int getResponseCode() {
			// Androidの場合のみ動作
			if (Application.platform == RuntimePlatform.Android) {
				return checker_.Call<int>("getResponseCode");
			}
			return 0;
		}
	}
}
