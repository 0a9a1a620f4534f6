using UnityEngine;

/// <summary>
/// For each pic that represent itemn.
/// </summary>
public class InboxGUIItemPic : MonoBehaviour 
{
	/// <summary>
	/// Row shows this pic only when its entry's item id equals this value.
	/// </summary>
	public InboxItem.eItemId ItemId;
}
