/// <summary>
/// Shown when the player taps rescue with no cherry left: the shop button opens the shop, where
/// bought cherries rescue DrataNex; no or back closes this and the save-me countdown goes on.
/// </summary>
public class ChooseSaveMe : PopupYesNo
{
	bool openShop;
	
	public void Init()
	{
		Init(Localization.Localize("CHOOSESAVEME_text"), Localization.Localize("BUTTON_shop"));
	}
	
	protected override void OnYes()
	{
		SoundManager.PlayButtonTapSound();
		// The shop opens only if the popup was not already closing.
		openShop = _inputEnabled;
		StartCoroutine(OnClose());
	}
	
	protected override void Close()
	{
		CGame.popupLayer.CloseChooseSaveMeGUI();
		
		if (openShop)
			CGame.popupLayer.ShowIAPScreenGUI();
	}
}
