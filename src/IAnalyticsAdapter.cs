using System.Collections.Generic;

/// <summary>
/// Base of the analytics services' adapters; AnalyticsManager hands each event to all of them.
/// </summary>
public abstract class IAnalyticsAdapter {

	public virtual void Init(){
	}

	public abstract void PageView(ePageView p);

	public abstract void TrackEvent(eEvent e, bool timed = false);

	public abstract void TrackEvent(eEvent e, Dictionary<string, string> par, bool timed = false);
}
