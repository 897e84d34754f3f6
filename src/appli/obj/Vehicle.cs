/*
 * Moves one car or train along a fixed diagonal across an isometric tile map and draws it. The
 * constructor turns a map cell into a fixed-point position, 4096 units per pixel, and picks a row
 * of two animation frames. Each frame, process runs a state machine: run until blocked or at a
 * stop cell, brake onto that cell, let passengers off as Human objects added to the map manager,
 * speed back up, and return true once faded out past the map edge. save and load keep one fixed
 * field order.
 */
namespace appli.obj{
using System;
using mySystem;
using mySystem.ui;
using mySystem.io;
using mySystem.util;
using mySystem.lib.graphics;
using mySystem.lib.geom;
using mySystem.lib.counter;
using mySystem.graph;

using appli;
using appli.resource;

public class Vehicle
{

    public static readonly int IMG_CAR_NORMAL_1 = 0;
    public static readonly int IMG_CAR_NORMAL_2 = 1;
    public static readonly int IMG_CAR_NORMAL_3 = 2;
    public static readonly int IMG_CAR_NORMAL_4 = 3;
    public static readonly int IMG_CAR_BUS_1 = 4;
    public static readonly int IMG_TRAIN_1 = 5;
    public static readonly int IMG_TRAIN_2 = 6;
    public static readonly int IMG_TRAIN_3 = 7;
    public static readonly int IMG_BOAT = 8;
    public static readonly int DRAW_INFO_CAR_RISE = 0;
    public static readonly int DRAW_INFO_CAR_DOWN = 1;
    public static readonly int DRAW_INFO_BUS_RISE = 2;
    public static readonly int DRAW_INFO_BUS_DOWN = 3;
    public static readonly int DRAW_INFO_TRAIN_RISE_1 = 4;
    public static readonly int DRAW_INFO_TRAIN_DOWN_1 = 5;
    public static readonly int DRAW_INFO_TRAIN_RISE_2 = 6;
    public static readonly int DRAW_INFO_TRAIN_DOWN_2 = 7;
    public static readonly int DRAW_INFO_TRAIN_RISE_3 = 8;
    public static readonly int DRAW_INFO_TRAIN_DOWN_3 = 9;

    /// <summary>
    /// Each DRAW_INFO_* row holds two animation frames; frame 0 also gives the placement offset and
    /// hit size. Train rows pass an IMG_TRAIN_* value first, and draw takes a train's image from
    /// the frame, while cars use Lv_.
    /// </summary>
    public static readonly MySprite[][] vehicleDrawInfo
        = new MySprite[][]{
        //DRAW_INFO_CAR_RISE 
        new MySprite[]{new MySprite(10,5,0,0,30,25),
                       new MySprite(10,5,0,25,30,25)},
        //DRAW_INFO_CAR_DOWN 
        new MySprite[]{new MySprite(46,0,30,0,30,25),
                       new MySprite(46,0,30,25,30,25)},
        //DRAW_INFO_BUS_RISE 
        new MySprite[]{new MySprite(10,4,0,0,33,24),
                       new MySprite(10,4,0,24,33,24)},
        //DRAW_INFO_BUS_DOWN 
        new MySprite[]{new MySprite(35,0,33,0,33,24),
                       new MySprite(35,0,33,24,33,24)},
        //DRAW_INFO_TRAIN_RISE_1 
        new MySprite[]{new MySprite(IMG_TRAIN_1,11,3,0,0,26,24),
                       new MySprite(IMG_TRAIN_1,11,3,0,24,26,24)},
        //DRAW_INFO_TRAIN_DOWN_1 
        new MySprite[]{new MySprite(IMG_TRAIN_1,44,0,0,0,26,24),
                       new MySprite(IMG_TRAIN_1,44,0,0,24,26,24)},
        //DRAW_INFO_TRAIN_RISE_2 
        new MySprite[]{new MySprite(IMG_TRAIN_2,11,-7,0,0,46,34),
                       new MySprite(IMG_TRAIN_2,11,-7,0,34,46,34)},
        //DRAW_INFO_TRAIN_DOWN_2 
        new MySprite[]{new MySprite(IMG_TRAIN_2,25,0,0,0,46,34),
                       new MySprite(IMG_TRAIN_2,25,0,0,34,46,34)},
        //DRAW_INFO_TRAIN_RISE_3 
        new MySprite[]{new MySprite(IMG_TRAIN_3,9,-2,0,0,49,30),
                       new MySprite(IMG_TRAIN_3,9,-2,0,30,49,30)},
        //DRAW_INFO_TRAIN_DOWN_3 
        new MySprite[]{new MySprite(IMG_TRAIN_3,25,4,0,0,49,30),
                       new MySprite(IMG_TRAIN_3,25,4,0,30,49,29)}
    };
    
