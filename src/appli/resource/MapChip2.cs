/*
 * Models one tile of an isometric field map: its tile type and derived category, lock state, and
 * the fishing, tour, harvest, work, hotel and info office data that the type brings with it. init
 * rebuilds a tile's state from its type using the lookup tables on the AppData singleton. process
 * advances the tile's timers and derived parameters once per update, reading neighbouring tiles
 * through the map manager it is given. The draw methods render the tile through the shared static
 * sprite table drawInfo, and save and load stream the tile's fields in one fixed order that both
 * must keep. Apos holds array coordinates and pos the projected pixel position.
 */
using System;
using System.Collections.Generic;
using mySystem.util;
using mySystem.ui;
using mySystem.io;
using mySystem.lib.geom;
using mySystem.lib.graphics;
using appli.script;
using appli.obj;
using appli.objectBase;

namespace appli.resource
{
	//----------------------------------------
	// マップチップ
	//----------------------------------------
	public class MapChip2
	{
		/// <summary>
		/// Full footprint of one tile in pixels. draw clamps sprite widths to CHIP_SIZE_W, and
		/// getCellCenter uses half of each value.
		/// </summary>
		static public readonly int CHIP_SIZE_W = 80;
		static public readonly int CHIP_SIZE_H = 44;

		static public readonly int CHIP_OFFSET_W = 16;

		/// <summary>
		/// Derived from CHIP_OFFSET_W, so it evaluates to 8.
		/// </summary>
		static public readonly int CHIP_OFFSET_H = CHIP_OFFSET_W/2;
		
		/// <summary>
		/// Isometric step sizes. Array cell (ax, ay) is projected to x = (ax - ay) * STEP_X and y =
		/// (ax + ay) * STEP_Y. For example, (3, 1) lands at (88, 88).
		/// </summary>
		static public readonly int STEP_X = 44;

		static public readonly int STEP_Y = 22;




		/// <summary>
		/// Coarse category of a tile, derived from chipType by getImgIDtoDefType. Many branches in
		/// init and process switch on it instead of the detailed type.
		/// </summary>
		static public readonly int DEF_TYPE_GROUND = 0;
		static public readonly int DEF_TYPE_HOTEL = 1;
		static public readonly int DEF_TYPE_FISHING_AREA = 2;
		static public readonly int DEF_TYPE_INFO_OFFICE = 3;
		static public readonly int DEF_TYPE_ROAD = 4;
		
		/// <summary>
		/// Sprite table shared by every tile, indexed by the TYPE_ and IMG_ constants. It is read
		/// by every draw method and getChipHeight, so it must be filled before any tile is drawn.
		/// </summary>
		static public MySprite[] drawInfo = null;

		static public readonly int UNLOCK_STATE_OFF = 0;
		static public readonly int UNLOCK_STATE_ON = 1;

		static public readonly int VEHICLE_STOP_TYPE_NONE = -1;
		static public readonly int VEHICLE_STOP_TYPE_CAR = 0;
		static public readonly int VEHICLE_STOP_TYPE_TRAIN = 1;

		static public readonly int ROAD_TYPE_NONE = -1;
		static public readonly int ROAD_TYPE_CAR_ROAD = 0;
		static public readonly int ROAD_TYPE_RAILWAY = 1;

		/// <summary>
		/// Slot indices inside each two-element int array stored in setFishInfo.
		/// </summary>
		static public readonly int SET_FISH_INFO_FISH_ID = 0;
		static public readonly int SET_FISH_INFO_FISH_NUM = 1;
		
		/// <summary>
		/// Detailed tile types. They double as indices into drawInfo and into ap_.panelEventList.
		/// </summary>
		public const int TYPE_FIELD_0 = 0;
		public const int TYPE_FIELD_EMPTY = 1;
		public const int TYPE_FIELD_RICE = 2;
		public const int TYPE_FIELD_DEAD_TREE = 3;
		public const int TYPE_FIELD_WOODS = 4;
		public const int TYPE_FIELD_AUTUMN_WOODS = 5;
		public const int TYPE_FIELD_FOREST = 6;
		public const int TYPE_FIELD_SPRING_WOODS = 7;
		public const int TYPE_MOUNTAIN = 8;
		public const int TYPE_MOUNTAIN_FALLS = 9;
		public const int TYPE_MOUNTAIN_CAVE = 10;
		public const int TYPE_MOUNTAIN_AUTUMN = 11;
		public const int TYPE_MOUNTAIN_SNOW = 12;
		public const int TYPE_EVENT_FLOWER = 13;
		public const int TYPE_EVENT_FIELD = 14;
		public const int TYPE_EVENT_TREE = 15;
		public const int TYPE_EVENT_RANCH = 16;
		public const int TYPE_EVENT_SHRINE = 17;

		public const int TYPE_HOTEL_LV_1 = 18;
		public const int TYPE_HOTEL_LV_2 = 19;
		public const int TYPE_HOTEL_LV_3 = 20;

		public const int TYPE_INFO_OFFICE_LV_1 = 21;

		/// <summary>
		/// Besides naming road tiles, the values 22 to 27 are also the panelEventList slots that
		/// getEventType returns for fishing areas, computed as TYPE_BUS_STOP_LV_1 plus
		/// fishingAreaType.
		/// </summary>
		public const int TYPE_BUS_STOP_LV_1 = 22;
		public const int TYPE_BUS_STOP_LV_2 = 23;
		public const int TYPE_ROAD_LV_1 = 24;
		public const int TYPE_ROAD_LV_2 = 25;
		public const int TYPE_STATION_LV_1 = 26;
		public const int TYPE_STATION_LV_2 = 27;
		public const int TYPE_RAILWAY = 28;

		public const int TYPE_SEA = 29;
		public const int TYPE_SEA_SAND = 30;
		public const int TYPE_SEA_PORT = 31;

		// 川系
		public const int TYPE_LAKE = 32;
		public const int TYPE_RIVER_RAVINE = 33;
		public const int TYPE_RIVER_T_D = 34;
		public const int TYPE_RIVER_L_R = 35;
		public const int TYPE_RIVER_T_R = 36;
		public const int TYPE_RIVER_D_R = 37;
		public const int TYPE_RIVER_T_L = 38;
		public const int TYPE_RIVER_D_L = 39;
		public const int TYPE_RIVER_T_D_R = 40;
		public const int TYPE_RIVER_T_D_L = 41;
		public const int TYPE_RIVER_L_R_T = 42;
		public const int TYPE_RIVER_L_R_D = 43;
		public const int TYPE_LAKE_TOP = 44;
		public const int TYPE_LAKE_LEFT = 45;
		public const int TYPE_LAKE_RIGHT = 46;
		public const int TYPE_LAKE_DOWN = 47;


		public const int TYPE_INFO_OFFICE_LV_2 = 48;

		public const int IMG_WORK_NOW = 49;
		public const int IMG_BACK_GROUND = 50;
		public const int IMG_BACK_GROUND_NIGHT = 52;


		public int defType;
		public int chipType;

		// 0=ロックなし 1=ロック
		public int unLockState;

