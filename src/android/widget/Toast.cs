/*
 * Queues short text messages on MyCamera, which draws the oldest one on each GUI pass. A toast
 * draws nothing for its first 50 ms and counts as shown until 3000 ms after show() is called. The
 * static show(string) skips that queue and passes the text to a Java class through
 * AndroidJavaClass.
 */
using UnityEngine;
using mySystem.ui;
using mySystem.res;
using java.lang;

namespace android.widget {
public class Toast {
	public const int LENGTH_SHORT = 0;
	public const int LENGTH_LONG = 1;
	
	private static mySystem.ui.Font font_;
	private static GUIStyle guiStyle_;

	private string text_;
	private long showBeingTime_;
	
	public Toast(string text) {
		text_ = text;
	}
	
	/// <summary>
	/// All toasts share these. 12 is not a size index, so Font uses it directly as the pixel size,
	/// and the GUI style uses the same size.
	/// </summary>
	static Toast() {
		font_ = new mySystem.ui.Font();
		font_.setSize(12);
		guiStyle_ = new GUIStyle();
		guiStyle_.fontSize = font_.getSize();
		guiStyle_.normal.textColor = Color.white;
	}
	
	public static Toast makeText(string text) {
		return new Toast(text);
	}
	
	public static void show(string text) {
		using (AndroidJavaClass cls = new AndroidJavaClass("bririlin.android.util.Toast")) {
			cls.CallStatic("show", new object[]{text});
		}
	}

	public void show() {
		showBeingTime_ = java.lang.System.currentTimeMillis();
		MyCamera.addToast(this);
	}

	public void draw() {
		if (java.lang.System.currentTimeMillis() - showBeingTime_ < 50) {
			return;
		}
		bririlin.unity.ui.IApplication app = bririlin.unity.ui.IApplication.getCurrentApp();
		int appWidth = app.getWidth();
		int appHeight = app.getHeight();
		
		int w = 0;
		string[] lines = mySystem.util.StringUtil.split(text_, "\n");
		for (int i = 0;i < lines.Length;++ i) {
			int lineWidth = font_.stringWidth(lines[i]);
			if (lineWidth > w) {
				w = lineWidth;	
			}
		}
		
		// Centres the widest line horizontally and places the box 100 pixels above the bottom of
		// the screen, with 5 pixels of padding on each side.
		int x = appWidth / 2 - w / 2;
		int y = appHeight - 100;
		GUI.Box(new Rect(x - 5, y, w + 10, 40), string.Empty);
		GUI.Label(new Rect(x, y, w, 40), text_, guiStyle_);
	}
	
	public bool isShown() {
		return (java.lang.System.currentTimeMillis() - showBeingTime_) < 3000;
	}
}
}//namespace android.widget
