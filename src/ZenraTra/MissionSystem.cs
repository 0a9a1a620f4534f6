/*
 * Holds a fixed per-episode mission table, built on first access, and routes progress into it. For
 * star, orange, banana and key events, a Mission's ActualCount is read live from User. Only the
 * other event kinds use the stored counter. SendMissionEvent forwards an event to the current
 * episode's missions, and each matching mission adds to its stored count, clamps it, mirrors it
 * into User.missionSaveDatas and saves. UpdateMissions restores saved counts, and ResetMissions
 * zeroes them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
    public class MissionSystem
    {

        /// <summary>
        /// Counts completed missions, so null entries count as incomplete. An empty list gives 0
        /// &gt;= 0, so episode_7 and episode_8 read as completed, while an episode missing from the
        /// table returns false.
        /// </summary>
        public static bool IsEpisodeMissionCompleted(Episode.eID episodeId)
        {
            int c = 0;
            if (Missions.ContainsKey(episodeId))
            {
                List<Mission> missions = Missions[episodeId];
                if (missions != null)
                {
                    foreach (Mission mission in missions)
                    {
                        if (mission != null && mission.IsCompleted())
                        {
                            c++;
                        }
                    }
                    return (c >= missions.Count);
                }
            }
            return false;
        }

        /// <summary>
        /// Only the current episode's missions receive the event; each mission checks the event
        /// kind and episode again itself.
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
                        {
                            mission.SendMissionEvent(missionEvent, count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches on both ID and episode number because IDs restart at 1 in every episode. Save
        /// entries with no matching mission are ignored. For live-read events the ActualCount
        /// getter ignores the value set here.
        /// </summary>
        public static void UpdateMissions(List<MissionSaveData> missionSaveDatas)
        {
            foreach (List<Mission> missions in Missions.Values)
            {
                foreach (Mission m in missions)
                {
                    foreach (MissionSaveData mData in missionSaveDatas)
                    {
                        if (m.ID == mData.id && (int)m.EpisodeId == mData.episodeId)
                        {
                            m.ActualCount = mData.actualCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the stored counters, so star, orange, banana and key progress still reads
        /// from User afterwards.
        /// </summary>
        public static void ResetMissions()
        {
            foreach (List<Mission> missions in Missions.Values)
            {
                foreach (Mission m in missions)
                {
                    m.ActualCount = 0;
                }
            }
        }

        public enum eMissionEvent
        {
            collect_stars,
            complete_level_3_stars,
            collect_keys,
            collect_cherry_item,
            collect_banana,
            collect_orange
        }
        

        private static Dictionary<Episode.eID, List<Mission>> _missions;

        public static Dictionary<Episode.eID, List<Mission>> Missions
        {
            get
            {
                // Built once. Mission IDs restart at 1 per episode, so an ID is unique only
                // together with its episode.
                if (_missions == null)
                {
                    _missions = new Dictionary<Episode.eID, List<Mission>>();
                    _missions.Add(Episode.eID.episode_1, new List<Mission>{
                        new Mission(1, Episode.eID.episode_1, eMissionEvent.collect_stars, 35)

                    });
                    _missions.Add(Episode.eID.episode_2, new List<Mission>{
                        new Mission(1, Episode.eID.episode_2, eMissionEvent.collect_keys, 10)

                    });
                    _missions.Add(Episode.eID.episode_3, new List<Mission>{
                        new Mission(1, Episode.eID.episode_3, eMissionEvent.collect_orange, 7),
                        new Mission(2, Episode.eID.episode_3, eMissionEvent.collect_banana, 7)
                    });
                    _missions.Add( Episode.eID.episode_4, new List<Mission>{ 
                        new Mission(1, Episode.eID.episode_4, eMissionEvent.collect_stars, 120 )
                    } );
                    _missions.Add( Episode.eID.episode_5, new List<Mission>{
                        new Mission(1, Episode.eID.episode_5, eMissionEvent.collect_orange, 12),
                        new Mission(2, Episode.eID.episode_5, eMissionEvent.collect_banana, 10)
                    } );
                    _missions.Add(Episode.eID.episode_6, new List<Mission>{
                        new Mission(1, Episode.eID.episode_6, eMissionEvent.collect_stars, 200)
                    } );
                    _missions.Add(Episode.eID.episode_7, new List<Mission>());
                    _missions.Add(Episode.eID.episode_8, new List<Mission>());
                }
                return _missions;
            }
        }

        /// <summary>
        /// Only collect_keys maps to an inbox item; every other event returns none.
        /// </summary>
        public static InboxItem.eItemId ConvertMissionEventToItemId(MissionSystem.eMissionEvent pEvent)
        {
            switch (pEvent)
            {
                case MissionSystem.eMissionEvent.collect_keys:
                    return InboxItem.eItemId.key;                    
                default:
                    break;
            }
            return InboxItem.eItemId.none;
        }

        /// <summary>
        /// True if any mission of the level's episode uses the event, whether or not it is
        /// completed.
        /// </summary>
        public static bool HasMissionEventOnLevel(LevelSaveData lsd, MissionSystem.eMissionEvent evt)
        {
            if (lsd != null && MissionSystem.Missions.ContainsKey(lsd.episodeId))
            {
                List<Mission> mList = MissionSystem.Missions[lsd.episodeId];
                if (mList != null)
                {
                    foreach (Mission m in mList)
                    {
                        if (m.Event == evt) return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One goal of an episode, defined by an event kind and a target count; completion means
    /// ActualCount has reached TargetCount.
    /// </summary>
    public class Mission
    {

        private int _id;
        public int ID {
            get {
                return _id;
            }
        }


        private Episode.eID _episodeId;
        public Episode.eID EpisodeId
        {
            get
            {
                return _episodeId;
            }
        }


        private MissionSystem.eMissionEvent _event;
        public MissionSystem.eMissionEvent Event
        {
            get
            {
                return _event;
            }
        }


        private int _targetCount;
        public int TargetCount
        {
            get
            {
                return _targetCount;
            }
        }

        private int _actualCount;
        /// <summary>
        /// For example, the episode_3 orange mission returns
        /// User.GetOrangeCountInEpisode(episode_3), ignores _actualCount and completes at 7.
        /// </summary>
        public int ActualCount
        {
            get {
                switch (_event)
                {
                    case MissionSystem.eMissionEvent.collect_stars:
                        return User.StarCount;                        
                    case MissionSystem.eMissionEvent.collect_orange:
                        return User.GetOrangeCountInEpisode(_episodeId);                        
                    case MissionSystem.eMissionEvent.collect_banana:
                        return User.GetBananaCountInEpisode(_episodeId);                        
                    case MissionSystem.eMissionEvent.collect_keys:
                        return User.GetMissionKeyCountInEpisode(_episodeId);                        
                    default:
                        break;
                }
                return _actualCount;
            }
            set {
                _actualCount = value;
            }
        }
        

        public Mission( int id, Episode.eID episodeId, MissionSystem.eMissionEvent pEvent, int targetCount)
        {
            _id = id;
            _episodeId = episodeId;
            _event = pEvent;
            _targetCount = targetCount;
        }

        public bool IsCompleted()
        {
            return ActualCount >= TargetCount;
        }

        /// <summary>
        /// Only a matching event in the current episode counts. The count is added, then clamped to
        /// 0..target: with target 10, a stored 8 plus 5 becomes 10, and negative counts cannot go
        /// below 0.
        /// </summary>
        public void SendMissionEvent(MissionSystem.eMissionEvent eventId, int count )
        {
            if (_event == eventId && _episodeId == User.actualEpisodeId)
            {
                _actualCount += count;
                _actualCount = Mathf.Clamp(_actualCount, 0, _targetCount);
                // The first progress creates the save entry, later progress updates it in place,
                // and User.Save runs on every matching event.
                MissionSaveData mData = User.GetMissionSaveData(_id, _episodeId);
                if (mData == null)
                {
                    User.missionSaveDatas.Add(new MissionSaveData(_id, (int)_episodeId, _actualCount));
                }
                else 
                {
                    mData.actualCount = _actualCount;
                }
                User.Save();
            }
        }


    }
}
