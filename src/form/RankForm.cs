/*
 * Shows the high-score screen as a form with two states. The top page shows the player's name, the
 * local high score and a small animation. The detail page lists thirteen scoring items with the
 * points each earns. The state is fixed when the form is built: choosing the detail entry on the
 * top page pushes a second RankForm in the detail state, and the back soft label pops the current
 * one. Each update redraws all forms, advances the animation counter and handles keys for the
 * current page, while draw picks the matching page. select_ and scrollValue_ are shared by the key
 * handling, the drawing and the touch value accessors.
 */
using mySystem.ui;
using appli.resource;
using form;
using appli.surface;
using appli.script;
using mySystem.surface;
  
namespace form {
public class RankForm : MyFormBase {

  /// <summary>
  /// Counts updates; drawTopPage divides it by 10 and takes it modulo 2, so updates 0–9 show the
  /// first sprite frame and 10–19 the second.
  /// </summary>
  int frame_;
  int page_;//階層　0:トップ画面、１:店名、２:発展度合い
  /// <summary>
  /// On the detail page this is an absolute row index from 0 to 12, not a position on screen.
  /// </summary>
  int select_;//選択項目

  /// <summary>
  /// Index of the first of the four visible detail rows; updateDetail keeps select_ between
  /// scrollValue_ and scrollValue_+3.
  /// </summary>
  int scrollValue_;
  /// <summary>
  /// 0 for the top page, 1 for the detail page; it also indexes softLabels_.
  /// </summary>
  int state_;

  public RankForm():this(0)
{}
  /// <summary>
  /// The parameterless constructor opens the top page; updateTopPage creates the detail instance
  /// with state 1.
  /// </summary>
  public RankForm(int state)
: base(AppData.FORMID_RANK)
  {
    state_ = state;
  }
  //ステート
  static readonly int STATE_TOP    =0;
  static readonly int STATE_DETAIL =1;

  //ソフトラベル
  static readonly int[][] softLabels_={
    new int[]{AppData.SOFT_NONE     ,AppData.SOFT_MODORU},
    new int[]{AppData.SOFT_NONE     ,AppData.SOFT_MODORU}
  };


  public string toString() {
    return "RankForm:"+state_;
  }
  /// <summary>
  /// Soft labels are taken from softLabels_[state_], so state_ must already be 0 or 1 when the form
  /// is initialised.
  /// </summary>
  public override bool init() {
    base.init();
    setSoftLabel();
    return true;
  }

  public override bool update() {
    base.update();
    formMan_.drawAllForms();
    // The modulo wraps the counter to 0 when it reaches int.MaxValue, so it never overflows to a
    // negative value.
    frame_=(frame_+1)%int.MaxValue;
    if(state_==STATE_TOP){
      return updateTopPage();
    }
    else if(state_==STATE_DETAIL){
      return updateDetail();
    }
    return true;
  }

