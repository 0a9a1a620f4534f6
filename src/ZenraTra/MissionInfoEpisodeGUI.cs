/*
 * Shows either the completed or the not-completed sprite for an episode, depending on whether that
 * episode is done.
 */
using UnityEngine;
using ZenraTra;

namespace ZenraTra
{
	public class MissionInfoEpisodeGUI : MonoBehaviour
	{	
		public Episode.eID episodeId;
		
		public PackedSprite ps_completed;
		public PackedSprite ps_notcompleted;
		
		Episode _episode;
	
		public void Init(Episode m)
		{
			_episode = m;
			InitBgr();
		}
	
		void InitBgr()
		{
			// Exactly one of the two sprites is active after this.
			bool isCompleted = _episode.IsCompleted;
			
			ps_completed.gameObject.SetActive(isCompleted);
			ps_notcompleted.gameObject.SetActive(!isCompleted);
		}
	}
}
