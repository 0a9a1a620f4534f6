/*
 * Builds and runs one game level as a Unity component. Import copies a save record's fields and
 * hands its decoded JSON to LoadHashtable, which creates the block grid, the animated groups and
 * every level element, then groups walls into physics bodies, pairs teleports, builds the ghost
 * path map and strips pac dot physics where nothing can move. Export and ToHashtable write the
 * same keys ("w", "h", "e", "a") back into a save record. Most other methods walk rows block by
 * block and act on the elements each block lists. activeCharacters is static, so every Level
 * shares it, and each load resets it.
 */
namespace ZenraTra
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;
    /// <summary>
    /// Created by Create on a fresh GameObject. Its transform parents the block container, the
    /// animated and moving elements and the border colliders, so moving the Level moves all of them
    /// together.
    /// </summary>
    public class Level : MonoBehaviour
    {
        /// <summary>
        /// Edge length of one grid cell in world units. Block (j, i) sits at local (100*j, 100*i)
        /// and is scaled to 100. Border thickness, the pivot offsets in BakeAnimatedObjects (100 /
        /// 2 = 50) and the placement of moving walls are all measured in this unit.
        /// </summary>
        public static readonly int blockSize = 100;
        /// <summary>
        /// Static and shared by every Level instance. LoadHashtable clears it before adding the
        /// characters it creates. GetNearestCharacter, SetMinMaxDrag, OptimizePacdots and
        /// EnableCharacterPowerpelletCharge read it.
        /// </summary>
        public static List<Character> activeCharacters = new List<Character>();

        //   Level data
        public string name;
        /// <summary>
        /// Export truncates camO to whole numbers, so a camO.x of 12.7 is saved as 12. camVector
        /// keeps its fractional values.
        /// </summary>
        public Vector2 camO = Vector2.zero;
        public Vector2 camVector = Vector2.zero;
        public string password;
        public int hasTaskKey;
        /// <summary>
        /// LoadHashtable reads this outside the editor: 0 hides the full dark plane and any other
        /// value shows it.
        /// </summary>
        public int isFullDark;
        [HideInInspector]
		public LevelMission mission = null;
        [HideInInspector]
        public LevelMission mission2 = null;
		public int id;
		public int reqLevelId;
		public int width;
		public int height;
		public int timeLimit;
		/// <summary>
		/// LoadHashtable passes this to each Door through SetEscapedPacsMax, so it must be set
		/// before loading starts, as Import does.
		/// </summary>
		public int pacRescue;
        /// <summary>
        /// Import and Export convert this with plain casts, so the stored number is the enum's
        /// value, which starts at 1.
        /// </summary>
        public eLevelStyle style = eLevelStyle.Style1;

        /// <summary>
        /// Maps a moving wall group id (a wall's Parent) to RigidbodyConstraints flags stored as an
        /// int. BakeWalls reads it for each group's rigidbody, and groups with no entry get the
        /// default constraints there.
        /// </summary>
        public Dictionary<int, int> physObjProp = new Dictionary<int, int>();
        public Transform blockContainer;
        /// <summary>
        /// Indexed as rows[y][x]. LoadHashtable builds row i from blocks with grid y = i, so the
        /// outer list has height entries and each inner list has width entries.
        /// </summary>
        public List<List<Block>> rows = new List<List<Block>>();
        public List<AnimatedElement> animatedElements = new List<AnimatedElement>();
        public List<MovingElement> movingElements = new List<MovingElement>();

        public List<Darkness> originalDarknesses = new List<Darkness>();
        /// <summary>
        /// Holds every loaded PacDot, power pellets included. OptimizePacdots reads it when it
        /// strips rigidbodies.
        /// </summary>
        public List<PacDot> pacdots = new List<PacDot>();
        /// <summary>
        /// Holds the same dots minus the Power_Pellet type. GetPacDotCount returns its count.
        /// </summary>
        public List<PacDot> yellowPacdots = new List<PacDot>();
        public List<Ghost> ghosts = new List<Ghost>();
        public List<Door> doors = new List<Door>();
        public List<DizzyPotion> dizzyPotions = new List<DizzyPotion>();
        public List<Blockad> blockads = new List<Blockad>();
        public List<Laser> lasers = new List<Laser>();
        public List<Neander> neanders = new List<Neander>();
        /// <summary>
        /// Holds every element LoadHashtable created, in load order and of any type.
        /// OptimizePacdots and RepaintWalls read this list instead of walking the blocks.
        /// </summary>
        public List<LevelElement> elements = new List<LevelElement>();

        /// <summary>
        /// When a level holds several oranges or bananas, the last one loaded is kept. The field
        /// stays null when none is loaded.
        /// </summary>
        public Fruit orange;
        public Fruit banana;

        [HideInInspector]
        public bool isPaused;

        /// <summary>
        /// Copies the scalar fields and rebuilds physObjProp before it calls LoadHashtable, because
        /// loading needs both: BakeWalls looks up constraints in physObjProp and each Door receives
        /// pacRescue. Dictionary.Add throws if the saved list repeats a key. If saveData.data does
        /// not decode to a JSON object, the "as Hashtable" cast gives null, and LoadHashtable only
        /// logs an error and builds nothing.
        /// </summary>
        public void Import(LevelSaveData saveData)
        {
            this.name = saveData.name;
            this.password = saveData.password;
            this.id = saveData.id;
            this.style = (eLevelStyle)saveData.style;
			reqLevelId = saveData.reqLevelId;
            var hash = MiniJSON_Old.JsonDecode(saveData.data) as Hashtable;
            this.pacRescue = saveData.pacEscape;
            this.timeLimit = saveData.timeLimit;
            this.camO = new Vector2(saveData.camOx, saveData.camOy);
            this.camVector = new Vector2(saveData.camX, saveData.camY);
            this.hasTaskKey = saveData.hasTaskKey;
            this.isFullDark = saveData.isFullDark;
            this.physObjProp = new Dictionary<int, int>();

            for(int i = 0; i < saveData.physObjProperties.Count; i++)
            {
                var phys = saveData.physObjProperties.Get(i);
                this.physObjProp.Add(phys.Key, phys.Value);
            }

            LoadHashtable(hash);		    
        }

        /// <summary>
        /// Builds a new save record from the current state. Rating, rate count and download count
        /// start at zero. The date is the current time as a Windows file time, which counts
        /// 100-nanosecond ticks since 1601 UTC. The element data is ToHashtable encoded as JSON, so
        /// only elements listed on the blocks in rows, plus the animated groups, are written.
        /// </summary>
        public LevelSaveData Export()
        {
            LevelSaveData l = new LevelSaveData();
            l.name = name;
            l.style = (int)style;
            l.id = id;
            // Uses the signed-in user's id when GetMe returns a user and a fixed fallback id
            // otherwise.
            l.creatorId = PluginManager.social.GetMe() == null ? "Galtano" : PluginManager.social.GetMe().id;
            l.data = MiniJSON_Old.JsonEncode(ToHashtable());
            l.rating = 0;
            l.ratecount = 0;
            l.date = DateTime.Now.ToFileTime();
            l.downloadCount = 0;
            l.reqLevelId = reqLevelId;
            l.pacEscape = pacRescue;
            l.timeLimit = timeLimit;
            l.password = password;
            l.camOx = (int)camO.x;
            l.camOy = (int)camO.y;
            l.camX = camVector.x;
            l.camY = camVector.y;
            l.hasTaskKey = hasTaskKey;
            l.isFullDark = isFullDark;

            // Copies physObjProp pair by pair into the record's own dictionary type, mirroring the
            // read loop in Import.
            l.physObjProperties = new MyDictionaryIntInt();
            foreach (var pair in physObjProp)
            {
                l.physObjProperties.Add(pair.Key, pair.Value);
            }

            return l;
        }

        /// <summary>
        /// Builds the whole level from a decoded map. "w" and "h" give the grid size, "a" the
        /// animated groups and "e" the elements, each with its type code under "t". It appends to
        /// rows and to the element lists without clearing them, so a second call on the same Level
        /// adds a second grid. The steps after the element loop depend on one another's results, so
        /// their order matters.
        /// </summary>
        private void LoadHashtable(Hashtable data)
        {
            if (data == null)
            {
                Logger.Error("Hashtable is null");
                return;
            }

            // Values go through ToString before int.Parse, so both a JSON number and a string such
            // as "12" are accepted; ToHashtable writes strings. A missing key throws.
            width = int.Parse(data["w"].ToString());
            height = int.Parse(data["h"].ToString());

            // Each load creates a new container and places it at the Level's local origin, so
            // block positions are relative to the Level.
            blockContainer = new GameObject ("Blocks").transform;

            blockContainer.transform.parent = this.transform;
            blockContainer.transform.localPosition = Vector3.zero;

			// Example with width 3: the block at rows[1][2] has Grid(2, 1) and local position
			// (200, 100, 0).
			for(int i = 0; i < height; i++)
            {
				List<Block> blockList = new List<Block> ();

				for(int j = 0; j < width; j++)
                {
					Block block = UnityEngine.Object.Instantiate(Storage.Instance.block) as Block;
					block.transform.parent = blockContainer.transform;
					block.grid = new Grid(j, i);
                    block.transform.localScale = new Vector3(blockSize, blockSize, blockSize);
                    block.transform.localPosition = new Vector3(blockSize * j, blockSize * i, 0);
                    
					blockList.Add(block);
				}

				rows.Add(blockList);
			}

            // "a" is optional: a missing key or a value that is not a list leaves animatedElements
            // empty. Each group becomes a new GameObject with an AnimatedElement, parented to the
            // Level, that reads its own map.
            var animatedElementList = data["a"] as ArrayList;
            
			if (animatedElementList != null)
			{
				foreach (var aElement in animatedElementList)
				{
					Hashtable e = aElement as Hashtable;
					
					var aGo = new GameObject("animated");
					var animatedElement = aGo.AddComponent<AnimatedElement>();
					animatedElement.transform.parent = this.transform;
					animatedElement.LoadHashtable(e);
					
					animatedElements.Add(animatedElement);
				}
			}

            // Clears the shared list here so the characters of a previously loaded level are
            // dropped before this level's characters are added.
            activeCharacters.Clear();
            // Unlike "a", this list is not null-checked before the foreach, so a missing "e"
            // throws.
            var elementList = data["e"] as ArrayList;

			foreach (var element in elementList)
			{
				Hashtable h = element as Hashtable;
				// The type code is cast to eElementType, and Storage returns the matching prefab.
				// The branches test the prefab's class in a fixed order and the first match wins,
				// so a class deriving from two listed types takes the earlier branch. Each branch
				// instantiates the prefab and calls LoadHashtable, Init, SetPosition(this),
				// SetRotation and SetColliders in that order, then files the object into its
				// lists. A type that matches no branch is skipped and nothing is created.
				int type = int.Parse(h["t"].ToString());

                // Characters go both into the static activeCharacters list and into this level's
                // elements.
                if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Character)
                {
					Character character = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Character;
					character.LoadHashtable(h);
					character.Init();
                    character.SetPosition(this);
                    character.SetRotation();
                    character.SetColliders();
                    activeCharacters.Add(character);
                    this.elements.Add(character);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Wall)
                {
					Wall w = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Wall;
					w.LoadHashtable(h);
					w.Init();
                    w.SetPosition(this);
                    w.SetRotation();
                    w.SetColliders();
                    // Wall colliders start out static. BakeWalls and BakeAnimatedObjects clear the
                    // flag again for walls that end up moving.
                    SetStaticColliders(w.gameObject, true);
                    elements.Add(w);
 				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is PacDot)
                {
 					PacDot obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as PacDot;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    pacdots.Add(obj);

                    // Power pellets stay in pacdots but are left out of yellowPacdots, so
                    // GetPacDotCount does not count them.
                    if(obj.type != LevelElement.eElementType.Power_Pellet)
                    {
                        yellowPacdots.Add(obj);
                    }

                    elements.Add(obj);
  				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Door)
                {
 					Door obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Door;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    // Relies on pacRescue having been set before loading; Import sets it first.
                    obj.SetEscapedPacsMax(this.pacRescue);
                    doors.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Ghost)
                {
 					Ghost obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Ghost;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.ghosts.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Escalator)
                {
 					Escalator obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Escalator;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Blockad)
                {
 					Blockad obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Blockad;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.blockads.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Darkness)
                {
 					Darkness obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Darkness;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.originalDarknesses.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Key)
                {
 					Key obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Key;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is KeyDoor)
                {
 					KeyDoor obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as KeyDoor;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Teleport)
                {
 					Teleport obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Teleport;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Drako)
                {
 					Drako obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Drako;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is DizzyPotion)
                {
                    DizzyPotion obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as DizzyPotion;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.dizzyPotions.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Laser)
                {
                    Laser obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Laser;
                    obj.LoadHashtable(h);
                    obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.lasers.Add(obj);
                    elements.Add(obj);
                }
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Neander)
                {
 					Neander obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Neander;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    this.neanders.Add(obj);
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is PaintDrop)
                {
 					PaintDrop obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as PaintDrop;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is ImpacktDisk)
                {
 					ImpacktDisk obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as ImpacktDisk;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is Fruit)
                {
 					Fruit obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as Fruit;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    // The orange and banana checks are separate ifs, so a fruit of another type is
                    // only added to elements.
                    if(obj.type == LevelElement.eElementType.Fruit_Orange)
                    {
                        this.orange = obj;
                    }

                    if(obj.type == LevelElement.eElementType.Fruit_Banana)
                    {
                        this.banana = obj;
                    }

                    elements.Add(obj);
				}
                else if(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type) is MissionTaskKey)
                {
 					MissionTaskKey obj = UnityEngine.Object.Instantiate(Storage.Instance.GetLevelElementByType((LevelElement.eElementType)type)) as MissionTaskKey;
					obj.LoadHashtable(h);
					obj.Init();
                    obj.SetPosition(this);
                    obj.SetRotation();
                    obj.SetColliders();
                    elements.Add(obj);
				}
                else
                {
                }
            }

            // BakeWalls fills movingElements, which SetMovingElementDrag and OptimizePacdots read
            // further down. InitGhostPathMap and RepaintWalls read block contents and animated
            // block indexes after both bakes have run.
            this.BakeWalls();
            this.BakeAnimatedObjects();
			this.SetTeleportPairs();
            
            // A null editor instance means the level runs in the game. Only then is the full dark
            // plane switched: 0 hides it and any other value shows it.
            if(LevelEditorLogic.instance == null)
            {
        		if(this.isFullDark == 0)
        		{
        			CGame.Instance.fullDarkPlane.SetActive(false);
        		}
        		else
        		{
        			CGame.Instance.fullDarkPlane.SetActive(true);
        		}   
            }

            this.InitGhostPathMap();
            ElectricWallEffect.instance.Init(this);
            WallEffect.instance.SetIdleMode();
            // Walls are recoloured only in the game, so the editor keeps the stored colours.
            if (LevelEditorLogic.instance == null) this.RepaintWalls();
            
            // Moving elements start with zero drag under every control mode.
            if (UserSaveData.Control == UserSaveData.eControl.touch
                || UserSaveData.Control == UserSaveData.eControl.touch_d
                || UserSaveData.Control == UserSaveData.eControl.touch_j)
            {
                this.SetMovingElementDrag(0f);
            }
            else
            {
                this.SetMovingElementDrag(0f);
            }

            // Runs last because it reads activeCharacters, movingElements, animatedElements and
            // elements, all filled above.
            OptimizePacdots();
        }
        
        /// <summary>
        /// Destroys the Rigidbody on every pac dot unless the level has something that can move
        /// relative to them. Four checks set optimize to true and so keep the rigidbodies: a
        /// Character_Friend_Magnet character, any moving element, any animated element or any
        /// Neander element. Only when all four fail are the rigidbodies removed. Example: a level
        /// with a single animated element and nothing else keeps every pac dot rigidbody.
        /// </summary>
        private void OptimizePacdots()
        {
            bool optimize = false;

            foreach (var ch in activeCharacters)
            {
                if (ch.type == LevelElement.eElementType.Character_Friend_Magnet)
                {
                    optimize = true;
                    break;
                }
            }

            if (movingElements != null && movingElements.Count > 0)
            {
                optimize = true;
            }

            if (animatedElements != null && animatedElements.Count > 0)
            {
                optimize = true;
            }

            foreach (var el in elements)
            {
                if (el.type == LevelElement.eElementType.Neander)
                {
                    optimize = true;
                    break;
                }
            }

            if (!optimize)
            {
                foreach (var pd in pacdots)
                {
                    Destroy(pd.rigidbody);
                }
            }
        }

        /// <summary>
        /// Sets isStatic on every GameObject under root, root included, that carries a Collider.
        /// GetComponentsInChildren without arguments skips inactive objects, so their flags stay as
        /// they were.
        /// </summary>
        private void SetStaticColliders(GameObject root, bool stat)
        {
            Collider[] colliders = root.GetComponentsInChildren<Collider>();

            foreach (var col in colliders)
            {
                col.gameObject.isStatic = stat;
            }
        }

        /// <summary>
        /// Recolours each wall that belongs to no moving group (Parent -1) and is not Electric to
        /// the colour of the current episode. Walls on a block listed by any animated element keep
        /// their colour. The block index counts rows from the top of the grid, the same numbering
        /// BakeAnimatedObjects uses for pivots and block indexes.
        /// </summary>
        private void RepaintWalls()
        {
            foreach (var element in this.elements)
            {
                if (element is Wall && (element as Wall).Parent == -1 && (element as Wall).WallColor != Wall.eWallColor.Electric)
                {
                    int xCount = this.rows[0].Count;
					// Example with height 10 and width 8: a wall at grid (1, 7) gives (10 - 1 - 7)
					// * 8 + 1 = 17, the index that BakeAnimatedObjects maps back to rows[7][1].
					int blockIndex = (height - 1 - element.grid.y) * xCount + element.grid.x;
                    bool animated = false;

                    // Stops scanning as soon as one animated element lists this block index.
                    foreach (var animElement in this.animatedElements)
                    {
                        foreach (var aBlockIndex in animElement.blockIndexes)
                        {
                            if (aBlockIndex == blockIndex)
                            {
                                animated = true;
                                break;
                            }
                        }

                        if (animated)
                        {
                            break;
                        }
                    }

                    // Picks the colour by offset from Ep1: episode 1 gives Ep1 and episode 3 gives
                    // the value two after Ep1. This depends on the episode colours being
                    // consecutive enum values.
                    if (!animated)
                    {
                        (element as Wall).WallColor = (Wall.eWallColor)((int)Wall.eWallColor.Ep1 + (int)CGame.gameMode.LevelSaveData.episodeId - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Places four border colliders around the visible screen, each pushed one block outward.
        /// Each is two blocks thick and twice the level's length in cells, so it reaches past the
        /// corners. Example: if the screen's left edge maps to world x = 0, topLeft.x becomes -100
        /// and the left box, 200 wide, spans x -200 to 0, so its inner face lies on the screen
        /// edge. The method needs CGame's game camera to be ready.
        /// </summary>
        public void CreateBorders()
        {
            BoxCollider left = UnityEngine.Object.Instantiate(Storage.Instance.borderCollider) as BoxCollider;
            BoxCollider right = UnityEngine.Object.Instantiate(Storage.Instance.borderCollider) as BoxCollider;
            BoxCollider top = UnityEngine.Object.Instantiate(Storage.Instance.borderCollider) as BoxCollider;
            BoxCollider bottom = UnityEngine.Object.Instantiate(Storage.Instance.borderCollider) as BoxCollider;

            left.name = "left";
            right.name = "right";
            top.name = "top";
            bottom.name = "bottom";

            left.transform.parent = this.transform;
            right.transform.parent = this.transform;
            top.transform.parent = this.transform;
            bottom.transform.parent = this.transform;

            left.size = new Vector3(blockSize * 2, blockSize * height * 2, blockSize);
            right.size = new Vector3(blockSize * 2, blockSize * height * 2, blockSize);
            top.size = new Vector3(blockSize * width * 2, blockSize * 2, blockSize);
            bottom.size = new Vector3(blockSize * width * 2, blockSize * 2, blockSize);

            // Converts the screen's top-left and bottom-right corners to world points, then moves
            // each one block outward in both axes.
            var topLeft = CGame.Instance.GameCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)) + new Vector3(-blockSize, blockSize, 0);
            var bottomRight = CGame.Instance.GameCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)) + new Vector3(blockSize, -blockSize, 0);
            // Each box is centred on its side of that enlarged rectangle: the side boxes at its
            // vertical middle and the top and bottom boxes at its horizontal middle.
            left.transform.position = new Vector3(topLeft.x, bottomRight.y + (topLeft.y - bottomRight.y) / 2, 0);
            right.transform.position = new Vector3(bottomRight.x, bottomRight.y + (topLeft.y - bottomRight.y) / 2, 0);
            top.transform.position = new Vector3(topLeft.x + (bottomRight.x - topLeft.x) / 2, topLeft.y, 0);
            bottom.transform.position = new Vector3(topLeft.x + (bottomRight.x - topLeft.x) / 2, bottomRight.y, 0);
        }

        /// <summary>
        /// Indexed [y][x] and sized height by width by InitGhostPathMap. Cells holding a wall,
        /// door, key door, blockad or ImpacktDisk, and the neighbour cell that a door or key door
        /// faces, hold 10000. Every other cell holds 10001.
        /// </summary>
        public int[][] ghostPathMap;
        /// <summary>
        /// Rebuilds the map from block contents, so it must run after the elements are on their
        /// blocks. It is called near the end of LoadHashtable.
        /// </summary>
        private void InitGhostPathMap()
        {
            ghostPathMap = new int[height][];

            for (int i = 0; i < height; i++)
            {
                ghostPathMap[i] = new int[width];
            }

            foreach (List<Block> list in rows)
            {
                foreach (Block block in list)
                {
                    // Only a cell still at 0 is set to 10001. A neighbour that a door already
                    // marked 10000 keeps that value when its own block is visited later, and a
                    // neighbour visited earlier is overwritten by the door. Either way the final
                    // value does not depend on visiting order.
                    if (this.ghostPathMap[block.grid.y][block.grid.x] == 0)
                    {
                        this.ghostPathMap[block.grid.y][block.grid.x] = 10001;
                    }

                    // The first listed element in a block decides that block's value, and the loop
                    // breaks after it, so later elements in the same block are not examined.
                    foreach (LevelElement le in block.levelElements)
                    {
                        if (le is Wall)
                        {
                            this.ghostPathMap[block.grid.y][block.grid.x] = 10000;
                            break;
                        }
                        else if (le is KeyDoor)
                        {
                            this.ghostPathMap[block.grid.y][block.grid.x] = 10000;

                            // Rotation 0 also marks x + 1, 1 marks y + 1, 2 marks x - 1 and 3
                            // marks y - 1. Example: a key door at (4, 2) with rotation 2 marks (4,
                            // 2) and (3, 2). Any other rotation marks only its own cell.
                            switch (le.rotation)
                            {
                                case 0:
                                    // The neighbour index is bounds-checked. A door or key
                                    // door on the grid edge that faces outward marks only its own
                                    // cell.
                                    if (block.grid.x + 1 < width) this.ghostPathMap[block.grid.y][block.grid.x + 1] = 10000;
                                    break;
                                case 1:
                                    if (block.grid.y + 1 < height) this.ghostPathMap[block.grid.y + 1][block.grid.x] = 10000;
                                    break;
                                case 2:
                                    if (block.grid.x - 1 >= 0) this.ghostPathMap[block.grid.y][block.grid.x - 1] = 10000;
                                    break;
                                case 3:
                                    if (block.grid.y - 1 >= 0) this.ghostPathMap[block.grid.y - 1][block.grid.x] = 10000;
                                    break;
                            }

                            break;
                        }
                        else if (le is Door)
                        {
                            this.ghostPathMap[block.grid.y][block.grid.x] = 10000;

                            // Plain doors use the same rotation-to-neighbour rule as key doors.
                            switch (le.rotation)
                            {
                                case 0:
                                    if (block.grid.x + 1 < width) this.ghostPathMap[block.grid.y][block.grid.x + 1] = 10000;
                                    break;
                                case 1:
                                    if (block.grid.y + 1 < height) this.ghostPathMap[block.grid.y + 1][block.grid.x] = 10000;
                                    break;
                                case 2:
                                    if (block.grid.x - 1 >= 0) this.ghostPathMap[block.grid.y][block.grid.x - 1] = 10000;
                                    break;
                                case 3:
                                    if (block.grid.y - 1 >= 0) this.ghostPathMap[block.grid.y - 1][block.grid.x] = 10000;
                                    break;
                            }
                            break;
                        }
                        else if (le is Blockad)
                        {
                            this.ghostPathMap[block.grid.y][block.grid.x] = 10000;
                            break;
                        }
                        else if (le is ImpacktDisk)
                        {
                            this.ghostPathMap[block.grid.y][block.grid.x] = 10000;
                            break;
                        }
                    }
                }
            }
        }
      
        /// <summary>
        /// Returns every wall on the blocks whose Parent equals the given group id; -1 gives the
        /// walls that belong to no group. It has no duplicate check, unlike ToHashtable.
        /// </summary>
        public List<Wall> GetBakedWalls(int parent)
        {
            List<Wall> list = new List<Wall>();

            foreach (List<Block> blockList in rows)
            {
                foreach (Block block in blockList)
                {
                    foreach (LevelElement element in block.levelElements)
                    {
                        if (element is Wall && (element as Wall).Parent == parent)
                        {
                            list.Add(element as Wall);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the transform parent of the first wall found with this group id. After BakeWalls
        /// has reparented grouped walls, that parent is the group's MovingElement object. Returns
        /// null when no wall has the id.
        /// </summary>
        public GameObject GetMovingObject(int groupId)
        {
            foreach (List<Block> blockList in rows)
            {
                foreach (Block block in blockList)
                {
                    foreach (LevelElement element in block.levelElements)
                    {
                        if (element is Wall && (element as Wall).Parent == groupId)
                        {
                            return element.transform.parent.gameObject;
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Turns each group of walls that share a Parent id other than -1 into one MovingElement
        /// with its own Rigidbody. Example: walls with Parents 2, -1, 5 and 2 sort to 5, 2, 2, -1.
        /// That gives element 5 with one wall and element 2 with two walls, and the -1 wall stays
        /// where it is. A group with one wall becomes a teleportable body centred on that wall. A
        /// larger group may have its collider containers replaced by a resource prefab.
        /// </summary>
        public void BakeWalls()
        {
            List<Wall> actualWallList = new List<Wall>();

            foreach (List<Block> blockList in rows)
			{
				foreach (Block block in blockList)
				{
					foreach (LevelElement element in block.levelElements)
					{
						if (element is Wall)
						{
							actualWallList.Add(element as Wall);
						}
					}
				}
			}

            // Sorts by Parent in descending order so walls of one group sit next to each other and
            // every -1 wall comes last. The comparer never returns 0, which only affects the order
            // within a group.
            actualWallList.Sort((x, y) => x.Parent > y.Parent ? -1 : 1);
            int parent = -1;

            foreach (var wall in actualWallList)
            {
                if (wall.Parent == -1)
                {
                    continue;
                }

                // Grouped walls move, so their colliders lose the static flag set during loading.
                SetStaticColliders(wall.gameObject, false);

                // A new element is created each time the Parent changes. This depends on the sort
                // having made equal ids adjacent; otherwise one id would produce two elements.
                if (wall.Parent != parent)
                {
                    parent = wall.Parent;

                    var eGo = new GameObject("moving");
                    MovingElement movingElement = eGo.AddComponent<MovingElement>();
                    Rigidbody rigidBody = movingElement.gameObject.AddComponent<Rigidbody>();

                    // The stored int is cast straight to RigidbodyConstraints flags. Without an
                    // entry the body may move only in X and Y and turn only about Z.
                    if (this.physObjProp.ContainsKey(wall.Parent))
                    {
                        rigidBody.constraints = (RigidbodyConstraints)this.physObjProp[wall.Parent];
                    }
                    else
                    {
                        rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                    }

					movingElement.transform.parent = this.transform;
                    // The element starts at the world origin, so walls reparented under it keep
                    // their world positions.
                    movingElement.transform.position = Vector3.zero;
                    movingElement.id = wall.Parent;

                    movingElements.Add(movingElement);
                }

                // Each wall joins the most recently created element. The layer and physic material
                // are then reapplied to every collider under that element, including those of
                // walls added earlier.
                wall.transform.parent = movingElements[movingElements.Count - 1].transform;
				Collider[] colliders = movingElements[movingElements.Count - 1].gameObject.GetComponentsInChildren<Collider>();

				foreach (Collider col in colliders)
				{
					col.gameObject.layer = LayerMask.NameToLayer("MovingObject");
                    col.material = Storage.Instance.movingObject;
				}
            }

            foreach (MovingElement element in movingElements)
            {
                Debug.Log("Moving Element ID: " + element.id);
                element.gameObject.layer = LayerMask.NameToLayer("MovingObject");

                Wall[] walls = element.GetComponentsInChildren<Wall>();

                // For a single wall, the element moves to the wall's position and the wall is
                // zeroed locally, so the wall stays in place and the body's origin lies on it. Its
                // colliders then go back to the "Wall" layer.
                if (walls.Length == 1)
                {
                    element.canTeleport = true;
                    element.transform.position = new Vector3(walls[0].transform.position.x, walls[0].transform.position.y, walls[0].transform.position.z);
                    walls[0].transform.localPosition = Vector3.zero;
                    Collider[] colliders = walls[0].GetComponentsInChildren<Collider>();

                    foreach (var col in colliders)
                    {
                        col.gameObject.layer = LayerMask.NameToLayer("Wall");
                    }
                }
                else
                {
                    var levelData = Storage.Instance.GetLevelSaveData(this.id);
                    GameObject movingWall = null;

                    if (levelData != null)
                    {
                        // The resource name combines the level's map index and the group id. For
                        // example, map index 3 and group 2 give "LVL_3_ID_2". Nothing is loaded
                        // when Storage has no save data for this level id.
                        movingWall = Resources.Load("LVL_" + Storage.Instance.GetLevelSaveData(this.id).mapIndex + "_ID_" + element.id) as GameObject;
                    }

                    if (movingWall != null)
                    {
                        // When the resource exists, each wall's collider container is destroyed
                        // and a copy of the resource is placed at the element's local origin.
                        foreach (var wall in walls)
                        {
                            Destroy(wall.colliderContainer);
                        }

                        GameObject om = UnityEngine.Object.Instantiate(movingWall) as GameObject;
                        om.transform.parent = element.transform;
                        om.transform.localPosition = Vector3.zero;
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets the drag of every body in movingElements. Groups made by BakeSelectedWalls are not
        /// in that list.
        /// </summary>
        public void SetMovingElementDrag(float drag)
        {
            foreach (var me in movingElements)
            {
                me.rigidbody.drag = drag;
            }
        }

        /// <summary>
        /// Applies the same drag range to the shared activeCharacters list and to this level's
        /// Neanders.
        /// </summary>
        public void SetMinMaxDrag(float min, float max)
        {
            foreach (var character in activeCharacters)
            {
                character.minDrag = min;
                character.maxDrag = max;
            }

            foreach (var neander in neanders)
            {
                neander.minDrag = min;
                neander.maxDrag = max;
            }
        }

        /// <summary>
        /// Groups the given walls into a new MovingElement under a fresh id and returns it; null or
        /// empty input returns null. The id is one more than the highest Parent on the blocks. With
        /// Parents -1, 2 and 4 it is 5, and when every Parent is -1 it is 1, because the maximum
        /// starts at 0. The element is not added to movingElements, and its Rigidbody keeps Unity's
        /// default constraints.
        /// </summary>
        public MovingElement BakeSelectedWalls(List<Wall> walls)
        {
            if (walls == null || walls.Count == 0)
            {
                return null;
            }

            int parentNo = 0;

            foreach (List<Block> blockList in rows)
            {
                foreach (Block block in blockList)
                {
                    foreach (LevelElement element in block.levelElements)
                    {
                        if (element is Wall)
                        {
                            parentNo = Mathf.Max(parentNo, (element as Wall).Parent);
                        }
                    }
                }
            }

            parentNo++;

            var eGo = new GameObject("moving");
            MovingElement movingElement = eGo.AddComponent<MovingElement>();
            movingElement.gameObject.AddComponent<Rigidbody>();
            movingElement.transform.parent = this.transform;

            Vector3 center = Vector3.zero;

            foreach (var wall in walls)
            {
                center += wall.transform.position;
            }

            // The element is placed at the average world position of the walls. For example, walls
            // at x 0 and 200 give x 100.
            center /= walls.Count;

            movingElement.transform.position = center;
            movingElement.id = parentNo;

            foreach (var wall in walls)
            {
                wall.Parent = parentNo;
                // Assigning transform.parent keeps each wall's world position, so the walls do not
                // jump when the element takes them.
                wall.transform.parent = movingElement.transform;
            }

            return movingElement;
        }

		public void OptimizeMovingWalls()
		{

		}

		/// <summary>
		/// Runs only in the game. Each animated element is placed at a corner of its pivot block,
		/// given a Rigidbody without gravity, and takes ownership of the elements on its listed
		/// blocks. The pivot and block indexes count rows from the top of the grid, and rows[0]
		/// must exist to read the width.
		/// </summary>
		public void BakeAnimatedObjects()
		{
			int xCount = rows[0].Count;

			foreach (AnimatedElement a in animatedElements)
			{
                if(LevelEditorLogic.instance == null)
                {
                    // Example with height 10 and width 8: pivot index 17 gives row 10 - 17 / 8 - 1
                    // = 7 and column 17 % 8 = 1, so the pivot block is rows[7][1].
                    Block pivot = rows[(height - (a.pivotIndex / xCount)) - 1][a.pivotIndex % xCount];
                    a.transform.parent = pivot.transform;
    				a.transform.localPosition = Vector3.zero;
    				
    				// Shifts half a block (100 / 2 = 50) from the block centre towards the chosen
    				// corner. Any other pivot type stays at the centre.
    				switch (a.pivotType)
    				{
    					case AnimatedElement.ePivotType.TopLeft:
                            a.transform.Translate(-blockSize / 2, blockSize / 2, 0);
    					break;
    				
    					case AnimatedElement.ePivotType.TopRight:
                            a.transform.Translate(blockSize / 2, blockSize / 2, 0);
    					break;
    				
    					case AnimatedElement.ePivotType.BottomRight:
                            a.transform.Translate(blockSize / 2, -blockSize / 2, 0);
    					break;
    				
    					case AnimatedElement.ePivotType.BottomLeft:
                            a.transform.Translate(-blockSize / 2, -blockSize / 2, 0);
    					break;
    				}
    
    				// Moving the element back under the Level keeps the corner position it was
    				// given.
    				a.transform.parent = this.transform;
    				Rigidbody rigidBody = a.gameObject.AddComponent<Rigidbody>();
    				rigidBody.useGravity = false;
                    a.centerOfMass = Vector3.zero;
    
    				foreach (int blockIndex in a.blockIndexes)
    				{
    					// Block indexes are converted to rows the same way as the pivot index.
    					foreach (LevelElement element in rows[(height - (blockIndex / xCount)) - 1][blockIndex % xCount].levelElements)
    					{
    						// Elements of the listed types stay unparented. Everything else on the
    						// listed blocks, such as walls, is parented to the animated
    						// element.
    						if (!(element is PacDot) &&
    							  !(element is Character) &&
    							  !(element is DizzyPotion) &&
    							  !(element is Fruit) &&
    							  !(element is Ghost) &&
    							  !(element is Key) &&
    							  !(element is MissionTaskKey) &&
    							  !(element is Neander))
    						{
                                element.transform.parent = a.transform;

                                if (element is Wall)
                                {
                                    // Walls that now move with the animated element lose the
                                    // static collider flag.
                                    SetStaticColliders(element.gameObject, false);
                                }
    						}
    					}
    				}
                }
			}
		}
        
        /// <summary>
        /// Links teleports in pairs by teleportId. They are sorted by id, each consecutive two are
        /// linked to each other, and the pair then gets the id i / 2. Example: ids 7, 3, 3, 7 sort
        /// to 3, 3, 7, 7, and the pairs are renumbered 0 and 1. With an odd count the last teleport
        /// has no partner and keeps its id.
        /// </summary>
        public void SetTeleportPairs()
        {
            var teleports = new List<Teleport>();

			foreach (var blockRow in rows)
			{
				foreach (var block in blockRow)
				{
					foreach (var element in block.levelElements)
					{
                        if (element is Teleport)
                        {
                            teleports.Add(element as Teleport);
                        }
					}
				}
            }

            teleports.Sort((x, y) => x.teleportId.CompareTo(y.teleportId));

            for (int i = 0; i < teleports.Count - 1; i += 2)
            {
                teleports[i].SetOtherTeleport(teleports[i + 1]);
                teleports[i + 1].SetOtherTeleport(teleports[i]);
                teleports[i].teleportId = i / 2;
                teleports[i + 1].teleportId = i / 2;
            }
        }

        /// <summary>
        /// Sets isOpen on every Door on the blocks. Key doors are handled by the overloads that
        /// take a key or a colour.
        /// </summary>
        public void OpenDoor()
		{
			foreach (var blockRow in rows)
			{
				foreach (var block in blockRow)
				{
					foreach (var element in block.levelElements)
					{
						if (element is Door)
						{
							(element as Door).isOpen = true;
						}
					}
				}
			}
		}

        public void CloseDoor()
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        if (element is Door)
                        {
                            (element as Door).isOpen = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets isPaused and forwards the flag to every element on the blocks. MovingElements are
        /// found across the whole scene rather than taken from this level's list, which the local
        /// variable hides.
        /// </summary>
        public void Pause(bool pause)
        {
            isPaused = pause;

            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        element.Pause(pause);
                    }
                }
            }

            var movingElements = (MovingElement[])GameObject.FindObjectsOfType(typeof (MovingElement));
            
            foreach (var movingElement in movingElements)
            {
                movingElement.Pause(pause);
            }
        }

		/// <summary>
		/// Counts the loaded dots that are not power pellets. Nothing in this class removes items
		/// from the list.
		/// </summary>
		public int GetPacDotCount()
		{
            return this.yellowPacdots.Count;
		}

		/// <summary>
		/// Counts Character entries on all blocks and returns one less than that. A level with no
		/// characters returns -1.
		/// </summary>
		public int GetFriendCount()
		{
			int count = 0;

			foreach (var blockRow in rows)
			{
				foreach (var block in blockRow)
				{
					foreach (var element in block.levelElements)
					{
						if (element is Character)
						{
							count++;
						}
					}
				}
			}
			
            return count - 1;
		}

        /// <summary>
        /// Same as GetFriendCount, but counts only characters whose IsLive returns true.
        /// </summary>
        public int GetLiveFriendCount()
        {
            int count = 0;

            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        if (element is Character && (element as Character).IsLive())
                        {
                            count++;
                        }
                    }
                }
            }

            return count - 1;
        }

        /// <summary>
        /// Applies the flee flag to every Ghost on the blocks.
        /// </summary>
        public void SetGhostFleeState(bool b)
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (LevelElement element in block.levelElements)
                    {
                        if (element is Ghost)
                        {
                            (element as Ghost).SetFleeState(b);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts each ghost's wake-up coroutine on CGame's instance rather than on this component,
        /// so the coroutines are tied to that object's lifetime.
        /// </summary>
        public void SetGhostWakeUp()
        {
           foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        if (element is Ghost)
                        {
                            CGame.Instance.StartCoroutine((element as Ghost).SetWakeUpState());
                        }
                    }
                }
            }
        }
        
        public void EnableCharacterPowerpelletCharge()
        {
            foreach (var character in activeCharacters)
            {
                character.EnablePowerPelletCharge();
            }
        }

        /// <summary>
        /// Returns the character in activeCharacters closest to myPos. It returns null when the
        /// list is empty or every character is at least 99999 units away.
        /// </summary>
        public Character GetNearestCharacter(Vector3 myPos)
        {
            Character retval = null;
            float savedDistance = 99999;

            foreach (Character character in activeCharacters)
            {
                float d = Mathf.Abs(Vector3.Distance(character.transform.position, myPos));

                if (d < savedDistance)
                {
                    savedDistance = d;
                    retval = character;
                }
            }

            return retval;
        }

		/// <summary>
		/// Scans every block for a matching grid position and returns null for a position outside
		/// the grid.
		/// </summary>
		public Block GetBlockByGrid(Grid g)
		{
			foreach (var blockRow in rows)
			{
				foreach (var block in blockRow)
				{
					if (block.grid.x == g.x && block.grid.y == g.y)
					{
						return block;
					}
				}
			}
			
			return null;
		}
        
        /// <summary>
        /// Builds the map that LoadHashtable reads. Width and height are stored as strings. Each
        /// element found on the blocks is stored once even when several blocks list it, in order of
        /// increasing x and then increasing y. Animated groups go under "a".
        /// </summary>
        Hashtable ToHashtable()
        {
            Hashtable data = new Hashtable();
            data["w"] = width.ToString();
            data["h"] = height.ToString();
            var elementList = new ArrayList();
			var addedElements = new List<LevelElement>();

			for(int i = 0; i < width; i++)
			{
				for(int j = 0; j < height; j++)
				{
					foreach(var element in rows[j][i].levelElements)
					{
						if (!addedElements.Contains(element))
						{
							addedElements.Add(element);
						}
                    }
				}
			 }

			foreach(var element in addedElements)
			{
                elementList.Add(element.ToHashtable());
			}
            
            data["e"] = elementList;
            ArrayList animatedElementList = new ArrayList();
            
			foreach (AnimatedElement element in animatedElements)
			{
				animatedElementList.Add(element.ToHashtable());
			}

            data["a"] = animatedElementList;

            return data;
        }

        /// <summary>
        /// Creates a block for every grid cell, placed by world position under blockContainer.
        /// blockContainer must already exist, as LoadHashtable creates it. These blocks are not
        /// added to rows, so the methods that walk rows do not see them.
        /// </summary>
        public void CreateBlocks()
        {
            var storageObj = UnityEngine.Object.FindObjectOfType(typeof(Storage)) as Storage;

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Block block = UnityEngine.Object.Instantiate(storageObj.block) as Block;
                    block.transform.parent = this.blockContainer.transform;
                    block.transform.position = new Vector3(blockSize * i, blockSize * j, 0);
                    block.grid = new Grid(i, j);
                }
            }
        }

        /// <summary>
        /// Creates a new GameObject carrying a Level and an ElectricWallEffect. The grid and
        /// elements come later from Import.
        /// </summary>
        public static Level Create()
        {
            var go = new GameObject();
            Level level = go.AddComponent<Level>();
            go.AddComponent<ElectricWallEffect>();
            return level;
        }

        /// <summary>
        /// Assigns the callback to the matching hook on every Character found on the blocks. This
        /// replaces any callback set before. Characters added after this call do not receive it.
        /// onPookaCollide and onPookaExplode fall into the default case and change nothing.
        /// </summary>
        public void SetLevelEvent(Action<LevelElement> eventF, eLevelEvent eventType)
        {
            switch (eventType)
            {
                case eLevelEvent.onEatGhost:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnEatGhost = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onPacDie:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnDie = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onPacDotPickup:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnEatPacDot = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onPacEscape:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnEscape = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onKeyPickup:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnKeyPickup = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onBlokkaChange:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnBlokkaChange = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onDrakoBulletHit:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).OnDrakoBulletHit = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onEatFruitOrange:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).onEatFruitOrange = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onEatFruitBanana:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).onEatFruitBanana = eventF;
                                }
                            }
                        }
                    }
                    break;
                case eLevelEvent.onMissionTaskKey:
                    foreach (var blockRow in rows)
                    {
                        foreach (var block in blockRow)
                        {
                            foreach (var element in block.levelElements)
                            {
                                if (element is Character)
                                {
                                    (element as Character).onMissionTaskKey = eventF;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts OpenDoorCo on this component, so it stops if the Level is disabled or destroyed.
        /// </summary>
        public void OpenDoor(Key key)
        {
            StartCoroutine(OpenDoorCo(key));
        }

        /// <summary>
        /// Destroys the key's collider container at once; Unity carries out Destroy at the end of
        /// the frame. It then collects every key door whose colour matches the key and opens them
        /// one at a time, waiting for each opening coroutine to finish before the next begins. The
        /// key object is deactivated only after the last door.
        /// </summary>
        IEnumerator OpenDoorCo(Key key)
        {
            Destroy(key.colliderContainer);
            List<KeyDoor> doors = new List<KeyDoor>();

            foreach (List<Block> row in this.rows)
			{
				foreach (Block block in row)
                {
					foreach (LevelElement element in block.levelElements)
                    {
						if (element is KeyDoor && (element as KeyDoor).DoorColor == key.DoorColor)
                        {
							doors.Add(element as KeyDoor);
						}
					}
				}
			}

			foreach (var d in doors)
			{
                yield return StartCoroutine(key.OpenDoor(d));
			}

            key.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Closes only the key doors of the given colour and leaves plain doors unchanged.
        /// </summary>
        public void CloseDoor(KeyDoor.eDoorColor color)
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        if (element is KeyDoor && (element as KeyDoor).DoorColor == color)
                        {
                            (element as KeyDoor).CloseDoor();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every Door on the blocks is asked to remove the character, whichever door it left
        /// through.
        /// </summary>
        public void RemoveEscapedCharacterFromDoor(Character c)
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        if (element is Door)
                        {
                            (element as Door).RemoveEscapedDrataNex(c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ReplayStart, ReplayEnd and ReplayRollback forward to every element listed on the blocks.
        /// Elements not on any block, and the moving and animated element objects, are not called.
        /// </summary>
        public void ReplayStart()
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        element.StartReplay();
                    }
                }
            }
        }
        public void ReplayEnd()
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        element.EndReplay();
                    }
                }
            }
        }
        /// <summary>
        /// Passes the same rollback time to every element on the blocks.
        /// </summary>
        public void ReplayRollback(float time)
        {
            foreach (var blockRow in rows)
            {
                foreach (var block in blockRow)
                {
                    foreach (var element in block.levelElements)
                    {
                        element.RollbackReplay(time);
                    }
                }
            }
        }

        /// <summary>
        /// Selects which Character hook SetLevelEvent assigns.
        /// </summary>
        public enum eLevelEvent
        {
            onPacDotPickup, onPacDie, onPacEscape, onEatGhost,
            onKeyPickup, onBlokkaChange, onDrakoBulletHit,
            onPookaCollide, onPookaExplode, onEatFruitOrange,
            onEatFruitBanana, onMissionTaskKey
        }

        /// <summary>
        /// Values start at 1, and Import and Export convert with plain casts, so the saved number
        /// matches these values directly.
        /// </summary>
        public enum eLevelStyle
        {
            Style1 = 1,
            Style2 = 2,
            Style3 = 3,
            Style4 = 4,
            Style5 = 5
        }
    }
}
