// Stands in for the game's web server, which can't be had here.
// A plain HTTP/1.1 server on 127.0.0.1 only, answering the game's CGI calls
// (regist.php, regist_score.php, ranking.php, get_score.php) in the formats the game reads:
// every reply is "<!--MC=code,errorUrl,errorText-->" followed by one pack (4-byte big-endian
// length + data), as mySystem.io.MyConnection expects. Scores are kept in memory (ScoreBoard).
// The game sends no player name: a player is his uid, and the ranking shows that uid as the name.
//
// Standalone: dotnet run --project stubs/server -- <port>
// In-process:  using (Server s = Server.Start(port)) { ... }   (port 0 = any free port, see Port)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
	public sealed class Server : IDisposable
	{
		// Error codes of the MC header (the game's Http.HTTP_*).
		public const int HTTP_OK = 0;
		public const int HTTP_NOMYMENU = -1;
		public const int HTTP_NG = -98;

		private static readonly string[] CGIS = { "regist.php", "regist_score.php", "ranking.php", "get_score.php" };

		private readonly TcpListener listener_;
		private readonly ScoreBoard board_ = new ScoreBoard();
		private readonly TextWriter log_;

		/// <summary>The port the server listens on.</summary>
		public int Port { get; }

		/// <summary>Base URL, e.g. http://127.0.0.1:8642 (what GAME_SERVER is set to).</summary>
		public string Url => "http://127.0.0.1:" + Port;

		/// <summary>
		/// Whether the player is a member of the game's site (has it in his phone's menu). When false,
		/// every CGI call answers HTTP_NOMYMENU with an error text, as the site does for non-members.
		/// </summary>
		public bool MyMenu { get; set; } = true;

		private Server(int port, TextWriter log)
		{
			log_ = log;
			listener_ = new TcpListener(IPAddress.Loopback, port);
			listener_.Start();
			Port = ((IPEndPoint)listener_.LocalEndpoint).Port;
			Task.Run(acceptLoop);
		}

		/// <summary>Starts the server on 127.0.0.1:port (0 = any free port). Dispose stops it.</summary>
		/// <param name="log">where to print one line per request, or null</param>
		public static Server Start(int port, TextWriter log = null)
		{
			return new Server(port, log);
		}

		public void Dispose()
		{
			listener_.Stop();
		}

		public static int Main(string[] args)
		{
			int port;
			if (args.Length != 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServerStub <port>");
				return 2;
			}
			using (Server server = Start(port, Console.Out))
			{
				Console.WriteLine("GameServerStub listening on " + server.Url + "/");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}

		private async Task acceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = await listener_.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return; // listener stopped
				}
				_ = Task.Run(() => serve(client));
			}
		}

		// One request per connection (the reply says Connection: close).
		private void serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					string head = readHead(stream);
					string[] lines = head.Split("\r\n");
					string[] requestLine = lines[0].Split(' ');
					int contentLength = 0;
					for (int i = 1; i < lines.Length; i++)
					{
						int colon = lines[i].IndexOf(':');
						if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
						{
							contentLength = int.Parse(lines[i].Substring(colon + 1).Trim());
						}
					}
					byte[] body = new byte[contentLength];
					int got = 0;
					while (got < contentLength)
					{
						int n = stream.Read(body, got, contentLength - got);
						if (n <= 0) break;
						got += n;
					}

					string target = requestLine[1];
					int q = target.IndexOf('?');
					string path = q < 0 ? target : target.Substring(0, q);
					Dictionary<string, string> query = parseQuery(q < 0 ? string.Empty : target.Substring(q + 1));
					string cgi = path.Substring(path.LastIndexOf('/') + 1);

					byte[] reply = handle(cgi, query);
					string status = reply == null ? "404 Not Found" : "200 OK";
					if (reply == null) reply = Encoding.ASCII.GetBytes("not found");
					log_?.WriteLine("[server] " + requestLine[0] + " " + target + " -> " + status);

					byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n"
						+ "Content-Type: application/octet-stream\r\n"
						+ "Content-Length: " + reply.Length + "\r\n"
						+ "Connection: close\r\n\r\n");
					stream.Write(header, 0, header.Length);
					stream.Write(reply, 0, reply.Length);
					stream.Flush();
				}
				catch (Exception e)
				{
					log_?.WriteLine("[server] " + e.Message);
				}
			}
		}

		private static string readHead(NetworkStream stream)
		{
			List<byte> head = new List<byte>();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0) break;
				head.Add((byte)b);
				int n = head.Count;
				if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
				{
					head.RemoveRange(n - 4, 4);
					break;
				}
			}
			return Encoding.ASCII.GetString(head.ToArray());
		}

		private static Dictionary<string, string> parseQuery(string query)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
				string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				map[key] = value;
			}
			return map;
		}

		/// <summary>Answers one CGI call; null if the name is not a CGI of the game.</summary>
		private byte[] handle(string cgi, Dictionary<string, string> query)
		{
			string uid = get(query, "uid");
			if (!MyMenu && Array.IndexOf(CGIS, cgi) >= 0)
			{
				return wrap(HTTP_NOMYMENU, "请先登录会员", null);
			}
			switch (cgi)
			{
			case "regist.php":
			{
				// Version check (NetRank.RegistSample): UTF-8 "status\nlatest version".
				int ver;
				if (uid == null || !int.TryParse(get(query, "ver"), out ver))
				{
					return wrap(HTTP_NG, "参数错误", null);
				}
				int latest = board_.regist(ver);
				return wrap(HTTP_OK, null, Encoding.UTF8.GetBytes("OK\n" + latest));
			}
			case "regist_score.php":
			{
				// UTF-16LE: line0 = "rank|total" per period joined by ",", line1 = best score of uid.
				int mode;
				long score;
				if (uid == null || !int.TryParse(get(query, "m"), out mode) || !long.TryParse(get(query, "s"), out score))
				{
					return wrap(HTTP_NG, "参数错误", null);
				}
				board_.add(uid, mode, score, DateTime.Now);
				StringBuilder sb = new StringBuilder();
				for (int period = 0; period < ScoreBoard.PERIOD_COUNT; period++)
				{
					int[] rank = board_.rankOf(uid, mode, period, DateTime.Now);
					if (period > 0) sb.Append(',');
					sb.Append(rank[0]).Append('|').Append(rank[1]);
				}
				sb.Append('\n').Append(board_.best(uid, mode));
				return wrap(HTTP_OK, null, Encoding.Unicode.GetBytes(sb.ToString()));
			}
			case "ranking.php":
			{
				// UTF-16LE: line0 = "page,nextPage" (-1 = no next page),
				// line1 = "rank|score|base64(UTF-16LE name)" joined by ",".
				int mode, period, page;
				if (uid == null || !int.TryParse(get(query, "m"), out mode) || !int.TryParse(get(query, "r"), out period)
					|| period < 0 || period >= ScoreBoard.PERIOD_COUNT || !int.TryParse(get(query, "p"), out page))
				{
					return wrap(HTTP_NG, "参数错误", null);
				}
				List<ScoreBoard.Row> rows = board_.ranking(mode, period, DateTime.Now);
				if (rows.Count == 0)
				{
					return wrap(HTTP_NG, "还没有分数", null);	// no score sent yet: the game shows the text
				}
				if (page < 0)
				{
					page = 0;
					for (int i = 0; i < rows.Count; i++)
					{
						if (rows[i].uid == uid) page = i / ScoreBoard.PAGE_SIZE;
					}
				}
				int next = (page + 1) * ScoreBoard.PAGE_SIZE < rows.Count ? page + 1 : -1;
				StringBuilder sb = new StringBuilder();
				sb.Append(page).Append(',').Append(next).Append('\n');
				for (int i = page * ScoreBoard.PAGE_SIZE; i < rows.Count && i < (page + 1) * ScoreBoard.PAGE_SIZE; i++)
				{
					if (i > page * ScoreBoard.PAGE_SIZE) sb.Append(',');
					sb.Append(rows[i].rank).Append('|').Append(rows[i].score).Append('|')
						.Append(Convert.ToBase64String(Encoding.Unicode.GetBytes(rows[i].uid)));
				}
				return wrap(HTTP_OK, null, Encoding.Unicode.GetBytes(sb.ToString()));
			}
			case "get_score.php":
			{
				// UTF-16LE: line0 = uid, line1 = best score of uid for mode m (empty if none).
				int mode;
				if (uid == null || !int.TryParse(get(query, "m"), out mode))
				{
					return wrap(HTTP_NG, "参数错误", null);
				}
				long best = board_.best(uid, mode);
				return wrap(HTTP_OK, null, Encoding.Unicode.GetBytes(uid + "\n" + (best < 0 ? string.Empty : best.ToString())));
			}
			}
			return null;
		}

		private static string get(Dictionary<string, string> query, string key)
		{
			string value;
			return query.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>"&lt;!--MC=code,,text--&gt;" then the data as one pack (4-byte big-endian length + bytes).</summary>
		private static byte[] wrap(int code, string errorText, byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			byte[] head = Encoding.UTF8.GetBytes("<!--MC=" + code + ",," + (errorText ?? string.Empty) + "-->");
			ms.Write(head, 0, head.Length);
			if (data != null)
			{
				ms.WriteByte((byte)(data.Length >> 24));
				ms.WriteByte((byte)(data.Length >> 16));
				ms.WriteByte((byte)(data.Length >> 8));
				ms.WriteByte((byte)data.Length);
				ms.Write(data, 0, data.Length);
			}
			return ms.ToArray();
		}
	}
}
