/*
 * Connects Google Play Games to the social, leaderboard and achievement contracts. Init activates
 * the platform and goes straight into Login. A successful sign-in sets `me` from the local user
 * and then loads achievements into a cached list. IsLoggedIn checks whether `me` is set rather
 * than asking the platform. Scores and achievement progress are sent only while the local user is
 * authenticated. They are looked up by enum index in PluginManager's Android id arrays. This
 * adapter does not call any of the SocialAdapter raise methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

using ZenraTra.Plugins.Social;
using Achievement = ZenraTra.Plugins.Social.Achievement;

namespace ZenraTra.Plugins.GooglePlayServices
{
	public sealed class PlayServicesAdapter : SocialAdapter, ILeaderboardProvider, IAchievementProvider
	{
		#region Fields & Properties
		/// <summary>
		/// Set only by OnAuthSuccess; IsLoggedIn reports whether it is non-null.
		/// </summary>
		SocialFriend me = null;
		
		private List<SocialFriend> friends = null;
		
		private List<Achievement> achievements = null;
		
		private List<Leaderboard> leaderboards = null;
		
		/// <summary>
		/// Each callback field is replaced on every call to its method, so only the latest delegate
		/// is kept.
		/// </summary>
		Action<IAchievement[]> achievementsCallback;
		
		Action<IScore[]> leaderboardCallback;
		
		Action<bool> scoreSubmitReturn;
		
		Action<bool> authenticationCallback;
		#endregion
		
		#region Constructor
		
		public PlayServicesAdapter() : base(SocialAdapterType.GooglePlayServices) { }
		
		#endregion
		
		#region Methods
		
		public override void Init()
		{
			var config = new PlayGamesClientConfiguration.Builder().Build();
			
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
			
			// Sign-in starts as soon as the platform is active.
			Login();
		}
		#endregion
		
		#region SocialAdapter implementation
		
		public override void RefreshUserAndFriendsData()
		{
		}

		public override void Login()
		{
			authenticationCallback = delegate( bool success )
				{
					if(success)
					{
						OnAuthSuccess();
					}
					else
					{
						UnityEngine.Debug.Log("[GOOGLE PLAY GAMES] Login Error!");
					}
				};
			
			PlayGamesPlatform.Instance.localUser.Authenticate(authenticationCallback);
		}

		public override void Logout()
		{
			PlayGamesPlatform.Instance.SignOut();
			// Only `me` is cleared, so IsLoggedIn turns false. The friends and achievements lists
			// keep their old contents.
			me = null;
		}

		public void ShowAchievements()
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}

		public void ShowLeaderboards()
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}

		public override bool IsFriendsLoaded()
		{
			return !(friends == null);
		}

		public override IList<SocialFriend> GetFriends()
		{
			// This returns the internal list itself, not a read-only wrapper.
			return friends;
		}

		public override bool IsLoggedIn()
		{
			return !(me == null);
		}
		
		public IList<Achievement> GetAchievements()
		{
			return achievements;
		}

		public IList<Leaderboard> GetLeaderboards()
		{
			return leaderboards;
		}
		#endregion

		#region Methods & Functions

		public override SocialFriend GetMe()
		{
			return me;
		}

		public IList<Score> GetScores(eLeaderboard leaderBoard)
		{
			if(leaderboards == null)
				return null;
			// The enum value is used as a list index. For example, with two leaderboards cached,
			// value 2 fails this check and the method returns null.
			if(leaderboards.Count <= (int)leaderBoard)
				return null;
			
			return leaderboards[(int)leaderBoard].scores;
		}
		
		public void LoadAchievements()
		{
			// The cached list is replaced only when the platform answers. Each entry's name and
			// description come from the platform by id, and percentCompleted is cast to float.
			achievementsCallback = delegate( IAchievement[] returned )
							{
								achievements = new List<Achievement>();
								
								foreach (IAchievement a in returned)
								{
									GooglePlayGames.BasicApi.Achievement paga = PlayGamesPlatform.Instance.GetAchievement(a.id);
									
									achievements.Add(new Achievement(paga.Name, paga.Description, paga.Id, (float)a.percentCompleted));
								}
							};
			
			PlayGamesPlatform.Instance.LoadAchievements(achievementsCallback);
		}

		public override void LoadFriends()
		{
			// Built synchronously from whatever friends the local user holds at this moment, so
			// IsFriendsLoaded is true afterwards even if the list is empty.
			friends = new List<SocialFriend>();
			
			IUserProfile[] amigos = PlayGamesPlatform.Instance.localUser.friends;
			
			foreach(IUserProfile amigo in amigos)
			{
				friends.Add(new SocialFriend(amigo.userName, amigo.id, amigo.image));
			}
		}
		
		public void LoadLeaderboards()
		{
			// Clears the cache, so GetLeaderboards and GetScores return null afterwards.
			leaderboards = null;
		}
		
		public void SubmitScore(eLeaderboard leaderboard, long score)
		{
			scoreSubmitReturn = delegate(bool returned)
						{
							if(!returned)
							{
								UnityEngine.Debug.Log("[GOOGLE PLAY GAME] Submit Score Fail");
							}
						};
			
			// When the user is not authenticated, the score is dropped without any log or
			// callback.
			if(PlayGamesPlatform.Instance.localUser.authenticated)
			{
				PlayGamesPlatform.Instance.ReportScore(
					score, 
					PluginManager.ANDROID_Leaderboards[(int)leaderboard], 
					scoreSubmitReturn);
			}
		}
		
		public void ReportAchievement(eAchievement achievement, float progress)
		{
			if(PlayGamesPlatform.Instance.localUser.authenticated)
			{
				UnityEngine.Debug.Log(achievement + " " + progress);
				
				// A null callback means the outcome of this report is not observed.
				PlayGamesPlatform.Instance.ReportProgress(
					PluginManager.ANDROID_Achievements[(int)achievement],
					progress,
					null);
			}
		}

		private void OnAuthSuccess()
		{
			me = new SocialFriend(
				PlayGamesPlatform.Instance.localUser.userName, 
				PlayGamesPlatform.Instance.localUser.id, 
				PlayGamesPlatform.Instance.localUser.image);

			// Achievements load right after sign-in, so GetAchievements stays null until that
			// request returns.
			LoadAchievements();
		}
		
		#endregion
	}
}
