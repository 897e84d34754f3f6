/*
 * Handles the map view's camera, zoom, touch input and cell picking, plus two side tasks: spawning
 * pick-up vehicles and writing ending data into the settings. Touch events enter through
 * onTouchCamera, which turns screen coordinates into world coordinates using camX_/camY_ and
 * scale_ (a percentage) and then moves the camera or cursor, zooms through setScale, or grabs a
 * map chip through startCatch2. Cell lookups go through getCellLocation, which returns one shared
 * buffer, so callers read the values out before the next lookup. getTouchValue and setTouchValue
 * route tagged integer values to focus fields, settings or menu actions.
 */
using System;
using System.Collections.Generic;
using Random = System.Random;
using UnityEngine;
using mySystem.lib.geom;
using mySystem.surface;
using mySystem.ui;
using appli.obj;
using appli.script;
using bririlin;
using bririlin.unity.math;
using form;

namespace appli.resource
{
	public partial class FieldMapManager
	{
		/** 駅からの凱旋の処理。車、電車の発生チェック */
		private void  receiveVehicle ()
		{
			// Scans humans in SCR_GO_HOME_PARADE to see whether any of them are waiting for a car
			// or for a train.
			bool isRecieveCar = false;
			bool isRecieveTrain = false;
			for (int i = 0; i < humans_.Count; i++) {
				Human h = (Human)humans_ [i];
				if ((h.scriptState_ == Human.SCR_GO_HOME_PARADE)) {
					if (h.vehicleType_ == Vehicle.TYPE_TRAIN) {
						isRecieveTrain = true;
					}
					
					if (h.vehicleType_ == Vehicle.TYPE_CAR) {
						isRecieveCar = true;
					}
				}
			}
			
			// Counts only vehicles not in returnHomeMode, so a vehicle already heading home does
			// not stop a new one from spawning.
			int carMax = 0;
			int trainMax = 0;
			for (int i = 0; i < trains_.Count; i++) {
				Vehicle v = (Vehicle)trains_ [i];
				if (v.returnHomeMode == false) {
					
					if (v.type == Vehicle.TYPE_CAR) {
						carMax++;
					}
					
					if (v.type == Vehicle.TYPE_TRAIN) {
						trainMax++;
					}
				}
			}
			
			// At most one car and one train are added per call, and only when a human is waiting
			// and no outgoing vehicle of that type exists.
			if (isRecieveCar && carMax <= 0) {
				if (AppData.DEBUG_PRINT) {
					Console.WriteLine("迎え:車");
				}
				Vector2D v2d = vehicleCreatePos(Vehicle.TYPE_CAR, AppData.ANGLE_TOP);
				this.trains_.Add(new Vehicle(Vehicle.TYPE_CAR, Vehicle.IMG_CAR_NORMAL_1, 
					null, AppData.ANGLE_TOP, v2d.x, v2d.y));
			}
			
			if (isRecieveTrain && trainMax <= 0) {
				if (AppData.DEBUG_PRINT) {
					Console.WriteLine("迎接:电车");
				}
				Vector2D v2d = vehicleCreatePos(Vehicle.TYPE_TRAIN, AppData.ANGLE_TOP);
				this.trains_.Add(new Vehicle(Vehicle.TYPE_TRAIN, Vehicle.IMG_TRAIN_1, 
					null, AppData.ANGLE_TOP, v2d.x, v2d.y));
			}
		}
		
		/** スケール可能範囲を取得 */
		private int [] getScaleRange ()
		{
			// The same array is returned on every call, so the next call overwrites what an
			// earlier caller holds.
			getScaleRange_tmp [0] = getScaleMin ();
			getScaleRange_tmp [1] = getScaleMax ();
			return getScaleRange_tmp;
		}
		
