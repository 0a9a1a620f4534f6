/*
 * Edits level-wide settings: the pac rescue count, the lighting mode and bulk wall recoloring, and
 * it opens the two camera setup modes. OnEnable reloads the count, the level id and the lighting
 * label from LevelEditorLogic.instance.loadedLevel, and resets the three pending colors to Blue.
 * Close writes the count back and leaves menu mode. Each color button only advances a pending
 * color and its label. The matching Repaint button then applies that color to one group of walls:
 * unparented non-animated walls, walls with a parent, or walls in animated blocks. Lighting
 * changes are written to the level at once.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using ZenraTra;

public class LevelSettingsGUI : MonoBehaviour {

	public UITextField fld_pacsToSave;

	public UIButton btn_OK;

	public UIButton btn_Wall_Color;
	public SpriteText lbl_Wall_Color;
	public UIButton btn_Wall_Repaint;

	public UIButton btn_Floating_Color;
	public SpriteText lbl_Floating_Color;
	public UIButton btn_Floating_Repaint;

	public UIButton btn_Anim_Color;
	public SpriteText lbl_Anim_Color;
	public UIButton btn_Anim_Repaint;

	public UIButton btn_FullDark;
	public SpriteText lbl_FullDark;

	public SpriteText lbl_levelID;

	/// <summary>
	/// colorNames is indexed by the integer value of Wall.eWallColor, so its order must follow the
	/// enum. fullDarkNames is indexed by loadedLevel.isFullDark, which the FullDark button cycles
	/// through 0, 1 and 2.
	/// </summary>
	static string[] colorNames = {"Blue", "Yellow", "Spike", "Green", "Purple", "Red", "Ep1", "Ep2", "Ep3", "Ep4", "Ep5", "Ep6", "Ep7"};
	static string[] fullDarkNames = {"Full light", "Full dark", "Semi dark"};

	/// <summary>
	/// These are pending colors, picked by the cycle buttons, and walls change only when a Repaint
	/// button is pressed.
	/// </summary>
	Wall.eWallColor currentWallColor;
	Wall.eWallColor currentFloatingColor;
	Wall.eWallColor currentAnimColor;

	public UIButton btn_setupCamera;
	public UIButton btn_setupCameraSmooth;

	void Start()
	{
		fld_pacsToSave.SetValidationDelegate(OnField_PacsToSave_Validate);

		btn_OK.SetInputDelegate(OnBtn_OK_Input);

		btn_Wall_Color.SetInputDelegate(OnBtn_Wall_Color_Input);
		btn_Wall_Repaint.SetInputDelegate(OnBtn_Wall_Repaint_Input);

		btn_Floating_Color.SetInputDelegate(OnBtn_Floating_Color_Input);
		btn_Floating_Repaint.SetInputDelegate(OnBtn_Floating_Repaint_Input);

		btn_Anim_Color.SetInputDelegate(OnBtn_Anim_Color_Input);
		btn_Anim_Repaint.SetInputDelegate(OnBtn_Anim_Repaint_Input);

		btn_setupCamera.SetInputDelegate(OnBtn_SetupCamera_Input);
		btn_setupCameraSmooth.SetInputDelegate(OnBtn_SetupCameraSmooth_Input);
		btn_FullDark.SetInputDelegate(OnBtn_FullDark_Input);
	}

	void OnEnable()
	{
		fld_pacsToSave.Text = LevelEditorLogic.instance.loadedLevel.pacRescue.ToString();
		lbl_levelID.Text = LevelEditorLogic.instance.loadedLevel.id.ToString();

		// Pending colors and their labels return to Blue on every enable, so a color picked but
		// not repainted is not kept.
		currentWallColor = Wall.eWallColor.Blue;
		currentFloatingColor = Wall.eWallColor.Blue;
		currentAnimColor = Wall.eWallColor.Blue;

		lbl_Wall_Color.Text = colorNames[0];
		lbl_Floating_Color.Text = colorNames[0];
		lbl_Anim_Color.Text = colorNames[0];

		// isFullDark must be 0, 1 or 2 here, the index range of fullDarkNames.
		lbl_FullDark.Text = fullDarkNames[LevelEditorLogic.instance.loadedLevel.isFullDark];
	}

	string OnField_PacsToSave_Validate(UITextField field, string text, ref int num)
	{
		// Strips every non-digit, so "1a2" becomes "12" and "abc" becomes "0", and the field holds
		// digits only. The num ref is left untouched.
		text = Regex.Replace(text, @"[^0-9]", "");

		if(text == string.Empty)
			text = "0";

		return text;
	}

	string OnField_SecsToSave_Validate(UITextField field, string text, ref int num)
	{
		// Applies the same digit-only filter as OnField_PacsToSave_Validate.
		text = Regex.Replace(text, @"[^0-9]", "");
		
		if(text == string.Empty)
			text = "0";
		
		return text;
	}

	public void Close()
	{
		// Stores the field's digit-only text as the level's pacRescue, then leaves menu mode
		// through the singleton.
		LevelEditorLogic.instance.loadedLevel.pacRescue = int.Parse((fld_pacsToSave as AutoSpriteControlBase).text);
		
		LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
		LevelEditorLogic.instance.levelSettingsGUI.gameObject.SetActive(false);
		LevelEditorLogic.instance.isMenu = false;
	}

	void OnBtn_OK_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			Close();
			break;
		}
	}

	/// <summary>
	/// Switches the editor to camera setup. Unless LEM_CameraSetup is already the current mode, it
	/// restores the default mode and stacks it before setting LEM_cameraSetup, so opening twice
	/// does not stack the mode twice. It then clears the object panel and block selection, swaps
	/// this panel for the camera setup GUI and plane, and resets the level camera.
	/// </summary>
	public void OpenSetupCamera()
	{	
		if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_CameraSetup))
		{
			LevelEditorLogic.instance.RestoreDefaultLEM();
			LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_cameraSetup);
		}

		LevelEditorLogic.instance.CloseCurrentObjectPanel();
		LevelEditorLogic.instance.SetSelectedBlockEditor(null);
		
		LevelEditorLogic.instance.LEM_container.gameObject.SetActive(false);	
		LevelEditorLogic.instance.levelSettingsGUI.gameObject.SetActive(false);
		LevelEditorLogic.instance.cameraSetupGUI.gameObject.SetActive(true);
		
		LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
		LevelEditorLogic.instance.cameraSetupPlane.SetActive(true);
		
		LevelEditorLogic.instance.ResetLevelCamera();
		// Zooms out by scaling the size ResetLevelCamera left, so a size of 10 becomes 15.
		LevelEditorLogic.instance.levelCamera.orthographicSize *= 1.5f;
	}

	void OnBtn_SetupCamera_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			OpenSetupCamera();

			break;
			
		}
	}

	void OnBtn_SetupCameraSmooth_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			// Follows the same sequence as OpenSetupCamera, using the smooth camera setup mode
			// instead.
			if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_CameraSetupSmooth))
			{
				LevelEditorLogic.instance.RestoreDefaultLEM();
				LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_cameraSetupSmooth);
			}
			
			LevelEditorLogic.instance.CloseCurrentObjectPanel();
			LevelEditorLogic.instance.SetSelectedBlockEditor(null);
			
			LevelEditorLogic.instance.LEM_container.gameObject.SetActive(false);	
			LevelEditorLogic.instance.levelSettingsGUI.gameObject.SetActive(false);
			LevelEditorLogic.instance.cameraSetupGUI.gameObject.SetActive(true);
			
			LevelEditorLogic.instance.inputEater.gameObject.SetActive(false);
			LevelEditorLogic.instance.cameraSetupPlane.SetActive(true);
			
			LevelEditorLogic.instance.ResetLevelCamera();
			LevelEditorLogic.instance.levelCamera.orthographicSize *= 1.5f;
			
			break;
		}
	}

	void OnBtn_FullDark_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			int i = LevelEditorLogic.instance.loadedLevel.isFullDark;
			// Cycles 0, 1, 2, 0: from 2, (2 + 1) % 3 = 0 gives "Full light" again. The label and
			// the level are updated together.
			i = (i + 1) % 3;

			lbl_FullDark.Text = fullDarkNames[i];
			LevelEditorLogic.instance.loadedLevel.isFullDark = i;

			break;
		}
	}

	void OnBtn_Wall_Color_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			// Steps through the enum, wrapping MAX back to Blue and jumping from Electric to
			// Green.
			currentWallColor += 1;
			
			if(currentWallColor == Wall.eWallColor.MAX)
				currentWallColor = Wall.eWallColor.Blue;
			if(currentWallColor == Wall.eWallColor.Electric)
				currentWallColor = Wall.eWallColor.Green;
			
			lbl_Wall_Color.Text = colorNames[(int)currentWallColor];

			break;
			
		}
	}

	void OnBtn_Wall_Repaint_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			// Recolors only walls whose Parent is -1, whose color is not Electric, and whose block
			// belongs to no animated element. Walls in animated blocks are left to Anim Repaint.
			foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors)
			{
				foreach(LevelElement le in be.block.levelElements)
				{
					if(le is Wall && (le as Wall).Parent == -1 && (le as Wall).WallColor != Wall.eWallColor.Electric)
					{
						// Turns the block's grid position into a row-major index counted from the
						// top row, with the row length taken from rows[0]. For example, height 5,
						// row length 8 and grid (3, 1) give (5 - 1 - 1) * 8 + 3 = 27.
						int rowLen = LevelEditorLogic.instance.loadedLevel.rows[0].Count;

						int blockIndex = (LevelEditorLogic.instance.loadedLevel.height - 1 - be.block.grid.y) * rowLen + be.block.grid.x;

						bool isAnimated = false;
						foreach(AnimatedElement ae in LevelEditorLogic.instance.loadedLevel.animatedElements)
						{
							foreach(int i in ae.blockIndexes)
							{
								if(i == blockIndex)
								{
									isAnimated = true;
									break;
								}
							}
							// The inner break only leaves the index loop, so this check ends the
							// search at the first animated element that lists the block.
							if(isAnimated)
								break;
						}

						if(!isAnimated)
							(le as Wall).WallColor =  currentWallColor;
					}
				}
			}
			
			break;
			
		}
	}

	void OnBtn_Floating_Color_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			// Unlike the wall color, this cycle does not skip Electric.
			currentFloatingColor += 1;
			
			if(currentFloatingColor == Wall.eWallColor.MAX)
				currentFloatingColor = Wall.eWallColor.Blue;
			
			lbl_Floating_Color.Text = colorNames[(int)currentFloatingColor];

			break;
			
		}
	}

	void OnBtn_Floating_Repaint_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;

			// Every wall with a parent takes the pending floating color, whether it is animated or
			// Electric.
			foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors)
			{
				foreach(LevelElement le in be.block.levelElements)
				{
					if(le is Wall && (le as Wall).Parent != -1)
						(le as Wall).WallColor =  currentFloatingColor;
					
				}
			}
			
			break;
		}
	}

	void OnBtn_Anim_Color_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			currentAnimColor += 1;
			
			if(currentAnimColor == Wall.eWallColor.MAX)
				currentAnimColor = Wall.eWallColor.Blue;
			
			lbl_Anim_Color.Text = colorNames[(int)currentAnimColor];

			break;
		}
	}
	void OnBtn_Anim_Repaint_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			if(!(ptr.targetObj as UIButton).IsReleaseEnabled)
				return;
			
			// Recolors every wall in a block listed by any animated element, whatever its parent
			// or current color, using the same block index as Wall Repaint.
			foreach(BlockEditor be in LevelEditorLogic.instance.blockEditors)
			{
				foreach(LevelElement le in be.block.levelElements)
				{
					if(le is Wall)
					{
						int rowLen = LevelEditorLogic.instance.loadedLevel.rows[0].Count;
						
						int blockIndex = (LevelEditorLogic.instance.loadedLevel.height - 1 - be.block.grid.y) * rowLen + be.block.grid.x;
						
						bool isAnimated = false;
						foreach(AnimatedElement ae in LevelEditorLogic.instance.loadedLevel.animatedElements)
						{
							foreach(int i in ae.blockIndexes)
							{
								if(i == blockIndex)
								{
									isAnimated = true;
									break;
								}
							}
							if(isAnimated)
								break;
						}

						if(isAnimated)
							(le as Wall).WallColor =  currentAnimColor;
						
					}
				}
			}
			
			break;
			
		}
	}

}
