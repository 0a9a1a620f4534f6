namespace ZenraTra.Plugins.Social
{
	public class Achievement
	{
		/// <summary>
		/// The caller hands over the name, description, id and percent completed; nothing reads
		/// them back.
		/// </summary>
		public Achievement(string name, string description, string id, float progress)
		{
		}
	}
}
