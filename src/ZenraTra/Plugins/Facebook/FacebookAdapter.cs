/*
 * Connects the Facebook SDK to the SocialAdapter contract and adds feed sharing and app requests.
 * Login runs FB.Login, then AuthCallback requests the profile, and onLoginSucess builds `me`. A
 * coroutine then downloads the picture and afterwards raises the logged-in event. LoadFriends
 * follows the same pattern through onFriendsLoad and DownloadPictures, and raises the
 * loaded-friends event at the end. A null `me` or `friends` means not loaded, and Logout and Init
 * reset both to null. If Login is called before the SDK is initialized, it starts Init and resumes
 * once initialization completes.
 */
using System.Collections.Generic;
using System.Linq;

using Facebook;
using Facebook.MiniJSON;

using UnityEngine;

using ZenraTra.Plugins.Social;

namespace ZenraTra.Plugins.Facebook
{
	public sealed class FacebookAdapter : SocialAdapter, IShareProvider, INotificationProvider
	{
		#region Fields & Properties
		private bool lastSignedIn = false;
		
		/// <summary>
		/// Set by Login when the SDK is not initialized yet, so onServiceStart calls Login again
		/// once FB.Init finishes.
		/// </summary>
		private bool initedByLogin = false;
		
		/// <summary>
		/// The user's profile, built by onLoginSucess. It stays null until that response arrives,
		/// and Init and Logout set it back to null.
		/// </summary>
		private SocialFriend me = null;
		
		/// <summary>
		/// This list is assigned before any picture downloads, so IsFriendsLoaded can return true
		/// while photos are still loading.
		/// </summary>
		private List<SocialFriend> friends = null;
		#endregion
		
		#region Constructor
		
		public FacebookAdapter() : base(SocialAdapterType.Facebook) { }
		#endregion
		
		#region Methods

		public override void Init()
		{
			me = null;
			friends = null;
			
			Debug.Log("[FACEBOOK] Initializing...");
			FB.Init(onServiceStart);
		}
		
		private void onShareReturn(FBResult result)
		{
			Debug.Log(result.Text);
		}
		
		private void onSendNotificationBack(FBResult result)
		{
			if(!string.IsNullOrEmpty(result.Error))
			{
				Debug.Log("[FACEBOOK] Notification error: " + result.Error);
			}
			else
			{
				Debug.Log("[FACEBOOK] NOTIFICATION: " + result.Text);
			}
		}

		private void onServiceStart()
		{
			Debug.Log("[FACEBOOK] Inicialized!");
			
			if(initedByLogin)
				Login();
		}

