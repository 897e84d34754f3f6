/*
 * Presents WWWManager requests as a blocking connection. A request body, if any, is written
 * through the DataOutputStream from openDataOutputStream into an in-memory buffer. connect queues
 * the URL with that buffer's bytes, waits until the request finishes, and keeps the downloaded
 * size and bytes, which getLength and openDataInputStream then expose.
 */
using UnityEngine;
using System.Threading;

namespace mySystem.io {
	/// <summary>
	/// 機種依存
	/// </summary>
	internal class HttpConnection : Connection {
		private string url_;
		private int mode_;
		private bool timeouts_;
		private ByteArrayOutputStream baos_;
		private int responseSize_;
		private byte[] recv_;

		public HttpConnection( string url, int mode, bool timeouts)
		{
			url_ = url;
			mode_ = mode;
			timeouts_ = timeouts;
			baos_ = null;
		}

		public static readonly string	GET = "GET";
		public static readonly string	POST = "POST";
		public static readonly int		HTTP_OK = 200;

		/// <summary>
		/// メソッドを設定する(GET/POST/HEAD)
		/// </summary>
		public void setRequestMethod( string method)
		{
		}

		/// <summary>
		/// プロパティを設定する(UserAgent・ContentTypeなど)
		/// </summary>
		/// <param name="key">プロパティ・キー</param>
		/// <param name="value">プロパティ・値</param>
		public void setRequestProperty( string key, string value)
		{
		}


		/// <summary>
		/// アップロード準備
		/// </summary>
		public DataOutputStream openDataOutputStream()
		{
			// Opening again closes and drops any body written so far, so only the latest stream's
			// bytes are sent.
			if (baos_ != null) {
				baos_.close();
				baos_ = null;
			}
			baos_ = new ByteArrayOutputStream();
			return new DataOutputStream(baos_);
		}

		/// <summary>
		/// ダウンロード準備
		/// </summary>
		public DataInputStream openDataInputStream()
		{
			// Reads the bytes kept by the most recent connect, so it belongs after connect.
			return new DataInputStream(new ByteArrayInputStream(recv_));
		}

		/// <summary>
		/// 接続する
		/// </summary>
		public void connect()
		{
			WWWManager.DelayWWW delayWWW;
			// With no output stream opened, the request carries no body.
			if (baos_ == null) {
				delayWWW = WWWManager.getInstance().connect(url_);
			} else {
				delayWWW = WWWManager.getInstance().connect(url_, baos_.toByteArray());
			}
			// Polls every 10 ms, blocking this thread until the manager's coroutine clears
			// running.
			while (delayWWW.running) {
				Thread.Sleep(10);
			}
			responseSize_ = delayWWW.bytesDownloaded;
			recv_ = delayWWW.bytes;
		}

		/// <summary>
		/// 接続を切断し、OpenStreamを解放する
		/// </summary>
		public void close()
		{
		}

		/// <summary>
		/// 受信したデータのサイズを取得する
		/// </summary>
		/// <returns>受信したデータのサイズ</returns>
		public int getLength()
		{
			return responseSize_;
		}

		/// <summary>
		/// HTTPステータスを取得する
		/// </summary>
		/// <returns>HTTPステータス</returns>
		public int getResponseCode()
		{
			// Reports HTTP_OK without inspecting the finished request.
			return HTTP_OK;
		}
	}
}
