using System.Collections.Generic;
using System.Text;

using UnityEngine;

using ZenraTra;

public class LEM_Default : LevelEditorMode
{
	public static LEM_Default	instance;
	public bool isDuplicating = false;
	
	// tool bar
	public GameObject		toolBar;
	public UIButton			btn_menu;
	public UIButton			btn_settings;
	public UIButton			btn_deselect;
	public UIStateToggleBtn	btn_duplicate;


	// more buttons
	public GameObject		moverButtons;	// this gameObject holds all the mover buttons
	public UIButton			btn_moveLeft;
	public UIButton			btn_moveRight;
	public UIButton			btn_moveUp;
	public UIButton			btn_moveDown;
	
	//	assignable buttons	
	public UIButton			btn_editWall;
	
	public UIButton			btn_putPellet;
	public UIButton			btn_putCharacter;
	public UIButton			btn_putDoor;
	public UIButton			btn_putGhost;
	public UIButton			btn_putEscalator;
	public UIButton			btn_putPhysObj;
	public UIButton			btn_putDizzyPotion;
	public UIButton			btn_editDarkness;
	public UIButton			btn_putDrako;
	public UIButton			btn_putKeyDoor;
	public UIButton			btn_putTeleport;
	public UIButton			btn_putLaser;
	public UIButton			btn_putBlockad;
	public UIButton			btn_putFruit;
	public UIButton			btn_putMissionTaskKey;
	public UIButton			btn_putAnimObj;
	public UIButton			btn_putPaintDrop;

	
	public override void  Awake()
	{
		base.Awake();
	
		instance = this;
	}
	
	public override void  Init()
	{		
		btn_editWall.SetInputDelegate(this.OnBtn_EditWall_Input);
		
		btn_putPellet.SetInputDelegate(this.OnBtn_PutPellet_Input);
		btn_putCharacter.SetInputDelegate(this.OnBtn_PutCharacter_Input);
		btn_putDoor.SetInputDelegate(this.OnBtn_PutDoor_Input);
		btn_putGhost.SetInputDelegate(this.OnBtn_PutGhost_Input);
		btn_putEscalator.SetInputDelegate(this.OnBtn_PutEscalator_Input);
		btn_putPhysObj.SetInputDelegate(this.OnBtn_PutPhysObj_Input);
		btn_putDizzyPotion.SetInputDelegate(this.OnBtn_PutDizzyPotion_Input);
		btn_editDarkness.SetInputDelegate(this.OnBtn_EditDarkness_Input);
		btn_putDrako.SetInputDelegate(this.OnBtn_PutDrako_Input);
		btn_putKeyDoor.SetInputDelegate(this.OnBtn_PutKeyDoor_Input);
		btn_putTeleport.SetInputDelegate(this.OnBtn_PutTeleport_Input);
		btn_putLaser.SetInputDelegate(this.OnBtn_PutLaser_Input);
		btn_putBlockad.SetInputDelegate(this.OnBtn_PutBlockad_Input);
		btn_putFruit.SetInputDelegate(this.OnBtn_PutFruit_Input);
		btn_putMissionTaskKey.SetInputDelegate(this.OnBtn_PutMissionTaskKey_Input);
		btn_putAnimObj.SetInputDelegate(this.OnBtn_PutAnimObj_Input);
		btn_putPaintDrop.SetInputDelegate(this.OnBtn_PutPaintDrop_Input);
				
		btn_menu.SetInputDelegate(this.OnBtn_Menu_Input);	
		btn_settings.SetInputDelegate(this.OnBtn_Settings_Input);	
		btn_deselect.SetInputDelegate(this.OnBtn_Deselect_Input);
		
		btn_duplicate.SetValueChangedDelegate(this.On_DuplicateChanged);

		btn_moveLeft.SetInputDelegate(this.OnBtn_MoveLeft_Input);
		btn_moveRight.SetInputDelegate(this.OnBtn_MoveRight_Input);
		btn_moveUp.SetInputDelegate(this.OnBtn_MoveUp_Input);
		btn_moveDown.SetInputDelegate(this.OnBtn_MoveDown_Input);
		
		HideClipboard();
		HideMoveButtons();
	}	

	
	public void OpenLevelSettingsGUI()
	{
		LevelEditorLogic.instance.inputEater.gameObject.SetActive(true);
		LevelEditorLogic.instance.levelSettingsGUI.gameObject.SetActive(true);
		LevelEditorLogic.instance.isMenu = true;
	}
	
