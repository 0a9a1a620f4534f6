using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenraTra;

// The play jobs: a level played from the map to its end, as a player would, through the
// start's scenes and the game's own code. Built-in levels: see src/Data/levels.txt.
public class PlayTests
{
	// A player who chose tilt (flat) before, has had the free cherries and completed the first
	// `done` levels with one star; fresh when done < 0.
	static void Boot(int done, int cherries = 0, int slowtimes = 0, Action more = null)
	{
		Session.ToMainMenu(() =>
		{
			if (done >= 0)
			{
				PlayerPrefs.SetString("pmf_user_version", CGame.VERSION);
				PlayerPrefs.SetInt("pmf_user_isControlSelectShowed", 1);
				PlayerPrefs.SetInt("pmf_user_control", (int)UserSaveData.eControl.tilt_floor);
				PlayerPrefs.SetInt("pmf_user_ischerryadded", 1);
				PlayerPrefs.SetString("saveData", "{\"aEId\":\"1\",\"aMI\":\"" + (done + 1) + "\",\"IP\":\"0\",\"uId\":\"0\",\"mSDs\":[],\"cLs\":["
					+ string.Join(",", Enumerable.Range(1, done).Select(i => "{\"mI\":\"" + i + "\",\"ss\":\"1\",\"ps\":\"100\",\"bc\":\"0\",\"oc\":\"0\",\"kc\":\"0\"}")) + "]}");
			}
			Item.GetItem(Item.eID.revive).Count = cherries;
			Item.GetItem(Item.eID.slowtime).Count = slowtimes;
			User.HasPremiumIAP = false;
			if (more != null)
				more();
			User.Load(false);
		});
	}

	// Map, the level's button, Start, the tutorial's OK, the ready popup: the level is in progress.
	static string Play(int level)
	{
		return Session.Do("tap btn_play", "wait 2", "tap btn_play " + (level + 1), "wait 3", "tap btn_start", "wait 4", "tap btn_ok", "wait 4");
	}

	// Tilts (flat control) towards R, L, U (+y) or D, two seconds each.
	static string Tilt(string moves)
	{
		string printed = "";
		foreach (char m in moves)
		{
			string t = m == 'R' ? "0.5 0 -1" : m == 'L' ? "-0.5 0 -1" : m == 'U' ? "0 0.5 -1" : "0 -0.5 -1";
			printed += Session.Do("tilt " + t, "wait 2");
		}
		return printed;
	}

	static Character Hero()
	{
		return UnityEngine.Object.FindObjectsOfType<Character>().First(c => c.type == LevelElement.eElementType.Character_Friend_DrataNex);
	}

	static T Part<T>(string name) where T : Component
	{
		return Engine.SceneObjects().First(g => g.name == name).GetComponent<T>();
	}

	// What the dots, pellets, ghosts, fruit and escapes added: the score less its start and drain.
	static int Earned()
	{
		// GetScore drops the fraction, so up to 1 is lost.
		return (int)Math.Ceiling(CGame.gameMode.GetScore() - 10000 + 50 * CGame.gameMode.GetElapsedTime() - 0.01);
	}