		/** スケール値を設定 */
		private void  setScale (int scale)
		{
			// The scale is clamped first, so an out-of-range request can still end up equal to the
			// current scale and return early.
			int [] range = getScaleRange ();
			scale = AppData.clamp(scale, range[0], range[1]);
			if (scale == this.scale_) {
				return ;
			}

			/** 元の視野サイズ横幅 */
			int width = this.getGameWidth ();
			/** 元の視野サイズ高さ */
			int height = this.getGameHeight ();
			
			// Moves the camera by half the change in view size so the centre stays put: if the
			// view shrinks from 400 to 200 units wide, camX_ grows by 100.
			this.scale_ = scale;

			/* ズーム位置調整 転置のズレ調整のため変更 */
			this.setCameraPosition (this.camX_ - ((this.getGameWidth () - width) / 2), this.camY_ - ((this.getGameHeight () - height) / 2));
		}
		
		private int getScaleMin ()
		{
			// A wider view gets a higher minimum zoom: 75 instead of 60.
			if (view_.getGameWidth () > 240) {
				return 75;
			}
			return 60;
		}
		
		private int getScaleMax ()
		{
			return 200;
		}
		
		/** ゲーム内視野横幅を取得 */
		public int getGameWidth ()
		{
			// scale_ is a percentage, so a view width minus VIEW_X of 300 at scale 150 gives
			// 300*100/150 = 200 world units.
			return (view_.getGameWidth () - FieldMapManager.VIEW_X) * 100 / this.scale_;
		}
		
		/** ゲーム内視野高さを取得 */
		public int getGameHeight ()
		{
			return (view_.getGameHeight () - FieldMapManager.VIEW_Y) * 100 / this.scale_;
		}
		
		public int getTouchValue (int type, int index)
		{
			// Clears the low 16 bits so only the category is matched: 0x20005 becomes 0x20000.
			type &= ~( 0xffff);
			switch (type) {
			case 0x20000:
				if (this.ap_.menuState == AppData.MENU_MAIN_SELECT) {
					// In the main select menu, indexes below 1000 read the main menu focus and all
					// others read the sub-menu focus.
					if (index < 1000) {
						return this.ap_.menuMainFocus_;
					}
					
					return this.ap_.subMenuFocus_;
				}
				
				return this.select_;
			
			case 0x40000:
				// The fish-change focus is returned only while a fish-change command is selected
				// and its state is select or init; any other case gives 0.
				if (this.ap_.menuState == AppData.MENU_INFO_FISHING_HISTORY) {
					return this.ap_.fishHistoryWorkFocus_;
				} else if (this.selectMapCommand_ != null && this.selectMapCommand_ [this.selectMapChipFocus_] [0] == COMMAND_CHANGE_FISH) {
					if (this.fishChangeExeNum_ == FISH_CHANGE_SELECT || this.fishChangeExeNum_ == FISH_CHANGE_INIT) {
						return this.fishChangeWorkFocus_;
					}
				}
				
				return 0;
			
			case 0x10000:
				return 0;
			
			case 0xD0000:
				// Returns 1 while the mini menu is shown.
				return this.hideMiniMenu_ ? 0 : 1;
			
			case 0xE0000:
				return this.miniMenuSelect_;
			
			default:
				// Categories not handled here are passed to the game form.
				return ((MyFormBase)this.ap_.frmGame_).getTouchValue(type, index);
			
			}
		}
		
