using System;
using appli.resource;
using appli.script;

namespace appli.obj
{
	/**
	 * The park owner's state: money, materials (资材), feed (饵料), the card box, the picture book,
	 * items, the calendar counters and the unlock lists the map code reads and writes.
	 *
	 * Money, materials, feed and cards are only reached through get/add/sub, everything else is a
	 * public field. A new Player starts empty (no money, no cards); the lists are sized from the
	 * data tables that are loaded at that time. Limits: the stock maxima of the save data
	 * (SAVEI_FOOD_STOCK_MAX, SAVEI_WORK_STOCK_MAX, SAVEI_CARD_STOCK_MAX, SAVEL_MONEY_STOCK_MAX).
	 */
	public class Player
	{
		// fishPictureBook[fish][...]
		public const int FISHING_NUM = 0;			// 釣った数
		public const int FISHING_MAX_SIZE = 1;		// 最大サイズ
		public const int FISHING_NEW_ICON = 2;		// NEWマーク
		private const int FISHING_ALL_NUM = 3;

		// getRankList[type][rank slot]
		public const int RANKING_TYPE_FISH = 0;
		public const int RANKING_TYPE_POPULAR = 1;
		public const int RANKING_TYPE_NATURE = 2;
		private const int RANKING_TYPE_ALL_NUM = 3;

		// stateList[...]
		public const int STATE_HOUR = 0;					// 一週の中の時間
		public const int STATE_DAY = 1;						// 経過週数（48で1年）
		public const int STATE_GUEST_YEAR = 2;				// 今年の来客数
		public const int STATE_HARVEST_UP_TIME = 3;			// 収穫祭の残り週
		public const int STATE_CUSTOM_OFFICE = 4;			// 案内所のサービス枠の数
		public const int STATE_PANEL_CONNECT_ALL_NUM = 5;	// 次に振る連結番号
		public const int STATE_SHOP_COME_TIME = 6;			// カード屋が最後に来た週
		public const int STATE_TOUR_OPEN = 7;				// ツアーが解禁されたか
		public const int STATE_TOUR_WAIT = 8;				// ツアーのない週数
		private const int STATE_ALL_NUM = 9;

		// moneyTable[time][kind][in/out]
		public const int TABLE_TIME_WEEK = 0;
		public const int TABLE_TIME_MONTH = 1;
		public const int TABLE_TIME_YEAR = 2;
		private const int TABLE_TIME_ALL_NUM = 3;

		// moneyTableAdd[kind][in/out]: kinds below TABLE_GUEST are money
		public const int TABLE_INFO_OFFICE = 0;
		public const int TABLE_HOTEL = 1;
		public const int TABLE_TOUR = 2;
		public const int TABLE_AOTHR = 3;
		public const int TABLE_WORK = 4;
		public const int TABLE_GUEST = 5;
		public const int TABLE_WORK_POINT = 6;
		public const int TABLE_FOOD = 7;
		private const int TABLE_ALL_NUM = 8;

		public const int TABLE_MONEY_IN = 0;
		public const int TABLE_MONEY_OUT = 1;

		// openResearch[research][...]: 0 open, 1 level, 2 monthly money, 3 saved money, 4 hour counter, 5 done
		private const int RESEARCH_INFO_NUM = 6;

		private const int DEF_CUSTOM_OFFICE = 2;		// 最初の案内所サービス枠
		private const int LURE_USE_FOOD_DEF = 1;		// ルアーに付ける餌の数

		private const int RANKING_PRIZE_MONEY = 1000000;	// 1位の賞金

		/** the lure in use: how much feed is put on it */
		public class Lure
		{
			public int lureUseFood;
		}

		public string playerName;

		private long money_;
		private int foodsNum_;
		private int workPoint_;
		private int[] cards_;

		public int useCardTypeFocus_;	// 使うカードの種類
		public bool giveUpCard_;		// カード箱がいっぱいで捨てた

		public int[] stateList;
		public int[][][] moneyTable;
		public int[][] moneyTableAdd;

		public int[] openWorkType;		// 開いた工事（ERR_NUM = 未開放、開放時は自分の番号）
		public int[] openPanel;			// 誕生したパネル
		public int[] openService;		// 発見した案内所サービス
		public int[] openDish;			// 発見した料理
		public int[] openTitle;			// 挑戦中になった称号
		public int[][] openResearch;

		public int[] getTitleList;		// 称号を取った週（ERR_NUM = 未取得）
		public int getTitleFocus;		// 挑戦中の称号
		public long getTitleTermMoney;	// 挑戦中の最高所持金
		public int getTitleTermGuest;	// 挑戦中の最高来客数

