/*
 * Shows the inbox popup, where the player selects received gifts and requests and accepts them.
 * Init points _inboxItems at the same list object as User.inboxItems, sets labels and button
 * handlers, then starts PlayShowAnim. PlayShowAnim animates the body and buttons in, builds the
 * rows, and only then registers the back button. InitScrollList destroys the old rows and creates
 * one InboxItemGUI per non-null item; InitScrollList2 waits a frame and adds their containers to
 * the scroll list. Check-all pushes one shared flag into every row, and accept acts on the
 * selected rows' items, then rebuilds the list from the shared list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InboxGUI : GUIPopup
{
	/// <summary>
	/// Root of the popup body; it animates in first and out last.
	/// </summary>
	public GameObject go_anim_comps = null;

	public UIButton btn_close = null;
	public SpriteText lbl_title = null;
		
	public UIButton btn_checkAll = null;
	public UIButton btn_accept = null;

	public SpriteText lbl_checkAll = null;
	public SpriteText lbl_accept = null;

	public PackedSprite ps_checkAllPoint = null;

	public UIScrollList inboxitem_scr_list = null;
	public PackedSprite ps_bgr_middle = null;

	public InboxItemGUI p_InboxItemGUI = null;

	/// <summary>
	/// Rows built by the latest InitScrollList pass. Null inbox entries get no row, so an index
	/// here need not match an index in _inboxItems.
	/// </summary>
	private List<InboxItemGUI> inboxItemsGUIs = new List<InboxItemGUI>();
	private List<InboxItem> _inboxItems = null;
	/// <summary>
	/// Check-all state. Rows changed one by one do not update it, so one press always flips it from
	/// its last value.
	/// </summary>
	private bool _selected = false;

	// Use this for initialization
	public void Init()
	{
		// The same list object as the user's, not a copy, so Refresh rebuilds from whatever that
		// list holds at that moment.
		_inboxItems = User.inboxItems;
		
		InitLabels();
		InitButtons();
		BlockGUIBehind();
		
		StartCoroutine(PlayShowAnim());
	}

	void InitLabels()
	{
		lbl_title.SetText(Localization.Localize("INBOX_title"));
		lbl_checkAll.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_checkAll.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
		lbl_checkAll.SetText(Localization.Localize("INBOX_check_all_button"));
		
		lbl_accept.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_accept.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
		lbl_accept.SetText(Localization.Localize("INBOX_accept_button"));
	}

	void InitButtons()
	{
		btn_close.SetInputDelegate(OnBtn_Close_Input);
		btn_accept.SetInputDelegate(OnBtn_Accept_Input);
		
		btn_checkAll.SetInputDelegate(OnBtn_CheckAll_Input);

		// Maps the whole texture, from 0 to 1 on both axes, onto the middle background.
		ps_bgr_middle.SetUVs(new Rect(0, 0, 1, 1));
		// The check-all marker starts hidden, to match _selected starting false.
		ps_checkAllPoint.gameObject.SetActive(false);
	}

	IEnumerator InitScrollList(bool anim)
	{
		// Old row objects are destroyed before the list is cleared and refilled, so a rebuild does
		// not leave rows from the previous pass in the scene.
		for(int i = 0; i < inboxItemsGUIs.Count; i++)
		{
			if(inboxItemsGUIs[i] != null)
				Destroy(inboxItemsGUIs[i].gameObject);
		}

		inboxitem_scr_list.ClearList(true);
		inboxItemsGUIs.Clear();

		if(_inboxItems != null)
		{
			for(int i = 0; i < _inboxItems.Count; i++)
			{
				if(_inboxItems[i] != null)
				{
					InboxItemGUI iig = Instantiate(p_InboxItemGUI) as InboxItemGUI;
					iig.Init(_inboxItems[i]);

					// Prepares each row for its show animation. Every call in this file passes
					// false, so rows appear without animating.
					if (anim)
						ComponentAnimation_Prepare(iig.transform);

					inboxItemsGUIs.Add(iig);
				}	
			}
		}

		yield return StartCoroutine(InitScrollList2(anim));
	}

	IEnumerator InitScrollList2(bool anim)
	{
		// Waiting until the end of the frame lets the Destroy calls above take effect before new
		// containers go into the scroll list.
		yield return new WaitForEndOfFrame();

		for(int i = 0; i < inboxItemsGUIs.Count; i++)
		{
			// Each row is checked again because it can be destroyed during the wait, for example
			// by a second Refresh running its own pass.
			if(inboxItemsGUIs[i] != null 
			   && inboxItemsGUIs[i].gameObject != null 
			   && inboxItemsGUIs[i].GetComponent<UIListItemContainer>() != null
			   && inboxitem_scr_list != null)
			{
				if (anim)
					yield return StartCoroutine(ComponentAnimation_Show(inboxItemsGUIs[i].transform, 0.1f));

				inboxitem_scr_list.AddItem(inboxItemsGUIs[i].GetComponent<UIListItemContainer>());
			}
		}
	}

	IEnumerator PlayShowAnim()
	{
		// All four parts are prepared before the delay, so each one stays in its starting state
		// until its turn to animate.
		ComponentAnimation_Prepare(go_anim_comps.transform);
		ComponentAnimation_Prepare(btn_accept.transform);
		ComponentAnimation_Prepare(btn_checkAll.transform);
		ComponentAnimation_Prepare(btn_close.transform);

		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(ComponentAnimation_Show(go_anim_comps.transform, 0.2f));
		yield return StartCoroutine(ComponentAnimation_Show(btn_close.transform, 0.1f));
		yield return StartCoroutine(ComponentAnimation_Show(btn_checkAll.transform, 0.1f));
		yield return StartCoroutine(ComponentAnimation_Show(btn_accept.transform, 0.1f));

		// The rows are built only after the buttons have finished appearing.
		yield return StartCoroutine(InitScrollList(false));	
		
		// The back button is registered last, so it cannot close the popup while the show sequence
		// is still running.
		InitBackButton(() => 
		{
			StartCoroutine(OnClose());
		});
	}

	IEnumerator PlayHideAnim()
	{		
		// Hides the buttons in the order close, check-all, accept, then the body over a longer 0.3
		// s.
		yield return StartCoroutine(ComponentAnimation_Hide(btn_close.transform, 0.1f));
		yield return StartCoroutine(ComponentAnimation_Hide(btn_checkAll.transform, 0.1f));
		yield return StartCoroutine(ComponentAnimation_Hide(btn_accept.transform, 0.1f));
		yield return StartCoroutine(ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));

		yield break;
	}

	public void CheckAllInboxItems(bool selected)
	{
		ps_checkAllPoint.gameObject.SetActive(selected);
		
		foreach(InboxItemGUI iig in inboxItemsGUIs)
		{
			// The Selected setter on each row also updates that row's radio button.
			iig.Selected = selected;
		}
	}

	List<InboxItem> GetSelectedInboxItems()
	{
		List<InboxItem> iis = new List<InboxItem>();
		
		foreach(InboxItemGUI iig in inboxItemsGUIs)
		{
			// Collects only the selected rows, in row order.
			if(iig.Selected)
				iis.Add(iig.InboxItem);
		}

		return iis;
	}


	public void Refresh()
	{
		StartCoroutine(InitScrollList(false));
	}

	#region BUTTON_CALLBACKS
	
	void OnBtn_CheckAll_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			
			// Presses are ignored while the button's release is disabled.
			if(!ptr.targetObj.IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();
			// Example: the flag is false, so this press sets it true and selects every row. The
			// next press clears every row, including rows ticked by hand.
			_selected = !_selected;
			
			CheckAllInboxItems(_selected);
			
			break;
		}
	}

	void OnBtn_Accept_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			
			if(!ptr.targetObj.IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();

			// The selected items are gathered before the rows are rebuilt by Refresh below.
			List<InboxItem> iis = GetSelectedInboxItems();
			foreach(InboxItem ii in iis)
			{
				if(ii != null)
				{
					ii.AcceptInboxItem(false);
				}
			}
			
			// Rebuilds the rows once all items are accepted, then updates the inbox count on the
			// map.
			Refresh();
			CGame.menuLayer.RefreshMapGUIInboxItemCount();
			
			break;
		}
	}

	void OnBtn_Close_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			
			if(!ptr.targetObj.IsReleaseEnabled)
				return;
			
			// Runs as a coroutine, so the sounds and the hide animation finish before the popup
			// layer closes the popup.
			StartCoroutine(OnClose());

			break;
		}
	}

	IEnumerator OnClose()
	{
		SoundManager.PlayButtonTapSound();
		
		// Leaves 0.1 s between the tap sound and the hide sound.
		yield return new WaitForSeconds(0.1f);

		SoundManager.PlayHidePopupSound();
		
		yield return StartCoroutine(PlayHideAnim());
		
		CGame.popupLayer.CloseInboxGUI();
	}

	#endregion
}
