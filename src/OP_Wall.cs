/*
 * Connects the level editor's wall panel buttons to the wall that is currently selected. Init must
 * run before any button responds. Each handler acts only on TAP or RELEASE from a button with
 * release enabled. It then rotates, deletes, or cycles the wall's color, smut type or smut
 * rotation. Rotation and color are copied into LEM_EditWall.instance when that exists.
 */
using UnityEngine;
using ZenraTra;

public class OP_Wall : ObjectPanel
{
    public UIButton btn_rotate;
    public UIButton btn_delete;
    public UIButton btn_color;
    public UIButton btn_smutType;
    public UIButton btn_smutRot;
	
	public override void Init()
	{
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_color.SetInputDelegate(OnBtn_Color_Input);
		btn_smutType.SetInputDelegate(OnBtn_SmutType_Input);
		btn_smutRot.SetInputDelegate(OnBtn_SmutRotation_Input);
	}
	
    void OnBtn_Rotate_Input( ref POINTER_INFO ptr )
    {
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			// A button with release disabled ignores the event entirely.
			if( !ptr.targetObj.IsReleaseEnabled )
				return;
			
			Rotate();

            // Reads the rotation after Rotate has run, so LEM_EditWall holds the new value.
            if (LEM_EditWall.instance != null)
                LEM_EditWall.instance.rotation = LevelEditorLogic.instance.SelectedLevelElement.rotation;

			break;
		}
    }
	
    void OnBtn_Delete_Input( ref POINTER_INFO ptr )
    {
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if( !ptr.targetObj.IsReleaseEnabled )
				return;
			
			Delete();
			
			break;
		}
    }
	
	void OnBtn_Color_Input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if( !ptr.targetObj.IsReleaseEnabled )
				return;
			
			// The selected element is cast to Wall here and in the smut handlers.
			Wall w = (Wall)LevelEditorLogic.instance.SelectedLevelElement;
			
			int colorIndex = (int)w.WallColor;
			// Starting above the current color, it tries each index and wraps to 0 at MAX until
			// HasColor accepts one. The current color comes back only when it is the only one the
			// wall has.
			do {
				colorIndex++;
				if( colorIndex >= (int)Wall.eWallColor.MAX )
					colorIndex = 0;
			} while( !w.HasColor( colorIndex ) );
			
			w.WallColor = (Wall.eWallColor)colorIndex;

            if (LEM_EditWall.instance != null)
                LEM_EditWall.instance.color = colorIndex;
			break;
		}
	}
	
    void OnBtn_SmutType_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                if (!ptr.targetObj.IsReleaseEnabled)
                    return;

                Wall w = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

                int smutTypeIndex = (int)w.SmutType;
                smutTypeIndex++;
                // After the last type the value wraps to -1, not 0, so the cycle runs MAX-1, -1,
                // 0, 1 and so on.
                if (smutTypeIndex >= (int)Wall.eSmutType.MAX)
                    smutTypeIndex = -1;

                w.SmutType = (Wall.eSmutType)smutTypeIndex;
                break;
        }
    }
    void OnBtn_SmutRotation_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                if (!ptr.targetObj.IsReleaseEnabled)
                    return;

                Wall w = (Wall)LevelEditorLogic.instance.SelectedLevelElement;

                int index = w.SmutRotation;
                index++;
                // Smut rotation cycles 0, 1, 2, 3, then back to 0.
                if (index >= 4)
                    index = 0;

                w.SmutRotation = index;
                break;
        }
    }
}
