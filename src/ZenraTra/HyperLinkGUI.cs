/*
 * Turns a list row into a tappable link: the label shows the alias, and a tap or release on the
 * row's button opens the stored link. Init stores both strings, sizes the button to one text line,
 * binds the handler and then fills the label.
 */
using UnityEngine;

namespace ZenraTra
{
	[RequireComponent(typeof(UIListItemContainer))]
	public class HyperLinkGUI : MonoBehaviour
	{
		public UIButton btn_link;
		public SpriteText lbl_text;

		private string _link;
		private string _alias;

		public void Init(string link, string alias)
		{
			_link = link;
			_alias = alias;
			InitLabels();
			InitButtons();
            RefreshLocalization();
		}

		private void InitLabels ()
		{
		    // The button keeps its width, and its height becomes one characterSize.
		    btn_link.SetSize(btn_link.width, lbl_text.characterSize);
        }
        
        public void RefreshLocalization()
        {
            lbl_text.SetText(_alias);

            // No PackedSprite is required on this row. Without one, the label text is still set,
            // but bounds and row height are left as they are.
            if (GetComponent<PackedSprite>() == null)
            {
                return;
            }

            lbl_text.UpdateBounds();

            if (lbl_text.GetNumberOfLines() > 0)
            {
                GetComponent<PackedSprite>().SetSize(0, lbl_text.GetNumberOfLines() * lbl_text.characterSize);
            }
            else
            {
                GetComponent<PackedSprite>().SetSize(0, lbl_text.lineSpacing);
            }
        }

        private void InitButtons()
		{
			btn_link.SetInputDelegate(OnBtn_Link_Input);
		}

		private void OnBtn_Link_Input(ref POINTER_INFO ptr)
		{
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
                    // Opens _link only for TAP or RELEASE events from a button that reports
                    // IsReleaseEnabled.
                    if (!(ptr.targetObj as UIButton).IsReleaseEnabled) break;
                    Application.OpenURL(_link);
					break;
			}
		}
	}
}
