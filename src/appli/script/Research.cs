/*
 * Builds a research definition from a comma-separated text: a name, money limit, infinity flag and
 * icon cell, followed by four integer tables read in sequence with a single cursor. save and load
 * only move maxMoney through a stream.
 */
using mySystem.ui;
using mySystem.io;
using appli.resource;

namespace appli.script
{
    public class Research
    {
		public static readonly int	FIND_SCR_TITLE		= 0;
		public static readonly int	FIND_SCR_PANEL		= 1;
		public static readonly int	FIND_SCR_FISH		= 2;
		public static readonly int	FIND_SCR_HARVEST	= 3;
		public static readonly int	FIND_SCR_MONEY		= 4;
		public static readonly int	FIND_SCR_RESEARCH	= 5;
		
		public static readonly int	BONUS_SCR_MAP_OK        = 0;
		public static readonly int	BONUS_SCR_NEW_ROAD		= 1;
		public static readonly int	BONUS_SCR_TRAIN			= 2;
		public static readonly int	BONUS_SCR_NEW_TRAIN		= 3;
		public static readonly int	BONUS_SCR_FIND_SEA		= 4;
		public static readonly int	BONUS_SCR_TOUR_OK		= 5;
		public static readonly int	BONUS_SCR_CARD			= 6;
		public static readonly int	BONUS_SCR_FISH_ITEM		= 7;
		public static readonly int	BONUS_SCR_PARADE		= 8;
		public static readonly int	BONUS_SCR_HARVEST		= 9;
		public static readonly int	BONUS_SCR_INFO_OFFICE	= 10;
		public static readonly int	BONUS_SCR_ADD_FUN		= 11;
		
		public static readonly int	EVENT_TYPE_MESSAGE	= 1;
		public static readonly int	EVENT_TYPE_DIALOG	= 2;
		public static readonly int	EVENT_TYPE_NEWS		= 3;
		public static readonly int	EVENT_TYPE_TALK		= 4;
		
		public static readonly int	SCR_PARAM 	= 1;
		public static readonly int	SCR_COMMAND = 2;
		
		public static readonly int	ICON_SIZE = 40;
		
		public int[][] findScript;
		public int[][] bonusScript;
		public int[][] script;
		public int[][] endScript;
		public string name = string.Empty;
		public int maxMoney;
		public int iconU, iconV;
		public int infinity = AppData.NO;
		
		/// <summary>
		/// Reads the fields in a fixed order, with p advancing past each value; a count or value
		/// missing from the text raises an exception.
		/// </summary>
		public static Research load(string text)
		{
			Research ret = new Research();
			string[] data = MyCanvas.split(text, ",", true);
			
			int p = 0;
			ret.name = data[p++];
			ret.maxMoney = int.Parse(data[p++]);
			ret.infinity = int.Parse(data[p++]);
			// Icon indexes are cells of 40 pixels, so an index of 2 becomes 80.
			ret.iconU = int.Parse(data[p++]) * ICON_SIZE;
			ret.iconV = int.Parse(data[p++]) * ICON_SIZE;
			
			// 调查要因
			ret.findScript = new int[int.Parse(data[p++])][];
			// Variable-length rows: a row count, then for each row its length followed by its
			// values. For example "2,3,1,2,3,1,7" gives rows [1,2,3] and [7].
			for (int i = 0; i < ret.findScript.Length; i++)
			{
				ret.findScript[i] = new int[int.Parse(data[p++])];
				for (int j = 0; j < ret.findScript[i].Length; j++)
				{
					ret.findScript[i][j] = int.Parse(data[p++]);
				}
			}
			
			// 要因效果
			ret.bonusScript = new int[int.Parse(data[p++])][];
			for (int i = 0; i < ret.bonusScript.Length; i++)
			{
				ret.bonusScript[i] = new int[int.Parse(data[p++])];
				for (int j = 0; j < ret.bonusScript[i].Length; j++)
				{
					ret.bonusScript[i][j] = int.Parse(data[p++]);
				}
			}
			
			// 当たり前の検討课题
			ret.script = new int[int.Parse(data[p++])][];
			// Fixed pairs: a count, then two values per row.
			for (int i = 0; i < ret.script.Length; i++)
			{
				ret.script[i] = new int[2];
				ret.script[i][0] = int.Parse(data[p++]);
				ret.script[i][1] = int.Parse(data[p++]);
			}
			
			// 课题解决イベント
			ret.endScript = new int[int.Parse(data[p++])][];
			for (int i = 0; i < ret.endScript.Length; i++)
			{
				ret.endScript[i] = new int[2];
				ret.endScript[i][0] = int.Parse(data[p++]);
				ret.endScript[i][1] = int.Parse(data[p++]);
			}
			
			return ret;
		}
		
		/// <summary>
		/// Writes only maxMoney; load(DataInputStream) reads the same single value back in the same
		/// order.
		/// </summary>
		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, maxMoney);
		}
		
		public void load(DataInputStream input)
		{
			maxMoney = MyConnection.readIntFromSp(input);
		}
	}
}
