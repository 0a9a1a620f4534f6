/*
 * Runs the save-me popup: a seven-second countdown that ends the game unless the player taps the
 * rescue button. Init stores the rescue and end-game callbacks, places the background and button
 * panel near a GUI position and starts the show animation. On the very first showing, that
 * animation also grants five revive items and opens the give-cherry popup. Update advances the
 * countdown only while no choose-save-me, IAP or give-cherry popup is open, and drives the timer
 * material and a looping ticking sound. The end-game button skips straight to the end, while the
 * rescue path plays a closing sweep before calling its callback.
 */
using UnityEngine;

namespace ZenraTra
{
    public class SaveMePopupGUI : GUIPopup
    {

        public GameObject go_szamlalo;
        public UIButton btn_rescue;
        public GameObject go_bgr;
        public UIButton btn_black;
        public SpriteText lbl_save_me;
        public SpriteText lbl_lose_life;
        public SpriteText lbl_item_count;

        public Material timerMat;
        public MeshRenderer background;

        /// <summary>
        /// Set by Init; OnRescue, OnEndGame and Update check each for null before calling it.
        /// </summary>
        System.Action _onRescue;
        System.Action _onEndGame;

        private Vector3 _posOnGUI;
        /// <summary>
        /// Set when the countdown fires, when a rescue with items starts, or through SetEnded;
        /// Update stops counting while it is true.
        /// </summary>
        private bool _isEnded;
        private bool _isPopupClosed;
        /// <summary>
        /// Stops a second tap from starting another rescue sweep while the first one runs.
        /// </summary>
        private bool _isRescuing;

        /// <summary>
        /// Freezes the countdown from outside without calling either callback.
        /// </summary>
        public void SetEnded()
        {
            _isEnded = true;
        }

        public void Init(
            Character c,
            System.Action onRescue,
            System.Action onEndGame,
            Vector3 posOnGUI)
        {
            _onRescue = onRescue;
            _onEndGame = onEndGame;
            _posOnGUI = posOnGUI;
            InitLabels();
            InitButtons();
            BlockGUIBehind();

            // Keeps the background's own depth and moves only its x and y onto the given position.
            var bg_pos = background.transform.position;
            background.transform.position = new Vector3(posOnGUI.x, posOnGUI.y, bg_pos.z);

            StartCoroutine(PlayShowAnim());
        }
        
        AudioSource audio_endcounter;

        /// <summary>
        /// When true, the counter is hidden in the show animation and rescue works with no revive
        /// items, adding one first.
        /// </summary>
        bool noIap;

        protected override void Update()
        {
            base.Update();

            // The countdown pauses while any of these popups is up, because _elapsedTime only
            // grows inside the guarded block below.
            bool isDialoguesOff = !CGame.popupLayer.HasChooseSaveMeGUI && !CGame.popupLayer.HasIAPScreen();

            _isPopupClosed = CGame.popupLayer.GetComponentInChildren<GiveCherryGUI>() == null;
            if (!_isEnded && isDialoguesOff && _isPopupClosed)
            {
                // Reaching 7 s ends the game once; _isEnded stops it firing again, though the rest
                // of the block still runs this frame.
                if (_elapsedTime >= 7.0f)
                {
                    _isEnded = true;
                    DestroyEndCounter();
                    if (_onEndGame != null)
                        _onEndGame();
                }
                _elapsedTime += Time.deltaTime;
                // Turns the timer texture at -2 per second and wraps from -0.28 back to 0.26, so
                // one sweep lasts 0.54 / 2 = 0.27 s.
                texRot += Time.deltaTime * -2.0f;
                if (texRot <= -0.28f)
                    texRot = 0.26f;
                timerMat.SetFloat(ShaderID._Angle, texRot);
                // Ticking starts after the first second, looped and parented to the popup, and is
                // created only while no handle is stored.
                if (_elapsedTime >= 1.0f)
                {
                    if (audio_endcounter == null)
                    {
                        audio_endcounter = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EndGameCounterTicking, 0, true);
                        if (audio_endcounter != null)
                            audio_endcounter.transform.parent = transform;
                    }
                }
                // The threshold falls from 1 at 1 s to 0 at 6 s; for example 3.5 s gives 1 - 2.5 /
                // 5 = 0.5.
                timerMat.SetFloat(ShaderID._Threshold, 1.0f - (_elapsedTime - 1.0f) / 5f);
            }
        }

