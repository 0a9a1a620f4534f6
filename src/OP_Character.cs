/// <summary>
/// Panel with a single delete button; its handler calls the inherited Delete on RELEASE or TAP when
/// release is enabled.
/// </summary>
public class OP_Character : ObjectPanel {

	public UIButton btn_delete;
	
	public override void Init()
	{
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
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
