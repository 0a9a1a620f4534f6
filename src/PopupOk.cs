/*
 * Shows a message with an OK button: Init sets the texts, hooks the button and starts the show
 * animation, which scales in the text and then the button. Closing hides the parts in reverse
 * order, calls the overridable Close, then runs the callback that OK was given.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A text with an OK button. OK closes the popup and then runs the callback; back only closes it.
/// </summary>
public class PopupOk : GUIPopup
{
	public SpriteText lbl_text;
	public UIButton btn_ok;
	public SpriteText lbl_ok;
	
	Action _onOk;
	
	public void Init(string text, Action onOk)
	{
		_onOk = onOk;
		
		lbl_text.SetText(text);
		lbl_ok.SetText(Localization.Localize("BUTTON_ok"));
		
		btn_ok.SetInputDelegate(OnBtn_Ok_Input);
		
		BlackGUIBehind();
		
		StartCoroutine(PlayShowAnim());
	}
	
	IEnumerator PlayShowAnim()
	{
		LayerGUI.ComponentAnimation_Prepare(lbl_text.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_ok.transform);
		
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_text.transform, 0.1f));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_ok.transform));
		
		// This runs only after both parts have scaled in, so back does nothing during the show
		// animation.
		InitBackButton(() => { StartCoroutine(OnClose(null)); });
	}
	
	IEnumerator OnClose(Action onClosed)
	{
		// A second tap while the popup hides does nothing.
		if (!_inputEnabled)
			yield break;
		_inputEnabled = false;
		
		SoundManager.PlayHidePopupSound();
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_ok.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_text.transform));
		
		// Subclasses close their own PopupLayer slot here; onClosed runs after it in the same
		// step.
		Close();
		
		if (onClosed != null)
			onClosed();
	}
	
	protected virtual void Close()
	{
		CGame.popupLayer.ClosePopupOkGUI();
	}
	
	void OnBtn_Ok_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();
			StartCoroutine(OnClose(_onOk));
			break;
		}
	}
}
