/*
 * Draws the pop-up windows for finished construction and for tour details, runs the input loop for
 * the tour window, and checks whether the selected card can be used on the chip under the cursor.
 * drawWorkEnd picks its layout from workEndExeNum_: the result view, with point counters that rise
 * and bonus badges, or one of two level-up pages. drawTourDetails and proTourDetails share
 * arrayPos_, tourList and proTourDetailsFocus_. The draw method shows the tour entry whose
 * position matches the chip at the cursor, or its parent panel if it has one. The process method
 * toggles between two buttons and, when YES is confirmed, removes that entry and clears the chip's
 * tour fields. proTourDetails is a three-stage state machine that resets itself and returns true
 * when the window should close.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using mySystem.ui;
using appli.surface;
using appli.objectBase;
using appli.script;
using mySystem.lib.counter;
using mySystem.lib.geom;
using appli.resource;

namespace appli.resource{
	//=========================================================================
	//=========================================================================
	//=========================================================================
	public partial class FieldMapManager
	{
		//▼▼▼▼▼ 工事が完了した工事中サロン
		private void drawWorkEnd(Graphics g)
		{
			// The result view is drawn in both the animation stage and the confirm stage; only the
			// confirm stage adds the cursor.
			if(workEndExeNum_ == WORK_END_PRO_ANIME || workEndExeNum_ == WORK_END_PRO_SELECT)
			{
				int drawPos_x = 232;
				int drawPos_y = 156;

				string str;
				// When workEndType_ is 0, the title is the finished work's name; any other value
				// uses the name of the card the player is using.
				if(workEndType_ == 0) {
					str = ap_.workList[workEndChipFocus_].workName + "完毕";
				} else {
					str = ap_.cardList[ap_.player.useCardTypeFocus_].name + "使用了";
				}
				// drawWindow returns the window origin. Setting it as the offset makes every
				// coordinate that follows relative to the window until the offset is reset at the
				// end.
				int[] winOffsetPos = AppData.drawWindow(g, -1, str, drawPos_x, drawPos_y, 1, null);
				gc_.setOffsetPos(winOffsetPos[0], winOffsetPos[1]);

				AppData.drawBox(g, 6, 26, 219, 104);
				MapChip2 mapChip = mapData[workEndArrayPos_.y][workEndArrayPos_.x];
				mapChip.draw(g, 17, 53);

				// The blink state is read once per frame, so the connect bonus and the big-bonus
				// badge flash in step.
				bool blinkFlag = workLvAnimeBlink_.countType2();
				if(workEndConnectAddFlag_ == AppData.YES && blinkFlag == true) {
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
					string str1 = " +"+workEndConnectAddRatio_+"%";
					// The 52-pixel icon and the text width are centred as one unit inside a
					// 110-pixel span that starts at x 8.
					int[] size = MyCanvas.getAnchorPos(52+gc_.getFont().stringWidth(str1),0,8,32,110,0,MyCanvas.ANCHOR_WIDTH_CENTER);
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_WORK_END), size[0], size[1], 0,0,52,14);
					gc_.drawString(g, str1, size[0]+52, size[1]+12+1);
				}
				// Type 1 draws a 14-pixel-high badge at y 81. Type 2 draws a 28-pixel-high badge
				// from the same sheet, 7 pixels higher, so both share a centre.
				if(workEndBigBonusType != 0 && blinkFlag == true) {
					if(workEndBigBonusType == 1) {
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_WORK_END), 30, 81, 0,42,54,14);
					}
					if(workEndBigBonusType == 2) {
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_WORK_END), 30, 74, 0,42,54,28);
					}
				}

				// Four happy workers are drawn 32 pixels apart from x 63, all on row 108.
				for(var i = 0; i < 4; i++) {
					workerHappy_.drawAnime(g, ap_.getCommonImg(),
						  AppData.workerAnime[AppData.WORKER_ANIME_HAPPY],
						  63+32*i,27*4);
				}

				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawAnchorString(g, ap_.panelEventList[mapChip.getEventType()].panelName[mapChip.getLv()],
					123,45,80,0,MyCanvas.ANCHOR_WIDTH_CENTER);

				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
				gc_.drawString(g, AppData.STRTBL[AppData.STR_NINKI] ,117,66);
				gc_.drawString(g, AppData.STRTBL[AppData.STR_KANKYOU] ,117,82);
				gc_.drawString(g, AppData.STRTBL[AppData.STR_CHIMEIDO] ,117,98);

				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				// While workEndAnimeCount_[i]/10 is still positive, only the original value is
				// shown. Once it reaches zero or below, the added points are included. Example:
				// original 12, added 3 and count 25 shows 12; count 5 shows 15.
				for(var i = 0; i < workEndOrgPoint_.Length; i++) {
					var count = 0;
					if(workEndAnimeCount_[i] / 10 <= 0) {
						count = workEndAddPoint_[i];
					}
					gc_.drawAnchorString(g, ""+(workEndOrgPoint_[i]+count),182,66+16*i,5*4,0,MyCanvas.ANCHOR_WIDTH_CENTER);
				}
				// Only positive additions get a label. Each label is clipped to an 18x13 box, so
				// it slides up into view as the count falls.
				for(var i = 0; i < workEndAddPoint_.Length; i++) {
					if(0 < workEndAddPoint_[i]) {
						gc_.setClip(g, 203, 54+16*i, 18, 13);
						var nbStr = string.Empty;
						if(workEndAddPoint_[i] < 0) {
							nbStr = "-" + workEndAddPoint_[i];
							gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
						} else {
							nbStr = "+" + workEndAddPoint_[i];
							gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
						}
						// Dividing by 10 gives the label's pixel drop below its row, clamped at 0
						// so it settles there. Count 35 draws the label 3 pixels low.
						int upValue = workEndAnimeCount_[i] / 10;
						if(upValue < 0) {
							upValue = 0;
						}
						gc_.drawString(g, nbStr, 203, 66+upValue+16*i);
						// Restores the full draw area after each clipped label, so later drawing
						// is not clipped.
						MyCanvas.setDefDrawArea(g);
					}
				}

				//カーソル
				if(workEndExeNum_ == WORK_END_PRO_SELECT) {
					gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
					gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
					// The cursor box sits just above the window's bottom edge, centred across
					// drawPos_x.
					int[] size = MyCanvas.getAnchorPos(38,14,0, drawPos_y-16-2+1-1-3+1,
						drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);
					gc_.fillRect(g,size[0],size[1],38, 14);

					AppData.drawFingerSelectArrow(g, AppData.ANGLE_LEFT, true, 130, 138);
				}
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_KETTEI],0,
					drawPos_y-3-2-3,
					drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);

				// Resetting the offset returns later drawing to screen coordinates.
				gc_.setOffsetPos(0, 0);
			}
			else if(workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_1 ||
				workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_2)
			{
				int drawPos_x = 200;
				int drawPos_y = 170;

				//背景オブジェクト
				int[] winOffsetPos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL,
					AppData.STRTBL[AppData.STR_LEVELUP], drawPos_x, drawPos_y, 0, null);
				gc_.setOffsetPos(winOffsetPos[0], winOffsetPos[1]);

				// This is a raw Graphics call, so the draw offset is added by hand. The 240x480
				// source region is shrunk into 180x80.
				g.drawScaledImage(ap_.getMapImg(50), 10+MyCanvas.drawOffsetPos_x, 32+MyCanvas.drawOffsetPos_y, 180, 80,
					0,0,240*1,480*1);
				gc_.setColor(g,121, 151, 183);
				gc_.drawRect(g, 10, 32, 180, 80);


				bool blink = workLvAnimeBlinkCount_.countType2();

				MapChip2 mapChip = mapData[workEndArrayPos_.y][workEndArrayPos_.x];
				mapChip.draw(g, 59, 59);

				if(blink == true) {
					gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 75, 38,1, 121,54,13);
				}
				// workLvAnimeCount_ is capped here at 52, the full height of the text clip below.
				// Once it is capped, the small continue marker starts blinking.
				if(52 < workLvAnimeCount_) {
					workLvAnimeCount_ = 52;
					if(blink == true) {
						gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 183, 159, 168, 50, 6, 3);
					}
				}
				// The text area is revealed from the top down as workLvAnimeCount_ grows.
				gc_.setClip(g, 8, 113, 185, workLvAnimeCount_);
				if(workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_1) {
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_LEVEL_GA_AGARI],0,128,drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);
					String str = ap_.panelEventList[mapChip.getEventType()].panelName[mapChip.getLv()];
					// The name is drawn in red between black brackets. The bracketed width centres
					// the whole string, and the single-bracket width places the name and the
					// closing bracket.
					int allWidth = gc_.getFont().stringWidth("「"+str+"」");
					int bracketWidth = gc_.getFont().stringWidth("「");
					int[] pos = MyCanvas.getAnchorPos(allWidth,0,0,144,drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);
					gc_.drawString(g, "「", pos[0], pos[1]);
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
					gc_.drawString(g, str, pos[0]+bracketWidth, pos[1]);
					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
					gc_.drawString(g, "」", pos[0]+allWidth-bracketWidth, pos[1]);

					gc_.drawAnchorString(g,
						AppData.STRTBL[AppData.STR_NI_NARIMASITA],
						0,160,
						drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);
				}

				if(workEndExeNum_ == WORK_END_PRO_LV_UP_PAGE_2) {
					// Messages are collected first, so each present one takes the next 16-pixel
					// row with no gap.
					var outputList = new List<object>();
					if(workEndNewHarvest_ == AppData.YES) { //新しい収穫量が発生か？
						if(workEndLvUpWorkPoint_ != 0) {
							outputList.Add("资材的收获量  "+
								workEndLvUpWorkPoint_+"上升");
						}
						if(workEndLvUpFoodPoint_ != 0) {
							outputList.Add("饵料的收获量  "+
								workEndLvUpFoodPoint_+"上升");
						}
					}
					if(workEndNewOpenWork_ == AppData.YES) { //新しい工事か？
						outputList.Add("改良工事的种类增加了");
					}

					gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
					for(var i = 0; i < outputList.Count; i++) {
						var str = (string)outputList[i];
						gc_.drawAnchorString(g, str,
							0,134+16*i,
							drawPos_x,0,MyCanvas.ANCHOR_WIDTH_CENTER);
					}
				}
				MyCanvas.setDefDrawArea(g);
				gc_.setOffsetPos(0, 0);
			}
			GameView.addTouch(2);
		}
		//▲▲▲▲▲


		//▼▼▼▼▼ ツアー情報
		private void drawTourDetails(Graphics g)
		{
			var drawPos_x = 231;
			var drawPos_y = 155;

			// A chip that belongs to a larger panel is looked up through its parent, so its anchor
			// position is compared with the tour entries.
			MapChip2 mapChip = getParentPanel(arrayPos_.x, arrayPos_.y);
			if(mapChip == null) {
				mapChip = getMapChip(arrayPos_.x, arrayPos_.y);
			}
			int[] tour = null;
			// Tour entries are int arrays indexed by the TOUR_INFO constants. If several match,
			// the last one is kept.
			for(int i = 0; i < tourList.Count; i++) {
				int[] temp = (int[])tourList[i];
				if(temp[TOUR_INFO_POS_X] == mapChip.Apos.x &&
					temp[TOUR_INFO_POS_Y] == mapChip.Apos.y) {
					tour = temp;
				}
			}

			int[] winOffsetPos = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL,
				ap_.tourList[tour[TOUR_INFO_ID]].name,
				drawPos_x, drawPos_y, 1, null);
			gc_.setOffsetPos(winOffsetPos[0], winOffsetPos[1]);

			mapChip.draw(g, 15, 43);

			// The labels come from one comma-separated string. values holds sightseeing, nature,
			// popularity and price in the same order and is indexed by the label count.
			string[] labels = MyCanvas.split(AppData.STRTBL[AppData.STR_TOUR_DETAILS], ",");
			string[] values = new string[]{
				(""+mapChip.defParamSightseeing),
				(""+mapChip.defParamNature),
				(""+mapChip.defPramaPopular),
				(""+MyCanvas.commaSeparate(tour[TOUR_INFO_PRICE])+AppData.STRTBL[AppData.STR_YEN])
			};
			for(var i = 0; i < labels.Length; i++) {
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
				gc_.drawAnchorString(g, labels[i], 112, 43+i*16,
					38, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
				gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
				gc_.drawAnchorString(g, values[i], 160,
					43+i*16, (4*16), 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			}

			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
			gc_.drawString(g, AppData.STRTBL[AppData.STR_SYUURYOU_BI], 58, 111);//終了日
			gc_.drawString(g, AppData.STRTBL[AppData.STR_RAIKYAKUSU], 58, 126);//来客数

			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			// The open time counts weeks, with 4 weeks per month and 48 per year, and each part is
			// shown 1-based. Example: op 53 gives year 53/48+1 = 2, month 13-12+1 = 2, week 53%4+1
			// = 2.
			int op = tour[TOUR_OPEN_TIME];
			int year = op/48+1;
			int month = op/4-op/48*12+1;
			int week = op%4+1;
			gc_.drawAnchorString(g, (""+year+AppData.STRTBL[AppData.STR_YEAR]+""+month+AppData.STRTBL[AppData.STR_MONTH]+""+week+AppData.STRTBL[AppData.STR_WEEK]), 113, 110,
				39*2, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
			gc_.drawAnchorString(g, MyCanvas.commaSeparate(tour[TOUR_INFO_GUEST])+"人", 113, 126,
				78, 0, MyCanvas.ANCHOR_WIDTH_CENTER);


			//・カーソル
			gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
			// With focus on YES, the highlight is widened to fit the end-tour label; otherwise it
			// is a fixed 40-pixel box.
			if(this.proTourDetailsFocus_ == AppData.YES) {
				gc_.fillRect(g, 77+this.proTourDetailsFocus_*48-20+3+4,
					drawPos_y-16-1,
					4+gc_.getFont().stringWidth(AppData.STRTBL[AppData.STR_TOUR_SYUURYOU])+4, 14);
			} else {
				gc_.fillRect(g, 77+this.proTourDetailsFocus_*48-2-2,
					drawPos_y-16-1,
					40, 14);
			}

			//フォーカス位置四角
			for(var i = 0; i < 2; i++) {
				// drawOffsetPos is added because touch areas use screen coordinates. The two
				// buttons are 48 pixels apart, and each touch value is 131072 ORed with the button
				// index.
				int drawArea_x = MyCanvas.drawOffsetPos_x+77+i*48-20+3+4+8;
				int drawArea_y = MyCanvas.drawOffsetPos_y+drawPos_y-16-1;
				//マウスイベント追加
				GameView.addTouch(g, 2, drawArea_x, drawArea_y, 38, 14, 
					131072 | i);
			}

			gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
			gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_TOUR_SYUURYOU_TOZIRU], 0,
				drawPos_y-3-2, drawPos_x, 0, MyCanvas.ANCHOR_WIDTH_CENTER);

			gc_.setOffsetPos(0, 0);
		}

		//ツアー詳細画面
		private bool proTourDetails()
		{
			// Every opening starts with focus on NO.
			if(proTourDetailsExeNum_ == IN_PROCESS_INIT) {
				proTourDetailsFocus_ = AppData.NO;
				proTourDetailsExeNum_ = IN_PROCESS_RUN;
			}

			if(proTourDetailsExeNum_ == IN_PROCESS_RUN) {
				gc_.setSoftLabel(string.Empty, AppData.STRTBL[AppData.STR_MODORU]);

				//キャンセル
				if(gc_.getKeyD(MyCanvas.KEY_SOFT_2) == true) {
					// Soft key 2 closes the window without changing any tour.
					proTourDetailsExeNum_ = IN_PROCESS_END;
				} else {
					// There are only two buttons, so left and right both just flip the focus.
					if(gc_.getKeyDtoA(MyCanvas.KEY_LEFT) == true ||
						gc_.getKeyDtoA(MyCanvas.KEY_RIGHT) == true) {
						if(proTourDetailsFocus_ == AppData.YES) {
							proTourDetailsFocus_ = AppData.NO;
						} else {
							proTourDetailsFocus_ = AppData.YES;
						}
					}

					//終了
					if(gc_.getKeyD(MyCanvas.KEY_SELECT) == true) {
						// Confirming on YES ends the tour: matching entries leave tourList, and
						// the chip's stay flag, tour flag, focus and parade list are cleared.
						// Confirming on NO only closes.
						if(proTourDetailsFocus_ == AppData.YES) {
							//+++ツアー削除
							MapChip2 mapChip = getParentPanel(arrayPos_.x, arrayPos_.y);
							if(mapChip == null) {
								mapChip = getMapChip(arrayPos_.x, arrayPos_.y);
							}
							for(var i = 0; i < tourList.Count; i++) {
								int[] temp = (int[])tourList[i];
								if(temp[TOUR_INFO_POS_X] == mapChip.Apos.x &&
									temp[TOUR_INFO_POS_Y] == mapChip.Apos.y) {
									tourList.Remove(temp);
								}
							}

							mapChip.tourStayNow = AppData.NO;
							mapChip.tourFlag = AppData.NO;//ツアーフラグ
							mapChip.tourFocus = AppData.ERR_NUM;
							mapChip.tourParadeHumanList = 0;//ツアーキャラクタリスト
						}
						proTourDetailsExeNum_ = IN_PROCESS_END;
					}
				}
			}

			if(proTourDetailsExeNum_ == IN_PROCESS_END) {
				// Going back to init lets the next opening start fresh; returning true tells the
				// caller to close.
				proTourDetailsExeNum_ = IN_PROCESS_INIT;
				proTourDetailsFocus_ = AppData.NO;
				return true;
			}

			return false;
		}

		//▲▲▲▲▲


		private bool currentChipIsCardUsable() {
			// Returns true only when the card the player is using may be played on the chip at
			// arrayPos_. A missing chip returns false.
			var mapChip = getMapChip();
			if(mapChip == null) {
				return false;
			}
			var beginList = new List<object>();
			// searchConnectChip collects the chips that share the connectID. initSearchFlag must
			// follow, so visited marks do not leak into the next search.
			searchConnectChip(beginList, mapChip.connectID, arrayPos_.x, arrayPos_.y);
			initSearchFlag();

			var tourNo = 0;
			for(var i = 0; i < beginList.Count; i++) {
				MapChip2 mapChipWork = (MapChip2)beginList[i];
				if(mapChipWork.tourFlag == AppData.YES) {
					tourNo++;
				}
			}

			// A chip under construction, or any chip in its connected group that carries a tour,
			// rejects every card.
			if(mapChip.workFocus != AppData.ERR_NUM) {
				return false;
			}

			if(tourNo != 0 || mapChip.tourFlag == AppData.YES) {
				return false;
			}

			// Cards other than connect cards work on ground and fishing areas. Destroy and
			// un-connect cards also work on hotels, and destroy cards also work on info offices.
			if(ap_.cardList[ap_.player.useCardTypeFocus_].defType != CardList.TYPE_CONNECT) {
				var type = ap_.cardList[ap_.player.useCardTypeFocus_].defType;
				if(mapChip.defType == MapChip2.DEF_TYPE_GROUND || mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA ||
					((type == CardList.TYPE_DESTROY || type == CardList.TYPE_UN_CONNECT)
								&& mapChip.defType == MapChip2.DEF_TYPE_HOTEL) ||
							(type == CardList.TYPE_DESTROY && mapChip.defType == MapChip2.DEF_TYPE_INFO_OFFICE))
				{
					var changeChange = ap_.cardList[ap_.player.useCardTypeFocus_].changeAfter;
					// A card whose changeAfter is 21 is refused unless the chip's event type is 0
					// or 1.
					if(changeChange == 21 && mapChip.getEventType() != 0 && mapChip.getEventType() != 1) { //工事中サロン
						return false;
					}
					return true;
				} else {
					return false;
				}
			} else {
				// A connect card needs a chip that is not a road and is not event type 21. The
				// group found around it must have fewer than 4 chips.
				if(mapChip.defType != MapChip2.DEF_TYPE_ROAD) {
					if(mapChip.getEventType() == 21) {
						return false;
					} else {
						var conectList = new List<object>();
						searchConnectChip(conectList, getMapChip(arrayPos_.x, arrayPos_.y).
							connectID, arrayPos_.x, arrayPos_.y);
						initSearchFlag();
						if(conectList.Count < 4) { //どこにも隣接していないのでグリーン
							return true;
						} else { //隣接していてくっつけられないのでレッド
							return false;
						}
					}
				} else {
				    return false;
				}
			}
		}

	}
}