		// ロック解除後のマス
		public int unLockNum;
		/// <summary>
		/// pos is the projected pixel position used by the draw methods. Apos is the cell's column
		/// (x) and row (y) in the map array.
		/// </summary>
		public Vector2D pos = new Vector2D();
		public Vector2D Apos = new Vector2D();

		// -1=荷下ろしなし 0=車 1=電車
		public int vehicleStopType;

		// -1=道路ではない 0=車 1=電車
		public int roadType;

		public bool searchFindFlag;

		/// <summary>
		/// Group identifier passed to the map manager's search for connected fishing tiles. A value
		/// of -1 means no group has been set.
		/// </summary>
		public int connectID = -1;
		/// <summary>
		/// Each entry is an int[2] of fish ID and fish count. init leaves exactly one entry, {0,
		/// 0}.
		/// </summary>
		public List<object> setFishInfo = new List<object>();
		// 0=池 1=川 2=湖 3=大きな川 4=渓谷 5=海
		public int fishingAreaType = FISHING_AREA_TYPE_POND;

		static public readonly int FISHING_AREA_TYPE_POND = 0;
		static public readonly int FISHING_AREA_TYPE_RIVER = 1;
		static public readonly int FISHING_AREA_TYPE_LAKE = 2;
		static public readonly int FISHING_AREA_TYPE_LARGE_RIVER = 3;
		static public readonly int FISHING_AREA_TYPE_VALLEY = 4;
		static public readonly int FISHING_AREA_TYPE_SEA = 5;
		
		public int fishingAreaLv = 0;
		/// <summary>
		/// Total fish count summed over setFishInfo when loading. init resets it to 0.
		/// </summary>
		private int oldAllFishNum_;
		/// <summary>
		/// Both arrays use AppData.ERR_NUM for an empty slot. process treats any other value as a
		/// pending card or new fish when it counts down the balloon timers.
		/// </summary>
		public int[] fishingAreaCardList = new int[5];
		public int[] addNewFishID = new int[5];
		public int fishingAreaParent;
		public int fishingConnectNum = 0;
		static public readonly int FISH_MAX_NUM = 8;

		static public readonly int TOUR_PARADE_MAX_NUM = 7;

		public int tourParadeHumanList = 0;
		public int tourStayNow = AppData.NO;
		public int tourFocus = AppData.ERR_NUM;
		public int tourModeInfinity = AppData.NO;
		public int tourFlag = AppData.NO;

		static public readonly int HARVEST_TYPE_FOOD_POINT = 0;
		static public readonly int HARVEST_TYPE_WORK_POINT = 1;
		static public readonly int HARVEST_TYPE_SIGHTSEEING = 2;

		/// <summary>
		/// Per-harvest amounts and elapsed-tick counters that run in parallel. When harvestList[0]
		/// is ERR_NUM, process skips harvesting entirely.
		/// </summary>
		public int[] harvestList;
		public int[] harvestMakeTime;

		public int harvestLock_;

		public int itemHarvestFlag;
		public int itemHarvestNowTime;
		public int itemHarvestNextTime;

		public bool connectDrawFlag = false;

		// 0　= 現在の枚数
		public int[] cardAddInfo;
		static public readonly int CARD_ADD_NOW_NUM = 0;

		/// <summary>
		/// Tile parameters. process clamps them to 0..999, and getLv compares them with per-level
		/// thresholds.
		/// </summary>
		public int defParamNature;
		public int defParamSightseeing;
		public int defPramaPopular;


		static public readonly int CONNECT_DRAW_TYPE_NONE = 0;
		static public readonly int CONNECT_DRAW_TYPE_RIGHT = 1;
		static public readonly int CONNECT_DRAW_TYPE_DOWN = 2;
		static public readonly int CONNECT_DRAW_TYPE_ALL = 3;
		public int connectDrawType = CONNECT_DRAW_TYPE_ALL;

		/// <summary>
		/// Two-by-two grid of ones; this class never reads it.
		/// </summary>
		static public readonly int[][][] connectPanel = 
			new int[][][]
		{
			new int[][]
			{
				new int[]{1,1},
				new int[]{1,1},
			},
		};
		/// <summary>
		/// Index into ap_.workList while a work job runs, otherwise ERR_NUM. While it is set,
		/// process and the draw methods switch to the work behaviour and the work image.
		/// </summary>
		public int workFocus = AppData.ERR_NUM;
		public int workTime = 0;
		public int workOldTime = 0;


		// ホテルに発生するイベント
		// 0 = 発生するスクリプトを格納しているリスト内のID

		static public readonly int SET_HOTEL_INFO_MAX = 6;
		static public readonly int SET_HOTEL_LV_1_MAX = 3;
		static public readonly int SET_HOTEL_LV_2_MAX = 4;
		static public readonly int SET_HOTEL_LV_3_MAX = 6;
		public List<object> setHotelInfo;

		public int hotelComeGuest;

		/// <summary>
		/// List of Worker objects, created only for TYPE_INFO_OFFICE_LV_1 and null otherwise. save
		/// relies on that pairing.
		/// </summary>
		public List<object> workers;
		public int infoOfficeGuest;

		public List<object> setInfoOffice;

		/// <summary>
		/// Shared animation counter. draw(Graphics, int) turns it into one of three frame columns
		/// of a wide sprite strip.
		/// </summary>
		static public int animFrame_;

		public int newFishBalloonCount = 0;
		public int cardBalloonCount = 0;
		public static readonly int BALLOON_COUNT = 120;

		public ObjectBase panelOpenEffect = null;
		private static string[] FishingAreaName = null;
		public int connectCheckNum;
		public int panelOpenEffectFlag = AppData.NO;
		public int presentFlag = AppData.NO;

		/// <summary>
		/// Cached singletons used by instance methods. The static methods fetch their own.
		/// </summary>
		MyCanvas gc_ = MyCanvas.getInstance();
		AppData ap_ = AppData.getInstance();

		/// <summary>
		/// Used only by load, which fills every persisted field itself instead of calling init.
		/// </summary>
		private MapChip2()
		{

		}

		/// <summary>
		/// Sets only the type, its category and a few flags. Callers still need init before the
		/// tile's other lists and arrays are usable.
		/// </summary>
		public MapChip2(int type)
		{
			chipType = type;
			defType = getImgIDtoDefType(chipType);
			fishingAreaLv = 0;
			setFishInfo = new List<object>();
			tourFlag = AppData.NO;
			panelOpenEffectFlag = AppData.NO;
			presentFlag = AppData.NO;
		}
		
