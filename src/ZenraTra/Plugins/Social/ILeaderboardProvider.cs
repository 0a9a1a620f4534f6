/*
 * Leaderboards contract: load, show, submit a score per eLeaderboard, and read boards or one
 * board's scores.
 */
using System.Collections.Generic;

namespace ZenraTra.Plugins.Social
{
	public interface ILeaderboardProvider
	{
		void LoadLeaderboards();
		
		void ShowLeaderboards();
		
		void SubmitScore(eLeaderboard leaderboard, long score);
		
		IList<Leaderboard> GetLeaderboards();
		
		IList<Score> GetScores(eLeaderboard leaderboard);
	}
}