    public static readonly int TYPE_CAR  = 0;
    public static readonly int TYPE_TRAIN= 1;
    
    public static readonly int LV_1 = 0;
    public static readonly int LV_2 = 1;
    public static readonly int LV_3 = 2;
    public static readonly int LV_4 = 3;
    public static readonly int LV_5 = 4;

    private static readonly int HUMAN_WAIT = 5;
    
    public static readonly int TRAIN_DEF_STOP_TIME = 30;

    public static readonly int STATE_NORMAL = 0;
    public static readonly int STATE_BREAKE = 1;
    public static readonly int STATE_STOP = 2;
    public static readonly int STATE_RESTART = 3;
    public static readonly int STATE_COL_BREAKE = 4;
    /// <summary>
    /// Both size getters read frame 0 of the current row, so they do not change with the animation
    /// frame.
    /// </summary>
    public int getObjHeight()
    {
        int height = vehicleDrawInfo[drawInfoType_][0].h;
        return height;
    }
    public int getObjWidth()
    {
        int width = vehicleDrawInfo[drawInfoType_][0].w;
        return width;
    }

    /// <summary>
    /// Row index into vehicleDrawInfo, chosen in the constructor from type, level and direction, or
    /// restored by load.
    /// </summary>
    private  int drawInfoType_;
    
    public  int type;

    /// <summary>
    /// Level as passed to the constructor, before the train offset is subtracted.
    /// </summary>
    public int Lv_;
    
    public int posx;

    public int posy;

    /// <summary>
    /// Used only while restarting or braking after a collision; normal running moves at maxSpeed.
    /// </summary>
    public int nowSpeed;

    public  int maxSpeed;
    
    public  int moveAngle;

    //今乗ってる人間
    public  int humanWait;
    /// <summary>
    /// Frames counted in STATE_STOP by trains and passenger-less vehicles; leaving needs it above
    /// TRAIN_DEF_STOP_TIME. It is set to 0 only in the constructor.
    /// </summary>
    private  int trainStopTime_;
    
    private Counter animeCount_ = new Counter(2);
    
    /// <summary>
    /// One row per passenger, taken from the last row back; columns 2 and 3 are the destination
    /// cell, and columns 0, 1 and 4 go to the Human. humanNum_ counts the rows not yet taken.
    /// </summary>
    private  int[][] humanInfo;
    private  int humanNum_;
    /// <summary>
    /// Cell where the vehicle stopped, recorded by stopCheck; passengers are created there.
    /// </summary>
    Vector2D humanGetOffPos_ = new Vector2D();

    /// <summary>
    /// Set when unloading ends; save does not write it, so a loaded vehicle starts false.
    /// </summary>
    public bool returnHomeMode;

    #region ___________駅に着いたか判定用________________________________________________________

    /// <summary>
    /// -1 means not fading; from 0 it counts fade frames, read by process to finish and by draw for
    /// alpha.
    /// </summary>
    private  int fadeFrame_;
    private Vector2D stopPos = new Vector2D();
    /// <summary>
    /// Used only by load; fields that save leaves out keep their initial values.
    /// </summary>
    private Vehicle(){
        fadeFrame_= -1;
    }


    #endregion ______________________________________________________________________________

    public  int scriptState_;

