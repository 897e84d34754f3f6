/*
 * Runs WWW requests from Unity's main loop for callers that only hold a DelayWWW handle. connect
 * queues a handle, each Update dequeues one and starts its WWW, and a coroutine copies the
 * downloaded bytes into the handle and clears running, which callers poll. Awake sets the shared
 * instance and creates the queue, so it must run before getInstance or connect are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace mySystem.io {
	public class WWWManager : MonoBehaviour {
		public class DelayWWW {
			public string url;
			public byte[] data;
			public bool running;
			public WWW www;
			public int bytesDownloaded;
			public byte[] bytes;

			public DelayWWW(string url, byte[] data)
			{
				this.url = url;
				this.data = data;
				// A new handle reads as running before Update starts it, so pollers also wait
				// through the queueing delay.
				this.running = true;
			}
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		private static WWWManager instance_;
		private Queue<DelayWWW> delayWWWQueue_;
		public int a;
 
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public WWWManager() {
		}

		void Awake() {
			instance_ = this;
			delayWWWQueue_ = new Queue<DelayWWW>();
		}

		public static WWWManager getInstance() {
			return instance_;
		}

		public DelayWWW connect( string url) {
			return this.connect( url, null);
		}

		public DelayWWW connect( string url, byte[] data) {
			DelayWWW delayWWW = new DelayWWW(url, data);
			delayWWWQueue_.Enqueue(delayWWW);
			return delayWWW;
		}

		private IEnumerator _connect( DelayWWW delayWWW) {
			WWW www = delayWWW.www;
			// wwwの処理完了まで待つ
			yield return www;
			delayWWW.bytesDownloaded = www.bytesDownloaded;
			delayWWW.bytes = www.bytes;
			delayWWW.running = false;
		}

		/// <summary>
		/// Starts at most one queued request per frame; the rest wait for following frames.
		/// </summary>
		void Update () {
			if (this.delayWWWQueue_.Count == 0) {
				return;
			}

			DelayWWW delayWWW = delayWWWQueue_.Dequeue();
			WWW www = new WWW(delayWWW.url, delayWWW.data);
			delayWWW.www = www;
			StartCoroutine(_connect(delayWWW));
		}
	}
}
