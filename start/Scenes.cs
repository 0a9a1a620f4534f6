using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using ZenraTra;

namespace Start
{
	/// <summary>
	/// Builds the root objects each scene holds (CGame.eApplicationLevel: splash, mainMenu,
	/// levelEditor), as the scene files would. Prefab references the scene set to something
	/// specific are made here under an inactive "Prefabs" root; the rest is left to the engine's
	/// placeholders. Nothing the game creates itself is made here.
	/// </summary>
	static class Scenes
	{
		static readonly Assembly game = typeof(CGame).Assembly;

		// Inactive root holding this scene's prefabs: their clones are active, they are not.
		static Transform prefabs;

		public static bool Build(int index)
		{
			prefabs = null;
			switch ((CGame.eApplicationLevel)index)
			{
				case CGame.eApplicationLevel.splash:
					BuildSplash();
					return true;
				case CGame.eApplicationLevel.mainMenu:
					BuildMainMenu();
					return true;
				case CGame.eApplicationLevel.levelEditor:
					BuildLevelEditor();
					return true;
			}
			return false;
		}

		#region scenes

		static void BuildSplash()
		{
			// Objects that stay for the whole run (DontDestroy) are in the first scene.
			GameObject retina = Inactive("RetinaLoader");
			RetinaLoader loader = retina.AddComponent<RetinaLoader>();
			SetPrivate(loader, "mainMenuBGMaterial", new Material(Shader.Find("Diffuse")) { name = "mainmenu_background" });

			GameObject audio = Inactive("AudioControl");
			audio.AddComponent(game.GetType("ZenraTra.AudioControl", true));

			GameObject loadingGo = Inactive("LoadingGUI");
			LoadingGUI loading = loadingGo.AddComponent<LoadingGUI>();

			GameObject splashGo = Inactive("Splash");
			Splash splash = splashGo.AddComponent<Splash>();
			splash.loadingGUI = Replace(splash.loadingGUI, loading);

			Activate(retina, audio, loadingGo, splashGo);
		}

