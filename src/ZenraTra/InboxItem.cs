/*
 * Models one social inbox entry, a gift or a request naming an item and the friend it came from,
 * and what accepting it does. The constructor and LoadFromHashTable both resolve Friend from
 * FriendId. ToHashtable and LoadFromHashTable use the same short keys "t", "i", "fi" and "fn".
 * AcceptInboxItem adds a life for a life gift or sends the requested item back to the friend as a
 * gift, and removes the entry from the user's inbox only when it was handled.
 */
using Facebook.MiniJSON;
using ZenraTra.Plugins.Social;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
    public class InboxItem
    {
        public enum eInboxType
        {
            none,
            gift,
            request
        }


        public enum eItemId
        {
            none,
            life,
            key,
            apple,
            strawberry,
            kiwi,
            cobra_crown,
            scepter,
            sarcophagus,
            jewelry,
            torch,
            hammer
        }


        /// <summary>
        /// Stored and serialised as the enum's integer value; none (0) is what a missing key loads
        /// as.
        /// </summary>
        public InboxItem.eInboxType InboxType;
        public InboxItem.eItemId ItemID;
        public string FriendId;
        public string FriendName;
        /// <summary>
        /// Looked up from FriendId rather than serialised; the request branch of AcceptInboxItem
        /// does nothing while it is null.
        /// </summary>
        public SocialPlayer Friend;


        public InboxItem()
        {
        }


        public InboxItem(InboxItem.eInboxType inboxType, InboxItem.eItemId itemId, string friendId, string friendName)
        {
            this.InboxType = inboxType;
            this.ItemID = itemId;
            this.FriendId = friendId;
            this.Friend = SocialPlayer.GetSocialPlayerById(friendId);
            this.FriendName = friendName;
        }


        /// <summary>
        /// Gives the item's display text; none and any value outside the enum give an empty string.
        /// </summary>
        public string GetItemName()
        {
            switch (this.ItemID)
            {
                case InboxItem.eItemId.life: return "life";
                case InboxItem.eItemId.key: return "key";
                case InboxItem.eItemId.apple: return "apple";
                case InboxItem.eItemId.strawberry: return "strawberry";
                case InboxItem.eItemId.kiwi: return "kiwi";
                case InboxItem.eItemId.cobra_crown: return "cobra crown";
                case InboxItem.eItemId.scepter: return "scepter";
                case InboxItem.eItemId.sarcophagus: return "sarcophagus";
                case InboxItem.eItemId.jewelry: return "jewelry";
                case InboxItem.eItemId.torch: return "torch";
                case InboxItem.eItemId.hammer: return "hammer";
                default: return string.Empty;
            }
        }


        /// <summary>
        /// FriendId and FriendName are stored as they are and may be null here, while the enum
        /// fields become numeric strings.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            hashtable["t"] = ((int) this.InboxType).ToString();
            hashtable["i"] = ((int) this.ItemID).ToString();
            hashtable["fi"] = this.FriendId;
            hashtable["fn"] = this.FriendName;
            return hashtable;
        }


        /// <summary>
        /// Missing keys fall back to 0 (none) for the enums and to an empty string for the names;
        /// "t" and "i" must hold numeric text or int.Parse throws.
        /// </summary>
        public void LoadFromHashTable(Hashtable ht)
        {
            this.InboxType =
                (InboxItem.eInboxType) (( ht["t"] != null ) ? int.Parse(ht["t"].ToString()) : 0);
            this.ItemID = (InboxItem.eItemId) (( ht["i"] != null ) ? int.Parse(ht["i"].ToString()) : 0);
            this.FriendId = ( ht["fi"] != null ) ? ht["fi"].ToString() : String.Empty;
            this.FriendName = ( ht["fn"] != null ) ? ht["fn"].ToString() : String.Empty;
            this.Friend = SocialPlayer.GetSocialPlayerById(this.FriendId);
        }


        public void AcceptInboxItem(bool needRefresh)
        {
            // Stays false for inbox type none, for a gift whose item is none, and for a request
            // that cannot be sent, so those entries remain in the inbox.
            bool accepted = false;
            switch(this.InboxType)
            {
                case InboxItem.eInboxType.gift:
                {
                    switch (this.ItemID)
                    {
                        // Only a life gift has an effect here; every other gift item is accepted
                        // without this method changing anything.
                        case InboxItem.eItemId.life:
                        {
                            User.AddLife(1);
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.key:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.apple:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.strawberry:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.kiwi:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.cobra_crown:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.scepter:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.sarcophagus:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.jewelry:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.torch:
                        {
                            accepted = true;
                            break;
                        }
                        case InboxItem.eItemId.hammer:
                        {
                            accepted = true;
                            break;
                        }
                    }
                    break;
                }
                case InboxItem.eInboxType.request:
                {
                    // Needs a logged-in social session and a resolved friend; otherwise the
                    // request stays pending.
                    if (PluginManager.social.IsLoggedIn()
                        && Friend != null)
                    {
                        // Example: a request for a key (item 2) sends data gift "1" and iId "2",
                        // then records lastInboxType 1 and lastItemId 2 and sends the same pair to
                        // the server for the friend's id.
                        PluginManager.social.SendNotification(new List<SocialFriend>{this.Friend}, new Dictionary<string, string>{
                                {"gift", 1.ToString()},
                                {"iId", ((int)this.ItemID).ToString()}
                            });

                        CGame.lastInboxType = (int) InboxItem.eInboxType.gift;
                        CGame.lastItemId = (int) this.ItemID;
                        ServerCommunication.SendRequests(new List<string> {this.Friend.id}, CGame.lastInboxType, CGame.lastItemId);
                        accepted = true;
                    }
                    break;
                }
            }
            if (accepted)
            {
                // needRefresh is passed straight through to the removal.
                User.RemoveInboxItem(this, needRefresh);
            }
        }
    }
}
