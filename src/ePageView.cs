/// <summary>
/// Pages for IAnalyticsAdapter.PageView; the game tracks no page yet.
/// </summary>
public enum ePageView
{
}
