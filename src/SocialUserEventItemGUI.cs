/*
 * Fills one list row with a social event's text and its player's name, showing N/A wherever a
 * value is null.
 */
using UnityEngine;

public class SocialUserEventItemGUI : MonoBehaviour
{
    public SpriteText lbl_name;
    public SpriteText lbl_event;
    public PackedSprite ps_user_pic;
	
	private SocialPlayer _friend;
	private SocialPlayerEvent _socialUserEvent;
	
	public void Init(SocialPlayerEvent socialUserEvent)
	{
		// The event must be non-null, because GetSocialPlayer is called on it straight away.
		_socialUserEvent = socialUserEvent;
		_friend = _socialUserEvent.GetSocialPlayer();
		InitLabels();
		InitButtons();
	}
	
	public void InitLabels()
	{
		lbl_event.SetText(_socialUserEvent.GetEventString() ?? "N/A");
		SocialPlayer player = _socialUserEvent.GetSocialPlayer();
		lbl_name.SetText(player != null ? player.name : "N/A");
	}
	
	public void InitButtons()
	{
	}

}