		static void BuildMainMenu()
		{
			GameObject storage = BuildStorage();
			GameObject[] common = BuildCommon();

			GameObject localNotification = Inactive("LocalNotification");
			localNotification.AddComponent<LocalNotification>();

			GameObject cgame = BuildCGame();

			// Storage.Awake places the levels on the map, which the map prefab follows.
			Activate(storage);
			MenuLayer menuLayer = cgame.GetComponent<CGame>().p_menuLayer;
			SetupMapGUI(menuLayer.p_mapMenuManagerGUI.p_mapGUI, storage.GetComponent<Storage>());
			// The options' credits are list items, each sized by its sprite.
			OptionsGUI options = cgame.GetComponent<CGame>().p_popupLayer.p_optionsGUI;
			foreach (Component credit in new Component[] { options.p_GameCreditsTitle, options.p_GameCreditsName, options.p_GameCreditsStartEmpty.transform, options.p_GameCreditsEmpty.transform })
			{
				credit.gameObject.AddComponent<UIListItemContainer>();
				credit.gameObject.AddComponent<PackedSprite>().SetSize(0f, 20f);
			}

			// The game's slow-motion overlay is a coloured quad.
			GameMode gameMode = cgame.GetComponent<CGame>().p_gameMode;
			GameObject slowmo = gameMode.slowmoEffect.gameObject;
			slowmo.AddComponent<MeshFilter>().mesh.vertices = new Vector3[4];
			slowmo.AddComponent<MeshRenderer>();
			// The in-game HUD prefab; its mission star is a prefab, its cherry animation a part.
			HUD hud = Prefab("HUD").AddComponent<HUD>();
			gameMode.p_HUD = Replace(gameMode.p_HUD, hud.gameObject);
			hud.levelMissionCompleteEffect = Replace(hud.levelMissionCompleteEffect, Prefab("LevelMissionCompleteEffect").AddComponent<LevelMissionCompleteEffect>());
			hud.cherryUseAnim.gameObject.AddComponent<CherryUseAnim>();
			// The friend rows of the start popup and the results, and the inbox rows, are list items.
			PopupLayer popupLayer = cgame.GetComponent<CGame>().p_popupLayer;
			popupLayer.p_startGamePopupGUI.p_levelCompletedFriendGUI.gameObject.AddComponent<UIListItemContainer>();
			popupLayer.p_levelCompletedGUI.p_levelCompletedFriendGUI.gameObject.AddComponent<UIListItemContainer>();
			popupLayer.p_inboxGUI.p_InboxItemGUI.gameObject.AddComponent<UIListItemContainer>();
			// The start and pause popups' goals each sit in their panel, with their icons; the start
			// popup's login text on its button.
			StartGamePopupGUI startPopup = popupLayer.p_startGamePopupGUI;
			startPopup.lbl_connect_with_friends.transform.parent = startPopup.btn_facebook.transform;
			InPanel(startPopup.panel_1, startPopup.lbl_task_1);
			InPanel(startPopup.panel_2, startPopup.lbl_task_2, startPopup.task2Icon);
			InPanel(startPopup.panel_3, startPopup.lbl_task_3, startPopup.task3Icon);
			PauseGUI pause = popupLayer.p_pauseGUI;
			InPanel(pause.panel_1, pause.lbl_task_1);
			InPanel(pause.panel_2, pause.lbl_task_2, pause.task2Icon);
			InPanel(pause.panel_3, pause.lbl_task_3, pause.task3Icon);
			// The chase scenes of the level results: a hero and a ghost that fly and touch.
			Actor(popupLayer.p_levelCompletedTextGUI.dratanex, LevelCompletedTextGUI_ch.eType.dratanex);
			Actor(popupLayer.p_levelCompletedTextGUI.ghost, LevelCompletedTextGUI_ch.eType.ghost);
			Actor(popupLayer.p_levelFailedTextGUI.dratanex, LevelCompletedTextGUI_ch.eType.dratanex);
			Actor(popupLayer.p_levelFailedTextGUI.ghost, LevelCompletedTextGUI_ch.eType.ghost);
			// Each map level shows its three stars, which pop in with an animation.
			foreach (FieldInfo f in typeof(MapGUI).GetFields())
				if (f.FieldType == typeof(MapLevelGUI))
				{
					MapLevelGUI level = (MapLevelGUI)f.GetValue(menuLayer.p_mapMenuManagerGUI.p_mapGUI);
					for (int i = 1; i <= 3; i++)
					{
						GameObject star = Child(level.gameObject, "ps_star_" + i);
						star.AddComponent<Animation>();
						level.ps_stars.Add(star.AddComponent<PackedSprite>());
					}
				}
			// The save-me countdown is drawn by a material of its own.
			popupLayer.p_saveMePopupGUI.timerMat = new Material(Shader.Find("Diffuse")) { name = "savemetimer" };
			// The results' three stars, each with its flying star.
			LevelCompletedGUI results = popupLayer.p_levelCompletedGUI;
			// Its login text is on its login button, as the start popup's is.
			results.lbl_fb_challenge.transform.parent = results.btn_facebook.transform;
			for (int i = 1; i <= 3; i++)
			{
				results.ps_stars.Add(Child(results.gameObject, "ps_star_" + i).AddComponent<PackedSprite>());
				results.starAnims.Add(Child(results.gameObject, "starAnim_" + i).AddComponent<LevelCompletedStarAnim>());
			}
			// Its dancing characters are each an animated sprite under a mover.
			foreach (FieldInfo f in typeof(LevelCompletedGUI).GetFields())
				if (f.Name.StartsWith("Character_Friend_"))
					Child(((Transform)f.GetValue(results)).gameObject, "sprite").AddComponent<Animation>().clip = new AnimationClip { name = "ResultPACanim1" };

			Activate(common);
			Activate(localNotification, cgame);
		}

		static void BuildLevelEditor()
		{
			GameObject storage = BuildStorage();
			GameObject[] common = BuildCommon();
			GameObject cgame = BuildCGame();
			GameObject editor = BuildEditor();
			// Off until a dark level turns it on (GameMode.InitDarkness); the editor has none.
			cgame.GetComponent<CGame>().DarknessCamera.enabled = false;

			Activate(storage);
			Activate(common);
			Activate(cgame, editor);
		}

		#endregion

		#region scene objects

