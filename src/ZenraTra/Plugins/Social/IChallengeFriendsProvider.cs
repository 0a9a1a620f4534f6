/*
 * Challenges the given friends with a leaderboard score and a message.
 */
using System.Collections.Generic;

namespace ZenraTra.Plugins.Social
{
	public interface IChallengeFriendsProvider
	{
		void ChallengeFriends(List<SocialFriend> friends, eLeaderboard leaderboard, long score, string msg);
	}
}
