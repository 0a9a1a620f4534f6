/*
 * Panel for the selected ghost enemy. OnEnable hides all four colour sub-panels, shows the one
 * matching the element's type and fills its speed fields. It then draws the ghost's path as marker
 * objects and connecting lines parented to this panel. Speeds are shown as ten times the stored
 * speed divided by Level.blockSize, and commits reverse that. The define-path toggle, shared by
 * the orange and pink sub-panels, switches to LEM_PutGhost path placing and restarts the path at
 * the ghost's own grid cell; OnDisable removes the markers and stops placing.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra;

public class OP_Ghost : ObjectPanel {

	/// <summary>
	/// Set to the latest enabled panel in OnEnable.
	/// </summary>
	public static OP_Ghost instance;
	
	public GameObject pathPoint_prefab;
	/// <summary>
	/// Markers for the current path, rebuilt by UpdatePathVisual and emptied by ClearPathVisuals;
	/// null until first drawn.
	/// </summary>
	private List<GameObject> pathPoints;
	
	public LineRenderer pathLine_prefab;
	/// <summary>
	/// One line per path segment, rebuilt by UpdatePathVisual; null until first drawn.
	/// </summary>
	private List<LineRenderer> pathLines;
	
	// for blue color:
	public GameObject blue;
	
	public UIButton btn_delete_blue;
	
	
	// for orange color:
	public GameObject orange;
	
	public UIButton btn_delete_orange;
	public UIStateToggleBtn toggle_DefinePath_orange;
	public SpriteText txt_DefinePath_orange;
	public UITextField field_Speed_orange;
	
	
	
	// for pink color:
	public GameObject pink;
	
	public UIButton btn_delete_pink;
	public UIStateToggleBtn toggle_DefinePath_pink;
	public SpriteText txt_DefinePath_pink;
	public UITextField field_MinSpeed_pink;
	public UITextField field_MaxSpeed_pink;
	
	// for red color:
	public GameObject red;
	
	public UIButton btn_delete_red;
	public UITextField field_Speed_red;
	
	
	/// <summary>
	/// All four delete buttons share one handler and all speed fields share one digit-only
	/// validator; the red speed field reuses the orange commit handler, which sets both minimum and
	/// maximum speed.
	/// </summary>
	public override void Init()
	{
		btn_delete_blue.SetInputDelegate(OnBtn_Delete_Input);
		
		btn_delete_orange.SetInputDelegate(OnBtn_Delete_Input);
		toggle_DefinePath_orange.SetValueChangedDelegate(OnToggle_DefinePath_Changed);
		field_Speed_orange.SetValidationDelegate(OnField_Speed_Validate);
		field_Speed_orange.SetCommitDelegate(OnField_SpeedOrange_Commit);
		
		btn_delete_pink.SetInputDelegate(OnBtn_Delete_Input);
		toggle_DefinePath_pink.SetValueChangedDelegate(OnToggle_DefinePath_Changed);
		field_MinSpeed_pink.SetValidationDelegate(OnField_Speed_Validate);
		field_MaxSpeed_pink.SetValidationDelegate(OnField_Speed_Validate);
		field_MinSpeed_pink.SetCommitDelegate(OnField_MinSpeedPink_Commit);
		field_MaxSpeed_pink.SetCommitDelegate(OnField_MaxSpeedPink_Commit);
		
		btn_delete_red.SetInputDelegate(OnBtn_Delete_Input);
		field_Speed_red.SetValidationDelegate(OnField_Speed_Validate);
		field_Speed_red.SetCommitDelegate(OnField_SpeedOrange_Commit);
	}
	
	void OnEnable()
	{
		instance = this;
		
		blue.SetActive(false);
		orange.SetActive(false);
		pink.SetActive(false);
		red.SetActive(false);
		
		// A type outside the four ghost colours leaves every sub-panel hidden, but the path is
		// still drawn from the element cast to Ghost.
		switch(LevelEditorLogic.instance.SelectedLevelElement.type)
		{
			case LevelElement.eElementType.Character_Enemy_Ghost_Blue: 
				blue.SetActive(true);
				break;
			case LevelElement.eElementType.Character_Enemy_Ghost_Orange: 
				orange.SetActive(true);
				// E.g. a minSpeed of 1.5 * Level.blockSize shows "15"; ToString("0") rounds to a
				// whole number.
				field_Speed_orange.Text = ((((Ghost)LevelEditorLogic.instance.SelectedLevelElement).minSpeed/Level.blockSize) * 10.0f).ToString("0");
				break;
			case LevelElement.eElementType.Character_Enemy_Ghost_Pink: 
				pink.SetActive(true);
				Ghost g = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
				field_MinSpeed_pink.Text = ((g.minSpeed/Level.blockSize) * 10.0f).ToString("0");
				field_MaxSpeed_pink.Text = ((g.maxSpeed/Level.blockSize) * 10.0f).ToString("0");
				break;
			case LevelElement.eElementType.Character_Enemy_Ghost_Red: 
				red.SetActive(true);
				field_Speed_red.Text = ((((Ghost)LevelEditorLogic.instance.SelectedLevelElement).minSpeed/Level.blockSize) * 10.0f).ToString("0");
				break;
		}
		
		UpdatePathVisual();
		
		// Both define-path toggles start in state 1, with path placing off.
		toggle_DefinePath_orange.SetToggleState(1);
		toggle_DefinePath_pink.SetToggleState(1);
	}
	
	void OnDisable()
	{
		ClearPathVisuals();
		
		if(LEM_PutGhost.instance != null)
		{
			LEM_PutGhost.instance.SetPathPlacing(false);
		}
		
	}
	
	/// <summary>
	/// Destroys each path marker and leaves pathPoints as a new empty list, so later calls find a
	/// non-null list.
	/// </summary>
	public void ClearPathVisuals()
	{
		// remove old visual:
		if(pathPoints != null)
		{
			foreach(GameObject go in pathPoints)
			{
				Destroy(go);
			}	
		}
		pathPoints = new List<GameObject>();	
	}
	
	/// <summary>
	/// Rebuilds both visuals from the ghost's path. Old markers and lines are destroyed first, then
	/// one marker is placed per grid point at x and y times Level.blockSize, with z 0.
	/// </summary>
	public void UpdatePathVisual()
	{
		Ghost g = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
		
		// remove old visual:
		if(pathPoints != null)
		{
			foreach(GameObject go in pathPoints)
			{
				Destroy(go);
			}	
		}
		pathPoints = new List<GameObject>();
		
		// add green + in points of nodes:
		foreach(Grid point in g.path)
		{
			GameObject go = Instantiate(pathPoint_prefab) as GameObject;
			go.transform.position = new Vector3(point.x * Level.blockSize, point.y * Level.blockSize, 0);
			go.transform.parent = transform;
			pathPoints.Add(go);
		}
		
		
		// remove old lines:
		if(pathLines != null)
		{
			foreach(LineRenderer l in pathLines)
			{
				Destroy(l.gameObject);
			}	
		}
		pathLines = new List<LineRenderer>();
		
		
		// add purple lines between nodes:
		if(pathPoints.Count > 1)
		{
			for(int i=0; i<pathPoints.Count; i++)
			{
				LineRenderer line = Instantiate(pathLine_prefab) as LineRenderer;
				line.transform.parent = transform;
				line.SetVertexCount(2);
				if(i == pathPoints.Count - 1)
				{
					line.SetPosition(0, pathPoints[i].transform.position);
					line.SetPosition(1, pathPoints[0].transform.position);
				}
				else
				{
					line.SetPosition(0, pathPoints[i].transform.position);
					line.SetPosition(1, pathPoints[i+1].transform.position);
				}
				pathLines.Add(line);
			}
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
	
	private void OnToggle_DefinePath_Changed(IUIObject uiobj) // only for orange and pink ghost
	{
		UIStateToggleBtn uiStateToggleBtn = (UIStateToggleBtn)uiobj;

		switch (uiStateToggleBtn.StateNum)
		{
			case 0: // DefinePath On:
			
				// When the current editor mode is not LEM_PutGhost, the default mode is restored
				// and LEM_PutGhost is stacked on top before path placing is enabled.
				if(!(LevelEditorLogic.instance.CurrentEditorMode is LEM_PutGhost)) // for visualisation when choosing existing ghost
				{	
					LevelEditorLogic.instance.RestoreDefaultLEM();
					LevelEditorLogic.instance.StackCurrentLEMAndSetNew(LevelEditorLogic.instance.LEM_putGhost);
				}
			
				LEM_PutGhost.instance.SetPathPlacing(true);
			
				Ghost ghost = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
				// Any previous path is discarded; the new one starts at the ghost's own grid cell,
				// so it already holds one point.
				ghost.path = new List<Grid>();
				ghost.path.Add(ghost.grid);
			
				UpdatePathVisual();
			
				// Both labels are set because this handler serves both the orange and the pink
				// toggle.
				txt_DefinePath_orange.Text = "DONE";
				txt_DefinePath_pink.Text = "DONE";
				break;
			
			case 1: // DefinePath Off:
			
				// State 1 only stops placing; the path built so far is kept.
				if(LEM_PutGhost.instance != null)
				{
					LEM_PutGhost.instance.SetPathPlacing(false);
				}
			
				txt_DefinePath_orange.Text = "Def path";
				txt_DefinePath_pink.Text = "Def path";
				break;
		}
	}
	
	
	
	
	/// <summary>
	/// Keeps digits only and turns empty text into "0", so e.g. "1.5" becomes "15".
	/// </summary>
	private string OnField_Speed_Validate(UITextField field, string text, ref int num)
	{
		text = System.Text.RegularExpressions.Regex.Replace(text, "[^0-9]", string.Empty);
		if (text == string.Empty)
		{
			text = "0";
		}
		return text;
	}
	
	/// <summary>
	/// Converts back from the shown value: "15" stores 1.5 * Level.blockSize in both minSpeed and
	/// maxSpeed, giving one fixed speed.
	/// </summary>
	private void OnField_SpeedOrange_Commit(IKeyFocusable field)
	{
		Ghost ghost = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
		ghost.minSpeed = (int.Parse(field.Content) / 10.0f) * Level.blockSize;
		ghost.maxSpeed = (int.Parse(field.Content) / 10.0f) * Level.blockSize;
	}
	
	/// <summary>
	/// Sets only minSpeed; nothing here keeps it at or below maxSpeed.
	/// </summary>
	private void OnField_MinSpeedPink_Commit(IKeyFocusable field)
	{
		Ghost ghost = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
		ghost.minSpeed = (int.Parse(field.Content) / 10.0f) * Level.blockSize;
	}
	
	private void OnField_MaxSpeedPink_Commit(IKeyFocusable field)
	{
		Ghost ghost = (Ghost)LevelEditorLogic.instance.SelectedLevelElement;
		ghost.maxSpeed = (int.Parse(field.Content) / 10.0f) * Level.blockSize;
	}

}