        float texRot = 0f;
        float _elapsedTime = 0f;

        /// <summary>
        /// Sweeps the background UV from 1 to -0.2 over about one second, then shows the panel and
        /// the counter in turn, pulses the rescue button and, on the first showing only, grants the
        /// free revives.
        /// </summary>
        System.Collections.IEnumerator PlayShowAnim()
        {
            LayerGUI.ComponentAnimation_Prepare(go_bgr.transform);
            if (noIap)
            {
                go_szamlalo.gameObject.SetActive(false);
            }
            else
                LayerGUI.ComponentAnimation_Prepare(go_szamlalo.transform);
            // A property block sets the UV on this renderer without changing the shared material.
            MaterialPropertyBlock props = new MaterialPropertyBlock();
            float t = 0f;
            while (true)
            {
                props.SetFloat(ShaderID._UV, Mathf.Lerp(1f, -0.2f, Mathf.Clamp01(t)));
                if (background != null)
                    background.SetPropertyBlock(props);
                // The last pass draws with t clamped to 1 before breaking, so the sweep always
                // ends at exactly -0.2.
                if (t > 1f)
                    break;
                yield return null;
                t += Time.deltaTime;
            }
            if (go_bgr != null)
                yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_bgr.transform, 0.2f));
            if (go_szamlalo && noIap == false)
                yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_szamlalo.transform, 0.1f));

            if (btn_rescue != null)
                btn_rescue.animation.Play("ButtonPulseFast");
            // On the first showing, input stays off for the one-second wait; on later showings it
            // is already on.
            isInputEnabled = UserSaveData.IsCherryAdded;
            yield return new WaitForSeconds(1f);
            isInputEnabled = true;

            if (UserSaveData.IsCherryAdded == false)
            {
                if (btn_rescue != null)
                {
                    btn_rescue.animation.Stop();
                    btn_rescue.animation.Play("ButtonPulse");
                }
                // The flag is set together with the grant, so the five free revives are given at
                // most once; InitLabels then shows the new count.
                UserSaveData.IsCherryAdded = true;
                Item.GetItem(Item.eID.revive).Add(5);
                RevRec.AddFreeItem(Item.eID.revive, 5);
                CGame.popupLayer.ShowGiveCherryGUI();
                InitLabels();
            }
        }

        /// <summary>
        /// Hides the counter first, then the panel.
        /// </summary>
        System.Collections.IEnumerator PlayHideAnim()
        {
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_szamlalo.transform, 0.1f));
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_bgr.transform, 0.2f));
        }

        /// <summary>
        /// Refills every label from localization and the current revive count; it runs again after
        /// the grant and from Refresh.
        /// </summary>
        void InitLabels()
        {
            lbl_lose_life.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_save_me.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

            lbl_lose_life.SetText("[#FFFFFF]" + Localization.Localize("SAVEME_lose_life"));
            lbl_save_me.SetText("[#FFFFFF]" + Localization.Localize("SAVEME_save_me"));
            lbl_item_count.SetText(string.Empty + Item.GetItem(Item.eID.revive).Count);

            if (User.IsPremium)
                lbl_lose_life.gameObject.SetActive(false);
        }

        void InitButtons()
        {
            btn_rescue.SetInputDelegate(OnBtn_Rescue_Input);
            btn_black.SetInputDelegate(OnBtn_EndGame_Input);

            // A zero position leaves the panel in place; otherwise it moves 170 units diagonally
            // toward the origin by quadrant, so (300, 200) becomes (130, 30). An x or y of exactly
            // 0 matches no branch and keeps the position unchanged.
            if (_posOnGUI != Vector3.zero)
            {
                Vector3 newPos = _posOnGUI;
                if (_posOnGUI.x > 0 && _posOnGUI.y > 0)
                    newPos = _posOnGUI + new Vector3(-170, -170, 0);
                else if (_posOnGUI.x > 0 && _posOnGUI.y < 0)
                    newPos = _posOnGUI + new Vector3(-170, 170, 0);
                else if (_posOnGUI.x < 0 && _posOnGUI.y > 0)
                    newPos = _posOnGUI + new Vector3(170, -170, 0);
                else if (_posOnGUI.x < 0 && _posOnGUI.y < 0)
                    newPos = _posOnGUI + new Vector3(170, 170, 0);

                go_bgr.transform.position = new Vector3(newPos.x, newPos.y, go_bgr.transform.position.z);
            }
        }

        public void Refresh()
        {
            InitLabels();
        }

        bool isInputEnabled;

        /// <summary>
        /// Does nothing when no ticking sound exists.
        /// </summary>
        public void DestroyEndCounter()
        {
            if (audio_endcounter != null)
            {
                audio_endcounter.Stop();
                GameObject.Destroy(audio_endcounter.gameObject);
            }
        }

        public Vector3 GetCherryPos()
        {
            return btn_rescue.transform.position;
        }

        #region input delegates
        void OnBtn_EndGame_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    // Ignores the tap unless the button accepts releases and the input wait from
                    // PlayShowAnim is over.
                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;

                    if(!isInputEnabled)
                        return;

                    // Before the free revives are granted the tap does nothing; after that,
                    // setting the clock to 7 lets the next unblocked Update end the game.
                    if (UserSaveData.IsCherryAdded)
                    {
                        SoundManager.PlayButtonTapSound();
                        _elapsedTime = 7.0f;
                    }

                    break;
            }
        }
        /// <summary>
        /// Stops the ticking, waits 0.1 s, plays the hide sound and animation, then calls the
        /// end-game callback; with no callback it does nothing.
        /// </summary>
        System.Collections.IEnumerator OnEndGame()
        {
            if (_onEndGame != null)
            {
                DestroyEndCounter();
                yield return new WaitForSeconds(0.1f);
                SoundManager.PlayHidePopupSound();
                yield return StartCoroutine(PlayHideAnim());
                _onEndGame();
            }
        }

        void OnBtn_Rescue_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;
                    // The input checks happen inside OnRescue.
                    StartCoroutine(OnRescue());
                    break;
            }
        }
        public System.Collections.IEnumerator OnRescue()
        {
            // Needs input enabled, a rescue callback and no rescue already running; otherwise the
            // tap is ignored.
            if(isInputEnabled && _onRescue != null && !_isRescuing)
            {
                SoundManager.PlayButtonTapSound();
                DestroyEndCounter();
                // With no revive items and noIap false, the sweep is skipped and the rescue
                // callback runs at once.
                if (Item.GetItem(Item.eID.revive).Count > 0 || noIap)
                {
                    if (noIap)
                        Item.GetItem(Item.eID.revive).Add(1);
                    _isEnded = true;
                    _isRescuing = true;
                    btn_rescue.animation.Stop();
                    Vector3 cherryScale = btn_rescue.transform.localScale;

                    float t = 0f;
                    while (t <= 1f)
                    {
                        // t grows at 2 per second, so the UV sweep back to 1 and the shrink to
                        // zero scale last about half a second; Lerp clamps t past 1.
                        t += Time.deltaTime * 2.0f;
                        if (background != null)
                        {
                            background.renderer.material.SetFloat(ShaderID._UV, Mathf.Lerp(-0.2f, 1f, t));
                            btn_rescue.transform.localScale = Vector3.Lerp(cherryScale, Vector3.zero, t);
                        }
                        yield return null;
                    }
                    if (background != null)
                        background.renderer.material.SetFloat(ShaderID._UV, 1f);
                    yield return new WaitForSeconds(0.1f);
                }
                _onRescue();
            }
        }

        #endregion
    }
}
