/*
 * Editor panel for an animated object, reading and writing the element held in
 * LEM_PutAnimObj.instance.currentAnimatedElement. When that element is null, OnEnable shows only
 * the sub-panel with the create button, which builds an object from the selected block. Otherwise
 * it shows the editing sub-panel and fills its labels and fields from the element. The field, type
 * and pivot handlers write straight into that element, so they rely on it being non-null. The add
 * and pivot-set toggles switch two modes on LEM_PutAnimObj, each clearing the other, and OnDisable
 * turns both off.
 */
using ZenraTra;

public class OP_AnimObj : ObjectPanel {
	
	/// <summary>
	/// Points at the most recently enabled panel; OnEnable sets it and nothing here clears it.
	/// </summary>
	public static OP_AnimObj instance;
	
	public UnityEngine.GameObject pnl_original; // panel dla object ktory z poza sceny
	public UnityEngine.GameObject pnl_anim; // panel dla anim_obj z sceny (edytowalne)
	
	public UIButton btn_create_original; // button tworzy anim_obj
	
	// Panel dla anim_obj:
	public UIButton btn_delete_anim;
	
	public UIStateToggleBtn toggle_add_anim;
	public UIButton btn_type_anim;
	public SpriteText lbl_type_anim;
	
	public UIStateToggleBtn toggle_pivotSet_anim;
	public UIButton btn_pivotType_anim;
	public SpriteText lbl_pivotType_anim;
	
	public UITextField field_RotSpeed_anim;
	public UITextField field_Speed_anim;
	public UITextField field_minMove_anim;
	public UITextField field_maxMove_anim;
	
	/// <summary>
	/// Label text looked up by the integer value of the element's pivotType, so entry order has to
	/// follow AnimatedElement.ePivotType; the pivot button wraps after index 4 to stay inside these
	/// five entries.
	/// </summary>
	private static string[] PIVOT_TYPES = {"Center", "Top left", "Top right", "Bottom right", "Bottom left"};
	
	/// <summary>
	/// Registers a handler on each control of both sub-panels; the handlers below are reached only
	/// through these registrations.
	/// </summary>
	public override void Init()
	{
		btn_create_original.SetInputDelegate(OnBtn_Create_Input);

		btn_delete_anim.SetInputDelegate(OnBtn_Delete_Input);
		
		toggle_add_anim.SetValueChangedDelegate(OnToggle_Add_Changed);
		btn_type_anim.SetInputDelegate(OnBtn_Type_Input);
		toggle_pivotSet_anim.SetValueChangedDelegate(OnToggle_PivotSet_Changed);
		btn_pivotType_anim.SetInputDelegate(OnBtn_PivotType_Input);
		
		field_Speed_anim.SetCommitDelegate(OnField_Speed_Commit);
		field_RotSpeed_anim.SetCommitDelegate(OnField_RotSpeed_Commit);
		field_minMove_anim.SetCommitDelegate(OnField_MinMove_Commit);
		field_maxMove_anim.SetCommitDelegate(OnField_MaxMove_Commit);
	}
	
	void OnEnable()
	{
		instance = this;
		
		// kiedy klikniety na object z sceny:
		if(LEM_PutAnimObj.instance.currentAnimatedElement == null) // jesli nowy element (z poza sceny)
		{
			pnl_original.SetActive(true);
			pnl_anim.SetActive(false);
		}
		else // element z sceny
		{
			pnl_original.SetActive(false);
			pnl_anim.SetActive(true);
			
			// The enum value cast to int picks the label, e.g. a value of 2 shows "Top right".
			lbl_pivotType_anim.Text = PIVOT_TYPES[(int)(LEM_PutAnimObj.instance.currentAnimatedElement.pivotType)];
			
			// Both toggles start in state 1, the state in which their handlers clear a mode rather
			// than set it.
			toggle_pivotSet_anim.SetToggleState(1);
			toggle_add_anim.SetToggleState(1);
		
			// Any type other than Horizontal is labelled Vertical.
			if(LEM_PutAnimObj.instance.currentAnimatedElement.type == AnimatedElement.eType.Horizontal) {lbl_type_anim.Text = "Horizontal";}
			else {lbl_type_anim.Text = "Vertical";}
			
			field_maxMove_anim.Text = LEM_PutAnimObj.instance.currentAnimatedElement.motionBoundMax.ToString();
			field_minMove_anim.Text = LEM_PutAnimObj.instance.currentAnimatedElement.motionBoundMin.ToString();
			field_Speed_anim.Text = LEM_PutAnimObj.instance.currentAnimatedElement.speed.ToString();
			field_RotSpeed_anim.Text = LEM_PutAnimObj.instance.currentAnimatedElement.rotationSpeed.ToString();
		}
		
	}
	
	/// <summary>
	/// Leaving the panel ends both add and pivot placing; the instance is null-checked here, unlike
	/// in OnEnable, and the toggles go back to state 1 for the next opening.
	/// </summary>
	void OnDisable()
	{
		if(LEM_PutAnimObj.instance != null)
		{
			LEM_PutAnimObj.instance.isMode_Add = false;
			LEM_PutAnimObj.instance.isMode_SetPivot = false;
		}
		
		toggle_add_anim.SetToggleState(1);
		toggle_pivotSet_anim.SetToggleState(1);
	}
	
	
	
	/// <summary>
	/// Normalises the typed text: a valid float is written back in its ToString form and anything
	/// else becomes "0". The field text is then parsed again and stored, so "07" stores 7 and "abc"
	/// stores 0.
	/// </summary>
	private void OnField_Speed_Commit(IKeyFocusable field)
	{
		float num;
		if(System.Single.TryParse(field.Content, out num))
		{
			field_Speed_anim.Text = num.ToString();
		}
		else
		{
			field_Speed_anim.Text = "0";		
		}
		
		LEM_PutAnimObj.instance.currentAnimatedElement.speed = System.Single.Parse(field_Speed_anim.Text);
	}
	
