/*
 * Draws the field map's status bars and the chip info banner, and runs the flow where the player
 * picks a map chip and then a work to start on it. The top and bottom bars redraw into the surface
 * from gc_.getGraphics() only when a cached value such as oldTime_, oldMoney_ or oldFoodNum_
 * differs from the player's value, or when flash is set. They then set a clip on front.
 * proWorkSelect moves workSelectExeNum_ from INIT through SELECT and WINDOW to END, with
 * workProExeNum_ as a nested state inside WINDOW. drawWorkSelect reads the same two states and the
 * shared workList_ and focus fields to draw each frame. currentChipIsWorkable repeats the checks
 * proWorkSelect makes on select, so the cursor mark matches the result of pressing select.
 */
using System;
using System.Collections.Generic;
using mySystem.ui;
using mySystem.lib.geom;
using mySystem.lib.counter;
using mySystem.surface;
using mySystem.util;
using mySystem.graph;
using appli.obj;
using appli.objectBase;
using appli.script;
using appli.surface;

namespace appli.resource
{

	//====================================================================================================
	//====================================================================================================
	//====================================================================================================


	public partial class FieldMapManager
	{
		//================================================================================
		// オフスクリーン
		//================================================================================

        private bool updateOffscreenTopBar(Graphics front, bool flash) {
        	bool repaintFlag = false;
            Graphics clip = AppData.offScreenGra;
            clip = gc_.getGraphics();
            
            if (ap_.player.stateList[Player.STATE_DAY] != oldTime_ || flash) {
				oldTime_ = ap_.player.stateList[Player.STATE_DAY];
	            repaintFlag = true;
	        	MyCanvas.unuseCamera();
				
				// 時計背景
				gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, 0    , 0
					, 0    , 0
					, 110  , 21);

				// The day counter splits into 4 weeks per month and 48 per year. For example, day
				// 53 gives year 53/48+1 = 2, month 53/4 - 1*12 + 1 = 2 and week 53%4 + 1 = 2.
				int day = ap_.player.stateList[Player.STATE_DAY];
				int year = (day / 48) + 1;
				
				int month = ((day / 4) - ((day / 48)* 12)) + 1;
				
				int week = (day % 4) + 1;
				
				// year
				int[] score = AppData.colScore_4(year);
				bool drawFlag = true;
				for (int i = 1; i < score.Length; i++) {
					drawFlag = true;
					if (i == 1 && score[1] == 0) {
						drawFlag = false;
					}
					if (i == 2 && score[1] == 0 && score[2] == 0) {
						drawFlag = false;
					}
					if (i == 3 && score[1] == 0 && score[2] == 0 && score[3] == 0) {
						drawFlag = true;
					}
					if (drawFlag) {
						gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
							, 4 + ((i - 1) * 10)
							, 4
							, 40 + (score[i] * 10)
							, 59
							, 10
							, 12);
						}
				}
				
				// month
				if ((month / 10) != 0) {
					gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
						, 47
						, 4
						, 40 + ((month / 10) * 10)
						, 59
						, 10
						, 12);
					}
				
				gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, 57
					, 4
					, 40 + ((month % 10) * 10)
					, 59
					, 10
					, 12);
				
				// day
				gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, 83
					, 4
					, 40 + (week * 10)
					, 59
					, 10
					, 12);
				
				// The clip covers only the 240x21 top strip, so the later present copies just that
				// region. setDefDrawArea then restores the default area on front.
				gc_.setClip(front, 0, 0, 240, 21);
				MyCanvas.setDefDrawArea(front);
            }

            if (ap_.player.getMoney() != oldMoney_ || flash) {
				oldMoney_ = ap_.player.getMoney();
	            repaintFlag = true;
	        	MyCanvas.unuseCamera();
				
				// お金の部分
				if (flash) {
					gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
						, 110
						, 0
						, 110
						, 0
						, 130
						, 21);
				} else {
					gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
						, 120
						, 4
						, 120
						, 4
						, 110
						, 13);
				}
				// Type 3 draws the money gauge, the vertical variant, at (120,3), beside the
				// right-anchored comma-separated amount.
				drawStockGauge(clip, 3, 120, 3);
				gc_.setColor(clip, 220, 238, 255);
				gc_.drawAnchorString(clip, MyCanvas.commaSeparate(ap_.player.getMoney()), 107, 15, 104, 0, MyCanvas.ANCHOR_RIGHT);
				
				gc_.setClip(front, 0, 0, 240, 21);
				MyCanvas.setDefDrawArea(front);
            }
            
            return repaintFlag;
		}

		/// <summary>
		/// Converts a stock value to a whole percentage of its saved maximum. Types 0–2 are food,
		/// work points and cards; type 3 is money, divided as long and then cast. Example: 45 food
		/// with a maximum of 60 gives per 75. Money uses a 5x14 vertical gauge and the others a
		/// 28x3 horizontal one. At 100 or more, a 22x7 overlay is added, with its offset chosen per
		/// gauge shape.
		/// </summary>
		private void drawStockGauge(Graphics g, int type, int x, int y) {
			int per = 0;
			if (type == 0) {
				per = (apdat_.player.getFoodsNum() * 100) / ap_.save_.ints[AppData.SAVEI_FOOD_STOCK_MAX];
			} else if (type == 1) {
				per = (apdat_.player.getWorkPoint() * 100) / ap_.save_.ints[AppData.SAVEI_WORK_STOCK_MAX];
			} else if (type == 2) {
				per = (apdat_.player.getAllCardsNum() * 100) / ap_.save_.ints[AppData.SAVEI_CARD_STOCK_MAX];
			} else if (type == 3) {
				per = (int)((apdat_.player.getMoney() * 100) / ap_.save_.lngs[AppData.SAVEL_MONEY_STOCK_MAX]);
			}

			if (type == 3) {
				AppData.drawVerticalGaugeImage(g,
								apdat_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
								x, y,
								164, 59,
								5, 14,
								per
							);
			} else {
				AppData.drawHorizontalGaugeImage(g,
								apdat_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
								x, y,
								171, 60,
								28, 3,
								per
							);
			}
			
			if (100 <= per) {
				int px;
				int py;
				if (type == 3) {
					px = 0;
					py = 3;
				} else {
					px = 3;
					py = -2;
				}
				g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_MENU_LIST]
							, x + px, y + py
							, 174, 64
							, 22, 7);
			}
		}

		/// <summary>
		/// Redraws the 240x18 bottom strip only when food, work points, card total or the guest
		/// value changed, or when flash is set. The four numbers are right-anchored at x 41, 86,
		/// 131 and 224, and the first three have a gauge 24 px to their left.
		/// </summary>
		private void updateOffscreenBottomBar(Graphics front, bool flash) {
			int allCards = apdat_.player.getAllCardsNum();
			if (oldFoodNum_ != ap_.player.getFoodsNum() ||
				oldWorkPoint_ != ap_.player.getWorkPoint() ||
				allCards != oldCardAllNum_ ||
				oldHumanNum_ != ap_.player.stateList[Player.STATE_GUEST_YEAR] ||
				flash
				) {

				oldFoodNum_ = ap_.player.getFoodsNum();
				oldWorkPoint_ = ap_.player.getWorkPoint();
				oldCardAllNum_ = allCards;
				// This caches humans_.Count, while the condition above compares against
				// stateList[STATE_GUEST_YEAR].
				oldHumanNum_ = humans_.Count;

	            MyCanvas.unuseCamera();
	            
     			Graphics clip = AppData.offScreenGra;
	            clip = gc_.getGraphics();

				// ty keeps the bar 18 px above the soft-key area, whatever the game height.
				int ty = view_.getGameHeight() - view_.getSideSoftHeight() - 18;

				gc_.drawImage(clip, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, 0  , ty
					, 0  , 21
					, 240, 18);

				AppData.drawNumImage(clip,
									ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
									"" + ap_.player.getFoodsNum(),
									41, ty + 3,
									40, 71,
									7, 9,
									0, AppData.ANCHOR_RIGHT
								);
				drawStockGauge(clip, 0, 17, ty + 14);

				AppData.drawNumImage(clip,
									ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
									"" + ap_.player.getWorkPoint(),
									86, ty + 3,
									40, 71,
									7, 9,
									0, AppData.ANCHOR_RIGHT
								);
				drawStockGauge(clip, 1, 62, ty + 14);

				AppData.drawNumImage(clip,
									ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
									"" + allCards,
									131, ty + 3,
									40, 71,
									7, 9,
									0, AppData.ANCHOR_RIGHT
								);
				drawStockGauge(clip, 2, 107, ty + 14);

				AppData.drawNumImage(clip,
									ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
									"" + ap_.player.stateList[Player.STATE_GUEST_YEAR],
									224, ty + 3,
									40, 71,
									7, 9,
									0, AppData.ANCHOR_RIGHT
								);

				// The clip uses a fixed y of 222 rather than ty.
				gc_.setClip(front, 0, 222, 240, 18);
				MyCanvas.setDefDrawArea(front);
			}
		}

		/// <summary>
		/// Unlike the other bars, this one draws straight onto front on every call, with no change
		/// check. It draws the 240x15 background, then two 3 px experience bars per entry in 59 px
		/// columns, then every pending add-number object.
		/// </summary>
		private void updateOffscreenFunListBar(Graphics front, bool flash) {
			int py = view_.getGameHeight() - view_.getSideSoftHeight() - 33;
			
			gc_.setClip(front, 0, py, 240, 15);
			gc_.drawImage(front, ap_.getCommonImg(AppData.COMMON_IMG_FUN_LIST)
				, 0, py
				, 0, 0
				, 240, 15
			);
			MyCanvas.setDefDrawArea(front);
			
			for (int i = 0; i < funExpList.Length; i++) {
				int gx = 59 * i;
				
				// The bar width is the experience as a percentage of the level's threshold, scaled
				// to 38 px. For example, 15 experience at level 1 (threshold 30) gives 50%, so 19
				// px. Index 0 pairs with MAN_LV and index 1 with WOMAN_LV.
				int per = funExpList[i][0] * 100 / getFunLvUpRate(funExpList[i][MAN_LV]);
				per = 38 * per / 100;
				gc_.drawImage(front, ap_.getCommonImg(AppData.COMMON_IMG_FUN_LIST)
					, (18+gx), (py + 4)
					, 0, 15
					, per, 3
				);
				per = funExpList[i][1] * 100 / getFunLvUpRate(funExpList[i][WOMAN_LV]);
				per = 38 * per / 100;
				gc_.drawImage(front, ap_.getCommonImg(AppData.COMMON_IMG_FUN_LIST)
					, (18+gx), (py + 10)
					, 38, 15
					, per, 3
				);
			}

			for (int i = 0; i < funExpAddNum.Count; i++) {
				ObjectBase obj = ((ObjectBase)(funExpAddNum[i]));
				obj.drawFunAddNum(front);
			}
		}

		//================================================================================
		// 通常処理
		//================================================================================

		// マップチップの情報表示
		private void drawUpBarPanelInfo(Graphics g, MapChip2 chip, bool work) {
			if (chip != null && (chip.defType != MapChip2.DEF_TYPE_ROAD || chip.chipType == MapChip2.TYPE_SEA_PORT)) {
				MapChip2 parent = null;
				// When the chip belongs to a larger panel, that panel's name, level and parameters
				// are shown instead of the single chip's.
				parent = getParentPanel(chip.Apos.x, chip.Apos.y);
				if (parent == null) {
					parent = chip;
				}
				
				string name = string.Empty;
				
				if (parent.chipType == MapChip2.TYPE_SEA_PORT) {
					name = AppData.STRTBL[AppData.STR_UMI];
				} else {
					name = ap_.panelEventList[parent.getEventType()].panelName[parent.getLv()];
				}

				// A chip with a workFocus set has work in progress, so a suffix is appended to its
				// name.
				if (parent.workFocus != AppData.ERR_NUM) {
					name += AppData.STRTBL[AppData.STR_S_KOUZITYU];
				}

				// The banner is a 22 px left cap, a middle stretched to the text width, and a 22
				// px right cap, all centred on x 120. With a width of 60, the left cap sits at 68,
				// the middle at 90–150 and the right cap at 150.
				int nameWidth = gc_.getFont().stringWidth(name);

				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, (120 - (nameWidth / 2)) - 22, 21
					, 0, 39
					, 22, 20);
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, (120 - (nameWidth / 2)), 21
					, 22, 39
					, nameWidth, 20);
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
					, 120 + (nameWidth / 2), 21
					, 213, 39
					, 22, 20);
				
				gc_.setColor(g, 12, 76, 109);
				gc_.drawAnchorString(g, name, 0, 36, 240, 0, MyCanvas.ANCHOR_WIDTH_CENTER);

				// The work view adds a parameter row with three labels and right-anchored values
				// taken from the parent panel.
				if (work) {
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
						, 6, 41
						, 0, 39
						, 220, 20);
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
						, 225, 41
						, 228, 39
						, 8, 20);
					
					gc_.setColor(g, 49, 140, 243);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_NINKI], 18, 57);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_KANKYOU], 96, 57);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_CHIMEIDO], 162, 57);
	
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawAnchorString(g, "" + parent.defParamSightseeing, 56, 57, 22, 0, MyCanvas.ANCHOR_RIGHT);
					gc_.drawAnchorString(g, "" + parent.defParamNature, 122, 57, 22, 0, MyCanvas.ANCHOR_RIGHT);
					gc_.drawAnchorString(g, "" + parent.defPramaPopular, 200, 57, 22, 0, MyCanvas.ANCHOR_RIGHT);
				}
			}
		}

		/// <summary>
		/// Returns the experience needed for the next level. Level 1 and below (including 0 or
		/// negatives) need 30, level 2 needs 60, levels 3–10 need 100, 11–20 need 200 and 21 up
		/// need 300. updateOffscreenFunListBar divides by this value.
		/// </summary>
		public int getFunLvUpRate(int Lv) {
			int rate = 0;
			int unit = 0;
			if (21 <= Lv) {
				rate = 300;
				unit = 2;
			} else if (11 <= Lv && Lv <= 20) {
				rate = 200;
				unit = 3;
			} else if (3 <= Lv && Lv <= 10) {
				rate = 100;
				unit = 5;
			} else if (Lv == 2) {
				rate = 60;
				unit = 7;
			} else {
				rate = 30;
				unit = 8;
			}
			return rate;
		}

		// カーソルの現在の地点が仕事できる場所かどうか
		private bool currentChipIsWorkable() {
			// A null chip gives false.
			MapChip2 temp = getMapChip();
			if (temp == null) return false;
			List<Object> list = new List<Object>();
			// Collects the chips connected to the cursor chip through connectID. initSearchFlag
			// follows every search call in this file.
			searchConnectChip(list, temp.connectID, arrayPos_.x, arrayPos_.y);
			initSearchFlag();
			int num = 0;
			for (int i = 0; i < list.Count; i++) {
				MapChip2 chip = ((MapChip2)(list[i]));
				if (chip.tourFlag == AppData.YES) {
					num++;
				}
			}
			// The order and conditions here match the messages in proWorkSelect's select branch.
			// Change the two together, or the "no work" cursor mark will disagree with what select
			// does.
			if (temp.workFocus != AppData.ERR_NUM) {
				return false;
			}
			// One toured chip anywhere in the connected group blocks work on the whole group.
			if (num != 0 || (temp.tourFlag == AppData.YES)) {
				return false;
			}
			if (temp.getEventType() == 0) {
				return false;
			}
			if (temp.defType == MapChip2.DEF_TYPE_INFO_OFFICE) {
				return false;
			}
			if (temp.defType == MapChip2.DEF_TYPE_HOTEL) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs one frame of work selection and returns true only on the frame the flow finishes.
		/// On that frame it also resets workSelectExeNum_ to INIT, so the next call starts afresh
		/// with the steward prompt.
		/// </summary>
		private bool proWorkSelect() {
			if (workSelectExeNum_ == WORK_SELECT_INIT) {
				// メニュー開始時の初期化
				workSelectExeNum_ = WORK_SELECT_SELECT;
				addStewardWindow(AppData.STRTBL[AppData.STR_KOUZI_PANEL_SENTAKU]
							, false, ObjectBase.HITUJI_TALK_TYPE_WORK);
			} else if (workSelectExeNum_ == WORK_SELECT_SELECT) {
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);
				// Soft key 2 leaves without starting anything and is checked before cursor
				// movement.
				if (gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
					workSelectExeNum_ = WORK_SELECT_END;
				} else {
					// カード表示ふきだし
					if (0 < moveBalloon_.Count) {
						ObjectBase tBal = ((ObjectBase)moveBalloon_[0]);
						if (tBal.proBottomWindow()) {
							moveBalloon_.Remove(tBal);
						}
					}
					
					moveCursor();
					
					if (gc_.getKeyD(MyCanvas.KEY_SELECT)) {
						// The prompt is removed before the checks. A failing check replaces it
						// with an explanation and stays in SELECT, so the player can move and try
						// again.
						deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_WORK);

						MapChip2 temp = getMapChip();
						if (temp != null) {
							List<Object> list = new List<Object>();
							searchConnectChip(list, getMapChip().connectID, arrayPos_.x, arrayPos_.y);
							initSearchFlag();
							int num = 0;
							for (int i = 0; i < list.Count; i++) {
								MapChip2 chip = ((MapChip2)(list[i]));
								if (chip.tourFlag == AppData.YES) {
									num++;
								}
							}

							if (temp.workFocus != AppData.ERR_NUM) {
								addStewardWindow(AppData.STRTBL[AppData.STR_ALREADY_KOUZI]
											, true, ObjectBase.HITUJI_TALK_TYPE_WORK);
							} else if (0 < num || (temp.tourFlag == AppData.YES)) {
								addStewardWindow(AppData.STRTBL[AppData.STR_NOTKOUZI_TOUR]
											, true, ObjectBase.HITUJI_TALK_TYPE_WORK);
							} else if (temp.getEventType() == 0) {
								addStewardWindow(AppData.STRTBL[AppData.STR_NOTKOUZI_ARECHI]
											, true, ObjectBase.HITUJI_TALK_TYPE_WORK);
							} else if (temp.defType == MapChip2.DEF_TYPE_INFO_OFFICE) {
								addStewardWindow(AppData.STRTBL[AppData.STR_NOTKOUZI_ANNAIZYO]
											, true, ObjectBase.HITUJI_TALK_TYPE_WORK);
							} else if (temp.defType == MapChip2.DEF_TYPE_HOTEL) {
								string name = ap_.panelEventList[temp.getEventType()].defName;
								string text = name + AppData.STRTBL[AppData.STR_WA_KOUZI_DEKINAI];
								addStewardWindow(text, true, ObjectBase.HITUJI_TALK_TYPE_WORK);
							} else {
								workSelectExeNum_ = WORK_SELECT_WINDOW;
							}
						}
					}
				}
			} else if (workSelectExeNum_ == WORK_SELECT_WINDOW) {
				// WORK_INIT runs once per window opening. It rebuilds workList_ at the size of
				// openWorkType and packs the passing entries at the front, leaving ERR_NUM in the
				// remaining slots.
				if (workProExeNum_ == WORK_INIT) {
					// メニュー開始時の初期化

					// 表示ワークリスト作成
					workList_ = new int[ap_.player.openWorkType.Length];
					for (int i = 0; i < workList_.Length; i++) {
						workList_[i] = AppData.ERR_NUM;
					}
					MapChip2 temp = getMapChip();
					int workCount = 0;
					for (int i = 0; i < workList_.Length; i++) {
						if (ap_.player.openWorkType[i] != AppData.ERR_NUM) {
							int wType = ap_.player.openWorkType[i];
							// Type 0 works are offered on any chip; type 1 works are offered only
							// when the chip is a fishing area.
							if (ap_.workList[wType].type == 0
								|| (temp.defType == MapChip2.DEF_TYPE_FISHING_AREA
										&& ap_.workList[wType].type == 1)) {
								
								// This stores the index into openWorkType, not the work type
								// itself.
								workList_[workCount] = i;
								
								if (AppData.DEBUG_PRINT) {
									Log.println(workCount + ":" + i);
								}
								
								workCount++;
							}
						}
					}
				
					workProFocus_ = 0;
					workProPageFocus_ = 0;
					
					workProExeNum_ = WORK_SELECT;
					ap_.deleteMenuNewMark(AppData.CALL_MENU_ACTION_WORK);
				} else if (workProExeNum_ == WORK_SELECT) {
					gc_.setSoftLabel("", AppData.STRTBL[AppData.STR_MODORU]);
					
					if (gc_.getKeyD(MyCanvas.KEY_SOFT_2)) {
						workSelectExeNum_ = WORK_SELECT_SELECT;
						workProExeNum_ = WORK_INIT;
					} else {
						int wNum = 0;
						for (int i = 0; i < workList_.Length; i++) {
							if (workList_[i] != AppData.ERR_NUM) {
								wNum++;
							}
						}
						
						// Five entries per page, rounded up, so 7 entries make 2 pages. Left on
						// page 0 wraps to page 1. The guard keeps the modulo off a zero page
						// count.
						int pageNum = wNum / 5;
						if (wNum % 5 != 0) {
							pageNum++;
						}
						
						if (0 < pageNum) {
							if (gc_.getKeyDtoA(MyCanvas.KEY_LEFT)) {
								workProPageFocus_ = (workProPageFocus_ - 1 + pageNum) % pageNum;
							}
							if (gc_.getKeyDtoA(MyCanvas.KEY_RIGHT)) {
								workProPageFocus_ = (workProPageFocus_ + 1) % pageNum;
							}
						}
						
						// The row cursor wraps over all five rows, even rows with no entry.
						if (gc_.getKeyDtoA(MyCanvas.KEY_UP)) {
							workProFocus_ = (workProFocus_ -  1 + 5) % 5;
						}
						if (gc_.getKeyDtoA(MyCanvas.KEY_DOWN)) {
							workProFocus_ = (workProFocus_ + 1) % 5;
						}

						if (gc_.getKeyD(MyCanvas.KEY_SELECT)) {
							flashDrawFlag_ = true;
							// For example, page 1, row 3 gives focus 8. With 7 entries,
							// workList_[8] is ERR_NUM, so the press is ignored.
							int focus = workProPageFocus_ * 5 + workProFocus_;
							if (focus < workList_.Length && workList_[focus] != AppData.ERR_NUM) {
								// The work-point cost gates the start. Money and work points are
								// both subtracted, and each is also added to its outgoing total in
								// moneyTableAdd.
								if (ap_.workList[workList_[focus]].workPoint <= ap_.player.getWorkPoint()) {
									ap_.player.subMoney(ap_.workList[workList_[focus]].workCost);
									ap_.player.moneyTableAdd[Player.TABLE_WORK][Player.TABLE_MONEY_OUT]
																		+= ap_.workList[workList_[focus]].workCost;
									ap_.player.subWorkPoint(ap_.workList[workList_[focus]].workPoint);
									ap_.player.moneyTableAdd[Player.TABLE_WORK_POINT][Player.TABLE_MONEY_OUT]
																		+= ap_.workList[workList_[focus]].workPoint;

									MapChip2 chip = getMapChip();
									// Setting workFocus marks the chip as under work, which later
									// blocks work and tours on it. workTime starts again from 0.
									chip.workFocus = workList_[focus];
									chip.workTime = 0;
									addStewardWindow(ap_.workList[workList_[focus]].workName
												+ AppData.STRTBL[AppData.STR_WO_KAISI]
												, false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
									
									// 事業が立地だった場合
									if (chip.defType == MapChip2.DEF_TYPE_FISHING_AREA) {
										// On a fishing area the same workFocus is copied to every
										// connected chip of that def type, so the whole area
										// counts as under work.
										List<Object> ret = new List<Object>();
										searchEqualDefTypeChip(ret, MapChip2.DEF_TYPE_FISHING_AREA
													, chip.connectID
													, chip.Apos.x, chip.Apos.y);
										initSearchFlag();
										for(int i = 0; i < ret.Count; i++){
											MapChip2 m = (MapChip2)(ret[i]);
											m.workFocus = chip.workFocus;
										}
									}
									
									workProExeNum_ = WORK_END;
								} else {
									// With too few work points, a one-button dialog is shown.
									// WORK_DIALOG then waits until it returns YES and goes back to
									// the list.
									selectMapChipDialog = EventWindow.createDialogWindow(-1
															, "资材不足"
															, EventWindow.DIALOG_TYPE_OK);
									flashDrawFlag_ = true;
									workProExeNum_ = WORK_DIALOG;
								}
							}
						}
					}
				} else if (workProExeNum_ == WORK_DIALOG) {
					if (selectMapChipDialog.process() == EventWindow.RETURN_STATE_DIALOG_YES) {
						workProExeNum_ = WORK_SELECT;
						selectMapChipDialog = null;
					}
				}
				
				// This is checked in the same call that set WORK_END, so the outer END block below
				// also runs now and the method returns true at once.
				if (workProExeNum_ == WORK_END) {
					workProExeNum_ = WORK_INIT;
					workSelectExeNum_ = WORK_SELECT_END;
				}
			}
			
			if (workSelectExeNum_ == WORK_SELECT_END) {
				deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_WORK);
				workSelectExeNum_ = WORK_SELECT_INIT;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each call advances buildTouchFrame_ through 0–19. The shifted frame grows the scale from
		/// 1.1 to 1.48 while Graph.easing changes alpha, giving a pulse that repeats every 20
		/// draws. At frame 0 the size is 70x34 and it is offset by (-3,-1), so it stays centred on
		/// the 64x31 tile. The additive render mode is reset at the end so later drawing is
		/// unaffected.
		/// </summary>
		private void drawCursorEffect(Graphics g, int type, int x, int y) {
			// エフェクト
			buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
			int frame = (buildTouchFrame_ + 14) % 20;
			float waitScale = 1.1f + (float)frame * 0.02f;
			int alfa = Graph.easing(255, 20, 20, frame, 0);
			int drawWid = (int)(64f * waitScale);
			int drawHei = (int)(31f * waitScale);
			g.setRenderMode(Graphics.OP_ADD, alfa);
			gc_.drawScaledImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL)
								, x + (64 - drawWid) / 2
								, y + (31 - drawHei) / 2
								, drawWid, drawHei
								, type * 64, 0
								, 64, 31
							);
			g.setRenderMode();
		}

		private void drawWorkSelect(Graphics g) {
			// In SELECT, the map is drawn in game coordinates, with the cursor tile pulse, a "no"
			// mark when the chip can't take work, and a blinking icon when it can. The scale is
			// then restored and the camera dropped before the banner, so the banner is drawn in
			// screen space.
			if (workSelectExeNum_ == WORK_SELECT_SELECT) {
				drawPanelMap(g, false);
				
				// 開催事業選択画面表示中に
				if (view_.checkFirstTouch(GameView.ID_CAMERA)) {
					GameView.addTouch(g, GameView.ID_CAMERA, -1000, -1000, 2000, 2000, 0
									, TouchOption.drag(1, 1)
									.flag(TouchOption.FLAG_CANCEL_SCREEN_LIMIT
												| TouchOption.FLAG_TOP_PRIORITY)
					);
				} else {
					GameView.addTouch(g, GameView.ID_CAMERA, VIEW_X, VIEW_Y, VIEW_W, MAP_VIEW_AREA_H, 0
									, TouchOption.drag(1, 1)
					);
				}

				gc_.setClip(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y
					, MAP_VIEW_AREA_W, MAP_VIEW_AREA_H
				);

				// 倍率を掛ける
				int scaleBak = g.getScale();
				g.scale(scale_ * view_.getScaleRatio() / 100, false);
				
				// ゲーム内のカメラをセット
				MyCanvas.setCamera(new Vector2D(camX_ * 4096, camY_ * 4096));
				MyCanvas.useCamera();

				// マップカーソル
				bool b = currentChipIsWorkable();
				// Array positions map to isometric screen positions. For example, (3,1) gives px =
				// 2*STEP_X and py = 4*STEP_Y.
				int px = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
				int py = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
				drawCursorEffect(g, 2, px+8, py+4);

				if (!b) {
					// 事業不可
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_CURSOR_NO)
								, cursorX_ - 10, cursorY_ - 12);
				}
				
				// カーソル表示
				gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON)
					, cursorX_, cursorY_
					, 136, 31
					, 12, 18);

				if (useCardBlinkCount_.countType2() && b) {
					if (getMapChip() != null) {
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON)
							, px + 31, py + 10
							, 99, 24
							, 18, 18	
						);
					}
				}
				
				//倍率を掛ける
				g.scale(scaleBak);
				
				// カメラを破棄
				MyCanvas.unuseCamera();

				// 共通表示
				drawUpBarPanelInfo(g, getMapChip(), true);

				MyCanvas.setDefDrawArea(g);//ここワザとコメントアウトしない。リモコンからFieldMap.IngGame()にいくと死ぬから。
			} else if (workSelectExeNum_ == WORK_SELECT_WINDOW) {
				drawPanelMap(g, false);
				
				// The page count is recomputed exactly as proWorkSelect computes it, so the "n/m"
				// title and the arrows agree with the paging keys.
				if (workProExeNum_ == WORK_SELECT) {
					int offX = 227;
					int offY = 169;
					
					int wNum = 0;
					for (int i = 0; i < workList_.Length; i++) {
						if (workList_[i] != AppData.ERR_NUM) {
							wNum++;
						}
					}
					
					int pageNum = wNum / 5;
					if (wNum % 5 != 0) {
						pageNum++;
					}

					string t = AppData.STRTBL[AppData.STR_KAIRYOU_KOUZI];
					if (1 < pageNum) {
						t += " " + (workProPageFocus_ + 1) + "/" + pageNum;
					}
					
					// drawWindow returns the window's origin, and setOffsetPos makes the drawing
					// that follows relative to it until the reset to 0,0 at the end.
					int[] p = AppData.drawWindow(g
						, -1, t
						, offX, offY
						, 1
						, null
					);
					gc_.setOffsetPos(p[0], p[1]);
					
					if (1 < pageNum) {
						AppData.smallLRMoveArrow(g, AppData.ARROW_TYPE_M
							, AppData.MOVE_LR_ARROW_LR
							, 20, 6, offX - 40
							, true
						);
					}
					
					// 箱
					AppData.drawBox(g, 11, 27, 206, 89);
					AppData.drawBox(g, 11, 122, 206, 40);
					gc_.setColor(g, 60, 100, 200);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_KANKYOU], (120+1), 120 + 20);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_CHIMEIDO], 20, 120 + 36);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_NINKI], 20, 120 + 20);
					gc_.drawString(g, AppData.STRTBL[AppData.STR_CARD], (120+1), 120 + 36);
					
					// pos stays ERR_NUM when the focus is past the list or on an empty slot, and
					// then no effect icons are drawn.
					int pos = AppData.ERR_NUM;
					if (workProPageFocus_ * 5 + workProFocus_ < workList_.Length) {
						pos = workList_[workProPageFocus_ * 5 + workProFocus_];
					}

					if (workProPageFocus_ * 5 + workProFocus_ < workList_.Length
							&& pos != AppData.ERR_NUM) {
						int dRate;
						// Each effect draws colWorkIconNum(|rate|) icons, 11 px apart. A negative
						// rate uses the icon 11 px further along in the sheet. Cards use
						// colCardIconNum instead.
						dRate = ap_.workList[pos].addPoint[WorkList.ADD_NATURE];
						if (dRate != 0) {
		                    for (int n = 0; n < colWorkIconNum(System.Math.Abs(dRate)); n++) {
		                        int plus = 0;
		                        if (dRate < 0) {
		                            plus = 1;
		                        }
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
									, (163+1) + (n * 11), (161 - 32)
									, 141 + (11 * plus), 60
									, 10, 11);
		                    }
						}
						dRate = ap_.workList[pos].addPoint[WorkList.ADD_POPULAR];
						if (dRate != 0) {
		                    for (int n = 0; n < colWorkIconNum(System.Math.Abs(dRate)); n++) {
		                        int plus = 0;
		                        if (dRate < 0) {
		                            plus = 1;
		                        }
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
									, (61+1) + (n * 11), (177 - 32)
									, 141 + (11 * plus), 60
									, 10, 11);
		                    }
						}
						dRate = ap_.workList[pos].addPoint[WorkList.ADD_SIGHTSEEING];
						if (dRate != 0) {
		                    for (int n = 0; n < colWorkIconNum(System.Math.Abs(dRate)); n++) {
		                        int plus = 0;
		                        if (dRate < 0) {
		                            plus = 1;
		                        }
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
									, (61+1) + (n * 11), (161 - 32)
									, 141 + (11 * plus), 60
									, 10, 11);
		                    }
						}
						dRate = ap_.workList[pos].cardCreateRate;
						if (dRate != 0) {
		                    for (int n = 0; n < colCardIconNum(System.Math.Abs(dRate)); n++) {
		                        int plus = 0;
		                        if (dRate < 0) {
		                            plus = 1;
		                        }
								gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST)
									, (163+1) + (n * 11), (177 - 32)
									, 141 + (11 * plus), 60
									, 10, 11);
		                    }
						}
					}

					// カーソル
					gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
					// The highlight follows workProFocus_ even on a row with no entry.
					gc_.fillRect(g, 13, 31 + (workProFocus_ * 16), 203, 17);
					
					int fPos = 0;
					// Only the current page's five slots are drawn. Because the list is packed,
					// fPos matches the row index, and it is ORed into the touch id so the row can
					// be told apart.
					for (int i = workProPageFocus_ * 5; i < workProPageFocus_ * 5 + 5; i++) {
						if (i < workList_.Length && workList_[i] != AppData.ERR_NUM) {
							GameView.addTouch(g, 10, 13 + MyCanvas.drawOffsetPos_x, 31 + (fPos) * 16 + MyCanvas.drawOffsetPos_y, 203, 17, 131072 | fPos
								, TouchOption.create(TouchOption.FLAG_MARKER)
								);
							gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
							// A row is red when the player's work points can't cover it and black
							// when they can, the same test that proWorkSelect applies on select.
							if (ap_.workList[workList_[i]].workPoint <= ap_.player.getWorkPoint()) {
								gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
							}
							gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON)
											, 146
											, 32 + (fPos * 16)
											, 0, 0
											, 16, 16
										);
							gc_.drawString(g, ap_.workList[workList_[i]].workName
											, (18+16)
											, 45 + (fPos * 16));
							gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
							
							gc_.drawString(g
								, "消费"
								, 190, (45 + fPos * 16));
							AppData.drawNumImage(g,
												ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST),
												"" + ap_.workList[workList_[i]].workPoint,
												184, (38 - 3) + (fPos * 16),
												40, 71,
												7, 9,
												0, AppData.ANCHOR_RIGHT
											);
							fPos++;
						}
					}
				} else if (workProExeNum_ == WORK_DIALOG && selectMapChipDialog != null) {
					selectMapChipDialog.draw(g);
				}

				gc_.setOffsetPos(0, 0);
			}
		}

		/// <summary>
		/// Returns whether a tour can be placed at the cursor, preferring the parent panel over the
		/// single chip. It allows only ground or fishing-area chips with a nonzero chipType that
		/// have no tour and no work set.
		/// </summary>
		private bool currentChipIsCreatableTour() {
			MapChip2 temp = getParentPanel(arrayPos_.x, arrayPos_.y);
			if (temp == null) {
				temp = getMapChip();
				if (temp == null) {//map追加作業中
					return false;
				}
			}
			if (temp.defType == MapChip2.DEF_TYPE_GROUND || temp.defType == MapChip2.DEF_TYPE_FISHING_AREA) {
				if (temp.chipType == 0) {
					return false;
				}
				if (temp.tourFlag == AppData.YES) {
					return false; //ツアー出来ない理由:もうツアーが敷かれている。
				}
				if (temp.workFocus != AppData.ERR_NUM) {
					return false; //ツアー出来ない理由:もう事業がセットされている。
				}
				return true;

			}
			return false; //ツアー出来ない理由:そもそも地面じゃない。

		}

	}

}