		/// <summary>
		/// Resets the tile to a fresh state for the given type. It must run after Apos is set,
		/// because an info office creates its worker at Apos.
		/// </summary>
		public void init(int type)
		{
			panelOpenEffectFlag = AppData.NO;
			presentFlag = AppData.NO;
			chipType = type;
			defType = getImgIDtoDefType(chipType);
			vehicleStopType = VEHICLE_STOP_TYPE_NONE;
			roadType = ROAD_TYPE_NONE;
			// Only road-category tiles get a vehicle stop or road type. Sea, sand and port tiles
			// also map to this category but match none of the inner cases, so they stay NONE.
			if (defType == DEF_TYPE_ROAD)
			{
				if (chipType == TYPE_BUS_STOP_LV_1 ||
				    chipType == TYPE_BUS_STOP_LV_2)
				{
					vehicleStopType = VEHICLE_STOP_TYPE_CAR;
				}
				if (chipType == TYPE_STATION_LV_1 ||
				    chipType == TYPE_STATION_LV_2)
				{
					vehicleStopType = VEHICLE_STOP_TYPE_TRAIN;
				}
				if (chipType == TYPE_ROAD_LV_1 ||
				    chipType == TYPE_ROAD_LV_2)
				{
					roadType = ROAD_TYPE_CAR_ROAD;
				}
				if (chipType == TYPE_RAILWAY)
				{
					roadType = ROAD_TYPE_RAILWAY;
				}
			}
			// Sea ports and ravines have fixed fishing area types. Every other type falls back to
			// pond, which also picks the default panelEventList slot for fishing tiles.
			if (type == TYPE_SEA_PORT)
			{
				fishingAreaType = FISHING_AREA_TYPE_SEA;
			}
			else
			if (type == TYPE_RIVER_RAVINE)
			{
				fishingAreaType = FISHING_AREA_TYPE_VALLEY;
			}
			else
			{
				fishingAreaType = FISHING_AREA_TYPE_POND;
			}
			fishingAreaParent = AppData.NO;

			fishingAreaLv = 0;
			setFishInfo = new List<object>();
			// Seeds the fish list with a single placeholder entry of fish ID 0 and count 0.
			int[] info = new int[2];
			info[SET_FISH_INFO_FISH_ID] = 0;
			info[SET_FISH_INFO_FISH_NUM] = 0;
			setFishInfo.Add(info);
			for (int i = 0; i < fishingAreaCardList.Length; i++)
			{
				fishingAreaCardList[i] = AppData.ERR_NUM;
			}
			addNewFishID = new int[5];
			for (int i = 0; i < addNewFishID.Length; i++)
			{
				addNewFishID[i] = AppData.ERR_NUM;
			}
			oldAllFishNum_ = 0;
			fishingConnectNum = 0;

			tourFlag = AppData.NO;
			tourStayNow = AppData.NO;
			tourFlag = AppData.NO;
			tourFocus = AppData.ERR_NUM;
			tourParadeHumanList = 0;

			harvestList = new int[1];
			harvestList[0] = AppData.ERR_NUM;
			harvestMakeTime = new int[1];
			harvestMakeTime[0] = AppData.ERR_NUM;
			
			harvestLock_ = AppData.NO;

			cardAddInfo = new int[ap_.cardList.Length];
			for (int i = 0; i < cardAddInfo.Length; i++)
			{
				cardAddInfo[i] = 0;
			}

			// Road tiles have no panel event entry, since getEventType yields -1 for them except
			// for sea ports, so they skip the parameter lookup.
			if (defType != DEF_TYPE_ROAD)
			{
				// Base parameters come from the tile's panel event. Fishing areas then add the
				// bonuses of fish ID 0, the placeholder seeded above.
				defParamSightseeing = ap_.panelEventList[getEventType()].defParamSightseeing;
				defPramaPopular = ap_.panelEventList[getEventType()].defPramaPopular;
				defParamNature = ap_.panelEventList[getEventType()].defParamNature;

				if (defType == DEF_TYPE_FISHING_AREA)
				{
					Fish fi = ap_.defFishData[info[SET_FISH_INFO_FISH_ID]];
					defParamSightseeing += fi.addParamSightseeing;
					defParamNature += fi.addParamNature;
					defPramaPopular += fi.addPramaPopular;
				}

				// Only non-empty ground tiles get harvest arrays sized to their event's list. All
				// other tiles keep the single ERR_NUM entry, which disables harvesting in process.
				if (defType == DEF_TYPE_GROUND)
				{
					if (getEventType() != TYPE_FIELD_0)
					{
						harvestList = new int[ap_.panelEventList[getEventType()].harvestList.Length];
						harvestMakeTime = new int[harvestList.Length];

						itemHarvestFlag = AppData.NO;
						itemHarvestNowTime = 0;
						// First item harvest is scheduled a random number of days ahead, between
						// the event's minimum and maximum rate. process compares it against ticks
						// divided by the day width.
						int min = ap_.panelEventList[getEventType()].itemGetMinRate;
						int max = ap_.panelEventList[getEventType()].itemGetMaxRate;
						itemHarvestNextTime =
							gc_.getRand(min, max);
					}
				}
			}
			workFocus = AppData.ERR_NUM;
			workTime = 0;
			workOldTime = 0;

			setHotelInfo = new List<object>();

			hotelComeGuest = 0;
			// Collects the hotel events available at this hotel level. The parameters were set
			// above, so getLv can already run here.
			if (defType == DEF_TYPE_HOTEL)
			{
				for (int i = 0; i < ap_.hotelList.Length; i++)
				{
					// Maps hotel level 1, 2 or 3 to hotelType 0, 1 or 2. The result is the same on
					// every pass of the loop.
					int type_ = -1;

					if (chipType == TYPE_HOTEL_LV_1)
					{
						type_ = 0;
					}
					if (chipType == TYPE_HOTEL_LV_2)
					{
						type_ = 1;
					}
					if (chipType == TYPE_HOTEL_LV_3)
					{
						type_ = 2;
					}


					// An entry qualifies when its hotel type matches and checkLv - 1 does not
					// exceed the current level. For example, checkLv 2 needs getLv() of at least
					// 1.
					if (ap_.hotelList[i].hotelType == type_ &&
					    (ap_.hotelList[i].checkLv - 1) <= getLv())
					{
						for (int j = 0; j < ap_.hotelList[i].script.Length; j++)
						{
							int script_check_type = 
								ap_.hotelList[i].script[j][HotelList.CHECK_SCR_TYPE];

							// Adds the hotel index once for every script row whose check type is
							// NONE. One hotel entry can therefore appear several times.
							if (script_check_type == HotelList.SCR_TYPE_NONE)
							{
								setHotelInfo.Add
									(new int[]{i});
							}
						}
					}
				}
			}


			if (chipType == TYPE_INFO_OFFICE_LV_1)
			{
				workers = new List<object>();
				
				Worker worker = new Worker(Apos.x, Apos.y);
				workers.Add(worker);
			}
			else
			{
				workers = null;
			}

			// Every tile, whatever its type, lists the office entries whose first script command
			// is NONE.
			setInfoOffice = new List<object>();
			for (int i = 0; i < ap_.officeList.Length; i++)
			{
				if (ap_.officeList[i].script[0][InfoOffice.COMMAND_TYPE] == InfoOffice.SCR_TYPE_NONE)
				{
					setInfoOffice.Add(new int[]{i});
				}
			}
		}

