/*
 * Runs one tick of the field map. process(frameCount) first plays the cursor glide toward a chip
 * and shows queued event windows one at a time. Otherwise it dispatches on proExeNum_ as a state
 * machine. In PRO_MAP_SELECT it advances the simulated clock by one hour per call and folds
 * pending money into the period tables. It also schedules cars and trains from popularity and
 * fires calendar, research, title, tour, monthly and yearly logic, then updates workers, humans
 * and trains and reads cursor input. Many steps queue a window into ap_.subEvent and return early,
 * so later steps wait until the queue drains. The other states call their own pro* handlers and
 * usually return to PRO_MAP_SELECT once those report completion.
 */
namespace appli.resource {
    using System.Collections.Generic;
    using mySystem.common;
    using mySystem.graph;
    using mySystem.surface;
    using mySystem.ui;
    using appli.objectBase;
    using UnityEngine;
    using appli.obj;
    using appli.script;


    public partial class FieldMapManager {
        /// <summary>
        /// Every return path yields GO_TO_THIS, so the caller learns nothing from the result. A
        /// nonzero frameCount still runs the map-select simulation, including the clock, but skips
        /// all key handling and every other mode, because those checks require frameCount == 0.
        /// Extra calls with a nonzero frameCount therefore speed up time without reading input.
        /// </summary>
        public int process(int frameCount) {

//初期処理

            if (frameCount > 0 && 0 < ap_.subEvent.Count) {
                return GO_TO_THIS;
            }

            int i, j;

//出現演出の処理
            if (isBuildTrack_) {
                // The target is the caught chip's position shifted by one chip step, and the
                // cursor is eased toward it from the position saved when the glide started.
                int destX = catchMapChip_.pos.x + MapChip2.STEP_X;
                int destY = catchMapChip_.pos.y + MapChip2.STEP_Y;
                // Graph.easing takes catchFrame_ as the progress value, so each call moves the
                // cursor one step further along the same curve.
                destX = Graph.easing(catchStartCursorX_, destX, 5, catchFrame_, 80);
                destY = Graph.easing(catchStartCursorY_, destY, 5, catchFrame_, 80);

                setCursor(destX, destY);
                // Resetting the hide counter every frame keeps the cursor visible for the whole
                // glide.
                cursorHideWait_ = 0;
                // catchFrame_ takes the values 0 through 5, so the glide lasts six calls. In
                // map-select mode it ends with a synthetic select click, so the chip under the
                // cursor opens as if the player had pressed the key.
                if (++catchFrame_ >= 6) {
                    if (proExeNum_ == PRO_MAP_SELECT) {
                        canvas_.keyClick(MyCanvas.KEY_SELECT);
                    }
                    isBuildTrack_ = false;
                }
            }

            // Nothing else runs during the glide: no event windows, no clock and no input.
            if (isBuildTrack_) {
                return GO_TO_THIS;
            }

            // The modulo wraps the counter before it can overflow. When the value is int.MaxValue
            // - 1, adding one gives int.MaxValue, and % int.MaxValue turns that into 0.
            MapChip2.animFrame_ = (MapChip2.animFrame_ + 1) % int.MaxValue;

            flashDrawFlag_ = true;

//EDデバッグ　カメラ座標の変更
            if (Config.DEBUG && Application.platform == RuntimePlatform.WindowsEditor) {
                if (Input.GetKey(KeyCode.Q)) {
                    TouchEvent touch = new TouchEvent();
                    touch.pinch = -10;
                    onTouchCamera(12, 0, touch);
                }
                else if (Input.GetKey(KeyCode.W)) {
                    TouchEvent touch = new TouchEvent();
                    touch.pinch = 10;
                    onTouchCamera(12, 0, touch);
                }
            }

//ミニメニュー画像切り替え
            updateMiniMenu();

//一番最初のイベント
            if (ap_.checkExeEvent(AppData.EVENT_FIRST_TALK)) {
                ap_.exeFixedEvent(AppData.EVENT_FIRST_TALK);
            }

            // Only the head window of the queue is processed each call. When it closes through
            // end, yes or no, its afterExeNum becomes the new state if it is zero or greater.
            // Windows created with -1 leave proExeNum_ unchanged.
            if (0 < ap_.subEvent.Count) {
                EventWindow window_ = (EventWindow)ap_.subEvent[0];
                int returnState_ = window_.process();

                if (returnState_ == EventWindow.RETURN_STATE_END || returnState_ == EventWindow.RETURN_STATE_DIALOG_YES || returnState_ == EventWindow.RETURN_STATE_DIALOG_NO) {
                    if (0 <= window_.afterExeNum) {
                        proExeNum_ = window_.afterExeNum;
                    }
                    // The window is removed before the state-specific follow-up, so the next call
                    // handles the next window in the queue.
                    ap_.subEvent.Remove(window_);

//釣りの場合絵桝目画像を更新する
                    if (proExeNum_ == PRO_FISHING) {
                        // Entering fishing marks the fishing-area images for refresh.
                        updataFishingArea = true;
                    }
                    else {
                        // Use-card mode with no card focused would idle forever, because its
                        // branch further down does nothing without a focus. It falls back to map
                        // select instead.
                        if (proExeNum_ == PRO_USE_CARD_MODE && ap_.player.useCardTypeFocus_ == AppData.ERR_NUM) {
                            proExeNum_ = PRO_MAP_SELECT;
                        }

//釣りのパネル画像を表示するため
                        if (proExeNum_ != PRO_SELECT_MAP_CHIP) {
                            // The off-screen map is redrawn after any closed window unless the
                            // chip list is being entered.
                            updateOffscreenMapFlag = true;
                        }
                    }
                    // Both returns mean that nothing else in the tick runs while any window is
                    // still queued.
                    return GO_TO_THIS;
                }
                return GO_TO_THIS;
            }
//BGMの更新

            if (proExeNum_ != PRO_FISHING) {
                if (paradeList != null) {
                    if (paradeList.type != 5) {
                        if (ap_.sndManager.playBgm(AppData.BGM_PRADE, true)) {

                        }
                    }
                    else {
                        ap_.sndManager.playBgm(AppData.BGM_MAP, true);
                    }
                }
                else {
                    // paradeBGMFlag_ is cleared only when there is no parade at all.
                    paradeBGMFlag_ = false;
                    ap_.sndManager.playBgm(AppData.BGM_MAP, true);
                }
            }
            // This is the main simulation state. Each call here counts as one in-game hour.
            if (proExeNum_ == PRO_MAP_SELECT) {
                gc_.setSoftLabel(AppData.STRTBL[AppData.STR_SOFT_SAVE], AppData.STRTBL[AppData.STR_SOFT_MENU]);

                // The soft keys act only on the input frame (frameCount 0). Save hands control to
                // the system menu handler, and the menu key rebuilds the menu list before opening
                // it.
                if (gc_.getKeyD(MyCanvas.KEY_SOFT_1) && frameCount == 0) {
                    proExeNum_ = PRO_SAVE;
                    ap_.setSystemMenuExeNum(AppData.SYSTEM_MENU_SAVE);
                    return GO_TO_THIS;
                }
                if (gc_.getKeyD(MyCanvas.KEY_SOFT_2) && frameCount == 0) {
                    ap_.menuExeList = null;
                    ap_.menuExeList = ap_.createMenuExeList();
                    proExeNum_ = PRO_MENU_MODE;
                    return GO_TO_THIS;
                }
                // The balloon counter wraps the same way as the animation frame.
                ballonCount_ = (ballonCount_ + 1) % int.MaxValue;

                // moneyTableAdd collects income and expenses recorded since the last map-select
                // tick. Each pending amount is added to each of the first three period tables and
                // then zeroed below, so it is counted exactly once. For example, a pending income
                // of 500 in one category adds 500 to that category in all three tables, and its
                // pending entry becomes 0.
                for (i = 0; i < 3; i++) {
                    for (j = 0; j < ap_.player.moneyTableAdd.Length; j++) {
                        ap_.player.moneyTable[i][j][Player.TABLE_MONEY_IN] += ap_.player.moneyTableAdd[j][Player.TABLE_MONEY_IN];
                        ap_.player.moneyTable[i][j][Player.TABLE_MONEY_OUT] += ap_.player.moneyTableAdd[j][Player.TABLE_MONEY_OUT];
                    }
                }
                for (i = 0; i < ap_.player.moneyTableAdd.Length; i++) {
                    ap_.player.moneyTableAdd[i][Player.TABLE_MONEY_IN] = 0;
                    ap_.player.moneyTableAdd[i][Player.TABLE_MONEY_OUT] = 0;
                }

                // These are high-water marks: the largest money and the largest yearly guest count
                // seen so far.
                if (ap_.playPointMaxMoney < ap_.player.getMoney()) {
                    ap_.playPointMaxMoney = ap_.player.getMoney();
                }

                if (ap_.playPoint[AppData.PLAY_POINT_MAX_GUEST] < ap_.player.stateList[Player.STATE_GUEST_YEAR]) {
                    ap_.playPoint[AppData.PLAY_POINT_MAX_GUEST] = ap_.player.stateList[Player.STATE_GUEST_YEAR];
                }

                // Tutorial events fire once each, guarded by checkExeEvent. This one fires when
                // food stock drops below 5, and the next one fires when any harvest entry has its
                // second column set to YES.
                if (ap_.player.getFoodsNum() < 5 && ap_.checkExeEvent(AppData.EVENT_FIRST_FOOD)) {
                    ap_.exeFixedEvent(AppData.EVENT_FIRST_FOOD);
                    return GO_TO_THIS;
                }

                for (j = 0; j < ap_.player.harvestList.Length; j++) {
                    if (ap_.player.harvestList[j][1] == AppData.YES && ap_.checkExeEvent(AppData.EVENT_FIRST_GET_HARVEST)) {
                        ap_.exeFixedEvent(AppData.EVENT_FIRST_GET_HARVEST);
                        return GO_TO_THIS;
                    }
                }

                // Only the head balloon is advanced, and it is dropped once proBottomWindow
                // reports it finished. The low-money event is considered only when no balloons are
                // pending, money is 20000 or less, and that event has not yet ended even once.
                if (0 < moveBalloon_.Count) {
                    ObjectBase moveBalloon;
                    moveBalloon = (ObjectBase)moveBalloon_[0];
                    if (moveBalloon.proBottomWindow()) {
                        moveBalloon_.Remove(moveBalloon);
                    }
                }
                else if (ap_.player.getMoney() <= 20000 && ap_.endFixedEventCount[AppData.EVNET_NO_MONEY] < 1) {
                    ap_.exeFixedEvent(AppData.EVNET_NO_MONEY);
                    return GO_TO_THIS;
                }

                // The loop walks backwards so that removing the current icon does not shift the
                // icons still to be visited.
                for (i = moveIcon.Count - 1; 0 <= i; i--) {
                    ObjectBase icon;
                    icon = (ObjectBase)(moveIcon[i]);
                    if (icon.moveIconPro()) {
                        moveIcon.Remove(icon);
                    }
                }

//作業中職人の処理
                for (i = workers_.Count - 1; 0 <= i; i--) {
                    ObjectBase worker;
                    worker = (ObjectBase)workers_[i];
                    if (worker.workerProcess(this)) {
//スタートした作業の中で鎖の付いているものは鎖を消す
                        if (worker.workerWorkType == ObjectBase.WORKER_WORK_HAMMER) {
                            MapChip2 mapChip;
                            mapChip = getMapChip(worker.workerArrayPos.x, worker.workerArrayPos.y);
                            // A fishing area covers several chips, and only its parent chip is
                            // checked, so the area ends once. Every chip of any other kind is
                            // checked directly.
                            if ((mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA && mapChip.fishingAreaParent == AppData.YES) || mapChip.defType != MapChip2.DEF_TYPE_FISHING_AREA) {
                                // Both sides use integer division. The work's duration divided by
                                // 10 is compared with the number of whole days the chip has
                                // worked. For example, a duration of 50 needs five days, that is a
                                // chip workTime of 5 * TimeDayWidth or more.
                                if (ap_.workList[mapChip.workFocus].workTime / 10 <= mapChip.workTime / TimeDayWidth) {
                                    workEndArrayPos_.setPos(worker.workerArrayPos.x, worker.workerArrayPos.y);
//釣りエリアの場合は人も消す
                                    if (mapChip.defType == MapChip2.DEF_TYPE_FISHING_AREA) {
                                        // All chips in the same fishing area are gathered by
                                        // connectID, the search marks are cleared again with
                                        // initSearchFlag, and every worker standing on any of
                                        // those chips is removed. If no chips are found, only this
                                        // worker goes.
                                        List<object> amendment = new List<object>();
                                        searchEqualDefTypeChip(amendment, MapChip2.DEF_TYPE_FISHING_AREA, mapChip.connectID, mapChip.Apos.x, mapChip.Apos.y);
                                        initSearchFlag();
                                        int equalChipNum = 0;
                                        if (0 < amendment.Count) {
                                            for (j = 0; j < amendment.Count; j++) {
                                                MapChip2 chip;
                                                chip = (MapChip2)amendment[j];
                                                for (int i2 = 0; i2 < workers_.Count; i2++) {
                                                    ObjectBase work;
                                                    work = (ObjectBase)workers_[i2];
                                                    if (chip.Apos.x == work.workerArrayPos.x && chip.Apos.y == work.workerArrayPos.y) {
                                                        workers_.Remove(work);
                                                        equalChipNum++;
                                                    }
                                                }
                                            }
                                        }
                                        else {
                                            workers_.Remove(worker);
                                        }
                                    }
                                    else {
                                        workers_.Remove(worker);
                                    }
                                    // workEndType_ 0 marks a finished construction. The card path
                                    // further down uses 1. The work-end screen then takes over on
                                    // the following calls.
                                    workEndType_ = 0;
                                    proExeNum_ = PRO_WORK_END;
                                    return GO_TO_THIS;
                                }
                            }
                        }
                        // Finished workers that do not lead to the work-end screen are simply
                        // dropped.
                        workers_.Remove(worker);
                    }
                }

//時間経過
                ap_.player.stateList[Player.STATE_HOUR]++;

//車処理
                carNowCount_++;

                // popAdd adds a bonus for each running tour: current popularity times that tour's
                // addPopular. For example, popularity 40 with two tours of addPopular 2 gives
                // popAdd = 160. The popularity value is the one summed from the map chips at the
                // end of the previous map-select tick.
                int popAdd = 0;
                for (i = 0; i < tourList.Count; i++) {
                    int[] workInfo;
                    workInfo = (int[])tourList[i];
                    popAdd += mapNowParam_[PARAM_POPULAR] * ap_.tourList[workInfo[TOUR_INFO_ID]].addPopular;
                }

                if (carNextCount_ <= carNowCount_) {
                    carNowCount_ = 0;

                    int kariCarNextCount;

                    // The car interval shrinks as popularity approaches its maximum. For example,
                    // with popularity 30, popAdd 0 and maximum 100, the steps give 30%, then 100 -
                    // 30 = 70, then 70 / 4 = 17. If TimeDayWidth were 700, the interval would be
                    // 700 / 7 * 17 / 3 = 566 ticks.
                    kariCarNextCount = (mapNowParam_[PARAM_POPULAR] + popAdd) * 100 / mapMaxParam_[PARAM_POPULAR];
                    kariCarNextCount = 100 - kariCarNextCount;
                    // Both clamps keep the factor at least 1, so full popularity still produces a
                    // positive interval instead of zero or a negative value.
                    if (kariCarNextCount <= 1) {
                        kariCarNextCount = 1;
                    }
                    kariCarNextCount /= 4;
                    if (kariCarNextCount <= 0) {
                        kariCarNextCount = 1;
                    }

                    carNowCount_ = 0;
                    carNextCount_ = TimeDayWidth / 7 * kariCarNextCount / 3;
//////////////パレードチェック
                    if (paradeList != null) {
                        if (paradeList.type == 0 || paradeList.type == 1 || paradeList.type == 2) {
                            carNextCount_ = 0;
                        }
                        else if (paradeList.type == 3) {
                            carNextCount_ /= 2;
                        }
                        else if (paradeList.type == 4) {
                            carNextCount_ = carNextCount_ * 4 / 5;
                        }
                        else if (paradeList.type == 5) {
                            carNextCount_ = TimeDayWidth / 7 * 25 / 3;
                        }
                    }
//////////////////
                    startingVehicleCheck(Vehicle.TYPE_CAR);
                }
//列車チェックレール・駅が配置されていた場合出す
//レール・駅チェック
                bool vehicleOKFlag = false;
                // Trains run only if some chip whose unLockState is UNLOCK_STATE_OFF is a level 1
                // or level 2 station. That is the same unlock state whose chip parameters are
                // summed into the map totals below. The whole grid is scanned on every map-select
                // tick.
                for (i = 0; i < mapData.Length; i++) {
                    for (j = 0; j < mapData[i].Length; j++) {
                        if (mapData[i][j].unLockState == MapChip2.UNLOCK_STATE_OFF) {
                            if (mapData[i][j].chipType == MapChip2.TYPE_STATION_LV_1 || mapData[i][j].chipType == MapChip2.TYPE_STATION_LV_2) {
                                vehicleOKFlag = true;
                            }
                        }
                    }
                }
                if (vehicleOKFlag) {
                    trainNowCount_++;
                    if (trainNextCount_ <= trainNowCount_) {
                        trainNowCount_ = 0;

                        int kariTrainNextCount;

                        // This uses the same popularity formula as cars, with the result tripled
                        // by * 300 / 100. Continuing the car example with TimeDayWidth 700, 566
                        // becomes 1698 ticks.
                        kariTrainNextCount = (mapNowParam_[PARAM_POPULAR] + popAdd) * 100 / mapMaxParam_[PARAM_POPULAR];
                        kariTrainNextCount = 100 - kariTrainNextCount;
                        if (kariTrainNextCount <= 1) {
                            kariTrainNextCount = 1;
                        }
                        kariTrainNextCount /= 4;
                        if (kariTrainNextCount <= 0) {
                            kariTrainNextCount = 1;
                        }

                        trainNowCount_ = 0;
                        trainNextCount_ = TimeDayWidth / 7 * kariTrainNextCount / 3;
                        trainNextCount_ = trainNextCount_ * 300 / 100;

//////////////パレードチェック
                        if (paradeList != null) {
                            // Parade types change the train interval the same way as cars, except
                            // that type 5 uses TimeDayWidth / 7 * 25 with no division by 3.
                            if (paradeList.type == 0 || paradeList.type == 1 || paradeList.type == 2) {
                                trainNextCount_ = 0;
                            }
                            else if (paradeList.type == 3) {
                                trainNextCount_ /= 2;
                            }
                            else if (paradeList.type == 4) {
                                trainNextCount_ = trainNextCount_ * 4 / 5;
                            }
                            else if (paradeList.type == 5) {
                                trainNextCount_ = TimeDayWidth / 7 * 25;
                            }
                        }
//////////////////
                        startingVehicleCheck(Vehicle.TYPE_TRAIN);
                    }
                }

//週チェック
                int nowDay;
                int nowWeek;
                // nowWeek is a snapshot of STATE_DAY taken before the rollover. Later blocks
                // compare it with the current day to tell whether the day advanced during this
                // call, which happens once every TimeDayWidth hours.
                nowDay = ap_.player.stateList[Player.STATE_DAY];
                nowWeek = ap_.player.stateList[Player.STATE_DAY];
                // On rollover the hour resets, the day advances, oneWeekProcess runs and an
                // autosave is requested.
                if (TimeDayWidth <= ap_.player.stateList[Player.STATE_HOUR]) {
                    ap_.player.stateList[Player.STATE_HOUR] = 0;
                    ap_.player.stateList[Player.STATE_DAY]++;
                    oneWeekProcess();
                    autoSave_ = true;
                }

//いっかげつの計算
                nowDay = ap_.player.stateList[Player.STATE_DAY];

                int nowYear;
                int nowMonth;
                int now2Week;
                // The calendar has 4 day units per month and 48 per year. For example, nowDay 130
                // gives year 130 / 48 + 1 = 3, month 130 / 4 - 2 * 12 + 1 = 9, and sub-week 130 %
                // 4 + 1 = 3.
                nowYear = nowDay / 48 + 1;
                nowMonth = nowDay / 4 - (nowDay / 48) * 12 + 1;
                now2Week = nowDay % 4 + 1;

                // These are one-shot story events tied to fixed calendar dates. checkExeEvent
                // keeps each from repeating. The first one also needs the hour to equal exactly
                // TimeDayWidth / 2.
                if (nowYear == 1 && nowMonth == 11 && now2Week == 4 && TimeDayWidth / 2 == ap_.player.stateList[Player.STATE_HOUR] && ap_.checkExeEvent(AppData.EVENT_RANKING_EXP)) {
                    ap_.exeFixedEvent(AppData.EVENT_RANKING_EXP);
                }
                if (nowYear == 1 && nowMonth == 11 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_1_11_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_1_11_1);
                }
                if (nowYear == 2 && nowMonth == 11 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_2_11_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_2_11_1);
                }
                if (nowYear == 3 && nowMonth == 11 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_3_11_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_3_11_1);
                }
                if (nowYear == 4 && nowMonth == 10 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_4_10_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_4_10_1);
                }
                if (nowYear == 5 && nowMonth == 11 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_5_11_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_5_11_1);
                }
                if (nowYear == 7 && nowMonth == 11 && now2Week == 1 && ap_.checkExeEvent(AppData.EVENT_NEWS_7_11_1)) {
                    ap_.exeFixedEvent(AppData.EVENT_NEWS_7_11_1);
                }
                // If any of the events above queued a window, the tick stops here, except on a
                // rollover call. On that call it carries on so the weekly processing below is not
                // lost for that day.
                if (0 < ap_.subEvent.Count && nowWeek == ap_.player.stateList[Player.STATE_DAY]) {
                    return GO_TO_THIS;
                }

