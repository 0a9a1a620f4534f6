/*
 * Places lasers on blocks and selects the block's laser on click. Mouse-down asks LevelEditorLogic
 * whether the selected type may go on the block, then picks the prefab depending on whether the
 * block holds a wall.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

/// <summary>
/// Editor mode that places lasers. The button index is an offset from Laser.
/// </summary>
public class LEM_PutLaser : LevelEditorMode {
	
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Laser;
		buttons[0].Value = true;
	}
	
	void On_typeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		// Only the button being switched on sets the mode; the call for the button being switched
		// off is ignored.
		if (rb.Value) {
			for (int i=0; i<buttons.Count; i++) {
				if (rb == buttons[i]) {
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode (int index) {
		// Laser enum values must be contiguous from Laser in button order.
		currentType = index + (int)LevelElement.eElementType.Laser;
	}	
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			// With no wall, the selected type is instantiated. On a block with a wall, the enum
			// value one past it is used instead, so a selected Laser + k becomes Laser + k + 1.
			if (be.GetWall == null) {
				LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
				LevelEditorLogic.instance.PutLevelElement (obj, be);
			} else {
				LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)(currentType+1))) as LevelElement;
				LevelEditorLogic.instance.PutLevelElement (obj, be);
			}
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetLaser);
	}

	public override void OnBlockMouseDrag (BlockEditor be){
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
}