	private void OnBtn_Menu_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				LevelEditorLogic.instance.inputEater.gameObject.SetActive(true);
				LevelEditorLogic.instance.levelEditorMenu.gameObject.SetActive(true);
				LevelEditorLogic.instance.isMenu = true;
				break;
		}
	}
	
	private void OnBtn_Settings_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
			
				OpenLevelSettingsGUI();
				break;
		}	
	}
	
	
	private void OnBtn_Deselect_Input(ref POINTER_INFO ptr)
	{

		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				LevelEditorLogic.instance.SetSelectedBlockEditor(null);
				LevelEditorLogic.instance.RestoreDefaultLEM();
				
				if(isDuplicating)
				{
					btn_duplicate.SetToggleState(0);
					HideClipboard();
					LevelEditorLogic.instance.CloseCurrentObjectPanel();
				}
				break;
		}	
	}
	
	private void OnBtn_MoveLeft_Input(ref POINTER_INFO ptr)
	{

		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				BlockEditor	be = LevelEditorLogic.instance.SelectedBlockEditor;
				if(be.block.grid.x < 1)
					break;
					
				// move the level element from one block to another
				//  just change the grid bit within the level element.
					
				LevelElement le = LevelEditorLogic.instance.SelectedLevelElement;
				Grid g = le.grid;
				
				foreach(BlockEditor beOther in LevelEditorLogic.instance.blockEditors)
				{
					if(beOther.block.grid.x == g.x - 1 
					&& beOther.block.grid.y == g.y)
					{
						if(!LevelEditorLogic.instance.CanPutLevelElement(le.type, beOther))
							return;
						
						le.grid = beOther.block.grid;
						be.block.levelElements.Remove(le);
						beOther.block.levelElements.Add(le);
						
						if(le.transform.parent == LevelEditorLogic.instance.SelectedBlockEditor.block.transform)
							le.transform.parent = beOther.block.transform;
						
						le.transform.Translate(-Level.blockSize, 0, 0);
						
						LevelEditorLogic.instance.SetSelectedBlockEditor(beOther, le);
						
						break;
					}
				}
				break;
		}	
	}		
	
	private void OnBtn_MoveRight_Input(ref POINTER_INFO ptr)
	{

		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				BlockEditor	be = LevelEditorLogic.instance.SelectedBlockEditor;
				if(be.block.grid.x > LevelEditorLogic.instance.loadedLevel.width - 2)
					break;
					
				// move the level element from one block to another
				//  just change the grid bit within the level element.
					
				LevelElement le = LevelEditorLogic.instance.SelectedLevelElement;
				Grid g = le.grid;
				
				foreach(BlockEditor beOther in LevelEditorLogic.instance.blockEditors)
				{
					if(beOther.block.grid.x == g.x + 1 
					&& beOther.block.grid.y == g.y)
					{
						if(!LevelEditorLogic.instance.CanPutLevelElement(le.type, beOther))
							return;
						
						le.grid = beOther.block.grid;
						be.block.levelElements.Remove(le);
						beOther.block.levelElements.Add(le);
						
						if(le.transform.parent == LevelEditorLogic.instance.SelectedBlockEditor.block.transform)
							le.transform.parent = beOther.block.transform;
						
						le.transform.Translate(Level.blockSize, 0, 0);
						
						LevelEditorLogic.instance.SetSelectedBlockEditor(beOther, le);
						
						break;
					}
				}
				break;
		}	
	}	

	private void OnBtn_MoveUp_Input(ref POINTER_INFO ptr)
	{

		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				BlockEditor	be = LevelEditorLogic.instance.SelectedBlockEditor;
				if(be.block.grid.y > LevelEditorLogic.instance.loadedLevel.height - 2)
					break;
					
				// move the level element from one block to another
				//  just change the grid bit within the level element.
					
				LevelElement le = LevelEditorLogic.instance.SelectedLevelElement;
				Grid g = le.grid;
				
				foreach(BlockEditor beOther in LevelEditorLogic.instance.blockEditors)
				{
					if(beOther.block.grid.x == g.x 
					&& beOther.block.grid.y == g.y + 1)
					{
						if(!LevelEditorLogic.instance.CanPutLevelElement(le.type, beOther))
							return;
						
						le.grid = beOther.block.grid;
						be.block.levelElements.Remove(le);
						beOther.block.levelElements.Add(le);
						
						if(le.transform.parent == LevelEditorLogic.instance.SelectedBlockEditor.block.transform)
							le.transform.parent = beOther.block.transform;
						
						le.transform.Translate(0, Level.blockSize, 0);
						
						LevelEditorLogic.instance.SetSelectedBlockEditor(beOther, le);
						
						break;
					}
				}
				break;
		}	
	}	
	
	private void OnBtn_MoveDown_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				BlockEditor	be = LevelEditorLogic.instance.SelectedBlockEditor;
				if(be.block.grid.y < 1)
					break;
					
				// move the level element from one block to another
				//  just change the grid bit within the level element.
					
				LevelElement le = LevelEditorLogic.instance.SelectedLevelElement;
				Grid g = le.grid;
				
				foreach(BlockEditor beOther in LevelEditorLogic.instance.blockEditors)
				{
					if(beOther.block.grid.x == g.x 
					&& beOther.block.grid.y == g.y - 1)
					{
						if(!LevelEditorLogic.instance.CanPutLevelElement(le.type, beOther))
							return;
						
						le.grid = beOther.block.grid;
						be.block.levelElements.Remove(le);
						beOther.block.levelElements.Add(le);
						
						if(le.transform.parent == LevelEditorLogic.instance.SelectedBlockEditor.block.transform)
							le.transform.parent = beOther.block.transform;
						
						le.transform.Translate(0, -Level.blockSize, 0);
						
						LevelEditorLogic.instance.SetSelectedBlockEditor(beOther, le);
						
						break;
					}
				}
				break;
		}	
	}		

	
	private void On_DuplicateChanged(IUIObject uiobj)
	{
		UIStateToggleBtn btn_Duplicate = (UIStateToggleBtn)uiobj;
		
		if(btn_Duplicate.StateNum == 1)
		{
			LevelEditorLogic.instance.RestoreDefaultLEM();

			isDuplicating = true;
			
			LevelEditorLogic.instance.levelElementClipBoard = LevelEditorLogic.instance.SelectedLevelElement;
			
			HideToolBar();
		}

		if(btn_Duplicate.StateNum == 0)
		{
			isDuplicating = false;
			
			LevelEditorLogic.instance.levelElementClipBoard = null;
			
			ShowToolBar();
		}
	}
	
	
	private void OnBtn_EditWall_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_EditWall))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_editWalls);
				}
				break;
		}
	}
	
	private void OnBtn_PutPellet_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutPellet))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putPellet);
				}
				break;
		}
	}
	
	private void OnBtn_PutCharacter_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutCharacter))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putCharacter);
				}
				break;
		}
	}	

	private void OnBtn_PutGhost_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
				
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutGhost))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putGhost);
				}
				break;
		}
	}	

	private void OnBtn_PutDoor_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
								
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutDoor))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putDoor);
				}
				break;
		}
	}

	private void OnBtn_PutEscalator_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
												
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutEscalator))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putEscalator);
				}
				break;
		}
	}

	private void OnBtn_PutPhysObj_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutPhysObj))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putPhysObj);
				}
				break;
		}
	}
	
	private void OnBtn_PutDizzyPotion_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutDizzyPotion))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putDizzyPotion);
				}
				break;
		}
	}
	

	private void OnBtn_EditDarkness_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
												
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_EditDarkness))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_editDarkness);
				}
				break;
		}
	}
	
	private void OnBtn_PutDrako_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutDrako))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putDrako);
				}
				break;
		}
	}

	private void OnBtn_PutKeyDoor_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutKeyDoor))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putKeyDoor);
				}
				break;
		}
	}	

	private void OnBtn_PutTeleport_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutTeleport))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putTeleport);
				}
				break;
		}
	}	

	private void OnBtn_PutLaser_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutLaser))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putLaser);
				}
				break;
		}
	}	
	
	private void OnBtn_PutBlockad_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutBlockad))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putBlockad);
				}
				break;
		}
	}	
	
	private void OnBtn_PutFruit_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutFruit))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putFruit);
				}
				break;
		}
	}	

	private void OnBtn_PutMissionTaskKey_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutMissionTaskKey))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putMissionTaskKey);
				}
				break;
		}
	}
	
	private void OnBtn_PutAnimObj_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutAnimObj))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putAnimObj);
				}
				break;
		}
	}	

	
	private void OnBtn_PutPaintDrop_Input(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if(((UIButton)ptr.targetObj).IsReleaseEnabled == false) 
					return;
																
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutPaintDrop))
				{
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putPaintDrop);
				}
				break;
		}
	}	

	#region Duplication / Clipboard

	// Controls the duplication process, when active control anything any moving a single Level element 
	// around the level is allowed.
	
	// Hide the duplication/clipboard toggle button
	public void HideClipboard()
	{
		btn_duplicate.gameObject.SetActive(false);
	}
	
	// Show the duplication/clipboard toggle button
	public void ShowClipboard()
	{
		btn_duplicate.gameObject.SetActive(true);
	}
	
	// hide the  buttons that switch the level element around
	//  the level 1 block at a time	
	public void HideMoveButtons()
	{
		// hide all the buttons in the move buttons group.
		moverButtons.SetActive(false);
	}
	
	// -- show the move buttons for moving a level element
	//     around the level 1 block at a time
	public void ShowMoveButtons()
	{
		moverButtons.SetActive(true);
	}

	
	// hide the toollbar
	public void HideToolBar()
	{
		toolBar.gameObject.SetActive(false);
	}
	
	// show the toollbar
	public void ShowToolBar()
	{
		toolBar.gameObject.SetActive(true);
	}
	
	// this function is used when the users deletes a
	public void OnDeleteWhileDuplicating()
	{
		// turn of duplicating if the object was
		// deleted while duplicating
		btn_duplicate.SetToggleState(0);
	}

	#endregion
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{	
	}

	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{	
		if(isDuplicating)
		{
			if (LevelEditorLogic.instance.CanPutLevelElement(LevelEditorLogic.instance.levelElementClipBoard.type, be))
			{
				LevelElement ncle = LevelEditorLogic.instance.levelElementClipBoard.Copy();
				LevelEditorLogic.instance.PutLevelElement(ncle, be);
				LevelEditorLogic.instance.levelElementClipBoard = ncle;
				
				LevelEditorLogic.instance.SetSelectedBlockEditor(be);
			}
			else
			{
				#if UNITY_EDITOR
				Debug.Log("Unable to put Element: " + LevelEditorLogic.instance.levelElementClipBoard.type + " in block: (" + be.block.grid.x +", " + be.block.grid.y + ")");
				#elif UNITY_ANDROID || UNITY_IPHONE
				string strTempWrong = TextResources.instance.GetString("extra", "level-wrong");
				toolTip.ShowText(strTempWrong + ": (" + be.block.grid.x +", " + be.block.grid.y + ")");
				#endif
			}
		}
		else
		{
			LevelEditorLogic.instance.SetSelectedBlockEditor(be);
		}
	}	

	public override void OnBlockMouseDrag(BlockEditor be)
	{
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
	}
}