		public void  setTouchValue (int type, int value)
		{
			// Uses the same category masking as getTouchValue.
			type &= ~( 0xffff);
			switch (type) {
			case 0x20000:
				if (this.ap_.menuState == AppData.MENU_MAIN_SELECT) {
					if (value < 1000) {
						this.ap_.menuMainFocus_ = value;
					} else {
						// Values of 1000 and above go to the sub-menu with 1000 removed, so 1003
						// sets subMenuFocus_ to 3.
						this.ap_.subMenuFocus_ = value - 1000;
					}
				} else {
					this.select_ = value;
				}
				break;
			
			case 0x40000:
				if (this.ap_.menuState == AppData.MENU_INFO_FISHING_HISTORY) {
					this.ap_.fishHistoryWorkFocus_ = value;
				} else if (this.selectMapCommand_ != null && this.selectMapCommand_ [this.selectMapChipFocus_] [0] == COMMAND_CHANGE_FISH) {
					if (this.fishChangeExeNum_ == FISH_CHANGE_SELECT || this.fishChangeExeNum_ == FISH_CHANGE_INIT) {
						this.fishChangeWorkFocus_ = value;
					}
				}
				break;
			
			case 0x10000:
				// Sends a one-bit key mask: value 3 clicks mask 8.
				gc_.keyClick(1 << value);
				break;

			case 0x70000:
				// These categories write the value straight into a system setting slot.
				this.ap_.systemSettingInfo_ [AppData.SYSTEM_GAME_SPEED] = value;
				break;
			
			case 0x80000:
				this.ap_.systemSettingInfo_ [AppData.SYSTEM_BGM_VOLUME] = value;
				break;
			
			case 0x90000:
				this.ap_.systemSettingInfo_ [AppData.SYSTEM_SE_VOLUME] = value;
				break;
			
			case 0xC0000:
				this.ap_.systemSettingInfo_ [AppData.SYSTEM_USE_VIB] = value;
				break;
			
			case 0xD0000:
				// A value of 0 hides the mini menu, and the frame counter is reset either way.
				this.hideMiniMenu_ = value == 0 ? true : false;
				this.miniMenuFrame_ = 0;
				break;
			
			case 0xE0000:
				this.miniMenuSelect_ = value;
				this.apdat_.menuMainFocus_ = value;
				// The menu list is rebuilt before the mode switch and before openMenu and
				// onSelectMenu run.
				this.ap_.menuExeList = this.ap_.createMenuExeList ();
				this.proExeNum_ = PRO_MENU_MODE;
				this.apdat_.openMenu ();
				this.apdat_.onSelectMenu ();
				break;
			
			default:
				((MyFormBase)this.ap_.frmGame_).setTouchValue(type, value);
				break;
			
			}
		}

