/// <summary>
/// Ghost sprite animations; the values are the PackedSprite state indexes.
/// </summary>
public static class GhostUtil
{
	public enum GhostState
	{
		Idle,
		Up,
		Down,
		Left,
		Right,
		ChaseRunningUp,
		ChaseFleeing,
		ChaseFleeEnd,
		FlyingAwayUp,
		FlyingAwayDown,
		FlyingAwayLeft,
		FlyingAwayRight
	}
}
