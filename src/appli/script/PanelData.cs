/*
 * Holds one panel type's definition, parsed from a single comma-separated line: default name and
 * parameters, per-level names and values, per-slot harvest amounts, levels, rates and intervals,
 * item entries and timing, and a variable-length list of present script pairs. The constructor
 * presets every per-level and per-slot array to ERR_NUM so unset slots read -1, and load
 * overwrites them in a fixed field order. The static harvest arrays are shared by all panels;
 * Worker maps a panel's harvest index through harvestTypeList.
 */
using mySystem.ui;

namespace appli.script
{
	public class PanelData
	{
		public static int ERR_NUM = -1;//エラー番号

		/// <summary>
		/// Arrays sized from MAX_LV are allocated when each instance is created, so the value in
		/// effect then fixes the layout load expects.
		/// </summary>
		public static int MAX_LV = 6;//最大レベル数
		public static readonly int HARVEST_TYPE_WORK = 1;//吐き出す収穫物のタイプ（労働）
		public static readonly int HARVEST_TYPE_FOOD = 0;//吐き出す収穫物のタイプ（食）
		public static readonly int HARVEST_TYPE_SIGHTSEEING = 2;//吐き出す収穫物のタイプ（観光）

		public static int PRESENT_TYPE_NONE = 0;//プレゼントのタイプ（なし）
		public static int PRESENT_TYPE_FOOD = 1;//プレゼントのタイプ（食材）
		public static int PRESENT_TYPE_WORK_POINT = 2;//プレゼントのタイプ（労働パワー）
		public static int PRESENT_TYPE_MONEY = 3;//プレゼントのタイプ（円）
		public static int PRESENT_TYPE_CARD = 4;//プレゼントのタイプ（カード）
		public static int PRESENT_TYPE_HARVEST = 5;//プレゼントのタイプ（収穫系）

		public string defName = string.Empty;//デフォルトの名前

		//機能名、パラメータ
		public string[] panelName = new string[MAX_LV];//レベルごとの名称
		public int defParamNature = 0;//自然パラメータのデフォルト値
		public int defParamSightseeing = 0;//観光パラメータのデフォルト値
		public int defPramaPopular = 0;//人気パラメータのデフォルト値

		//パネル繋げたら追加されるパラメータ
		public int connectAddParam = 0;

		//レベルごとの自然パラメータ
		public int[] lvNature = new int[MAX_LV];
		//レベルごとの観光パラメータ
		public int[] lvSightseeing = new int[MAX_LV];
		//レベルごとの人気パラメータ
		public int[] lvPopular = new int[MAX_LV];

		//収穫物の定義
		public int[] harvestList = new int[MAX_LV - 1];//収穫物1回あたりの最大収穫数（０で何もない、２だと1・2の間出来る）
		public int[] harvestGetLv = new int[MAX_LV - 1];

		//取得成功率
		public int[] harvestRate = new int[MAX_LV - 1];//成功率

		//取得できる間隔
		public int[] harvestInterval = new int[MAX_LV - 1];

		//セルで拾得できる持ち物の定義（すでに取っているものは抽選に使われない）
		public int[] itemList = new int[MAX_LV];

		public int itemGetMinRate;//持ち物効果の短編確率（秒）
		public int itemGetMaxRate;//持ち物効果の長編確率（秒）

		public int[][] presentScript;//プレゼント取得時のスクリプト群

		public PanelData()
		{
			for (int i = 0; i < MAX_LV; i++)
			{
				panelName[i] = string.Empty;
				lvNature[i] = ERR_NUM;
				lvSightseeing[i] = ERR_NUM;
				lvPopular[i] = ERR_NUM;
				itemList[i] = ERR_NUM;
				
			}
			for (int i = 0; i < harvestList.Length; i++)
			{
				harvestList[i] = ERR_NUM;
				harvestGetLv[i] = ERR_NUM;
				harvestRate[i] = ERR_NUM;
				harvestInterval[i] = ERR_NUM;
			}
		}

		public static string[] harvestNameList;//吐き出す収穫物の名前（労働,食,観光）
		public static int[] harvestTypeList;//吐き出す収穫物のタイプ（労働,食,観光）
		public static int[] harvestDrawX;//デフォルトはー１で処理する
		public static int[] harvestDrawY;//デフォルトはー１で処理する
		public static int[] harvestFoodMaxUp;
		public static int[] harvestWorkMaxUp;
		public static int[] harvestMoneyMaxUp;
		public static int[] harvestCardMaxUp;

		public static int[] harvestSuccessRate;

		/// <summary>
		/// Fields are read strictly in order: name, three defaults, connectAddParam, six groups of
		/// (name, nature, sightseeing, popular), five groups of (amount, level, rate, interval),
		/// six items, item min and max, then a count N and N pairs. That is 58 + 2N fields by
		/// default, 62 for N = 2. Too few fields throw on the array index, non-numeric ones throw
		/// from int.Parse, and extra trailing fields are ignored.
		/// </summary>
		public static PanelData load(string data)
		{
			PanelData tData = new PanelData();

			string[] tSpData = MyCanvas.split(data, ",");

			int tPoint = 0;
			int count = 0;

			tData.defName = tSpData[tPoint++];
			tData.defParamNature = int.Parse(tSpData[tPoint++]);
			tData.defParamSightseeing = int.Parse(tSpData[tPoint++]);
			tData.defPramaPopular = int.Parse(tSpData[tPoint++]);

			tData.connectAddParam = int.Parse(tSpData[tPoint++]);

			for (int i = 0; i < MAX_LV; i++)
			{
				tData.panelName[count] = tSpData[tPoint++];
				tData.lvNature[count] = int.Parse(tSpData[tPoint++]);
				tData.lvSightseeing[count] = int.Parse(tSpData[tPoint++]);
				tData.lvPopular[count] = int.Parse(tSpData[tPoint++]);

				count++;
			}

			count = 0;
			for (int i = 0; i < MAX_LV - 1; i++)
			{
				tData.harvestList[count] = int.Parse(tSpData[tPoint++]);
				tData.harvestGetLv[count] = int.Parse(tSpData[tPoint++]);
				tData.harvestRate[count] = int.Parse(tSpData[tPoint++]);
				tData.harvestInterval[count] = int.Parse(tSpData[tPoint++]);
				
				count++;
			}

			for (int i = 0; i < tData.itemList.Length; i++)
			{
				tData.itemList[i] = int.Parse(tSpData[tPoint++]);
			}
			tData.itemGetMinRate = int.Parse(tSpData[tPoint++]);
			tData.itemGetMaxRate = int.Parse(tSpData[tPoint++]);

			// The count field sizes the script array; each entry is a pair taken from two
			// consecutive fields.
			tData.presentScript = new int[int.Parse(tSpData[tPoint++])][];
			for (int i = 0; i < tData.presentScript.Length; i++)
			{
				tData.presentScript[i] = new int[2];
				tData.presentScript[i][0] = int.Parse(tSpData[tPoint++]);
				tData.presentScript[i][1] = int.Parse(tSpData[tPoint++]);
			}

			return tData;
		}
	}
}
