/*
 * Holds one social event (user id, event kind, integer parameter) and a static list of received
 * events. OnSocialPlayerEventsArrived replaces that list and asks the menu layer to refresh. The
 * parameterless GetSocialPlayerEvents returns the list, which is null until the first arrival.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialPlayerEvent
{
	//Available event IDs

	public enum eEventId
	{	
		completeLevel,
	};

	public string userId;
	public eEventId eventId;
	public int param;	//depends on event id

	private static List<SocialPlayerEvent> socialPlayerEvents = null;
	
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
	/// Returns null when no SocialPlayer matches userId or when eventId has no case. For
	/// completeLevel with param 12 the result is "&lt;name&gt; complete level: 12".
	/// </summary>
	public string GetEventString()
	{
		SocialPlayer player = GetSocialPlayer();

		if(player == null)
		{
			return null;
		}

		switch(eventId)
		{
			case eEventId.completeLevel:
				return string.Format("{0} complete level: {1}", player.name, param);
		}	

		return null;
	}

	public static List<SocialPlayerEvent> GetSocialPlayerEvents()
	{
		return socialPlayerEvents;
	}

	public static void SendSocialPlayerEvent(eEventId eventId, int param)
	{

	}

	public static void GetSocialPlayerEvents(Action<List<SocialPlayerEvent>> pOnSocialPlayerEventsArrived)
	{

	}

	public static void OnSocialPlayerEventsArrived(List<SocialPlayerEvent> events)
	{	
		socialPlayerEvents = events;
		CGame.menuLayer.RefreshSocialUserEvents();
	}
};
