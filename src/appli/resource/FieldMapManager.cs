/*
 * Sets up and runs the field map. init resets zoom, lot bounds, chips, camera, cursor, spawn
 * counters and per-map parameter ceilings, and works out the calendar from the player's day
 * counter. initCamera limits the camera to the map's bounding box and centers it on the first
 * info-office chip found. updateMiniMenu moves a slide animation forward one frame. drawMiniMenu
 * draws the side menu tab and its items with touch regions, but only while the game form is on top
 * in map-select mode.
 */
using appli.obj;
using appli.surface;
using form;
using bririlin.unity.form;
using mySystem.graph;
using mySystem.lib.geom;
using mySystem.surface;
using mySystem.ui;
using System;
using System.Collections.Generic;

namespace appli.resource {
    public partial class FieldMapManager {
        public void init(String[] map, String[] unlock) {
            scale_ = 100;
            // The pinch value starts above 100 by half the pinch padding.
            pinchScaleValue_ = 100 + PINCH_SACLE_PADDING / 2;
            lotLeft_ = 1;
            lotTop_ = 1;
            lotRight_ = 9;
            lotBottom_ = 9;

            // loadMap must fill mapData before the loop below, which re-initializes each chip from
            // its own chipType.
            loadMap(map, unlock);
            for (int i = 0; i < mapData.Length; i++) {
                for (int j = 0; j < mapData[i].Length; j++) {
                    mapData[i][j].init(mapData[i][j].chipType);
                }
            }
            ZSrotListClear();
            updateViewRange();
            initCamera();
            setCursor(cursorX_, cursorY_);
            resetCursor();
            trains_ = new List<object>();
            humans_ = new List<object>();

            // Clears every fun counter, then gives the near human type 20 for both of its slots.
            for (int i = 0; i < funList_.Length; i++) {
                funList_[i][0] = 0;
                funList_[i][1] = 0;
            }
            funList_[HUMAN_TYPE_NEAR][0] = 20;
            funList_[HUMAN_TYPE_NEAR][1] = 20;

            // Each non-road chip raises all three ceilings by MAX_PARAM; for example, 50 non-road
            // chips add 50 * MAX_PARAM to each.
            for (int i = 0; i < mapData.Length; i++) {
                for (int j = 0; j < mapData[i].Length; j++) {
                    if (mapData[i][j].defType != MapChip2.DEF_TYPE_ROAD) {
                        mapMaxParam_[PARAM_NATURE] += MAX_PARAM;
                        mapMaxParam_[PARAM_SIGHTSEEING] += MAX_PARAM;
                        mapMaxParam_[PARAM_POPULAR] += MAX_PARAM;
                    }
                }
            }
            mapNowParam_[PARAM_NATURE] = 0;
            mapNowParam_[PARAM_SIGHTSEEING] = 0;
            mapNowParam_[PARAM_POPULAR] = 0;

            carNowCount_ = 0;
            // Integer division runs left to right: a TimeDayWidth of 700 gives 100 * 25 / 3 = 833,
            // and the train interval is then 3 * 833 = 2499.
            carNextCount_ = TimeDayWidth / 7 * 25 / 3;
            trainNowCount_ = 0;
            trainNextCount_ = carNextCount_ * 300 / 100;

            // Four weeks make a month and twelve months make a year. Day 53 gives year 53/48+1 =
            // 2, month 13-12+1 = 2 and week 53%4+1 = 2.
            int dayCounter = ap_.player.stateList[Player.STATE_DAY];
            oldYear_ = (dayCounter / (4 * 12)) + 1;
            oldMonth_ = (dayCounter / 4) - (dayCounter / (4 * 12)) * 12 + 1;
            oldWeek_ = (dayCounter % 4) + 1;

            proExeNum_ = 0;
        }

