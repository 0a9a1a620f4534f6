/*
 * Writes each page view and event, with its timed flag, to the Unity console instead of sending it
 * to an analytics service.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsAdapterEditor : IAnalyticsAdapter {

	public AnalyticsAdapterEditor() {
	}

	public override void PageView(ePageView p){
		Debug.Log("[PageView] " + p);
	}

	public override void TrackEvent(eEvent e, bool timed = false){
		Debug.Log("[EventLog] " + e + ", timed: " + timed);
	}
	public override void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false){
		// Only the event name and the timed flag are printed here; the parameter values are not.
		Debug.Log("[EventLog] " + e + " with parameters, timed: " + timed);
	}
}
