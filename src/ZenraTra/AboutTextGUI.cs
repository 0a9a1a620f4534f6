/*
 * Fills a list row with one block of text and sizes the row's sprite to fit the number of lines
 * that text takes.
 */
using UnityEngine;

namespace ZenraTra
{
	[RequireComponent(typeof(UIListItemContainer))]
	[RequireComponent(typeof(PackedSprite))]
	public class AboutTextGUI : MonoBehaviour
	{
		public SpriteText lbl_text;

		private string atxt;

		public void Init(string text)
		{
		    atxt = text;
			InitLabels();
			RefreshLocalization();
		}

		public void InitLabels ()
		{
		    lbl_text.borderColor = new Color(0, 0, 0);
		    lbl_text.topClipPosition = new Vector3(0f, 240, 0f);
            lbl_text.bottomClipPosition = new Vector3(0f, -170, 0f);
            lbl_text.SetText(atxt);
			RefreshLocalization();
		}

		public void RefreshLocalization()
		{
		    lbl_text.SetText(atxt);
            lbl_text.UpdateBounds();

		    if (GetComponent<PackedSprite>() == null)
		    {
		        return;
		    }

		    // Row height is the line count times characterSize; for example, 3 lines at size 20
		    // give 60. A label with no lines falls back to lineSpacing rather than zero height.
		    if (lbl_text.GetNumberOfLines() > 0)
		    {
                GetComponent<PackedSprite>().SetSize(0, lbl_text.GetNumberOfLines() * lbl_text.characterSize);
		    }
		    else
		    {
                GetComponent<PackedSprite>().SetSize(0, lbl_text.lineSpacing);
		    }
        }
	}
}
