/*
 * Tracks one episode goal, which is an event type plus a target count. Its progress is either read
 * live from User totals or added up from events sent to it. Event progress is clamped to between 0
 * and the target, written into User's mission save list, and saved at once. A mission counts as
 * complete when its current count reaches the target.
 */
using UnityEngine;

public class Mission
{
    private int _id;
    private Episode.eID _episodeId;
    private MissionSystem.eMissionEvent _event;
    private int _targetCount;
    /// <summary>
    /// Used only for events that ActualCount does not read from User. UpdateMissions fills it from
    /// save data through the setter.
    /// </summary>
    private int _actualCount;
    
    public Mission(int id, Episode.eID episodeId, MissionSystem.eMissionEvent pEvent, int targetCount)
    {
        _id = id;
        _episodeId = episodeId;
        _event = pEvent;
        _targetCount = targetCount;
    }

    public int ID
    {
        get { return _id; }
    }

    public Episode.eID EpisodeId
    {
        get { return _episodeId; }
    }
    
    public MissionSystem.eMissionEvent Event
    {
        get { return _event; }
    }

    public int TargetCount
    {
        get { return _targetCount; }
    }

    /// <summary>
    /// Star, orange, banana and key missions recompute their count from User on every read, so for
    /// them the setter and SendMissionEvent have no visible effect. Other events, such as
    /// complete_level_3_stars, report _actualCount. The star count takes no episode argument.
    /// </summary>
    public int ActualCount
    {
        get 
        { 
            switch(_event)
            {
                case MissionSystem.eMissionEvent.collect_stars:
                    return User.StarCount;
                case MissionSystem.eMissionEvent.collect_orange:
                    return User.GetOrangeCountInEpisode(_episodeId);
                case MissionSystem.eMissionEvent.collect_banana:
                    return User.GetBananaCountInEpisode(_episodeId);
                case MissionSystem.eMissionEvent.collect_keys:
                    return User.GetMissionKeyCountInEpisode(_episodeId);
            }
            return _actualCount; 
        }
        set { _actualCount = value; }
    }

    public bool IsCompleted()
    {
        // Live counts are not clamped, so a 35-star mission is also complete at 40 stars.
        return ActualCount >= TargetCount;
    }

    public void SendMissionEvent(MissionSystem.eMissionEvent eventId, int count)
    {
        // Reacts only to its own event type, and only while the user is in this mission's episode.
        if (_event == eventId && _episodeId == User.actualEpisodeId)
        { 
            _actualCount += count;
            // Example: with a target of 10, a count of 8 and an event of 5, the sum 13 is stored
            // as 10. Negative counts stop at 0.
            _actualCount = Mathf.Clamp(_actualCount, 0, _targetCount);

            // Looks up the save entry by id and episode. If there is none it creates one, so a
            // later UpdateMissions can restore the progress.
            MissionSaveData missionSaveData = User.GetMissionSaveData(_id, _episodeId);
            if (missionSaveData == null)
                User.missionSaveDatas.Add(new MissionSaveData(_id, (int)_episodeId, _actualCount));
            else
                missionSaveData.actualCount = _actualCount;
            
            User.Save();
        }
    }
}