		public int[][] getRankList;
		public int[][] fishPictureBook;
		public int[][] harvestList;		// [収穫物][0 回数, 1 取ったか]

		public Item[][] fishingItemList;
		public int[][][] itemList;		// [type][id][Item.HAVE / Item.EXP]
		public Lure itemLure_;

		public Player()
		{
			AppData ap = AppData.getInstance();

			playerName = string.Empty;
			useCardTypeFocus_ = AppData.ERR_NUM;
			giveUpCard_ = false;

			stateList = new int[STATE_ALL_NUM];
			stateList[STATE_SHOP_COME_TIME] = AppData.ERR_NUM;
			stateList[STATE_TOUR_OPEN] = AppData.NO;
			stateList[STATE_CUSTOM_OFFICE] = DEF_CUSTOM_OFFICE;

			moneyTable = new int[TABLE_TIME_ALL_NUM][][];
			for (int i = 0; i < moneyTable.Length; i++)
			{
				moneyTable[i] = newTable(TABLE_ALL_NUM, 2, 0);
			}
			moneyTableAdd = newTable(TABLE_ALL_NUM, 2, 0);

			cards_ = new int[lengthOf(ap.cardList)];

			openWorkType = newList(lengthOf(ap.workList), AppData.ERR_NUM);
			openPanel = newList(lengthOf(ap.panelEventList), AppData.NO);
			openService = newList(lengthOf(ap.officeList), AppData.NO);
			openDish = newList(lengthOf(ap.hotelList), AppData.NO);
			// services and dishes without a condition are known from the start (panels are built with them)
			for (int i = 0; i < openService.Length; i++)
			{
				if (ap.officeList[i].script[0][InfoOffice.COMMAND_TYPE] == InfoOffice.SCR_TYPE_NONE)
				{
					openService[i] = AppData.YES;
				}
			}
			for (int i = 0; i < openDish.Length; i++)
			{
				if (ap.hotelList[i].script[0][HotelList.CHECK_SCR_TYPE] == HotelList.SCR_TYPE_NONE)
				{
					openDish[i] = AppData.YES;
				}
			}
			openTitle = newList(lengthOf(ap.titleList), AppData.NO);
			getTitleList = newList(lengthOf(ap.titleList), AppData.ERR_NUM);
			getTitleFocus = 0;

			openResearch = newTable(lengthOf(ap.researchList), RESEARCH_INFO_NUM, 0);
			for (int i = 0; i < openResearch.Length; i++)
			{
				openResearch[i][0] = AppData.NO;
				openResearch[i][5] = AppData.NO;
			}

			fishPictureBook = newTable(lengthOf(ap.defFishData), FISHING_ALL_NUM, 0);
			for (int i = 0; i < fishPictureBook.Length; i++)
			{
				fishPictureBook[i][FISHING_NEW_ICON] = AppData.NO;
			}

			getRankList = new int[RANKING_TYPE_ALL_NUM][];
			getRankList[RANKING_TYPE_FISH] = newList(lengthOf(ap.fishRankList), AppData.NO);
			getRankList[RANKING_TYPE_POPULAR] = newList(lengthOf(ap.popularRankList), AppData.NO);
			getRankList[RANKING_TYPE_NATURE] = newList(lengthOf(ap.natureRankList), AppData.NO);

			harvestList = newTable(lengthOf(PanelData.harvestNameList), 2, 0);
			for (int i = 0; i < harvestList.Length; i++)
			{
				harvestList[i][1] = AppData.NO;
			}

			// the item catalogue is read once at boot into the player of that time
			if (ap.player != null)
			{
				fishingItemList = ap.player.fishingItemList;
			}
			itemList = new int[lengthOf(fishingItemList)][][];
			for (int i = 0; i < itemList.Length; i++)
			{
				itemList[i] = newTable(fishingItemList[i].Length, 2, 0);
				for (int j = 0; j < itemList[i].Length; j++)
				{
					itemList[i][j][Item.HAVE] = AppData.NO;
				}
			}

			itemLure_ = new Lure();
			itemLure_.lureUseFood = LURE_USE_FOOD_DEF;
		}

		//--------------------------------------------------
		// お金
		//--------------------------------------------------

		public long getMoney()
		{
			return money_;
		}

		/** 所持金を増やす（金庫の上限まで） */
		public void addMoney(int money)
		{
			money_ += money;
			long max = AppData.getInstance().save_.lngs[AppData.SAVEL_MONEY_STOCK_MAX];
			if (max < money_)
			{
				money_ = max;
			}
		}

