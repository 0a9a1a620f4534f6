/*
 * Places blockad elements on level editor blocks. Button i maps to Wall_Blockad + i. A press
 * places that type only where LevelEditorLogic allows, and a click selects the block together with
 * its blockad.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutBlockad : LevelEditorMode {
		
	private int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Wall_Blockad - 1 + 1;
		
		buttons[0].Value = true;
	}
	
	void On_typeChanged(IUIObject uiobj)
	{
		UIRadioBtn btn = (UIRadioBtn)uiobj;
		if (btn.Value)
		{			
			for(int i=0;i<this.buttons.Count;i++)
			{
				if (btn==this.buttons[i])
				{
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode(int index)
	{		
		// For example, index 1 gives Wall_Blockad + 1; Init's starting value equals the value for
		// index 0.
		currentType = ((int)LevelElement.eElementType.Wall_Blockad - 1) + (index + 1);
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		// A refused placement does nothing here; this mode never removes or replaces an existing
		// element.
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
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetBlockad);
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
			
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
			
	}
}
