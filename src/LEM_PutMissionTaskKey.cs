/*
 * Places mission task keys. The checked radio button sets the type, and mouse-down instantiates
 * that type's prefab from Storage and puts it on the block when LevelEditorLogic allows it. A
 * click selects the block's mission task key.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutMissionTaskKey : LevelEditorMode {
	
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.MissionTaskKey;
		// Turning on the first button matches the default just set; if this fires the handler,
		// SetMode(0) yields the same value.
		buttons[0].Value = true;
	}
	
	void On_typeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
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
		// Button index is an offset from MissionTaskKey, so those enum values must be contiguous in
		// button order.
		currentType = index + (int)LevelElement.eElementType.MissionTaskKey;
	}	
	
	public override void OnBlockMouseDown (BlockEditor be){
		// When this check fails, nothing is placed and mouse-down has no other effect.
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetMissionTaskKey);
	}

	public override void OnBlockMouseDrag (BlockEditor be){
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
}
