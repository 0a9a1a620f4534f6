/// <summary>
/// Enemy sprite states, on the same PackedSprite state indexes as GhostUtil.GhostState.
/// </summary>
public static class Enemy
{
	public enum eState
	{
		fleeing = (int)GhostUtil.GhostState.ChaseFleeing
	}
}
