/*
 * Runs an editor mode in which the user frames the level camera by dragging four corner blocks on
 * the block grid. OnEnable spawns four corner markers and reads the saved camVector (centre) and
 * camO (half-size) from the loaded level. It finds the block editors at the two opposite corners
 * and derives the other two, and UpdatePlane stretches cameraSetupPlane between them. Mouse-down
 * on a corner starts a drag, OnBlockMouseOver moves that corner and re-derives its neighbours, and
 * Save writes centre and half-size back. InitShot hides the frame and draws the level's outer
 * border, and DeinitShot restores it.
 */
using UnityEngine;

public class LEM_CameraSetup:ZenraTra.LevelEditorMode{
	
	public static LEM_CameraSetup instance;
	public GameObject CameraSetupcorner_prefab;
	private GameObject corner_tl;
	private GameObject corner_tr;
	private GameObject corner_bl;
	private GameObject corner_br;
	private ZenraTra.BlockEditor be_topLeft;
	private ZenraTra.BlockEditor be_bottomRight;
	private ZenraTra.BlockEditor be_topRight;
	private ZenraTra.BlockEditor be_bottomLeft;
	/// <summary>
	/// Four border lines around the whole level: left, right, bottom, top, in that index order;
	/// null until InitShotLines runs.
	/// </summary>
	private LineRenderer[] shotLines;
	
	public override void Init(){

	}

	/// <summary>
	/// Swaps the editable frame for the level border; DeinitShot iterates shotLines, so it expects
	/// this to have run first.
	/// </summary>
	public void InitShot(){
				
						ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.gameObject.SetActive (false);
						corner_tl.gameObject.SetActive (false);
						corner_tr.gameObject.SetActive (false);
						corner_bl.gameObject.SetActive (false);
						corner_br.gameObject.SetActive (false);
						InitShotLines ();
				
		}

	public void DeinitShot(){	
						ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.gameObject.SetActive (true);
						corner_tl.gameObject.SetActive (true);
						corner_tr.gameObject.SetActive (true);
						corner_bl.gameObject.SetActive (true);
						corner_br.gameObject.SetActive (true);
						DeinitShotLines ();
				
		}
	public void InitShotLines(){
		// blockSize is an int, so blockSize/2 is integer division; each line runs along the outer
		// edges of the edge blocks. With blockSize 100 and width 10, x spans -50 to 950. z = -1
		// places the lines apart from the grid's z = 0 plane.
		shotLines = new LineRenderer[4];
		int blockSize = ZenraTra.Level.blockSize;
		LineRenderer lineRenderer = (LineRenderer)GameObject.Instantiate (ZenraTra.LevelEditorLogic.instance.shotLine_prefab);
		lineRenderer.SetVertexCount (2);
		lineRenderer.SetPosition (0, new Vector3 ((0 * blockSize) - blockSize / 2, -blockSize/2, -1f));
		lineRenderer.SetPosition (1, new Vector3 ((0 * blockSize) - blockSize / 2, ZenraTra.LevelEditorLogic.instance.loadedLevel.height * blockSize - blockSize/2, -1f));
		shotLines [0] = lineRenderer;
		
		lineRenderer = (LineRenderer)GameObject.Instantiate (ZenraTra.LevelEditorLogic.instance.shotLine_prefab);
		lineRenderer.SetVertexCount (2);
		lineRenderer.SetPosition (0, new Vector3 ((ZenraTra.LevelEditorLogic.instance.loadedLevel.width * blockSize) - blockSize / 2, -blockSize/2, -1f));
		lineRenderer.SetPosition (1, new Vector3 ((ZenraTra.LevelEditorLogic.instance.loadedLevel.width * blockSize) - blockSize / 2, ZenraTra.LevelEditorLogic.instance.loadedLevel.height * blockSize - blockSize/2, -1f));
		shotLines [1] = lineRenderer;
		
		lineRenderer = (LineRenderer)GameObject.Instantiate (ZenraTra.LevelEditorLogic.instance.shotLine_prefab);
		lineRenderer.SetVertexCount (2);
		lineRenderer.SetPosition (0, new Vector3 (-blockSize/2,(0 * blockSize) - blockSize / 2, -1f));
		lineRenderer.SetPosition (1, new Vector3 (ZenraTra.LevelEditorLogic.instance.loadedLevel.width * blockSize - blockSize/2, (0 * blockSize) - blockSize / 2, -1f));
		shotLines [2] = lineRenderer;

		lineRenderer = (LineRenderer)GameObject.Instantiate (ZenraTra.LevelEditorLogic.instance.shotLine_prefab);
		lineRenderer.SetVertexCount (2);
		lineRenderer.SetPosition (0, new Vector3 (-blockSize/2, (ZenraTra.LevelEditorLogic.instance.loadedLevel.height * blockSize) - blockSize / 2, -1f));
		lineRenderer.SetPosition (1, new Vector3 (ZenraTra.LevelEditorLogic.instance.loadedLevel.width * blockSize - blockSize/2, (ZenraTra.LevelEditorLogic.instance.loadedLevel.height * blockSize) - blockSize / 2, -1f));
		shotLines [3] = lineRenderer;
	}
	
