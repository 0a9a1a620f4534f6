/*
 * Draws one inbox row. Init stores the inbox item, then sets up labels, the gift or request
 * variant of the buttons and backgrounds, the matching item picture, the friend's photo and the
 * checkbox. Selection lives in _selected. The Selected setter and the row's own tap both go
 * through it and resync the checkbox, which keeps the popup's check-all and per-row taps
 * consistent. The popup reads Selected and InboxItem when accepting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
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
        public List<InboxGUIItemPic> ps_InboxGUIItemPics = null;

        private InboxItem _inboxItem = null;
        private bool _selected = false;

        public void Init (InboxItem inboxItem)
        {
            _inboxItem = inboxItem;

            InitLabels ();
            InitButtons ();
            InitItemPics ();
            InitFriendPic ();
            InitCheckBox ();
        }
        
        /// <summary>
        /// Setting always rewrites the checkbox, even when the value does not change.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            { 
                _selected = value;
                InitCheckBox ();
            }
        }

        public InboxItem InboxItem
        {
            get { return _inboxItem; }
        }

		#region --- Init ---
        void InitLabels ()
        {
            // Only gift and request types get text; any other type leaves the labels untouched,
            // though the clipping below is still set.
            if (_inboxItem.InboxType == InboxItem.eInboxType.gift)
            {
                lbl_title.SetText (Localization.Localize("INBOX_gift_title"));
                lbl_desc.SetText (string.Format (Localization.Localize("INBOX_gift_desc"),
                                                 _inboxItem.FriendName, _inboxItem.GetItemName ()));
            }
            else if (_inboxItem.InboxType == InboxItem.eInboxType.request)
            {
                lbl_title.SetText (Localization.Localize("INBOX_request_title"));
                // Life requests use their own text and all other requests share one; both are
                // formatted with the friend's name only.
                if (_inboxItem.ItemID == InboxItem.eItemId.life)
                    lbl_desc.SetText (string.Format (Localization.Localize("INBOX_request_life_desc"),
                                                     _inboxItem.FriendName));
                else
                    lbl_desc.SetText (string.Format (Localization.Localize("INBOX_request_desc"),
                                                     _inboxItem.FriendName));
            }
            // ScrollList Labels Clipping
            lbl_title.topClipPosition = new Vector3(0f, 210f, 0f);
            // Label text outside the band from 210 down to -230 is clipped while the list scrolls.
            lbl_desc.topClipPosition  = new Vector3(0f, 210f,  0f);
            lbl_title.bottomClipPosition = new Vector3(0f, -230f, 0f);
            lbl_desc.bottomClipPosition  = new Vector3(0f, -230f,  0f);
        }
        
        void InitButtons ()
        {
            // Gift or request shows exactly one variant; for any other type both buttons and both
            // backgrounds are hidden.
            btn_select_gift.gameObject.SetActive (_inboxItem.InboxType == InboxItem.eInboxType.gift);
            btn_select_request.gameObject.SetActive (_inboxItem.InboxType == InboxItem.eInboxType.request);
            ps_item_bgr_gift.gameObject.SetActive (_inboxItem.InboxType == InboxItem.eInboxType.gift);
            ps_item_bgr_request.gameObject.SetActive (_inboxItem.InboxType == InboxItem.eInboxType.request);

            // Both buttons share one handler, and at most one of them is active.
            btn_select_gift.SetInputDelegate (OnBtn_Select_Input);
            btn_select_request.SetInputDelegate (OnBtn_Select_Input);
        }
        
        void InitItemPics ()
        {
            foreach (InboxGUIItemPic igip in ps_InboxGUIItemPics)
            {
                // Shows only the pictures whose ItemId matches the item; with no match none is
                // shown, and with duplicate ids several are.
                igip.gameObject.SetActive (_inboxItem.ItemID == igip.ItemId);
            }
        }
        
        void InitFriendPic ()
        {
            // Without a friend or photo, the sprite keeps its existing texture.
            if (_inboxItem.Friend != null)
            {
                Texture2D friendPic = _inboxItem.Friend.photo;
                if (friendPic != null)
                {
                    ps_friend_pic.renderer.material.mainTexture = friendPic;
                    ps_friend_pic.SetUVs (new Rect(0f, 0f, 1f, 1f));
                }
            }
        }
        
        void InitCheckBox ()
        {
            cb_select.Value = _selected;
        }
        #endregion
        #region --- On Button Presses ---
        void OnBtn_Select_Input (ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
            // Only TAP toggles here, unlike the popup's buttons, which also react to RELEASE.
            case POINTER_INFO.INPUT_EVENT.TAP:
                
                if (!ptr.targetObj.IsReleaseEnabled)
                    break;

                SoundManager.PlayButtonTapSound ();

                Selected = !Selected;
                break;
            }
        }
        #endregion
    }
}
