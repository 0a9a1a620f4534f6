/*
 * Forwards analytics events to adapters: each is initialized once as it is added, then every
 * TrackEvent call reaches each adapter in the order they were passed.
 */
using System.Collections.Generic;

/// <summary>
/// Hands every event to all analytics adapters.
/// </summary>
public class AnalyticsManager {

	private List<IAnalyticsAdapter> adapters = new List<IAnalyticsAdapter>();

	public AnalyticsManager(params IAnalyticsAdapter[] analyticsAdapters) {
		// With no adapters passed, TrackEvent does nothing.
		foreach (IAnalyticsAdapter adapter in analyticsAdapters) {
			adapter.Init();
			adapters.Add(adapter);
		}
	}

	public void TrackEvent(eEvent e, bool timed = false){
		foreach (IAnalyticsAdapter adapter in adapters) {
			adapter.TrackEvent(e, timed);
		}
	}

	public void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false){
		foreach (IAnalyticsAdapter adapter in adapters) {
			adapter.TrackEvent(e, par, timed);
		}
	}
}
