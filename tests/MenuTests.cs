/*
 * Drives the game's menus end to end. Boot resets static state left by an earlier boot, seeds
 * PlayerPrefs through a callback and enters the main menu through Session.ToMainMenu. Each test
 * then scripts taps, keys, slides and waits with Session.Do and checks the printed scene,
 * PlayerPrefs and the saveData JSON. Progress and Lives write the starting state inside that
 * callback, while Saved, Active and Stars read the result back. Several tests boot again to check
 * a second starting state, so the state a test needs is written inside the callback, which runs
 * after the static reset.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZenraTra;

// The menu jobs: map, lives, daily reward, episodes and missions, options, about,
// shop, through the start's scenes and the game's own code, with saved progress written before the boot.
public class MenuTests
{
	/// <summary>
	/// DateTime ticks are 100 nanoseconds, so a minute is 60 × 10,000,000 = 600,000,000 ticks;
	/// DateTime.Now.Ticks + 10 * Minute is ten minutes from now.
	/// </summary>
	const long Minute = 60L * 10000000L;

	/// <summary>
	/// Boots into the main menu as a fresh start of the program would: the user, items and language
	/// loaded from the new PlayerPrefs folder, no purchase handler left from an earlier boot.
	/// </summary>
	static string Boot(Action prefs = null)
	{
		// Nulls every non-public static delegate field of IAPManager, so purchase handlers
		// subscribed during an earlier boot, such as the shop test's cancel handler, no longer
		// fire.
		foreach (FieldInfo f in typeof(IAPManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
				f.SetValue(null, null);
		// Dropping the Localization singleton keeps a language set up by an earlier boot from
		// carrying over into this one.
		typeof(Localization).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// Clearing the recorded analytics events keeps events logged by earlier boots out of this
		// boot's assertions.
		FlurryAndroid.Events.Clear();
		// The sync state starts as failed; the first test taps the resulting btn_failed icon and
		// expects the offline message.
		SyncGUI._type = SyncGUI.eType.failed;
		return Session.ToMainMenu(() =>
		{
			// These defaults mark the intro as shown and store the running version; the test's own
			// prefs run after them and can override them.
			PlayerPrefs.SetInt("pmf_user_isIntroShowed", 1);
			PlayerPrefs.SetString("pmf_user_version", CGame.VERSION);
			Item.GetItem(Item.eID.revive).Count = 0;
			Item.GetItem(Item.eID.slowtime).Count = 0;
			if (prefs != null)
				prefs();
			// User.Load runs last, so it reads the values that the lines above and the test's
			// callback have just written.
			User.Load(false);
		});
	}

	// saveData with these map levels completed (stars each), the avatar at aMI.
	static void Progress(int episode, int avatarAt, params int[] stars)
	{
		// Values go in as quoted strings, and each star count becomes a cLs entry numbered from 1:
		// Progress(1, 2, 3, 1) writes aEId "1", aMI "2" and the entries {mI 1, ss 3} and {mI 2, ss
		// 1}.
		PlayerPrefs.SetString("saveData", "{\"IP\":\"0\",\"aEId\":\"" + episode + "\",\"aMI\":\"" + avatarAt + "\",\"uId\":\"0\",\"mSDs\":[],\"cLs\":["
			+ string.Join(",", stars.Select((s, i) => "{\"mI\":\"" + (i + 1) + "\",\"ss\":\"" + s + "\",\"ps\":\"100\",\"bc\":\"0\",\"oc\":\"0\",\"kc\":\"0\"}")) + "]}");
	}

	static void Lives(int lives, long nextLifeTicks)
	{
		// The next life time is saved as DateTime ticks in string form, the same unit as Minute.
		PlayerPrefs.SetInt("pmf_user_lifes", lives);
		PlayerPrefs.SetString("pmf_user_nextlifetime", nextLifeTicks.ToString());
	}

	static string Saved(string key)
	{
		// The optional quote lets the pattern match both quoted and bare numbers; for "aMI":"3" it
		// returns 3. A missing key gives an empty string, because the group value of a failed
		// match is empty.
		return Regex.Match(PlayerPrefs.GetString("saveData", ""), "\"" + key + "\":\"?(\\d+)").Groups[1].Value;
	}

	static GameObject Active(string name)
	{
		// Returns the first active object with exactly this name in scene order, or null when
		// there is none.
		return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	// The printed states of a map level's three stars, e.g. "100" for one star of three.
	static string Stars(string level)
	{
		// Finds the line that holds only the level's name and records its indentation. The
		// following lines with deeper indentation form that level's subtree, and the sprite digit
		// of each ps_star_N in it is joined in order. Level 1 saved with three stars prints 111.
		string print = Session.Do("print");
		Match m = Regex.Match(print, "\n( *)" + level + "\n");
		string block = Regex.Match(print.Substring(m.Index + m.Length), "^(?:" + m.Groups[1].Value + " +.*\n)*").Value;
		return string.Concat(Regex.Matches(block, "ps_star_\\d \\[sprite (\\d)\\]").Select(star => star.Groups[1].Value));
	}

	[Fact]
	public void PlaySlidesToTheMap_BackAsksToQuit_SyncIconExplains()
	{
		Boot();
		Transform slider = Active("go_anim_comp").transform;
		// Before play the menu slider sits to the right; tapping play slides it back to x = 0
		// while the map opens.
		Assert.True(slider.localPosition.x > 0f);

		Session.Do("tap btn_play", "wait 1");
		Assert.Equal(MapMenuManagerGUI.eOpenType.map, CGame.menuLayer.GetMapManagerGUIOpenType());
		Assert.Equal(0f, slider.localPosition.x);

		// On the map, Escape returns to the main menu layer. A second Escape there opens the quit
		// popup, and No closes it, which find reports by printing "no" before the name.
		Session.Do("key Escape", "wait 1");
		Assert.Equal(MapMenuManagerGUI.eOpenType.mainmenu, CGame.menuLayer.GetMapManagerGUIOpenType());
		Assert.Contains("lbl_text \"Do you want to quit the game?\"", Session.Do("key Escape", "wait 1", "print"));
		Assert.Contains("no p_quitPopup(Clone)", Session.Do("tap btn_no", "wait 1", "find p_quitPopup(Clone)"));

		Assert.Contains("You are playing offline.", Session.Do("tap btn_failed", "wait 1", "print"));
	}

	[Fact]
	public void MapShowsStarsLocksAndLives_AvatarStandsOnTheNewLevel()
	{
		Boot(() => { Progress(1, 2, 3, 1); Lives(3, DateTime.Now.Ticks + 10 * Minute); });
		// Level 2 has a star: the menu puts the avatar on level 3.
		string map = Session.Do("tap btn_play", "wait 3", "print");
		// The avatar's move is written back to saveData, and the avatar marker is placed at level
		// 3's own MapUserMePosition.
		Assert.Equal("3", Saved("aMI"));
		Assert.Equal(Active("MapLevelGUI_3").GetComponent<MapLevelGUI>().MapUserMePosition, Active("p_mapUserMeGUI(Clone)").transform.position);

		// Level 1 was saved with 3 stars, level 2 with 1 and level 3 with none, hence 111, 100 and
		// 000.
		Assert.Equal("111", Stars("MapLevelGUI_1"));
		Assert.Equal("100", Stars("MapLevelGUI_2"));
		Assert.Equal("000", Stars("MapLevelGUI_3"));
		// Level 4 shows its lock button, while level 3's lock is inactive because level 3 is
		// playable.
		Assert.Contains("MapLevelGUI_4/btn_locked [button", Session.Do("find btn_locked"));
		Assert.Contains("MapLevelGUI_3/btn_locked (inactive)", Session.Do("find btn_locked"));
		Assert.Contains("lbl_lives \"3\"", map);
		// Either text passes, because a few seconds may pass between seeding the time ten minutes
		// ahead and printing the label.
		Assert.Matches("lbl_next_life_time \"(10:00|9:5\\d)\"", map);

		// Level 4 is locked: its button opens nothing; level 3 opens its start popup.
		Session.Do("tap btn_play 5", "wait 1");
		// Neither the game mode popup nor any other popup opens from the locked level.
		Assert.Null(Active("p_gameMode(Clone)"));
		Assert.False(PopupLayer.HasOpenedPopup());
		Session.Do("tap btn_play 4", "wait 4");
		Assert.NotNull(Active("p_startGamePopupGUI(Clone)"));
	}

	[Fact]
	public void NoLivesOpensTheLivesPopup_LivesComeBackWithTime_RestoreIsNotPaid()
	{
		// Zero lives with the next one due in ten minutes, so tapping a map level opens the
		// no-lives popup.
		Boot(() => Lives(0, DateTime.Now.Ticks + 10 * Minute));
		string popup = Session.Do("tap btn_play", "wait 2", "tap btn_play 2", "wait 2", "print");
		Assert.Contains("lbl_text \"No lives left\"", popup);
		// The timer label is checked in the lines after the popup's name, so the match is the
		// popup's own countdown.
		Assert.Matches("p_notEnoughLifeGUI\\(Clone\\)(\\n.*)*lbl_next_life_time \"(10:00|9:5\\d)\"", popup);

		// The purchase is logged as cancelled, so the lives stay at 0 and the popup stays open;
		// the -1 default would reveal a missing key.
		string log = Session.Do("tap btn_addlife", "wait 1");
		Assert.Contains("[store] purchase Full_Life_Pack: Cancelled", log);
		Assert.Equal(0, PlayerPrefs.GetInt("pmf_user_lifes", -1));
		Assert.NotNull(Active("p_notEnoughLifeGUI(Clone)"));

		// 35 minutes after the first life was due: two lives, the third due in 25 minutes.
		Boot(() => Lives(0, DateTime.Now.Ticks - 35 * Minute));
		string map = Session.Do("tap btn_play", "wait 2", "print");
		Assert.Contains("lbl_lives \"2\"", map);
		Assert.Matches("lbl_next_life_time \"(25:00|24:5\\d)\"", map);
		Assert.Equal(2, PlayerPrefs.GetInt("pmf_user_lifes", -1));

		// Long after: no more than the maximum.
		Boot(() => Lives(3, DateTime.Now.Ticks - 300 * Minute));
		Assert.Contains("lbl_lives \"5\"", Session.Do("tap btn_play", "wait 2", "print"));
	}

	[Fact]
	public void ChestOnALaterDay_GrantsAnItemAndStampsTheTime()
	{
		Boot();
		Assert.Null(Active("p_dailyRewardGUI(Clone)"));
		// With no reward time seeded, the chest does not show, yet the saved reward time already
		// reads today.
		Assert.Equal(DateTime.Now.Date, UserSaveData.LastDailyRewardTime.Date);

		// A reward time of yesterday brings the chest up. Two taps on the closed chest grant one
		// item, either pm_item_1 or pm_item_2, so the sum of the two is 1.
		Boot(() => PlayerPrefs.SetString("pmf_user_lastDailyRewardTime", DateTime.Now.AddDays(-1).Ticks.ToString()));
		Assert.NotNull(Active("p_dailyRewardGUI(Clone)"));
		Session.Do("tap btn_treasure_closed", "tap btn_treasure_closed", "wait 2");
		Assert.Equal(1, PlayerPrefs.GetInt("pm_item_1", 0) + PlayerPrefs.GetInt("pm_item_2", 0));
		// Tapping the opened chest closes it and stamps the reward time with today's date.
		Session.Do("tap btn_treasure_opened", "wait 2");
		Assert.Null(Active("p_dailyRewardGUI(Clone)"));
		Assert.Equal(DateTime.Now.Date, new DateTime(long.Parse(PlayerPrefs.GetString("pmf_user_lastDailyRewardTime", "0"))).Date);

		// Once a calendar day: a reward earlier today, no chest.
		Boot(() => PlayerPrefs.SetString("pmf_user_lastDailyRewardTime", DateTime.Now.Date.AddSeconds(1).Ticks.ToString()));
		Assert.Null(Active("p_dailyRewardGUI(Clone)"));
	}

	[Fact]
	public void GateShowsMissions_ContinueOpensTheNextEpisode_UnlockNowIsNotPaid()
	{
		// Fifteen levels with 12 × 3 + 3 × 1 = 39 stars and the avatar on level 15; the gate info
		// reads 35 / 35 and offers continue.
		Action episodeDone = () => { Progress(1, 15, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 1, 1, 1); PlayerPrefs.SetInt("pmf_user_lastShowedEpisodeId", 1); };
		Boot(episodeDone);
		string info = Session.Do("tap btn_play", "wait 3", "tap btn_gate_notcompleted", "wait 2", "print");
		Assert.Contains("lbl_count \"35 / 35\"", info);
		Assert.Contains("lbl_name \"Episode 2\"", info);
		Assert.Contains("btn_continue [button", info);

		// Continue moves saveData to episode 2, logs episode_unlock_02 and turns the gate to
		// completed. Within the 12 seconds the daily reward chest also comes up, and tapping it
		// brings pm_item_2 to 3.
		string log = Session.Do("tap btn_continue", "wait 12", "print");
		Assert.Equal("2", Saved("aEId"));
		Assert.Contains("episode_unlock_02", log);
		Assert.Contains("MapGateGUI_1/btn_gate_completed [button", Session.Do("find btn_gate_completed"));
		Assert.Contains("p_dailyRewardGUI(Clone)", log);
		Session.Do("tap btn_treasure_closed", "wait 2");
		Assert.Equal(3, PlayerPrefs.GetInt("pm_item_2", 0));

		// One star on each level: 15 of 35 stars, so only "unlock now", which the store does not sell.
		Boot(() => { Progress(1, 15, Enumerable.Repeat(1, 15).ToArray()); PlayerPrefs.SetInt("pmf_user_lastShowedEpisodeId", 1); });
		info = Session.Do("tap btn_play", "wait 3", "tap btn_gate_notcompleted", "wait 2", "print");
		Assert.Contains("lbl_count \"15 / 35\"", info);
		Assert.Contains("[store] purchase Episode_Unlock: Cancelled", Session.Do("tap btn_unlock_now", "wait 1"));
		Assert.Equal("1", Saved("aEId"));
		Assert.Equal(0, PlayerPrefs.GetInt("pmf_episode_forcecompleted_1", 0));
	}

	[Fact]
	public void OptionsChangeSaveAndApply()
	{
		Boot();
		// The options open showing the publisher title, with tilt floor as the current control.
		string options = Session.Do("tap btn_play", "wait 2", "tap btn_options", "wait 4", "print");
		Assert.Contains("lbl_title \"Published by\"", options);
		Assert.Contains("btn_tilt_floor [button", options);

		// The taps set sound, voice and notifications to 1, step the control to tilt_natural and
		// the language to French. The slider at 1 saves a gyroscope sensitivity of 1.3, compared
		// to 3 decimal places, and btn_back 2 closes the options.
		string changed = Session.Do("tap btn_sound_on", "tap btn_voice_on", "tap btn_notification_on", "tap btn_control", "tap btn_language",
			"slide sl_gyroscope 1", "wait 0.5", "print", "tap btn_back 2", "wait 2");
		Assert.Equal((1, 1, 1, (int)UserSaveData.eControl.tilt_natural, (int)Language.LanguageId.French),
			(PlayerPrefs.GetInt("pmf_user_issoundenabled"), PlayerPrefs.GetInt("pmf_user_isvoiceenabled"), PlayerPrefs.GetInt("pmf_user_isnotificationenabled"),
			PlayerPrefs.GetInt("pmf_user_control"), PlayerPrefs.GetInt("pmf_user_language")));
		Assert.Equal(1.3f, PlayerPrefs.GetFloat("GyroSensitivity", 0f), 3);
		Assert.Contains("btn_sound_off [button", changed);
		Assert.Contains("btn_tilt_natural [button", changed);
		// The French texts, the lives label included, show that the new language is applied at
		// once.
		Assert.Contains("lbl_control_title \"Commandes\"", changed);
		Assert.Contains("lbl_next_life_time \"Plein\"", changed);
		Assert.Contains("[flurry] options_new_language {language=French}", changed);
		Assert.Null(Active("p_optionsGUI(Clone)"));
	}

	[Fact]
	public void AboutShowsTheLinksAndOpensOne()
	{
		Boot();
		// The about page prints the support link; tapping btn_link 2 logs OpenURL with it, and
		// Engine records it as the only URL opened.
		string about = Session.Do("tap btn_play", "wait 2", "tap btn_options", "wait 4", "tap btn_about", "wait 2", "print");
		Assert.Contains("lbl_text \"https://support.games-publisher.example/a/pac-man-friends/\"", about);
		Assert.Contains("OpenURL https://support.games-publisher.example/a/pac-man-friends/", Session.Do("tap btn_link 2"));
		Assert.Equal(new[] { "https://support.games-publisher.example/a/pac-man-friends/" }, Engine.OpenedURLs);
	}

	[Fact]
	public void ShopShowsPrices_AnUnpaidPurchaseGrantsNothing()
	{
		bool loading = false;
		// The handler is added inside the prefs callback, after Boot has cleared IAPManager's
		// static delegates. It records whether the loading screen was still up when the cancel
		// arrived.
		Boot(() => IAPManager.OnPurchaseCancelled += k => loading = CGame.popupLayer.HasIAPScreenLoading());
		string shop = Session.Do("tap btn_play", "wait 2", "tap btn_iap", "wait 3", "print");
		Assert.Contains("lbl_3cherry_price \"$0.99\"", shop);
		Assert.Contains("lbl_premium_price \"$4.99\"", shop);

		// A cancelled Cherry_3 purchase logs both the click and the cancel, grants nothing to
		// pm_item_1 and leaves the shop open without its loading screen.
		string log = Session.Do("tap btn_3cherry", "wait 1");
		Assert.True(loading);
		Assert.Contains("[flurry] iap_click {iap=Cherry_3}", log);
		Assert.Contains("[flurry] cancel_purchase {iap=Cherry_3}", log);
		Assert.Equal(0, PlayerPrefs.GetInt("pm_item_1", 0));
		Assert.False(CGame.popupLayer.HasIAPScreenLoading());
		Assert.True(CGame.popupLayer.HasIAPScreen());
	}

	[Fact]
	public void APurchaseTheTestPaysGrantsThePack()
	{
		Boot();
		Session.Do("tap btn_play", "wait 2", "tap btn_iap", "wait 3");
		// After TestPays, the same tap logs the Cherry_3 purchase as paid: three go to pm_item_1,
		// FirstIAP is set to 1 and the shop closes.
		StoreBilling.Store.TestPays();
		string log = Session.Do("tap btn_3cherry", "wait 2");
		Assert.Contains("[store] purchase Cherry_3: Paid", log);
		Assert.Contains("[flurry] purchase {iap=Cherry_3", log);
		Assert.Equal(3, PlayerPrefs.GetInt("pm_item_1", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("FirstIAP", 0));
		Assert.False(CGame.popupLayer.HasIAPScreen());
	}
}
