/*
 * Places, replaces and erases walls on level editor blocks with the mouse, and applies the chosen
 * rotation and color to each new wall. The radio buttons set currentWallType, and the value
 * Wall_Turner_1 - 1 means erase. Pressing or dragging over a block removes its wall, places a new
 * one, or swaps an existing wall for the chosen type; only walls whose Parent is -1 are ever
 * removed or swapped. A plain click selects the block and its wall, unless that wall's Parent is
 * not -1. The static instance is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_EditWall : LevelEditorMode {

	public static LEM_EditWall instance;
	
	private int currentWallType;
	public int rotation = 0;
	public int color;
	
	private bool isDragging = false;
	
	public List<UIRadioBtn> wallButtons;
	
	public override void Init () {
		foreach (UIRadioBtn b in wallButtons) {
			b.SetValueChangedDelegate(On_WallTypeChanged);
		}
		
		currentWallType = (int)LevelElement.eElementType.Wall_Turner_1 - 1 + 1;
		
		wallButtons[0].Value = true;
	}
	
	void On_WallTypeChanged(IUIObject uiobj)
	{
		UIRadioBtn btn = (UIRadioBtn)uiobj;
		if (btn.Value)
		{			
			for(int i=0;i<this.wallButtons.Count;i++)
			{
				if (btn==this.wallButtons[i])
				{
					SetMode(i);
					break;
				}
			}
		}
	}
	
	public override void Awake()
	{
		instance = this;
	}
	
	void SetMode(int wallIndex)
	{		
		// Index 0 yields Wall_Turner_1 - 1, the erase value the mouse handlers test for; index 1
		// yields Wall_Turner_1 and index 2 yields Wall_Turner_1 + 1.
		currentWallType = ((int)LevelElement.eElementType.Wall_Turner_1 - 1) + wallIndex;
	}
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		// Erase mode: a wall is removed only if its Parent is -1; otherwise the press does
		// nothing.
		if (currentWallType==(int)LevelElement.eElementType.Wall_Turner_1 - 1)
		{
			Wall w = be.GetWall;
			if (w!=null)
			{
				if (w.Parent==-1)
				{					
					GameObject go = w.gameObject;
					be.block.levelElements.Remove(w);
					GameObject.Destroy(go);
				}
			}
		}else{
			if (LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentWallType, be))
			{
				LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentWallType)) as LevelElement;
				LevelEditorLogic.instance.PutLevelElement(le, be);
				// Rotation and color are set after PutLevelElement, and SetRotation applies the
				// stored rotation to the new wall.
				le.rotation = this.rotation;
				le.SetRotation();
				((Wall)le).WallColor = (Wall.eWallColor)color;
			}else{
				// Placement refused: if the block already holds a wall with Parent -1, that wall
				// is destroyed and replaced by the chosen type with the current rotation and
				// color.
				Wall w = be.GetWall;
				if (w!=null)
				{
					if (w.Parent==-1)
					{					
						GameObject go = w.gameObject;
						be.block.levelElements.Remove(w);
						GameObject.Destroy(go);
						
						LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentWallType)) as LevelElement;
						LevelEditorLogic.instance.PutLevelElement(le, be);
						le.rotation = this.rotation;
						le.SetRotation();
						((Wall)le).WallColor = (Wall.eWallColor)color;
					}
				}
			}
		}		
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		isDragging = false;
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{
		Wall w = be.GetWall;
		if (w!=null)
		{
			if (w.Parent!=-1){
				return;
			}
		}
		
		// Also runs when the block has no wall.
		LevelEditorLogic.instance.SetSelectedBlockEditor(be, be.GetWall);
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		isDragging = true;
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		if (isDragging)
		{
			Wall w = be.GetWall;			
			
			if (currentWallType==(int)LevelElement.eElementType.Wall_Turner_1 - 1)
			{
				if (w!=null)
				{
					if (w.Parent==-1)
					{					
						GameObject go = w.gameObject;
						be.block.levelElements.Remove(w);
						GameObject.Destroy(go);
					}
				}
			}else{				
				if (!LevelEditorLogic.instance.CanPutLevelElement((LevelElement.eElementType)currentWallType, be))
				{
					if (w!=null && w.Parent==-1)
					{					
						GameObject go = w.gameObject;
						be.block.levelElements.Remove(w);
						GameObject.Destroy(go);
						
						LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentWallType)) as LevelElement;
						LevelEditorLogic.instance.PutLevelElement(le, be);
						le.rotation = this.rotation;
						le.SetRotation();
						((Wall)le).WallColor = (Wall.eWallColor)color;
					}
				}else{		
					// Placement allowed, but the block is still left untouched when it holds a
					// wall whose Parent is not -1.
					if (w!=null)
					if (w.Parent!=-1)
					{
						return;
					}
						
					LevelElement le = Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)currentWallType)) as LevelElement;
					LevelEditorLogic.instance.PutLevelElement(le, be);
					le.rotation = this.rotation;
					le.SetRotation();
					((Wall)le).WallColor = (Wall.eWallColor)color;
				}
			}
		}
	}
}
