/*
 * Shows one of three sync-status buttons and, when the visible one is pressed, opens an OK popup
 * with localized text for that status. The status is kept in a static field, so a later Init on
 * any instance shows whichever status was last passed to Refresh. Init must run before any handler
 * can fire, because Init is what attaches the handlers to the buttons.
 */
using UnityEngine;

public class SyncGUI : MonoBehaviour {
	public enum eType {
		syncronizing,
		success,
		failed
	}
    public UIButton btn_failed;
    public UIButton btn_success;
    public UIButton btn_syncronizing;
	 
	/// <summary>
	/// Shared by all instances. It starts as failed, so calling Init before any Refresh shows the
	/// failed button.
	/// </summary>
	public static eType _type = eType.failed;
	
	
	
	public void Init() {
		InitButtons();
		Refresh(_type);
	}

	private void InitButtons() {
		btn_failed.SetInputDelegate(OnBtn_Failed_Input);
		btn_success.SetInputDelegate(OnBtn_Success_Input);
		btn_syncronizing.SetInputDelegate(OnBtn_Syncronizing_Input);
	}
	
	/// <summary>
	/// All three buttons are hidden first and then the one matching the type is shown, so exactly
	/// one is visible after a call with a listed value.
	/// </summary>
	public void Refresh(eType type) {
		_type = type;
		
		btn_failed.gameObject.SetActive(false);
		btn_success.gameObject.SetActive(false);
		btn_syncronizing.gameObject.SetActive(false);
		
		switch(type) {
		case eType.failed:
			btn_failed.gameObject.SetActive(true);
			break;
		case eType.success:
			btn_success.gameObject.SetActive(true);
			break;
		case eType.syncronizing:
			btn_syncronizing.gameObject.SetActive(true);
			break;
		}
	}

	
    private void OnBtn_Syncronizing_Input(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
				// A press on a button whose release is disabled is ignored before any sound or
				// popup.
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}

	            SoundManager.PlayButtonTapSound();
				
                CGame.popupLayer.ShowPopupOkGUI( Localization.Localize("SYNC_info1") , null );
                break;
        }
    }
    private void OnBtn_Failed_Input(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}

	            SoundManager.PlayButtonTapSound();
				
				// Picks between two message pairs by social login state, and joins the two halves
				// of the pair with a blank line.
				if(PluginManager.social.IsLoggedIn()) {
                	CGame.popupLayer.ShowPopupOkGUI( Localization.Localize("SYNC_info2_1")	+ "\n\n" + Localization.Localize("SYNC_info2_2") , null );
				}
				else {
                	CGame.popupLayer.ShowPopupOkGUI( Localization.Localize("SYNC_info3_1")	+ "\n\n" + Localization.Localize("SYNC_info3_2") , null );
				}
                break;
        }
    }
    private void OnBtn_Success_Input(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}

	            SoundManager.PlayButtonTapSound();
				
                CGame.popupLayer.ShowPopupOkGUI( Localization.Localize("SYNC_info4") , null );
                break;
        }
    }
}