		// Objects both game scenes hold.
		static GameObject[] BuildCommon()
		{
			GameObject server = Inactive("ServerCommunication");
			server.AddComponent<ServerCommunication>();

			GameObject audioFiles = Inactive("AudioFileManager");
			audioFiles.AddComponent<AudioFileManager>();

			GameObject wallEffect = Inactive("WallEffect");
			wallEffect.AddComponent<WallEffect>();

			return new[] { server, audioFiles, wallEffect };
		}

		static GameObject BuildCGame()
		{
			GameObject guiCameraGo = Inactive("GUICamera");
			Camera guiCamera = guiCameraGo.AddComponent<Camera>();
			// One unit per pixel (GfxSettings).
			guiCamera.orthographic = true;
			guiCamera.orthographicSize = UnityEngine.Screen.height / 2f;

			GameObject gameCameraGo = Inactive("GameCamera");
			gameCameraGo.tag = "MainCamera";
			Camera gameCamera = gameCameraGo.AddComponent<Camera>();
			gameCamera.orthographic = true;
			gameCamera.orthographicSize = UnityEngine.Screen.height / 2f;

			GameObject go = Inactive("CGame");
			CGame cgame = go.AddComponent<CGame>();
			cgame.GUICamera = Replace(cgame.GUICamera, guiCamera);
			cgame.GameCamera = Replace(cgame.GameCamera, gameCamera);

			Activate(guiCameraGo, gameCameraGo);
			return go;
		}

		static GameObject BuildStorage()
		{
			GameObject go = Inactive("Storage");
			Storage storage = go.AddComponent<Storage>();

			storage.levels = LoadLevels();
			storage.elements = BuildElements();
			storage.block = Replace(storage.block, Prefab("Block").AddComponent<Block>());
			storage.borderCollider = Replace(storage.borderCollider, Prefab("BorderCollider").AddComponent<BoxCollider>());
			storage.powerPelletEffect = Replace(storage.powerPelletEffect, Prefab("PowerPelletEffect"));
			storage.saveMagic = Replace(storage.saveMagic, Prefab("SaveMagic").AddComponent<ParticleSystem>());
			for (int i = 0; i < (int)Wall.eSmutType.MAX; i++)
				storage.smuts.Add(Prefab("smut" + (i + 1)));
			for (int t = (int)LevelElement.eElementType.Character_Friend_DrataNex; t < (int)LevelElement.eElementType.Character_Friend_MAX; t++)
				storage.characterPortraits.Add(new Texture2D(2, 2) { name = "portrait_" + t });
			return go;
		}

		/// <summary>
		/// The built-in map levels, from the data file shipped with the game code, read the way
		/// ServerCommunication.DownloadLevels reads the server's answer (meta;data;id;...).
		/// </summary>
		static List<LevelSaveData> LoadLevels()
		{
			List<LevelSaveData> list = new List<LevelSaveData>();
			string dir = Path.Combine(AppContext.BaseDirectory, "Data");
			string file = Path.Combine(dir, "levels.txt");
			if (!File.Exists(file))
			{
				Debug.LogWarning("No built-in levels: " + file + " is missing");
				return list;
			}
			string[] parts = File.ReadAllText(file).Trim().Split(';');
			for (int i = 0; i < parts.Length - 2; i += 3)
			{
				LevelSaveData lsd = new LevelSaveData();
				lsd.LoadHashtable(MiniJSON_Old.JsonDecode(parts[i]) as Hashtable);
				lsd.data = parts[i + 1];
				lsd.id = int.Parse(parts[i + 2].Trim());
				list.Add(lsd);
			}
			return list;
		}

		#endregion

		#region level elements

		enum Shape { None, Solid, Trigger }

		/// <summary>
		/// One blank prefab per element type with the element's class. Colliders sit two levels
		/// below the element (element/colliderContainer/collider), as the element code expects, and
		/// are sized for a block of 10 (Level scales the container to the real block size).
		/// </summary>
		static List<LevelElement> BuildElements()
		{
			List<LevelElement> list = new List<LevelElement>();
			foreach (LevelElement.eElementType type in Enum.GetValues(typeof(LevelElement.eElementType)))
			{
				Type cls = ElementClass(type);
				if (cls == null)
					continue;
				list.Add(Element(type, cls));
			}
			return list;
		}