//ランキングお知らせ
                if ((nowMonth % 4) == 0 && now2Week == 1 && ap_.player.stateList[Player.STATE_HOUR] == 0) {
                    addStewardWindow("有排行榜的更新", false, ObjectBase.HITUJI_TALK_TYPE_SELECT_PLACE);
                }

//ランキングチェック
                if ((nowMonth % 4) == 0 && now2Week == 1 && ap_.player.stateList[Player.STATE_HOUR] == (100)) {
                    checkGetRanking();
                    if (0 < ap_.subEvent.Count) {
                        return GO_TO_THIS;
                    }
                }

//年チェック
                if (nowMonth == 12 && now2Week == 4 && TimeDayWidth * 3 / 4 == ap_.player.stateList[Player.STATE_HOUR]) {
                    ap_.exeFixedEvent(AppData.EVENT_ONE_YEAR_END);
                    string[] kekkaWindow = new string[] {
						(AppData.STRTBL[AppData.STR_KOTOSI_KEKKA1] + ap_.player.stateList[Player.STATE_GUEST_YEAR] + AppData.STRTBL[AppData.STR_KOTOSI_KEKKA2])};
                    ap_.subEvent.Add(EventWindow.createTalkWindow(PRO_MAP_SELECT, EventWindow.TALK_CHAR_HITUJI, string.Empty, kekkaWindow, string.Empty));
                    return GO_TO_THIS;
                }
