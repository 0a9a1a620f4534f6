/*
 * Editor panel for a selected laser. It shows the life, sleep and wait times as whole numbers of
 * tenths and lets the user rotate, delete or recolour the laser. Edited times are written back
 * when a field is committed.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using ZenraTra;

public class OP_Laser : ObjectPanel {

	public UIButton btn_rotate;
	public UIButton btn_delete;
	public UIButton btn_color;

	public UITextField field_Life;
	public UITextField field_Sleep;
    public UITextField field_Wait;

	public override void Init () {
		btn_rotate.SetInputDelegate(OnBtn_Rotate_Input);
		btn_delete.SetInputDelegate(OnBtn_Delete_Input);
		btn_color.SetInputDelegate(OnBtn_Color_Input);

		field_Life.SetValidationDelegate(OnField_Life_Validate);
		field_Life.SetCommitDelegate(OnField_Life_Commit);
        // All three fields share one validator, which keeps only digits.
        field_Sleep.SetValidationDelegate(OnField_Life_Validate);
        field_Sleep.SetCommitDelegate(OnField_Sleep_Commit);
        field_Wait.SetValidationDelegate(OnField_Life_Validate);
        field_Wait.SetCommitDelegate(OnField_Wait_Commit);
	}

    void OnEnable() {
        // Times are shown in tenths: a sleep of 1.5 displays as 15, rounded by the "0" format.
        field_Sleep.Text = (((Laser)LevelEditorLogic.instance.SelectedLevelElement).GetSleep() * 10f).ToString("0");
        field_Life.Text = (((Laser)LevelEditorLogic.instance.SelectedLevelElement).GetLife() * 10f).ToString("0");
        field_Wait.Text = (((Laser)LevelEditorLogic.instance.SelectedLevelElement).GetWait() * 10f).ToString("0");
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

				Laser laser = (Laser)LevelEditorLogic.instance.SelectedLevelElement;

				int color = laser.GetColor();
				color ++;
				// Colour steps up and wraps to 1, so the colour with value 0 is never reached by
				// cycling; MAX-1 goes to 1.
				if(color >= (int)Painter.ePaintColor.MAX) color = 1;

				laser.SetColor((Painter.ePaintColor)color);
				break;
			default :
				break;
		}
	}

	/// <summary>
	/// Strips every non-digit and turns an empty result into "0", so the commit handlers receive a
	/// non-empty run of digits; "1.5s" becomes "15".
	/// </summary>
	private string OnField_Life_Validate (UITextField field, string text, ref int num) {
		text = Regex.Replace (text, "[^0-9]", string.Empty);
		if(text == string.Empty) text = "0";
		return text;
	}

	/// <summary>
	/// Dividing by 10 undoes the display scale, so "15" stores a life of 1.5.
	/// </summary>
	private void OnField_Life_Commit (IKeyFocusable field) {
		((Laser)LevelEditorLogic.instance.SelectedLevelElement).SetLife( int.Parse(field.Content) / 10f );
	}

    private void OnField_Sleep_Commit(IKeyFocusable field) {
        ((Laser)LevelEditorLogic.instance.SelectedLevelElement).SetSleep(int.Parse(field.Content) / 10f);
    }

    private void OnField_Wait_Commit(IKeyFocusable field) {
        ((Laser)LevelEditorLogic.instance.SelectedLevelElement).SetWait( int.Parse(field.Content) / 10f);
    }
}
