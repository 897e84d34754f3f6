// Part of the stand-in for the game's web server: the scores and registrations it has been sent,
// kept in memory, and the ranks and pages computed from them.
// Periods are the ranking's "r" parameter (NetRank MYRANK_*): 0 = today, 1 = this week
// (from Monday), 2 = this month, 3 = all time. A player is a uid; his score in a period is the
// best score he sent in it; equal scores share a rank.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
	public sealed class ScoreBoard
	{
		public const int PERIOD_COUNT = 4;
		/// <summary>Rows per ranking page (what the game's ranking window shows).</summary>
		public const int PAGE_SIZE = 6;

		public sealed class Row
		{
			public int rank;
			public string uid;
			public long score;
		}

		private sealed class Entry
		{
			public string uid;
			public int mode;
			public long score;
			public DateTime time;
		}

		private readonly object lock_ = new object();
		private readonly List<Entry> entries_ = new List<Entry>();
		private int latestVersion_;

		/// <summary>Records a client version; returns the newest version any client has registered with.</summary>
		public int regist(int version)
		{
			lock (lock_)
			{
				latestVersion_ = Math.Max(latestVersion_, version);
				return latestVersion_;
			}
		}

		public void add(string uid, int mode, long score, DateTime time)
		{
			lock (lock_)
			{
				entries_.Add(new Entry { uid = uid, mode = mode, score = score, time = time });
			}
		}

		/// <summary>Best score of uid for mode over all time, -1 if none.</summary>
		public long best(string uid, int mode)
		{
			lock (lock_)
			{
				long best = -1;
				foreach (Entry e in entries_)
				{
					if (e.uid == uid && e.mode == mode && e.score > best) best = e.score;
				}
				return best;
			}
		}

		/// <summary>Players ranked by their best score in the period, highest first.</summary>
		public List<Row> ranking(int mode, int period, DateTime now)
		{
			DateTime start = periodStart(period, now);
			Dictionary<string, long> bests = new Dictionary<string, long>();
			lock (lock_)
			{
				foreach (Entry e in entries_)
				{
					long b;
					if (e.mode != mode || e.time < start) continue;
					if (!bests.TryGetValue(e.uid, out b) || e.score > b) bests[e.uid] = e.score;
				}
			}
			List<Row> rows = new List<Row>();
			foreach (KeyValuePair<string, long> p in bests)
			{
				rows.Add(new Row { uid = p.Key, score = p.Value });
			}
			rows.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : string.CompareOrdinal(a.uid, b.uid));
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].rank = (i > 0 && rows[i].score == rows[i - 1].score) ? rows[i - 1].rank : i + 1;
			}
			return rows;
		}

		/// <summary>{rank, total} of uid in the period; rank 0 if uid has no score in it.</summary>
		public int[] rankOf(string uid, int mode, int period, DateTime now)
		{
			List<Row> rows = ranking(mode, period, now);
			int rank = 0;
			foreach (Row r in rows)
			{
				if (r.uid == uid) rank = r.rank;
			}
			return new int[] { rank, rows.Count };
		}

		private static DateTime periodStart(int period, DateTime now)
		{
			switch (period)
			{
			case 0: return now.Date;
			case 1: return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
			case 2: return new DateTime(now.Year, now.Month, 1);
			default: return DateTime.MinValue;
			}
		}
	}
}