		static Type ElementClass(LevelElement.eElementType type)
		{
			int t = (int)type;
			if (type == LevelElement.eElementType.Character_Friend_Pooka) return typeof(Pooka);
			if (type == LevelElement.eElementType.Character_Friend_Painter) return typeof(Painter);
			if (t >= (int)LevelElement.eElementType.Character_Friend_DrataNex && t < (int)LevelElement.eElementType.Character_Friend_MAX) return typeof(Character);
			if (t >= (int)LevelElement.eElementType.Character_Enemy_Ghost_Blue && t <= (int)LevelElement.eElementType.Character_Enemy_Ghost_Red) return typeof(Ghost);
			if (type == LevelElement.eElementType.Character_Enemy_Drako) return typeof(Drako);
			if (type == LevelElement.eElementType.Character_Enemy_NeanderPac) return typeof(Character);
			if (t >= (int)LevelElement.eElementType.Wall_Turner_1 && t < (int)LevelElement.eElementType.Wall_MAX) return typeof(Wall);
			switch (type)
			{
				case LevelElement.eElementType.Wall_Blockad: return typeof(Blockad);
				case LevelElement.eElementType.Yellow_Dot:
				case LevelElement.eElementType.Power_Pellet: return typeof(PacDot);
				case LevelElement.eElementType.Escape_Door:
				case LevelElement.eElementType.Escape_Door_Invert: return typeof(Door);
				case LevelElement.eElementType.Key_Door: return typeof(KeyDoor);
				case LevelElement.eElementType.Key: return typeof(Key);
				case LevelElement.eElementType.Teleport:
				case LevelElement.eElementType.TeleportInside: return typeof(Teleport);
				case LevelElement.eElementType.Laser:
				case LevelElement.eElementType.Laser2: return typeof(Laser);
				case LevelElement.eElementType.DrakoBullet: return typeof(DrakoBullet);
				case LevelElement.eElementType.Neander: return typeof(Neander);
				case LevelElement.eElementType.DizzyPotion: return typeof(DizzyPotion);
				case LevelElement.eElementType.Fruit_Orange:
				case LevelElement.eElementType.Fruit_Banana: return typeof(Fruit);
				case LevelElement.eElementType.MissionTaskKey: return typeof(MissionTaskKey);
				case LevelElement.eElementType.PaintDrop: return typeof(PaintDrop);
				case LevelElement.eElementType.Escalator: return typeof(Escalator);
				case LevelElement.eElementType.ImpacktDisk: return typeof(ImpacktDisk);
				case LevelElement.eElementType.LampInvisible:
				case LevelElement.eElementType.Lamp: return typeof(Darkness);
			}
			return null;
		}

