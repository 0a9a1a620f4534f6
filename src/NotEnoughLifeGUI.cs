/*
 * Shows the out-of-lives popup. Init keeps the level save data, fills labels, wires buttons,
 * blocks input behind and starts a delayed show animation. Every frame, Update shows either a
 * "lives full" text or a countdown to the next life, rewriting the label only when the shown value
 * changes. On close, when a game mode exists, the popup returns to the map if no lives remain, or
 * reopens the start-game popup for the stored level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotEnoughLifeGUI : GUIPopup
{
    public GameObject go_anim_comps;
    public SpriteText lbl_text;
    public UIButton btn_addlife;
    public UIButton btn_askFriends;
    public UIButton btn_close;
    public PackedSprite ps_middle;
    public SpriteText lbl_next_life_time;
    public SpriteText lbl_askFriends;
    public SpriteText lbl_addlife_title;
    
    LevelSaveData _levelSaveData;

    /// <summary>
    /// Last value written to the countdown label. -1 forces the first write, and 99999 marks that
    /// the "lives full" text is showing.
    /// </summary>
    int lastLifeTimeDiff = -1;

    public void Init(LevelSaveData lsd)
    {
    	_levelSaveData = lsd;

        InitLabels();
        InitButtons();

        BlockGUIBehind();

        ps_middle.SetUVs(new Rect (0.0f, 0.0f, 1.0f, 1.0f));

        StartCoroutine(PlayShowAnim());
    }

	protected override void Update()
	{
        base.Update();

        if (User.Lifes == User.MAX_LIFE)
        {
            if(lastLifeTimeDiff != 99999)
            {
                lbl_next_life_time.SetText(Localization.Localize("MAP_lives_full"));
                lastLifeTimeDiff = 99999;
            }
        }
        else
        {
            // DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds;
            // 35,000,000,000 remaining ticks become 3500 s. The division truncates the fraction.
            long diff = (User.NextLifeTime - System.DateTime.Now.Ticks)/ 10000000L;          // в секундах
            // The label is rewritten only when the whole-second value changes.
            if(lastLifeTimeDiff != (int)diff)
            {
        	    lbl_next_life_time.SetText(Util.TimeToStr((int)diff) + "");
                lastLifeTimeDiff = (int)diff;
            }
        }
	}

	IEnumerator PlayShowAnim()
	{
		// Components stay hidden for 0.2 s, then appear and scale in; the back button is hooked up
		// 0.5 s after that.
		go_anim_comps.SetActive(false);

		yield return new WaitForSeconds(0.2f);
		go_anim_comps.SetActive(true);

		go_anim_comps.animation.Play("ShowAnimScale");
        yield return new WaitForSeconds(0.5f); 

        InitBackButton(() => {
            StartCoroutine(OnClose());
        });
	}

    void InitLabels()
    {
    	lbl_askFriends.SetText(Localization.Localize("NOTENOUGHLIFE_ask_friends"));

        lbl_text.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

    	lbl_text.SetText(Localization.Localize("NOTENOUGHLIFE_title"));
    	
    	lbl_addlife_title.maxHeight = 40.0f;
    	lbl_addlife_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        lbl_addlife_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
        lbl_addlife_title.SetText(Localization.Localize("NOTENOUGHLIFE_restore_lives"));
    }

    void InitButtons()
    {
        btn_addlife.SetInputDelegate(OnBtn_AddLife_Input);
        btn_askFriends.SetInputDelegate(OnBtn_AskFriends_Input);
        btn_close.SetInputDelegate(OnBtn_Close_Input);

        // Always hidden here, even though a handler was assigned above.
        btn_askFriends.gameObject.SetActive(false); // уж давно у нас есть кнопка
    }

	void OnBtn_AddLife_Input(ref POINTER_INFO ptr)
	{
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
				if ((ptr.targetObj as UIButton).IsReleaseEnabled)
				{
                	SoundManager.PlayButtonTapSound();
	                PluginManager.iap.PurchaseProduct(eIAP.Full_Life_Pack);
				}
                break;
        }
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

                	if (!CGame.Instance.IsInternetReachable())
                	{
                	    CGame.popupLayer.ShowInternetReachWarning();
                	    return;
                	}

                	// Sends a life gift request; offline taps return above without sending.
                	PluginManager.social.SendNotification(null, new Dictionary<string, string>() {
                	    {
                	        "iT",  ((int)Inbox.InboxItemType.gift).ToString()  
                	    },
                	    {
                	        "item",  ((int)InboxItem.eItemId.life).ToString() 
                	    }
                	});

                	// After sending, the gift type and item id are stored on CGame, and
                	// CGame.OnSocialAppRequest is added to the social OnNotification event.
                	CGame.lastInboxType = (int)Inbox.InboxItemType.gift;
                	CGame.lastItemId = (int)InboxItem.eItemId.life;
                	PluginManager.social.OnNotification += CGame.OnSocialAppRequest;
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
        yield return new WaitForSeconds(0.1f);

        SoundManager.PlayHidePopupSound();

        // The popup is closed before deciding which screen comes next.
        CGame.popupLayer.CloseNotEnoughLifeGUI();

        // Outside a game mode, closing shows nothing else.
        if (CGame.gameMode != null)
        {
            // With no lives left, the game mode is destroyed and the map opens. Otherwise the
            // start-game popup reopens with the level data passed to Init.
            if (User.Lifes <= 0)
            {
                CGame.Instance.DestroyGameMode();
                CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
            }
            else
                CGame.popupLayer.ShowStartGamePopupGUI(_levelSaveData);
        }

        yield return null;
    }
}
