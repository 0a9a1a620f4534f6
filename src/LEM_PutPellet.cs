/*
 * Paints and erases pellets by click and drag. Mouse-down either places the selected pellet type
 * or, where placing is refused and a PacDot is present, removes that dot, and which of the two
 * happened is stored in isDeleting. Dragging sets isDragging, and each block the pointer then
 * passes over is filled or cleared the same way until mouse-up.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutPellet : LevelEditorMode {
	
	int currentType;
	
	public List<UIRadioBtn> typeButtons;
	
	bool isDragging;
	
	bool isDeleting;
	
	public override void Init () {
		
		foreach (UIRadioBtn b in typeButtons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		
		currentType = (int)(LevelElement.eElementType.Yellow_Dot);
		typeButtons[0].Value = true;
		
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
		// Button i maps to Yellow_Dot + i, so the pellet enum values must be contiguous in button
		// order.
		currentType = index + (int) LevelElement.eElementType.Yellow_Dot;
	}
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
			isDeleting = false;
		} else {
			//remove object
			
			PacDot O = be.GetPacDot;
			
			if (O != null) {
				GameObject GO = O.gameObject;
				// The dot is taken out of the block's element list before its GameObject is
				// destroyed, so the list does not keep the destroyed element.
				be.block.levelElements.Remove(O);

				GameObject.Destroy(GO);
				
				isDeleting = true;
			}
		}
	}
	
	public override void OnBlockMouseUp (BlockEditor be){
		isDragging = false;
	}

	public override void OnBlockMouseUpAsButton (BlockEditor be) {
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, (LevelElement) be.GetPacDot);
	}
	
	public override void OnBlockMouseDrag (BlockEditor be){
		isDragging = true;
	}

	public override void OnBlockMouseOver (BlockEditor be){
		if (isDragging ) {
			
			PacDot O = be.GetPacDot;
		
			if (!LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
				
				// A stroke that began by erasing only erases and one that began by placing only
				// places, so a single drag does not mix the two.
				if (isDeleting) {
					//remove object
					if (O != null) {
						GameObject GO = O.gameObject;
						be.block.levelElements.Remove(O);
						GameObject.Destroy(GO);
					}
					
				}
			} else {
				
				if (!isDeleting) {
					LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
					LevelEditorLogic.instance.PutLevelElement (obj, be);
				}
			}
		}
	}
}
