namespace ZenraTra.Plugins.Social
{
	/// <summary>
	/// One entry of a Leaderboard.
	/// </summary>
	public class Score
	{
	}
}