		/// <summary>
		/// Per-update step. It runs the unlock effect, clamps parameters, counts down balloons,
		/// runs workers, then handles either the work job or harvesting, and finally rebuilds hotel
		/// and info office parameters. procFocus records how far the step got so the catch block
		/// can log it.
		/// </summary>
		public void process(FieldMapManager mapMana)
		{
			int procFocus = 0;
			try
			{
				///// card effect
				if (panelOpenEffect == null)
				{
					if (panelOpenEffectFlag == AppData.YES)
					{
						panelOpenEffect = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
						
						int x = Apos.x * STEP_X - Apos.y * STEP_X;
						int y = Apos.y * STEP_Y + Apos.x * STEP_Y;

						ObjectBase ob = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
						ob.drawInfo.x = x;
						ob.drawInfo.y = y;
					}
				}
				else
				{
					if (5 <= panelOpenEffect.animeCount.getPassCount())
					{
						unLockState = UNLOCK_STATE_OFF;
					}
					if (panelOpenEffect.playAnime(AppData.cardEffectAnime, 0))
					{
						ap_.fieldMapMana.updateOffscreenMapFlag = true;
						panelOpenEffectFlag = AppData.NO;
						panelOpenEffect = null;
					}
				}
				/////

				if (unLockState == UNLOCK_STATE_ON)
				{
					return;
				}

				// Keeps each parameter in 0..999. Neighbour averaging further down can push values
				// past this range until the next update clamps them again.
				if (999 < defParamSightseeing)
				{
					defParamSightseeing = 999;
				}
				if (999 < defParamNature)
				{
					defParamNature = 999;
				}
				if (999 < defPramaPopular)
				{
					defPramaPopular = 999;
				}

				if (defParamSightseeing < 0)
				{
					defParamSightseeing = 0;
				}
				if (defParamNature < 0)
				{
					defParamNature = 0;
				}
				if (defPramaPopular < 0)
				{
					defPramaPopular = 0;
				}

				bool hasNewFish = false;
				for (int i = 0; i < addNewFishID.Length; i++)
				{
					if (addNewFishID[i] != AppData.ERR_NUM)
					{
						hasNewFish = true;
					}
				}
				// The new-fish balloon counts down only while a new fish is pending; otherwise it
				// is zeroed. The card balloon counts down only after the fish balloon has reached
				// zero.
				if (hasNewFish && 0 < newFishBalloonCount) {
					newFishBalloonCount--;
				} else {
					newFishBalloonCount = 0;
				}

				bool hasCard = false;
				for (int i = 0; i < fishingAreaCardList.Length; i++)
				{
					if (fishingAreaCardList[i] != AppData.ERR_NUM)
					{
						hasCard = true;
					}
				}
				if (hasCard && newFishBalloonCount <= 0 && 0 < cardBalloonCount) {
					cardBalloonCount--;
				}
				if (!hasCard) {
					cardBalloonCount = 0;
				}
				if (workers != null)
				{
					for (int i = 0; i < workers.Count; i++)
					{
						Worker worker = (Worker)workers[i];
						worker.process(mapMana);

					}

				}

				// Resets the other tour fields when no tour is flagged, except on road, info
				// office and hotel tiles.
				if (tourFlag == AppData.NO &&
				    defType != DEF_TYPE_ROAD && defType != DEF_TYPE_INFO_OFFICE &&
				    defType != DEF_TYPE_HOTEL)
				{
					tourStayNow = AppData.NO;
					tourFlag = AppData.NO;
					tourFocus = AppData.ERR_NUM;
					tourParadeHumanList = 0;
				}
				procFocus = 1;
				// While a work job runs, the rest of process is skipped. Once per day, the day's
				// progress is turned into start and end percentages. For example, a work time of
				// 100 gives checkTime 10, and day 3 after day 2 gives from 20 and to 30.
				if (workFocus != AppData.ERR_NUM)
				{
					workTime++;
					if (workTime % FieldMapManager.TimeDayWidth == 0)
					{
						int checkTime = ap_.workList[workFocus].workTime / 10;
						int time = workTime / FieldMapManager.TimeDayWidth;
						int from = workOldTime * 100 / checkTime;
						int to = time * 100 / checkTime;

						workOldTime = time;
						bool found = false;
						// A new hammer worker is spawned only if no worker already stands on this
						// cell.
						for (int i = 0; i < mapMana.workers_.Count; i++)
						{
							ObjectBase ob = (ObjectBase)mapMana.workers_[i];
							if (ob.workerArrayPos.x == Apos.x &&
							    ob.workerArrayPos.y == Apos.y)
							{
								found = true;
								if (AppData.DEBUG_PRINT)
								{
									Console.WriteLine("check");
								}
							}
						}
						if (!found)
						{
							// Fishing tiles spawn one worker on every connected fishing tile found
							// through connectID. The search flags are reset right after the
							// search, and the tile itself is used when nothing is found.
							if (defType == DEF_TYPE_FISHING_AREA)
							{
								List<object> fishList = new List<object>();
								ap_.fieldMapMana.searchEqualDefTypeChip(fishList,
								                                        DEF_TYPE_FISHING_AREA, connectID,
								                                        Apos.x,Apos.y);
								ap_.fieldMapMana.initSearchFlag();
								if (0 < fishList.Count)
								{
									for (int i = 0; i < fishList.Count; i++)
									{
										MapChip2 chip = (MapChip2)fishList[i];
										ObjectBase ob = ObjectBase.createWorker(ObjectBase.WORKER_WORK_HAMMER, from, to,
										                                        chip.Apos.x
										                                        ,chip.Apos.y);
										mapMana.workers_.Add(ob);
									}
								}
								else
								{
									ObjectBase ob = ObjectBase.createWorker(ObjectBase.WORKER_WORK_HAMMER, from, to,
									                                        Apos.x
									                                        ,Apos.y);
									mapMana.workers_.Add(ob);
								}
							}
							else
							{
								ObjectBase ob = ObjectBase.createWorker(ObjectBase.WORKER_WORK_HAMMER, from, to,
								                                        Apos.x
								                                        ,Apos.y);
								mapMana.workers_.Add(ob);
							}
						}
					}
					return;
				}
				procFocus = 2;
				// Each harvest slot that exists and is unlocked by level advances its tick
				// counter.
				if (harvestList[0] != AppData.ERR_NUM)
				{
					for (int i = 0; i < ap_.panelEventList[getEventType()].harvestList.Length; i++)
					{
						if (ap_.panelEventList[getEventType()].harvestList[i] != -1)
						{
							if ((ap_.panelEventList[getEventType()].harvestGetLv[i]-1) <= getLv())
							{
								harvestMakeTime[i]++;

								// The interval in days is scaled by the player's resources, so
								// more resources mean longer waits. For example, food 300 and work
								// 200 average to 250, giving a rate of 200 and doubling checkTime.
								int checkTime = 	
									FieldMapManager.TimeDayWidth *
									ap_.panelEventList[chipType].harvestInterval[i];
								

								int val = ap_.player.getFoodsNum() + ap_.player.getWorkPoint();
								val /= 2;

								int new_rate = 100;
								if (100 <= val)
								{
									new_rate = 150;
								}
								if (200 <= val)
								{
									new_rate = 200;
								}
								if (300 <= val)
								{
									new_rate = 300;
							}
								if (500 <= val)
								{
									new_rate = 350;
							}
								if (750 <= val)
								{
									new_rate = 500;
							}


								checkTime = checkTime * new_rate / 100;

								// The harvest-up state shortens every interval to one day and
								// doubles the amount collected.
								if (0 < ap_.player.stateList[Player.STATE_HARVEST_UP_TIME])
								{
									checkTime = FieldMapManager.TimeDayWidth;
								}
								
								if (checkTime <= harvestMakeTime[i])
								{
									harvestMakeTime[i] = 0;
									harvestList[i] =
										ap_.panelEventList[getEventType()].harvestRate[i];
									if (0 < ap_.player.stateList[Player.STATE_HARVEST_UP_TIME])
									{
										harvestList[i] *= 2;
									}
								}
							}
						}
					}
					itemHarvestNowTime++;
					
					// Raises the item harvest flag once the scheduled number of days has passed.
					if (itemHarvestNextTime * FieldMapManager.TimeDayWidth <= itemHarvestNowTime)
					{
						itemHarvestFlag = AppData.YES;
					}
				}
				procFocus = 3;
				// Info offices at level 1 and hotels do not keep their own parameters. Each update
				// replaces them with the average over the eight surrounding cells that are in
				// bounds and unlocked, excluding roads, info offices and non-parent fishing tiles.
				if (chipType == TYPE_INFO_OFFICE_LV_1 ||
				    defType == DEF_TYPE_HOTEL)
				{
					defParamSightseeing = 0;
					defParamNature = 0;
					defPramaPopular = 0;


					int count = 0;
					for (int i = Apos.y - 1; i <= Apos.y + 1; i++)
					{
						for (int j = Apos.x - 1; j <= Apos.x + 1; j++)
						{
							if ((j == Apos.x && i == Apos.y) == false)
							{
								if (0 <= i && i < mapMana.mapData.Length && 
            	        		    0 <= j && j < mapMana.mapData[i].Length)
								{
									if (mapMana.mapData[i][j].unLockState == UNLOCK_STATE_OFF &&
									    mapMana.mapData[i][j].defType != DEF_TYPE_ROAD &&
									    mapMana.mapData[i][j].defType != DEF_TYPE_INFO_OFFICE)
									{
										if ((mapMana.mapData[i][j].defType == DEF_TYPE_FISHING_AREA &&
										   mapMana.mapData[i][j].fishingAreaParent == AppData.YES) ||
										   mapMana.mapData[i][j].defType != DEF_TYPE_FISHING_AREA)
										{
											count++;
											defParamSightseeing += mapMana.mapData[i][j].defParamSightseeing;
											defParamNature += mapMana.mapData[i][j].defParamNature;
											defPramaPopular += mapMana.mapData[i][j].defPramaPopular;
										}
									}
								}
							}
						}
					}


					// Prevents division by zero when no neighbour qualifies, leaving the values at
					// 0. For example, two neighbours with nature 40 and 60 average to 50.
					if (count <= 0)
					{
						count = 1;
					}
					defParamSightseeing /= count;
					defParamNature /= count;
					defPramaPopular /= count;

					// The info office then adds the bonus of every entry in setInfoOffice on top
					// of the average.
					if (chipType == TYPE_INFO_OFFICE_LV_1)
					{
						for (int i = 0; i < setInfoOffice.Count; i++)
						{
							int[] org = (int[])setInfoOffice[i];
							
							defParamSightseeing += ap_.officeList[org[0]].addParamSightseeing;
							defParamNature += ap_.officeList[org[0]].addParamNature;
							defPramaPopular += ap_.officeList[org[0]].addPramaPopular;
						}
					}
				}

				procFocus = 4;
			}
			catch (Exception e)
			{
				if (AppData.DEBUG_PRINT)
				{
					Log.println("panel err="+procFocus);
					Log.println("focus="+workFocus);
					Log.println(e);
				}
			}
		}		

