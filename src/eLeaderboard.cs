/*
 * Three leaderboard identifiers, numbered 0 to 2 in declaration order.
 */
using Prime31;

public enum eLeaderboard
{
	leaderboard1,
	leaderboard2,
	leaderboard3,
}
