/*
 * Panel for a door element whose delete, rotate and shift buttons act on RELEASE or TAP when
 * release is enabled. Delete and rotate use the inherited methods. Shift swaps the door on the
 * selected block editor for its other variant and keeps its rotation.
 */
using ZenraTra;

public class OP_Door : ObjectPanel {

	public UIButton btn_delete;
	public UIButton btn_rotate;
	public UIButton btn_shift;
	
	
	public override void Init()
	{
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
		btn_shift.SetInputDelegate(OnBtn_Shift_Input);
	}
	
	
	private void OnBtn_Delete_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
			
				Delete();
			
				break;
		}
	}	
	
	private void OnBtn_Rotate_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
			
				Rotate();
			
			break;
		}
	}	
	
	private void OnBtn_Shift_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
			
				ShiftDoor();
			
				break;
		}
	}
	
	/// <summary>
	/// With no door present, type stays Escape_Door and rotation stays 0, so an Escape_Door_Invert
	/// is created. An existing door is removed from the block's levelElements before its GameObject
	/// is destroyed.
	/// </summary>
	public void ShiftDoor()
	{
		ZenraTra.BlockEditor BE = LevelEditorLogic.instance.SelectedBlockEditor;
		Door door = BE.GetDoor; 
		ZenraTra.LevelElement.eElementType type =  LevelElement.eElementType.Escape_Door;
		int rotation = 0;
		
		if(door != null)
		{
			type = door.type;
			rotation = door.rotation;
			UnityEngine.GameObject go = door.gameObject;
			BE.block.levelElements.Remove(door);
			UnityEngine.Object.Destroy(go);
		}
		
		

		// Escape_Door and Escape_Door_Invert swap; any other type falls back to Escape_Door.
		int newType = (int)ZenraTra.LevelElement.eElementType.Escape_Door;
		
		switch(type)
		{
			case ZenraTra.LevelElement.eElementType.Escape_Door: newType = (int)ZenraTra.LevelElement.eElementType.Escape_Door_Invert; break;
			case ZenraTra.LevelElement.eElementType.Escape_Door_Invert :newType = (int)ZenraTra.LevelElement.eElementType.Escape_Door; break;
		}

		LevelElement le = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)newType)) as LevelElement;
		// The copied rotation is set on the new element after it is placed and reselected, and
		// SetRotation then applies it.
		LevelEditorLogic.instance.PutLevelElement(le, BE);
		LevelEditorLogic.instance.SetSelectedBlockEditor(BE,BE.GetDoor);
		le.rotation = rotation;
		le.SetRotation();
	}
	
}