    /// <summary>
    /// type must be TYPE_CAR or TYPE_TRAIN, or no sprite is chosen for the position step. For cars,
    /// a Lv below IMG_CAR_BUS_1 picks the car rows and any other value picks the bus rows.
    /// </summary>
    public Vehicle(int type,int Lv,int[][] humanInfo,int angle,int x, int y)
    {
        returnHomeMode = false;
        this.type = type;
        this.Lv_ = Lv;

        // Isometric projection: ax = (x - y) * STEP_X and ay = (x + y) * STEP_Y, so cell (3, 1)
        // lands at (2 * STEP_X, 4 * STEP_Y).
        int ax = x * MapChip2.STEP_X - y * MapChip2.STEP_X;
        int ay = y * MapChip2.STEP_Y + x * MapChip2.STEP_Y;
        nowSpeed = 0;

        // Both branches below replace this with 8192, which is 2 pixels across and 1 pixel
        // vertically per frame.
        maxSpeed = 6144;

        MySprite sp =null;

        if (type == TYPE_TRAIN)
        {
            maxSpeed = 8192;
            // Maps IMG_TRAIN_1..IMG_TRAIN_3 to 0..2, two rows per train: IMG_TRAIN_2 gives 1, so
            // row 4 + 2 = 6 rising or row 5 + 2 = 7 going down.
            Lv -= IMG_TRAIN_1;
            
            int infoType = DRAW_INFO_TRAIN_RISE_1 + Lv * 2;
            if (angle == AppData.ANGLE_DOWN) {
                infoType = DRAW_INFO_TRAIN_DOWN_1 + Lv * 2;
            }
            drawInfoType_ = infoType;
            sp = vehicleDrawInfo[drawInfoType_][0];
        }

        if (type == TYPE_CAR)
        {
            maxSpeed = 8192;
            if (Lv < IMG_CAR_BUS_1)
            {
                int infoType = DRAW_INFO_CAR_RISE;
                if (angle == AppData.ANGLE_DOWN) {
                    infoType = DRAW_INFO_CAR_DOWN;
                }
                drawInfoType_ = infoType;
                sp = vehicleDrawInfo[drawInfoType_][0];
            }
            else
            {
                int infoType = DRAW_INFO_BUS_RISE;
                if (angle == AppData.ANGLE_DOWN) {
                    infoType = DRAW_INFO_BUS_DOWN;
                }
                drawInfoType_ = infoType;
                sp = vehicleDrawInfo[drawInfoType_][0];
            }
        }

        // The frame-0 offset is added before scaling, so posx and posy are the draw position in
        // fixed point.
        posx = (ax + sp.x) * 4096;
        posy = (ay + sp.y) * 4096;
        moveAngle = angle;

		// Only ANGLE_TOP vehicles keep passengers; otherwise humanInfo stays null and humanNum_ 0,
		// so the stop ends only through trainStopTime_.
		if (angle == AppData.ANGLE_TOP && humanInfo != null) {
			this.humanInfo = humanInfo;
			humanNum_ = humanInfo.Length;
		}
        humanWait = HUMAN_WAIT;
        trainStopTime_ = 0;
        
        scriptState_ = STATE_NORMAL;

        fadeFrame_= -1;

    }
    
