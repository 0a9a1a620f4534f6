/*
 * Paints and erases darkness elements on level editor blocks with the mouse. Init wires the radio
 * buttons so the pressed button picks the element type that gets placed. A mouse press decides
 * whether the current stroke places or removes, and during a drag every block the pointer passes
 * over gets that same action. isDragging is set by the drag callback and cleared on release.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_EditDarkness : LevelEditorMode {

	private int currentType;
	private bool isDragging = false;
	private bool isPutting = true;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		
		// Equals LampInvisible, the same value SetMode(0) produces.
		currentType = (int)LevelElement.eElementType.LampInvisible - 1 + 1;
		
		buttons[0].Value = true;
		LevelEditorLogic.instance.SetSelectedBlockEditor(null);
	}
	
	public void OnDisable () {
	
	}
	
	void On_TypeChanged(IUIObject uiobj)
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
		// Button index i maps to LampInvisible + i; for example, index 2 gives LampInvisible + 2.
		currentType = (int)LevelElement.eElementType.LampInvisible - 1 + (index + 1);
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be))
		{
			// Remembered so that a drag which starts on a free block keeps placing instead of
			// erasing.
			isPutting = true;
			
			LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement(le, be);
		}else{
			// A press on a block where the type can't be placed starts an erase stroke: the
			// block's darkness is removed from its block's element list and its object is
			// destroyed.
			isPutting = false;
			Darkness geo = be.GetDarkness;
			GameObject go = geo.gameObject;
			be.block.levelElements.Remove(geo);
			GameObject.Destroy(go);
		}
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		isDragging = false;
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		isDragging = true;
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		if (isDragging)
		{
			if (isPutting)
			{
				if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be))
				{
					LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
					LevelEditorLogic.instance.PutLevelElement(le, be);
				}
			}else{
				Darkness geo = be.GetDarkness;
				// Erasing only touches blocks where placement is refused, which is the same test
				// the press used.
				if (!LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be))
				{
					GameObject go = geo.gameObject;
					be.block.levelElements.Remove(geo);
					GameObject.Destroy(go);
				}
			}
		}
	}
}
