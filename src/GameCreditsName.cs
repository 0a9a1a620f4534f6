/*
 * Sets a black-bordered credits name label, clipped between y 280 and -280, and sizes the attached
 * PackedSprite to the label's line count.
 */
using UnityEngine;
using ZenraTra;

public class GameCreditsName : MonoBehaviour
{
	public SpriteText lbl_name;
	
	private string _name;
	
	public void Init(string name)
	{
		_name = name;
		
		InitLabels();
	}
	
	private void InitLabels()
	{
		lbl_name.borderColor = new Color(0, 0, 0);
		
		lbl_name.topClipPosition = new Vector3(0f, 280f, 0f);
		lbl_name.bottomClipPosition = new Vector3(0f, -280f, 0f);
		
		lbl_name.SetText(_name);
		
		RefreshLocalization();
	}
	
	public void RefreshLocalization()
	{
		lbl_name.SetText(_name);
		
		if (lbl_name.GetNumberOfLines() > 0)
		{
			// Height is 40 per line, so a three-line name gives 120; an empty label falls back to
			// 20.
			GetComponent<PackedSprite>().SetSize(0, lbl_name.GetNumberOfLines() * 40);
		}
		else
		{
			GetComponent<PackedSprite>().SetSize(0, 20);
		}
	}
}
