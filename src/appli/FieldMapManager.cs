/*
 * Card-use support for the field map: checkConnectPanel re-evaluates the panels around a changed
 * chip, drawUseCard draws the card cursor, highlights and effect balloons, and initSelectMapChip
 * builds the command list for a tapped panel. checkConnectPanel works in fixed passes over
 * mapData: it retypes chips that match a changeList rule, builds 2x2 lakes from pattern matches,
 * reverts lakes or large rivers with fewer than four chips to ponds, refreshes waterways, then
 * sets area levels and parents. The passes share searchFindFlag on the chips, which initSearchFlag
 * resets between them. Each retyped chip queues an ObjectBase balloon in cardEffectBalloon_, which
 * drawUseCard later draws.
 */
#define TRACE
using appli;
using appli.objectBase;
using appli.surface;
using mySystem.lib.counter;
using mySystem.lib.geom;
using mySystem.ui;
using mySystem.util;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace appli
{
    namespace resource
    {
        public partial class FieldMapManager
        {
            /// <summary>
            /// Builds a hidden balloon icon over the map cell that contains pos. It converts the
            /// cell to isometric screen coordinates, nudges the result by (+15, -10), and sets a
            /// 15-frame delay and a divide rate of 20 for the icon's movement.
            /// </summary>
            private ObjectBase createCardEffectBalloon(Vector2D pos)
            {
                ObjectBase objectBase = new ObjectBase(ObjectBase.OBJ_TYPE_COL_ICON_ANIME);
                // Samples the point half a chip right and down of pos, so the cell lookup uses the
                // chip's middle rather than an edge.
                int[] cellLocation = AppData.getCellLocation(pos.x + MapChip2.CHIP_SIZE_W / 2, pos.y + MapChip2.CHIP_SIZE_H / 2, null);
                // Isometric projection: x = (col - row) * STEP_X and y = (col + row) * STEP_Y. For
                // example, cell (3, 1) gives x = 2 * STEP_X and y = 4 * STEP_Y.
                objectBase.drawInfo.x = cellLocation[0] * MapChip2.STEP_X - cellLocation[1] * MapChip2.STEP_X;
                objectBase.drawInfo.y = cellLocation[1] * MapChip2.STEP_Y + cellLocation[0] * MapChip2.STEP_Y;
                objectBase.drawInfo.x += 15;
                objectBase.drawInfo.y -= 10;
                objectBase.moveIconDelayFrame_ = 15;
                objectBase.moveIconWaitTime = 0;
                objectBase.moveIconDivRate_ = 20;
                // The balloon starts undrawn; drawUseCard only draws balloons once
                // moveIconDrawFlag has been set.
                objectBase.moveIconDrawFlag = false;
                return objectBase;
            }
            /// <summary>
            /// Re-evaluates the map after a panel change around chip. The passes run in a fixed
            /// order because each one reads the chip types written by the one before it. When
            /// unConnect is true, the method still does all the retyping but afterwards clears
            /// waterConnectType_ to ERR_NUM.
            /// </summary>
            private void checkConnectPanel(MapChip2 chip, bool unConnect)
            {
                List<object> list = new List<object>();
                int[] cellLocation = AppData.getCellLocation(chip.pos.x + MapChip2.CHIP_SIZE_W / 2, chip.pos.y + MapChip2.CHIP_SIZE_H / 2, null);
                // Collects chip's connected group starting from its cell, then clears the search
                // flags so the next search starts fresh.
                searchConnectChip(list, chip.connectID, cellLocation[0], cellLocation[1]);
                initSearchFlag();
                // Gives every chip in the group its index within the list, which the connectCheck
                // calls below receive together with the list; these indexes are reset to 0 after
                // the rule pass.
                for (int i = 0; i < list.Count; i++)
                {
                    MapChip2 mapChip = (MapChip2)list[i];
                    mapChip.connectCheckNum = i;
                }
                // Tries every changeList rule against every chip in the group. A rule match
                // re-inits that chip at once, so later rules and later chips see the new type. If
                // several rules match, cardChangeScrNum_ ends up holding the last matching rule
                // index.
                for (int j = 0; j < this.ap_.changeList.Length; j++)
                {
                    for (int k = 0; k < list.Count; k++)
                    {
                        MapChip2 mapChip = (MapChip2)list[k];
                        // Any result other than ERR_NUM is the chip type to switch to.
                        int num = MapChip2.connectCheck(list, mapChip, this.ap_.changeList[j]);
                        if (num != AppData.ERR_NUM)
                        {
                            this.cardChangeType_ = FieldMapManager.CARD_CHANGE_TYPE_CONNECT;
                            this.cardChangeScrNum_ = j;
                            this.cardEffectBalloon_.Add(this.createCardEffectBalloon(mapChip.pos));
                            // A result of 26 is replaced by 33 before the chip is re-initialised.
                            if (num == 26)
                            {
                                num = 33;
                            }
                            mapChip.init(num);
                            if (AppData.DEBUG_PRINT)
                            {
                                Log.println("type=" + mapChip.chipType);
                            }
                            // defType is recomputed from the new chipType so that the defType
                            // checks in the later passes see the change.
                            mapChip.defType = MapChip2.getImgIDtoDefType(mapChip.chipType);
                        }
                    }
                }
                for (int l = 0; l < list.Count; l++)
                {
                    MapChip2 mapChip = (MapChip2)list[l];
                    mapChip.connectCheckNum = 0;
                }
                // Lake pass: any cell whose pattern match from _getMagicSquareRange succeeds
                // becomes the top-left of a 2x2 lake. The cell, its right, lower and lower-right
                // neighbours get types 44, 46, 45 and 47, each with its own balloon. mapData is
                // indexed [row][col], so col n is passed as px and row m as py.
                for (int m = 0; m < this.mapData.Length; m++)
                {
                    for (int n = 0; n < this.mapData[m].Length; n++)
                    {
                        if (this.mapData[m][n].connectID != -1 && this._getMagicSquareRange(this.mapData[m][n].connectID, n, m) != null)
                        {
                            // A block already anchored on type 44 is skipped, so an existing lake
                            // is not rebuilt and gets no second round of balloons.
                            if (this.mapData[m][n].chipType != 44)
                            {
                                this.waterConnectType_ = WATER_CONNECT_TYPE_LAKE;
                                this.waterConnectNum_ = 4;
                                this.mapData[m][n].init(44);
                                this.mapData[m][n].fishingAreaType = MapChip2.FISHING_AREA_TYPE_LAKE;
                                this.cardEffectBalloon_.Add(this.createCardEffectBalloon(this.mapData[m][n].pos));
                                this.mapData[m][n + 1].init(46);
                                this.mapData[m][n + 1].fishingAreaType = MapChip2.FISHING_AREA_TYPE_LAKE;
                                this.cardEffectBalloon_.Add(this.createCardEffectBalloon(this.mapData[m][n + 1].pos));
                                this.mapData[m + 1][n].init(45);
                                this.mapData[m + 1][n].fishingAreaType = MapChip2.FISHING_AREA_TYPE_LAKE;
                                this.cardEffectBalloon_.Add(this.createCardEffectBalloon(this.mapData[m + 1][n].pos));
                                this.mapData[m + 1][n + 1].init(47);
                                this.mapData[m + 1][n + 1].fishingAreaType = MapChip2.FISHING_AREA_TYPE_LAKE;
                                this.cardEffectBalloon_.Add(this.createCardEffectBalloon(this.mapData[m + 1][n + 1].pos));
                            }
                        }
                    }
                }
                // Size check: for each fishing-area cell, its connected group is gathered and its
                // lake and large-river chips are counted. If either count is below 4, the chips of
                // that kind revert to type 32 ponds. For example, a group holding 3 lake chips
                // turns all 3 into ponds, while a group with 0 lake chips has nothing to change.
                for (int row = 0; row < this.mapData.Length; row++)
                {
                    for (int col = 0; col < this.mapData[row].Length; col++)
                    {
                        if (this.mapData[row][col].defType == MapChip2.DEF_TYPE_FISHING_AREA)
                        {
                            List<object> areaChips = new List<object>();
                            this.searchConnectChip(areaChips, this.mapData[row][col].connectID, col, row);
                            this.initSearchFlag();
                            // The counts are per group and restart for every fishing-area cell
                            // scanned, so a group is re-checked once for each of its cells.
                            int lakeCount = 0;
                            int largeRiverCount = 0;
                            for (int i = 0; i < areaChips.Count; i++)
                            {
                                MapChip2 mapChip = (MapChip2)areaChips[i];
                                if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LAKE)
                                {
                                    lakeCount++;
                                }
                                if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LARGE_RIVER)
                                {
                                    largeRiverCount++;
                                }
                            }
                            if (lakeCount < 4)
                            {
                                for (int i = 0; i < areaChips.Count; i++)
                                {
                                    MapChip2 mapChip = (MapChip2)areaChips[i];
                                    if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LAKE)
                                    {
                                        if (AppData.DEBUG_PRINT)
                                        {
                                            Console.WriteLine("break lake init");
                                        }
                                        mapChip.init(32);
                                        mapChip.fishingAreaType = MapChip2.FISHING_AREA_TYPE_POND;
                                    }
                                }
                            }
                            if (largeRiverCount < 4)
                            {
                                for (int i = 0; i < areaChips.Count; i++)
                                {
                                    MapChip2 mapChip = (MapChip2)areaChips[i];
                                    if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_LARGE_RIVER)
                                    {
                                        if (AppData.DEBUG_PRINT)
                                        {
                                            Console.WriteLine("break lake init");
                                        }
                                        mapChip.init(32);
                                        mapChip.fishingAreaType = MapChip2.FISHING_AREA_TYPE_POND;
                                    }
                                }
                            }
                        }
                    }
                }
                // Waterway pass: no flag reset happens inside this loop, so whatever
                // searchFindFlag state one search leaves is still set for the next search; the
                // reset at 170 clears it before the following pass.
                this.initSearchFlag();
                for (int row = 0; row < this.mapData.Length; row++)
                {
                    for (int col = 0; col < this.mapData[row].Length; col++)
                    {
                        if (this.mapData[row][col].defType == MapChip2.DEF_TYPE_FISHING_AREA)
                        {
                            List<object> waterChips = new List<object>();
                            this.searchEqualDefTypeChip(waterChips, MapChip2.DEF_TYPE_FISHING_AREA, this.mapData[row][col].connectID, col, row);
                            this.refreshWaterWay(waterChips);
                        }
                    }
                }
                this.initSearchFlag();
                for (int row = 0; row < this.mapData.Length; row++)
                {
                    for (int col = 0; col < this.mapData[row].Length; col++)
                    {
                        // Fishing-area chips with no connection (connectID -1) that are not
                        // already type 33 or 32 become ponds, each with a balloon.
                        if (this.mapData[row][col].connectID == -1 && this.mapData[row][col].defType == MapChip2.DEF_TYPE_FISHING_AREA && this.mapData[row][col].chipType != 33 && this.mapData[row][col].chipType != 32)
                        {
                            this.cardEffectBalloon_.Add(this.createCardEffectBalloon(this.mapData[row][col].pos));
                            this.mapData[row][col].init(32);
                            this.mapData[row][col].fishingAreaType = MapChip2.FISHING_AREA_TYPE_POND;
                        }
                    }
                }
                // Searches the original chip's group again, because the passes above may have
                // changed its members' types.
                list = new List<object>();
                this.searchConnectChip(list, chip.connectID, cellLocation[0], cellLocation[1]);
                this.initSearchFlag();
                // Starts at -1, so the level equals the number of fishing-area chips in the group
                // minus one; for example, 4 fishing-area chips give level 3.
                int areaLv = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    MapChip2 mapChip = (MapChip2)list[i];
                    if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA)
                    {
                        areaLv++;
                    }
                }
                for (int i = 0; i < list.Count; i++)
                {
                    MapChip2 mapChip = (MapChip2)list[i];
                    if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA)
                    {
                        mapChip.fishingAreaLv = areaLv;
                        // At level 3, river chips are promoted to large rivers. init is called
                        // with the chip's own type to re-initialise it before fishingAreaType is
                        // overwritten.
                        if (areaLv == 3 && mapChip.fishingAreaType == MapChip2.FISHING_AREA_TYPE_RIVER)
                        {
                            mapChip.init(mapChip.chipType);
                            this.waterConnectType_ = FieldMapManager.WATER_CONNECT_TYPE_BIG_RIVER;
                            this.waterConnectNum_ = 4;
                            mapChip.fishingAreaType = MapChip2.FISHING_AREA_TYPE_LARGE_RIVER;
                        }
                    }
                }
                // Parent pass: each fishing-area group not already visited by this loop's searches
                // is checked for a parent. Because the flags are not reset between iterations,
                // chips found by an earlier group search are skipped rather than searched as a new
                // group.
                for (int row = 0; row < this.mapData.Length; row++)
                {
                    for (int col = 0; col < this.mapData[row].Length; col++)
                    {
                        if (this.mapData[row][col].defType == MapChip2.DEF_TYPE_FISHING_AREA && !this.mapData[row][col].searchFindFlag)
                        {
                            List<object> areaGroup = new List<object>();
                            this.searchEqualDefTypeChip(areaGroup, MapChip2.DEF_TYPE_FISHING_AREA, this.mapData[row][col].connectID, col, row);
                            if (AppData.DEBUG_PRINT)
                            {
                                Console.WriteLine("size=" + areaGroup.Count);
                            }
                            if (0 < areaGroup.Count)
                            {
                                int parentCount = 0;
                                for (int i = 0; i < areaGroup.Count; i++)
                                {
                                    MapChip2 mapChip = (MapChip2)areaGroup[i];
                                    if (mapChip.fishingAreaParent == AppData.YES)
                                    {
                                        parentCount++;
                                    }
                                }
                                // Only a group with no parent is changed: its first found chip
                                // becomes the parent and the rest are marked NO. A group that
                                // already has one or more parents keeps them as they are.
                                if (parentCount <= 0)
                                {
                                    for (int i = 0; i < areaGroup.Count; i++)
                                    {
                                        MapChip2 mapChip = (MapChip2)areaGroup[i];
                                        if (i == 0)
                                        {
                                            mapChip.fishingAreaParent = AppData.YES;
                                        }
                                        else
                                        {
                                            mapChip.fishingAreaParent = AppData.NO;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When the search returns nothing, the scanned cell itself is made
                                // a parent.
                                this.mapData[row][col].fishingAreaParent = AppData.YES;
                            }
                        }
                    }
                }
                this.initSearchFlag();
                // Clears the water connection result set by the lake or big-river passes when the
                // change is a disconnection.
                if (unConnect)
                {
                    this.waterConnectType_ = AppData.ERR_NUM;
                }
            }
            /// <summary>
            /// Draws the card-use overlay. An open useCardDialog replaces everything else.
            /// Otherwise the method draws map-space items under the camera and zoom (cell
            /// highlights, the dropping card, card effects and balloons), then draws the top-bar
            /// panel info in screen space after restoring the scale and turning the camera off.
            /// </summary>
            private void drawUseCard(Graphics g)
            {
                if (this.useCardDialog != null)
                {
                    this.useCardDialog.draw(g);
                    return;
                }
                // num2 and num3 are a fixed 6-pixel offset used when placing the card sprite.
                int num2 = 6;
                int num3 = 6;
                this.panleCamera_.copy(this.curCamera_);
                this.gc_.setClip(g, FieldMapManager.MAP_VIEW_AREA_X, FieldMapManager.MAP_VIEW_AREA_Y, FieldMapManager.MAP_VIEW_AREA_W, FieldMapManager.MAP_VIEW_AREA_H);
                // Camera positions are passed scaled by 4096, the same factor that
                // useCardConnectPos_ is divided by further down.
                MyCanvas.setCamera(new Vector2D(this.camX_ * 4096, this.camY_ * 4096));
                MyCanvas.useCamera();
                // Keeps the current scale so that it can be restored at 369 once the zoomed map
                // drawing is done.
                int scale = g.getScale();
                g.scale(this.scale_ * this.view_.getScaleRatio() / 100, false);
                // In select mode, the cursor cell is highlighted unless it is a road, using frame
                // x 0 of the select-panel image, 64x31, offset by (+8, +4).
                if (this.useCardExeNum_ == FieldMapManager.USE_CARD_SELECT)
                {
                    MapChip2 mapChip = this.getMapChip();
                    if (mapChip != null && mapChip.defType != MapChip2.DEF_TYPE_ROAD)
                    {
                        int x = this.arrayPos_.x * MapChip2.STEP_X - this.arrayPos_.y * MapChip2.STEP_X;
                        int y = this.arrayPos_.y * MapChip2.STEP_Y + this.arrayPos_.x * MapChip2.STEP_Y;
                        this.drawCursorEffect(g, 0, x + 8, y + 4);
                        this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL), x + 8, y + 4, 0, 0, 64, 31);
                    }
                }
                // Runs while choosing where to connect, and also while a card placed at
                // useCardConnectPos_ is still dropping, even after the mode has changed.
                if (this.useCardExeNum_ == FieldMapManager.USE_CARD_CONNECT_PANEL || (this.useCardConnectPos_ != null && this.useCardDropCount_ != 0))
                {
                    if (this.useCardExeNum_ == FieldMapManager.USE_CARD_CONNECT_PANEL)
                    {
                        MapChip2 mapChip2 = this.getMapChip(this.useCardArrayPos_.x, this.useCardArrayPos_.y);
                        if (mapChip2.defType != MapChip2.DEF_TYPE_ROAD)
                        {
                            // Marks each non-road neighbour from getAngleChip using the frame at
                            // source x 128 of the select-panel image, unlike the cursor frame at x
                            // 0.
                            MapChip2[] angleChip = this.getAngleChip(this.useCardArrayPos_.x, this.useCardArrayPos_.y);
                            for (int i = 0; i < angleChip.Length; i++)
                            {
                                if (angleChip[i] != null && angleChip[i].defType != MapChip2.DEF_TYPE_ROAD)
                                {
                                    int[] cellLocation = AppData.getCellLocation(angleChip[i].pos.x + MapChip2.CHIP_SIZE_W / 2, angleChip[i].pos.y + MapChip2.CHIP_SIZE_H / 2, null);
                                    int x2 = cellLocation[0] * MapChip2.STEP_X - cellLocation[1] * MapChip2.STEP_X;
                                    int y2 = cellLocation[1] * MapChip2.STEP_Y + cellLocation[0] * MapChip2.STEP_Y;
                                    this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL), x2 + 8, y2 + 4, 128, 0, 64, 31);
                                }
                            }
                        }
                    }
                    if (!this.cardChangeCheck_)
                    {
                        if (this.useCardBlinkCount_.countType2() || this.useCardDropCount_ != 0)
                        {
                            // The sprite frame advances once every 2 drop counts and stops at
                            // frame 7; frames are 18 pixels wide. For example, a count of 9
                            // selects frame 4 (source x 72), and any count of 14 or more stays on
                            // frame 7.
                            int src_x = AppData.clampMax(this.useCardDropCount_ / 2, 7);
                            this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_USE_CARD_2), this.useCardConnectPos_.x / 4096 - num2 - 4, this.useCardConnectPos_.y / 4096 - num3 - 13, src_x * 18, 0, 18, 38);
                        }
                        if (this.useCardExeNum_ == FieldMapManager.USE_CARD_CONNECT_PANEL)
                        {
                            MapChip2 mapChip = this.getMapChip();
                            if (mapChip != null && mapChip.defType != MapChip2.DEF_TYPE_ROAD)
                            {
                                int x3 = this.arrayPos_.x * MapChip2.STEP_X - this.arrayPos_.y * MapChip2.STEP_X;
                                int y3 = this.arrayPos_.y * MapChip2.STEP_Y + this.arrayPos_.x * MapChip2.STEP_Y;
                                this.drawCursorEffect(g, 0, x3 + 8, y3 + 4);
                                this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_SELECT_PANEL), x3 + 8, y3 + 4, 0, 0, 64, 31);
                            }
                        }
                    }
                }
                // Resets the draw area and restarts the camera, so everything below is drawn
                // without the map-view clip but still in camera space.
                MyCanvas.setDefDrawArea(g);
                MyCanvas.unuseCamera();
                MyCanvas.useCamera();
                // The card sprite follows the cursor only while no balloons are queued; the
                // no-entry mark is added when the current chip cannot take a card.
                if (!this.cardChangeCheck_)
                {
                    if (this.cardEffectBalloon_ == null || (this.cardEffectBalloon_ != null && this.cardEffectBalloon_.Count <= 0))
                    {
                        int src_x2 = AppData.clampMax(this.useCardDropCount_ / 2, 7);
                        this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_USE_CARD_2), this.cursorX_ - num2 - 4, this.cursorY_ - num3 - 13, src_x2 * 18, 0, 18, 38);
                        if (!this.currentChipIsCardUsable())
                        {
                            this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_CURSOR_NO), this.cursorX_ - num2 - 5, this.cursorY_ - num3 + 1);
                        }
                    }
                }
                // Card effect animations start only once the drop count reaches
                // USE_CARD_DROP_WAIT.
                if (this.useCardExeNum_ == FieldMapManager.USE_CARD_CARD_DROP && FieldMapManager.USE_CARD_DROP_WAIT <= this.useCardDropCount_)
                {
                    for (int j = 0; j < this.cardEffectList_.Count; j++)
                    {
                        ObjectBase objectBase = (ObjectBase)this.cardEffectList_[j];
                        objectBase.drawAnime(g, this.ap_.getCommonImg(), AppData.cardEffectAnime[0], objectBase.drawInfo.x, objectBase.drawInfo.y);
                    }
                }
                if (this.cardEffectBalloon_ != null)
                {
                    for (int k = 0; k < this.cardEffectBalloon_.Count; k++)
                    {
                        ObjectBase objectBase = (ObjectBase)this.cardEffectBalloon_[k];
                        if (objectBase.objType == ObjectBase.OBJ_TYPE_COL_ICON_ANIME && objectBase.moveIconDrawFlag)
                        {
                            int bobY = 0;
                            // Bob offset: each wait count adds 360 / moveIconWaitTime degrees,
                            // which is integer division. For example, a wait time of 20 gives 18
                            // degrees per count. A zero wait time skips the bob so there is no
                            // division by zero.
                            if (0 < objectBase.moveIconWaitTime)
                            {
                                int angle = 360 / objectBase.moveIconWaitTime;
                                angle *= objectBase.moveIconWaitCount;
                                // The sine is shifted by -90 degrees and divided by 10000; a sine
                                // value within plus or minus 10000 therefore moves the balloon by
                                // at most one pixel.
                                bobY = 1 * MyCanvas.sin(angle - 90) / 10000;
                            }
                            this.gc_.drawImage(g, this.ap_.getCommonImg(AppData.COMMON_IMG_BALLOON), objectBase.drawInfo.x, objectBase.getMoveIconHeight(0) + bobY, 0, 0, 50, 20);
                        }
                    }
                }
                // Restores the scale saved at 275 before the screen-space drawing below.
                g.scale(scale);
                MyCanvas.unuseCamera();
                if (this.useCardExeNum_ == FieldMapManager.USE_CARD_SELECT || this.useCardExeNum_ == FieldMapManager.USE_CARD_CONNECT_PANEL)
                {
                    this.drawUpBarPanelInfo(g, this.getMapChip(), true);
                }
                MyCanvas.setDefDrawArea(g);
            }
            /// <summary>
            /// Overlays the connectPanel[0] pattern with its top-left at (px, py). It returns the
            /// map chips under every 1 in the pattern when all of them are in range, unlocked-off,
            /// fishing-area chips with the given connectID; otherwise it returns null. Cells under
            /// a 0 in the pattern are ignored.
            /// </summary>
            private List<object> _getMagicSquareRange(int connectID, int px, int py)
            {
                // The grid size comes from the pattern, so a pattern with a different shape needs
                // no change here.
                int rows = MapChip2.connectPanel[0].Length;
                int cols = MapChip2.connectPanel[0][0].Length;
                Vector2D[][] cells = new Vector2D[rows][];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = new Vector2D[cols];
                }
                List<object> list = new List<object>();
                // Records the map coordinates of every qualifying cell inside the pattern's
                // footprint; out-of-range cells stay null.
                for (int j = 0; j < rows; j++)
                {
                    for (int k = 0; k < cols; k++)
                    {
                        if (this.mapArrayRangeCheck(px + k, py + j) && this.mapData[py + j][px + k].connectID == connectID && this.mapData[py + j][px + k].defType == MapChip2.DEF_TYPE_FISHING_AREA)
                        {
                            cells[j][k] = new Vector2D(px + k, py + j);
                        }
                    }
                }
                int matchCount = 0;
                for (int l = 0; l < rows; l++)
                {
                    for (int m = 0; m < cols; m++)
                    {
                        if (MapChip2.connectPanel[0][l][m] == 1 && cells[l][m] != null)
                        {
                            matchCount++;
                            list.Add(this.mapData[cells[l][m].y][cells[l][m].x]);
                        }
                    }
                }
                // The required count is the sum of the pattern values. For example, a pattern
                // holding four 1s needs exactly four matching cells.
                int requiredCount = 0;
                for (int n = 0; n < MapChip2.connectPanel[0].Length; n++)
                {
                    for (int col = 0; col < MapChip2.connectPanel[0][n].Length; col++)
                    {
                        requiredCount += MapChip2.connectPanel[0][n][col];
                    }
                }
                if (matchCount == requiredCount)
                {
                    return list;
                }
                return null;
            }
            /// <summary>
            /// True only for coordinates inside mapData that hold a non-null chip whose unLockState
            /// is UNLOCK_STATE_OFF. Each row's own length is checked, so rows of different lengths
            /// are handled.
            /// </summary>
            private bool mapArrayRangeCheck(int x, int y)
            {
                if (-1 < y && y < this.mapData.Length && -1 < x && x < this.mapData[y].Length && this.mapData[y][x] != null && this.mapData[y][x].unLockState == MapChip2.UNLOCK_STATE_OFF)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Removes the focused service from the selected info office, then rebuilds officeList_
            /// from the services that are open but no longer set on that office. officeFocus_ must
            /// be a valid index into setInfoOffice, or RemoveAt throws.
            /// </summary>
            private void deleteOfficeService()
            {
                this.selectPanel_.setInfoOffice.RemoveAt(this.officeFocus_);
                this.officeList_ = new List<object>();
                for (int i = 0; i < this.ap_.player.openService.Length; i++)
                {
                    if (this.ap_.player.openService[i] == AppData.YES)
                    {
                        int usedCount = 0;
                        // Each setInfoOffice entry is an int array whose first element is the
                        // service index it uses.
                        for (int j = 0; j < this.selectPanel_.setInfoOffice.Count; j++)
                        {
                            int[] info = (int[])this.selectPanel_.setInfoOffice[j];
                            if (info[0] == i)
                            {
                                usedCount++;
                            }
                        }
                        if (usedCount == 0)
                        {
                            // Entries are stored as one-element arrays, the same shape the loop
                            // above reads from setInfoOffice.
                            this.officeList_.Add(new int[]
                            {
                            i
                            });
                        }
                    }
                }
                // Returns to office selection and drops the selection dialog.
                this.officeExeNum_ = FieldMapManager.OFFICE_SELECT;
                this.selectMapChipDialog = null;
            }
            /// <summary>
            /// Removes the focused cook entry from the hotel and rebuilds the hotel list from what
            /// remains; hotelSelectFocus_ must be a valid index into setHotelInfo.
            /// </summary>
            private void deleteHotelCook()
            {
                this.selectPanel_.setHotelInfo.RemoveAt(this.hotelSelectFocus_);
                this.initHotelList();
                this.hotelProExeNum_ = FieldMapManager.HOTEL_SELECT;
                this.selectMapChipDialog = null;
            }
            /// <summary>
            /// Prepares the command menu for the panel under the cursor. It resolves the parent
            /// panel, adds up the connection bonus from the connected group, and fills
            /// selectMapCommand_ with [command, enabled] pairs for the panel's kind. Panels of any
            /// other defType leave selectMapCommand_ as it was.
            /// </summary>
            private void initSelectMapChip()
            {
                // Prefers the parent of a multi-cell panel, and falls back to the chip at the
                // cursor cell when there is no parent.
                this.selectPanelPos_ = new Vector2D(this.arrayPos_);
                this.selectPanel_ = this.getParentPanel(this.selectPanelPos_.x, this.selectPanelPos_.y);
                if (this.selectPanel_ == null)
                {
                    this.selectPanel_ = this.getMapChip(this.selectPanelPos_.x, this.selectPanelPos_.y);
                }
                List<object> list = new List<object>();
                this.searchConnectChip(list, this.selectPanel_.connectID, this.selectPanelPos_.x, this.selectPanelPos_.y);
                // Clears the flags that the group search leaves behind, doing by hand what
                // initSearchFlag is used for elsewhere.
                for (int i = 0; i < this.mapData.Length; i++)
                {
                    for (int j = 0; j < this.mapData[i].Length; j++)
                    {
                        this.mapData[i][j].searchFindFlag = false;
                    }
                }
                // Adds connectAddParam for every other chip in the group, compared by Apos. A
                // fishing-area chip counts only if it is a parent, so a multi-cell lake adds its
                // bonus once instead of once per cell.
                int connectRatio = 0;
                for (int k = 0; k < list.Count; k++)
                {
                    MapChip2 mapChip = (MapChip2)list[k];
                    if (this.selectPanel_.Apos.x != mapChip.Apos.x || this.selectPanel_.Apos.y != mapChip.Apos.y)
                    {
                        if ((mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaParent == AppData.YES) || mapChip.defType != MapChip2.DEF_TYPE_FISHING_AREA)
                        {
                            connectRatio += this.ap_.panelEventList[mapChip.getEventType()].connectAddParam;
                        }
                    }
                    // Selecting a panel clears the balloon counts on every chip in its group,
                    // including the selected one.
                    mapChip.newFishBalloonCount = 0;
                    mapChip.cardBalloonCount = 0;
                }
                this.selectPanelConnectAddRatio_ = connectRatio;
                // Sea port is tested by chipType before the defType branches, so it gets its own
                // three commands even if its defType would match a branch below.
                if (this.selectPanel_.chipType == MapChip2.TYPE_SEA_PORT)
                {
                    this.deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_CARD_BIRTH);
                    this.selectPanel_.newFishBalloonCount = 0;
                    this.selectPanel_.cardBalloonCount = 0;
                    this.selectMapCommand_ = new int[3][];
                    for (int l = 0; l < this.selectMapCommand_.Length; l++)
                    {
                        this.selectMapCommand_[l] = new int[2];
                    }
                    this.selectMapCommand_[0][0] = FieldMapManager.COMMAND_GO_FISHING_AREA;
                    this.selectMapCommand_[0][1] = AppData.YES;
                    this.selectMapCommand_[1][0] = FieldMapManager.COMMAND_CHANGE_FISH;
                    this.selectMapCommand_[1][1] = AppData.YES;
                    this.selectMapCommand_[2][0] = FieldMapManager.COMMAND_ADD_FOOD;
                    this.selectMapCommand_[2][1] = AppData.YES;
                }
                else
                {
                    // Fishing areas get go, work, change fish and add food, each enabled, and may
                    // trigger the lake-selection event.
                    if (this.selectPanel_.defType == MapChip2.DEF_TYPE_FISHING_AREA)
                    {
                        this.deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_CARD_BIRTH);
                        this.selectPanel_.newFishBalloonCount = 0;
                        this.selectPanel_.cardBalloonCount = 0;
                        if (this.ap_.checkExeEvent(AppData.EVENT_SELECT_LAKE))
                        {
                            this.ap_.exeFixedEvent(AppData.EVENT_SELECT_LAKE);
                        }
                        this.selectMapCommand_ = new int[4][];
                        for (int m = 0; m < this.selectMapCommand_.Length; m++)
                        {
                            this.selectMapCommand_[m] = new int[2];
                        }
                        this.selectMapCommand_[0][0] = FieldMapManager.COMMAND_GO_FISHING_AREA;
                        this.selectMapCommand_[0][1] = AppData.YES;
                        this.selectMapCommand_[1][0] = FieldMapManager.COMMAND_WORK;
                        this.selectMapCommand_[1][1] = AppData.YES;
                        this.selectMapCommand_[2][0] = FieldMapManager.COMMAND_CHANGE_FISH;
                        this.selectMapCommand_[2][1] = AppData.YES;
                        this.selectMapCommand_[3][0] = FieldMapManager.COMMAND_ADD_FOOD;
                        this.selectMapCommand_[3][1] = AppData.YES;
                        return;
                    }
                    if (this.selectPanel_.defType == MapChip2.DEF_TYPE_HOTEL)
                    {
                        this.selectMapCommand_ = new int[1][];
                        for (int n = 0; n < this.selectMapCommand_.Length; n++)
                        {
                            this.selectMapCommand_[n] = new int[2];
                        }
                        this.selectMapCommand_[0][0] = FieldMapManager.COMMAND_CHANGE_SERVICE;
                        this.selectMapCommand_[0][1] = AppData.YES;
                        // A hotel with no dishes set also queues a talk window using notDishStr.
                        if (this.selectPanel_.setHotelInfo.Count <= 0)
                        {
                            this.ap_.subEvent.Add(EventWindow.createTalkWindow(FieldMapManager.PRO_SELECT_MAP_CHIP, -1, string.Empty, FieldMapManager.notDishStr, string.Empty));
                        }
                        return;
                    }
                    if (this.selectPanel_.defType == MapChip2.DEF_TYPE_GROUND)
                    {
                        // A TYPE_FIELD_0 ground panel offers only the use-card command; any other
                        // ground chip also offers work.
                        bool onlyCard = this.selectPanel_.chipType == MapChip2.TYPE_FIELD_0;
                        int commandCount;
                        if (onlyCard)
                        {
                            commandCount = 1;
                        }
                        else
                        {
                            commandCount = 2;
                        }
                        this.selectMapCommand_ = new int[commandCount][];
                        for (int i = 0; i < this.selectMapCommand_.Length; i++)
                        {
                            this.selectMapCommand_[i] = new int[2];
                        }
                        this.selectMapCommand_[0][0] = FieldMapManager.COMMAND_USE_CARD;
                        this.selectMapCommand_[0][1] = AppData.YES;
                        if (!onlyCard)
                        {
                            this.selectMapCommand_[1][0] = FieldMapManager.COMMAND_WORK;
                            this.selectMapCommand_[1][1] = AppData.YES;
                            return;
                        }
                    }
                    else if (this.selectPanel_.defType == MapChip2.DEF_TYPE_INFO_OFFICE)
                    {
                        // Info offices may trigger their selection event, and a talk window using
                        // notServiceStr is queued when no service is set yet.
                        if (this.ap_.checkExeEvent(AppData.EVENT_SELECT_INFO_OFFICE))
                        {
                            this.ap_.exeFixedEvent(AppData.EVENT_SELECT_INFO_OFFICE);
                        }
                        this.selectMapCommand_ = new int[1][];
                        for (int i = 0; i < this.selectMapCommand_.Length; i++)
                        {
                            this.selectMapCommand_[i] = new int[2];
                        }
                        this.selectMapCommand_[0][0] = FieldMapManager.COMMAND_INFO_CHANGE_SERVICE;
                        this.selectMapCommand_[0][1] = AppData.YES;
                        if (this.selectPanel_.setInfoOffice.Count <= 0)
                        {
                            this.ap_.subEvent.Add(EventWindow.createTalkWindow(FieldMapManager.PRO_SELECT_MAP_CHIP, -1, string.Empty, FieldMapManager.notServiceStr, string.Empty));
                            return;
                        }
                    }
                }
            }
        }
    }
}
