/*
 * Runs the options popup. It toggles sound, voice and notifications stored in UserSaveData, cycles
 * control schemes and languages, stores gyroscope sensitivity in PlayerPrefs, and auto-scrolls a
 * credits list. Init builds the labels, button delegates, toggle visibility and credits list with
 * input disabled; PlayShowAnim then reveals the components one after another and turns input back
 * on only at the end. Every button handler uses the same gate: it acts on RELEASE or MOVE_OFF,
 * needs a release-enabled button and _inputEnabled, and most call ReInitButtons so the visible
 * on/off button matches the saved flag. Closing goes through OnClose, which disables input, hides
 * the components and hands control back to the popup layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenraTra;
using Prime31;

namespace ZenraTra
{
	/// <summary>
	/// Derives from GUIPopup, which supplies the _inputEnabled flag, the Update override base,
	/// BlockGUIBehind and InitBackButton used here.
	/// </summary>
	public class OptionsGUI : GUIPopup
	{
		/// <summary>
		/// Root of the grouped components, shown first in PlayShowAnim and hidden last in
		/// PlayHideAnim.
		/// </summary>
		public GameObject	go_anim_comps;

		public SpriteText	lbl_title;
		
		/// <summary>
		/// Each setting has an on and an off button. ReInitButtons keeps exactly one of each pair
		/// active, the one that matches the saved flag, so tapping the visible button flips the
		/// setting.
		/// </summary>
		public UIButton		btn_sound_on;
		public UIButton 	btn_sound_off;
		public UIButton		btn_voice_on;
		public UIButton 	btn_voice_off;
		
		public UIButton		btn_notification_on;
		public UIButton 	btn_notification_off;
		
		public UIButton		btn_restore_purchases;
		
		public UIButton		btn_about;
		public UIButton		btn_language;
		public UIButton		btn_control;

			/// <summary>
			/// Indicators for the current control scheme. SetControls activates at most one of
			/// them, and btn_control cycles the scheme.
			/// </summary>
			public UIButton		btn_tilt_ceil;
			public UIButton 	btn_tilt_floor;
			public UIButton		btn_tilt_wall;
			public UIButton		btn_tilt_natural;
			public UIButton		btn_touch;
			public UIButton		btn_touch2;
			public UIButton		btn_touch3;

		public GameObject	go_languages;
			/// <summary>
			/// Language indicators. SetLanguages activates at most one, the one matching
			/// Localization's current language.
			/// </summary>
			public UIButton		btn_english;
			public UIButton		btn_french;
			public UIButton 	btn_italian;
			public UIButton 	btn_german;
			public UIButton 	btn_spanish;
			public UIButton 	btn_portugal;
			public UIButton 	btn_russian;
			public UIButton 	btn_korean;
			public UIButton 	btn_chinese;
			public UIButton 	btn_japanese;	
        /// <summary>
        /// Credits list, filled by InitScrollList from the prefabs below and auto-scrolled in
        /// Update.
        /// </summary>
        public UIScrollList gamecredits_scr_list;
        public GameCreditsTitle p_GameCreditsTitle;
        public GameCreditsName p_GameCreditsName;
        public GameObject p_GameCreditsStartEmpty;
        public GameObject p_GameCreditsEmpty;

		public SpriteText	lbl_notifications_on_title;
		public SpriteText	lbl_notifications_off_title;
		public SpriteText	lbl_restore_purchases_title;
		public SpriteText	lbl_control_title;
		public SpriteText	lbl_about_title;
		public SpriteText	lbl_language_title;
		public SpriteText	lbl_gyroscope_title;
		/// <summary>
		/// Gyroscope sensitivity slider. Its value maps to the stored GyroSensitivity preference as
		/// value * 1.15 + 0.15.
		/// </summary>
		public UISlider 	sl_gyroscope;

		public UIButton		btn_back;
		

		/// <summary>
		/// Decides whether the restore purchases button is shown and animated. While it is false,
		/// InitButtons hides that button and moves btn_control and the slider up into its slot.
		/// </summary>
		bool				needRestorePurchasesGUI = false;

        /// <summary>
        /// Auto-scroll target as a fraction of the list, where 1 is the end. Update advances it
        /// each frame and resets it to 0 once the end is reached.
        /// </summary>
        private float gamecredits_scr_list_actualpos;
        /// <summary>
        /// Scroll speed in list content units per second. Dividing it by ContentExtents turns it
        /// into a fraction of the list per second.
        /// </summary>
        private float speed = 100f;


		// Use this for initialization
		new public void Init() 
		{	
			// Input stays off until PlayShowAnim finishes, so taps during setup and during the
			// show animation are ignored.
			_inputEnabled = false;
			
			InitLabels();
			InitButtons();
			InitGyroscopeSlider();
			
			// Runs after InitButtons so the on/off pairs reflect the saved settings before
			// PlayShowAnim reveals them.
			ReInitButtons();
			
			PositionThis();

            SetLanguages();
            SetControls();

            BlockGUIBehind();

            InitScrollList();

            // Started last, after every component is configured, because the animation prepares
            // and shows the components set up above.
            base.StartCoroutine(this.PlayShowAnim());
        }


        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            // When the user lets go after dragging, the list's current position becomes the new
            // auto-scroll start. The scroll then continues from where the finger left it instead
            // of jumping back.
            if (Input.GetMouseButtonUp(0))
            {
                this.gamecredits_scr_list_actualpos = this.gamecredits_scr_list.ScrollPosition;
            }
            // While the pointer is held, the user's drag is left alone. Otherwise the list is
            // pushed to the target every frame.
            if (!Input.GetMouseButton(0))
            {
                this.gamecredits_scr_list.ScrollListTo(this.gamecredits_scr_list_actualpos);
                // Example: with speed 100 and ContentExtents 2000, the target grows by 0.05 per
                // second, so one full pass takes 20 seconds at any frame rate.
                this.gamecredits_scr_list_actualpos += Time.deltaTime * this.speed / this.gamecredits_scr_list.ContentExtents;

                // Tests the list's actual position rather than the target, so the loop restarts
                // only once the list has really reached its end.
                if (this.gamecredits_scr_list.ScrollPosition >= 1)
                {
                    this.gamecredits_scr_list_actualpos = 0;
                }
            }
        }


		/// <summary>
		/// Prepares every animated component, waits briefly, then shows them in sequence. Each
		/// yield return StartCoroutine waits for one component's animation to finish before the
		/// next starts. The back action is registered and input is enabled only after everything
		/// has been shown.
		/// </summary>
		IEnumerator PlayShowAnim() 
		{
			// Both buttons of each on/off pair are prepared here, even though only the one
			// matching the saved flag is shown below.
			LayerGUI.ComponentAnimation_Prepare(go_anim_comps.transform);
			
			LayerGUI.ComponentAnimation_Prepare(btn_sound_on.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_sound_off.transform);
			
			LayerGUI.ComponentAnimation_Prepare(btn_voice_on.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_voice_off.transform);
			
			LayerGUI.ComponentAnimation_Prepare(btn_notification_on.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_notification_off.transform);
			
			LayerGUI.ComponentAnimation_Prepare(btn_control.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_language.transform);
			
			// The restore button is prepared and shown only when it is in use, matching the layout
			// InitButtons chose.
			if (needRestorePurchasesGUI)
			{
				LayerGUI.ComponentAnimation_Prepare(btn_restore_purchases.transform);
			}
			
			LayerGUI.ComponentAnimation_Prepare(btn_about.transform);
			
			LayerGUI.ComponentAnimation_Prepare(btn_back.transform);
			
			LayerGUI.ComponentAnimation_Prepare(sl_gyroscope.transform);
			
			yield return new WaitForSeconds(0.2f);


			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comps.transform, 0.2f));
			
			if (UserSaveData.IsVoiceEnabled)
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_voice_on.transform, 0.1f));
			}
			else
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_voice_off.transform, 0.1f));
			}
			
			if (UserSaveData.IsSoundEnabled)
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_sound_on.transform, 0.1f));
			}
			else
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_sound_off.transform, 0.1f));
			}
			
			if (UserSaveData.IsNotificationEnabled)
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_notification_on.transform, 0.1f));
			}
			else
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_notification_off.transform, 0.1f));
			}
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_language.transform, 0.1f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_about.transform, 0.1f));
			
			if (needRestorePurchasesGUI)
			{
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_restore_purchases.transform, 0.1f));
			}
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_control.transform, 0.1f));
			
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(sl_gyroscope.transform, 0.1f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_back.transform, 0.0f));
			
			
			// Registered only after the show sequence, so the back action cannot close the popup
			// mid-animation. This path goes straight to OnClose and does not store the slider
			// value.
			InitBackButton(() => { StartCoroutine(OnClose()); }); 

			
			// Input stays blocked for another 0.8 seconds after the back button's show animation
			// has run.
			yield return new WaitForSeconds(0.8f);
			
			
			_inputEnabled = true;
			
		}
		

		/// <summary>
		/// Hides the back button first, then the grouped components. OnClose waits for this to
		/// finish before closing the popup.
		/// </summary>
		IEnumerator PlayHideAnim() 
		{
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_back.transform, 0.1f));
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));
		}
		
		
		/// <summary>
		/// Applies size, border color, text color and localized text to every label. ReInitButtons
		/// and RefreshLocalization both rerun it, so labels pick up the current language after a
		/// change.
		/// </summary>
		void InitLabels()
		{
			lbl_notifications_on_title.maxHeight = 30;
			lbl_notifications_off_title.maxHeight = 30;
			lbl_restore_purchases_title.maxHeight = 30;
			lbl_control_title.maxHeight = 30f;
			lbl_about_title.maxHeight = 30;
			lbl_language_title.maxHeight = 30;
			lbl_gyroscope_title.maxHeight = 30;
			
			lbl_notifications_on_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_notifications_off_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_restore_purchases_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_control_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_about_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_language_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_gyroscope_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			
			
			lbl_title.SetText(Localization.Localize("OPTIONS_title"));

			var color = Smile.BUTTON_LABEL_COLOR;
			lbl_notifications_on_title.SetGUITextColor(color);
			lbl_notifications_off_title.SetGUITextColor(color);
			lbl_restore_purchases_title.SetGUITextColor(color);
			lbl_control_title.SetGUITextColor(color);
			lbl_language_title.SetGUITextColor(color);
			lbl_about_title.SetGUITextColor(color);
			lbl_gyroscope_title.SetGUITextColor(color);
			
			// The on and off notification labels share one text key, so the title reads the same
			// whichever button of the pair is visible.
			lbl_notifications_on_title.SetText(Localization.Localize("OPTIONS_notifications_title"));
			lbl_notifications_off_title.SetText(Localization.Localize("OPTIONS_notifications_title"));
			lbl_restore_purchases_title.SetText(Localization.Localize("OPTIONS_restore_purchases"));
			
			lbl_about_title.SetText(Localization.Localize("OPTIONS_about_title"));
			lbl_language_title.SetText(Localization.Localize("OPTIONS_language_title"));
			lbl_gyroscope_title.SetText(Localization.Localize("OPTIONS_gyroscope_title"));
			lbl_control_title.SetText(Localization.Localize("OPTIONS_control_title"));
		}
		
		
		/// <summary>
		/// Wires every button to its handler, lays out the optional restore purchases button, and
		/// reports one options visit to analytics for each Init.
		/// </summary>
		void InitButtons()
		{
			btn_sound_on.SetInputDelegate(OnBtn_SoundOn_Input);
			btn_sound_off.SetInputDelegate(OnBtn_SoundOff_Input);
			btn_voice_on.SetInputDelegate(OnBtn_VoiceOn_Input);
			btn_voice_off.SetInputDelegate(OnBtn_VoiceOff_Input);
			
			btn_notification_on.SetInputDelegate(OnBtn_NotificationOn_Input);
			btn_notification_off.SetInputDelegate(OnBtn_NotificationOff_Input);
			
			btn_restore_purchases.SetInputDelegate(OnBtn_RestorePurchases_Input);


            btn_control.SetInputDelegate(OnBtn_Control_Input);			
			btn_about.SetInputDelegate(OnBtn_About_Input);
			btn_language.SetInputDelegate(OnBtn_Language_Input);		
			
			btn_back.SetInputDelegate(OnBtn_Back_Input);
			// Local positions. When the restore button is present it takes the first slot at y
			// -86, which pushes control to -166 and the slider to -269. Otherwise control moves up
			// to -86 and the slider to -199.
			if (needRestorePurchasesGUI)
			{
				btn_restore_purchases.gameObject.SetActive(true);
				
				btn_restore_purchases.transform.localPosition = new Vector3(180, -86, -2);
				
				btn_control.transform.localPosition = new Vector3(180, -166, -2);
				
				sl_gyroscope.transform.localPosition = new Vector3(180, -269, -2);
				
			}
			else
			{
				btn_restore_purchases.gameObject.SetActive(false);
				
				btn_control.transform.localPosition = new Vector3(180, -86, -2);
				
				sl_gyroscope.transform.localPosition = new Vector3(180, -199, -2);
			}
			

            PluginManager.analytics.TrackEvent(eEvent.options_visit, false);
		}
		
		
		/// <summary>
		/// Syncs the visibility of each on/off pair with UserSaveData, leaving exactly one button
		/// of each pair active.
		/// </summary>
		void ReInitButtons()
		{
			btn_notification_off.gameObject.SetActive(!UserSaveData.IsNotificationEnabled);
			btn_notification_on.gameObject.SetActive(UserSaveData.IsNotificationEnabled);
			
			btn_sound_off.gameObject.SetActive(!UserSaveData.IsSoundEnabled);
			btn_sound_on.gameObject.SetActive(UserSaveData.IsSoundEnabled);
			
			btn_voice_off.gameObject.SetActive(!UserSaveData.IsVoiceEnabled);
			btn_voice_on.gameObject.SetActive(UserSaveData.IsVoiceEnabled);
			
			// Labels are restyled here too, so the labels of buttons that were just activated get
			// the same size, colors and text.
			InitLabels();
		}

		/// <summary>
		/// Rebuilds the credits list from GameCredits: a leading spacer, then each non-null group's
		/// title, names and a spacer, then a trailing spacer. Example: groups with 3 and 2 names
		/// give 1 + (1 + 3 + 1) + (1 + 2 + 1) + 1 = 11 items. A null credits list adds no items.
		/// </summary>
		void InitScrollList()
		{
			if (gamecredits_scr_list != null)
			{
				// Clearing first lets ChangeLanguage call this again without duplicating entries.
				gamecredits_scr_list.ClearList(true);
			}

            var creditsList = GameCredits.GetGameCredits();

            if (creditsList != null)
			{
                GameObject item;
                item = Instantiate(p_GameCreditsStartEmpty) as GameObject;
                gamecredits_scr_list.AddItem(item.GetComponent<UIListItemContainer>());
              
                foreach (var credits in creditsList)
                {
                    // A null group is skipped entirely and gets neither a title nor a spacer.
                    if (credits == null) continue;

                    GameCreditsTitle title = Instantiate(p_GameCreditsTitle) as GameCreditsTitle;
                    title.Init(credits.Title);
                    gamecredits_scr_list.AddItem(title.GetComponent<UIListItemContainer>());

                    // A group without names still gets its title and its trailing spacer.
                    if (credits.Names != null)
                    {
                        foreach (var name in credits.Names)
                        {
                            GameCreditsName gamecreditsnames = Instantiate(p_GameCreditsName) as GameCreditsName;
                            gamecreditsnames.Init(name);
                            gamecredits_scr_list.AddItem(gamecreditsnames.GetComponent<UIListItemContainer>());
                        }
                    }

                    item = Instantiate(p_GameCreditsEmpty) as GameObject;
                    gamecredits_scr_list.AddItem(item.GetComponent<UIListItemContainer>());
                    

                }

                item = Instantiate(p_GameCreditsStartEmpty) as GameObject;
                gamecredits_scr_list.AddItem(item.GetComponent<UIListItemContainer>());
            }


            // Once the list is built, every title and name in it refreshes its text so the entries
            // show the current language.
            foreach (var container in this.gamecredits_scr_list.GetComponentsInChildren<UIListItemContainer>())
            {
                if (container.GetComponent<GameCreditsName>() != null)
                {
                    container.GetComponent<GameCreditsName>().RefreshLocalization();
                }
                if (container.GetComponent<GameCreditsTitle>() != null)
                {
                    container.GetComponent<GameCreditsTitle>().RefreshLocalization();
                }
            }
		}
		
		/// <summary>
		/// Registers the change delegate and seeds the slider from the saved sensitivity by
		/// inverting value * 1.15 + 0.15. The default 0.725 maps to (0.725 - 0.15) / 1.15 = 0.5.
		/// </summary>
		void InitGyroscopeSlider()
		{
			sl_gyroscope.SetValueChangedDelegate(OnGyroscopeSliderChanged);

			sl_gyroscope.defaultValue = (PlayerPrefs.GetFloat("GyroSensitivity", 0.725f) - 0.15f) / 1.15f;
		}

		/// <summary>
		/// Advances to the next language and refreshes the menu layer, the popup layer and the
		/// in-game HUD when a game mode with a HUD exists. It then rebuilds the credits and the
		/// language indicator for the new language.
		/// </summary>
		void ChangeLanguage()
		{
			Localization.Instance.ChangeNextLanguage();

			CGame.menuLayer.RefreshLocalization();
			CGame.popupLayer.RefreshLocalization();
			
			if (CGame.gameMode != null && CGame.gameMode._hud != null)
			{
				CGame.gameMode._hud.RefreshLocalization();
			}

			InitScrollList();
			SetLanguages();
		}
		
		/// <summary>
		/// Hides every language indicator, then shows the one for the current language. A language
		/// missing from the switch leaves none visible.
		/// </summary>
		void SetLanguages()
		{
			btn_english.gameObject.SetActive(false);
			btn_french.gameObject.SetActive(false);
			btn_italian.gameObject.SetActive(false);
			
			btn_german.gameObject.SetActive(false);
			btn_spanish.gameObject.SetActive(false);
			btn_portugal.gameObject.SetActive(false);
			btn_russian.gameObject.SetActive(false);
			btn_korean.gameObject.SetActive(false);
			btn_chinese.gameObject.SetActive(false);
			btn_japanese.gameObject.SetActive(false);
			
			switch(Localization.Instance.CurrentLanguageId)
			{
			case Language.LanguageId.English:
				btn_english.gameObject.SetActive(true);
				break;
			case Language.LanguageId.French:
				btn_french.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Italian:
				btn_italian.gameObject.SetActive(true);
				break;
			case Language.LanguageId.German:
				btn_german.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Spanish:
				btn_spanish.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Portugal:
				btn_portugal.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Russian:
				btn_russian.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Korean:
				btn_korean.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Chinese:
				btn_chinese.gameObject.SetActive(true);
				break;
			case Language.LanguageId.Japanese:
				btn_japanese.gameObject.SetActive(true);
				break;
			}
		}

		public void RefreshLocalization()
		{
			InitLabels();
		}
		
		/// <summary>
		/// Follows the same pattern as SetLanguages for the control scheme. A value outside the
		/// listed cases, such as MAX, leaves all indicators hidden.
		/// </summary>
		void SetControls()
		{
			btn_tilt_ceil.gameObject.SetActive(false);
			btn_tilt_floor.gameObject.SetActive(false);
			btn_tilt_natural.gameObject.SetActive(false);
			btn_tilt_wall.gameObject.SetActive(false);
			btn_touch.gameObject.SetActive(false);
			btn_touch2.gameObject.SetActive(false);
			btn_touch3.gameObject.SetActive(false);

			switch(UserSaveData.Control)
			{
			case UserSaveData.eControl.tilt_ceil:
				btn_tilt_ceil.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.tilt_floor:
				btn_tilt_floor.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.tilt_natural:
				btn_tilt_natural.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.tilt_wall:
				btn_tilt_wall.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.touch:
				btn_touch.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.touch_d:
				btn_touch2.gameObject.SetActive(true);
				break;
			case UserSaveData.eControl.touch_j:
				btn_touch3.gameObject.SetActive(true);
				break;				
			}
		}
		
		
		void PositionThis() {}

        /// <summary>
        /// Handles the visible sound-on button, which turns sound off. Like every handler here, it
        /// reacts to RELEASE and MOVE_OFF and returns early when the button's release is disabled.
        /// </summary>
        void OnBtn_SoundOn_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                         if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;
                         
                         // Requiring the flag to still be on means a second event for the same tap
                         // does nothing. The first event has already cleared the flag and hidden
                         // this button through ReInitButtons.
                         if (_inputEnabled && UserSaveData.IsSoundEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsSoundEnabled = false;
                       
                            // During a game the ambient track is muted. Outside one, the menu
                            // ambient is destroyed instead.
                            if (CGame.gameMode != null)
                            {
								CGame.gameMode.MuteAmbient(true);
                            }
                            else if (CGame.Instance != null)
                            {
                                CGame.Instance.DestroyMenuAmbient();
                            }

                            PluginManager.analytics.TrackEvent(eEvent.options_sound, new Dictionary<string, string>
                            {
                                {"mode", "on"}
                            }, false);
                            ReInitButtons();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the visible sound-off button. It turns sound back on and restores the ambient
        /// that was muted or destroyed when sound was turned off.
        /// </summary>
        void OnBtn_SoundOff_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled && !UserSaveData.IsSoundEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsSoundEnabled = true;

                            if (CGame.gameMode != null)
							{
								// No in-game ambient exists yet, so one is started. The coroutine
								// runs on CGame.Instance, which ties it to that object's lifetime
								// rather than to this popup.
								if (CGame.gameMode.Audio_Ambient == null)
								{
									CGame.Instance.StartCoroutine(CGame.gameMode.PlaySoundAmbientOnOptions());
								}
								else
								{
    	                            CGame.gameMode.MuteAmbient(false);
								}
                            }
                            else if (CGame.Instance != null)
                            {
                                CGame.Instance.PlaySoundMenuAmbient();
                            }

                            PluginManager.analytics.TrackEvent(eEvent.options_sound, new Dictionary<string, string>
                            {
                                {"mode", "off"}
                            }, false);
                            ReInitButtons();
                        }
                    }

                    break;

            }
        }
        /// <summary>
        /// Turns voice off. Only the saved flag and the visible pair change here; no audio call is
        /// made.
        /// </summary>
        void OnBtn_VoiceOn_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled && UserSaveData.IsVoiceEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsVoiceEnabled = false;

                            PluginManager.analytics.TrackEvent(eEvent.options_voice, new Dictionary<string, string>
                            {
                                {"mode", "on"}
                            }, false);
                            ReInitButtons();
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Turns voice back on. With sound enabled and a game mode present, the in-game ambient is
        /// unmuted; otherwise the menu ambient is played if CGame.Instance exists.
        /// </summary>
        void OnBtn_VoiceOff_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled && !UserSaveData.IsVoiceEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsVoiceEnabled = true;

                            if (UserSaveData.IsSoundEnabled && CGame.gameMode != null)
                            {
								CGame.gameMode.MuteAmbient(false);
                            }
                            else if (CGame.Instance != null)
                            {
                                CGame.Instance.PlaySoundMenuAmbient();
                            }

                            PluginManager.analytics.TrackEvent(eEvent.options_voice, new Dictionary<string, string>
                            {
                                {"mode", "off"}
                            }, false);
                            ReInitButtons();
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Clears the saved notification flag and swaps the visible button. The handler below does
        /// the reverse.
        /// </summary>
        void OnBtn_NotificationOn_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled && UserSaveData.IsNotificationEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsNotificationEnabled = false;
                            
                            ReInitButtons();
                        }
                    }
                    break;

            }
        }

        void OnBtn_NotificationOff_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled && !UserSaveData.IsNotificationEnabled)
                        {
                            SoundManager.PlayButtonTapSound();
                            UserSaveData.IsNotificationEnabled = true;
                            
                            ReInitButtons();
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Plays the tap animation, then checks for internet. Without it, the reachability warning
        /// is shown and no restore starts; with it, IAPManager.RestorePurchase is called.
        /// </summary>
        void OnBtn_RestorePurchases_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				{
					if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                    if (_inputEnabled)
                    {
                        SoundManager.PlayButtonTapSound();
                        btn_restore_purchases.animation.Play("ButtonTapped");
                        
                        if (!CGame.Instance.IsInternetReachable())
                        {
                            CGame.popupLayer.ShowInternetReachWarning();
                            return;
                        }
                        
						IAPManager.RestorePurchase();
                    }
                }
                break;
            }
        }
        /// <summary>
        /// Steps the control scheme to the next enum value, applies that scheme's drag settings to
        /// the running level, and reports the new scheme to analytics.
        /// </summary>
        private void OnBtn_Control_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled)
                        {
                            SoundManager.PlayButtonTapSound();

                            UserSaveData.NeedControlChange = true;
                            UserSaveData.Control = UserSaveData.Control + 1;

                            // Reaching MAX wraps the cycle back to tilt_floor, so this handler
                            // never stores MAX.
                            if (UserSaveData.Control == UserSaveData.eControl.MAX)
                            {
                                UserSaveData.Control = UserSaveData.eControl.tilt_floor;
                            }

                            // ReInitButtons restyles the labels, and SetControls shows the
                            // indicator for the new scheme.
                            ReInitButtons();
                            SetControls();

							string str = string.Empty;
							
							// Tilt schemes get moving-element drag 0 and a drag range of 2 to 5;
							// touch schemes get drag 1 and a range of 2 to 9. The level changes
							// only when a game mode exists, but str is set in every listed case
							// for analytics.
							switch(UserSaveData.Control)
							{
								case UserSaveData.eControl.tilt_ceil: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(0.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 5.0f); } str = "ceil"; break;
								case UserSaveData.eControl.tilt_floor: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(0.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 5.0f); } str = "floor"; break;
								case UserSaveData.eControl.tilt_natural: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(0.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 5.0f); } str = "natural"; break;
								case UserSaveData.eControl.tilt_wall: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(0.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 5.0f); } str = "wall"; break;
								case UserSaveData.eControl.touch: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(1.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 9.0f); } str = "touch"; break;
								case UserSaveData.eControl.touch_d: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(1.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 9.0f); } str = "touch_d"; break;
								case UserSaveData.eControl.touch_j: if (CGame.gameMode != null) { CGame.gameMode.Level.SetMovingElementDrag(1.0f); CGame.gameMode.Level.SetMinMaxDrag(2.0f, 9.0f); } str = "touch_j"; break;
							}



                            PluginManager.analytics.TrackEvent(eEvent.options_control_dratanex, new Dictionary<string, string>
                            {
                                {"mode", str}
                            }, false);
                        }
                    }
                    break;
            }
        }






        /// <summary>
        /// Stores the slider position as GyroSensitivity before closing. A slider value of 0.5 is
        /// saved as 0.5 * 1.15 + 0.15 = 0.725, and values of 0 and 1 give 0.15 and 1.3.
        /// </summary>
        void OnBtn_Back_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
                    {
                        if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                        if (_inputEnabled)
                        {
                            SoundManager.PlayButtonTapSound();

                            PlayerPrefs.SetFloat("GyroSensitivity", sl_gyroscope.Value * 1.15f + 0.15f);

                            StartCoroutine(OnClose());
                        }
                    }
                    break;

            }
        }


		/// <summary>
		/// Disables input first so no button reacts while the popup hides. After a short delay and
		/// the hide sound, it waits for PlayHideAnim, then asks the popup layer to close this GUI
		/// and re-enable the pause GUI's input.
		/// </summary>
		IEnumerator OnClose() 
		{
			_inputEnabled = false;
			
			yield return new WaitForSeconds(0.1f);	
			
			SoundManager.PlayHidePopupSound();
			yield return StartCoroutine(PlayHideAnim());
			
			CGame.popupLayer.CloseOptionsGUI();
			CGame.popupLayer.PauseGUI_SetInputEnabled();
		}
		
		/// <summary>
		/// Opens the About popup through the popup layer.
		/// </summary>
		void OnBtn_About_Input(ref POINTER_INFO ptr)
		{
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				{
					if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                    if (_inputEnabled)
                    {
                        SoundManager.PlayButtonTapSound();
                        CGame.popupLayer.ShowAboutGUI();
                    }
                }
                break;
			}
		}
		
		/// <summary>
		/// ChangeLanguage runs before the analytics call, so the event records the id of the newly
		/// selected language.
		/// </summary>
		void OnBtn_Language_Input(ref POINTER_INFO ptr)
		{
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				{
					if (!(ptr.targetObj as UIButton).IsReleaseEnabled) return;

                    if (_inputEnabled)
                    {
                        SoundManager.PlayButtonTapSound();
                        ChangeLanguage();

                        PluginManager.analytics.TrackEvent(eEvent.options_new_language, new Dictionary<string, string>
                    {
                        {"language", Localization.Instance.CurrentLanguageId.ToString() }
                    }, false);
                    }
                }
                break;
			}
		}
		
		void OnGyroscopeSliderChanged(IUIObject obj)
		{
		}

	}
}
