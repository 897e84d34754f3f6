/*
 * Moves one guest across a tile map frame by frame. It walks from its arrival cell to a stay cell
 * and queues there in the cell's stayTable_. It pays, may then pick a hotel, and afterwards walks
 * back to its train or car stop and queues again until a matching vehicle is stopped. process
 * advances a state machine held in scriptState_, using move and createGoalPos for cell-by-cell
 * walking and the static colAnchorPos to fill the shared work_ array with a cell's four corner
 * points, which callers read right after the call. Positions are pixels times 4096 for the
 * sprite's top-left, so the foot point is pos/4096 plus (CHAR_W / 2, CHAR_H). process returns true
 * only when the foot cell leaves the map or a stopped matching vehicle is found; save and load
 * write and read the walking state in one fixed order.
 */
using System;
using mySystem.ui;
using appli.resource;
using mySystem.io;
using mySystem.lib.counter;
using mySystem.lib.geom;
using appli.script;
using System.Collections.Generic;
using appli.objectBase;

namespace appli.obj {
    /// <summary>
    /// Instances come from the public constructor for new arrivals and from load for restored ones.
    /// The private constructor leaves pos_, stayPos_, nextPoint_ and moveSpeed for load to replace,
    /// while the field initializers still supply the singletons, animCount and LastPos_.
    /// </summary>
    public class Human {
        /// <summary>
        /// Fixed-point top-left of the sprite: pixels times 4096. Dividing by 4096 and adding
        /// CHAR_W / 2 = 7 and CHAR_H = 21 gives the foot point that getCellLocation maps to a cell;
        /// for example x = 409600 is pixel 100, so the foot x is 107.
        /// </summary>
        public mySystem.lib.geom.Vector2D pos_;
        /// <summary>
        /// Guest category, compared with the FieldMapManager HUMAN_TYPE constants and used as an
        /// index into ap_.humanList, the hotel guestDefRatio table and each hotel's likeHumans.
        /// </summary>
        public int defType;
        /// <summary>
        /// Image index handed to getHumanImg in draw; it comes from getHumanType unless the
        /// constructor consumed an entry of eventParadeList.
        /// </summary>
        public int type;
        /// <summary>
        /// Horizontal pixels per frame; every vertical step uses maxSpeed / 2, so with 2 the walk
        /// advances 2 px across and 1 px up or down per frame.
        /// </summary>
        public readonly int maxSpeed = 2;
        /// <summary>
        /// Second element from getHumanType: TYPE_MAN or TYPE_WOMAN for ordinary guests, a random 0
        /// or 1 for event images; passed on to createFunAddNumAnime.
        /// </summary>
        public int humanType;
        /// <summary>
        /// Holds only ANGLE_LEFT_OR_DOWN or ANGLE_RIGHT_OR_DOWN, which select the animList row and
        /// the boat sprite column; it becomes the right value whenever a step's horizontal part is
        /// positive.
        /// </summary>
        public int angle_;
        /// <summary>
        /// Frame counter for SCR_LITTLE_STOP and SCR_STAY; both reset it to 0 when they move on, so
        /// each wait starts from zero.
        /// </summary>
        private int stayTime_;
        /// <summary>
        /// Vehicle.TYPE_TRAIN or Vehicle.TYPE_CAR: decides which stop cell becomes the return
        /// target and which stopped vehicles in mapMana.trains_ count for boarding.
        /// </summary>
        public int vehicleType_;
        /// <summary>
        /// Base payment at the stay cell; when a hotel is chosen after a stay it becomes the sum of
        /// that hotel's installed prices.
        /// </summary>
        public int useMoney_;
        /// <summary>
        /// Set once in the constructor, rounded down to a multiple of 1000; save does not write it,
        /// so a loaded human has 0.
        /// </summary>
        public int haveMoney_;
        /// <summary>
        /// Target cell as (column, row), read as mapData[y][x]; it moves from the tour spot to a
        /// hotel or a vehicle stop. Some steps mutate it with setPos and others replace the object.
        /// </summary>
        public mySystem.lib.geom.Vector2D stayPos_ = new mySystem.lib.geom.Vector2D();
        /// <summary>
        /// Balloon row to draw: the panel index at which the feeling was earned, each row 16 px
        /// high in the common balloon image.
        /// </summary>
        private int feelingIconType_;
        /// <summary>
        /// Frames left for the balloon; drawBalloon draws nothing once it is 0.
        /// </summary>
        private int feelingIconCount_;
        private appli.objectBase.ObjectBase feelingIcon_;
        /// <summary>
        /// Animation step read by draw through getPassCount as the column in animList; every
        /// advance passes animList[angle_].Length - 1, which is 3, and reset() is called on frames
        /// where the human stands or snaps into place.
        /// </summary>
        private mySystem.lib.counter.Counter animCount = new mySystem.lib.counter.Counter(3);
        private mySystem.ui.MyCanvas gc_ = mySystem.ui.MyCanvas.getInstance();
        private appli.resource.AppData ap_ = appli.resource.AppData.getInstance();
        /// <summary>
        /// Slot in mapMana.stayTable_ at stayPos_, where 0 is the head of the line. It equals the
        /// line's count at the moment the human joins, and goHome sets it to ERR_NUM.
        /// </summary>
        public int paradeNum;
        /// <summary>
        /// Scratch [column, row] filled by getCellLocation; many steps overwrite it, so each use
        /// reads it right after the fill.
        /// </summary>
        private int[] Apos_ = new int[2];
        private int nextAngle_ = -1;
        /// <summary>
        /// ERR_NUM unless the roll in SCR_LITTLE_STOP stored a boosted score. A boosted score
        /// changes how hotel and office prices are drawn and enables the feeling balloon in
        /// SCR_STAY_END, which resets this to ERR_NUM.
        /// </summary>
        private int panelJudgeParam_;
        /// <summary>
        /// One of the SCR_ constants; process runs only the branch that matches it each frame.
        /// </summary>
        public int scriptState_;
        /// <summary>
        /// Current waypoint in the same fixed point as pos_; null tells move to plan a new one, and
        /// save writes null as a pair of ERR_NUM values.
        /// </summary>
        private mySystem.lib.geom.Vector2D nextPoint_;
        private bool goalMode_;
        private mySystem.lib.geom.Vector2D LastPos_ = new mySystem.lib.geom.Vector2D();
        /// <summary>
        /// Per-frame velocity in fixed point set by move and createGoalPos: x is ±2 × 4096 and y ±1
        /// × 4096. draw reads the sign of y to choose the boat sprite row.
        /// </summary>
        private mySystem.lib.geom.Vector2D moveSpeed = new mySystem.lib.geom.Vector2D();
        /// <summary>
        /// Sprite size in pixels; adding CHAR_H to the top of the sprite gives the foot row used
        /// for every cell lookup.
        /// </summary>
        public static readonly int CHAR_W = 14;
        public static readonly int CHAR_H = 21;
        // アニメの情報
        private static readonly mySystem.lib.geom.Vector2D[][] animList = new mySystem.lib.geom.Vector2D[][]{new mySystem.lib.geom.Vector2D[]{new mySystem.lib.geom.Vector2D(CHAR_W * 0, CHAR_H * 0), new mySystem.lib.geom.Vector2D(CHAR_W * 1, CHAR_H * 0), new mySystem.lib.geom.Vector2D(CHAR_W * 0, CHAR_H * 0), new mySystem.lib.geom.Vector2D(CHAR_W * 2, CHAR_H * 0)}, new mySystem.lib.geom.Vector2D[]{new mySystem.lib.geom.Vector2D(CHAR_W * 0, CHAR_H * 1), new mySystem.lib.geom.Vector2D(CHAR_W * 1, CHAR_H * 1), new mySystem.lib.geom.Vector2D(CHAR_W * 0, CHAR_H * 1), new mySystem.lib.geom.Vector2D(CHAR_W * 2, CHAR_H * 1)}};
        // 動きの左右上下のタイプ
        private static readonly int ANGLE_LEFT_OR_DOWN = 0;
        /// <summary>
        /// Row 1 of animList, which sits CHAR_H = 21 px lower in the sprite sheet than row 0.
        /// </summary>
        private static readonly int ANGLE_RIGHT_OR_DOWN = 1;
        // 人を密集させずに展示するためのパディング
        private static readonly int PARADE_PADDING = 4;
        // 滞在時間
        private static readonly int STAY_TIME = 20;
        // 人のタイプ
        public static readonly int TYPE_MAN = 0;
        public static readonly int TYPE_WOMAN = 1;
        /// <summary>
        /// TYPE_BOTH is turned into TYPE_MAN or TYPE_WOMAN by a random draw in getHumanType;
        /// TYPE_EVENT and TYPE_EVENT_2 pick a fixed image instead.
        /// </summary>
        public static readonly int TYPE_BOTH = 2;
        public static readonly int TYPE_EVENT = 3;
        public static readonly int TYPE_EVENT_2 = 4;
        /// <summary>
        /// Balloon lifetime in frames. process decrements before checking, and the icon moves only
        /// while the count is 23 or more, that is for counts 29 down to 23: seven frames after it
        /// is set.
        /// </summary>
        private static readonly int FEELING_ICON_MAX_TIME = 30;
        // 動作モード
        public static readonly int SCR_NORMAL_MOVE = 0;
        /// <summary>
        /// Usual order: SCR_NORMAL_MOVE to the stay cell, then SCR_STAY_GO_BOTTOM and
        /// SCR_GO_LAST_PARADE or straight to SCR_STAY_PARADE, then SCR_STAY_PARADE_GO_BOTTOM,
        /// SCR_STAY_GOAL_MOVE, SCR_LITTLE_STOP, SCR_STAY and SCR_STAY_END. From there a chosen
        /// hotel restarts at SCR_NORMAL_MOVE; otherwise SCR_GO_HOME, SCR_GO_HOME_LAST_PARADE and
        /// SCR_GO_HOME_PARADE lead back to the vehicle.
        /// </summary>
        public static readonly int SCR_STAY_PARADE = 1;
        public static readonly int SCR_STAY_GO_BOTTOM = 2;
        public static readonly int SCR_GO_LAST_PARADE = 3;
        public static readonly int SCR_STAY_PARADE_GO_BOTTOM = 4;
        public static readonly int SCR_STAY_GOAL_MOVE = 5;
        public static readonly int SCR_LITTLE_STOP = 6;
        public static readonly int SCR_STAY = 7;
        public static readonly int SCR_STAY_END = 8;
        public static readonly int SCR_GO_HOME = 9;
        public static readonly int SCR_GO_HOME_LAST_PARADE = 10;
        public static readonly int SCR_GO_HOME_PARADE = 11;
        public static readonly int SCR_WAIT_VEHICLE = 12;
        // 足場座標の情報-４角情報
        public static mySystem.lib.geom.Vector2D[] work_ = new mySystem.lib.geom.Vector2D[]{new mySystem.lib.geom.Vector2D(), new mySystem.lib.geom.Vector2D(), new mySystem.lib.geom.Vector2D(), new mySystem.lib.geom.Vector2D()};
        /// <summary>
        /// Used by load, which fills the fields from the stream.
        /// </summary>
        private Human() {
        }
        /// <summary>
        /// x and y give the arrival cell and stayPosx and stayPosy the target cell; type is passed
        /// to getHumanType as its sex argument and deftype as its category.
        /// </summary>
        public Human(int vehicleType, int deftype, int type, int useMoney, int x, int y, int stayPosx, int stayPosy) {
            gc_ = mySystem.ui.MyCanvas.getInstance();
            ap_ = appli.resource.AppData.getInstance();
            defType = deftype;
            useMoney_ = useMoney;
            vehicleType_ = vehicleType;
            // Drawn first even when an event image replaces the type below, because humanType
            // still comes from here.
            int[] humanTypeInfo = getHumanType(deftype, type);
            int eventType = appli.resource.AppData.ERR_NUM;
            // Takes the first pending event image and marks its slot ERR_NUM, so each queued entry
            // is used by one new human.
            for (int i = 0; i < ap_.fieldMapMana.eventParadeList.Length; i++) {
                if (ap_.fieldMapMana.eventParadeList[i] != appli.resource.AppData.ERR_NUM) {
                    eventType = ap_.fieldMapMana.eventParadeList[i];
                    ap_.fieldMapMana.eventParadeList[i] = appli.resource.AppData.ERR_NUM;
                    break;
                }
            }
            if (eventType != appli.resource.AppData.ERR_NUM) {
                this.type = eventType;
            } else {
                this.type = humanTypeInfo[0];
            }
            humanType = humanTypeInfo[1];
            // New humans face left; draw uses animList row 0 until a step with positive x changes
            // it.
            angle_ = ANGLE_LEFT_OR_DOWN;
            // A random amount in the category's range, with 1000 added to the upper bound, is
            // truncated to thousands: a draw of 4730 becomes 4000.
            int money = gc_.getRand(ap_.humanList[defType].useMinMoney, ap_.humanList[defType].useMaxMoney + 1000);
            money /= 1000;
            money *= 1000;
            haveMoney_ = money;
            stayTime_ = 0;
            feelingIconType_ = 0;
            feelingIconCount_ = 0;
            scriptState_ = SCR_NORMAL_MOVE;
            // colAnchorPos fills work_ for the arrival cell before pos_ reads it; subtracting
            // CHAR_W / 2 and CHAR_H puts the foot exactly on that cell's left corner.
            colAnchorPos(x, y);
            pos_ = new mySystem.lib.geom.Vector2D();
            pos_.x = (work_[appli.resource.AppData.ANGLE_LEFT].x - CHAR_W / 2) * 4096;
            pos_.y = (work_[appli.resource.AppData.ANGLE_LEFT].y - CHAR_H) * 4096;
            // A fresh object replaces the initializer's, so later in-place setPos calls change
            // only this human's target.
            stayPos_ = new mySystem.lib.geom.Vector2D(stayPosx, stayPosy);
            paradeNum = 0;
            panelJudgeParam_ = appli.resource.AppData.ERR_NUM;
        }
        /// <summary>
        /// Advances this human by one frame. Returns true when the foot cell is off the map or a
        /// matching vehicle is stopped in the boarding states; every other path, including a caught
        /// exception, returns false.
        /// </summary>
        public bool process(appli.resource.FieldMapManager mapMana, int thisNum) {
            // A car, city or foreign guest fires its category's come-guest event on any frame
            // where checkExeEvent allows it.
            if (defType == appli.resource.FieldMapManager.HUMAN_TYPE_CAR && ap_.checkExeEvent(appli.resource.AppData.EVENT_COME_GUEST_CAR)) {
                ap_.exeFixedEvent(appli.resource.AppData.EVENT_COME_GUEST_CAR);
            }
            if (defType == appli.resource.FieldMapManager.HUMAN_TYPE_CITY && ap_.checkExeEvent(appli.resource.AppData.EVENT_COME_GUEST_CITY)) {
                ap_.exeFixedEvent(appli.resource.AppData.EVENT_COME_GUEST_CITY);
            }
            if (defType == appli.resource.FieldMapManager.HUMAN_TYPE_FOREIGN && ap_.checkExeEvent(appli.resource.AppData.EVENT_COME_GUEST_FOREIGN)) {
                ap_.exeFixedEvent(appli.resource.AppData.EVENT_COME_GUEST_FOREIGN);
            }
            // Progress marker printed by the catch block; only the values 0, 1 and 9 are recorded.
            int line = 0;
            try {
                // Balloon countdown; the icon animates during the first frames after it is set.
                if (0 < feelingIconCount_) {
                    feelingIconCount_--;
                    if (feelingIcon_ != null && 23 <= feelingIconCount_) {
                        feelingIcon_.moveIconPro();
                    }
                    if (feelingIconCount_ < 0) {
                        feelingIcon_ = null;
                    }
                }
                line = 1;
                // Outside SCR_STAY a non-road target is checked every frame: a hotel or office
                // with no installed entries, or any other building with tourFlag NO, sends the
                // human home at once.
                if (scriptState_ != SCR_STAY && mapMana.mapData[stayPos_.y][stayPos_.x].defType != appli.resource.MapChip2.DEF_TYPE_ROAD) {
                    bool hotelEmpty = false;
                    if (mapMana.mapData[stayPos_.y][stayPos_.x].defType == appli.resource.MapChip2.DEF_TYPE_HOTEL && mapMana.mapData[stayPos_.y][stayPos_.x].setHotelInfo.Count <= 0) {
                        hotelEmpty = true;
                    }
                    bool officeEmpty = false;
                    if (mapMana.mapData[stayPos_.y][stayPos_.x].defType == appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE && mapMana.mapData[stayPos_.y][stayPos_.x].setInfoOffice.Count <= 0) {
                        officeEmpty = true;
                    }
                    bool tourClosed = false;
                    int stayDefType = mapMana.mapData[stayPos_.y][stayPos_.x].defType;
                    // The tour check covers every non-road type except hotels and information
                    // offices, which are judged by their lists instead.
                    if (stayDefType != appli.resource.MapChip2.DEF_TYPE_HOTEL && stayDefType != appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE && mapMana.mapData[stayPos_.y][stayPos_.x].tourFlag == appli.resource.AppData.NO) {
                        tourClosed = true;
                    }
                    if (officeEmpty || hotelEmpty || tourClosed) {
                        // goHome retargets stayPos_ to a vehicle stop, so from the next frame this
                        // check looks at that stop.
                        goHome(mapMana);
                        return false;
                    }
                }
                line = 9;
                // Walking to the stay cell; the line is joined only when the foot enters it.
                if (scriptState_ == SCR_NORMAL_MOVE) {
                    bool paradeFull = false;
                    // tourParadeHumanList is the number of humans queued at the cell; at
                    // TOUR_PARADE_MAX_NUM or more the human gives up.
                    if (appli.resource.MapChip2.TOUR_PARADE_MAX_NUM <= mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList) {
                        paradeFull = true;
                    }
                    if (paradeFull) {
                        // Leaving a slot is written as setStayTable(this, ..., null) here and in
                        // the other states.
                        mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                        // Row-major search for the first stop cell of the matching kind; the break
                        // ends the column loop and the flag ends the row loop. stayPos_ is updated
                        // in place, and it keeps the old target if no such stop exists.
                        if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                            bool trainFound = false;
                            for (int row = 0; row < mapMana.mapData.Length && !trainFound; row++) {
                                for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                    if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_TRAIN) {
                                        stayPos_.setPos(col, row);
                                        trainFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (vehicleType_ == Vehicle.TYPE_CAR) {
                            bool carFound = false;
                            for (int row = 0; row < mapMana.mapData.Length && !carFound; row++) {
                                for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                    if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_CAR) {
                                        stayPos_.setPos(col, row);
                                        carFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // Standing on the stop cell starts the return walk now; elsewhere
                        // SCR_STAY_END first walks to the current cell's bottom corner and then
                        // picks the next state from stayPos_.
                        int footX = pos_.x / 4096 + CHAR_W / 2;
                        int footY = pos_.y / 4096 + CHAR_H;
                        appli.resource.AppData.getCellLocation(footX, footY, Apos_);
                        if (Apos_[0] == stayPos_.x && Apos_[1] == stayPos_.y) {
                            scriptState_ = SCR_GO_HOME;
                        } else {
                            scriptState_ = SCR_STAY_END;
                        }
                        // Drops any half-finished waypoint so the next move call plans from the
                        // current position.
                        nextPoint_ = null;
                        return false;
                    }
                    // move's return value is not used here; arrival is judged by the foot cell
                    // below.
                    move(mapMana, stayPos_, mySystem.ui.MyCanvas.ANCHOR_BOTTOM, false);
                    int arriveX = pos_.x / 4096 + CHAR_W / 2;
                    int arriveY = pos_.y / 4096 + CHAR_H;
                    appli.resource.AppData.getCellLocation(arriveX, arriveY, Apos_);
                    // Joining the line: the slot is the count before it is raised, so the first
                    // arrival gets 0, the next 1, and so on.
                    if (Apos_[0] == stayPos_.x && Apos_[1] == stayPos_.y) {
                        paradeNum = mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList;
                        mapMana.setStayTable(stayPos_.x, stayPos_.y, paradeNum, this);
                        mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList++;
                        // work_ now holds the stay cell's corners. If the bottom corner lies left
                        // of and below the human (diffX < 0, diffY > 0) and someone is ahead, the
                        // human queues via SCR_STAY_PARADE; in every other case it first walks to
                        // the bottom corner.
                        colAnchorPos(stayPos_.x, stayPos_.y);
                        int goalX = (work_[appli.resource.AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
                        int goalY = (work_[appli.resource.AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
                        int diffX = goalX - pos_.x;
                        int diffY = goalY - pos_.y;
                        if (diffX < 0 && 0 < diffY) {
                            scriptState_ = SCR_STAY_PARADE;
                            if (paradeNum == 0) {
                                scriptState_ = SCR_STAY_GO_BOTTOM;
                            }
                        } else {
                            scriptState_ = SCR_STAY_GO_BOTTOM;
                        }
                    }
                } else if (scriptState_ == SCR_STAY_GO_BOTTOM) {
                    // move returns true when the bottom corner of the stay cell is reached.
                    if (move(mapMana, stayPos_, mySystem.ui.MyCanvas.ANCHOR_BOTTOM, false)) {
                        goalMode_ = false;
                        scriptState_ = SCR_GO_LAST_PARADE;
                    }
                } else if (scriptState_ == SCR_GO_LAST_PARADE) {
                    // Walks up and to the right (x +2 px, y −1 px per frame) to the back of the
                    // line until it is at least PARADE_PADDING = 4 px higher on screen than the
                    // human in the slot ahead.
                    int speedX = maxSpeed * 4096;
                    int speedY = -(maxSpeed * 4096) / 2;
                    if (paradeNum <= 0) {
                        scriptState_ = SCR_STAY_PARADE;
                    } else {
                        Human front = null;
                        if (0 <= paradeNum - 1) {
                            front = mapMana.stayTable_[stayPos_.y][stayPos_.x][paradeNum - 1];
                        }
                        // With no human in the slot ahead the state is kept and nothing moves this
                        // frame.
                        if (front != null) {
                            if (pos_.y > front.pos_.y - PARADE_PADDING * 4096) {
                                pos_.x += speedX;
                                pos_.y += speedY;
                                angle_ = ANGLE_LEFT_OR_DOWN;
                                if (0 < speedX) {
                                    angle_ = ANGLE_RIGHT_OR_DOWN;
                                }
                                // Advances the walk animation, bounded by the last column index of
                                // the current row.
                                animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                                return false;
                            }
                            scriptState_ = SCR_STAY_PARADE;
                        }
                    }
                } else if (scriptState_ == SCR_STAY_PARADE) {
                    // The head of the line takes the spot by setting tourStayNow, which SCR_STAY
                    // clears when it leaves; everyone else waits in line below.
                    if (paradeNum <= 0 && mapMana.mapData[stayPos_.y][stayPos_.x].tourStayNow == appli.resource.AppData.NO) {
                        mapMana.mapData[stayPos_.y][stayPos_.x].tourStayNow = appli.resource.AppData.YES;
                        scriptState_ = SCR_STAY_PARADE_GO_BOTTOM;
                    } else {
                        // Otherwise walks down and to the left toward the stay cell's bottom
                        // corner, 2 px across and 1 px down per frame.
                        int speedX = -maxSpeed * 4096;
                        int speedY = maxSpeed * 4096 / 2;
                        colAnchorPos(stayPos_.x, stayPos_.y);
                        angle_ = ANGLE_LEFT_OR_DOWN;
                        // The second in line is moved with move toward the bottom corner instead
                        // of being stepped by hand.
                        if (paradeNum == 1) {
                            move(mapMana, stayPos_, mySystem.ui.MyCanvas.ANCHOR_BOTTOM, false);
                            return false;
                        }
                        // The human in the slot ahead limits the walk: this one moves only while
                        // it is more than PARADE_PADDING px above it, and snaps to the bottom
                        // corner once its y reaches that corner.
                        Human front = mapMana.stayTable_[stayPos_.y][stayPos_.x][paradeNum - 1];
                        if (front != null) {
                            if (pos_.y + PARADE_PADDING * 4096 < front.pos_.y) {
                                pos_.x += speedX;
                                pos_.y += speedY;
                                animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                                int goalX = (work_[appli.resource.AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
                                int goalY = (work_[appli.resource.AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
                                angle_ = ANGLE_LEFT_OR_DOWN;
                                if (0 < speedX) {
                                    angle_ = ANGLE_RIGHT_OR_DOWN;
                                }
                                if (goalY <= pos_.y) {
                                    animCount.reset();
                                    pos_.x = goalX;
                                    pos_.y = goalY;
                                }
                            } else {
                                animCount.reset();
                            }
                            return false;
                        }
                        // With the slot ahead empty, the human moves up one slot in the table.
                        mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                        paradeNum--;
                        mapMana.setStayTable((Human)null, stayPos_.x, stayPos_.y, paradeNum, this);
                    }
                } else if (scriptState_ == SCR_STAY_PARADE_GO_BOTTOM) {
                    // After the bottom corner, SCR_STAY_GOAL_MOVE walks to the centre of the cell.
                    if (move(mapMana, stayPos_, mySystem.ui.MyCanvas.ANCHOR_BOTTOM, false)) {
                        goalMode_ = false;
                        scriptState_ = SCR_STAY_GOAL_MOVE;
                    }
                } else if (scriptState_ == SCR_STAY_GOAL_MOVE) {
                    // Cell centre in screen space uses the projection of colAnchorPos, (col − row)
                    // × STEP_X across and (col + row) × STEP_Y down, plus half a chip, less the
                    // sprite's half width and full height so the foot lands on the centre.
                    int goalX = stayPos_.x * appli.resource.MapChip2.STEP_X - stayPos_.y * appli.resource.MapChip2.STEP_X;
                    int goalY = stayPos_.y * appli.resource.MapChip2.STEP_Y + stayPos_.x * appli.resource.MapChip2.STEP_Y;
                    goalX = (goalX + appli.resource.MapChip2.CHIP_SIZE_W / 2 - CHAR_W / 2) * 4096;
                    goalY = (goalY + appli.resource.MapChip2.CHIP_SIZE_H / 2 - CHAR_H) * 4096;
                    // Differences are taken in whole pixels, so dist, the MyCanvas.sqrt of their
                    // squared sum, is a pixel length.
                    int diffX = (goalX - pos_.x) / 4096;
                    int diffY = (goalY - pos_.y) / 4096;
                    int dist = mySystem.ui.MyCanvas.sqrt(diffX * diffX + diffY * diffY);
                    // Direction is normalised in percent: with diffX = 30, diffY = 40 and dist =
                    // 50, stepX = 8192 × 60 / 100 = 4915 and stepY = 4096 × 80 / 100 = 3276. This
                    // branch runs only when dist exceeds maxSpeed, so the divisions never see
                    // zero; within 2 px the human snaps to the goal.
                    if (maxSpeed < dist) {
                        animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                        int stepX = maxSpeed * 4096;
                        int stepY = maxSpeed / 2 * 4096;
                        stepX = stepX * (diffX * 100 / dist) / 100;
                        stepY = stepY * (diffY * 100 / dist) / 100;
                        pos_.x += stepX;
                        pos_.y += stepY;
                        angle_ = ANGLE_LEFT_OR_DOWN;
                        if (0 < stepX) {
                            angle_ = ANGLE_RIGHT_OR_DOWN;
                        }
                    } else {
                        pos_.x = goalX;
                        pos_.y = goalY;
                        scriptState_ = SCR_LITTLE_STOP;
                    }
                } else if (scriptState_ == SCR_LITTLE_STOP) {
                    // Pauses before paying: stayTime_ reaches 6 on the sixth frame, which passes
                    // the check.
                    animCount.reset();
                    stayTime_++;
                    if (5 < stayTime_) {
                        // Payment uses the chip under the foot, which the snap in
                        // SCR_STAY_GOAL_MOVE placed at the stay cell's centre.
                        int cellX = pos_.x / 4096 + CHAR_W / 2;
                        int cellY = pos_.y / 4096 + CHAR_H;
                        appli.resource.AppData.getCellLocation(cellX, cellY, Apos_);
                        int payment = useMoney_;
                        appli.resource.MapChip2 chip = mapMana.getMapChip(Apos_[0], Apos_[1]);
                        // The score is the chip's base nature plus sightseeing, plus the tour
                        // focus bonuses for cells that are neither an information office nor a
                        // hotel.
                        int param = chip.defParamNature + chip.defParamSightseeing;
                        if (chip.defType != appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE && chip.defType != appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                            param += ap_.tourList[chip.tourFocus].addNature;
                            param += ap_.tourList[chip.tourFocus].addSightseeing;
                        }
                        // On a roll of 25 or less the score gains getRandInt(20) extra points and
                        // is kept in panelJudgeParam_, which also enables the feeling balloon
                        // later.
                        if (gc_.getRandInt(100) <= 25) {
                            int bonus = gc_.getRandInt(20);
                            panelJudgeParam_ = param + bonus;
                            param = panelJudgeParam_;
                        }
                        // panelIndex counts the panelParam thresholds at or below the score,
                        // capped at the last index. With thresholds {10, 20, 30}, a score of 25
                        // gives 2, and a score of 35 also gives 2 after the cap.
                        int panelIndex = 0;
                        for (int i = 0; i < ap_.humanList[defType].panelParam.Length; i++) {
                            if (ap_.humanList[defType].panelParam[i] <= param) {
                                panelIndex++;
                                if (ap_.humanList[defType].panelParam.Length - 1 < panelIndex) {
                                    panelIndex = ap_.humanList[defType].panelParam.Length - 1;
                                }
                            }
                        }
                        int chipDefType = chip.defType;
                        // Hotels and offices use the cheapest installed price as the floor for the
                        // payment.
                        if (chipDefType == appli.resource.MapChip2.DEF_TYPE_HOTEL || chipDefType == appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE) {
                            int minPrice = int.MaxValue;
                            if (chipDefType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                                for (int i = 0; i < chip.setHotelInfo.Count; i++) {
                                    // Each setHotelInfo entry is an int array whose element 0
                                    // indexes ap_.hotelList; setInfoOffice entries index
                                    // ap_.officeList the same way.
                                    int[] hotelInfo = (int[])chip.setHotelInfo[i];
                                    if (ap_.hotelList[hotelInfo[0]].price < minPrice) {
                                        minPrice = ap_.hotelList[hotelInfo[0]].price;
                                    }
                                }
                            }
                            if (chipDefType == appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE) {
                                for (int i = 0; i < chip.setInfoOffice.Count; i++) {
                                    int[] officeInfo = (int[])chip.setInfoOffice[i];
                                    if (ap_.officeList[officeInfo[0]].price < minPrice) {
                                        minPrice = ap_.officeList[officeInfo[0]].price;
                                    }
                                }
                            }
                            // Boosted visit: each ADD_MONEY entry for the panel scales the payment
                            // by a random percentage between its value and 100, then it is cut to
                            // hundreds and raised to minPrice if lower. For example 5000 at 90%
                            // gives 4500, which a cheapest price of 6000 lifts to 6000.
                            if (panelJudgeParam_ != appli.resource.AppData.ERR_NUM) {
                                for (int i = 0; i < ap_.humanList[defType].addParam[panelIndex].Length; i++) {
                                    if (ap_.humanList[defType].addParam[panelIndex][i][0] == appli.script.HumanList.ADD_MONEY) {
                                        payment = payment * gc_.getRand(ap_.humanList[defType].addParam[panelIndex][i][1], 100) / 100;
                                    }
                                }
                                payment /= 100;
                                payment *= 100;
                                if (payment < minPrice) {
                                    payment = minPrice;
                                }
                            } else {
                                // Unboosted visit: a rate from getRandInt(81) scales the payment,
                                // so 5000 at rate 37 gives 1850, cut to 1800, then floored at
                                // minPrice.
                                int rate = gc_.getRandInt(81);
                                payment = payment * rate / 100;
                                payment /= 100;
                                payment *= 100;
                                if (payment < minPrice) {
                                    payment = minPrice;
                                }
                            }
                        }
                        // Every visit type adds 100 × getRandInt(6) after any rounding.
                        payment += 100 * gc_.getRandInt(6);
                        // A floating price label is queued in mapMana.moveIcon, drawn half a
                        // sprite width left of the sprite and 12 px above its top.
                        appli.objectBase.ObjectBase icon = new appli.objectBase.ObjectBase(appli.objectBase.ObjectBase.OBJ_TYPE_MOVE_ICON_2);
                        icon.moveIconStr = mySystem.ui.MyCanvas.commaSeparate(payment);
                        icon.drawInfo.x = pos_.x / 4096 - CHAR_W / 2;
                        icon.drawInfo.y = pos_.y / 4096 - 12;
                        mapMana.moveIcon.Add((object)icon);
                        // Income goes to the player and to the ledger row for offices, hotels or
                        // tours according to the chip type.
                        ap_.player.addMoney(payment);
                        if (chip.defType == appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE) {
                            ap_.player.moneyTableAdd[Player.TABLE_INFO_OFFICE][Player.TABLE_MONEY_IN] += payment;
                        } else if (chip.defType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                            ap_.player.moneyTableAdd[Player.TABLE_HOTEL][Player.TABLE_MONEY_IN] += payment;
                        } else {
                            ap_.player.moneyTableAdd[Player.TABLE_TOUR][Player.TABLE_MONEY_IN] += payment;
                        }
                        // Counts one guest for the year and one in the guest ledger row, whose
                        // money-in column serves as a counter.
                        ap_.player.stateList[Player.STATE_GUEST_YEAR]++;
                        ap_.player.moneyTableAdd[Player.TABLE_GUEST][Player.TABLE_MONEY_IN]++;
                        // Tour entries whose stored position equals the foot cell get one more
                        // guest; several matching entries each count.
                        for (int i = 0; i < ap_.fieldMapMana.tourList.Count; i++) {
                            int[] tourInfo = (int[])ap_.fieldMapMana.tourList[i];
                            if (Apos_[0] == tourInfo[appli.resource.FieldMapManager.TOUR_INFO_POS_X] && Apos_[1] == tourInfo[appli.resource.FieldMapManager.TOUR_INFO_POS_Y]) {
                                tourInfo[appli.resource.FieldMapManager.TOUR_INFO_GUEST]++;
                            }
                        }
                        // Per-cell guest counters are updated through ap_.fieldMapMana rather than
                        // the mapMana argument.
                        if (ap_.fieldMapMana.mapData[Apos_[1]][Apos_[0]].defType == appli.resource.MapChip2.DEF_TYPE_INFO_OFFICE) {
                            ap_.fieldMapMana.mapData[Apos_[1]][Apos_[0]].infoOfficeGuest++;
                        }
                        if (ap_.fieldMapMana.mapData[Apos_[1]][Apos_[0]].defType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                            ap_.fieldMapMana.mapData[Apos_[1]][Apos_[0]].hotelComeGuest++;
                        }
                        stayTime_ = 0;
                        scriptState_ = SCR_STAY;
                    }
                } else if (scriptState_ == SCR_STAY) {
                    // Stays STAY_TIME + 1 = 21 frames, during which draw skips the body, then
                    // leaves the line.
                    animCount.reset();
                    stayTime_++;
                    if (STAY_TIME < stayTime_) {
                        stayTime_ = 0;
                        // Leaves its slot and shortens the count, clamped at 0. Every non-null
                        // entry from slot 1 on is copied one slot lower with its paradeNum reduced
                        // by one, so the line advances.
                        mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                        paradeNum--;
                        mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList--;
                        if (mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList < 0) {
                            mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList = 0;
                        }
                        // The stay cell's row of slots in mapMana.stayTable_, indexed by
                        // paradeNum.
                        Human[] table = mapMana.stayTable_[stayPos_.y][stayPos_.x];
                        for (int i = 1; i < table.Length; i++) {
                            if (table[i] == null) {
                                continue;
                            }
                            table[i].paradeNum--;
                            table[i - 1] = table[i];
                        }
                        // Frees the spot so the new head can take it in SCR_STAY_PARADE.
                        mapMana.mapData[stayPos_.y][stayPos_.x].tourStayNow = appli.resource.AppData.NO;
                        // After a hotel stay the human heads for its vehicle stop; after any other
                        // stay it may look for a hotel.
                        if (mapMana.mapData[stayPos_.y][stayPos_.x].defType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                            if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                                bool trainFound = false;
                                for (int row = 0; row < mapMana.mapData.Length && !trainFound; row++) {
                                    for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                        if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_TRAIN) {
                                            stayPos_.setPos(col, row);
                                            trainFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (vehicleType_ == Vehicle.TYPE_CAR) {
                                bool carFound = false;
                                for (int row = 0; row < mapMana.mapData.Length && !carFound; row++) {
                                    for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                        if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_CAR) {
                                            stayPos_.setPos(col, row);
                                            carFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        } else {
                            // null marks that no hotel has been chosen; the steps below assign new
                            // objects instead of mutating.
                            stayPos_ = null;
                            System.Collections.Generic.List<object> hotels = new System.Collections.Generic.List<object>();
                            for (int row = 0; row < mapMana.mapData.Length; row++) {
                                for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                    if (mapMana.mapData[row][col].defType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                                        hotels.Add((object)mapMana.mapData[row][col]);
                                    }
                                }
                            }
                            // Hotels are tried in row-major order and the first successful roll
                            // wins. The chance is guestDefRatio for the hotel's level index,
                            // category and getLv, plus each installed entry's likeHumans for this
                            // category, clamped to 0–100; for example 30 + 10 − 5 = 35. A hotel
                            // with nothing installed is never chosen.
                            for (int i = 0; i < hotels.Count; i++) {
                                appli.resource.MapChip2 hotel = (appli.resource.MapChip2)hotels[i];
                                // Maps the three hotel chip types to indices 0, 1 and 2 of
                                // guestDefRatio.
                                int hotelKind = -1;
                                if (hotel.chipType == MapChip2.TYPE_HOTEL_LV_1) {
                                    hotelKind = 0;
                                }
                                if (hotel.chipType == MapChip2.TYPE_HOTEL_LV_2) {
                                    hotelKind = 1;
                                }
                                if (hotel.chipType == MapChip2.TYPE_HOTEL_LV_3) {
                                    hotelKind = 2;
                                }
                                int lv = hotel.getLv();
                                int ratio = appli.script.HotelList.guestDefRatio[hotelKind][defType][lv];
                                for (int j = 0; j < hotel.setHotelInfo.Count; j++) {
                                    int[] hotelInfo = (int[])hotel.setHotelInfo[j];
                                    ratio += ap_.hotelList[hotelInfo[0]].likeHumans[defType];
                                }
                                if (100 < ratio) {
                                    ratio = 100;
                                }
                                if (ratio < 0) {
                                    ratio = 0;
                                }
                                // useMoney_ becomes the total of the hotel's installed prices,
                                // which SCR_LITTLE_STOP uses as the base payment there.
                                if (gc_.getRandInt(100) <= ratio && 0 < hotel.setHotelInfo.Count) {
                                    stayPos_ = new mySystem.lib.geom.Vector2D(hotel.Apos.x, hotel.Apos.y);
                                    int totalPrice = 0;
                                    for (int j = 0; j < hotel.setHotelInfo.Count; j++) {
                                        int[] hotelInfo = (int[])hotel.setHotelInfo[j];
                                        totalPrice += ap_.hotelList[hotelInfo[0]].price;
                                    }
                                    useMoney_ = totalPrice;
                                    break;
                                }
                            }
                            // No hotel accepted: fall back to the first stop of the vehicle kind;
                            // stayPos_ stays null if the kind matches neither or no stop exists.
                            if (stayPos_ == null) {
                                if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                                    bool trainFound = false;
                                    for (int row = 0; row < mapMana.mapData.Length && !trainFound; row++) {
                                        for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                            if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_TRAIN) {
                                                stayPos_ = new mySystem.lib.geom.Vector2D(col, row);
                                                trainFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (vehicleType_ == Vehicle.TYPE_CAR) {
                                    bool carFound = false;
                                    for (int row = 0; row < mapMana.mapData.Length && !carFound; row++) {
                                        for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                                            if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_CAR) {
                                                stayPos_ = new mySystem.lib.geom.Vector2D(col, row);
                                                carFound = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        scriptState_ = SCR_STAY_END;
                    }
                } else if (scriptState_ == SCR_STAY_END) {
                    // Walks from where it stands to the bottom corner of the cell under its foot,
                    // stepping by the same percentage scheme as SCR_STAY_GOAL_MOVE, before
                    // choosing the next target.
                    int cellX = pos_.x / 4096 + CHAR_W / 2;
                    int cellY = pos_.y / 4096 + CHAR_H;
                    appli.resource.AppData.getCellLocation(cellX, cellY, Apos_);
                    colAnchorPos(Apos_[0], Apos_[1]);
                    int goalX = (work_[appli.resource.AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
                    int goalY = (work_[appli.resource.AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
                    int diffX = (goalX - pos_.x) / 4096;
                    int diffY = (goalY - pos_.y) / 4096;
                    int dist = mySystem.ui.MyCanvas.sqrt(diffX * diffX + diffY * diffY);
                    if (maxSpeed < dist) {
                        animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                        int stepX = maxSpeed * 4096;
                        int stepY = maxSpeed / 2 * 4096;
                        stepX = stepX * (diffX * 100 / dist) / 100;
                        stepY = stepY * (diffY * 100 / dist) / 100;
                        pos_.x += stepX;
                        pos_.y += stepY;
                        angle_ = ANGLE_LEFT_OR_DOWN;
                        if (0 < stepX) {
                            angle_ = ANGLE_RIGHT_OR_DOWN;
                        }
                    } else {
                        pos_.x = goalX;
                        pos_.y = goalY;
                        nextPoint_ = null;
                        // The feeling balloon appears only after a boosted visit: the panel index
                        // is recomputed from panelJudgeParam_, and the first ADD_FEELING entry of
                        // that panel sets the balloon row, starts the 30-frame countdown and
                        // queues a number animation built from the entry's value.
                        if (panelJudgeParam_ != appli.resource.AppData.ERR_NUM) {
                            int panelIndex = 0;
                            for (int i = 0; i < ap_.humanList[defType].panelParam.Length; i++) {
                                if (ap_.humanList[defType].panelParam[i] <= panelJudgeParam_) {
                                    panelIndex++;
                                    if (ap_.humanList[defType].panelParam.Length - 1 < panelIndex) {
                                        panelIndex = ap_.humanList[defType].panelParam.Length - 1;
                                    }
                                }
                            }
                            for (int i = 0; i < ap_.humanList[defType].addParam[panelIndex].Length; i++) {
                                if (ap_.humanList[defType].addParam[panelIndex][i][0] == appli.script.HumanList.ADD_FEELING) {
                                    feelingIconType_ = panelIndex;
                                    feelingIconCount_ = FEELING_ICON_MAX_TIME;
                                    feelingIcon_ = new appli.objectBase.ObjectBase(appli.objectBase.ObjectBase.OBJ_TYPE_NONE);
                                    feelingIcon_.moveIconDivRate_ = 20;
                                    appli.objectBase.ObjectBase funAnime = appli.objectBase.ObjectBase.createFunAddNumAnime(defType, humanType, ap_.humanList[defType].addParam[panelIndex][i][1]);
                                    mapMana.funExpAddNum.Add((object)funAnime);
                                    break;
                                }
                            }
                        }
                        // Reset so the next visit starts unboosted.
                        panelJudgeParam_ = appli.resource.AppData.ERR_NUM;
                        // A hotel target restarts the walk with SCR_NORMAL_MOVE; any other target,
                        // such as a vehicle stop, begins the return walk.
                        if (mapMana.mapData[stayPos_.y][stayPos_.x].defType == appli.resource.MapChip2.DEF_TYPE_HOTEL) {
                            scriptState_ = SCR_NORMAL_MOVE;
                        } else {
                            scriptState_ = SCR_GO_HOME;
                        }
                    }
                } else if (scriptState_ == SCR_GO_HOME) {
                    // Walks to the left corner of the stop cell with goHome set, so move plans
                    // each step with createGoalPos. On arrival the human leaves its old slot and
                    // joins the stop's line.
                    if (move(mapMana, stayPos_, mySystem.ui.MyCanvas.ANCHOR_LEFT, true)) {
                        mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                        // paradeNum becomes the stop line's current count, making the human last
                        // in that line.
                        paradeNum = mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList;
                        mapMana.setStayTable(stayPos_.x, stayPos_.y, paradeNum, this);
                        mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList++;
                        animCount.reset();
                        nextPoint_ = null;
                        scriptState_ = SCR_GO_HOME_LAST_PARADE;
                    }
                } else if (scriptState_ == SCR_GO_HOME_LAST_PARADE) {
                    // Walks down and to the left (−2 px, +1 px per frame) until it is at least
                    // PARADE_PADDING px below the human ahead.
                    int speedX = -maxSpeed * 4096;
                    int speedY = maxSpeed * 4096 / 2;
                    if (paradeNum <= 0) {
                        scriptState_ = SCR_GO_HOME_PARADE;
                    } else {
                        Human front = mapMana.stayTable_[stayPos_.y][stayPos_.x][paradeNum - 1];
                        if (front != null) {
                            if (pos_.y < front.pos_.y + PARADE_PADDING * 4096) {
                                pos_.x += speedX;
                                pos_.y += speedY;
                                angle_ = ANGLE_LEFT_OR_DOWN;
                                if (0 < speedX) {
                                    angle_ = ANGLE_RIGHT_OR_DOWN;
                                }
                                animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                                return false;
                            }
                            // Until the human ahead reaches SCR_GO_HOME_PARADE this one stays in
                            // SCR_GO_HOME_LAST_PARADE.
                            if (front.scriptState_ == SCR_GO_HOME_PARADE) {
                                scriptState_ = SCR_GO_HOME_PARADE;
                            }
                        } else {
                            // An empty slot ahead lets the human move up one slot.
                            mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                            paradeNum--;
                            mapMana.setStayTable((Human)null, stayPos_.x, stayPos_.y, paradeNum, this);
                        }
                    }
                } else if (scriptState_ == SCR_GO_HOME_PARADE) {
                    // Boarding line at the stop: the head walks up and to the right to the stop
                    // cell's left corner and waits there, and the others follow behind it.
                    int speedX = maxSpeed * 4096;
                    int speedY = -(maxSpeed * 4096) / 2;
                    colAnchorPos(stayPos_.x, stayPos_.y);
                    angle_ = ANGLE_LEFT_OR_DOWN;
                    int goalX = (work_[appli.resource.AppData.ANGLE_LEFT].x - CHAR_W / 2) * 4096;
                    int goalY = (work_[appli.resource.AppData.ANGLE_LEFT].y - CHAR_H) * 4096;
                    if (paradeNum <= 0) {
                        // At the corner the head faces right and scans mapMana.trains_, which
                        // holds both kinds, for a stopped vehicle of its own kind; if one is found
                        // it leaves the line with the same slot shift as SCR_STAY.
                        if (pos_.x == goalX && pos_.y == goalY) {
                            angle_ = ANGLE_RIGHT_OR_DOWN;
                            bool vehicleStopped = false;
                            if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                                for (int i = 0; i < mapMana.trains_.Count; i++) {
                                    Vehicle vehicle = (Vehicle)mapMana.trains_[i];
                                    if (vehicle.type == Vehicle.TYPE_TRAIN && vehicle.scriptState_ == Vehicle.STATE_STOP) {
                                        vehicleStopped = true;
                                    }
                                }
                            }
                            if (vehicleType_ == Vehicle.TYPE_CAR) {
                                for (int i = 0; i < mapMana.trains_.Count; i++) {
                                    Vehicle vehicle = (Vehicle)mapMana.trains_[i];
                                    if (vehicle.type == Vehicle.TYPE_CAR && vehicle.scriptState_ == Vehicle.STATE_STOP) {
                                        vehicleStopped = true;
                                    }
                                }
                            }
                            if (vehicleStopped) {
                                stayTime_--;
                                mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                                paradeNum--;
                                mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList--;
                                if (mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList < 0) {
                                    mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList = 0;
                                }
                                Human[] table = mapMana.stayTable_[stayPos_.y][stayPos_.x];
                                for (int i = 1; i < table.Length; i++) {
                                    if (table[i] == null) {
                                        continue;
                                    }
                                    table[i].paradeNum--;
                                    table[i - 1] = table[i];
                                }
                            }
                            // Returns whether a matching vehicle was found; the head keeps waiting
                            // at the corner until then.
                            return vehicleStopped;
                        }
                        // Moves toward the corner and snaps onto it once its y is at or above
                        // goalY on screen.
                        pos_.x += speedX;
                        pos_.y += speedY;
                        animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                        angle_ = ANGLE_LEFT_OR_DOWN;
                        if (0 < speedX) {
                            angle_ = ANGLE_RIGHT_OR_DOWN;
                        }
                        if (goalY >= pos_.y) {
                            animCount.reset();
                            pos_.x = goalX;
                            pos_.y = goalY;
                        }
                    } else {
                        Human front = mapMana.stayTable_[stayPos_.y][stayPos_.x][paradeNum - 1];
                        if (front != null) {
                            // Followers step only if they would still be more than PARADE_PADDING
                            // px below the human ahead. Near the corner they are held three steps
                            // short of it at goalX − 3 × 8192 and goalY + 3 × 4096, which is 6 px
                            // left and 3 px below.
                            if (pos_.y + speedY > front.pos_.y + PARADE_PADDING * 4096) {
                                pos_.x += speedX;
                                pos_.y += speedY;
                                animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                                angle_ = ANGLE_LEFT_OR_DOWN;
                                if (0 < speedX) {
                                    angle_ = ANGLE_RIGHT_OR_DOWN;
                                }
                                if (pos_.y < goalY + PARADE_PADDING * 4096) {
                                    animCount.reset();
                                    pos_.x = goalX - speedX * 3;
                                    pos_.y = goalY - speedY * 3;
                                }
                            } else {
                                angle_ = ANGLE_RIGHT_OR_DOWN;
                                animCount.reset();
                            }
                            return false;
                        }
                        // An empty slot ahead lets this follower move up one slot.
                        mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
                        paradeNum--;
                        mapMana.setStayTable((Human)null, stayPos_.x, stayPos_.y, paradeNum, this);
                    }
                } else if (scriptState_ == SCR_WAIT_VEHICLE) {
                    if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                        for (int i = 0; i < mapMana.trains_.Count; i++) {
                            Vehicle vehicle = (Vehicle)mapMana.trains_[i];
                            if (vehicle.type == Vehicle.TYPE_TRAIN && vehicle.scriptState_ == Vehicle.STATE_STOP) {
                                return true;
                            }
                        }
                    }
                    if (vehicleType_ == Vehicle.TYPE_CAR) {
                        for (int i = 0; i < mapMana.trains_.Count; i++) {
                            Vehicle vehicle = (Vehicle)mapMana.trains_[i];
                            if (vehicle.type == Vehicle.TYPE_CAR && vehicle.scriptState_ == Vehicle.STATE_STOP) {
                                return true;
                            }
                        }
                    }
                }
                // Off-map test on the foot cell; rows outside mapData, or columns outside row 0's
                // length, count as having left the map.
                int checkX = pos_.x / 4096 + CHAR_W / 2;
                int checkY = pos_.y / 4096 + CHAR_H;
                appli.resource.AppData.getCellLocation(checkX, checkY, Apos_);
                if (Apos_[1] < 0 || mapMana.mapData.Length - 1 < Apos_[1]) {
                    return true;
                }
                if (Apos_[0] < 0 || mapMana.mapData[0].Length - 1 < Apos_[0]) {
                    return true;
                }
            } catch (System.Exception ex) {
                if (appli.resource.AppData.DEBUG_PRINT) {
                    System.Console.WriteLine("human err state=" + scriptState_);
                    System.Console.WriteLine("err line=" + line);
                    System.Console.WriteLine("stayPos.x=" + stayPos_.x);
                    System.Console.WriteLine("stayPos.y=" + stayPos_.y);
                    System.Console.WriteLine(ex.StackTrace);
                }
            }
            return false;
        }
        /// <summary>
        /// The body is skipped during SCR_STAY while drawBalloon still runs; an off-map foot cell
        /// returns before either is drawn.
        /// </summary>
        public void draw(mySystem.ui.Graphics g) {
            mySystem.lib.geom.Vector2D frame = animList[angle_][animCount.getPassCount()];
            if (scriptState_ != SCR_STAY) {
                int footX = pos_.x / 4096 + CHAR_W / 2;
                int footY = pos_.y / 4096 + CHAR_H;
                appli.resource.AppData.getCellLocation(footX, footY, Apos_);
                if (Apos_[1] < 0 || ap_.fieldMapMana.mapData.Length <= Apos_[1] || Apos_[0] < 0 || ap_.fieldMapMana.mapData[Apos_[1]].Length <= Apos_[0]) {
                    return;
                }
                int chipType = ap_.fieldMapMana.mapData[Apos_[1]][Apos_[0]].chipType;
                // On chips of type 44 to 47 a boat is drawn under the human: source row 0 when
                // moveSpeed.y ≤ 0 and 19 otherwise, column 0 facing left and 26 facing right, at x
                // offset −3 or −9. The human is then drawn from source x 0 of its frame row, cut
                // to 18 px high.
                if (chipType == 44 || chipType == 45 || chipType == 46 || chipType == 47) {
                    int drawX = pos_.x / 4096;
                    int drawY = pos_.y / 4096;
                    if (moveSpeed.y <= 0) {
                        if (angle_ == ANGLE_LEFT_OR_DOWN) {
                            gc_.drawImage(g, ap_.getVehicleImg(Vehicle.IMG_BOAT), drawX - 3, drawY + 11, 0, 0, 26, 19);
                        }
                        if (angle_ == ANGLE_RIGHT_OR_DOWN) {
                            gc_.drawImage(g, ap_.getVehicleImg(Vehicle.IMG_BOAT), drawX - 9, drawY + 11, 26, 0, 26, 19);
                        }
                    } else {
                        if (angle_ == ANGLE_LEFT_OR_DOWN) {
                            gc_.drawImage(g, ap_.getVehicleImg(Vehicle.IMG_BOAT), drawX - 3, drawY + 11, 0, 19, 26, 19);
                        }
                        if (angle_ == ANGLE_RIGHT_OR_DOWN) {
                            gc_.drawImage(g, ap_.getVehicleImg(Vehicle.IMG_BOAT), drawX - 9, drawY + 11, 26, 19, 26, 19);
                        }
                    }
                    gc_.drawImage(g, ap_.getHumanImg(type), drawX, drawY, 0, frame.y, CHAR_W, 18);
                } else {
                    // Ordinary case: the animation frame's source rectangle at the sprite's pixel
                    // position.
                    gc_.drawImage(g, ap_.getHumanImg(type), pos_.x / 4096, pos_.y / 4096, frame.x, frame.y, CHAR_W, CHAR_H);
                }
            }
            drawBalloon(g);
        }
        /// <summary>
        /// The balloon is drawn 16 px left of the sprite from source x 50 and row feelingIconType_
        /// × 16, 47 × 16 px. Its y comes from the icon's getMoveIconHeight starting 9 px above the
        /// sprite top, or is 0 without an icon.
        /// </summary>
        public void drawBalloon(mySystem.ui.Graphics g) {
            if (feelingIconCount_ <= 0) {
                return;
            }
            int balloonY = 0;
            if (feelingIcon_ != null) {
                balloonY = feelingIcon_.getMoveIconHeight(pos_.y / 4096 - 11 + 2);
            }
            gc_.drawImage(g, ap_.getCommonImg(appli.resource.AppData.COMMON_IMG_BALLOON), pos_.x / 4096 - 16, balloonY, 50, feelingIconType_ * 16, 47, 16);
        }
        /// <summary>
        /// Walks toward a corner of endPos chosen by anchor, or its centre for ANCHOR_CENTER, one
        /// neighbouring cell at a time through nextPoint_. With nextPoint_ null it plans a
        /// waypoint; then it steps by moveSpeed and, on reaching the waypoint, aims straight at the
        /// goal when endPos is adjacent, finishes when the foot is in endPos, or plans the next
        /// waypoint. Returns true on arrival, or when a planned waypoint equals the current
        /// position.
        /// </summary>
        private bool move(appli.resource.FieldMapManager mapMana, mySystem.lib.geom.Vector2D endPos, int anchor, bool goHome) {
            int footX = pos_.x / 4096 + CHAR_W / 2;
            int footY = pos_.y / 4096 + CHAR_H;
            appli.resource.AppData.getCellLocation(footX, footY, Apos_);
            int nearAngle = -1;
            // nearAngle is the last angleList index whose offset leads from the current cell to
            // endPos, or −1 when endPos is not a neighbour.
            for (int i = 0; i < appli.resource.AppData.angleList.Length; i++) {
                if (Apos_[0] + appli.resource.AppData.angleList[i][0] == endPos.x && Apos_[1] + appli.resource.AppData.angleList[i][1] == endPos.y) {
                    nearAngle = i;
                }
            }
            // Fills work_ with endPos's corners so the goal can be read from it.
            colAnchorPos(endPos.x, endPos.y);
            int angle = -1;
            // Anchor to work_ index; ANCHOR_CENTER leaves angle at −1 and uses the centre formula
            // instead.
            if (anchor == mySystem.ui.MyCanvas.ANCHOR_TOP) {
                angle = appli.resource.AppData.ANGLE_TOP;
            }
            if (anchor == mySystem.ui.MyCanvas.ANCHOR_BOTTOM) {
                angle = appli.resource.AppData.ANGLE_DOWN;
            }
            if (anchor == mySystem.ui.MyCanvas.ANCHOR_LEFT) {
                angle = appli.resource.AppData.ANGLE_LEFT;
            }
            if (anchor == mySystem.ui.MyCanvas.ANCHOR_RIGHT) {
                angle = appli.resource.AppData.ANGLE_RIGHT;
            }
            int goalX = 0;
            int goalY = 0;
            if (anchor == mySystem.ui.MyCanvas.ANCHOR_CENTER) {
                goalX = endPos.x * appli.resource.MapChip2.STEP_X - endPos.y * appli.resource.MapChip2.STEP_X;
                goalY = endPos.y * appli.resource.MapChip2.STEP_Y + endPos.x * appli.resource.MapChip2.STEP_Y;
                goalX = (goalX + appli.resource.MapChip2.CHIP_SIZE_W / 2 - CHAR_W / 2) * 4096;
                goalY = (goalY + appli.resource.MapChip2.CHIP_SIZE_H / 2 - CHAR_H) * 4096;
            } else {
                goalX = (work_[angle].x - CHAR_W / 2) * 4096;
                goalY = (work_[angle].y - CHAR_H) * 4096;
            }
            // LastPos_ keeps the goal in whole pixels.
            LastPos_.setPos(goalX / 4096, goalY / 4096);
            if (nextPoint_ == null) {
                if (!goHome) {
                    int cellX = Apos_[0];
                    int cellY = Apos_[1];
                    // Already inside endPos: the waypoint becomes this cell's bottom corner.
                    if (cellX == endPos.x && cellY == endPos.y) {
                        colAnchorPos(cellX, cellY);
                    } else {
                        // Otherwise two neighbours are compared, one step along the column toward
                        // the goal and one along the row, by the squared pixel distance from the
                        // foot to each one's bottom corner; the nearer wins and a tie goes to the
                        // column step. A zero difference counts as a positive step.
                        int[] from = appli.resource.AppData.getCellLocation(footX, footY, (int[])null);
                        int[] to = appli.resource.AppData.getCellLocation(goalX / 4096, goalY / 4096, (int[])null);
                        int diffX = to[0] - from[0];
                        int diffY = to[1] - from[1];
                        int distX = 0;
                        int distY = 0;
                        if (diffX < 0) {
                            colAnchorPos(from[0] - 1, from[1]);
                            int dx = footX - work_[appli.resource.AppData.ANGLE_DOWN].x;
                            int dy = footY - work_[appli.resource.AppData.ANGLE_DOWN].y;
                            distX = dx * dx + dy * dy;
                        } else {
                            colAnchorPos(from[0] + 1, from[1]);
                            int dx = footX - work_[appli.resource.AppData.ANGLE_DOWN].x;
                            int dy = footY - work_[appli.resource.AppData.ANGLE_DOWN].y;
                            distX = dx * dx + dy * dy;
                        }
                        if (diffY < 0) {
                            colAnchorPos(from[0], from[1] - 1);
                            int dx = footX - work_[appli.resource.AppData.ANGLE_DOWN].x;
                            int dy = footY - work_[appli.resource.AppData.ANGLE_DOWN].y;
                            distY = dx * dx + dy * dy;
                        } else {
                            colAnchorPos(from[0], from[1] + 1);
                            int dx = footX - work_[appli.resource.AppData.ANGLE_DOWN].x;
                            int dy = footY - work_[appli.resource.AppData.ANGLE_DOWN].y;
                            distY = dx * dx + dy * dy;
                        }
                        if (System.Math.Abs(distX) <= System.Math.Abs(distY)) {
                            if (diffX < 0) {
                                from[0]--;
                            } else {
                                from[0]++;
                            }
                        } else if (diffY < 0) {
                            from[1]--;
                        } else {
                            from[1]++;
                        }
                        // work_ is refilled for the chosen cell, whose bottom corner becomes the
                        // waypoint.
                        colAnchorPos(from[0], from[1]);
                    }
                    if (nextPoint_ == null) {
                        nextPoint_ = new mySystem.lib.geom.Vector2D();
                        nextPoint_.x = (work_[appli.resource.AppData.ANGLE_DOWN].x - CHAR_W / 2) * 4096;
                        nextPoint_.y = (work_[appli.resource.AppData.ANGLE_DOWN].y - CHAR_H) * 4096;
                    }
                    int toNextX = nextPoint_.x - pos_.x;
                    int toNextY = nextPoint_.y - pos_.y;
                    // Velocity follows the signs of the remaining distance: ±2 px across and ±1 px
                    // vertically, scaled by 4096. A waypoint equal to the current position counts
                    // as arrival.
                    if (toNextX != 0 || toNextY != 0) {
                        if (toNextX < 0) {
                            moveSpeed.x = -maxSpeed;
                        } else {
                            moveSpeed.x = maxSpeed;
                        }
                        if (toNextY < 0) {
                            moveSpeed.y = -maxSpeed / 2;
                        } else {
                            moveSpeed.y = maxSpeed / 2;
                        }
                        moveSpeed.mul(4096);
                    } else {
                        nextPoint_ = null;
                        return true;
                    }
                } else {
                    // Return walks plan each waypoint with createGoalPos, passing the anchor's
                    // work_ index.
                    nextPoint_ = new mySystem.lib.geom.Vector2D();
                    createGoalPos(goalX, goalY, endPos, angle);
                }
            }
            // Squared whole-pixel distance left after the next step; stepping continues while it
            // is at least maxSpeed² = 4. A remainder of (3, 1) gives 10 and steps, while (1, 1)
            // gives 2 and snaps to the waypoint.
            int restX = (nextPoint_.x - (pos_.x + moveSpeed.x)) / 4096;
            int restY = (nextPoint_.y - (pos_.y + moveSpeed.y)) / 4096;
            int restDist = restX * restX + restY * restY;
            if (maxSpeed * maxSpeed <= restDist) {
                animCount.countTypePassCountLoop(false, animList[angle_].Length - 1);
                pos_.x += moveSpeed.x;
                pos_.y += moveSpeed.y;
                angle_ = ANGLE_LEFT_OR_DOWN;
                if (0 < moveSpeed.x) {
                    angle_ = ANGLE_RIGHT_OR_DOWN;
                }
            } else {
                pos_.x = nextPoint_.x;
                pos_.y = nextPoint_.y;
                footX = pos_.x / 4096 + CHAR_W / 2;
                footY = pos_.y / 4096 + CHAR_H;
                appli.resource.AppData.getCellLocation(footX, footY, Apos_);
                // When endPos is a neighbour the next waypoint is the goal corner itself, and the
                // call reports not yet arrived.
                if (nearAngle != -1) {
                    nextPoint_.x = goalX;
                    nextPoint_.y = goalY;
                    int toGoalX = nextPoint_.x - pos_.x;
                    int toGoalY = nextPoint_.y - pos_.y;
                    if (toGoalX < 0) {
                        moveSpeed.x = -maxSpeed;
                    } else {
                        moveSpeed.x = maxSpeed;
                    }
                    if (toGoalY < 0) {
                        moveSpeed.y = -maxSpeed / 2;
                    } else {
                        moveSpeed.y = maxSpeed / 2;
                    }
                    moveSpeed.mul(4096);
                    return false;
                }
                // Arrived: snap to the goal and clear the waypoint so the next call plans afresh.
                if (Apos_[0] == endPos.x && Apos_[1] == endPos.y) {
                    goalMode_ = true;
                    animCount.reset();
                    pos_.x = goalX;
                    pos_.y = goalY;
                    nextPoint_ = null;
                    return true;
                }
                createGoalPos(goalX, goalY, endPos, angle);
            }
            return false;
        }
        /// <summary>
        /// Sets nextPoint_ to a corner of a neighbour of the current foot cell and points moveSpeed
        /// at it. If endPos is a neighbour, its angleList index is the direction and anchor is
        /// kept; otherwise anchor becomes ANGLE_DOWN and the direction comes from the goal's screen
        /// quadrant. Both branches of that choice give the same mapping: up-left ANGLE_LEFT,
        /// up-right ANGLE_TOP, down-left ANGLE_DOWN, down-right ANGLE_RIGHT, which fits the
        /// projection in colAnchorPos.
        /// </summary>
        private void createGoalPos(int end_x, int end_y, mySystem.lib.geom.Vector2D endPos, int anchor) {
            int footX = pos_.x / 4096 + CHAR_W / 2;
            int footY = pos_.y / 4096 + CHAR_H;
            int[] cell = appli.resource.AppData.getCellLocation(footX, footY, (int[])null);
            // diffX and diffY compare the fixed-point goal with the foot point scaled by 4096;
            // only their signs and relative sizes matter below.
            int diffX = end_x - footX * 4096;
            int diffY = end_y - footY * 4096;
            int angle = -1;
            for (int i = 0; i < appli.resource.AppData.angleList.Length; i++) {
                if (cell[0] + appli.resource.AppData.angleList[i][0] == endPos.x && cell[1] + appli.resource.AppData.angleList[i][1] == endPos.y) {
                    angle = i;
                }
            }
            if (angle == -1) {
                anchor = appli.resource.AppData.ANGLE_DOWN;
                if (System.Math.Abs(diffX) <= System.Math.Abs(diffY)) {
                    if (diffY <= 0) {
                        if (diffX <= 0) {
                            angle = appli.resource.AppData.ANGLE_LEFT;
                        } else {
                            angle = appli.resource.AppData.ANGLE_TOP;
                        }
                    } else if (diffX <= 0) {
                        angle = appli.resource.AppData.ANGLE_DOWN;
                    } else {
                        angle = appli.resource.AppData.ANGLE_RIGHT;
                    }
                } else if (diffX <= 0) {
                    if (diffY <= 0) {
                        angle = appli.resource.AppData.ANGLE_LEFT;
                    } else {
                        angle = appli.resource.AppData.ANGLE_DOWN;
                    }
                } else if (diffY <= 0) {
                    angle = appli.resource.AppData.ANGLE_TOP;
                } else {
                    angle = appli.resource.AppData.ANGLE_RIGHT;
                }
            }
            colAnchorPos(angle, cell[0], cell[1]);
            nextPoint_.x = (work_[anchor].x - CHAR_W / 2) * 4096;
            nextPoint_.y = (work_[anchor].y - CHAR_H) * 4096;
            int toNextX = nextPoint_.x - pos_.x;
            int toNextY = nextPoint_.y - pos_.y;
            if (toNextX < 0) {
                moveSpeed.x = -maxSpeed;
            } else {
                moveSpeed.x = maxSpeed;
            }
            if (toNextY < 0) {
                moveSpeed.y = -maxSpeed / 2;
            } else {
                moveSpeed.y = maxSpeed / 2;
            }
            moveSpeed.mul(4096);
        }
        /// <summary>
        /// Shifts the cell one step: TOP lowers the row, DOWN raises it, LEFT lowers the column,
        /// RIGHT raises it; any other value leaves the cell as given.
        /// </summary>
        public static void colAnchorPos(int angle, int x, int y) {
            int cellX = x;
            int cellY = y;
            if (angle == appli.resource.AppData.ANGLE_TOP) {
                cellY--;
            }
            if (angle == appli.resource.AppData.ANGLE_DOWN) {
                cellY++;
            }
            if (angle == appli.resource.AppData.ANGLE_LEFT) {
                cellX--;
            }
            if (angle == appli.resource.AppData.ANGLE_RIGHT) {
                cellX++;
            }
            colAnchorPos(cellX, cellY);
        }
        /// <summary>
        /// Projects cell (ax, ay) to screen as ((ax − ay) × STEP_X, (ax + ay) × STEP_Y), shifts it
        /// by the chip offsets and writes four corners into work_: TOP at the middle of the top
        /// edge, LEFT and RIGHT halfway down, DOWN at the bottom. For cell (2, 1) the base is
        /// (STEP_X, 3 × STEP_Y) before the offsets.
        /// </summary>
        public static void colAnchorPos(int ax, int ay) {
            int baseX = ax * appli.resource.MapChip2.STEP_X - ay * appli.resource.MapChip2.STEP_X;
            int baseY = ay * appli.resource.MapChip2.STEP_Y + ax * appli.resource.MapChip2.STEP_Y;
            int halfW = appli.resource.MapChip2.CHIP_SIZE_W / 2;
            // halfW ends as CHIP_SIZE_W / 2 + 3 − CHIP_OFFSET_W and halfH as (CHIP_SIZE_H − 4) / 2
            // + 2 − CHIP_OFFSET_H.
            int halfH = (appli.resource.MapChip2.CHIP_SIZE_H - 4) / 2;
            halfW += 3;
            halfH += 2;
            int offsetW = appli.resource.MapChip2.CHIP_OFFSET_W;
            int offsetH = appli.resource.MapChip2.CHIP_OFFSET_H;
            baseX += offsetW;
            baseY += offsetH;
            halfW -= offsetW;
            halfH -= offsetH;
            work_[appli.resource.AppData.ANGLE_TOP].setPos(baseX + halfW, baseY);
            work_[appli.resource.AppData.ANGLE_LEFT].setPos(baseX, baseY + halfH);
            work_[appli.resource.AppData.ANGLE_RIGHT].setPos(baseX + halfW * 2, baseY + halfH);
            work_[appli.resource.AppData.ANGLE_DOWN].setPos(baseX + halfW, baseY + halfH * 2);
        }
        /// <summary>
        /// Returns {image index, humanType} for a category and sex code; each list entry is picked
        /// with equal chance via getRandInt(Length). A category outside the four handled ones, or
        /// TYPE_EVENT_2 for the near or car category, leaves the result {0, 0}.
        /// </summary>
        public static int[] getHumanType(int type, int sex) {
            mySystem.ui.MyCanvas canvas = mySystem.ui.MyCanvas.getInstance();
            int[] result = new int[2];
            if (type == appli.resource.FieldMapManager.HUMAN_TYPE_NEAR) {
                // TYPE_BOTH becomes getRandInt(2), which the next checks compare with TYPE_MAN (0)
                // and TYPE_WOMAN (1).
                if (sex == TYPE_BOTH) {
                    sex = canvas.getRandInt(2);
                }
                if (sex == TYPE_MAN) {
                    int[] candidates = new int[]{2, 4, 8};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_MAN;
                }
                if (sex == TYPE_WOMAN) {
                    int[] candidates = new int[]{5, 17, 23};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_WOMAN;
                }
                // Event codes use a fixed image and a random humanType of 0 or 1.
                if (sex == TYPE_EVENT) {
                    result[0] = 29;
                    result[1] = canvas.getRandInt(2);
                }
            }
            if (type == appli.resource.FieldMapManager.HUMAN_TYPE_CAR) {
                if (sex == TYPE_BOTH) {
                    sex = canvas.getRandInt(2);
                }
                if (sex == TYPE_MAN) {
                    int[] candidates = new int[]{10, 13, 15};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_MAN;
                }
                if (sex == TYPE_WOMAN) {
                    int[] candidates = new int[]{19, 20, 22};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_WOMAN;
                }
                if (sex == TYPE_EVENT) {
                    result[0] = 25;
                    result[1] = canvas.getRandInt(2);
                }
            }
            if (type == appli.resource.FieldMapManager.HUMAN_TYPE_CITY) {
                if (sex == TYPE_BOTH) {
                    sex = canvas.getRandInt(2);
                }
                if (sex == TYPE_MAN) {
                    int[] candidates = new int[]{0, 9, 12};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_MAN;
                }
                if (sex == TYPE_WOMAN) {
                    int[] candidates = new int[]{1, 6, 18};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_WOMAN;
                }
                if (sex == TYPE_EVENT) {
                    result[0] = 26;
                    result[1] = canvas.getRandInt(2);
                }
                if (sex == TYPE_EVENT_2) {
                    result[0] = 28;
                    result[1] = canvas.getRandInt(2);
                }
            }
            if (type == appli.resource.FieldMapManager.HUMAN_TYPE_FOREIGN) {
                if (sex == TYPE_BOTH) {
                    sex = canvas.getRandInt(2);
                }
                if (sex == TYPE_MAN) {
                    int[] candidates = new int[]{3, 11, 14, 16};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_MAN;
                }
                if (sex == TYPE_WOMAN) {
                    int[] candidates = new int[]{7, 21};
                    result[0] = candidates[canvas.getRandInt(candidates.Length)];
                    result[1] = TYPE_WOMAN;
                }
                if (sex == TYPE_EVENT) {
                    result[0] = 24;
                    result[1] = canvas.getRandInt(2);
                }
                if (sex == TYPE_EVENT_2) {
                    result[0] = 27;
                    result[1] = canvas.getRandInt(2);
                }
            }
            return result;
        }
        /// <summary>
        /// Writes 16 ints in a fixed order that load reads back; angle_, humanType, haveMoney_, the
        /// feeling balloon and animCount are not written. stayPos_ must be non-null here.
        /// </summary>
        public void save(mySystem.io.DataOutputStream output) {
            mySystem.io.MyConnection.writeIntToSp(output, pos_.x);
            mySystem.io.MyConnection.writeIntToSp(output, pos_.y);
            mySystem.io.MyConnection.writeIntToSp(output, defType);
            mySystem.io.MyConnection.writeIntToSp(output, type);
            mySystem.io.MyConnection.writeIntToSp(output, stayTime_);
            mySystem.io.MyConnection.writeIntToSp(output, vehicleType_);
            mySystem.io.MyConnection.writeIntToSp(output, useMoney_);
            mySystem.io.MyConnection.writeIntToSp(output, stayPos_.x);
            mySystem.io.MyConnection.writeIntToSp(output, stayPos_.y);
            mySystem.io.MyConnection.writeIntToSp(output, paradeNum);
            mySystem.io.MyConnection.writeIntToSp(output, scriptState_);
            // A missing waypoint is written as two ERR_NUM values.
            if (nextPoint_ != null) {
                mySystem.io.MyConnection.writeIntToSp(output, nextPoint_.x);
                mySystem.io.MyConnection.writeIntToSp(output, nextPoint_.y);
            } else {
                mySystem.io.MyConnection.writeIntToSp(output, appli.resource.AppData.ERR_NUM);
                mySystem.io.MyConnection.writeIntToSp(output, appli.resource.AppData.ERR_NUM);
            }
            mySystem.io.MyConnection.writeIntToSp(output, moveSpeed.x);
            mySystem.io.MyConnection.writeIntToSp(output, moveSpeed.y);
            mySystem.io.MyConnection.writeIntToSp(output, panelJudgeParam_);
        }
        /// <summary>
        /// Reads the 16 ints in save's order into a human from the private constructor; the field
        /// initializers still supply the singletons and animCount, and unsaved fields keep their
        /// defaults, such as angle_ 0 and humanType 0.
        /// </summary>
        public static Human load(mySystem.io.DataInputStream input) {
            Human human = new Human();
            human.pos_ = new mySystem.lib.geom.Vector2D();
            human.stayPos_ = new mySystem.lib.geom.Vector2D();
            human.pos_.x = mySystem.io.MyConnection.readIntFromSp(input);
            human.pos_.y = mySystem.io.MyConnection.readIntFromSp(input);
            human.defType = mySystem.io.MyConnection.readIntFromSp(input);
            human.type = mySystem.io.MyConnection.readIntFromSp(input);
            human.stayTime_ = mySystem.io.MyConnection.readIntFromSp(input);
            human.vehicleType_ = mySystem.io.MyConnection.readIntFromSp(input);
            human.useMoney_ = mySystem.io.MyConnection.readIntFromSp(input);
            human.stayPos_.x = mySystem.io.MyConnection.readIntFromSp(input);
            human.stayPos_.y = mySystem.io.MyConnection.readIntFromSp(input);
            human.paradeNum = mySystem.io.MyConnection.readIntFromSp(input);
            human.scriptState_ = mySystem.io.MyConnection.readIntFromSp(input);
            human.nextPoint_ = new mySystem.lib.geom.Vector2D();
            human.nextPoint_.x = mySystem.io.MyConnection.readIntFromSp(input);
            human.nextPoint_.y = mySystem.io.MyConnection.readIntFromSp(input);
            // Two ERR_NUM values restore a null waypoint, so move plans a new one on its next
            // call.
            if (human.nextPoint_.x == appli.resource.AppData.ERR_NUM && human.nextPoint_.y == appli.resource.AppData.ERR_NUM) {
                human.nextPoint_ = null;
            }
            human.moveSpeed = new mySystem.lib.geom.Vector2D();
            human.moveSpeed.x = mySystem.io.MyConnection.readIntFromSp(input);
            human.moveSpeed.y = mySystem.io.MyConnection.readIntFromSp(input);
            human.panelJudgeParam_ = mySystem.io.MyConnection.readIntFromSp(input);
            return human;
        }
        /// <summary>
        /// Abandons the current target: leaves its slot, shortens the count and, once the count is
        /// 0 or below, clears it to 0 and frees tourStayNow. stayPos_ then moves in place to the
        /// first stop of the vehicle kind, the waypoint is dropped and paradeNum is ERR_NUM until
        /// the human joins the stop's line in SCR_GO_HOME.
        /// </summary>
        public void goHome(appli.resource.FieldMapManager mapMana) {
            mapMana.setStayTable(this, stayPos_.x, stayPos_.y, paradeNum, (Human)null);
            mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList--;
            if (mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList <= 0) {
                mapMana.mapData[stayPos_.y][stayPos_.x].tourParadeHumanList = 0;
                mapMana.mapData[stayPos_.y][stayPos_.x].tourStayNow = appli.resource.AppData.NO;
            }
            if (vehicleType_ == Vehicle.TYPE_TRAIN) {
                bool trainFound = false;
                for (int row = 0; row < mapMana.mapData.Length && !trainFound; row++) {
                    for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                        if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_TRAIN) {
                            stayPos_.setPos(col, row);
                            trainFound = true;
                            break;
                        }
                    }
                }
            }
            if (vehicleType_ == Vehicle.TYPE_CAR) {
                bool carFound = false;
                for (int row = 0; row < mapMana.mapData.Length && !carFound; row++) {
                    for (int col = 0; col < mapMana.mapData[row].Length; col++) {
                        if (mapMana.mapData[row][col].vehicleStopType == appli.resource.MapChip2.VEHICLE_STOP_TYPE_CAR) {
                            stayPos_.setPos(col, row);
                            carFound = true;
                            break;
                        }
                    }
                }
            }
            nextPoint_ = null;
            paradeNum = appli.resource.AppData.ERR_NUM;
            // Standing on the stop cell starts the return walk at once; elsewhere SCR_STAY_END
            // first walks to the current cell's bottom corner.
            int footX = pos_.x / 4096 + CHAR_W / 2;
            int footY = pos_.y / 4096 + CHAR_H;
            int[] cell = appli.resource.AppData.getCellLocation(footX, footY, (int[])null);
            if (cell[0] == stayPos_.x && cell[1] == stayPos_.y) {
                scriptState_ = SCR_GO_HOME;
            } else {
                scriptState_ = SCR_STAY_END;
            }
        }
    }
}
