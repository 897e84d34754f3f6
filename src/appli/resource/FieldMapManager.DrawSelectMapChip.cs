/*
 * Renders one frame of the tile detail screen. drawSelectMapChip first paints the selected map
 * tile, together with every tile joined to it in depth order, then its command menu, its name
 * plate and a stats panel chosen by the tile's kind. When selectMapChipExeNum_ is in the execute
 * state, it then overlays the sub-window for the focused command. Which sub-window appears, and
 * which rows are highlighted, is read from shared fields such as officeExeNum_, fishChangeExeNum_,
 * hotelProExeNum_ and addFoodExeNum_ and their focus and page indexes, which other code advances.
 * While drawing, it registers touch rectangles through GameView.addTouch so input handling can
 * match taps to the rows just drawn. The bars and any open dialog are drawn last so they sit on
 * top.
 */
using System;
using System.Collections.Generic;
using mySystem.ui;
using mySystem.surface;
using mySystem.util;
using appli.surface;
using mySystem;

namespace appli.resource
{
    public partial class FieldMapManager
    {
        /// <summary>
        /// Draws everything for one frame into g. The first block paints the base screen and the
        /// second paints the command's sub-window. The bars and the dialog are drawn after both so
        /// they stay above them.
        /// </summary>
        private void drawSelectMapChip(Graphics g)
        {
            // Wraps the whole frame, so an exception from any list lookup, table index or cast of
            // a stored entry stops drawing for this frame instead of propagating.
            try
            {
                // Because the flag is set just above, the condition below holds on every call. The
                // tile view, menu and stats panel are therefore repainted each frame whatever the
                // execute state, and the flag is cleared again straight after.
                flashDrawFlag_ = true;

                if (selectMapChipExeNum_ == SELECT_MAP_CHIP_SELECT || flashDrawFlag_)
                {
                    flashDrawFlag_ = false;

                    // Limits drawing to the map view. The clip height is the game height minus the
                    // soft-key band, minus the view's top offset, minus a further 15 plus 18
                    // pixels, so nothing drawn here spills into the bottom bars. The clip stays
                    // until setDefDrawArea at the end of this block.
                    gc_.setClip(g, MAP_VIEW_AREA_X, MAP_VIEW_AREA_Y, MAP_VIEW_AREA_W, view_.getGameHeight() - view_.getSideSoftHeight() - MAP_VIEW_AREA_Y - 15 - 18);
                    // Paints the backdrop first so the tile and panels are drawn over it.
                    gc_.drawImage(g, ap_.getMapImg(50), 0, 0);

                    // Finds the point that centres one chip-sized rectangle in an area 240 pixels
                    // wide and as tall as the game height minus the soft-key band. The selected
                    // chip is drawn at this point.
                    int[] anchorPos = MyCanvas.getAnchorPos(MapChip2.CHIP_SIZE_W, MapChip2.CHIP_SIZE_H, 0, 0, 240, view_.getGameHeight() - view_.getSideSoftHeight(), MyCanvas.ANCHOR_CENTER);

                    // A connectID of -1 means the chip stands alone and is drawn once at the
                    // anchor. Any other value means it belongs to a group of joined chips that
                    // must be drawn together.
                    MapChip2 mapChip = getMapChip(selectPanelPos_.x, selectPanelPos_.y);
                    if (mapChip.connectID != -1)
                    {
                        // 絵柄を配慮しながら、Zソートして表示する
                        List<object> searchConnectChipResult_ = new List<object>();
                        // Fills the list with every chip sharing the selected chip's connectID,
                        // starting the search from the selected position.
                        searchConnectChip(searchConnectChipResult_, mapChip.connectID, selectPanelPos_.x, selectPanelPos_.y);

                        // Clears searchFindFlag on every chip in the map once the group is
                        // collected. The same reset is repeated after drawing, so no flag set
                        // during this pass survives into later searches.
                        for (int i = 0; i < mapData.Length; i++)
                        {
                            for (int j = 0; j < mapData[i].Length; j++)
                            {
                                mapData[i][j].searchFindFlag = false;
                            }
                        }
                        // The selected chip's map position becomes the origin: each group member
                        // is drawn at its offset from this chip plus the anchor. This keeps the
                        // group's layout while centring the selected chip. For example, with the
                        // selected chip at (100, 50), a member at (132, 66) and the anchor at
                        // (104, 120), the member is drawn at (136, 136).
                        int offPosX = mapChip.pos.x;
                        int offPosY = mapChip.pos.y;
                        for (int i = 0; i < searchConnectChipResult_.Count; i++)
                        {
                            MapChip2 mc = (MapChip2)searchConnectChipResult_[i];
                            // Registers each group member as a type-1 sort entry whose id is its
                            // index in the result list, so sorted entries can be mapped back to
                            // chips below.
                            insertGameObject(1, i, mc.pos.x, MapChip2.CHIP_SIZE_W, mc.pos.y, 0, true); // 足元のチップで片付けちゃう
                        }
                        // Orders the registered entries by depth, so chips further back are drawn
                        // first and nearer ones overlap them.
                        Zsort();

                        // Walks the sorted list and draws only type-1 entries, the ones registered
                        // above. Each entry's id indexes back into searchConnectChipResult_.
                        for (int i = 0; i < ZSrotList.Length; i++)
                        {
                            int[] GOBJP_ = ZSrotList[i];
                            if (GOBJP_[GOBJP_TYPE] == 1)
                            {
                                MapChip2 mc = (MapChip2)searchConnectChipResult_[GOBJP_[GOBJP_ID]];
                                int drawPosX = mc.pos.x - offPosX + anchorPos[0];
                                int drawPosY = mc.pos.y - offPosY + anchorPos[1];
                                mc.draw(g, drawPosX, drawPosY);
                            }
                        }
                        // Empties the sort list after use so these entries are not drawn again by
                        // another pass.
                        ZSrotListClear();
                        for (int i = 0; i < mapData.Length; i++)
                        {
                            for (int j = 0; j < mapData[i].Length; j++)
                            {
                                mapData[i][j].searchFindFlag = false;
                            }
                        }
                    }
                    else
                    {
                        // A lone chip is drawn directly at the centred anchor.
                        mapChip.draw(g, anchorPos[0], anchorPos[1]);
                    }

                    // The menu is drawn only when a command list exists and its first entry is a
                    // real command. Rows are 32 pixels tall, starting at y 42.
                    if (selectMapCommand_ != null && selectMapCommand_[0][0] != COMMAND_NONE)
                    {
                        for (int j = 0; j < selectMapCommand_.Length; j++)
                        {
                            // The focused row uses the lower half of the sub-menu sprite (source y
                            // 32) and other rows use the upper half (source y 0), so one 70 by 32
                            // strip serves both looks.
                            if (j == selectMapChipFocus_)
                            {
                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), 4, 42 + (j * 32), 0, 32, 70, 32);
                            }
                            else
                            {
                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_SUB_MENU), 4, 42 + (j * 32), 0, 0, 70, 32);
                            }
                            gc_.setColor(g, 255, 255, 255); // 白
                            // selectMapCommand_[j][0] is the command id, and it also indexes the
                            // label table. The label is centred at x 40 in bold with an outline
                            // colour.
                            gc_.drawStringBold(g, selectMapCommandList_[selectMapCommand_[j][0]], 40, 42 + 10 + (j * 32), Graphics.getColorOfRGB(50, 74, 132), Graphics.ANCHOR_CENTER);

                            if (selectMapCommand_[j][0] == COMMAND_CHANGE_FISH)
                            {
                                bool isNewIcon = false;
                                // Sets the new-icon flag if any picture-book entry from index 1
                                // upward carries the new mark; index 0 is never checked.
                                for (int k = 1; k < ap_.player.fishPictureBook.Length; k++)
                                {
                                    if (ap_.player.fishPictureBook[k][appli.obj.Player.FISHING_NEW_ICON] == AppData.YES)
                                    {
                                        isNewIcon = true;
                                    }
                                }
                                // The icon blinks, because it is drawn only on frames where blink_
                                // reports its flag set.
                                if (isNewIcon && blink_.getFlag())
                                {
                                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_NEW_ICON), 4 - 2, 42 + (j * 32));
                                }
                            }

