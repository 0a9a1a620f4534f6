/*
 * Base for two-button question popups: Init sets the texts, hooks both buttons and animates the
 * text, yes and no in turn, setting up back only once all three have shown. OnClose uses
 * _inputEnabled to ignore repeated taps, hides the parts in reverse order and then calls the
 * subclass's Close. Subclasses supply the yes label, OnYes and Close.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A question with two buttons. Yes runs OnYes; no or back closes the popup.
/// </summary>
public abstract class PopupYesNo : GUIPopup
{
	public SpriteText lbl_text;
	public UIButton btn_yes;
	public SpriteText lbl_yes;
	public UIButton btn_no;
	public SpriteText lbl_no;
	
	protected void Init(string text, string yes)
	{
		lbl_text.SetText(text);
		lbl_yes.SetText(yes);
		// Only the no label is localized here; the yes text comes from the subclass.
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
	
	/// <summary>
	/// Protected so a subclass's OnYes can close through it too; ChooseSaveMe does, reading
	/// _inputEnabled first.
	/// </summary>
	protected IEnumerator OnClose()
	{
		// A second tap while the popup hides does nothing.
		if (!_inputEnabled)
			yield break;
		_inputEnabled = false;
		
		SoundManager.PlayHidePopupSound();
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_no.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_yes.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_text.transform));
		
		Close();
	}
	
	protected abstract void Close();
	
	/// <summary>Runs on a tap of the yes button.</summary>
	protected abstract void OnYes();
	
	void OnBtn_Yes_Input(ref POINTER_INFO ptr)
	{
		OnButton(ref ptr, OnYes);
	}
	
	void OnBtn_No_Input(ref POINTER_INFO ptr)
	{
		// No plays the tap sound itself, while for yes OnYes decides on the sound and on closing.
		OnButton(ref ptr, () => { SoundManager.PlayButtonTapSound(); StartCoroutine(OnClose()); });
	}
	
	void OnButton(ref POINTER_INFO ptr, System.Action action)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			
			action();
			break;
		}
	}
}