	[Fact]
	public void LevelOneStartsAfterTheFirstControlChoice()
	{
		Boot(-1);
		string popup = Session.Do("tap btn_play", "wait 2", "tap btn_play 2", "wait 3", "print");
		Assert.Contains("lbl_level \"Level 1\"", popup);
		Assert.Contains("lbl_task_1 \"Rescue DrataNex\"", popup);
		Assert.Contains("p_controlSelectGUI(Clone)", Session.Do("tap btn_start", "wait 2", "tap btn_ok", "wait 3", "print"));
		Assert.Contains("lbl_ready \"Ready!\"", Session.Do("tap btn_tilt_natural", "wait 4", "tap btn_close", "wait 2", "print"));
		Session.Do("wait 3");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Assert.Equal((int)UserSaveData.eControl.tilt_natural, PlayerPrefs.GetInt("pmf_user_control", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("pmf_user_isControlSelectShowed", 0));
	}

	[Fact]
	public void EatingAllDotsOpensTheDoorAndDrataNexEscapes()
	{
		Boot(0);
		Play(1);
		Tilt("R");
		Assert.Equal(4, CGame.gameMode.GetEatenPacDot());
		Assert.True(Physics.gravity.x > 0f);
		int row = Earned();
		Tilt("U");
		Session.Do("wait 2");
		Assert.Equal(6, CGame.gameMode.GetEatenPacDot());
		Assert.Equal(GameMode.eState.endgame, CGame.gameMode.State);
		// The two dots up the last column (a combo of two), then the escape's 1000.
		Assert.Equal(10 + 20 + 1000, Earned() - row);
		Assert.Contains("lbl_text \"Level completed!\"", Session.Do("wait 1", "print"));
	}

	[Fact]
	public void TheJoystickRollsDrataNexInTheMazePlane()
	{
		Boot(0, more: () => PlayerPrefs.SetInt("pmf_user_control", (int)UserSaveData.eControl.touch_j));
		Play(1);
		Session.Do("drag 512 384 800 384 2");
		Assert.Equal(4, CGame.gameMode.GetEatenPacDot());
		Vector3 at = Hero().transform.position;
		Assert.Equal((1010f, 100f, -1f), ((float)Math.Round(at.x), (float)Math.Round(at.y), (float)Math.Round(at.z)));
	}

	[Fact]
	public void StarsAndFruitAreSavedAndTheNextLevelOpens()
	{
		Boot(4);
		Play(5);
		Tilt("URDLRU");
		Assert.Contains("lbl_level \"Level 5 completed\"", Session.Do("wait 12", "print"));
		// What User.CompleteLevel saved reads back from PlayerPrefs.
		User.Load(false);
		Assert.Equal((3, true, true), (User.GetStarCountInLevel(5), User.IsOrangeCompletedInLevel(5), User.IsBananaCompletedInLevel(5)));
		Assert.True(User.GetPointInLevel(5) > 10000);
		Session.Do("tap btn_continue", "wait 3");
		MapLevelGUI five = Part<MapLevelGUI>("MapLevelGUI_5");
		Assert.Equal(new[] { 1, 1, 1 }, five.ps_stars.Select(s => s.CurAnimIndex).ToArray());
		Assert.Equal(new[] { 1, 0, 0 }, Part<MapLevelGUI>("MapLevelGUI_4").ps_stars.Select(s => s.CurAnimIndex).ToArray());
		// The avatar walks to level 6, which opens.
		Assert.True(CGame.menuLayer.IsMapGUIPlayingLevelChangeAnim());
		string popup = Session.Do("wait 8", "find lbl_level");
		Assert.False(CGame.menuLayer.IsMapGUIPlayingLevelChangeAnim());
		Assert.Equal(Part<MapLevelGUI>("MapLevelGUI_6").MapUserMePosition, Engine.SceneObjects().First(g => g.name == "p_mapUserMeGUI(Clone)").transform.position);
		Assert.Equal(6, User.actualMapIndex);
		Assert.False(Part<MapLevelGUI>("MapLevelGUI_6").btn_locked.gameObject.activeSelf);
		Assert.True(Part<MapLevelGUI>("MapLevelGUI_7").btn_locked.gameObject.activeSelf);
		// Having come from Continue, level 6's start popup opens after the walk.
		Assert.Contains("p_startGamePopupGUI(Clone)/lbl_level \"Level 6\"", popup);
	}

	[Fact]
	public void DecliningTheRescueFailsTheLevelAndCostsALife()
	{
		Boot(3);
		Play(4);
		Tilt("URDL");
		string saveMe = Session.Do("wait 2", "print");
		Assert.Contains("lbl_save_me \"Save me!\"", saveMe);
		Assert.Contains("lbl_item_count \"0\"", saveMe);
		string failed = Session.Do("tap btn_black", "wait 4", "print");
		Assert.Contains("lbl_text \"Level failed\"", failed);
		Assert.Contains("lbl_lives \"4\"", failed);
		Assert.Equal(4, PlayerPrefs.GetInt("pmf_user_lifes", 0));
		Assert.Equal(0, User.GetStarCountInLevel(4));
	}

	[Fact]
	public void ACherryRevivesDrataNexWithAShield()
	{
		Boot(3, cherries: 1);
		Play(4);
		Tilt("URDL");
		Assert.Contains("lbl_item_count \"1\"", Session.Do("wait 2", "print"));
		Session.Do("tap btn_rescue", "wait 1.5");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Assert.True(Hero().ps_shield.gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("pm_item_1", -1));
		Assert.Equal(5, PlayerPrefs.GetInt("pmf_user_lifes", 0));
		// It rolls on to the power pellet it had left behind.
		Session.Do("wait 3");
		Assert.True(Hero().gameObject.activeInHierarchy);
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
	}

	[Fact]
	public void PauseResumesRestartsAndEnds()
	{
		Boot(0);
		Play(1);
		Assert.Contains("p_pauseGUI(Clone)", Session.Do("tap btn_pause", "wait 2", "print"));
		Assert.Equal(GameMode.eState.paused, CGame.gameMode.State);
		Session.Do("tap btn_close", "wait 2");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Assert.Contains("lbl_level \"Level 1\"", Session.Do("tap btn_pause", "wait 2", "tap btn_restart", "wait 5", "print"));
		Assert.Equal(4, PlayerPrefs.GetInt("pmf_user_lifes", 0));
		Session.Do("tap btn_start", "wait 4", "tap btn_ok", "wait 4");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Assert.Contains("lbl_text \"Level failed\"", Session.Do("tap btn_pause", "wait 2", "tap btn_end", "wait 4", "print"));
		Assert.Equal(4, PlayerPrefs.GetInt("pmf_user_lifes", 0));
	}

	[Fact]
	public void SlowTimeOpensTheShopWithNoneAndSlowsTheLevelWithOne()
	{
		Boot(0);
		Play(1);
		Assert.Contains("p_iapScreenGUI(Clone)", Session.Do("tap btn_slowtime", "wait 1", "print"));

		Boot(0, slowtimes: 1);
		Play(1);
		Session.Do("tap btn_slowtime", "wait 3");
		Assert.Equal((0.5f, 0.5f, true), (CGame.gameMode.TimeElapseFactor, CGame.gameMode.GhostSpeedMultiplier, CGame.gameMode.IsSlowTime));
		Assert.Equal(0, PlayerPrefs.GetInt("pm_item_2", -1));
	}

	// A power pellet 100; the n-th ghost eaten on one pellet 500 × n.
	[Fact]
	public void ScoreRules_GhostsEatenOnAPowerPellet()
	{
		Boot(11);
		Play(12);
		Tilt("R");
		Session.Do("wait 2");
		Assert.Equal(100 + 500 + 1000 + 10, Earned());
	}

	// The stars: escaping (256) is needed; the quota of friends (16, where a level has no second
	// mission) and the first mission (1) add one each. Map 3 asks for one friend and 11500 points;
	// map 10 for one friend, who must eat no dots.
	[Fact]
	public void StarRules_TheFriendsQuotaAndTheirDots()
	{
		Boot(2);
		Play(3);
		Tilt("URDLURU");
		Session.Do("wait 8");
		Assert.Equal(2, User.GetStarCountInLevel(3));

		// DrataNex out alone: the level stays open until the player ends it.
		Boot(2);
		Play(3);
		Tilt("URDLRU");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Session.Do("tap btn_pause", "wait 2", "tap btn_end", "wait 8");
		Assert.Equal(1, User.GetStarCountInLevel(3));

		// Both saved, the friend having eaten dots on the way: no star for the first mission.
		Boot(9);
		Play(10);
		Tilt("URLDRULRU");
		Session.Do("wait 8");
		Assert.Equal(2, User.GetStarCountInLevel(10));

		// Both saved, DrataNex alone eating, while the friend waits beneath it and then behind it.
		Boot(9);
		Play(10);
		Tilt("URDLDLDRULRU");
		Session.Do("wait 8");
		Assert.Equal(3, User.GetStarCountInLevel(10));
	}

	// A life goes when a level fails (a pause End after 10 s too) or is restarted; never for a
	// premium player.
	[Fact]
	public void LifeRules()
	{
		Boot(0);
		Play(1);
		Session.Do("wait 10", "tap btn_pause", "wait 2", "tap btn_end", "wait 6");
		Assert.Equal(4, PlayerPrefs.GetInt("pmf_user_lifes", 0));

		Boot(3, more: () => User.HasPremiumIAP = true);
		try
		{
		Play(4);
		Tilt("URDL");
		Session.Do("wait 2", "tap btn_black", "wait 6");
		Assert.Equal(5, PlayerPrefs.GetInt("pmf_user_lifes", 5));
		Session.Do("tap btn_restart", "wait 5", "tap btn_start", "wait 4", "tap btn_ok", "wait 4");
		Assert.Equal(GameMode.eState.inprogress, CGame.gameMode.State);
		Session.Do("tap btn_pause", "wait 2", "tap btn_restart", "wait 5");
		Assert.Contains("lbl_level \"Level 4\"", Session.Do("print"));
		Assert.Equal(5, PlayerPrefs.GetInt("pmf_user_lifes", 5));
		}
		finally
		{
			User.HasPremiumIAP = false;
		}
	}
}
