/*
 * Models one catchable object in a fishing area: a swimming fish run by a per-tick state machine,
 * or a card object that only waits for the lure to touch it. loadDefData builds templates from
 * comma-separated records; the area constructor copies one, rolling size, weight, price and
 * experience from the map chip, and init picks the sprite and a start position on the
 * FishAreaManager map. Each tick, process advances actionState, and draw reads the same state,
 * counters and timers to choose sprites and icons. Positions and speeds are fixed point, 0x1000
 * per pixel; save and load carry only fishState.
 */
namespace appli.obj
{
    using mySystem.ui;
    using appli.resource;
    using appli.objectBase;
    using mySystem.io;
    using mySystem.lib.geom;
    using System;

    public class Fish : ObjectBase
    {
        // Fields
        public static readonly int ACTION_LV_1 = 1;
        public static readonly int ACTION_LV_2 = 2;
        public static readonly int ACTION_LV_3 = 3;
        public static readonly int ACTION_LV_4 = 4;
        public static readonly int ACTION_LV_5 = 5;
        public static readonly int ACTION_LV_0;
        /// <summary>
        /// Values for actionState. fishProcess moves a fish through FREE, LURE_FIND, QUESTION_WAIT,
        /// PURSUITE, START_EAT, EAT and MOTION_EAT; RETURN_PLACE leads back to FREE, and ESCAPE
        /// times out to FREE. Neither process method acts on CAUGHT, and the FISH_ON branch is
        /// empty.
        /// </summary>
        public static readonly int ACTION_STATE_EAT = 8;
        public static readonly int ACTION_STATE_ESCAPE = 13;
        public static readonly int ACTION_STATE_FISH_ON = 12;
        public static readonly int ACTION_STATE_FREE = 0;
        public static readonly int ACTION_STATE_HIT = 10;
        public static readonly int ACTION_STATE_LURE_FIND = 1;
        public static readonly int ACTION_STATE_MOTION_EAT = 9;
        public static readonly int ACTION_STATE_PURSUITE = 5;
        public static readonly int ACTION_STATE_QUESTION_PURSUITE = 4;
        public static readonly int ACTION_STATE_QUESTION_WAIT = 3;
        public static readonly int ACTION_STATE_RETURN_PLACE = 11;
        public static readonly int ACTION_STATE_START_EAT = 7;
        public static readonly int ACTION_STATE_STOP_PURSUITE = 6;
        public static readonly int ACTION_STATE_CAUGHT = 2;
        public int actionLv;
        /// <summary>
        /// -99 matches no ACTION_STATE value. A fish built by the default constructor and not yet
        /// passed through init therefore sees a state change on its first process call and runs the
        /// transition reset.
        /// </summary>
        private int actionOldstate_ = -99;
        public int actionState;
        public int addParamNature;
        public int addParamSightseeing;
        public int addPramaPopular;
        public int addRate;
        /// <summary>
        /// Counts process calls between updates of facing and draw offset.
        /// </summary>
        private int angleChangeCount_;
        public int bonusWeek_;
        public int bottomDrawType;
        public const int BONUS_WEEK_RATE = 150;
        /// <summary>
        /// The pass count of activeCount_ drives the LURE_FIND, QUESTION_PURSUITE, PURSUITE and
        /// START_EAT timeouts. It is reset on every state change.
        /// </summary>
        private mySystem.lib.counter.Counter activeCount_ = new mySystem.lib.counter.Counter(1);
        public string createFishName;
        public int createFishAppearRatio;
        public int createFishXLower;
        public int createFishXUpper;
        public int createFishYLower;
        public int createFishYUpper;
        public bool curDrawFlag;
        /// <summary>
        /// Home chip, in chip units, around which FREE wandering picks its targets.
        /// </summary>
        private Vector2D defAreaPos_ = new Vector2D();
        /// <summary>
        /// Its pass count limits how long the RETURN_PLACE and LURE_FIND icons show after a state
        /// change, which resets it.
        /// </summary>
        private mySystem.lib.counter.Counter iconDrawCount_ = new mySystem.lib.counter.Counter(1);
        public int escapeMaxTime = 100;
        private int escapeNextMoveAngle_;
        public int escapeNowTime;
        public int escapeWaitMaxTime = 5;
        public int escapeWaitNowTime;
        public int faintMaxCount = 50;
        public int faintNowCount;
        public int fishOnRateCount;
        public int fishType;
        /// <summary>
        /// Compared with AppData.YES. While it is set, foodDoubtTime runs toward FOOD_DOUDT_TIME
        /// and drawFish may show the food icon.
        /// </summary>
        public int foodDoubtFlag;
        public int foodDoubtTime;
        public int foodLowerLimit;
        public int foodUpperLimit;
        public bool fishOnFlag;
        public int friendFlag;
        public int sonarFindFlag;
        /// <summary>
        /// Ticks left on the current wander leg. At zero or less, FREE picks a new target.
        /// </summary>
        private int freeActionNextWait_;
        private int iconMoveCount_;
        /// <summary>
        /// lockOnState values passed to process. bottomObjProcess checks for a touch only in NONE
        /// or FIND.
        /// </summary>
        public static readonly int LOCK_ON_STATE_BITE = 2;
        public static readonly int LOCK_ON_STATE_FIND = 1;
        public static readonly int LOCK_ON_STATE_NONE = 0;
        public int lureFindLength;
        /// <summary>
        /// Counts down while FREE and is set back to 100 in every other state.
        /// </summary>
        public int lureFindTime_;
        /// <summary>
        /// Paces getFightMove: a new move is rolled when its pass count reaches moveTime_.
        /// </summary>
        private mySystem.lib.counter.Counter moveCount_ = new mySystem.lib.counter.Counter(1);
        /// <summary>
        /// When non-null, drawFish draws this icon at its own position instead of the state icons.
        /// Every state change clears it.
        /// </summary>
        private Vector2D moveIcon_;
        private int moveIconCount_;
        private bool moveIconType_;
        private int moveAngle_;
        private int moveTime_;
        /// <summary>
        /// Wander target in pixels times 0x1000. While a target is being chosen, it briefly holds
        /// chip units before being scaled.
        /// </summary>
        private Vector2D nextMoveAreaPos_ = new Vector2D();
        /// <summary>
        /// Countdown set to 100 on each state change. It delays the card object's touch check,
        /// times ESCAPE and its icon, and counts down in FREE.
        /// </summary>
        public int nextFindTime_;
        /// <summary>
        /// The vector getFightMove hands out; the same instance is returned on every call.
        /// </summary>
        private Vector2D oldMoveSpeed_ = new Vector2D();
        /// <summary>
        /// Filled by loadDefData: script as pairs of ints and panelCheck as two ints, in record
        /// order.
        /// </summary>
        public int[][] script;
        public int[] panelCheck;
        /// <summary>
        /// Indexed by the STATE_ constants. It is the only data save writes.
        /// </summary>
        public int[] fishState;
        /// <summary>
        /// sizeType values. setSizeState gives base weights of 50 for S, 100 for M, 200 for L and
        /// 300 for premium, and init maps the same values to AppData anime ids. SIZE_RND has no
        /// case in either.
        /// </summary>
        public const int SIZE_S = 0;
        public const int SIZE_M = 1;
        public const int SIZE_L = 2;
        public const int SIZE_PREMIUM = 3;
        public const int SIZE_RND = 4;
        public int sizeType;
        /// <summary>
        /// Values 0 to 4 select category_A to category_E of the area size table; 4 also gets its
        /// own animation and draw offset.
        /// </summary>
        public int sizeCategory;
        public static readonly int STATE_ID = 0;
        public static readonly int STATE_SIZE = 1;
        public static readonly int STATE_PRICE = 2;
        public static readonly int STATE_LIVING_AREA = 3;
        public static readonly int STATE_ALL_NUM = 4;
        public string name = string.Empty;
        public int mainExp;
        public int[] fishStateSubExp;
        /// <summary>
        /// Pixel range for the chase. The area constructor sets it to 40; PURSUITE keeps chasing
        /// within 11/10 of it and START_EAT within 9/10.
        /// </summary>
        public int viewArea;
        public int weight;

