/*
 * Plays the level-failed scene, takes a life and offers menu and restart. Init sets the labels,
 * the button delegates and the lives widget, positions the widget and starts PlayShowAnim.
 * PlayShowAnim waits up to 4.5 s or until a tap, takes the life, then either leaves for the menu
 * or shows the buttons. FixedUpdate moves both actors through corner states, and OnSceneCollide
 * starts OnDrataNexEaten when they touch. _lifeDecreased lets DecreaseLife take effect once even
 * though both coroutines call it, and _isButtonPushed lets only one of menu, restart or back take
 * effect.
 */
using UnityEngine;
using System.Collections;

namespace ZenraTra
{
    /// <summary>
    /// Fail scene: the ghost starts 300 units behind dratanex, catches and eats it, a life is taken,
    /// and menu and restart buttons appear.
    /// </summary>
    public class LevelFailedTextGUI : GUIPopup
    {
        public GameObject go_anim_comps;
        public SpriteText lbl_text;
        public SpriteText lbl_tap_anywhere;
        public Transform dratanex;
        public Transform ghost;
        public PackedSprite tiled1;
        public PackedSprite tiled2;
        public PackedSprite anim_bgr;

        public UIButton btn_menu;
        public UIButton btn_restart;

        /// <summary>
        /// Prefab that InitMapLifesGUI instantiates; mapLifesGUI holds the live copy, or null when
        /// none is shown.
        /// </summary>
        public MapLifesGUI p_MapLifesGUI;
        MapLifesGUI mapLifesGUI;

        int dratanexState = 0;
        int ghostState = 0;

        float DRATANEX_SPEED = 360f;
        float GHOST_SPEED = 420f;

        Results _results;
        /// <summary>
        /// Set by the first press in Update. It cuts PlayShowAnim's wait short and changes where
        /// the life-break animation starts.
        /// </summary>
        bool _isTapped = false;
        /// <summary>
        /// Guards DecreaseLife so the life is taken once, whichever of OnDrataNexEaten or
        /// PlayShowAnim gets there first.
        /// </summary>
        bool _lifeDecreased = false;
        /// <summary>
        /// Source returned when the failed sound plays. DestroyMusic stops it and clears this
        /// field, so later calls do nothing.
        /// </summary>
        AudioSource _audioFailed = null;
        bool amazonVersion = false;

        bool noIap = false;

        /// <summary>
        /// Scroll offset for anim_bgr, advanced in Update in the same way as in the completed
        /// scene.
        /// </summary>
        float bgr_anim_val = 0f;

        /// <summary>
        /// The ghost's random speed of 450 to 500 is always above dratanex's 360, so it always closes
        /// the 300-unit gap.
        /// </summary>
        void Start()
        {
            dratanex.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
            ghost.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
            dratanex.position = new Vector3(-(GfxSettings.Instance().GetScreenWidth() / 2f), dratanex.position.y, dratanex.position.z);
            ghost.position = new Vector3(-(GfxSettings.Instance().GetScreenWidth() / 2f) - 300, ghost.position.y, ghost.position.z);
            lbl_text.renderer.enabled = false;
            GHOST_SPEED = UnityEngine.Random.Range(450f, 500f);
        }

        public void Init(Results results)
        {
            _results = results;
            InitLabels();
            InitButtons();
            // InitMapLifesGUI runs before PositionThis, which moves the widget only if one exists.
            // The failed sound's source is kept so that leaving the screen can stop it.
            InitMapLifesGUI();
            BlackGUIBehind();
            PositionThis();

            StartCoroutine(PlayShowAnim());

            _audioFailed = SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_LevelFailed, 1);
        }

        /// <summary>
        /// Shared by the menu, restart and back paths: the first one to set it wins, and later
        /// presses do nothing.
        /// </summary>
        bool _isButtonPushed = false;

        void InitButtons()
        {
            btn_menu.SetInputDelegate(OnBtn_Menu_Input);
            btn_restart.SetInputDelegate(OnBtn_Restart_Input);
        }