		static LevelElement Element(LevelElement.eElementType type, Type cls)
		{
			GameObject go = Prefab(type.ToString());
			LevelElement le = (LevelElement)go.AddComponent(cls);
			le.type = type;
			GameObject container = le.colliderContainer;
			// Keys and key doors show one sprite per colour (KeyDoor.eDoorColor order).
			List<PackedSprite> colours = le is Key ? ((Key)le).sprites : le is KeyDoor ? ((KeyDoor)le).sprites : null;
			for (int i = 0; colours != null && i < (int)KeyDoor.eDoorColor.eMAX; i++)
				colours.Add(Child(go, ((KeyDoor.eDoorColor)i).ToString()).AddComponent<PackedSprite>());
			// A laser's beam has one texture per paint colour.
			for (int i = 0; le is Laser && i < (int)Painter.ePaintColor.MAX; i++)
				((Laser)le).textures.Add(new Texture2D(2, 2) { name = "laser_" + (Painter.ePaintColor)i });
			// and one spark prefab per colour but None.
			if (le is Laser)
			{
				List<GameObject> sparks = new List<GameObject>();
				for (int i = 1; i < (int)Painter.ePaintColor.MAX; i++)
					sparks.Add(Prefab("spark_" + (Painter.ePaintColor)i));
				((Laser)le).sparks = sparks.ToArray();
			}

			bool body = false;
			Shape shape = Shape.None;
			float radius = 0f;
			if (cls == typeof(Character) || cls == typeof(Pooka) || cls == typeof(Painter))
			{
				// Rolls under gravity and bumps into walls.
				body = true; shape = Shape.Solid; radius = 4f;
			}
			else if (cls == typeof(Wall) || cls == typeof(Blockad) || cls == typeof(KeyDoor) || cls == typeof(Drako))
				shape = Shape.Solid;
			else if (cls == typeof(Door))
				shape = Shape.Solid;       // Door.Open turns exitTrigger into a trigger
			else if (cls == typeof(PacDot))
			{
				// Kinematic until touched (PacDot.OnTriggerEnter).
				body = true; shape = Shape.Trigger; radius = type == LevelElement.eElementType.Power_Pellet ? 3f : 2f;
			}
			else if (cls == typeof(Neander) || cls == typeof(Fruit))
			{
				body = true; shape = Shape.Solid; radius = 3f;
			}
			else if (cls == typeof(DrakoBullet))
			{
				body = true; shape = Shape.Trigger; radius = 2f;
			}
			else if (cls == typeof(Ghost) || cls == typeof(Key) || cls == typeof(Teleport) || cls == typeof(DizzyPotion)
				|| cls == typeof(MissionTaskKey) || cls == typeof(PaintDrop))
			{
				shape = Shape.Trigger; radius = 4f;
			}
			else if (cls == typeof(Escalator))
				shape = Shape.Trigger;
			else if (cls == typeof(ImpacktDisk))
			{
				shape = Shape.Solid; radius = 4f;
			}

			if (shape != Shape.None)
			{
				GameObject colGo = Child(container, cls == typeof(Door) ? "exitTrigger" : "collider");
				Collider col;
				if (radius > 0f)
				{
					SphereCollider sphere = colGo.AddComponent<SphereCollider>();
					sphere.radius = radius;
					col = sphere;
				}
				else
				{
					BoxCollider box = colGo.AddComponent<BoxCollider>();
					box.size = new Vector3(10f, 10f, 10f);
					col = box;
				}
				col.isTrigger = shape == Shape.Trigger;
				if (cls == typeof(Door))
					((Door)le).exitTrigger = Replace(((Door)le).exitTrigger, col);
			}
			if (body)
			{
				Rigidbody rb = go.AddComponent<Rigidbody>();
				rb.isKinematic = cls == typeof(PacDot) || cls == typeof(DrakoBullet);
				// The maze is flat: bodies roll in its plane whatever the gravity's z.
				rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			}
			return le;
		}

		#endregion

		#region main menu prefab contents

		/// <summary>
		/// What the map prefab holds in lists the code walks: one blank position per map slot that
		/// has a built-in level (MapGUI skips a slot without one; MapLevelGUI needs the level), the
		/// episode gates, and a background prefab that carries Backgrounds.
		/// </summary>
		static void SetupMapGUI(MapGUI map, Storage storage)
		{
			int levels = 0;
			for (int i = 1; i <= MapSlots; i++)
			{
				GameObject pos = null;
				if (storage.GetLevelSaveDataByMapIndex(i) != null)
				{
					pos = Child(map.gameObject, "mapLevelPosition_" + i);
					pos.transform.localPosition = new Vector3(i * 100f, 0f, 0f);
					levels = i;
				}
				map.mapLevelPositions.Add(pos);
			}
			// The pellet path's waypoints: the 2k-th on level k, the others halfway between levels.
			for (int n = 1; n <= 2 * levels + 1; n++)
				Child(map.pelletWayPoints.gameObject, "pellet_waypoint_" + n).transform.localPosition = new Vector3(n * 50f, 0f, 0f);
			// The levels, their path and the gates scroll with the map; a gate stands after its
			// episode's last level.
			map.levelGUIContainer.parent = map.mapScroller;
			map.pelletContainer.parent = map.mapScroller;
			for (Episode.eID ep = Episode.eID.episode_1; ep < Episode.eID.max; ep++)
			{
				GameObject gateGo = Child(map.mapScroller.gameObject, "MapGateGUI_" + (int)ep);
				gateGo.transform.localPosition = new Vector3(MapLevel.GetLastLevelIndexInEpisode(ep) * 100f + 50f, 0f, 0f);
				MapGateGUI gate = gateGo.AddComponent<MapGateGUI>();
				gate._episodeId = ep;
				map.mapGateGUIs.Add(gate);
			}
			map.backgroundsPrefab.AddComponent<Backgrounds>();
			// Made by Init from backgroundsPrefab; the scene leaves it empty.
			map.backgrounds = Replace(map.backgrounds, null);
			// The cloud layers are textured planes.
			map.cloud_1_1.cloud_1.gameObject.AddComponent<MeshRenderer>();
			map.cloud_2_1.cloud_1.gameObject.AddComponent<MeshRenderer>();
		}

