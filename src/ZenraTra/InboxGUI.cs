/*
 * Runs the inbox popup. Init takes the user's inbox items, sets labels and button handlers, blocks
 * input behind the popup and starts the show animation. The show animation reveals the frame and
 * buttons in sequence, builds the scroll list with one InboxItemGUI per non-null item, and only
 * then wires the back button. Check-all flips a shared flag and applies it to every row. Accept
 * collects the selected rows' items, accepts each one, rebuilds the list and asks the map layer to
 * refresh its inbox count. Closing plays the hide animation before asking the popup layer to close
 * the inbox.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
    public class InboxGUI : GUIPopup
    {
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
        /// Holds the same list reference as User.inboxItems, taken in Init, so each rebuild
        /// reflects whatever that list holds at that moment.
        /// </summary>
        private List<InboxItem> _inboxItems = null;
        /// <summary>
        /// Row objects currently shown, in the order of _inboxItems; InitScrollList tears them down
        /// and refills them.
        /// </summary>
        private List<InboxItemGUI> inboxItemsGUIs = new List<InboxItemGUI>();
        /// <summary>
        /// Check-all state; each check-all press inverts it and pushes the new value to every row.
        /// </summary>
        private bool _selected = false;

        #region --- Init ---
        public void Init ()
        {
            _inboxItems = User.inboxItems;

            InitLabels ();
            InitButtons ();
            BlockGUIBehind ();
            StartCoroutine (PlayShowAnim ());
        }
        
        private void InitLabels ()
        {
            lbl_title.SetText (Localization.Localize("INBOX_title"));

            lbl_checkAll.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_checkAll.SetGUITextColor (Smile.BUTTON_LABEL_COLOR);
            lbl_checkAll.SetText (Localization.Localize("INBOX_check_all_button"));
            
            lbl_accept.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_accept.SetGUITextColor (Smile.BUTTON_LABEL_COLOR);
            lbl_accept.SetText (Localization.Localize("INBOX_accept_button"));
        }
        
        private void InitButtons ()
        {
            btn_close.SetInputDelegate (OnBtn_Close_Input);
            btn_accept.SetInputDelegate (OnBtn_Accept_Input);
            btn_checkAll.SetInputDelegate (OnBtn_CheckAll_Input);

            // The full 0–1 UV rect makes the middle background show its whole texture.
            ps_bgr_middle.SetUVs (new Rect(0, 0, 1, 1));

            // The check-all mark starts hidden, matching _selected being false.
            ps_checkAllPoint.gameObject.SetActive (false);
        }
        
        /// <summary>
        /// Rebuilds the rows. It destroys the old row objects, clears the list and instantiates a
        /// prefab row for each non-null inbox item, then hands off to InitScrollList2 to add them.
        /// With anim true, each row is first passed to ComponentAnimation_Prepare so it can be
        /// shown in later.
        /// </summary>
        IEnumerator InitScrollList (bool anim)
        {
            if (inboxItemsGUIs != null)
            {
                foreach( InboxItemGUI iig in inboxItemsGUIs)
                {
                    if (iig != null)
                    {
                        Destroy(iig.gameObject);
                    }
                }
            }

            inboxitem_scr_list.ClearList(true);
            inboxItemsGUIs.Clear ();
            
            if (_inboxItems != null)
            {
                foreach (InboxItem iitem in _inboxItems) 
                {
                    if (iitem != null)
                    {
                        InboxItemGUI iig = Instantiate (p_InboxItemGUI) as InboxItemGUI;
                        iig.Init (iitem);
                        if (anim)
                        {
                            LayerGUI.ComponentAnimation_Prepare (iig.transform);
                        }
                        inboxItemsGUIs.Add (iig);
                    }
                }
            }

            // Yields on the adding pass, so a caller waiting on this coroutine resumes only after
            // every row is in the list.
            yield return StartCoroutine (InitScrollList2(anim));
        }

        IEnumerator InitScrollList2(bool anim)
        {
            // Adding waits until the end of the frame in which the rows were instantiated.
            yield return new WaitForEndOfFrame();
            
            if (inboxItemsGUIs == null) yield break;
            
            foreach (InboxItemGUI iig in inboxItemsGUIs)
            {
                // Skips rows that were destroyed in the meantime or lack a UIListItemContainer,
                // and skips all rows if the scroll list is gone. With anim, each row's 0.1 s show
                // finishes before the row is added, so rows appear one by one.
                if (iig != null && iig.gameObject != null && iig.GetComponent<UIListItemContainer>() != null && inboxitem_scr_list != null)
                {
                    if (anim)
                    {
                        yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (iig.transform, 0.1f));
                    }

                    inboxitem_scr_list.AddItem(iig.GetComponent<UIListItemContainer>());
                }
            }
        }

        IEnumerator PlayShowAnim ()
        {
            // Every animated part is prepared before the 0.2 s pause, then shown one after
            // another: frame, close, check-all, accept.
            LayerGUI.ComponentAnimation_Prepare (go_anim_comps.transform);
            LayerGUI.ComponentAnimation_Prepare (btn_accept.transform);
            LayerGUI.ComponentAnimation_Prepare (btn_checkAll.transform);
            LayerGUI.ComponentAnimation_Prepare (btn_close.transform);


            yield return new WaitForSeconds (0.2f);

            yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (go_anim_comps.transform, 0.2f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (btn_close.transform, 0.1f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (btn_checkAll.transform, 0.1f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (btn_accept.transform, 0.1f));

            // The list is built without per-row animation, and only after the buttons are shown.
            yield return StartCoroutine (InitScrollList (false));
            
            // Wired last, after the list is built; it runs the same OnClose path as the close
            // button.
            InitBackButton (() => { StartCoroutine (OnClose()); });
        }
        #endregion

        /// <summary>
        /// Also sets every row's Selected, and each row's setter updates its own checkbox.
        /// </summary>
        public void CheckAllInboxItems (bool selected)
        {
            ps_checkAllPoint.gameObject.SetActive (selected);

            foreach (InboxItemGUI iig in inboxItemsGUIs)
            {
                iig.Selected = selected;
            }
        }

        /// <summary>
        /// Collects the InboxItem of each row whose Selected is true, in row order; the result is
        /// empty when none are selected.
        /// </summary>
        private List<InboxItem> GetSelectedInboxItems ()
        {
            List<InboxItem> result = new List<InboxItem>();
            foreach (InboxItemGUI item in inboxItemsGUIs)
            {
                if (item.Selected)
                {
                    result.Add (item.InboxItem);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the rows from _inboxItems without animation. It runs as a coroutine, so the
        /// rows are replaced after this method returns.
        /// </summary>
        public void Refresh ()
        {
            StartCoroutine(InitScrollList (false));
        }
        
        /// <summary>
        /// Buttons hide first at 0.1 s each, then the frame over 0.3 s.
        /// </summary>
        IEnumerator PlayHideAnim ()
        {
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Hide (btn_close.transform, 0.1f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Hide (btn_checkAll.transform, 0.1f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Hide (btn_accept.transform, 0.1f));
            yield return StartCoroutine (LayerGUI.ComponentAnimation_Hide (go_anim_comps.transform, 0.3f));
        }

        #region --- On Press Button ---

        /// <summary>
        /// Acts on RELEASE or TAP only when the target allows release; each accepted press toggles
        /// _selected and applies it to all rows.
        /// </summary>
        void OnBtn_CheckAll_Input (ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                
                if (!ptr.targetObj.IsReleaseEnabled)
                    break;

                SoundManager.PlayButtonTapSound ();

                _selected = !_selected;
                
                CheckAllInboxItems (_selected);
                break;
            }
        }
        
        void OnBtn_Accept_Input (ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                
                if (!ptr.targetObj.IsReleaseEnabled)
                    break;

                SoundManager.PlayButtonTapSound ();

                // The selection is gathered before anything is accepted. Each non-null item is
                // then accepted with false passed in, after which the rows are rebuilt and the
                // map's inbox count is refreshed.
                List<InboxItem> acceptedInboxItems = GetSelectedInboxItems ();

                foreach (InboxItem iitem in acceptedInboxItems)
                {
                    if (iitem != null)
                    {
                        iitem.AcceptInboxItem (false);
                    }
                }

                Refresh ();
                CGame.menuLayer.RefreshMapGUIInboxItemCount ();
                break;
            }
        }
        
        void OnBtn_Close_Input (ref POINTER_INFO ptr)
        {
            switch (ptr.evt)
            {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                
                if (!ptr.targetObj.IsReleaseEnabled)
                    break;

                // No tap sound here because OnClose plays it.
                StartCoroutine(OnClose());
                break;
            }
        }
        #endregion
        #region --- ---

        /// <summary>
        /// Plays the tap sound, waits 0.1 s, plays the hide sound and hide animation, and only then
        /// asks the popup layer to close the inbox.
        /// </summary>
        IEnumerator OnClose ()
        {
            SoundManager.PlayButtonTapSound ();
            yield return new WaitForSeconds (0.1f);
            SoundManager.PlayHidePopupSound ();
            yield return StartCoroutine (PlayHideAnim ());
            CGame.popupLayer.CloseInboxGUI ();
        }

        #endregion
    }
}
