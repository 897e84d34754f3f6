/*
 * Sets up and lays out the game screen's two surfaces: the game view and the on-screen game pad.
 * setup() builds the single instance, records whether the screen is wide, loads both surfaces'
 * data from system.dat and registers them with the canvas. adjustSurfaceLayout() must run after
 * setup, because it reads the static view_ and gpad_ fields that setup fills. It sizes the view
 * and the pad from the app's scale ratio and the pad mode. draw() and drawComponents() then paint
 * over those surfaces each frame.
 */
using System;
using mySystem.util;
using mySystem.ui;
using mySystem.surface;
using mySystem.io;
using appli.resource;
using form;

namespace appli.surface {
public class SurfaceManager : SurfaceManagerBase {

    protected static SurfaceManager instance_;
    public static GameView view_;
    public static GamePad gpad_;
    protected bool wide_;

    private SurfaceManager() {
	}

	/// <summary>
	/// Calls after the first do nothing. A failed load leaves instance_ null, so a later call
	/// starts over.
	/// </summary>
	public static void setup() {
		if(instance_ != null){ return;}

		instance_ = new SurfaceManager();
		var app = bririlin.unity.ui.IApplication.getCurrentApp();
		var sw=app.getWidth();
		var sh=app.getHeight();
		// wide_ means "width greater than height" for a normal app, and the reverse when isSide()
		// is true. The same test appears again in adjustSurfaceLayout.
		if(!app.isSide()) {
			instance_.wide_ = sw > sh;
		} else {
			instance_.wide_ = sw < sh;
		}
		var can = MyCanvas.getInstance();
		can.setSurfaceManager(instance_);
		JarInflater jif = null;
		try {
			jif = new JarInflater(Storage.read(Storage.MEDIA_RESOURCE, false, "system.dat"));
			GameView.load(jif);
			GamePad.load(jif);
		}
		catch(System.Exception) {
			// Clears the half-built instance before rethrowing, so the guard at the top does not
			// block a retry. The finally block still closes the inflater.
			instance_ = null;
			throw;
		}
		finally {
			if(jif != null) {
				jif.close();
			}
			jif = null;
		}
		// Puts view_ first and gpad_ second in surfaceList_, and fills the static fields that the
		// other methods read.
		instance_.surfaceList_.Add(view_ = GameView.getInstance());
		instance_.surfaceList_.Add(gpad_ = GamePad.getInstance());
	}

	/// <summary>サーフェスサイズを変更</summary>
	public override void adjustSurfaceLayout() {
		var ap = AppData.getInstance();
		var can = MyCanvas.getInstance();
		var tem = TouchEffectManager.getInstance();
		var fman = FormManager.getInstance();
		var gform = fman.getForm(0);

		// Sizes are captured before any change so the end of the method can tell whether either
		// surface was resized.
		bool wasOverlap = gpad_.getHeight() == 0;
		var app = bririlin.unity.ui.IApplication.getCurrentApp();
		int sw=app.getWidth();
		int sh=app.getHeight();
		int w = can.getWidth2();
		int h = can.getHeight2();
		// Swaps both the screen and canvas sizes when the current orientation no longer matches
		// wide_ from setup. w and h are read again from the canvas further down, so only sw and sh
		// keep the swap.
		if((!wide_ && (!app.isSide() ? sw>sh : sw<sh)) || (wide_ && (!app.isSide() ? sw<sh : sw>sh))) {
			int tmp = sw;
			sw = sh;
			sh = tmp;
			tmp = w;
			w = h;
			h = tmp;
		}
		var scale = app.getScaleRatio();
		//240x320基準に変更
		var ratio = 240 * scale / 100;
		// The pad scale keeps 240x320 proportions. For example, scale 200 gives ratio 480, and the
		// pad ratio is 480*100/320 = 150.
		var wid = 320;
		view_.setScaleRatio(scale);
		gpad_.setScaleRatio(ratio*100/wid);

		int bw = view_.getWidth(), bh = view_.getHeight();
		int sbw = gpad_.getWidth(), sbh = gpad_.getHeight();
		// view size
		int vratio = view_.getScaleRatio(), gratio = gpad_.getScaleRatio();
		view_.setSize(240 * vratio / 100, 240 * vratio / 100);
		gpad_.setSize(view_.getWidth(), h);


		// calc button height
		int hFull = GamePad.SIZE_FULL * gratio / 100;
		int hPlain = GamePad.SIZE_PLAIN * gratio / 100;
		var subh = sh - view_.getHeight();
		var padMode = gpad_.getMode();
		int hPlainMin = GamePad.SIZE_PLAIN_MIN * gratio / 100;
		int currentPadHeight = 0;
		// A full pad uses its fixed scaled height. A plain pad is capped by the space left under
		// the square view. Any other mode gets 0.
		if(padMode == GamePad.MODE_FULL) {
			currentPadHeight = hFull;
		} else if(padMode == GamePad.MODE_PLAIN) {
			currentPadHeight = subh < hPlain ? subh : hPlain;
		}
		gpad_.setHeight(currentPadHeight);

		w = can.getWidth2();
		h = can.getHeight2();

		// In overlap mode the view covers the whole canvas and the pad overlays it.
		if(padMode == GamePad.MODE_OVERLAP) {
			view_.setSize(w, h);
			view_.setLocation(0, 0);
		} else {
			// The view sits just above the pad band. For example, with vratio 100, h 800 and pad
			// 150, the height 650 is capped to 310 outside the game form, and y = 800 - (310 +
			// 150) = 340.
			int vSize = 310 * vratio / 100;
			view_.setHeight(h - currentPadHeight);
			if(gform.getId() != AppData.FORMID_GAME && view_.getHeight() > vSize) {
				// 6インチ最大サイズ対応
				view_.setHeight(vSize);
			}
			view_.setLocation((w - view_.getWidth())/2, h - (view_.getHeight() + currentPadHeight));
		}
		gpad_.setSize(w, h);
		gpad_.setLocation((w - gpad_.getWidth())/2, 0);

		// <仕様> 横長のサイズで出力した時は位置調整する。
		if(view_.getY() < 0) {
			view_.setLocation(view_.getX(), 0);
		}

		// Padのサイズが変わると押下判定領域が変化してしまうので
		// タッチエフェクトから外す。
		if(sbw != gpad_.getWidth() || sbh != gpad_.getHeight()) {
			tem.removeSurface(gpad_);
		}
		if(bw != view_.getWidth() || bh != view_.getHeight()) {
			tem.removeSurface(view_);
		}
	}

	/// <summary>背景を描画</summary>
	/// <param name="g">Graphics</param>
	public override void draw(Graphics g) {
		var can = MyCanvas.getInstance();
		var tem = TouchEffectManager.getInstance();
		g.setColor(0,0,0);
		// Paints a 2-unit black strip across the 240-unit width just above the side soft area. The
		// surfaces are drawn after it, then touch effects are drawn on top and advanced one frame.
		g.fillRect(0f,view_.getGameHeight()-view_.getSideSoftHeight()-1,240f,2f);
		base.draw(g);
		tem.draw(g);
		tem.frame();
	}

	/// <summary>全コンポーネントを描画</summary>
	/// <param name="g">Graphics</param>
	public override void drawComponents(Graphics g) {
		var fMan = FormManager.getInstance();
		// Component outlines appear only when the pad's touch-range display is on, either surface
		// is touched, and the form manager is not paused.
		if(gpad_.visibleTouchRange_){
			if(gpad_.isTouch() || view_.isTouch()){
				if(!fMan.isPause()) {
					base.drawComponents(g);
				}
			}
		}
	}
}
}