		public void  onTouchCamera (int type, int v, TouchEvent e)
		{
			TouchComponent c = e.component;
			int [] point = null;
			// Converts the touch point to world coordinates; below, y gets a scale-dependent
			// offset.
			int x = this.camX_ + (e.x * 100 / this.scale_);
			int y = this.camY_ + (e.y * 100 / this.scale_);
			// Example: with min 60 and scale 80, plus is 100 - 20*100/40 = 50, so y drops by 7;
			// with max 200 and scale 150, plus is 50 and y rises by 5.
			if (scale_ < 100) {
				int min = this.getScaleMin ();
				int widthRange = 100 - min;
				int plus = 100 - ((scale_ - min) * 100 / widthRange);
				
				y -= (14 * plus / 100);
			} else if (scale_ > 100) {
				int max = this.getScaleMax ();
				int widthRange = max - 100;
				int plus = 100 - ((max - scale_) * 100 / widthRange);
				
				y += (10 * plus / 100);
			}

			// Drag deltas are scaled into world units the same way as positions.
			float dragX = (e.dx * 100 / this.scale_);
			float dragY = (e.dy * 100 / this.scale_);
			this.dragX_ = (int)dragX;
			this.dragY_ = (int)dragY;
			switch (type) {
			case 0:
				// Case 0 resets drag history and speed and locks movement until the finger leaves
				// a 4-pixel box around the down point.
				this.touchCameraPoint_.Clear ();
				touchCameraSpeed_.Set (0, 0, 0);
				this.touchDragCamera_ = true;
				this.touchBuildDrag_ = false;
				this.cursorInvisibleCount_ = 0;
				this.buildDownX_ = e.x;
				this.buildDownY_ = e.y;

				this.isBuildTrack_ = false;
				this.buildLock_ = true;
				this.touchBuildDragFrame_ = 0;
				if (this.proExeNum_ == PRO_MAP_SELECT) {
					this.cursorX_ = x;
					this.cursorY_ = y;
					touchCursorRevision_ = true;
				} else if (this.proExeNum_ == PRO_USE_CARD_MODE || this.proExeNum_ == PRO_WORK_SELECT || this.proExeNum_ == PRO_CREATE_TOUR) {
					this.touchBuildDrag_ = false;
					// xi and yi are read out before getBuildRoadLastLocation runs, because that
					// call overwrites the shared buffer behind location.
					int [] location = this.getCellLocation(x, y);
					int xi = location [0];
					int yi = location [1];
					location = this.getBuildRoadLastLocation();
					if ((xi == location [0] && yi == location [1]) ||
						this.checkTouchCell(location [0], location [1], x, y) == true) {
						/* 最後のマスを押している */
						this.touchBuildDrag_ = true;
						this.touchDragCamera_ = false;
					}
				}
				break;
			

			case 8:
				// Moves inside 4 screen pixels of the down point are ignored until one move goes
				// past them.
				if (this.buildLock_ == true && (Math.Abs (this.buildDownX_ - e.x) < 4) && (Math.Abs (this.buildDownY_ - e.y) < 4)) {
					break;
				}
				
				this.buildLock_ = false;
				if (this.touchDragCamera_) {
					if(touchCursorRevision_){
						this.setCursor (this.camX_ + (this.getGameWidth () / 2), this.camY_ + (this.getGameHeight () / 2));
						touchCursorRevision_ = false;
					}
					// A move larger than 25 world units in one step sets touchSkip_.
					if(dragX*dragX + dragY*dragY > 25*25){
						touchSkip_ = true;
					}
					this.cursorInvisibleCount_ = 32;
					if (this.proExeNum_ == PRO_USE_CARD_MODE || this.proExeNum_ == PRO_WORK_SELECT || this.proExeNum_ == PRO_CREATE_TOUR) {
						// In card, work and tour modes a drag moves the cursor; in other modes it
						// moves the camera.
						this.setCursor (this.cursorX_ - dragX_, this.cursorY_ - dragY_);
					} else {
						this.setCameraPosition (this.camX_ - dragX_, this.camY_ - dragY_ );
					}
				}
				
				if (this.touchBuildDrag_) {
					this.cursorX_ = x;
					this.cursorY_ = y;
					touchCursorRevision_ = true;
				}
				
				if (this.proExeNum_ == PRO_USE_CARD_MODE || this.proExeNum_ == PRO_WORK_SELECT || this.proExeNum_ == PRO_CREATE_TOUR) {
					this.cursorInvisibleCount_ = 0;
				}
				
				point = null;
				// Keeps at most 5 recent drag deltas with the newest at index 0; when the list is
				// full, the array of the oldest entry is reused for the new one.
				if (this.touchCameraPoint_.Count < 5) {
					point = new int [] {dragX_, dragY_};
				} else {
					point = this.touchCameraPoint_ [this.touchCameraPoint_.Count - 1];
					point [0] = dragX_;
					point [1] = dragY_;
					this.touchCameraPoint_.RemoveAt (this.touchCameraPoint_.Count - 1);
				}
				
				this.touchCameraPoint_.Insert (0, point);
				break;

			case 5:
				// Case 5 acts only when no move got past the drag lock, because moves past it
				// always add a history entry.
				if (this.touchCameraPoint_.Count == 0) {
					if (this.proExeNum_ == PRO_MAP_SELECT) {
						if (this.focus_ == null) {
							/** カーソルにあわせる */
							this.canvas_.keyClick (MyCanvas.KEY_SELECT);
						}
					}
					
					if (this.touchBuildDrag_) {
						this.canvas_.keyClick (MyCanvas.KEY_SELECT);
						if (this.proExeNum_ == PRO_USE_CARD_MODE || this.proExeNum_ == PRO_WORK_SELECT || this.proExeNum_ == PRO_CREATE_TOUR) {
							int [] cellLocation = this.getCurCellLocation ();
						}
					} else if (this.proExeNum_ == PRO_MAP_SELECT || this.proExeNum_ == PRO_USE_CARD_MODE || this.proExeNum_ == PRO_WORK_SELECT || this.proExeNum_ == PRO_CREATE_TOUR) {
						// Positions are recomputed here without the zoom offset on y.
						x = this.camX_ + (e.x * 100 / this.scale_);
						y = this.camY_ + (e.y * 100 / this.scale_);
						int [] location = this.getCellLocation (x, y);
						if (this.checkLot (location [0], location [1]) == false) {
							break;
						}
						// The cursor is centred before startCatch2, which records it as the catch
						// start position.
						this.cursorX_ = this.camX_ + (this.getGameWidth () / 2);
						this.cursorY_ = this.camY_ + (this.getGameHeight () / 2);
						this.startCatch2 (this.mapData [location [1]] [location [0]]);
					}
				}
				break;

			case 1:
				// On release the speed is the difference between this delta and the newest stored
				// one, with y kept at 0.
				if (this.touchCameraPoint_.Count > 0 && this.touchDragCamera_) {
					point = this.touchCameraPoint_ [0];
					touchCameraSpeed_.Set (dragX_ - point [0], 0, dragY_ - point [1]);
					touchCameraDecimal_.Set (0, 0, 0);
				}
				this.touchDragCamera_ = false;
				break;
			

			case 12:
				this.touchBuildDrag_ = false;
				// The pinch value may go PINCH_SACLE_PADDING past the maximum; above 100 that
				// padding is taken off again, so every value from 100 to 100 plus the padding
				// gives scale 100.
				this.pinchScaleValue_ = AppData.clamp(this.pinchScaleValue_ + e.pinch, this.getScaleMin (), this.getScaleMax () + FieldMapManager.PINCH_SACLE_PADDING);
				int scale = this.pinchScaleValue_;
				if (scale > 100) {
					scale = AppData.clampMin(scale - PINCH_SACLE_PADDING, 100);
				}
				this.setScale (scale);
				this.touchDragCamera_ = false;
				break;
			
			}
		}
		
