/*
 * Shows a localized loading label over a background sized slightly beyond the screen.
 */
using UnityEngine;

public class LoadingGUI : GUIPopup {
  public PackedSprite ps_bgr;
  public SpriteText lbl_text;

  public void Init()
  {
    lbl_text.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
    lbl_text.SetText(Localization.Localize("GENERAL_loading"));

    ps_bgr.SetSize(GfxSettings.Instance().GetScreenWidth() + 1, GfxSettings.Instance().GetScreenHeight() + 10);
  }
}
