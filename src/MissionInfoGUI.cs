/*
 * Shows the info popup for one episode. Init resolves the episode and fills the labels. It picks
 * the visible buttons from whether the episode is completed, lays out one task widget per mission
 * plus an episode picture, then blocks input behind the popup and starts the show animation. Each
 * button handler reacts to RELEASE or TAP, and only when the button reports release enabled.
 * Continue switches the user's episode, Unlock now starts a purchase, and Ask friends sends a gift
 * notification. The back button is hooked up only when the show coroutine ends, and it closes
 * through the same OnClose coroutine as the close button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionInfoGUI : GUIPopup
{
    public GameObject go_anim_comps;

    public UIButton btn_continue;
    public UIButton btn_close;
    public UIButton btn_askFriends;
    public UIButton btn_unlock_now;

    public SpriteText lbl_askFriends;
    public SpriteText lbl_name;
    public SpriteText lbl_desc;
    public SpriteText lbl_hint;
    public SpriteText lbl_continue_title;
    public SpriteText lbl_unlocknow_title;

    public MissionTaskGUI p_missionTaskGUI;

    public List<MissionInfoEpisodeGUI> p_MissionInfoEpisodeGUIs;
    /// <summary>
    /// Stays null when no prefab in p_MissionInfoEpisodeGUIs matches the episode.
    /// </summary>
    MissionInfoEpisodeGUI missionInfoEpisodeGUI = null;

    Episode _episode;

    /// <summary>
    /// Task widgets created by this popup; InitMissionTasks destroys and clears them before
    /// building new ones, so calling Init again replaces the row instead of stacking a second one.
    /// </summary>
    private List<MissionTaskGUI> missionTaskGUIs = new List<MissionTaskGUI>();

    public PackedSprite ps_middle; 


    public void Init(Episode.eID episodeId)
    {
        // Must be assigned first, because every Init step below reads _episode.
        _episode = Episode.GetEpisode(episodeId);

        InitLabels();
        InitButtons();
        InitMissionTasks();
        InitMissionPics();

        // UV rect from (0,0) with size 1×1, so the middle sprite shows its whole texture.
        ps_middle.SetUVs(new Rect (0.0f, 0.0f, 1.0f, 1.0f));

        BlockGUIBehind();

        StartCoroutine(PlayShowAnim());
    }

    IEnumerator PlayShowAnim()
    {
        go_anim_comps.animation.Play("ShowAnimScale");
        // The back-button handler is registered only after this one-second wait, once the scale
        // animation has had time to play.
        yield return new WaitForSeconds(1.0f); 

        InitBackButton(() => {
            StartCoroutine(OnClose());
        });
    }

    void InitLabels()
    {
        lbl_name.maxHeight = 70.0f;

        lbl_continue_title.maxHeight = 60.0f;

        lbl_continue_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_unlocknow_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_name.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_hint.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

        lbl_askFriends.SetText(Localization.Localize("MISSIONINFO_ask_friends"));

        // Green for a completed episode and orange otherwise, the same pair MissionTaskGUI uses
        // for its counts.
        string colorStr = _episode.IsCompleted ? "00FF00" : "FF8E00";

        // The title shows the episode after this one (ID + 1); if there is none, or its name is
        // empty, the label is set to an empty string.
        Episode episodeToShow = Episode.GetEpisode(_episode.ID + 1);

        lbl_name.SetColor(Util.HexToColor(colorStr));
        lbl_name.SetText(episodeToShow != null && !string.IsNullOrEmpty(episodeToShow.Name) ? episodeToShow.Name : "");
        lbl_desc.SetText(_episode.Description);
        // The hint gets a white color tag in front and is hidden once the episode is completed.
        lbl_hint.SetText("[#FFFFFF]" + _episode.Hint);
        lbl_hint.gameObject.SetActive(!_episode.IsCompleted);

        lbl_continue_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
        lbl_unlocknow_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
        lbl_continue_title.SetText(Localization.Localize("MISSIONINFO_continue_button"));
        lbl_unlocknow_title.SetText(Localization.Localize("MISSIONINFO_unlock_now_button"));
    }

    void InitButtons()
    {
        btn_continue.SetInputDelegate(OnBtn_Continue_Input);
        btn_askFriends.SetInputDelegate(OnBtn_AskFriends_Input);
        btn_close.SetInputDelegate(OnBtn_Close_Input);
        btn_unlock_now.SetInputDelegate(OnBtn_UnlockNow_Input);

        bool completed = _episode.IsCompleted;

        // Always hidden here, even though InitButtons still assigns it a handler.
        btn_askFriends.gameObject.SetActive(false); // уже давно у нас есть кнопка
        // A completed episode shows only Continue; an unfinished one shows Unlock now and Close.
        btn_unlock_now.gameObject.SetActive(!completed);
        btn_continue.gameObject.SetActive(completed);
        btn_close.gameObject.SetActive(!completed);
    }

    void InitMissionTasks()
    {
        foreach (MissionTaskGUI go in missionTaskGUIs)
        {
            GameObject.Destroy(go.gameObject);
        }
        missionTaskGUIs.Clear();

        var list = _episode.GetMissions();

        if (list != null && list.Count > 0)
        {
            // The start offset is -65 × (count − 1), which centers the row on x = 0 with a 130
            // step. For 3 missions, x is -130, 0 and 130. With more than 5 missions the switch
            // leaves minPosX at 0 and the row grows to the right.
            int cnt = 0;
            float minPosX = 0.0f;
            float HORIZONTAL_STEP = 130.0f;

            switch (list.Count)
            {
                case 1: minPosX = 0.0f;
                    break;
                case 2: minPosX = -65.0f;
                    break;
                case 3: minPosX = -130.0f;
                    break;
                case 4: minPosX = -195.0f;
                    break;
                case 5: minPosX = -260.0f;
                    break;
            }

            foreach (var mission in list)
            {
                MissionTaskGUI mtg = Instantiate(p_missionTaskGUI) as MissionTaskGUI;
                mtg.transform.parent = go_anim_comps.transform;
                // The row sits lower for a completed episode (-105 instead of -85); z = -1 places
                // it in front of the popup body.
                mtg.transform.localPosition = new Vector3(minPosX + cnt * HORIZONTAL_STEP, 
					_episode.IsCompleted ? -105 : -85, -1.0f);
                mtg.Init(mission);
                missionTaskGUIs.Add(mtg);

                cnt++;
            }
        }
    }

    void InitMissionPics()
    {
        MissionInfoEpisodeGUI prefab = GetMissionInfoEpisodeGUIPrefab();
        if (prefab != null)
        {
            missionInfoEpisodeGUI = Instantiate(prefab) as MissionInfoEpisodeGUI;
            missionInfoEpisodeGUI.transform.parent = go_anim_comps.transform;
            // Placed above the task row at y = 240, with z = -5, which is further forward than the
            // task widgets at -1.
            missionInfoEpisodeGUI.transform.localPosition = new Vector3(0.0f, 240.0f, -5.0f);

            missionInfoEpisodeGUI.Init(_episode);
        }
    }

    MissionInfoEpisodeGUI GetMissionInfoEpisodeGUIPrefab()
    {
        // The first prefab whose episodeId equals the current episode wins.
        foreach (var v in p_MissionInfoEpisodeGUIs)
            if (v.episodeId == _episode.ID)
                return v;

        return null;
    }

    void OnBtn_Continue_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
				if ((ptr.targetObj as UIButton).IsReleaseEnabled)
				{
                	SoundManager.PlayButtonTapSound();
                	StartCoroutine(OnContinue());
				}
                break;
        }
    }

	IEnumerator OnContinue()
	{
		// Waits 0.1 s after the tap sound, then plays the hide sound and changes the episode. The
		// popup is not closed here.
		yield return new WaitForSeconds(0.1f);

        SoundManager.PlayHidePopupSound();
														// изменим эпизод на активный
		User.ChangeEpisode();

		yield return null;
	}

    void OnBtn_AskFriends_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
				if ((ptr.targetObj as UIButton).IsReleaseEnabled)
				{
                	SoundManager.PlayButtonTapSound();

                	// When offline, a warning is shown and nothing is sent.
                	if (!CGame.Instance.IsInternetReachable())
                	{
                	    CGame.popupLayer.ShowInternetReachWarning();
                	    return;
                	}

                	var missions = _episode.GetMissions();
                	if (missions != null && missions.Count > 0)
                	{
	                    // Random.Range with int arguments excludes the upper bound, so the index
	                    // runs from 0 to Count − 1. The mission's event is mapped to a gift item,
	                    // and an event that maps to none sends nothing.
	                    InboxItem.eItemId itemId = MissionSystem.ConvertMissionEventToItemId(
	                        missions[Random.Range(0, missions.Count)].Event);

	                    if (itemId != InboxItem.eItemId.none)
	                        PluginManager.social.SendNotification(null, new Dictionary<string, string>() {
	                            {
	                                "iT",  ((int)Inbox.InboxItemType.gift).ToString()  
	                            },
	                            {
	                                "item",  ((int)itemId).ToString() 
	                            }
	                        });
					}
				}
                break;

        }
    }


    void OnBtn_Close_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
				if ((ptr.targetObj as UIButton).IsReleaseEnabled)
				{
	                SoundManager.PlayButtonTapSound();
	                StartCoroutine(OnClose());
				}
                break;
        }
    }

    IEnumerator OnClose()
    {
        // Unlike OnContinue, this closes the popup first and only then waits 0.1 s and plays the
        // hide sound.
        CGame.popupLayer.CloseMissionInfoGUI();

        yield return new WaitForSeconds(0.1f);
        SoundManager.PlayHidePopupSound();

        yield return null;
    }


    void OnBtn_UnlockNow_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
				if ((ptr.targetObj as UIButton).IsReleaseEnabled)
				{
	                SoundManager.PlayButtonTapSound();

	                if (!CGame.Instance.IsInternetReachable())
	                {
	                    CGame.popupLayer.ShowInternetReachWarning();
	                    return;
	                }

	                // The flag is set before the purchase call, whatever its outcome.
	                User.needUpdateActualLevelSaveData = true;		// при покупке обновим сейв

	                PluginManager.iap.PurchaseProduct(eIAP.Episode_Unlock);
				}
                break;
        }
    }
}
