/*
 * Exchanges game data with servers over HTTP POST using Unity WWW coroutines: the user's progress
 * up and down, gift requests between social friends, friends' progress, shared levels and
 * pictures. One component is kept in a static field, and each public static entry point runs its
 * private Proc coroutine on it, returning null when no instance exists. Requests name their
 * operation in a "cmd" field holding an eCommand number. Friends' progress flows from social login
 * through friend loading, GetFriends and OnServerFriendArrived into SocialPlayer.players, after
 * which menus refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ZenraTra.Plugins.Social;

namespace ZenraTra
{
    public sealed class ServerCommunication : MonoBehaviour
    {
        #region Inner classes

        /// <summary>
        /// One pending request to the logged-in user, built in GetRequestsProc from the reply's
        /// iId, iT and sId and passed to DeleteRequest, which sends all three back to name the
        /// request to remove.
        /// </summary>
        public class ItemRequest
        {
            public int itemId;
            public int inboxType;
            public string senderId;

            public ItemRequest(int itemId, int inboxType, string senderId)
            {
                this.itemId = itemId;
                this.inboxType = inboxType;
                this.senderId = senderId;
            }
        }

        /// <summary>
        /// Progress snapshot in the wire form: short keys, numbers as strings, and both lists as
        /// ArrayLists of Hashtables so they encode straight to JSON.
        /// </summary>
        public class UserSyncData
        {
            public bool isPremium;
            public int actualEpisodeId;
            public int actualMapIndex;
            public ArrayList completedLevels;
            public ArrayList missionSaveDatas;
            public string userId;

            /// <summary>
            /// Captures User as it is at construction. userId is "0" unless a social adapter
            /// exists, is logged in and returns a profile.
            /// </summary>
            public UserSyncData()
            {
                isPremium = User.IsPremium;
                actualEpisodeId = (int)User.actualEpisodeId;
                actualMapIndex = User.actualMapIndex;

                completedLevels = new ArrayList();
                foreach (LevelStars item in User.completedLevels)
                {
                    Hashtable ht = new Hashtable();
                    ht["mI"] = item.mapIndex.ToString();
                    ht["ss"] = item.starCount.ToString();
                    ht["ps"] = item.points.ToString();
                    // Flags travel as "1" or "0"; ApplyServerFriendData reads them back with
                    // int.Parse compared to 1, so both sides must keep this encoding.
                    ht["bc"] = item.bananaCompleted ? "1" : "0";
                    ht["oc"] = item.orangeCompleted ? "1" : "0";
                    ht["kc"] = item.keyCompleted ? "1" : "0";
                    completedLevels.Add(ht);
                }

                missionSaveDatas = new ArrayList();
                foreach (MissionSaveData item in User.missionSaveDatas)
                {
                    Hashtable ht = new Hashtable();
                    ht["id"] = item.id.ToString();
                    ht["eId"] = item.episodeId.ToString();
                    ht["aC"] = item.actualCount.ToString();
                    missionSaveDatas.Add(ht);
                }

                if (PluginManager.social != null && PluginManager.social.IsLoggedIn() && PluginManager.social.GetMe() != null)
                    userId = PluginManager.social.GetMe().id;
                else
                    userId = "0";
            }

            /// <summary>
            /// Rebuilds a snapshot from one decoded server object. A null table only logs, leaving
            /// userId and both lists null. Missing keys fall back: premium to the locally stored
            /// flag, episode and map to 1, lists to empty; present numeric keys must hold integer
            /// text or int.Parse throws. For example, {"uId":"42","IP":"1"} gives premium user 42
            /// at episode 1, map 1, with no levels.
            /// </summary>
            public UserSyncData(Hashtable ht)
            {
                if (ht == null)
                {
                    Logger.Error("Hashtable is null!");
                    return;
                }
                userId = ht["uId"] as string;
                isPremium = ht["IP"] != null ? int.Parse(ht["IP"].ToString()) == 1 : ServerData.IsPremiumUser();
                actualEpisodeId = ht["aEId"] != null ? int.Parse(ht["aEId"].ToString()) : 1;
                actualMapIndex = ht["aMI"] != null ? int.Parse(ht["aMI"].ToString()) : 1;
                // A key that is present but not an array becomes null through the as cast, which
                // is why ApplyServerFriendData checks both lists.
                completedLevels = ht["cLs"] != null ? ht["cLs"] as ArrayList : new ArrayList();
                missionSaveDatas = ht["mSDs"] != null ? ht["mSDs"] as ArrayList : new ArrayList();
            }

            /// <summary>
            /// Writes the keys the Hashtable constructor reads, so a snapshot survives a JSON round
            /// trip; the lists are stored as the same ArrayList objects.
            /// </summary>
            public Hashtable ToHashtable()
            {
                Hashtable ht = new Hashtable();
                ht["IP"] = isPremium ? "1" : "0";
                ht["aEId"] = actualEpisodeId.ToString();
                ht["aMI"] = actualMapIndex.ToString();
                ht["cLs"] = completedLevels;
                ht["mSDs"] = missionSaveDatas;
                ht["uId"] = userId;
                return ht;
            }
        }

        #endregion



        #region Inner types

        public enum eLevelSortType
        {
            Date,
            Name,
            Rating,
            Favourites,
            TopDownloads
        }

        /// <summary>
        /// Operation codes sent in "cmd", so each number is part of the protocol with the server
        /// scripts. User and request commands post to srv_url_User, UploadPicture to srv_url_Pic,
        /// level commands to srv_url_Level.
        /// </summary>
        public enum eCommand : int
        {
            GetUserData = 1001,
            SendUserData = 1002,
            GetFriendsData = 1003,
            SendRequests = 1004,
            GetRequests = 1005,
            DeleteRequest = 1006,
            UploadPicture = 2001,
            UploadLevel = 3001,
            DownloadLevels = 3002
        };
        #endregion
        /// <summary>
        /// Built into each endpoint's script name, so changing it moves all three endpoints
        /// together.
        /// </summary>
        private const int SERVER_VERSION = 1;
        public static readonly string srv_url_Level = "http://203.0.113.10/tg/dratanex/server/command_" + SERVER_VERSION + ".php";
        public static readonly string srv_url_User = "http://game-server.example/command_" + SERVER_VERSION + ".php";
        public static readonly string srv_url_Pic = "http://game-server.example/command_" + SERVER_VERSION + ".php";

       

        /// <summary>
        /// Set by the first component to wake; the static entry points return null while it is
        /// unset.
        /// </summary>
        private static ServerCommunication Instance = null;
              
        /// <summary>
        /// A later duplicate destroys only its own component, leaving its GameObject and the first
        /// instance in place.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
                Destroy(this);
        }

        void Start()
        {
            // Removing before adding keeps this component's handlers from being attached twice.
            SocialManager.OnLoggedIn -= OnSocialLogin;
            SocialManager.OnLoggedIn += OnSocialLogin;
            SocialManager.OnLoadedFriends -= OnFriendsArrived;
            SocialManager.OnLoadedFriends += OnFriendsArrived;
        }        

        /// <summary>
        /// Runs when a social network finishes login: makes it the default adapter, starts loading
        /// its friends, whose arrival reaches OnFriendsArrived, and sets
        /// needUpdateActualLevelSaveData before reloading User.
        /// </summary>
        private void OnSocialLogin(SocialAdapterType type)
        {
            Debug.Log("OnSocialLogin " + type);
            PluginManager.analytics.TrackEvent(eEvent.DrataNexSelectGame, new System.Collections.Generic.Dictionary<string, string>() { { "network", type.ToString() } });
            PluginManager.social.SetDefaultAdapter(type);
            PluginManager.social.LoadFriends();
            User.needUpdateActualLevelSaveData = true;
            User.Load();
        }

        private void OnFriendsArrived(SocialAdapterType adapter)
        {            
            // The fetch runs on CGame.Instance rather than on this component, and is skipped when
            // either object is missing.
            if (Instance != null && CGame.Instance != null)
                CGame.Instance.StartCoroutine(Instance.GetFriends(OnServerFriendArrived));
        }

        /// <summary>
        /// Applies each friend object from the GetFriendsData reply, then refreshes the friend
        /// displays in popups, main menu and map. A reply that does not decode to an array applies
        /// nothing, yet the refresh steps still run.
        /// </summary>
        private static void OnServerFriendArrived(string res)
        {
            if (res != null)            
                Debug.Log("On server Arrived: " + res);            
            else
                Debug.Log("On server arrived string is null");
            ArrayList arrayList = MiniJSON_Old.JsonDecode(res) as ArrayList;
            if (arrayList != null)
            {
                foreach (object item in arrayList)
                {
                    UserSyncData usd = new UserSyncData(item as Hashtable);
                    ApplyServerFriendData(usd);
                }
            }
           
            CGame.popupLayer.RefreshLevelCompletedGUIFriends();
            CGame.popupLayer.RefreshStarGameGUIFriends();
            CGame.menuLayer.RefreshMainMenuGUI();
            CGame.menuLayer.RefreshMapGUIUsers();            
           
            // An open type of none becomes mainmenu, and the menu manager is shown only when no
            // game mode is active.
            MapMenuManagerGUI.eOpenType menuOpenType = CGame.menuLayer.GetMapManagerGUIOpenType();
            if (menuOpenType == MapMenuManagerGUI.eOpenType.none)
                menuOpenType = MapMenuManagerGUI.eOpenType.mainmenu;
            if (CGame.gameMode == null)
                CGame.menuLayer.ShowMapMenuManagerGUI(menuOpenType);
        }

        /// <summary>
        /// Turns one snapshot into a SocialPlayer only when its userId matches a current social
        /// friend; others are ignored. The first matching friend supplies name and photo, and the
        /// loop stops there. The new player replaces any stored entry with that id instead of
        /// merging, so progress absent from this reply is dropped for that friend.
        /// </summary>
        private static void ApplyServerFriendData(UserSyncData usd)
        {
            if (SocialPlayer.players == null)
                SocialPlayer.players = new List<SocialPlayer>();
            List<SocialFriend> friends = new List<SocialFriend>(PluginManager.social.GetFriends());
            Debug.Log("count = " + friends.Count);
            foreach (SocialFriend friend in friends)
            {
                if (friend.id == usd.userId)
                {
                    SocialPlayer player = new SocialPlayer(friend.name, friend.id, friend.photo, new List<LevelStars>(), new List<MissionSaveData>());
                    
                    if (usd.completedLevels != null)
                    {
                        foreach (object item in usd.completedLevels)
                        {
                            Hashtable ht = item as Hashtable;
                            // Missing keys default to 0 or false; present values must be integer
                            // text. For example, {"mI":"3","ss":"2","bc":"1"} yields map 3, two
                            // stars, 0 points, banana collected, orange and key not.
                            int mapIndex = ht["mI"] != null ? int.Parse(ht["mI"].ToString()) : 0;
                            int starCount = ht["ss"] != null ? int.Parse(ht["ss"].ToString()) : 0;
                            int points = ht["ps"] != null ? int.Parse(ht["ps"].ToString()) : 0;
                            bool banana = ht["bc"] != null ? int.Parse(ht["bc"].ToString()) == 1 : false;
                            bool orange = ht["oc"] != null ? int.Parse(ht["oc"].ToString()) == 1 : false;
                            bool key = ht["kc"] != null ? int.Parse(ht["kc"].ToString()) == 1 : false;

                            // Levels without a positive map index, including those missing "mI",
                            // are not added.
                            if (mapIndex > 0)
                            {
                                LevelStars ls = new LevelStars(mapIndex, starCount, points, banana, orange, key);
                                player.completedLevels.Add(ls);
                            }
                        }
                    }

                    if (usd.missionSaveDatas != null)
                    {
                        foreach (object item in usd.missionSaveDatas)
                        {
                            Hashtable ht = item as Hashtable;
                            // Unlike levels, missions have no defaults: id, eId and aC must all be
                            // present and numeric.
                            MissionSaveData msd = new MissionSaveData(int.Parse(ht["id"].ToString()), int.Parse(ht["eId"].ToString()), int.Parse(ht["aC"].ToString()));
                            player.missionSaveDatas.Add(msd);
                        }
                    }

                    SocialPlayer existingPlayer = GetFriend(player.id);
                    if (existingPlayer != null)
                        SocialPlayer.players.Remove(existingPlayer);
                    SocialPlayer.players.Add(player);
                    break;
                }
            }
        }

        /// <summary>
        /// Linear search for the first non-null player with this id; null when the list is unset or
        /// nothing matches.
        /// </summary>
        public static SocialPlayer GetFriend(string id)
        {
            if (SocialPlayer.players != null)
            {
                foreach (SocialPlayer item in SocialPlayer.players)
                {
                    if (item != null && item.id == id)
                        return item;
                }
            }
            return null;
        }

        #region explicitly user sync functions

        /// <summary>
        /// The returned Coroutine can be yielded on to wait, but no result is reported.
        /// </summary>
        public static new Coroutine SendRequests(List<string> fb_to, int inboxType, int itemId)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(SendRequestsProc(fb_to, inboxType, itemId));
        }

        private static IEnumerator SendRequestsProc(List<string> fb_to, int inboxType, int itemId)
        {
            InboxItem.eItemId iId = (InboxItem.eItemId)itemId;
            InboxItem.eInboxType iType = (InboxItem.eInboxType)inboxType;            
            // Tracked before the profile check, so the event is recorded even when nothing is
            // posted.
            PluginManager.analytics.TrackEvent(eEvent.Send_Gift, new System.Collections.Generic.Dictionary<string, string>() { { "type", iType.ToString() }, { "gift", iId.ToString() } });
            if (PluginManager.social.GetMe() != null)
            {
                ArrayList dest = new ArrayList();

                // Copied into an ArrayList, the type MiniJSON_Old encodes here as a JSON array.
                foreach (string item in fb_to)
                {
                    dest.Add(item);
                }
                WWWForm form = new WWWForm();
                form.AddField("cmd", (int)(eCommand.SendRequests));
                form.AddField("uId", PluginManager.social.GetMe().id);
                form.AddField("fIds", MiniJSON_Old.JsonEncode(dest));
                form.AddField("iId", itemId.ToString());
                form.AddField("iT", inboxType.ToString());

                WWW www = new WWW(srv_url_User, form);
                // The reply is awaited but never inspected.
                yield return www;
            }
        }

        /// <summary>
        /// The callback gets the parsed requests, or null on failure; it is never called when the
        /// adapter returns no profile.
        /// </summary>
        public static new Coroutine GetRequests(System.Action<List<ItemRequest>> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(GetRequestsProc(complete));
        }

        private static IEnumerator GetRequestsProc(System.Action<List<ItemRequest>> complete)
        {
            if (PluginManager.social.GetMe() != null)
            {
                WWWForm form = new WWWForm();
                form.AddField("uId", PluginManager.social.GetMe().id);
                form.AddField("cmd", (int)(eCommand.GetRequests));

                WWW www = new WWW(srv_url_User, form);
                yield return www;

                // A body containing "Error" anywhere counts as failure.
                if (!string.IsNullOrEmpty(www.error) || www.text.Contains("Error"))
                {
                    if (complete != null)
                        complete(null);
                }
                else
                {
                    // Without a callback the reply is not parsed.
                    if (complete == null)
                        yield break;
                    ArrayList al_request = MiniJSON_Old.JsonDecode(www.text) as ArrayList;
                    List<ItemRequest> requests = new List<ItemRequest>();
                    foreach (object item2 in al_request)
                    {
                        Hashtable ht_r = item2 as Hashtable;
                        // Each entry needs iId, iT and sId, the first two as integer text.
                        ItemRequest request = new ItemRequest(int.Parse(ht_r["iId"].ToString()), int.Parse(ht_r["iT"].ToString()), ht_r["sId"].ToString());
                        requests.Add(request);
                    }
                    complete(requests);
                }
            }
        }

        /// <summary>
        /// Returns a bare enumerator, so the caller must start it with StartCoroutine. The sender
        /// goes in "fId" with item id and inbox type to name the request; the reply is ignored.
        /// </summary>
        public IEnumerator DeleteRequest(ItemRequest request)
        {
            if (PluginManager.social.GetMe() != null)
            {
                WWWForm form = new WWWForm();
                form.AddField("cmd", (int)(eCommand.DeleteRequest));
                form.AddField("uId", PluginManager.social.GetMe().id);
                form.AddField("fId", request.senderId);
                form.AddField("iId", request.itemId);
                form.AddField("iT", request.inboxType);

                WWW www = new WWW(srv_url_User, form);
                yield return www;
            }
        }

        public static new Coroutine SynchronizeUp(System.Action<bool> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(SynchronizeUpProc(complete));
        }

        private static IEnumerator SynchronizeUpProc(System.Action<bool> complete)
        {                                                            
            // No login check here, unlike SynchronizeDown: a user without a profile uploads with
            // userId "0". OnStartSync fires first; on completion the callback runs before
            // OnSyncFinished, both with the same result.
            if (CGame.OnStartSync != null)
                CGame.OnStartSync();
            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)(eCommand.SendUserData));

            UserSyncData usd = new UserSyncData();

            // The whole snapshot, user id included, travels as one JSON string in "uD".
            form.AddField("uD", MiniJSON_Old.JsonEncode(usd.ToHashtable()));

            WWW www = new WWW(srv_url_User, form);
            yield return www;

            if (string.IsNullOrEmpty(www.error) && www.text != null && !www.text.Contains("Error"))
            {
                if (complete != null)
                    complete(true);
                if (CGame.OnSyncFinished != null)
                    CGame.OnSyncFinished(true);
            }
            else
            {
                if (complete != null)
                    complete(false);
                if (CGame.OnSyncFinished != null)
                    CGame.OnSyncFinished(false);
            }
        }

        /// <summary>
        /// The callback gets the raw reply text on success and an empty string on failure.
        /// </summary>
        public static new Coroutine SynchronizeDown(System.Action<string> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(SynchronizeDownProc(complete));
        }

        private static IEnumerator SynchronizeDownProc(System.Action<string> complete)
        {
            // Without login or profile nothing happens: no callback, no OnStartSync, no
            // OnSyncFinished.
            if (PluginManager.social.IsLoggedIn() && PluginManager.social.GetMe() != null)
            {
                if (CGame.OnStartSync != null)
                    CGame.OnStartSync();  
                
                Debug.Log("sync down");
                WWWForm form = new WWWForm();
                form.AddField("cmd", (int)(eCommand.GetUserData));
                form.AddField("uId", PluginManager.social.GetMe().id);


                WWW www = new WWW(srv_url_User, form);
                yield return www;

                if (string.IsNullOrEmpty(www.error) && www.text != null && !www.text.Contains("Error"))
                {
                    if (complete != null)
                        complete(www.text);
                    if (CGame.OnSyncFinished != null)
                        CGame.OnSyncFinished(true);
                }
                else
                {
                    if (complete != null)
                        complete(string.Empty);
                    if (CGame.OnSyncFinished != null)
                        CGame.OnSyncFinished(false);
                }
            }
        }

        /// <summary>
        /// Posts the ids of all current friends and hands the raw reply to the callback. With no
        /// friends nothing is sent; failures are only logged, so the callback sees successful
        /// replies only.
        /// </summary>
        public IEnumerator GetFriends(System.Action<string> OnFriendsDownloaded)
        {
            if (PluginManager.social != null) {
                IList<SocialFriend> friends = PluginManager.social.GetFriends();
                if (friends.Count == 0)
                    yield break;
                ArrayList friendIds = new ArrayList();

                foreach (SocialFriend friend in friends)
                {
                    friendIds.Add(friend.id);
                }

                WWWForm form = new WWWForm();
                form.AddField("cmd", (int)(eCommand.GetFriendsData));
                form.AddField("fIds", MiniJSON_Old.JsonEncode(friendIds));
                Debug.Log("friendIds: " + MiniJSON_Old.JsonEncode(friendIds));
                WWW www = new WWW(srv_url_User, form);
                yield return www;

                if (OnFriendsDownloaded != null)
                {
                    if (string.IsNullOrEmpty(www.error) && www.text != null && !www.text.Contains("Error"))
                    {
                        OnFriendsDownloaded(www.text);
                    }
                    else
                    {
                        Debug.Log(www.error);
                    }
                }
            }
        }

        #endregion

        #region explicitly level functions

        /// <summary>
        /// The callback gets true with the server's new id, or false with -1.
        /// </summary>
        public static new Coroutine UploadLevel(LevelSaveData levelData, System.Action<bool, int> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(UploadLevelProc(levelData, complete));
        }

        private static IEnumerator UploadLevelProc(LevelSaveData levelData, System.Action<bool, int> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)(eCommand.UploadLevel));
            form.AddField("levelId", levelData.id);
            // Level id, metadata JSON and raw level data go in three separate fields.
            form.AddField("meta", MiniJSON_Old.JsonEncode(levelData.ToHashtable()));
            form.AddField("data", levelData.data);
            WWW www = null;
            www = new WWW(srv_url_Level, form);

            yield return www;
            if (www.error != null && www.error.Length > 0)
            {
                Debug.Log("Error while uploading level. " + www.error);
                if (complete != null)
                    complete(false, -1);
                yield break;
            }
            int uploadedId;
            // The body must be the id alone: "17" gives complete(true, 17); any text int.TryParse
            // rejects gives complete(false, -1).
            if (!int.TryParse(www.text, out uploadedId))
            {
                Debug.Log("Error while uploading level. " + www.text);
                if (complete != null)
                    complete(false, -1);
                yield break;
            }
            if (complete != null)
                complete(true, uploadedId);
        }

        /// <summary>
        /// Replaces the levels in the scene's Storage with the server list; the callback reports
        /// success.
        /// </summary>
        public static new Coroutine DownloadLevels(System.Action<bool> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(DownloadLevelsProc(complete));
        }

        private static IEnumerator DownloadLevelsProc(System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)(eCommand.DownloadLevels));
            WWW www = null;
            www = new WWW(srv_url_Level, form);

            yield return www;
            if (www.error != null && www.error.Length > 0)
            {
                Debug.Log("Error while downloading levels. " + www.error);
                if (complete != null)
                    complete(false);
                yield break;
            }
            // The reply is a flat list of meta;data;id triples split on ';', so neither metadata
            // nor level data may contain ';'. The bound keeps only whole triples:
            // "m1;d1;5;m2;d2;6" gives 6 parts, read at i = 0 and 3, two levels; a trailing ';'
            // adds a seventh empty part, and i = 6 fails 6 < 5.
            string[] levels = www.text.Split(';');
            Storage storage = FindObjectOfType(typeof(Storage)) as Storage;
            // Clearing happens only after a successful reply, so a failed download keeps the
            // previous list.
            storage.levels.Clear();
            for (int i = 0; i < levels.Length - 2; i += 3)
            {
                Debug.Log("meta - " + levels[i]);
                LevelSaveData lsd = new LevelSaveData();
                lsd.LoadHashtable(MiniJSON_Old.JsonDecode(levels[i]) as Hashtable);
                lsd.data = levels[i + 1];
                lsd.id = int.Parse(levels[i + 2]);
                storage.levels.Add(lsd);
            }
            // Called after the loop, once Storage holds the whole new list.
            MapLevel.InitLevelSaveDataMapIds();
            if (complete != null)
                complete(true);
        }

        #endregion
        
        #region explicitly images functions

        /// <summary>
        /// Uploads the texture as PNG under the given name; success means no error and no "Error"
        /// in the reply.
        /// </summary>
        public static new Coroutine UploadImage(Texture2D pic, string name, System.Action<bool> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(UploadImageProc(pic, name, complete));
        }

        private static IEnumerator UploadImageProc(Texture2D pic, string name, System.Action<bool> complete)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)(eCommand.UploadPicture));
            form.AddField("picname", name);
            form.AddBinaryData("picture", pic.EncodeToPNG());

            using (WWW www = new WWW(srv_url_Pic, form))
            {
                yield return www;
                
                bool success = string.IsNullOrEmpty(www.error) && !www.text.Contains("Error");
                if (complete != null)
                    complete(success);
                if (success)
                {
                    Logger.Log("[ServerCommunication] Image upload completed");
                }
                else
                {
                    Logger.Error("[ServerCommunication] Image upload failed: " + www.error);
                }
            }
        }

        /// <summary>
        /// Fetches any URL by GET and passes the decoded texture to the callback; on failure only
        /// an error is logged and the callback is not called.
        /// </summary>
        public static Coroutine DownloadImage(string url, Action<Texture2D> complete = null)
        {
            ServerCommunication instance = Instance;
            if (instance == null)
                return null;
            return instance.StartCoroutine(DownloadImageProc(url, complete));
        }

        private static IEnumerator DownloadImageProc(string url, Action<Texture2D> complete)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error) == true)
                {
                    if (complete != null)
                        complete(www.texture);
                    Logger.Log("[ServerCommunication] Image download completed for URL: " + url);
                }
                else
                {
                    Logger.Error("[ServerCommunication] Image download failed: " + www.error);
                }
            }
        }
        #endregion

        #region obsolete stuffs

        public void DownloadLevels(eLevelSortType sortType, int l_from, int l_to, Action<LevelSaveData> OnLevelsDownloaded)
        {            
        }
        #endregion
    }
}
