/*
 * Runs a popup that shows a localized message and an accept button, animating both in and out
 * through the LayerGUI helpers. Init sets the labels, the button's input handler, the dark
 * backdrop and full sprite UVs, and then starts the show animation. The back button is bound only
 * after the show animation finishes. Both the back button and the OK button lead to OnClose.
 * OnClose plays the hide sound and animation, then asks the popup layer to close this window.
 */
using System.Collections;
using UnityEngine;

public class GiveCherryGUI : GUIPopup
{
    public GameObject go_anim_comps;
    public SpriteText lbl_text;
    public UIButton btn_ok;
    public PackedSprite ps_middle;
    public SpriteText lbl_accept;

    public void Init()
    {
        this.InitLabels();
        this.InitButtons();
        this.BlackGUIBehind();
        this.ps_middle.SetUVs(new Rect(0f, 0f, 1f, 1f));
        base.StartCoroutine(this.PlayShowAnim());
    }

    private IEnumerator PlayHideAnim()
    {
        // The button hides first, then the remaining components, each waiting for the previous one
        // to finish.
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_ok.transform, 0.1f));
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.go_anim_comps.transform, 0.3f));
    }

    private IEnumerator PlayShowAnim()
    {
        // Both transforms are prepared before the 0.2 second delay, so the show animations begin
        // from that prepared state.
        LayerGUI.ComponentAnimation_Prepare(this.go_anim_comps.transform);
        LayerGUI.ComponentAnimation_Prepare(this.btn_ok.transform);
        yield return new WaitForSeconds(0.2f);
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.go_anim_comps.transform, 0.2f));
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.btn_ok.transform, 0f));
        // Binding back only after the show finishes keeps a close from starting while the popup is
        // still animating in.
        base.InitBackButton(delegate {
            base.StartCoroutine(this.OnClose());
        });
    }

    private IEnumerator OnClose()
    {
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlayHidePopupSound();
        yield return base.StartCoroutine(this.PlayHideAnim());
        // The popup layer is asked to close only after the hide animation has completed.
        CGame.popupLayer.CloseGiveCherryGUI();
        yield break;
    }

    private void InitButtons()
    {
        this.btn_ok.SetInputDelegate(new EZInputDelegate(this.OnBtn_Ok_Input));
    }

    private void InitLabels()
    {
        this.lbl_text.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        this.lbl_accept.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        this.lbl_text.SetText("[#FFFFFF]" + Localization.Localize("GIVECHERRY_text"));
        this.lbl_accept.SetText(Localization.Localize("BUTTON_accept"));
    }

    private void OnBtn_Ok_Input(ref POINTER_INFO ptr)
    {
        POINTER_INFO.INPUT_EVENT evt = ptr.evt;
        // Either a tap or a release closes the popup, unless the button reports that release is
        // not enabled.
        if ((evt == POINTER_INFO.INPUT_EVENT.TAP) || (evt == POINTER_INFO.INPUT_EVENT.RELEASE))
        {
            if (!((UIButton) ptr.targetObj).IsReleaseEnabled)
            {
                return;
            }
            SoundManager.PlayButtonTapSound();
            base.StartCoroutine(this.OnClose());
        }
    }
}
