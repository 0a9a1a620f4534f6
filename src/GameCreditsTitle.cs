/*
 * Sets a black-bordered credits title label, clipped between y 280 and -280, then sizes the
 * attached PackedSprite, if there is one, to the label's line count.
 */
using UnityEngine;
using ZenraTra;

public class GameCreditsTitle : MonoBehaviour
{
	public SpriteText lbl_title;
	
	private string title;
	
	public void Init(string title_)
	{
		title = title_;
		
		InitLabels();
	}
	
	private void InitLabels()
	{
		lbl_title.borderColor = new Color(0, 0, 0);
		
		lbl_title.topClipPosition = new Vector3(0f, 280f, 0f);
		lbl_title.bottomClipPosition = new Vector3(0f, -280f, 0f);
		
		lbl_title.SetText(title);
		
		RefreshLocalization();
	}
	
	public void RefreshLocalization()
	{
		lbl_title.SetText(title);
		
		PackedSprite ps = GetComponent<PackedSprite>();
		
		// Without a PackedSprite the text is still set but nothing is resized.
		if (ps == null)
			return;
		
		if (lbl_title.GetNumberOfLines() > 0)
		{
			// Height is 20 per line, so two lines give 40; an empty label gets 10.
			ps.SetSize(0, lbl_title.GetNumberOfLines() * 20);
		}
		else
		{
			ps.SetSize(0, 10);
		}
	}
}
