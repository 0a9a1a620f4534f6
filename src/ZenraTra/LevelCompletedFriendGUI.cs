/*
 * Draws one friend entry on the level-completed screen. Init stores the level data and the friend,
 * works out whether the friend is the local player, then sets the name and score labels and the
 * picture and life buttons. Tapping the picture or the life button asks that friend for a life, at
 * most once per entry, through a social notification and a server request. HideLifeButtons turns
 * this off from outside.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
    public class LevelCompletedFriendGUI : MonoBehaviour
    {
        public UIButton btn_pic = null;
        public UIButton btn_life = null;
        public SpriteText lbl_name = null;
        public SpriteText lbl_score = null;

        private LevelSaveData _levelSaveData = null;
        private SocialPlayer _friend = null;

        private bool _isMe = false;
        /// <summary>
        /// Cleared by HideLifeButtons; while it is false, taps do nothing.
        /// </summary>
        private bool _isNeedToSendLife = true;
        /// <summary>
        /// Set once a request is sent, so the entry asks at most once.
        /// </summary>
        private bool sended = false;

        #region --- Init ---
        public void Init (LevelSaveData lsd, SocialPlayer friend)
        {
            _levelSaveData = lsd;
            _friend = friend;
            // True when the friend's id matches the current social player; false when there is no
            // current player.
            _isMe = PluginManager.social.GetMe () != null && _friend.id == PluginManager.social.GetMe ().id ;
            InitLabels ();
            InitButtons ();
        }
        
        void InitLabels ()
        {
            if (_friend != null && _levelSaveData != null)
            {
                // The player's own entry is yellow and all others are white.
                string textColor = _isMe ? "FFFF00" : "FFFFFF";
                lbl_name.SetColor (Util.HexToColor (textColor));
                lbl_score.SetColor (Util.HexToColor (textColor));

                // ScrollList Labels Clipping
                lbl_name.leftClipPosition = new Vector3(-250f, 0f, 0f);
                lbl_score.leftClipPosition  = new Vector3(-250f, 0f,  0f);
                lbl_name.rightClipPosition = new Vector3(250f, 0f, 0f);
                lbl_score.rightClipPosition  = new Vector3(250f, 0f,  0f);
                
                lbl_name.SetText (string.Empty + (_isMe ? Localization.Localize("LEVELCOMPLETED_me") : _friend.name));
                lbl_name.Wrap (13);
                
                // Shows the friend's points for this level's map index.
                lbl_score.SetText (string.Empty + _friend.GetPointsInLevel (_levelSaveData.mapIndex));
            }
        }
        
        void InitButtons ()
        {
            if (_friend != null)
            {
                btn_pic.SetInputDelegate (OnBtn_AskLife_Input);
                btn_life.SetInputDelegate (OnBtn_AskLife_Input);
                
                Texture2D friendPic = _friend.photo;
                if (friendPic != null)
                {
                    btn_pic.renderer.material.mainTexture = friendPic;
                    btn_pic.SetUVs (new Rect(0f, 0f, 1f, 1f));
                }
            }
            // Hidden for the player's own entry and for premium users; this runs even when there
            // is no friend.
            btn_life.gameObject.SetActive (!_isMe && !User.IsPremium);
        }

        public void HideLifeButtons ()
        {
            _isNeedToSendLife = false;
            btn_life.gameObject.SetActive (false);
        }
        #endregion
        #region --- On Button Pressed ---
        void OnBtn_AskLife_Input (ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:

                if (!ptr.targetObj.IsReleaseEnabled)
                    break;

                // Premium users and entries whose life buttons are hidden ignore taps silently.
                if (!_isNeedToSendLife || User.IsPremium) 
                    break;

                SoundManager.PlayButtonTapSound ();

                // When offline, shows a warning and leaves sended false, so a later tap can try
                // again.
                if (!CGame.Instance.IsInternetReachable ())
                {
                    CGame.popupLayer.ShowInternetReachWarning ();
                    break;
                }

                if (!sended && SocialPlayer.players != null
                    && !_isMe
                        )
                {
                    // Disabled and marked sent before the calls, so repeat taps stop at the sended
                    // check.
                    btn_life.SetControlState (UIButton.CONTROL_STATE.DISABLED);
                    sended = true;

                    // The notification payload puts the request type under iT and the life item id
                    // under item, both as integer strings.
                    PluginManager.social.SendNotification(new List<ZenraTra.Plugins.Social.SocialFriend> { SocialPlayer.GetSocialPlayerById(_friend.id) }, new Dictionary<string, string> { { "iT", ((int)InboxItem.eInboxType.request).ToString() }, { "item", ((int)InboxItem.eItemId.life).ToString() } });

                    // The same type and item values are stored on CGame and then passed to the
                    // server request.
                    CGame.lastInboxType = (int)InboxItem.eInboxType.request;
                    CGame.lastItemId = (int)InboxItem.eItemId.life;

                    ServerCommunication.SendRequests(new List<string> { _friend.id }, CGame.lastInboxType, CGame.lastItemId);
                }
                break;
            }
        }
        #endregion
    }
}
