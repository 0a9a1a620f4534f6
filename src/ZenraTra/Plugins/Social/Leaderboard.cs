/*
 * A leaderboard exposes nothing but its list of Score entries.
 */
using System.Collections.Generic;

namespace ZenraTra.Plugins.Social
{
	public class Leaderboard
	{
		public IList<Score> scores;
	}
}