    /// <summary>
    /// Call once per frame; true means the fade-out has finished. Any exception is caught, logged
    /// when DEBUG_PRINT is on, and gives false.
    /// </summary>
    public bool process(FieldMapManager mapMana)
    {
        try{
    
            if (scriptState_ == STATE_NORMAL)
            {
                //普通に進行
                animeCount_.setInterval(2);
                animeCount_.count();
                // x changes by speed and y by half of it the other way: 8192 rising is +2 px x and
                // -1 px y per frame.
                int speed = maxSpeed;

                if (moveAngle == AppData.ANGLE_DOWN) {
                    speed *= -1;
                }

                //衝突チェック
                if (colCheck(mapMana, speed)) {
                    // On a hit the vehicle does not move this frame; colCheck has set nowSpeed to
                    // maxSpeed for the collision brake to lower.
                    scriptState_ = STATE_COL_BREAKE;
                }else{
                    posx += speed;
                    posy -= speed/2;
                }
                     

                //マップ外に出たかチェック
                if (!isFadeOut() && stopCheck(mapMana))
                {
                    startFadeOut();
                }
                if (isFadeOut())
                {
                    // The first fade frame is numbered 1 here, so removal comes on the 21st fade
                    // frame.
                    fadeFrame_++;
                    if (fadeFrame_ > 20)
                    {
                        return true;
                    }
                }
            }
            else if (scriptState_ == STATE_BREAKE)
            {
                //ブレーキ減速
                animeCount_.setInterval(4);
                animeCount_.count();
                // Each axis moves by the smaller of full speed and an eighth of the remaining gap:
                // with 80 px left on x it moves 2 px, and with 8 px left it moves 1 px.
                int dx = stopPos.x - posx;
                int dy = stopPos.y - posy;
                int dspeed = maxSpeed;
                if (moveAngle == AppData.ANGLE_DOWN) {
                    dspeed *= -1;
                }
                if (Math.Abs(dspeed) < Math.Abs(dx / 8))
                {
                    posx += dspeed;
                } else {
                    posx += dx / 8;
                }
                if (Math.Abs(dspeed/2) < Math.Abs(dy / 8))
                {
                    posy -= dspeed / 2;
                } else {
                    posy += dy / 8;
                }

                // The gap is turned into whole pixels, truncated toward zero, before it is
                // compared with zero.
                dx = (stopPos.x - posx)/4096;
                dy = (stopPos.y - posy)/4096;
                int diff = mySystem.ui.MyCanvas.sqrt(dx*dx+dy*dy);
                if (diff <= 0 )
                {
                  nowSpeed = 0;
                  scriptState_ = STATE_STOP;
                  
                }
            }
            else if (scriptState_ == STATE_STOP)
            {
                // humanWait runs from 5 down to -1, so one passenger is handled every 6 frames.
                animeCount_.reset();
                humanWait--;
                if (humanInfo != null && humanWait < 0)
                {
                    humanWait = HUMAN_WAIT;
                    humanNum_--;
                    if (0 <= humanNum_)
                    {
                        MapChip2 chip = mapMana.getMapChip(humanInfo[humanNum_][2], humanInfo[humanNum_][3]);
                        // A destination without the tour flag is rejected unless it is an info
                        // office with entries; a full parade count rejects it in any case, since
                        // that test runs last.
                        bool isErr = false;
                        if(chip.tourFlag == AppData.NO){
                            isErr = true;
                        }
                        if(chip.defType == MapChip2.DEF_TYPE_INFO_OFFICE
                            && 0 < chip.setInfoOffice.Count){
                            isErr = false;
                        }
                        if(MapChip2.TOUR_PARADE_MAX_NUM <= chip.tourParadeHumanList){
                            isErr = true;
                        }
                        if (!isErr)
                        {
                            mapMana.humans_.Add(new Human(type,humanInfo[humanNum_][0],humanInfo[humanNum_][1],humanInfo[humanNum_][4],humanGetOffPos_.x,humanGetOffPos_.y,humanInfo[humanNum_][2],humanInfo[humanNum_][3]));
                        }
                    } else {
                        // Reached one wait after the last row, when humanNum_ goes below 0.
                        returnHomeMode = true;
                        scriptState_ = STATE_RESTART;
                    }
                }
                // Holds trains and passenger-less vehicles in STATE_STOP, undoing a restart chosen
                // above, until they have stopped more than TRAIN_DEF_STOP_TIME frames and no rows
                // remain.
                if (type == TYPE_TRAIN || humanInfo == null)
                {
                    scriptState_ = STATE_STOP;
                    trainStopTime_++;
                    if (TRAIN_DEF_STOP_TIME < trainStopTime_
                        && humanNum_ <= 0)
                    {
                            returnHomeMode = true;
                            // A non-null placeholder with humanNum_ at or below 0 makes stopCheck
                            // skip stop cells, so the vehicle does not stop again on its way out.
                            humanInfo = new int[1][];
                            for(int i = 0;i<humanInfo.Length;i++){
                              humanInfo[i] = new int[1];
                            }
                            scriptState_ = STATE_RESTART;
                    }
                }
            }
            else if (scriptState_ == STATE_RESTART)
            {
                animeCount_.setInterval(4);
                animeCount_.count();
                // From 0, speed reaches maxSpeed on the 8th frame, and the state returns to
                // STATE_NORMAL; no collision check runs while restarting.
                nowSpeed += maxSpeed/8;
                if (maxSpeed <= nowSpeed)
                {
                    nowSpeed = maxSpeed;
                    scriptState_ = STATE_NORMAL;
                }

                int restartSpeed = nowSpeed;
                if (moveAngle == AppData.ANGLE_DOWN) {
                    restartSpeed *= -1;
                }
                
                posx += restartSpeed;
                posy -= restartSpeed/2;

                //マップ外に出たかチェック
                if (!isFadeOut() && stopCheck(mapMana))
                {
                    startFadeOut();
                }
                if (isFadeOut())
                {
                    fadeFrame_++;
                    // A fade started while restarting ends on its 6th frame.
                    if (fadeFrame_ > 5)
                    {
                        return true;
                    }
                }
            }
            else if (scriptState_ == STATE_COL_BREAKE)
            {
                //ブレーキ減速
                animeCount_.setInterval(4);
                animeCount_.count();
                // From the 8192 that colCheck set, the speed drops to 6144, 4096, 2048 and then 0,
                // when the state turns to STATE_RESTART.
                nowSpeed -= maxSpeed/4;
                if (nowSpeed <= 0)
                {
                    nowSpeed = 0;
    
                    scriptState_ = STATE_RESTART;
                }
                int speedC = nowSpeed;

                if (moveAngle == AppData.ANGLE_DOWN) {
                    speedC *= -1;
                }

                //衝突チェック
                if (colCheck(mapMana, speedC)) {
                    // Each further hit resets nowSpeed to maxSpeed, so a vehicle that stays
                    // blocked stays braking in place.
                    scriptState_ = STATE_COL_BREAKE;
                }else{
                    posx += speedC;
                    posy -= speedC/2;
                }
            }

        }
        catch(Exception e){
            if (AppData.DEBUG_PRINT) {
                Log.println("err state=" + scriptState_);
                Log.println(e);
            }
        }

        return false;
    }