  public override void draw(Graphics g) {
    base.draw(g);

    //描画位置を調整する
    int ax=0,ay=0;
    ax+=(view_.getGameWidth()-240)/2;
    ay+=(view_.getGameHeight()-240)/2;
    try{
      _draw(g);
    }
    finally{
    }
  }
  ///内部描画処理です
  private void _draw(Graphics g){
    if(state_==STATE_TOP){
      drawTopPage(g);
    }
    else if(state_==STATE_DETAIL){
      drawDetail(g);
    }
  }
///////////////////////////////////
  private bool updateTopPage(){
    if (canvas_.checkKeyPulse(MyCanvas.KEY_SELECT)) {
      // Opens the detail page as a new form on top, leaving this one beneath it for pop to return
      // to.
      return push(new RankForm(STATE_DETAIL));
    }
    if(apdat_.isPushSoftLabel(AppData.SOFT_MODORU)) {
      return pop();
    }
    return true;
  }
  void drawTopPage(Graphics g) {
    Font pf=g.getFont();
    long high=apdat_.getNetHighscore();
    long localHigh=apdat_.getLocalHighscore();
    // The first two values of the returned array are the inner origin of the 200x190 window, and
    // every position below is relative to them.
    int[]     posi = AppData.drawWindow(g,-1,LT("最高得分"), 200, 190, 0, null);
    int ax=posi[0],ay=posi[1];
    int dy;
    dy=29;
    g.setColor(Graphics.getColorOfRGB(60, 100, 200));
    g.drawString("游戏点数记录", ax+100, ay+dy, Graphics.ANCHOR_CENTER);

    // Source rectangles in the common image, as x, y, width and height, for the two animation
    // frames.
    int[][] imgxywh={
      new int[]{ 60,123,13,20},
      new int[]{ 73,119,17,24}
    };
    dy=47;
    g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_HAPPY_BACK], ax+100-90, ay+dy);
    gc_.drawImage(g, apdat_.getMapImg(21), ax+(200-MapChip2.CHIP_SIZE_W)/2, ay+10+dy);
    int frame =(frame_/10)%2;
    int imgx =imgxywh[frame][0];
    int imgy =imgxywh[frame][1];
    int imgw =imgxywh[frame][2];
    int imgh =imgxywh[frame][3];
    for(int i=0;i<2;i++){
      // Each sprite is centred on x 35 or 165 and its bottom sits on y 107, so both frames stand
      // on the same line despite their different heights.
      g.drawImage(apdat_.commonImgMana_[AppData.COMMON_IMG_COMMON], ax+ 35+i*130-imgw/2, ay+107-imgh, imgx, imgy, imgw, imgh);
    }
    string playerName=apdat_.systemSettingString_[AppData.SYSTEMSTR_HIGHSCORE_NAME];
    dy=132;
    g.setColor(0, 0, 60);
    g.drawString(playerName, ax+100, ay+dy, Graphics.ANCHOR_CENTER);
    dy=150;
    g.setColor(60, 100, 200);
    g.drawString("最高得分", ax+100-70, ay+dy);
    string scoreText=UNI("P",localHigh);
    g.setColor(200, 100, 60);
    g.drawString(scoreText, ax+200-30, ay+dy,Graphics.ANCHOR_RIGHT);

    dy=170;
    int x=ax+100-53;
    int y=ay+dy-1;
    // The cursor bar is drawn only when select_ is 1, the value carried by this entry's touch tag.
    if(select_==1){
      g.setColor(MyCanvas.DEFAULT_CURSOR_COLOR);
      g.fillRect(x, y, 106, 16);
    }
    g.setColor(30, 30, 30);
    g.drawString("最高得分详情", ax+100, ay+dy, Graphics.ANCHOR_CENTER);
    GameView.addTouch(g, 3, x,y,106,16,AppData.TOUCH_SELECT|1, TouchOption.create(TouchOption.FLAG_TOUCH_F_RECT).margin(30, 30, 5, 10));
    
  }