        // Methods
        private void bottomObjProcess(FishAreaManager mapMana, ObjectBase lure, int lockOnState)
        {
            // Card-object behaviour, run by process for FISH_TYPE_CARD_OBJ. In FREE it waits for
            // nextFindTime_ to drop below zero. Then, unless the lure is in the bite lock-on
            // state, it tests the lure's hit box against its own, and a hit vibrates and moves to
            // EAT. Each state change resets nextFindTime_ to 100, so after any transition into
            // FREE the object ignores the lure for 101 calls.
            if (actionState == ACTION_STATE_FREE)
            {
                nextFindTime_--;
                if (nextFindTime_ < 0)
                {
                    if (lockOnState == LOCK_ON_STATE_NONE || lockOnState == LOCK_ON_STATE_FIND)
                    {
                        if (AppData.checkHitRect(speed, hitRect, lure.hitRect) != null)
                        {
                            gc_.VibStart(2);
                            actionState = ACTION_STATE_EAT;
                        }
                    }
                }
            }
            else if (actionState == ACTION_STATE_EAT)
            {
                // EAT lasts one call: it becomes MOTION_EAT and sets fishOnFlag. MOTION_EAT has no
                // branch here, so the object stays in it until something outside this method
                // changes actionState.
                actionState = ACTION_STATE_MOTION_EAT;
                fishOnFlag = true;
            }
            else if (actionState == ACTION_STATE_RETURN_PLACE)
            {
                // RETURN_PLACE waits out the same 100-tick timer and then goes back to FREE.
                nextFindTime_--;
                if (nextFindTime_ < 0)
                {
                    actionState = ACTION_STATE_FREE;
                }
            }
            // Runs after the state branches. A state entered this call therefore starts the next
            // call with a fresh timer and no moving icon.
            if (actionOldstate_ != actionState)
            {
                actionOldstate_ = actionState;
                moveIcon_ = null;
                nextFindTime_ = 100;
            }
        }

        /// <summary>
        /// Sets weight from sizeType (any other value keeps the current weight) and adds a small
        /// size bonus. With fishState[STATE_SIZE] = 30 the bonus is 30 * 100 / 20 = 150, then (100
        /// + 150) / 100 = 2, so a medium fish weighs 102.
        /// </summary>
        public void setSizeState()
        {
            int add = 0;
            switch (sizeType)
            {
                case 0:
                    weight = 50;
                    break;
                case 1:
                    weight = 100;
                    break;
                case 2:
                    weight = 200;
                    break;
                case 3:
                    weight = 300;
                    break;
                default:
                    break;
            }
            // Both divisions truncate. Sizes 0 to 19 add 1, 20 to 39 add 2, and each further 20
            // adds one more.
            add = (fishState[STATE_SIZE] * 100) / 20;
            add = (100 + add) / 100;
            weight += add;
        }

