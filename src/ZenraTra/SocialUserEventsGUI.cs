/*
 * Keeps a sideways-sliding panel that lists social player events. Init starts it closed, wires the
 * open and close buttons, fills the scroll list and places the panel. ReInit swaps in a new event
 * list and rebuilds the rows. The two button handlers flip _isOpened, show only the button that
 * matches the new state and move the panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
    public class SocialUserEventsGUI : MonoBehaviour
    {
        public UIButton btn_open;
        public UIButton btn_close;
        public PackedSprite ps_panel_bgr;
        public UIScrollList socialuserevent_scr_list;
        public SocialUserEventItemGUI p_SocialUserEventItemGUI;

        List<SocialPlayerEvent> _socialUserEvents;
        /// <summary>
        /// True while the panel is open; ReInitButtons shows exactly one of the two buttons based
        /// on it.
        /// </summary>
        bool _isOpened;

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

        void ReInitButtons()
        {
            btn_open.gameObject.SetActive(!_isOpened);
            btn_close.gameObject.SetActive(_isOpened);
        }

        public void InitScrollList()
        {
            // Old rows are cleared first, so a null event list leaves the list empty, and null
            // entries get no row.
            socialuserevent_scr_list.ClearList(true);
            if (_socialUserEvents != null)
            {
                foreach (var socialUserEvent in _socialUserEvents)
                {
                    if (socialUserEvent == null) continue;
                    // Each row is a new copy of the item prefab, set up before its container is
                    // handed to the list.
                    var spEventTmp = Instantiate(p_SocialUserEventItemGUI) as SocialUserEventItemGUI;
                    spEventTmp.Init(socialUserEvent);
                    socialuserevent_scr_list.AddItem(spEventTmp.GetComponent<UIListItemContainer>());
                }
            }
        }

        void PositionThis()
        {
            // With half the screen width w, the panel sits at x = w + 140 when closed and w - 215
            // when open; for example, w = 512 gives 652 or 297.
            var width = GfxSettings.Instance().GetScreenWidth() / 2.0f;
            ps_panel_bgr.transform.localPosition = new Vector3(_isOpened ? (width - 215) : (width + 140), -70, -1);
        }

        #region input delegates

        void OnBtn_Open_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;
                    SoundManager.PlayButtonTapSound();
                    _isOpened = true;
                    ReInitButtons();
                    PositionThis();
                    break;
            }
        }

        void OnBtn_Close_Input(ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.TAP:
                case POINTER_INFO.INPUT_EVENT.RELEASE:
                    if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
                        return;
                    SoundManager.PlayButtonTapSound();
                    _isOpened = false;
                    ReInitButtons();
                    PositionThis();
                    break;
            }
        }

        #endregion
    }
}
