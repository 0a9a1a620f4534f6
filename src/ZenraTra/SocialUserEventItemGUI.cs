/*
 * Fills one list row with a social event's text and the player's name, showing "N/A" for whichever
 * one the event does not supply.
 */
using UnityEngine;

namespace ZenraTra
{
    public class SocialUserEventItemGUI : MonoBehaviour
    {
        public SpriteText lbl_name;
        public SpriteText lbl_event;
        public PackedSprite ps_user_pic;

        SocialPlayerEvent _socialUserEvent;

        /// <summary>
        /// Must run before InitLabels, which reads the stored event without a null check.
        /// </summary>
        public void Init(SocialPlayerEvent socialUserEvent)
        {
            _socialUserEvent = socialUserEvent;
            InitLabels();
        }

        public void InitLabels()
        {
            var eventString = _socialUserEvent.GetEventString();
            lbl_event.SetText(eventString != null ? eventString : "N/A");

            var spRef = _socialUserEvent.GetSocialPlayer();
            lbl_name.SetText(spRef != null ? spRef.name : "N/A");
        }
    }
}