		/// <summary>
		/// Height of the sprite that draw would use. It switches to the work image while a job
		/// runs, but does not switch the office to its second level.
		/// </summary>
		public int getChipHeight()
		{
			int img = chipType;
			if (workFocus != AppData.ERR_NUM)
			{
				img = IMG_WORK_NOW;
			}
			return drawInfo[img].h;
		}

		/// <summary>
		/// Draws at an explicit position. The work image has priority, and an info office shows its
		/// level-2 sprite once the player's custom-office state reaches 4. Sprite width is clamped
		/// to one tile.
		/// </summary>
		public void draw(Graphics g, int x, int y)
		{
			if (workFocus != AppData.ERR_NUM)
			{
				gc_.drawImage(g, ap_.getMapImg(drawInfo[IMG_WORK_NOW].imageID), 
				              drawInfo[IMG_WORK_NOW], x, y);
				return;
			}


			int id = chipType;
			if (chipType == TYPE_INFO_OFFICE_LV_1 &&
			    4 <= ap_.player.stateList[Player.STATE_CUSTOM_OFFICE])
			{
				id = TYPE_INFO_OFFICE_LV_2;
			}
			MySprite ms = drawInfo[id];
			int we = AppData.clampMax(ms.w, CHIP_SIZE_W);

			gc_.drawImage(g, ap_.getMapImg(drawInfo[id].imageID),
			              x + ms.x, y + ms.y,
			              ms.u, ms.v, we, ms.h);


		}
		
