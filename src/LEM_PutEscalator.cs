/*
 * Lets the level editor place either an escalator or an impact disk on a clicked block, chosen
 * with radio buttons. The button handler stores the chosen enum value in currentType. Mouse-down
 * instantiates that type's prefab from Storage when LevelEditorLogic allows it, and a click
 * selects whatever escalator or disk the block holds.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutEscalator : LevelEditorMode {
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_typeChanged);
		}
		
		// The default matches button 0, which is switched on next, so the type and the checked
		// button agree from the start.
		currentType = (int)LevelElement.eElementType.Escalator;
		buttons[0].Value = true;
	}
	
	void On_typeChanged(IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		// The value-changed handler also runs when a button turns off; only the newly checked
		// button picks the mode.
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
		// Indexes other than 0 and 1 leave currentType unchanged.
		switch (index) {
		case 0:
			currentType = (int)LevelElement.eElementType.Escalator;
			break;
		case 1:
			currentType = (int)LevelElement.eElementType.ImpacktDisk;
			break;
		}
	}	
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		
		Escalator escalator = be.GetEscalator; 
		ImpacktDisk impactdisc = be.GetImpactDisc;
		
		// An escalator takes precedence when a block holds both an escalator and an impact disk.
		if (escalator != null) {
			LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetEscalator);
		} else if (impactdisc != null) {
			LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetImpactDisc);
		}
	}

	public override void OnBlockMouseDrag (BlockEditor be){
	
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
}
