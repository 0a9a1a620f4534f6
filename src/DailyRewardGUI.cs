/*
 * Runs a daily reward popup in which a closed treasure is tapped open, its reward is granted and
 * the popup is then dismissed. Init stores the reward and count, sets up the labels and buttons,
 * dims the background and starts the show animation, which ends by playing the closed treasure's
 * animation. Tapping the closed treasure runs OpenTreasure, which spawns two particle effects and
 * sets _actualT to zero. LateUpdate then cross-fades the two treasure buttons, grants the reward
 * through ShowReward and tears the effects down. Tapping the opened treasure plays the hide
 * animation, records the claim time and closes the popup.
 */
using UnityEngine;
using System.Collections;

public class DailyRewardGUI : GUIPopup {
    
    public GameObject go_anim_comp;
    public UIButton btn_treasure_closed;
    public UIButton btn_treasure_opened;
    public SpriteText lbl_title;
    public SpriteText lbl_count;
    public PackedSprite ps_cherry;
    public PackedSprite ps_timeslow;

    /// <summary>
    /// ShowReward treats any id other than slowtime as revive.
    /// </summary>
    private Item.eID rewardItemId = Item.eID.revive;
    private int itemCount;
    private ParticleSystem pas_anim2;
    private ParticleSystem pas_anim3;

    #region UIEvent Methods
    public void Init(Item.eID rewardItemId, int count) {
        this.rewardItemId = rewardItemId;
        this.itemCount = count;

        this.InitLabels();
        this.InitButtons();

        this.BlackGUIBehind();

        StartCoroutine(this.PlayShowAnim());
    }

    /// <summary>
    /// A negative value means no fade is running. OpenTreasure starts the fade by setting this to
    /// zero, and LateUpdate sets it back to -1 when the fade ends.
    /// </summary>
    private float _actualT = -1f;
    private float _changeTime = 0.5f;
    private Color _color = Color.white;
    void LateUpdate() {
        if (_actualT >= 0f) {
            // With _changeTime at 0.5 and _actualT at 0.25, the ratio is 0.5, so both buttons are
            // drawn at alpha 0.5.
            this.btn_treasure_opened.Color = new Color(_color.r, _color.g, _color.b, Mathf.Lerp(0f, 1f, _actualT / _changeTime));
            this.btn_treasure_closed.Color = new Color(_color.r, _color.g, _color.b, Mathf.Lerp(1f, 0f, _actualT / _changeTime));

            _actualT += Time.deltaTime;
            // Both alphas are restored to 1 before the closed button is hidden, so the buttons
            // start fully opaque if reused. Resetting _actualT to -1 afterwards makes the reward
            // grant run once per opening.
            if (_actualT >= _changeTime) {
                this.btn_treasure_opened.Color = new Color(_color.r, _color.g, _color.b, 1f);
                this.btn_treasure_closed.Color = new Color(_color.r, _color.g, _color.b, 1f);
                this.btn_treasure_closed.gameObject.SetActive(false);

                this.ShowReward();

                _actualT = -1f;

                if (pas_anim2 != null) {
                    pas_anim2.Stop();
                    // The delay lets particles already emitted finish after Stop. DestroyAnim
                    // checks for null in case the object was destroyed in the meantime.
                    StartCoroutine(DestroyAnim(pas_anim2));
                }

                if (pas_anim3 != null) {
                    pas_anim3.Stop();
                    StartCoroutine(DestroyAnim(pas_anim3));
                }
            }
        }
    }

    private IEnumerator DestroyAnim(ParticleSystem ps) {
        yield return new WaitForSeconds(3f);
        if (ps != null && ps.gameObject != null) {
            DestroyImmediate(ps.gameObject);
        }
    }

    private IEnumerator PlayShowAnim() {
        // All five elements are prepared up front. Only the frame and the closed treasure are
        // shown here; a reward sprite appears in ShowReward, and the opened button appears in
        // OpenTreasure.
        this.ComponentAnimation_Prepare(this.go_anim_comp.transform);
        this.ComponentAnimation_Prepare(this.ps_cherry.transform);
        this.ComponentAnimation_Prepare(this.ps_timeslow.transform);
        this.ComponentAnimation_Prepare(this.btn_treasure_closed.transform);
        this.ComponentAnimation_Prepare(this.btn_treasure_opened.transform);

		yield return new WaitForSeconds(0.2f);
		yield return this.StartCoroutine(this.ComponentAnimation_Show(this.go_anim_comp.transform, 0.2f));
		yield return this.StartCoroutine(this.ComponentAnimation_Show(this.btn_treasure_closed.transform, 0.1f));

        // After a two-second pause the treasure animation plays, and any leftover effects are
        // destroyed.
        yield return new WaitForSeconds(2f);
        this.btn_treasure_closed.animation.Play("TreasureAnim");
        this.InitEffects();
    }

    private IEnumerator PlayHideAnim() {
        yield return this.StartCoroutine(this.ComponentAnimation_Hide(this.btn_treasure_opened.transform, 0.1f));
        yield return this.StartCoroutine(this.ComponentAnimation_Hide(this.go_anim_comp.transform, 0.3f));
    }

