/*
 * Drives the scrolling world map: it builds one level marker per placed map position, draws pellet
 * trails between levels, places the player's avatar and keeps the HUD buttons and helper GUIs in
 * sync with User state. Init must run first. It instantiates backgrounds, markers, pellets, the
 * sync GUI and the avatar, then restores the scroll offset, and later refresh calls reuse those
 * instances. LateUpdate turns drag input or an auto-scroll target into a horizontal scroll speed,
 * clamped to the map ends. PlayLevelChangeAnim and PlayEpisodeUnlockScenario walk the avatar
 * between levels and gates, consume pellets and block input through two flags until the coroutines
 * finish.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;
using System.Collections;
using System.Linq;

public class MapGUI : GUIMenu {

    public UIButton btn_back;
    public UIButton btn_options;
    public UIButton btn_inbox;
    public UIButton btn_iap;

    /// <summary>
    /// Scene objects marking where each level marker goes; entry k-1 belongs to map index k, and a
    /// null or missing entry means that index gets no marker.
    /// </summary>
    public List<GameObject> mapLevelPositions;

    /// <summary>
    /// Prefabs chosen per episode in InitLevels; yellow also covers unknown episodes and levels
    /// with no save data.
    /// </summary>
    public ZenraTra.MapLevelGUI p_mapLevelGUI_yellow;
    public ZenraTra.MapLevelGUI p_mapLevelGUI_blue;
    public ZenraTra.MapLevelGUI p_mapLevelGUI_green;
    public ZenraTra.MapLevelGUI p_mapLevelGUI_orange;
    public ZenraTra.MapLevelGUI p_mapLevelGUI_red;
    public ZenraTra.MapLevelGUI p_mapLevelGUI_purple;
    public MapUserMeGUI p_mapUserMeGUI;
    /// <summary>
    /// Single avatar instance, created lazily under the scroller so it scrolls with the map.
    /// </summary>
    MapUserMeGUI mapUserMeGUI;
    public SyncGUI p_syncGUI;
    SyncGUI syncGUI;

    public Transform mapScroller;
    public MapGUICloud cloud_1_1;
    public MapGUICloud cloud_2_1;

    public Transform pelletWayPoints;
    public Transform pelletContainer;
    public Transform pelletPrefab;
    public Transform levelGUIContainer;

    public SpriteText lbl_inbox_item_count;
    public SpriteText lbl_coming_soon;
    public SpriteText lbl_coming_soon_shadow;
	
	public GameObject backgroundsPrefab;
    [HideInInspector]
    public GameObject backgrounds;

    public MapLifesGUI p_MapLifesGUI;
    MapLifesGUI mapLifesGUI;

    public ZenraTra.SocialUserEventsGUI p_SocialUserEventsGUI;
    ZenraTra.SocialUserEventsGUI socialUserEventsGUI;

    /// <summary>
    /// Scene gates looked up by their _episodeId; only the first match for an episode is used.
    /// </summary>
    public List<ZenraTra.MapGateGUI> mapGateGUIs = new List<ZenraTra.MapGateGUI>();

    /// <summary>
    /// Instantiated markers in creation order, kept across Init calls so a re-init reuses them
    /// instead of duplicating.
    /// </summary>
    List<ZenraTra.MapLevelGUI> mapLevelGUIs = new List<ZenraTra.MapLevelGUI>(); 

    /// <summary>
    /// Cleared by the first InitPellets call that sees a pending level change, so the trail is
    /// widened by one level only on later inits.
    /// </summary>
    bool isFirstInit = true;

    /// <summary>
    /// Left-hand scroll limit; the right-hand limit depends on screen width, e.g. width 1280 gives
    /// -((1280-1024)/2) = -128, so x stays in [-9000, -128].
    /// </summary>
    const float MAP_SCROLL_END_POS = -9000.0f;

    /// <summary>
    /// Pellet transforms per map level index (keys from 1), filled once by InitPellets and extended
    /// by ShowNewEpisodePath; Reset destroys and empties it.
    /// </summary>
    Dictionary<int, List<Transform>> pelletsPerLevel = new Dictionary<int, List<Transform>>();

    bool noIap = false;

    /// <summary>
    /// Last pointer x, used to turn per-frame pointer movement into a drag speed.
    /// </summary>
    float lastMouseDownPosX = 0.0f;
    float scrollSpeed = 0.0f;
    /// <summary>
    /// Working copy of the scroller's local position; LateUpdate edits it and writes it back, so it
    /// must be refreshed whenever the scroller is moved elsewhere.
    /// </summary>
    Vector3 mapScrollerPos;

    /// <summary>
    /// True while the avatar walks between levels; LateUpdate, the buttons and OnBack ignore input
    /// while it is set.
    /// </summary>
    bool _isPlayingLevelChangeAnim = false;
    public bool IsPlayingLevelChangeAnim {
        get { return _isPlayingLevelChangeAnim; }
    }

    /// <summary>
    /// Gate of the current episode, set in Init only when that episode counts as completed; it
    /// decides whether the avatar starts at a gate.
    /// </summary>
    ZenraTra.MapGateGUI _actualGate = null;
    AudioSource audio_mapwalk = null;
    bool isAnimScrollIn = true;
    /// <summary>
    /// Last cloud offset applied in LateUpdate.
    /// </summary>
    float x1 = 0.0f;
    public void Init() {

        // Scrolling reads single-pointer input only, hence multi-touch off.
        CGame.IsMultiTouchEnabled = false;
        mapScroller.localPosition = new Vector3(0, 0, -1);
        
        if (User.IsEpisodeCompleted(User.actualEpisodeId)) {
            _actualGate = GetMapGateGUI(User.actualEpisodeId);
        }
        else {
            _actualGate = null;
        }

        // Hide destroys the backgrounds, so they are rebuilt here on each Init after a Hide.
        if (backgrounds == null)
        {
            backgrounds = Instantiate(backgroundsPrefab) as GameObject;
            backgrounds.transform.parent = mapScroller;
            backgrounds.transform.localPosition = Vector3.zero;
            backgrounds.GetComponent<Backgrounds>().Init();
        }

        // Needs the backgrounds instance created just above.
        InitBackgrounds();

        InitLabels();
        InitButtons();

        InitLevels();

        InitPellets();

        InitMapUserMe();
        InitMapLifesGUI();

        // Must come before PositionThis, which positions syncGUI and would fail if it did not
        // exist yet.
        RefreshSyncGUI(SyncGUI._type);

        // PositionThis places mapLifesGUI, so InitMapLifesGUI has to have run before it.
        PositionThis();

        RefreshInboxItemCount();
    
        RefreshSocialUserEventsGUI();

        // Caches the offset PositionThis restored so LateUpdate continues from there rather than
        // from the reset at the top.
        mapScrollerPos = mapScroller.localPosition;

        StartCoroutine(ShowMapLevelGUIs(true));

        Splash.loadingProgress = 100.0f;
    }

    public void Hide() {
        // Init checks for null to rebuild these, so the field is cleared as well.
        Destroy(backgrounds);
        backgrounds = null;
    }

    /// <summary>
    /// Runs only while the map itself is shown, no popup is open and no level walk is playing. A
    /// nonzero autoScrollTargetPosX means an auto-scroll is active; otherwise drag input with decay
    /// drives scrollSpeed. Either way the scroller moves by scrollSpeed * deltaTime, clamped to the
    /// map ends.
    /// </summary>
    void LateUpdate() {

        if (!IsPlayingLevelChangeAnim && CGame.menuLayer.GetMapManagerGUIOpenType() == MapMenuManagerGUI.eOpenType.map
            && !PopupLayer.HasOpenedPopup()) {

            if (autoScrollTargetPosX != 0.0f) {
                
                // Any press cancels the auto-scroll and hands control back to dragging from this
                // pointer x.
                if (Input.GetMouseButtonDown(0)) {
                    autoScrollTargetPosX = 0.0f;
                    lastMouseDownPosX = Input.mousePosition.x;
                }
                else {

                    // Scroll-in eases toward the target: speed is three times the remaining gap,
                    // e.g. target -510 from -128 gives -1146 units/s, and it stops within 2 units.
                    float d = Mathf.Abs(autoScrollTargetPosX - mapScrollerPos.x);

                    if (isAnimScrollIn) {
                        if (d < 2.0f) {
                            autoScrollTargetPosX = 0.0f;
                        }
                        else {
                            scrollSpeed = (autoScrollTargetPosX - mapScrollerPos.x) * 3.0f;
                        }
                    }
                    else {
                        // Scroll-out (AnimToBasePos) accelerates by 20000 units/s each second up
                        // to 10000 and runs until the right clamp stops the map.
                        scrollSpeed += Time.deltaTime * 20000;
                        scrollSpeed = Mathf.Min(scrollSpeed, 10000);
                    }
                }
            }
            else {
                
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
                    lastMouseDownPosX = Input.mousePosition.x;
                }

                if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
                    
                    // Pixels moved this frame per second, scaled by 1.2; Lerp with deltaTime*30
                    // (0.5 at 60 fps) smooths jitter between frames.
                    float newSpeed = (Input.mousePosition.x - lastMouseDownPosX) / Time.deltaTime * 1.2f;
                    
                    if (newSpeed != 0) {
                        scrollSpeed = Mathf.Lerp(scrollSpeed, newSpeed, Time.deltaTime * 30.0f);
                    }
                    
                    lastMouseDownPosX = Input.mousePosition.x;
                }
                
                // Also set when no button is held, so a new press never measures movement from a
                // stale position.
                lastMouseDownPosX = Input.mousePosition.x;
                
                if (!Mathf.Approximately(scrollSpeed, 0.0f)) {
                    // Friction: each frame removes deltaTime*10 of the speed, about one sixth per
                    // frame at 60 fps, and the last scroll position is saved while moving.
                    scrollSpeed -= scrollSpeed * Time.deltaTime * 10.0f;
                    if (UserSaveData.LastPosOnMap != mapScrollerPos.x) {
                        UserSaveData.LastPosOnMap = mapScrollerPos.x;
                    }

                    // Snaps to zero so the map stops instead of creeping forever.
                    if (Mathf.Abs(scrollSpeed) < 0.1f) scrollSpeed = 0.0f;
                }
            }

            if (!Mathf.Approximately(scrollSpeed, 0.0f)) {

                float movPos = mapScrollerPos.x;
                // Left limit is MAP_SCROLL_END_POS, right limit is minus half the screen width
                // beyond 1024.
                mapScrollerPos.x = Mathf.Clamp(movPos + scrollSpeed * Time.deltaTime, MAP_SCROLL_END_POS, -((GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f));
                mapScroller.localPosition = mapScrollerPos;

                //clouds x movement 
                if (mapScrollerPos.x > MAP_SCROLL_END_POS && mapScrollerPos.x < -((GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f)) {
                    x1 = Time.deltaTime * 0.003f * scrollSpeed * 0.5f;
                    cloud_1_1.AddX(x1);
                    cloud_2_1.AddX(x1);
                }
            }
        }
    }

    /// <summary>
    /// Sets the Backgrounds member t to the episode number minus one and then calls UpdateGreyness.
    /// </summary>
    void InitBackgrounds()
    {
        var bg = backgrounds.GetComponent<Backgrounds>();
        bg.t = (int)User.actualEpisodeId - 1;
        bg.UpdateGreyness();
    }

    /// <summary>
    /// Also called from RefreshLocalization so the label text follows a language change.
    /// </summary>
    void InitLabels() {
        string strPrefix = "[#FFFFFF]";
        lbl_coming_soon.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_coming_soon.SetText(strPrefix + Localization.Localize("MAP_new_episodes"));
        lbl_coming_soon_shadow.SetText(strPrefix + Localization.Localize("MAP_new_episodes"));
    }
        
    /// <summary>
    /// When noIap is set, the IAP button is hidden and never wired.
    /// </summary>
    void InitButtons() {
        btn_back.SetInputDelegate(OnBtn_Back_Input);
        btn_options.SetInputDelegate(OnBtn_Options_Input);
        btn_inbox.SetInputDelegate(OnBtn_Inbox_Input);
        if (!noIap) {
            btn_iap.SetInputDelegate(OnBtn_Iap_Input);
        }
        else {
            btn_iap.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks map indices 1 to 100 and handles only those with a position object. Existing markers
    /// at list slot i-1 are re-initialised with fresh save data. Otherwise a marker is instantiated
    /// from the episode's prefab, placed 20 units in front of its position object and appended to
    /// mapLevelGUIs.
    /// </summary>
    void InitLevels() {

        for (int i = 1; i <= 100; i++ ) {
            GameObject goPos = null;

            if (mapLevelPositions.Count >= i) {
                goPos = mapLevelPositions[i - 1];
            }

            if (goPos != null) {
                
                ZenraTra.LevelSaveData lsd = ZenraTra.Storage.Instance.GetLevelSaveDataByMapIndex(i);

                ZenraTra.MapLevelGUI mlg = null;

                if (lsd != null) 
                {
	                // Episode to colour: 1 yellow, 2 blue, 3 purple, 4 orange, 5 green, 6 red;
	                // anything else falls back to yellow.
	                switch (lsd.episodeId) 
	                {
	                    case Episode.eID.episode_1:
	                        mlg = p_mapLevelGUI_yellow;
		                    break;
	                    case Episode.eID.episode_2:
	                        mlg = p_mapLevelGUI_blue;
		                    break;
	                    case Episode.eID.episode_3:
	                        mlg = p_mapLevelGUI_purple;
		                    break;
	                    case Episode.eID.episode_4:
	                        mlg = p_mapLevelGUI_orange;
		                    break;
	                    case Episode.eID.episode_5:
	                        mlg = p_mapLevelGUI_green;
		                    break;
	                    case Episode.eID.episode_6:
	                        mlg = p_mapLevelGUI_red;
		                    break;
	                    default:
		                    mlg = p_mapLevelGUI_yellow;
		                    break;
	                }
                
                }
                else
                {
                  mlg = p_mapLevelGUI_yellow;
                }

                if (mapLevelGUIs.Count > i - 1 && mapLevelGUIs[i - 1] != null) {
                    mapLevelGUIs[i - 1].Init(i, lsd); 
                }
                else if (mapLevelGUIs.Count <= i || mapLevelGUIs[i] == null) {
               
                    ZenraTra.MapLevelGUI newMLG = Instantiate(mlg) as ZenraTra.MapLevelGUI;

                    newMLG.name = "MapLevelGUI_" + i;
                
                    newMLG.transform.parent = levelGUIContainer;
                    newMLG.transform.localPosition = goPos.transform.localPosition + new Vector3(0, 0, -20);

                    newMLG.Init(i, lsd);

                    mapLevelGUIs.Add(newMLG);
                }
            }
        }
    }
    
    /// <summary>
    /// Destroys all pellets stored under keys 0 to 94 and empties the map, which makes the next
    /// InitPellets rebuild the trail from scratch.
    /// </summary>
    public void Reset() {
        for (int i = 0; i < 95; i++) {
            if (pelletsPerLevel.ContainsKey(i)) {

                foreach (Transform t in pelletsPerLevel[i]) {
                    Destroy(t.gameObject);
                }
            }
        }

        if (pelletsPerLevel != null) {
            pelletsPerLevel.Clear();
        }
    }

    /// <summary>
    /// Shows all markers, animated after a 0.1 s delay or at once. Half a second later the avatar
    /// is re-placed, unless a level walk has started meanwhile and is moving it.
    /// </summary>
    IEnumerator ShowMapLevelGUIs(bool isAnim) {

        if (isAnim) {
            
            yield return new WaitForSeconds(0.1f);

            foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
                mlg.Show(true);
            }
        }
        else {

            foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
                mlg.Show(false);
            }
        }

        yield return new WaitForSeconds(0.5f);

        if (!IsPlayingLevelChangeAnim) {
            InitMapUserMe();
        }

        yield break;
    }

    /// <summary>
    /// Reads waypoints pellet_waypoint_1 to _n in order; level k uses waypoints 2k-2, 2k-1 and 2k,
    /// e.g. level 2 uses 2, 3 and 4. Pellets are built only when the map is empty, then each
    /// level's trail is shown or hidden.
    /// </summary>
    void InitPellets() {

        List<Vector3> wps = new List<Vector3>();

        int n = pelletWayPoints.childCount;

        for (int i = 0; i < n; i++) {
            wps.Add(pelletWayPoints.Find("pellet_waypoint_" + (i + 1)).localPosition);
        }

        int levelIdxLast = ZenraTra.MapLevel.GetLastLevelIndexInEpisode(User.actualEpisodeId);
        int levelIdxFirst = ZenraTra.MapLevel.GetFirstLevelIndexInEpisode(User.actualEpisodeId);

        int lvl = 0;

        LevelSaveData lsd = User.GetActualLevelSaveData();

        // Builds trails for levels 1 up to the current episode's last level and below 95 on the
        // first build; later calls only toggle visibility.
        if (lsd != null && pelletsPerLevel.Count == 0) { //first init
           
            for (int i = 0; i <= wps.Count - 2; i += 2) {
                lvl++;
                
                if (lvl < 95 && lvl <= levelIdxLast) { 
                    GameObject go = new GameObject("PelletLevel_" + lvl);
                    go.transform.parent = pelletContainer;
                    go.transform.localPosition = Vector3.zero;

                    // Catmull-Rom curve through three waypoints; the episode's first level starts
                    // at its middle point and the last level ends there, so no trail leads beyond
                    // the episode.
                    IEnumerable<Vector3> pelletPos = Interpolate.NewCatmullRom(new Vector3[] {
                        (levelIdxFirst == lvl ? wps[i + 1] : wps[i]), 
                        wps[i + 1], 
                        (levelIdxLast == lvl ? wps[i + 1] : wps[i + 2])
                    }, 20, false);

                    List<Transform> pellets = new List<Transform>();

                    foreach (Vector3 p in pelletPos) {
                        Transform pellet = Instantiate(pelletPrefab) as Transform;
                        pellet.parent = go.transform;
                        pellet.localPosition = p;

                        pellets.Add(pellet);
                    }

                    pelletsPerLevel.Add(lvl, pellets);
                }
            }
        }

        // Levels before mapIndexFrom were already walked and keep their pellets hidden.
        int mapIndexFrom = User.GetActualLevelSaveDataId();

        // While progress is ahead of the avatar, later inits also keep the previous level's trail
        // visible so HidePelletsOnWay can eat it during the walk.
        if (User.actualMapIndex != User.GetActualLevelSaveDataId()) {
            if (!isFirstInit) {
                mapIndexFrom--;
            }
            else {
                isFirstInit = false;
            }
        }

        for (lvl = 0; lvl < 95; lvl++) {
            
            // Visible from mapIndexFrom to the episode's last level, e.g. from 5 with last 20
            // shows levels 5 to 20.
            bool isActive = lvl < 95 && lvl >= mapIndexFrom && lvl <= levelIdxLast;
            if (pelletsPerLevel.ContainsKey(lvl)) {
                
                foreach (Transform t in pelletsPerLevel[lvl]) {
                    t.gameObject.SetActive(isActive);
                }
            }
        }
    }

    /// <summary>
    /// Creates the sync GUI once as a child of this object, then applies the given type on each
    /// call.
    /// </summary>
    public void RefreshSyncGUI(SyncGUI.eType type) {

        if (syncGUI == null) {
            syncGUI = Instantiate(p_syncGUI) as SyncGUI;

            syncGUI.transform.parent = transform;

            syncGUI.Init();
        }

        syncGUI.Refresh(type);
    }

    /// <summary>
    /// Creates the avatar once, then places it at the current level's marker; a set _actualGate
    /// overrides that and puts it at the gate.
    /// </summary>
    void InitMapUserMe() {

        if (mapUserMeGUI == null) {
            mapUserMeGUI = Instantiate(p_mapUserMeGUI) as MapUserMeGUI;
            mapUserMeGUI.transform.parent = mapScroller;
        }

        ZenraTra.MapLevelGUI mlg = GetMapLevelGUI(User.actualMapIndex);
        if (mlg != null) {
            mapUserMeGUI.transform.position = mlg.MapUserMePosition;
        }

        if (_actualGate != null) {
            mapUserMeGUI.transform.position = _actualGate.go_user_pic_position.transform.position;
        }

        mapUserMeGUI.Init();
    }

    /// <summary>
    /// Linear search by Index; returns null when no marker has that index.
    /// </summary>
    ZenraTra.MapLevelGUI GetMapLevelGUI(int mapIndex) {

        if (mapLevelGUIs != null) {
            foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
                if (mlg != null && mlg.Index == mapIndex) {
                    return mlg;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The lives display exists only for non-premium users with IAP enabled; otherwise any existing
    /// one is destroyed.
    /// </summary>
    public void InitMapLifesGUI() {

        if (!User.IsPremium && !noIap) {
            if (mapLifesGUI == null) {
                mapLifesGUI = Instantiate(p_MapLifesGUI) as MapLifesGUI;

                mapLifesGUI.transform.parent = transform;

                mapLifesGUI.Init();
            }
        }
        else {
            if (mapLifesGUI != null) {
                Destroy(mapLifesGUI.gameObject);
                mapLifesGUI = null;
            }
        }
    }

    /// <summary>
    /// Destroys the events GUI when there are no events, otherwise creates it at z -100 or re-inits
    /// the existing one with the current list.
    /// </summary>
    public void RefreshSocialUserEventsGUI() {

        if (SocialPlayerEvent.GetSocialPlayerEvents() == null || SocialPlayerEvent.GetSocialPlayerEvents().Count <= 0) {
            if (socialUserEventsGUI != null) {
                Destroy(socialUserEventsGUI.gameObject);
                socialUserEventsGUI = null;
            }
        }

        if (SocialPlayerEvent.GetSocialPlayerEvents() != null && SocialPlayerEvent.GetSocialPlayerEvents().Count > 0) {
            if (socialUserEventsGUI == null) {

                socialUserEventsGUI = Instantiate(p_SocialUserEventsGUI) as ZenraTra.SocialUserEventsGUI;

                socialUserEventsGUI.transform.parent = transform;
                socialUserEventsGUI.transform.localPosition = new Vector3(0, 0, -100);

                socialUserEventsGUI.Init(ZenraTra.SocialPlayerEvent.GetSocialPlayerEvents());
            }
            else {
                socialUserEventsGUI.ReInit(ZenraTra.SocialPlayerEvent.GetSocialPlayerEvents());
            }
        }
    }

    /// <summary>
    /// Always removes any previous popup first, then shows one only when GetNewCharacterOnLevel
    /// reports something other than None for the level.
    /// </summary>
    void InitMapGUINewPacPopup(ZenraTra.MapLevelGUI mlg) {

        CGame.popupLayer.DestroyMapGUINewPacPopup();

        if (mlg != null && mlg.LevelSaveData != null && MapLevel.GetNewCharacterOnLevel(mlg.LevelSaveData.mapIndex) != LevelElement.eElementType.None) {
            CGame.popupLayer.ShowMapGUINewPacPopup(mlg);
        }
    }

    /// <summary>
    /// Set for the whole unlock scenario; the buttons and OnBack check it.
    /// </summary>
    public bool IsPlayingEpisodeUnlockAnim = false;
    /// <summary>
    /// Scrolls to the previous episode's gate, waits 2 s, plays the particle sound and waits
    /// another 2 s. It then scrolls to a fixed offset per episode, enables that episode's
    /// background and draws the new trail. After that it walks the avatar and shows the unlock
    /// rewards, with the revive reward for premium users only.
    /// </summary>
    public IEnumerator PlayEpisodeUnlockScenario() {
      
    	IsPlayingEpisodeUnlockAnim = true;
    	
    	// Negating the gate's world x and adding the scroller x gives the offset that brings the
    	// gate to world x 0 when scroller units map one to one onto world units; gate at 300 with
    	// scroller at -1000 gives -1300.
    	float pos = -GetMapGateGUI(User.actualEpisodeId - 1).transform.position.x + mapScrollerPos.x ;
    	
    	AnimToPos(pos);
    	yield return new WaitForSeconds(2f);

        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
        
        yield return new WaitForSeconds(2f);
    	
    	pos = 0;
    	switch (User.actualEpisodeId) 
      {
   		  case Episode.eID.episode_2:
       			pos = -1153;
   		  break;         
   		  case Episode.eID.episode_3:
       			pos = -2341;
   		  break;
   		  case Episode.eID.episode_4:
       			pos = -3413;
   		  break;
   		  case Episode.eID.episode_5:
       			pos = -4527;
   		  break;
   		  case Episode.eID.episode_6:
       			pos = -5736;
   		  break;
   		  case Episode.eID.episode_7:
       			pos = -7471;
   		  break;
   		  default:
       			// Episodes without a fixed offset aim 200 units left of the current level's
       			// marker, computed the same way as the gate offset above.
       			pos = -GetMapLevelGUI(User.actualMapIndex).transform.position.x + mapScrollerPos.x - 200;
   		  break;
    	}
    	
    	AnimToPos(pos);

      backgrounds.GetComponent<Backgrounds>().EnableEpisode((int)User.actualEpisodeId);
      
      yield return new WaitForSeconds(1f);
      
      // The walk must wait for the trail, because PlayLevelChangeAnim needs the new markers shown
      // and the pellets present.
      yield return StartCoroutine(ShowNewEpisodePath());

      PlayLevelChangeAnim(false);
      yield return CGame.popupLayer.ShowDailyRewardGUI(Item.eID.slowtime, User.EPISODE_UNLOCK_REWARD_TIMESLOW, null, true);
      
      if (User.IsPremium)
      {
        yield return CGame.popupLayer.ShowDailyRewardGUI(Item.eID.revive, User.EPISODE_UNLOCK_REWARD_REVIVE, null, true);
      }
      
      IsPlayingEpisodeUnlockAnim = false;
    }

    /// <summary>
    /// Adds trails for levels from the saved level up to the episode's last level that have no
    /// pellets yet. Each level after the first is revealed as a locked marker with a sound, and
    /// pellets appear one per 0.01 s.
    /// </summary>
    IEnumerator ShowNewEpisodePath() {

        List<Vector3> wps = new List<Vector3>();

        int n = pelletWayPoints.childCount;

        for (int i = 0; i < n; i++) {
            wps.Add(pelletWayPoints.Find("pellet_waypoint_" + (i + 1)).localPosition);
        }

        LevelSaveData lsd = User.GetActualLevelSaveData();

        if (lsd != null) {

            int mapIndexFrom = lsd.mapIndex;

            // Same one-level widening as in InitPellets, so the segment to be walked is drawn too.
            if (User.actualMapIndex != User.GetActualLevelSaveDataId()) {
                mapIndexFrom--;
            }

            int lvl = 0;
            int lastLevelIndexInEpisode = MapLevel.GetLastLevelIndexInEpisode(User.actualEpisodeId);

            for (int i = 0; i <= wps.Count - 2; i += 2) {
                lvl++;

                if (lvl >= mapIndexFrom && lvl <= lastLevelIndexInEpisode && !pelletsPerLevel.ContainsKey(lvl)) {

                    if (lvl > mapIndexFrom) {
                        
                        ZenraTra.MapLevelGUI mlg = GetMapLevelGUI(lvl);

                        mlg.UpdateLockedComp();
                        mlg.SetLocked();
                     
                        mlg.Show(true);

                        SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_PopupShowComponent, 1);
            
                        yield return new WaitForSeconds(0.01f);
                    }

                    if (lvl < 95) {

                        GameObject go = new GameObject("PelletLevel_" + lvl);
                        go.transform.parent = pelletContainer;
                        go.transform.localPosition = Vector3.zero;

                        IEnumerable<Vector3> pelletPos = Interpolate.NewCatmullRom(new Vector3[] {
                            (lvl == mapIndexFrom && i > 0 ? wps[i + 1] : wps[i]),
                            wps[i + 1],
                            (lvl == lastLevelIndexInEpisode ? wps[i + 1] : wps[i + 2])
                        }, 20, false);

                        List<Transform> pellets = new List<Transform>();

                        foreach (Vector3 p in pelletPos) {
                            Transform pellet = Instantiate(pelletPrefab) as Transform;
                            pellet.parent = go.transform;
                            pellet.localPosition = p;

                            pellets.Add(pellet);
                            yield return new WaitForSeconds(0.01f);
                        }

                        pelletsPerLevel.Add(lvl, pellets);
                    }
                }
            }
        }

        yield break;
    }
    
    /// <summary>
    /// Compares the avatar's index (actualMapIndex) with saved progress and walks the avatar from a
    /// gate or old level to the new level, or from the last level to the gate of a completed
    /// episode. With instant set it skips the walk and runs the end step directly.
    /// OnPlayLevelAnimEnd then makes both indices equal.
    /// </summary>
    public void PlayLevelChangeAnim(bool instant) {

        CGame.popupLayer.DestroyMapGUINewPacPopup();

        int newIndex = User.GetActualLevelSaveDataId();
        if (User.actualMapIndex != newIndex) {

            // Progress moved inside an unfinished episode.
            if (!User.IsEpisodeCompleted(User.actualEpisodeId)) {

                ZenraTra.MapLevelGUI mlgOld = GetMapLevelGUI(User.actualMapIndex);
                ZenraTra.MapLevelGUI mlgNew = GetMapLevelGUI(newIndex);
                // The avatar stands at the previous episode's gate, so the walk starts there.
                if (_actualGate != null && mlgNew != null) {

                    // The old level plays its completion effect only when both levels are in the
                    // same episode.
                    if (mlgOld != null && mlgOld.LevelSaveData.episodeId == mlgNew.LevelSaveData.episodeId) {
                        StartCoroutine(mlgOld.JustCompletedLevel());
                    }

                    if (!instant) {
                        mapUserMeGUI.PlayAnim(
                            _actualGate.go_user_pic_position.transform.position,
                            mlgNew.MapUserMePosition,
                            delegate {
                                return OnPlayLevelAnimEnd(mlgNew);
                            });

                        // Eats the trail of the level just left while the avatar walks.
                        StartCoroutine(HidePelletsOnWay(User.GetActualLevelSaveData().mapIndex - 1, false));
                    }
                    else {
                        StartCoroutine(OnPlayLevelAnimEnd(mlgNew));
                    }
                }
                else if (mlgOld != null && mlgNew != null) {

                    if (mlgOld.LevelSaveData.episodeId == mlgNew.LevelSaveData.episodeId) {
                        StartCoroutine(mlgOld.JustCompletedLevel());
                    }

                    mlgNew.SetLocked();

                    if (!instant) {
                        _isPlayingLevelChangeAnim = true;

                        StartCoroutine(HidePelletsOnWay(User.GetActualLevelSaveData().mapIndex - 1, false));
                        mapUserMeGUI.PlayAnim(
                            mlgOld.MapUserMePosition,
                            mlgNew.MapUserMePosition,
                            delegate {
                                return OnPlayLevelAnimEnd(mlgNew);
                            });
                    }
                    else {
                        StartCoroutine(OnPlayLevelAnimEnd(mlgNew));
                    }
                }

                // No marker for the new index: the avatar stays at the gate, or else at the old
                // level.
                if (mlgNew == null) {

                    if (_actualGate != null) {
                        mapUserMeGUI.transform.position = _actualGate.go_user_pic_position.transform.position;
                    }
                    else if (mlgOld != null) {
                        mapUserMeGUI.transform.position = mlgOld.MapUserMePosition;
                    }
                }
            }
            else if (User.LastShowedEpisodeId != User.actualEpisodeId) {

                ZenraTra.MapLevelGUI mlgOld = GetMapLevelGUI(User.actualMapIndex);
                if (_actualGate != null && mlgOld != null) {

                    StartCoroutine(mlgOld.JustCompletedLevel());

                    _isPlayingLevelChangeAnim = true;

                    StartCoroutine(HidePelletsOnWay(User.GetActualLevelSaveData().mapIndex - 1, false));
                    mapUserMeGUI.PlayAnim(
                            mlgOld.MapUserMePosition,
                            _actualGate.go_user_pic_position.transform.position,
                            delegate {
                                return OnPlayLevelAnimToGateEnd(_actualGate);
                            });
                }

                User.LastShowedEpisodeId = User.actualEpisodeId;
            }
        }
        else {

            // Same gate walk when the indices already match but the completed episode's gate has
            // not been shown yet.
            if (_actualGate != null && User.LastShowedEpisodeId != User.actualEpisodeId) {

                ZenraTra.MapLevelGUI mlgOld = GetMapLevelGUI(User.actualMapIndex);
                if (_actualGate != null && mlgOld != null) {

                    StartCoroutine(mlgOld.JustCompletedLevel());

                    _isPlayingLevelChangeAnim = true;

                    StartCoroutine(HidePelletsOnWay(User.GetActualLevelSaveData().mapIndex - 1, false));
                    mapUserMeGUI.PlayAnim(
                            mlgOld.MapUserMePosition,
                            _actualGate.go_user_pic_position.transform.position,
                            delegate {
                                return OnPlayLevelAnimToGateEnd(_actualGate);
                            });
                }

                User.LastShowedEpisodeId = User.actualEpisodeId;
            }
        }
    }

    /// <summary>
    /// Starts the looping walk sound if none is playing, hides the pellets of level idx one every
    /// 0.2 s (at once when instant), then stops the sound; N pellets take about N*0.2 s.
    /// </summary>
    IEnumerator HidePelletsOnWay(int idx, bool instant) {

        if (audio_mapwalk == null) {
            audio_mapwalk = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_MapWalk, 0, true);
            if (audio_mapwalk != null) {
                audio_mapwalk.transform.parent = transform;
            }
        }

        if (pelletsPerLevel.ContainsKey(idx)) {
            for (int i = 0; i < pelletsPerLevel[idx].Count; i++) {

                if (!instant) {
                    yield return new WaitForSeconds(0.2f);
                }

                pelletsPerLevel[idx][i].gameObject.SetActive(false);
            }
        }

        DestroyAudioMapWalk();

        yield break;
    }

    void DestroyAudioMapWalk() {
        if (audio_mapwalk != null) {
            audio_mapwalk.Stop();
            Destroy(audio_mapwalk.gameObject);
        }
    }

    /// <summary>
    /// Ends a level walk. It snaps the avatar onto the new marker, commits actualMapIndex to saved
    /// progress and saves, plays the marker's completion and refreshes every marker's current-level
    /// effect. After 0.2 s it releases input.
    /// </summary>
    IEnumerator OnPlayLevelAnimEnd(ZenraTra.MapLevelGUI mlgNew) {
        
        DestroyAudioMapWalk();

        if (mlgNew != null && mapUserMeGUI != null) {
            mapUserMeGUI.transform.position = mlgNew.MapUserMePosition;
        }

        // Committing this index is what makes later PlayLevelChangeAnim calls see no pending
        // change.
        int newIndex = User.GetActualLevelSaveDataId();
        User.actualMapIndex = newIndex;
        User.Save();

        yield return StartCoroutine(mlgNew.JustCompletedLevel());

        mlgNew.UpdateLockedComp();

        foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
            if (mlg != null) {
                mlg.UpdateActualLevelEffect();
            }
        }

        InitMapGUINewPacPopup(mlgNew);

        yield return new WaitForSeconds(0.2f);

        _isPlayingLevelChangeAnim = false;

        // When the map was reached through Continue on the results screen, the map closes and the
        // new level is opened directly; non-premium users with no lives get the not-enough-lives
        // popup instead of the start popup.
        if (CGame.IsResultsGUIContinueClick) {
            CGame.menuLayer.CloseMapManagerGUI();
            CGame.Instance.InitNewGameMode(mlgNew.LevelSaveData);
 
            if (User.Lifes <= 0 && !User.IsPremium) {
                CGame.popupLayer.ShowNotEnoughLifeGUI(mlgNew.LevelSaveData);
            }
            else {
                CGame.popupLayer.ShowStartGamePopupGUI(mlgNew.LevelSaveData);
            }

            CGame.IsResultsGUIContinueClick = false;
        }
    }

    /// <summary>
    /// Ends a walk to a gate: stops the walk sound, releases input and, if the map is still shown
    /// and the episode is completed, opens the mission info for it.
    /// </summary>
    IEnumerator OnPlayLevelAnimToGateEnd(ZenraTra.MapGateGUI mgg) {
        
        DestroyAudioMapWalk();
        
        _isPlayingLevelChangeAnim = false;

        if (CGame.menuLayer.GetMapManagerGUIOpenType() == MapMenuManagerGUI.eOpenType.map && User.IsEpisodeCompleted(User.actualEpisodeId)) {
            CGame.popupLayer.ShowMissionInfoGUI(User.actualEpisodeId);
        }

        yield return 0;
    }

    /// <summary>
    /// Keeps the inbox button deactivated and only updates the count label from User.inboxItems.
    /// </summary>
    public void RefreshInboxItemCount() {
        btn_inbox.gameObject.SetActive(false);
        lbl_inbox_item_count.SetText("" + User.inboxItems.Count);
    }

    public void RefreshMapLevelStars() {
        
        foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
            if (mlg != null) {
                mlg.InitStars();
                mlg.InitKeys();
            }
        }
    }

    public void RefreshMapLevelUsers() {

        foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
            if (mlg != null) {
                mlg.InitMapUsers();
            }
        }

        if (mapUserMeGUI != null) {
            mapUserMeGUI.RefreshPics();
        }
    }

    public void RefreshMapGateGUIs() {

        foreach (ZenraTra.MapGateGUI mgg in mapGateGUIs) {
            if (mgg != null) {
                mgg.Refresh();
            }
        }
    }
    
    /// <summary>
    /// Starts ChangeGate on every gate as its own coroutine, so all gates animate at the same time.
    /// </summary>
    public void ChangeMapGateGUIGate() {

        foreach (ZenraTra.MapGateGUI mgg in mapGateGUIs) {
            if (mgg != null) {
                StartCoroutine(mgg.ChangeGate());
            }
        }
    }

    public void RefreshMapLevelLockedComp() {

        foreach (ZenraTra.MapLevelGUI mlg in mapLevelGUIs) {
            if (mlg != null) {
                mlg.UpdateLockedComp();
            }
        }
    }

    ZenraTra.MapGateGUI GetMapGateGUI(Episode.eID episodeId) {
        foreach (ZenraTra.MapGateGUI mgg in mapGateGUIs) {
            if (mgg != null && mgg._episodeId == episodeId) {
                return mgg;
            }
        }

        return null;
    }

    public void RefreshLocalization() {

        if (mapLifesGUI != null) {
            mapLifesGUI.RefreshLocalization();
        }

        InitLabels();
    }

    /// <summary>
    /// Jumps to the right-hand scroll limit, e.g. -128 on a 1280-wide screen, without animation.
    /// </summary>
    public void ResetScroller() {
        
        lastMouseDownPosX = 0;
        
        float mapScrollEnd = -((GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f);
        mapScrollerPos.x = mapScrollEnd;
        mapScroller.localPosition = mapScrollerPos;
    }

    /// <summary>
    /// Auto-scrolls to the saved position, or when none is saved (float.MaxValue) to the current
    /// level's marker.
    /// </summary>
    public void AnimToActualPos() {

        float x = 0;
        if (UserSaveData.LastPosOnMap == float.MaxValue) {
            ZenraTra.MapLevelGUI mlg = GetMapLevelGUI(User.actualMapIndex);
            if (mlg != null) {
                x = -mlg.transform.position.x;
            }
        }
        else {
            x = UserSaveData.LastPosOnMap;
        }


        AnimToPos(x);
    }

    /// <summary>
    /// Zero means no auto-scroll; AnimToPos targets lie at least 10 units left of the right limit,
    /// so for screens 1024 or wider they are never zero.
    /// </summary>
    float autoScrollTargetPosX = 0.0f;

    /// <summary>
    /// Clamps pos into the scroll range and shifts it 10 units left, e.g. width 1280 and pos -500
    /// give -510, then stores the target as the last map position.
    /// </summary>
    void AnimToPos(float pos) {

        autoScrollTargetPosX = Mathf.Min(-((GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f), pos) - 10.0f;
        autoScrollTargetPosX = Mathf.Max(autoScrollTargetPosX, MAP_SCROLL_END_POS);
        isAnimScrollIn = true;

        UserSaveData.LastPosOnMap = autoScrollTargetPosX;
    }

    /// <summary>
    /// Targets a point just past the right limit, e.g. 127 on a 1280-wide screen; the clamp stops
    /// the map at -128, which OnBack treats as arrived.
    /// </summary>
    public void AnimToBasePos() {

        autoScrollTargetPosX = (GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f - 1.0f;
        isAnimScrollIn = false;
    }

    /// <summary>
    /// Lays out the HUD from the screen's half-width and half-height at z -50, then restores the
    /// scroll offset from the saved position or the current marker. Only the right-hand limit is
    /// applied here.
    /// </summary>
    void PositionThis() {

        float screenW = GfxSettings.Instance().GetScreenWidth() / 2f;
        float screenH = GfxSettings.Instance().GetScreenHeight() / 2f;

        btn_back.transform.localPosition = new Vector3(-screenW + 70, screenH - 40, -50);
        btn_options.transform.localPosition = new Vector3(-screenW + 170, screenH - 40, -50);
        if (!noIap) {
            btn_iap.transform.localPosition = new Vector3(-screenW + 270, screenH - 40, -50);
        }

        if (mapLifesGUI != null) {
            mapLifesGUI.transform.localPosition = new Vector3(screenW - 85, screenH - 55, -50);
        }

        btn_inbox.transform.localPosition = new Vector3(screenW - 85, screenH - 120, -50);

        float x = 0;
        if (CGame.menuLayer.GetMapManagerGUIOpenType() == MapMenuManagerGUI.eOpenType.map) {
            // float.MaxValue marks that no map position has been saved yet.
            if (UserSaveData.LastPosOnMap == float.MaxValue) {
                ZenraTra.MapLevelGUI mlg = GetMapLevelGUI(User.actualMapIndex);
                if (mlg != null) {
                    x = -mlg.transform.position.x;
                }
            }
            else {
                x = UserSaveData.LastPosOnMap;
            }

            float mapScrollEnd = -((GfxSettings.Instance().GetScreenWidth() - 1024) / 2.0f);
            float tmpX = Mathf.Min(mapScrollEnd, x);
            mapScrollerPos.x = tmpX;
            mapScroller.localPosition = mapScrollerPos;

            UserSaveData.LastPosOnMap = tmpX;
        }

        syncGUI.transform.localPosition = new Vector3(screenW - 40, -screenH + 45, -50);
    }


    /// <summary>
    /// Acts on release or tap only if the button allows release; the back itself runs as a
    /// coroutine because it waits for the scroll-out.
    /// </summary>
    void OnBtn_Back_Input(ref POINTER_INFO ptr) {

        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) { return; }

                SoundManager.PlayButtonTapSound();

                StartCoroutine(OnBack());

                break;
        }
    }

    /// <summary>
    /// Ignored during unlock or level walks. It saves the scroll position, scrolls out and polls
    /// every 0.02 s until the absolute positions differ by at most 10, e.g. |128 - 127| = 1. It
    /// then switches to the main menu.
    /// </summary>
    public IEnumerator OnBack() {

        if ( !IsPlayingEpisodeUnlockAnim && !IsPlayingLevelChangeAnim ) 
        {

            UserSaveData.LastPosOnMap = mapScrollerPos.x;

            AnimToBasePos();
            while (Mathf.Abs(Mathf.Abs(mapScrollerPos.x) - Mathf.Abs(autoScrollTargetPosX)) > 10) {
                yield return new WaitForSeconds(0.02f);
            }

            CGame.menuLayer.ChangeMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.mainmenu);
        }
    }

    /// <summary>
    /// Same gating as the back button, and also refused during unlock or level walks.
    /// </summary>
    void OnBtn_Options_Input(ref POINTER_INFO ptr) {

        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:

                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;

                    if (!IsPlayingEpisodeUnlockAnim && !IsPlayingLevelChangeAnim) {
                        SoundManager.PlayButtonTapSound();
                        CGame.popupLayer.ShowOptionsGUI();
                    }

                break;
        }
    }

    void OnBtn_Iap_Input(ref POINTER_INFO ptr) {

        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:

                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;

                    if (!IsPlayingEpisodeUnlockAnim && !IsPlayingLevelChangeAnim) {
                        SoundManager.PlayButtonTapSound();
                        CGame.popupLayer.ShowIAPScreenGUI();
                    }

                break;
        }
    }

    void OnBtn_Inbox_Input(ref POINTER_INFO ptr) {

        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:

                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;

                    if (!IsPlayingEpisodeUnlockAnim && !IsPlayingLevelChangeAnim) {
                        SoundManager.PlayButtonTapSound();
                        CGame.popupLayer.ShowInboxGUI();
                    }

                break;
        }
    }
}
