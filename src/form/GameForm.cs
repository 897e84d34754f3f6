/*
 * Runs the in-game map screen. Each update runs one or more steps of the field map and saves the
 * game when the map asks for it. It switches to another form when main() returns a number other
 * than this form's id. Touch input goes to exactly one target, in this order: an open event
 * window, then AppData while an in-process step runs, then the fishing area, then the map.
 */
namespace form {
using System;
using mySystem.ui;
using bririlin.unity.ui;
using mySystem.surface;
using mySystem.io;
using mySystem.resource;
using mySystem.util;
using form;
using mySystem.res;
using appli.resource;
using appli.surface;
using mySystem.common;
/// <summary>
/// ゲーム画面<br>
/// Game screen
/// </summary>
public class GameForm : MyFormBase {
	AppData ap_;
	public GameForm() : base(AppData.FORMID_GAME) 
	{
	}
	public override bool init() {
		base.init();
		// ap_ is assigned here, so the other methods must not run before init.
		ap_ = AppData.getInstance();
		//BGM start
		ap_.sndManager.playBgm(AppData.BGM_MAP, true);
		ap_.updatePlayPoint();
		return true;
	}
	public override bool update() {
		base.update();
		// main's result is compared with id_; any other value is used as an index into gc_.forms_
		// to pick the next form.
		int next = main(0);
		if(next != id_) {
			formMan_.changeCurrentForm(gc_.forms_[next]);
		}
		return true;
	}
	public int main(int count) {
		if(Config.DEBUG && AppData.DEBUG_INFO && gc_.getKeyD(MyCanvas.KEY_0)) {
			push(new DebugForm());
		}
		// Sets how many map steps run this frame: 1 normally, 2 when the game speed setting is 1,
		// and with the debug key 4 held 20, or 400 if key 5 is also held.
		int cnt = 1;
		//game speed
		if(ap_.systemSettingInfo_[AppData.SYSTEM_GAME_SPEED] == 1) {
			cnt = 2;
		}
		//debug fast
		if(Config.DEBUG_FAST && gc_.checkKeyState(MyCanvas.KEY_4)) {
			cnt = 20;
			if(gc_.checkKeyState(MyCanvas.KEY_5)) {
				cnt *= 20;
			}
		}
		//main loop
		FieldMapManager map = ap_.fieldMapMana;
		for(int i=0;i<cnt;i++) {
			// Each step gets its index, so process can tell the first step of a frame (i == 0)
			// from the extra ones.
			map.process(i);
		}
		//auto save
		if(map.autoSave_) {
			// The flag is checked once, after all steps, so one save covers any number of requests
			// made during this frame. Clearing it stops a repeat save next frame.
			apdat_.saveGame(true);
			map.autoSave_ = false;
		}
		return getMyNum();
	}
	public override void draw(Graphics g) {
		base.draw(g);
		draw(g, 0);
	}
	public void draw(Graphics g, int frameCount) {
		ap_.fieldMapMana.drawMap(g);
	}
	public override bool finish() {
		return true;
	}
	public override bool resume() {
		if(ap_.sndManager != null) {
			ap_.sndManager.replay(SoundManager.SOUND_BGM);
		}
		return true;
	}
	public override int getTouchValue(int type, int index) {
		// The first open event window takes every read. A running in-process step other than INIT
		// or END comes next. Otherwise the fishing area answers while fishing, unless it is in its
		// menu, and the map answers in all other cases.
		if(ap_.subEvent.Count > 0) {
			return ((EventWindow)ap_.subEvent[0]).getTouchValue(type, index);
		}
		if(ap_.inProExeNum_ != AppData.IN_PROCESS_INIT && ap_.inProExeNum_ != AppData.IN_PROCESS_END) {
			return ap_.getTouchValue(type, index);
		}
		var map = ap_.fieldMapMana;
		if(map.proExeNum_ == FieldMapManager.PRO_FISHING || map.updataFishingArea) {
			if(map.fishArea_ != null && map.fishArea_.proExeNum_ != FishAreaManager.PRO_MENU) {
				if(ap_.subEvent.Count <= 0 || map.updataFishingArea) {
					return map.fishArea_.getTouchValue(type, index);
				}
			}
		}
		return map.getTouchValue(type, index);
	}
	public override void setTouchValue(int type, int value) {
		if(ap_.subEvent.Count > 0) {
			((EventWindow)ap_.subEvent[0]).setTouchValue(type, value);
			return;
		}
		// Unlike reads, AppData also gets writes while its fishing history or picture book menu is
		// open, and there is no return here, so the map below still gets the value.
		if((ap_.inProExeNum_ != AppData.IN_PROCESS_INIT && ap_.inProExeNum_ != AppData.IN_PROCESS_END)
		   || ap_.menuExeNum_ == AppData.MENU_INFO_FISHING_HISTORY
		   || ap_.menuExeNum_ == AppData.MENU_INFO_PICTURE_BOOK) {
			ap_.setTouchValue(type, value);
		}
		FieldMapManager map = ap_.fieldMapMana;
		if(map.selectMapCommand_ != null
		   && map.selectMapChipExeNum_ == FieldMapManager.SELECT_MAP_CHIP_SELECT) {
			map.setTouchValue(type, value);
		} else if(map.proExeNum_ == FieldMapManager.PRO_FISHING || map.updataFishingArea) {
			if(map.fishArea_ != null && map.fishArea_.proExeNum_ != FishAreaManager.PRO_MENU) {
				if(ap_.subEvent.Count <= 0 || map.updataFishingArea) {
					map.fishArea_.setTouchValue(type, value);
				}
			}
		}
		map.setTouchValue(type, value);
	}
	public override bool onTouchEvent(TouchEvent e) {
		int id = e.component.id;
		int type = e.type;
		int value = e.component.value;
		switch(id) {
		// Camera touches are handled by the map and return false. Every other component returns
		// true.
		case GameView.ID_CAMERA:
			ap_.fieldMapMana.onTouchCamera(type, value, e);
			return false;
		}
		return true;
	}
}
}
