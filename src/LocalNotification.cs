/*
 * Schedules Android local reminders while the app is paused and cancels them on resume. On pause
 * it clears old ones, schedules new ones and saves their IDs to PlayerPrefs under "not". On resume
 * it loads those IDs, then cancels every listed notification.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification : MonoBehaviour
{
	public static LocalNotification Instance;
	private List<int> scheduledNotis = new List<int>();
	
	void Awake () {
		Instance = this;
		cancelNotifications();
	}
	
	void cancelNotifications() {
		EtceteraAndroid.cancelAllNotifications();
		foreach (int id in scheduledNotis) {
			EtceteraAndroid.cancelNotification(id);
		}
		scheduledNotis = new List<int>();
	}
	
	void MakeNotif(int seconds, string notifStr) {
		// When notifications are off, nothing is scheduled or tracked.
		if (UserSaveData.IsNotificationEnabled)
			scheduledNotis.Add(EtceteraAndroid.scheduleNotification(seconds, "PAC-MAN Friends", notifStr, notifStr, string.Empty, -1));
	}
	
	void OnApplicationPause(bool pause) {
		// Clearing first keeps repeated pauses from piling up duplicate reminders.
		cancelNotifications();
		
		if (pause) {
			MakeNotif(60*60*24, "PAC-MAN is waiting for you!");
			MakeNotif(60*60*24*3, "PAC-MAN is waiting for you!");
			if (User.Lifes < User.MAX_LIFE && !User.IsPremium) {
				// Ticks are 100 ns, so dividing by 10,000,000 gives seconds until the next life.
				// Each further missing life adds 30 minutes. For example, being 2 lives short with
				// 600 s left gives 600 + 1800 = 2400 s.
				long deltatime = (User.NextLifeTime - System.DateTime.Now.Ticks) / 10000000L;
				int lifeTimeSec = (int)deltatime + (30*60*(Mathf.Max(0, User.MAX_LIFE - User.Lifes - 1)));
				MakeNotif(lifeTimeSec, "Your lives are restored! Let's play again!");
			}
			
			SaveNotis();
		}
		else {
			LoadNotis();
			cancelNotifications();
		}
	}
	
	void SaveNotis() {
		string tmp = string.Empty;
		foreach (int notiID in scheduledNotis) {
			tmp += notiID.ToString() + ";";
		}
		PlayerPrefs.SetString("not", tmp);
	}
	
	void LoadNotis() {
		string data = PlayerPrefs.GetString("not", string.Empty);
		string[] ids = data.Split(new char[]{';'});
		scheduledNotis = new List<int>();
		foreach (string idStr in ids) {
			if (idStr != string.Empty)
				scheduledNotis.Add(int.Parse(idStr));
		}
		
	}
}
