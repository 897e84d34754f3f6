/*
 * Creates a single-button message popup on a new GameObject; onPopUpCallBack dispatches "complete"
 * with no result and then destroys the GameObject.
 */
using UnityEngine;

public class MNWP8Message : MNPopup {

	public static MNWP8Message Create(string title, string message) {
		GameObject obj = new GameObject ("WP8Message");
		MNWP8Message popup = obj.AddComponent<MNWP8Message> ();
		popup.title = title;
		popup.message = message;
		popup.init ();
		return popup;
	}
	
	public void init() {
	}
	
	public void onPopUpCallBack() {
		dispatch("complete");
		GameObject.Destroy(gameObject);
	}
}
