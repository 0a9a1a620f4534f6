/*
 * Editor panel for a selected paint drop, with a delete button and a button that steps its paint
 * colour.
 */
using UnityEngine;
using ZenraTra;

public class OP_PaintDrop : ObjectPanel {

	public UIButton btn_delete;
	public UIButton btn_color;

	public override void Init () {
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_color.SetInputDelegate(OnBtn_Color_Input);
	}

	private void OnBtn_Delete_Input(ref POINTER_INFO ptr){
		switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.PRESS :
			case POINTER_INFO.INPUT_EVENT.RELEASE :
				if(!((UIButton)ptr.targetObj).IsReleaseEnabled) return;	
				Delete();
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

				PaintDrop valve = (PaintDrop)LevelEditorLogic.instance.SelectedLevelElement;

				int color = (int)valve.CurrentColor;
				color ++;
				// Colour wraps to 1 at MAX, so value 0 is never picked; a drop at MAX-1 goes to 1.
				if(color >= (int)Painter.ePaintColor.MAX) color = 1;

				valve.CurrentColor = (Painter.ePaintColor)color;
				break;
			default :
				break;
		}
	}
}
