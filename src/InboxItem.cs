/*
 * Holds one inbox entry, a gift or a request naming an item and a friend. It round-trips through a
 * Hashtable with short keys, and the friend object is looked up again on load. Accepting a gift of
 * life adds a life, and the other listed gift items only clear the entry. Accepting a request
 * sends the item back to the friend as a gift notification and a server request. An entry leaves
 * the user's inbox only when accepted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InboxItem
{

	public enum eInboxType
	{
		none = 0,
		gift = 1,
		request = 2,
	}
	
	public enum eItemId
	{
		none = 0,
		life = 1,
		key = 2,
		apple = 3,
		strawberry = 4,
		kiwi = 5,
		cobra_crown = 6,
		scepter = 7,
		sarcophagus = 8,
		jewelry = 9,
		torch = 10,
		hammer = 11,
	}
	
	public eInboxType InboxType;
	public eItemId ItemID;
	public string FriendId;
	public string FriendName;
	/// <summary>
	/// Comes from FriendId and may be null, which stops a request from being answered.
	/// </summary>
	public SocialPlayer Friend;
		
	/// <summary>
	/// Leaves every field at its default, to be filled by LoadFromHashTable.
	/// </summary>
	public InboxItem()
	{
	}
	
	public InboxItem(eInboxType inboxType, eItemId itemId, string friendId, string friendName)
	{
		InboxType = inboxType;
		ItemID = itemId;
		FriendId = friendId;
		Friend = SocialPlayer.GetSocialPlayerById(friendId);
		FriendName = friendName;
	}
	
	public string GetItemName()
	{
		switch(ItemID)
		{
		case eItemId.life:
			return "life";
		case eItemId.key:
			return "key";
		case eItemId.apple:
			return "apple";
		case eItemId.strawberry:
			return "strawberry";
		case eItemId.kiwi:
			return "kiwi";
		case eItemId.cobra_crown:
			return "cobra crown";
		case eItemId.scepter:
			return "scepter";
		case eItemId.sarcophagus:
			return "sarcophagus";
		case eItemId.jewelry:
			return "jewelry";
		case eItemId.torch:
			return "torch";
		case eItemId.hammer:
			return "hammer";
			
		}
		// Returned for none or any value not listed above.
		return string.Empty;	
	}
	
	public Hashtable ToHashtable()
	{
		Hashtable ht = new Hashtable();		
		// Enums are stored as integer strings, so a hammer gift writes t "1" and i "11".
		ht["t"] = ((int)InboxType).ToString();
		ht["i"] = ((int)ItemID).ToString();
		ht["fi"] = FriendId;
		ht["fn"] = FriendName;
		return ht;
	}
	
	public void LoadFromHashTable(Hashtable ht)
	{
		// Missing keys fall back to none or empty, while a value that is not an integer makes
		// int.Parse throw.
		InboxType = ht["t"] != null ? (eInboxType)int.Parse(ht["t"].ToString()) : eInboxType.none;
		ItemID = ht["i"] != null ? (eItemId)int.Parse(ht["i"].ToString()) : eItemId.none;
		FriendId = ht["fi"] != null ? ht["fi"].ToString() : string.Empty;
		FriendName = ht["fn"] != null ? ht["fn"].ToString() : string.Empty;
		Friend = SocialPlayer.GetSocialPlayerById(FriendId);
	}
	
	public void AcceptInboxItem(bool needRefresh)
	{
		bool accept = false;
		switch(InboxType)
		{
			case eInboxType.gift:
			{
				// None or an unlisted item leaves accept false, so the gift stays in the inbox.
				switch(ItemID)
				{
				case eItemId.life:
					User.AddLife(1);
					accept = true;
					break;
				case eItemId.key:
					accept = true;
					break;
				case eItemId.apple:
					accept = true;
					break;
				case eItemId.strawberry:
					accept = true;
					break;
				case eItemId.kiwi:
					accept = true;
					break;
				case eItemId.cobra_crown:
					accept = true;
					break;
				case eItemId.scepter:
					accept = true;
					break;
				case eItemId.sarcophagus:
					accept = true;
					break;
				case eItemId.jewelry:
					accept = true;
					break;
				case eItemId.torch:
					accept = true;
					break;
				case eItemId.hammer:
					accept = true;
					break;
					
				}
			}
			break;
			case eInboxType.request:
			{
				// When not logged in or when the friend is unknown, the request stays in the
				// inbox.
				if(PluginManager.social.IsLoggedIn() && Friend != null)
				{
					
					List<SocialFriend> toList = new List<SocialFriend>();
					toList.Add(Friend);
					
					
					Dictionary<string, string> note = new Dictionary<string, string>();
					note.Add("gift", 1.ToString());
					note.Add("iId", ((int)ItemID).ToString());
					PluginManager.social.SendNotification(toList, note);
					
					
					// Stores the reply as a gift in the game's last-sent fields, which the server
					// call then reads.
					CGame.lastInboxType = (int)eInboxType.gift;
					CGame.lastItemId = (int)ItemID;
					CGame.Instance.StartCoroutine(ServerCommunication.Instance.SendRequests(new List<string>(){Friend.id}, CGame.lastInboxType, CGame.lastItemId));
					
					accept = true;
				}
			}
			break;
		}
		
		if(accept)
		{
			User.RemoveInboxItem(this, needRefresh);
		}
	}
	
	
}