///////////////////////////////////
  private bool updateDetail(){
    // Thirteen rows, matching the length of the val and valPoint arrays in drawDetail.
    int listmax=13;
    int listnum=listmax;
    if(0<listnum){
      if(canvas_.checkKeyRepeat(MyCanvas.KEY_UP)) {
        // Adding listnum before subtracting wraps from 0 to 12 without a negative remainder.
        select_=(select_+listnum-1)%listnum;
        if(3<listnum){
          if(select_<scrollValue_){
            scrollValue_--;
          }
          if(select_==listnum-1){
            // After wrapping to the last row, the view shows the last four rows: scrollValue_ 9
            // covers rows 9 to 12.
            scrollValue_=listnum-4;
          }
        }
        if(select_==0){
          scrollValue_=0;
        }
      }
      else if(canvas_.checkKeyRepeat(MyCanvas.KEY_DOWN)) {
        select_=(select_+1)%listnum;
        // The view scrolls by one when the selection passes the fourth visible row. For example,
        // with scrollValue_ 0, moving select_ to 4 gives scrollValue_ 1.
        if(3<listnum&&scrollValue_+4-1< select_){
          scrollValue_++;
        }
        if(select_==0){
          // Wrapping from row 12 to row 0 jumps the view back to the top.
          scrollValue_=0;
        }
      }
    }
    if(apdat_.isPushSoftLabel(AppData.SOFT_MODORU)) {
      return pop();
    }
    return true;
  }
  private void drawDetail(Graphics g){
    Font pf=g.getFont();
    long high=apdat_.getNetHighscore();
    long localHigh=apdat_.getLocalHighscore();
    int[] posi = AppData.drawWindow(g,-1,LT("最高得分详情"), 228, 191, 0, null);
    int ax=posi[0],ay=posi[1];
    AppData.drawBox(g, ax+10, ay+39, 207, 144);
    int y=24;
    g.setColor(MyCanvas.DEFAULT_COLOR_BLUE);
    g.drawString(apdat_.systemSettingString_[AppData.SYSTEMSTR_PLAY_NAME], ax+17, ay+y);
    g.setColor(200, 100, 60);
    g.drawString(MyCanvas.commaSeparate(apdat_.getPlayHighscore())+"P", ax+228-17, ay+y,Graphics.ANCHOR_RIGHT);
    
    
    
    // The row labels come from one comma-separated string, which must have at least as many
    // entries as valPoint has rows.
    string[] str=MyCanvas.split( AppData.STRTBL[ AppData.STR_PLAYPOINT_DETAIL], ",");
    string title= AppData.STRTBL[ AppData.STR_MISYUTOKU];
    int titleBonus=0;
    int menjyo=apdat_.playPoint[AppData.PLAY_POINT_TITLE_ALL_OK];
    if(menjyo!=0){
      // menjyo/48+1 is the number of years shown, and the bonus is 21 minus that, floored at 0.
      // For menjyo 96 the title reads 3 years, titleBonus is 18 and the row is worth 18,000,000
      // points.
      titleBonus=(21-(menjyo/48+1));
      if(titleBonus<0)titleBonus=0;
      title=(menjyo/48+1)+ AppData.STRTBL[ AppData.STR_NEN_SYUTOKU];
    }
    // val, str and valPoint share one index, so each row shows a label, a value and the points
    // that value earns.
    string[] val={
      title
      ,MyCanvas.commaSeparate(apdat_.playPointMaxMoney)+ AppData.STRTBL[ AppData.STR_S_YEN]
      ,apdat_.playPoint[AppData.PLAY_POINT_MAX_GUEST]+ AppData.STRTBL[ AppData.STR_S_NIN]
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_PANEL_NUM]+ " /"+apdat_.panelEventList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_TOUR_NUM]+ " /"+apdat_.tourList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_DISH]+ " /"+apdat_.hotelList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_WORK]+ " /"+apdat_.workList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_FISH_NUM]+ " /"+apdat_.defFishData.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_HARVEST]+ " /"+(PanelData.harvestNameList.Length-2)
      ,apdat_.playPoint[AppData.PLAY_POINT_OPNE_SERVICE]+ " /"+apdat_.officeList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_RESEARCH]+ " /"+apdat_.researchList.Length
      ,apdat_.playPoint[AppData.PLAY_POINT_FISH_NUM] + " 只"
      ,apdat_.playPoint[AppData.PLAY_POINT_MAX_FISH_SIZE] + " cm"
    };
    // Each multiplier turns a recorded count into points. For example, 5 opened tours give 50,000
    // P, while the maximum money is divided by 1000.
    long[] valPoint={
      titleBonus*1000000
      ,apdat_.playPointMaxMoney /1000
      ,apdat_.playPoint[AppData.PLAY_POINT_MAX_GUEST]*100
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_PANEL_NUM]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_TOUR_NUM]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_DISH]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_WORK]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_FISH_NUM]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_HARVEST]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPNE_SERVICE]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_OPEN_RESEARCH]*10000
      ,apdat_.playPoint[AppData.PLAY_POINT_FISH_NUM]*1000
      ,apdat_.playPoint[AppData.PLAY_POINT_MAX_FISH_SIZE] * 2000
    };
    
    int c=scrollValue_;
    int all=valPoint.Length;
    if(c<0)c=0;
    int vmax=4;
    // With three or fewer rows nothing scrolls, so the bar is drawn with a total of zero and one
    // visible item.
    if(all-3<=0){
      c=0;
      all=0;
      vmax=1;
    }
    AppData.drawVerticalScroll(g, ax+220, ay+40, 5, 145, c, all, vmax);
    
    // Position of the cursor among the four visible rows; it stays 0 if select_ lies outside the
    // window.
    int selNumTmp=0;
    if(scrollValue_==select_)selNumTmp=0;
    if(scrollValue_+1==select_)selNumTmp=1;
    if(scrollValue_+2==select_)selNumTmp=2;
    if(scrollValue_+3==select_)selNumTmp=3;
    
    int fh=36;
    //アクティブ部分
    g.setColor(MyCanvas.DEFAULT_CURSOR_COLOR);
    g.fillRect(ax+14, ay+42+selNumTmp*fh, 199, 31);
    //線
    gc_.setColor(g, 182, 233, 255);
    // Three separators divide the four rows, which are spaced fh pixels apart.
    for(int i=0;i<3;i++){
      g.drawLine(ax+10, ay+75+i*fh, ax+216, ay+75+i*fh);
    }
    int j=0;
    // Draws up to four rows starting at scrollValue_ and skips indexes past the end. j is the row
    // on screen, while i is the absolute index carried in the touch tag.
    for(int i=scrollValue_;i<scrollValue_+4;i++){
      if(i<valPoint.Length){
        g.setColor(MyCanvas.DEFAULT_COLOR_BLUE);
        g.drawString(str[i], ax+17, ay+ 45+j*fh);
        g.drawString(val[i], ax+200,ay+45+j*fh, Graphics.ANCHOR_RIGHT);
        g.drawString("→",ax+63, ay+ 60+j*fh);
        g.setColor(200, 100, 60);
        g.drawString(MyCanvas.commaSeparate(valPoint[i])+" P", ax+200, ay+49+11+j*fh, Graphics.ANCHOR_RIGHT);
        GameView.addTouch(g, 11, ax+14,  ay+42+j*fh, 199, 31, AppData.TOUCH_SELECT|i);
        j++;
      }
    }
  }

  public override bool resume() {
    base.resume();
    return true;
  }
  public override bool finish() {
    base.finish();
    return true;
  }

  //変数変更時に行う処理
  void changeState(int state) {
    state_=state;
    setSoftLabel();
  }
  void setSoftLabel() {
    // state_ must index softLabels_, so only 0 and 1 are valid. Each pair holds the left and right
    // label ids, which are looked up in AppData.softLabels_.
    int[] l=softLabels_[state_];
    if(l==null)return;
    int left=l[0];
    int right=l[1];
    setSoftLabel(AppData.softLabels_[left],AppData.softLabels_[right]);
  }


  public override int getTouchValue(int type, int index) {
    // Only the TOUCH_ALL bits of type choose the case. Selection maps to select_, the list to
    // scrollValue_, and every other type goes to the base form.
    type&=AppData.TOUCH_ALL;
    switch(type) {
    case AppData.TOUCH_SELECT:
      return select_;
    case AppData.TOUCH_LIST:
      return scrollValue_;
    default:
      return base.getTouchValue(type,index);
    }
  }
  public override void setTouchValue(int type, int value) {
    // Mirrors getTouchValue and writes the value into the same fields it reads.
    type&=AppData.TOUCH_ALL;
    switch(type) {
    case AppData.TOUCH_SELECT:
      select_=value;
      break;
    case AppData.TOUCH_LIST:
      scrollValue_=value;
      break;
    default:
      base.setTouchValue(type,value);
      break;
    }
  }
}
}
