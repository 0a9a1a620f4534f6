using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenraTra.Plugins.Social
{
	// Summary:
	//     Generalization of social network data services.
	//     Provides common interface for some of the well-known features for all supported social platforms.
	//     Provides manual control over one selected service from the list (which is selected by the default)
	//     or automatic control over all supported networks.
	//     In this mode a simplest API is suggested for the developer. All he needs to do is to call
	//     the necessary method, leaving handling to the Social Manager.
	//     Can specify event handlers to get information about the whole process to plug in
	//     any mechanism for visual representation of the process.
	public partial class SocialManager
	{
		/// <summary>
		/// Wraps an adapter that may be null; Then skips the action, or returns default(T), when it
		/// is null, so callers get null lists or false instead of an exception.
		/// </summary>
		struct Adapter
		{
			private readonly SocialAdapter adapter;

			public Adapter(SocialAdapter adapter)
			{
				this.adapter = adapter;
			}

			public void Then(Action<SocialAdapter> action)
			{
				if (adapter != null)
				{
					action(adapter);
				}
			}

			public T Then<T>(Func<SocialAdapter, T> func)
			{
				return adapter != null ? func(adapter) : default(T);
			}
		}
		
		/// <summary>
		/// Same null guard for a provider interface; a missing provider makes the call a no-op.
		/// </summary>
		struct Provider<TProvider>
		{
			private readonly TProvider provider;

			public Provider(TProvider provider)
			{
				this.provider = provider;
			}

			public void Then(Action<TProvider> action)
			{
				if (provider != null)
				{
					action(provider);
				}
			}

			public T Then<T>(Func<TProvider, T> func)
			{
				return provider != null ? func(provider) : default(T);
			}
		}
		
		public SocialManager(params SocialAdapter[] adapters) : this((IEnumerable<SocialAdapter>)adapters)
		{
		}
		
		/// <summary>
		/// Each adapter is initialised here; one whose Init throws is logged and left out, and the
		/// rest are kept.
		/// </summary>
		public SocialManager(IEnumerable<SocialAdapter> socialAdapters)
		{
			adapters = new List<SocialAdapter>();

			foreach (SocialAdapter adapter in socialAdapters)
			{
				try
				{
					adapter.Init();
					adapters.Add(adapter);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			// SetAdapter runs once for each kept adapter, and the one it runs on last becomes the
			// current adapter.
			adapters.ReverseEach(SetAdapter);
		}

		public static event Action<SocialAdapterType> OnLoggedIn;
		public static event Action<SocialAdapterType, string> OnLogInFailed;
		public static event Action<SocialAdapterType> OnLoggedOut;
		public static event Action<SocialAdapterType, string> OnLogOutFailed;
		public static event Action<SocialAdapterType> OnLoadedFriends;
		public static event Action<SocialAdapterType, string> OnLoadFriendsFailed;
		public static event Action<SocialAdapterType> OnLoadedAchievements;
		public static event Action<SocialAdapterType, string> OnLoadAchievementsFailed;
		public static event Action<SocialAdapterType> OnLoadedLeaderboards;
		public static event Action<SocialAdapterType, string> OnLoadLeaderboardsFailed;
		public static event Action<SocialAdapterType> OnShared;
		public static event Action<SocialAdapterType, string> OnShareFailed;
		public static event Action<SocialAdapterType, string> OnNotification;

		private List<SocialAdapter> adapters;
		
		private Adapter currentAdapter;
		
		private Provider<ILeaderboardProvider> leaderboardProvider;
		private Provider<IChallengeFriendsProvider> challengeFriendsProvider;
		private Provider<IAchievementProvider> achievementProvider;
		private Provider<IShareProvider> shareProvider;
		private Provider<INotificationProvider> notificationProvider;

		/// <summary>
		/// A null adapter is ignored, so the current adapter and providers stay as they were when a
		/// type is not found.
		/// </summary>
		private void SetAdapter(SocialAdapter adapter)
		{
			if (adapter == null)
			{
				return;
			}

			// The current adapter and all five providers are replaced together, so the
			// default-network calls always target the same adapter.
			currentAdapter = new Adapter(adapter);

			SetProvider(ref leaderboardProvider, adapter);
			SetProvider(ref challengeFriendsProvider, adapter);
			SetProvider(ref achievementProvider, adapter);
			SetProvider(ref shareProvider, adapter);
			SetProvider(ref notificationProvider, adapter);
		}
		
		public void SetDefaultAdapter(SocialAdapterType type)
		{
			this.SetAdapter(this.FindAdapter(type));
		}

		private SocialAdapter FindAdapter(SocialAdapterType type)
		{
			// The first adapter with a matching type wins; a later duplicate of that type is never
			// found by type.
			return adapters.Find(a => a.AdapterType == type);
		}

		private Adapter GetAdapter(SocialAdapterType type)
		{
			var adapter = this.FindAdapter(type);
			if (adapter == null)
			{
				Debug.LogError(string.Format("Social adapter for {0} wasn't found", type));
			}

			return new Adapter(adapter);
		}

		/// <summary>
		/// The provider is null when the adapter is missing or does not implement TProvider; each
		/// case logs its own error, and the call becomes a no-op.
		/// </summary>
		private Provider<TProvider> GetProvider<TProvider>(SocialAdapterType type)
			where TProvider : class
		{
			var adapter = this.FindAdapter(type);
			var provider = adapter as TProvider;

			if (adapter == null)
			{
				Debug.LogError(string.Format("Social adapter for {0} wasn't found", type));
			}
			else if (provider == null)
			{
				Debug.LogError(string.Format("Social adapter for {0} doesn't support provider {1}", type, typeof(TProvider).Name));
			}

			return new Provider<TProvider>(provider);
		}

		// Summary:
		//     Gets user profile of the default social network.
		public SocialFriend GetMe()
		{
			return currentAdapter.Then(a => a.GetMe());			
		}

		public SocialFriend GetMe(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);
			return adapter.Then(a => a.GetMe());			
		}

		// Summary:
		//     Gets friends list from the default social network.
		public IList<SocialFriend> GetFriends()
		{
			return currentAdapter.Then(a => a.GetFriends());			
		}

		public IList<SocialFriend> GetFriends(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);
			return adapter.Then(a => a.GetFriends());
		}

		public void RefreshUserAndFriendsData(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);
			// The refresh runs before the default is switched; if the type is missing, an error is
			// logged and the default stays unchanged.
			adapter.Then(adapter1 => adapter1.RefreshUserAndFriendsData());
			
			this.SetDefaultAdapter(type);
		}

		// Summary:
		//     Attempts to log in to the selected social network.
		public void Login(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);
			adapter.Then(adapter1 => adapter1.Login());
			
			// The type becomes the default as soon as login is requested, whatever the outcome.
			this.SetDefaultAdapter(type);
		}

		// Summary:
		//     Attempts to log out from the default social network.
		public void Logout()
		{
            currentAdapter.Then(adapter => adapter.Logout());			
		}

		// Summary:
		//     Attempts to log out from the selected social network.
		public void Logout(SocialAdapterType type)
		{
			var adapter = this.GetAdapter(type);
			// Unlike Login, logging out of a network does not change the default adapter.
			adapter.Then(adapter1 => adapter1.Logout());			
		}

		// Summary:
		//     Checks if user is logged in at the default social network.
		public bool IsLoggedIn()
		{
			// Returns false when there is no current adapter.
			return currentAdapter.Then(adapter => adapter.IsLoggedIn());			
		}

		// Summary:
		//     Checks if user is logged in at the selected social network.
		public bool IsLoggedIn(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);
			return adapter.Then(adapter1 => adapter1.IsLoggedIn());			
		}

		// Summary:
		//     Checks if friends list is loaded.
		public bool IsFriendsLoaded()
		{
			// Checks every adapter, not only the default; with no adapters this is false.
			return adapters.Any(adapter => adapter.IsFriendsLoaded());
		}

		// Summary:
		//     Checks if friends list of the selected social network is loaded.
		public bool IsFriendsLoaded(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);			
			return adapter.Then(adapter1 => adapter1.IsFriendsLoaded());			
		}

		// Summary:
		//     Attempts to load friends list of a user.
		public void LoadFriends()
		{
			// Requests friends from every adapter, not only the default.
			adapters.Each(adapter => adapter.LoadFriends());
		}

		// Summary:
		//     Attempts to load friends list of a user from the selected social network.
		public void LoadFriends(SocialAdapterType type)
		{
            var adapter = this.GetAdapter(type);			
			adapter.Then(adapter1 => adapter1.LoadFriends());			
		}

		// Summary:
		//     Attempts to load leaderboards list.
		public void LoadLeaderboards()
		{
			leaderboardProvider.Then(provider => provider.LoadLeaderboards());			
		}
		
		// Summary:
		//     Attempts to load leaderboards list of the selected social network.
		public void LoadLeaderboards(SocialAdapterType type)
		{
            var provider = GetProvider<ILeaderboardProvider>(type);            
			provider.Then(provider1 => provider1.LoadLeaderboards());			
		}

		// Summary:
		//     Shows leaderboard of the default social network.
		public void ShowLeaderboards()
		{
			leaderboardProvider.Then(provider => provider.ShowLeaderboards());			
		}

		public void ShowLeaderboards(SocialAdapterType type)
		{
			var provider = this.GetProvider<ILeaderboardProvider>(type);
			provider.Then(provider1 => provider1.ShowLeaderboards());
		}

		// Summary:
		//     Submits score to the default social network's leaderboard.
		public void SubmitScore(eLeaderboard leaderboard, long score)
		{
			leaderboardProvider.Then(provider => provider.SubmitScore(leaderboard, score));
		}

		// Summary:
		//     Submits score to the selected social network's leaderboard.
		public void SubmitScore(SocialAdapterType type, eLeaderboard leaderboard, long score)
		{
			this.GetProvider<ILeaderboardProvider>(type)
				.Then(provider => provider.SubmitScore(leaderboard, score));
		}

		// Summary:
		//     Gets leaderboards from the default social network.
		public IList<Leaderboard> GetLeaderboards()
		{
			return leaderboardProvider.Then(provider => provider.GetLeaderboards());
		}

		// Summary:
		//     Gets leaderboards from the selected social network.
		public IList<Leaderboard> GetLeaderboards(SocialAdapterType type)
		{
			var provider = GetProvider<ILeaderboardProvider>(type);
			return provider.Then(provider1 => provider1.GetLeaderboards());
		}

		// Summary:
		//     Gets scores of the selected board from the default social network.
		public IList<Score> GetScores(eLeaderboard leaderboard)
		{
			return leaderboardProvider.Then(provider => provider.GetScores(leaderboard));
		}

		// Summary:
		//     Gets scores of the selected board from the selected social network.
		public IList<Score> GetScores(SocialAdapterType type, eLeaderboard leaderboard)
		{
			return GetProvider<ILeaderboardProvider>(type).Then(provider => provider.GetScores(leaderboard));
		}

		public void ChallengeFriends(List<SocialFriend> friends, eLeaderboard leaderboard, long score, string msg)
		{
			challengeFriendsProvider.Then(provider => provider.ChallengeFriends(friends, leaderboard, score, msg));
		}

		public void ChallengeFriends(SocialAdapterType type, List<SocialFriend> friends, eLeaderboard leaderboard, long score, string msg)
		{
			GetProvider<IChallengeFriendsProvider>(type)
				.Then(provider => provider.ChallengeFriends(friends, leaderboard, score, msg));
		}

		public void LoadAchievements()
		{
			achievementProvider.Then(provider => provider.LoadAchievements());
		}

		public void LoadAchievements(SocialAdapterType type)
		{
			var provider = GetProvider<IAchievementProvider>(type);
			provider.Then(provider1 => provider1.LoadAchievements());
		}

		public void ShowAchievements()
		{
			achievementProvider.Then(provider => provider.ShowAchievements());
		}

		public void ShowAchievements(SocialAdapterType type)
		{
			var provider = this.GetProvider<IAchievementProvider>(type);
			provider.Then(provider1 => provider1.ShowAchievements());
		}

		public void ReportAchievement(eAchievement achievement, float progress)
		{
			achievementProvider.Then(provider => provider.ReportAchievement(achievement, progress));
		}

		public void ReportAchievement(SocialAdapterType type, eAchievement achievement, float progress)
		{
			GetProvider<IAchievementProvider>(type)
				.Then(provider => provider.ReportAchievement(achievement, progress));
		}

		public IList<Achievement> GetAchievements()
		{
			return achievementProvider.Then(provider => provider.GetAchievements());
		}

		public IList<Achievement> GetAchievements(SocialAdapterType type)
		{
			var provider = GetProvider<IAchievementProvider>(type);
			return provider.Then(provider1 => provider1.GetAchievements());
		}

		public void Share(Dictionary<string, string> pars, Texture2D pic = null)
		{
			shareProvider.Then(provider => provider.Share(pars, pic));
		}

		public void Share(SocialAdapterType type, Dictionary<string, string> pars, Texture2D pic = null)
		{
			GetProvider<IShareProvider>(type).Then(provider => provider.Share(pars, pic));
		}

		public void SendNotification(List<SocialFriend> to, Dictionary<string, string> pars)
		{
			notificationProvider.Then(provider => provider.SendNotification(to, pars));
		}

		public void SendNotification(SocialAdapterType type, List<SocialFriend> to, Dictionary<string, string> pars)
		{
			GetProvider<INotificationProvider>(type).Then(provider => provider.SendNotification(to, pars));
		}

		/// <summary>
		/// These events are static, so handlers see events from all SocialManager instances;
		/// raising with no subscribers does nothing.
		/// </summary>
		public static void RaiseLoggedIn(SocialAdapterType type)
		{
			if (OnLoggedIn != null)
				OnLoggedIn(type);
		}

		public static void RaiseLogInFailed(SocialAdapterType type, string error)
		{
			if (OnLogInFailed != null)
				OnLogInFailed(type, error);
		}

		public static void RaiseLoggedOut(SocialAdapterType type)
		{
			if (OnLoggedOut != null)
				OnLoggedOut(type);
		}

		public static void RaiseLogOutFailed(SocialAdapterType type, string error)
		{
			if (OnLogOutFailed != null)
				OnLogOutFailed(type, error);
		}

		public static void RaiseLoadedFriends(SocialAdapterType type)
		{
			if (OnLoadedFriends != null)
				OnLoadedFriends(type);
		}

		public static void RaiseLoadFriendsFailed(SocialAdapterType type, string error)
		{
			if (OnLoadFriendsFailed != null)
				OnLoadFriendsFailed(type, error);
		}

		public static void RaiseLoadedAchievements(SocialAdapterType type)
		{
			if (OnLoadedAchievements != null)
				OnLoadedAchievements(type);
		}

		public static void RaiseLoadAchievementsFailed(SocialAdapterType type, string error)
		{
			if (OnLoadAchievementsFailed != null)
				OnLoadAchievementsFailed(type, error);
		}

		public static void RaiseLoadedLeaderboards(SocialAdapterType type)
		{
			if (OnLoadedLeaderboards != null)
				OnLoadedLeaderboards(type);
		}

		public static void RaiseLoadLeaderboardsFailed(SocialAdapterType type, string error)
		{
			if (OnLoadLeaderboardsFailed != null)
				OnLoadLeaderboardsFailed(type, error);
		}

		public static void RaiseShared(SocialAdapterType type)
		{
			if (OnShared != null)
				OnShared(type);
		}

		public static void RaiseShareFailed(SocialAdapterType type, string error)
		{
			if (OnShareFailed != null)
				OnShareFailed(type, error);
		}

		public static void RaiseNotification(SocialAdapterType type, string msg)
		{
			if (OnNotification != null)
				OnNotification(type, msg);
		}
	}
}
