// Stand-in for the Unity engine's UnityEngine.SocialPlatforms interfaces (the members the game reads).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
	}

	public interface IScore
	{
		string leaderboardID { get; set; }
		long value { get; set; }
	}
}
