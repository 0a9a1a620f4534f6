/* -------------------------------------
 * IAP Screen GUI
-------------------------------------- */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
	
	// ---------------------------------------------------------------------------------------------------------
	
	public class IAPScreenGUI : GUIPopup
	{
        //anim_comp
        public UIButton         btn_close;
        /// <summary>
        /// Container that appears first in the show sequence and is hidden by the close sequence.
        /// </summary>
        public GameObject       go_anim_comp;

        // PREMIUM
        public GameObject       go_premium;
        /// <summary>
        /// Premium offer widgets; the group object is only activated and laid out for users who are
        /// not premium.
        /// </summary>
        public UIButton         btn_premium;
        public SpriteText       lbl_premium_name;
        public SpriteText       lbl_premium_desc_1;
        public SpriteText       lbl_premium_desc_2;
        public SpriteText       lbl_premium_desc_3;
        public SpriteText       lbl_premium_price;

        // 3 CHERRY
        public GameObject       go_3cherry;
        public UIButton         btn_3cherry;
        public SpriteText       lbl_3cherry_value;
        public SpriteText       lbl_3cherry_desc;
        public SpriteText       lbl_3cherry_price;

        // 10 CHERRY
        public GameObject       go_10cherry;
        public UIButton         btn_10cherry;
        public SpriteText       lbl_10cherry_value;
        public SpriteText       lbl_10cherry_desc;
        public SpriteText       lbl_10cherry_price;

        // 3 TIME SLOW
        public GameObject       go_3timeslow;
        public UIButton         btn_3timeslow;
        public SpriteText       lbl_3timeslow_value;
        public SpriteText       lbl_3timeslow_desc;
        public SpriteText       lbl_3timeslow_price;

        // 10 TIME SLOW
        public GameObject       go_10timeslow;
        public UIButton         btn_10timeslow;
        public SpriteText       lbl_10timeslow_value;
        public SpriteText       lbl_10timeslow_desc;
        public SpriteText       lbl_10timeslow_price;

        // BUNDLE PACK
        public GameObject       go_bundle_pack;
        public UIButton         btn_bundle_pack;
        public SpriteText       lbl_bundle_cherry_desc;
        public SpriteText       lbl_bundle_timeslow_desc;
        public SpriteText       lbl_bundle_cherry_value;
        public SpriteText       lbl_bundle_timeslow_value;
        public SpriteText       lbl_bundle_price;

        // FREE CHERRY
        public GameObject       go_free_cherry;
        public UIButton         btn_free_cherry;
        public SpriteText       lbl_free_cherry_value;
        public SpriteText       lbl_free_cherry_desc;
        public SpriteText       lbl_free_cherry_price;

        // NO ADS
        public GameObject       go_noads;
        public UIButton         btn_noads;
        public SpriteText       lbl_noads_desc;
        public SpriteText       lbl_noads_price;

        // MEMBERS
        private bool _isPremiumTapped = false;
        /// <summary>
        /// One flag per purchase button; set when a purchase starts so repeated taps don't start
        /// another, and cleared only through the matching Set...TapAllowed method.
        /// </summary>
        private bool _is3cherryTapped = false;
        private bool _is10cherryTapped = false;
        private bool _is3timeslowTapped = false;
        private bool _is10timeslowTapped = false;
        private bool _isBundlePackTapped = false;
        private bool _isFreeCherryTapped = false;
        private bool _isNoAdsTapped = false;
        /// <summary>
        /// Offer groups that are visible this time, in layout and show-animation order; rebuilt by
        /// ReInitIAPs on every Init.
        /// </summary>
        private List<GameObject> iaps = new List<GameObject>();

        //
        // Public Methods
        //

        public IAPScreenGUI() {}

        /// <summary>
        /// Call once each time the screen opens: it builds the offer list, fills labels, wires
        /// buttons, pauses any running game mode and starts the show animation. OnClose later
        /// resumes the game.
        /// </summary>
        public void Init()
        {
            // Must run first, because PositionThis and the show animation both read the iaps list
            // it builds.
            ReInitIAPs();
            InitLabels();
            InitButtons();

            BlackGUIBehind();

            // Pause game.
            if (CGame.gameMode != null) {
                // Gameplay is paused while the shop is open; OnClose puts it back to inprogress.
                CGame.gameMode.ChangeState( GameMode.eState.paused );
            }

            // The animation runs as a coroutine, so Init returns before any offer has appeared.
            StartCoroutine( PlayShowAnim() );
        }

        /// <summary>
        /// Prepares every widget for animation, then reveals the container, each offer in iaps
        /// order and finally the close button, one after another.
        /// </summary>
        private IEnumerator PlayShowAnim() {

            // Hidden groups are prepared as well, but only the groups in iaps are shown
            // afterwards.
            LayerGUI.ComponentAnimation_Prepare( go_anim_comp.transform );
            LayerGUI.ComponentAnimation_Prepare( go_premium.transform );
            LayerGUI.ComponentAnimation_Prepare( go_3cherry.transform );
            LayerGUI.ComponentAnimation_Prepare( go_10cherry.transform );
            LayerGUI.ComponentAnimation_Prepare( go_3timeslow.transform );
            LayerGUI.ComponentAnimation_Prepare( go_10timeslow.transform );
            LayerGUI.ComponentAnimation_Prepare( go_bundle_pack.transform );
            LayerGUI.ComponentAnimation_Prepare( go_free_cherry.transform );
            LayerGUI.ComponentAnimation_Prepare( go_noads.transform );
            LayerGUI.ComponentAnimation_Prepare( btn_close.transform );

            // Short pause before the first reveal.
            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine( LayerGUI.ComponentAnimation_Show(go_anim_comp.transform, 0.2f ) );

            // Each reveal waits for the previous one to finish, so offers appear one by one in
            // list order.
            foreach (GameObject t_go in iaps) {
                yield return StartCoroutine( LayerGUI.ComponentAnimation_Show(t_go.transform, 0.1f ) );
            }

            yield return StartCoroutine( LayerGUI.ComponentAnimation_Show(btn_close.transform, 0.1f ) );

            // The back-button handler is only installed after the whole show sequence has
            // finished, and it runs the same close path as the close button.
            this.InitBackButton( delegate
            {
                StartCoroutine( OnClose() );
            } );
        }

        /// <summary>
        /// Close sequence: animates the close button, then hides the container over 0.3 s; OnClose
        /// waits for it before closing the popup.
        /// </summary>
        private IEnumerator PlayHideAnim() {

            yield return StartCoroutine( LayerGUI.ComponentAnimation_Show(btn_close.transform, 0.1f ) );
            yield return StartCoroutine( LayerGUI.ComponentAnimation_Hide(go_anim_comp.transform, 0.3f ) );
        }

        /// <summary>
        /// Maps a store product kind to its price label, so InitLabels can write store prices into
        /// the right slots.
        /// </summary>
        private SpriteText GetPriceLabelByKind(eIAP kind)
        {
            switch (kind)
            {
                case eIAP.Premium_Pack: return lbl_premium_price;

                case eIAP.Cherry_3: return lbl_3cherry_price;

                case eIAP.Cherry_10: return lbl_10cherry_price;

                case eIAP.TimeSlow_3: return lbl_3timeslow_price;

                case eIAP.TimeSlow_10: return lbl_10timeslow_price;

                case eIAP.Bundle_Pack: return lbl_bundle_price;

                case eIAP.No_Ads: return lbl_noads_price;
            }

            // Any other kind, such as the free cherry offer, has no store price label here, and
            // the caller skips it.
            return null;
        }

        /// <summary>
        /// Styles and fills every label. Prices start as the localized not-connected text and are
        /// replaced by store prices only when the IAP manager is available.
        /// </summary>
        public void InitLabels()
        {
            // Every label gets the same shared border color.
            lbl_3cherry_value.borderColor           = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_3cherry_desc.borderColor            = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10cherry_value.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10cherry_desc.borderColor           = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_3timeslow_value.borderColor         = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_3timeslow_desc.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10timeslow_value.borderColor        = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10timeslow_desc.borderColor         = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_bundle_cherry_value.borderColor     = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_bundle_timeslow_value.borderColor   = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_bundle_cherry_desc.borderColor      = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_bundle_timeslow_desc.borderColor    = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_noads_desc.borderColor              = Smile.BUTTON_LABEL_BORDERCOLOR;

            lbl_premium_name.borderColor            = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_premium_desc_1.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_premium_desc_2.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_premium_desc_3.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_premium_price.borderColor           = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_3cherry_price.borderColor           = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10cherry_price.borderColor          = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_3timeslow_price.borderColor         = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_10timeslow_price.borderColor        = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_bundle_price.borderColor            = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_free_cherry_price.borderColor       = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_noads_price.borderColor             = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_free_cherry_value.borderColor       = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_free_cherry_desc.borderColor        = Smile.BUTTON_LABEL_BORDERCOLOR;

            // Localize
            lbl_3cherry_value.SetText( "+3" );
            lbl_3cherry_desc.SetText( Localization.Localize("IAPSCREEN_3cherry_desc") );
            lbl_10cherry_value.SetText( "+10" );
            lbl_10cherry_desc.SetText( Localization.Localize("IAPSCREEN_10cherry_desc") );
            lbl_3timeslow_value.SetText( "+3" );
            lbl_3timeslow_desc.SetText( Localization.Localize("IAPSCREEN_3timeslow_desc") );
            lbl_10timeslow_value.SetText( "+10" );
            lbl_10timeslow_desc.SetText( Localization.Localize("IAPSCREEN_10timeslow_desc") );
            lbl_bundle_cherry_value.SetText( "+10" );
            lbl_bundle_timeslow_value.SetText( "+10" );
            lbl_bundle_cherry_desc.SetText( Localization.Localize("IAPSCREEN_bundle_cherry_desc") );
            lbl_bundle_timeslow_desc.SetText( Localization.Localize("IAPSCREEN_bundle_timeslow_desc") );
            // The free cherry offer shows a fixed +1 and reuses the 3-cherry description key.
            lbl_free_cherry_value.SetText( "+1" );
            lbl_free_cherry_desc.SetText( Localization.Localize("IAPSCREEN_3cherry_desc") );
            lbl_noads_desc.SetText( Localization.Localize("IAPSCREEN_noads_desc") );

            // Picks a text size for the third premium line by its length: 50 or more characters
            // gives size 20, 20 to 49 gives size 25, both multiline. For example, a 35-character
            // line gets size 25, and a line under 20 characters keeps the prefab's settings.
            string LastText = Localization.Localize("IAPSCREEN_premium_pack_desc_3");

            if (LastText.Length >= 50 ) {
                lbl_premium_desc_3.multiline        = true;
                lbl_premium_desc_3.characterSize    = 20.0f;
            }
            else if ( LastText.Length >= 20 ) {
                lbl_premium_desc_3.multiline        = true;
                lbl_premium_desc_3.characterSize    = 25.0f;
            }

            lbl_premium_name.SetText( Localization.Localize("IAPSCREEN_premium_pack_name") );
            lbl_premium_desc_1.SetText( Localization.Localize("IAPSCREEN_premium_pack_desc_1") );
            lbl_premium_desc_2.SetText( Localization.Localize("IAPSCREEN_premium_pack_desc_2") );
            lbl_premium_desc_3.SetText( Localization.Localize("IAPSCREEN_premium_pack_desc_3") );

            // Size used while the price shows the not-connected text; a loaded store price is set
            // to 35 further down.
            lbl_premium_price.SetCharacterSize( 22.0f );
            lbl_3cherry_price.SetCharacterSize( 22.0f );
            lbl_10cherry_price.SetCharacterSize( 22.0f );
            lbl_3timeslow_price.SetCharacterSize( 22.0f );
            lbl_10timeslow_price.SetCharacterSize( 22.0f );
            lbl_bundle_price.SetCharacterSize( 22.0f );
            lbl_noads_price.SetCharacterSize( 22.0f );

            // Default text for every paid offer; it stays if the IAP manager is unavailable or
            // returns no product of that kind.
            lbl_premium_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_3cherry_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_10cherry_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_3timeslow_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_10timeslow_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_bundle_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            lbl_noads_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );

            // The free offer depends only on reachability: online it shows the free text large at
            // (200, -45), offline the not-connected text small at (208, -50).
            if ( CGame.Instance.IsInternetReachable() ) {
                lbl_free_cherry_price.transform.localPosition   = new Vector3( 200.0f, -45.0f, -1.0f );
                lbl_free_cherry_price.SetCharacterSize( 60.0f );
                lbl_free_cherry_price.SetText( Localization.Localize("GENERAL_free") );
            }
            else {
                lbl_free_cherry_price.transform.localPosition   = new Vector3( 208.0f, -50.0f, -1.0f );
                lbl_free_cherry_price.SetCharacterSize( 22.0f );
                lbl_free_cherry_price.SetText( Localization.Localize("IAPSCREEN_not_connected") );
            }

            // Overwrites default prices with each product's formatted store price.
            if ( IAPManager.Available )
            {
                foreach (var product in IAPManager.GetProducts())
                {
                    var labelPrice = GetPriceLabelByKind(product.kind);

                    // Product kinds with no matching label are ignored.
                    if (labelPrice == null)
                        continue;

                    labelPrice.SetCharacterSize(35.0f);
                    labelPrice.SetText(product.formattedPrice);
                }
            }
        }

        /// <summary>
        /// Routes each button's pointer events to its handler; each handler filters for tap and
        /// release itself.
        /// </summary>
        private void InitButtons()
        {
            btn_premium.SetInputDelegate( OnBtn_Premium_Input );
            btn_3cherry.SetInputDelegate( OnBtn_3cherry_Input );
            btn_10cherry.SetInputDelegate( OnBtn_10cherry_Input );
            btn_3timeslow.SetInputDelegate( OnBtn_3timeslow_Input );
            btn_10timeslow.SetInputDelegate( OnBtn_10timeslow_Input );
            btn_bundle_pack.SetInputDelegate( OnBtn_BundlePack_Input );
            btn_free_cherry.SetInputDelegate( OnBtn_FreeCherry_Input );
            btn_noads.SetInputDelegate( OnBtn_NoAds_Input );

            btn_close.SetInputDelegate( OnBtn_Close_Input );
        }

        /// <summary>
        /// Decides which offer groups are shown and in what order, activating or hiding them. It
        /// then lays them out.
        /// </summary>
        private void ReInitIAPs()
        {
            // A new list on every call, so repeated Init calls don't add duplicates.
            iaps = new List<GameObject>();

            // Iaps Always Exist
            iaps.Add(go_3cherry);
            iaps.Add(go_10cherry);
            iaps.Add(go_3timeslow);
            iaps.Add(go_10timeslow);
            iaps.Add(go_bundle_pack);

            // Premium users never see the premium offer.
            if (!User.IsPremium)
            {
                go_premium.SetActive(true);
                iaps.Add(go_premium);
            }
            else
            {
                go_premium.SetActive(false);
            }

            // No-ads is hidden both for premium users and for users who already own it.
            if (!User.IsPremium && !User.HasNoAdsIAP)
            {
                go_noads.SetActive(true);
                iaps.Add(go_noads);
            }
            else
            {
                go_noads.SetActive(false);
            }

            // The free cherry offer is always shown and always added last, so it takes the final
            // grid slot.
            go_free_cherry.SetActive(true);
            iaps.Add(go_free_cherry);

            // Layout must follow the list build, because positions come from list indices.
            PositionThis();
        }

        /// <summary>
        /// Places the close button in the top-right corner and arranges the offers in a two-column
        /// grid, top to bottom.
        /// </summary>
        private void PositionThis()
        {
            float hWid  = GfxSettings.Instance().GetScreenWidth() / 2.0f;
            float hHig  = GfxSettings.Instance().GetScreenHeight() / 2.0f;

            // Half-screen sizes give the top-right corner; the button sits 45 units in from both
            // edges.
            btn_close.transform.localPosition = new Vector3( hWid - 45.0f, hHig - 45.0f, -5.0f );

            float left = -210.0f;
            float right = 210.0f;
            float adder = 0.0f;

            float topY = 290.0f;
            float spaceBetweenRows = 190.0f;

            // The list holds 6 to 8 offers: 6 for premium users, 7 with no-ads owned, 8 otherwise.
            // The 6-offer grid has only three rows, so it starts lower at 200 instead of 290.
            if (iaps.Count <= 6)
            {
                topY = 200.0f;
            }

            for (int i = 0; i < iaps.Count; ++i)
            {
                // Even indices go to the left column (-210) and odd indices to the right (210).
                adder = ((i % 2 == 0) ? left : right);

                // A lone last item on an even index is centered. With 7 offers, index 6 lands at x
                // 0, y -280, below rows at 290, 100 and -90.
                if (i == iaps.Count - 1 && i % 2 == 0)
                {
                    adder = 0.0f;
                }

                iaps[i].transform.localPosition = new Vector3( adder, topY, -10.0f );

                // The row only moves down after its right-hand item, so each pair shares a y
                // value, with rows 190 units apart.
                if (i % 2 == 1)
                {
                    topY -= spaceBetweenRows;
                }
            }
        }
        
        /// <summary>
        /// Public resets for the purchase guards, so each button can start a purchase again once
        /// its flag is cleared.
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

        //
        // INPUT METHODS
        //

        private void OnBtn_Premium_Input( ref POINTER_INFO ptr )
        {

            // Every purchase handler follows the same sequence: check the press, play the sound
            // and tap animation, check internet, then start the purchase once.
            switch ( ptr.evt )
            {
                // Tap and release are both handled; the release-enabled check below keeps a
                // release from counting unless this button was pressed.
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        // Feedback plays even when no purchase follows, for example when offline
                        // or when a purchase is already running.
                        go_premium.animation.Play("ButtonTapped");

                        // Offline taps show a warning and return before the guard flag is set, so
                        // the button stays usable.
                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        // Also blocked for users who are already premium.
                        if ( !User.IsPremium && !_isPremiumTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            // The flag is set before PurchaseProduct, so another tap during the
                            // purchase does nothing until SetPremiumTapAllowed clears it.
                            _isPremiumTapped = true;

                            // Logs the click with the product kind name as the iap value.
                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.Premium_Pack.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.Premium_Pack );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_3cherry_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_3cherry.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        // Same guard as the premium handler, without the premium check.
                        if ( !_is3cherryTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _is3cherryTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.Cherry_3.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.Cherry_3 );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_10cherry_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_10cherry.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        if ( !_is10cherryTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _is10cherryTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.Cherry_10.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.Cherry_10 );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_3timeslow_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_3timeslow.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        if ( !_is3timeslowTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _is3timeslowTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.TimeSlow_3.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.TimeSlow_3 );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_10timeslow_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_10timeslow.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        if ( !_is10timeslowTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _is10timeslowTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.TimeSlow_10.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.TimeSlow_10 );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_BundlePack_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_bundle_pack.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
							CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        if ( !_isBundlePackTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _isBundlePackTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.Bundle_Pack.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.Bundle_Pack );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_FreeCherry_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_free_cherry.animation.Play("ButtonTapped");

                        // Unlike the paid offers, the guard is checked before reachability, and
                        // going offline returns silently with no warning.
                        if ( _isFreeCherryTapped )
                        {
                            return;
                        }

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
                            return;
                        }

                        // The flag follows the launch result: it stays false if the rewarded video
                        // did not start, so the user can try again, and becomes true if it did.
                        if ( !NMALibPlugin.NMALibManager.NMALaunchRewardedVideoWithMessage( "pmf_free_cherry" ) )
                        {
                            _isFreeCherryTapped = false;
                        }
                        else
                        {
                            _isFreeCherryTapped = true;
                        }
                    }
                    break;
            }
        }

        private void OnBtn_NoAds_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // Play tap sound.
                        SoundManager.PlayButtonTapSound();

                        go_noads.animation.Play("ButtonTapped");

                        if ( !CGame.Instance.IsInternetReachable() )
                        {
                            CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }

                        // No loading popup or purchase starts while an earlier no-ads purchase is
                        // still flagged.
                        if ( !_isNoAdsTapped )
                        {
                            CGame.popupLayer.ShowIAPScreenLoadingGUI();

                            _isNoAdsTapped = true;

                            PluginManager.analytics.TrackEvent(eEvent.iap_click, new Dictionary<string, string> {{"iap", eIAP.No_Ads.ToString()}}, false);

                            IAPManager.PurchaseProduct( eIAP.No_Ads );
                        }
                    }
                    break;
            }
        }

        private void OnBtn_Close_Input( ref POINTER_INFO ptr )
        {
            switch ( ptr.evt )
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    {
                        // Don't allow release event if we didn't press this button.
                        if( ! ((UIButton)ptr.targetObj).IsReleaseEnabled )
                            return;

                        // The cancel event is only sent while the FirstIAP preference is 0 or
                        // missing.
                        if (PlayerPrefs.GetInt("FirstIAP", 0) == 0)
                        {
                            PluginManager.analytics.TrackEvent(eEvent.iap_cancel, false);
                        }

                        // The close runs as a coroutine so the sounds and hide animation can play
                        // before the popup is removed.
                        StartCoroutine( OnClose() );
                    }
                    break;
            }
        }

        /// <summary>
        /// Shared close path for the close button and the back button. It plays the sounds, runs
        /// the hide animation, resumes the game and closes this popup, then hands control to the
        /// save-me rescue coroutine.
        /// </summary>
        public IEnumerator OnClose()
        {
            SoundManager.PlayButtonTapSound();
            // Short wait between the tap sound and the hide sound.
            yield return new WaitForSeconds(0.1f);

            SoundManager.PlayHidePopupSound();

            yield return StartCoroutine(PlayHideAnim());

            // Unpause game ?
            if (CGame.gameMode != null && !CGame.popupLayer.HasSaveMePopupGUI())
            {
                // The game resumes only if no save-me popup is open, so that popup keeps the game
                // paused.
                CGame.gameMode.ChangeState(GameMode.eState.inprogress);
            }

            // Closing happens before the rescue coroutine, so the save-me flow runs after the shop
            // is gone.
            CGame.popupLayer.CloseIAPScreenGUI();

            yield return StartCoroutine(CGame.popupLayer.SaveMePopupOnRescue());
        }

    } // public class IAPScreenGUI : GUIPopup

} // namespace ZenraTra
