/*
 * Editor panel for walls baked into a physics object. A wall whose Parent is -1 gets the panel
 * that creates a new object from it. A wall already in an object gets the object panel, with a
 * marker on each of its walls. The object's walls are held in physWalls, and its freeze settings
 * are stored in the level's physObjProp as Unity RigidbodyConstraints flags, keyed by the object's
 * Parent id. Create, add and delete rebake or detach walls and reselect the block editor.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class OP_PhysObj : ObjectPanel {

	public static OP_PhysObj instance;

    public GameObject physPoint_prefab;
    private List<GameObject> physPoints;
	/// <summary>
	/// Walls of the shown physics object. Index 0 is used to find the object's Parent id and its
	/// container.
	/// </summary>
	private List<Wall> physWalls;

	public GameObject pnl_original;
	public GameObject pnl_phys;

	public UIButton btn_create_original;
	public UIButton btn_delete_phys;
	public UIStateToggleBtn toggle_add_phys;

	public UIStateToggleBtn toggle_FH_phys;
	public UIStateToggleBtn toggle_FV_phys;
    public UIStateToggleBtn toggle_FR_phys;

	public UIButton btn_color_phys;
	public UIButton btn_colorAll_phys;




    public override void Init() {
		btn_create_original.SetInputDelegate(OnBtn_Create_Input);
		btn_delete_phys.SetInputDelegate(OnBtn_Delete_Input);
		toggle_add_phys.SetValueChangedDelegate(OnToggle_Add_Changed);
		btn_color_phys.SetInputDelegate(OnBtn_Color_Input);
		btn_colorAll_phys.SetInputDelegate(OnBtn_ColorAll_Input);

		toggle_FH_phys.SetValueChangedDelegate(OnToggle_Freeze_Changed);
        toggle_FV_phys.SetValueChangedDelegate(OnToggle_Freeze_Changed);
        toggle_FR_phys.SetValueChangedDelegate(OnToggle_Freeze_Changed);
    }

	void OnEnable() {
		instance = this;

		pnl_original.SetActive(false);
		pnl_phys.SetActive(false);

		Wall selectedWall = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

		if(selectedWall.Parent == -1){
			pnl_original.SetActive(true);
		}else{
			pnl_phys.SetActive(true);

			physWalls = LevelEditorLogic.instance.loadedLevel.GetBakedWalls(selectedWall.Parent);
			UpdatePhysVisual();

			// Switches to the physics-object placing mode, going through the default mode first,
			// unless that mode is already active.
			if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutPhysObj)){
				LevelEditorLogic.instance.RestoreDefaultLEM();
				LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putPhysObj);
			}

			// Stored flags use Unity's RigidbodyConstraints values: 2 is FreezePositionX, 4
			// FreezePositionY and 64 FreezeRotationZ. Toggle state 0 means frozen, so a stored 58
			// (2|8|16|32) puts only the horizontal toggle at 0. A missing entry counts as 0 and
			// leaves all three toggles at 1.
			int prop = 0;
			if(LevelEditorLogic.instance.loadedLevel.physObjProp.ContainsKey(physWalls[0].Parent)){
				prop = LevelEditorLogic.instance.loadedLevel.physObjProp[physWalls[0].Parent];
			}

			if( (prop & 2) == 2){
				toggle_FH_phys.SetToggleState(0);
			}else{
				toggle_FH_phys.SetToggleState(1);
			}

			if( (prop & 4) == 4){
				toggle_FV_phys.SetToggleState(0);
			}else{
				toggle_FV_phys.SetToggleState(1);
			}

			if( (prop & 64) == 64){	
				toggle_FR_phys.SetToggleState(0);
			}else{
				toggle_FR_phys.SetToggleState(1);
			}	
		}

		toggle_add_phys.SetToggleState(1);

		LEM_Default.instance.HideClipboard();
	}

	/// <summary>
	/// Removes the markers and resets the add toggle to state 1 whenever the panel is hidden.
	/// </summary>
	void OnDisable(){
		ClearVisuals();

		toggle_add_phys.SetToggleState(1);
	}

	public void ClearVisuals() {
		if (physPoints != null) {
			foreach (GameObject go in physPoints) {
				Destroy(go);
			}
		}
		physPoints = new List<GameObject>();
	}

    /// <summary>
    /// Rebuilds the markers, one at each wall's world position, parented to this panel. physWalls
    /// must be set before this runs.
    /// </summary>
    public void UpdatePhysVisual() {
		ClearVisuals();

		foreach (Wall wall in physWalls) {
			GameObject visObj = Instantiate(physPoint_prefab) as GameObject;
			visObj.transform.parent = transform;
			visObj.transform.position = wall.transform.position;
			physPoints.Add(visObj);
		}
    }

	/// <summary>
	/// Joins a wall to the shown object. The old container and Parent id are read from physWalls[0]
	/// before rebaking, and the old freeze entry is dropped. The enlarged list is then baked, the
	/// new body is made kinematic, and the old container is destroyed. The freeze toggles return to
	/// state 1 to match the dropped entry.
	/// </summary>
	public void AddWallToBaked(Wall wall){
		Transform tmpt = physWalls[0].transform.parent;
		int parent = physWalls[0].Parent;
		LevelEditorLogic.instance.loadedLevel.physObjProp.Remove(parent);

		physWalls.Add(wall);
		LevelEditorLogic.instance.loadedLevel.BakeSelectedWalls(physWalls);

		LevelEditorLogic.instance.loadedLevel.GetMovingObject( ((Wall)LevelEditorLogic.instance.SelectedLevelElement).Parent ).rigidbody.isKinematic = true;
		UpdatePhysVisual();
		LevelEditorLogic.instance.SetSelectedBlockEditor(LevelEditorLogic.instance.SelectedBlockEditor, LevelEditorLogic.instance.SelectedBlockEditor.GetWall );



		Destroy(tmpt.gameObject);

		LEM_Default.instance.HideClipboard();

		toggle_FH_phys.SetToggleState(1);
		toggle_FV_phys.SetToggleState(1);
		toggle_FR_phys.SetToggleState(1);
	}

	private void OnBtn_Create_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				physWalls = new List<Wall>();
				physWalls.Add((Wall)LevelEditorLogic.instance.SelectedLevelElement);
				LevelEditorLogic.instance.loadedLevel.BakeSelectedWalls(physWalls);

				LevelEditorLogic.instance.loadedLevel.GetMovingObject( ((Wall)LevelEditorLogic.instance.SelectedLevelElement).Parent ).rigidbody.isKinematic = true;
				// A new object starts with Z position and X and Y rotation frozen, the same base
				// that OnToggle_Freeze_Changed always includes.
				LevelEditorLogic.instance.loadedLevel.physObjProp.Add(physWalls[0].Parent, (int)(RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY));
				UpdatePhysVisual();


				RigidbodyConstraints freeze = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

				if(LevelEditorLogic.instance.loadedLevel.physObjProp.ContainsKey(physWalls[0].Parent)){
					LevelEditorLogic.instance.loadedLevel.physObjProp[physWalls[0].Parent] = (int)freeze;
				}else{
		        	LevelEditorLogic.instance.loadedLevel.physObjProp.Add(physWalls[0].Parent, (int)freeze);
				}

				LevelEditorLogic.instance.SetSelectedBlockEditor(LevelEditorLogic.instance.SelectedBlockEditor, LevelEditorLogic.instance.SelectedBlockEditor.GetWall );

				LEM_Default.instance.HideClipboard();
				break;
			default :
				break;
		}
	}

	/// <summary>
	/// Detaches the selected wall: it leaves physWalls, its Parent becomes -1, and it moves back
	/// onto the block at its grid cell. An empty container is destroyed along with its freeze
	/// entry, and the selection is cleared. Otherwise the block holding the container's first child
	/// is selected.
	/// </summary>
	private void OnBtn_Delete_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				int parent = ((Wall)LevelEditorLogic.instance.SelectedLevelElement).Parent;
				GameObject go = LevelEditorLogic.instance.loadedLevel.GetMovingObject(parent);

				Wall wall = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

				physWalls.Remove(wall);

				int tmpInt = wall.Parent;
				wall.Parent = -1;

				foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors){
					if(be.block.grid.x == wall.grid.x && be.block.grid.y == wall.grid.y){
						wall.transform.parent = be.block.transform;
						wall.transform.localPosition = Vector3.zero;
						break;
					}
				}

				// Reparenting takes effect at once, so childCount already excludes the detached
				// wall.
				if(go.transform.childCount == 0){
					Destroy(go);
					LevelEditorLogic.instance.loadedLevel.physObjProp.Remove(tmpInt);
					LevelEditorLogic.instance.SetSelectedBlockEditor(null);
				}else{
					LevelElement lem = go.transform.GetChild(0).GetComponent<LevelElement>();

					foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors){
						if(be.block.levelElements.Contains(lem)){
							LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetWall);
							break;
						}
					}
				}


				toggle_add_phys.SetToggleState(1);
				UpdatePhysVisual();
				break;
			default :
				break;
		}
	}
	private void OnBtn_Color_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				Wall wall = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

				int color = (int)wall.WallColor;

				// The loop steps at least once, wraps to 0 at MAX and skips colours the wall does
				// not have. If only the current colour is available, it comes back to it.
				do{
					color ++;
					if(color >= (int)Wall.eWallColor.MAX) color = 0;
				}while(!wall.HasColor(color));

				wall.WallColor = (Wall.eWallColor)color;

				// Keeps the wall-editing mode's colour in step, when that mode exists.
				if(LEM_EditWall.instance != null){
					LEM_EditWall.instance.color = color;
				}

				break;
			default :
				break;
		}
	}

	/// <summary>
	/// Picks the selected wall's next colour as OnBtn_Color_Input does. Each wall of the object
	/// then gets the first colour it has at or after that pick: with a pick of 2, a wall lacking 2
	/// but having 3 gets 3.
	/// </summary>
	private void OnBtn_ColorAll_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				Wall selectedWall = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

				int selectedColor = (int)selectedWall.WallColor;

				do{
					selectedColor ++;
					if(selectedColor >= (int)Wall.eWallColor.MAX) selectedColor = 0;
				}while(!selectedWall.HasColor(selectedColor));

				foreach(Wall wall in physWalls){
					int color = selectedColor;

					while(!wall.HasColor(color)){
						color ++;

						if(color >= (int)Wall.eWallColor.MAX) color = 0;
					}

					wall.WallColor = (Wall.eWallColor)color;
				}
				break;
			default :
				break;
		}
	}

	private void OnToggle_Add_Changed(IUIObject uiobj) {
        UIStateToggleBtn tgl = uiobj as UIStateToggleBtn;
        // State 0 turns the placing mode's add flag on and state 1 turns it off. Nothing happens
        // while that mode has no instance.
        switch (tgl.StateNum) {
            case 0:
                if(LEM_PutPhysObj.instance != null){
					LEM_PutPhysObj.instance.isMode_Add = true;
				}
                break;
            case 1:
                if(LEM_PutPhysObj.instance != null){
					LEM_PutPhysObj.instance.isMode_Add = false;
				}
                break;
        }
    }

	/// <summary>
	/// Rebuilds the flags from all three toggles, each at state 0 adding its axis to the base. With
	/// vertical and rotation frozen, the stored value is 8|16|32|4|64 = 124.
	/// </summary>
	private void OnToggle_Freeze_Changed(IUIObject uiobj) {
		RigidbodyConstraints freeze = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;

		if(toggle_FH_phys.StateNum == 0){
			freeze |= RigidbodyConstraints.FreezePositionX;
		}

		if(toggle_FV_phys.StateNum == 0){
			freeze |= RigidbodyConstraints.FreezePositionY;
		}

		if(toggle_FR_phys.StateNum == 0){
			freeze |= RigidbodyConstraints.FreezeRotationZ;
		}

		if(LevelEditorLogic.instance.loadedLevel.physObjProp.ContainsKey(physWalls[0].Parent)){
			LevelEditorLogic.instance.loadedLevel.physObjProp[physWalls[0].Parent] = (int)freeze;
		}else{
        	LevelEditorLogic.instance.loadedLevel.physObjProp.Add(physWalls[0].Parent, (int)freeze);
		}
    }
}
