using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZenraTra;
using ZenraTra.Plugins.Social;

/// <summary>
/// The social jobs: the social, sync, server and platform paths, through the start's
/// scenes and the game's own code, against the server stand-in on a free loopback port.
/// </summary>
public class SocialTests : IDisposable
{
	const string Anna = "555:Anna";
	const string Friends = "777:Bob,888:Cleo";
	const string BobData = "{\"IP\":\"0\",\"aEId\":\"1\",\"aMI\":\"3\",\"cLs\":[{\"mI\":\"1\",\"ss\":\"3\",\"ps\":\"12000\",\"bc\":\"1\",\"oc\":\"0\",\"kc\":\"0\"},{\"mI\":\"2\",\"ss\":\"2\",\"ps\":\"9000\",\"bc\":\"0\",\"oc\":\"0\",\"kc\":\"0\"}],\"mSDs\":[],\"uId\":\"777\"}";

	readonly StandInServer server = new StandInServer();

	public void Dispose()
	{
		Facebook.FB.Logout();
		server.Dispose();
	}

	/// <summary>
	/// Boots into the main menu as a fresh start of the program would: the sign-in stand-in logged
	/// out, the user loaded from the new PlayerPrefs folder, and no handler or friend list left
	/// from an earlier boot in this process.
	/// </summary>
	string Boot(Action prefs = null, string user = Anna, string friends = Friends)
	{
		Environment.SetEnvironmentVariable("ZENRATRA_FB_USER", user);
		Environment.SetEnvironmentVariable("ZENRATRA_FB_FRIENDS", friends);
		Facebook.FB.Logout();
		SocialPlayer.players = null;
		CGame.lastInboxType = CGame.lastItemId = 0;
		SyncGUI._type = SyncGUI.eType.failed;
		foreach (FieldInfo f in typeof(SocialManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Concat(typeof(CGame).GetFields(BindingFlags.Static | BindingFlags.Public)))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				f.SetValue(null, null);
		FlurryAndroid.Events.Clear();
		NMALibPlugin.NMALibManager.InterstitialRequests.Clear();
		// User loads in its static constructor, once a process; a boot here is a new start.
		return Session.ToMainMenu(() => { if (prefs != null) prefs(); User.Load(false); }, server.Url);
	}

	static string Levels(params (int mapIndex, int stars, int points)[] levels)
	{
		return "[" + string.Join(",", levels.Select(l => "{\"mI\":\"" + l.mapIndex + "\",\"ss\":\"" + l.stars + "\",\"ps\":\"" + l.points + "\",\"bc\":\"0\",\"oc\":\"0\",\"kc\":\"0\"}")) + "]";
	}

	static void SaveData(string levels, int episode = 1)
	{
		PlayerPrefs.SetString("saveData", "{\"IP\":\"0\",\"aEId\":\"" + episode + "\",\"aMI\":\"1\",\"cLs\":" + levels + ",\"mSDs\":[],\"uId\":\"0\"}");
	}

	static LevelStars Level(IEnumerable<LevelStars> levels, int mapIndex)
	{
		return levels.FirstOrDefault(l => l.mapIndex == mapIndex);
	}

	/// <summary>
	/// Plays map level 1 to its end as PlayTests do: its start popup, the tutorial, then a tilt
	/// right along the row of dots and up the last column to the door; a tap passes the "level
	/// completed" text.
	/// </summary>
	static string CompleteFirstLevel()
	{
		string log = Session.Do("tap btn_play", "wait 2", "tap btn_play 2", "wait 3", "tap btn_start", "wait 4", "tap btn_ok", "wait 4");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		return log + Session.Do("tilt 0.5 0 -1", "wait 2", "tilt 0 0.5 -1", "wait 6", "touch 512 384", "wait 3");
	}

	// A player who chose the flat tilt control in this version.
	static void TiltPlayer()
	{
		PlayerPrefs.SetInt("pmf_user_isControlSelectShowed", 1);
		PlayerPrefs.SetString("pmf_user_version", CGame.VERSION);
		PlayerPrefs.SetInt("pmf_user_control", (int)UserSaveData.eControl.tilt_floor);
	}

	// The main menu's Facebook button logs in; the friends, with their data from
	// the server (1003), reach the map and the start popup; the button then asks and logs out.
	[Fact]
	public void FacebookButtonLogsInShowsFriendsAndLogsOut()
	{
		server.Write("users/777.json", BobData);
		Boot();
		Session.Do("tap btn_facebook_connect", "wait 1");

		Assert.True(PluginManager.social.IsLoggedIn(SocialAdapterType.Facebook));
		Assert.Equal(new[] { "777", "888" }, PluginManager.social.GetFriends().Select(f => f.id));
		SocialPlayer bob = ServerCommunication.GetFriend("777");
		Assert.Equal(12000, bob.GetPointsInLevel(1));
		// Bob's avatar stands on his last level, 2.
		Assert.Contains("MapLevelGUI_2/p_mapUserGUI(Clone)", Session.Do("find p_mapUserGUI(Clone)"));

		Session.Do("tap btn_play", "wait 2", "tap btn_play 2", "wait 2");
		string rows = Session.Do("find lbl_name", "find lbl_score");
		Assert.Contains("p_startGamePopupGUI(Clone)/friends_scr_list/p_levelCompletedFriendGUI(Clone)/lbl_name \"Bob\"", rows);
		Assert.Contains("friends_scr_list/p_levelCompletedFriendGUI(Clone)/lbl_score \"12000\"", rows);

		Session.Do("tap btn_close", "wait 2", "tap btn_back", "wait 2", "tap btn_facebook_connect", "wait 1");
		Assert.Contains("lbl_text \"Facebook Logging Out!\"", Session.Do("find lbl_text"));
		Assert.True(PluginManager.social.IsLoggedIn(SocialAdapterType.Facebook));
		Session.Do("tap btn_ok", "wait 1");
		Assert.False(PluginManager.social.IsLoggedIn(SocialAdapterType.Facebook));
	}

	// A login uploads the saved progress (1002); a login on another device (a fresh PlayerPrefs
	// folder) brings it down (1001), merges it with the best of each, takes premium from the cloud,
	// and the sync icon shows the state.
	[Fact]
	public void ALoginUploadsAndAnotherDeviceMergesItDown()
	{
		Boot(() => SaveData(Levels((1, 2, 8000), (2, 3, 11000))));
		Session.Do("tap btn_facebook_connect", "wait 1");
		string up = server.Read("users/555.json");
		Assert.Contains("\"mI\":\"2\"", up);
		Assert.Contains("\"ps\":\"11000\"", up);
		// Premium was bought on the first device.
		server.Write("users/555.json", up.Replace("\"IP\":\"0\"", "\"IP\":\"1\""));

		// Another device: level 1 better there, level 2 not played, level 3 new.
		Boot(() => SaveData(Levels((1, 3, 9500), (3, 1, 4000))));
		Assert.Contains("p_mainMenuGUI(Clone)/p_syncGUI(Clone)/btn_failed [", Session.Do("find btn_failed"));
		Assert.False(User.IsPremium);
		Session.Do("tap btn_facebook_connect", "wait 1");
		Assert.Equal((3, 9500), (Level(User.completedLevels, 1).starCount, Level(User.completedLevels, 1).points));
		Assert.Equal((3, 11000), (Level(User.completedLevels, 2).starCount, Level(User.completedLevels, 2).points));
		Assert.Equal(4000, Level(User.completedLevels, 3).points);
		Assert.True(User.IsPremium);
		Assert.Equal(1, PlayerPrefs.GetInt("pmf_ipr", 0));
		Assert.Contains("p_mainMenuGUI(Clone)/p_syncGUI(Clone)/btn_success [", Session.Do("find btn_success"));
		// The merged progress went back up.
		Assert.Contains("\"ps\":\"9500\"", server.Read("users/555.json"));
		Assert.Contains("\"mI\":\"3\"", server.Read("users/555.json"));
	}

	// The results screen's ask-for-life button sends the app request and the request (1004).
	[Fact]
	public void AskLifeOnResultsSendsTheRequest()
	{
		server.Write("users/777.json", BobData);
		Boot(TiltPlayer);
		Session.Do("tap btn_facebook_connect", "wait 1");
		string log = CompleteFirstLevel();
		Assert.Contains("p_levelCompletedGUI(Clone)/friends_scr_list/p_levelCompletedFriendGUI(Clone)/lbl_name \"Bob\"", Session.Do("find lbl_name"));

		log += Session.Do("tap btn_life", "wait 0.5");
		// The request dialog's answer (the adapter only logs it).
		Assert.Matches("request=\\d+&to%5B0%5D=777", log);
		Assert.Contains("\"iT\":\"" + (int)InboxItem.eInboxType.request + "\"", server.Read("requests/777.json"));
		Assert.Contains("\"sId\":\"555\"", server.Read("requests/777.json"));
		Assert.Contains("[flurry] Send_Gift {type=request,gift=life}", FlurryAndroid.Events);
	}

	// An episode unlock reports its achievements to the Play Games stand-in.
	[Fact]
	public void EpisodeUnlockReportsAchievements()
	{
		Boot(() => SaveData(Levels(Enumerable.Range(1, 15).Select(i => (i, 3, 15000)).ToArray())));
		Session.Do("tap btn_play", "wait 3", "tap btn_gate_notcompleted", "wait 3", "tap btn_continue", "wait 3");
		Assert.Equal(Episode.eID.episode_2, User.actualEpisodeId);
		IDictionary<string, double> progress = GooglePlayGames.PlayGamesPlatform.Instance.Progress;
		Assert.Equal(100, progress["ACHIEVEMENT_ID_episode_unlock_01"]);
		Assert.Equal(100, progress["ACHIEVEMENT_ID_episode_unlock_02"]);
	}

	// Going to the background schedules the reminders and, with lives missing, the lives
	// notification; coming back cancels them; with notifications off nothing is scheduled.
	[Fact]
	public void PauseSchedulesNotificationsAndResumeCancelsThem()
	{
		long nextLife = DateTime.Now.AddMinutes(20).Ticks;
		Boot(() => { PlayerPrefs.SetInt("pmf_user_lifes", 3); PlayerPrefs.SetString("pmf_user_nextlifetime", nextLife.ToString()); });
		Session.Do("pause");
		List<EtceteraAndroid.Notification> scheduled = EtceteraAndroid.Scheduled.ToList();
		Assert.Equal(new[] { 86400, 259200 }, scheduled.Take(2).Select(n => n.secondsFromNow));
		// 20 minutes to the next life, and 30 more for the second missing one.
		Assert.InRange(scheduled[2].secondsFromNow, 1200 + 1800 - 5, 1200 + 1800);
		Assert.Equal(3, scheduled.Count);
		Session.Do("resume");
		Assert.Empty(EtceteraAndroid.Scheduled);

		UserSaveData.IsNotificationEnabled = false;
		Session.Do("pause");
		Assert.Empty(EtceteraAndroid.Scheduled);
		Session.Do("resume");
	}

	// The events of the jobs reach Flurry with their parameters.
	[Fact]
	public void AnalyticsEventsReachFlurry()
	{
		Boot();
		Session.Do("tap btn_facebook_connect", "wait 1", "quit");
		Assert.Equal(new[] { "[flurry] first_launch {}", "[flurry] DrataNexSelectGame {network=Facebook}", "[flurry] app_exit {}" }, FlurryAndroid.Events);
	}

	// RevRec's table at start and on resume (after 5 minutes away), and the free and used
	// items, reach the server stand-in.
	[Fact]
	public void RevRecReachesTheServer()
	{
		Boot(() => PlayerPrefs.SetString("pmf_user_lastDailyRewardTime", DateTime.Now.AddDays(-1).Ticks.ToString()));
		Assert.Single(server.Read("revenue.txt").Split('\n', StringSplitOptions.RemoveEmptyEntries));

		Session.Do("pause");
		FieldInfo pauseTime = typeof(CGame).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static);
		pauseTime.SetValue(CGame.Instance, DateTime.Now.AddMinutes(-6));
		Session.Do("resume", "wait 0.1");
		Session.Do("tap btn_treasure_closed", "wait 3");
		Item.GetItem(Item.eID.revive).Use();
		Session.Do("wait 0.1");

		string[] lines = server.Read("revenue.txt").Split('\n', StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(2, lines.Count(l => l.StartsWith("revrec3.php {") && l.Contains("\"UID\":\"" + SystemInfo.deviceUniqueIdentifier + "\"")));
		Assert.Contains(lines, l => l.StartsWith("gamecurrency_validator.php") && l.Contains("\"CUR_QTY\":\"0\"") && l.Contains("\"VG_TYPE\":\"3\""));
		Assert.Contains(lines, l => l.StartsWith("gamecurrency_validator.php") && l.Contains("\"VG_ID\":\"2001\""));
	}

	// After a completed level the interstitial is asked for; the ad stand-in has none.
	[Fact]
	public void CompletedLevelAsksForTheInterstitial()
	{
		Boot(TiltPlayer);
		string log = CompleteFirstLevel();
		Assert.Single(NMALibPlugin.NMALibManager.InterstitialRequests);
		Assert.Contains(": none available", log);
		Assert.Equal(3, User.GetStarCountInLevel(1));
	}
}
