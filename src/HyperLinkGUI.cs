/*
 * Shows one tappable link row in the About list. Init stores the link and its display text, then
 * labels and sizes the button. The label shows the alias, prefixed with a colour marker taken from
 * its own colour, and the button's height follows the label's line count. A tap or release opens
 * the stored link through the platform, unless the button's release is disabled.
 */
using UnityEngine;

public class HyperLinkGUI : MonoBehaviour
{

    //--------------------------------------------------------------------------------------------------------------------
    public UIButton btn_link;
    public SpriteText lbl_text;
    //--------------------------------------------------------------------------------------------------------------------

    private string _link;
    private string _alias;

    //--------------------------------------------------------------------------------------------------------------------

    public void Init(string link, string alias)
    {
        _link = link;
        _alias = alias;

        InitLabels();
        InitButtons();
    }

    void InitLabels()
    {
        lbl_text.borderColor = new Color(0f, 0f, 0f);

        lbl_text.topClipPosition = new Vector3(0f, 250f, 0f);
        lbl_text.bottomClipPosition = new Vector3(0f, -190f, 0f);

        string typeColorMarker = "[#" + Util.ColorToHexString(lbl_text.Color) + "]";
        lbl_text.SetText(typeColorMarker + string.Empty + _alias);
        // Height is 50 per rendered line, so two lines give 100; zero lines still give 50, and the
        // width stays unchanged.
        if (lbl_text.GetNumberOfLines() > 0)
        {
            btn_link.SetSize(btn_link.width, lbl_text.GetNumberOfLines() * 50);
        }
        else
        {
            btn_link.SetSize(btn_link.width, 50f);
        }

    }

    void InitButtons()
    {
        btn_link.SetInputDelegate(OnBtn_Link_Input);
    }

    //--------------------------------------------------------------------------------------------------------------------

    void OnBtn_Link_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                {
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled)
                    {
                        break;
                    }

                    // Opens the stored link, not the alias shown on the label.
                    Application.OpenURL(_link);

                    break;
                }
        }
    }

    //--------------------------------------------------------------------------------------------------------------------
}
