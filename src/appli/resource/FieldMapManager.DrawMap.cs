/*
 * Draws the field map screen each frame and runs the step-by-step result sequence shown after work
 * on a tile ends. drawMap reads proExeNum_ to choose its layers: first the map with its cursor and
 * selection panel, then the overlay for the current state, the fishing area, the mini menu and the
 * first pending event window. insertGameObject, Zsort and ZSrotListClear fill, order and empty the
 * shared ZSrotList depth list. proWorkEnd is called once per frame and moves workEndExeNum_
 * through setup, point animation, confirmation, level-up pages and finish, returning true on the
 * frame it finishes.
 */
using System;
using mySystem.ui;
using mySystem.lib.geom;
using mySystem.lib;
using mySystem.util;
using System.Collections.Generic;
using appli.surface;
using appli.objectBase;
using appli.script;
using appli.resource;

namespace appli.resource {

	public partial class FieldMapManager {

		public void drawMap(Graphics g) {
			//力つき
			ap_.player.clampFoodNum();
			ap_.player.clampWorkPoint();

			bool drawEnabled = false;
			// updatePlayPoint runs only on the first frame after proExeNum_ changes, because
			// oldExeNum_ records the state that has been seen.
			if (proExeNum_ != oldExeNum_) {
				oldExeNum_ = proExeNum_;
				ap_.updatePlayPoint();
				drawEnabled = true;
			}

			// Setting the flag here means the map is redrawn every frame, except in the two states
			// below that cover it with their own screens.
			drawEnabled = true;

			if (proExeNum_ == PRO_SELECT_MAP_CHIP) {
				drawEnabled = false;
			}

			if (proExeNum_ == PRO_FISHING) {
				drawEnabled = false;
			}

			if (proExeNum_ == PRO_MAP_SELECT || proExeNum_ == PRO_USE_CARD_MODE || updateOffscreenMapFlag || drawEnabled) {
				// The offscreen map is rebuilt when drawing is enabled or a rebuild was requested,
				// and the request flag is cleared straight after.
				drawPanelMap(g, (drawEnabled | updateOffscreenMapFlag));
				updateOffscreenMapFlag = false;
				gc_.setClip(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H);
				MyCanvas.setCamera(panleCamera_);
				MyCanvas.useCamera();
				// The panel camera is applied first, then replaced by the scroll camera, whose
				// position is passed multiplied by 4096.
				MyCanvas.setCamera(new Vector2D(camX_ * 4096, camY_ * 4096));
				MyCanvas.useCamera();
				// The cursor and the selection highlight are hidden in card mode and once
				// cursorInvisibleCount_ reaches CURSOR_HIDE.
				if (proExeNum_ != PRO_USE_CARD_MODE && cursorInvisibleCount_ < CURSOR_HIDE) {
					// The current scale is saved so that the zoom applied for the cursor can be
					// undone at the restore below.
					int nowScale = g.getScale();
					g.scale(scale_ * view_.getScaleRatio() / 100, false);
					MapChip2 mc = getMapChip(arrayPos_.x, arrayPos_.y);
					if (mc != null) {
						// A highlight is shown for any tile that is not road, and also for chip
						// type TYPE_SEA_PORT.
						if (mc.defType != MapChip2.DEF_TYPE_ROAD || mc.chipType == MapChip2.TYPE_SEA_PORT) {
							// These lines turn grid indexes into isometric screen coordinates: x
							// is (col - row) * STEP_X and y is (col + row) * STEP_Y. For col 3 and
							// row 1, that gives 2 * STEP_X and 4 * STEP_Y.
							int pos_x = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
							int pos_y = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
							gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL), pos_x + 8, pos_y + 4, 0, 0, 64, 31);
						}
					}
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), cursorX_, cursorY_, 136, 31, 12, 18);
					g.scale(nowScale);
					if (mc != null) {
						if (mc.defType != MapChip2.DEF_TYPE_ROAD || mc.chipType == MapChip2.TYPE_SEA_PORT) {
							// The info bar is drawn in screen coordinates, so the camera is
							// switched off around it and switched back on. This keeps the
							// unuseCamera call below balanced.
							MyCanvas.unuseCamera();
							drawUpBarPanelInfo(g, mc, false);
							MyCanvas.useCamera();
						}
					}
				}
				MyCanvas.unuseCamera();
				MyCanvas.setDefDrawArea(g);
			}

			// The tile detail screen is drawn every frame while selecting. While fishing, it is
			// drawn only on the frame flagged as the area's first, and the flag is then cleared.
			if (proExeNum_ == PRO_SELECT_MAP_CHIP || (proExeNum_ == PRO_FISHING && fishAreaFirstDrawFrame_)) {
				drawSelectMapChip(g);
				if (proExeNum_ == PRO_FISHING && fishAreaFirstDrawFrame_) {
					fishAreaFirstDrawFrame_ = false;
				}
			}

			if (proExeNum_ == PRO_WORK_SELECT) {
				drawWorkSelect(g);
			}

			if (proExeNum_ == PRO_CREATE_TOUR) {
				drawCreateTour(g);
			}

			if (proExeNum_ == PRO_MENU_MODE) {
				gc_.setOffsetPos(0, -18);
				// The status window is 50 pixels tall and sits 15 pixels above the soft-key band.
				// The draw offset set just above lifts it a further 18 pixels.
				int stusWindowPosY = view_.getGameHeight() - view_.getSideSoftHeight() - 15 - 50;
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), 0, stusWindowPosY, 0, 0, 240, 50);
				// Each count is right-aligned at its x position, with digits cut from the same
				// info-window image.
				AppData.drawNumImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), "" + humans_.Count, 75, stusWindowPosY + 36, 0, 50, 7, 9, 0, AppData.ANCHOR_RIGHT);
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), 75, stusWindowPosY + 36, 70, 50, 9, 9);

				AppData.drawNumImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), "" + mapNowParam_[PARAM_SIGHTSEEING], 133, stusWindowPosY + 36, 0, 50, 7, 9, 0, AppData.ANCHOR_RIGHT);
				AppData.drawNumImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), "" + mapNowParam_[PARAM_NATURE], 183, stusWindowPosY + 36, 0, 50, 7, 9, 0, AppData.ANCHOR_RIGHT);
				AppData.drawNumImage(g, ap_.getCommonImg(AppData.COMMON_IMG_ALL_INFO_WINDOW), "" + mapNowParam_[PARAM_POPULAR], 233, stusWindowPosY + 36, 0, 50, 7, 9, 0, AppData.ANCHOR_RIGHT);
				gc_.setOffsetPos(0, 0);
				ap_.drawMenu(g);
			}
			if (proExeNum_ == PRO_RIVER_WITH_FISH) {

			}
			if (proExeNum_ == PRO_SAVE || proExeNum_ == PRO_MAP_SELECT) {
				ap_.drawSystemMenu(g);
			}
			if (proExeNum_ == PRO_USE_CARD_MODE) {
				drawUseCard(g);
			}
			if (proExeNum_ == PRO_TOUR_DELETE_CHECK) {
				drawTourDetails(g);
			}
			if (proExeNum_ == PRO_WORK_END) {
				drawWorkEnd(g);
			}
			// The update flag is cleared only when a fishing area exists, so a pending request
			// waits until one is set.
			if (proExeNum_ == PRO_FISHING || updataFishingArea) {
				if (fishArea_ != null) {
					gc_.drawJudge_ = true;
					fishArea_.draw(g);
					gc_.drawJudge_ = false;
					updataFishingArea = false;
				}
			}

			// The mini menu appears only while no sub-event is queued. When events are queued,
			// only the first one's window is drawn.
			int mapEventWSize = ap_.subEvent.Count;
			if (proExeNum_ == PRO_MAP_SELECT && mapEventWSize <= 0) {
				drawMiniMenu(g);
			}

			// 吹き出しの表示
			if (mapEventWSize > 0) {
				EventWindow ew = (EventWindow)ap_.subEvent[0];
				ew.draw(g);
			}
		}

		/// <summary>
		/// Zソート用配列にデータを格納
		/// </summary>
		/// <param name="type">オブジェクトタイプ</param>
		/// <param name="id">オブジェクトID</param>
		/// <param name="pos_x">X</param>
		/// <param name="width">幅</param>
		/// <param name="pos_y">Y</param>
		/// <param name="angle">角度</param>
		/// <param name="flag">フラグ</param>
		void insertGameObject(int type, int id, int pos_x, int width, int pos_y, int angle, bool flag) {
			// When ZsortCount_ + 1 reaches the array length, the entry is dropped without notice,
			// so at most Length - 1 rows are filled. The stored y is the sort key.
			if (ZSrotList.Length <= ZsortCount_ + 1) {
				return;
			}
			int nx = pos_x + MyCanvas.drawOffsetPos_x;
			int ny = pos_y + MyCanvas.drawOffsetPos_y;
			ZSrotList[ZsortCount_][GOBJP_TYPE] = type;
			ZSrotList[ZsortCount_][GOBJP_ID] = id;
			ZSrotList[ZsortCount_][GOBJP_POS_Y] = pos_y;
			ZSrotList[ZsortCount_][GOBJP_ANGLE] = angle;
			ZsortCount_++;
		}

		/// <summary>
		/// Sorts the rows by their GOBJP_POS_Y column. Callers then walk the whole array and filter
		/// by type.
		/// </summary>
		void Zsort() {
			MyCanvas.qSort(ZSrotList, GOBJP_POS_Y, true);
		}

		/// <summary>
		/// 配列を初期化
		/// </summary>
		void ZSrotListClear() {
			// Every cell is set to -1, so unused rows carry type -1 and match no type check when
			// the array is walked after sorting.
			for (int i = 0; i < ZSrotList.Length; i++) {
				for (int j = 0; j < ZSrotList[i].Length; j++) {
					ZSrotList[i][j] = -1;
				}
			}
			ZsortCount_ = 0;
			maxSortNum_ = 0;
		}

		/// <summary>
		/// This is a per-frame state machine. INIT falls straight into ANIME in the same frame
		/// because both use plain if. SELECT and the level-up pages form an else-if chain, and END
		/// is again a plain if, so it runs in the same frame that enters it.
		/// </summary>
		bool proWorkEnd() {
			if (workEndExeNum_ == WORK_END_PRO_INIT) {
				gc_.setSoftLabel("", "");
				workEndAnimeCount_ = new int[3];
				workLvAnimeCount_ = 0;
				workEndLvUpCheck = false;
				MapChip2 mc = null;
				// The parent panel of a multi-chip tile holds the parameters. A single chip has no
				// parent and is used itself.
				mc = getParentPanel(workEndArrayPos_.x, workEndArrayPos_.y);
				if (mc == null) {
					mc = getMapChip(workEndArrayPos_.x, workEndArrayPos_.y);
				}
				workEndOrgPoint_ = new int[3];
				workEndOrgPoint_[0] = mc.defParamSightseeing;
				workEndOrgPoint_[1] = mc.defParamNature;
				workEndOrgPoint_[2] = mc.defPramaPopular;
				mc.workTime = 0;
				mc.workOldTime = 0;
				// The work index is saved before workFocus is cleared, because the work list is
				// read with it later, through to the card roll at the end.
				workEndChipFocus_ = mc.workFocus;
				mc.workFocus = AppData.ERR_NUM;

				List<object> searchList1 = new List<object>();
				// Every fishing-area chip linked to the same connectID has its work timers and
				// focus cleared too. initSearchFlag resets the marks that the search left behind.
				searchEqualDefTypeChip(searchList1, MapChip2.DEF_TYPE_FISHING_AREA, mc.connectID,mc.Apos.x, mc.Apos.y);
				initSearchFlag();
				for (int i = 0; i < searchList1.Count; i++) {
					MapChip2 mc1 = (MapChip2)searchList1[i];
					mc1.workTime = 0;
					mc1.workOldTime = 0;
					mc1.workFocus = AppData.ERR_NUM;
				}

				workEndAddPoint_ = new int[3];
				// Type 0 takes its base points from the work list; any other type takes them from
				// the card the player is using.
				if (workEndType_ == 0) {
					workEndAddPoint_[WorkList.ADD_SIGHTSEEING] = ap_.workList[workEndChipFocus_].addPoint[WorkList.ADD_SIGHTSEEING];
					workEndAddPoint_[WorkList.ADD_POPULAR] = ap_.workList[workEndChipFocus_].addPoint[WorkList.ADD_POPULAR];
					workEndAddPoint_[WorkList.ADD_NATURE] = ap_.workList[workEndChipFocus_].addPoint[WorkList.ADD_NATURE];
				} else {
					workEndAddPoint_[WorkList.ADD_SIGHTSEEING] = ap_.cardList[ap_.player.useCardTypeFocus_].addPoints_[WorkList.ADD_SIGHTSEEING];
					workEndAddPoint_[WorkList.ADD_POPULAR] = ap_.cardList[ap_.player.useCardTypeFocus_].addPoints_[WorkList.ADD_POPULAR];
					workEndAddPoint_[WorkList.ADD_NATURE] = ap_.cardList[ap_.player.useCardTypeFocus_].addPoints_[WorkList.ADD_NATURE];
				}
				
				List<object> searchList2 = new List<object>();
				searchConnectChip(searchList2, mc.connectID, workEndArrayPos_.x, workEndArrayPos_.y);
				initSearchFlag();

				int connectRate = 0;
				if (workEndType_ == 0) {
					// The join bonus adds connectAddParam for each connected panel other than the
					// worked one. A fishing area counts only through its parent chip, so a
					// multi-chip area adds once. Card use gets no join bonus.
					for (int i = 0; i < searchList2.Count; i++) {
						MapChip2 panel = (MapChip2)searchList2[i];
						if (mc.Apos.x != panel.Apos.x || mc.Apos.y != panel.Apos.y) {
							if ((panel.defType == MapChip2.DEF_TYPE_FISHING_AREA && panel.fishingAreaParent == AppData.YES) || panel.defType != MapChip2.DEF_TYPE_FISHING_AREA) {
								connectRate += ap_.panelEventList[panel.getEventType()].connectAddParam;
							}
						}
					}
				}

				workEndConnectAddRatio_ = connectRate;

				if (AppData.DEBUG_PRINT) {
					Log.println("connect add=" + connectRate);
				}

				if (0 < connectRate) {
					workEndConnectAddFlag_ = AppData.YES;
				} else {
					workEndConnectAddFlag_ = AppData.NO;
				}

				// 大ボーナス処理
				workEndBigBonusType = 0;
				// The roll sets the work multiplier. Values below 45 keep 100%, 45 to 74 give
				// 120%, 75 to 94 give 135%, and 95 or more give 200% with big bonus type 2. Card
				// use stays at 100%.
				int bonusRate = gc_.getRandInt(100);
				int work_rate = 100;
				if (workEndType_ == 0) {
					if (45 <= bonusRate) {
						work_rate = 120;
					}
					if (75 <= bonusRate) {
						work_rate = 135;
						workEndBigBonusType = 0;
					}
					if (95 <= bonusRate) {
						workEndBigBonusType = 2;
						work_rate = 200;
					}
				}
				if (AppData.DEBUG_PRINT) {
					Log.println("work end add rate=" + work_rate);
				}
				// The join bonus and the work multiplier are applied one after the other, each
				// with integer division. Base 10 with a bonus of 20 gives 10 * 120 / 100 = 12; at
				// 135% that becomes 12 * 135 / 100 = 16.
				connectRate += 100;
				if (0 < connectRate) {
					for (int i = 0; i < workEndAddPoint_.Length; i++) {
						workEndAddPoint_[i] = workEndAddPoint_[i] * connectRate / 100;
					}
				}
				for (int i = 0; i < workEndAddPoint_.Length; i++) {
					workEndAddPoint_[i] = workEndAddPoint_[i] * work_rate / 100;
				}

				//Lvが最大だったら
				if (mc.getLv() == PanelData.MAX_LV - 1) {
					workEndBigBonusType = 0;
					workEndConnectAddFlag_ = AppData.NO;
					int upp = gc_.getRandInt(2);
					workEndAddPoint_[WorkList.ADD_SIGHTSEEING] = upp;
					workEndAddPoint_[WorkList.ADD_POPULAR] = upp;
					workEndAddPoint_[WorkList.ADD_NATURE] = upp;
				}

				// The gain is trimmed so that value plus gain lands exactly on the 999 cap. For
				// example, a value of 990 with a gain of 15 gets a gain of 9. A value already at
				// 999 or above gets 0 below.
				if (999 <= mc.defParamSightseeing + workEndAddPoint_[WorkList.ADD_SIGHTSEEING]) {
					workEndAddPoint_[WorkList.ADD_SIGHTSEEING] = 999 - mc.defParamSightseeing;
				}
				if (999 <= mc.defPramaPopular + workEndAddPoint_[WorkList.ADD_POPULAR]) {
					workEndAddPoint_[WorkList.ADD_POPULAR] = 999 - mc.defPramaPopular;
				}
				if (999 <= mc.defParamNature + workEndAddPoint_[WorkList.ADD_NATURE]) {
					workEndAddPoint_[WorkList.ADD_NATURE] = 999 - mc.defParamNature;
				}

				if (999 <= mc.defParamSightseeing) {
					workEndAddPoint_[WorkList.ADD_SIGHTSEEING] = 0;
				}
				if (999 <= mc.defPramaPopular) {
					workEndAddPoint_[WorkList.ADD_POPULAR] = 0;
				}
				if (999 <= mc.defParamNature) {
					workEndAddPoint_[WorkList.ADD_NATURE] = 0;
				}

				int upFlagLen = 0;
				for (int i = 0; i < workEndAddPoint_.Length; i++) {
					if (0 < workEndAddPoint_[i]) {
						upFlagLen++;
					}
				}

				//アップする点数が無い時
				if (upFlagLen <= 0) {
					workEndConnectAddFlag_ = AppData.NO;
					workEndNotUpFlag_ = AppData.NO;
				}
				else {
					workEndNotUpFlag_ = AppData.YES;
				}

				int[] useParam = null;
				if (workEndType_ == 0) {
					useParam = ap_.workList[workEndChipFocus_].addPoint;
				}
				else {
					useParam = ap_.cardList[ap_.player.useCardTypeFocus_].addPoints_;
				}
				// The animation counts are staggered at 200, 400 and 600 so the three numbers pop
				// in turn. They are chosen from the source point table, not the adjusted gains,
				// and -1 marks an entry that is skipped.
				for (int i = 0; i < workEndAnimeCount_.Length; i++) {
					if (workEndType_ == 0 && 0 < useParam[i]) {
						//景観、人気は順番に出すので、順番でカウント
						//自然は毎回違うので・・・
						workEndAnimeCount_[i] = 200 * (i + 1);
					}
					else if (workEndType_ == 1 && i < useParam.Length && 0 < useParam[i]) {
						//景観、人気は順番に出すので、順番でカウント
						//自然は毎回違うので・・・
						workEndAnimeCount_[i] = 200 * (i + 1);
					}
					else {
						workEndAnimeCount_[i] = -1;
					}
				}

				workEndLvUpWorkPoint_ = 0;
				workEndLvUpFoodPoint_ = 0;
				workerHappy_ = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
				workEndExeNum_ = WORK_END_PRO_ANIME;
			}

			// The animation is skipped entirely when no gain is positive.
			if (workEndExeNum_ == WORK_END_PRO_ANIME) {
				bool endCheck = false;
				int okCount = 0;
				for (int i = 0; i < workEndAddPoint_.Length; i++) {
					if (0 < workEndAddPoint_[i]) {
						endCheck = true;
					}
				}
				if (endCheck) {
					for (int i = 0; i < workEndAnimeCount_.Length; i++) {
						if (workEndAnimeCount_[i] <= 0) {
							workEndAnimeCount_[i] = 0;
							okCount++;
						}
						else {
							// Each count drops 15 per frame and plays the sound on the frame it
							// reaches zero or below. 200 finishes on frame 14, 400 on frame 27 and
							// 600 on frame 40.
							workEndAnimeCount_[i] -= 15;
							if (workEndAnimeCount_[i] <= 0) {
								ap_.sndManager.playSe(AppData.SE_7);
							}
						}
					}
				}
				// The state moves on once all three counts are settled.
				if (workEndAnimeCount_.Length <= okCount || !endCheck) {
					workEndExeNum_ = WORK_END_PRO_SELECT;
				}
			}


			else if (workEndExeNum_ == WORK_END_PRO_SELECT) {
				if (workEndNotUpFlag_ == AppData.YES) {
					workerHappy_.playAnime(AppData.workerAnime, AppData.WORKER_ANIME_HAPPY, 6, true);
				}

				if (gc_.getKeyD(MyCanvas.KEY_SELECT)) {
					MapChip2 mc = getParentPanel(workEndArrayPos_.x, workEndArrayPos_.y);
					if (mc == null) {
						mc = getMapChip(workEndArrayPos_.x, workEndArrayPos_.y);
					}
					int oldLv = mc.getLv();
					int[] oldWorkList = getOpenWorkList();
					int oldWorkPoint = 0;
					int oldFoodPoint = 0;
					// The harvest currently yielded is summed before the points are applied. An
					// entry counts when its id is not -1 and its unlock level minus one is at most
					// the tile level.
					for (int i = 0; i < ap_.panelEventList[mc.getEventType()].harvestList.Length; i++) {
						if (ap_.panelEventList[mc.getEventType()].harvestList[i] != -1 && ap_.panelEventList[mc.getEventType()].harvestGetLv[i] - 1 <= mc.getLv()) {
							int useHarvestList_ = ap_.panelEventList[mc.getEventType()].harvestList[i];
							useHarvestList_ = PanelData.harvestTypeList[useHarvestList_];
							if (useHarvestList_ == MapChip2.HARVEST_TYPE_WORK_POINT) {
								oldWorkPoint += ap_.panelEventList[mc.getEventType()].harvestRate[i];
							}
							if (useHarvestList_ == MapChip2.HARVEST_TYPE_FOOD_POINT) {
								oldFoodPoint += ap_.panelEventList[mc.getEventType()].harvestRate[i];
							}
						}
					}

					if (AppData.DEBUG_PRINT) {
						Console.WriteLine("old work=" + oldWorkPoint);
						Console.WriteLine("old food=" + oldFoodPoint);
					}

					// The gains are added and each parameter is clamped to 999.
					mc.defParamSightseeing += workEndAddPoint_[WorkList.ADD_SIGHTSEEING];
					mc.defPramaPopular += workEndAddPoint_[WorkList.ADD_POPULAR];
					mc.defParamNature += workEndAddPoint_[WorkList.ADD_NATURE];
					if (999 <= mc.defParamSightseeing) {
						mc.defParamSightseeing = 999;
					}
					if (999 <= mc.defPramaPopular) {
						mc.defPramaPopular = 999;
					}
					if (999 <= mc.defParamNature) {
						mc.defParamNature = 999;
					}

					// getLv is read again after the points are added. A different value is treated
					// as a level-up, which leads to comparing the unlocked work lists and the
					// harvest sums before and after.
					if (oldLv != mc.getLv()) {
						int[] newWorkLv = getOpenWorkList();
						workEndNewOpenWork_ = AppData.NO;
						for (int i = 0; i < newWorkLv.Length; i++) {
							if (oldWorkList[i] != newWorkLv[i]) {
								if (AppData.DEBUG_PRINT) {
									Console.WriteLine("old=" + oldWorkList[i]);
									Console.WriteLine("new=" + newWorkLv[i]);
								}
								workEndNewOpenWork_ = AppData.YES;
							}
						}
						int newWorkPoint = 0;
						int newFoodPoint = 0;
						for (int i = 0; i < ap_.panelEventList[mc.getEventType()].harvestList.Length; i++) {
							if (ap_.panelEventList[mc.getEventType()].harvestList[i] != -1 && ap_.panelEventList[mc.getEventType()].harvestGetLv[i] - 1 <= mc.getLv()) {
								int useHarvestList_ = ap_.panelEventList[mc.getEventType()].harvestList[i];
								useHarvestList_ = PanelData.harvestTypeList[useHarvestList_];
								if (useHarvestList_ == MapChip2.HARVEST_TYPE_WORK_POINT) {
									newWorkPoint += ap_.panelEventList[mc.getEventType()].harvestRate[i];
								}
								if (useHarvestList_ == MapChip2.HARVEST_TYPE_FOOD_POINT) {
									newFoodPoint += ap_.panelEventList[mc.getEventType()].harvestRate[i];
								}
							}
						}
						// The differences are the extra work and food per harvest shown on the
						// level-up pages. A nonzero difference marks a new harvest.
						workEndLvUpWorkPoint_ = newWorkPoint - oldWorkPoint;
						workEndLvUpFoodPoint_ = newFoodPoint - oldFoodPoint;
						if (workEndLvUpWorkPoint_ != 0 || workEndLvUpFoodPoint_ != 0) {
							workEndNewHarvest_ = AppData.YES;
						}
						else {
							workEndNewHarvest_ = AppData.NO;
						}
						workEndLvUpCheck = true;
					}
					if (workEndLvUpCheck) {
						// A level-up requests an offscreen map rebuild so the tile's new look
						// appears.
						updateOffscreenMapFlag = true;
						workEndExeNum_ = WORK_END_PRO_LV_UP_PAGE_1;
					}
					else {
						workEndExeNum_ = WORK_END_PRO_END;
					}
				}
			}

			else if (workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_1) {
				workLvAnimeCount_++;
				// The level-up pages ignore the select key until more than 52 frames have passed.
				// The second page appears only if new work or a new harvest was unlocked.
				if (52 < workLvAnimeCount_) {
					if (gc_.getKeyD(MyCanvas.KEY_SELECT)) {
						workEndExeNum_ = WORK_END_PRO_END;
						if (workEndNewOpenWork_ == AppData.YES || workEndNewHarvest_ == AppData.YES) {
							workLvAnimeCount_ = 0;
							workEndExeNum_ = WORK_END_PRO_LV_UP_PAGE_2;
						}
					}
				}
			}
			else if (workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_2) {
				workLvAnimeCount_++;
				if (52 < workLvAnimeCount_) {
					if (gc_.getKeyD(MyCanvas.KEY_SELECT)) {
						// For each work type not yet open, the whole map is scanned for a chip
						// whose event type matches term[0] and whose level is at least term[1] -
						// 1. A match opens that work type and marks the menu as new.
						for (int i = 0; i < ap_.workList.Length; i++) {
							bool u_flag = false;
							if (ap_.player.openWorkType[i] == AppData.ERR_NUM) {
								for (int j = 0; j < ap_.fieldMapMana.mapData.Length; j++) {
									for (int k = 0; k < ap_.fieldMapMana.mapData[j].Length; k++) {
										if (ap_.workList[i].term[0] == ap_.fieldMapMana.mapData[j][k].getEventType() && ap_.workList[i].term[1] - 1 <= ap_.fieldMapMana.mapData[j][k].getLv()) {
											u_flag = true;
										}
									}
								}
							}
							if (u_flag) {
								ap_.player.openWorkType[i] = i;
								ap_.addMenuNewMark(AppData.CALL_MENU_ACTION_WORK);
							}
						}
		
						workEndExeNum_ = WORK_END_PRO_END;
					}
				}
			}

			if (workEndExeNum_ == WORK_END_PRO_END) {
				// This block runs on one frame only. It fires events, may create a card, clears
				// focus, and then resets to INIT so the next work end starts fresh.
				MapChip2 mc = getMapChip(workEndArrayPos_.x, workEndArrayPos_.y);

				if (workEndLvUpCheck) {
					if (ap_.checkExeEvent(AppData.EVENT_PANEL_LV)) {
						ap_.exeFixedEvent(AppData.EVENT_PANEL_LV);
					}
				}

				//カードのステータスアップイベント
				if (workEndType_ == 1 && apdat_.checkExeEvent(AppData.EVENT_FIRST_CARD_PARAM_UP)) {
					apdat_.exeFixedEvent(AppData.EVENT_FIRST_CARD_PARAM_UP);
				}

				//カード生成
				if (AppData.DEBUG_PRINT && workEndType_ == 0) {
					Log.println("rate=" + ap_.workList[workEndChipFocus_].cardCreateRate);
				}
				// A card is created with a chance of cardCreateRate percent, and only for work,
				// not for card use.
				if (workEndType_ == 0 && gc_.getRandInt(100) < ap_.workList[workEndChipFocus_].cardCreateRate) {
					List<object> list = new List<object>();
					// The candidates are parent fishing-area chips that still have at least one
					// empty card slot, marked ERR_NUM.
					for (int i = 0; i < mapData.Length; i++) {
						for (int j = 0; j < mapData[i].Length; j++) {
							MapChip2 mc2 = getMapChip(j, i);
							if (mc2 != null) {
								if (mc2.defType == MapChip2.DEF_TYPE_FISHING_AREA && mc2.fishingAreaParent == AppData.YES) {
									int len = 0;
									for (int k = 0; k < mc2.fishingAreaCardList.Length; k++) {
										if (mc2.fishingAreaCardList[k] == AppData.ERR_NUM) {
											len++;
										}
									}
									if (0 < len) {
										list.Add(mapData[i][j]);
									}
								}
							}
						}
					}
					if (AppData.DEBUG_PRINT) {
						Console.WriteLine("area size=" + list.Count);
					}
					if (0 < list.Count) {
						int cardType = gc_.getRandInt(20);
						int addCard = AppData.ERR_NUM;
						// One roll in 20 tries class A. The loop keeps overwriting addCard, so the
						// last matching table entry whose owned count is within its limit wins.
						if (cardType == 0) {
							//Aジャンルのスロットを全部さがして、入ってたらそれを置く
							int aType = ap_.workList[workEndChipFocus_].cardCreateType_A;
							if (AppData.DEBUG_PRINT) {
								Console.WriteLine("class A=" + aType);
							}
							for (int i = 0; i < WorkList.getCardClass.Length; i++) {
								if (WorkList.getCardClass[i] == aType) {
									int have = ap_.player.getCardsNum(WorkList.getCardType[i]);
									if (have <= WorkList.getCardAbsNum[i]) {
										addCard = WorkList.getCardType[i];
									}
								}
							}
						}
						if (addCard == AppData.ERR_NUM) {
							//BかCジャンル
							cardType = gc_.getRandInt(100);
							int classNumber = AppData.ERR_NUM;
							if (cardType <= 70) {
								if (AppData.DEBUG_PRINT) {
									Console.WriteLine(cardType + ":card B");
								}
								classNumber = ap_.workList[workEndChipFocus_].cardCreateType_B;
							}
							else {
								if (AppData.DEBUG_PRINT) {
									Console.WriteLine(cardType + ":card C");
								}
								classNumber = ap_.workList[workEndChipFocus_].cardCreateType_C;
							}
							int count = 0;
							// Random table indexes are drawn until one matches the class. After
							// 101 misses the loop stops, addCard stays ERR_NUM, and no card is
							// created.
							while (true) {
								int num = gc_.getRandInt(WorkList.getCardType.Length);
								if (WorkList.getCardClass[num] == classNumber) {
									addCard = WorkList.getCardType[num];
									break;
								}
								count++;
								if (100 < count) {
									if (AppData.DEBUG_PRINT) {
										Console.WriteLine("get card infinity");
									}
									break;
								}
							}
						}
						if (addCard != AppData.ERR_NUM) {
							if (AppData.DEBUG_PRINT) {
								Console.WriteLine("card type=" + ap_.cardList[addCard].name);
							}
							addStewardWindow(AppData.STRTBL[AppData.STR_CARD_HASSEI], false, ObjectBase.HITUJI_TALK_TYPE_CARD_BIRTH);
							if (ap_.checkExeEvent(AppData.EVENT_FIRST_GET_CARD)) {
								ap_.exeFixedEvent(AppData.EVENT_FIRST_GET_CARD);
							}

							int area = gc_.getRandInt(list.Count);
							MapChip2 mc2 = (MapChip2)list[area];
							// The card goes into the first empty slot of a randomly chosen area.
							// The same slot index is written on every linked chip of that area so
							// their card lists stay in step.
							for (int i = 0; i < mc2.fishingAreaCardList.Length; i++) {
								if (mc2.fishingAreaCardList[i] == AppData.ERR_NUM) {
									mc2.fishingAreaCardList[i] = addCard;
									mc2.cardBalloonCount = MapChip2.BALLOON_COUNT;
									List<object> searchList = new List<object>();
									searchEqualDefTypeChip(searchList, MapChip2.DEF_TYPE_FISHING_AREA, mc2.connectID,mc2.Apos.x, mc2.Apos.y);
									initSearchFlag();
									for (int j = 0; j < searchList.Count; j++) {
										MapChip2 mc3 = (MapChip2)searchList[j];
										mc3.cardBalloonCount = MapChip2.BALLOON_COUNT;
										mc3.fishingAreaCardList[i] = addCard;
									}
									break;
								}
							}
						}
					}
				}

				// 漁場だったら
				if (mc.defType == MapChip2.DEF_TYPE_FISHING_AREA) {
					// The focus is cleared on all chips of a worked fishing area, not only on the
					// chip at the worked position.
					List<object> searchList = new List<object>();
					searchEqualDefTypeChip(searchList, MapChip2.DEF_TYPE_FISHING_AREA, mc.connectID, mc.Apos.x, mc.Apos.y);
					initSearchFlag();
					for (int i = 0; i < searchList.Count; i++) {
						MapChip2 mc2 = (MapChip2)searchList[i];
						mc2.workFocus = AppData.ERR_NUM;
					}
				}

				mc.workFocus = AppData.ERR_NUM;
				workEndExeNum_ = WORK_END_PRO_INIT;
				return true;
			}
			return false;
		}
	}
}