	private void DeinitShotLines(){
		foreach (LineRenderer lineRenderer in shotLines) {
			Destroy(lineRenderer.gameObject);	
		}
	}

	public void OnEnable(){		
		instance = this;
		// Clears the other camera-setup mode's singleton.
		LEM_CameraSetupSmooth.instance = null;
		corner_bl = (GameObject)GameObject.Instantiate (CameraSetupcorner_prefab);
		corner_br = (GameObject)GameObject.Instantiate (CameraSetupcorner_prefab);
		corner_tl = (GameObject)GameObject.Instantiate (CameraSetupcorner_prefab);
		corner_tr = (GameObject)GameObject.Instantiate (CameraSetupcorner_prefab);
				
		// A zero camO.y is treated as an unset camera, and it defaults to the whole level. For
		// width 10 and height 8, camO becomes (500, 400) and camVector becomes (450, 350). These
		// use a hard-coded 100 rather than Level.blockSize.
		if (ZenraTra.LevelEditorLogic.instance.loadedLevel.camO.y == 0) {
			ZenraTra.LevelEditorLogic.instance.loadedLevel.camO=(new Vector2((ZenraTra.LevelEditorLogic.instance.loadedLevel.width*100)/2,(ZenraTra.LevelEditorLogic.instance.loadedLevel.height* 100)/2));
			ZenraTra.LevelEditorLogic.instance.loadedLevel.camVector.x = (ZenraTra.LevelEditorLogic.instance.loadedLevel.width * 100 - 100) / 2;
			ZenraTra.LevelEditorLogic.instance.loadedLevel.camVector.y = (ZenraTra.LevelEditorLogic.instance.loadedLevel.height * 100 - 100) / 2;
		}

		Vector2 cameraCenter = ZenraTra.LevelEditorLogic.instance.loadedLevel.camVector;
		Vector2 offset = ZenraTra.LevelEditorLogic.instance.loadedLevel.camO;
		Vector2 topLeft,bottomRight;

		// Centre plus or minus the half-size, less half a block, gives the centres of the corner
		// blocks. The example defaults give topLeft (0, 700) and bottomRight (900, 0), and larger
		// y is the top.
		topLeft.y = cameraCenter.y - 50 + offset.y;
		bottomRight.y = cameraCenter.y + 50 - offset.y;
		bottomRight.x = cameraCenter.x - 50 + offset.x;
		topLeft.x = cameraCenter.x + 50 - offset.x;
		
		// Snaps to the 100-unit grid: the int cast truncates toward zero, then integer division
		// drops the remainder. 749.9 becomes 700.
		topLeft.x = 100 * ((int)topLeft.x / 100);
		topLeft.y = 100 * ((int)topLeft.y / 100);
		bottomRight.x = 100 * ((int)bottomRight.x / 100);
		bottomRight.y = 100 * ((int)bottomRight.y / 100);

		// Exact float equality against block positions; if no block matches, the corner field
		// keeps whatever it held before.
		foreach (ZenraTra.BlockEditor be in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if(be.transform.position.x ==topLeft.x){
				if(be.transform.position.y == topLeft.y){
					be_topLeft = be;
				}
			}
			if(be.transform.position.x ==bottomRight.x){
				if(be.transform.position.y == bottomRight.y){
					be_bottomRight = be;
				}
			}
			
		}

		// The remaining two corners combine one coordinate from each found corner: x from
		// bottomRight and y from topLeft for topRight.
		Vector2 topRight = new UnityEngine.Vector2 (bottomRight.x, topLeft.y);
		Vector2 bottomLeft = new UnityEngine.Vector2 (topLeft.x, bottomRight.y);
		topRight.x = 100 * ((int)topRight.x / 100);
		topRight.y = 100 * ((int)topRight.y / 100);
		bottomLeft.x = 100 * ((int)bottomLeft.x / 100);
		bottomLeft.y = 100 * ((int)bottomLeft.y / 100);
		
		foreach (ZenraTra.BlockEditor be2 in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if (be2.transform.position.x == topRight.x) {
				if (be2.transform.position.y == topRight.y) {
					be_topRight = be2;
				}		
			}
			if (be2.transform.position.x == bottomLeft.x) {
				if (be2.transform.position.y == bottomLeft.y) {
					be_bottomLeft = be2;
				}		
			}
			
		}
		UpdatePlane ();
	}

