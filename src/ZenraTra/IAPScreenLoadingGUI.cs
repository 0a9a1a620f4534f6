/* -----------------------------------
 * IAP Screen Loading GUI
------------------------------------ */

using UnityEngine;

namespace ZenraTra
{
	public class IAPScreenLoadingGUI : GUIPopup
    {
        public SpriteText   lbl_text;

        /// <summary>
        /// Not read or written by any code in this class.
        /// </summary>
        private static System.Action ot = null;

        /// <summary>
        /// Subscribes to the manager's static purchase events so that this loading popup closes as
        /// soon as a purchase completes, fails or is cancelled.
        /// </summary>
        public void Init()
        {
            IAPManager.OnPurchaseFailed += OnPurchaseFailed;
            // Cancellation goes to the same handler as failure.
            IAPManager.OnPurchaseCancelled += OnPurchaseFailed;
            IAPManager.OnPurchaseCompleted += OnPurchaseSuccess;

            lbl_text.SetText( "[#FFFFFF]" + Localization.Localize("IAPSCREEN_loading_purchase") );

            BlackGUIBehind();
            InitBackButton( delegate
            {
            } );
        }

        /// <summary>
        /// All three subscriptions are removed before closing, so a later purchase event doesn't
        /// reach this popup.
        /// </summary>
        private void OnPurchaseFailed(eIAP iap)
        {
            IAPManager.OnPurchaseFailed -= OnPurchaseFailed;
            IAPManager.OnPurchaseCancelled -= OnPurchaseFailed;
            IAPManager.OnPurchaseCompleted -= OnPurchaseSuccess;

            CGame.popupLayer.CloseIAPScreenLoadingGUI();
        }

        private void OnPurchaseSuccess(eIAP iapId)
        {
            IAPManager.OnPurchaseFailed -= OnPurchaseFailed;
            IAPManager.OnPurchaseCancelled -= OnPurchaseFailed;
            IAPManager.OnPurchaseCompleted -= OnPurchaseSuccess;

            CGame.popupLayer.CloseIAPScreenLoadingGUI();
        }

        /// <summary>
        /// Unsubscribes again in case the popup is destroyed before any purchase event arrived;
        /// removing a handler that is not attached does nothing.
        /// </summary>
        private void OnDestroy()
        {
            IAPManager.OnPurchaseFailed -= OnPurchaseFailed;
            IAPManager.OnPurchaseCancelled -= OnPurchaseFailed;
            IAPManager.OnPurchaseCompleted -= OnPurchaseSuccess;

            CGame.popupLayer.CloseIAPScreenLoadingGUI();
        }

    } // public class IAPScreenLoadingGUI : GUIPopup

} // namespace ZenraTra
