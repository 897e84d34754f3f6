/*
 * Drives the camera. Awake fits a 240-unit-wide design area into the screen with bars, and Update
 * handles two-finger pinch zoom, starts a drag coroutine on each press and takes a frame-rate
 * sample once a second. OnGUI writes the frame-rate statistics into the save data and draws queued
 * toasts one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mySystem;
using mySystem.util;
using appli.surface;
using android.widget;

public class MyCamera : MonoBehaviour {
	public float perspectiveZoomSpeed = 0.5f;        
	public float orthoZoomSpeed = 0.5f;
	
	public const float PixelToUnits = 100f;

	public static float BaseScreenWidth = 240;
	/// <summary>
	/// Computed once, when the type loads, from the screen size at that moment. A 1080×1920 screen
	/// gives 1920 / 4.5 ≈ 426.7.
	/// </summary>
	public static float BaseScreenHeight = Screen.height / (Screen.width / BaseScreenWidth);

	private float baseOrthographicSize_;
	
	private double lastInterval;
	private double updateInterval = 1;
	private float frames = 0;
	private int[] fpsLog_ = new int[20];
	public static float fps_;
	
	void Awake() {
		Camera camera = gameObject.GetComponent<Camera>();
		// Half the design height in world units, here about 426.7 / 100 / 2 ≈ 2.13.
		camera.orthographicSize = BaseScreenHeight / PixelToUnits / 2;
		
		float targetRatio = BaseScreenHeight / BaseScreenWidth;
		float windowRatio = (float)Screen.height / (float)Screen.width;
		float scaleHeight;

		// If the design is taller than the window, the viewport width shrinks and it is centred
		// horizontally; otherwise the height shrinks. For example, a target of 1.5 against a
		// window of 2.0 gives height 0.75 starting at 0.125.
		if (targetRatio > windowRatio) {
			scaleHeight = windowRatio / targetRatio;
			camera.rect = new Rect((1.0f - scaleHeight) * 0.5f, 0.0f, scaleHeight, 1.0f);
		} else {
			scaleHeight = targetRatio / windowRatio;
			camera.rect = new Rect(0.0f, (1.0f - scaleHeight) * 0.5f, 1.0f, scaleHeight);
		}
		camera.clearFlags = CameraClearFlags.SolidColor;
		
		// The toast list is static and created here, so addToast needs this Awake to have run
		// first.
		toastList_ = new List<Toast>();
	}

	void Start() {
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	private float pinchLength_;
	private Vector2 center_;

	private static List<Toast> toastList_;

	void Update () {
		if (Input.touchCount == 2) {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			// Greater than 1 when the fingers move apart. Dividing orthographicSize by it zooms
			// in, so a scale of 1.25 turns 2.0 into 1.6.
			float scale = touchDeltaMag / prevTouchDeltaMag;
			
			if (camera.isOrthoGraphic) {
				Vector2 screenPos;
				screenPos.x = Screen.width / 2;
				screenPos.y = Screen.height / 2;
				
				camera.orthographicSize /= scale;
				center_ = camera.ScreenToWorldPoint(screenPos);

				Vector2 pos;
				pos.x = transform.localPosition.x;
				pos.y = transform.localPosition.y;
				Vector2 sub = center_ - pos;
				
				// Moves the camera by (1 − scale) times its offset from the world point under the
				// screen centre.
				scale = 1.0f - scale;
				sub *= scale;

				transform.localPosition -= new Vector3(sub.x, sub.y, 0);
			} else {
				camera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
				camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, 0.1f, 179.9f);
			}
		}
		
		if (Input.GetMouseButtonDown(0)) {
			StartCoroutine(CameraDragEvent());
		}
		
		++ frames;
		
		float timeNow = Time.realtimeSinceStartup;
		if ((timeNow > lastInterval + updateInterval)) {
			// For example, 25 frames in 1.25 s gives 20. The log then shifts by one slot and the
			// new sample goes to index 0.
			fps_ = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
			
			for (int i = fpsLog_.Length - 1;i >= 1;-- i) {
				fpsLog_[i] = fpsLog_[i - 1];
			}
			fpsLog_[0] = (int)fps_;
		}
	}

	IEnumerator CameraDragEvent() {
		Camera camera = Camera.main;
		
		// The camera moves by each offset, so the grabbed world point comes back under the
		// pointer. That keeps prevPosition valid without updating it, as long as Camera.main is
		// this camera.
		Vector2 prevPosition = camera.ScreenToWorldPoint(Input.mousePosition);
		Vector2 curPosition = camera.ScreenToWorldPoint(Input.mousePosition);
		Vector3 prevMousePosition = Input.mousePosition;
		Vector3 curMousePosition = Input.mousePosition;

		while (Input.GetMouseButton(0)) {
			// A second finger ends the drag so that the pinch handling in Update takes over.
			if (Input.touchCount > 1) {
				yield break;
			}
			curMousePosition = Input.mousePosition;
			if (prevMousePosition != curMousePosition) {
				// ドラッグしてる
				curPosition = camera.ScreenToWorldPoint(curMousePosition);
				Vector2 posDiff = curPosition - prevPosition;
				Vector3 posDiff3 = new Vector3(posDiff.x, posDiff.y, 0);
				transform.localPosition -= posDiff3;
			}

			prevMousePosition = curMousePosition;	
			yield return null;
		}
	}

	void OnGUI() {
		form.FormManager formManager = form.FormManager.getInstance();
		if (formManager != null && formManager.isPause() == false) {
			mySystem.Runtime runtime = mySystem.Runtime.getRuntime();
			
			GameView gameView = GameView.getInstance();
			int scaleRatio = gameView.getScaleRatio();

			GUIStyle style = new GUIStyle();
			style.fontSize = 9 * scaleRatio / 100;
			style.normal.textColor = Color.white;

			appli.resource.AppData app = appli.resource.AppData.getInstance();
			if (app != null) {
				mySystem.util.Property sysSave = app.sysSave_;
				if (sysSave != null) {
					int[] ints = sysSave.ints;
					bririlin.unity.form.FormBase topForm = formManager.getTopForm();
					if (topForm != null && topForm.getId() == appli.resource.AppData.FORMID_GAME) {
						// Max and min are tracked only while the game form is on top. The average
						// always covers all 20 slots, so slots not yet filled count as zero.
						if (fps_ > ints[appli.resource.AppData.SYSSAVEI_FPS_MAX]) {
							ints[appli.resource.AppData.SYSSAVEI_FPS_MAX] = (int)fps_;
						}
						if (fps_ < ints[appli.resource.AppData.SYSSAVEI_FPS_MIN]) {
							ints[appli.resource.AppData.SYSSAVEI_FPS_MIN] = (int)fps_;
						}
					}
					int sum = 0;
					foreach (int fps in fpsLog_) {
						sum += fps;						
					}
					ints[appli.resource.AppData.SYSSAVEI_FPS_AVE] = sum / fpsLog_.Length;
				}
			}
		}
		
		// Only the toast at the front draws. Each toast's 3-second window starts at its own show
		// call, so time spent queued behind another toast counts against it.
		if (toastList_.Count > 0) {
			Toast toast = toastList_[0];
			if (toast.isShown()) {
				toast.draw();
			} else {
				toastList_.RemoveAt(0);
			}
		}
	}
	
	public static void addToast(Toast toast) {
		toastList_.Add(toast);
	}
}
