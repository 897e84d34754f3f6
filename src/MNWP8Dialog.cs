/*
 * Creates a titled popup on its own GameObject; OnOkDel and OnCancelDel dispatch "complete" with
 * YES or NO and then destroy that GameObject.
 */
using UnityEngine;

public class MNWP8Dialog : MNPopup {

	public static MNWP8Dialog Create(string title, string message) {
		GameObject obj = new GameObject ("WP8Dialog");
		MNWP8Dialog popup = obj.AddComponent<MNWP8Dialog> ();
		popup.title = title;
		popup.message = message;
		popup.init ();
		return popup;
	}
	
	public void init() {
	}
	
	public void OnOkDel() {
		dispatch("complete", MNDialogResult.YES);
		GameObject.Destroy(gameObject);
	}
	
	public void OnCancelDel() {
		dispatch("complete", MNDialogResult.NO);
		GameObject.Destroy(gameObject);
	}
}