///////////////////////////////////////////////////////////////////////////////
/////新しい処理////////////////カード補給品店訪問チェック////////////////////////
///////////////////////////////////////////////////////////////////////////////
//月初めにカード補給品店のやっている場合訪問する
                if (nowMonth == 1 || nowMonth == 7) {
                    if (now2Week == 3 && ap_.player.stateList[Player.STATE_SHOP_COME_TIME] != ap_.player.stateList[Player.STATE_DAY]) {
                        ap_.player.stateList[Player.STATE_SHOP_COME_TIME] = ap_.player.stateList[Player.STATE_DAY];
                        ap_.subEvent.Add(EventWindow.createCardShopWindow(PRO_MAP_SELECT));
                        return GO_TO_THIS;
                    }
                }

/////研究終了チェック
                List<object> nextEvent = null;
                // The openResearch columns are used as follows: [0] opened flag, [1] completions,
                // [2] monthly allocation, [3] accumulated funds, [4] hour counter, [5]
                // just-finished flag. The notice fires when the counter sits at TimeDayWidth - 70
                // and the next payment would reach maxMoney, so it comes 70 ticks before the
                // actual completion.
                for (i = 0; i < ap_.player.openResearch.Length; i++) {
                    if (TimeDayWidth - 70 == ap_.player.openResearch[i][4] && ap_.researchList[i].maxMoney <= ap_.player.openResearch[i][3] + ap_.player.openResearch[i][2]) {
                        Research research = ap_.researchList[i];
                        addStewardWindow("｢" + research.name + "｣的研究完毕", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
                }

/////研究チェック
                for (i = 0; i < ap_.player.openResearch.Length; i++) {
                    ap_.player.openResearch[i][5] = AppData.NO;
                    // Each research with a positive allocation counts hours. When its counter
                    // reaches TimeDayWidth, the allocation is paid from money, added to the
                    // accumulated funds and recorded as an "other" expense.
                    if (0 < ap_.player.openResearch[i][2]) { //毎月の割り当て金額が設定されている場合だけカウントを行う
                        ap_.player.openResearch[i][4]++;
                        if (TimeDayWidth <= ap_.player.openResearch[i][4]) {
                            ap_.player.openResearch[i][4] = 0;
                            ap_.player.openResearch[i][3] += ap_.player.openResearch[i][2];
                            ap_.player.subMoney(ap_.player.openResearch[i][2]);
                            ap_.player.moneyTableAdd[Player.TABLE_AOTHR][Player.TABLE_MONEY_OUT] += ap_.player.openResearch[i][2];
                            // On completion the level counter rises, the allocation and progress
                            // are cleared, the flag is set and maxMoney rises by 500000. For
                            // example, maxMoney 1000000 with an allocation of 250000 finishes
                            // after four payments, and the next round then needs 1500000.
                            if (ap_.researchList[i].maxMoney <= ap_.player.openResearch[i][3]) {
                                if (nextEvent == null) {
                                    nextEvent = new List<object>();
                                }
                                ap_.player.openResearch[i][1]++;
                                ap_.player.openResearch[i][4] = 0;
                                ap_.player.openResearch[i][3] = 0;
                                ap_.player.openResearch[i][2] = 0;
                                ap_.player.openResearch[i][5] = AppData.YES;
                                Research research;
                                research = ap_.researchList[i];
                                research.maxMoney += 500000;
                                // Each endScript entry is a pair {event type, index}. Depending on
                                // the type it builds a talk, message, dialog or news window. All
                                // of them use afterExeNum -1, so they do not change the state when
                                // they close.
                                for (j = 0; j < research.endScript.Length; j++) {
                                    int[] eventData;
                                    eventData = research.endScript[j];
                                    if (eventData[0] == Research.EVENT_TYPE_TALK) {
                                        TalkData talk;
                                        talk = ap_.talkList[eventData[1]];
                                        nextEvent.Add(EventWindow.createTalkWindow(-1, talk.charID, talk.charName, talk.talkList, ap_.player.playerName));
                                    }
                                    if (eventData[0] == Research.EVENT_TYPE_MESSAGE) {
                                        nextEvent.Add(EventWindow.createEventWindow(-1, eventData[1], ap_.player.playerName));
                                    }
                                    if (eventData[0] == Research.EVENT_TYPE_DIALOG) {
                                        nextEvent.Add(EventWindow.createDialogWindow(-1, ap_.dialogList[eventData[1]], research.name));
                                    }
                                    if (eventData[0] == Research.EVENT_TYPE_NEWS) {
                                        nextEvent.Add(EventWindow.createNewsWindow(-1, string.Empty, ap_.newsList[eventData[1]], ap_.player.playerName));
                                    }
                                }
                            }
                        }
                    }
                }

///////研究終了後のイベント
                if (nextEvent != null) {
                    for (i = 0; i < nextEvent.Count; i++) {
                        EventWindow eventClass;
                        eventClass = (EventWindow)nextEvent[i];
                        ap_.subEvent.Add(eventClass);
                    }
                    EventWindow exeClass;
                    exeClass = (EventWindow)ap_.subEvent[ap_.subEvent.Count - 1];
                    exeClass.afterExeNum = PRO_RESEARCH_END;
                    return GO_TO_THIS;
                }

/////週に一度の処理
                if (nowWeek != ap_.player.stateList[Player.STATE_DAY]) {
//売り上げ記録を初期化
                    for (i = 0; i < ap_.player.moneyTable[Player.TABLE_TIME_WEEK].Length; i++) {
                        // The weekly income and expense table restarts with every new day unit.
                        ap_.player.moneyTable[Player.TABLE_TIME_WEEK][i][Player.TABLE_MONEY_IN] = 0;
                        ap_.player.moneyTable[Player.TABLE_TIME_WEEK][i][Player.TABLE_MONEY_OUT] = 0;
                    }

//ニュースチェック
                    if (ap_.checkExeEvent(AppData.EVENT_FIRST_NEWS)) {
                        ap_.exeFixedEvent(AppData.EVENT_FIRST_NEWS);
                        return GO_TO_THIS;
                    }

//食事効率アップレベルを下げる
                    if (0 < ap_.player.stateList[Player.STATE_HARVEST_UP_TIME]) {
                        // The harvest boost counter counts down once per rollover and stops at 0.
                        ap_.player.stateList[Player.STATE_HARVEST_UP_TIME]--;
                    }

//プレイヤーに宅配を送る
                    receiveVehicle();

//パレードの残りタイムを経過
                    if (paradeList != null) {
                        // A parade lasts until its counter goes below zero. A paradeTime of n
                        // therefore spans n + 1 rollovers before paradeList is cleared.
                        paradeList.paradeTime--;
//パレードをやめる
                        if (paradeList.paradeTime < 0) {
                            paradeList = null;
                        }
                    }

//ツアーリクエストチェック
                    if (ap_.player.stateList[Player.STATE_TOUR_OPEN] == AppData.YES && tourList.Count <= 0) {
                        ap_.player.stateList[Player.STATE_TOUR_WAIT]++;
                        if (12 < ap_.player.stateList[Player.STATE_TOUR_WAIT]) {
                            ap_.player.stateList[Player.STATE_TOUR_WAIT] = 0;
                            string[] requestString = new string[] {
								AppData.STRTBL[AppData.STR_TOUR_SIMASYOU]
							};
                            ap_.subEvent.Add(EventWindow.createTalkWindow(PRO_CREATE_TOUR, EventWindow.TALK_CHAR_HITUJI, string.Empty, requestString, string.Empty));
                            return GO_TO_THIS;
                        }
                    }
                } //一週間フラグ切換ここまで

////////////ツアー現地投宿人数のカウント開始
                for (i = 0; i < tourList.Count; i++) {
                    int[] tourCountInfo;
                    tourCountInfo = (int[])tourList[i];
                    if (tourCountInfo[TOUR_OPEN_TIME] <= ap_.player.stateList[Player.STATE_DAY]) {
                        MapChip2 tourTarget;
                        tourTarget = getMapChip(tourCountInfo[TOUR_INFO_POS_X], tourCountInfo[TOUR_INFO_POS_Y]);
                        tourTarget.tourStayNow = AppData.NO;
                        tourTarget.tourFlag = AppData.NO;
                        tourTarget.tourFocus = AppData.ERR_NUM;
                        tourTarget.tourParadeHumanList = 0;

                        for (int h = 0; h < humans_.Count; h++) {
                            Human human;
                            human = (Human)humans_[h];
                            if (human.stayPos_.x == tourCountInfo[TOUR_INFO_POS_X] && human.stayPos_.y == tourCountInfo[TOUR_INFO_POS_Y]) {
                                human.goHome(this);
                            }
                        }

                        string[] tourResult = new string[] {
							(ap_.tourList[tourCountInfo[TOUR_INFO_ID]].name + AppData.STRTBL[AppData.STR_TOUR_KEKKA1]),
							(AppData.STRTBL[AppData.STR_TOUR_KEKKA2] + tourCountInfo[TOUR_INFO_GUEST] + AppData.STRTBL[AppData.STR_TOUR_KEKKA3]),
							AppData.STRTBL[AppData.STR_TOUR_KEKKA4]};
                        ap_.subEvent.Add(EventWindow.createTalkWindow(PRO_CREATE_TOUR, EventWindow.TALK_CHAR_HITUJI, string.Empty, tourResult, string.Empty));
                        tourList.Remove(tourCountInfo);
                        return GO_TO_THIS;
                    }
                }

                // On the first tick of a new month, upkeep is computed by colAllCost. Income is
                // summed only for categories below TABLE_GUEST, and expenses are not included. The
                // month table is cleared, upkeep is subtracted from money, and balance messages
                // are queued. For example, sales of 300000 and upkeep of 120000 give a surplus of
                // 180000.
                if (oldMonth_ != nowMonth) {
                    oldMonth_ = nowMonth;
                    int flowWater;
                    flowWater = colAllCost();
                    int monthSales;
                    monthSales = 0;
//1ヶ月のお金の流れ、ゲストが宿泊
                    for (i = 0; i < ap_.player.moneyTable[Player.TABLE_TIME_MONTH].Length; i++) {
                        if (i < Player.TABLE_GUEST) {
                            monthSales += ap_.player.moneyTable[Player.TABLE_TIME_MONTH][i][Player.TABLE_MONEY_IN];
                        }
                        ap_.player.moneyTable[Player.TABLE_TIME_MONTH][i][Player.TABLE_MONEY_IN] = 0;
                        ap_.player.moneyTable[Player.TABLE_TIME_MONTH][i][Player.TABLE_MONEY_OUT] = 0;
                    }
                    addStewardWindow("本月的整体收支为" + MyCanvas.commaSeparate(monthSales) + "日元", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    addStewardWindow("维持费为" + MyCanvas.commaSeparate(flowWater) + "日元", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    ap_.player.subMoney(flowWater);

                    int prolis;
                    prolis = monthSales - flowWater;
                    if (prolis < 0) {
                        addStewardWindow(MyCanvas.commaSeparate(prolis) + "日元的赤字", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
                    else {
                        addStewardWindow(MyCanvas.commaSeparate(prolis) + "日元的黑字", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
                }

                // On the first tick of a new year, the yearly table, each chip's guest counters
                // and the yearly guest count are reset. The tick ends there, so facility
                // processing resumes on the next call.
                if (oldYear_ != nowYear) {
                    oldYear_ = nowYear;
                    for (i = 0; i < ap_.player.moneyTable[Player.TABLE_TIME_YEAR].Length; i++) {
                        ap_.player.moneyTable[Player.TABLE_TIME_YEAR][i][Player.TABLE_MONEY_IN] = 0;
                        ap_.player.moneyTable[Player.TABLE_TIME_YEAR][i][Player.TABLE_MONEY_OUT] = 0;
                    }
////施設の来客数のリセット
                    for (i = 0; i < mapData.Length; i++) {
                        for (j = 0; j < mapData[i].Length; j++) {
                            mapData[i][j].infoOfficeGuest = 0;
                            mapData[i][j].hotelComeGuest = 0;
                        }
                    }
                    ap_.player.stateList[Player.STATE_GUEST_YEAR] = 0;
                    return GO_TO_THIS;
                }

//施設の処理制御

                int setPanelNature;
                int setPanelSightseeing;
                int setPanelPopular;
                setPanelNature = 0;
                setPanelSightseeing = 0;
                setPanelPopular = 0;
                // Every chip runs its own process on every map-select tick. Only chips in the
                // UNLOCK_STATE_OFF state add their nature, sightseeing and popularity values to
                // the map totals, and those totals replace the previous values.
                for (i = 0; i < mapData.Length; i++) {
                    for (j = 0; j < mapData[i].Length; j++) {
                        mapData[i][j].process(this);

                        if (mapData[i][j].unLockState == MapChip2.UNLOCK_STATE_OFF) {
                            setPanelNature += mapData[i][j].defParamNature;
                            setPanelSightseeing += mapData[i][j].defParamSightseeing;
                            setPanelPopular += mapData[i][j].defPramaPopular;
                        }
                    }
                }
                mapNowParam_[PARAM_NATURE] = setPanelNature;
                mapNowParam_[PARAM_SIGHTSEEING] = setPanelSightseeing;
                mapNowParam_[PARAM_POPULAR] = setPanelPopular;

////称号チェック
                if (ap_.player.getTitleFocus != AppData.ERR_NUM) {
                    if (ap_.player.getTitleTermMoney < ap_.player.getMoney()) {
                        ap_.player.getTitleTermMoney = ap_.player.getMoney();
                    }
                    if (ap_.player.getTitleTermGuest < ap_.player.stateList[Player.STATE_GUEST_YEAR]) {
                        ap_.player.getTitleTermGuest = ap_.player.stateList[Player.STATE_GUEST_YEAR];
                    }
                }
                // Titles are checked once each time an even sub-week (2 or 4) begins. old2Week_
                // stops repeats within the same sub-week. The first title opens only after more
                // than 5 yearly guests.
                if (now2Week % 2 == 0 && old2Week_ != now2Week) {
                    if (ap_.player.getTitleFocus == 0 && 5 < ap_.player.stateList[Player.STATE_GUEST_YEAR] && ap_.player.openTitle[0] == AppData.NO) {
                        ap_.player.openTitle[0] = AppData.YES;
                        exeTitleScript(ap_.titleList[0].openScript);
                        ap_.subEvent.Add(EventWindow.createTitleWindow(-1));
                        ap_.addMenuNewMark(AppData.CALL_MENU_ACTION_TITLE);
                    }
                    old2Week_ = now2Week;
//称号入手条件チェック
                    int nowGetTitleFocus;
                    nowGetTitleFocus = ap_.player.getTitleFocus;
                    // The current target title is awarded when it is open, not yet obtained, and
                    // both tracked maxima meet its guest and money terms. The award stores the
                    // current day in getTitleList, and ERR_NUM there means not yet obtained.
                    if (ap_.player.openTitle[nowGetTitleFocus] == AppData.YES && ap_.player.getTitleList[ap_.player.getTitleFocus] == AppData.ERR_NUM && ap_.titleList[nowGetTitleFocus].termGuest <= ap_.player.getTitleTermGuest && ap_.titleList[nowGetTitleFocus].termMoney <= ap_.player.getTitleTermMoney) {
//称号入手日時記録
                        getTitlefocus_ = ap_.player.getTitleFocus;
                        ap_.player.getTitleList[getTitlefocus_] = ap_.player.stateList[Player.STATE_DAY];
//称号報酬の配布処理を行う。
                        titleBonus();
//称号入手期間中の最高金額を取得
                        if (ap_.playPointMaxMoney < ap_.player.getMoney()) {
                            ap_.playPointMaxMoney = ap_.player.getMoney();
                        }

//全称号を手に入れたかの判定
                        bool titleAllCompleteFlag;
                        titleAllCompleteFlag = true;
                        for (i = 0; i < ap_.player.getTitleList.Length; i++) {
                            if (ap_.player.getTitleList[i] == AppData.ERR_NUM) {
                                titleAllCompleteFlag = false;
                            }
                        }
                        if (titleAllCompleteFlag) {
                            string endCards;
                            endCards = ap_.player.getEndingCardList();
                            ap_.systemSettingString_[AppData.SYSTEMSTR_ED_CARDS] = endCards;
                            if (ap_.playPoint[AppData.PLAY_POINT_TITLE_ALL_OK] == 0 || ap_.player.stateList[Player.STATE_DAY] < ap_.playPoint[AppData.PLAY_POINT_TITLE_ALL_OK]) {
                                ap_.playPoint[AppData.PLAY_POINT_TITLE_ALL_OK] = ap_.player.stateList[Player.STATE_DAY];
                            }
                            string setString;
                            setString = string.Empty;
                            setString +=
								(apdat_.save_.ints[AppData.SAVEI_FOOD_STOCK_MAX] / 2) + "," + (apdat_.save_.ints[AppData.SAVEI_WORK_STOCK_MAX] / 2) + "," + (apdat_.save_.ints[AppData.SAVEI_CARD_STOCK_MAX] / 2) + "," +
								(apdat_.save_.lngs[AppData.SAVEL_MONEY_STOCK_MAX] / 2);
                            ap_.systemSettingString_[AppData.SYSTEMSTR_ED_STOCK_MAX] = setString;
                            ap_.systemSettingInfo_[AppData.SYSTEM_ENDING_ALREADY] = 1;
                            ap_.saveSettingData();
                        }

//報酬受け取りのイベント
                        exeTitleScript(ap_.titleList[nowGetTitleFocus].getScript);
                        // The trackers are reset for the next title. The focus advances but stops
                        // at the last index, so once the last title is held the award condition
                        // can no longer match.
                        ap_.player.getTitleTermMoney = 0;
                        ap_.player.getTitleTermGuest = 0;
//称号フォーカスを１つ進める
                        ap_.player.getTitleFocus++;
//称号フォーカスが最後を超えている場合は最後で止める
                        if (ap_.player.getTitleList.Length - 1 < ap_.player.getTitleFocus) {
                            ap_.player.getTitleFocus = ap_.player.getTitleList.Length - 1;
                        }
                        EventWindow exeWindow;
                        // The last window in the queue is set to return to map select once the
                        // title windows close.
                        exeWindow = (EventWindow)ap_.subEvent[ap_.subEvent.Count - 1];
                        exeWindow.afterExeNum = PRO_MAP_SELECT;
                        return GO_TO_THIS;
                    }
                }

/////週に一度の処理
                if (nowWeek != ap_.player.stateList[Player.STATE_DAY]) {
///////////研究関係
//研究のオープンチェック
                    int checkResearch;
                    checkResearch = researchOpenCheck();
                    if (checkResearch != -1) {
                        // The research is marked open, and the menu badge is added only the first
                        // time. Its script windows are queued whether or not it was already open.
                        if (ap_.player.openResearch[checkResearch][0] == AppData.NO) {
                            ap_.player.openResearch[checkResearch][0] = AppData.YES;
                            ap_.addMenuNewMark(AppData.CALL_MENU_RESEARCH);
                        }
                        Research research;
                        research = ap_.researchList[checkResearch];
                        for (i = 0; i < research.script.Length; i++) {
                            int[] eventData;
                            eventData = research.script[i];
                            if (eventData[0] == Research.EVENT_TYPE_TALK) {
                                TalkData talk;
                                talk = ap_.talkList[eventData[1]];
                                ap_.subEvent.Add(EventWindow.createTalkWindow(-1, talk.charID, talk.charName, talk.talkList, research.name));
                            }
                            if (eventData[0] == Research.EVENT_TYPE_MESSAGE) {
                                ap_.subEvent.Add(EventWindow.createEventWindow(-1, eventData[1], ap_.player.playerName));
                            }
                            if (eventData[0] == Research.EVENT_TYPE_DIALOG) {
                                ap_.subEvent.Add(EventWindow.createDialogWindow(-1, ap_.dialogList[eventData[1]], ap_.player.playerName));
                            }
                            if (eventData[0] == Research.EVENT_TYPE_NEWS) {
                                ap_.subEvent.Add(EventWindow.createNewsWindow(-1, string.Empty, ap_.newsList[eventData[1]], ap_.player.playerName));
                            }
                        }
                        return GO_TO_THIS;
                    }
//サービス関係
                    checkResearch = checkNewService(AppData.ERR_NUM);
                    if (checkResearch != -1) {
                        openServeicePro(checkResearch);
                        return GO_TO_THIS;
                    }
//料理関係のオープンチェック
                    checkResearch = checkOpenDish(AppData.ERR_NUM);
                    if (checkResearch != -1) {
                        openDishPro(checkResearch);
                        return GO_TO_THIS;
                    }
///////////////////称号関係
//称号関係のオープンチェック
                    if (ap_.player.getTitleFocus != 0 && ap_.player.openTitle[ap_.player.getTitleFocus] == AppData.NO) {
                        ap_.player.openTitle[ap_.player.getTitleFocus] = AppData.YES;
                        exeTitleScript(ap_.titleList[ap_.player.getTitleFocus].openScript);
                        ap_.subEvent.Add(EventWindow.createTitleWindow(-1));
                        ap_.addMenuNewMark(AppData.CALL_MENU_ACTION_TITLE);
                        return GO_TO_THIS;
                    }
/////////////////ツアー関係のオープンチェック
                    checkResearch = checkOpenTour(AppData.ERR_NUM);
                    if (checkResearch != -1) {
                        openTourPro(checkResearch);
                        return GO_TO_THIS;
                    }
                }

/////フロント・料理人の経験値のカウント
                for (i = funExpAddNum.Count - 1; 0 <= i; i--) {
                    ObjectBase first;
                    first = (ObjectBase)funExpAddNum[i];
                    if (first.funAddProcess(this)) {
                        int humanLv;
                        humanLv = funExpList[first.funHumanType_][MAN_LV + first.funHumanSex_];
                        int[][] plusParam;
                        plusParam = new int[4][];
                        for (j = 0; j < plusParam.Length; j++) {
                            plusParam[j] = new int[2];
                        }
//経験値増加数を取得
                        int nowExp;
                        int plusNum;
                        nowExp = 0;
                        plusNum = 0;
                        // Higher levels need more experience and grant smaller bonuses. Level 21
                        // and above needs 300 and grants a base of 1, levels 11 to 20 need 200 and
                        // grant 2, levels 3 to 10 need 75 and grant 3, level 2 needs 60 and grants
                        // 5, and anything lower needs 30 and grants 7.
                        if (21 <= humanLv) {
                            nowExp = 300;
                            plusNum = 1;
                        }
                        else if (11 <= humanLv && humanLv <= 20) {
                            nowExp = 200;
                            plusNum = 2;
                        }
                        else if (3 <= humanLv && humanLv <= 10) {
                            nowExp = 75;
                            plusNum = 3;
                        }
                        else if (humanLv == 2) {
                            nowExp = 60;
                            plusNum = 5;
                        }
                        else {
                            nowExp = 30;
                            plusNum = 7;
                        }

                        if (nowExp <= funExpList[first.funHumanType_][first.funHumanSex_]) {
                            funExpList[first.funHumanType_][first.funHumanSex_] = 0;
                            funExpList[first.funHumanType_][MAN_LV + first.funHumanSex_]++;
                            // The random bonus range runs from plusNum to plusNum * 15 / 10 + 1.
                            // For example, plusNum 3 gives getRand(3, 5). Only that single slot of
                            // the 4 x 2 plusParam table is filled before it is passed to the list
                            // window.
                            plusParam[first.funHumanType_][first.funHumanSex_] = gc_.getRand(plusNum, plusNum * 15 / 10 + 1);
                            exeGuestEvent(first.funHumanType_, first.funHumanSex_);
                            ap_.subEvent.Add(EventWindow.createFunListWindow(PRO_FUN_ADD, EventWindow.FUN_LIST_MODE_UP_DOWN, funList_, plusParam));
                            funExpAddNum.Remove(first);
                            return GO_TO_THIS;
                        }
                        else {
                            funExpAddNum.Remove(first);
                        }
                    }
                }

//列車処理
                for (i = trains_.Count - 1; 0 <= i; i--) {
                    Vehicle train;
                    train = (Vehicle)trains_[i];
                    if (train.process(this)) {
                        trains_.Remove(train);
                    }
                }

//人処理
                int riverBoat;
                // riverBoat counts humans whose vehicleType_ equals VEHICLE_STOP_TYPE_CAR.
                riverBoat = 0; //進んでいる川下り用のボートの本数を取得
                // The stay table is rebuilt on every tick. It is cleared first, and each human
                // that finishes with a stay position writes its entry back before being removed.
                resetStayTable();
                for (i = humans_.Count - 1; 0 <= i; i--) {
                    Human human;
                    human = (Human)humans_[i];
                    if (human.vehicleType_ == MapChip2.VEHICLE_STOP_TYPE_CAR) {
                        riverBoat++;
                    }

                    if (human.process(this, i)) {
                        if (human.stayPos_ != null) {
                            setStayTable(human, human.stayPos_.x, human.stayPos_.y, human.paradeNum, null);
                        }
                        humans_.Remove(human);
                    }
                }

//カーソル動く
                if (frameCount == 0) {
                    moveCursor();
                }

//カーソルの下の処理開始
                if (gc_.getKeyD(MyCanvas.KEY_SELECT) && frameCount == 0) {
                    if (getMapChip() != null && getMapChip().defType != MapChip2.DEF_TYPE_ROAD) {
                        MapChip2 chip;
                        chip = getParentPanel(arrayPos_.x, arrayPos_.y);
                        if (chip == null) {
                            chip = getMapChip(arrayPos_.x, arrayPos_.y);
                        }

//プレゼントチェック
                        if (chip.presentFlag == AppData.YES) {
                            ap_.subEvent.Add(EventWindow.createPresentWindow(-1, chip));
                            return GO_TO_THIS;
                        }
//作業中かどうか
                        if (chip.tourFlag == AppData.NO && chip.workFocus == AppData.ERR_NUM) {
                            proExeNum_ = PRO_SELECT_MAP_CHIP;
                            initSelectMapChip();
                        }
                        else if (chip.tourFlag == AppData.YES) {
                            proExeNum_ = PRO_TOUR_DELETE_CHECK;
                        }
                        else if (chip.workFocus != AppData.ERR_NUM) {
                            addStewardWindow(AppData.STRTBL[AppData.STR_KOUZITYU], true, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                        }
                    }
                    else {
                        MapChip2 tmp;
                        tmp = getMapChip(arrayPos_.x, arrayPos_.y);
                        if (tmp != null && tmp.chipType == MapChip2.TYPE_SEA_PORT) {
                            proExeNum_ = PRO_SELECT_MAP_CHIP;
                            initSelectMapChip();
                        }
                    }
                }

                // A card that was refused because the holding is full is reported once, and the
                // flag is cleared.
                if (apdat_.player.giveUpCard_) { //カードの受け取り拒否
                    apdat_.player.giveUpCard_ = false;
                    addStewardWindow("卡片满的所以破弃了", false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                }
            }
//メニュー開いている場合の動き
            else if (proExeNum_ == PRO_MENU_MODE && frameCount == 0) {
                int returnState;
                returnState = ap_.proMenu();
                if (returnState == AppData.MENU_RETURN_STATE_EXE_MENU) {
                    updateOffscreenMapFlag = true;
                }
                if (returnState == AppData.MENU_RETURN_STATE_CLOSE) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
                if (returnState == AppData.MENU_RETURN_STATE_WORK) {
                    updateOffscreenMapFlag = true;
                    proExeNum_ = PRO_WORK_SELECT;
                }
                if (returnState == AppData.MENU_RETURN_STATE_TOUR) {
                    updateOffscreenMapFlag = true;
                    proExeNum_ = PRO_CREATE_TOUR;
                }
            }
//マップチップ一覧の動き
            else if (proExeNum_ == PRO_SELECT_MAP_CHIP && frameCount == 0) {
                int returnState;
                // The chip list either returns to the map or, for a fishing area, starts fishing
                // with a first-frame draw flag set.
                returnState = proSelectMapChip();
                if (returnState == SELECT_MAP_CHIP_RETURN_STATE_MAP) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
                if (returnState == SELECT_MAP_CHIP_RETURN_STATE_FISH_AREA) {
                    proExeNum_ = PRO_FISHING;
                    fishAreaFirstDrawFrame_ = true;
                }
            }
//セーブ画面
            else if (proExeNum_ == PRO_SAVE && frameCount == 0) {
                if (ap_.systemMenuPro()) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }
//カード使用モード
            else if (proExeNum_ == PRO_USE_CARD_MODE && frameCount == 0) {
                // Nothing happens in this state without a card focus. The event-window block above
                // switches such a state back to map select.
                if (ap_.player.useCardTypeFocus_ != AppData.ERR_NUM) {
                    int returnState;
                    returnState = proUseCard();
                    if (returnState == USE_CARD_RETURN_STATE_COMPLETE) {
//増産カードか
                        if (isChangeNone_) {
                            int cardPlusPoint;
                            cardPlusPoint = 0;
                            foreach (int workNum in ap_.cardList[ap_.player.useCardTypeFocus_].addPoints_) {
                                cardPlusPoint += workNum;
                            }
//プラスになる物を増やした増産カードを使っていた場合は作業終了に飛ばす
                            if (cardPlusPoint > 0) {
                                workEndArrayPos_.x = useCardArrayPos_.x;
                                workEndArrayPos_.y = useCardArrayPos_.y;
                                workEndType_ = 1; //食材
                                proExeNum_ = PRO_WORK_END;
                            }
                            else {
                                proExeNum_ = PRO_MAP_SELECT;
                            }
                        }
                        else {
                            proExeNum_ = PRO_MAP_SELECT;
                        }
                    }
                    else if (returnState == USE_CARD_RETURN_STATE_RETURN) {
                        proExeNum_ = PRO_MAP_SELECT;
                    }
                }
            }
//ツアー削除確認
            else if (proExeNum_ == PRO_TOUR_DELETE_CHECK && frameCount == 0) {
                if (proTourDetails()) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }
//作業の終了画面
            else if (proExeNum_ == PRO_WORK_END && frameCount == 0) {
                if (proWorkEnd()) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }
//経験値上昇終了画面
            else if (proExeNum_ == PRO_FUN_ADD && frameCount == 0) {
                // Several result screens need only one input-frame tick before returning to map
                // select, because their windows were already queued.
                proExeNum_ = PRO_MAP_SELECT;
            }
//称号入手ボーナスゲット画面
            else if (proExeNum_ == PRO_GET_TITLE && frameCount == 0) {
                int[][] bonusScr;
                // Each bonusScript entry is an array whose first element selects card, work, food
                // or money. Cards use the next two values as type and count, and the others use
                // the second value as the amount. Work, food and money are also recorded in
                // moneyTableAdd, so they reach the period tables on the next map-select tick.
                bonusScr = ap_.titleList[getTitlefocus_].bonusScript;
                addStewardWindow("「" + ap_.titleList[getTitlefocus_].name + AppData.STRTBL[AppData.STR_WO_SYUTOKU], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                for (i = 0; i < bonusScr.Length; i++) {
                    int[] bonusData;
                    bonusData = bonusScr[i];
//カードだった場合
                    if (bonusData[0] == TitleList.BONUS_SCR_CARD) {
                        int type;
                        int num;
                        type = bonusData[1];
                        num = bonusData[2];
                        ap_.player.addCard(type, num);
                        addStewardWindow(ap_.cardList[type].name + " " + num + AppData.STRTBL[AppData.STR_MAI_OKURAREMASITA], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
//材料だった場合
                    if (bonusData[0] == TitleList.BONUS_SCR_WORK) {
                        ap_.player.addWorkPoint(bonusData[1]);
                        ap_.player.moneyTableAdd[Player.TABLE_WORK_POINT][Player.TABLE_MONEY_IN] += bonusData[1];
                        addStewardWindow(AppData.STRTBL[AppData.STR_SIZAIGA] + bonusData[1] + AppData.STRTBL[AppData.STR_KO_OKURAREMASITA], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
//食べ物だった場合
                    if (bonusData[0] == TitleList.BONUS_SCR_FOOD) {
                        ap_.player.moneyTableAdd[Player.TABLE_FOOD][Player.TABLE_MONEY_IN] += bonusData[1];
                        ap_.player.addFood(bonusData[1]);
                        addStewardWindow(AppData.STRTBL[AppData.STR_ESAGA] + bonusData[1] + AppData.STRTBL[AppData.STR_KO_OKURAREMASITA], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
//お金だった場合
                    if (bonusData[0] == TitleList.BONUS_SCR_MONEY) {
                        ap_.player.addMoney(bonusData[1]);
                        ap_.player.moneyTableAdd[Player.TABLE_AOTHR][Player.TABLE_MONEY_IN] += bonusData[1];
                        addStewardWindow(MyCanvas.commaSeparate(bonusData[1]) + AppData.STRTBL[AppData.STR_SYOUKIN], false, ObjectBase.HITUJI_TALK_TYPE_OTHERS);
                    }
                }
                proExeNum_ = PRO_MAP_SELECT;
            }
//新機能発見の処理
            else if (proExeNum_ == PRO_GET_SERVICE && frameCount == 0) {
                // The service, new fish and new title screens also finish after a single
                // input-frame tick.
                proExeNum_ = PRO_MAP_SELECT;
            }
//新魚発見の処理
            else if (proExeNum_ == PRO_FIND_NEW_FISH && frameCount == 0) {
                proExeNum_ = PRO_MAP_SELECT;
            }
//新称号発見の処理
            else if (proExeNum_ == PRO_FINE_NEW_TITLE && frameCount == 0) {
                proExeNum_ = PRO_MAP_SELECT;
            }
//作業選択
            else if (proExeNum_ == PRO_WORK_SELECT && frameCount == 0) {
//イベント
                if (ap_.checkExeEvent(AppData.EVENT_FIRST_WORK_SELECT)) {
                    ap_.exeFixedEvent(AppData.EVENT_FIRST_WORK_SELECT);
                }
                if (proWorkSelect()) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }
//ツアー一覧
            else if (proExeNum_ == PRO_CREATE_TOUR && frameCount == 0) {
                // Tour creation is reached from the menu, from tour prompts and results, and from
                // research bonuses.
                if (proCreateTour()) {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }
//新ツアー発見の処理
            else if (proExeNum_ == PRO_FIND_NEW_TOUR && frameCount == 0) {
                proExeNum_ = PRO_MAP_SELECT;
            }
//釣りのミニゲーム
            else if (proExeNum_ == PRO_FISHING && frameCount == 0) {
                // The fishing area is created on the first fishing tick from the panel under the
                // cursor, or its parent panel. The fishing music starts at the same time.
                if (fishArea_ == null) {
                    ap_.menuMainFocus_ = 0;
                    ap_.sndManager.playBgm(AppData.BGM_FISHING, true);
                    MapChip2 areaChip;
                    areaChip = getParentPanel(arrayPos_.x, arrayPos_.y);
                    if (areaChip == null)
                        areaChip = getMapChip(arrayPos_.x, arrayPos_.y);
                    fishArea_ = new FishAreaManager(areaChip.getFishingAreaName());
                    fishArea_.init(areaChip);
                    updataFishingArea = true; //地形で使われるタイプの釣り情報を更新するため
                }
                // When fishing ends, the manager is discarded and the menu focus reset, and
                // control returns to that chip's menu rather than to the map.
                if (fishArea_.process()) {
                    fishArea_ = null;
                    ap_.menuMainFocus_ = 0; //一番上から始まる
                    flashDrawFlag_ = true;
                    proExeNum_ = PRO_SELECT_MAP_CHIP;
                    initSelectMapChip();
                }
            }
//研究終了時の処理
            else if (proExeNum_ == PRO_RESEARCH_END) {
                bool tourOpen;
                tourOpen = false;
                for (i = 0; i < ap_.player.openResearch.Length; i++) {
                    if (ap_.player.openResearch[i][5] == AppData.YES) {
                        if (readBonusScript(i)) {
                            tourOpen = true;
                        }
                    }
                    ap_.player.openResearch[i][5] = AppData.NO;
                }
                if (tourOpen) {
                    proExeNum_ = PRO_CREATE_TOUR;
                }
                else {
                    proExeNum_ = PRO_MAP_SELECT;
                }
            }

            // Food and work points are clamped only on calls that reach the end of the method.
            // Calls that return earlier skip the clamp until a later call gets here.
            ap_.player.clampFoodNum();
            ap_.player.clampWorkPoint();

            return GO_TO_THIS;
        }
    }
}