	/// <summary>
	/// Same normalise-then-parse steps as the speed field, stored in rotationSpeed.
	/// </summary>
	private void OnField_RotSpeed_Commit(IKeyFocusable field)
	{
		float num;
		if(System.Single.TryParse(field.Content, out num))
		{
			field_RotSpeed_anim.Text = num.ToString();
		}
		else
		{
			field_RotSpeed_anim.Text = "0";		
		}
		
		LEM_PutAnimObj.instance.currentAnimatedElement.rotationSpeed = System.Single.Parse(field_RotSpeed_anim.Text);
	}
	
	/// <summary>
	/// Integer version of the same steps: "07" stores 7, while "1.5" fails Int32.TryParse and
	/// stores 0.
	/// </summary>
	private void OnField_MinMove_Commit(IKeyFocusable field)
	{
		int num;
		if(System.Int32.TryParse(field.Content, out num))
		{
			field_minMove_anim.Text = num.ToString();
		}
		else
		{
			field_minMove_anim.Text = "0";		
		}
		
		LEM_PutAnimObj.instance.currentAnimatedElement.motionBoundMin = System.Int32.Parse(field_minMove_anim.Text);
	}
	
	/// <summary>
	/// Mirrors the minimum handler for motionBoundMax; nothing here compares it with the minimum.
	/// </summary>
	private void OnField_MaxMove_Commit(IKeyFocusable field)
	{
		int num;
		if(System.Int32.TryParse(field.Content, out num))
		{
			field_maxMove_anim.Text = num.ToString();
		}
		else
		{
			field_maxMove_anim.Text = "0";		
		}
		
		LEM_PutAnimObj.instance.currentAnimatedElement.motionBoundMax = System.Int32.Parse(field_maxMove_anim.Text);
	}
	
	
	private void OnBtn_Create_Input(ref POINTER_INFO ptr) // create anim obj w pnl_original
	{
		// Acts only on RELEASE or TAP, and only when the button's IsReleaseEnabled is true; other
		// pointer events fall through the switch.
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
			
				// Builds the animated object from the block of the currently selected block
				// editor.
				LEM_PutAnimObj.instance.CreateObject(LevelEditorLogic.instance.SelectedBlockEditor.block);
			
				break;
		}
	}
	
	private void OnBtn_Delete_Input(ref POINTER_INFO ptr) // delete anim obj
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
				
				LEM_PutAnimObj.instance.DeleteBlockFromCurrentObject(LevelEditorLogic.instance.SelectedBlockEditor.block);
			
				break;
		}
	}
	
	private void OnBtn_Type_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
				
				// Flips between Horizontal and Vertical, keeping the label in step with the stored
				// type.
				if(LEM_PutAnimObj.instance.currentAnimatedElement.type == AnimatedElement.eType.Horizontal)
				{
					LEM_PutAnimObj.instance.currentAnimatedElement.type = AnimatedElement.eType.Vertical;
					lbl_type_anim.Text = "Vertical";
				}
				else
				{
					LEM_PutAnimObj.instance.currentAnimatedElement.type = AnimatedElement.eType.Horizontal;
					lbl_type_anim.Text = "Horizontal";
				}
			
				break;
		}
	}
	
	private void OnBtn_PivotType_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				{
					return;
				}
				
				// Steps to the next pivot value and wraps after 4, e.g. 4 becomes 5, then 0, and
				// the label shows "Center".
				int type = (int)LEM_PutAnimObj.instance.currentAnimatedElement.pivotType;
				type ++;
				if(type > 4) // max w AnimatedElement.ePivotType
					type = 0;
				
				LEM_PutAnimObj.instance.currentAnimatedElement.pivotType = (AnimatedElement.ePivotType)(type);
				lbl_pivotType_anim.Text = PIVOT_TYPES[type];
			
				break;
		}
	}	
	
	private void OnToggle_PivotSet_Changed(IUIObject uiobj)
	{
		UIStateToggleBtn uiStateToggleBtn = (UIStateToggleBtn) uiobj;

		switch (uiStateToggleBtn.StateNum)
		{
		// Turning pivot setting on also clears add mode and puts the add toggle back to state 1,
		// so these toggles never leave both modes set.
		case 0: // Edit mode on
			if(LEM_PutAnimObj.instance != null)
			{
				LEM_PutAnimObj.instance.isMode_SetPivot = true;
				
				LEM_PutAnimObj.instance.isMode_Add = false;
				toggle_add_anim.SetToggleState(1);
			}
			break;
		
		case 1: // View mode on
			if(LEM_PutAnimObj.instance != null)
			{
				LEM_PutAnimObj.instance.isMode_SetPivot = false;
			}
			break;
		}
	}

	private void OnToggle_Add_Changed(IUIObject uiobj)
	{
		UIStateToggleBtn uiStateToggleBtn = (UIStateToggleBtn) uiobj;

		switch (uiStateToggleBtn.StateNum)
		{
		// Mirror of the pivot toggle: entering add mode clears pivot setting and resets that
		// toggle to state 1.
		case 0: // Edit mode on
			if(LEM_PutAnimObj.instance != null)
			{
				LEM_PutAnimObj.instance.isMode_Add = true;
				
				LEM_PutAnimObj.instance.isMode_SetPivot = false;
				toggle_pivotSet_anim.SetToggleState(1);
			}
			break;
		
		case 1: // View mode on
			if(LEM_PutAnimObj.instance != null)
			{
				LEM_PutAnimObj.instance.isMode_Add = false;
			}
			break;
		}
	}

}
