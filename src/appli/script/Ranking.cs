/*
 * Parses ranking data from text. load builds a jagged int table for each instance, while load2
 * fills static tables that every Ranking shares: three host entries and a counted list of areas.
 */
namespace appli.script
{
	using DataOutputStream = mySystem.io.DataOutputStream;
	using InputStream = mySystem.io.InputStream;
	using OutputStream = mySystem.io.OutputStream;

	using MyCanvas = mySystem.ui.MyCanvas;

	public class Ranking
	{
		public static string[] areaName = null;
		public static int[] areaMinRate = null, areaMaxRate = null;

		public int[][] getScript;

		public static string[] hostName = new string[3];
		public static string[] rankName = new string[3];
		public static int[] maxParam = new int[3];

		public static int COMMNAD_TYPE_RANK = 0, COMMNAD_TYPE_FISH = 1, COMMNAD_TYPE_ALL_SIGHTSEEING = 2,
			COMMNAD_TYPE_ALL_NATURE = 3, COMMNAD_TYPE_PANEL = 4;

		public static readonly int COM_RANK_OUT = 0;
		public static readonly int COM_RANK_IN_100 = 1;
		public static readonly int COM_RANK_IN_50 = 2;
		public static readonly int COM_RANK_IN_20 = 3;
		public static readonly int COM_RANK_IN_10 = 4;
		public static readonly int COM_RANK_IN_5 = 5;
		public static readonly int COM_RANK_IN_3 = 6;
		public static readonly int COM_RANK_IN_1 = 7;

		public static Ranking load(string dat)
		{
			Ranking rank = new Ranking();
			string[] tmp = MyCanvas.split(dat, ",");
			int cnt = 0;
			// The record is a row count, then each row's length followed by its values. For
			// example, 2,1,5,2,3,4 gives the rows {5} and {3,4}.
			rank.getScript = new int[int.Parse(tmp[cnt++])][];
			for (int i = 0; i < rank.getScript.Length; i++)
			{
				rank.getScript[i] = new int[int.Parse(tmp[cnt++])];
				for (int j = 0; j < rank.getScript[i].Length; j++)
				{
					rank.getScript[i][j] = int.Parse(tmp[cnt++]);
				}
			}
			return rank;
		}

		/// <summary>
		/// Consumes consecutive lines of data starting at index. It reads three lines of host name,
		/// rank name and maximum parameter, then one line with the area count, then that many area
		/// lines of name, minimum rate and maximum rate. It replaces the static area arrays and
		/// returns the index just past the last line read, so the caller can continue parsing from
		/// there.
		/// </summary>
		public static int load2(string[] data, int index)
		{
			for (int i = 0; i < hostName.Length; i++)
			{
				string[] dat = MyCanvas.split(data[index++], ",");
				hostName[i] = dat[0];
				rankName[i] = dat[1];
				maxParam[i] = int.Parse(dat[2]);
			}

			int num = int.Parse(data[index++]);
			areaName = new string[num];
			areaMinRate = new int[num];
			areaMaxRate = new int[num];
			for (int i = 0; i < areaName.Length; i++)
			{
				string[] dat = MyCanvas.split(data[index++], ",");
				areaName[i] = dat[0];
				areaMinRate[i] = int.Parse(dat[1]);
				areaMaxRate[i] = int.Parse(dat[2]);
			}
			return index;
		}
	}
}
