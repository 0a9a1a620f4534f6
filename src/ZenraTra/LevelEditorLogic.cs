/*
 * Runs the level editor scene: builds or loads a grid of blocks with one BlockEditor per cell, and
 * keeps a stack of editor-mode instances. It manages element selection, including a spread-out
 * picker when a tile holds several selectable elements, and opens the object panel that matches
 * the selected element. It checks a level's rules before saving and moves the level camera with
 * one- or two-finger touches. Start builds a blank level, then may replace it through
 * LoadLevelForEditing. The selection methods and the multiple-selection coroutines share the
 * selected block, the selected element and the saved transforms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ZenraTra {

	public class LevelEditorLogic : MonoBehaviour {

		public const string MASTER_LEVEL_PASSWORD = "<master-level-password>";

		/// <summary>
		/// Set in Awake, so other scripts and this class's own methods can reach the editor through
		/// it once the scene has started.
		/// </summary>
		public static LevelEditorLogic instance;

		public Camera levelCamera;
		public Camera GUICamera;

		public LineRenderer gridRenderer_prefab;
		public LineRenderer shotLine_prefab;
		public Level basicLevel_prefab;
		public Block block_prefab;
		public BlockEditor blockEditor_prefab;
		public UIButton multipleSelectionButton_prefab;

		/// <summary>
		/// Toggled with the S key in Update. When true, every level load starts ShotAllLevels_Co,
		/// so each load leads on to the next level.
		/// </summary>
		public static bool shotAllLevels = false;
		/// <summary>
		/// Id of the level the screenshot chain is on; ShotAllLevels_Co raises it by one each time
		/// it skips a level.
		/// </summary>
		public static int shotCurrentLevel = 1;

		/// <summary>
		/// Grid size in blocks for the blank level that Start creates: 12 wide, 8 high.
		/// </summary>
		public static Vector2 levelSize = new Vector2(12, 8);
		public int defaultLevel = -1;
		/// <summary>
		/// Static, so another scene can set it before this scene loads; LoadLevelCo clears it after
		/// use so a later scene start doesn't load it again.
		/// </summary>
		public static LevelSaveData levelToLoad = null;
		public static int lastLoadedLevelID = 1;

		public Transform gridVisual;
		public Transform blockEditorContainer;

		[HideInInspector] public Level loadedLevel;
		[HideInInspector] public List<BlockEditor> blockEditors;

		/// <summary>
		/// Block that is highlighted now; null when nothing is selected. The multiple-selection
		/// coroutines and the button handler read it.
		/// </summary>
		private BlockEditor selectedBlockEditor;
		public BlockEditor SelectedBlockEditor{get{return selectedBlockEditor;}}
		private LevelElement selectedLevelElement;
		public LevelElement SelectedLevelElement{get{return selectedLevelElement;}}
		[HideInInspector] public LevelElement levelElementClipBoard;

		public Transform LEM_container;
		[HideInInspector] public bool isMenu;
		public UIButton inputEater;
		public LevelSettingsGUI levelSettingsGUI;
		public LevelEditorMenu levelEditorMenu;
		public GameObject waitingPopup;
		public PasswordPopup passwordPopup;
		public CameraSetupGUI cameraSetupGUI;
		public GameObject cameraSetupPlane;

		private LevelEditorMode currentEditorMode;
		public LevelEditorMode CurrentEditorMode{get{return currentEditorMode;}}
		[HideInInspector] public string password = string.Empty;

		[HideInInspector] public Stack<LevelEditorMode> LEM_stack;
		public LevelEditorMode LEM_default;
		public LevelEditorMode LEM_cameraSetup;
		public LevelEditorMode LEM_cameraSetupSmooth;
		public LevelEditorMode LEM_editWalls;
		public LevelEditorMode LEM_putPellet;
		public LevelEditorMode LEM_putCharacter;
		public LevelEditorMode LEM_putDoor;
		public LevelEditorMode LEM_putGhost;
		public LevelEditorMode LEM_putEscalator;
		public LevelEditorMode LEM_putPhysObj;
		public LevelEditorMode LEM_putDizzyPotion;
		public LevelEditorMode LEM_editDarkness;
		public LevelEditorMode LEM_putDrako;
		public LevelEditorMode LEM_putKeyDoor;
		public LevelEditorMode LEM_putTeleport;
		public LevelEditorMode LEM_putLaser;
		public LevelEditorMode LEM_putBlockad;
		public LevelEditorMode LEM_putFruit;
		public LevelEditorMode LEM_putMissionTaskKey;
		public LevelEditorMode LEM_putAnimObj;
		public LevelEditorMode LEM_putPaintDrop;

		private ObjectPanel currentObjectPanel;
		public ObjectPanel CurrentObjectPanel{get{return currentObjectPanel;}}
		public ObjectPanel OP_wall;
		public ObjectPanel OP_pacDot;
		public ObjectPanel OP_character;
		public ObjectPanel OP_door;
		public ObjectPanel OP_ghost;
		public ObjectPanel OP_escalator;
		public ObjectPanel OP_impactDisc;
		public ObjectPanel OP_physObj;
		public ObjectPanel OP_dizzyPotion;
		public ObjectPanel OP_darkness;
		public ObjectPanel OP_drako;
		public ObjectPanel OP_keyDoor;
		public ObjectPanel OP_teleport;
		public ObjectPanel OP_laser;
		public ObjectPanel OP_neander;
		public ObjectPanel OP_blockad;
		public ObjectPanel OP_fruit;
		public ObjectPanel OP_missionTaskKey;
		public ObjectPanel OP_animObj;
		public ObjectPanel OP_paintDrop;

		/// <summary>
		/// When true, SetSelectedBlockEditor selects the block but no element and leaves the
		/// current object panel open; it is set only for the length of one call.
		/// </summary>
		private bool dontSelectElement;
		public Darkness darknessPlane;
		/// <summary>
		/// True from the start of ShowMultipleSelection until HideMultipleSelection ends; Update
		/// skips camera input while it is set.
		/// </summary>
		private bool isMultipleSelection;
		private List<UIButton> multipleSelectionButtons;
		/// <summary>
		/// Original scales of the spread-out elements, in the same order as originalParents and
		/// originalLocalPosition.
		/// </summary>
		private List<Vector3> levelElementScales;
		/// <summary>
		/// True while ShowMultipleSelection is still sliding elements into place; taps on the
		/// picker buttons are ignored until it clears.
		/// </summary>
		private bool isAnimatingMultipleSelection;
		/// <summary>
		/// Number of elements on the selected block whose exact type is not in unselectableTypes.
		/// </summary>
		private int allowedSelectionCount;

		/// <summary>
		/// Element types that can't be picked by tapping a tile. The match is on the exact runtime
		/// type, so subclasses of these types stay selectable.
		/// </summary>
		private Type[] unselectableTypes = new Type[] {
			typeof(Darkness)
		};

		/// <summary>
		/// Finger distance from the previous frame, used to tell whether a pinch is opening or
		/// closing.
		/// </summary>
		private float pinchLength;

		private void Awake(){
			instance = this;
			Input.multiTouchEnabled = true;
		}

		private void Start(){
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.orientation = ScreenOrientation.AutoRotation;

			currentObjectPanel = OP_wall;

			LEM_stack = new Stack<LevelEditorMode>();
			CreateNewLevel((int)levelSize.x, (int)levelSize.y);
			SetCurrentEditorMode(LEM_default);
			SetSelectedBlockEditor(null);
			inputEater.gameObject.SetActive(false);
            instance.cameraSetupPlane.SetActive(false);

            // A level handed over through the static field takes priority; defaultLevel is looked
            // up in storage only when none was handed over. In both cases the blank level built
            // above is replaced one frame later.
            if (levelToLoad != null){
				StartCoroutine(LoadLevelCo());
			} else if (defaultLevel >= 0){
				levelToLoad = null;
				foreach (LevelSaveData lsd in Storage.Instance.levels){
					if (lsd.id == defaultLevel){
						levelToLoad = lsd;
						break;
					}
				}
                Debug.Log(levelToLoad);
				if (levelToLoad != null){
					StartCoroutine(LoadLevelCo());
				}
			}

			WallEffect.instance.SetIdleMode();
		}

		/// <summary>
		/// Turns on the input blocker and the waiting popup, then yields one frame so they can
		/// appear before the load runs in a single frame.
		/// </summary>
		private IEnumerator LoadLevelCo(){
			inputEater.gameObject.SetActive(true);
			waitingPopup.SetActive(true);
			yield return 0;

			LoadLevelForEditing(levelToLoad);
			levelToLoad = null;

			waitingPopup.SetActive(false);
			inputEater.gameObject.SetActive(false);
		}

		/// <summary>
		/// Builds the level row by row from y = 0, so blockEditors ends up with the cell (x, y) at
		/// index y * w + x. Every block and its editor sit at (x * blockSize, y * blockSize); the
		/// editor is offset in z by twice the block size.
		/// </summary>
		public void CreateNewLevel(int w, int h){
			loadedLevel = Instantiate (basicLevel_prefab) as Level;
			loadedLevel.transform.parent = transform;
			loadedLevel.transform.position = Vector3.zero;

			loadedLevel.rows = new List<List<Block>>();
			blockEditors = new List<BlockEditor>();
			int width = w;
			int height = h;
			loadedLevel.width = w;
			loadedLevel.height = h;
			for (int y = 0; y < height; y++){
				List<Block> blocks = new List<Block>();
				for (int x = 0; x < width; x++){
					Block b = Instantiate(block_prefab) as Block;
					BlockEditor be = Instantiate(blockEditor_prefab) as BlockEditor;
					be.block = b;
					blockEditors.Add(be);
					
					b.transform.parent = loadedLevel.blockContainer;
					b.transform.localPosition = new Vector3(x * Level.blockSize, y * Level.blockSize, 0);
					b.transform.localScale = new Vector3(Level.blockSize, Level.blockSize, 1);
					
					b.grid.x = x;
					b.grid.y = y;
					
					be.transform.parent = blockEditorContainer;
					be.transform.localPosition = new Vector3(x * Level.blockSize, y * Level.blockSize, Level.blockSize * 2);
					
					blocks.Add(b);
				}
				loadedLevel.rows.Add(blocks);
			}
			UpdateGrid();
			ResetLevelCamera();
		}

		/// <summary>
		/// Finds the stored level whose id matches and loads it. It returns false without touching
		/// the current level when no id matches, which is also where the screenshot chain stops.
		/// </summary>
		public bool LoadLevelForEditing(int levelID){
			LevelSaveData lsd = null;
			foreach (LevelSaveData l in Storage.Instance.levels){
				if (l.id == levelID){
					lsd = l;
					break;
				}
			}
			if (lsd == null){
				return false;
			} else {
				LoadLevelForEditing(lsd);
				return true;
			}
		}


		/// <summary>
		/// Replaces the current level with one imported from save data. The old editors are
		/// destroyed, and a new editor is made for each imported block in the same row-major order
		/// as CreateNewLevel. Every element on the imported blocks is switched to editor mode.
		/// </summary>
		public void LoadLevelForEditing(LevelSaveData lsd){
			// Unity's Destroy takes effect at the end of the frame, so the old objects are still
			// there while the new ones are set up.
			if (loadedLevel != null){
				Destroy(loadedLevel.gameObject);
			}
			loadedLevel = Level.Create();
			loadedLevel.Import(lsd);
			
			loadedLevel.transform.parent = transform;
			loadedLevel.transform.position = Vector3.zero;

			foreach (Transform t in blockEditorContainer.transform){
				Destroy(t.gameObject);
			}

			blockEditors = new List<BlockEditor>();

			int width = loadedLevel.width;
			int height = loadedLevel.height;
			for (int y = 0; y < height; y++){
				for (int x = 0; x < width; x++){
					BlockEditor be = Instantiate(blockEditor_prefab) as BlockEditor;
					be.block = loadedLevel.rows[y][x];
					blockEditors.Add(be);
					foreach (LevelElement le in loadedLevel.rows[y][x].levelElements){
						le.SetEditorMode();
					}
					be.transform.parent = blockEditorContainer;
					be.transform.localPosition = new Vector3(x * Level.blockSize, y * Level.blockSize, Level.blockSize * 2);
				}
			}
			UpdateGrid();
			ResetLevelCamera();

			// A duplication left open would point at the level that is being replaced, so it is
			// ended here: the toolbar comes back, the clipboard is hidden and emptied, and the
			// object panel is closed.
			if (LEM_Default.instance.isDuplicating){
				LEM_Default.instance.ShowToolBar();
				LEM_Default.instance.HideClipboard();
				LEM_Default.instance.isDuplicating = false;
				instance.levelElementClipBoard = null;
				instance.CloseCurrentObjectPanel();
			}

			// Pops back to the default mode and clears the selection so the new level starts with
			// no tool or selection left over.
			RestoreDefaultLEM();
			SetSelectedBlockEditor(null);
			if (shotAllLevels){
				StartCoroutine(ShotAllLevels_Co());
			}
		}

		/// <summary>
		/// Levels whose stored mapIndex is 0 are skipped: the next id is loaded, and that load
		/// starts this coroutine again because shotAllLevels is still set. For any other level the
		/// GUI camera is turned off, and the level settings and camera setup screens are opened so
		/// the camera setup GUI can take its shot.
		/// </summary>
		private IEnumerator ShotAllLevels_Co(){
			if (Storage.Instance.GetLevelSaveData(loadedLevel.id).mapIndex == 0){
				Resources.UnloadUnusedAssets();
				shotCurrentLevel++;
				LoadLevelForEditing(shotCurrentLevel);
				yield break;
			} else {
				GUICamera.enabled = false;
				LEM_Default.instance.OpenLevelSettingsGUI();
				levelSettingsGUI.OpenSetupCamera();
				cameraSetupGUI.Shot();
			}
			yield return 0;
		}

		/// <summary>
		/// Returns the first rule that the level breaks as a message to show, or null when every
		/// check passes. The checks run in a fixed order and stop at the first failure.
		/// </summary>
		public string ValidateLevel(){
			// Teleport
			List<Teleport> teleports = new List<Teleport>(); 
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le is Teleport){
						teleports.Add( (Teleport)le );
					}
				}
			}

			// Counts teleports per id; each id must occur exactly twice. Example: ids 1, 1, 2 give
			// {1: 2, 2: 1}, so id 2 fails.
			Dictionary<int, int> teleportIds = new Dictionary<int, int>();
			foreach (Teleport tp in teleports){
				if (teleportIds.ContainsKey(tp.teleportId)){
					int currValue = teleportIds[tp.teleportId];
					teleportIds.Remove(tp.teleportId);
					teleportIds.Add(tp.teleportId, currValue + 1);
				} else {
					teleportIds.Add(tp.teleportId, 1);
				}
			}
			foreach (KeyValuePair<int, int> pair in teleportIds){
				if (pair.Value != 2){
					return "Something is wrong with teleports! Set the IDs of each teleports to declare pairs. All teleports must have exactly one pair teleport.";
				}
			}

			//KeyDoor
			List<int> doorIds = new List<int>();
			// Door colours are stored once each, while a second key of the same colour fails at
			// once. Every door colour must then have a key. Because keys are unique and cover all
			// door colours, unequal counts mean a key with no door. Example: a red door with red
			// and blue keys gives counts 1 and 2.
			List<int> keyIds = new List<int>();
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le is KeyDoor){
						if (!doorIds.Contains((int)((KeyDoor)le).DoorColor)){
							doorIds.Add((int)((KeyDoor)le).DoorColor);
						}
					}
					if (le is Key){
						if (keyIds.Contains((int)((Key)le).DoorColor)){
							return "Problem with keys! A maximum of one key of the same kind is allowed!";
						}
						keyIds.Add((int)((Key)le).DoorColor);
					}
				}
			}
			foreach (int id in doorIds){
				if (!keyIds.Contains(id)){
					return "Problem with key doors! Every key door needs a key to open it!";
				}
			}
			if (keyIds.Count != doorIds.Count){
				return "Problem with key doors! Key is not allowed without a corresponding door!";
			}

			// Default DrataNex
			bool has_drataNex = false;
			// Passes as soon as any element of this type is found; the search stops at the first
			// match.
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le.type == LevelElement.eElementType.Character_Friend_DrataNex){
						has_drataNex = true;
						break;
					}
				}
				if (has_drataNex) break;
			}
			if (!has_drataNex) return "You must place exactly 1 PAC-MAN on the level!";

			// Default Escape Door
			bool has_escapeDoor = false;
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le.type == LevelElement.eElementType.Escape_Door || le.type == LevelElement.eElementType.Escape_Door_Invert){
						has_escapeDoor = true;
						break;
					}
				}
				if (has_escapeDoor) break;
			}
			if (!has_escapeDoor) return "You must place at least 1 escape door on the level!";

			// Default Pacdot
			bool has_pacDot = false;
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le.type == LevelElement.eElementType.Yellow_Dot){
						has_pacDot = true;
						break;
					}
				}
				if (has_pacDot) break;
			}
			if (!has_pacDot) return "You must place at least 1 pacdot on the level!";

			// AI
			foreach (BlockEditor be in blockEditors){
				// Only orange and pink ghosts are checked. Each needs at least one path point, and
				// the first point must be the ghost's current cell.
				foreach (LevelElement le in be.block.levelElements){
					if (le.type == LevelElement.eElementType.Character_Enemy_Ghost_Orange || le.type == LevelElement.eElementType.Character_Enemy_Ghost_Pink){
						if (((Ghost)le).path == null || ((Ghost)le).path.Count < 1){
							return "One of the moving ghosts doesn't have path points. Define path for it!";
						}
						if (((Ghost)le).path[0].x != le.grid.x || ((Ghost)le).path[0].y != le.grid.y){
							return "You moved a ghost away from its path. Redefine its path or move the ghost back onto its start position to fix this error.";
						}
					}
				}
			}

			// MissionKeyTask
			int missionKeyCount = 0;
			foreach (BlockEditor be in blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					if (le.type == LevelElement.eElementType.MissionTaskKey){
						missionKeyCount++;
						if (missionKeyCount > 1){
							return "There are more than one MissionTaskKeys on the level. Only 1 of them is allowed! (BTW dont use this feature!)";
						}
					}
				}
			}
			
			foreach (BlockEditor be in instance.blockEditors){
				foreach (LevelElement le in be.block.levelElements){
					// A wall with Parent other than -1 belongs to a physics object, so it may not
					// also be in an animated element. Block indexes count rows from the top: index
					// = (height - 1 - y) * width + x. Example: on a 12 by 8 level, the block at
					// (3, 7) has index 3 and the block at (3, 0) has index 87.
					if (le is Wall && ((Wall)le).Parent != -1){
						int levelWidth = instance.loadedLevel.rows[0].Count;
						int index = (instance.loadedLevel.height - 1 - be.block.grid.y) * levelWidth + be.block.grid.x;
						foreach(AnimatedElement ae in instance.loadedLevel.animatedElements){
							foreach (int blockIndex in ae.blockIndexes){
								if (blockIndex == index){
									return "A wall can't be PhysObj and Animated at the same time!";
								}
							}
						}
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Rebuilds the grid lines: width + 1 vertical and height + 1 horizontal, shifted by half a
		/// block because each block is centred on its grid point. The halving is integer division.
		/// If blockSize were 10 and width 12, the vertical lines would run at x = -5, 5, … 115.
		/// </summary>
		public void UpdateGrid(){
			foreach (Transform t in gridVisual){
				Destroy(t.gameObject);
			}
			int blockSize = Level.blockSize;
			for (int i = 0; i <= loadedLevel.width; i++){
				LineRenderer lineRenderer = Instantiate(gridRenderer_prefab) as LineRenderer;
				lineRenderer.transform.parent = gridVisual;
				lineRenderer.SetVertexCount(2);
				lineRenderer.SetPosition(0, new Vector2(i*blockSize - blockSize / 2, -(blockSize / 2) ));
				lineRenderer.SetPosition(1, new Vector2(i*blockSize - blockSize / 2, loadedLevel.height*blockSize - blockSize / 2 ));
			}
			
			for (int i = 0; i <= loadedLevel.height; i++){
				LineRenderer lineRenderer = Instantiate(gridRenderer_prefab) as LineRenderer;
				lineRenderer.transform.parent = gridVisual;
				lineRenderer.SetVertexCount(2);
				lineRenderer.SetPosition(0, new Vector2(-(blockSize / 2), i*blockSize - blockSize / 2 ));
				lineRenderer.SetPosition(1, new Vector2(loadedLevel.width*blockSize - blockSize / 2, i*blockSize - blockSize / 2 ));
			}
		}

		/// <summary>
		/// Centres the camera on the middle of the grid, using integer arithmetic. The zoom is
		/// reset only for levels at least as wide as they are high: then the view covers the height
		/// plus one block above and one below, plus 5 units.
		/// </summary>
		public void ResetLevelCamera(){
			int x, y;
			Level l = instance.loadedLevel;
			x = (l.width * Level.blockSize) / 2 - Level.blockSize / 2;
			y = (l.height * Level.blockSize) / 2 - Level.blockSize / 2;
			levelCamera.transform.position = new Vector3(x, y, levelCamera.transform.position.z);

			if (l.width >= l.height){
				float size = (l.height + 2)*Level.blockSize / 2 + 5;
				levelCamera.orthographicSize = size;
			}
		}

		public void SetSelectedBlockEditor(BlockEditor be){
			SetSelectedBlockEditor(be, null);
		}

		public void SetSelectedBlockEditorAndDeselectElement(BlockEditor be){
			dontSelectElement = true;
			SetSelectedBlockEditor(be, null);
			dontSelectElement = false;
		}

		/// <summary>
		/// Clears every highlight first, then picks the outcome from the number of selectable
		/// elements. With none, or when dontSelectElement is set, no element is chosen. With one,
		/// that element is chosen and its panel is opened. With more, the element passed in is
		/// used, or the picker coroutine starts when none is passed.
		/// </summary>
		public void SetSelectedBlockEditor(BlockEditor be, LevelElement le){
			foreach (BlockEditor be2 in instance.blockEditors){
				be2.SetSelected(false);
			}
			LEM_Default.instance.HideMoveButtons();

			// Null clears both the block and the element selection.
			if (be == null){
				selectedBlockEditor = null;
				selectedLevelElement = null;
				LEM_Default.instance.HideClipboard();
				CloseCurrentObjectPanel();
				return;
			}

			be.SetSelected(true);
			selectedBlockEditor = be;

			allowedSelectionCount = be.block.levelElements.Count;

			foreach(LevelElement l in be.block.levelElements){
				foreach (Type t in unselectableTypes){
					if (t == l.GetType()){
						allowedSelectionCount--;
					}
				}
			}

			if (allowedSelectionCount == 0 || dontSelectElement){
				selectedLevelElement = null;
				LEM_Default.instance.HideClipboard();
				LEM_Default.instance.HideMoveButtons();
				if (!dontSelectElement){
					CloseCurrentObjectPanel();
				}

			}else if (allowedSelectionCount == 1){
				// With exactly one selectable element, this loop ends with that element selected.
				foreach(LevelElement l in be.block.levelElements){
					foreach (Type t in unselectableTypes){
						if (l.GetType() != t){
							selectedLevelElement = l;
						}
					}
				}
				LEM_Default.instance.ShowClipboard();
				LEM_Default.instance.ShowMoveButtons();
				CloseCurrentObjectPanel();
				OpenObjectPanel(selectedLevelElement);
			} else {
				
				if (le == null){
					StartCoroutine(ShowMultipleSelection(be));
				} else {
					selectedLevelElement = le;
					LEM_Default.instance.ShowClipboard();
					LEM_Default.instance.ShowMoveButtons();
					CloseCurrentObjectPanel();
					OpenObjectPanel(selectedLevelElement);
				}
			}


		}

		/// <summary>
		/// Spreads the tile's selectable elements in a row inside the block, one after another,
		/// each sliding for 0.1 s. It then places a picker button over each one. The spacing scales
		/// with the camera's orthographic size, so the row keeps the same size on screen at any
		/// zoom. The input blocker stays on until an element is picked.
		/// </summary>
		private IEnumerator ShowMultipleSelection(BlockEditor be){



			isMultipleSelection = true;
			isAnimatingMultipleSelection = true;
			inputEater.gameObject.SetActive(true);

			float blockWidth = ( (float)Level.blockSize / 865f ) * levelCamera.orthographicSize;

			// Centres the row on the block. Example: three elements give startPos = -blockWidth,
			// so the offsets are -blockWidth, 10 and blockWidth + 20.
			float startPos = - ( blockWidth/2 ) * (allowedSelectionCount -1);

			if (multipleSelectionButtons != null){
				foreach (UIButton btn in multipleSelectionButtons){
					Destroy(btn.gameObject);
				}
			}
			multipleSelectionButtons = new List<UIButton>();
			levelElementScales = new List<Vector3>();

			int counter = 0;

			originalParents = new List<Transform>();
			originalLocalPosition = new List<Vector3>();

			foreach (LevelElement l in be.block.levelElements){

				bool denied = false;
				foreach (Type t in unselectableTypes){
					if (t == l.GetType()){
						denied = true;
					}
				}

				if (denied){
					continue;
				}



				// The original parent, position and scale are saved in the order of the selectable
				// elements; HideMultipleSelection puts them back by that same index. The block's
				// element list has to stay unchanged in between.
				originalParents.Add(l.transform.parent);
				originalLocalPosition.Add(l.transform.localPosition);
				
				levelElementScales.Add(l.transform.localScale);
				l.transform.parent = be.block.transform;
				l.transform.localPosition = Vector3.zero;

				float elapsedTime = 0;
				float time = 0.1f;

				while (elapsedTime < time){

					// Each frame moves the element by deltaTime / time of its total offset, so
					// over the 0.1 s the steps add up to about the full distance. The lines after
					// the loop set the exact final position and scale.
					l.transform.Translate( (startPos + counter*blockWidth + counter*10) * Time.deltaTime / time, 0, 0);
					l.transform.localScale = Vector3.Lerp(levelElementScales[levelElementScales.Count-1], new Vector3(blockWidth / (float)10000, blockWidth / (float)10000, 1f), elapsedTime / time);

					elapsedTime += Time.deltaTime;
					yield return 0;
				}

				l.transform.localPosition = Vector3.zero;
				l.transform.Translate(startPos + counter*blockWidth + counter*10, 0, 0);
				l.transform.localScale = new Vector3(blockWidth / (float)10000, blockWidth / (float)10000, 1f);

				counter++;

				UIButton btn = Instantiate(multipleSelectionButton_prefab) as UIButton;
				btn.transform.parent = transform;
				// Converts the element's screen position under the level camera into the GUI
				// camera's world space, so the button sits over the element.
				btn.transform.position = GUICamera.ScreenToWorldPoint( levelCamera.WorldToScreenPoint(l.transform.position));
				btn.transform.position = new Vector3(btn.transform.position.x, btn.transform.position.y, -840f);
				btn.SetInputDelegate(OnBtn_MultipleSelection_Input);
				multipleSelectionButtons.Add(btn);
			}
			
			isAnimatingMultipleSelection = false;
			yield return 0;
		}

		/// <summary>
		/// Walks the selectable elements in the same order as ShowMultipleSelection and restores
		/// each saved parent, position and scale. It then turns off the input blocker and opens the
		/// panel for the element that was picked.
		/// </summary>
		private IEnumerator HideMultipleSelection(){

			if (multipleSelectionButtons != null){
				foreach (UIButton btn in multipleSelectionButtons){
					Destroy(btn.gameObject);
				}
				multipleSelectionButtons = new List<UIButton>();
			}
			
			int counter = 0;
			foreach(LevelElement le in selectedBlockEditor.block.levelElements){
				
				
				
				bool denied = false;
				foreach (Type t in unselectableTypes){
					if (t == le.GetType()){
						denied = true;
					}
				}
				
				if (denied){
					continue;
				}

				le.transform.parent = originalParents[counter];
				le.transform.localPosition = originalLocalPosition[counter];
				le.transform.localScale = levelElementScales[counter];
				counter++;
			}
			inputEater.gameObject.SetActive(false);
			
			OpenObjectPanel(selectedLevelElement);
			isMultipleSelection = false;

			yield return 0;

		}

		/// <summary>
		/// The position of the tapped button in the button list is taken as the position among the
		/// block's selectable elements, because both lists were filled in the same order. Taps
		/// during the slide-in animation are ignored.
		/// </summary>
		private void OnBtn_MultipleSelection_Input(ref POINTER_INFO ptr){
			switch(ptr.evt){
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled){return;}
				if (isAnimatingMultipleSelection){return;}
				int counter = 0;
				for(int i = 0; i < multipleSelectionButtons.Count; i++){
					if(multipleSelectionButtons[i] == (UIButton)ptr.targetObj){break;}
					counter++;
				}
				
				
				
				LevelElement picked = null;
				int selectableIndex = 0;
				foreach (LevelElement le in selectedBlockEditor.block.levelElements){
					if (Array.IndexOf(unselectableTypes, le.GetType()) >= 0){continue;}
					if (selectableIndex == counter){picked = le; break;}
					selectableIndex++;
				}
				selectedLevelElement = picked;
				LEM_Default.instance.ShowMoveButtons();
				LEM_Default.instance.ShowClipboard();
				CloseCurrentObjectPanel();
				
				
				StartCoroutine(HideMultipleSelection());
				break;
			}
		}

		private List<Transform> originalParents = new List<Transform>();
		private List<Vector3> originalLocalPosition = new List<Vector3>();

		/// <summary>
		/// Only hides the panel; currentObjectPanel still points at it.
		/// </summary>
		public void CloseCurrentObjectPanel(){
			currentObjectPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Closes the current panel only when another panel is asked for and the current one is
		/// active, then shows the requested panel.
		/// </summary>
		public void OpenObjectPanel(ObjectPanel panel){
			if (currentObjectPanel != panel && currentObjectPanel.gameObject.activeInHierarchy){
				CloseCurrentObjectPanel();
			}
			currentObjectPanel = panel;
			panel.gameObject.SetActive(true);
		}

		/// <summary>
		/// The checks run in order and a later match overrides an earlier one. Keys and key doors
		/// share a panel. A wall opens the physics object panel when a physics-object placement
		/// mode instance exists or the wall belongs to a physics object.
		/// </summary>
		public void OpenObjectPanel(LevelElement le){
			ObjectPanel panelToOpen = null;
			if (le is Wall){
				if (LEM_PutPhysObj.instance == null && ((Wall)le).Parent == -1){
					panelToOpen = OP_wall;
				} else {
					panelToOpen = OP_physObj;
				}
			}
			if (le is PacDot){
				panelToOpen = OP_pacDot;
			}
			if (le is Character){
				panelToOpen = OP_character;
			}
			if (le is Door){
				panelToOpen = OP_door;
			}
			if (le is Ghost){
				panelToOpen = OP_ghost;
			}
			if (le is Escalator){
				panelToOpen = OP_escalator;
			}
			if (le is ImpacktDisk){
				panelToOpen = OP_impactDisc;
			}
			if (le is DizzyPotion){
				panelToOpen = OP_dizzyPotion;
			}
			if (le is Darkness){
				panelToOpen = OP_darkness;
			}
			if (le is Drako){
				panelToOpen = OP_drako;
			}
			if (le is Key || le is KeyDoor){
				panelToOpen = OP_keyDoor;
			}
			if (le is Teleport){
				panelToOpen = OP_teleport;
			}
			if (le is Laser){
				panelToOpen = OP_laser;
			}
			if (le is Neander){
				panelToOpen = OP_neander;
			}
			if (le is Blockad){
				panelToOpen = OP_blockad;
			}
			if (le is Fruit){
				panelToOpen = OP_fruit;
			}
			if (le is MissionTaskKey){
				panelToOpen = OP_missionTaskKey;
			}
			if (le is PaintDrop){
				panelToOpen = OP_paintDrop;
			}
			OpenObjectPanel(panelToOpen);
		}

		/// <summary>
		/// Each mode is a fresh copy of its prefab, parented under LEM_container at local zero.
		/// </summary>
		private void SetCurrentEditorMode(LevelEditorMode lem){
			
			currentEditorMode = Instantiate(lem) as LevelEditorMode;
			currentEditorMode.transform.parent = LEM_container;
			currentEditorMode.transform.localPosition = Vector3.zero;
			currentEditorMode.transform.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// The current mode instance is pushed without being destroyed, so RestorePreviousLEM can
		/// bring it back as it was.
		/// </summary>
		public void StackCurrentLEMAndSetNew(LevelEditorMode lem){
			LEM_stack.Push(currentEditorMode);
			SetCurrentEditorMode(lem);
		}

		/// <summary>
		/// Destroys the current mode instance and makes the most recently stacked one current
		/// again. It doesn't re-activate or reposition that instance.
		/// </summary>
		public void RestorePreviousLEM(){
			if (currentEditorMode != null){
				Destroy(currentEditorMode.gameObject);
			}
			currentEditorMode = LEM_stack.Pop();
		}

		/// <summary>
		/// Pops modes until the current one is an LEM_Default. This relies on the default mode
		/// created in Start being at the bottom of the stack.
		/// </summary>
		public void RestoreDefaultLEM(){
			while (!(currentEditorMode is LEM_Default)){
				RestorePreviousLEM();
			}
		}

		/// <summary>
		/// An element may be placed only when every element already on the tile allows the new
		/// type; an empty tile always allows it.
		/// </summary>
		public bool CanPutLevelElement(LevelElement.eElementType eType, BlockEditor be){
			foreach (LevelElement le in be.block.levelElements){
				if (!le.AllowOnSameTile(eType)){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The grid cell is set before SetPosition, which places the element using the loaded
		/// level. Editor mode is applied last.
		/// </summary>
		public void PutLevelElement(LevelElement le, BlockEditor be){
			le.Init();
			le.grid = be.block.grid;
			le.SetPosition(instance.loadedLevel);
			le.SetRotation();
			le.SetEditorMode();
		}

		private void Update(){
			if (Input.GetKeyDown(KeyCode.S)){
				shotAllLevels = !shotAllLevels;
			}
			if (currentEditorMode is LEM_Default && !(LEM_Default.instance.isDuplicating) && !isMultipleSelection && !isMenu){

				// Camera gestures are ignored while the pointer is in the leftmost eighth of the
				// screen.
				if (Input.mousePosition.x > Screen.width * 0.125f){

					if (Input.touchCount == 1){
						if (Input.GetTouch(0).phase == TouchPhase.Moved){
							Vector2 moveDelta = Input.GetTouch(0).deltaPosition;
							float moveSpeed = 500;

							// The drag direction is normalised, so the camera pans at a fixed 500
							// units per second in the opposite direction, however fast the finger
							// moves.
							Vector2 normMoveDelta = moveDelta.normalized;
							
							levelCamera.transform.position += new Vector3(normMoveDelta.x * -moveSpeed * Time.deltaTime, normMoveDelta.y * -moveSpeed * Time.deltaTime, 0);
						}
					}

					if (Input.touchCount == 2){
						// The distance is recorded when the second finger lands, so the first
						// pinch frame compares against the starting spread.
						if (Input.GetTouch(1).phase == TouchPhase.Began){
							pinchLength = (Vector2.Distance( Input.GetTouch(0).position, Input.GetTouch(1).position ) );
						}
						if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved){
							float lengthDifference = Vector2.Distance( Input.GetTouch(0).position, Input.GetTouch(1).position ) - pinchLength;
							pinchLength = (Vector2.Distance( Input.GetTouch(0).position, Input.GetTouch(1).position ) );

							// Only the sign of the distance change is used. Spreading the fingers
							// shrinks the orthographic size (zooming in) at width * 30 per second,
							// for example 360 for a 12-wide level. The size never drops below 1.
							int speed = loadedLevel.width * 30;

							levelCamera.orthographicSize -= lengthDifference > 0 ?  speed*Time.deltaTime : -speed*Time.deltaTime;

							if (levelCamera.orthographicSize < 1){
								levelCamera.orthographicSize = 1;
							}
						}
					}
				}
			}
		}
	}

}
