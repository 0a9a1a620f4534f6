/*
 * Places ghosts and edits the path of the selected ghost. In normal use the checked button offsets
 * Character_Enemy_Ghost_Blue to pick a ghost type, mouse-down puts one on the block, and a click
 * selects the block's ghost. After SetPathPlacing(true), mouse-down places nothing and each click
 * appends the clicked cell to the selected ghost's path, then asks OP_Ghost to redraw it.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutGhost : LevelEditorMode {

	public static LEM_PutGhost instance;
	
	int currentGhostType;
	bool isPlacingPathPoint;
	
	public List<UIRadioBtn> ghostButtons;
	
	public override void Init () {
		foreach (UIRadioBtn b in ghostButtons) {
			b.SetValueChangedDelegate(On_GhostTypeChanged);
		}
		
		currentGhostType = (int)(LevelElement.eElementType.Character_Enemy_Ghost_Blue);
		ghostButtons[0].Value = true;
	}
	
	void On_GhostTypeChanged (IUIObject uiobj) {
		UIRadioBtn rb = (UIRadioBtn) uiobj;
		
		if (rb.Value) {
			for (int i=0; i<ghostButtons.Count; i++) {
				if (rb == ghostButtons[i]) {
					SetMode(i);
					break;
				}
			}
		}
	}
	
	void SetMode (int ghostIndex) {
		// Button i maps to Character_Enemy_Ghost_Blue + i, so the ghost enum values must be
		// contiguous in button order.
		currentGhostType = ghostIndex + (int)LevelElement.eElementType.Character_Enemy_Ghost_Blue;
	}
	
	public void SetPathPlacing (bool flag) {
		isPlacingPathPoint = flag;
	}
	
	public override void Awake () {
		base.Awake ();
		instance = this;
	}
	
	public override void OnBlockMouseDown (BlockEditor be){
		// Path editing suppresses placement so that clicks only add path points.
		if (isPlacingPathPoint) return;
		
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentGhostType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentGhostType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
		} else {
			
		}
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		
		if (isPlacingPathPoint) {
			// The selected element must be a Ghost while path placing is on, or this cast throws.
			Ghost gc = (Ghost) LevelEditorLogic.instance.SelectedLevelElement;
			
			// Skips a point equal to the last path point or, on an empty path, equal to the
			// ghost's own cell, so no zero-length step is added.
			if ((gc.path.Count > 0 && gc.path[gc.path.Count-1] == be.block.grid) || (gc.path.Count == 0 && be.block.grid == gc.grid)) {
				return;
			}
			
			gc.path.Add(be.block.grid);
			OP_Ghost.instance.UpdatePathVisual();
		} else {
			LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetGhost);
		}
	}

	public override void OnBlockMouseDrag (BlockEditor be){
		
	}

	public override void OnBlockMouseOver (BlockEditor be){
		
	}
	
}
