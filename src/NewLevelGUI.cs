/*
 * Lets the user pick one of four level sizes with radio buttons, then opens the LevelEditor scene.
 * Each radio callback records its number, 1 to 4, in chosen when its button turns on, and Start
 * turns the first one on. Create writes the matching grid size into the static
 * LevelEditorLogic.levelSize before the scene loads. Back hides this panel and shows the editor
 * menu.
 */
using UnityEngine;
using ZenraTra;

public class NewLevelGUI : MonoBehaviour
{
    public UIRadioBtn size1Rad;
    public UIRadioBtn size2Rad;
    public UIRadioBtn size3Rad;
    public UIRadioBtn size4Rad;

    public UIButton btn_back;
    public UIButton btn_create;

    /// <summary>
    /// Holds 0 until a radio callback fires. If it is still 0 at Create, no case in the switch
    /// matches and levelSize keeps its earlier value.
    /// </summary>
    private int chosen;

    void Start()
    {
        size1Rad.SetValueChangedDelegate(On_Size1Rad_Changed);
        size2Rad.SetValueChangedDelegate(On_Size2Rad_Changed);
        size3Rad.SetValueChangedDelegate(On_Size3Rad_Changed);
        size4Rad.SetValueChangedDelegate(On_Size4Rad_Changed);

        // Setting the first radio on is meant to trigger its callback, making size 1 the default
        // choice.
        size1Rad.Value = true;
        size2Rad.Value = false;
        size3Rad.Value = false;
        size4Rad.Value = false;

        btn_back.SetInputDelegate(OnBtn_Back_Input);
        btn_create.SetInputDelegate(OnBtn_Create_Input);
    }

    private void OnBtn_Back_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                // TAP and RELEASE both arrive here; a button whose release is disabled is ignored.
                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                gameObject.SetActive(false);
                LevelEditorLogic.instance.levelEditorMenu.gameObject.SetActive(true);

                break;
        }
    }

    private void OnBtn_Create_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:

                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;

                // Each step grows the grid by 6 by 4 and keeps a 3:2 ratio: 12x8, 18x12, 24x16 and
                // 30x20.
                switch (chosen)
                {
                    case 1:
                        // levelSize is static, so the value lives through the scene load below.
                        LevelEditorLogic.levelSize = new Vector2(12f, 8f);
                        break;
                    case 2:
                        LevelEditorLogic.levelSize = new Vector2(18f, 12f);
                        break;
                    case 3:
                        LevelEditorLogic.levelSize = new Vector2(24f, 16f);
                        break;
                    case 4:
                        LevelEditorLogic.levelSize = new Vector2(30f, 20f);
                        break;

                }
                // Loads the scene by name, so a scene named "LevelEditor" must be in the build.
                Application.LoadLevel("LevelEditor");

                break;
        }
    }

    private void On_Size1Rad_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        // Only the button turning on records its size, so the matching turn-off of another radio
        // leaves chosen alone.
        if (btn.Value)
        {
            chosen = 1;
        }
    }

    private void On_Size2Rad_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            chosen = 2;
        }
    }

    private void On_Size3Rad_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            chosen = 3;
        }
    }

    private void On_Size4Rad_Changed(IUIObject uiobj)
    {
        var btn = (UIRadioBtn)uiobj;
        if (btn.Value)
        {
            chosen = 4;
        }
    }
}
