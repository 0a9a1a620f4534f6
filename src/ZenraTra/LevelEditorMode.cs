/*
 * Serves as the base MonoBehaviour for level editor modes: it declares the block mouse callbacks
 * each mode handles. On Start, it pins four anchor transforms to the GUI camera's view corners
 * before calling the mode's Init.
 */
using UnityEngine;

namespace ZenraTra{
	public abstract class LevelEditorMode : MonoBehaviour {

		public Transform TopLeft;
		public Transform TopRight;
		public Transform BottomLeft;
		public Transform BottomRight;


		public virtual void Awake(){

		}
		public virtual void Start(){
			// Half-height is orthographicSize and half-width is that times the aspect ratio. Size
			// 5 at 1920x1080 puts the corners at (±8.89, ±5).
			float aspect = (float)Screen.width / (float)Screen.height;
			TopLeft.localPosition = new Vector3 (-LevelEditorLogic.instance.GUICamera.orthographicSize * aspect, LevelEditorLogic.instance.GUICamera.orthographicSize, 0f);
			TopRight.localPosition = new Vector3 (LevelEditorLogic.instance.GUICamera.orthographicSize * aspect, LevelEditorLogic.instance.GUICamera.orthographicSize,0f);
			BottomLeft.localPosition = new Vector3 (-LevelEditorLogic.instance.GUICamera.orthographicSize * aspect, -LevelEditorLogic.instance.GUICamera.orthographicSize,0f);
			BottomRight.localPosition = new Vector3 (LevelEditorLogic.instance.GUICamera.orthographicSize * aspect, -LevelEditorLogic.instance.GUICamera.orthographicSize,0f);
			Init();
		}
		public abstract void OnBlockMouseDown(BlockEditor be);
		public abstract void OnBlockMouseUp(BlockEditor be);
		public abstract void OnBlockMouseUpAsButton(BlockEditor be);
		public abstract void OnBlockMouseDrag(BlockEditor be);
		public abstract void OnBlockMouseOver(BlockEditor be);
		public abstract void Init();
	}
}
