/*
 * Editor panel for a selected key door or key. On enable it shows only the sub-panel that matches
 * the element's type and labels the element's current colour. For a door, it also draws one marker
 * on each dark-room grid cell the door holds. The colour buttons step the element's colour and
 * relabel it. The dark toggle moves the editor into or out of the key-door placing mode with dark
 * placing switched on. The static instance is set on each enable, so other code can ask this panel
 * to redraw the markers.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class OP_KeyDoor : ObjectPanel {
	public static OP_KeyDoor instance;

    public GameObject roomDark_prefab;
    /// <summary>
    /// Markers created by UpdateRoomDarkVisual. Each rebuild or clear destroys the previous markers
    /// and starts a fresh list.
    /// </summary>
    private List<GameObject> roomDarkVisuals;

	public GameObject door;
	public GameObject key;

	public SpriteText lbl_subtype_door;
	public SpriteText lbl_subtype_key;

	public UIButton btn_delete_door;
	public UIButton btn_rotate_door;
	public UIButton btn_switchColor_door;

    public UIStateToggleBtn toggle_DefineDark_door;
    public SpriteText lbl_defineDark_door;

	public UIButton btn_delete_key;
	public UIButton btn_switchColor_key;

	/// <summary>
	/// Colour labels are indexed by the integer value of the door colour, so their order must
	/// follow that colour order. Both labels start at the first entry.
	/// </summary>
	private static string[] subtypes = new string[] { "[Blue]", "[Red]", "[Grey]", "[Yellow]", "[Green]" };

	public override void Init () {
		btn_delete_door.SetInputDelegate(OnBtn_Delete_Input);
		btn_rotate_door.SetInputDelegate(OnBtn_Rotate_Input);
		btn_switchColor_door.SetInputDelegate(OnBtn_SwitchColor_Door_Input);

        toggle_DefineDark_door.SetValueChangedDelegate(OnToggle_DefineDark_Changed);

		btn_delete_key.SetInputDelegate(OnBtn_Delete_Input);
		btn_switchColor_key.SetInputDelegate(OnBtn_SwitchColor_Key_Input);

		lbl_subtype_door.Text = subtypes[0];
		lbl_subtype_key.Text = subtypes[0];
	}

    /// <summary>
    /// Both sub-panels are hidden first, so only the one matching the selection's type is shown.
    /// Any other element type leaves both hidden.
    /// </summary>
    void OnEnable() {
		instance = this;

		door.SetActive(false);
		key.SetActive(false);

        switch (LevelEditorLogic.instance.SelectedLevelElement.type) {
            case LevelElement.eElementType.Key_Door: {
					door.SetActive(true);

					int index = (int)((KeyDoor)LevelEditorLogic.instance.SelectedLevelElement).DoorColor;
					lbl_subtype_door.Text = subtypes[index];

                    UpdateRoomDarkVisual();
					break;
				}
			case LevelElement.eElementType.Key: {
					key.SetActive(true);

					int index = (int)((Key)LevelEditorLogic.instance.SelectedLevelElement).DoorColor;
					lbl_subtype_key.Text = subtypes[index];

                    // A key has no dark rooms, so markers left over from a door shown earlier are
                    // removed.
                    ClearRoomVisuals();
					break;
				}
		}

        // The dark toggle is put back to state 1, the off state in OnToggle_DefineDark_Changed,
        // each time the panel opens.
        toggle_DefineDark_door.SetToggleState(1);
    }  

    /// <summary>
    /// Destroys the old markers, then places one marker per cell in the selected door's roomDarks,
    /// parented to this panel. With a blockSize of 2, cell (3,1) lands at (6,2,0). It casts the
    /// selection to KeyDoor, so it must only run while a door is selected.
    /// </summary>
    public void UpdateRoomDarkVisual() {
        if (roomDarkVisuals == null) {
            roomDarkVisuals = new List<GameObject>();
        }

        foreach (GameObject obj in roomDarkVisuals) {
            Destroy(obj);
        }

        roomDarkVisuals = new List<GameObject>();

        foreach (Grid g in ((KeyDoor)LevelEditorLogic.instance.SelectedLevelElement).roomDarks) {
            GameObject visObj = Instantiate(roomDark_prefab) as GameObject;
            visObj.transform.parent = transform;
            visObj.transform.position = new Vector3(g.x * Level.blockSize, g.y * Level.blockSize, 0);
            roomDarkVisuals.Add(visObj);
        }
    }

	public void ClearRoomVisuals() {
        if (roomDarkVisuals != null) {
            foreach (GameObject go in roomDarkVisuals) {
                Destroy(go);
            }
        }

        roomDarkVisuals = new List<GameObject>();
    }



	/// <summary>
	/// Press and release both run the action, gated by IsReleaseEnabled. After deleting, it returns
	/// to the default editor mode so no key-door placing mode stays active.
	/// </summary>
	private void OnBtn_Delete_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	
				Delete();
                LevelEditorLogic.instance.RestoreDefaultLEM();
				break;
			default :
				break;
		}
	}

	private void OnBtn_Rotate_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	
				Rotate();
				break;
			default :
				break;
		}
	}

	private void OnBtn_SwitchColor_Door_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				int index = (int)((KeyDoor)LevelEditorLogic.instance.SelectedLevelElement).DoorColor;

				index ++;
				// Cycles 0 to 4 and then back to 0. For example, colour 4 (Green) goes to 0
				// (Blue).
				if(index >= (int)KeyDoor.eDoorColor.eMAX) index = 0;

				((KeyDoor)LevelEditorLogic.instance.SelectedLevelElement).DoorColor = (KeyDoor.eDoorColor)index;
				lbl_subtype_door.Text = subtypes[index];
				break;
			default :
				break;
		}
	}

    /// <summary>
    /// State 0 turns dark-cell placing on; if the key-door mode is not current, it first restores
    /// the default mode and stacks that mode. State 1 turns placing off and restores the default
    /// mode, but only when the key-door mode is current.
    /// </summary>
    private void OnToggle_DefineDark_Changed(IUIObject uiobj) {
        UIStateToggleBtn tgl = uiobj as UIStateToggleBtn;
        switch (tgl.StateNum) {
            case 0:
                if (!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutKeyDoor)) {
                    LevelEditorLogic.instance.RestoreDefaultLEM();
                    LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putKeyDoor);
                }

                LEM_PutKeyDoor.instance.SetDarkPlacingMode(true);
                break;
            case 1:
                if (LevelEditorLogic.instance.CurrentEditorMode is LEM_PutKeyDoor) {
                    LEM_PutKeyDoor.instance.SetDarkPlacingMode(false);
                    LevelEditorLogic.instance.RestoreDefaultLEM();
                }
                break;
        }
    }

	private void OnBtn_SwitchColor_Key_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	

				int index = (int)((Key)LevelEditorLogic.instance.SelectedLevelElement).DoorColor;

				index ++;
				if(index >= (int)KeyDoor.eDoorColor.eMAX) index = 0;

				((Key)LevelEditorLogic.instance.SelectedLevelElement).DoorColor = (KeyDoor.eDoorColor)index;
				lbl_subtype_key.Text = subtypes[index];
				break;
			default :
				break;
		}
	}
}
