/*
 * Base class for editor panels that act on the selected level element. Start places four corner
 * markers at the edges of the GUI camera's view, then runs the subclass's Init. Rotate and Delete
 * act on LevelEditorLogic's current selection.
 */
using UnityEngine;
using ZenraTra;

public abstract class ObjectPanel : MonoBehaviour {
	
	public Transform TopLeft;
	public Transform TopRight;
	public Transform BottomLeft;
	public Transform BottomRight;
	
	void Start () {
		// The half-height is orthographicSize and the half-width is that times the aspect ratio,
		// so size 5 at 1920x1080 puts the corners at x = ±8.89 and y = ±5.
		float ratio = (float) Screen.width / (float) Screen.height;
		TopLeft.localPosition = new Vector3(-LevelEditorLogic.instance.GUICamera.orthographicSize*ratio, LevelEditorLogic.instance.GUICamera.orthographicSize,0);
		TopRight.localPosition = new Vector3(LevelEditorLogic.instance.GUICamera.orthographicSize*ratio, LevelEditorLogic.instance.GUICamera.orthographicSize,0);
		BottomLeft.localPosition = new Vector3(-LevelEditorLogic.instance.GUICamera.orthographicSize*ratio, -LevelEditorLogic.instance.GUICamera.orthographicSize,0);
		BottomRight.localPosition = new Vector3(LevelEditorLogic.instance.GUICamera.orthographicSize*ratio, -LevelEditorLogic.instance.GUICamera.orthographicSize,0);
		Init();	
	}
	
	public void Rotate () {
		LevelEditorLogic.instance.SelectedLevelElement.rotation++;
		// Rotation cycles through 0 to 3, and rotating past 3 wraps back to 0.
		if (LevelEditorLogic.instance.SelectedLevelElement.rotation > 3) {
			LevelEditorLogic.instance.SelectedLevelElement.rotation = 0;
		}
		
		LevelEditorLogic.instance.SelectedLevelElement.SetRotation();
		
	}
	
	public void Delete () {
		LevelEditorLogic.instance.SelectedBlockEditor.block.levelElements.Remove(LevelEditorLogic.instance.SelectedLevelElement);
		GameObject.Destroy(LevelEditorLogic.instance.SelectedLevelElement.gameObject);
		// The element is removed from the block's list and destroyed before the selection is
		// cleared, because both of those steps read the current selection.
		LevelEditorLogic.instance.SetSelectedBlockEditor((BlockEditor) null);
		
		
		LevelEditorLogic.instance.levelElementClipBoard = null;
		
		if (LEM_Default.instance.isDuplicating) {
			LEM_Default.instance.OnDeleteWhileDuplicating();
		}
	}
	
	public abstract void Init();
	
}