		/// <summary>
		/// Draws any sprite type from drawInfo without needing a tile instance.
		/// </summary>
		public static void draw(Graphics g, int type, int x, int y)
		{
			MyCanvas gc = MyCanvas.getInstance();
			AppData ap = AppData.getInstance();

			MySprite ms = drawInfo[type];
			int we = AppData.clampMax(ms.w, CHIP_SIZE_W);

			gc.drawImage(g, ap.getMapImg(drawInfo[type].imageID),
			              x + ms.x, y + ms.y,
			              ms.u, ms.v, we, ms.h);

		}
		/// <summary>
		/// Draws the unlock animation at pos. Once the tile has become unlocked mid-animation, it
		/// also draws the tile image over the effect.
		/// </summary>
		public void drawChangeEffect(Graphics g)
		{
			if (panelOpenEffect != null)
			{
				panelOpenEffect.drawAnime(g, ap_.getCommonImg(), AppData.cardEffectAnime[0],
				                          pos.x, pos.y);
				if (unLockState == UNLOCK_STATE_OFF)
				{
					int id = chipType;
					if (chipType == TYPE_INFO_OFFICE_LV_1 &&
					            4 <= ap_.player.stateList[Player.STATE_CUSTOM_OFFICE])
					{
						id = TYPE_INFO_OFFICE_LV_2;
					}
					gc_.drawImage(g, ap_.getMapImg(drawInfo[id].imageID), 
					              drawInfo[id],pos.x, pos.y);
				}
			}
		}
		/// <summary>
		/// Draws either the top or the base part of the tile, so the map can paint the two parts in
		/// separate passes. An angle of -1 draws only the tour marker of an unlocked tile.
		/// </summary>
		public void draw(Graphics g, int angle)
		{
			if (unLockState == UNLOCK_STATE_OFF)
			{
				if (angle != -1)
				{
					int img = chipType;
					if (chipType == TYPE_INFO_OFFICE_LV_1 &&
					    4 <= ap_.player.stateList[Player.STATE_CUSTOM_OFFICE])
					{
						img = TYPE_INFO_OFFICE_LV_2;
					}
					if (workFocus != AppData.ERR_NUM)
					{
						img = IMG_WORK_NOW;
					}

					int chipH = 0;

					// The top pass draws rows 0 to h - 30 of the sprite. For example, h = 100
					// draws 70 rows, and nothing is drawn when the sprite is too short.
					if (angle == AppData.ANGLE_TOP)
					{
						chipH = drawInfo[img].h - (CHIP_SIZE_H - 14);
						if (0 < chipH)
						{
							Image im = ap_.getMapImg(drawInfo[img].imageID);
							int w = AppData.clampMax(drawInfo[img].w, CHIP_SIZE_W);

							// Images wider than one tile are strips of three frames. animFrame_ %
							// 24 / 8 cycles 0, 1, 2 every eight counts, giving source x of 0, 80
							// or 160.
							if (im.getWidth() > CHIP_SIZE_W) {
								gc_.drawImage(
									g, im, 
									drawInfo[img].x + pos.x, drawInfo[img].y + pos.y,
									animFrame_ % 24 / 8 * CHIP_SIZE_W, 0,
									w, chipH
								);
							} else {
								gc_.drawImage(
									g, im, 
									drawInfo[img].x + pos.x, drawInfo[img].y + pos.y,
									0, 0,
									w, chipH
								);
							}
							if (tourFlag == AppData.YES)
							{
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON),
								              pos.x + 38,
								              pos.y - 3,
								              175, 1, 24, 23);

							}

						}
					}
					else
					{
						// The base pass draws the last CHIP_SIZE_H rows of the sprite. For
						// example, h = 100 draws source rows 56 to 99.
						chipH = drawInfo[img].h - CHIP_SIZE_H;
						Image im = ap_.getMapImg(drawInfo[img].imageID);
						if (im.getWidth() > CHIP_SIZE_W) {
							gc_.drawImage(
								g, im, 
								pos.x, pos.y,
								animFrame_ % 24 / 8 * CHIP_SIZE_W, chipH,
								CHIP_SIZE_W,
								CHIP_SIZE_H
							);
						} else {
							gc_.drawImage(
								g, im, 
								pos.x, pos.y,
								0, chipH,
								CHIP_SIZE_W,
								CHIP_SIZE_H
							);
						}
					}
				}
				else
				{
					if (tourFlag == AppData.YES)
					{
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON),
						              pos.x + 38,
						              pos.y - 3,
						              175, 1, 24, 23);
						
					}
				}
			}
			else
			{
				// Locked tiles show the hide-chip image cut the same way as the sprite. Railway,
				// level-1 station and level-2 bus stop tiles draw nothing while locked.
				if (angle != -1)
				{
					int img = chipType;
					if (chipType == TYPE_RAILWAY || 
					    chipType == TYPE_STATION_LV_1 ||
					    chipType == TYPE_BUS_STOP_LV_2)
					{
						
					}
					else
					{
						int chipH = 0;

						if (angle == AppData.ANGLE_TOP)
						{
							chipH = drawInfo[img].h - (CHIP_SIZE_H - 14);
							if (0 < chipH)
							{
								gc_.drawImage(g, ap_.getMapImg(AppData.MAP_IMG_HIDE_CHIP), 
								              drawInfo[img].x + pos.x,
								              drawInfo[img].y + pos.y,
								              0,0,
								              CHIP_SIZE_W, chipH);
							}
						}
						else
						{
							chipH = drawInfo[img].h - CHIP_SIZE_H;
							gc_.drawImage(g, ap_.getMapImg(AppData.MAP_IMG_HIDE_CHIP), 
							              drawInfo[img].x + pos.x,
							              drawInfo[img].y + pos.y,
							              0,chipH,
							              CHIP_SIZE_W, CHIP_SIZE_H);
						}
					}
				}
			}
		}



		
		/// <summary>
		/// Draws the selection highlight over the tile while connectDrawFlag is set.
		/// </summary>
		public void connectDraw(Graphics g)
		{
			if (connectDrawFlag)
			{
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL),
				              pos.x + 8, pos.y + 4,
				              64, 0, 64, 31);
			}
		}
		


		
		/// <summary>
		/// Takes a tile's top-left pixel position and returns its centre, offset by (40, 22).
		/// </summary>
		public static Vector2D getCellCenter(int x, int y)
		{
			return new Vector2D(){x = x + CHIP_SIZE_W/2, y = y + CHIP_SIZE_H/2};
		}
		/// <summary>
		/// Any type not listed, including the IMG_ values, falls to 0, which is DEF_TYPE_GROUND.
		/// </summary>
		public static int getImgIDtoDefType(int ImgID)
		{
			int defType = 0;
			switch(ImgID)
			{
			case TYPE_FIELD_0:
			case TYPE_FIELD_EMPTY:
			case TYPE_FIELD_RICE:
			case TYPE_FIELD_DEAD_TREE:
			case TYPE_FIELD_WOODS:
			case TYPE_FIELD_AUTUMN_WOODS:
			case TYPE_FIELD_FOREST:
			case TYPE_FIELD_SPRING_WOODS:
			case TYPE_MOUNTAIN:
			case TYPE_MOUNTAIN_FALLS:
			case TYPE_MOUNTAIN_CAVE:
			case TYPE_MOUNTAIN_AUTUMN:
			case TYPE_MOUNTAIN_SNOW:
			case TYPE_EVENT_FLOWER:
			case TYPE_EVENT_FIELD:
			case TYPE_EVENT_TREE:
			case TYPE_EVENT_RANCH:
			case TYPE_EVENT_SHRINE:
				defType = DEF_TYPE_GROUND;
				break;

			case TYPE_HOTEL_LV_1:
			case TYPE_HOTEL_LV_2:
			case TYPE_HOTEL_LV_3:
				defType = DEF_TYPE_HOTEL;
				break;

			case TYPE_LAKE:
			case TYPE_RIVER_RAVINE:
			case TYPE_RIVER_T_D:
			case TYPE_RIVER_L_R:
			case TYPE_RIVER_T_R:
			case TYPE_RIVER_D_R:
			case TYPE_RIVER_T_L:
			case TYPE_RIVER_D_L:
			case TYPE_RIVER_T_D_R:
			case TYPE_RIVER_T_D_L:
			case TYPE_RIVER_L_R_T:
			case TYPE_RIVER_L_R_D:
			case TYPE_LAKE_TOP:
			case TYPE_LAKE_LEFT:
			case TYPE_LAKE_RIGHT:
			case TYPE_LAKE_DOWN:
				defType = DEF_TYPE_FISHING_AREA;
				break;

			case TYPE_INFO_OFFICE_LV_1:
			case TYPE_INFO_OFFICE_LV_2:
				defType = DEF_TYPE_INFO_OFFICE;
				break;

			// Sea, sand and port share the road category with transport tiles.
			case TYPE_BUS_STOP_LV_1:
			case TYPE_BUS_STOP_LV_2:

			case TYPE_ROAD_LV_1:
			case TYPE_ROAD_LV_2:
			case TYPE_STATION_LV_1:
			case TYPE_STATION_LV_2:
			case TYPE_RAILWAY:
			case TYPE_SEA:
			case TYPE_SEA_SAND:
			case TYPE_SEA_PORT:
				defType = DEF_TYPE_ROAD;
				break;
			default:
				break;
			}
			return defType;
		}
		/// <summary>
		/// Index into ap_.panelEventList. Ground, hotel and info office tiles use their own type.
		/// Fishing tiles and sea ports use TYPE_BUS_STOP_LV_1 + fishingAreaType; for example,
		/// valley gives 22 + 4 = 26. Every other tile gets -1.
		/// </summary>
		public int getEventType()
		{
			if (defType == DEF_TYPE_GROUND ||
			    defType == DEF_TYPE_HOTEL ||
			    defType == DEF_TYPE_INFO_OFFICE)
			{
				return chipType;
			}
			if (defType == DEF_TYPE_FISHING_AREA ||
			    chipType == TYPE_SEA_PORT)
			{
				return TYPE_BUS_STOP_LV_1 + fishingAreaType;
			}
			return -1;
			
		}
		
		/// <summary>
		/// Splits the comma-separated name string on first use and caches the array for later
		/// calls.
		/// </summary>
		public static string[] getFishingAreaNameArray()
		{
			if (FishingAreaName == null)
			{
				FishingAreaName = MyCanvas.split(
					AppData.STRTBL[AppData.STR_FISHING_AREA_NAMES],
					","
				);
			}
			return FishingAreaName;
		}
		public string getFishingAreaName()
		{
			return getFishingAreaNameArray()[fishingAreaType];
		}
		/// <summary>
		/// Returns the change list's target type when every requirement is met, meaning the tile's
		/// card count for each effect type reaches the required number; otherwise it returns
		/// ERR_NUM. A list with no requirements succeeds immediately.
		/// </summary>
		public int changeCheck(ChangeList list)
		{
			if (list.changeType != ChangeList.CHANGE_TYPE_CARD)
			{
				return AppData.ERR_NUM;
			}

			if (getEventType() != list.changeTargetType)
			{
				return AppData.ERR_NUM;
			}

			bool []bef = new bool[list.changeScript.Length];
			for (int i = 0; i < list.changeScript.Length; i++)
			{
				if (list.changeScript[i][ChangeList.EFFECT_NUM] <=
				    cardAddInfo[list.changeScript[i][ChangeList.EFFECT_TYPE]])
				{
					bef[i] = true;
				}
			}

			int cnt = 0;
			for (int i = 0; i < bef.Length; i++)
			{
				if (bef[i])
				{
					cnt++;
				}
			}
			if (bef.Length == cnt)
			{
				return list.changeAfter;
			}
			return AppData.ERR_NUM;
		}
		
		/// <summary>
		/// For connection changes, counts tiles in v whose connectCheckNum differs from chip's and
		/// whose event type matches a requirement. It returns changeAfter only when every
		/// requirement's count reaches its EFFECT_NUM.
		/// </summary>
		public static int connectCheck(List<object> v, MapChip2 chip, ChangeList list)
		{

			if (list.changeType != ChangeList.CHENGE_TYPE_CONNECT)
			{
				return AppData.ERR_NUM;
			}
			
			if (chip.getEventType() != list.changeTargetType)
			{
				return AppData.ERR_NUM;
			}
			int cnt = 0;
			for (int i = 0; i < list.changeScript.Length; i ++)
			{
				cnt += list.changeScript[i][ChangeList.EFFECT_NUM];
			}
			
			// Each entry is {required event type, required count, counted so far}.
			List<object> temp = new List<object>();
			
			for (int i = 0; i < list.changeScript.Length; i ++)
			{
				temp.Add(new int[]{
					list.changeScript[i][ChangeList.EFFECT_TYPE],
					list.changeScript[i][ChangeList.EFFECT_NUM],
					0
				});
			}
			
			
			if (list.changeTargetType == chip.getEventType())
			{
				for (int i = 0; i < v.Count; i ++)
				{
					MapChip2 chip2 = (MapChip2)v[i];
					
					if (chip.connectCheckNum != chip2.connectCheckNum)
					{
						for (int j = 0; j < temp.Count; j++)
						{
							int[] temp2 = (int[])temp[j];
							if (temp2[0] == chip2.getEventType())
							{
								temp2[2]++;
							}
						}
					}
				}
			}
			for (int i = 0; i < temp.Count; i++)
			{
				int[] temp2 = (int[])temp[i];
				if (temp2[2] < temp2[1])
				{
					return AppData.ERR_NUM;
				}
			}
			
			return list.changeAfter;
		}

		/// <summary>
		/// Returns the highest level index whose nature, sightseeing and popular thresholds are all
		/// met. Because the scan does not stop at a failing level, a later level can win. For
		/// example, thresholds 0, 50 and 100 with all parameters at 60 return 1.
		/// </summary>
		public int getLv()
		{
			bool nature = false;
			bool sightseeing = false;
			bool popular = false;
			int ret = 0;
			if (chipType == TYPE_FIELD_0)
			{
				return 0;
			}

			for (int i = 0; i < ap_.panelEventList[getEventType()].lvNature.Length; i++)
			{
				if (ap_.panelEventList[getEventType()].lvNature[i] <= defParamNature)
				{
					nature = true;
				}
				else
				{
					nature = false;
				}
				
				if (ap_.panelEventList[getEventType()].lvSightseeing[i] <= defParamSightseeing)
				{
					sightseeing = true;
				}
				else
				{
					sightseeing = false;
				}
				
				if (ap_.panelEventList[getEventType()].lvPopular[i] <= defPramaPopular)
				{
					popular = true;
				}
				else
				{
					popular = false;
				}

				if (nature && sightseeing && popular)
				{
					ret = i;
				}
				
			}
			return ret;
		}

		/// <summary>
		/// Writes the fields in a fixed order that load reads back. Any change to one must be
		/// mirrored in the other.
		/// </summary>
		public void save(DataOutputStream output)
		{
			MyConnection.writeIntToSp(output, defType);
			MyConnection.writeIntToSp(output, chipType);
			
			MyConnection.writeIntToSp(output, unLockState);
			MyConnection.writeIntToSp(output, unLockNum);

			MyConnection.writeIntToSp(output, vehicleStopType);

			MyConnection.writeIntToSp(output, roadType);

			MyConnection.writeIntToSp(output, connectID);
			MyConnection.writeIntToSp(output, setFishInfo.Count);
			for (int i = 0; i < setFishInfo.Count; i++)
			{
				int[] a = (int[])setFishInfo[i];
				MyConnection.writeIntArrayToSp(output, a);
			}
			MyConnection.writeIntToSp(output, fishingAreaLv);
			MyConnection.writeIntToSp(output, fishingAreaType);
			MyConnection.writeIntArrayToSp(output, fishingAreaCardList);
			MyConnection.writeIntArrayToSp(output, addNewFishID);

			MyConnection.writeIntToSp(output, fishingAreaParent);

			MyConnection.writeIntToSp(output, tourParadeHumanList);
			MyConnection.writeIntToSp(output, tourStayNow);
			MyConnection.writeIntToSp(output, tourFocus);
			MyConnection.writeIntToSp(output, tourModeInfinity);
			MyConnection.writeIntToSp(output, tourFlag);

			MyConnection.writeIntArrayToSp(output, harvestList);
			MyConnection.writeIntArrayToSp(output, harvestMakeTime);
			MyConnection.writeIntToSp(output, harvestLock_);
			MyConnection.writeIntToSp(output, itemHarvestFlag);
			MyConnection.writeIntToSp(output, itemHarvestNowTime);
			MyConnection.writeIntToSp(output, itemHarvestNextTime);

			MyConnection.writeIntArrayToSp(output, cardAddInfo);

			MyConnection.writeIntToSp(output, defParamNature);
			MyConnection.writeIntToSp(output, defParamSightseeing);
			MyConnection.writeIntToSp(output, defPramaPopular);

			MyConnection.writeIntToSp(output, workFocus);
			MyConnection.writeIntToSp(output, workTime);
			MyConnection.writeIntToSp(output, workOldTime);

			MyConnection.writeIntToSp(output, setHotelInfo.Count);
			for (int i = 0; i < setHotelInfo.Count; i++)
			{
				int[] a = (int[])setHotelInfo[i];
				MyConnection.writeIntToSp(output, a[0]);
			}
			MyConnection.writeIntToSp(output, hotelComeGuest);

			// Non-office tiles write ERR_NUM in place of a worker count. load uses that value to
			// leave workers null.
			if (chipType == TYPE_INFO_OFFICE_LV_1)
			{
				MyConnection.writeIntToSp(output, workers.Count);
				for (int i = 0; i < workers.Count; i++)
				{
					Worker worker = (Worker)workers[i];
					worker.save(output);
				}
			}
			else
			{
				MyConnection.writeIntToSp(output, AppData.ERR_NUM);
			}

			MyConnection.writeIntToSp(output, infoOfficeGuest);
			
			MyConnection.writeIntToSp(output, setInfoOffice.Count);
			for (int i = 0; i < setInfoOffice.Count; i++)
			{
				int[] a = (int[])setInfoOffice[i];
				MyConnection.writeIntToSp(output, a[0]);
			}

			MyConnection.writeIntToSp(output, panelOpenEffectFlag);
			MyConnection.writeIntToSp(output, presentFlag);

			
		}
		
		/// <summary>
		/// Rebuilds a tile from the stream at array cell (ax, ay) without calling init. pos is
		/// recomputed with the same isometric projection used elsewhere.
		/// </summary>
		public static MapChip2 load(DataInputStream input, int ax, int ay)
		{
			MapChip2 chip = new MapChip2();
			chip.pos = new Vector2D();
			chip.Apos = new Vector2D(ax, ay);
			
			int x = ax * STEP_X - ay * STEP_X; 
			int y = ay * STEP_Y + ax * STEP_Y;
			chip.pos.setPos(x, y);

			chip.defType = MyConnection.readIntFromSp(input);
			chip.chipType = MyConnection.readIntFromSp(input);
			chip.unLockState = MyConnection.readIntFromSp(input);
			chip.unLockNum = MyConnection.readIntFromSp(input);

			chip.vehicleStopType = MyConnection.readIntFromSp(input);

			chip.roadType = MyConnection.readIntFromSp(input);

			chip.connectID = MyConnection.readIntFromSp(input);

			chip.setFishInfo = new List<object>();
			int number = MyConnection.readIntFromSp(input);
			// Sums the stored fish counts into oldAllFishNum_ while reading the entries.
			int sum = 0;
			for (int i = 0; i < number; i++)
			{
				int[] a = MyConnection.readIntArrayFromSp(input);
				sum += a[SET_FISH_INFO_FISH_NUM];
				chip.setFishInfo.Add(a);
			}
			chip.oldAllFishNum_ = sum;

			chip.fishingAreaLv = MyConnection.readIntFromSp(input);
			chip.fishingAreaType = MyConnection.readIntFromSp(input);
			chip.fishingAreaCardList = MyConnection.readIntArrayFromSp(input);
			chip.addNewFishID = MyConnection.readIntArrayFromSp(input);

			chip.fishingAreaParent = MyConnection.readIntFromSp(input);

			chip.tourParadeHumanList = MyConnection.readIntFromSp(input);
			chip.tourStayNow = MyConnection.readIntFromSp(input);
			chip.tourFocus = MyConnection.readIntFromSp(input);
			chip.tourModeInfinity = MyConnection.readIntFromSp(input);
			chip.tourFlag = MyConnection.readIntFromSp(input);

			chip.harvestList = MyConnection.readIntArrayFromSp(input);
			chip.harvestMakeTime = MyConnection.readIntArrayFromSp(input);
			chip.harvestLock_ = MyConnection.readIntFromSp(input);
			chip.itemHarvestFlag = MyConnection.readIntFromSp(input);
			chip.itemHarvestNowTime = MyConnection.readIntFromSp(input);
			chip.itemHarvestNextTime = MyConnection.readIntFromSp(input);

			chip.cardAddInfo = MyConnection.readIntArrayFromSp(input);

			chip.defParamNature = MyConnection.readIntFromSp(input);
			chip.defParamSightseeing = MyConnection.readIntFromSp(input);
			chip.defPramaPopular = MyConnection.readIntFromSp(input);

			chip.workFocus = MyConnection.readIntFromSp(input);
			chip.workTime = MyConnection.readIntFromSp(input);
			chip.workOldTime = MyConnection.readIntFromSp(input);

			chip.setHotelInfo = new List<object>();
			int max = MyConnection.readIntFromSp(input);
			for (int i = 0; i < max; i++)
			{
				int tmp = MyConnection.readIntFromSp(input);
				chip.setHotelInfo.Add(new int[]{
					tmp	
				});
			}
			chip.hotelComeGuest = MyConnection.readIntFromSp(input);

			int sub = MyConnection.readIntFromSp(input);

			if (sub != AppData.ERR_NUM)
			{
				chip.workers = new List<object>();
				for (int i = 0; i < sub; i++)
				{
					chip.workers.Add(Worker.load(input));
				}
			}
			chip.infoOfficeGuest = MyConnection.readIntFromSp(input);
			

			chip.setInfoOffice = new List<object>();
			max = MyConnection.readIntFromSp(input);
			for (int i = 0; i < max; i++)
			{
				int tmp = MyConnection.readIntFromSp(input);
				chip.setInfoOffice.Add(new int[]{
					tmp	
				});
			}



			chip.panelOpenEffectFlag = MyConnection.readIntFromSp(input);
			chip.presentFlag = MyConnection.readIntFromSp(input);



			return chip;
		}


		/// <summary>
		/// Always returns 0.
		/// </summary>
		public int getHeight()
		{
			return 0;
		}
	}

}
