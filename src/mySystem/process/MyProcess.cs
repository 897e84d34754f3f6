/*
 * Abstract base for application processes. Subclasses supply main, draw, finish and resume, while
 * the base init fetches the GameView singleton. The class also keeps a process number, -1 unless
 * one is given, and a first-run flag. Key input arriving through setTouchValue is forwarded to the
 * canvas as a bit mask.
 */
using UnityEngine;
using mySystem;
using mySystem.io;
using mySystem.surface;
using mySystem.ui;
using mySystem.util;
using appli.surface;

namespace mySystem.process {
	// 継続アプリケーション
	public abstract class MyProcess : TouchValueAccessor{

		//変数定義
		protected MyCanvas gc_;
		protected GameView view_;
		private bool InitFlag;
		private int MyNum = -1;

		//　メインメソッド
		public abstract int main(int count);

		//　描画メソッド
		public abstract void draw(Graphics g, int frameCount);
			
		//　終了
		public abstract void finish();

		// 再開
		public abstract void resume();

		// 初期化
		public virtual bool init() {
			view_ = GameView.getInstance();
			return true;
		}

		public MyProcess (){
		}

		public MyProcess ( int num ){
			MyNum = num;
		}

		//初回起動判定
		public bool getInitFlag() {
			return InitFlag;
		}

		//初回起動状態設定
		public void setInitFlag(bool b) {
			InitFlag = b;
		}
		//プロセスナンバー取得
		public int getMyNum() {
			return MyNum;
		}
		//プロセスナンバー設定
		public void setMyNum(int i) {
			MyNum = i;
		}

		public void setSoftLabel (string left , string right){
			MyCanvas canvas = MyCanvas.getInstance();
			canvas.setSoftLabel(left, right);
		}

		// 入力取得
		public int getTouchValue(int type, int index) {
			// Keeps only the upper 16 bits of type, so its low half never affects which case is
			// chosen.
			type &= unchecked((int)0xffff0000);
			switch (type) {
			case TouchEvent.KEY:
				return 0;
			}
			return 0;
		}

		// 入力設定
		public void setTouchValue(int type, int value) {
			type &= unchecked((int)0xffff0000);
			switch (type) {
			case TouchEvent.KEY:
				// value is a bit index, so value 3 sends the mask 8 to the canvas. gc_ is not
				// assigned here, so a subclass must set it first.
				gc_.keyClick(1 << value);
				break;
			}
		}

		virtual public bool onTouchEvent(TouchEvent e) {
			return true;
		}
	}
}
