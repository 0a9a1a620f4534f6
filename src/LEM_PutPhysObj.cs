/*
 * Edits physics objects built from walls. Init checks the first type button and clears the
 * selection unless the OP_PhysObj panel is open. With isMode_Add, a click adds an unparented wall
 * to the object being baked; otherwise it selects the clicked wall and hides the clipboard.
 * Disabling the component closes the open object panel.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutPhysObj : LevelEditorMode {
	
	public static LEM_PutPhysObj instance = null;
	
	public bool isMode_Add;
	
	public List<UIRadioBtn> typeButtons;
	
	public override void Init () {
		foreach (UIRadioBtn b in typeButtons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		typeButtons[0].Value =true;
		
		// The current selection is kept only while the physics object panel exists and is active
		// in the hierarchy.
		if (OP_PhysObj.instance == null || !OP_PhysObj.instance.gameObject.activeInHierarchy) {
			LevelEditorLogic.instance.SetSelectedBlockEditor((BlockEditor) null);
		}
	}
	
	void On_TypeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		if (rb.Value) {
			for (int i=0; i<typeButtons.Count; i++) {
				if (rb == typeButtons[i]) {
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode(int index) {
	}
	
	public override void Awake () {
		base.Awake ();
		instance = this;
	}
	
	public void OnDisable() {
		LevelEditorLogic.instance.CloseCurrentObjectPanel();
	}
		
	public override void OnBlockMouseDown (BlockEditor be){
	}
	
	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		
		if (isMode_Add) {
			Wall w = be.GetWall;
			// Only walls whose Parent is -1 are passed to AddWallToBaked; other walls are ignored.
			if (w != null && w.Parent == -1) {
				OP_PhysObj.instance.AddWallToBaked(w);
			}
		} else {
			if (be.GetWall != null) {
				LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetWall);
				LEM_Default.instance.HideClipboard();
			}
		}
		
	}
	
	public override void OnBlockMouseDrag (BlockEditor be){

	}
	
	public override void OnBlockMouseOver (BlockEditor be){

	}
	
}
