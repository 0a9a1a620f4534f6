/*
 * Sets up the loading popup with localized text in the shared border colour and a background sized
 * just past the screen, one unit wider and ten taller.
 */
using UnityEngine;

namespace ZenraTra
{
    public class LoadingGUI : GUIPopup
    {
        public PackedSprite ps_bgr;
        public SpriteText lbl_text;

        public void Init()
        {
            lbl_text.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

            lbl_text.SetText(Localization.Localize("GENERAL_loading"));
            ps_bgr.SetSize(GfxSettings.Instance().GetScreenWidth() + 1, GfxSettings.Instance().GetScreenHeight() + 10);
        }
    }
}