		static void Actor(Transform actor, LevelCompletedTextGUI_ch.eType type)
		{
			actor.gameObject.AddComponent<LevelCompletedTextGUI_ch>().type = type;
			actor.gameObject.AddComponent<PackedSprite>();
			actor.gameObject.AddComponent<Rigidbody>().useGravity = false;
			SphereCollider col = actor.gameObject.AddComponent<SphereCollider>();
			col.radius = 30f;
			col.isTrigger = true;
		}

		// The 95 map slots of MapLevel's table.
		const int MapSlots = MapLevel.PUBLIC_LEVEL_COUNT;

		#endregion

		#region level editor

		static GameObject BuildEditor()
		{
			GameObject levelCameraGo = Inactive("LevelCamera");
			Camera levelCamera = levelCameraGo.AddComponent<Camera>();
			levelCamera.orthographic = true;
			levelCamera.orthographicSize = UnityEngine.Screen.height / 2f;

			// The level camera sees the tiles; the GUI camera, in front, sees only the UI layer.
			levelCamera.depth = 1f;
			GameObject guiCameraGo = Inactive("EditorGUICamera");
			Camera guiCamera = guiCameraGo.AddComponent<Camera>();
			guiCamera.orthographic = true;
			guiCamera.orthographicSize = UnityEngine.Screen.height / 2f;
			guiCamera.depth = 2f;
			guiCamera.cullingMask = 1 << UILayer;

			// The editor's screens, each hidden until the code opens it.
			GameObject gui = Inactive("EditorGUI");
			LevelEditorMenu menu = Child(gui, "LevelEditorMenu", false).AddComponent<LevelEditorMenu>();
			menu.newLevelGui = Replace(menu.newLevelGui, Child(gui, "NewLevelGUI", false).AddComponent<NewLevelGUI>());
			menu.savingPopup = Replace(menu.savingPopup, Child(gui, "SavingPopup", false).AddComponent<SavingPopup>());
			LoadLevelGUI load = Child(gui, "LoadLevelGUI", false).AddComponent<LoadLevelGUI>();
			menu.loadLevelGUI = Replace(menu.loadLevelGUI, load);
			menu.validationErrorPopup = Replace(menu.validationErrorPopup, Child(gui, "ValidationErrorPopup", false).AddComponent<ValidationErrorPopup>());
			UIRadioBtn listItem = Prefab("listItem").AddComponent<UIRadioBtn>();
			Child(listItem.gameObject, "lbl_id").AddComponent<SpriteText>();
			load.listItem_prefab = Replace(load.listItem_prefab, listItem);

			GameObject go = Inactive("LevelEditorLogic");
			LevelEditorLogic logic = go.AddComponent<LevelEditorLogic>();
			logic.levelCamera = Replace(logic.levelCamera, levelCamera);
			logic.GUICamera = Replace(logic.GUICamera, guiCamera);
			logic.levelEditorMenu = Replace(logic.levelEditorMenu, menu);
			logic.inputEater = Replace(logic.inputEater, Child(gui, "inputEater").AddComponent<UIButton>());
			// A full-screen control in front of the level: while shown, it takes every touch.
			logic.inputEater.gameObject.layer = UILayer;
			BoxCollider eater = logic.inputEater.gameObject.AddComponent<BoxCollider>();
			eater.size = new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 1f);
			eater.center = new Vector3(0f, 0f, 10f);
			logic.levelSettingsGUI = Replace(logic.levelSettingsGUI, Child(gui, "LevelSettingsGUI", false).AddComponent<LevelSettingsGUI>());
			logic.passwordPopup = Replace(logic.passwordPopup, Child(gui, "PasswordPopup", false).AddComponent<PasswordPopup>());
			logic.cameraSetupGUI = Replace(logic.cameraSetupGUI, Child(gui, "CameraSetupGUI", false).AddComponent<CameraSetupGUI>());
			logic.waitingPopup = Replace(logic.waitingPopup, Child(gui, "waitingPopup", false));
			logic.cameraSetupPlane = Replace(logic.cameraSetupPlane, Child(gui, "cameraSetupPlane"));
			logic.LEM_container = Replace(logic.LEM_container, Child(gui, "LEM_container").transform);

