/*
 * Sends analytics events to Flurry through its Android bindings, using each enum value's name as
 * the event name. Init starts the Flurry session, and page views are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra.Plugins.Flurry
{
	public class AnalyticsAdapterFlurry : IAnalyticsAdapter {

		public AnalyticsAdapterFlurry() {

		}

		public override void Init(){
			FlurryInit.Initialize();
		}

		public override void PageView(ePageView p){
		}

		public override void TrackEvent(eEvent e, bool timed = false){
			FlurryAndroid.logEvent(e.ToString(), timed);
		}
		
		public override void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false){
			FlurryAndroid.logEvent(e.ToString(), par, timed);

		}
	}
}
