// Stand-in for the Google Play Games plugin (PlayGamesPlatform, BasicApi): signs in a local player, keeps the reported achievement progress and scores and lists them back; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public class Achievement
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

		PlayGamesPlatform()
		{
			localUser = new PlayGamesLocalUser();
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (instance == null)
				instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public PlayGamesLocalUser localUser { get; private set; }

		// Reported progress (percent) by achievement id.
		public IDictionary<string, double> Progress
		{
			get { return progress; }
		}

		public void SignOut()
		{
			localUser.authenticated = false;
		}

		/// <summary>
		/// Writes the kept progress to the log instead of opening the Play Games achievements
		/// screen.
		/// </summary>
		public void ShowAchievementsUI()
		{
			PluginLog.Line("[play games] achievements: " + string.Join(", ", progress.Select(p => p.Key + "=" + p.Value + "%")));
		}

		public void ShowLeaderboardUI()
		{
			PluginLog.Line("[play games] leaderboards: " + string.Join(", ", scores.Select(s => s.Key + "=" + s.Value.Max())));
		}

		/// <summary>
		/// Gives an achievement for any id, named by the id with an empty description, rather than
		/// details loaded from Play Games.
		/// </summary>
		public BasicApi.Achievement GetAchievement(string achievementId)
		{
			return new BasicApi.Achievement { Id = achievementId, Name = achievementId, Description = "" };
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] list = progress.Select(p => (IAchievement)new PlayGamesAchievement(p.Key, p.Value)).ToArray();
			callback(list);
		}

		public void ReportProgress(string achievementId, double percent, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok)
			{
				double old;
				progress.TryGetValue(achievementId, out old);
				progress[achievementId] = Math.Max(old, percent);
			}
			if (callback != null)
				callback(ok);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok)
			{
				if (!scores.ContainsKey(board))
					scores[board] = new List<long>();
				scores[board].Add(score);
			}
			if (callback != null)
				callback(ok);
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		public string id
		{
			get { return authenticated ? "local-player" : ""; }
		}

		public string userName
		{
			get { return authenticated ? "Player" : ""; }
		}

		public Texture2D image
		{
			get { return null; }
		}

		public bool authenticated { get; internal set; }

		public IUserProfile[] friends
		{
			get { return new IUserProfile[0]; }
		}

		/// <summary>
		/// Always succeeds within this call, with no Google sign-in.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}
	}

	public class PlayGamesAchievement : IAchievement
	{
		public PlayGamesAchievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}

		public string id { get; set; }

		public double percentCompleted { get; set; }
	}
}
