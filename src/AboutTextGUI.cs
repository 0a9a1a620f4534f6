/*
 * Displays one line of About text as a list item. Init stores the text and sets up the label. The
 * label sets its clip range, prefixes the text with a colour marker built from its own colour, and
 * sizes the item's PackedSprite from the rendered line count.
 */
using UnityEngine;

public class AboutTextGUI : MonoBehaviour
{

    //--------------------------------------------------------------------------------------------------------------------
    public SpriteText lbl_text;
    //--------------------------------------------------------------------------------------------------------------------

    private string _text;

    //--------------------------------------------------------------------------------------------------------------------

    public void Init(string text)
    {
        _text = text;

        InitLabels();
        InitButtons();
    }

    void InitLabels()
    {
        lbl_text.borderColor = new Color(0f, 0f, 0f);

        lbl_text.topClipPosition = new Vector3(0f, 250f, 0f);
        lbl_text.bottomClipPosition = new Vector3(0f, -190f, 0f);

        string typeColorMarker = "[#" + Util.ColorToHexString(lbl_text.Color) + "]";
        lbl_text.SetText(typeColorMarker + string.Empty + _text);
        // Height is 30 per rendered line, so three lines give 90; zero lines still give 30, so the
        // row keeps some height.
        if (lbl_text.GetNumberOfLines() > 0) {
            GetComponent<PackedSprite>().SetSize(0f, lbl_text.GetNumberOfLines() * 30);
        } else {
            GetComponent<PackedSprite>().SetSize(0f, 30);
        }

    }

    void InitButtons()
    {

    }

    //--------------------------------------------------------------------------------------------------------------------
}
