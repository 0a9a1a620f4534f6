/// <summary>
/// Editor panel offering only a delete button, which removes the selected element on press or
/// release when release is enabled.
/// </summary>
public class OP_PacDot : ObjectPanel {
	
	public UIButton btn_delete;

	public override void Init () {
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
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
}
