/*
 * Shows a button offering 30 revives while the gift is available and not yet redeemed. A tap opens
 * a popup and then a reward dialog, which is given RedeemGift. A successful redemption adds the
 * items, records them as free and saves the user.
 */
using System.Collections;
using UnityEngine;

namespace ZenraTra
{
	[RequireComponent(typeof(UIButton))]
	public class QuavilorGiftButton : MonoBehaviour
	{
		const Item.eID GiftItem = Item.eID.revive;
		const int GiftCount = 30;

		UIButton button;

		public bool ShouldBeActive { get { return  QuavilorGift.IsAvailable && !QuavilorGift.IsRedeemed; }}

	    /// <summary>
	    /// Must run before any tap is handled, because it registers OnInput on the required
	    /// UIButton.
	    /// </summary>
	    public void Init()
	    {
			button = GetComponent<UIButton>();
	        button.SetInputDelegate(OnInput);
	    }

		public void UpdateGift()
		{
			QuavilorGift.UpdateGift(OnCheckGift);
		}

		public void Refresh()
		{
			gameObject.SetActive(ShouldBeActive);
		}

		void OnCheckGift()
		{
			CGame.menuLayer.RefreshMainMenuGUI();
		}

	    void OnInput(ref POINTER_INFO ptr)
	    {
	        switch (ptr.evt)
	        {
	            case POINTER_INFO.INPUT_EVENT.TAP:
	            case POINTER_INFO.INPUT_EVENT.RELEASE:
	                if (!ShouldBeActive)
					{
						return;
					}

					// The coroutine runs on CGame.Instance, so it is not tied to this button,
					// which Refresh can deactivate.
					CGame.Instance.StartCoroutine(GiveGiftProc());
	                break;
	        }
	    }


		/// <summary>
		/// Redeems gift and return if successful
		/// </summary>
		Async<bool> RedeemGift()
		{
			// Returned before redemption finishes. Value is set in the callback.
			var result = new Async<bool>();

			QuavilorGift.RedeemGift( (redeemed) =>
			{
				if (redeemed)
				{
					Item.GetItem(GiftItem).Add(GiftCount);
					RevRec.AddFreeItem(GiftItem, GiftCount);
					User.Save();
				}

				CGame.menuLayer.RefreshMainMenuGUI();
				result.Value = redeemed;
			});

			return result;
		}

		IEnumerator GiveGiftProc()
		{
			// show gift popup
			yield return CGame.popupLayer.ShowQuavilorGiftPopup();

			// show reward
			yield return CGame.popupLayer.ShowDailyRewardGUI(GiftItem, GiftCount, RedeemGift, false);

			CGame.menuLayer.RefreshMainMenuGUI();
		}
	}
}