        void InitMapLifesGUI()
        {
            // The widget is shown only for non-premium users while noIap is false; otherwise any
            // existing copy is destroyed.
            if (!User.IsPremium && !noIap)
            {
                mapLifesGUI = Instantiate(p_MapLifesGUI) as MapLifesGUI;
                mapLifesGUI.transform.parent = transform;
                mapLifesGUI.Init();
            }
            else
            {
                if (mapLifesGUI != null)
                {
                    Destroy(mapLifesGUI.gameObject);
                    mapLifesGUI = null;
                }
            }
        }

        void PositionThis()
        {
            // Places the widget relative to the corner at (+half width, +half height). With a 960
            // by 640 screen it lands at (395, 255, -50).
            float sw = GfxSettings.Instance().GetScreenWidth() / 2f;
            float sh = GfxSettings.Instance().GetScreenHeight() / 2f;
            if (mapLifesGUI != null)
            {
                mapLifesGUI.transform.localPosition = new Vector3(sw - 85f, sh - 45 - 20, -50f);
            }
        }

        IEnumerator PlayShowAnim()
        {
            // The buttons are prepared for their show animation now and revealed only at the end
            // of the sequence.
            LayerGUI.ComponentAnimation_Prepare(btn_menu.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_restart.transform);
            
            go_anim_comps.animation.Play("ShowAnimTop");

            // Elapsed time is summed from the real-time clock and polled every 0.05 s; a tap ends
            // the wait early.
            float lastTime = Time.realtimeSinceStartup;
            float animTime = 0f;
            while (animTime < 4.5f)
            {
                animTime += Time.realtimeSinceStartup - lastTime;
                lastTime = Time.realtimeSinceStartup;
                yield return new WaitForSeconds(0.05f);

                if (_isTapped)
                {
                    break;
                }
            }

            lbl_tap_anywhere.gameObject.SetActive(false);

            // Takes the life here if OnDrataNexEaten has not already done so; otherwise
            // _lifeDecreased makes this call do nothing.
            yield return StartCoroutine(DecreaseLife());

            yield return new WaitForSeconds(0.2f);

            // When the results ask to end, the buttons are skipped and the screen goes straight to
            // the map menu.
            if (_results.IsNeedToEndForce)
            {
                OnMenuButton();
            }
            else
            {
                // The two buttons appear one after the other, and only then does the back button
                // become active, leading to the menu.
                yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_menu.transform, 0.1f));
                yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_restart.transform, 0.1f));

                InitBackButton(() =>
                    {
                        OnMenuButton();
                    });
            }
        }

        void InitLabels()
        {
            lbl_text.borderColor = new Color(1f,1f,0.99f);
            lbl_tap_anywhere.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

            lbl_text.SetText(Localization.Localize("LEVELFAILED_failed_text"));
            lbl_tap_anywhere.SetText(Localization.Localize("LEVELCOMPLETED_tap_anywhere"));
        }

        IEnumerator DecreaseLife()
        {
            // Nothing happens if the life was already taken, if the results say not to take one,
            // if the user is premium, or if noIap or amazonVersion is set.
            if (!_lifeDecreased && _results.Decreaselife && !User.IsPremium && !noIap && !amazonVersion)
            {
                _lifeDecreased = true;
                User.DecreaseLife();
                // After a tap, the break animation starts at the fixed point (0, 100), just in
                // front of the ghost's depth. Otherwise it starts 100 units above the ghost.
                if (_isTapped)
                {
                    yield return StartCoroutine(mapLifesGUI.PlayBreakAnim(new Vector3(0f, 100f, ghost.transform.position.z - 1f)));
                }
                else
                {
                    yield return StartCoroutine(mapLifesGUI.PlayBreakAnim((ghost.transform.position + (Vector3.up * 100f))));
                }
            }
        }

        void DestroyMusic()
        {
            // The null check makes repeat calls do nothing: menu and restart both call this, and
            // the reference is cleared at the end.
            if (_audioFailed != null)
            {
                _audioFailed.Stop();
                SoundManager.Instance.Stop(SoundManager.eSoundClip.GUI_LevelFailed);
                if(_audioFailed != null && _audioFailed.gameObject != null)
                    Destroy(_audioFailed.gameObject);
                _audioFailed = null;
            }
        }

        protected override void Update()
        {
            base.Update();
            bgr_anim_val += Time.deltaTime * 2f;
            anim_bgr.renderer.material.mainTextureOffset = new Vector2(bgr_anim_val % 1f, 0f);
            // Only the first press counts. It hides the tap prompt and sets _isTapped for
            // PlayShowAnim and DecreaseLife.
            if (!_isTapped && Input.GetMouseButtonDown(0))
            {
                _isTapped = true;
                lbl_tap_anywhere.gameObject.SetActive(false);
                SoundManager.PlayButtonTapSound();
            }
        }

        void FixedUpdate()
        {
            if (dratanex != null)
            {
                switch (dratanexState)
                {
                    case 0:
                        {
                            dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                            dratanexState = 1;
                        } break;
                    case 1:
                        {
                            if (dratanex.position.x > -280)
                            {
                                // Dratanex is snapped to each corner, as in the completed scene,
                                // but it is not rotated here.
                                dratanex.transform.position = new Vector3(-280, dratanex.transform.position.y, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
                                dratanexState = 2;
                            }
                        } break;
                    case 2:
                        {
                            if (dratanex.position.y < 0f)
                            {
                                dratanex.transform.position = new Vector3(dratanex.transform.position.x, 0f, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                                dratanexState = 3;
                            }
                        } break;
                    case 3:
                        {
                            if (dratanex.position.x > 270f)
                            {
                                dratanex.transform.position = new Vector3(270f, dratanex.transform.position.y, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
                                dratanexState = 4;
                            }
                        } break;
                    case 4:
                        {
                            if (dratanex.position.y < -90f)
                            {
                                dratanex.transform.position = new Vector3(dratanex.transform.position.x, -90f, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                                dratanexState = 5;
                            }
                        } break;
                }
            }

            if (ghost != null)
            {
                switch (ghostState)
                {
                    case 0:
                        {
                            // Sprite state 2 is used while the ghost moves right and state 0 while
                            // it moves down. The ghost is not snapped to corners.
                            ghost.rigidbody.velocity = Vector3.right * GHOST_SPEED;
                            ghost.GetComponent<PackedSprite>().SetState(2);
                            ghostState = 1;
                        } break;
                    case 1:
                        {
                            if (ghost.position.x > -280)
                            {
                                ghost.rigidbody.velocity = Vector3.down * GHOST_SPEED;
                                ghost.GetComponent<PackedSprite>().SetState(0);
                                ghostState = 2;
                            }
                        } break;
                    case 2:
                        {
                            if (ghost.position.y < 0f)
                            {
                                ghost.rigidbody.velocity = Vector3.right * GHOST_SPEED;
                                ghost.GetComponent<PackedSprite>().SetState(2);
                                ghostState = 3;
                            }
                        } break;
                    case 3:
                        {
                            if (ghost.position.x > 270f)
                            {
                                ghost.rigidbody.velocity = Vector3.down * GHOST_SPEED;
                                ghost.GetComponent<PackedSprite>().SetState(0);
                                ghostState = 4;
                            }
                        } break;
                    case 4:
                        {
                            if (ghost.position.y < -90f)
                            {
                                ghost.rigidbody.velocity = Vector3.right * GHOST_SPEED;
                                ghost.GetComponent<PackedSprite>().SetState(2);
                                ghostState = 5;
                            }
                        } break;
                }
            }
        }

        void OnSceneCollide(GameObject self, GameObject other)
        {
            // Contacts with objects that have no LevelCompletedTextGUI_ch are ignored, and only
            // reports from the dratanex side act, so each hit is handled once.
            if (other.GetComponent<LevelCompletedTextGUI_ch>() == null)
            {
                return;
            }

            var type1 = self.GetComponent<LevelCompletedTextGUI_ch>().type;
            var type2 = other.GetComponent<LevelCompletedTextGUI_ch>().type;
            if (type1 == LevelCompletedTextGUI_ch.eType.dratanex)
            {
                if (type2 == LevelCompletedTextGUI_ch.eType.ghost)
                {
                    StartCoroutine(OnDrataNexEaten());
                }

                if (type2 == LevelCompletedTextGUI_ch.eType.pellet)
                {
                    SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPellet, 1, true);

                    Destroy(other);
                }
            }

        }

        /// <summary>
        /// Stops both actors, takes the life while dratanex's death sprite is shown, blinks the text,
        /// removes dratanex, and sends the ghost on at its saved velocity.
        /// </summary>
        IEnumerator OnDrataNexEaten()
        {
            // Only the ghost's velocity is saved, since dratanex is removed at the end.
            Vector3 vel = ghost.rigidbody.velocity;
            dratanex.rigidbody.velocity = Vector3.zero;
            ghost.rigidbody.velocity = Vector3.zero;
            dratanex.GetComponent<PackedSprite>().SetState(2);
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrataNexDie, 1);
            // Waiting here lets the life-break animation finish before the text blinks, and a
            // later call from PlayShowAnim takes no second life.
            yield return StartCoroutine(DecreaseLife());
            yield return new WaitForSeconds(0.3f);
            lbl_text.renderer.enabled = true;
            yield return new WaitForSeconds(0.1f);
            lbl_text.renderer.enabled = false;
            yield return new WaitForSeconds(0.1f);
            lbl_text.renderer.enabled = true;
            yield return new WaitForSeconds(0.1f);
            lbl_text.renderer.enabled = false;
            yield return new WaitForSeconds(0.1f);
            lbl_text.renderer.enabled = true;
            // Once dratanex is destroyed, the dratanex != null check in FixedUpdate is false, so
            // its state machine stops.
            Destroy(dratanex.gameObject);
            ghost.rigidbody.velocity = vel;
        }

        void OnBtn_Menu_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.TAP:
                    {
                        // Presses are ignored while the button's IsReleaseEnabled is false.
                        if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        {
                            break;
                        }
                        // The tap sound plays on every accepted press; OnMenuButton's guard stops
                        // repeated navigation.
                        SoundManager.PlayButtonTapSound();
                        OnMenuButton();
                    }
                    break;
            }
        }

        void OnMenuButton()
        {
            if (!_isButtonPushed)
            {
                _isButtonPushed = true;
                // Stops the failed sound before OnMenu switches screens.
                DestroyMusic();

                StartCoroutine(OnMenu());
            }
        }

        IEnumerator OnMenu()
        {
            // Allows only the two landscape orientations before returning to the map.
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            // Ends the game mode before closing this popup and opening the map menu.
            CGame.Instance.DestroyGameMode();

            CGame.popupLayer.CloseLevelFailedTextGUI();

            CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
            yield return 1;
        }

        void OnBtn_Restart_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                case POINTER_INFO.INPUT_EVENT.TAP:
                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                    {
                        break;
                    }
                    // Unlike on the menu path, the guard here comes before the tap sound, so
                    // repeated presses are silent.
                    if (!_isButtonPushed)
                    {
                        _isButtonPushed = true;
                        SoundManager.PlayButtonTapSound();

                        StartCoroutine(OnRestart());
                    }
                    break;
            }
        }

        IEnumerator OnRestart()
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            DestroyMusic();

            // The old game mode is destroyed and a new one is set up from the same level data
            // before the life check, so the new mode exists on every branch below.
            CGame.Instance.DestroyGameMode();

            CGame.popupLayer.CloseLevelFailedTextGUI();

            CGame.Instance.InitNewGameMode(_results.LevelSaveData);

            // A non-premium user with no lives left (and noIap false) gets the not-enough-lives
            // popup instead of playing.
            if (User.Lifes <= 0 && !User.IsPremium && !noIap)
            {
                CGame.popupLayer.ShowNotEnoughLifeGUI(_results.LevelSaveData);
            }
            else
            {
                int starCount = User.GetStarCountInLevel(_results.LevelSaveData.mapIndex);
                // With 1 or 2 stars on this level the start popup is shown; with any other count,
                // such as 0 or 3, the game starts straight away.
                if (starCount == 1 || starCount == 2)
                {
                    CGame.popupLayer.ShowStartGamePopupGUI(_results.LevelSaveData);
                }
                else
                {
                    yield return CGame.Instance.StartCoroutine(CGame.Instance.StartGameMode());
                }
            }
            yield return 1;
        }
    }
}
