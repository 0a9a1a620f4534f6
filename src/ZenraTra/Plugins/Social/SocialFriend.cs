using UnityEngine;

namespace ZenraTra.Plugins.Social
{
	/// <summary>
	/// A user of a social network: the player or one of the friends.
	/// </summary>
	public class SocialFriend
	{
		public string name;
		
		public string id;
		
		public Texture2D photo;
		
		/// <summary>
		/// Address of the photo, until it is downloaded into photo.
		/// </summary>
		public string url;
		
		public SocialFriend()
		{
		}
		
		public SocialFriend(string name, string id, Texture2D photo)
		{
			this.name = name;
			this.id = id;
			this.photo = photo;
		}
	}
}
