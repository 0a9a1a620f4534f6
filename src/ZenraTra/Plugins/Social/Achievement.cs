namespace ZenraTra.Plugins.Social
{
	public class Achievement
	{
		public readonly string name;
		
		public readonly string description;
		
		public readonly string id;
		
		/// <summary>
		/// Percent completed, 0 to 100.
		/// </summary>
		public readonly float progress;
		
		public Achievement(string name, string description, string id, float progress)
		{
			this.name = name;
			this.description = description;
			this.id = id;
			this.progress = progress;
		}
	}
}