        /// <summary>
        /// True only when week equals bonusWeek_ exactly; that value is the last field read by
        /// loadDefData and is copied by the area constructor.
        /// </summary>
        public bool isBonusWeek(int week)
        {
            bool flag = false;
            if (week == bonusWeek_)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Writes only the fishState array through MyConnection. load restores that array and the
        /// name, so sizeType, weight and the behaviour fields are not carried across.
        /// </summary>
        public void save(DataOutputStream output)
        {
            MyConnection.writeIntArrayToSp(output, fishState);
        }

        /// <summary>
        /// Reads fishState back and takes the display name from the AppData.defFishData entry at
        /// index fishState[STATE_ID], so the saved id must be a valid index into that array.
        /// sizeType stays 0 until refreshSize runs, and actionOldstate_ stays -99 until init runs.
        /// </summary>
        public static Fish load(DataInputStream input)
        {
            Fish fish = new Fish();
            fish.fishState = MyConnection.readIntArrayFromSp(input);
            AppData inst = AppData.getInstance();
            MyCanvas canvas = MyCanvas.getInstance();
            fish.name = inst.defFishData[fish.fishState[STATE_ID]].name;
            return fish;
        }

        /// <summary>
        /// Reclassifies the stored size with wider bands than the area constructor uses: above 999
        /// is premium, 41 to 999 is L, 21 to 40 is M, and 1 to 20 is S. Zero or less keeps the
        /// current sizeType. It then rebuilds weight and sets price to (1 + sizeType) * 1000 +
        /// (weight / 10) * 100. Example: size 30 gives M and weight 102, so the price is 2000 + 10
        /// * 100 = 3000.
        /// </summary>
        public void refreshSize()
        {
            if (999 < fishState[STATE_SIZE])
            {
                sizeType = SIZE_PREMIUM;
            }
            else if ((40 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 999))
            {
                sizeType = SIZE_L;
            }
            else if ((20 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 40))
            {
                sizeType = SIZE_M;
            }
            else if ((0 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 20))
            {
                sizeType = SIZE_S;
            }
            setSizeState();
            fishState[STATE_PRICE] = ((1 + sizeType) * 0x3e8) + (((weight / 10) * 100));
        }

        /// <summary>
        /// Builds a template from one comma-separated record. The field order is: name, actionLv,
        /// price, mainExp, a count N followed by N sub-experience values, the food lower and upper
        /// limits, the spawn x lower/upper and y lower/upper percentages, sizeCategory, a count M
        /// followed by M script pairs, two panelCheck values, addRate, three added parameters and
        /// bonusWeek_. A record therefore holds 20 + N + 2M fields. A short record fails on the
        /// array index, and a non-numeric field fails in int.Parse.
        /// </summary>
        public static Fish loadDefData(string text)
        {
            Fish fish = new Fish();
            string[] array = MyCanvas.split(text, ",");
            int index = 0;
            fish.name = array[index++];
            // A negative actionLv, price, mainExp or food limit tells the area constructor to roll
            // or derive that value instead of copying it.
            fish.actionLv = int.Parse(array[index++]);
            fish.fishState[STATE_PRICE] = int.Parse(array[index++]);
            fish.mainExp = int.Parse(array[index++]);
            fish.fishStateSubExp = new int[int.Parse(array[index++])];
            for (int i = 0; i < fish.fishStateSubExp.Length; i++)
            {
                fish.fishStateSubExp[i] = int.Parse(array[index++]);
            }
            fish.foodLowerLimit = int.Parse(array[index++]);
            fish.foodUpperLimit = int.Parse(array[index++]);
            fish.createFishXLower = int.Parse(array[index++]);
            fish.createFishXUpper = int.Parse(array[index++]);
            fish.createFishYLower = int.Parse(array[index++]);
            fish.createFishYUpper = int.Parse(array[index++]);
            fish.sizeCategory = int.Parse(array[index++]);
            fish.script = new int[int.Parse(array[index++])][];
            for (int i = 0; i < fish.script.Length; i++)
            {
                fish.script[i] = new int[2];
                fish.script[i][0] = int.Parse(array[index++]);
                fish.script[i][1] = int.Parse(array[index++]);
            }
            fish.panelCheck = new int[2];
            fish.panelCheck[0] = int.Parse(array[index++]);
            fish.panelCheck[1] = int.Parse(array[index++]);
            fish.addRate = int.Parse(array[index++]);
            fish.addParamNature = int.Parse(array[index++]);
            fish.addParamSightseeing = int.Parse(array[index++]);
            fish.addPramaPopular = int.Parse(array[index++]);
            fish.bonusWeek_ = int.Parse(array[index++]);
            return fish;
        }

        /// <summary>
        /// fishType values. process and draw handle FISH and CARD_OBJ, and init places CARD_OBJ and
        /// BOTTOM_OBJ on the top row. FISH_TYPE_ALL_NUM bounds the random type the area constructor
        /// draws for a negative template type.
        /// </summary>
        public static readonly int FISH_TYPE_FISH = 0;
        public static readonly int FISH_TYPE_CARD_OBJ = 1;
        public static readonly int FISH_TYPE_BOTTOM_OBJ = 2;
        public static readonly int FISH_TYPE_ALL_NUM = 3;
        public static readonly int SIZE_ALL_NUM = 5;
        /// <summary>
        /// Length of the food-doubt period in process calls; the first-balloon event fires at half
        /// of it.
        /// </summary>
        private static readonly int FOOD_DOUDT_TIME = 40;

        /// <summary>
        /// Used for templates and loaded fish. It allocates fishState, marks the fish as neither
        /// friend nor found by sonar, and sets a 32x16 draw box and a hit box of 0x7000 by 0x7000,
        /// which is 7 by 7 pixels.
        /// </summary>
        public Fish()
            : base(OBJ_TYPE_FISH)

        {
            fishState = new int[STATE_ALL_NUM];
            friendFlag = AppData.NO;
            sonarFindFlag = AppData.NO;
            drawInfo.w = 32;
            drawInfo.h = 16;
            hitRect.w = 0x7000;
            hitRect.h = 0x7000;
            upDataPos(true);
        }

        /// <summary>
        /// Creates a live fish from a template and the map chip it will live on. The chip's
        /// fishingAreaType is stored as the living area and selects the size table. The chip's
        /// nature value picks the row of that table, and the template's sizeCategory picks which of
        /// category_A to category_E is used.
        /// </summary>
        public Fish(string areaName, Fish fish, MapChip2 chip)
            : base(OBJ_TYPE_FISH)
        {
            fishState = new int[STATE_ALL_NUM];
            fishState[STATE_LIVING_AREA] = chip.fishingAreaType;
            friendFlag = AppData.NO;
            sonarFindFlag = AppData.NO;
            drawInfo.w = 32;
            drawInfo.h = 16;
            hitRect.w = 0x7000;
            hitRect.h = 0x7000;
            upDataPos(true);
            viewArea = 40;
            fishState[STATE_ID] = fish.fishState[STATE_ID];
            name = string.Copy(fish.name);
            if (fish.fishType < 0)
            {
                fishType = gc_.getRandInt(FISH_TYPE_ALL_NUM);
            }
            else
            {
                fishType = fish.fishType;
            }
            sizeCategory = fish.sizeCategory;
            int naturePoint = chip.defParamNature;
            int natureLevel = 0;
            // Counts how many thresholds the nature value passes, giving a row from 0 to 6. For
            // example, 90 passes 20, 40, 60 and 80, so the row is 4; anything above 150 uses row
            // 6.
            if (20 < naturePoint)
            {
                natureLevel++;
            }
            if (40 < naturePoint)
            {
                natureLevel++;
            }
            if (60 < naturePoint)
            {
                natureLevel++;
            }
            if (80 < naturePoint)
            {
                natureLevel++;
            }
            if (100 < naturePoint)
            {
                natureLevel++;
            }
            if (150 < naturePoint)
            {
                natureLevel++;
            }
            // A sizeCategory outside 0 to 4 leaves both bounds at 0.
            int size_A = 0;
            int size_D = 0;
            if (sizeCategory == 0)
            {
                size_A = ap_.sizeList[chip.fishingAreaType].category_A[natureLevel][0];
                size_D = ap_.sizeList[chip.fishingAreaType].category_A[natureLevel][1];
            }
            if (sizeCategory == 1)
            {
                size_A = ap_.sizeList[chip.fishingAreaType].category_B[natureLevel][0];
                size_D = ap_.sizeList[chip.fishingAreaType].category_B[natureLevel][1];
            }
            if (sizeCategory == 2)
            {
                size_A = ap_.sizeList[chip.fishingAreaType].category_C[natureLevel][0];
                size_D = ap_.sizeList[chip.fishingAreaType].category_C[natureLevel][1];
            }
            if (sizeCategory == 3)
            {
                size_A = ap_.sizeList[chip.fishingAreaType].category_D[natureLevel][0];
                size_D = ap_.sizeList[chip.fishingAreaType].category_D[natureLevel][1];
            }
            if (sizeCategory == 4)
            {
                size_A = ap_.sizeList[chip.fishingAreaType].category_E[natureLevel][0];
                size_D = ap_.sizeList[chip.fishingAreaType].category_E[natureLevel][1];
            }
            // The table row holds a lower and an upper size bound. Both are shifted up by one
            // before being passed to gc_.getRand.
            fishState[STATE_SIZE] = gc_.getRand(size_A + 1, size_D + 1);
            // These bands are narrower than those in refreshSize: above 50 is premium, 31 to 50 is
            // L, 11 to 30 is M, and 1 to 10 is S. A size of 0 or less leaves sizeType at its
            // default of 0, which is SIZE_S.
            if (50 < fishState[STATE_SIZE])
            {
                sizeType = SIZE_PREMIUM;
            }
            else if ((30 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 50))
            {
                sizeType = SIZE_L;
            }
            else if ((10 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 30))
            {
                sizeType = SIZE_M;
            }
            else if ((0 < fishState[STATE_SIZE]) && (fishState[STATE_SIZE] <= 10))
            {
                sizeType = SIZE_S;
            }
            setSizeState();

            // A negative template level means the level is rolled per fish, between ACTION_LV_1
            // and ACTION_LV_5.
            if (fish.actionLv < 0)
            {
                actionLv = gc_.getRand(ACTION_LV_1, ACTION_LV_5);
            }
            else
            {
                actionLv = fish.actionLv;
            }

            // Derived price example: size 35 is L, weight is 200 + 2 = 202, so the price is (3 *
            // 1000 + 20 * 100) * 10 = 50000. A fixed template price instead has 1000 added per
            // unit of size.
            if (fish.fishState[STATE_PRICE] < 0)
            {
                fishState[STATE_PRICE] = ((1 + sizeType) * 0x3e8) + (((weight / 10) * 100));
                fishState[STATE_PRICE] *= 10;
            }
            else
            {
                fishState[STATE_PRICE] = fish.fishState[STATE_PRICE] + (fishState[STATE_SIZE] * 0x3e8);
            }
            // Derived experience and food ceiling grow with size: a medium fish gets mainExp 20
            // and foodUpperLimit 4. A negative template lower limit raises the field from 0 to 1.
            if (fish.mainExp < 0)
            {
                mainExp = (1 + sizeType) * 10;
            }
            else
            {
                mainExp = fish.mainExp;
            }
            if (fish.foodUpperLimit < 0)
            {
                foodUpperLimit = 3 + sizeType;
            }
            else
            {
                foodUpperLimit = fish.foodUpperLimit;
            }
            if (fish.foodLowerLimit < 0)
            {
                foodLowerLimit++;
            }
            else
            {
                foodLowerLimit = fish.foodLowerLimit;
            }
            // init replaces this animeID by mapping sizeType to the AppData anime ids.
            drawInfo.animeID = sizeType + 1;
            actionState = ACTION_STATE_FREE;
            // Syncing actionOldstate_ keeps the first process call from treating the initial FREE
            // as a state change.
            actionOldstate_ = actionState;
            bonusWeek_ = fish.bonusWeek_;
        }

        /// <summary>
        /// Prepares a fish for play. It picks the animation set from sizeType, with sizeCategory 4
        /// overriding it and an unmatched sizeType leaving -1, and resets the state to FREE. When a
        /// map manager is given, it also places the fish; with a null mapMana, only the sprite and
        /// state are set.
        /// </summary>
        public void init(FishAreaManager mapMana)
        {
            int id = -1;
            if (sizeType == 0)
            {
                id = AppData.FISH_ANIME_ID_SIZE_S;
            }
            if (sizeType == 1)
            {
                id = AppData.FISH_ANIME_ID_SIZE_M;
            }
            if (sizeType == 2)
            {
                id = AppData.FISH_ANIME_ID_SIZE_L;
            }
            if (sizeType == 3)
            {
                id = AppData.FISH_ANIME_ID_SIZE_LL;
            }
            if (sizeCategory == 4)
            {
                id = AppData.FISH_ANIME_ID_BRIRILIN;
            }
            drawInfo.animeID = id;
            actionState = ACTION_STATE_FREE;
            actionOldstate_ = actionState;
            if (mapMana == null)
            {
                return;
            }
            // Every template with this fish's id sets the spawn point, so when several match, the
            // last one wins. The template percentages are applied to the area size in pixels: with
            // an area 640 pixels wide and an x range of 25 to 50, x is drawn between 160 and 320.
            for (int i = 0; i < ap_.defFishData.Length; i++)
            {
                if (ap_.defFishData[i].fishState[STATE_ID] == fishState[STATE_ID])
                {
                    Fish fish = ap_.defFishData[i];
                    int areaWidth = mapMana.fishAreaMap[0].Length * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    int areaHeight = mapMana.fishAreaMap.Length * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    int xLower = (areaWidth * fish.createFishXLower) / 100;
                    int xUpper = (areaWidth * fish.createFishXUpper) / 100;
                    int yLower = (areaHeight * fish.createFishYLower) / 100;
                    int yUpper = (areaHeight * fish.createFishYUpper) / 100;
                    int posX = gc_.getRand(xLower, xUpper);
                    int posY = gc_.getRand(yLower, yUpper);
                    // The home chip in defAreaPos_ is stored in chip units, while hitRect and
                    // nextMoveAreaPos_ use pixels times 0x1000.
                    int areaX = posX / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    int areaY = posY / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    hitRect.x = posX * 0x1000;
                    hitRect.y = posY * 0x1000;
                    defAreaPos_.setPos(areaX, areaY);
                    nextMoveAreaPos_.setPos(hitRect.x, hitRect.y);
                }
            }
            // Card and bottom objects ignore the spawn range. They take a chip in the top row, at
            // a column gc_.getRand draws between 1 and half the map width, skipping blocked chips.
            // Each chosen chip is marked in fishPosMap so that later objects skip it.
            if ((fishType == FISH_TYPE_CARD_OBJ) || (fishType == FISH_TYPE_BOTTOM_OBJ))
            {
                int tryCount = 0;
                while (true)
                {
                    tryCount++;
                    int chipX = gc_.getRand(1, mapMana.fishAreaMap[0].Length / 2);
                    int chipY = 0;
                    if (mapMana.fishAreaMap[chipY][chipX] != FishAreaManager.LINE_TYPE_RECT &&
                        mapMana.fishAreaMap[chipY][chipX] != FishAreaManager.LINE_TYPE_FLOOR)
                    {
                        if (!mapMana.fishPosMap[chipY][chipX])
                        {
                            mapMana.fishPosMap[chipY][chipX] = true;
                            hitRect.x = (chipX * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE) * 0x1000;
                            hitRect.y = (chipY * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE) * 0x1000;
                            defAreaPos_.setPos(chipX, chipY);
                            nextMoveAreaPos_.setPos(hitRect.x, hitRect.y);
                            break;
                        }
                    }

                    // After more than 500 failed draws, the last candidate is taken even if it is
                    // occupied or blocked, so this loop always ends.
                    if (500 < tryCount)
                    {
                        mapMana.fishPosMap[chipY][chipX] = true;
                        hitRect.x = (chipX * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE) * 0x1000;
                        hitRect.y = (chipY * FishAreaManager.FISH_AREA_MAP_CHIP_SIZE) * 0x1000;
                        defAreaPos_.setPos(chipX, chipY);
                        nextMoveAreaPos_.setPos(hitRect.x, hitRect.y);
                        break;
                    }
                }
                // The larger hit box, 21 by 18 pixels, matches the 0x15 by 0x12 sprite drawn by
                // drawBottomObj.
                hitRect.w = 0x15000;
                hitRect.h = 0x12000;
                // Drops the object straight down in 2-pixel steps. Each pass requests 0x2000 and
                // asks colMapLine for the vertical speed; the first time the result differs, the
                // loop stops without another move, and otherwise upDataPos(false) is called and
                // the loop repeats.
                while (true)
                {
                    speed.y = 0x2000;
                    int fallSpeed = speed.y;
                    speed.y = mapMana.colMapLine(this);
                    if (fallSpeed != speed.y)
                    {
                        break;
                    }
                    upDataPos(false);
                }
            }
            upDataPos(true);
        }

        /// <summary>
        /// Per-tick entry point. Swimming fish run the full state machine, card objects run the
        /// touch check, and any other fishType does nothing.
        /// </summary>
        public void process(FishAreaManager mapMana, ObjectBase lure, int lockOnState)
        {
            if (fishType == FISH_TYPE_FISH)
            {
                fishProcess(mapMana, lure, lockOnState);
            }
            else if (fishType == FISH_TYPE_CARD_OBJ)
            {
                bottomObjProcess(mapMana, lure, lockOnState);
            }
        }

        /// <summary>
        /// One call of a swimming fish. It picks the sprite row and speed, updates the food-doubt
        /// timer, and runs the branch for the current actionState, which sets speed and possibly
        /// the next state. It then resets timers if the state changed and refreshes facing,
        /// animation, vertical collision and position. A new state's branch first runs on the next
        /// call.
        /// </summary>
        private void fishProcess(FishAreaManager mapMana, ObjectBase lure, int lockOnState)
        {
            int angleRow;
            if (angle == AppData.ANGLE_RIGHT)
            {
                angleRow = 1;
            }
            else
            {
                angleRow = 0;
            }
            // Chasing and start-eat use sprite rows two rows lower. With h = 16, a right-facing
            // chasing fish draws from v = 48.
            if ((actionState != ACTION_STATE_PURSUITE) && (actionState != ACTION_STATE_START_EAT))
            {
                drawInfo.v = drawInfo.h * angleRow;
            }
            else
            {
                drawInfo.v = drawInfo.h * angleRow;
                drawInfo.v = drawInfo.v + (drawInfo.h * 2);
            }
            // Pixels per tick from actionLv, in fixed point. Level 3 gives (2 + 2) * 0x1000, which
            // is 4 pixels.
            int moveSpeed = (2 + ((actionLv + 1) / 2)) * 0x1000;
            if (actionState == ACTION_STATE_FREE)
            {
                lureFindTime_--;
            }
            else
            {
                lureFindTime_ = 100;
            }
            // The doubt timer counts up to FOOD_DOUDT_TIME and then holds there. At its midpoint
            // it fires the first-balloon event if AppData still allows it, and drawFish shows the
            // food icon only while the timer is below the limit.
            if (foodDoubtFlag == AppData.YES)
            {
                foodDoubtTime++;
                if (((FOOD_DOUDT_TIME / 2) == foodDoubtTime) && ap_.checkExeEvent(AppData.EVENT_FISH_FIRST_BALLOON))
                {
                    ap_.exeFixedEvent(AppData.EVENT_FISH_FIRST_BALLOON);
                }
                if (FOOD_DOUDT_TIME < foodDoubtTime)
                {
                    foodDoubtTime = FOOD_DOUDT_TIME;
                }
            }
            // Wandering: while freeActionNextWait_ is positive, the fish steers toward
            // nextMoveAreaPos_. When the wait runs out, a new target and wait are chosen.
            if (actionState == ACTION_STATE_FREE)
            {
                freeActionNextWait_--;
                nextFindTime_--;
                if (0 < freeActionNextWait_)
                {
                    int moveX = (nextMoveAreaPos_.x - hitRect.x) / 0x1000;
                    int moveY = (nextMoveAreaPos_.y - hitRect.y) / 0x1000;
                    // Normalises the pixel offset to length 100, scales it by the speed in pixels
                    // and halves it. Example: offset (30, 40) at 4 pixels per tick gives (60, 80),
                    // then 2 and 3 pixels, then 0x1000 and 0x1800 after halving. Closer than 5
                    // pixels, the fish stops.
                    int distance = MyCanvas.sqrt((moveX * moveX) + (moveY * moveY));
                    if (5 <= distance)
                    {
                        moveX = (moveX * 100) / distance;
                        moveY = (moveY * 100) / distance;
                        moveX = ((moveX * (moveSpeed / 0x1000)) / 100) * 0x1000;
                        moveY = ((moveY * (moveSpeed / 0x1000)) / 100) * 0x1000;
                        moveX /= 2;
                        moveY /= 2;
                        speed.setPos(moveX, moveY);
                    }
                    else
                    {
                        speed.setPos(0, 0);
                    }
                    // Reaching either horizontal edge pins the fish there and ends the wait, so a
                    // new target is chosen on the next call.
                    if (((hitRect.x + speed.x) / 0x1000) <= 0)
                    {
                        freeActionNextWait_ = 0;
                        speed.x = 0;
                        hitRect.x = 0;
                    }
                    if (mapMana.maxLength < (((hitRect.x + hitRect.w) + speed.x) / 0x1000))
                    {
                        freeActionNextWait_ = 0;
                        speed.x = 0;
                        hitRect.x = (mapMana.maxLength * 0x1000) - hitRect.w;
                    }
                }
                else
                {
                    // Targets come from the 3x3 block of chips around the home chip. Only chips
                    // inside the map are kept, and the chip the fish is in now is skipped.
                    int curAreaX = (hitRect.x / 0x1000) / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    int curAreaY = (hitRect.y / 0x1000) / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    int baseAreaX = defAreaPos_.x - 1;
                    int baseAreaY = defAreaPos_.y - 1;
                    bool[][] flagArray = new bool[3][];
                    for (int i = 0; i < flagArray.Length; i++)
                    {
                        flagArray[i] = new bool[3];
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            if ((0 <= (baseAreaY + j)) && ((baseAreaY + j) < mapMana.fishAreaMap.Length))
                            {
                                if ((0 <= (baseAreaX + k)) && ((baseAreaX + k) < mapMana.fishAreaMap[baseAreaY + j].Length))
                                {
                                    flagArray[j][k] = true;
                                }
                            }
                        }
                    }
                    int tryCount = 0;
                    while (true)
                    {
                        tryCount++;
                        int randX = gc_.getRandInt(3);
                        int randY = gc_.getRandInt(3);
                        if (flagArray[randY][randX])
                        {
                            if (((baseAreaX + randX) != curAreaX) || ((baseAreaY + randY) != curAreaY))
                            {
                                nextMoveAreaPos_.x = baseAreaX + randX;
                                nextMoveAreaPos_.y = baseAreaY + randY;
                                break;
                            }
                        }
                        // After 200 unlucky draws, the target falls back to chip (30, 10).
                        if (200 < tryCount)
                        {
                            nextMoveAreaPos_.x = 30;
                            nextMoveAreaPos_.y = 10;
                            break;
                        }
                    }
                    // Converts the chosen chip to the pixel position of its top-left corner, in
                    // 0x1000 units.
                    nextMoveAreaPos_.x *= FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    nextMoveAreaPos_.x *= 0x1000;
                    nextMoveAreaPos_.y *= FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                    nextMoveAreaPos_.y *= 0x1000;
                    freeActionNextWait_ = gc_.getRand(50, 100);
                    tryCount = 0;
                    // When getRandInt(100) returns 30 or less, the home chip also shifts by one
                    // chip in a random in-bounds direction, possibly none, so the wander area
                    // drifts. After 200 failed draws, home is reset to (30, 10).
                    if (gc_.getRandInt(100) <= 30)
                    {
                        while (true)
                        {
                            int randX = gc_.getRandInt(3);
                            int randY = gc_.getRandInt(3);
                            tryCount++;
                            if (flagArray[randY][randX])
                            {
                                defAreaPos_.x += randX - 1;
                                defAreaPos_.y += randY - 1;
                                break;
                            }
                            if (200 < tryCount)
                            {
                                defAreaPos_.x = 30;
                                defAreaPos_.y = 10;
                                break;
                            }
                        }
                    }
                }
            }
            else if (actionState == ACTION_STATE_LURE_FIND)
            {
                // Noticing the lure: the fish drifts toward it, stopping within 50 pixels with the
                // speed divided by 6. Once activeCount_ passes 5, it moves on to QUESTION_WAIT.
                activeCount_.count();
                iconDrawCount_.count();
                speed = getPursuitVec(lure.hitRect.getCenter(), moveSpeed, 50, 6);
                if (5 < activeCount_.getPassCount())
                {
                    activeCount_.resetPassCount();
                    actionState = ACTION_STATE_QUESTION_WAIT;
                }
            }
            else if (actionState == ACTION_STATE_QUESTION_WAIT)
            {
                // QUESTION_WAIT lasts one call: it sets a pursuit speed and switches straight to
                // PURSUITE.
                activeCount_.count();
                iconDrawCount_.count();
                speed = getPursuitVec(lure.hitRect.getCenter(), moveSpeed, 40, 3);
                actionState = ACTION_STATE_PURSUITE;
            }
            else if (actionState == ACTION_STATE_QUESTION_PURSUITE)
            {
                // A stopped lure (lureMoveState 0) sends the fish home. The pass-count test comes
                // second, though, so once activeCount_ exceeds 10 the fish chases even if the lure
                // has stopped.
                activeCount_.count();
                iconDrawCount_.count();
                speed = getPursuitVec(lure.hitRect.getCenter(), moveSpeed, 30, 4);
                if (lure.lureMoveState == 0)
                {
                    actionState = ACTION_STATE_RETURN_PLACE;
                }
                if (10 < activeCount_.getPassCount())
                {
                    actionState = ACTION_STATE_PURSUITE;
                }
            }
            else if (actionState == ACTION_STATE_PURSUITE)
            {
                // Chasing: the fish gives up if the lure stops, or if its centre is 1.1 * viewArea
                // pixels or more from the fish's centre (44 with viewArea 40). The distance test
                // runs last, so when the lure is in range and activeCount_ exceeds 20, the bite
                // starts even if the lure just stopped.
                activeCount_.count();
                iconDrawCount_.count();
                speed = getPursuitVec(lure.hitRect.getCenter(), moveSpeed, 30, 3);
                Vector2D lureCenter = lure.hitRect.getCenter();
                Vector2D fishCenter = hitRect.getCenter();
                lureCenter.div(0x1000);
                fishCenter.div(0x1000);
                int diffX = lureCenter.x - fishCenter.x;
                int diffY = lureCenter.y - fishCenter.y;
                int distance = MyCanvas.sqrt((diffX * diffX) + (diffY * diffY));
                if (lure.lureMoveState == 0)
                {
                    actionState = ACTION_STATE_RETURN_PLACE;
                }
                if (distance < ((viewArea * 0xb) / 10))
                {
                    if (20 < activeCount_.getPassCount())
                    {
                        actionState = ACTION_STATE_START_EAT;
                    }
                }
                else
                {
                    actionState = ACTION_STATE_RETURN_PLACE;
                }
            }
            else if (actionState == ACTION_STATE_START_EAT)
            {
                // Lunge at 1.2 times normal speed, with no stopping distance and no division. A
                // hit on the lure moves to EAT, and nothing below overrides it. Without a hit, the
                // fish returns home if the lure stopped, if the lure is 0.9 * viewArea or farther
                // (36 pixels), or if activeCount_ passes 20.
                if (lure.lureMoveState == 0)
                {
                    actionState = ACTION_STATE_RETURN_PLACE;
                }
                activeCount_.count();
                iconDrawCount_.count();
                speed = getPursuitVec(lure.hitRect.getCenter(), (moveSpeed * 12) / 10, 0, 1);
                if (AppData.checkHitRect(speed, hitRect, lure.hitRect) != null)
                {
                    gc_.VibStart(2);
                    actionState = ACTION_STATE_EAT;
                }
                Vector2D lureCenter = lure.hitRect.getCenter();
                Vector2D fishCenter = hitRect.getCenter();
                lureCenter.div(0x1000);
                fishCenter.div(0x1000);
                int diffX = lureCenter.x - fishCenter.x;
                int diffY = lureCenter.y - fishCenter.y;
                int distance = MyCanvas.sqrt((diffX * diffX) + (diffY * diffY));
                if (distance < ((viewArea * 9) / 10))
                {
                    if ((20 < activeCount_.getPassCount()) && (actionState != ACTION_STATE_EAT))
                    {
                        actionState = ACTION_STATE_RETURN_PLACE;
                    }
                }
                else if (actionState != ACTION_STATE_EAT)
                {
                    actionState = ACTION_STATE_RETURN_PLACE;
                }
            }
            else if (actionState == ACTION_STATE_EAT)
            {
                // EAT lasts one call before the hooked state.
                actionState = ACTION_STATE_MOTION_EAT;
            }
            else if (actionState == ACTION_STATE_MOTION_EAT)
            {
                // Hooked fish: speed is corrected here only for map collision and the top and
                // right edges. The end of this method skips upDataPos in this state.
                activeCount_.count();
                iconDrawCount_.count();
                int colSpeed = mapMana.colMapLine(this);
                if (colSpeed != speed.y)
                {
                    speed.y = colSpeed;
                    freeActionNextWait_ = 0;
                }
                if ((hitRect.y + speed.y) < 0)
                {
                    hitRect.y = 0;
                    speed.y = 0;
                    freeActionNextWait_ = 0;
                }
                if (mapMana.maxLength < (((hitRect.x + hitRect.w) + speed.x) / 0x1000))
                {
                    freeActionNextWait_ = 0;
                    speed.x = 0;
                    hitRect.x = (mapMana.maxLength * 0x1000) - hitRect.w;
                }
            }
            else if (actionState == ACTION_STATE_RETURN_PLACE)
            {
                // Picks an in-bounds chip next to the current one as both the new target and the
                // new home, then returns to FREE with a 50 to 100 tick wait. This loop has no try
                // limit and keeps drawing until such a chip comes up.
                int curAreaX = (hitRect.x / 0x1000) / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                int curAreaY = (hitRect.y / 0x1000) / FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                int baseAreaX = curAreaX - 1;
                int baseAreaY = curAreaY - 1;
                bool[][] flagArray = new bool[3][];
                for (int m = 0; m < flagArray.Length; m++)
                {
                    flagArray[m] = new bool[3];
                }
                for (int n = 0; n < 3; n++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        if ((0 <= (baseAreaY + n)) && ((baseAreaY + n) < mapMana.fishAreaMap.Length))
                        {
                            if ((0 <= (baseAreaX + k)) && ((baseAreaX + k) < mapMana.fishAreaMap[baseAreaY + n].Length))
                            {
                                flagArray[n][k] = true;
                            }
                            else
                            {
                                flagArray[n][k] = false;
                            }
                        }
                        else
                        {
                            flagArray[n][k] = false;
                        }
                    }
                }
                while (true)
                {
                    int index = gc_.getRandInt(3);
                    int randY = gc_.getRandInt(3);
                    if (flagArray[randY][index])
                    {
                        if (((baseAreaX + index) != curAreaX) || ((baseAreaY + randY) != curAreaY))
                        {
                            nextMoveAreaPos_.x = baseAreaX + index;
                            nextMoveAreaPos_.y = baseAreaY + randY;
                            defAreaPos_.x = nextMoveAreaPos_.x;
                            defAreaPos_.y = nextMoveAreaPos_.y;
                            break;
                        }
                    }
                }
                // A home with a column below 3 is moved to a column drawn by gc_.getRand(5, 10).
                // Only the home changes; the walk target stays as picked.
                if (defAreaPos_.x < 3)
                {
                    defAreaPos_.x = gc_.getRand(5, 10);
                }
                nextMoveAreaPos_.x *= FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                nextMoveAreaPos_.x *= 0x1000;
                nextMoveAreaPos_.y *= FishAreaManager.FISH_AREA_MAP_CHIP_SIZE;
                nextMoveAreaPos_.y *= 0x1000;
                freeActionNextWait_ = gc_.getRand(50, 100);
                actionState = ACTION_STATE_FREE;
            }
            else if (actionState == ACTION_STATE_FISH_ON)
            {
            }
            else if (actionState == ACTION_STATE_ESCAPE)
            {
                // nextFindTime_ equals 100 only on the first call after entering ESCAPE, because
                // the transition reset sets it; that call picks a direction, going left when
                // getRandInt(100) returns more than 50. The fish then runs at full speed for 101
                // calls, turning at the map edges, and goes back to FREE.
                if (nextFindTime_ == 100)
                {
                    int rand = gc_.getRandInt(100);
                    escapeNextMoveAngle_ = AppData.ANGLE_RIGHT;
                    if (50 < rand)
                    {
                        escapeNextMoveAngle_ = AppData.ANGLE_LEFT;
                    }
                }
                nextFindTime_--;
                if (nextFindTime_ < 0)
                {
                    actionState = ACTION_STATE_FREE;
                }
                if (escapeNextMoveAngle_ == AppData.ANGLE_LEFT)
                {
                    speed.x = -moveSpeed;
                }
                if (escapeNextMoveAngle_ == AppData.ANGLE_RIGHT)
                {
                    speed.x = moveSpeed;
                }
                if (((hitRect.x + speed.x) / 0x1000) <= 0)
                {
                    escapeNextMoveAngle_ = AppData.ANGLE_RIGHT;
                    freeActionNextWait_ = 0;
                    speed.x = 0;
                    hitRect.x = 0;
                }
                if (mapMana.maxLength < (((hitRect.x + hitRect.w) + speed.x) / 0x1000))
                {
                    escapeNextMoveAngle_ = AppData.ANGLE_LEFT;
                    freeActionNextWait_ = 0;
                    speed.x = 0;
                    hitRect.x = (mapMana.maxLength * 0x1000) - hitRect.w;
                }
            }
            // Transition reset, run after the branch. The new state begins its next call with
            // nextFindTime_ at 100, no moving icon and both counters reset, and the LURE_FIND,
            // PURSUITE and START_EAT timeouts count from this point.
            if (actionOldstate_ != actionState)
            {
                actionOldstate_ = actionState;
                moveIcon_ = null;
                nextFindTime_ = 100;
                activeCount_.resetPassCount();
                iconDrawCount_.resetPassCount();
            }
            // Facing and draw offset are refreshed only on every sixth call, so the sprite can
            // flip at most once per six calls. A speed.x of zero or less faces left.
            angleChangeCount_ = angleChangeCount_ + 1;
            if (5 < angleChangeCount_)
            {
                angleChangeCount_ = 0;
                angle = AppData.ANGLE_LEFT;
                if (0 < speed.x)
                {
                    angle = AppData.ANGLE_RIGHT;
                }
                // Vertical draw offsets by size. sizeCategory 4 is checked last and wins.
                if (sizeType == 0)
                {
                    drawOffSetPos.setPos(0, 2);
                }
                if (sizeType == 1)
                {
                    drawOffSetPos.setPos(0, -1);
                }
                if (sizeType == 2)
                {
                    drawOffSetPos.setPos(0, -8);
                }
                if (sizeType == 3)
                {
                    drawOffSetPos.setPos(0, -20);
                }
                if (sizeCategory == 4)
                {
                    drawOffSetPos.setPos(0, -7);
                }
            }
            // Animation choice: motion 0 is plain swimming (FREE and RETURN_PLACE), 2 is hooked
            // (MOTION_EAT), and 1 covers every other state. The hooked animation plays with repeat
            // 1 and the others with 3.
            int y = 0;
            int motion = 1;
            if ((actionState == ACTION_STATE_FREE) || (actionState == ACTION_STATE_RETURN_PLACE))
            {
                motion = 0;
            }
            if (actionState == ACTION_STATE_MOTION_EAT)
            {
                motion = 2;
            }
            if ((angle == AppData.ANGLE_LEFT) && (motion == 0))
            {
                y = AppData.FISH_ANIME_LEFT_MOVE;
            }
            if ((angle == AppData.ANGLE_RIGHT) && (motion == 0))
            {
                y = AppData.FISH_ANIME_RIGHT_MOVE;
            }
            if ((angle == AppData.ANGLE_LEFT) && (motion == 1))
            {
                y = AppData.FISH_ANIME_LEFT_GO_BITE;
            }
            if ((angle == AppData.ANGLE_RIGHT) && (motion == 1))
            {
                y = AppData.FISH_ANIME_RIGHT_GO_BITE;
            }
            if ((angle == AppData.ANGLE_LEFT) && (motion == 2))
            {
                y = AppData.FISH_ANIME_LEFT_MOVE_BITE;
            }
            if ((angle == AppData.ANGLE_RIGHT) && (motion == 2))
            {
                y = AppData.FISH_ANIME_RIGHT_MOVE_BITE;
            }
            int playRepeat = 3;
            if ((y == AppData.FISH_ANIME_LEFT_MOVE_BITE) || (y == AppData.FISH_ANIME_RIGHT_MOVE_BITE))
            {
                playRepeat = 1;
            }
            playAnime(AppData.fishAnime[drawInfo.animeID], y, playRepeat, true);
            // The result of colMapLine replaces whatever vertical speed the state branch set.
            // hitRect.y is then kept from going below SURFACE_OF_THE_WATER.
            speed.y = mapMana.colMapLine(this);
            if ((speed.y + hitRect.y) < FishAreaManager.SURFACE_OF_THE_WATER)
            {
                speed.y = 0;
                hitRect.y = FishAreaManager.SURFACE_OF_THE_WATER;
            }
            if ((speed.x + hitRect.x) <= 0)
            {
                speed.x = 0;
            }
            // Position is applied for every state except MOTION_EAT.
            if (actionState != ACTION_STATE_MOTION_EAT)
            {
                upDataPos(true);
            }
        }