		/** カーソルが指定してるセル番号＆セル座標を取得 */
		private int [] getCurCellLocation ()
		{
			// Copies the result into its own buffer, which is also reused on every call.
			int [] location = this.getCellLocation(this.cursorX_, this.cursorY_);
			this.getCurCellLocation_tmp [0] = location [0];
			this.getCurCellLocation_tmp [1] = location [1];
			return this.getCurCellLocation_tmp;
		}

		/** 座標を指定して指定してるセル番号＆セル座標を取得 */
		private int [] getCellLocation (int x, int y)
		{
			int [] location = this.apdat_.getCellLocation(x, y);
			int xi = location [0];
			int yi = location [1];
			// Tries the offsets in CHECK in order; the first neighbour whose chip height moves the
			// hit onto a different cell wins.
			for (int i = 0; i < FieldMapManager.CHECK.Length; i++) {
				/* 上にマップチップがあったら上に持っていく */
				int upXi = xi + FieldMapManager.CHECK [i] [0];
				int upYi = yi + FieldMapManager.CHECK [i] [1];
				if (!this.checkLot (upXi, upYi)) {
					continue;
				}
				// Looks up the point again with y shifted by the neighbour chip's height.
				location = this.apdat_.getCellLocation(x, y + this.mapData [upYi] [upXi].getHeight ());
				if (location [0] != xi || location [1] != yi) {
					xi = location [0];
					yi = location [1];
					break;
				}
			}
			
			// Returns a shared buffer that the next call overwrites.
			this.getCellLocation_tmp [0] = xi;
			this.getCellLocation_tmp [1] = yi;
			return this.getCellLocation_tmp;
		}
		
		public List<object> getBuildRoadList ()
		{
			/** カーソルが指しているセル番号＆セル座標 */
			int [] cur = this.getCurCellLocation();
			List<object> rtn = new List<object> ();
			return rtn;
		}
		
		/** 一番最後に掴んでいた座標からセル番号＆座標を取得 */
		public int [] getBuildRoadLastLocation ()
		{
			/** カーソルが指しているセル番号＆セル座標 */
			int [] last;
			List<object> list = this.getBuildRoadList();
			// With an empty list the cursor's cell is used.
			if (list.Count == 0) {
				last = this.getCurCellLocation();
			} else {
				last = (int [])list [list.Count - 1];
			}
			
			return last;
		}
		
