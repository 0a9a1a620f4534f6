/*
 * Tags a picture object with the inbox item id it shows.
 */
using UnityEngine;

namespace ZenraTra
{
    public class InboxGUIItemPic : MonoBehaviour
    {
        public InboxItem.eItemId ItemId;
    }
}
