/*
 * Shows a loading popup while an in-app purchase is pending, and closes it when the purchase
 * plugin reports success or failure. Init subscribes to both purchase events. Each handler and
 * OnDestroy unsubscribes both events and closes the popup.
 */
using UnityEngine;
using com.one.PluginSystem;

public class IAPScreenLoadingGUI : GUIPopup
{
	public SpriteText lbl_text;
	
	public void Init()
	{
		PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
		PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
		
		lbl_text.SetText("[#FFFFFF]" + Localization.Localize("IAPSCREEN_loading_purchase"));
		BlackGUIBehind();
		// The back action is an empty lambda, so it runs no step of its own.
		InitBackButton(() => { return; });
	}
	
	private void OnPurchaseFailed(eIAP iap, string message)
	{
		// Both events are removed before closing, so later purchase events no longer reach this
		// popup.
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		CGame.popupLayer.CloseIAPScreenLoadingGUI();
	}

	private void OnPurchaseSuccess(eIAP iapId)
	{
		Debug.Log("Purchase succes");

	    PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
	    CGame.popupLayer.CloseIAPScreenLoadingGUI();
    }

	private void OnDestroy()
	{
		// This repeats the cleanup for when the popup is destroyed before either purchase event
		// fires.
		PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
		PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
		CGame.popupLayer.CloseIAPScreenLoadingGUI();
	}
}