		/** 指定したワールド座標がセル番号に当たっているかどうか */
		private bool checkTouchCell (int xi, int yi, int tx, int ty)
		{
			int [] pos = this.apdat_.transormTopView (tx, ty);
			tx = pos [0];
			ty = pos [1];
			int [] tmp;
			// The hit margin shrinks as zoom grows: 20 units at scale 100, 10 at 200, 33 at 60.
			int scaleValue = (2000 / this.scale_); /** 今のスケール */
			int minX, minY, maxX, maxY;
			tmp = this.apdat_.getIsometric(xi, yi);
			tmp [0] += MapChip2.STEP_X;
			// The rectangle runs from the cell's top, shifted by STEP_X, to two STEP_Y below it,
			// with the margin added at both ends, all mapped through transormTopView.
			pos = this.apdat_.transormTopView(tmp [0], tmp [1] - scaleValue);
			minX = pos [0];
			minY = pos [1];
			pos = this.apdat_.transormTopView(tmp [0], tmp [1] + MapChip2.STEP_Y * 2 + scaleValue);
			maxX = pos [0];
			maxY = pos [1];
			return BririlinMath.checkHitPointRect(tx, ty, minX, minY, maxX - minX, maxY - minY);
		}
		
		/** 指定した地図チップを掴み状態にする */
		public void  startCatch2 (MapChip2 mc)
		{
			// Clears any focus and held human so that only the map chip is held, and restarts the
			// catch frame count.
			this.focus_ = null;
			this.catchHuman_ = null;
			this.catchMapChip_ = mc;
			this.catchFrame_ = 0;
			this.catchStartCursorX_ = this.cursorX_;
			this.catchStartCursorY_ = this.cursorY_;
			
			/** フォーカスをカーソルに合わせて動かすか */
			this.trackingFocus_ = false;
			this.isBuildTrack_ = true;
		}
		
		public bool checkLot (int xi, int yi)
		{
			// Bounds are checked against row 0, so all rows are taken to be that length, and
			// mapData must have at least one row.
			if ((yi < 0 || yi > this.mapData.Length - 1 || xi < 0 || xi > this.mapData [0].Length - 1)) {
				return false;
			}
			return true;
		}
		
		/** 引き継ぎ用データ送りこみ */
		public void  takeOver ()
		{
			string takeOverStr;
			takeOverStr = this.ap_.player.getEndingCardList();//エンディングに見せているカードのリスト
			this.ap_.systemSettingString_ [AppData.SYSTEMSTR_ED_CARDS] = takeOverStr;
			// Keeps the smallest day count, and a stored 0 counts as unset.
			if (this.ap_.playPoint [AppData.PLAY_POINT_TITLE_ALL_OK] == 0 || 
				this.ap_.player.stateList [Player.STATE_DAY] < this.ap_.playPoint [AppData.PLAY_POINT_TITLE_ALL_OK]) {
				this.ap_.playPoint [AppData.PLAY_POINT_TITLE_ALL_OK] = this.ap_.player.stateList [Player.STATE_DAY];
			}
			string stockMaxStr = string.Empty;
			// Each stock maximum is halved with integer division, so 7 becomes 3, and the four
			// values are joined with commas.
			stockMaxStr += apdat_.save_.ints [AppData.SAVEI_FOOD_STOCK_MAX] / 2 + "," + 
				apdat_.save_.ints [AppData.SAVEI_WORK_STOCK_MAX] / 2 + "," + 
					apdat_.save_.ints [AppData.SAVEI_CARD_STOCK_MAX] / 2 + "," + 
						apdat_.save_.lngs [AppData.SAVEL_MONEY_STOCK_MAX] / 2;
			this.ap_.systemSettingString_ [AppData.SYSTEMSTR_ED_STOCK_MAX] = stockMaxStr;//ストック上限
			this.ap_.systemSettingInfo_ [AppData.SYSTEM_ENDING_ALREADY] = 1;
			// Saving comes last so that every value written above is included.
			this.ap_.saveSettingData ();
		}
	}
}