			logic.gridRenderer_prefab = Replace(logic.gridRenderer_prefab, Prefab("gridRenderer").AddComponent<LineRenderer>());
			logic.shotLine_prefab = Replace(logic.shotLine_prefab, Prefab("shotLine").AddComponent<LineRenderer>());
			Level basicLevel = Prefab("BasicLevel").AddComponent<Level>();
			// An empty level has no fruit.
			basicLevel.orange = Replace(basicLevel.orange, null);
			basicLevel.banana = Replace(basicLevel.banana, null);
			// Not on the server yet: the first save makes a new level (as Duplicate does).
			basicLevel.id = -1;
			logic.basicLevel_prefab = Replace(logic.basicLevel_prefab, basicLevel);
			logic.block_prefab = Replace(logic.block_prefab, Prefab("Block").AddComponent<Block>());
			BlockEditor blockEditor = Prefab("BlockEditor").AddComponent<BlockEditor>();
			// The selection highlight; the editor sets the block of each copy.
			blockEditor.gameObject.AddComponent<MeshRenderer>();
			// The tile takes the touches (BlockEditor.OnMouse*).
			blockEditor.gameObject.AddComponent<BoxCollider>().size = new Vector3(Level.blockSize, Level.blockSize, 1f);
			blockEditor.block = Replace(blockEditor.block, null);
			logic.blockEditor_prefab = Replace(logic.blockEditor_prefab, blockEditor);
			// Set by the editor at run time.
			logic.loadedLevel = Replace(logic.loadedLevel, null);
			logic.darknessPlane = Replace(logic.darknessPlane, null);
			logic.multipleSelectionButton_prefab = Replace(logic.multipleSelectionButton_prefab, Prefab("multipleSelectionButton").AddComponent<UIButton>());

			// Modes are prefabs (instantiated on use); panels are screens.
			foreach (FieldInfo f in typeof(LevelEditorLogic).GetFields())
			{
				if (f.FieldType == typeof(LevelEditorMode))
				{
					Component mode = Prefab(f.Name).AddComponent(EditorClass(f.Name));
					ModeButtons(mode, f.Name);
					f.SetValue(logic, mode);
				}
				else if (f.FieldType == typeof(ObjectPanel))
					f.SetValue(logic, Child(gui, f.Name, false).AddComponent(EditorClass(f.Name)));
			}
			// The default mode's move arrows sit in their group; its menu, settings and tool buttons in
			// the tool bar, beside which deselect and duplicate stay.
			LEM_Default lem = (LEM_Default)logic.LEM_default;
			foreach (FieldInfo f in typeof(LEM_Default).GetFields())
				if (f.Name.StartsWith("btn_move"))
					((Component)f.GetValue(lem)).transform.parent = lem.moverButtons.transform;
				else if (f.FieldType == typeof(UIButton) && f.Name != "btn_deselect")
					((Component)f.GetValue(lem)).transform.parent = lem.toolBar.transform;

			Activate(levelCameraGo, guiCameraGo, gui);
			return go;
		}

		const int UILayer = 5;

