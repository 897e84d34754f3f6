using System;


namespace mySystem
{ 
namespace io
{
    /// <summary>
    /// HTTPでの通信機能を提供する
    /// </summary>
    public class Http
    {
        /// <summary>
        /// 正常終了コード
        /// </summary>
        public const int HTTP_OK = 0;

        /// <summary>
        /// 非会員
        /// </summary>
        public const int HTTP_NOMYMENU = - 1;

        /// <summary>
        /// 入力項目・書式などの入力エラー
        /// </summary>
        public const int HTTP_NG = - 98;

        /// <summary>
        /// 整合性エラーによる処理権限なしエラー
        /// </summary>
        public const int HTTP_PERMISSION = - 99;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected Http()
        {
        }

        /// <summary>
        /// 指定したURI先へ送り、結果を戻す
        /// </summary>
        /// <param name="url">送付先</param>
        /// <param name="send">送付メッセージ</param>
        /// <param name="check">true=firstパックの「 <!--MC=」のチェック有り / false=チェック無し</param>
        /// <returns>レスポンス部</returns>
        public static byte[] connect(String url, byte[] send, bool check)
        {
            return connect(url, send, check, false)[0];
        }

        /// <summary>
        /// 指定したURI先へ送り、結果を戻す
        /// </summary>
        /// <param name="url">送付先</param>
        /// <param name="send">送付メッセージ</param>
        /// <param name="check">true=firstパックの「 <!--MC=」のチェック有り / false=チェック無し</param>
        /// <param name="split">true=分割して渡す / false=1つにまとめて渡す</param>
        /// <returns>レスポンス部</returns>
        public static byte[][] connect(String url, byte[] send, bool check, bool split)
        {
            return MyConnection.connect(url, send, check, split);
        }

        /// <summary>
        /// レスポンス取得時のエラーコードを取得する
        /// </summary>
        /// <returns>エラーコード</returns>
        public static int getErrorCode()
        {
            return MyConnection.getErrorCode();
        }

        /// <summary>
        /// レスポンス取得時のエラーテキスト(停波メッセージ等)を取得する
        /// </summary>
        /// <returns>エラーテキスト</returns>
        public static String getErrorText()
        {
            return MyConnection.getErrorText();
        }

        /// <summary>
        /// レスポンス取得時のエラーURLを取得する
        /// </summary>
        /// <returns>エラーURL</returns>
        public static String getErrorUrl()
        {
            return MyConnection.getErrorUrl();
        }
    }
}
}
