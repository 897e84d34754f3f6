/*
 * A minimal key event holding an action and a key code. getRepeatCount always returns 0, so any
 * check for repeat count zero always passes.
 */
namespace android.view {
public class KeyEvent {
	
	public const int KEYCODE_BACK = 0x00000004;
	public const int KEYCODE_MENU = 0x00000052;
	
	public const int ACTION_DOWN = 0;
	public const int ACTION_UP = 1;

	private int action_;
	private int keyCode_;
	
	public KeyEvent(int action, int keyCode) {
		action_ = action;
		keyCode_ = keyCode;
	}
	
	public int getAction() {
		return action_;
	}
	
	public int getKeyCode() {
		return keyCode_;
	}
	
	public int getRepeatCount() {
		return 0;
	}
}
}//namespace android.view
