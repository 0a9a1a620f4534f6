/*
 * A Unity component that posts WWW forms to the game's HTTP endpoints from coroutines, tagging
 * each request with a numeric eCommand code. The first Awake sets the static Instance, and the
 * first Start subscribes once to the social plugin's login and friends-loaded events. Login
 * triggers loading friends and user data. When friends arrive, their ids are posted, the JSON
 * reply is turned into SocialPlayer entries, and menus are refreshed. Other coroutines sync the
 * local user's data up and down, send and fetch gift requests, and move levels and images,
 * reporting results through callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes Awake and Start run in the editor as well as in play mode.
/// </summary>
[ ExecuteInEditMode ]
public class ServerCommunication : MonoBehaviour 
{
	/// <summary>
	/// Appended to every endpoint path, so changing it moves all three URLs together.
	/// </summary>
	public const int SERVER_VERSION = 1;

	/// <summary>
	/// Level uploads and downloads use this endpoint. User data, friends and requests use
	/// srv_url_User, and pictures use srv_url_Pic, which holds the same value as srv_url_User.
	/// </summary>
	public static readonly string srv_url_Level = "http://203.0.113.10/game/server/command_" + SERVER_VERSION + ".php";
	public static readonly string srv_url_User = "http://game-friends.example/command_" + SERVER_VERSION + ".php";
	public static readonly string srv_url_Pic = "http://game-friends.example/command_" + SERVER_VERSION + ".php";

	public static ServerCommunication Instance = null;
		
	/// <summary>
	/// These flags are static, so a second instance neither replaces Instance nor subscribes
	/// handlers again, and they keep their values across scene loads.
	/// </summary>
	private static bool isAwaken = false;
	private static bool isStarted = false;
    /// <summary>
    /// Public switch set outside this file. This file only clears it when the app resumes.
    /// </summary>
    public static bool disableSync = false;
	
 	void Awake()
	{
		if (isAwaken == false)
		{
			Instance = this;
			isAwaken = true;
		}
	}

    void Start()
    {
        // isStarted becomes true even if the social plugin was null, so subscribing is never
        // attempted again.
        if (isStarted == false)
        {
            if (PluginManager.social != null)
            {
                // Removing before adding keeps exactly one subscription per handler.
                PluginManager.social.OnLoggedIn -= OnSocialLogin;
                PluginManager.social.OnLoggedIn += OnSocialLogin;

                PluginManager.social.OnLoadedFriends -= OnFriendsArrived;
                PluginManager.social.OnLoadedFriends += OnFriendsArrived;
            }

            isStarted = true;
        }
    }

    /// <summary>
    /// Makes the network that logged in the default adapter, then loads friends, which in turn
    /// fires OnFriendsArrived. needUpdateActualLevelSaveData is set before User.Load so that the
    /// load sees it.
    /// </summary>
    void OnSocialLogin(eSocialAdapter adapter)
    {
        Debug.Log("OnSocialLogin");
		PluginManager.analytics.TrackEvent(eEvent.swrve_user_login, new Dictionary<string, string>() { { "network", adapter.ToString() } }, false);

        PluginManager.social.SetDefaultAdapter(adapter);
        PluginManager.social.LoadFriends();

        User.needUpdateActualLevelSaveData = true;
        User.Load();
    }

    void OnFriendsArrived(eSocialAdapter adapter)
    {        
        // The coroutine runs on CGame.Instance and calls GetFriends through the static Instance,
        // not through this component.
        CGame.Instance.StartCoroutine(Instance.GetFriends(OnServerFriendArrived));
    }

    static void OnServerFriendArrived(string res)
    {
        if (res != null)
            Debug.Log("On server Arrived: " + res);
        else
            Debug.Log("On server arrived string is null");

        // If decoding does not yield an ArrayList, no friend is merged, but the GUI refresh below
        // still runs.
        ArrayList al_user = MiniJSON_Old.JsonDecode(res) as ArrayList;

        if (al_user != null)
        {
            foreach (object _user in al_user)
            {
                UserSyncData usd = new UserSyncData(_user as Hashtable);
                ApplyServerFriendData(usd);                
            }
        }

        //refresh GUI
        CGame.popupLayer.RefreshLevelCompletedGUIFriends();        
        CGame.popupLayer.RefreshStarGameGUIFriends();
        CGame.menuLayer.RefreshMainMenuGUI();
        CGame.menuLayer.RefreshMapGUIUsers();        

        // When the map manager has no open type, it opens as the main menu. The map is shown only
        // when no game mode is active.
        MapMenuManagerGUI.eOpenType openType = CGame.menuLayer.GetMapManagerGUIOpenType();
        if (openType == MapMenuManagerGUI.eOpenType.none)
            openType = MapMenuManagerGUI.eOpenType.mainmenu;

        if (CGame.gameMode == null)
            CGame.menuLayer.ShowMapMenuManagerGUI(openType);
    }

    /// <summary>
    /// Builds a SocialPlayer only when usd.userId matches a friend known to the social plugin.
    /// Server entries with no matching friend are dropped. The loop stops at the first match.
    /// </summary>
    static void ApplyServerFriendData(UserSyncData usd)
    {
        if (SocialPlayer.players == null)
            SocialPlayer.players = new List<SocialPlayer>();

        List<SocialFriend> friends = new List<SocialFriend>(PluginManager.social.GetFriends());

        Debug.Log("count = " + friends.Count);
        foreach (SocialFriend friend in friends)
        {
            if (friend.id == usd.userId)
            {

                SocialPlayer sPlayer = new SocialPlayer(friend.name, friend.id, friend.photo, new List<LevelStars>(), new List<MissionSaveData>());

                if (usd.completedLevels != null)
                {
                    foreach (object _completedLevel in usd.completedLevels)
                    {
                        Hashtable ht_completedLevel = _completedLevel as Hashtable;
                        // Uses the same keys that the UserSyncData constructor writes: mI, ss, ps,
                        // and the "1" flags bc, oc and kc. A missing key becomes 0 or false, a
                        // non-numeric value makes int.Parse throw, and entries with a map index of
                        // 0 or less are skipped.
                        int mapIndex = ht_completedLevel["mI"] != null ? int.Parse(ht_completedLevel["mI"].ToString()) : 0;
                        int starCount = ht_completedLevel["ss"] != null ? int.Parse(ht_completedLevel["ss"].ToString()) : 0;
                        int points = ht_completedLevel["ps"] != null ? int.Parse(ht_completedLevel["ps"].ToString()) : 0;
                        bool bananaCompleted = ht_completedLevel["bc"] != null ? int.Parse(ht_completedLevel["bc"].ToString()) == 1 : false;
                        bool orangeCompleted = ht_completedLevel["oc"] != null ? int.Parse(ht_completedLevel["oc"].ToString()) == 1 : false;
                        bool keyCompleted = ht_completedLevel["kc"] != null ? int.Parse(ht_completedLevel["kc"].ToString()) == 1 : false;

                        if (mapIndex > 0)
                        {
                            LevelStars levelStars = new LevelStars(mapIndex, starCount, points, bananaCompleted, orangeCompleted, keyCompleted);
                            sPlayer.completedLevels.Add(levelStars);
                        }
                    }
                }

                if (usd.missionSaveDatas != null)
                {
                    foreach (object _missionData in usd.missionSaveDatas)
                    {
                        Hashtable ht_missionData = _missionData as Hashtable;

                        // Unlike level entries, all three keys are required here. A missing key
                        // makes ToString throw a NullReferenceException.
                        MissionSaveData location = new MissionSaveData(int.Parse(ht_missionData["id"].ToString()), int.Parse(ht_missionData["eId"].ToString())
                                                                , int.Parse(ht_missionData["aC"].ToString()));
                        sPlayer.missionSaveDatas.Add(location);
                    }
                }

                //delete old friend data if exist
                SocialPlayer oldFriend = GetFriend(sPlayer.id);
                if (oldFriend != null)
                    SocialPlayer.players.Remove(oldFriend);

                SocialPlayer.players.Add(sPlayer);
                break;
            }
        }

    }

    /// <summary>
    /// Linear search by id. It returns null when the player list is null or the id is absent.
    /// </summary>
    public static SocialPlayer GetFriend(string id)
    {
        if (SocialPlayer.players != null)
        {
            foreach (SocialPlayer friend in SocialPlayer.players)
            {
                if (friend != null && friend.id == id)
                    return friend;
            }
        }

        return null;
    }

    #region SYNCHRONIZATION
    /// <summary>
    /// Does nothing while a level editor exists. On resume with a logged-in user, it clears
    /// disableSync.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (LevelEditorLogic.instance != null)
            return;

        if (!pause && PluginManager.social.IsLoggedIn())
        {
            if (disableSync)
            {
                disableSync = false;
            }
        }
    }
    #endregion

    #region REQUESTS
    /// <summary>
    /// The analytics event is tracked before the user check, so it is recorded even when no request
    /// is sent. The recipient ids are copied into an ArrayList so they encode as a JSON array. The
    /// response is never inspected.
    /// </summary>
    public IEnumerator SendRequests(List<string> fb_to, int inboxType, int itemId)
    {
        InboxItem.eItemId iId = (InboxItem.eItemId)itemId;
        InboxItem.eInboxType iType = (InboxItem.eInboxType)inboxType;
        PluginManager.analytics.TrackEvent(eEvent.sent_gift, new Dictionary<string, string>() { { "type", iType.ToString() }, { "gift", iId.ToString() } }, false);

        if (PluginManager.social.GetMe() != null)
        {
            ArrayList dest = new ArrayList();

            foreach (string ss in fb_to)
            {
                dest.Add(ss);
            }

            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)eCommand.SendRequests); 
            form.AddField("uId", PluginManager.social.GetMe().id);
            form.AddField("fIds", MiniJSON_Old.JsonEncode(dest));
            form.AddField("iId", itemId.ToString());
            form.AddField("iT", inboxType.ToString());

            WWW download = new WWW(srv_url_User, form);
            yield return download;
        }
    }

    public IEnumerator GetRequests(System.Action<List<ItemRequest>> OnRequestsArrived)
    {
        if (PluginManager.social.GetMe() != null)
        {
            WWWForm form = new WWWForm();
            form.AddField("uId", PluginManager.social.GetMe().id);
            form.AddField("cmd", (int)eCommand.GetRequests);

            WWW download = new WWW(srv_url_User, form);

            yield return download;

            // Success requires no transport error and a body without "Error". Otherwise the
            // callback gets null. Nothing is called when there is no current user.
            if (download.error == null && !download.text.Contains("Error"))
            {
                if (OnRequestsArrived != null)
                {
                    ArrayList al_request = MiniJSON_Old.JsonDecode(download.text) as ArrayList;

                    List<ItemRequest> requests = new List<ItemRequest>();
                    foreach (object _request in al_request)
                    {
                        Hashtable ht_r = _request as Hashtable;
                        // Each entry must carry iId, iT and sId. A missing key throws, and so does
                        // a reply that decodes to something other than an array.
                        ItemRequest request = new ItemRequest(int.Parse(ht_r["iId"].ToString()), int.Parse(ht_r["iT"].ToString()), ht_r["sId"].ToString());
                        requests.Add(request);
                    }
                    OnRequestsArrived(requests);
                }
            }
            else
            {
                if (OnRequestsArrived != null)
                {
                    OnRequestsArrived(null);
                }
            }
        }
    }

    /// <summary>
    /// Identifies the request to delete by sender, item and inbox type. The reply is ignored.
    /// </summary>
    public IEnumerator DeleteRequest(ItemRequest request)
    {
        if (PluginManager.social.GetMe() != null)
        {
            WWWForm form = new WWWForm();
            form.AddField("cmd", (int)eCommand.DeleteRequest);
            form.AddField("uId", PluginManager.social.GetMe().id);
            form.AddField("fId", request.senderId);
            form.AddField("iId", request.itemId);
            form.AddField("iT", request.inboxType);

            WWW download = new WWW(srv_url_User, form);
            yield return download;
        }
    }
    #endregion

    /// <summary>
    /// Unlike the other user calls, this one has no GetMe check, so a user who is not logged in is
    /// sent with id "0". OnStartSync always fires, but OnSyncFinished fires only when a callback is
    /// given.
    /// </summary>
    public IEnumerator SynchronizeUp(System.Action<bool> OnSynchronizedUp)
    {
        if (CGame.OnStartSync != null)
            CGame.OnStartSync();

        WWWForm form = new WWWForm();

        form.AddField("cmd", (int)eCommand.SendUserData);
        UserSyncData usd = new UserSyncData();
        form.AddField("uD", MiniJSON_Old.JsonEncode(usd.ToHashtable()));

        WWW download = new WWW(srv_url_User, form);
        yield return download;

        if (OnSynchronizedUp != null)
        {
            if (string.IsNullOrEmpty(download.error) && download.text != null && download.text.Contains("Error") == false)
            {
                OnSynchronizedUp(true);

                if (CGame.OnSyncFinished != null)
                    CGame.OnSyncFinished(true);
            }
            else
            {
                OnSynchronizedUp(false);

                if (CGame.OnSyncFinished != null)
                    CGame.OnSyncFinished(false);
            }
        }
    }

    /// <summary>
    /// Runs only with a current user. The callback gets the raw response text, or string.Empty on
    /// failure, and OnSyncFinished reports which case happened.
    /// </summary>
    public IEnumerator SynchronizeDown(System.Action<string> OnSynchronizedDown)
    {
        if (PluginManager.social.GetMe() != null)
        {
            if (CGame.OnStartSync != null)
                CGame.OnStartSync();

            Debug.Log("sync down");
            WWWForm form = new WWWForm();

            form.AddField("cmd", (int)eCommand.GetUserData);
            form.AddField("uId", PluginManager.social.GetMe().id);

            WWW download = new WWW(srv_url_User, form);
            yield return download;

            if (OnSynchronizedDown != null)
            {
                if (string.IsNullOrEmpty(download.error) && download.text != null && download.text.Contains("Error") == false)
                {
                    OnSynchronizedDown(download.text);

                    if (CGame.OnSyncFinished != null)
                        CGame.OnSyncFinished(true);
                }
                else
                {
                    OnSynchronizedDown(string.Empty);

                    if (CGame.OnSyncFinished != null)
                        CGame.OnSyncFinished(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns without a request or a callback when there are no friends. A failed request is only
    /// logged, and the callback is not called.
    /// </summary>
    public IEnumerator GetFriends(System.Action<string> OnFriendsDownloaded)
    {
        if (PluginManager.social.GetFriends().Count == 0)
            yield break;

        ArrayList friendIds = new ArrayList();

        foreach (SocialFriend friend in PluginManager.social.GetFriends())
        {
            friendIds.Add(friend.id);
        }

        WWWForm form = new WWWForm();
        form.AddField("cmd", (int)eCommand.GetFriendsData);
        form.AddField("fIds", MiniJSON_Old.JsonEncode(friendIds));
        Debug.Log("friendIds: " + MiniJSON_Old.JsonEncode(friendIds));

        WWW download = new WWW(srv_url_User, form);
        yield return download;

        if (OnFriendsDownloaded != null)
        {
            if (string.IsNullOrEmpty(download.error) && download.text != null && download.text.Contains("Error") == false)
                OnFriendsDownloaded(download.text);
            else
                Debug.Log(download.error);
        }
    }
    #region UPLOADING

    int GetFreeLevelId()
    {
          return 0;
    }

    /// <summary>
    /// Only transport errors count as failure, and the callback then gets -1. Otherwise the body is
    /// parsed as the new level id, and a non-numeric body throws a FormatException.
    /// </summary>
    public IEnumerator UploadLevel(LevelSaveData levelData, System.Action<bool, int> OnLevelUploaded)
    {
        WWWForm form = new WWWForm();

        form.AddField("cmd", (int)eCommand.UploadLevel);
        form.AddField("levelId", levelData.id);
        form.AddField("meta", MiniJSON_Old.JsonEncode(levelData.ToHashtable()));
        form.AddField("data", levelData.data);

        WWW download = new WWW(srv_url_Level, form);
        yield return download;
        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.Log("Error while uploading level. " + download.error);
            if (OnLevelUploaded != null)
            {
                OnLevelUploaded(false, -1);
            }
            yield break;
        }
        if (OnLevelUploaded != null)
        {
            OnLevelUploaded(true, int.Parse(download.text));
        }
    }

    public IEnumerator DownloadLevels(System.Action<bool> OnDownloadFinished)
    {
        WWWForm form = new WWWForm();

        form.AddField("cmd", (int)eCommand.DownloadLevels);

        WWW download = new WWW(srv_url_Level, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.Log("Error while downloading levels. " + download.error);
            if (OnDownloadFinished != null)
            {
                OnDownloadFinished(false);
            }
            yield break;
        }

        // The body is a ';'-separated list of triples: meta JSON, level data, id. The bound Length
        // - 2 keeps i + 2 in range. Example: "m;d;5;" splits into 4 parts, so only i = 0 runs, and
        // the trailing empty part is ignored.
        string[] levels = download.text.Split(';');

        // Expects a Storage object in the scene. Its list is emptied only after a successful
        // response and then refilled.
        Storage storage = FindObjectOfType(typeof(Storage)) as Storage;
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
        // Map ids are recomputed after the whole level list has been replaced.
        MapLevel.InitLevelSaveDataMapIds();
        if (OnDownloadFinished != null)
        {
            OnDownloadFinished(true);
        }


    }

    public IEnumerator UploadImage( Texture2D pic, string name, System.Action<bool> OnImageUploaded)
    {
        WWWForm form = new WWWForm();

        form.AddField("cmd", (int)eCommand.UploadPicture);
        // The texture is sent as PNG bytes in the "picture" field, with its name sent alongside.
        form.AddBinaryData("picture", pic.EncodeToPNG());
        form.AddField("picname", name);

        WWW download = new WWW(srv_url_Pic, form);
        yield return download;

        if (OnImageUploaded != null)
        {
            if (string.IsNullOrEmpty(download.error) && download.text != null && download.text.Contains("Error") == false)
                OnImageUploaded(true);
            else
                OnImageUploaded(false);
        }
    }

    public IEnumerator DownloadImage(string url, System.Action<Texture2D> OnImageDownloaded)
    {
        WWW www = new WWW(url);
        yield return www;

        if (OnImageDownloaded != null)
        {
            OnImageDownloaded(www.texture);
        }
        Logger.Log("Server: Texture Loading Complete from url - " + url);
    }
    #endregion

    #region SERVER ACCESS PUBLIC
    /// <summary>
    /// Codes in the 1000s go to the user endpoint, 2001 to the picture endpoint, and the 3000s to
    /// the level endpoint.
    /// </summary>
    public enum eCommand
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
    }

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
    /// Wire format of one player's progress. It is sent up by SynchronizeUp and parsed for each
    /// friend in OnServerFriendArrived.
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
        /// Takes a snapshot of the current User, with every value stored as a string. userId is "0"
        /// unless a user is logged in.
        /// </summary>
        public UserSyncData()
        {
            isPremium = User.IsPremium;
            actualEpisodeId = (int)User.actualEpisodeId;
            actualMapIndex = User.actualMapIndex;

			completedLevels = new ArrayList();

			foreach(LevelStars levelStars in User.completedLevels)
			{
				Hashtable ht = new Hashtable();
                ht["mI"] = levelStars.mapIndex.ToString();
				ht["ss"] = levelStars.starCount.ToString();
				ht["ps"] = levelStars.points.ToString();
				ht["bc"] = levelStars.bananaCompleted ? "1" : "0";
				ht["oc"] = levelStars.orangeCompleted ? "1" : "0";
				ht["kc"] = levelStars.keyCompleted ? "1" : "0";
				completedLevels.Add(ht);
			}

            missionSaveDatas = new ArrayList();
			foreach(MissionSaveData missionSaveData in User.missionSaveDatas)
			{
				Hashtable ht = new Hashtable();
				ht["id"] = missionSaveData.id.ToString();
                ht["eId"] = missionSaveData.episodeId.ToString();
                ht["aC"] = missionSaveData.actualCount.ToString();
                missionSaveDatas.Add(ht);
			}

            if (PluginManager.social.IsLoggedIn() && PluginManager.social.GetMe() != null)
            {
                userId = PluginManager.social.GetMe().id;
            }
            else
            {
                userId = "0";
            }
        }

        /// <summary>
        /// A null table is logged and leaves every field at its default, including null lists.
        /// Missing keys default to episode 1, map index 1, and premium status from ServerData. A
        /// cLs or mSDs value that is not an ArrayList becomes null.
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
            completedLevels = ht["cLs"] != null ? ht["cLs"] as ArrayList : new ArrayList();
            missionSaveDatas = ht["mSDs"] != null ? ht["mSDs"] as ArrayList : new ArrayList();
        }

        /// <summary>
        /// Writes the same keys that the Hashtable constructor reads, so the data survives a round
        /// trip through JSON.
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

    #region SERVER ACCESS INTERNAL
    public enum eLevelSortType
    {
        Date,
        Name,
        Rating,
        Favourites,
        TopDownloads
    }
    public void DownloadLevels(eLevelSortType sortType, int l_from, int l_to, System.Action<LevelSaveData> OnLevelsDownloaded)
    {

    }
	#endregion
}
