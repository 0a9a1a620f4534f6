/*
 * Places key doors and keys, and edits the set of dark-room cells of the selected key door. The
 * checked button picks Key_Door (button 0) or Key (button 1), and mouse-down places that element
 * and at once selects it on the block. While SetDarkPlacingMode(true) is on, placing is off and
 * each click toggles the clicked cell in the selected KeyDoor's roomDarks list. OP_KeyDoor then
 * redraws the dark cells.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutKeyDoor : LevelEditorMode {
	
	public static LEM_PutKeyDoor instance;
	int currentType;
	
	public List<UIRadioBtn> buttons;
	
	bool isDarkPlacing;
	
	public override void Init () {
		foreach (UIRadioBtn b in buttons) {
			b.SetValueChangedDelegate(On_TypeChanged);
		}
		
		currentType = (int)LevelElement.eElementType.Key_Door;
		buttons[0].Value = true;
	}
	
	void On_TypeChanged (IUIObject uiobj) {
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
		// Indexes other than 0 and 1 keep the previous type.
		switch (index) {
		case 0:
			currentType = (int)LevelElement.eElementType.Key_Door;
			break;
		case 1:
			currentType = (int)LevelElement.eElementType.Key;
			break;
		}
	}
	
	public override void Awake () {
		base.Awake ();
		instance = this;
	}
	
	public void SetDarkPlacingMode (bool flag) {
		isDarkPlacing = flag;
	}
	
	public override void OnBlockMouseDown (BlockEditor be){
		if (isDarkPlacing) return;
		
		if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentType, be)) {
			LevelElement obj = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentType)) as LevelElement;
			LevelEditorLogic.instance.PutLevelElement (obj, be);
			// Selecting the new element right after placing it lets its settings be edited without
			// a second click.
			switch (currentType) {
			case (int)LevelElement.eElementType.Key_Door:
				LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetKeyDoor);
				break;
			case (int)LevelElement.eElementType.Key:
				LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetKey);
				break;
			}
		}
			
		
	}

	public override void OnBlockMouseUp (BlockEditor be){
	}
	
	public override void OnBlockMouseUpAsButton (BlockEditor be){
		
		if (isDarkPlacing) {
			
			bool contained = false;
			// Cells are matched by their x and y values, not by reference, so a different Grid
			// object for the same cell counts as present.
			foreach (Grid g in ((KeyDoor) LevelEditorLogic.instance.SelectedLevelElement).roomDarks) {
				if (be.block.grid.x == g.x && be.block.grid.y == g.y) {
					contained = true;
				}
			}
			// This acts as a toggle: an absent cell is added and a present one is removed, so
			// clicking cell (2,3) twice leaves the list as it was.
			if (!contained) {
				((KeyDoor) LevelEditorLogic.instance.SelectedLevelElement).roomDarks.Add(be.block.grid);
			} else {
				// Only the first matching entry is removed.
				for (int i=0; i< ((KeyDoor) LevelEditorLogic.instance.SelectedLevelElement).roomDarks.Count; i++) {
					Grid g = ((KeyDoor) LevelEditorLogic.instance.SelectedLevelElement).roomDarks[i];
					if (be.block.grid.x == g.x && be.block.grid.y == g.y) {
						((KeyDoor) LevelEditorLogic.instance.SelectedLevelElement).roomDarks.RemoveAt(i);
						break;
					}
				}
			}
			
			OP_KeyDoor.instance.UpdateRoomDarkVisual();
		} else {
			
		}
	}

	public override void OnBlockMouseDrag (BlockEditor be){
	}

	public override void OnBlockMouseOver (BlockEditor be){
	}
	
}