    private void InitLabels() {
        this.lbl_title.SetText(Localization.Localize("DAILYREWARDGUI_title"));
        this.lbl_count.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        // The count stays empty until ShowReward fills it in.
        this.lbl_count.SetText(string.Empty);
    }

    private void InitButtons() {
        this.btn_treasure_closed.SetInputDelegate(this.OnBtn_TreasureClosed_Input);
        this.btn_treasure_opened.SetInputDelegate(this.OnBtn_TreasureOpened_Input);

        this.ps_cherry.gameObject.SetActive(false);
        this.ps_timeslow.gameObject.SetActive(false);
        this.btn_treasure_closed.gameObject.SetActive(true);
        // Only the closed treasure is active at first, so its handler is the first that can fire.
        this.btn_treasure_opened.gameObject.SetActive(false);
    }

    private void ShowReward() {
        if (rewardItemId == Item.eID.slowtime) {
            this.ps_timeslow.gameObject.SetActive(true);
            // Each call adds itemCount to the stored item count and records it, so the grant
            // depends on ShowReward running once.
            Item.GetItem(Item.eID.slowtime).Count += itemCount;
            RevRec.AddFreeItem(Item.eID.slowtime, itemCount);
            // A count of 3 shows "3x". A count of 1 or less shows nothing.
            this.lbl_count.SetText(itemCount > 1 ? itemCount + "x" : string.Empty);
            StartCoroutine(this.ComponentAnimation_Show(this.ps_timeslow.transform, 0.2f));
        } else {
            this.ps_cherry.gameObject.SetActive(true);
            Item.GetItem(Item.eID.revive).Count += itemCount;
            RevRec.AddFreeItem(Item.eID.revive, itemCount);
            this.lbl_count.SetText(itemCount > 1 ? itemCount + "x" : string.Empty);
            StartCoroutine(this.ComponentAnimation_Show(this.ps_cherry.transform, 0.2f));
        }
    }

    private void InitEffects() {
        if (this.pas_anim2 != null) {
            DestroyImmediate(this.pas_anim2.gameObject);
        }

        if (this.pas_anim3 != null) {
            DestroyImmediate(this.pas_anim3.gameObject);
        }
    }

    public IEnumerator OpenTreasure() {
        SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_NewFriend, 1, true);

        if (this.pas_anim2 != null) {
            DestroyImmediate(this.pas_anim2.gameObject);
        }

        // Any earlier instance is destroyed first, so at most one of each effect exists. The two
        // effects sit at local depths -50 and -80.
        this.pas_anim2 = Instantiate(Resources.Load<ParticleSystem>("MapGateGUI_anim2")) as ParticleSystem;
        this.pas_anim2.transform.parent = this.transform;
        this.pas_anim2.transform.localPosition = new Vector3(0f, 0f, -50f);
        this.pas_anim2.Play();

        if (this.pas_anim3 != null) {
            DestroyImmediate(this.pas_anim3.gameObject);
        }

        this.pas_anim3 = Instantiate(Resources.Load<ParticleSystem>("MapGateGUI_anim3")) as ParticleSystem;
        this.pas_anim3.transform.parent = this.transform;
        this.pas_anim3.transform.localPosition = new Vector3(0f, 0f, -80f);
        this.pas_anim3.Play();

        // Both buttons stay active during the fade; LateUpdate deactivates the closed one at its
        // end.
        this.btn_treasure_opened.gameObject.SetActive(true);
        this.btn_treasure_closed.gameObject.SetActive(true);

        this._actualT = 0f;
		yield return 0;
    }

    private void OnBtn_TreasureOpened_Input(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
        case POINTER_INFO.INPUT_EVENT.TAP:
        case POINTER_INFO.INPUT_EVENT.RELEASE:
            // Events are ignored while the button does not accept releases.
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled) {
                return;
            }
            this.StartCoroutine(this.OnTreasureOpened());
            break;
        }
    }

    private IEnumerator OnTreasureOpened() {
        SoundManager.PlayButtonTapSound();
        yield return new WaitForSeconds(0.1f);
        yield return this.StartCoroutine(PlayHideAnim());
        // The claim time is saved after the hide animation finishes and before the popup is
        // closed.
        UserSaveData.LastDailyRewardTime = System.DateTime.Now;
        CGame.popupLayer.CloseDailyRewardGUI();
    }

    private void OnBtn_TreasureClosed_Input(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
        case POINTER_INFO.INPUT_EVENT.TAP:
        case POINTER_INFO.INPUT_EVENT.RELEASE:
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled) {
                return;
            }
            this.StartCoroutine(this.OnTreasureClosed());
            break;
        }
    }

    private IEnumerator OnTreasureClosed() {
        SoundManager.PlayButtonTapSound();
        yield return new WaitForSeconds(0.1f);
        // OpenTreasure is started without waiting on it, so this coroutine ends immediately.
        this.StartCoroutine(OpenTreasure());
    }
    #endregion
}