    /// <summary>
    /// angle -1 draws the whole frame, ANGLE_TOP only its upper half, and ANGLE_DOWN only its lower
    /// half placed h / 2 lower.
    /// </summary>
    public void draw(Graphics g,int angle)
    {
        AppData appData = AppData.getInstance();
        MyCanvas canvas = MyCanvas.getInstance();

        MySprite sp = null;

        // The limit is the last frame index, 1 in every row, and the pass count picks the frame.
        animeCount_.autoResetPassCount(vehicleDrawInfo[drawInfoType_].Length-1);
        int imgID = 0;
        int yAdd = 0;
        if (type == TYPE_TRAIN)
        {
            imgID = vehicleDrawInfo[drawInfoType_][animeCount_.getPassCount()].imageID;
            // The second frame of IMG_TRAIN_3 is drawn 1 px lower.
            if (IMG_TRAIN_3 == imgID && animeCount_.getPassCount() == 1)
            {
                yAdd = 1;
            }
        }
        if (type == TYPE_CAR)
        {

            // Cars bob by the frame index, 0 or 1 px.
            imgID = Lv_;
            yAdd = animeCount_.getPassCount();
        }
        sp = vehicleDrawInfo[drawInfoType_][animeCount_.getPassCount()];

        // While fading, additive drawing uses an alpha eased from 255 toward 0 over 20 frames by
        // fadeFrame_; the render mode is restored afterwards.
        if (isFadeOut())
        {
            int alpha = Graph.easing(255, 0, 20, fadeFrame_, -100);
            g.setRenderMode(Graphics.OP_ADD, alpha);
        }

        if (angle == -1)
        {
            canvas.drawImage(g,appData.getVehicleImg(imgID),(posx/4096),(posy/4096)+yAdd,sp.u, sp.v, sp.w, sp.h);
        }
        else if (angle == AppData.ANGLE_TOP)
        {
                        
            canvas.drawImage(g,appData.getVehicleImg(imgID),(posx/4096),(posy/4096)+yAdd,sp.u, sp.v, sp.w, sp.h/2 );
        }
        else if (angle == AppData.ANGLE_DOWN)
        {
                        
            canvas.drawImage(g, appData.getVehicleImg(imgID), (posx / 4096), (posy / 4096) + yAdd + sp.h / 2, sp.u, sp.v + sp.h / 2, sp.w, sp.h / 2);
        }
        
        
        if (isFadeOut())
        {
            g.setRenderMode();
        }
    }