	/// <summary>
	/// Each Update* method rebuilds one corner from the x of one neighbour and the y of the other,
	/// stopping at the first matching block.
	/// </summary>
	private void UpdateTopLeft(){
		foreach (ZenraTra.BlockEditor be in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if(be.transform.position.x ==be_bottomLeft.transform.position.x){
				if(be.transform.position.y == be_topRight.transform.position.y){
					be_topLeft = be;
					return;
				}
			}		
		}

	}
	private void UpdateBottomLeft(){
		foreach (ZenraTra.BlockEditor be in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if(be.transform.position.x ==be_topLeft.transform.position.x){
				if(be.transform.position.y == be_bottomRight.transform.position.y){
					be_bottomLeft = be;
					return;
				}
			}		
		}
		
	}
	private void UpdateTopRight(){
		foreach (ZenraTra.BlockEditor be in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if(be.transform.position.x ==be_bottomRight.transform.position.x){
				if(be.transform.position.y == be_topLeft.transform.position.y){
					be_topRight = be;
					return;
				}
			}		
		}
		
	}
	private void UpdateBottomRight(){
		foreach (ZenraTra.BlockEditor be in ZenraTra.LevelEditorLogic.instance.blockEditors) {
			if(be.transform.position.x ==be_topRight.transform.position.x){
				if(be.transform.position.y == be_bottomLeft.transform.position.y){
					be_bottomRight = be;
					return;
				}
			}		
		}
		
	}

	/// <summary>
	/// The plane is centred between topLeft and bottomRight. Its scale is the centre-to-centre span
	/// plus one block (100), so it covers both end blocks: corners at x 0 and 900 give width 1000.
	/// </summary>
	public void UpdatePlane(){  
		Vector3 pos = ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.transform.position;
		pos.x = (be_bottomRight.transform.position.x + be_topLeft.transform.position.x) / 2.0f;
		pos.y = (be_bottomRight.transform.position.y + be_topLeft.transform.position.y) / 2.0f;
		ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.transform.position = pos;
				
		Vector3 size = ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.transform.localScale;
		size.x = be_bottomRight.transform.position.x - be_topLeft.transform.position.x + 100f;
		size.y = be_topLeft.transform.position.y - be_bottomRight.transform.position.y + 100f;
		ZenraTra.LevelEditorLogic.instance.cameraSetupPlane.transform.localScale = size;

		corner_bl.transform.position =be_bottomLeft.transform.position;
		corner_br.transform.position =be_bottomRight.transform.position;
		corner_tl.transform.position =be_topLeft.transform.position;
		corner_tr.transform.position =be_topRight.transform.position;

		// Translate works in each marker's own space, moving it -705 along its z axis off the grid
		// plane.
		corner_bl.transform.Translate (0, 0, -705f);
		corner_br.transform.Translate (0, 0, -705f);
		corner_tl.transform.Translate (0, 0, -705f);
		corner_tr.transform.Translate (0, 0, -705f);

	}

