/*
 * Represents a social friend together with their level results and missions, and keeps a static
 * roster, players, that the lookup helpers search linearly. When the roster is null, the static
 * queries return null or an empty list. GetUsersOnLevelMax finds the friends whose furthest map is
 * the given one, ordered by score.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using ZenraTra.Plugins.Social;
using ZenraTra.Plugins.Social.Android;

namespace ZenraTra
{
	public class SocialPlayer : SocialFriend
	{
		public List<LevelStars> completedLevels = new List<LevelStars>();
		public List<MissionSaveData> missionSaveDatas = new List<MissionSaveData>();
		
		public SocialPlayer(string name, string id, Texture2D photo, List<LevelStars> _completedLevels, List<MissionSaveData> _missionSaveDatas)
		{
			this.name = name;
			this.id = id;
			this.photo = photo;
			this.completedLevels = _completedLevels;
			this.missionSaveDatas = _missionSaveDatas;
		}
		
		/// <summary>
		/// Returns the points of the first record with this mapIndex, or 0 when there is no record
		/// or no list, so an unplayed level and a zero score look the same.
		/// </summary>
		public int GetPointsInLevel(int mapIndex)
		{
			if (completedLevels != null)
			{
				foreach (LevelStars ls in completedLevels)
				{
					if (ls.mapIndex == mapIndex)
						return ls.points;
				}
			}

			return 0;
		}
		
		public static List<SocialPlayer> players = null;

		
		//---------------------- Игровой класс и методы чтобы доставть скоры из его
		public static SocialPlayer GetSocialPlayerById(string id)
		{
			if (players == null)
				return null;
			foreach(SocialPlayer s in players)
			{
				if (s.id == id)
					return s;
			}
			return null;
		}

		public static List<SocialPlayer> GetUsersOnLevel(int mapIndex)
		{
			List<SocialPlayer> ret = new List<SocialPlayer>();
			if (players != null)
			{
				foreach(SocialPlayer s in players)
				{
					if (s.completedLevels != null)
					{
						foreach (LevelStars ls in s.completedLevels)
						{
							if (ls.mapIndex == mapIndex)
							{
								ret.Add(s);
								break;
							}
						}
					}
				}
			}
			return ret;
		}

		public static List<SocialPlayer> GetUsersOnLevelMax(int mapIndex)
		{
			List<SocialPlayer> ret = new List<SocialPlayer>();
			if (players != null)
			{
				foreach(SocialPlayer s in players)
				{
					if (s.completedLevels != null && s.completedLevels.Count > 0)
					{ 
						// Sorts the player's own list in place by mapIndex so that the last
						// element is their highest map; this also reorders completedLevels for
						// every other reader. For example, maps 3, 1, 7 become 1, 3, 7, and the
						// player is kept only for mapIndex 7.
						s.completedLevels.Sort( (x,y) => x.mapIndex.CompareTo(y.mapIndex));
						if(s.completedLevels[s.completedLevels.Count-1].mapIndex == mapIndex)
						ret.Add(s);
					}
				}
			}
			// Sorts ascending by the points on that highest map, so the lowest score comes first.
			ret.Sort((x, y) => 
			         {
				int xpoints = (x.completedLevels.Count > 0) ? x.completedLevels[x.completedLevels.Count-1].points : 0;
				int ypoints = (y.completedLevels.Count > 0) ? y.completedLevels[y.completedLevels.Count-1].points : 0;
				return xpoints.CompareTo(ypoints);
			});
			return ret;
		}

	}
}
