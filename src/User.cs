/*
 * Keeps the player's saved progress in static state: completed levels with stars, points and
 * collectible flags, mission counters, lives on a timed refill, inbox items and purchase flags.
 * The static constructor loads it on first access. Load reads the "saveData" JSON or falls back to
 * defaults. It then loads UserSaveData and the inbox, and when a social login exists it pulls
 * cloud data that MergeUserData folds in by keeping the higher value of each field. CompleteLevel
 * and the other mutators call Save, which writes the JSON and, when logged in, synchronizes up.
 * The next-level lookup is cached and recomputed only after needUpdateActualLevelSaveData is set,
 * which the progress-changing methods do.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class User
{
	/// <summary>
	/// Thirty minutes per refilled life. Elsewhere it is multiplied by 10,000,000 to turn seconds
	/// into DateTime ticks of 100 ns.
	/// </summary>
	public const long NEXT_LIFE_TIME_IN_SEC = 30 * 60;
	public const int MAX_LIFE_IAP = 15;
	public const int EPISODE_UNLOCK_REWARD_TIMESLOW = 3;
	public const int EPISODE_UNLOCK_REWARD_REVIVE = 5;

	/// <summary>
	/// The current life cap, 5 by default. The Has10LivesIAP setter and Load raise it to
	/// MAX_LIFE_IAP, and Reset puts it back to 5.
	/// </summary>
	public static int MAX_LIFE = 5;

	/// <summary>
	/// Revive item count given when no save data is found.
	/// </summary>
	public static int STARTER_CHERRY = 0;

    /// <summary>
    /// Runs on first access to any User member. ServerData is initialized first so that it is ready
    /// when Load's default path calls ServerData.IsPremiumUser.
    /// </summary>
    static User() {
        ServerData.Init();
		Load();
    }

    /// <summary>
    /// True when any of three sources is set: the stored flag, the 10-lives purchase or the premium
    /// purchase. The setter changes only the stored flag, so assigning false still reads true while
    /// either purchase flag is set.
    /// </summary>
    public static bool IsPremium
    {
        get
        {
            return _isPremium || Has10LivesIAP || HasPremiumIAP;
        }
        set
        {
            _isPremium = value;
        }
    }

	private static bool _isPremium = false;

	public static ZenraTra.Episode.eID actualEpisodeId = ZenraTra.Episode.eID.episode_1;
	/// <summary>
	/// Stays -1 until Load sets it, to 1 by default. MergeUserData raises it to the cloud value
	/// when that is higher.
	/// </summary>
	public static int actualMapIndex = -1;
	/// <summary>
	/// Lookups return the first entry with a matching mapIndex. CompleteLevel updates an existing
	/// entry rather than adding a second one.
	/// </summary>
	public static List<LevelStars> completedLevels = new List<LevelStars>();
	public static List<MissionSaveData> missionSaveDatas = new List<MissionSaveData>();

	public static List<ZenraTra.InboxItem> inboxItems = new List<ZenraTra.InboxItem>();

	/// <summary>
	/// In-memory count. The Lifes property writes changes through to PlayerPrefs; writing this
	/// field directly does not.
	/// </summary>
	public static int lifes = MAX_LIFE;
	/// <summary>
	/// DateTime ticks at which the next life is due. 0 means it was never set, which CheckLife
	/// treats as a fresh start.
	/// </summary>
	public static long nextLifeTime = 0;
	#region User List

	/// <summary>
	/// Adds stars only for levels that IsLevelInPublicBuild accepts. For example, public levels 1
	/// with 3 stars and 2 with 2 stars give 5.
	/// </summary>
	public static int StarCount {
		get {
			int count = 0;
			if(completedLevels != null){
				foreach(var level in completedLevels){
					if(ZenraTra.MapLevel.IsLevelInPublicBuild(level.mapIndex)){
						count += level.starCount;
					}
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Linear search returning the stars of the first matching entry. Returns 0 both for a level
	/// with no entry and for a null list.
	/// </summary>
	public static int GetStarCountInLevel(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){
					return level.starCount;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Walks all levels in Storage, not completedLevels, so levels of the episode without an entry
	/// add 0 through GetStarCountInLevel.
	/// </summary>
	public static int GetStarCountInEpisode(ZenraTra.Episode.eID episodeId)
	{
		int count = 0;
		foreach (var data in ZenraTra.Storage.Instance.levels){
			if(data.episodeId == episodeId && ZenraTra.MapLevel.IsLevelInPublicBuild(data.mapIndex)){
				count += GetStarCountInLevel(data.mapIndex);
			}
		}
		return count;
	}

	/// <summary>
	/// Same first-match lookup as GetStarCountInLevel, returning 0 when the level has no entry.
	/// </summary>
	public static int GetPointInLevel(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){
					return level.points;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// This and the next two lookups return the stored collectible flag of the first matching
	/// entry, or false when there is none.
	/// </summary>
	public static bool IsKeyCompletedInLevel(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){
					return level.keyCompleted;
				}
			}
		}
		return false;
	}

	public static bool IsOrangeCompletedInLevel(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){
					return level.orangeCompleted;
				}
			}
		}
		return false;
	}
	
	public static bool IsBananaCompletedInLevel(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){
					return level.bananaCompleted;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// An episode counts as completed when every map level of that episode has an entry, whatever
	/// its star count. An episode with no listed map levels returns true.
	/// </summary>
	public static bool IsEpisodeCompleted(ZenraTra.Episode.eID episodeId)
	{
		List<ZenraTra.MapLevel> mapLevels = ZenraTra.MapLevel.GetMapLevelList();
		foreach(ZenraTra.MapLevel ml in mapLevels){
			if(ml.episodeId == episodeId){
				if(completedLevels.Find(ls => ls.mapIndex == ml.index) == null){
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Counts entries with the orange flag whose Storage level belongs to the episode. The Storage
	/// lookup is dereferenced directly, so each completed mapIndex is expected to have level data.
	/// </summary>
	public static int GetOrangeCountInEpisode (ZenraTra.Episode.eID episodeId)
	{
		int count = 0;
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.orangeCompleted && ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(level.mapIndex).episodeId == episodeId){
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Same counting as GetOrangeCountInEpisode, for the banana flag.
	/// </summary>
	public static int GetBananaCountInEpisode(ZenraTra.Episode.eID episodeId)
	{
		int count = 0;
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.bananaCompleted && ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(level.mapIndex).episodeId == episodeId){
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Same counting as GetOrangeCountInEpisode, for the key flag.
	/// </summary>
	public static int GetMissionKeyCountInEpisode(ZenraTra.Episode.eID episodeId)
	{
		int count = 0;
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.keyCompleted && ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(level.mapIndex).episodeId == episodeId){
					count++;
				}
			}
		}
		return count;
	}
	#endregion

	/// <summary>
	/// Records a level result, keeping the better of the stored and new value for each field. For
	/// an existing entry, mission events fire only for a newly reached 3 stars or a newly collected
	/// item, and Save runs only if something improved. A new entry fires an event for each achieved
	/// item and is always saved. For example, stored 2 stars and 100 points, given 3 stars and 80
	/// points, ends as 3 stars and 100 points, sends complete_level_3_stars and saves.
	/// </summary>
	public static void CompleteLevel(int mapIndex, int starCount, int points, bool bananaCompleted, bool orangeCompleted, bool keyCompleted)
	{

		// The debugState values 401 to 412 mark how far this method got. They are written only
		// when a game mode exists.
		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 401;

		// Zero or negative stars record nothing, so a failed run leaves no entry.
		if(starCount <= 0){
			return;
		}


		// Set before the lookup so the cached next level is recomputed even when nothing improves.
		needUpdateActualLevelSaveData = true;

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 402;


		// Only the upper bound matters after the check above. For example, 5 becomes 3.
		starCount = Mathf.Clamp(starCount, 0, 3);

		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level != null && level.mapIndex == mapIndex){

					if (CGame.gameMode != null)
						CGame.gameMode.debugState = 403;

					bool needSave = false;

					// Only an improvement counts. Replaying for fewer stars keeps the old count
					// and sends no event.
					if(level.starCount < starCount){

						if (CGame.gameMode != null)
							CGame.gameMode.debugState = 404;


						level.starCount = starCount;
						if(starCount == 3){
							ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.complete_level_3_stars, 1);
						}
						needSave = true;


						if (CGame.gameMode != null)
							CGame.gameMode.debugState = 405;

					}

					if(level.points < points){
						if (CGame.gameMode != null)
							CGame.gameMode.debugState = 406;

						level.points = points;
						needSave = true;
					}

					// Flags only go from false to true, so each collectible event fires at most
					// once per level through this path.
					if(bananaCompleted && !level.bananaCompleted){
						ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_banana, 1);
						level.bananaCompleted = true;
						needSave = true;
					}

					if(orangeCompleted && !level.orangeCompleted){
						ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_orange, 1);
						level.orangeCompleted = true;
						needSave = true;
					}

					if(keyCompleted && !level.keyCompleted){
						ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_keys, 1);
						level.keyCompleted = true;
						needSave = true;
					}

					// Save rewrites all user data and may synchronize with the server, so it is
					// skipped when nothing improved.
					if(needSave){
						
						if (CGame.gameMode != null)
							CGame.gameMode.debugState = 407;

						Save();
					}

					needUpdateActualLevelSaveData = true;
					return;
				}
			}
		}

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 408;

		// Reached when no entry matched. A null list skipped the loop above and is created here.
		if(completedLevels == null){
			completedLevels = new List<LevelStars>();
		}

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 409;

		// A first completion has no earlier values to compare with, so each achieved condition
		// sends its event.
		if(starCount == 3){
			ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.complete_level_3_stars, 1);
		}
		if(bananaCompleted){
			ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_banana, 1);
		}
		if(orangeCompleted){
			ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_orange, 1);
		}
		if(keyCompleted){
			ZenraTra.MissionSystem.SendMissionEvent(ZenraTra.MissionSystem.eMissionEvent.collect_keys, 1);
		}

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 410;


		completedLevels.Add(new LevelStars(mapIndex, starCount, points, bananaCompleted, orangeCompleted, keyCompleted));
		// The social completeLevel event is sent only when an entry is first added, not on
		// replays.
		ZenraTra.SocialPlayerEvent.SendSocialPlayerEvent(ZenraTra.SocialPlayerEvent.eEventId.completeLevel, mapIndex);

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 411;

		Save();

		if (CGame.gameMode != null)
			CGame.gameMode.debugState = 412;

		needUpdateActualLevelSaveData = true;
	}

	/// <summary>
	/// Dirty flag for the cached value below. It starts true so the first call computes the value.
	/// </summary>
	public static bool needUpdateActualLevelSaveData = true;

	private static ZenraTra.LevelSaveData actualLevelSaveData = null;

    /// <summary>
    /// Returns the level to play next: the Storage entry after the highest completed mapIndex, or
    /// that highest level itself when no next entry exists, or mapIndex 1 when the first lookup
    /// yields null. For example, completed levels 1 to 7 give 8, or 7 if level 8 has no data. The
    /// flag is cleared first, so the result stays cached until something sets it again.
    /// </summary>
    public static ZenraTra.LevelSaveData GetActualLevelSaveData()
    {
        if (!needUpdateActualLevelSaveData)
        {
            return actualLevelSaveData;
        }
        needUpdateActualLevelSaveData = false;
		actualLevelSaveData = GetLastCompletedLevelSaveData();
		if(actualLevelSaveData == null)
        {
			actualLevelSaveData = ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(1);
        }
        else
        {
			ZenraTra.LevelSaveData nextLevelSaveData = ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(actualLevelSaveData.mapIndex + 1);
            if (nextLevelSaveData != null)
            {
				actualLevelSaveData = nextLevelSaveData;
            }
        }
		return actualLevelSaveData;
	}

	/// <summary>
	/// Returns -1 when no level data could be found at all.
	/// </summary>
	public static int GetActualLevelSaveDataId()
	{
		ZenraTra.LevelSaveData levelSaveData = GetActualLevelSaveData();
		if (levelSaveData == null)
		{
			return -1;
		}
		return levelSaveData.mapIndex;
	}

	/// <summary>
	/// Takes the highest mapIndex, not the most recently added one. For example, entries 3, 7 and 5
	/// give 7. With no entries it looks up mapIndex -1.
	/// </summary>
	private static ZenraTra.LevelSaveData GetLastCompletedLevelSaveData()
	{
		int mapIndex = -1;

		if(completedLevels != null){
			for(int i = 0; i < completedLevels.Count; i++){
				if(mapIndex == -1 || completedLevels[i].mapIndex > mapIndex){
					mapIndex = completedLevels[i].mapIndex;
				}
			}
		}

		return ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(mapIndex);
	}

	/// <summary>
	/// Only an entry with at least one star counts. Zero-star entries, which LoadFromHashtable and
	/// MergeUserData can create, return false.
	/// </summary>
	public static bool IsLevelUnlocked(int mapIndex)
	{
		if(completedLevels != null){
			foreach(var level in completedLevels){
				if(level.mapIndex == mapIndex && level.starCount > 0){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Missions are identified by the pair of id and episode. Returns null when no pair matches.
	/// </summary>
	public static MissionSaveData GetMissionSaveData(int missionId, ZenraTra.Episode.eID episodeId)
	{
		foreach(var msd in missionSaveDatas){
			if(msd.id == missionId && msd.episodeId == (int)episodeId){
				return msd;
			}
		}

		return null;
	}

	/// <summary>
	/// Always marks the next level for recomputation, but advances only when the current episode is
	/// complete. It then resets LastShowedEpisodeId, which also persists it, updates the GUI and
	/// saves.
	/// </summary>
	public static void ChangeEpisode()
	{
		needUpdateActualLevelSaveData = true;
		if(!IsEpisodeCompleted(actualEpisodeId)){
			return;
		}

		// Moves to the next enum value. For example, episode_2 becomes episode_3.
		actualEpisodeId = (ZenraTra.Episode.eID)((int)actualEpisodeId + 1);
		LastShowedEpisodeId = ZenraTra.Episode.eID.max;

		CGame.popupLayer.CloseMissionInfoGUI();
		CGame.menuLayer.PlayEpisodeUnlockScenario();
		CGame.menuLayer.ChangeMapGUIGates();
		Save();

		// Episodes outside episode_1 to episode_7 keep the default episode_unlock_01.
		eAchievement achievementId = eAchievement.episode_unlock_01;
		switch(User.actualEpisodeId){
		case ZenraTra.Episode.eID.episode_1: achievementId = eAchievement.episode_unlock_01; break;
		case ZenraTra.Episode.eID.episode_2: achievementId = eAchievement.episode_unlock_02; break;
		case ZenraTra.Episode.eID.episode_3: achievementId = eAchievement.episode_unlock_03; break;
		case ZenraTra.Episode.eID.episode_4: achievementId = eAchievement.episode_unlock_04; break;
		case ZenraTra.Episode.eID.episode_5: achievementId = eAchievement.episode_unlock_05; break;
		case ZenraTra.Episode.eID.episode_6: achievementId = eAchievement.episode_unlock_06; break;
		case ZenraTra.Episode.eID.episode_7: achievementId = eAchievement.episode_unlock_07; break;
		}
		// Reports the new episode's achievement and every lower one at 100. For example, episode_3
		// reports 03, 02 and 01. It counts down by enum value, so the episode_unlock values need
		// to be consecutive.
		for(int itId = (int)achievementId; itId >= (int)eAchievement.episode_unlock_01; itId--){
			PluginManager.social.ReportAchievement(ZenraTra.Plugins.Social.SocialAdapterType.GooglePlayServices, (eAchievement)itId, 100);
		}
	}

	/// <summary>
	/// Does nothing unless all levels of the episode have entries. Otherwise it forces the Episode
	/// to completed and, if that Episode then reports completed, calls ChangeEpisode, which checks
	/// actualEpisodeId rather than episodeId.
	/// </summary>
	public static void UnlockEpisode(ZenraTra.Episode.eID episodeId)
	{
		if(!IsEpisodeCompleted(episodeId)){
			return;
		}

		ZenraTra.Episode epi = ZenraTra.Episode.GetEpisode(episodeId);
		if(epi != null){
			epi.ForceCompleted = true;
			CGame.popupLayer.CloseMissionInfoGUI();
			if(epi.IsCompleted){
				ChangeEpisode();
			}
		}
	}

	/// <summary>
	/// Cache of the PlayerPrefs flag: -1 means not read yet, otherwise 0 or 1.
	/// </summary>
	private static int has10LivesNeeded = -1;

	/// <summary>
	/// PlayerPrefs is read once and the cached value is served after that. Setting true raises
	/// MAX_LIFE to 15; setting false does not lower it.
	/// </summary>
	public static bool Has10LivesIAP
	{
		get
		{
			if(has10LivesNeeded == -1){
				has10LivesNeeded = PlayerPrefs.GetInt("pmf_user_has_10_lives_iap", 0);
			}
			return has10LivesNeeded == 1;
		}
		set
		{
			PlayerPrefs.SetInt("pmf_user_has_10_lives_iap", value ? 1 : 0);
			if(value)
				MAX_LIFE = MAX_LIFE_IAP;

			has10LivesNeeded = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Same caching scheme as has10LivesNeeded.
	/// </summary>
	private static int hasPremiumIAPNeeded = -1;

	public static bool HasPremiumIAP
	{
		get
		{
			if(hasPremiumIAPNeeded == -1){
				hasPremiumIAPNeeded = PlayerPrefs.GetInt("pmf_user_has_premium_iap", 0);
			}
			return hasPremiumIAPNeeded == 1;
		}
		set
		{
			PlayerPrefs.SetInt("pmf_user_has_premium_iap", value ? 1 : 0);
			hasPremiumIAPNeeded = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Not cached, so each read goes to PlayerPrefs.
	/// </summary>
	public static bool HasNoAdsIAP
	{
		get
		{
			return PlayerPrefs.GetInt("pmf_user_has_noads_iap", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("pmf_user_has_noads_iap", value ? 1 : 0);
		}
	}

	#region Nex Life

	/// <summary>
	/// The setter persists every change but does not clamp, so callers keep the value within 0 to
	/// MAX_LIFE.
	/// </summary>
	public static int Lifes
	{
		get
		{
			return lifes;
		}
		
		set
		{
			lifes = value;
			PlayerPrefs.SetInt("pmf_user_lifes", value);
		}
	}
	
	/// <summary>
	/// Stored as a string because PlayerPrefs has no long setter. Load parses it back with
	/// long.Parse.
	/// </summary>
	public static long NextLifeTime
	{
		get
		{
			return nextLifeTime;
		}
		set
		{
			nextLifeTime = value;
			PlayerPrefs.SetString("pmf_user_nextlifetime", value + "");
		}
	}
	
	/// <summary>
	/// Does nothing at 0 lives. The refill timer starts only when a life is lost from full; below
	/// full, the running timer continues. For example, at 5 of 5 at time T, the next life is due at
	/// T plus 30 minutes and 4 lives remain.
	/// </summary>
	public static void DecreaseLife()
	{
		if (Lifes > 0)
		{
			if (Lifes == MAX_LIFE)
			{
				// One second is 10,000,000 ticks, so this is now plus 30 minutes in ticks.
				NextLifeTime = System.DateTime.Now.Ticks + NEXT_LIFE_TIME_IN_SEC * 10000000L;
			}
			Lifes--;
		}
	}

	/// <summary>
	/// No effect when already full. Otherwise it adds and caps, so 3 plus 4 with a cap of 5 gives
	/// 5. The timer is not touched.
	/// </summary>
	public static void AddLife(int count)
	{
		if (Lifes < MAX_LIFE)
		{
			Lifes += count;
			if (Lifes > MAX_LIFE)
			{
				Lifes = MAX_LIFE;
			}
		}
	}
	
	/// <summary>
	/// Grants lives earned since the due time. A never-set timer of 0 adds 20, which the cap cuts
	/// to MAX_LIFE, and moves NextLifeTime to 20 intervals after tick 0, a time already in the
	/// past.
	/// </summary>
	public static void CheckLife()
	{
		if ((NextLifeTime < System.DateTime.Now.Ticks && Lifes < MAX_LIFE) ||
		     NextLifeTime == 0)
		{
			// One life when the due time has passed by less than two full intervals.
			long add = 1;
			
			if (NextLifeTime == 0)
			{
				add = 20;
			}
			else
			{
				// Whole intervals elapsed since the due time. For example, 65 minutes past due
				// gives 3900 / 1800 = 2, so 2 lives are added.
				long diff = (System.DateTime.Now.Ticks - NextLifeTime) / 10000000L / NEXT_LIFE_TIME_IN_SEC;
				if (diff >= 1)
				{
					add = diff;
				}
			}
			
			if (add > 0)
			{
				Lifes += (int)add;
				if (Lifes > MAX_LIFE)
				{
					Lifes = MAX_LIFE;
				}
				// Moves the due time forward by the intervals granted instead of restarting from
				// now. This happens even when the cap discarded some of the added lives.
				NextLifeTime += add * NEXT_LIFE_TIME_IN_SEC * 10000000L;
			}
		}
	}
	#endregion

	#region InboxItems

	/// <summary>
	/// Rebuilds the list from the JSON array under "inboxitems". The "nodata" default means nothing
	/// was stored, and the list stays empty.
	/// </summary>
	private static void LoadInboxItems()
	{
		inboxItems.Clear();
		string loadedJson = PlayerPrefs.GetString("pmf_user_inboxitems", "nodata");
		if(loadedJson != "nodata"){
			Hashtable ht = MiniJSON_Old.JsonDecode(loadedJson) as Hashtable;

			if(ht["inboxitems"] != null)
			{
				ArrayList iItems = ht["inboxitems"] as ArrayList;

				foreach(object o in iItems)
				{
					ZenraTra.InboxItem iItem = new ZenraTra.InboxItem();
					iItem.LoadFromHashTable(o as Hashtable);
					inboxItems.Add(iItem);
				}
			}
		}
	}

	/// <summary>
	/// Writes every item as {"inboxitems": [...]}, the shape LoadInboxItems reads back.
	/// </summary>
	private static void SaveInboxItems()
	{
		Hashtable jsonHT = new Hashtable();
		ArrayList iItems = new ArrayList();

		foreach(ZenraTra.InboxItem iItem in inboxItems){
			iItems.Add(iItem.ToHashtable());
		}

		jsonHT["inboxitems"] = iItems;
		PlayerPrefs.SetString("pmf_user_inboxitems", MiniJSON_Old.JsonEncode(jsonHT));
	}

	/// <summary>
	/// Saves first, then refreshes both the map counter and the inbox popup.
	/// </summary>
	public static void AddInboxItem(ZenraTra.InboxItem inboxItem)
	{
		if(inboxItems != null){
			inboxItems.Add(inboxItem);
			SaveInboxItems();
			CGame.menuLayer.RefreshMapGUIInboxItemCount();
			CGame.popupLayer.RefreshInboxGUI();
		}
	}

	/// <summary>
	/// Items not in the list are ignored. The map counter always refreshes; the inbox popup
	/// refreshes only when needRefresh is true.
	/// </summary>
	public static void RemoveInboxItem(ZenraTra.InboxItem iItem, bool needRefresh)
	{
		if(inboxItems.Contains(iItem))
		{
			inboxItems.Remove(iItem);
			SaveInboxItems();
			CGame.menuLayer.RefreshMapGUIInboxItemCount();
			if(needRefresh)
			{
				CGame.popupLayer.RefreshInboxGUI();
			}
		}
	}

	#endregion

	/// <summary>
	/// eID.max stands for no episode shown yet. Load and ChangeEpisode set it back to this value.
	/// </summary>
	public static ZenraTra.Episode.eID lastShowedEpisodeId = ZenraTra.Episode.eID.max;

	public static ZenraTra.Episode.eID LastShowedEpisodeId
	{
		get
		{
			return lastShowedEpisodeId;
		}
		set
		{
			lastShowedEpisodeId = value;
			PlayerPrefs.SetInt("pmf_user_lastShowedEpisodeId", (int)value);
		}
	}

	/// <summary>
	/// Wipes all PlayerPrefs but carries RevRec.TXID across the wipe by reading it before DeleteAll
	/// and writing it back after. It then restores defaults, reloads locally and logs out.
	/// </summary>
	public static void Reset()
	{
		int tempTXID = RevRec.TXID;

		CGame.menuLayer.ResetMapGUI();

		UserSaveData.LastPosOnMap = float.MaxValue;
		
		PlayerPrefs.DeleteAll();
		ZenraTra.MissionSystem.ResetMissions();
		MAX_LIFE = 5;
		needUpdateActualLevelSaveData = true;

		RevRec.TXID = tempTXID;

		// Written after the wipe so the version survives it.
		UserSaveData.Version = CGame.VERSION;

		Item.GetItem(Item.eID.revive).Count = 0;
		Item.GetItem(Item.eID.slowtime).Count = 0;

		// Loads with sync false so cloud data is not merged back into the reset state.
		Load(false);
		ZenraTra.MapLevel.ResetActualLevelId();

		CGame.menuLayer.RefreshMap();

		// While still logged in, the reset state is synchronized up before Logout.
		if (PluginManager.social != null && PluginManager.social.IsLoggedIn()) {
            ZenraTra.ServerCommunication.SynchronizeUp(null);
        }

    	if (PluginManager.social != null)
    	{
    		PluginManager.social.Logout();
    	}

		CGame.menuLayer.RefreshMainMenuGUI();
		// ServerData is reinitialized after the wipe, and the premium flag is taken from it.
		ServerData.Init();
		IsPremium = ServerData.IsPremiumUser();

		CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.mainmenu);
	}

	public static void Load() {
		Load(true);
	}

	/// <summary>
	/// Parses saved JSON when present, otherwise applies defaults. Lives and the refill timer
	/// always come from their own PlayerPrefs keys, not from the JSON.
	/// </summary>
	public static void Load(bool sync)
	{
		Debug.Log("Loading User data");
		string loadedJson = PlayerPrefs.GetString("saveData", "nodata");
		if(loadedJson == "nodata"){ //load defaults if there is no saved data
			Debug.Log("User data not found");
			IsPremium = ServerData.IsPremiumUser();
			actualEpisodeId = ZenraTra.Episode.eID.episode_1;
			actualMapIndex = 1;
			completedLevels = new List<LevelStars>();
			missionSaveDatas = new List<MissionSaveData>();

			lifes = PlayerPrefs.GetInt("pmf_user_lifes", MAX_LIFE);
			nextLifeTime = long.Parse(PlayerPrefs.GetString("pmf_user_nextlifetime", "0"));
			lastShowedEpisodeId = ZenraTra.Episode.eID.max;
			Item.GetItem(Item.eID.revive).Count = STARTER_CHERRY;
		}
		else{
			LoadFromHashtable(MiniJSON_Old.JsonDecode(loadedJson) as Hashtable);
		}
		needUpdateActualLevelSaveData = true;

        UserSaveData.Load();

		// Reapplied on each load because MAX_LIFE starts at 5. The lives default above was read
		// with the cap in effect at that moment.
		if(Has10LivesIAP)
			MAX_LIFE = MAX_LIFE_IAP;

		LoadInboxItems();

		// The merge runs later, in the MergeUserData callback, and only when sync is true and a
		// social login exists.
		if(PluginManager.social != null && sync && PluginManager.social.IsLoggedIn()){
            ZenraTra.ServerCommunication.SynchronizeDown(MergeUserData);
		}
	}

	/// <summary>
	/// A null table takes the same defaults as missing data. Otherwise each missing key falls back
	/// on its own: premium to ServerData, episode to the raw value 1, map index to 1.
	/// </summary>
	private static void LoadFromHashtable(Hashtable ht)
	{
		if(ht == null){
			Logger.Error("User: hashtable is null!");
			IsPremium = ServerData.IsPremiumUser();
			actualEpisodeId = ZenraTra.Episode.eID.episode_1;
			actualMapIndex = 1;
			completedLevels = new List<LevelStars>();
			missionSaveDatas = new List<MissionSaveData>();

			lifes = PlayerPrefs.GetInt("pmf_user_lifes", MAX_LIFE);
			nextLifeTime = long.Parse(PlayerPrefs.GetString("pmf_user_nextlifetime", "0"));
			lastShowedEpisodeId = ZenraTra.Episode.eID.max;
			Item.GetItem(Item.eID.revive).Count = STARTER_CHERRY;
			return;
		}

		Debug.Log("Loading User data from Hashtable");

		IsPremium = ht["IP"] != null ? int.Parse(ht["IP"].ToString()) == 1 : ServerData.IsPremiumUser();
		actualEpisodeId = (ZenraTra.Episode.eID)(ht["aEId"] != null ? int.Parse(ht["aEId"].ToString()) : 1);
		actualMapIndex = ht["aMI"] != null ? int.Parse(ht["aMI"].ToString()) : 1;

		lifes = PlayerPrefs.GetInt("pmf_user_lifes", MAX_LIFE);
		nextLifeTime = long.Parse(PlayerPrefs.GetString("pmf_user_nextlifetime", "0"));
		// Unlike the JSON fields, this comes from its own PlayerPrefs key, written by the
		// LastShowedEpisodeId setter.
		lastShowedEpisodeId = (ZenraTra.Episode.eID)PlayerPrefs.GetInt("pmf_user_lastShowedEpisodeId", (int)ZenraTra.Episode.eID.max);
		
		ArrayList l_completedLevels = ht["cLs"] != null ? ht["cLs"] as ArrayList : new ArrayList();
		ArrayList l_missionSaveDatas = ht["mSDs"] != null ? ht["mSDs"] as ArrayList : new ArrayList();

		completedLevels = new List<LevelStars>();
		foreach(var l in l_completedLevels){
			Hashtable level = l as Hashtable;
			int mapIndex = level["mI"] != null ? int.Parse(level["mI"].ToString()) : 0;
			int starCount = level["ss"] != null ? int.Parse(level["ss"].ToString()) : 0;
			int points = level["ps"] != null ? int.Parse(level["ps"].ToString()) : 0;
			bool banana = level["bc"] != null ? int.Parse(level["bc"].ToString()) == 1 : false;
			bool orange = level["oc"] != null ? int.Parse(level["oc"].ToString()) == 1 : false;
			bool key = level["kc"] != null ? int.Parse(level["kc"].ToString()) == 1 : false;

			// Entries without a positive mapIndex are dropped, while a 0-star entry is kept.
			if(mapIndex > 0){
				LevelStars l_star = new LevelStars(mapIndex, starCount, points, banana, orange, key);
				completedLevels.Add(l_star);
			}
		}

		missionSaveDatas = new List<MissionSaveData>();
		foreach(var m in l_missionSaveDatas){
			Hashtable mission = m as Hashtable;
			// Mission fields are parsed without null checks, so id, eId and aC must all be
			// present.
			MissionSaveData mData = new MissionSaveData(
			    int.Parse(mission["id"].ToString()),
			    int.Parse(mission["eId"].ToString()),
			    int.Parse(mission["aC"].ToString())
			    );
			missionSaveDatas.Add(mData);
			// Called after each add with the whole list built so far.
			ZenraTra.MissionSystem.UpdateMissions(missionSaveDatas);
		}
	}

	/// <summary>
	/// The whole state is serialized through ToHashtable and stored under "saveData", the key Load
	/// reads. A social login triggers a synchronize up.
	/// </summary>
	public static void Save()
	{
		string saveJson = MiniJSON_Old.JsonEncode(ToHashtable());
		PlayerPrefs.SetString("saveData", saveJson);

		if(PluginManager.social != null && PluginManager.social.IsLoggedIn()){
            ZenraTra.ServerCommunication.SynchronizeUp(delegate(bool success) {
                Logger.Log("Server: SynchronizeUp - " + success);
            });
		}
	}

	/// <summary>
	/// Merges a cloud snapshot. Premium can only turn on, and episode and map index only increase.
	/// Per level it keeps the maximum stars and points and ORs the collectible flags; missions keep
	/// the higher count. For example, local 2 stars and 500 points with cloud 3 stars and 400
	/// points gives 3 stars and 500 points.
	/// </summary>
	private static void MergeUserData(string cloudData)
	{
		bool needSave = false;
		Debug.Log("mergedata: " + cloudData);

        ZenraTra.ServerCommunication.UserSyncData peer = new ZenraTra.ServerCommunication.UserSyncData(MiniJSON_Old.JsonDecode(cloudData) as Hashtable);

		if(!IsPremium && peer.isPremium){
			PlayerPrefs.SetInt("pmf_ipr", 1);
			IsPremium = true;
		}

		if((int)actualEpisodeId < peer.actualEpisodeId){
			actualEpisodeId = (ZenraTra.Episode.eID)peer.actualEpisodeId;
		}

		// The local map index is recomputed from the cached next level before it is compared with
		// the cloud value.
		ZenraTra.LevelSaveData actLevelSaveData = GetActualLevelSaveData();
		if (actLevelSaveData != null)
		{
			actualMapIndex = actLevelSaveData.mapIndex;
		}

		if(actualMapIndex < peer.actualMapIndex){
			actualMapIndex = peer.actualMapIndex;
		}

		// Cloud levels with no local entry are collected here and appended after the loop.
		List<LevelStars> newCompletedLevels = new List<LevelStars>();

		if(peer.completedLevels != null)
		{
			foreach(var l in peer.completedLevels){
				Hashtable level = l as Hashtable;
				int mapIndex = level["mI"] != null ? int.Parse(level["mI"].ToString()) : 0;
				int starCount = level["ss"] != null ? int.Parse(level["ss"].ToString()) : 0;
				int points = level["ps"] != null ? int.Parse(level["ps"].ToString()) : 0;
				bool banana = level["bc"] != null ? int.Parse(level["bc"].ToString()) == 1 : false;
				bool orange = level["oc"] != null ? int.Parse(level["oc"].ToString()) == 1 : false;
				bool key = level["kc"] != null ? int.Parse(level["kc"].ToString()) == 1 : false;

				if(mapIndex > 0){
					bool alreadyInList = false;
					foreach(LevelStars mylevel in completedLevels){
						if(mylevel.mapIndex == mapIndex){
							alreadyInList = true;
							if(mylevel.starCount < starCount){
								mylevel.starCount = starCount;
								needSave = true;
							}

							if(mylevel.points < points){
								mylevel.points = points;
								needSave = true;
							}

							if(banana && !mylevel.bananaCompleted){
								mylevel.bananaCompleted = true;
								needSave = true;
							}

							if(orange && !mylevel.orangeCompleted){
								mylevel.orangeCompleted = true;
								needSave = true;
							}

							if(key && !mylevel.keyCompleted){
								mylevel.keyCompleted = true;
								needSave = true;
							}
						}
					}
					
					if(!alreadyInList){
						newCompletedLevels.Add(new LevelStars(mapIndex, starCount, points, banana, orange, key));
						needSave = true;
					}
				}
			}
		}
		foreach(var l in newCompletedLevels){
			completedLevels.Add(l);
		}

		List<MissionSaveData> newMissionSaveDatas = new List<MissionSaveData>();
		if(peer.missionSaveDatas != null)
		{
			foreach(var m in peer.missionSaveDatas)
			{
				bool alreadyInList = false;
				foreach(MissionSaveData mySData in missionSaveDatas){
					if(mySData.id == int.Parse((m as Hashtable)["id"].ToString())&& 
					   mySData.episodeId == int.Parse((m as Hashtable)["eId"].ToString()))
					{
						alreadyInList = true;
						if(mySData.actualCount < int.Parse((m as Hashtable)["aC"].ToString()))
						{
							mySData.actualCount = int.Parse((m as Hashtable)["aC"].ToString());
							needSave = true;
						}
					}
				}
				
				if(!alreadyInList){
					newMissionSaveDatas.Add(
						new MissionSaveData(
						int.Parse((m as Hashtable)["id"].ToString()), 
						int.Parse((m as Hashtable)["eId"].ToString()),
						int.Parse((m as Hashtable)["aC"].ToString())
						)
					);
					needSave = true;
				}

				// needSave stays set once any change is seen. From then on, UpdateMissions runs
				// after each cloud mission with the new missions gathered so far.
				if(needSave){
					ZenraTra.MissionSystem.UpdateMissions(newMissionSaveDatas);
				}
			}
		}
		// New cloud missions are appended only after all comparisons.
		missionSaveDatas.AddRange(newMissionSaveDatas);

		// Puts the local player, with the merged progress, into SocialPlayer.players. It removes
		// any friend entry with the same id, and creates the list if it is null.
		if(ZenraTra.SocialPlayer.players != null && PluginManager.social.GetMe() != null)
		{
			if(ZenraTra.SocialPlayer.GetSocialPlayerById(PluginManager.social.GetMe().id) == null){
				ZenraTra.SocialPlayer acMeAsPlayer = new ZenraTra.SocialPlayer(
					PluginManager.social.GetMe().name, 
					PluginManager.social.GetMe().id, 
					PluginManager.social.GetMe().photo, 
					completedLevels, 
					missionSaveDatas);

				ZenraTra.SocialPlayer acPlayer = ZenraTra.ServerCommunication.GetFriend(acMeAsPlayer.id);
				if(acPlayer != null)
				{
					ZenraTra.SocialPlayer.players.Remove(acPlayer);
				}
				ZenraTra.SocialPlayer.players.Add(acMeAsPlayer);
			}
		}
		else if(PluginManager.social.GetMe() != null)
		{
			ZenraTra.SocialPlayer.players = new List<ZenraTra.SocialPlayer>();
			ZenraTra.SocialPlayer acMeAsPlayer = new ZenraTra.SocialPlayer(
				PluginManager.social.GetMe().name, 
				PluginManager.social.GetMe().id, 
				PluginManager.social.GetMe().photo, 
				completedLevels, 
				missionSaveDatas);
			
			ZenraTra.SocialPlayer acPlayer = ZenraTra.ServerCommunication.GetFriend(acMeAsPlayer.id);
			if(acPlayer != null)
			{
				ZenraTra.SocialPlayer.players.Remove(acPlayer);
			}
			ZenraTra.SocialPlayer.players.Add(acMeAsPlayer);
		}

		Logger.Log("Merge ok");

		needUpdateActualLevelSaveData = true;
		CGame.menuLayer.RefreshMap();

		// Synchronizes the merged state back up without checking the login, unlike Save.
		ZenraTra.ServerCommunication.SynchronizeUp(delegate(bool success) {
            Logger.Log("Server: SynchronizeUp - " + success);
        });
	}

	/// <summary>
	/// The saved form comes from a new UserSyncData. LoadFromHashtable reads it back using keys
	/// such as IP, aEId, aMI, cLs and mSDs.
	/// </summary>
	private static Hashtable ToHashtable()
	{
	    return new ZenraTra.ServerCommunication.UserSyncData().ToHashtable();
	}
}
