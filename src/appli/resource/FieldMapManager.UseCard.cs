/*
 * Runs one step of a card-play state machine per call, with the current step held in
 * useCardExeNum_ and all progress kept in fields of the partial class between calls. A use goes
 * from setup to choosing a tile (connect cards also need an adjacent second tile). It then moves
 * the camera to the tile and plays the drop animation, changing the map once at a fixed animation
 * frame. Effect balloons play out next, and a final pass refunds a lost info office, announces
 * changes and unlocks panels and works. Several state blocks are plain ifs rather than else-ifs,
 * so a single call can pass through more than one state. The result is USE_CARD_RETURN_STATE_THIS
 * while in progress, USE_CARD_RETURN_STATE_RETURN on cancel and USE_CARD_RETURN_STATE_COMPLETE
 * after the final pass.
 */
using System;
using mySystem.lib.geom;
using mySystem.ui;
using mySystem.util;
using appli.script;
using appli.obj;
using appli.objectBase;
using Sprite = UnityEngine.Sprite;
using mySystem.lib;

namespace appli.resource
{
    public partial class FieldMapManager
    {
        #region 使用卡.
        /// <summary>
        /// Each call advances at most a few states and then returns, so the timing counters below
        /// (anime count, drop count, animation pass count) only work when the method is called
        /// repeatedly until it stops returning USE_CARD_RETURN_STATE_THIS.
        /// </summary>
        private int proUseCard()
        {
            // Only the END block changes this to COMPLETE. Any exception thrown earlier therefore
            // still yields THIS, with useCardExeNum_ left in the state that failed.
            int retVal = USE_CARD_RETURN_STATE_THIS;
            // Every exception is caught and swallowed below, so a failing state is simply run
            // again on the next call. The cardChangeCheck_ guard keeps the map change from being
            // applied twice in that case.
            try
            {
                // The reset state runs once per card use. The SELECT test that follows is an
                // else-if, so the newly set SELECT state only runs from the next call.
                if (useCardExeNum_ == USE_CARD_INIT)
                {
                    useCardExeNum_ = USE_CARD_SELECT;
                    useCardNearPos_ = new Vector2D();
                    useCardAnimeCount_ = 0;
                    useCardDropCount_ = 0;
                    cardChangeCheck_ = false;
                    // Both lists are recreated for each use. Cancel and END set cardEffectBalloon_
                    // to null, so this reset must run before any state that reads it.
                    cardEffectBalloon_ = new System.Collections.Generic.List<Object>();
                    cardEffectList_ = new System.Collections.Generic.List<Object>();
                    useCardDialog = null;
                    useCardOldExeNum_ = AppData.ERR_NUM;
                    // cardEffect_ is a bare timing object: the CARD_DROP state plays the card
                    // effect animation on it, applies the map change when its pass count reaches
                    // 5, and ends the drop when that animation finishes.
                    cardEffect_ = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                    //まず、案内所の枚数があるかをチェック.
                    useCardInfoOfficeNum_ = 0;
                    isChangeNone_ = false;
                    // This whole-map total is the baseline that END compares with a fresh count; a
                    // drop between the two means an info office was lost to this card, and one
                    // card is refunded.
                    for (int i = 0; i < mapData.Length; i++)
                    {
                        for (int j = 0; j < mapData[i].Length; j++)
                        {
                            if (mapData[i][j].defType == MapChip2.DEF_TYPE_INFO_OFFICE)
                            {
                                useCardInfoOfficeNum_++;
                            }
                        }
                    }
                    // All four announcement fields start as "nothing to report". END only builds
                    // water or change-rule messages when they hold other values.
                    waterConnectType_ = AppData.ERR_NUM;
                    waterConnectNum_ = 0;
                    cardChangeType_ = CARD_CHANGE_TYPE_NONE;
                    cardChangeScrNum_ = AppData.ERR_NUM;
                }
                else if (useCardExeNum_ == USE_CARD_SELECT)
                {
                    // Soft key 2 is labelled as the back key. Pressing it cancels before any tile
                    // is committed.
                    gc_.setSoftLabel("", AppData.STRTBL[AppData.STR_MODORU]);
                    if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        //カードキャンセル.
                        useCardExeNum_ = USE_CARD_END;
                        cardEffectBalloon_ = null;
                        cardChangeCheck_ = false;
                        useCardDropCount_ = 0;
                        cardEffect_ = null;
                        useCardConnectPos_ = null;
                        useCardNearPos_ = null;
                        // Setting USE_CARD_END above is immediately overwritten with INIT, so a
                        // cancel skips the END pass (no refund, no announcements). The RETURN
                        // result tells the caller the card was not used and was not consumed.
                        useCardExeNum_ = USE_CARD_INIT;
                        return USE_CARD_RETURN_STATE_RETURN;
                    }

                    // Only the head of moveBalloon_ is processed each call and removed once
                    // proBottomWindow reports it finished, so queued windows play one after
                    // another.
                    if (0 < moveBalloon_.Count)
                    {
                        ObjectBase obj = (ObjectBase)moveBalloon_[0];
                        if (obj.proBottomWindow())
                        {
                            moveBalloon_.Remove(obj);
                        }
                    }
                    //カーソルを動かす.
                    moveCursor();

                    if (gc_.getKeyD(MyCanvas.KEY_SELECT))
                    {
                        // A null tile under the cursor makes the select press do nothing.
                        MapChip2 currentMapChip = getMapChip();
                        if (currentMapChip != null)
                        {
                            System.Collections.Generic.List<Object> searchResultList = new System.Collections.Generic.List<Object>();
                            // searchConnectChip fills the list with the tiles sharing this tile's
                            // connectID. Every search in this method is followed by
                            // initSearchFlag; keep that pairing when adding another search.
                            searchConnectChip(searchResultList, getMapChip().connectID, arrayPos_.x, arrayPos_.y);
                            initSearchFlag();
                            // Any tour-flagged tile in the connected group blocks the card, so a
                            // tour place also protects every tile linked to it, not only itself.
                            int tourCount = 0;
                            for (int i = 0; i < searchResultList.Count; i++)
                            {
                                MapChip2 mapChipTemp = (MapChip2)searchResultList[i];
                                if (mapChipTemp.tourFlag == AppData.YES)
                                {
                                    tourCount++;
                                }
                            }

                            // The previous use-card message is removed first so only the newest
                            // rejection is shown. Each rejection returns THIS and stays in SELECT,
                            // letting the player pick another tile.
                            deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                            //作中でないかをチェック.
                            if (currentMapChip.workFocus != AppData.ERR_NUM)
                            {
                                addStewardWindow(AppData.STRTBL[AppData.STR_KOUZITYU_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                return USE_CARD_RETURN_STATE_THIS;
                            }
                            if (0 < tourCount)
                            {
                                addStewardWindow(AppData.STRTBL[AppData.STR_TOURPLACE_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                return USE_CARD_RETURN_STATE_THIS;
                            }
                            if (currentMapChip.tourFlag == AppData.YES)
                            {
                                addStewardWindow(AppData.STRTBL[AppData.STR_TOURPLACE_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                return USE_CARD_RETURN_STATE_THIS;
                            }
                            // Non-connect cards act on the cursor tile alone. Ground and fishing
                            // area tiles accept any of them; hotels accept only destroy and
                            // un-connect cards; info offices accept only destroy cards. For
                            // example, a destroy card on a hotel passes, while a change card on a
                            // hotel gets STR_PANEL_NOUSE.
                            if (ap_.cardList[ap_.player.useCardTypeFocus_].defType != CardList.TYPE_CONNECT)
                            {
                                int defType = ap_.cardList[ap_.player.useCardTypeFocus_].defType;
                                if (currentMapChip.defType == MapChip2.DEF_TYPE_GROUND
                                        || currentMapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA
                                        || ((defType == CardList.TYPE_DESTROY || defType == CardList.TYPE_UN_CONNECT)
                                                && currentMapChip.defType == MapChip2.DEF_TYPE_HOTEL)
                                        || (defType == CardList.TYPE_DESTROY && currentMapChip.defType == MapChip2.DEF_TYPE_INFO_OFFICE)
                                   )
                                {
                                    int changeAfterNum = ap_.cardList[ap_.player.useCardTypeFocus_].changeAfter;
                                    // A card whose changeAfter is 21 is further limited to tiles
                                    // whose event type is 0 or 1; any other event type is rejected
                                    // with the same message.
                                    if (changeAfterNum == 21 && currentMapChip.getEventType() != 0 && currentMapChip.getEventType() != 1)
                                    {
                                        addStewardWindow(AppData.STRTBL[AppData.STR_PANEL_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                        return USE_CARD_RETURN_STATE_THIS;
                                    }

                                    // useCardArrayPos_ holds the chosen tile for all later states.
                                    // The target point is the tile's isometric position, x = (col
                                    // − row) × STEP_X and y = (col + row) × STEP_Y, offset by (40,
                                    // 3) and scaled by 0x1000. For col 3, row 1 that is (2·STEP_X
                                    // + 40, 4·STEP_Y + 3) × 4096, and later division by 0x1000
                                    // recovers the unscaled point.
                                    useCardArrayPos_ = new Vector2D(arrayPos_.x, arrayPos_.y);
                                    useCardNearPos_.x = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
                                    useCardNearPos_.y = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
                                    useCardNearPos_.x += 34 + 6;
                                    useCardNearPos_.y += -6 + 6 + 1 + 2;
                                    useCardNearPos_.x *= 0x1000;
                                    useCardNearPos_.y *= 0x1000;
                                    // The NEAR_PANEL block below is a separate if, so the camera
                                    // move starts within this same call.
                                    useCardExeNum_ = USE_CARD_NEAR_PANEL;
                                }
                                else
                                {
                                    addStewardWindow(AppData.STRTBL[AppData.STR_PANEL_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                    return USE_CARD_RETURN_STATE_THIS;
                                }
                            }
                            else
                            {
                                // A connect card needs a non-road first tile; a road tile is
                                // ignored without any message.
                                if (currentMapChip.defType != MapChip2.DEF_TYPE_ROAD)
                                {
                                    // Event type 21 is refused with a message but without a
                                    // return, so the state simply stays SELECT.
                                    if (currentMapChip.getEventType() == 21)
                                    {
                                        addStewardWindow(AppData.STRTBL[AppData.STR_ANNAIZYO_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                    }
                                    else
                                    {
                                        System.Collections.Generic.List<Object> searchResultList2 = new System.Collections.Generic.List<Object>();
                                        searchConnectChip(searchResultList2, getMapChip(arrayPos_.x, arrayPos_.y).connectID, arrayPos_.x, arrayPos_.y);
                                        initSearchFlag();
                                        // A tile whose group already holds 4 or more tiles cannot
                                        // start a connection; a group of 3 can. The total for both
                                        // tiles is checked again in CONNECT_PANEL.
                                        if (searchResultList2.Count < 4)
                                        {
                                            useCardArrayPos_ = new Vector2D(arrayPos_.x, arrayPos_.y);
                                            useCardNearPos_.x = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
                                            useCardNearPos_.y = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
                                            useCardNearPos_.x += 34 + 6;
                                            useCardNearPos_.y += -6 + 6 + 1 + 2;
                                            useCardNearPos_.x *= 0x1000;
                                            useCardNearPos_.y *= 0x1000;
                                            // useCardConnectPos_ keeps the scaled point of the
                                            // first tile; it is cleared on cancel and in END.
                                            useCardConnectPos_ = new Vector2D();
                                            useCardConnectPos_.x = useCardNearPos_.x;
                                            useCardConnectPos_.y = useCardNearPos_.y;
                                            deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                                            addStewardWindow("请选择连接目标的场所", false, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                            // CONNECT_PANEL is a separate if and runs in this same
                                            // call with the same key state. The cursor is normally
                                            // still on the first tile there, giving a distance of
                                            // 0, so the same press is not taken as the second
                                            // choice.
                                            useCardExeNum_ = USE_CARD_CONNECT_PANEL;
                                        }
                                        else
                                        {
                                            deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                                            addStewardWindow("无法连接4个以上\n", true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                            return USE_CARD_RETURN_STATE_THIS;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Second-tile state: the first tile is fixed, and the player moves the cursor to a
                // neighbour and confirms. The back key drops the first tile and returns to SELECT
                // without using the card.
                if (useCardExeNum_ == USE_CARD_CONNECT_PANEL)
                {
                    gc_.setSoftLabel("", AppData.STRTBL[AppData.STR_MODORU]);
                    if (gc_.getKeyD(MyCanvas.KEY_SOFT_2))
                    {
                        useCardArrayPos_ = null;
                        useCardConnectPos_ = null;
                        useCardExeNum_ = USE_CARD_SELECT;
                    }
                    else
                    {
                        // Same one-at-a-time window processing as in SELECT, so messages queued
                        // earlier keep playing while the second tile is chosen.
                        if (0 < moveBalloon_.Count)
                        {
                            ObjectBase obj = (ObjectBase)moveBalloon_[0];
                            if (obj.proBottomWindow())
                            {
                                moveBalloon_.Remove(obj);
                            }
                        }
                        //カーソルを動かす.
                        moveCursor();
                        if (gc_.getKeyD(MyCanvas.KEY_SELECT))
                        {
                            MapChip2 cur = getMapChip();
                            if (cur != null)
                            {
                                if (cur.defType != MapChip2.DEF_TYPE_ROAD)
                                {
                                    // The sum of the absolute grid differences must be exactly 1,
                                    // meaning a direct orthogonal neighbour. With the first tile
                                    // at (4,2), the cursor at (5,2) gives 1 and is accepted; (5,3)
                                    // gives 2 and (4,2) gives 0, and both are ignored silently.
                                    int absX = Math.Abs(arrayPos_.x - useCardArrayPos_.x);
                                    int absY = Math.Abs(arrayPos_.y - useCardArrayPos_.y);
                                    int absXY = Math.Abs(absX + absY);

                                    if (absXY == 1)
                                    {
                                        // searchResultList is the group of the cursor tile and
                                        // searchResultList2 the group of the first tile.
                                        // tourSearchChipList repeats the cursor search only for
                                        // the tour check.
                                        System.Collections.Generic.List<Object> searchResultList = new System.Collections.Generic.List<Object>();
                                        searchConnectChip(searchResultList, getMapChip(arrayPos_.x, arrayPos_.y).connectID, arrayPos_.x, arrayPos_.y);
                                        initSearchFlag();
                                        System.Collections.Generic.List<Object> searchResultList2 = new System.Collections.Generic.List<Object>();
                                        searchConnectChip(searchResultList2, getMapChip(useCardArrayPos_.x, useCardArrayPos_.y).connectID, useCardArrayPos_.x, useCardArrayPos_.y);
                                        initSearchFlag();

                                        System.Collections.Generic.List<Object> tourSearchChipList = new System.Collections.Generic.List<Object>();
                                        searchConnectChip(tourSearchChipList, getMapChip().connectID, arrayPos_.x, arrayPos_.y);
                                        initSearchFlag();
                                        int tourCount = 0;
                                        for (int i = 0; i < tourSearchChipList.Count; i++)
                                        {
                                            MapChip2 mapChipTemp = (MapChip2)tourSearchChipList[i];
                                            if (mapChipTemp.tourFlag == AppData.YES)
                                            {
                                                tourCount++;
                                            }
                                        }

                                        //作中でないかをチェック.
                                        if (cur.workFocus != AppData.ERR_NUM)
                                        {
                                            addStewardWindow(AppData.STRTBL[AppData.STR_KOUZITYU_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                            return USE_CARD_RETURN_STATE_THIS;
                                        }
                                        if (0 < tourCount)
                                        {
                                            addStewardWindow(AppData.STRTBL[AppData.STR_TOURPLACE_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                            return USE_CARD_RETURN_STATE_THIS;
                                        }
                                        if (cur.tourFlag == AppData.YES)
                                        {
                                            addStewardWindow(AppData.STRTBL[AppData.STR_TOURPLACE_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                            return USE_CARD_RETURN_STATE_THIS;
                                        }
                                        if (cur.getEventType() == 21)
                                        {
                                            addStewardWindow(AppData.STRTBL[AppData.STR_ANNAIZYO_NOUSE], true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                        }
                                        else
                                        {
                                            // An empty first-tile group still counts as 1 for the
                                            // lone tile itself, and the total must not exceed 4. A
                                            // cursor group of 3 plus an unlinked first tile gives
                                            // 3 + 1 = 4 and is accepted; 3 + 2 = 5 is refused.
                                            int tmpSrcListCount = searchResultList2.Count;
                                            if (tmpSrcListCount <= 0)
                                            {
                                                tmpSrcListCount = 1;
                                            }
                                            if (searchResultList.Count + tmpSrcListCount <= 4)
                                            {
                                                // The target point is recomputed for the second tile
                                                // (the cursor), so the camera moves there.
                                                // useCardArrayPos_ still names the first tile, and
                                                // the map change works on it.
                                                useCardNearPos_.x = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
                                                useCardNearPos_.y = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
                                                useCardNearPos_.x += 34 + 6;
                                                useCardNearPos_.y += -6 + 6 + 1 + 2;
                                                useCardNearPos_.x *= 0x1000;
                                                useCardNearPos_.y *= 0x1000;
                                                useCardExeNum_ = USE_CARD_NEAR_PANEL;
                                            }
                                            else
                                            {
                                                addStewardWindow("无法连接四个以上\n", true, ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                                                return USE_CARD_RETURN_STATE_THIS;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each call moves the draw position and camera one third of the remaining
                // distance, using integer division. A gap of 90 scaled units shrinks 90 → 60 → 40
                // → 27 → 18; on the fourth call the counter exceeds 3 and the position snaps
                // exactly onto the target.
                if (useCardExeNum_ == USE_CARD_NEAR_PANEL)
                {
                    useCardAnimeCount_++;
                    curDrawPos_.x += (useCardNearPos_.x - curDrawPos_.x) / 3;
                    curDrawPos_.y += (useCardNearPos_.y - curDrawPos_.y) / 3;
                    // The camera offset uses the unscaled target minus cursorX_/cursorY_, so it
                    // eases toward the tile in step with curDrawPos_.
                    setCameraPosition(camX_ + (((useCardNearPos_.x / 0x1000) - cursorX_) / 3), camY_ + (((useCardNearPos_.y / 0x1000) - cursorY_) / 3));
                    if (3 < useCardAnimeCount_)
                    {
                        curDrawPos_.setPos(useCardNearPos_.x, useCardNearPos_.y);
                        // After the snap the cursor is placed on the unscaled target, and the
                        // counter is cleared for reuse.
                        setCursor((useCardNearPos_.x / 0x1000), (useCardNearPos_.y / 0x1000));
                        useCardAnimeCount_ = 0;

                        // One effect object is queued for every tile in the first tile's group, or
                        // just for the tile itself when the search finds nothing. Each group
                        // tile's grid cell comes from getCellLocation at the chip's pixel centre
                        // and is projected with the isometric formula, without the (40, 3) offset
                        // or scaling.
                        if (useCardArrayPos_ != null)
                        {
                            //繋がりチップを検出.
                            System.Collections.Generic.List<Object> searchResultList = new System.Collections.Generic.List<Object>();
                            MapChip2 targetMapChip = getMapChip(useCardArrayPos_.x, useCardArrayPos_.y);
                            searchConnectChip(searchResultList, targetMapChip.connectID, useCardArrayPos_.x, useCardArrayPos_.y);
                            initSearchFlag();
                            if (0 < searchResultList.Count)
                            {
                                for (int i = 0; i < searchResultList.Count; i++)
                                {
                                    MapChip2 mapChipTemp = (MapChip2)searchResultList[i];
                                    int[] mapPos = AppData.getCellLocation(mapChipTemp.pos.x + MapChip2.CHIP_SIZE_W / 2,
                                                                                mapChipTemp.pos.y + MapChip2.CHIP_SIZE_H / 2,
                                                                                null);
                                    int nearPosX = mapPos[0] * MapChip2.STEP_X - mapPos[1] * MapChip2.STEP_X;
                                    int nearPosY = mapPos[1] * MapChip2.STEP_Y + mapPos[0] * MapChip2.STEP_Y;
                                    ObjectBase tmpObj = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                                    tmpObj.drawInfo.x = nearPosX;
                                    tmpObj.drawInfo.y = nearPosY;
                                    cardEffectList_.Add(tmpObj);
                                }
                            }
                            else
                            {
                                int nearPosX = useCardArrayPos_.x * MapChip2.STEP_X - useCardArrayPos_.y * MapChip2.STEP_X;
                                int nearPosY = useCardArrayPos_.y * MapChip2.STEP_Y + useCardArrayPos_.x * MapChip2.STEP_Y;
                                ObjectBase tmpObj = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                                tmpObj.drawInfo.x = nearPosX;
                                tmpObj.drawInfo.y = nearPosY;
                                cardEffectList_.Add(tmpObj);
                            }
                            // The same collection is repeated from arrayPos_. For connect cards
                            // that is the second tile; for other cards it is the tile already
                            // handled above.
                            searchResultList = new System.Collections.Generic.List<Object>();
                            targetMapChip = getMapChip(arrayPos_.x, arrayPos_.y);
                            searchConnectChip(searchResultList, targetMapChip.connectID, arrayPos_.x, arrayPos_.y);
                            initSearchFlag();
                            if (0 < searchResultList.Count)
                            {
                                for (int i = 0; i < searchResultList.Count; i++)
                                {
                                    MapChip2 mapChipTemp = (MapChip2)searchResultList[i];
                                    int[] mapPos = AppData.getCellLocation(mapChipTemp.pos.x + MapChip2.CHIP_SIZE_W / 2,
                                                                                mapChipTemp.pos.y + MapChip2.CHIP_SIZE_H / 2,
                                                                                null);
                                    int nearPosX = mapPos[0] * MapChip2.STEP_X - mapPos[1] * MapChip2.STEP_X;
                                    int nearPosY = mapPos[1] * MapChip2.STEP_Y + mapPos[0] * MapChip2.STEP_Y;
                                    ObjectBase tmpObj = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                                    tmpObj.drawInfo.x = nearPosX;
                                    tmpObj.drawInfo.y = nearPosY;
                                    cardEffectList_.Add(tmpObj);
                                }
                            }
                            else
                            {
                                int nearPosX = arrayPos_.x * MapChip2.STEP_X - arrayPos_.y * MapChip2.STEP_X;
                                int nearPosY = arrayPos_.y * MapChip2.STEP_Y + arrayPos_.x * MapChip2.STEP_Y;
                                ObjectBase tmpObj = new ObjectBase(ObjectBase.OBJ_TYPE_NONE);
                                tmpObj.drawInfo.x = nearPosX;
                                tmpObj.drawInfo.y = nearPosY;
                                cardEffectList_.Add(tmpObj);
                            }
                        }
                        // The sound plays once as the drop state begins.
                        ap_.sndManager.playSe(AppData.SE_CARD_EFFECT, false);
                        useCardExeNum_ = USE_CARD_CARD_DROP;
                    }
                    // The camera is re-centred on curDrawPos_ on every call of this state,
                    // including the snapping call.
                    MyCanvas.centerCamera(curCamera_,
                                               curDrawPos_,
                                               MyCanvas.DISPLAY_AREA_WIDTH,
                                               MyCanvas.DISPLAY_AREA_HEIGHT,
                                               100,
                                               1);
                }

                if (useCardExeNum_ == USE_CARD_CARD_DROP)
                {
                    // The drop counter rises by 2 per call, so nothing animates until it reaches
                    // USE_CARD_DROP_WAIT; a wait of 10 would be reached on the fifth call.
                    useCardDropCount_ += 2;
                    if (USE_CARD_DROP_WAIT <= useCardDropCount_)
                    {
                        // Once the card animation has run more than 10 frames, balloons that were
                        // already released (draw flag set) animate here. The cursor is kept hidden
                        // with a large invisibility count meanwhile.
                        if (10 < (cardEffect_.animeCount.getPassCount()))
                        {
                            cursorInvisibleCount_ = 2000;
                            for (int i = 0; i < cardEffectBalloon_.Count; i++)
                            {
                                ObjectBase tmpObj = (ObjectBase)cardEffectBalloon_[i];
                                if ((tmpObj.objType == ObjectBase.OBJ_TYPE_COL_ICON_ANIME)
                                        && (tmpObj.moveIconDrawFlag == true)
                                        && (tmpObj.moveIconPro()))
                                {
                                    cardEffectBalloon_.Remove(tmpObj);
                                }
                            }
                        }
                        // The list is walked backwards so removing a finished effect does not
                        // shift entries not yet visited.
                        for (int i = cardEffectList_.Count - 1; 0 <= i; i--)
                        {
                            ObjectBase tmpObj = (ObjectBase)cardEffectList_[i];
                            if (tmpObj.playAnime(AppData.cardEffectAnime, 0))
                            {
                                cardEffectList_.Remove(tmpObj);
                            }
                        }

                        // The card is consumed only when the card animation finishes: subCard
                        // removes one of the focused card type. The next state is EFFECT_BALLOON
                        // if balloons are queued and END otherwise, and all icon balloons are then
                        // released for drawing.
                        if (cardEffect_.playAnime(AppData.cardEffectAnime, 0))
                        {
                            ap_.player.subCard(ap_.player.useCardTypeFocus_, 1);
                            useCardExeNum_ = USE_CARD_END;
                            if (0 < cardEffectBalloon_.Count)
                            {
                                useCardExeNum_ = USE_CARD_EFFECT_BALLOON;
                            }
                            for (int i = 0; i < cardEffectBalloon_.Count; i++)
                            {
                                ObjectBase tmpObj = (ObjectBase)cardEffectBalloon_[i];
                                if (tmpObj.objType == ObjectBase.OBJ_TYPE_COL_ICON_ANIME)
                                {
                                    tmpObj.moveIconDrawFlag = true;
                                    if (tmpObj.moveIconPro())
                                    {
                                    }
                                }
                            }
                        }
                        // The map change happens once, when the card animation's pass count equals
                        // 5. cardChangeCheck_ blocks a repeat if the count stays at 5 over several
                        // calls, and INIT and END reset it for the next use.
                        if (cardEffect_.animeCount.getPassCount() == 5 && cardChangeCheck_ == false)
                        {
                            updateOffscreenMapFlag = true;
                            cardChangeCheck_ = true;
                            cursorInvisibleCount_ = 2000;
                            // useCardArrayPos_ is always set before NEAR_PANEL, so the change
                            // targets the first chosen tile.
                            MapChip2 useCardTargetMapChip = getMapChip(useCardArrayPos_.x, useCardArrayPos_.y);
                            if (ap_.cardList[ap_.player.useCardTypeFocus_].defType != CardList.TYPE_CONNECT
                                    && ap_.cardList[ap_.player.useCardTypeFocus_].defType != CardList.TYPE_UN_CONNECT)
                            {
                                int changeAfterType = AppData.ERR_NUM;
                                // The per-card-type counter on the tile is raised before the rule
                                // scan, so changeCheck already sees this use. For example, a rule
                                // needing two uses of a card matches on the second play.
                                useCardTargetMapChip.cardAddInfo[ap_.player.useCardTypeFocus_]++;
                                bool hitCardFlag = false;
                                // The first CHANGE_TYPE_CARD rule in changeList order whose
                                // changeCheck returns a type wins. Its index is kept so END can
                                // describe the rule, and cardChangeType_ is set to ADD.
                                for (int i = 0; i < ap_.changeList.Length; i++)
                                {
                                    if (ap_.changeList[i].changeType == ChangeList.CHANGE_TYPE_CARD)
                                    {
                                        changeAfterType = useCardTargetMapChip.changeCheck(ap_.changeList[i]);
                                        if (changeAfterType != AppData.ERR_NUM)
                                        {
                                            cardChangeType_ = CARD_CHANGE_TYPE_ADD;
                                            cardChangeScrNum_ = i;
                                            hitCardFlag = true;
                                            break;
                                        }
                                    }
                                }
                                // No rule matched. A destroy card then clears the tile's link
                                // before its type is changed.
                                if (changeAfterType == AppData.ERR_NUM)
                                {
                                    if (ap_.cardList[ap_.player.useCardTypeFocus_].defType == CardList.TYPE_DESTROY)
                                    {
                                        changeAfterType = ap_.cardList[ap_.player.useCardTypeFocus_].changeAfter;

                                        MapChip2 tourClearMapChip = getMapChip(useCardArrayPos_.x, useCardArrayPos_.y);
                                        tourClearMapChip.connectID = -1;
                                        // The sweep resets every linked tile that has no
                                        // getAngleChip neighbour with the same connectID. With a
                                        // two-tile link A–B, clearing A leaves B without a match,
                                        // so B becomes -1 too. Only isolated tiles are cleared, so
                                        // a longer chain split in the middle keeps one ID on both
                                        // halves.
                                        for (int fieldY = 0; fieldY < mapData.Length; fieldY++)
                                        {
                                            for (int fieldX = 0; fieldX < mapData[fieldY].Length; fieldX++)
                                            {
                                                if (mapData[fieldY][fieldX].connectID != -1)
                                                {
                                                    MapChip2[] angleChip = getAngleChip(fieldX, fieldY);
                                                    int connectCount = 0;
                                                    for (int k = 0; k < angleChip.Length; k++)
                                                    {
                                                        if (angleChip[k] != null)
                                                        {
                                                            if (angleChip[k].connectID != -1)
                                                            {
                                                                if (angleChip[k].connectID == mapData[fieldY][fieldX].connectID)
                                                                {
                                                                    connectCount++;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if (connectCount == 0)
                                                    {
                                                        mapData[fieldY][fieldX].connectID = -1;
                                                    }
                                                }
                                            }
                                        }
                                        // checkConnectPanel is called with true for the cleared
                                        // tile, after the sweep has finished.
                                        checkConnectPanel(tourClearMapChip, true);
                                    }

                                    // Chip types 0 and 1 take the card's changeAfter. For any
                                    // other chip type, a destroy card still has changeAfter from
                                    // above, while other cards stay at ERR_NUM and end in the "no
                                    // change" message.
                                    if (useCardTargetMapChip.chipType == 0 || useCardTargetMapChip.chipType == 1)
                                    {
                                        changeAfterType = ap_.cardList[ap_.player.useCardTypeFocus_].changeAfter;
                                    }
                                }
                                // The tile only changes when a new type was found that differs
                                // from the current one. Otherwise the "no change" message is shown
                                // and isChangeNone_ is set.
                                if (changeAfterType != AppData.ERR_NUM && useCardTargetMapChip.chipType != changeAfterType)
                                {
                                    updateOffscreenMapFlag = true;
                                    //釣りカードの時のみの処理.
                                    if (!hitCardFlag && ap_.cardList[ap_.player.useCardTypeFocus_].fishingAreaType != -1)
                                    {
                                        int fishingType = ap_.cardList[ap_.player.useCardTypeFocus_].fishingAreaType;
                                        if (fishingType == 0)
                                        {
                                            //海釣り.
                                            changeAfterType = 32;
                                        }
                                        if (fishingType == 4)
                                        {
                                            //池釣り.
                                            changeAfterType = 33;
                                        }
                                    }
                                    // init rebuilds the chip for the new type. defType is then
                                    // derived from the resulting chipType, so it must come after
                                    // init, and fishingAreaType is copied from the card (-1 for
                                    // non-fishing cards).
                                    useCardTargetMapChip.init(changeAfterType);
                                    useCardTargetMapChip.defType = MapChip2.getImgIDtoDefType(useCardTargetMapChip.chipType);
                                    useCardTargetMapChip.fishingAreaType = ap_.cardList[ap_.player.useCardTypeFocus_].fishingAreaType;
                                    checkConnectPanel(useCardTargetMapChip, false);
                                    // A balloon is added only while none is queued, so each use
                                    // gets at most one change balloon from here. It sits at the
                                    // tile's isometric point offset by (15, −10), with a 15-frame
                                    // delay and divide rate 20, and stays hidden until the card
                                    // animation finishes.
                                    if (cardEffectBalloon_.Count <= 0)
                                    {
                                        ObjectBase addBalloon = new ObjectBase(ObjectBase.OBJ_TYPE_COL_ICON_ANIME);
                                        int[] mapPos = AppData.getCellLocation(useCardTargetMapChip.pos.x + MapChip2.CHIP_SIZE_W / 2,
                                                                                    useCardTargetMapChip.pos.y + MapChip2.CHIP_SIZE_H / 2,
                                                                                    null);
                                        addBalloon.drawInfo.x = mapPos[0] * MapChip2.STEP_X - mapPos[1] * MapChip2.STEP_X;
                                        addBalloon.drawInfo.y = mapPos[1] * MapChip2.STEP_Y + mapPos[0] * MapChip2.STEP_Y;
                                        addBalloon.drawInfo.x += 15;
                                        addBalloon.drawInfo.y += -10;
                                        addBalloon.moveIconDelayFrame_ = 15;
                                        addBalloon.moveIconWaitTime = 0;
                                        addBalloon.moveIconDivRate_ = 20;
                                        addBalloon.moveIconDrawFlag = false;
                                        cardEffectBalloon_.Add(addBalloon);
                                    }
                                }
                                else
                                {
                                    addStewardWindow(AppData.STRTBL[AppData.STR_HENKANASHI], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                                    isChangeNone_ = true;
                                }
                            }
                            else
                            {
                                // Connect card: connectIDs are merged between the first tile
                                // (useCardTargetMapChip) and the cursor tile.
                                if (ap_.cardList[ap_.player.useCardTypeFocus_].defType == CardList.TYPE_CONNECT)
                                {
                                    //繋がりチップを検出.
                                    System.Collections.Generic.List<Object> searchResultList = new System.Collections.Generic.List<Object>();
                                    searchConnectChip(searchResultList, useCardTargetMapChip.connectID, useCardArrayPos_.x, useCardArrayPos_.y);
                                    initSearchFlag();

                                    MapChip2 currentMapChip = getMapChip();
                                    // When both tiles are unlinked they receive a fresh ID from
                                    // STATE_PANEL_CONNECT_ALL_NUM, and the counter is then raised.
                                    // With the counter at 7, both tiles get 7 and the counter
                                    // becomes 8, so later new links never reuse 7.
                                    if (currentMapChip.connectID == -1 && useCardTargetMapChip.connectID == -1)
                                    {
                                        useCardTargetMapChip.connectID = ap_.player.stateList[Player.STATE_PANEL_CONNECT_ALL_NUM];
                                        currentMapChip.connectID = ap_.player.stateList[Player.STATE_PANEL_CONNECT_ALL_NUM];
                                        ap_.player.stateList[Player.STATE_PANEL_CONNECT_ALL_NUM]++;
                                    }
                                    else
                                    {
                                        // When only the cursor tile is unlinked, it joins the
                                        // first tile's group.
                                        if (currentMapChip.connectID == -1)
                                        {
                                            currentMapChip.connectID = useCardTargetMapChip.connectID;
                                        }
                                        else
                                        {
                                            //繋がりチップ同士の組み合わせ.
                                            if (0 < searchResultList.Count)
                                            {
                                                // When the cursor tile is linked and the first
                                                // tile's group search found tiles, every tile in
                                                // that group is relabelled to the cursor's ID,
                                                // merging the two groups. The earlier size check
                                                // keeps the merged group at 4 or fewer.
                                                for (int i = 0; i < searchResultList.Count; i++)
                                                {
                                                    MapChip2 mapChipTemp = (MapChip2)searchResultList[i];
                                                    mapChipTemp.connectID = currentMapChip.connectID;
                                                }
                                            }
                                            //１つの繋がりチップを複数の繋がりチップ.
                                            else
                                            {
                                                // When the search found nothing, the ID is copied
                                                // toward whichever tile is unlinked; if both are
                                                // linked, the cursor tile takes the first tile's ID.
                                                if (useCardTargetMapChip.connectID == -1 && currentMapChip.connectID != -1)
                                                {
                                                    useCardTargetMapChip.connectID = currentMapChip.connectID;
                                                }
                                                else
                                                {
                                                    currentMapChip.connectID = useCardTargetMapChip.connectID;
                                                }
                                            }
                                        }
                                    }
                                    // checkConnectPanel runs on the first tile once the IDs are
                                    // final. The "joined" message appears only when no balloon is
                                    // queued.
                                    checkConnectPanel(useCardTargetMapChip, false);
                                    if (cardEffectBalloon_.Count <= 0)
                                    {
                                        addStewardWindow(AppData.STRTBL[AppData.STR_JOINED], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                                    }
                                }
                                else if (ap_.cardList[ap_.player.useCardTypeFocus_].defType == CardList.TYPE_UN_CONNECT)
                                {
                                    // The un-connect card performs the same unlink and
                                    // isolated-tile sweep as the destroy card, but leaves the tile
                                    // type and its card counter unchanged.
                                    MapChip2 tourClearMapChip = getMapChip(useCardArrayPos_.x, useCardArrayPos_.y);
                                    tourClearMapChip.connectID = -1;
                                    for (int fieldY = 0; fieldY < mapData.Length; fieldY++)
                                    {
                                        for (int fieldX = 0; fieldX < mapData[fieldY].Length; fieldX++)
                                        {
                                            if (mapData[fieldY][fieldX].connectID != -1)
                                            {
                                                MapChip2[] angleChip = getAngleChip(fieldX, fieldY);
                                                int connectCount = 0;
                                                for (int k = 0; k < angleChip.Length; k++)
                                                {
                                                    if (angleChip[k] != null)
                                                    {
                                                        if (angleChip[k].connectID != -1)
                                                        {
                                                            if (angleChip[k].connectID == mapData[fieldY][fieldX].connectID)
                                                            {
                                                                connectCount++;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (connectCount == 0)
                                                {
                                                    mapData[fieldY][fieldX].connectID = -1;
                                                }
                                            }
                                        }
                                    }
                                    checkConnectPanel(tourClearMapChip, true);
                                }
                            }
                        }
                    }
                }
                else if (useCardExeNum_ == USE_CARD_EFFECT_BALLOON)
                {
                    // Balloons are processed backwards so removal is safe. Icon balloons end when
                    // moveIconPro reports done, bottom windows when proBottomWindow does; when the
                    // list is empty, END follows in this same call.
                    for (int i = cardEffectBalloon_.Count - 1; 0 <= i; i--)
                    {
                        ObjectBase tmpObj = (ObjectBase)cardEffectBalloon_[i];
                        if (tmpObj.objType == ObjectBase.OBJ_TYPE_COL_ICON_ANIME && tmpObj.moveIconPro())
                        {
                            cardEffectBalloon_.Remove(tmpObj);
                        }
                        if (tmpObj.objType == ObjectBase.OBJ_TYPE_BOTTOM_INFO_WINDO_2 && tmpObj.proBottomWindow())
                        {
                            cardEffectBalloon_.Remove(tmpObj);
                        }
                    }
                    if (cardEffectBalloon_.Count <= 0)
                    {
                        useCardExeNum_ = USE_CARD_END;
                    }
                }
                else if (useCardExeNum_ == USE_CARD_DIALOG)
                {
                    // The dialog is processed until it returns YES, then the state saved in
                    // useCardOldExeNum_ resumes. Any other result keeps waiting.
                    int retState = useCardDialog.process();
                    if (retState == EventWindow.RETURN_STATE_DIALOG_YES)
                    {
                        useCardExeNum_ = useCardOldExeNum_;
                        useCardDialog = null;
                    }
                }
                //保険判定.
                if (useCardExeNum_ == USE_CARD_END)
                {
                    // END is a separate if, so it runs in the same call that set it in CARD_DROP
                    // or EFFECT_BALLOON.
                    deleteStewardWindow(ObjectBase.HITUJI_TALK_TYPE_USE_CARD);
                    // useCardArrayPos_ is only non-null when a tile was chosen during a use, and
                    // the cursor is hidden in that case.
                    if (useCardArrayPos_ != null)
                    {
                        cursorInvisibleCount_ = 2000;     // カーソル非表示カウンター	:0で表示、1以上で非表示.
                    }

                    // beforeCount holds the info office count after the card's effect, compared
                    // below with the baseline taken at INIT. fishingAreaCount counts all fishing
                    // areas now on the map.
                    int beforeCount = 0;
                    int fishingAreaCount = 0;
                    for (int i = 0; i < mapData.Length; i++)
                    {
                        for (int j = 0; j < mapData[i].Length; j++)
                        {
                            if (mapData[i][j].defType == MapChip2.DEF_TYPE_INFO_OFFICE)
                            {
                                beforeCount++;
                            }
                            if (mapData[i][j].defType == MapChip2.DEF_TYPE_FISHING_AREA)
                            {
                                fishingAreaCount++;
                            }
                        }
                    }
                    // When the count fell, exactly one card is added, even if more than one office
                    // was lost. The loop keeps the last cardList index whose changeAfter is 21,
                    // and addCardNum stays -1 if none has it. A fixed event and a message follow.
                    if (beforeCount < useCardInfoOfficeNum_)
                    {
                        int addCardNum = -1;
                        if (AppData.DEBUG_PRINT)
                        {
                            // Both counts are printed only in debug builds.
                            Console.WriteLine("before=" + useCardInfoOfficeNum_);
                            Console.WriteLine("after=" + beforeCount);
                        }
                        for (int i = 0; i < ap_.cardList.Length; i++)
                        {
                            if (ap_.cardList[i].changeAfter == 21)
                            {
                                //案内所の枚数.
                                addCardNum = i;
                            }
                        }
                        ap_.player.addCard(addCardNum, 1);
                        //案内所保険、加入イベント.
                        ap_.exeFixedEvent(AppData.EVENT_BREAK_INFFO_OFFICE);
                        addStewardWindow(AppData.STRTBL[AppData.STR_ANNAIZYO_HOKYU], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
                    // cardChangeList_ has one slot per panel type, sized from openPanel. Each
                    // non-road tile marks its event type, used directly as the index, so the
                    // result lists every panel type currently on the map.
                    cardChangeList_ = new int[ap_.player.openPanel.Length];
                    for (int i = 0; i < cardChangeList_.Length; i++)
                    {
                        cardChangeList_[i] = AppData.NO;
                    }
                    for (int i = 0; i < ap_.fieldMapMana.mapData.Length; i++)
                    {
                        for (int j = 0; j < ap_.fieldMapMana.mapData[i].Length; j++)
                        {
                            MapChip2 mapChipTemp = ap_.fieldMapMana.mapData[i][j];
                            if (mapChipTemp.defType != MapChip2.DEF_TYPE_ROAD)
                            {
                                cardChangeList_[mapChipTemp.getEventType()] = AppData.YES;
                            }
                        }
                    }

                    //案内所イベント展開.
                    if (cardChangeScrNum_ != AppData.ERR_NUM)
                    {
                        // The rule found during the map change is described in a talk window. ADD
                        // lists the target panel's name, each script entry's card name and use
                        // count, and then the resulting panel.
                        ChangeList changeListTemp = ap_.changeList[cardChangeScrNum_];
                        if (cardChangeType_ == CARD_CHANGE_TYPE_ADD)
                        {
                            string str = "「" + ap_.panelEventList[changeListTemp.changeTargetType].defName + "」 ";
                            for (int i = 0; i < changeListTemp.changeScript.Length; i++)
                            {
                                str += ap_.cardList[changeListTemp.changeScript[i][ChangeList.EFFECT_TYPE]].name + " ";
                                str += changeListTemp.changeScript[i][ChangeList.EFFECT_NUM] + "枚使用了的时候…";
                                str += "\n\\@";
                            }
                            str += ap_.panelEventList[changeListTemp.changeAfter].defName + "变化了";
                            ap_.subEvent.Add(EventWindow.createTalkWindow(-1, -1, "", new string[] { str }, "\n"));
                        }
                        if (cardChangeType_ == CARD_CHANGE_TYPE_CONNECT)
                        {
                            // The connect form lists the target panel, then each script entry's
                            // panel name and count, then the resulting panel; it is queued as a
                            // talk window like the ADD form.
                            string str = ap_.panelEventList[changeListTemp.changeTargetType].defName + "和";
                            for (int i = 0; i < changeListTemp.changeScript.Length; i++)
                            {
                                if (i < changeListTemp.changeScript.Length - 1)
                                {
                                    str += ap_.panelEventList[changeListTemp.changeScript[i][ChangeList.EFFECT_TYPE]].defName + "";
                                    str += changeListTemp.changeScript[i][ChangeList.EFFECT_NUM] + " ";
                                }
                                else
                                {
                                    str += ap_.panelEventList[changeListTemp.changeScript[i][ChangeList.EFFECT_TYPE]].defName + "";
                                    str += changeListTemp.changeScript[i][ChangeList.EFFECT_NUM] + " ";
                                }
                            }
                            str += "连接了的时候…";
                            str += "\n\\@";
                            str += "「" + ap_.panelEventList[changeListTemp.changeAfter].defName + "」变化了";
                            ap_.subEvent.Add(EventWindow.createTalkWindow(-1, -1, "", new string[] { str }, "\n"));
                        }
                    }
                    //水辺イベント展開.
                    if (waterConnectType_ != AppData.ERR_NUM)
                    {
                        // The water message gives the connected count and adds the name for river,
                        // big river or lake; any other type value adds no name.
                        string str = "水滨" + waterConnectNum_ + "个连接了的时候…\\@";
                        if (waterConnectType_ == WATER_CONNECT_TYPE_RIVER)
                        {
                            str += "「川」";
                        }
                        if (waterConnectType_ == WATER_CONNECT_TYPE_BIG_RIVER)
                        {
                            str += "「大河」";
                        }
                        if (waterConnectType_ == WATER_CONNECT_TYPE_LAKE)
                        {
                            str += "「湖」";
                        }
                        str += "变化了";
                        ap_.subEvent.Add(EventWindow.createTalkWindow(-1, -1, "", new string[] { str }, "\n"));
                    }

                    // buildStr starts empty and becomes the work-unlock suffix if any work opens,
                    // and it is then appended to every panel-open message built below.
                    string buildStr = "";
                    for (int i = 0; i < ap_.player.openWorkType.Length; i++)
                    {
                        // A work still at ERR_NUM opens when any tile has event type term[0] and a
                        // level of at least term[1] − 1. With term {5, 3}, a tile of event type 5
                        // at level 2 opens it. The work's own index is stored and the work menu
                        // gets a new mark.
                        if (ap_.player.openWorkType[i] == AppData.ERR_NUM)
                        {
                            for (int j = 0; j < ap_.fieldMapMana.mapData.Length; j++)
                            {
                                for (int k = 0; k < ap_.fieldMapMana.mapData[j].Length; k++)
                                {
                                    if ((ap_.workList[i].term[0] == ap_.fieldMapMana.mapData[j][k].getEventType())
                                            && ((ap_.workList[i].term[1] - 1) <= ap_.fieldMapMana.mapData[j][k].getLv()))
                                    {
                                        Log.println("term=" + (ap_.workList[i].term[1] - 1));
                                        Log.println("lv=" + ap_.fieldMapMana.mapData[j][k].getLv());
                                        ap_.player.openWorkType[i] = i;
                                        ap_.addMenuNewMark(AppData.CALL_MENU_ACTION_WORK);
                                        buildStr = AppData.STRTBL[AppData.STR_BUILD_INC2];
                                    }
                                }
                            }
                        }
                    }
                    bool assRiverFlag = false;
                    for (int i = 0; i < cardChangeList_.Length; i++)
                    {
                        // A panel type present on the map but not yet open is opened once, and an
                        // open-panel event is queued with its name and the work suffix.
                        if ((ap_.player.openPanel[i] == AppData.NO) && (cardChangeList_[i] == AppData.YES))
                        {
                            ap_.player.openPanel[i] = AppData.YES;
                            string str = "「" + ap_.panelEventList[i].defName + AppData.STRTBL[AppData.STR_GA_TANZYOU] + buildStr;
                            EventWindow tmpEvent = EventWindow.createEventWindow(-1, EventWindow.EVENT_TYPE_OPNE_PANEL, str, "\n");
                            tmpEvent.eventOpenPanelType = i;
                            // Panel indexes 22 to 26 show a different panel type in the event than
                            // their own index. Index 23 also sets the flag for the first-river
                            // event.
                            if (i == 22)
                            {
                                tmpEvent.eventOpenPanelType = 32;
                            }
                            if (i == 23)
                            {
                                tmpEvent.eventOpenPanelType = 34;
                                assRiverFlag = true;
                            }
                            if (i == 24)
                            {
                                tmpEvent.eventOpenPanelType = 44;
                            }
                            if (i == 25)
                            {
                                tmpEvent.eventOpenPanelType = 34;
                            }
                            if (i == 26)
                            {
                                tmpEvent.eventOpenPanelType = 33;
                            }
                            ap_.subEvent.Add(tmpEvent);
                        }
                    }
                    if (assRiverFlag)
                    {
                        // Fixed events only run when checkExeEvent allows them.
                        if (ap_.checkExeEvent(AppData.EVENT_FIRST_CREATE_RIVER))
                        {
                            ap_.exeFixedEvent(AppData.EVENT_FIRST_CREATE_RIVER);
                        }
                    }

                    // Any fishing area on the map, not only a new one, triggers the lake-creation
                    // check.
                    if (0 < fishingAreaCount)
                    {
                        if (ap_.checkExeEvent(AppData.EVENT_CREATE_LAKE))
                        {
                            ap_.exeFixedEvent(AppData.EVENT_CREATE_LAKE);
                        }
                    }
                    // Per-use objects are released and the state returns to INIT, so the next card
                    // use starts fresh; the caller receives COMPLETE.
                    cardEffectBalloon_ = null;
                    cardChangeCheck_ = false;
                    useCardDropCount_ = 0;
                    cardEffect_ = null;
                    useCardConnectPos_ = null;
                    useCardNearPos_ = null;
                    useCardExeNum_ = USE_CARD_INIT;
                    retVal = USE_CARD_RETURN_STATE_COMPLETE;
                }
            }
            catch (Exception ex)
            {
                // Only debug builds log the failing state number and exception; otherwise the
                // error is silent and THIS is returned.
                if (AppData.DEBUG_PRINT)
                {
                    Log.println("use card exe num=" + useCardExeNum_);
                    Log.println(ex);
                }
            }
            return retVal;
        }
		#endregion
	}
}
