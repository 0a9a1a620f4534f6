/*
 * Describes a feed entry about something a friend did, finding the friend by userId through
 * SocialPlayer's static roster. Received events are cached in a static list, and the menu is
 * refreshed to show them.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra.Plugins.Social.Android;

namespace ZenraTra
{
	public class SocialPlayerEvent
	{
		public enum eEventId
		{
			completeLevel = 0,
		}

		public string userId;
		public eEventId eventId;
		public int param;
		
		public SocialPlayerEvent(string userId, eEventId eventId, int param)
		{
			this.userId = userId;
			this.eventId = eventId;
			this.param = param;
		}

		public SocialPlayer GetSocialPlayer()
		{
			return SocialPlayer.GetSocialPlayerById(userId);
		}

		/// <summary>
		/// Returns null when the friend is not in the roster or the event id has no text;
		/// completeLevel with param 12 gives "&lt;name&gt; complete level: 12".
		/// </summary>
		public string GetEventString()
		{
			SocialPlayer sp = GetSocialPlayer();
			if (sp == null)
			return null;
			switch (eventId)
			{
				case eEventId.completeLevel: return string.Format("{0} complete level: {1}", sp.name, param);
			}
			return null;
		}

		
		static List<SocialPlayerEvent> socialPlayerEvents;
		
		public static List<SocialPlayerEvent> GetSocialPlayerEvents()
		{
			return SocialPlayerEvent.socialPlayerEvents;
		}
		
		public static void SendSocialPlayerEvent(eEventId eventId, int param)
		{
		}
		
		public static void GetSocialPlayerEvents(System.Action<List<SocialPlayerEvent>> pOnSocialPlayerEventsArrived)
		{
     
		}

		public static void OnSocialPlayerEventsArrived(List<SocialPlayerEvent> events)
		{
			SocialPlayerEvent.socialPlayerEvents = events;
			CGame.menuLayer.RefreshSocialUserEvents();
		}
		
	}
}
