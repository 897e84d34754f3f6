/*
 * Base MonoBehaviour for the app. A subclass registers itself with init before base.Start, which
 * sets frame pacing, creates the AssetManager and then calls the abstract start. The class also
 * answers screen-size queries and turns the hardware back key into soft-key presses on MyCanvas or
 * the form manager's exit prompt.
 */
using System;
using UnityEngine;
using mySystem.ui;
using mySystem;
using mySystem.io;
using mySystem.util;
using mySystem.res;
using bririlin.unity.form;
using appli.resource;
using android.view;

namespace bririlin.unity.ui
{
public abstract class IApplication : MonoBehaviour
{
	/// <summary>
	/// Null until a subclass calls init; getCurrentApp returns it, and Toast.draw depends on it.
	/// </summary>
	private static IApplication instance_;

	public static readonly int LAUNCH_BROWSER = 1;
	public static readonly int LAUNCH_VERSIONUP = 2;

	private AssetManager assetManager_;

	protected static string platform_;

	protected bool termination_;

	/// <summary>The soft key the back key's down pressed (0: none), released by its up.</summary>
	private int backSoftKey_;

	protected abstract void start();

	protected abstract void main();
	
	public abstract FormManager getFormManager();

	protected void init(IApplication app) {
		instance_ = app;
	}
	
	public static IApplication getCurrentApp() {
		return instance_;
	}
	
	public string getSourceURL() {
		return "http://downloads.example/appli/fishAction/bin";
	}
	
	void Awake() {
		platform_ = SystemInfo.deviceModel;
		Log.println("cpu=" + SystemInfo.processorType);
	}
	
	protected virtual void Start() {
		QualitySettings.vSyncCount = 0;
		// Vsync is turned off so the 20-frames-per-second target takes effect, and the screen is
		// kept awake.
		Application.targetFrameRate = 20;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		assetManager_ = new AssetManager();
		
		start();
	}
	
	void Update() {
		MyCanvas gc = MyCanvas.getInstance();
	}
	
	public void launch(int target, string[] args) {
		if (target == IApplication.LAUNCH_BROWSER) {
			Application.OpenURL(args[0]);
		} else if (target == IApplication.LAUNCH_VERSIONUP) {
		}
	}

	public void terminate() {
		// Prevents quitting twice; once this flag is set, dispatchKeyEvent also ignores the back
		// key.
		if (termination_) {
			return;
		}
		termination_ = true;
		
		Application.Quit();
	}

	public AssetManager getAssets() {
		return assetManager_;
	}
	
	public static string getProperty(string key) {
		// Ignores the key and always returns the device model recorded in Awake.
		return platform_;
	}
	
	public int getScaleRatio() {
		int w = Screen.width;
		int h = Screen.height;
		
		int ratio = 0;
		// The shorter screen side as a percentage of 240, so 1080×1920 gives 450.
		if (w < h) {
			ratio = w * 100 / 240;
		} else {
			ratio = h * 100 / 240;
		}
		return ratio;
	}
	
	public bool dispatchKeyEvent(android.view.KeyEvent ev) {
		// A back label on the left soft key takes priority over one on the right. If neither soft
		// key has one, key down opens the termination dialog and key up releases nothing. Every event
		// returns true, so it always counts as handled.
		if (ev.getAction() == KeyEvent.ACTION_DOWN && ev.getRepeatCount() == 0) {
			MyCanvas canvas = MyCanvas.getInstance();
			
			int keyCode = ev.getKeyCode();
			switch (keyCode) {
			case KeyEvent.KEYCODE_BACK:
				if (isTermination()) {
					return true;
				}
				string softLabelL = canvas.getSoftLabelL();
				string softLabelR = canvas.getSoftLabelR();
				if (softLabelL != null) {
					// Either label counts as back: the Chinese text matched exactly, or "Back" in
					// any case.
					if (softLabelL.Equals("返回") || softLabelL.Equals("Back", StringComparison.OrdinalIgnoreCase)) {
						canvas.keyDown(backSoftKey_ = MyCanvas.KEY_SOFT_1);
						break;
					}
				}
				if (softLabelR != null) {
					if (softLabelR.Equals("返回") || softLabelR.Equals("Back", StringComparison.OrdinalIgnoreCase)) {
						canvas.keyDown(backSoftKey_ = MyCanvas.KEY_SOFT_2);
						break;
					}
				}
				if (getFormManager() != null)
					getFormManager().showTerminationDialog();
				break;
			}
			return true;
		} else if (ev.getAction() == KeyEvent.ACTION_UP && ev.getRepeatCount() == 0) {
			MyCanvas canvas = MyCanvas.getInstance();
			
			int keyCode = ev.getKeyCode();
			switch (keyCode) {
			case KeyEvent.KEYCODE_BACK:
				if (isTermination()) {
					return true;
				}
				// The soft key that key down pressed: the labels may have changed since.
				canvas.keyUp(backSoftKey_);
				backSoftKey_ = 0;
				break;
			}
			return true;
		}

		return true;
	}
	
	public bool isTermination() {
		return termination_;
	}
	
	public bool isSide() {
		return false;
	}
	
	public int getWidth() {
		return Screen.width;
	}
	
	public int getHeight() {
		return Screen.height;
	}
	
	public static void sleep(int ms) {
		// Blocks the calling thread, so calling it on Unity's main thread stalls the frame.
		System.Threading.Thread.Sleep(ms);
	}
	
	public bool focus() {
		return true;
	}

	public static AndroidJavaObject getActivity() {
		// Gets the running Android activity from Unity's player class.
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
			return cls.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
}//namespace bririlin.unity.ui