		/** 所持金を減らす（赤字になることもある） */
		public void subMoney(int money)
		{
			money_ -= money;
		}

		//--------------------------------------------------
		// 餌
		//--------------------------------------------------

		public int getFoodsNum()
		{
			return foodsNum_;
		}

		public void addFood(int num)
		{
			foodsNum_ += num;
		}

		public void subFood(int num)
		{
			foodsNum_ -= num;
			if (foodsNum_ < 0)
			{
				foodsNum_ = 0;
			}
		}

		/** 餌を倉庫の上限に収める */
		public void clampFoodNum()
		{
			int max = AppData.getInstance().save_.ints[AppData.SAVEI_FOOD_STOCK_MAX];
			if (max < foodsNum_)
			{
				foodsNum_ = max;
			}
			if (foodsNum_ < 0)
			{
				foodsNum_ = 0;
			}
		}

		//--------------------------------------------------
		// 資材
		//--------------------------------------------------

		public int getWorkPoint()
		{
			return workPoint_;
		}

		public void addWorkPoint(int num)
		{
			workPoint_ += num;
		}

		public void subWorkPoint(int num)
		{
			workPoint_ -= num;
			if (workPoint_ < 0)
			{
				workPoint_ = 0;
			}
		}

		/** 資材を倉庫の上限に収める */
		public void clampWorkPoint()
		{
			int max = AppData.getInstance().save_.ints[AppData.SAVEI_WORK_STOCK_MAX];
			if (max < workPoint_)
			{
				workPoint_ = max;
			}
			if (workPoint_ < 0)
			{
				workPoint_ = 0;
			}
		}

		//--------------------------------------------------
		// カード
		//--------------------------------------------------

		public int getCardsNum(int type)
		{
			return cards_[type];
		}

		public int getAllCardsNum()
		{
			int num = 0;
			for (int i = 0; i < cards_.Length; i++)
			{
				num += cards_[i];
			}
			return num;
		}

		/**
		 * カードを箱に入れる。箱（SAVEI_CARD_STOCK_MAX枚）に入らない分は捨てて giveUpCard_ を立てる
		 */
		public void addCard(int type, int num)
		{
			int space = AppData.getInstance().save_.ints[AppData.SAVEI_CARD_STOCK_MAX] - getAllCardsNum();
			if (space < 0)
			{
				space = 0;
			}
			if (space < num)
			{
				num = space;
				giveUpCard_ = true;
			}
			cards_[type] += num;
		}

		public void subCard(int type, int num)
		{
			cards_[type] -= num;
			if (cards_[type] < 0)
			{
				cards_[type] = 0;
			}
		}

		/** エンディング・引き継ぎ用の所持カード一覧（種類順の枚数をカンマ区切り） */
		public string getEndingCardList()
		{
			string str = string.Empty;
			for (int i = 0; i < cards_.Length; i++)
			{
				if (0 < i)
				{
					str += ",";
				}
				str += cards_[i];
			}
			return str;
		}

		//--------------------------------------------------
		// その他
		//--------------------------------------------------

		/** 月の中の週（1～4） */
		public int getWeek()
		{
			return stateList[STATE_DAY] % 4 + 1;
		}

		/**
		 * ランキング報酬金の配分。rank[type] はその種類で入った順位（0 = 1位、ERR_NUM = 今回入っていない）、
		 * 順位が上がるほど賞金が多い（1位 1,000,000、10位 100,000、200位 5,000）
		 */
		public void rankingShuffle(int[] rank)
		{
			for (int i = 0; i < rank.Length; i++)
			{
				if (rank[i] != AppData.ERR_NUM)
				{
					int prize = RANKING_PRIZE_MONEY / (rank[i] + 1) / 1000 * 1000;
					addMoney(prize);
					moneyTableAdd[TABLE_AOTHR][TABLE_MONEY_IN] += prize;
				}
			}
		}

		private static int lengthOf(Array list)
		{
			// tables not read yet (the player made at boot) give empty lists
			if (list == null)
			{
				return 0;
			}
			return list.Length;
		}

		private static int[] newList(int num, int value)
		{
			int[] list = new int[num];
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = value;
			}
			return list;
		}

		private static int[][] newTable(int num, int size, int value)
		{
			int[][] table = new int[num][];
			for (int i = 0; i < table.Length; i++)
			{
				table[i] = newList(size, value);
			}
			return table;
		}
	}
}
