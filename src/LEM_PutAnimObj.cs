/*
 * Lets the editor group blocks into animated elements and choose each element's pivot block. Each
 * element stores its blocks as flat indexes, (height-1-y)*width+x, with width taken from the first
 * row, and converts them back as column i%width and row height-1-i/width. currentAnimatedElement
 * is the element being edited. UpdateVisual redraws marker objects for every element's blocks and
 * for the current element's pivot, and ClearVisual destroys them. A click sets the pivot, adds a
 * block, or selects and switches elements, depending on the two mode flags.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class LEM_PutAnimObj : LevelEditorMode {
		
	public bool isMode_Add = false;
	public bool isMode_SetPivot = false;
	
	public GameObject pointSelected_prefab;
	public GameObject pointDeselected_prefab;
	public GameObject pivot_prefab;
	[HideInInspector]
	public AnimatedElement currentAnimatedElement;
	
	List<GameObject> indicators;
	GameObject pivotIndicator;
	
	public List<UIRadioBtn> typeButtons;

	#region published methods

	public static LEM_PutAnimObj instance = null;
	
	public override void Init()
	{
		this.typeButtons[0].Value = true;
	}
	
	public override void Awake()
	{
		base.Awake();
		instance = this;
	}
	
	/// <summary>
	/// Entering the mode starts with no selection and no current element, then draws markers for
	/// all existing elements.
	/// </summary>
	public void OnEnable () {
		LevelEditorLogic.instance.SetSelectedBlockEditor(null);
		this.currentAnimatedElement=null;
		UpdateVisual();
		
	}
	
	public void OnDisable () {
		LevelEditorLogic.instance.CloseCurrentObjectPanel();		
		ClearVisual();
	}
	
	public void CreateObject(Block b)
	{
		GameObject go = new GameObject("animated");
		AnimatedElement ae = go.AddComponent<AnimatedElement>();
		
		Level l = LevelEditorLogic.instance.loadedLevel;
		Block block = LevelEditorLogic.instance.SelectedBlockEditor.block;
		// The block comes from the selected block editor. Example: with height 5, 8 blocks per row
		// and a block at (3,1), the index is (5-1-1)*8+3 = 27.
		int index = (l.height-1-block.grid.y)*l.rows[0].Count+block.grid.x;
		
		ae.blockIndexes.Add(index);
		this.currentAnimatedElement = ae;
		
		// The new element becomes current, is added to the level's list and is parented under the
		// level object before the markers are redrawn.
		l.animatedElements.Add(ae);
		go.transform.parent = l.transform;
		
		LEM_PutAnimObj.instance.UpdateVisual();
		
		LevelEditorLogic.instance.CloseCurrentObjectPanel();
		LevelEditorLogic.instance.OpenObjectPanel(LevelEditorLogic.instance.OP_animObj);
	}
	
	public void DeleteBlockFromCurrentObject(Block block)
	{
		Level l = LevelEditorLogic.instance.loadedLevel;
		int rowscount = l.rows[0].Count;
		int blockIndex = (l.height-1-block.grid.y)*rowscount + block.grid.x;
		
		// Requires a current element. When its last block is removed, the element itself is
		// dropped from the level and destroyed.
		this.currentAnimatedElement.blockIndexes.Remove(blockIndex);
		if (this.currentAnimatedElement.blockIndexes.Count<1)
		{
			l.animatedElements.Remove(currentAnimatedElement);
			GameObject.Destroy(this.currentAnimatedElement.gameObject);
			this.currentAnimatedElement = null;
		}else{
			int index = this.currentAnimatedElement.blockIndexes[0];
			// This is the inverse of the index formula: with 8 per row and height 5, index 27
			// gives x = 3 and y = 5-3-1 = 1. The block editor at that position becomes selected.
			Grid grid = new Grid(index%rowscount, l.height-index/rowscount-1);
			
			foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
			{
				if (be.block.grid.x==grid.x && be.block.grid.y==grid.y)
				{
					LevelEditorLogic.instance.SetSelectedBlockEditor(be, null);
					break;
				}
			}
		}
		
		LevelEditorLogic.instance.CloseCurrentObjectPanel();		
		LevelEditorLogic.instance.OpenObjectPanel(LevelEditorLogic.instance.OP_animObj);
		
		LEM_Default.instance.HideClipboard();
		LEM_Default.instance.HideMoveButtons();
		
		UpdateVisual();
	}
	
	public void ClearVisual()
	{
		if (indicators!=null)
		{
			for(int i=0; i<indicators.Count; i++)
			{
				GameObject go = indicators[i];
				GameObject.Destroy(go);
			}
			
			// Nulled so that a later call skips this loop until UpdateVisual builds a new list.
			indicators = null;
		}
		
		if (pivotIndicator!=null)
		{
			GameObject.Destroy(pivotIndicator);
			pivotIndicator = null;
		}
	}
	
	public void UpdateVisual()
	{
		ClearVisual();
		
		indicators = new List<GameObject>();
		
		int rowscount = LevelEditorLogic.instance.loadedLevel.rows[0].Count;
		int levelheight = LevelEditorLogic.instance.loadedLevel.height;
		
		foreach(AnimatedElement ae in LevelEditorLogic.instance.loadedLevel.animatedElements)
		{
			GameObject prefab = null;
			
			if (ae==currentAnimatedElement)
			{
				prefab = pointSelected_prefab;
			}else{
				prefab = pointDeselected_prefab;
			}
			
			foreach(int i in ae.blockIndexes)
			{
				GameObject go = GameObject.Instantiate(prefab) as GameObject;
				// Row is height-1-i/width and column is i%width; each marker is parented to its
				// block at zero local offset.
				Block b = LevelEditorLogic.instance.loadedLevel.rows[levelheight-1-i/rowscount][i%rowscount];
				go.transform.parent = b.transform;
				go.transform.localPosition = Vector3.zero;
				
				indicators.Add(go);
			}
		}
		
		if (currentAnimatedElement != null)
		{
			pivotIndicator = GameObject.Instantiate(pivot_prefab) as GameObject;
			// The pivot marker goes on the block at pivotIndex, converted the same way, and is
			// drawn only for the current element.
			Block b = LevelEditorLogic.instance.loadedLevel.rows[levelheight-1-currentAnimatedElement.pivotIndex/rowscount][currentAnimatedElement.pivotIndex%rowscount];
			pivotIndicator.transform.parent = b.transform;
			pivotIndicator.transform.localPosition = Vector3.zero;
			
		}
	}

	#endregion published methods
	
	#region blockmouseevents
	
	public override void OnBlockMouseDown(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseUp(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseUpAsButton(BlockEditor be)
	{			
		Level l = LevelEditorLogic.instance.loadedLevel;
		int rowscount = l.rows[0].Count;
		int levelheight = l.height;
		Block b = be.block;
		
		// Pivot mode is checked before add mode, so if both flags are set the click only moves the
		// pivot.
		if (isMode_SetPivot)
		{
			if (this.currentAnimatedElement==null)
			{
				Debug.LogError("If this happens, tell me!");
				return;
			}
			
			currentAnimatedElement.pivotIndex = (levelheight-1-b.grid.y)*rowscount + b.grid.x;
			UpdateVisual();
		}else	if (isMode_Add)
		{
			if (this.currentAnimatedElement==null)
			{
				Debug.LogError("If this happens, tell me!");
				return;
			}
			
			// A block that any animated element already lists, including the current one, is
			// rejected, so add mode never lists a block twice.
			int controlIndex = (levelheight-1-b.grid.y)*rowscount + b.grid.x;
			foreach(AnimatedElement ae in LevelEditorLogic.instance.loadedLevel.animatedElements)
			{
				foreach(int i in ae.blockIndexes)
				{
					if (i == controlIndex)
					{
						return;
					}
				}
			}
			
			currentAnimatedElement.blockIndexes.Add(controlIndex);
			
			UpdateVisual();
			
			LevelEditorLogic.instance.SetSelectedBlockEditorAndDeselectElement(be);
		}else{			
			LevelEditorLogic.instance.SetSelectedBlockEditorAndDeselectElement(be);
								
			bool found = false;
			//find out if the clicked block is part of an animatedelement
			foreach(AnimatedElement ae in LevelEditorLogic.instance.loadedLevel.animatedElements)
			{
				foreach(int i in ae.blockIndexes)
				{
					Block controlBlock = LevelEditorLogic.instance.loadedLevel.rows[levelheight-1-i/rowscount][i%rowscount];
					if (controlBlock == be.block)
					{
						found = true;
						
						// Clicking a block of another element makes that element current and
						// reopens the panel; clicking a block of the current element changes
						// nothing further.
						if (ae!=currentAnimatedElement)
						{
							currentAnimatedElement = ae;
							UpdateVisual();		
							LevelEditorLogic.instance.CloseCurrentObjectPanel();
							LevelEditorLogic.instance.OpenObjectPanel(LevelEditorLogic.instance.OP_animObj);
							
							return;
						}
						break;
					}
				}
				
				if (found) break;
			}
			
			if (!found)
			{
				// A click on a block outside every element clears the current element; the panel
				// is closed first only when an OP_AnimObj instance exists and is active.
				if (OP_AnimObj.instance==null || !OP_AnimObj.instance.gameObject.activeInHierarchy)
				{
					this.currentAnimatedElement = null;
										
					LevelEditorLogic.instance.OpenObjectPanel(LevelEditorLogic.instance.OP_animObj);		
					UpdateVisual();
				}else{					
					this.currentAnimatedElement = null;
					
					LevelEditorLogic.instance.CloseCurrentObjectPanel();
					LevelEditorLogic.instance.OpenObjectPanel(LevelEditorLogic.instance.OP_animObj);		
					UpdateVisual();
				}
			}
		}
	}
	
	public override void OnBlockMouseDrag(BlockEditor be)
	{
		
	}
	
	public override void OnBlockMouseOver(BlockEditor be)
	{
		
	}
	
	#endregion blockmouseevents
}