		/// <summary>
		/// A mode's radio buttons, one per kind it places, in the order its SetMode reads them
		/// (named after the element type each gives).
		/// </summary>
		static void ModeButtons(Component mode, string field)
		{
			string[] names;
			switch (field)
			{
				case "LEM_editWalls": names = Types(LevelElement.eElementType.Wall_Turner_1, LevelElement.eElementType.Wall_II_End_2, "Wall_remove"); break;
				case "LEM_putPellet": names = Types(LevelElement.eElementType.Yellow_Dot, LevelElement.eElementType.Power_Pellet); break;
				case "LEM_putCharacter": names = Types(LevelElement.eElementType.Character_Friend_DrataNex, LevelElement.eElementType.Character_Friend_Painter); break;
				case "LEM_putDoor": names = Types(LevelElement.eElementType.Escape_Door, LevelElement.eElementType.Escape_Door_Invert); break;
				case "LEM_putGhost": names = Types(LevelElement.eElementType.Character_Enemy_Ghost_Blue, LevelElement.eElementType.Character_Enemy_Ghost_Red); break;
				case "LEM_putEscalator": names = Types(LevelElement.eElementType.Escalator, LevelElement.eElementType.ImpacktDisk); break;
				case "LEM_putDizzyPotion": names = Types(LevelElement.eElementType.DizzyPotion, LevelElement.eElementType.DizzyPotion); break;
				case "LEM_editDarkness": names = Types(LevelElement.eElementType.LampInvisible, LevelElement.eElementType.Lamp); break;
				case "LEM_putDrako": names = new[] { "Character_Enemy_Drako", "Neander" }; break;
				case "LEM_putKeyDoor": names = Types(LevelElement.eElementType.Key_Door, LevelElement.eElementType.Key); break;
				case "LEM_putTeleport": names = Types(LevelElement.eElementType.Teleport, LevelElement.eElementType.TeleportInside); break;
				// Laser2 is the wall variant that LEM_PutLaser places on a wall cell, not a button of its own.
				case "LEM_putLaser": names = Types(LevelElement.eElementType.Laser, LevelElement.eElementType.Laser); break;
				case "LEM_putBlockad": names = Types(LevelElement.eElementType.Wall_Blockad, LevelElement.eElementType.Wall_Blockad); break;
				case "LEM_putFruit": names = Types(LevelElement.eElementType.Fruit_Orange, LevelElement.eElementType.Fruit_Banana); break;
				case "LEM_putMissionTaskKey": names = Types(LevelElement.eElementType.MissionTaskKey, LevelElement.eElementType.MissionTaskKey); break;
				case "LEM_putPaintDrop": names = Types(LevelElement.eElementType.PaintDrop, LevelElement.eElementType.PaintDrop); break;
				case "LEM_putPhysObj":
				case "LEM_putAnimObj": names = new[] { "btn_select" }; break;
				default: return;
			}
			foreach (FieldInfo f in mode.GetType().GetFields())
				if (f.FieldType == typeof(List<UIRadioBtn>))
				{
					List<UIRadioBtn> list = (List<UIRadioBtn>)f.GetValue(mode);
					foreach (string n in names)
						list.Add(Child(mode.gameObject, n).AddComponent<UIRadioBtn>());
				}
		}

		static string[] Types(LevelElement.eElementType first, LevelElement.eElementType last, string before = null)
		{
			List<string> names = new List<string>();
			if (before != null)
				names.Add(before);
			foreach (LevelElement.eElementType t in Enum.GetValues(typeof(LevelElement.eElementType)))
				if (t >= first && t <= last)
					names.Add(t.ToString());
			return names.ToArray();
		}

		// LEM_putGhost -> LEM_PutGhost, OP_keyDoor -> OP_KeyDoor, LEM_editWalls -> LEM_EditWall.
		static Type EditorClass(string field)
		{
			int u = field.IndexOf('_') + 1;
			string name = field.Substring(0, u) + char.ToUpperInvariant(field[u]) + field.Substring(u + 1);
			Type t = game.GetType(name) ?? game.GetType(name.TrimEnd('s'));
			if (t == null)
				foreach (Type c in game.GetTypes())
					if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
						t = c;
			if (t == null)
				throw new InvalidOperationException("no class for " + field);
			return t;
		}

		#endregion

		#region helpers

		static GameObject Inactive(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static void Activate(params GameObject[] objects)
		{
			foreach (GameObject go in objects)
				go.SetActive(true);
		}

		static void InPanel(Component panel, params Component[] parts)
		{
			foreach (Component c in parts)
				c.transform.parent = panel.transform;
		}

		static GameObject Child(GameObject parent, string name, bool active = true)
		{
			GameObject go = new GameObject(name);
			go.SetActive(active);
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		static GameObject Prefab(string name)
		{
			if (prefabs == null)
				prefabs = Inactive("Prefabs").transform;
			return Child(prefabs.gameObject, name);
		}

		/// <summary>
		/// Puts the scene's own object in a field the engine had filled with a blank placeholder,
		/// and drops the placeholder.
		/// </summary>
		static T Replace<T>(T placeholder, T value) where T : UnityEngine.Object
		{
			if (placeholder != null && !ReferenceEquals(placeholder, value))
			{
				GameObject go = placeholder as GameObject ?? (placeholder as Component).gameObject;
				UnityEngine.Object.DestroyImmediate(go);
			}
			return value;
		}

		static void SetPrivate(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		#endregion
	}
}
