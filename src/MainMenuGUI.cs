using UnityEngine;
using System.Collections;

public class MainMenuGUI : GUIMenu
{
    public PackedSprite ps_bgr;
    public UIButton btn_play;
    public UIButton btn_facebook_connect;
    public UIButton btn_more_games;
    public ZenraTra.QuavilorGiftButton btn_gift;
    public SpriteText lbl_copyright;
    public SyncGUI p_syncGUI;

    private SyncGUI syncGUI;
    
    private bool buttonsShowed = false;

    private void onFaceLoggout()
    {
        PluginManager.social.Logout(ZenraTra.Plugins.Social.SocialAdapterType.Facebook);
    }

    /// <summary>
    /// PositionThis must come after RefreshSyncGUI, because it moves syncGUI and RefreshSyncGUI
    /// creates it on the first call.
    /// </summary>
    public void Init()
    {
        InitButtons();
        InitLabels();
        RefreshSyncGUI(SyncGUI._type);

        Refresh();

        PositionThis();

        ps_bgr.SetSize(GfxSettings.Instance().GetScreenWidth() + 1, GfxSettings.Instance().GetScreenHeight() + 10);

        if (!buttonsShowed)
        {
            StartCoroutine(PlayShowAnim());
        }
    }

    /// <summary>
    /// All four buttons are prepared first. After 0.1 seconds, each one that qualifies is shown in
    /// turn: Facebook when the social plugin exists, play always, more games when the app has any,
    /// and the gift when ShouldBeActive holds. A button that fails its check stays as Prepare left
    /// it.
    /// </summary>
    IEnumerator PlayShowAnim()
    {
        LayerGUI.ComponentAnimation_Prepare(btn_play.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_facebook_connect.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_more_games.transform);
        LayerGUI.ComponentAnimation_Prepare(btn_gift.transform);
        yield return new WaitForSeconds(0.1f);

        if (PluginManager.social != null)
        {
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_facebook_connect.transform, 0.1f));
        }

        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_play.transform, 0.1f));

        if (NMALibPlugin.NMALibManager.NMAAppHasMoreGames())
        {
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_more_games.transform, 0.1f));
        }

        if (btn_gift.ShouldBeActive)
        {
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_gift.transform, 0.1f));
        }

        // Runs after the reveal whether or not the gift button was shown. Its callback refreshes
        // the main menu.
        btn_gift.UpdateGift();

        // Set at the end of the sequence. From then on, Init skips the reveal.
        buttonsShowed = true;

        if (PluginManager.social != null && PluginManager.social.IsLoggedIn(ZenraTra.Plugins.Social.SocialAdapterType.Facebook))
            PluginManager.social.RefreshUserAndFriendsData(ZenraTra.Plugins.Social.SocialAdapterType.Facebook);
    }

    void InitLabels()
    {
        lbl_copyright.borderColor = Color.white;
        lbl_copyright.SetText(Localization.Localize("MAINMENU_copyright"));
    }

    void InitButtons()
    {
		btn_play.SetInputDelegate(OnBtn_Play_Input);
        btn_facebook_connect.SetInputDelegate(OnBtn_FacebookConnect_Input);
        btn_more_games.SetInputDelegate(OnBtn_MoreGames_Input);

        btn_gift.Init();
    }
        
    /// <summary>
    /// The sync GUI is instantiated, parented and initialised only on the first call. Every call
    /// then refreshes it with the given type.
    /// </summary>
    public void RefreshSyncGUI(SyncGUI.eType type)
    {
        if (syncGUI == null)
        {
            syncGUI = Instantiate(p_syncGUI) as SyncGUI;
            syncGUI.transform.parent = transform;
            syncGUI.Init();
        }
        syncGUI.Refresh(type);
    }

    void PositionThis()
    {
        float width = GfxSettings.Instance().GetScreenWidth() / 2f;
        float height = GfxSettings.Instance().GetScreenHeight() / 2f;

        syncGUI.transform.localPosition = new Vector3(width - 40, -height + 45, -50);

        lbl_copyright.transform.localPosition = new Vector3(width - 10, -height + 15, -50);

    }

    public void Refresh()
    {
        btn_gift.Refresh();
    }

    public void RefreshLocalization()
    {
        InitLabels();
    }

    public float GetWidth()
    {
        return ps_bgr.width - 0.5f;
    }

    public void OnBackButton()
    {
        CGame.popupLayer.ShowQuitPopupGUI();
    }

	/// <summary>
	/// TAP and RELEASE are handled alike, and nothing happens while the button's release is
	/// disabled.
	/// </summary>
	void OnBtn_Play_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!ptr.targetObj.IsReleaseEnabled)
			{
				return;
			}
			SoundManager.PlayButtonTapSound ();
			CGame.menuLayer.ChangeMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
			break;
		}
	}

    void OnBtn_FacebookConnect_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                // Reports not logged in while PluginManager.social is unavailable.
                Debug.Log("[FACEBOOK] IS_LOGGED_IN: " + (PluginManager.social != null && PluginManager.social.IsLoggedIn(ZenraTra.Plugins.Social.SocialAdapterType.Facebook)));
                if (!ptr.targetObj.IsReleaseEnabled)
                {
                    return;
                }
                SoundManager.PlayButtonTapSound();
                // Without internet, only a warning popup appears and no login or logout is
                // attempted.
                if (!CGame.Instance.IsInternetReachable())
                {
                    CGame.popupLayer.ShowInternetReachWarning();
                    return;
                }

                // Logs in when the plugin exists and Facebook is not logged in. Otherwise it shows
                // a popup whose callback, onFaceLoggout, logs out of Facebook.
                if (PluginManager.social != null && !PluginManager.social.IsLoggedIn(ZenraTra.Plugins.Social.SocialAdapterType.Facebook))
                {
                    PluginManager.social.Login(ZenraTra.Plugins.Social.SocialAdapterType.Facebook);
                }
                else
                {
                    CGame.popupLayer.ShowPopupOkGUI("Facebook Logging Out!",onFaceLoggout);
                }
                   
                break;
        }
    }

    void OnBtn_MoreGames_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                if (!ptr.targetObj.IsReleaseEnabled)
                {
                    return;
                }
                SoundManager.PlayButtonTapSound();
                if (!CGame.Instance.IsInternetReachable())
                {
                    CGame.popupLayer.ShowInternetReachWarning();
                    return;
                }
                NMALibPlugin.NMALibManager.NMALaunchMoreGames();
                break;
        }
    }

}
