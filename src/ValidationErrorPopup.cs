/*
 * Shows a message set through SetErrorMessage. On dismiss it hides itself, clears
 * LevelEditorLogic.isMenu and hides inputEater, handing input back to the editor.
 */
using UnityEngine;
using ZenraTra;

public class ValidationErrorPopup : MonoBehaviour
{
    public UIButton dismiss;
    public SpriteText lbl_message;

    void Start()
    {
        dismiss.SetInputDelegate(OnBtn_Dismiss_Input);
    }

    public void SetErrorMessage(string msg)
    {
        lbl_message.Text = msg;
    }

    private void OnBtn_Dismiss_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                // TAP and RELEASE both arrive here; a button whose release is disabled is ignored.
                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                gameObject.SetActive(false);
                LevelEditorLogic.instance.isMenu = false;
                LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
                break;
        }
    }
}
