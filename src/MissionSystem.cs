/*
 * Holds a fixed table of missions per episode, built the first time Missions is read. It routes
 * game events to the missions of the user's current episode. UpdateMissions restores progress from
 * save data and ResetMissions zeroes the stored counts. An episode is complete when every mission
 * in its list is complete. Helpers map a mission event to an inbox item id and check whether a
 * level's episode has a mission for a given event.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionSystem
{
    /// <summary>
    /// Stays null until the Missions getter first runs. Every static method reaches the table
    /// through that getter.
    /// </summary>
    private static Dictionary<Episode.eID, List<Mission>> _missions;
    
    public enum eMissionEvent
    {
        collect_stars, 
        complete_level_3_stars, 
        collect_keys, 
        collect_cherry_item, 
        collect_banana, 
        collect_orange, 
    }
    
    /// <summary>
    /// A null entry is not counted as completed but still counts in missions.Count, so a list
    /// holding a null never completes. An empty list gives 0 &gt;= 0 and returns true. An episode
    /// missing from the table returns false.
    /// </summary>
    public static bool IsEpisodeMissionCompleted( Episode.eID episodeId )
    {
        int numCompletedMission = 0;
        if (Missions.ContainsKey(episodeId))
        {
            List<Mission> missions = Missions[episodeId];
            if (missions != null)
            {
                foreach (Mission mission in missions)
                {
                    if (mission != null && mission.IsCompleted())
                        ++numCompletedMission;
                }
                return numCompletedMission >= missions.Count;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Every mission of the current episode receives the event. Each mission then checks the event
    /// type and episode itself, so missions of other types ignore it.
    /// </summary>
    public static void SendMissionEvent(eMissionEvent missionEvent, int count)
    {
        if (Missions.ContainsKey(User.actualEpisodeId))
        {
            List<Mission> missions = Missions[User.actualEpisodeId];
            if (missions != null)
            {
                foreach (Mission mission in missions)
                {
                    if (mission != null)
                        mission.SendMissionEvent(missionEvent, count);
                }
            }
        }
    }
    
    /// <summary>
    /// Matches on both mission id and episode, because ids restart at 1 in each episode. If two
    /// save entries share a key, the later one wins. The cost is missions times entries.
    /// </summary>
    public static void UpdateMissions(List<MissionSaveData> missionSaveDatas)
    {
        foreach (List<Mission> missions in Missions.Values)
        {
            foreach (Mission mission in missions)
            {
                foreach (MissionSaveData missionSaveData in missionSaveDatas)
                {
                    if (mission.ID == missionSaveData.id && (int)mission.EpisodeId == missionSaveData.episodeId)
                        mission.ActualCount = missionSaveData.actualCount;
                }
            }
        }
    }
    
    /// <summary>
    /// Clears only the stored counts. Missions that read from User still report User totals, and
    /// User.missionSaveDatas is left untouched.
    /// </summary>
    public static void ResetMissions()
    {
        foreach (List<Mission> missions in Missions.Values)
        {
            foreach (Mission mission in missions)
            {
                mission.ActualCount = 0;
            }
        }
    }
    
    /// <summary>
    /// Builds the table once, with ids numbered from 1 within each episode. For example, episode_3
    /// needs 7 oranges and 7 bananas, and it completes only when both missions are done.
    /// </summary>
    public static Dictionary<Episode.eID, List<Mission>> Missions
    {
        get
        {
            if (_missions == null)
            {
                _missions = new Dictionary<Episode.eID, List<Mission>>();
                
                _missions.Add(Episode.eID.episode_1, new List<Mission>() { new Mission(1, Episode.eID.episode_1, eMissionEvent.collect_stars, 35) });
                _missions.Add(Episode.eID.episode_2, new List<Mission>() { new Mission(1, Episode.eID.episode_2, eMissionEvent.collect_keys, 10) });
                _missions.Add(Episode.eID.episode_3, new List<Mission>() { new Mission(1, Episode.eID.episode_3, eMissionEvent.collect_orange, 7), new Mission(2, Episode.eID.episode_3, eMissionEvent.collect_banana, 7) });
                _missions.Add(Episode.eID.episode_4, new List<Mission>() { new Mission(1, Episode.eID.episode_4, eMissionEvent.collect_stars, 120) });
                _missions.Add(Episode.eID.episode_5, new List<Mission>() { new Mission(1, Episode.eID.episode_5, eMissionEvent.collect_orange, 12), new Mission(2, Episode.eID.episode_5, eMissionEvent.collect_banana, 10) });
                _missions.Add(Episode.eID.episode_6, new List<Mission>() { new Mission(1, Episode.eID.episode_6, eMissionEvent.collect_stars, 200) });
                // These lists are empty, so IsEpisodeMissionCompleted returns true for these
                // episodes.
                _missions.Add(Episode.eID.episode_7, new List<Mission>());
                _missions.Add(Episode.eID.episode_8, new List<Mission>());
            }
            return _missions;
        }
    }
    
    /// <summary>
    /// Only key collection has a matching inbox item. Every other event maps to none.
    /// </summary>
    public static InboxItem.eItemId ConvertMissionEventToItemId(eMissionEvent pEvent)
    {
        switch (pEvent)
        {
            case eMissionEvent.collect_keys:
                return InboxItem.eItemId.key;
            default:
                return InboxItem.eItemId.none;
        }
    }

    /// <summary>
    /// Returns false for null save data. It looks at all missions of the level's episode, not at
    /// the level itself.
    /// </summary>
    public static bool HasMissionEventOnLevel(LevelSaveData lsd, eMissionEvent evt)
    {
        if (lsd != null && Missions.ContainsKey(lsd.episodeId))
        {
            List<Mission> missions = Missions[lsd.episodeId];
            if (missions != null)
            {
                foreach (Mission mission in missions)
                {
                    if (mission.Event == evt)
                        return true;
                }
            }
        }
        return false;
    }
}
