// Stand-in for the Prime31 Android plugins FlurryAndroid (analytics) and EtceteraAndroid (immersive mode, local notifications): they log the events and keep the scheduled notifications.
using System.Collections.Generic;
using System.Linq;

public static class FlurryAndroid
{
	// Every logged event as its log line, for tests.
	public static readonly List<string> Events = new List<string>();

	public static void onStartSession(string apiKey, bool initializeInAppPurchaseOnStart, bool enableTestAds)
	{
		PluginLog.Line("[flurry] session started");
	}

	/// <summary>
	/// Empty here, so the id is not kept or sent to Flurry.
	/// </summary>
	public static void setUserID(string userId)
	{
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEvent(eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string pars = parameters == null ? "" : string.Join(",", parameters.Select(p => p.Key + "=" + p.Value));
		string line = "[flurry] " + eventName + " {" + pars + "}" + (isTimed ? " timed" : "");
		Events.Add(line);
		PluginLog.Line(line);
	}
}

public static class EtceteraAndroid
{
	public class Notification
	{
		public int id;
		public int secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
	}

	// Scheduled and not cancelled, for tests.
	public static readonly List<Notification> Scheduled = new List<Notification>();

	static int lastId;

	/// <summary>
	/// Empty here, so the system bars are not hidden.
	/// </summary>
	public static void enableImmersiveMode(bool shouldEnable)
	{
	}

	public static int scheduleNotification(int secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
	{
		Notification n = new Notification
		{
			id = ++lastId,
			secondsFromNow = secondsFromNow,
			title = title,
			subtitle = subtitle,
			tickerText = tickerText,
			extraData = extraData
		};
		Scheduled.Add(n);
		PluginLog.Line("[notification] #" + n.id + " in " + secondsFromNow + "s: " + title + " - " + subtitle);
		return n.id;
	}

	public static void cancelNotification(int id)
	{
		if (Scheduled.RemoveAll(n => n.id == id) > 0)
			PluginLog.Line("[notification] #" + id + " cancelled");
	}

	public static void cancelAllNotifications()
	{
		Scheduled.Clear();
		PluginLog.Line("[notification] all cancelled");
	}
}
