using System.Collections;
using UnityEngine;

/// <summary>
/// Shown when the player taps rescue with no cherry left: the shop button opens the shop, where
/// bought cherries rescue DrataNex; no or back closes this and the save-me countdown goes on.
/// </summary>
public class ChooseSaveMe : GUIPopup
{
	public SpriteText lbl_text;
	public UIButton btn_shop;
	public SpriteText lbl_shop;
	public UIButton btn_no;
	public SpriteText lbl_no;
	
	public void Init()
	{
		lbl_text.SetText(Localization.Localize("CHOOSESAVEME_text"));
		lbl_shop.SetText(Localization.Localize("BUTTON_shop"));
		lbl_no.SetText(Localization.Localize("BUTTON_no"));
		
		btn_shop.SetInputDelegate(OnBtn_Shop_Input);
		btn_no.SetInputDelegate(OnBtn_No_Input);
		
		BlackGUIBehind();
		
		StartCoroutine(PlayShowAnim());
	}
	
	IEnumerator PlayShowAnim()
	{
		LayerGUI.ComponentAnimation_Prepare(lbl_text.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_shop.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_no.transform);
		
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_text.transform, 0.1f));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_shop.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_no.transform));
		
		InitBackButton(() => { StartCoroutine(OnClose(false)); });
	}
	
	IEnumerator OnClose(bool openShop)
	{
		// A second tap while the popup hides does nothing.
		if (!_inputEnabled)
			yield break;
		_inputEnabled = false;
		
		SoundManager.PlayHidePopupSound();
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_no.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_shop.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_text.transform));
		
		CGame.popupLayer.CloseChooseSaveMeGUI();
		
		if (openShop)
			CGame.popupLayer.ShowIAPScreenGUI();
	}
	
	void OnBtn_Shop_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();
			StartCoroutine(OnClose(true));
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
			StartCoroutine(OnClose(false));
			break;
		}
	}
}
