// Stand-in for UnityEngine.WWW (Unity 4.x HTTP request): a real request through HttpClient in the
// background; isDone turns true when it has finished. GET without postData, POST (form-urlencoded,
// as Unity sends a raw body) with it. Every request goes to the server named by the environment
// variable GAME_SERVER (scheme, host and port replaced; path and query kept); unset: the URL as is.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private volatile bool done_;
		private byte[] bytes_;
		private string error_;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response;
					string target = redirect(url);
					if (postData == null)
					{
						response = await client_.GetAsync(target);
					}
					else
					{
						ByteArrayContent body = new ByteArrayContent(postData);
						body.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
						response = await client_.PostAsync(target, body);
					}
					using (response)
					{
						if (response.IsSuccessStatusCode)
						{
							bytes_ = await response.Content.ReadAsByteArrayAsync();
						}
						else
						{
							error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					error_ = e.Message;
				}
				if (bytes_ == null)
				{
					bytes_ = new byte[0];
				}
				done_ = true;
			});
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return done_; }
		}

		/// <summary>The response body once done (empty on error), null before.</summary>
		public byte[] bytes
		{
			get { return done_ ? bytes_ : null; }
		}

		public string text
		{
			get { return done_ ? Encoding.UTF8.GetString(bytes_) : null; }
		}

		/// <summary>Null on success, otherwise e.g. "404 Not Found" or the connection error.</summary>
		public string error
		{
			get { return done_ ? error_ : null; }
		}

		public int bytesDownloaded
		{
			get { return done_ ? bytes_.Length : 0; }
		}

		private static string redirect(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server))
			{
				return url;
			}
			return server.TrimEnd('/') + new Uri(url).PathAndQuery;
		}
	}
}
