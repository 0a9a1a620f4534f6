/*
 * Drives a slide-out panel of social events. Init registers the button handlers, builds one row
 * per event and places the panel closed. The open and close buttons flip _isOpened, swap which
 * button shows and move the background sideways. ReInit rebuilds the rows from new data and leaves
 * the open state alone.
 */
using System.Collections.Generic;

using UnityEngine;

public class SocialUserEventsGUI : MonoBehaviour
{
    public UIButton btn_open;
    public UIButton btn_close;
    public PackedSprite ps_panel_bgr;
    public UIScrollList socialuserevent_scr_list;
    public SocialUserEventItemGUI p_SocialUserEventItemGUI;
	
	private List<SocialPlayerEvent> _socialUserEvents;
	private bool _isOpened;
	
	public void Init(List<SocialPlayerEvent> socialUserEvents)
	{
		_isOpened = false;
		InitLabels();
		InitButtons();
		ReInit(socialUserEvents);
		PositionThis();
	}

	public void ReInit(List<SocialPlayerEvent> socialUserEvents)
	{
		_socialUserEvents = socialUserEvents;
		InitScrollList();
	}
	
	public void InitLabels()
	{
	}
	
	public void InitButtons()
	{
		btn_open.SetInputDelegate(OnBtn_Open_Input);
		btn_close.SetInputDelegate(OnBtn_Close_Input);
		ReInitButtons();
	}

	/// <summary>
	/// Exactly one button is active at a time, so a tap can only request the state not already
	/// shown.
	/// </summary>
	private void ReInitButtons()
	{
		btn_open.gameObject.SetActive(!_isOpened);
		btn_close.gameObject.SetActive(_isOpened);
	}
	
	public void InitScrollList()
	{
		// Clearing first keeps repeated ReInit calls from stacking rows on top of old ones.
		socialuserevent_scr_list.ClearList(true);
		// A null list, or null entries in it, just yields fewer rows.
		if(_socialUserEvents != null)
		{
			foreach(SocialPlayerEvent socialUserEvent in _socialUserEvents)
			{
				if(socialUserEvent != null)
				{
					SocialUserEventItemGUI item = Instantiate(p_SocialUserEventItemGUI) as SocialUserEventItemGUI;
					item.Init(socialUserEvent);
					// The prefab copy needs a UIListItemContainer for the scroll list to accept
					// it.
					socialuserevent_scr_list.AddItem(item.GetComponent<UIListItemContainer>());
				}
			}
		}
	}

	private void PositionThis()
	{
		// With a 1280-wide screen the half-width is 640, giving x = 425 when open and 780 when
		// closed.
		float scrnWidth = GfxSettings.Instance().GetScreenWidth() / 2.0f;
        ps_panel_bgr.transform.localPosition = new Vector3(_isOpened ? scrnWidth - 215 : scrnWidth + 140, -70, -1);
	}

	private void OnBtn_Open_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!((UIButton)ptr.targetObj).IsReleaseEnabled)
			{
				return;
			}
			
			SoundManager.PlayButtonTapSound();
			
			// The state is set before ReInitButtons and PositionThis, because both read it.
			_isOpened = true;
			
			ReInitButtons();
			PositionThis();
			break;
		default:
			break;
		}
	}

	private void OnBtn_Close_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!((UIButton)ptr.targetObj).IsReleaseEnabled)
			{
				return;
			}
			
			SoundManager.PlayButtonTapSound();
			
			_isOpened = false;

			ReInitButtons();
			PositionThis();
			break;
		default:
			break;
		}
	}
}
