/*
 * Shows one friend's entry on the level-completed screen: the name and the score for the level, in
 * yellow for the local player and in white for others, with the friend's photo on the picture
 * button. Tapping the picture or the life button sends that friend a request through a social
 * notification and a server call. This happens at most once per entry, and never for the local
 * player or for premium users. HideLifeButtons turns the request off for good.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCompletedFriendGUI : MonoBehaviour 
{
	public UIButton btn_pic = null;
	public UIButton btn_life = null;
	public SpriteText lbl_name = null;
	public SpriteText lbl_score = null;

	private LevelSaveData _levelSaveData = null;
	private SocialPlayer _friend = null;
	/// <summary>
	/// Set in Init when the friend's id equals the id of the signed-in social player.
	/// </summary>
	private bool _isMe = false;
	/// <summary>
	/// Set once a request is sent, so later taps do nothing.
	/// </summary>
	private bool sended = false;
	/// <summary>
	/// Cleared by HideLifeButtons, which blocks any further requests from this entry.
	/// </summary>
	private bool _isNeedToSendLife = true;

	// Init.
	public void Init(LevelSaveData lsd, SocialPlayer friend)
	{
		_levelSaveData = lsd;
		_friend = friend;
		
		_isMe = PluginManager.social.GetMe() != null && _friend.id == PluginManager.social.GetMe().id;
		
		InitLabels();
		InitButtons();
	}
	
	void InitLabels()
	{
		if(_friend != null && _levelSaveData != null)
		{
			// Hex "FFFF00" marks the local player's row in yellow; the others use "FFFFFF", white.
			string color = _isMe ? "FFFF00" : "FFFFFF";
			
			lbl_name.SetColor(Util.HexToColor(color));
			lbl_score.SetColor(Util.HexToColor(color));
			
			lbl_name.leftClipPosition = new Vector3(-250.0f, 0.0f, 0.0f);    
			lbl_score.leftClipPosition = new Vector3(-250.0f, 0.0f, 0.0f);    
			 
			lbl_name.rightClipPosition = new Vector3(250.0f, 0.0f, 0.0f);    
			lbl_score.rightClipPosition = new Vector3(250.0f, 0.0f, 0.0f);    
			
			lbl_name.SetText("" + (_isMe ? Localization.Localize("LEVELCOMPLETED_me") : _friend.name));
			lbl_name.Wrap(13);
			
			// The score shown is the friend's points for the level at mapIndex.
			lbl_score.SetText("" + _friend.GetPointsInLevel(_levelSaveData.mapIndex));
		}
	}
	
	void InitButtons()
	{
		if(_friend != null)
		{
			// Both buttons share the handler, so tapping the photo also sends the request.
			btn_pic.SetInputDelegate(OnBtn_AskLife_Input);
			btn_life.SetInputDelegate(OnBtn_AskLife_Input);
			
			Texture2D texture = _friend.photo;
			
			if(texture != null)
			{
				btn_pic.GetComponent<Renderer>().material.mainTexture = texture;
				btn_pic.SetUVs(new Rect(0, 0, 1, 1));
			}
		}

		// The life button is always hidden at the end of Init, but the picture button still
		// reaches the handler.
		btn_life.gameObject.SetActive(false);
	}

	public void HideLifeButtons()
	{
		_isNeedToSendLife = false;
		btn_life.gameObject.SetActive(false);
	}
	
	void OnBtn_AskLife_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
				
				if(!ptr.targetObj.IsReleaseEnabled)
					return;
				
				// No request is sent for premium users or after HideLifeButtons.
				if(!_isNeedToSendLife || User.IsPremium)
					return;
				
				SoundManager.PlayButtonTapSound();
				
				// When offline, the entry shows a warning and returns before sended is set, so the
				// player can try again.
				if(!CGame.Instance.IsInternetReachable())
				{
					CGame.popupLayer.ShowInternetReachWarning();
					return;
				}
				
				if (!sended && SocialPlayer.players != null && !_isMe) 
				{
					// The button is disabled and sended is set before anything is sent, so
					// repeated taps cannot send a second request.
					btn_life.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					sended = true;
					PluginManager.social.SendNotification(new List<SocialFriend>(){SocialPlayer.GetSocialPlayerById(_friend.id)}, new Dictionary<string, string>() {{"iT", "1"}, {"item", "1"}});
					// The values are stored on CGame and then passed to the server request, so
					// both use the same pair.
					CGame.lastInboxType = 1;
					CGame.lastItemId = 1;
					StartCoroutine(ServerCommunication.Instance.SendRequests(new List<string>() {_friend.id}, CGame.lastInboxType, CGame.lastItemId));
				}
				
				break;
		}
	}

}
