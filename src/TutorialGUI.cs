using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the text of a level's tutorial (key TUTORIAL_&lt;id&gt;) before the level starts; OK or
/// back closes it.
/// </summary>
public class TutorialGUI : GUIPopup
{
	public SpriteText lbl_text;
	public UIButton btn_ok;
	public SpriteText lbl_ok;
	
	public void Init(int tutId)
	{
		lbl_text.SetText(Localization.Localize("TUTORIAL_" + tutId));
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
		
		InitBackButton(() => { StartCoroutine(OnClose()); });
	}
	
	IEnumerator OnClose()
	{
		// A second tap while the popup hides does nothing.
		if (!_inputEnabled)
			yield break;
		_inputEnabled = false;
		
		SoundManager.PlayHidePopupSound();
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_ok.transform));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(lbl_text.transform));
		
		CGame.popupLayer.CloseTutorialGUI();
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
			StartCoroutine(OnClose());
			break;
		}
	}
}