		private void onFriendsLoad(FBResult result)
		{
			// Expects a JSON object whose "data" array holds friend objects with name, id and
			// picture.data.url. Each entry is read with direct indexers and casts.
			var data = Json.Deserialize(result.Text) as Dictionary<string, object>;
			List<object> fList = (List<object>)data["data"];
			
			friends = new List<SocialFriend>();
			
			foreach(Dictionary<string, object> entry in fList)
			{
				var pict = (string)((entry["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"];
				var name = (string)entry["name"];
				var id   = (string)entry["id"];
				
				// The photo is left null here; DownloadPictures fills it in later from `url`.
				SocialFriend s = new SocialFriend(name, id, null);
				s.url = pict;
				
				friends.Add(s);
			}
			
			// The adapter is not a MonoBehaviour, so the coroutine runs on PluginManager.Instance.
			PluginManager.Instance.StartCoroutine(DownloadPictures());
		}
		
		private void onLoginSucess(FBResult result)
		{	
			var data = Json.Deserialize(result.Text) as Dictionary<string, object>;
			
			// The profile response has the same shape as one friend entry: id, name and
			// picture.data.url.
			var pict = (string)((data["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"];
			var name = (string)data["name"];
			var id   = (string)data["id"];
			
			me = new SocialFriend(name, id, null);
			me.url = pict;
			
			Debug.Log("[FACEBOOK] Logged!");
			
			// RaiseLoggedIn is held back until the picture download finishes, so listeners find
			// `me` with its photo set whenever that download succeeded.
			PluginManager.Instance.StartCoroutine(DownloadUserPicture());
		}
		
		/// <summary>
		/// Downloads run one after another. A failed download leaves that friend's photo null and
		/// the loop moves on. RaiseLoadedFriends fires once every download has been tried.
		/// </summary>
		private System.Collections.IEnumerator DownloadPictures()
		{
			foreach(var friend in friends)
			{
				using(WWW www = new WWW(friend.url))
				{
					yield return www;

					if(string.IsNullOrEmpty(www.error))
					{
						friend.photo = www.texture;
					}
				}
			}
			
			RaiseLoadedFriends();
		}
		
		private System.Collections.IEnumerator DownloadUserPicture()
		{
			using(WWW www = new WWW(me.url))
			{
				yield return www;

				if(string.IsNullOrEmpty(www.error))
				{
					me.photo = www.texture;
				}
			}
			
			RaiseLoggedIn();
		}
		
		/// <summary>
		/// The outcome is decided by FB.IsLoggedIn, not by the contents of the result. A cancelled
		/// or failed login only writes a log line.
		/// </summary>
		private void AuthCallback(FBResult result)
		{
			if (FB.IsLoggedIn)
			{
				Debug.Log(FB.UserId);
				FB.API("/me?fields=id,name,picture", HttpMethod.GET, onLoginSucess);
			}
			else
			{
				Debug.Log("[FACEBOOK] User cancelled login");
			}
		}
		#endregion
		
		#region SocialAdapter implementation

		/// <summary>
		/// Re-fetches only the profile, through the same path as login, so it ends in another
		/// RaiseLoggedIn. Friends are reloaded only by LoadFriends.
		/// </summary>
		public override void RefreshUserAndFriendsData()
		{
			if (FB.IsLoggedIn)
			{
				FB.API("/me?fields=id,name,picture", HttpMethod.GET, onLoginSucess);
			}
		}

		public override SocialFriend GetMe()
		{
			return me;
		}

		public override void Login()
		{
			if(FB.IsInitialized)
			{
				Debug.Log("[FACEBOOK] Logging...;");
				
				// Asks for the friend list and public profile permissions; AuthCallback handles
				// the reply.
				FB.Login("user_friends, public_profile", AuthCallback);
			}
			else
			{
				Debug.Log("[FACEBOOK] Not_Initialized");
				
				initedByLogin = true;
				Init();
			}
		}

		public override void Logout()
		{
			User.Save();
			
			FB.Logout();
			
			Debug.Log("[FACEBOOK] LoggedOut");
			
			me = null;
			friends = null;
			
			// Both caches are cleared before the event is raised, so listeners see GetMe and
			// GetFriends return null.
			RaiseLoggedOut();
		}

		public override bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public override bool IsFriendsLoaded()
		{
			return !(friends == null);
		}

		public override void LoadFriends()
		{
			// If the SDK is not initialized, this returns without raising any event.
			if(!FB.IsInitialized)
				return;
			
			FB.API("/me/friends/?fields=name,id,picture", HttpMethod.GET, onFriendsLoad);
		}

		public override IList<SocialFriend> GetFriends()
		{
			// The read-only wrapper keeps callers from changing the cached list.
			return (friends != null) ? friends.AsReadOnly() : null;
		}

		public void Share(Dictionary<string, string> pars, Texture2D pic = null)
		{
			// When a texture is given, only pars["message"] reaches the feed dialog, as the link
			// description. The texture itself is not passed to FB.Feed.
			if(pic != null)
			{
				string message  = string.Empty;
				
				if(pars.ContainsKey("message"))
				{
					message  = pars["message"];
				}
				
				FB.Feed(
					link: string.Empty,
					linkName: string.Empty,
					linkCaption: string.Empty,
					linkDescription: message,
					picture: string.Empty,
					mediaSource: string.Empty,
					actionName: string.Empty,
					actionLink: string.Empty,
					reference: string.Empty,
					properties: null,
					callback: onShareReturn);
			}
			else
			{
				string message  = string.Empty;
				string link     = string.Empty;
				string linkName = string.Empty;
				string picture  = string.Empty;
				string caption  = string.Empty;
				
				// Each missing key leaves its field as an empty string. For example, passing only
				// "link" gives a feed with that link and blank name, caption, description and
				// picture.
				if(pars.ContainsKey("message"))
				{
					message  = pars["message"];
				}
				
				if(pars.ContainsKey("link"))
				{
					link = pars["link"];
				}
				
				if(pars.ContainsKey("linkName"))
				{
					linkName = pars["linkName"];
				}
				
				if(pars.ContainsKey("linkToImage"))
				{
					picture = pars["linkToImage"];
				}
				
				if(pars.ContainsKey("caption"))
				{
					caption = pars["caption"];
				}
				
				FB.Feed(
					link: link,
					linkName: linkName,
					linkCaption: caption,
					linkDescription: message,
					picture: picture,
					mediaSource: string.Empty,
					actionName: string.Empty,
					actionLink: string.Empty,
					reference: string.Empty,
					properties: null,
					callback: onShareReturn);
				
			}
		}

		public void SendNotification(List<SocialFriend> to, Dictionary<string, string> pars)
		{
			string[] recipientIds = to.Select(f => f.id).ToArray();
			
			// A missing "message" becomes an empty string, as in Share. Recipients are the friends' ids.
			FB.AppRequest(message: pars.ContainsKey("message") ? pars["message"] : string.Empty, to: recipientIds, filters: null,
			              excludeIds: null, maxRecipients: default(int?),data: string.Empty, title: string.Empty,
			              callback: onShareReturn);
		}

		#endregion
	}
}