	/// <summary>
	/// Uses the same projection and frame-0 offset as the constructor, so stopPos is where a
	/// vehicle built on that cell would be placed.
	/// </summary>
	private Vector2D getStopPos(int ax, int ay){
        Vector2D result = new Vector2D();
        int x = ax * MapChip2.STEP_X - ay * MapChip2.STEP_X;
        int y = ay * MapChip2.STEP_Y + ax * MapChip2.STEP_Y;
        MySprite sp = vehicleDrawInfo[drawInfoType_][0];
        result.x = (x + sp.x) * 4096;
        result.y = (y + sp.y) * 4096;
        return result;
    }

    private int[] Apos;
    /// <summary>
    /// Called in the normal and restart states. Returns true only when the sprite centre is off the
    /// map or in row 0; a matching stop cell switches the state to STATE_BREAKE but still returns
    /// false.
    /// </summary>
    private  bool stopCheck(FieldMapManager mapMana)
    {
        MySprite sp = null;
        if (Apos == null) {
            Apos = new int[2];
        }

        sp = vehicleDrawInfo[drawInfoType_][0];
        //車両の中心位置が停止位置内ならハズレ判定
        Apos[0] = posx / 4096 + sp.w / 2;
        Apos[1] = posy / 4096 + sp.h / 2;
        AppData.getCellLocation(Apos[0], Apos[1], Apos);
        MapChip2[][] realMap = mapMana.mapData;

        //指定のマス番号を取り出す
        //車両が止まれるIDかどうか
        if (Apos[1] < 0 || realMap.Length-1 < Apos[1])
        {
            return true;
        }
        if (Apos[0] < 0 || realMap[0].Length-1 < Apos[0])
        {
            return true;
        }
        if (Apos[1] <= 0)
        {
            return true;
        }

        // A stop is sought only while passengers remain or none were given, and only on a cell
        // whose stop type matches the vehicle type.
        if (0 < humanNum_ || humanInfo == null)
        {
            int stopInfo = mapMana.getMapChip(Apos[0], Apos[1]).vehicleStopType;
            if ((stopInfo == MapChip2.VEHICLE_STOP_TYPE_TRAIN && type == TYPE_TRAIN)
                || (stopInfo == MapChip2.VEHICLE_STOP_TYPE_CAR && type == TYPE_CAR))
            {

                humanGetOffPos_.setPos(Apos[0], Apos[1]);
                stopPos = getStopPos(Apos[0], Apos[1]);
                scriptState_ = STATE_BREAKE;
            }

        }
        return false;
    }

    /// <summary>
    /// Looks for a same-type, same-direction vehicle ahead (smaller posy when rising, larger when
    /// going down) whose rectangle overlaps this one's after the step. x is shifted left by a third
    /// of the height, and a hit sets nowSpeed to maxSpeed.
    /// </summary>
    private bool colCheck(FieldMapManager mapMana, int speed){

        //自分より前にいる車両から


        for (int i = 0; i < mapMana.trains_.Count; i++)
        {
            if (!mapMana.trains_[i].Equals(this)) {
                Vehicle target = (Vehicle)mapMana.trains_[i];
                if (type == target.type
                    && moveAngle == target.moveAngle) {

                    //前方にいるかチェック
                    if((moveAngle == AppData.ANGLE_TOP && target.posy < posy)
                        ||(moveAngle == AppData.ANGLE_DOWN && target.posy > posy)){

                    MySprite sp = null;
                    MySprite spTar = null;
                    sp = vehicleDrawInfo[drawInfoType_][0];
                    spTar = vehicleDrawInfo[target.drawInfoType_][0];

                    // This vehicle is tested at its next position, the target at its current one.
                    int x = (posx + speed) / 4096;
                    int y = (posy - (speed / 2)) / 4096;

                    if (AppData.checkHitRect(
                            x - getObjHeight() / 3,
                            y,
                            sp.w,
                            sp.h, 
                            target.posx / 4096,
                            target.posy / 4096,
                            spTar.w,
                            spTar.h
                        ))
                    {
                        nowSpeed = maxSpeed;
                        return true;
                    }

                    }
                }
            }
        }

        return false;

    }

