/*
 * Panel for a Drako element: a fire-rate field shown in tenths, plus delete and rotate buttons.
 * OnEnable fills the field from the selected element, the validator keeps only digits, and the
 * commit handler converts the value back.
 */
using ZenraTra;
using System.Text.RegularExpressions;

public class OP_Drako : ObjectPanel {

	public UITextField field_Firerate;
	public UIButton btn_delete;
	public UIButton btn_rotate;
	
	public override void Init()
	{
		field_Firerate.SetValidationDelegate(OnField_Firerate_Validate);
		field_Firerate.SetCommitDelegate(OnField_Firerate_Commit);
		
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
	}

	public void OnEnable()
	{
		// fireRate is shown times ten and rounded to a whole number, e.g. 0.5 shows "5".
		field_Firerate.Text = (((Drako)LevelEditorLogic.instance.SelectedLevelElement).fireRate * 10f).ToString("0");
	}

	private string OnField_Firerate_Validate(UITextField field, string text, ref int num)
	{
		// Strips every non-digit and turns empty text into "0", leaving only digits for the commit
		// handler to parse.
		text = Regex.Replace(text, "[^0-9]", string.Empty);
		if (text == string.Empty)
		{
			text = "0";
		}
		return text;
	}

	/// <summary>
	/// Divides the digits by ten, so "15" stores a fireRate of 1.5.
	/// </summary>
	private void OnField_Firerate_Commit(IKeyFocusable field)
	{
		((Drako)LevelEditorLogic.instance.SelectedLevelElement).fireRate = int.Parse(field.Content) / 10f;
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
			
				Drako drako = (Drako)LevelEditorLogic.instance.SelectedLevelElement;
				// Cycles the fire direction through 1 to 4: 4 becomes 5 and wraps to 1, and a
				// value of 0 steps to 1.
				int rotation = (int)drako.firedirection;
				rotation++;
				if(rotation > 4)
					rotation = 1;
				drako.SetFireDirection((Drako.eFireDirection)rotation);
			
				break;
		}
	}	
	
}
