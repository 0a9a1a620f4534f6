/*
 * Places Drako and Neander enemies on level editor blocks. The first button selects Drako and the
 * second selects Neander. A press places the chosen type where allowed, and a click selects
 * whichever of the two the block holds.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutDrako : LevelEditorMode {
		
	private int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Character_Enemy_Drako - 1 + 1;
		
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
		// Only indexes 0 and 1 are handled; any other index leaves currentType at its previous
		// value.
		switch(index)
		{
			case 0:
				currentType = (int)LevelElement.eElementType.Character_Enemy_Drako;
				break;
			case 1:
				currentType = (int)LevelElement.eElementType.Neander;
				break;
		}
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be))
		{
			LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement(le, be);	
			
			// A new Drako gets a right fire direction, which is applied through SetFireDirection
			// after it is put on the block.
			if (le is Drako)
			{
				((Drako)le).firedirection = Drako.eFireDirection.right;
				((Drako)le).SetFireDirection(((Drako)le).firedirection);
			}
		}
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{
		Drako d = be.GetDrako;
		Neander n = be.GetNeander;
		
		if (d!=null)
		{
			LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetDrako);
		}
		
		// Checked after the Drako, so when both are present the Neander selection call runs last.
		if (n!=null)
		{
			LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetNeander);
		}
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		
	}
}
