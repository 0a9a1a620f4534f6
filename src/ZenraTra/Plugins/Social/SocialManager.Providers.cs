namespace ZenraTra.Plugins.Social
{
	public partial class SocialManager
	{
		/// <summary>
		/// Makes the adapter the provider of TProvider if it implements it. Otherwise the provider
		/// set by an earlier adapter stays, so a feature falls back to the next adapter that has it.
		/// </summary>
		private static void SetProvider<TProvider>(ref Provider<TProvider> provider, SocialAdapter adapter)
			where TProvider : class
		{
			var p = adapter as TProvider;
			if (p != null)
			{
				provider = new Provider<TProvider>(p);
			}
		}
	}
}
