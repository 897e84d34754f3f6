/*
 * A MonoBehaviour component whose Start and Update hooks have empty bodies.
 */
using UnityEngine;

namespace analytics {
public class AnalyticsTracker : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
}//namespace analytics