    private  bool isFadeOut()
    {
        return 0 <= fadeFrame_;
    }
    private  void startFadeOut()
    {
        fadeFrame_ = 0;
    }


	/// <summary>
	/// Writes 16 ints in a fixed order, then the passenger row count and each row; load reads the
	/// same order. A null humanInfo is written as count 0.
	/// </summary>
	public void save(DataOutputStream output){
		MyConnection.writeIntToSp(output,drawInfoType_);
		MyConnection.writeIntToSp(output,type);
		MyConnection.writeIntToSp(output,Lv_);
		MyConnection.writeIntToSp(output,posx);
		MyConnection.writeIntToSp(output,posy);
		MyConnection.writeIntToSp(output,nowSpeed);
		MyConnection.writeIntToSp(output,maxSpeed);
		MyConnection.writeIntToSp(output,moveAngle);
		MyConnection.writeIntToSp(output,humanNum_);
		MyConnection.writeIntToSp(output,humanWait);
		MyConnection.writeIntToSp(output,trainStopTime_);
		MyConnection.writeIntToSp(output,humanGetOffPos_.x);
		MyConnection.writeIntToSp(output,humanGetOffPos_.y);
		MyConnection.writeIntToSp(output,stopPos.x);
		MyConnection.writeIntToSp(output,stopPos.y);
		MyConnection.writeIntToSp(output,scriptState_);
		if (humanInfo != null) {
			MyConnection.writeIntToSp(output,humanInfo.Length);
			for (int i = 0; i < humanInfo.Length; i++) {
				MyConnection.writeIntArrayToSp(output,humanInfo[i]);
			}
		} else {
			MyConnection.writeIntToSp(output,0);
		}
	}

	public static Vehicle load(DataInputStream input){
        Vehicle v = new Vehicle();
		v.drawInfoType_ = MyConnection.readIntFromSp(input);
		v.type = MyConnection.readIntFromSp(input);
		v.Lv_ = MyConnection.readIntFromSp(input);
		v.posx = MyConnection.readIntFromSp(input);
		v.posy = MyConnection.readIntFromSp(input);
		v.nowSpeed = MyConnection.readIntFromSp(input);
		v.maxSpeed = MyConnection.readIntFromSp(input);
		v.moveAngle = MyConnection.readIntFromSp(input);
		v.humanNum_ = MyConnection.readIntFromSp(input);
		v.humanWait = MyConnection.readIntFromSp(input);
		v.trainStopTime_ = MyConnection.readIntFromSp(input);
		v.humanGetOffPos_ = new Vector2D();
		v.humanGetOffPos_.x = MyConnection.readIntFromSp(input);
		v.humanGetOffPos_.y = MyConnection.readIntFromSp(input);
		v.stopPos = new Vector2D();
		v.stopPos.x = MyConnection.readIntFromSp(input);
		v.stopPos.y = MyConnection.readIntFromSp(input);
		v.scriptState_ = MyConnection.readIntFromSp(input);
		// A count of 0 leaves humanInfo null, so an empty array comes back as null.
		int len = MyConnection.readIntFromSp(input);
		if (0 < len) {
			v.humanInfo = new int[len][];
			for (int i = 0; i < v.humanInfo.Length; i++) {
				v.humanInfo[i] = MyConnection.readIntArrayFromSp(input);
			}
		}
        return v;
    }
}
}
