/*
 * Shows a friend's photo on the map by setting it as the button's full texture.
 */
using UnityEngine;
using ZenraTra;

namespace ZenraTra
{
	public class MapUserGUI : MonoBehaviour
	{
		public UIButton btn_pic;
	
		SocialPlayer _friend;
	
		public void Init(SocialPlayer friend)
		{
			_friend = friend;
			InitButtons();
		}
	
		void InitButtons()
		{
			btn_pic.renderer.material.mainTexture = _friend.photo;
			btn_pic.SetUVs(new Rect(0, 0, 1, 1));
		}
	}
}
