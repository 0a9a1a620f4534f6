/*
 * Achievement identifiers: nine friend-unlock and seven episode-unlock entries, numbered from zero
 * in declaration order.
 */
using Prime31;

public enum eAchievement
{
	friend_unlock_01,
	friend_unlock_02,
	friend_unlock_03,
	friend_unlock_04,
	friend_unlock_05,
	friend_unlock_06,
	friend_unlock_07,
	friend_unlock_08,
	friend_unlock_09,
	episode_unlock_01,
	episode_unlock_02,
	episode_unlock_03,
	episode_unlock_04,
	episode_unlock_05,
	episode_unlock_06,
	episode_unlock_07,
}
