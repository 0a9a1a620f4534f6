/*
 * Shows the progress of a level save. OnEnable resets it to the saving state with Dismiss hidden.
 * OnSaveFinished swaps in the success or error view and reveals Dismiss. Dismiss hides the popup
 * and gives input back to the editor.
 */
using UnityEngine;
using ZenraTra;

public class SavingPopup : MonoBehaviour
{
    public GameObject saving;
    public GameObject success;
    public GameObject error;

    public UIButton dismiss;

    public SpriteText lbl_ID;

    void Start()
    {
        dismiss.SetInputDelegate(OnBtn_Dismiss_Input);
    }

    void OnEnable()
    {
        saving.SetActive(true);
        success.SetActive(false);
        error.SetActive(false);
        dismiss.gameObject.SetActive(false);
    }

    public void OnSaveFinished(bool success, int levelID)
    {
        saving.SetActive(false);

        if (success)
        { 
            // Records the id returned by the save on the loaded level and shows it in the label.
            LevelEditorLogic.instance.loadedLevel.id = levelID;
            lbl_ID.Text = "Lvl ID: " + levelID;
            this.success.SetActive(true);
        }
        else
        {
            error.SetActive(true);
        }

        // Dismiss appears only once a result is known, so the popup cannot be closed mid-save.
        dismiss.gameObject.SetActive(true);
    }        

    private void OnBtn_Dismiss_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                gameObject.SetActive(false);
                // Hides inputEater and clears isMenu so the editor takes input again.
                LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
                LevelEditorLogic.instance.isMenu = false;
                break;
        }
    }
}
