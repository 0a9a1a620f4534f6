/*
 * Places teleports. The checked radio button's index offsets Teleport to pick the enum value, and
 * mouse-down instantiates the prefab from Storage when LevelEditorLogic allows it. A click selects
 * the block's teleport.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutTeleport : LevelEditorMode {
	
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		currentType = (int)(LevelElement.eElementType.Teleport);
		buttons[0].Value = true;
	}
	
	void On_typeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		// Only the button turning on changes the type; the event for the button turning off is
		// ignored.
		if (rb.Value) {
			for (int i=0; i<buttons.Count; i++) {
				if (rb == buttons[i]) {
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode(int index) {
		// Button i gives Teleport + i, so the second button gives Teleport + 1, and the enum
		// values must be contiguous in button order.
		currentType = index + (int) LevelElement.eElementType.Teleport;
	}
	
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
		} else {
			
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
		
	}

	public override void OnBlockMouseUpAsButton (BlockEditor be) {
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetTeleport);
	}
	
	public override void OnBlockMouseDrag (BlockEditor be){
	
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
	
}
