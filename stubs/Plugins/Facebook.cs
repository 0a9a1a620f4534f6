// Stand-in for the Facebook Unity SDK 6.x (FB, FBResult, HttpMethod): signs in the user ZENRATRA_FB_USER names, with the friends ZENRATRA_FB_FRIENDS lists, and asks no network; callbacks are answered at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.MiniJSON;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public class FBResult
	{
		public FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }

		public string Error { get; private set; }
	}

	public static class FB
	{
		static bool initialized;
		static bool loggedIn;
		static int lastId;

		public static bool IsInitialized
		{
			get { return initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return loggedIn; }
		}

		public static string UserId
		{
			get { return loggedIn ? Me().Key : ""; }
		}

		/// <summary>
		/// Marks the SDK initialized and calls onInitComplete inside this call, whereas the real
		/// SDK finishes its setup and calls back later.
		/// </summary>
		public static void Init(InitDelegate onInitComplete)
		{
			initialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		/// <summary>
		/// Signs in at once with no dialog and ignores scope. The callback gets is_logged_in and
		/// user_id within this call, not after a login screen.
		/// </summary>
		public static void Login(string scope = "", FacebookDelegate callback = null)
		{
			loggedIn = true;
			Answer(callback, Json.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } }));
		}

		public static void Logout()
		{
			loggedIn = false;
		}

		// Graph calls: "/me", "/me/friends" and "/<id>/picture", each with "?fields=..." if wanted.
		public static void API(string query, HttpMethod method, FacebookDelegate callback)
		{
			// Nothing is sent to the Graph API. The method argument is ignored, users come from
			// ZENRATRA_FB_USER and ZENRATRA_FB_FRIENDS, and any other path fails.
			if (!loggedIn)
			{
				Fail(callback, "not logged in");
				return;
			}
			string path = query;
			string[] fields = null;
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (string part in query.Substring(q + 1).Split('&'))
				{
					if (part.StartsWith("fields="))
						fields = part.Substring(7).Split(',').Select(f => f.Trim()).ToArray();
				}
			}
			string[] segments = path.Trim('/').Split('/');
			if (fields == null)
				fields = new[] { "id", "name" };
			string me = Me().Key;

			if (segments.Length == 1 && (segments[0] == "me" || segments[0] == me))
			{
				Answer(callback, Json.Serialize(Profile(Me(), fields)));
			}
			else if (segments.Length == 2 && (segments[0] == "me" || segments[0] == me) && segments[1] == "friends")
			{
				List<object> data = Friends().Select(f => (object)Profile(f, fields)).ToList();
				Answer(callback, Json.Serialize(new Dictionary<string, object> { { "data", data } }));
			}
			else if (segments.Length == 2 && segments[1] == "picture")
			{
				Answer(callback, Json.Serialize(Picture(segments[0] == "me" ? me : segments[0])));
			}
			else
			{
				Fail(callback, "unknown graph path " + path);
			}
		}

		/// <summary>
		/// Shows no feed dialog and posts nothing. The callback gets a made-up post id such as
		/// 100001_1, where the number counts up from 1 and is shared with AppRequest.
		/// </summary>
		public static void Feed(
			string toId = "",
			string link = "",
			string linkName = "",
			string linkCaption = "",
			string linkDescription = "",
			string picture = "",
			string mediaSource = "",
			string actionName = "",
			string actionLink = "",
			string reference = "",
			Dictionary<string, string[]> properties = null,
			FacebookDelegate callback = null)
		{
			if (!loggedIn)
			{
				Fail(callback, "not logged in");
				return;
			}
			Answer(callback, Json.Serialize(new Dictionary<string, object> { { "id", Me().Key + "_" + (++lastId) } }));
		}

		// Answers as the request dialog does: "request=<id>&to%5B0%5D=<id>&to%5B1%5D=<id>...".
		public static void AppRequest(
			string message,
			string[] to = null,
			List<object> filters = null,
			string[] excludeIds = null,
			int? maxRecipients = null,
			string data = "",
			string title = "",
			FacebookDelegate callback = null)
		{
			if (!loggedIn)
			{
				Fail(callback, "not logged in");
				return;
			}
			// There is no request dialog: every id in to counts as sent, and message, filters and
			// the other arguments are ignored.
			StringBuilder sb = new StringBuilder("request=" + (++lastId));
			if (to != null)
			{
				for (int i = 0; i < to.Length; i++)
					sb.Append("&to%5B" + i + "%5D=" + to[i]);
			}
			Answer(callback, sb.ToString());
		}

		static void Answer(FacebookDelegate callback, string text)
		{
			if (callback != null)
				callback(new FBResult(text));
		}

		static void Fail(FacebookDelegate callback, string error)
		{
			if (callback != null)
				callback(new FBResult("", error));
		}

		static Dictionary<string, object> Profile(KeyValuePair<string, string> user, string[] fields)
		{
			Dictionary<string, object> profile = new Dictionary<string, object>();
			foreach (string field in fields)
			{
				if (field == "id")
					profile["id"] = user.Key;
				else if (field == "name")
					profile["name"] = user.Value;
				else if (field == "picture")
					profile["picture"] = Picture(user.Key);
			}
			return profile;
		}

		// The picture's address is on the loopback; WWW sends it to the server stand-in, which keeps no
		// pictures and answers 404, so the photo stays unset.
		static Dictionary<string, object> Picture(string id)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "url", "http://127.0.0.1/graph/" + id + "/picture" }
			};
			return new Dictionary<string, object> { { "data", data } };
		}

		static KeyValuePair<string, string> Me()
		{
			List<KeyValuePair<string, string>> users = Users(Environment.GetEnvironmentVariable("ZENRATRA_FB_USER"));
			return users.Count > 0 ? users[0] : new KeyValuePair<string, string>("100001", "Player");
		}

		static List<KeyValuePair<string, string>> Friends()
		{
			return Users(Environment.GetEnvironmentVariable("ZENRATRA_FB_FRIENDS"));
		}

		// "id:name,id:name,..."
		static List<KeyValuePair<string, string>> Users(string setting)
		{
			List<KeyValuePair<string, string>> users = new List<KeyValuePair<string, string>>();
			if (string.IsNullOrEmpty(setting))
				return users;
			foreach (string entry in setting.Split(','))
			{
				int colon = entry.IndexOf(':');
				if (colon > 0)
					users.Add(new KeyValuePair<string, string>(entry.Substring(0, colon).Trim(), entry.Substring(colon + 1).Trim()));
			}
			return users;
		}
	}
}
