/*
 * Defines a fixed set of eight episodes, built once on first read of Episodes. Each holds
 * localization keys plus up to two numbers that are formatted into its name, description and hint.
 * An episode counts as completed if MissionSystem reports its missions done or a per-episode
 * PlayerPrefs flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZenraTra
{
	public class Episode
	{
		/// <summary>
		/// Ids start at 1. max follows episode_8 and has no Episode built for it.
		/// </summary>
		public enum eID { episode_1 = 1, episode_2, episode_3, episode_4, episode_5, episode_6, episode_7, episode_8, max };

		private eID _id;
		private string _name;
		private string _description;
		private string _hint;
		/// <summary>
		/// -1 marks an unused parameter. It is still passed to string.Format, which ignores
		/// arguments that have no matching placeholder.
		/// </summary>
		private int _param=-1;
		private int _param2=-1;

	    static List<Episode> _episodes; // episodes

        public Episode(eID id, string name, string description, string hint, int param, int param2)
		{
			_id = id;
			_name = name;
			_description = description;
			_hint = hint;
			_param = param;
			_param2 = param2;
		}
		
		#region Properties

		public eID ID 		{get { return _id; }}
        /// <summary>
        /// Name and Hint format only _param as {0}; Description also receives _param2 as {1}.
        /// </summary>
        public string Name      {get { return string.Format(Localization.Localize(_name),_param); }}
        public string Description {get { return string.Format(Localization.Localize(_description),_param,_param2); }}
		public string Hint 	{get { return string.Format(Localization.Localize(_hint),_param); }}
        public List<Mission> GetMissions() { return MissionSystem.Missions[_id]; }
		
		public bool IsCompleted
		{
			get {return ForceCompleted|| (MissionSystem.IsEpisodeMissionCompleted(_id));}
		}
		public bool ForceCompleted
		{
			// Stored as 1 or 0 under a key ending in the numeric id, for example
			// pmf_episode_forcecompleted_3 for episode_3. A missing key reads as 0, meaning false.
			get {return PlayerPrefs.GetInt("pmf_episode_forcecompleted_"+(int)ID,0)==1;}
	        set {PlayerPrefs.SetInt("pmf_episode_forcecompleted_" + (int)ID, (value ? 1 : 0));}
		}
        public static Episode GetEpisode(eID episodeId)
        {
            // Linear search over the list. Returns null for max or any id that is not present.
            foreach (var e in Episodes)
                if (e.ID == episodeId)
                    return e;

            return null;
        }
		#endregion
		
		public static List<Episode> Episodes
		{
		  get
		  {
			// Built on first read; every later call returns the same list instance.
			if(_episodes == null)
			{
              _episodes = new List<Episode>();
              _episodes.Add(new Episode(eID.episode_1, "EPISODE_1_name", "EPISODE_1_desc", "EPISODE_1_hint", 35, -1));
              _episodes.Add(new Episode(eID.episode_2, "EPISODE_2_name", "EPISODE_2_desc", "EPISODE_2_hint", 10, 10));
              _episodes.Add(new Episode(eID.episode_3, "EPISODE_3_name", "EPISODE_3_desc", "EPISODE_3_hint", 7, 7));
              _episodes.Add(new Episode(eID.episode_4, "EPISODE_4_name", "EPISODE_4_desc", "EPISODE_4_hint", 120, -1));
              _episodes.Add(new Episode(eID.episode_5, "EPISODE_5_name", "EPISODE_5_desc", "EPISODE_5_hint", 12, 10));
              _episodes.Add(new Episode(eID.episode_6, "EPISODE_6_name", "EPISODE_6_desc", "EPISODE_6_hint", 200, -1));
              _episodes.Add(new Episode(eID.episode_7, "EPISODE_7_name", "EPISODE_7_desc", "EPISODE_7_hint", -1, -1));
              _episodes.Add(new Episode(eID.episode_8, "EPISODE_8_name", "EPISODE_8_desc", "EPISODE_8_hint", -1, -1));
			}
			return _episodes;
		  }
		}
	}
}
