/*
 * Places characters on level editor blocks and replaces any character already there. The radio
 * buttons set currentCharType through SetMode. A press places that type where allowed; otherwise
 * it removes the block's character and tries once more. A click selects the block and its
 * character.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutCharacter : LevelEditorMode {
	
	private int currentCharType;
	
	public List<UIRadioBtn> charButtons;
	
	public override void Init () {
		foreach (UIRadioBtn b in charButtons) {
			b.SetValueChangedDelegate(On_CharTypeChanged);
		}
		
		// Button 0 maps to dratanex; button i to i values after it in the enum.
		currentCharType = (int)LevelElement.eElementType.Character_Friend_DrataNex - 1 + 1;
		
		charButtons[0].Value = true;
	}
	
	void On_CharTypeChanged(IUIObject uiobj)
	{
		UIRadioBtn btn = (UIRadioBtn)uiobj;
		if (btn.Value)
		{			
			for(int i=0;i<this.charButtons.Count;i++)
			{
				if (btn==this.charButtons[i])
				{
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode(int charIndex)
	{		
		// Index 2, for example, gives Character_Friend_DrataNex + 2.
		currentCharType = ((int)LevelElement.eElementType.Character_Friend_DrataNex - 1) + (charIndex + 1);
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentCharType, be))
		{
			LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentCharType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement(le, be);
		}else{
			Character ch = be.GetCharacter;
			if (ch!=null)
			{
				GameObject go = ch.gameObject;
				be.block.levelElements.Remove(ch);
				GameObject.Destroy(go);
				
				if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentCharType, be))
				{
					LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentCharType)) as LevelElement;
					LevelEditorLogic.instance.PutLevelElement(le, be);
				}
			}
		}
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{
		// Selection happens on click release, separately from the placing done on press.
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetCharacter);
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		
	}
}
