using System.Collections;
using UnityEngine;

/// <summary>
/// Shows "Ready!" over the level for the 2.5 s that CGame.StartGameMode waits before play, then
/// closes itself.
/// </summary>
public class ReadyPopup : GUIPopup
{
	const float SHOW_TIME = 2.5f;
	
	public SpriteText lbl_ready;
	
	public void Init()
	{
		lbl_ready.SetText(Localization.Localize("READY_text"));
		
		StartCoroutine(PlayAnim());
	}
	
	IEnumerator PlayAnim()
	{
		float closeTime = Time.time + SHOW_TIME;
		
		LayerGUI.ComponentAnimation_Prepare(lbl_ready.transform);
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(lbl_ready.transform));
		
		yield return new WaitForSeconds(closeTime - Time.time);
		
		CGame.popupLayer.CloseReadyPopupGUI();
	}
}
