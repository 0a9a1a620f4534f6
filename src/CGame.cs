/*
 * Bootstraps and coordinates the app from one scene object. Awake sets the static Instance,
 * configures frame rate, sleep and multitouch, initializes server data and instantiates the menu
 * and popup layer prefabs into static fields. Start branches on the loaded scene index, handles
 * first launch and version change, and, unless an editor test level is pending, subscribes to
 * sync, purchase and social events. Game sessions go through InitNewGameMode, the StartGameMode
 * coroutine and DestroyGameMode, which share the static gameMode and the popup layer. Purchase,
 * reward and social callbacks update user data and refresh popup and menu GUIs, while menu music
 * is tracked in audio_ambient.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;
using ZenraTra.Plugins.Social;

using UnityEngine;

public class CGame : MonoBehaviour
{
    #region Singleton

    public static CGame Instance = null;
    #endregion
   
    /// <summary>
    /// Values are cast to and from scene build indices (splash 0, mainMenu 1, levelEditor 2), so
    /// this order must match the scenes' build order.
    /// </summary>
    public enum eApplicationLevel
    {
        splash,
        mainMenu,
        levelEditor,
    }

	public static string VERSION = "1.0.3";
    /// <summary>
    /// When set before the scene starts, Start opens a session on this level right away and returns
    /// before any event subscription.
    /// </summary>
    public static LevelSaveData editorTryLevel = null;
	
	// menu refs
	public MenuLayer p_menuLayer;
	public PopupLayer p_popupLayer;
	public GameMode p_gameMode;
    /// <summary>
    /// Static copies filled by InitLayers from the prefab fields above, so other classes reach the
    /// live instances without a CGame reference.
    /// </summary>
    public static MenuLayer menuLayer;
	public static PopupLayer popupLayer;
	/// <summary>
	/// Null whenever no session exists; InitNewGameMode sets it and DestroyGameMode clears it.
	/// </summary>
	public static GameMode gameMode;
    
	// cameras
    public Camera GUICamera;
    public Camera GameCamera;
	
	// game
	public Camera DarknessCamera;
	public Transform DarknessRenderPlane;
	[NonSerialized] public RenderTexture DarknessRenderTexture;
	
	// dark portal render
	public GameObject fullDarkPlane;
	
	// tmp
	public static bool IsResultsGUIContinueClick = false;
		
	// misc
	private DateTime pauseTime;
	AudioSource audio_ambient = null;

	// global
	public static bool HasIPodMusic = false;

    // sync
    public static Action OnStartSync;
    public static Action<bool> OnSyncFinished;
	
    /// <summary>
    /// Holds the wanted value even while Input.multiTouchEnabled cannot be changed yet.
    /// </summary>
    private static bool _isMultiTouchEnabled = false;
    public static bool IsMultiTouchEnabled {
        get { return _isMultiTouchEnabled; }
        // The setting is applied only while no finger is down; otherwise SetMultitouch pushes the
        // stored value once all touches end.
        set {
            _isMultiTouchEnabled = value;
            if (Input.touchCount == 0) Input.multiTouchEnabled = value;
        }
    }
	
	
	private void Awake() {
		Instance = this;
		
		QuavilorGift.TrackInstall();
		
		RetinaLoader.HighQuality = RetinaLoader.IsFastDevice;
        IsMultiTouchEnabled = false;

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// init globals		
		ServerData.Init ();
		// Read only after ServerData.Init has run.
		User.IsPremium = ServerData.IsPremiumUser ();

        InitLayers();	
	}

    void onStartSync() {
        menuLayer.RefreshSyncGUI(SyncGUI.eType.syncronizing);
    }
    /// <summary>
    /// true shows success and false shows failure; the map GUI is re-initialized in both cases.
    /// OnApplicationPause also calls this with false when offline.
    /// </summary>
    void onSyncFinished(bool b) {
        menuLayer.RefreshSyncGUI(b ? SyncGUI.eType.success : SyncGUI.eType.failed);

        menuLayer.GetMapGUI().Init();
    }
    #region soc

    /// <summary>
    /// Acts only for the Facebook adapter when both last ids are nonzero, and unsubscribes itself
    /// first so one subscription handles one notification. data is split on '&amp;', the first
    /// segment is skipped, and only segments starting with 't' are kept, taking every character
    /// after the first '=' except further '=' signs: "x&amp;to[0]=12&amp;to[1]=34" gives ["12",
    /// "34"]. Empty results are dropped before the ids are sent with the last inbox type and item.
    /// </summary>
    public static void OnSocialAppRequest(SocialAdapterType adapter, string data) {
        if (lastInboxType != 0 && lastItemId != 0 && adapter == SocialAdapterType.Facebook) {
            SocialManager.OnNotification -= OnSocialAppRequest;
            List<string> items = new List<string>();
            string[] strings = data.Split('&');
            for (int i = 1; i < strings.Length; i++)
            {
                if (strings[i][0] != 't') continue;
                string st = string.Empty;
                bool read = false;
                for (int j = 0; j < strings[i].Length; j++)
                {
                    if (strings[i][j] == '=')
                    {
                        read = true;
                        continue;
                    }
                    if (read)
                        st += strings[i][j];
                }
                if (st != string.Empty) {
                    items.Add(st);
                }
            }
            ServerCommunication.SendRequests(items, lastInboxType, lastItemId);
        }
    }
    /// <summary>
    /// Skips null requests and any request whose sender id matches no known social player; the raw
    /// ints are cast to the inbox enums.
    /// </summary>
    void OnSocRequestsArrived(List<ServerCommunication.ItemRequest> requests) {
        if (requests != null) {
            foreach (var r in requests) {
                if (r != null) {
                    SocialPlayer sp = SocialPlayer.GetSocialPlayerById(r.senderId);
                    if (sp != null) {
                        User.AddInboxItem(new InboxItem((InboxItem.eInboxType)r.inboxType,
                                                        (InboxItem.eItemId)r.itemId,
                                                        r.senderId,
                                                        sp.name));
                    }
                }
            }
        }
    }
    private void GetRequests(Action<List<ServerCommunication.ItemRequest>> OnRequestsArrived) {
        ServerCommunication.GetRequests(OnRequestsArrived);
    }

    /// <summary>
    /// Both start at 0, and OnSocialAppRequest does nothing until both are nonzero.
    /// </summary>
    public static int lastItemId = 0, lastInboxType;

    #endregion
	void Start() {        
        RevRec.SendTable2();

		// The PlayerPrefs flag makes the first-launch event fire only once per install.
		if (PlayerPrefs.GetInt ("FirstAppLaunch", 0) == 0) {
			PlayerPrefs.SetInt ("FirstAppLaunch", 1);
			
			PluginManager.analytics.TrackEvent (eEvent.first_launch);
            UserSaveData.IsFreeOnIOS = true;
		}
        // The splash scene has no case here.
        switch ((eApplicationLevel)Application.loadedLevel) {
            case eApplicationLevel.mainMenu:
                menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.mainmenu);
                GameCamera.gameObject.SetActive(false);

                CheckDailyReward();
                break;
            case eApplicationLevel.levelEditor:
                GUICamera.gameObject.SetActive(false);
                GameCamera.gameObject.SetActive(false);
                break;
        }
		
		// A changed stored version resets IsControlSelectShowed, so StartGameMode shows the
		// control selection again.
		if (UserSaveData.Version != CGame.VERSION)
		{
			// new pac update detected
			UserSaveData.Version = CGame.VERSION;
			
			// show help popup
			UserSaveData.IsControlSelectShowed = false;
			
			Debug.Log ("New PAC-MAN Friends Version detected");
		}
        if (editorTryLevel != null)
        {
            menuLayer.CloseMapManagerGUI();
            InitNewGameMode(editorTryLevel);
            popupLayer.ShowStartGamePopupGUI(gameMode.LevelSaveData);
        }
        if (editorTryLevel != null)
            return;
        // These static events outlive the scene object, so each Start adds another pair of
        // handlers.
        OnStartSync += onStartSync;
        OnSyncFinished += onSyncFinished;

        #region inapp

        // Removing before adding keeps each handler registered once even when Start runs again
        // after a scene reload.
        IAPManager.OnPurchaseCompleted -= OnIAPPurchasedGeneral;
        IAPManager.OnPurchaseCompleted += OnIAPPurchasedGeneral;

        IAPManager.OnPurchaseCancelled -= OnPurchaseCancelledGeneral;
        IAPManager.OnPurchaseCancelled += OnPurchaseCancelledGeneral;

        IAPManager.OnPurchaseFailed -= OnPurchaseFailedGeneral;
        IAPManager.OnPurchaseFailed += OnPurchaseFailedGeneral;

        IAPManager.OnProductsSet -= OnIAPProductsSet;
        IAPManager.OnProductsSet += OnIAPProductsSet;

        #endregion
        #region soc

        SocialManager.OnLoggedIn -= OnFacebookLoggedIn;
        SocialManager.OnLoggedIn += OnFacebookLoggedIn;

        SocialManager.OnLoggedOut -= OnFacebookLoggedOut;
        SocialManager.OnLoggedOut += OnFacebookLoggedOut;

        SocialManager.OnLogInFailed -= OnFacebookLoginFailed;
        SocialManager.OnLogInFailed += OnFacebookLoginFailed;

        SocialManager.OnLogOutFailed -= OnFacebookLogoutFailed;
        SocialManager.OnLogOutFailed += OnFacebookLogoutFailed;
        #endregion
    }

    /// <summary>
    /// Lives are checked every frame, for non-premium users only.
    /// </summary>
    void Update() { 
     	if (!User.IsPremium) 
			User.CheckLife();
    }

    void LateUpdate () {
        if (Input.GetMouseButtonUp(0)) {
            StartCoroutine(SetMultitouch());
        }
    }
    /// <summary>
    /// Waits until no touches remain, then assigns the property to itself so its setter can finally
    /// apply the stored value.
    /// </summary>
    IEnumerator SetMultitouch() {
        while (Input.touchCount != 0) yield return new WaitForEndOfFrame();
        IsMultiTouchEnabled = IsMultiTouchEnabled;
    }

    /// <summary>
    /// On pause the drag multiplier is saved under "GDM" and the menu music removed. On resume it
    /// is restored (default 1), SendTable2 runs again after at least five minutes away unless a
    /// purchase is loading, music restarts, and being offline marks sync as failed.
    /// </summary>
    void OnApplicationPause(bool paused) {
		if (!paused) {
            GameMode.globalDragMultiplier = PlayerPrefs.GetFloat("GDM", 1f);
            // launch
            if (!popupLayer.HasIAPScreenLoading()){
                if ((DateTime.Now - pauseTime).TotalMinutes >= 5)
                    RevRec.SendTable2();
			}	

			if (audio_ambient == null) PlaySoundMenuAmbient();

            if (Application.internetReachability == NetworkReachability.NotReachable) {
                onSyncFinished(false);
            }
		} else {
            PlayerPrefs.SetFloat("GDM", GameMode.globalDragMultiplier);
			// leave
			pauseTime = DateTime.Now;
			
			DestroyMenuAmbient();
		}
	}
	
	void OnApplicationQuit() {
		PluginManager.analytics.TrackEvent (eEvent.app_exit);
	}
	
	/// <summary>
	/// Must run before anything uses the static menuLayer or popupLayer; Awake calls it last.
	/// </summary>
	private void InitLayers() {
		menuLayer = Instantiate(p_menuLayer) as MenuLayer;
		popupLayer = Instantiate(p_popupLayer) as PopupLayer;
	}

	/// <summary>
	/// Destroys any current session first, so at most one GameMode instance exists.
	/// </summary>
	public void InitNewGameMode(LevelSaveData levelSaveData)	{
		DestroyGameMode();

		GameCamera.gameObject.SetActive (true);
		
		gameMode = Instantiate(p_gameMode) as GameMode;
		gameMode.Init(levelSaveData);
	}

	/// <summary>
	/// Rebuilds the session from the same level data, then shows the not-enough-lives popup for
	/// non-premium users with no lives left, otherwise the start popup.
	/// </summary>
	public void RestartGameMode() {
		if (gameMode != null) {
			InitNewGameMode(gameMode.LevelSaveData);
			if (User.Lifes <= 0 && !User.IsPremium)
				popupLayer.ShowNotEnoughLifeGUI(gameMode.LevelSaveData);
			else
				popupLayer.ShowStartGamePopupGUI(gameMode.LevelSaveData);
		}
	}
	
	/// <summary>
	/// Coroutine that turns off every auto-rotate direction, enables multitouch only for touch
	/// control, then waits in 0.3 s polls for the tutorial and control popups to close. After a 2.5
	/// s ready delay it switches the session to inprogress and tells every level element the level
	/// started.
	/// </summary>
	public IEnumerator StartGameMode() {
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;

        if (UserSaveData.Control == UserSaveData.eControl.touch) {
             IsMultiTouchEnabled = true;
        } else {
             IsMultiTouchEnabled = false;
        }
		
		popupLayer.CloseStartGamePopupGUI ();
		
		if (gameMode != null &&
			MapLevel.GetMapLevelById (gameMode.LevelSaveData.id) != null)
		{
			// A tutId of -1 means the level has no tutorial.
			int tut = MapLevel.GetMapLevelById (gameMode.LevelSaveData.id).tutId;
			
			if (tut != -1)
				popupLayer.ShowTutorialGUI(tut);
		}
		
		while (popupLayer.HasTutorialGUI()) yield return new WaitForSeconds (.3f);
       
        if (!UserSaveData.IsControlSelectShowed)
        {
			popupLayer.ShowControlSelectGUI();
        }

		while (popupLayer.HasControlSelectGUI()) yield return new WaitForSeconds (.3f);
		
		foreach (Character ch in Level.activeCharacters)
			ch.StartCoroutine(ch.FadeInAnim());
		
		DestroyMenuAmbient();
		
		popupLayer.ShowReadyPopupGUI();
       	SoundManager.Instance.Play(SoundManager.eSoundClip.Game_LevelStart, 1);
        yield return new WaitForSeconds(2.5f);
		
		
		UserSaveData.LastPlayDate = DateTime.Now;
		UserSaveData.NeedControlChange = false;
		
		// Checked again because the session can be destroyed during the waits above.
		if (gameMode != null) {
			gameMode.ChangeState(GameMode.eState.inprogress);
			
			StartCoroutine(gameMode.PlaySoundAmbient(2));
			
			foreach (var row in gameMode.Level.rows)
				foreach (var b in row)
					foreach (LevelElement le in b.levelElements)
						le.OnLevelStarted();
		}

		FPSCounter.StartAverageFPS();
	}
	
	/// <summary>
	/// The game camera is turned off even when no session exists.
	/// </summary>
	public void DestroyGameMode() {
		GameCamera.gameObject.SetActive (false);
		
		if (gameMode != null) {
			popupLayer.CloseTutorialGUI ();
			
			gameMode.DestroyAmbient();
			Destroy(gameMode.gameObject);
		}
		
		gameMode = null;
	}
	
	public void ChangeApplicationLevel (eApplicationLevel applicationLevel)	{
		Application.LoadLevel((int)applicationLevel);
	}
	
	/// <summary>
	/// Depth first: the object itself, then each child subtree.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer) {
		go.layer = layer;
		
		foreach (Transform child in go.transform)
			SetLayerRecursively (child.gameObject, layer);
	}
	
	public bool IsInternetReachable()	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
    /// <summary>
    /// Logs the purchase, plus a first-purchase event only once thanks to the "FirstIAP" flag, then
    /// grants the product. Every path closes the loading screen, refreshes the store and saves the
    /// user.
    /// </summary>
    public void OnIAPPurchasedGeneral(eIAP iapId)
	{
		PluginManager.analytics.TrackEvent(eEvent.purchase, new Dictionary<string, string>()
		{
			{ "iap", iapId.ToString() },
			{ "maze", User.actualMapIndex.ToString() }
		});
		
		if (PlayerPrefs.GetInt ("FirstIAP", 0) == 0) {
			PlayerPrefs.SetInt ("FirstIAP", 1);
			PluginManager.analytics.TrackEvent(eEvent.first_iap, new Dictionary<string, string>()
			{
				{ "iap", iapId.ToString() },
				{ "maze", User.actualMapIndex.ToString() }
			});
		}
		
		#region Success
		switch (iapId)
        {
            case eIAP.Full_Life_Pack:
				User.AddLife(User.MAX_LIFE);

				popupLayer.CloseNotEnoughLifeGUI();
				
				// If lives are still zero after the grant, the session is dropped and the map
				// shown instead of the start popup.
				if (User.Lifes <= 0) {
					DestroyGameMode();
					menuLayer.ShowMapMenuManagerGUI (MapMenuManagerGUI.eOpenType.map);
				} else
					if (gameMode != null && gameMode.LevelSaveData != null)
						popupLayer.ShowStartGamePopupGUI(gameMode.LevelSaveData);
				
				break;
			case eIAP.Lives_15_Pack:
				// The flag makes this pack add lives on its first purchase only.
				if (!User.Has10LivesIAP) {
					User.Has10LivesIAP = true;
					User.AddLife(15);
					
					popupLayer.OnCloseIAPScreenGUI();
				}
				break;
			case eIAP.Episode_Unlock:
				User.UnlockEpisode(User.actualEpisodeId);
				break;
			case eIAP.Cherry_3:
				Item.GetItem(Item.eID.revive).Add(3);
				
				popupLayer.RefreshSaveMePopupGUI();
				popupLayer.OnCloseIAPScreenGUI();
				break;                
			case eIAP.Cherry_10:
				Item.GetItem(Item.eID.revive).Add(10);
				
				popupLayer.RefreshSaveMePopupGUI();
				popupLayer.OnCloseIAPScreenGUI();
				break;
			case eIAP.TimeSlow_3:
				Item.GetItem(Item.eID.slowtime).Add(3);
				
				popupLayer.RefreshSaveMePopupGUI();
				popupLayer.OnCloseIAPScreenGUI();
				break;
			case eIAP.TimeSlow_10:
				Item.GetItem(Item.eID.slowtime).Add(10);
				
				popupLayer.RefreshSaveMePopupGUI();
				popupLayer.OnCloseIAPScreenGUI();
				break;
			case eIAP.Bundle_Pack:
				Item.GetItem(Item.eID.revive).Add(10);
				Item.GetItem(Item.eID.slowtime).Add(10);
				
				popupLayer.RefreshSaveMePopupGUI();
				popupLayer.OnCloseIAPScreenGUI();
				break;
			case eIAP.Premium_Pack:
				User.HasPremiumIAP = true;
                menuLayer.RefreshMapGUILives();
				popupLayer.OnCloseIAPScreenGUI();
				break;
			case eIAP.No_Ads:
				User.HasNoAdsIAP = true;
				
				popupLayer.OnCloseIAPScreenGUI();
				break;                
        }
		#endregion
		
		popupLayer.CloseIAPScreenLoadingGUI();
        popupLayer.RefreshIAPScreen ();
		User.Save();
    }

    public void OnPurchaseFailedGeneral(eIAP iapId)
    {
		popupLayer.CloseIAPScreenLoadingGUI();
        popupLayer.RefreshIAPScreen();
    }

    public void OnPurchaseCancelledGeneral(eIAP iapId)
    {
		PluginManager.analytics.TrackEvent(eEvent.cancel_purchase, new Dictionary<string, string>()
		{ 
			{ "iap", iapId.ToString() }
		});
		
		popupLayer.CloseIAPScreenLoadingGUI();
        popupLayer.RefreshIAPScreen();
    }
	
	private void OnIAPProductsSet() {
		popupLayer.RefreshIAPScreen();
	}

    private void OnVideoStart()
    {
		AudioControl.IsMuted = true;
    }

    private void OnVideoFinished()
    {
		AudioControl.IsMuted = false;
    }

    /// <summary>
    /// Unmutes audio, adds one revive item and records it as free, then refreshes the popups and
    /// runs the rescue coroutine.
    /// </summary>
    public void OnVirtualCurrencyEarned()
    {
		AudioControl.IsMuted = false;
        Item.GetItem(Item.eID.revive).Add(1);
        RevRec.AddFreeItem(Item.eID.revive, 1);

        popupLayer.RefreshSaveMePopupGUI();
        popupLayer.CloseChooseSaveMeGUI();
        popupLayer.RefreshIAPScreen();
        popupLayer.EnableFreeCherryButton();

        StartCoroutine(popupLayer.SaveMePopupOnRescue());
    }

    public void OnOfferwallRewardEarned(double count, string txID)
    {
		AudioControl.IsMuted = false;
        // The double count is truncated, so 2.9 adds 2.
        Item.GetItem(Item.eID.revive).Add((int)count);

        popupLayer.RefreshIAPScreen();
        popupLayer.RefreshSaveMePopupGUI();
    }

    public void OnVirtualCurrencyFailed()
    {
		popupLayer.RefreshSaveMePopupGUI();
		popupLayer.CloseChooseSaveMeGUI();
		popupLayer.EnableFreeCherryButton();
    }
	
	
	// DAILY REWARD
	private void CheckDailyReward()	{
		Debug.Log ("[CGame] CheckDailyReward");
		
		DateTime lastRewardTime = UserSaveData.LastDailyRewardTime;
		DateTime now = DateTime.Now;
		
		if (lastRewardTime.Ticks == 0)
			UserSaveData.LastDailyRewardTime = now;
		else
		if (lastRewardTime < now && lastRewardTime.Date != now.Date)
		{
			Item.eID id = UnityEngine.Random.Range (0f, 1f) < 0.2f ? Item.eID.slowtime : Item.eID.revive;
			popupLayer.ShowDailyRewardGUI (
				id, 
				1, 
				null, 
				true);
		}
	}
	
	
	public void PlaySoundMenuAmbient ()	{
		PlaySoundMenuAmbient(false);
	}
	
	public void PlaySoundMenuAmbient(bool force) {
		// force bypasses only the running-session check; existing music or disabled sound still
		// block playback.
		if (gameMode != null && !force || 
			(audio_ambient != null || !UserSaveData.IsSoundEnabled))
			return;
		
		audio_ambient = SoundManager.Instance.Play (SoundManager.eSoundClip.PAC_Music_Menu, 0, false);
    }
	
	public void MuteAmbient(bool mute) {
		if (audio_ambient != null)
			audio_ambient.mute = mute;
    }
	
	/// <summary>
	/// Clearing the field lets PlaySoundMenuAmbient start a new clip.
	/// </summary>
	public void DestroyMenuAmbient() {
		if (audio_ambient != null) {
			audio_ambient.Stop ();
			Destroy(audio_ambient.gameObject);
			audio_ambient = null;
		}
	}
	
	
	public static DateTime GetApplicationBuyDate() {
		return Util.GetIPhoneDocumentsFolderCreationDate();
	}

    #region Soc-nets
    /// <summary>
    /// All four social handlers refresh the same three GUIs whatever the outcome.
    /// </summary>
    private void OnFacebookLoggedIn(SocialAdapterType type) {
        popupLayer.RefreshLevelCompletedGUIFriends();
        popupLayer.RefreshStarGameGUIFriends();
        menuLayer.RefreshMainMenuGUI();
    }

    private void OnFacebookLoggedOut(SocialAdapterType type) {
        popupLayer.RefreshLevelCompletedGUIFriends();
        popupLayer.RefreshStarGameGUIFriends();
        menuLayer.RefreshMainMenuGUI();
    }

    private void OnFacebookLoginFailed(SocialAdapterType type, string message) {
        popupLayer.RefreshLevelCompletedGUIFriends();
        popupLayer.RefreshStarGameGUIFriends();
        menuLayer.RefreshMainMenuGUI();
    }

    private void OnFacebookLogoutFailed(SocialAdapterType type, string message) {
        popupLayer.RefreshLevelCompletedGUIFriends();
        popupLayer.RefreshStarGameGUIFriends();
        menuLayer.RefreshMainMenuGUI();
    }

    private void GetImage() {
        ServerCommunication.DownloadImage("http://graph.facebook.com/20/picture?type=normal", OnImageDownloaded);
    }

    private void OnImageDownloaded(Texture2D texture) {
        // Stored even when the download returned null.
        Storage.Instance.defaultFBPic = texture;
        if (texture != null) {
            Debug.Log("nem null");
        } else {
            Debug.Log("null");
        }
    }
    #endregion
}