        public void initCamera() {
            MyCanvas.deleteCameraMinMaxArea();
            colMapBBox();
            int minX = mapBBox.x;
            int minY = mapBBox.y - MAP_VIEW_AREA_Y;
            // The right limit is pulled in by two chip widths.
            int maxX = mapBBox.x + mapBBox.w - MapChip2.CHIP_SIZE_W * 2;
            int maxY = mapBBox.y + mapBBox.h;
            MyCanvas.setCameraMinMaxArea(minX, minY, maxX, maxY);

            bool found = false;
            // Rows are scanned first; the break together with found stops both loops at the first
            // info office.
            for (int i = 0; i < mapData.Length && !found; i++) {
                for (int j = 0; j < mapData[i].Length; j++) {
                    if (mapData[i][j].defType == MapChip2.DEF_TYPE_INFO_OFFICE) {
                        arrayPos_.setPos(j, i);
                        // Isometric projection: u = (j-i)*STEP_X and v = (i+j)*STEP_Y, then one
                        // step is added to reach the chip center, shifted left 12 bits into fixed
                        // point.
                        int u = j * MapChip2.STEP_X - i * MapChip2.STEP_X;
                        int v = i * MapChip2.STEP_Y + j * MapChip2.STEP_Y;
                        curDrawPos_.setPos((u + MapChip2.STEP_X) << 12, (v + MapChip2.STEP_Y) << 12);
                        panelCameraPos_.setPos((u + MapChip2.STEP_X) << 12, (v + MapChip2.STEP_Y) << 12);
                        // The panel camera and the current camera are both centered on the same
                        // point.
                        MyCanvas.centerCamera(panleCamera_, panelCameraPos_, MyCanvas.DISPLAY_AREA_WIDTH, MyCanvas.DISPLAY_AREA_HEIGHT, 100, 1);
                        MyCanvas.centerCamera(curCamera_, panelCameraPos_, MyCanvas.DISPLAY_AREA_WIDTH, MyCanvas.DISPLAY_AREA_HEIGHT, 100, 1);
                        setCursor(u + MapChip2.STEP_X, v + MapChip2.STEP_Y);
                        found = true;
                        break;
                    }
                }
            }

            // Runs whether or not an info office was found.
            cursorPro(CURSOR_TYPE_3, CURSOR_MODE_NORMAL);
        }

        private void updateMiniMenu() {
            miniMenuList_ = apdat_.createMenuExeList();
            miniMenuFrame_++;
            // The frame is capped, so the easing below stays at its end value once the slide
            // finishes.
            if (miniMenuFrame_ > MINI_MENU_FRAME_LENGTH) {
                miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;
            }
            if (hideMiniMenu_) {
                miniMenuOffsetX_ = Graph.easing(0, -MINI_MENU_W, MINI_MENU_FRAME_LENGTH, miniMenuFrame_, 80);
                if (miniMenuFrame_ >= MINI_MENU_FRAME_LENGTH) {
                    // The list is dropped only after the hide slide completes, so drawMiniMenu
                    // stops drawing items.
                    miniMenuList_ = null;
                }
            } else {
                miniMenuOffsetX_ = Graph.easing(-MINI_MENU_W, 0, MINI_MENU_FRAME_LENGTH, miniMenuFrame_, 80);
            }
        }

        private void drawMiniMenu(Graphics g) {
            form.FormManager formMana = form.FormManager.getInstance();
            FormBase topForm = formMana.getTopForm();
            bool menu = false;
            if (topForm.getId() == AppData.FORMID_GAME && proExeNum_ == PRO_MAP_SELECT) {
                menu = true;
            }
            if (!menu) {
                return;
            }

            int x = 0;
            int y = VIEW_Y + 180;
            // The tab is drawn mirrored; its source x is 0 when hidden and 11 when shown. The flip
            // mode is then restored so later draws are not mirrored.
            g.setFlipMode(Graphics.FLIP_HORIZONTAL);
            if (hideMiniMenu_) {
                gc_.drawImage(g, apdat_.getCommonImg(AppData.COMMON_IMG_MINI_MENU_00), x, y, 0, 0, 11, 43);
            } else {
                gc_.drawImage(g, apdat_.getCommonImg(AppData.COMMON_IMG_MINI_MENU_00), x, y, 11, 0, 11, 43);
            }
            g.setFlipMode(Graphics.FLIP_NONE);
            // The low bit of the touch id holds whether the menu is hidden.
            GameView.addTouch(g, 4, x, y, 20, 43, 851968 | (hideMiniMenu_ ? 1 : 0), TouchOption.create().margin(0, 20, 5, 15));

            if (miniMenuList_ == null) {
                return;
            }
            for (int i = 0; i < miniMenuList_.Count; i++) {
                int tx = miniMenuOffsetX_;
                int ty = VIEW_Y + 1;
                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MAIN_MENU), tx, ty + i * 32, 70 - MINI_MENU_W, 0, MINI_MENU_W, 32);
                // The first value of each entry picks the icon row in MENU_ICONS, and each row is
                // 20 pixels high.
                int types = ((int[][])miniMenuList_[i])[0][0];
                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_ICON), tx - 1, ty + 7 + i * 32, 0, AppData.MENU_ICONS[types] * 20, 20, 20);

                if (apdat_.checkMenuNewFlag(types)) {
                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_NEW_ICON), tx, ty + 21 + i * 32);
                }
                // The item index is ORed into the touch id, and top priority lets these touches
                // win over overlapping regions.
                GameView.addTouch(g, 4, tx, ty + i * 32, MINI_MENU_W + 15, 32, 917504 | i, TouchOption.create(TouchOption.FLAG_TOP_PRIORITY));
            }
        }
    }
}