        /// <summary>
        /// Returns the fish's movement while hooked, re-rolled at random intervals. Whenever
        /// moveCount_'s pass count reaches moveTime_ (0 before the first roll), it draws a hold
        /// time with getRand(10, 30) and an angle with getRand(0, 90). The level-based speed is
        /// split by MyCanvas.cos and sin and divided by 0x2710 (10000). When getRandInt(100)
        /// returns 30 or less, the x part is negated. Callers get the shared oldMoveSpeed_ object.
        /// </summary>
        public Vector2D getFightMove()
        {
            moveCount_.count();
            if (moveTime_ <= moveCount_.getPassCount())
            {
                moveCount_.resetPassCount();
                moveTime_ = gc_.getRand(10, 30);
                moveAngle_ = gc_.getRand(0, 90);
                int fightSpeed = (2 + ((actionLv + 1) / 2)) * 0x1000;
                oldMoveSpeed_.x = (fightSpeed * MyCanvas.cos(moveAngle_)) / 0x2710;
                oldMoveSpeed_.y = (fightSpeed * MyCanvas.sin(moveAngle_)) / 0x2710;
                if (gc_.getRandInt(100) <= 30)
                {
                    oldMoveSpeed_.x *= -1;
                }
            }
            return oldMoveSpeed_;
        }

