/// <summary>
/// Panel with rotate and delete buttons for the selected element; Init wires both, and on RELEASE
/// or TAP, when the button's IsReleaseEnabled is set, the handlers call the inherited Rotate or
/// Delete.
/// </summary>
public class OP_Blockad : ObjectPanel {

	public UIButton btn_rotate;
	public UIButton btn_delete;
	
	public override void Init()
	{
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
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
	
}