                            // Menu rows accept touches only while the tile's own sub-flow is idle.
                            // That means the info office at OFFICE_INIT, a fishing area or chip
                            // type 31 with both fish change and bait at their initial states, a
                            // hotel at HOTEL_INIT, or ground with no pending sub-event. This keeps
                            // taps from reaching the menu while a sub-window is in use.
                            if ((selectPanel_.defType == MapChip2.DEF_TYPE_INFO_OFFICE && officeExeNum_ == OFFICE_INIT) ||
                                ((selectPanel_.defType == MapChip2.DEF_TYPE_FISHING_AREA || selectPanel_.chipType == MapChip2.TYPE_SEA_PORT) && fishChangeExeNum_ == FISH_CHANGE_INIT && addFoodExeNum_ == ADD_FOOD_INIT) ||
                                (selectPanel_.defType == MapChip2.DEF_TYPE_HOTEL && hotelProExeNum_ == HOTEL_INIT) ||
                                (selectPanel_.defType == MapChip2.DEF_TYPE_GROUND && ap_.subEvent.Count == 0))
                            {
                                // The row index j is OR-ed onto the base value 131072, giving each
                                // row its own touch code.
                                GameView.addTouch(g, 9, 4, 42 + (j * 32), 70, 32, 131072 | j);
                            }
                        }

                        // The cursor animation counter advances only while no sub-event is
                        // pending, so the cursor freezes during events. It wraps at 100000 to keep
                        // the value bounded.
                        if (ap_.subEvent.Count <= 0)
                        {
                            AppData.KeyAnimeT_++;
                            AppData.KeyAnimeT_ %= 100000;
                        }

                        // The arrow beside the focused row alternates between x 68 and x 69,
                        // switching every 6 counter ticks (counter / 6 mod 2), which makes it bob
                        // slightly.
                        gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COMMON), 68 + AppData.KeyAnimeT_ / 6 % 2, 42 + 14 + (selectMapChipFocus_ * 32), 174, 50, 16, 10);
                    }

                    string chipWindowName = string.Empty;
                    // Chip type 31 takes a fixed name from the string table. Every other tile
                    // looks up its name by event type and level.
                    if (selectPanel_.chipType == MapChip2.TYPE_SEA_PORT)
                    {
                        chipWindowName = AppData.STRTBL[AppData.STR_UMI];
                    }
                    else
                    {
                        chipWindowName = ap_.panelEventList[selectPanel_.getEventType()].panelName[selectPanel_.getLv()];
                    }
                    int nameBoxWidth = gc_.getFont().stringWidth(chipWindowName);
                    // The name plate is built from three slices of the menu-list image, all
                    // centred on x 120. A 22-pixel left cap ends at the text's left edge, a middle
                    // slice stretches to the measured text width, and a 22-pixel right cap
                    // follows. With a 60-pixel name, the left cap starts at x 68, the middle spans
                    // x 90 to 150 and the right cap starts at x 150.
                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST), 120 - nameBoxWidth / 2 - 22, 21, 0, 39, 22, 20);
                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST), 120 - nameBoxWidth / 2, 21, 22, 39, nameBoxWidth, 20);
                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST), 120 + nameBoxWidth / 2, 21, 213, 39, 22, 20);

                    gc_.setColor(g, 12, 76, 109);
                    gc_.drawAnchorString(g, chipWindowName, 0, 36, 240, 0, MyCanvas.ANCHOR_WIDTH_CENTER);

                    // The stats panel is 58 pixels tall and sits directly above the same 15 plus
                    // 18 pixel band kept clear at the bottom of the clip, so its top edge moves
                    // with the game height.
                    int panelStartY = view_.getGameHeight() - view_.getSideSoftHeight() - 15 - 18 - 58;

                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_MENU_LIST), 0, panelStartY, 0, 131, 240, 58);

                    // Only one stats layout is drawn. Chip type 31 gets a single explanation line,
                    // the info office and the hotel get a fee, visitors and upkeep table, and all
                    // other tiles get the parameter layout further down.
                    if (selectPanel_.chipType == MapChip2.TYPE_SEA_PORT)
                    {
                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_UMI_EXPL], 0, panelStartY + 35, 240, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                    }
                    else if (selectPanel_.defType == MapChip2.DEF_TYPE_INFO_OFFICE)
                    {
                        gc_.setColor(g, 50, 131, 174);
                        int fontOffY = panelStartY + 19;
                        // Labels go in a column at x 49, 16 pixels apart; the values drawn below
                        // use the same rows.
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 49, fontOffY);
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_NENKAN_RAIKYAKU], 49, fontOffY + 16);
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_UPKEEP], 49, fontOffY + 16 + 16);
                        int totalPrice = 0;
                        int totalCost = 0;
                        // The office state level adds a surcharge to upkeep: level 3 gives 105%,
                        // level 4 gives 120%, level 5 gives 150% and level 6 gives 200%. Any other
                        // level leaves 100%.
                        int status = ap_.player.stateList[appli.obj.Player.STATE_CUSTOM_OFFICE];
                        for (int i = 0; i < selectPanel_.setInfoOffice.Count; i++)
                        {
                            int[] list = (int[])selectPanel_.setInfoOffice[i];
                            // Fees sum each placed service's catalogue price; the surcharge
                            // applies to upkeep only.
                            totalPrice += ap_.officeList[list[0]].price;
                            int rate = 100;
                            if (status > 2)
                            {
                                if (status == 3) rate = 105;
                                if (status == 4) rate = 120;
                                if (status == 5) rate = 150;
                                if (status == 6) rate = 200;
                            }
                            // Scales each office's cost by the rate, then truncates it to a whole
                            // hundred before adding it to the total. For example, a cost of 1,234
                            // at level 4 becomes 1,234 × 120 / 100 = 1,480 and then 1,400. At
                            // level 2 the same cost becomes 1,200.
                            int officeCost = ap_.officeList[list[0]].cost * rate / 100;
                            officeCost /= 100;
                            officeCost *= 100;
                            totalCost += officeCost;
                        }
                        // Builds the three value lines in the same order as the labels. Each is
                        // right-aligned in a 138-pixel column starting at x 49 and stepping 16
                        // pixels.
                        string[] text = {
                            MyCanvas.commaSeparate(totalPrice) + AppData.STRTBL[AppData.STR_YEN],
                            MyCanvas.commaSeparate(selectPanel_.infoOfficeGuest) + AppData.STRTBL[AppData.STR_NIN],
                            AppData.STRTBL[AppData.STR_MONTH_SLA_S] + MyCanvas.commaSeparate(totalCost) + AppData.STRTBL[AppData.STR_YEN],
                        };
                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                        for (int i = 0; i < text.Length; i++)
                        {
                            gc_.drawAnchorString(g, text[i], 49, fontOffY + i * 16, 138, 0, MyCanvas.ANCHOR_RIGHT);
                        }
                    }
                    else if (selectPanel_.defType == MapChip2.DEF_TYPE_HOTEL)
                    {
                        int linePosY = panelStartY + 19;
                        gc_.setColor(g, 50, 131, 174);
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 49, linePosY);
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_NENKAN_RAIKYAKU], 49, linePosY + 16);
                        gc_.drawString(g, AppData.STRTBL[AppData.STR_UPKEEP], 49, linePosY + 16 + 16);
                        int totalPrice = 0;
                        int totalCost = 0;
                        // Hotel totals sum the fee and the upkeep of every placed dish.
                        for (int i = 0; i < selectPanel_.setHotelInfo.Count; i++)
                        {
                            int[] list = (int[])selectPanel_.setHotelInfo[i];
                            totalPrice += ap_.hotelList[list[0]].price;
                            // Hotel upkeep adds each dish's cost as stored, with no state
                            // surcharge and no rounding, unlike the office totals.
                            totalCost += ap_.hotelList[list[0]].cost;
                        }
                        string[] text = {
                            MyCanvas.commaSeparate(totalPrice) + AppData.STRTBL[AppData.STR_YEN],
                            MyCanvas.commaSeparate(selectPanel_.hotelComeGuest) + AppData.STRTBL[AppData.STR_NIN],
                            "月/ " + MyCanvas.commaSeparate(totalCost) + AppData.STRTBL[AppData.STR_YEN],
                        };
                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                        for (int i = 0; i < text.Length; i++)
                        {
                            gc_.drawAnchorString(g, text[i], 49, linePosY + i * 16, 138, 0, MyCanvas.ANCHOR_RIGHT);
                        }

                    }
                    else
                    {
                        // Event type 0 means nothing is placed on the tile, so a single message
                        // replaces the parameter rows.
                        if (selectPanel_.getEventType() == 0)
                        {
                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                            gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_HARVEST_NOTHING], 0, panelStartY + 35, 240, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                        }
                        else
                        {
                            int linePosY = panelStartY + 19;
                            gc_.setColor(g, 50, 131, 174);
                            gc_.drawString(g, AppData.STRTBL[AppData.STR_NINKI], 25, linePosY);
                            gc_.drawString(g, AppData.STRTBL[AppData.STR_KANKYOU], 95, linePosY);
                            gc_.drawString(g, AppData.STRTBL[AppData.STR_CHIMEIDO], 165, linePosY);
                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                            // Each parameter value is right-aligned in a 23-pixel box beside its
                            // label.
                            gc_.drawAnchorString(g, "" + selectPanel_.defParamSightseeing, 54, linePosY, 23, 0, MyCanvas.ANCHOR_RIGHT);
                            gc_.drawAnchorString(g, "" + selectPanel_.defParamNature, 124, linePosY, 23, 0, MyCanvas.ANCHOR_RIGHT);
                            gc_.drawAnchorString(g, "" + selectPanel_.defPramaPopular, 206, linePosY, 23, 0, MyCanvas.ANCHOR_RIGHT);
                            int connectFontAdd = 0;
                            // The join-effect line appears only when the bonus ratio is positive.
                            // It is centred by measuring the whole line once, then drawn in three
                            // pieces so the number can be black while the text around it stays
                            // blue.
                            if (selectPanelConnectAddRatio_ > 0)
                            {
                                connectFontAdd = 0;
                                gc_.setColor(g, 50, 131, 174);
                                string connectStr = AppData.STRTBL[AppData.STR_JOIN_EFFECT] + " +" + selectPanelConnectAddRatio_ + AppData.STRTBL[AppData.STR_PER_UP];
                                // Measures the whole line to get the starting x that centres it
                                // across the game width.
                                int[] drawPos = MyCanvas.getAnchorPos(gc_.getFont().stringWidth(connectStr), 0, 0, 0, view_.getGameWidth(), 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_JOIN_EFFECT], drawPos[0], panelStartY + 35);
                                gc_.setColor(g, 50, 131, 174);
                                string addStr = " " + selectPanelConnectAddRatio_ + "";
                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                // Each later piece starts at the first piece's x plus the measured
                                // width of everything drawn before it, so the pieces join without
                                // gaps.
                                gc_.drawString(g, addStr, drawPos[0] + gc_.getFont().stringWidth(AppData.STRTBL[AppData.STR_JOIN_EFFECT]), panelStartY + 35);
                                gc_.setColor(g, 50, 131, 174);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_PER_UP], drawPos[0] + gc_.getFont().stringWidth(AppData.STRTBL[AppData.STR_JOIN_EFFECT] + addStr), panelStartY + 35);
                            }

                            if (selectPanel_.defType == MapChip2.DEF_TYPE_GROUND)
                            {
                                int number = 0;
                                int workNumber = 0;
                                // Adds up the harvest rates the tile yields at its current level,
                                // split into food and work. An entry counts only if its harvest id
                                // is not negative and its unlock level minus one is at most the
                                // tile's level. At level 1, an entry unlocked at 2 counts (1 ≤ 1),
                                // but one unlocked at 3 does not (2 ≤ 1 is false).
                                for (int i = 0; i < ap_.panelEventList[selectPanel_.getEventType()].harvestRate.Length; i++)
                                {
                                    if (0 <= ap_.panelEventList[selectPanel_.getEventType()].harvestList[i] && ap_.panelEventList[selectPanel_.getEventType()].harvestGetLv[i] - 1 <= selectPanel_.getLv())
                                    {
                                        // harvestTypeList maps the harvest id to its category.
                                        // Entries of any category other than food or work add to
                                        // neither total.
                                        int typeNum = appli.script.PanelData.harvestTypeList[ap_.panelEventList[selectPanel_.getEventType()].harvestList[i]];
                                        if (typeNum == appli.script.PanelData.HARVEST_TYPE_FOOD)
                                        {
                                            number += ap_.panelEventList[selectPanel_.getEventType()].harvestRate[i];
                                        }
                                        if (typeNum == appli.script.PanelData.HARVEST_TYPE_WORK)
                                        {
                                            workNumber += ap_.panelEventList[selectPanel_.getEventType()].harvestRate[i];
                                        }
                                    }
                                }
                                // The harvest row is the panel's third line, two 16-pixel steps
                                // below the first.
                                linePosY = panelStartY + 19 + 16 + 16;
                                gc_.setColor(g, 50, 131, 174);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_HARVEST_NUM], 19, linePosY);
                                // Shifts this row's icons, numbers and unit labels 20 pixels to
                                // the right. The offset is reset to zero right after, so later
                                // drawing is not moved.
                                gc_.setOffsetPos(20, 0);
                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                // Both icons come from the harvest-icon strip, picked by source x
                                // (32 for food, 0 for work). They are drawn 13 pixels above the
                                // text baseline so they sit level with the numbers.
                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), 61, linePosY - 14 + connectFontAdd + 1, 2 * 16, 0, 16, 16);
                                gc_.drawAnchorString(g, "" + number, 76, linePosY + connectFontAdd, 24, 0, MyCanvas.ANCHOR_RIGHT);
                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), 136, linePosY - 14 + connectFontAdd + 1, 0 * 16, 0, 16, 16);
                                gc_.drawAnchorString(g, "" + workNumber, 151, linePosY + connectFontAdd, 24, 0, MyCanvas.ANCHOR_RIGHT);
                                gc_.setColor(g, 50, 131, 174);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_KO], 103, linePosY);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_KO], 178, linePosY);
                                gc_.setOffsetPos(0, 0);
                            }

                            if (selectPanel_.defType == MapChip2.DEF_TYPE_FISHING_AREA)
                            {
                                // For a fishing area, the species count is the number of
                                // setFishInfo entries and the total is the sum of their fish
                                // counts. With no entries, both show 0.
                                linePosY = panelStartY + 40;
                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_PARAM_ICON), 2 * 16 + 22, linePosY, 3 * 12, 0, 12, 12);
                                gc_.setColor(g, 50, 131, 174);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_SAKANA], 2 * 16 + 22 + 17, linePosY + 12);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_SYURYUI], 113, linePosY + 12);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_HIKI], 167, linePosY + 12);
                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                // The species count is right-aligned in a 28-pixel box.
                                gc_.drawAnchorString(g, "" + selectPanel_.setFishInfo.Count, 84, linePosY + 12, 28, 0, MyCanvas.ANCHOR_RIGHT);
                                int totalFishNum = 0;
                                for (int i = 0; i < selectPanel_.setFishInfo.Count; i++)
                                {
                                    int[] list = (int[])selectPanel_.setFishInfo[i];
                                    totalFishNum += list[MapChip2.SET_FISH_INFO_FISH_NUM];
                                }
                                gc_.drawAnchorString(g, "" + totalFishNum, 138, linePosY + 12, 28, 0, MyCanvas.ANCHOR_RIGHT);
                            }
                            // Resets the draw offset in every case other than the office and the
                            // hotel, so no offset from this panel carries into the execute-state
                            // drawing.
                            gc_.setOffsetPos(0, 0);
                        }
                    }
                    // Restores the full-screen draw area, ending the map-view clip set at the top
                    // of this block.
                    MyCanvas.setDefDrawArea(g);
                }

                // In the execute state, a sub-window for the focused command is drawn over the
                // base screen. Which window appears depends on the command id at the focus index.
                if (selectMapChipExeNum_ == SELECT_MAP_CHIP_EXE)
                {
                    // This return, like the sub-event returns below, also skips the bars and the
                    // dialog at the end of the method for this frame.
                    if (selectMapCommand_ == null) return;
                    // The go-to-fishing-area command draws nothing extra here.
                    if (selectMapCommand_[selectMapChipFocus_][0] != COMMAND_GO_FISHING_AREA)
                    {
                        if (selectMapCommand_[selectMapChipFocus_][0] == COMMAND_INFO_CHANGE_SERVICE)
                        {
                            // While any sub-event is pending, the service window is not drawn and
                            // the method returns before the bars and the dialog.
                            if (0 < ap_.subEvent.Count) return;

                            // OFFICE_SELECT shows the services already placed on the office, plus
                            // an add row. OFFICE_LIST_SELECT shows the catalogue to choose a
                            // replacement or an addition from.
                            if (officeExeNum_ == OFFICE_SELECT)
                            {
                                int width = 228;
                                int height = 132 + 50;
                                // drawWindow returns the window's top-left corner. Setting that
                                // corner as the draw offset lets every coordinate below be given
                                // relative to the window.
                                int[] drawWindow = AppData.drawWindow(g, -1, AppData.STRTBL[AppData.STR_SERVICE_HENKOU], width, height, 1);

                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);

                                AppData.drawBox(g, 10, 42, 199 + 8, 120);
                                gc_.setColor(g, 255, 184, 97);
                                // Highlights the focused row; rows are 19 pixels tall and start 4
                                // pixels into the box at y 42.
                                gc_.fillRect(g, 10 + 4, 42 + 4 + officeFocus_ * 19, 199, 19);

                                gc_.setColor(g, 169, 169, 169);
                                gc_.drawString(g, "现在的服务", 26, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 175, 31 + 6);
                                // The office state level doubles as the number of service slots
                                // the office can hold.
                                int officeMaxNum = ap_.player.stateList[appli.obj.Player.STATE_CUSTOM_OFFICE];
                                bool isShortage = false;
                                // When fewer services are placed than there are slots, the number
                                // of free slots is shown at the bottom right. With 4 slots and 1
                                // service, it shows 3.
                                if (selectPanel_.setInfoOffice.Count < officeMaxNum)
                                {
                                    isShortage = true;
                                }

                                if (isShortage)
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawAnchorString(g, "" + (officeMaxNum - selectPanel_.setInfoOffice.Count) + AppData.STRTBL[AppData.STR_SYU_TUIKA_KANOU], 144, 178, 262 - 193, 0, MyCanvas.ANCHOR_RIGHT);
                                }

                                // Limits the rows to the placed services plus one add row, so only
                                // one empty slot is offered even when several are free. With 4
                                // slots and 1 service, rows 0 and 1 are drawn and row 1 is the add
                                // row. With all 4 slots filled, no add row appears.
                                if (selectPanel_.setInfoOffice.Count + 1 < officeMaxNum)
                                {
                                    officeMaxNum = selectPanel_.setInfoOffice.Count + 1;
                                }

                                for (int i = 0; i < officeMaxNum; i++)
                                {
                                    // Rows below the service count show a placed service and its
                                    // fee; the remaining row is the blue add entry. Both kinds
                                    // register a touch carrying the row index.
                                    if (i < selectPanel_.setInfoOffice.Count)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                        int[] list = (int[])selectPanel_.setInfoOffice[i];
                                        string name = ap_.officeList[list[0]].name;
                                        gc_.drawString(g, name, 27, 60 + 1 + i * 19);
                                        gc_.drawAnchorString(g, MyCanvas.commaSeparate(ap_.officeList[list[0]].price) + AppData.STRTBL[AppData.STR_YEN], 167, 60 + 1 + i * 19, 41, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                        // The current draw offset is added to the touch rectangle
                                        // so it matches the row drawn under the window offset.
                                        GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (i * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | i);
                                    }
                                    else
                                    {
                                        gc_.setColor(g, 28, 28, 255);
                                        gc_.drawString(g, AppData.STRTBL[AppData.STR_SERVICE_TUIKA], 27, 60 + 1 + i * 19);
                                        GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (i * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | i);
                                    }
                                }

                                int[] checkOfficeList = null;
                                // The delete button appears only while the focus is on a placed
                                // service, not on the add row.
                                if (officeFocus_ < selectPanel_.setInfoOffice.Count)
                                {
                                    checkOfficeList = (int[])selectPanel_.setInfoOffice[officeFocus_];
                                }

                                if (checkOfficeList != null)
                                {
                                    drawDeleteButton(g, width, height);
                                }
                                // Clears the window offset before leaving, so later drawing is
                                // back in screen coordinates.
                                gc_.setOffsetPos(0, 0);
                            }
                            else if (officeExeNum_ == OFFICE_LIST_SELECT)
                            {
                                // The page count is the catalogue size divided by 6, rounded up.
                                // 13 entries give 2 full pages plus 1 left over, so 3 pages; an
                                // empty catalogue gives 0.
                                int totalPage = officeList_.Count / 6;
                                if (0 < officeList_.Count - totalPage * 6)
                                {
                                    totalPage++;
                                }
                                string chipWindowName = AppData.STRTBL[AppData.STR_SERVICE_HENKOU];
                                // The page counter is appended to the title only when there are
                                // two or more pages, and the left-right arrows follow the same
                                // rule.
                                if (1 < totalPage && 0 < totalPage)
                                {
                                    chipWindowName += "  " + (officePageFocus_ + 1) + "/" + totalPage;
                                }

                                int width = 228;
                                int height = 132 + 50;
                                int[] drawWindow = AppData.drawWindow(g, -1, chipWindowName, width, height, 1);
                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);
                                if (1 < totalPage)
                                {
                                    // The arrows start at x 20 and span the window width minus 40.
                                    AppData.smallLRMoveArrow(g, AppData.ARROW_TYPE_M, AppData.MOVE_LR_ARROW_LR, 20, 6, width - 40, true);
                                }
                                AppData.drawBox(g, 10, 42, 199 + 8, 120);

                                gc_.setColor(g, 169, 169, 169);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_MEISYOU], 36, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 125, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_UPKEEP], 171, 31 + 6);

                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                int drawCount = 0;
                                if (0 < officeList_.Count)
                                {
                                    // The highlight uses officeChangeFocus_ as a position within
                                    // the current page, not as an index into the whole catalogue.
                                    gc_.setColor(g, 255, 184, 97);

                                    // 選択位置を描画
                                    gc_.fillRect(g, 10 + 4, 42 + (officeChangeFocus_ * 19) + 4, 199, 19);
                                    // Draws the six entries of the current page, with fewer on a
                                    // short last page. drawCount counts the rows actually drawn
                                    // and sets both their y position and their touch code, so the
                                    // touch code is the position within the page.
                                    for (int i = officePageFocus_ * 6; i < officePageFocus_ * 6 + 6; i++)
                                    {
                                        if (i < officeList_.Count)
                                        {
                                            int[] list = (int[])officeList_[i];
                                            // Element 0 of each catalogue entry indexes the office
                                            // data table, as in the placed-service list.
                                            appli.script.InfoOffice afList = ap_.officeList[list[0]];

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                            gc_.drawString(g, "" + afList.name, 10 + 4 + 4, 60 + 1 + (drawCount * 19));

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
                                            gc_.drawAnchorString(g, MyCanvas.commaSeparate(afList.price) + AppData.STRTBL[AppData.STR_YEN], 106, 60 + 1 + (drawCount * 19), 54, 0, MyCanvas.ANCHOR_RIGHT);

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
                                            // Upkeep here uses the same state surcharge and
                                            // truncation to hundreds as the summary panel, so the
                                            // listed cost matches what the panel would add.
                                            int status = ap_.player.stateList[appli.obj.Player.STATE_CUSTOM_OFFICE];
                                            int rate = 100;
                                            if (status > 2)
                                            {
                                                if (status == 3) rate = 105;
                                                if (status == 4) rate = 120;
                                                if (status == 5) rate = 150;
                                                if (status == 6) rate = 200;
                                            }
                                            int officeCost = afList.cost * rate / 100;
                                            officeCost /= 100;
                                            officeCost *= 100;
                                            gc_.drawAnchorString(g, MyCanvas.commaSeparate(officeCost) + AppData.STRTBL[AppData.STR_YEN], 159, 60 + 1 + (drawCount * 19), 54, 0, MyCanvas.ANCHOR_RIGHT);
                                            // タッチ座標
                                            GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (drawCount * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | drawCount);

                                            drawCount++;
                                        }
                                    }
                                }
                                else
                                {
                                    // With an empty catalogue, a single message is shown and no
                                    // rows or touches are registered.
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_NO_ADD_SERVICE], 0, 60 + 1, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                }

                                gc_.setOffsetPos(0, 0);
                            }
                        }
                        else if (selectMapCommand_[selectMapChipFocus_][0] == COMMAND_CHANGE_FISH)
                        {
                            // The current-fish window is shown both in FISH_CHANGE_SELECT and in
                            // FISH_CHANGE_INIT.
                            if (fishChangeExeNum_ == FISH_CHANGE_SELECT || fishChangeExeNum_ == FISH_CHANGE_INIT)
                            {
                                int width = 228;
                                int height = 132 + 50;
                                int[] drawWindow = AppData.drawWindow(g, -1, AppData.STRTBL[AppData.STR_SAKANA_HENKOU], width, height, 1);
                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);

                                AppData.drawBox(g, 9, 42, 199 + 5, 120);

                                gc_.setColor(g, 169, 169, 169);
                                gc_.drawString(g, "现在的鱼", 26, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_KAZU], 190, 31 + 6);
                                bool isShortage = false;
                                // fishChangeSetMaxNum_ is the number of species the area can
                                // stock. Free slots are reported as in the service window.
                                if (selectPanel_.setFishInfo.Count < fishChangeSetMaxNum_)
                                {
                                    isShortage = true;
                                }

                                if (isShortage)
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawAnchorString(g, "" + (fishChangeSetMaxNum_ - selectPanel_.setFishInfo.Count) + AppData.STRTBL[AppData.STR_SYU_TUIKA_KANOU], 144, 178, 262 - 193, 0, MyCanvas.ANCHOR_RIGHT);
                                }

                                // The row count is the stocked species plus one add row, capped at
                                // the maximum. With a maximum of 8 and 3 species there are 4 rows;
                                // with 8 species there are 8 rows and no add row.
                                int focusNum = fishChangeSetMaxNum_;
                                if (selectPanel_.setFishInfo.Count + 1 < fishChangeSetMaxNum_)
                                {
                                    focusNum = selectPanel_.setFishInfo.Count + 1;
                                }

                                // Feeds the scroll bar the first visible row
                                // (fishChangeWorkFocus_, raised to 0 if negative) and the row
                                // count. With 5 rows or fewer, the bar gets zero position, zero
                                // range and a bar size of 1.
                                int focusNumVS = fishChangeWorkFocus_;
                                int focusNumMaxVS = focusNum;
                                if (focusNumVS < 0) focusNumVS = 0;
                                int showBarNum = 6;
                                if (focusNumMaxVS - (6 - 1) <= 0)
                                {
                                    focusNumVS = 0;
                                    focusNumMaxVS = 0;
                                    showBarNum = 1;
                                }
                                // The bar sits at the window's right edge, 5 pixels wide and 119
                                // pixels tall.
                                AppData.drawVerticalScroll(g, width - 6, drawWindow[1] + 72 + 66 - 94, 5, 119, focusNumVS, focusNumMaxVS, showBarNum);

                                // Converts the absolute focus into its position among the six
                                // visible rows by testing each visible row index. If the focus is
                                // out of view, the absolute index is kept.
                                int drawFocusPos = fishChangeFocus_;
                                for (int i = 0; i < 6; i++)
                                {
                                    if (fishChangeWorkFocus_ + i == fishChangeFocus_)
                                    {
                                        drawFocusPos = i;
                                    }
                                }

                                gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
                                // The cursor bar is 17 pixels tall and starts 5 pixels down its
                                // row, inset from the 19-pixel row edges.
                                gc_.fillRect(g, 10 + 4, 42 + (drawFocusPos * 19) + 5, 199 - 4, 17);

                                int drawCount = 0;
                                // Draws up to six rows, starting at the first visible row. Stocked
                                // entries whose fish id equals AppData.ERR_NUM are skipped without
                                // advancing drawCount, so the rows after them move up one slot.
                                for (int i = fishChangeWorkFocus_; i < fishChangeWorkFocus_ + 6; i++)
                                {
                                    if (i < focusNum)
                                    {
                                        if (i < selectPanel_.setFishInfo.Count)
                                        {
                                            int[] list = (int[])selectPanel_.setFishInfo[i];
                                            if (list[MapChip2.SET_FISH_INFO_FISH_ID] != AppData.ERR_NUM)
                                            {
                                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                                gc_.drawString(g, ap_.defFishData[list[MapChip2.SET_FISH_INFO_FISH_ID]].name, 27, 61 + (drawCount * 19));
                                                gc_.drawAnchorString(g, "" + list[MapChip2.SET_FISH_INFO_FISH_NUM], 175, 61 + (drawCount * 19), 43, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                                // Unlike the paged lists, the touch code here
                                                // carries the absolute row index i rather than the
                                                // visible position.
                                                GameView.addTouch(g, 11, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (drawCount * 19) + 5 + MyCanvas.drawOffsetPos_y, 195, 17, 131072 | i);
                                                drawCount++;
                                            }
                                        }
                                        else
                                        {
                                            // The add row takes the next visible slot after the
                                            // stocked fish.
                                            gc_.setColor(g, 28, 28, 255);
                                            gc_.drawString(g, AppData.STRTBL[AppData.STR_ADD_SAKANA], 27, 61 + (drawCount * 19));
                                            GameView.addTouch(g, 11, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (drawCount * 19) + 5 + MyCanvas.drawOffsetPos_y, 195, 17, 131072 | i);
                                            drawCount++;
                                        }
                                    }
                                }
                                gc_.setOffsetPos(0, 0);
                            }
                            // FISH_CHANGE_LIST_SELECT shows the picture book of caught fish to
                            // choose from, six to a page.
                            if (fishChangeExeNum_ == FISH_CHANGE_LIST_SELECT)
                            {
                                int windowWidthFishChange = 230 - 9;
                                int windowHeightFishChange = 182 - 11;
                                int totalPage = 0;
                                string chipWindowName = string.Empty;
                                chipWindowName = AppData.STRTBL[AppData.STR_ZUKAN];

                                // With no picture-book list, totalPage stays 0, so the title gets
                                // no counter and the arrows are hidden. A list with entries gives
                                // a page count rounded up; for example, 7 entries give 2 pages.
                                if (fishPictureBook_ != null)
                                {
                                    totalPage = fishPictureBook_.Count / 6;
                                    if (fishPictureBook_.Count % 6 != 0)
                                    {
                                        totalPage++;
                                    }

                                    if (0 < totalPage)
                                    {
                                        chipWindowName += "  " + (pictureBookPageFocus_ + 1) + "/" + totalPage;
                                    }
                                }

                                // The picture-book window is a little smaller than the other list
                                // windows, at 221 by 171.
                                int[] drawWindow = AppData.drawWindow(g, AppData.WINDOW_TYPE_INFO, chipWindowName, windowWidthFishChange, windowHeightFishChange, 1);
                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);
                                if (totalPage != 0)
                                {
                                    AppData.smallLRMoveArrow(g, AppData.ARROW_TYPE_M, AppData.MOVE_LR_ARROW_LR, 20, 6, windowWidthFishChange - 40, true);
                                }

                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_GRAY);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_SAKANA_NAMAE], 35, 31 + 5);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_TURI_SU], 101, 31 + 5);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_SAIDAI_SIZE], 158, 31 + 5);

                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                // A null list and an empty list each show their own message
                                // centred in the window. Only a list with entries draws rows.
                                if (fishPictureBook_ == null)
                                {
                                    gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_FISHING_ZERO], 0, 0, windowWidthFishChange, windowHeightFishChange, MyCanvas.ANCHOR_CENTER);
                                }
                                else
                                {
                                    if (fishPictureBook_.Count <= 0)
                                    {
                                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_NO_ADD_SAKANA], 0, 0, windowWidthFishChange, windowHeightFishChange, MyCanvas.ANCHOR_CENTER);
                                    }
                                    else
                                    {
                                        // The total number of species is shown at the bottom
                                        // right.
                                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_ZEN] + fishPictureBook_.Count + AppData.STRTBL[AppData.STR_SYURUI], 143, 166, 61, 0, MyCanvas.ANCHOR_RIGHT);
                                        gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
                                        // Rows here are 16 pixels tall, starting at y 49. The
                                        // highlight uses pictureBookFocus_ as the position within
                                        // the page.
                                        gc_.fillRect(g, 9 + 8, 49 + (pictureBookFocus_ * 16), 186 + 2, 16);
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                        int drawCount = 0;

                                        for (int i = pictureBookPageFocus_ * 6; i < pictureBookPageFocus_ * 6 + 6; i++)
                                        {
                                            if (i < fishPictureBook_.Count)
                                            {
                                                // Element 2 of each entry is the fish id used to
                                                // look up its data. The icon is taken from the
                                                // fish-icon strip by the fish's size category, 16
                                                // pixels per category.
                                                int[] list = (int[])fishPictureBook_[i];

                                                gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_FISH_ICON), 9 + 8, 49 + (drawCount * 16), ap_.defFishData[list[2]].sizeCategory * 16, 0 * 16, 16, 16);
                                                gc_.drawString(g, ap_.defFishData[list[2]].name, 36, 60 + (drawCount * 16) + 1 + 1);
                                                // The catch count and the largest size come from the
                                                // entry at the Player FISHING_NUM and
                                                // FISHING_MAX_SIZE indexes, each right-aligned with
                                                // its unit.
                                                gc_.drawAnchorString(g, list[appli.obj.Player.FISHING_NUM] + AppData.STRTBL[AppData.STR_KAI], 86, 61 + (drawCount * 16) + 1, 38, 0, MyCanvas.ANCHOR_RIGHT);
                                                gc_.drawAnchorString(g, list[appli.obj.Player.FISHING_MAX_SIZE] + AppData.STRTBL[AppData.STR_CM], 145, 61 + (drawCount * 16) + 1, 59, 0, MyCanvas.ANCHOR_RIGHT);

                                                // タッチ座標
                                                GameView.addTouch(g, 10, 9 + 8 + MyCanvas.drawOffsetPos_x, 49 + (drawCount * 16) + MyCanvas.drawOffsetPos_y, 186 + 2, 16, 131072 | drawCount);

                                                drawCount++;
                                            }
                                        }
                                    }
                                }
                                gc_.setOffsetPos(0, 0);
                            }
                        }
                        else if (selectMapCommand_[selectMapChipFocus_][0] == COMMAND_CHANGE_SERVICE)
                        {
                            // The dish window follows the same rule as the service window: nothing
                            // is drawn while a sub-event is pending.
                            if (0 < ap_.subEvent.Count) return;

                            if (hotelProExeNum_ == HOTEL_SELECT)
                            {
                                int width = 228;
                                int height = 132 + 50;
                                int[] drawWindow = AppData.drawWindow(g, -1, AppData.STRTBL[AppData.STR_COOK_HENKOU], width, height, 1);

                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);

                                AppData.drawBox(g, 10, 42, 199 + 8, 120);
                                gc_.setColor(g, 255, 184, 97);
                                gc_.fillRect(g, 10 + 4, 42 + 4 + hotelSelectFocus_ * 19, 199, 19);
                                gc_.setColor(g, 169, 169, 169);
                                gc_.drawString(g, "现在的料理", 26, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 175, 31 + 6);

                                // The number of dish slots depends on the hotel chip type: 18, 19
                                // and 20 take the level 1, 2 and 3 maxima. Any other chip type
                                // leaves 0, so no rows and no free-slot text are drawn.
                                int officeMaxNum = 0;
                                if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_1)
                                {
                                    officeMaxNum = MapChip2.SET_HOTEL_LV_1_MAX;

                                }
                                if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_2)
                                {
                                    officeMaxNum = MapChip2.SET_HOTEL_LV_2_MAX;
                                }
                                if (selectPanel_.chipType == MapChip2.TYPE_HOTEL_LV_3)
                                {
                                    officeMaxNum = MapChip2.SET_HOTEL_LV_3_MAX;
                                }

                                bool isShortage = false;
                                if (selectPanel_.setHotelInfo.Count < officeMaxNum)
                                {
                                    isShortage = true;
                                }

                                if (isShortage)
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawAnchorString(g, "" + (officeMaxNum - selectPanel_.setHotelInfo.Count) + AppData.STRTBL[AppData.STR_SYU_TUIKA_KANOU], 144, 178, 262 - 193, 0, MyCanvas.ANCHOR_RIGHT);
                                }

                                // Same cap as the service list: placed dishes plus one add row,
                                // never more than the maximum.
                                if (selectPanel_.setHotelInfo.Count + 1 < officeMaxNum)
                                {
                                    officeMaxNum = selectPanel_.setHotelInfo.Count + 1;
                                }

                                for (int i = 0; i < officeMaxNum; i++)
                                {
                                    if (i < selectPanel_.setHotelInfo.Count)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                        int[] list = (int[])selectPanel_.setHotelInfo[i];
                                        string name = ap_.hotelList[list[0]].name;
                                        gc_.drawString(g, name, 27, 60 + 1 + i * 19);
                                        gc_.drawAnchorString(g, MyCanvas.commaSeparate(ap_.hotelList[list[0]].price) + AppData.STRTBL[AppData.STR_YEN], 167, 60 + 1 + i * 19, 41, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                        GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (i * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | i);
                                    }
                                    else
                                    {
                                        gc_.setColor(g, 28, 28, 255);
                                        gc_.drawString(g, AppData.STRTBL[AppData.STR_ADD_COOK], 27, 60 + 1 + i * 19);
                                        GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (i * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | i);
                                    }
                                }

                                // The delete button is offered only while the focus is on a placed
                                // dish.
                                int[] checkHotelList = null;
                                if (hotelSelectFocus_ < selectPanel_.setHotelInfo.Count)
                                {
                                    checkHotelList = (int[])selectPanel_.setHotelInfo[hotelSelectFocus_];

                                }

                                if (checkHotelList != null)
                                {
                                    drawDeleteButton(g, width, height);
                                }
                                gc_.setOffsetPos(0, 0);
                            }

                            if (hotelProExeNum_ == HOTEL_LIST_SELECT)
                            {
                                // Pages are the dish catalogue size divided by 6, rounded up, as
                                // in the service catalogue.
                                int totalPage = hotelSelectList_.Count / 6;
                                if (0 < hotelSelectList_.Count - totalPage * 6)
                                {
                                    totalPage++;
                                }

                                string chipWindowName = AppData.STRTBL[AppData.STR_COOK_HENKOU];

                                if (1 < totalPage && 0 < totalPage)
                                {
                                    chipWindowName += "  " + (hotelPageFocus_ + 1) + "/" + totalPage;
                                }

                                int width = 228;
                                int height = 132 + 50;
                                int[] drawWindow = AppData.drawWindow(g, -1, chipWindowName, width, height, 1);

                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);
                                if (1 < totalPage)
                                {
                                    AppData.smallLRMoveArrow(g, AppData.ARROW_TYPE_M, AppData.MOVE_LR_ARROW_LR, 20, 6, width - 40, true);
                                }
                                AppData.drawBox(g, 10, 42, 199 + 8, 120);

                                gc_.setColor(g, 169, 169, 169);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_MEISYOU], 36, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_RYOUKIN], 125, 31 + 6);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_UPKEEP], 171, 31 + 6);

                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                int drawCount = 0;
                                if (0 < hotelSelectList_.Count)
                                {
                                    gc_.setColor(g, 255, 184, 97);
                                    // The highlight uses hotelFocus_ as the position within the
                                    // current page.
                                    gc_.fillRect(g, 10 + 4, 42 + 4 + hotelFocus_ * 19, 199, 19);
                                    for (int i = hotelPageFocus_ * 6; i < hotelPageFocus_ * 6 + 6; i++)
                                    {
                                        if (i < hotelSelectList_.Count)
                                        {
                                            int[] list = (int[])hotelSelectList_[i];
                                            appli.script.HotelList afList = ap_.hotelList[list[0]];

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                            gc_.drawString(g, "" + afList.name, 10 + 4 + 4, 60 + 1 + (drawCount * 19));

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
                                            gc_.drawAnchorString(g, MyCanvas.commaSeparate(afList.price) + AppData.STRTBL[AppData.STR_YEN], 106, 60 + 1 + (drawCount * 19), 54, 0, MyCanvas.ANCHOR_RIGHT);

                                            gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
                                            // Dish upkeep is listed as stored, with no surcharge,
                                            // matching the hotel summary panel.
                                            gc_.drawAnchorString(g, MyCanvas.commaSeparate(afList.cost) + AppData.STRTBL[AppData.STR_YEN], 159, 60 + 1 + (drawCount * 19), 54, 0, MyCanvas.ANCHOR_RIGHT);
                                            GameView.addTouch(g, 10, 10 + 4 + MyCanvas.drawOffsetPos_x, 42 + (drawCount * 19) + 4 + MyCanvas.drawOffsetPos_y, 199, 19, 131072 | drawCount);

                                            drawCount++;
                                        }
                                    }
                                }
                                else
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_NO_ADD_COOK], 0, 60 + 1, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                }

                                gc_.setOffsetPos(0, 0);
                            }
                        }
                        else if (selectMapCommand_[selectMapChipFocus_][0] == COMMAND_ADD_FOOD)
                        {
                            // The bait window is not drawn while a sub-event is pending.
                            if (0 < ap_.subEvent.Count) return;

                            // 餌投下メニュー
                            if (addFoodExeNum_ == ADD_FOOD_SELECT || addFoodExeNum_ == ADD_FOOD_THROW_FOOD || addFoodExeNum_ == ADD_FOOD_THROW_END)
                            {
                                // The select, throw and throw-end states share one window. It has
                                // a small animated scene at the top, with the quantity or result
                                // line and the decide button below.
                                int width = 232;
                                int height = 120 + 36;
                                int[] drawWindow = AppData.drawWindow(g, AppData.WINDOW_TYPE_NORMAL, "撒饵料", width, height, 1);
                                // view is used only to read the game height for the vertical
                                // adjustment below.
                                GameView view = GameView.getInstance();
                                // Clips the mini scene to a 219 by 76 area inside the window, so
                                // bait and splash sprites cannot draw outside it.
                                MyCanvas.setDrawArea(g, drawWindow[0] + 7, drawWindow[1] + 26, 219, 76);
                                int[] anchorPos = MyCanvas.getAnchorPos(width, height, 0, 0, 240, 240, MyCanvas.ANCHOR_CENTER);
                                // Both positions centre the window in a 240 by 240 square. The
                                // second is then moved down by half the height left over once
                                // VIEW_Y, the 18 and 15 pixel bands and 240 are taken from the
                                // game height. The gap between the two positions feeds the camera
                                // below.
                                int[] anchorPos2 = MyCanvas.getAnchorPos(width, height, 0, 0, 240, 240, MyCanvas.ANCHOR_CENTER);
                                anchorPos2[1] += (view.getGameHeight() - VIEW_Y - 18 - 15 - 240) / 2;
                                // Places the mini-window camera so the scene lines up with the
                                // window. Both offsets are passed multiplied by 4096, and the
                                // vertical one grows with the extra screen height computed above.
                                miniWindowCamera_.setPos(-78 * 4096, -(112 + (anchorPos2[1] - anchorPos[1])) * 4096);
                                MyCanvas.setCamera(miniWindowCamera_);
                                // While the camera is in use, the scene's sprites are positioned
                                // relative to it, which is why the drawing below uses small and
                                // negative coordinates. unuseCamera must follow before normal
                                // drawing resumes.
                                MyCanvas.useCamera();
                                {
                                    gc_.drawImage(g, ap_.commonImgMana_[AppData.COMMON_IMG_BAIT_BACK], -67, -44);
                                    MyCanvas.drawOffsetPos_y++;
                                    // Bait sprites are drawn only after the fisherman's animation
                                    // has passed at least twice.
                                    if (ap_.fishAreaMana.fishPlayer_.animeCount.getPassCount() >= 2) // 防止観光客モード途中参加時エサしか画像がない
                                    {
                                        // Only as many bait sprites as throwCount_ has passed are
                                        // drawn, so the baits appear one by one. Indices beyond
                                        // the end of addFoods_ are skipped, and a bait whose draw
                                        // flag is off is hidden.
                                        for (int i = 0, end = throwCount_.getPassCount(); i < end; i++)
                                        {
                                            if (i < addFoods_.Count)
                                            {
                                                appli.objectBase.ObjectBase obj = (appli.objectBase.ObjectBase)addFoods_[i];
                                                if (obj.drawInfo.drawFlag)
                                                {
                                                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_HARVEST_ICON), obj.drawInfo.x, obj.drawInfo.y, 16, 0, 16, 16);
                                                }
                                            }
                                        }
                                    }

                                    // Every splash effect is drawn after the baits so it appears
                                    // over them, each with its own image and draw info.
                                    for (int i = 0; i < addFoodSplash_.Count; i++)
                                    {
                                        appli.objectBase.ObjectBase obj = (appli.objectBase.ObjectBase)addFoodSplash_[i];
                                        gc_.drawImage(g, ap_.getCommonImg(obj.drawInfo.imageID), obj.drawInfo, 0, 0);
                                    }


                                    // A strip of the background is drawn again over the baits and
                                    // splashes, and the fisherman is drawn on top of it.
                                    gc_.drawImage(g, ap_.commonImgMana_[AppData.COMMON_IMG_BAIT_BACK], 52, 12, 119, 57, 100, 19);
                                    // The fisherman's frame comes from AppData.fishManAnime,
                                    // indexed by his current animation state.
                                    ap_.fishAreaMana.fishPlayer_.drawAnime(g, ap_.getCommonImg(), AppData.fishManAnime[ap_.fishAreaMana.fishPlayer_.drawInfo.animeState]);
                                    // The cooler-box sprite depends on the state. While selecting
                                    // or throwing, it uses the larger frame once the animation has
                                    // passed twice and the smaller frame before that. After the
                                    // throw, it always uses the smaller frame.
                                    if (addFoodExeNum_ == ADD_FOOD_THROW_FOOD || addFoodExeNum_ == ADD_FOOD_SELECT)
                                    {
                                        if (ap_.fishAreaMana.fishPlayer_.animeCount.getPassCount() >= 2) // 防止観光客モード途中参加時エサしか画像がない
                                        {
                                            gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COOLER_BOX), -47, -26, 0, 0, 22, 23);
                                        }
                                        else
                                        {
                                            gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COOLER_BOX), -42, -17, 23, 3 * 3, 17, 14);
                                        }
                                    }
                                    else if (addFoodExeNum_ == ADD_FOOD_THROW_END)
                                    {
                                        gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_COOLER_BOX), -42, -17, 23, 3 * 3, 17, 14);
                                    }
                                }
                                // Releases the camera and restores the full draw area, so the text
                                // and buttons below are drawn in plain window coordinates.
                                MyCanvas.unuseCamera();
                                MyCanvas.setDefDrawArea(g);

                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);

                                // When new fish were added, a balloon bobs beside the scene. Its y
                                // comes from balloonPosTable_, with each entry held for two counts
                                // before the table repeats. With a four-entry table, counts 0 to 7
                                // use entries 0, 0, 1, 1, 2, 2, 3, 3.
                                if (addFoodAddFishCheck_)
                                {
                                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_BALLOON), 147, 70 + balloonPosTable_[(addFoodNewFishBalloonCount_ / 2) % balloonPosTable_.Length], 0, 60, 50, 20);
                                }
                                // Until the throw ends, the quantity line is shown; after that,
                                // the result message takes its place.
                                if (addFoodExeNum_ == ADD_FOOD_SELECT || addFoodExeNum_ == ADD_FOOD_THROW_FOOD)
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawString(g, AppData.STRTBL[AppData.STR_ESA_WO], 50, 15 * 8 + 2);
                                    if (addFoodExeNum_ == ADD_FOOD_SELECT)
                                    {
                                        // The quantity box and its arrows accept touches only in
                                        // ADD_FOOD_SELECT, so the amount cannot change once the
                                        // throw has begun. The arrows are registered with their
                                        // own touch options and wide margins.
                                        GameView.addTouch(g, 3, 98 + MyCanvas.drawOffsetPos_x, 110 + MyCanvas.drawOffsetPos_y, 28, 13, 131072, TouchOption.create().margin(60, 60, 10, 10));
                                        AppData.smallLRMoveArrow(g, AppData.ARROW_TYPE_M, AppData.MOVE_LR_ARROW_LR, 92, 112, 36, (addFoodExeNum_ == ADD_FOOD_SELECT), TouchOption.create(TouchOption.FLAG_THROUGH).margin(60, 10, 20, 20), TouchOption.create(TouchOption.FLAG_THROUGH).margin(5, 60, 20, 20));
                                    }

                                    // addFoodDicedeFocus_ 0 highlights the quantity box, and 1
                                    // highlights the decide button below.
                                    if (addFoodDicedeFocus_ == 0)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
                                        gc_.fillRect(g, 98, 110, 28, 13);
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    }
                                    // addFoodFocus_ is the chosen bait amount, centred in the
                                    // 32-pixel box.
                                    gc_.drawAnchorString(g, "" + addFoodFocus_, 97, 15 * 8 + 2, 32, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    gc_.drawString(g, AppData.STRTBL[AppData.STR_KO_TOUNYU], 138, 15 * 8 + 2);

                                }
                                else
                                {
                                    // The result message slides into place. Its y is pushed down
                                    // by addFoodEndFontAnime_ / 10 pixels and clipped to a
                                    // 22-pixel strip. A value of 35 draws it 3 pixels low, and 0
                                    // draws it in place.
                                    int effectAddWord = addFoodEndFontAnime_ / 10;
                                    gc_.setClip(g, 12, 13 * 8, 210, 22);
                                    // addFoodWordFocus_ picks the message: 0 shows STR_KOUKA_NASI
                                    // in black, 1 shows STR_KANKYOUGA_S with addFoodPollution_ in
                                    // red, and 2 shows STR_INC_SAKANA in blue. Any other value
                                    // leaves the strip empty.
                                    if (addFoodWordFocus_ == 0)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_KOUKA_NASI], 0, 15 * 8 + 2 + effectAddWord, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    }
                                    if (addFoodWordFocus_ == 1)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_RED);
                                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_KANKYOUGA_S] + addFoodPollution_ + AppData.STRTBL[AppData.STR_S_AKKA], 0, 15 * 8 + 2 + effectAddWord, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    }
                                    if (addFoodWordFocus_ == 2)
                                    {
                                        gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
                                        gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_INC_SAKANA], 0, 15 * 8 + 2 + effectAddWord, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    }
                                    // Restores the full draw area, ending the message clip.
                                    MyCanvas.setDefDrawArea(g);
                                }

                                // The decide button is highlighted when it has the focus during
                                // selection, and always once the throw has ended.
                                if ((addFoodExeNum_ == ADD_FOOD_SELECT && addFoodDicedeFocus_ == 1) || addFoodExeNum_ == ADD_FOOD_THROW_END)
                                {
                                    gc_.setColor(g, MyCanvas.DEFAULT_CURSOR_COLOR);
                                    int[] posDecideButton = MyCanvas.getAnchorPos(38, 14, 0, height - 16 - 2 + 1 - 1, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    // fillRect is called on g directly, so the draw offset is
                                    // added by hand.
                                    g.fillRect(posDecideButton[0] + MyCanvas.drawOffsetPos_x, posDecideButton[1] + 1 + MyCanvas.drawOffsetPos_y, 38, 14);
                                    AppData.drawFingerSelectArrow(g, AppData.ANGLE_LEFT, true, 134, 141);
                                }

                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                gc_.drawAnchorString(g, AppData.STRTBL[AppData.STR_KETTEI], 0, height - 5, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);

                                // The decide button accepts touches during selection and after the
                                // throw, but not while the bait is in flight.
                                if (addFoodExeNum_ == ADD_FOOD_SELECT || addFoodExeNum_ == ADD_FOOD_THROW_END)
                                {
                                    int[] posDecideButton = MyCanvas.getAnchorPos(38, 14, 0, height - 16 - 2 + 1 - 1, width, 0, MyCanvas.ANCHOR_WIDTH_CENTER);
                                    // The touch code 131072 | 1 sets the button apart from the
                                    // quantity box, which is registered with 131072 alone.
                                    GameView.addTouch(g, 3, posDecideButton[0] + MyCanvas.drawOffsetPos_x, posDecideButton[1] + 1 + MyCanvas.drawOffsetPos_y, 38, 14, 131072 | 1, TouchOption.create(TouchOption.FLAG_TOUCH_F_RECT).margin(30, 30, 5, 20));
                                }

                                gc_.setOffsetPos(0, 0);
                            }

                            // リザルト画面
                            if (addFoodExeNum_ == ADD_FOOD_RESULT || addFoodExeNum_ == ADD_FOOD_RESULT_END)
                            {
                                int width = 140 + 91;
                                int height = 198;
                                int[] drawWindow = AppData.drawWindow(g, -1, AppData.STRTBL[AppData.STR_SAKANA_INC_DETAIL], width, height, 1);
                                gc_.setOffsetPos(drawWindow[0], drawWindow[1]);

                                // 魚名称表示
                                gc_.setColor(g, MyCanvas.DEFAULT_COLOR_GRAY);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_NAMAE], 34 + 8, 31 + 5);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_GOUKEI], 102 + 10, 31 + 5);
                                gc_.drawString(g, AppData.STRTBL[AppData.STR_ZOUKA], 164 + 10, 31 + 5);

                                AppData.drawBox(g, 8 + 2, 40, 198 + 10, 150);
                                // addFoodAddFishAnime_, addFoodAddFish_ and addFoodAddOrgFishNum_
                                // are read with the same index as setFishInfo, so each must be at
                                // least as long as it. Rows step down 16 pixels per species.
                                for (int i = 0; i < selectPanel_.setFishInfo.Count; i++)
                                {
                                    int[] list = (int[])selectPanel_.setFishInfo[i];
                                    appli.obj.Fish fish = ap_.defFishData[list[MapChip2.SET_FISH_INFO_FISH_ID]];
                                    gc_.drawImage(g, ap_.getCommonImg(AppData.COMMON_IMG_FISH_ICON), 25, 44 + i * 16, fish.sizeCategory * 16, 0 * 16, 16, 16);
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLACK);
                                    gc_.drawString(g, fish.name, 45, 57 + i * 16);
                                    // While the animation value divided by 10 is positive, the
                                    // total shows only the original count and the +n text is drawn
                                    // that many pixels low. Once it reaches 0 or below, the total
                                    // includes the increase and the text sits in place. For
                                    // example, with 10 fish, 3 added and an animation value of 25,
                                    // the total reads 10 and +3 is 2 pixels low; at a value of 5
                                    // the total reads 13.
                                    int effectAddWord = addFoodAddFishAnime_[i] / 10;
                                    int fishAddNum = 0;
                                    if (effectAddWord <= 0)
                                    {
                                        effectAddWord = 0;
                                        fishAddNum = addFoodAddFish_[i];
                                    }
                                    gc_.drawString(g, "" + (addFoodAddOrgFishNum_[i] + fishAddNum) + AppData.STRTBL[AppData.STR_HIKI], 119, 57 + i * 16);
                                    // Clips to this row's increase column so the sliding text is
                                    // cut at the row's edges; the clip is cleared after each row.
                                    gc_.setClip(g, 165, 46 + i * 16, 41, 16);
                                    gc_.setColor(g, MyCanvas.DEFAULT_COLOR_BLUE);
                                    // Species that gained nothing show no increase text.
                                    if (addFoodAddFish_[i] > 0)
                                    {
                                        gc_.drawString(g, "+" + addFoodAddFish_[i] + AppData.STRTBL[AppData.STR_HIKI], 174, 57 + i * 16 + effectAddWord);
                                    }
                                    MyCanvas.setDefDrawArea(g);
                                }

                                gc_.setOffsetPos(0, 0);
                                GameView.addTouch(2);
                            }
                        }
                    }

                }
                // The bars are drawn after the screen and sub-windows so they stay on top. The
                // early returns above skip them for that frame.
                updateOffscreenTopBar(g, true);
                updateOffscreenBottomBar(g, true);
                updateOffscreenFunListBar(g, true);

                {
                    // The dialog is drawn last, over everything else.
                    if (selectMapChipDialog != null) // ダイアログ
                    {
                        selectMapChipDialog.draw(g);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are otherwise ignored; with debug printing on, the exception and the
                // current execute state are logged.
                if (AppData.DEBUG_PRINT)
                {
                    Log.println(e);
                    Log.println("exe num=" + selectMapChipExeNum_);
                }
            }
        }

    }
}
