/*
 * Editor panel for a selected teleporter. It shows and edits the teleportId in a digits-only field
 * and offers delete and rotate buttons.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using ZenraTra;

public class OP_Teleport : ObjectPanel {

	public UITextField field_ID;
	public UIButton btn_delete;
	public UIButton btn_rotate;

	public override void Init () {
		field_ID.SetValidationDelegate(OnField_ID_Validate);
		field_ID.SetCommitDelegate(OnField_ID_Commit);

		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
	}

    public void OnEnable() {
		field_ID.Text = ((Teleport)LevelEditorLogic.instance.SelectedLevelElement).teleportId.ToString("0");
    }

	/// <summary>
	/// Removes every non-digit and replaces an empty result with "0", so the commit's int.Parse
	/// sees only digits; "a12" gives 12.
	/// </summary>
	private string OnField_ID_Validate (UITextField field, string text, ref int num) {
		text = Regex.Replace (text, "[^0-9]", string.Empty);
		if(text == string.Empty) text = "0";
		return text;
	}

	/// <summary>
	/// Works with the validator above: the committed digits are parsed and stored as the new
	/// teleport id.
	/// </summary>
	private void OnField_ID_Commit (IKeyFocusable field) {
		((Teleport)LevelEditorLogic.instance.SelectedLevelElement).teleportId = int.Parse(field.Content);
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
}
