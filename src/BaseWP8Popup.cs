/*
 * Holds a popup's title and message on a UnionAssets EventDispatcher.
 */
using UnityEngine;
using UnionAssets.FLE;

public class BaseWP8Popup : EventDispatcher {
	
	public string title;
	public string message;
}