	public void Save(){

		// Inverse of the OnEnable math: half of (span + 100) is the half-size, and the midpoint is
		// the centre. Corners (0, 700) and (900, 0) give back camO (500, 400) and camVector (450,
		// 350).
		ZenraTra.LevelEditorLogic.instance.loadedLevel.camO = new Vector2 ((int)((be_bottomRight.transform.position.x - be_topLeft.transform.position.x + 100f) / 2f), (int)((be_topLeft.transform.position.y - be_bottomLeft.transform.position.y + 100f) / 2f));
		Vector2 center = new Vector2 ((be_bottomLeft.transform.position.x + be_bottomRight.transform.position.x) / 2.0f, (be_bottomLeft.transform.position.y + be_topLeft.transform.position.y) / 2.0f);
		ZenraTra.LevelEditorLogic.instance.loadedLevel.camVector = center;
	}
	
	public void CleanCorners(){
		GameObject.Destroy (corner_bl);
		GameObject.Destroy (corner_br);
		GameObject.Destroy (corner_tl);
		GameObject.Destroy (corner_tr);
	}
	
	private ZenraTra.BlockEditor activeBlockEditor;
	private bool isDragging;

	/// <summary>
	/// Only a press on one of the four current corner blocks arms a drag; any other block clears
	/// activeBlockEditor, so OnBlockMouseOver then returns early.
	/// </summary>
	public override void OnBlockMouseDown(ZenraTra.BlockEditor be){
				if (be == be_topLeft || be == be_topRight || be == be_bottomLeft || be == be_bottomRight) {
						activeBlockEditor = be;
						isDragging = true;		
			
				} else {
						activeBlockEditor = null;
				}
		}

	/// <summary>
	/// Any mouse-up ends the drag, whichever block it lands on.
	/// </summary>
	public override void OnBlockMouseUp(ZenraTra.BlockEditor be){
						activeBlockEditor = null;
						isDragging = false;
		}
	
	public override void OnBlockMouseUpAsButton(ZenraTra.BlockEditor be){
		}

	public override void OnBlockMouseDrag(ZenraTra.BlockEditor be){
		
				
		}
	/// <summary>
	/// Drag is tracked by hover rather than OnBlockMouseDrag. The moved corner must stay strictly
	/// on its side of the opposite corner, which keeps at least two columns and two rows.
	/// activeBlockEditor follows the new block so later comparisons still match. The two adjacent
	/// corners are then re-derived from the new position and the unchanged opposite corner.
	/// </summary>
	public override void OnBlockMouseOver(ZenraTra.BlockEditor be){
		if (isDragging) {
			if (activeBlockEditor == be_topLeft) {
				if (be.transform.position.x < be_bottomRight.transform.position.x) {
					if (be.transform.position.y > be_bottomRight.transform.position.y) {
						be_topLeft = be;
						activeBlockEditor = be;
						UpdateBottomLeft ();
						UpdateTopRight ();
					}
				}
			} else if (activeBlockEditor == be_topRight) {
				if (be.transform.position.x > be_bottomLeft.transform.position.x) {
					if (be.transform.position.y > be_bottomLeft.transform.position.y) {
						be_topRight = be;
						activeBlockEditor = be;
						UpdateTopLeft ();	
						UpdateBottomRight ();
					}
				}
			} else if (activeBlockEditor == be_bottomLeft) {
				if (be.transform.position.x < be_topRight.transform.position.x) {
					if (be.transform.position.y < be_topRight.transform.position.y) {
						be_bottomLeft = be;
						activeBlockEditor = be;
						UpdateTopLeft ();
						UpdateBottomRight ();
					}
				}
			} else if (activeBlockEditor == be_bottomRight) {
				if (be.transform.position.x > be_topLeft.transform.position.x) {
					if (be.transform.position.y < be_topLeft.transform.position.y) {
						be_bottomRight = be;
						activeBlockEditor = be;
						UpdateBottomLeft ();
						UpdateTopRight ();
					}
				}
			} else {
				// No matching corner means nothing changed, so UpdatePlane is skipped.
				return;
			}
			UpdatePlane ();
		}
	}
}
