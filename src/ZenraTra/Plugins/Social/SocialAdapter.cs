using System.Collections.Generic;

using UnityEngine;

namespace ZenraTra.Plugins.Social
{
	/// <summary>
	/// Social adapter.
	/// 
	/// This class describes the interaction points that every social network must accomplish
	/// while operating regarding it's specific specs.
	/// </summary>
	public abstract class SocialAdapter
	{
		/// <summary>
		/// Identifies which network an event came from. Every raiser below passes it to
		/// SocialManager, so listeners can tell adapters apart.
		/// </summary>
		public readonly SocialAdapterType AdapterType;
		
		/// <summary>
		/// Each subclass fixes its type through this constructor. The readonly field cannot change
		/// afterwards.
		/// </summary>
		protected SocialAdapter(SocialAdapterType type)
		{
			AdapterType = type;
		}

		/// <summary>
		/// Init the social adapter.
		/// </summary>
		public virtual void Init() { }

		/// <summary>
		/// Refreshs the user and friends data.
		/// </summary>
		public abstract void RefreshUserAndFriendsData();
		
		/// <summary>
		/// Gets user profile.
		/// </summary>
		/// <returns>The me.</returns>
		public abstract SocialFriend GetMe();
		
		/// <summary>
		/// Login this instance.
		/// </summary>
		public abstract void Login();
		
		/// <summary>
		/// Logout this instance.
		/// </summary>
		public abstract void Logout();
		
		/// <summary>
		/// Determines whether this instance is logged in.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</returns>
		public abstract bool IsLoggedIn();
		
		/// <summary>
		/// Determines whether the friends are loaded.
		/// </summary>
		/// <returns><c>true</c> if the friends are loaded; otherwise, <c>false</c>.</returns>
		public abstract bool IsFriendsLoaded();
		
		/// <summary>
		/// Loads the friends from the network.
		/// </summary>
		public abstract void LoadFriends();
		
		/// <summary>
		/// Gets the friends.
		/// </summary>
		/// <returns>The friends.</returns>
		public abstract IList<SocialFriend> GetFriends();

		#region Raisers

		/// <summary>
		/// Raises the logged in event.
		/// </summary>
		protected void RaiseLoggedIn()
		{
			// The raisers forward to static SocialManager methods, so adapters notify listeners
			// without holding a manager reference. Subclasses call them from their asynchronous
			// callbacks once a network operation has finished.
			SocialManager.RaiseLoggedIn(AdapterType);
		}
		
		/// <summary>
		/// Raises the log in failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseLogInFailed(string error)
		{
			// Failure raisers pass the network's error text along with the adapter type, so one
			// handler can serve every network.
			SocialManager.RaiseLogInFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the logged out event.
		/// </summary>
		protected void RaiseLoggedOut()
		{
			SocialManager.RaiseLoggedOut(AdapterType);
		}
		
		/// <summary>
		/// Raises the log out failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseLogOutFailed(string error)
		{
			SocialManager.RaiseLogOutFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the loaded friends event.
		/// </summary>
		protected void RaiseLoadedFriends()
		{
			SocialManager.RaiseLoadedFriends(AdapterType);
		}
		
		/// <summary>
		/// Raises the load friends failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseLoadFriendsFailed(string error)
		{
			SocialManager.RaiseLoadFriendsFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the loaded leaderboards event.
		/// </summary>
		protected void RaiseLoadedLeaderboards()
		{
			SocialManager.RaiseLoadedLeaderboards(AdapterType);
		}
		
		/// <summary>
		/// Raises the load leaderboards failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseLoadLeaderboardsFailed(string error)
		{
			SocialManager.RaiseLoadLeaderboardsFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the loaded achievements event.
		/// </summary>
		protected void RaiseLoadedAchievements()
		{
			SocialManager.RaiseLoadedAchievements(AdapterType);
		}
		
		/// <summary>
		/// Raises the load achievements failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseLoadAchievementsFailed(string error)
		{
			SocialManager.RaiseLoadAchievementsFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the shared event.
		/// </summary>
		protected void RaiseShared()
		{
			SocialManager.RaiseShared(AdapterType);
		}
		
		/// <summary>
		/// Raises the share failed event.
		/// </summary>
		/// <param name="error">Error message.</param>
		protected void RaiseShareFailed(string error)
		{
			SocialManager.RaiseShareFailed(AdapterType, error);
		}
		
		/// <summary>
		/// Raises the notification event.
		/// </summary>
		/// <param name="result">Result object.</param>
		protected void RaiseNotification(string result)
		{
			// The result text is forwarded as is, without parsing.
			SocialManager.RaiseNotification(AdapterType, result);
		}
		#endregion
	}
}
