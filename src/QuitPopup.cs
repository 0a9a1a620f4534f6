using System.Collections;
using UnityEngine;

/// <summary>
/// Asks whether to quit the game: yes quits, no or back closes the popup.
/// </summary>
public class QuitPopup : GUIPopup
{
	public SpriteText lbl_text;
	public UIButton btn_yes;
	public SpriteText lbl_yes;
	public UIButton btn_no;
	public SpriteText lbl_no;
	
	public void Init()
	{
		lbl_text.SetText(Localization.Localize("QUIT_text"));
		lbl_yes.SetText(Localization.Localize("BUTTON_yes"));
		lbl_no.SetText(Localization.Localize("BUTTON_no"));
		
		btn_yes.SetInputDelegate(OnBtn_Yes_Input);
		btn_no.SetInputDelegate(OnBtn_No_Input);
		
		BlackGUIBehind();
		
		StartCoroutine(PlayShowAnim());
	}
	
	IEnumerator PlayShowAnim()
	{
		LayerGUI.ComponentAnimation_Prepare(lbl_text.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_yes.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_no.transform);
		
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_text.transform, 0.1f));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_yes.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_no.transform));
		
		InitBackButton(() => { StartCoroutine(OnClose()); });
	}
	
	IEnumerator OnClose()
	{
		// A second tap while the popup hides does nothing.
		if (!_inputEnabled)
			yield break;
		_inputEnabled = false;
		
		SoundManager.PlayHidePopupSound();
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_no.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_yes.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_text.transform));
		
		CGame.popupLayer.CloseQuitPopupGUI();
	}
	
	void OnBtn_Yes_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			
			if (_inputEnabled)
			{
				_inputEnabled = false;
				SoundManager.PlayButtonTapSound();
				Application.Quit();
			}
			break;
		}
	}
	
	void OnBtn_No_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();
			StartCoroutine(OnClose());
			break;
		}
	}
}