        /// <summary>
        /// Draws swimming fish and card objects; any other fishType draws nothing.
        /// </summary>
        public void draw(Graphics g)
        {
            if (fishType == FISH_TYPE_FISH)
            {
                drawFish(g);
            }
            else if (fishType == FISH_TYPE_CARD_OBJ)
            {
                drawBottomObj(g);
            }
        }

        /// <summary>
        /// Draws the object's 21x18 sprite from the feeling-icon sheet, 2 pixels below its draw
        /// position. While in MOTION_EAT, it also draws a bobbing 23x23 icon above it.
        /// </summary>
        private void drawBottomObj(Graphics g)
        {
            gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y + 2, 0x90, 0, 0x15, 0x12);
            if (actionState == ACTION_STATE_MOTION_EAT)
            {
                // The offset table is rebuilt on each call, so the += 2 never accumulates.
                // iconMoveCount_ steps through it one entry per draw; entry 4, for example, lifts
                // the icon 5 + 2 = 7 pixels above its base 23 pixels up.
                int[] numArray = new int[] { 0, 3, 4, 4, 5, 4, 4, 3 };
                iconMoveCount_ = (iconMoveCount_ + 1) % numArray.Length;
                numArray[iconMoveCount_] += 2;
                gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), (drawInfo.x - 1), (drawInfo.y - 0x17) - numArray[iconMoveCount_], 0x79, 0, 0x17, 0x17);
            }
        }

        /// <summary>
        /// Draws the current animation frame, then status icons from the 17-pixel-square cells of
        /// the feeling-icon sheet, placed 17 pixels above the fish.
        /// </summary>
        private void drawFish(Graphics g)
        {
            drawAnime(g, ap_.getFishImg(), AppData.fishAnime[drawInfo.animeID][drawInfo.animeState]);
            int v = 0x11;
            // While iconDrawCount_'s pass count is under 5, that is, soon after a state change,
            // RETURN_PLACE and LURE_FIND show their icons from the cells at (0, 34) and (51, 0).
            if (iconDrawCount_.getPassCount() < 5)
            {
                if (actionState == ACTION_STATE_RETURN_PLACE)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, 0, v * 2, v, v);
                }
                if (actionState == ACTION_STATE_LURE_FIND)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, 0x33, 0, v, v);
                }
            }
            // During the food-doubt period, the food icon shows its left half when the lure's food
            // value is below foodLowerLimit and its right half when it is above foodUpperLimit.
            // Small fish draw it 7 pixels further left.
            if ((foodDoubtFlag == AppData.YES) && (foodDoubtTime < FOOD_DOUDT_TIME))
            {
                if (ap_.player.itemLure_.lureUseFood < foodLowerLimit)
                {
                    int offsetX = 0;
                    if (sizeType == 0)
                    {
                        offsetX = -7;
                    }
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FOOD_ICON), drawInfo.x + offsetX, drawInfo.y - v, 0, 0, 0x1f, 0x11);
                }
                if (foodUpperLimit < ap_.player.itemLure_.lureUseFood)
                {
                    int offsetX = 0;
                    if (sizeType == 0)
                    {
                        offsetX = -7;
                    }
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FOOD_ICON), drawInfo.x + offsetX, drawInfo.y - v, 0x1f, 0, 0x1f, 0x11);
                }
            }
            // With no moving icon, each chase-related state shows the cell in its own column of
            // the top icon row: START_EAT 0, PURSUITE 1, QUESTION_WAIT 2, ESCAPE 4 (while its
            // timer is above 0), QUESTION_PURSUITE 5. A hooked fish with fishOnFlag set gets the
            // same bobbing icon as drawBottomObj.
            if (moveIcon_ == null)
            {
                if ((actionState == ACTION_STATE_ESCAPE) && (0 < nextFindTime_))
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, v * 4, 0, v, v);
                }
                if (actionState == ACTION_STATE_QUESTION_WAIT)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, v * 2, 0, v, v);
                }
                if (actionState == ACTION_STATE_QUESTION_PURSUITE)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, v * 5, 0, v, v);
                }
                if (actionState == ACTION_STATE_PURSUITE)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, v * 1, 0, v, v);
                }
                if (actionState == ACTION_STATE_START_EAT)
                {
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, drawInfo.y - v, v * 0, 0, v, v);
                }
                if ((actionState == ACTION_STATE_MOTION_EAT) && fishOnFlag)
                {
                    int[] numArray = new int[] { 0, 3, 4, 4, 5, 4, 4, 3 };
                    iconMoveCount_ = (iconMoveCount_ + 1) % numArray.Length;
                    numArray[iconMoveCount_] += 2;
                    gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), drawInfo.x, (drawInfo.y - 0x17) - numArray[iconMoveCount_], 0x79, 0, 0x17, 0x17);
                }
            }
            else
            {
                // A moving icon is drawn at its own coordinates rather than over the fish. It uses
                // the cell at x 16, with y 16 when moveIconType_ is false and 0 otherwise.
                int iconV = 0;
                if (!moveIconType_)
                {
                    iconV = 16;
                }
                gc_.drawImage(g, ap_.getFishImg(AppData.FISH_IMG_FEELING_ICON), moveIcon_.x, moveIcon_.y, 0x10, iconV, v, v);
            }
        }

        /// <summary>
        /// Returns a speed in 0x1000 units toward the fixed-point position obj. The pixel offset is
        /// measured from hitRect's corner, minus 8 on each axis. Within purDis pixels the result is
        /// zero. Otherwise each axis becomes (offset + speed) * 10 / distance and is divided by
        /// purDivSpeed. Each axis is then clamped to the speed in pixels, keeping its sign.
        /// </summary>
        public Vector2D getPursuitVec(Vector2D obj, int speed, int purDis, int purDivSpeed)
        {
            int x = ((obj.x - hitRect.x) / 0x1000) - 8;
            int y = ((obj.y - hitRect.y) / 0x1000) - 8;
            int length = MyCanvas.sqrt((x * x) + (y * y));
            speed /= 0x1000;
            if (purDis < length)
            {
                x = ((x + speed) * 10) / length;
                y = ((y + speed) * 10) / length;
                // When dividing by purDivSpeed would give 0, the value is divided by purDivSpeed -
                // 1 and then by each smaller divisor, stopping at the first nonzero result; once
                // it reaches zero, it stays zero. With purDivSpeed 3, a value of 2 becomes 1 and a
                // value of 1 becomes 0.
                if ((x / purDivSpeed) != 0)
                {
                    x /= purDivSpeed;
                }
                else
                {
                    for (int index = purDivSpeed - 1; 0 < index; index--)
                    {
                        x /= index;
                        if (x != 0)
                        {
                            break;
                        }
                    }
                }
                if ((y / purDivSpeed) != 0)
                {
                    y /= purDivSpeed;
                }
                else
                {
                    for (int index = purDivSpeed - 1; 0 < index; index--)
                    {
                        y /= index;
                        if (y != 0)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                x = 0;
                y = 0;
            }
            // From here, purDivSpeed only holds the original value of the axis being clamped, so
            // its sign can be restored.
            purDivSpeed = 0;
            if (speed < Math.Abs(x))
            {
                purDivSpeed = x;
                x = speed;
                if (purDivSpeed < 0)
                {
                    x = -x;
                }
            }
            if (speed < Math.Abs(y))
            {
                purDivSpeed = y;
                y = speed;
                if (purDivSpeed < 0)
                {
                    y = -y;
                }
            }
            // Example: fish at the origin, obj at (108, 8) pixels, speed 4 pixels, purDis 30,
            // purDivSpeed 3. The offset is (100, 0) and the distance 100, so x = 104 * 10 / 100 =
            // 10 and y = 4 * 10 / 100 = 0. Then x = 10 / 3 = 3 and y stays 0, giving (0x3000, 0).
            return new Vector2D(x * 0x1000, y * 0x1000);
        }
    }
}
