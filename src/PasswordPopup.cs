/*
 * Asks for the editor password, remembers it in PlayerPrefs under "savedpass", and hands control
 * back through optional submit or cancel callbacks. Start fills the field with any saved password.
 * OK sets LevelEditorLogic.instance.password, which the level list uses to filter levels.
 */
using UnityEngine;
using ZenraTra;

public class PasswordPopup : MonoBehaviour
{
    public UITextField field_pwd;
    public UIButton btn_OK;
    public UIButton btn_Back;
    public UIButton btn_Forget;

    public delegate void OnSubmitDelegate();
    public delegate void OnCancelDelegate();

    /// <summary>
    /// Both callbacks stay null until set, and each call site checks for null before invoking.
    /// </summary>
    private OnSubmitDelegate OnSubmit;
    private OnCancelDelegate OnCancel;

    void Start()
    {
        btn_OK.SetInputDelegate(OnBtn_OK_Input);
        btn_Back.SetInputDelegate(OnBtn_Back_Input);
        btn_Forget.SetInputDelegate(OnBtn_Forget_Input);

        string pwd = PlayerPrefs.GetString("savedpass", string.Empty);
        if (pwd != string.Empty)
            field_pwd.Text = pwd;
    }

    public void SetOnSubmitDelegate(OnSubmitDelegate onSubmit)
    {
        OnSubmit = onSubmit;
    }

    public void SetOnCancelDelegate(OnCancelDelegate onCancel)
    {
        OnCancel = onCancel;
    }

    private void OnBtn_OK_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                // An empty field is ignored and the popup stays open.
                if (field_pwd.Content == string.Empty)
                    return;
                PlayerPrefs.SetString("savedpass", field_pwd.Content);
                LevelEditorLogic.instance.password = field_pwd.Content;
                // The popup is hidden before OnSubmit runs, so the callback sees it already
                // closed.
                gameObject.SetActive(false);
                if(OnSubmit != null)
                    OnSubmit();
                break;
        }
    }

    private void OnBtn_Back_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                // Cancel closes the popup without saving anything or touching the editor password.
                gameObject.SetActive(false);
                if(OnCancel != null)
                    OnCancel();
                break;
        }
    }

    private void OnBtn_Forget_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;
              
                // Forget clears both the saved value and the field, but leaves
                // LevelEditorLogic.instance.password as it was.
                PlayerPrefs.SetString("savedpass", string.Empty);
                field_pwd.Text = string.Empty;
                break;
        }
    }
}
