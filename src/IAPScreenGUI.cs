/*
 * Runs a popup shop screen that offers paid item packs, a premium pack, ad removal and a free
 * reward earned by watching a video. Init builds the ordered list of visible offer panels and
 * places them in a grid, fills the labels with localized text and store prices, attaches the
 * button handlers, pauses any running game mode, and then starts a staged reveal animation. Each
 * paid button sends at most one purchase request until its tapped flag is cleared through the
 * matching public Set...TapAllowed method. Closing plays a sound and a hide animation, resumes the
 * game mode unless a save-me popup is open, and asks the popup layer to close this screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IAPScreenGUI : GUIPopup
{
	public UIButton btn_close;
	/// <summary>
	/// Container for the whole content. It slides in before any offer panel appears and slides out
	/// on close.
	/// </summary>
	public GameObject go_anim_comp;

	/// <summary>
	/// Each offer has a container GameObject that is animated and positioned, a UIButton whose
	/// handler is attached in InitButtons, and SpriteText labels filled in InitLabels.
	/// </summary>
	public GameObject go_premium;
	public UIButton btn_premium;
	public SpriteText lbl_premium_name;
	public SpriteText lbl_premium_desc_1;
	public SpriteText lbl_premium_desc_2;
	public SpriteText lbl_premium_desc_3;
	public SpriteText lbl_premium_price;

	public GameObject go_3cherry;
	public UIButton btn_3cherry;
	public SpriteText lbl_3cherry_value;
	public SpriteText lbl_3cherry_desc;
	public SpriteText lbl_3cherry_price;

	public GameObject go_10cherry;
	public UIButton btn_10cherry;
	public SpriteText lbl_10cherry_value;
	public SpriteText lbl_10cherry_desc;
	public SpriteText lbl_10cherry_price;
	
	public GameObject go_3timeslow;
	public UIButton btn_3timeslow;
	public SpriteText lbl_3timeslow_value;
	public SpriteText lbl_3timeslow_desc;
	public SpriteText lbl_3timeslow_price;
	
	public GameObject go_10timeslow;
	public UIButton btn_10timeslow;
	public SpriteText lbl_10timeslow_value;
	public SpriteText lbl_10timeslow_desc;
	public SpriteText lbl_10timeslow_price;

	public GameObject go_bundle_pack;
	public UIButton btn_bundle_pack;
	public SpriteText lbl_bundle_cherry_desc;
	public SpriteText lbl_bundle_timeslow_desc;
	public SpriteText lbl_bundle_cherry_value;
	public SpriteText lbl_bundle_timeslow_value;
	public SpriteText lbl_bundle_price;

	public GameObject go_free_cherry;
	public UIButton btn_free_cherry;
	public SpriteText lbl_free_cherry_value;
	public SpriteText lbl_free_cherry_desc;
	public SpriteText lbl_free_cherry_price;
	
	public GameObject go_noads;
	public UIButton btn_noads;
	public SpriteText lbl_noads_desc;
	public SpriteText lbl_noads_price;

	/// <summary>
	/// Each flag is set when its purchase request is sent. While it is set, later taps on that
	/// button send no new request. The flags are cleared only through the public Set...TapAllowed
	/// methods.
	/// </summary>
	private bool _isPremiumTapped;
	private bool _is3cherryTapped;
	private bool _is10cherryTapped;
	private bool _is3timeslowTapped;
	private bool _is10timeslowTapped;
	private bool _isBundlePackTapped;
	private bool _isFreeCherryTapped;
	private bool _isNoAdsTapped;
	
	/// <summary>
	/// Ordered list of the offer panels currently shown. Its order sets each panel's grid slot in
	/// PositionThis and its turn in the reveal animation. ReInitIAPs rebuilds it on each Init.
	/// </summary>
	private List<GameObject> iaps = new List<GameObject>();
	
	/// <summary>
	/// ReInitIAPs has to run before the show coroutine starts, because PlayShowAnim reveals exactly
	/// the panels in iaps.
	/// </summary>
	public void Init() 
	{
		ReInitIAPs();
		InitLabels();
		InitButtons();
		BlackGUIBehind();
		
		// The game mode is paused only when one exists; when it is null, the screen opens without
		// touching game state.
		if (CGame.gameMode != null) {
			CGame.gameMode.ChangeState(GameMode.eState.paused);
		}
		
		StartCoroutine(PlayShowAnim());		
	}
		
	/// <summary>
	/// Prepares every animated element, waits briefly, slides in the content, and then reveals the
	/// panels and the close button. The back-button handler is attached only after the last reveal.
	/// </summary>
	private IEnumerator PlayShowAnim()
	{
		//init
		{
			// Panels that ReInitIAPs deactivated are prepared here too, but they are not in iaps,
			// so they are never revealed.
			ComponentAnimation_Prepare(go_anim_comp.transform);
			
			ComponentAnimation_Prepare(go_premium.transform);
			ComponentAnimation_Prepare(go_3cherry.transform);
			ComponentAnimation_Prepare(go_10cherry.transform);
			ComponentAnimation_Prepare(go_3timeslow.transform);
			ComponentAnimation_Prepare(go_10timeslow.transform);
			ComponentAnimation_Prepare(go_bundle_pack.transform);
			ComponentAnimation_Prepare(go_free_cherry.transform);
			ComponentAnimation_Prepare(btn_close.transform);
			ComponentAnimation_Prepare(go_free_cherry.transform);
			ComponentAnimation_Prepare(go_noads.transform);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		//slide content
		yield return StartCoroutine(ComponentAnimation_Show(go_anim_comp.transform, 0.2f));
		
		//show iaps
		foreach(GameObject t_go in iaps)
		{
			// Each yield waits for the previous reveal to finish, so the panels appear one at a
			// time in list order.
			yield return StartCoroutine(ComponentAnimation_Show(t_go.transform, 0.1f));
		}
		
		//buttons
		yield return StartCoroutine(ComponentAnimation_Show(btn_close.transform, 0.1f));
		
		// The back button takes the same OnClose path as the close button but does not log the
		// cancel analytics event.
		InitBackButton(delegate() {
			StartCoroutine(OnClose());
		});
	}

	
	/// <summary>
	/// Called from OnClose, which waits for it to finish before changing game state or closing the
	/// screen.
	/// </summary>
	private IEnumerator PlayHideAnim() 
	{
		//buttons
		yield return StartCoroutine(ComponentAnimation_Show(btn_close.transform, 0.1f));
		
		//slide content
		yield return StartCoroutine(ComponentAnimation_Hide(go_anim_comp.transform, 0.3f));
	}

	/// <summary>
	/// Every price label starts with a small "not connected" placeholder. For each product the IAP
	/// plugin reports, that placeholder is replaced by the store's formatted price in larger text.
	/// Amounts are fixed strings and descriptions come from localization keys.
	/// </summary>
	public void InitLabels()
	{
		lbl_3cherry_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_3cherry_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10cherry_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10cherry_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_3timeslow_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_3timeslow_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10timeslow_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10timeslow_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_bundle_cherry_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_bundle_timeslow_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_bundle_cherry_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_bundle_timeslow_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_noads_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_premium_name.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_premium_desc_1.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_premium_desc_2.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_premium_desc_3.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_premium_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_3cherry_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10cherry_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_3timeslow_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_10timeslow_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_bundle_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_free_cherry_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_noads_price.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_free_cherry_value.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_free_cherry_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		
		lbl_3cherry_value.SetText("+3");
		lbl_3cherry_desc.SetText(Localization.Localize("IAPSCREEN_3cherry_desc"));
		lbl_10cherry_value.SetText("+10");
		lbl_10cherry_desc.SetText(Localization.Localize("IAPSCREEN_10cherry_desc"));
		lbl_3timeslow_value.SetText("+3");
		lbl_3timeslow_desc.SetText(Localization.Localize("IAPSCREEN_3timeslow_desc"));
		lbl_10timeslow_value.SetText("+10");
		lbl_10timeslow_desc.SetText(Localization.Localize("IAPSCREEN_10timeslow_desc"));
		lbl_bundle_cherry_value.SetText("+10");
		lbl_bundle_timeslow_value.SetText("+10");
		lbl_bundle_cherry_desc.SetText(Localization.Localize("IAPSCREEN_bundle_cherry_desc"));
		lbl_bundle_timeslow_desc.SetText(Localization.Localize("IAPSCREEN_bundle_timeslow_desc"));
		lbl_free_cherry_value.SetText("+1");
		lbl_free_cherry_desc.SetText(Localization.Localize("IAPSCREEN_3cherry_desc"));
		lbl_noads_desc.SetText(Localization.Localize("IAPSCREEN_noads_desc"));
		

		// The size of the third premium line depends on the length of its localized text. At 50 or
		// more characters it becomes multiline at size 20; from 20 to 49 characters it becomes
		// multiline at size 25; shorter text keeps its existing settings. For example, a
		// 35-character text gets size 25. These settings are applied before the text is set on the
		// premium description line below.
		string description_string = Localization.Localize("IAPSCREEN_premium_pack_desc_3");
		if(description_string.Length >= 50){
			lbl_premium_desc_3.multiline = true;
			lbl_premium_desc_3.characterSize = 20;			
		}else if(description_string.Length >= 20){
			lbl_premium_desc_3.multiline = true;
			lbl_premium_desc_3.characterSize = 25;
		}

		lbl_premium_name.SetText(Localization.Localize("IAPSCREEN_premium_pack_name"));
		lbl_premium_desc_1.SetText(Localization.Localize("IAPSCREEN_premium_pack_desc_1"));
		lbl_premium_desc_2.SetText(Localization.Localize("IAPSCREEN_premium_pack_desc_2"));
		lbl_premium_desc_3.SetText(Localization.Localize("IAPSCREEN_premium_pack_desc_3"));

		lbl_premium_price.SetCharacterSize(22);
		lbl_3cherry_price.SetCharacterSize(22);
		lbl_10cherry_price.SetCharacterSize(22);
		lbl_3timeslow_price.SetCharacterSize(22);
		lbl_10timeslow_price.SetCharacterSize(22);
		lbl_bundle_price.SetCharacterSize(22);
		lbl_noads_price.SetCharacterSize(22);

		// These placeholders stay in place when the plugin is absent, returns no products, or
		// lacks a given product.
		lbl_premium_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_3cherry_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_10cherry_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_3timeslow_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_10timeslow_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_bundle_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		lbl_noads_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));

		// The free reward label shows a large "free" text when the internet is reachable, and
		// otherwise the small placeholder. Each case uses its own position so the label fits its
		// text size.
		if(CGame.Instance.IsInternetReachable()){
			lbl_free_cherry_price.transform.localPosition = new Vector3(200, -45, -1);
			lbl_free_cherry_price.SetCharacterSize(60);
			lbl_free_cherry_price.SetText(Localization.Localize("GENERAL_free"));
		}else{
			lbl_free_cherry_price.transform.localPosition = new Vector3(208, -50, -1);
			lbl_free_cherry_price.SetCharacterSize(22);
			lbl_free_cherry_price.SetText(Localization.Localize("IAPSCREEN_not_connected"));
		}

		// Products are matched by their eIAP key. Keys without a label here are ignored, and a
		// label whose key is missing keeps its placeholder.
		if(PluginManager.iap != null && PluginManager.iap.GetIAPProducts() != null && PluginManager.iap.GetIAPProducts().Count >= 0) {
			foreach(KeyValuePair<eIAP,IAPProduct> pair in PluginManager.iap.GetIAPProducts()){
				if(pair.Key == eIAP.Premium_Pack){
					lbl_premium_price.SetCharacterSize(35);
					lbl_premium_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.Bundle_Pack){
					lbl_bundle_price.SetCharacterSize(35);
					lbl_bundle_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.Cherry_3){
					lbl_3cherry_price.SetCharacterSize(35);
					lbl_3cherry_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.Cherry_10){
					lbl_10cherry_price.SetCharacterSize(35);
					lbl_10cherry_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.TimeSlow_3){
					lbl_3timeslow_price.SetCharacterSize(35);
					lbl_3timeslow_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.TimeSlow_10){
					lbl_10timeslow_price.SetCharacterSize(35);
					lbl_10timeslow_price.SetText(pair.Value.formattedPrice);
				}
				
				if(pair.Key == eIAP.No_Ads){
					lbl_noads_price.SetCharacterSize(35);
					lbl_noads_price.SetText(pair.Value.formattedPrice);
				}
			}
		}

	}
	
	/// <summary>
	/// Each handler receives every pointer event from its button and filters them itself.
	/// </summary>
	private void InitButtons()
	{
		btn_premium.SetInputDelegate(OnBtn_Premium_Input);
		btn_3cherry.SetInputDelegate(OnBtn_3cherry_Input);
		btn_10cherry.SetInputDelegate(OnBtn_10cherry_Input);
		btn_3timeslow.SetInputDelegate(OnBtn_3timeslow_Input);
		btn_10timeslow.SetInputDelegate(OnBtn_10timeslow_Input);
		btn_bundle_pack.SetInputDelegate(OnBtn_BundlePack_Input);
		btn_free_cherry.SetInputDelegate(OnBtn_FreeCherry_Input);
		btn_noads.SetInputDelegate(OnBtn_NoAds_Input);
		btn_close.SetInputDelegate(OnBtn_Close_Input);
	}
	
	/// <summary>
	/// Fills iaps in display order: the five fixed packs, then the premium pack for users without
	/// premium, then ad removal, then the free reward last. The list therefore holds 6, 7 or 8
	/// panels. Panels that are left out are deactivated. PositionThis reads the finished list, so
	/// it must run last.
	/// </summary>
	private void ReInitIAPs()
	{
		iaps = new List<GameObject>();
		iaps.Add(go_3cherry);
		iaps.Add(go_10cherry);
		iaps.Add(go_3timeslow);
		iaps.Add(go_10timeslow);
		iaps.Add(go_bundle_pack);
				
		if(!User.IsPremium){
			go_premium.SetActive(true);
			iaps.Add(go_premium);
		}else{
			go_premium.SetActive(false);
		}
		
		// Users with premium never see the ad-removal offer, and neither do users who already own
		// it.
		if(!User.IsPremium && !User.HasNoAdsIAP){
			go_noads.SetActive(true);
			iaps.Add(go_noads);
		}else{
			go_noads.SetActive(false);
		}
				
		iaps.Add(go_free_cherry);
		
		PositionThis();
	}

	/// <summary>
	/// Places the panels in two columns at x = -210 and x = 210, two per row, with rows 190 units
	/// apart. The first row is at y = 290 when there are more than 6 panels, and otherwise at y =
	/// 200. With 8 panels the rows sit at 290, 100, -90 and -280; with 6 they sit at 200, 10 and
	/// -180.
	/// </summary>
	private void PositionThis()
	{
		// The screen sizes are halved so they measure from the centre to an edge. This puts the
		// close button 45 units in from the top-right corner.
		float screenWidth = GfxSettings.Instance().GetScreenWidth() / 2.0f;
		float screenHeight = GfxSettings.Instance().GetScreenHeight() / 2.0f;
		
		btn_close.transform.localPosition = new Vector3(screenWidth - 45f, screenHeight - 45f, -5);		

		//position
		float offset_x_left = -210.0f;
		float offset_x_right = 210.0f;
		float offset_x = 0.0f;
		float offset_y = 290.0f;
		float offset_y_change = 190.0f;
		
		if(iaps.Count <= 6){
			offset_y = 200.0f;
		}
		
		for(int i = 0; i < iaps.Count; i++)
		{
			offset_x = (i % 2 == 0)? offset_x_left : offset_x_right;
			
			// When the count is odd, the last panel has an even index and is centred. With 7
			// panels, index 6 goes to x = 0, y = -280.
			if(i == iaps.Count - 1 && i % 2 == 0){
				offset_x = 0.0f;
			}
			
			iaps[i].transform.localPosition = new Vector3(offset_x, offset_y, -10);
			
			// y moves down only after a right-column panel, so each pair of panels shares a row.
			if(i % 2 == 1)
			{
				offset_y -= offset_y_change;
			}
		}
	}

	/// <summary>
	/// Clears the premium guard so the next online tap can send a new purchase request. The other
	/// Set...TapAllowed methods do the same for their own items.
	/// </summary>
	public void SetPremiumTapAllowed()
	{
		_isPremiumTapped = false;
	}

	public void Set3CherryTapAllowed()
	{
		_is3cherryTapped = false;
	}
	
	public void Set10CherryTapAllowed()
	{
		_is10cherryTapped = false;
	}

	public void Set3TimeSlowTapAllowed()
	{
		_is3timeslowTapped = false;
	}
	
	public void Set10TimeSlowTapAllowed()
	{
		_is10timeslowTapped = false;
	}
	
	public void SetBundlePackTapAllowed()
	{
		_isBundlePackTapped = false;
	}
	
	public void SetFreeCherryTapAllowed()
	{
		_isFreeCherryTapped = false;
	}
	
	public void SetNoAdsTapAllowed()
	{
		_isNoAdsTapped = false;
	}
	
	#region BUTTON EVENT HANDLERS 
	
	/// <summary>
	/// Every handler accepts only TAP or RELEASE events on a button that has release enabled. The
	/// sound and the tap animation play even when the device is offline. When offline, the handler
	/// shows a warning and returns without setting the tapped flag, so a later tap can still
	/// purchase. The premium handler also refuses to buy when the user already has premium.
	/// </summary>
	private void OnBtn_Premium_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_premium.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!User.IsPremium && !_isPremiumTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_isPremiumTapped = true;
			// The attempt is logged with the product's enum name before the purchase call, so the
			// event is sent even if the purchase later fails.
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.Premium_Pack.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.Premium_Pack);			
		}
	}
	
	/// <summary>
	/// Same flow as the premium handler, for Cherry_3, but without the premium-ownership check.
	/// </summary>
	private void OnBtn_3cherry_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_3cherry.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!_is3cherryTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_is3cherryTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.Cherry_3.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.Cherry_3);
		}
	}
	
	/// <summary>
	/// Same flow as the 3-pack handler, for Cherry_10.
	/// </summary>
	private void OnBtn_10cherry_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_10cherry.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!_is10cherryTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_is10cherryTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.Cherry_10.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.Cherry_10);
		}
	}
	
	/// <summary>
	/// Same flow as the 3-pack handler, for TimeSlow_3.
	/// </summary>
	private void OnBtn_3timeslow_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_3timeslow.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!_is3timeslowTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_is3timeslowTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.TimeSlow_3.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.TimeSlow_3);
		}
	}
	
	/// <summary>
	/// Same flow as the 3-pack handler, for TimeSlow_10.
	/// </summary>
	private void OnBtn_10timeslow_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_10timeslow.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!_is10timeslowTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_is10timeslowTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.TimeSlow_10.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.TimeSlow_10);
		}
	}
	
	/// <summary>
	/// Same flow as the 3-pack handler, for Bundle_Pack.
	/// </summary>
	private void OnBtn_BundlePack_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_bundle_pack.animation.Play("ButtonTapped");
		
		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}
		
		if(!_isBundlePackTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_isBundlePackTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.Bundle_Pack.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.Bundle_Pack);
		}
	}

	/// <summary>
	/// Unlike the purchase handlers, this handler checks no tapped flag and shows no loading popup,
	/// so every accepted online tap calls ShowVideoAd.
	/// </summary>
	private void OnBtn_FreeCherry_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_free_cherry.animation.Play("ButtonTapped");

		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}

		_isFreeCherryTapped = true;
		PluginManager.ads.ShowVideoAd();
	}

	/// <summary>
	/// Same flow as the 3-pack handler, for No_Ads. This panel is only in the layout when the user
	/// has neither premium nor ad removal.
	/// </summary>
	private void OnBtn_NoAds_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;

		SoundManager.PlayButtonTapSound();
		go_noads.animation.Play("ButtonTapped");

		if(!CGame.Instance.IsInternetReachable()){
			CGame.popupLayer.ShowInternetReachWarning();
			return;
		}

		if(!_isNoAdsTapped)
		{
			CGame.popupLayer.ShowIAPScreenLoadingGUI();
			_isNoAdsTapped = true;
			PluginManager.analytics.TrackEvent(eEvent.iap_attempt, new Dictionary<string, string>{{"iap", eIAP.No_Ads.ToString()}}, false);
			PluginManager.iap.PurchaseProduct(eIAP.No_Ads);
		}
	}
	
	/// <summary>
	/// This handler plays no sound or tap animation itself, because OnClose plays the tap sound.
	/// </summary>
	private void OnBtn_Close_Input( ref POINTER_INFO ptr )
	{
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.TAP && ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE )
			return;

		if( !((UIButton)ptr.targetObj).IsReleaseEnabled )
			return;
		
		// The cancel event is logged only while the FirstIAP preference is 0, and a missing key
		// also reads as 0.
		if(PlayerPrefs.GetInt("FirstIAP", 0) == 0){
			PluginManager.analytics.TrackEvent(eEvent.iap_cancel, false);
		}
		
		StartCoroutine(OnClose());
	}
	
	#endregion
	
	/// <summary>
	/// Shared close path for the close button and the back button. It plays the tap sound, waits
	/// 0.1 s, plays the hide sound, and waits for the hide animation. It then closes this screen
	/// and finally waits for the popup layer's rescue coroutine.
	/// </summary>
	public IEnumerator OnClose()
	{
		SoundManager.PlayButtonTapSound();
		
		yield return new WaitForSeconds( 0.1f );
		
		SoundManager.PlayHidePopupSound();
		
		yield return StartCoroutine(PlayHideAnim());
		
		// When a save-me popup is open, the game mode is left paused rather than set back to in
		// progress.
		if(CGame.gameMode != null && !CGame.popupLayer.HasSaveMePopupGUI()) {
			CGame.gameMode.ChangeState(GameMode.eState.inprogress);
		}
		
		CGame.popupLayer.CloseIAPScreenGUI();
		
		// This call comes after CloseIAPScreenGUI, so the rescue step runs once the shop screen
		// has been asked to close.
		yield return StartCoroutine(CGame.popupLayer.SaveMePopupOnRescue());
	}
}
