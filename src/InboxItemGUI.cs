/*
 * Shows one inbox row. Init stores the item, then sets the text, shows the button and background
 * for a gift or a request, shows the picture for the item, loads the friend's photo and syncs the
 * checkbox. The Selected property is the one place the row's selection changes. Its setter pushes
 * the value into the radio button, and both the row's own tap handler and the popup's check-all
 * use it. InboxItem exposes the stored item so the popup can accept it.
 */
using UnityEngine;
using System.Collections.Generic;

public class InboxItemGUI : MonoBehaviour 
{
	public UIButton btn_select_gift = null;
	public UIButton btn_select_request = null;
	public UIRadioBtn cb_select = null;

	public SpriteText lbl_title = null;
	public SpriteText lbl_desc = null;

	public PackedSprite ps_friend_pic = null;
	public PackedSprite ps_item_bgr_gift = null;
	public PackedSprite ps_item_bgr_request = null;

	/// <summary>
	/// Each picture is tagged with an item id. Init shows the ones whose tag equals the item's id
	/// and hides the rest, so if no tag matches, none are shown.
	/// </summary>
	public List<InboxGUIItemPic> ps_InboxGUIItemPics = null;

	private InboxItem _inboxItem = null;
	private bool _selected = false;

	// Use this for initialization
	public void Init(InboxItem inboxItem)
	{
		_inboxItem = inboxItem;

		InitLabels();
		InitButtons();
		InitItemPics();
		InitFriendPic();
		InitCheckBox();
	}

	/// <summary>
	/// The setter always refreshes the checkbox, so the radio button follows the stored state.
	/// </summary>
	public bool Selected
	{
		get
		{
			return _selected;
		}
		set
		{
			_selected = value;
			InitCheckBox();
		}
	}
	
	public InboxItem InboxItem
	{
		get
		{
			return _inboxItem;
		}
	}

	void InitLabels()
	{
		// Choose the inbox type.
		if (_inboxItem.InboxType == InboxItem.eInboxType.gift)
		{
			lbl_title.SetText(Localization.Localize("INBOX_gift_title"));
			// The friend name and item name fill format slots 0 and 1 of the localized text.
			lbl_desc.SetText(string.Format(Localization.Localize("INBOX_gift_desc"), _inboxItem.FriendName, _inboxItem.GetItemName()));
		}
		else if (_inboxItem.InboxType == InboxItem.eInboxType.request)
		{
			lbl_title.SetText(Localization.Localize("INBOX_request_title"));
			
			// Requests for a life use their own text; other requests share the general one.
			if (_inboxItem.ItemID == InboxItem.eItemId.life)
			{
				lbl_desc.SetText(string.Format(Localization.Localize("INBOX_request_life_desc"), _inboxItem.FriendName));
			}
			else
			{
				lbl_desc.SetText(string.Format(Localization.Localize("INBOX_request_desc"), _inboxItem.FriendName));
			}
		}

		// Both labels clip to the same vertical band, from y 210 down to y -230, so any text
		// outside it is cut off.
		lbl_title.topClipPosition = new Vector3(0.0f, 210.0f, 0.0f);    
		lbl_desc.topClipPosition = new Vector3(0.0f, 210.0f, 0.0f);    

		lbl_title.bottomClipPosition = new Vector3(0.0f, -230.0f, 0.0f);    
		lbl_desc.bottomClipPosition = new Vector3(0.0f, -230.0f, 0.0f);    
	}

	void InitButtons()
	{
		// Choose the inbox type.
		btn_select_gift.gameObject.SetActive(_inboxItem.InboxType == InboxItem.eInboxType.gift);
		btn_select_request.gameObject.SetActive(_inboxItem.InboxType == InboxItem.eInboxType.request);

		ps_item_bgr_gift.gameObject.SetActive(_inboxItem.InboxType == InboxItem.eInboxType.gift);
		ps_item_bgr_request.gameObject.SetActive(_inboxItem.InboxType == InboxItem.eInboxType.request);

		// Both buttons share one handler, because only one of them is active.
		btn_select_gift.SetInputDelegate(OnBtn_Select_Input);
		btn_select_request.SetInputDelegate(OnBtn_Select_Input);
	}

	void InitItemPics()
	{
		foreach(InboxGUIItemPic pic in ps_InboxGUIItemPics)
		{
			pic.gameObject.SetActive(_inboxItem.ItemID == pic.ItemId);
		}
	}

	void InitFriendPic()
	{
		// With no friend or no photo, the sprite keeps its prefab texture.
		if(_inboxItem.Friend != null)
		{
			Texture2D texture = _inboxItem.Friend.photo;
	
			if(texture != null)
			{
				// Reading Renderer.material gives this renderer its own material instance, so
				// setting the photo does not change other rows.
				ps_friend_pic.GetComponent<Renderer>().material.mainTexture = texture;
				ps_friend_pic.SetUVs(new Rect(0, 0, 1, 1));
			}
		}
	}

	void InitCheckBox()
	{
		cb_select.Value = _selected;
	}
	
	void OnBtn_Select_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		// Only TAP toggles the row, so one tap flips the selection exactly once.
		case POINTER_INFO.INPUT_EVENT.TAP:
			
			if(!ptr.targetObj.IsReleaseEnabled)
				return;
			
			SoundManager.PlayButtonTapSound();
			Selected = !Selected;
			
			break;
		}
	}
}
