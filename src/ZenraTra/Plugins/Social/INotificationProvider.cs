/*
 * Sends a notification with string parameters to a list of friends.
 */
using System.Collections.Generic;

namespace ZenraTra.Plugins.Social
{
	public interface INotificationProvider
	{
		void SendNotification(List<SocialFriend> to, Dictionary<string, string> pars);
	}
}
