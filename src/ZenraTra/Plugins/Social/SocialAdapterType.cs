namespace ZenraTra.Plugins.Social
{
	/// <summary>
	/// The social networks that have an adapter.
	/// </summary>
	public enum SocialAdapterType
	{
		Facebook,
		GooglePlayServices
	}
}
