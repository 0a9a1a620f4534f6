/*
 * Places door elements on level editor blocks: button i picks Escape_Door + i, a press places that
 * type where LevelEditorLogic allows, and a click selects the block together with its door.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutDoor : LevelEditorMode {
		
	public static LEM_PutDoor instance;
	
	private int currentType;
	
	public List<UIRadioBtn> typeButtons;
	
	public override void Init () {
		// The static instance is assigned in Init, not in Awake, so it stays null until this mode
		// has been initialised.
		instance = this;
		
		foreach (UIRadioBtn b in typeButtons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Escape_Door - 1 + 1;
		
		typeButtons[0].Value = true;
	}
	
	void On_TypeChanged(IUIObject uiobj)
	{
		UIRadioBtn btn = (UIRadioBtn)uiobj;
		if (btn.Value)
		{			
			for(int i=0;i<this.typeButtons.Count;i++)
			{
				if (btn==this.typeButtons[i])
				{
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode(int index)
	{		
		currentType = ((int)LevelElement.eElementType.Escape_Door - 1) + (index + 1);
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		// A refused placement leaves the block as it is; this mode never removes a door.
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be))
		{
			LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement(le, be);			
		}
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetDoor);
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		
	}
}
