using UnityEngine;

/// <summary>
/// Asks whether to quit the game: yes quits, no or back closes the popup.
/// </summary>
public class QuitPopup : PopupYesNo
{
	public void Init()
	{
		Init(Localization.Localize("QUIT_text"), Localization.Localize("BUTTON_yes"));
	}
	
	protected override void OnYes()
	{
		if (_inputEnabled)
		{
			_inputEnabled = false;
			SoundManager.PlayButtonTapSound();
			Application.Quit();
		}
	}
	
	protected override void Close()
	{
		CGame.popupLayer.CloseQuitPopupGUI();
	}
}
