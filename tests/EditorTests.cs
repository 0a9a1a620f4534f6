/*
 * Drives the level editor through Session command strings and checks the results directly on
 * LevelEditorLogic.instance and the elements on its grid. Editor() resets the static level size,
 * the level to load and the level coming back from Try before it boots, so each test starts on an
 * empty 12x8 grid. Tile, Touch and At find a tile's BlockEditor by grid coordinates, turn it into
 * a screen point through the level camera, or read an element off it. Put chains a toolbar tap, a
 * kind tap and a touch. Select taps deselect first, so the touch that follows selects instead of
 * placing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenraTra;
using T = ZenraTra.LevelElement.eElementType;

/// <summary>
/// The level editor (scene 2) as a designer uses it: toolbar modes, touches on the grid, object
/// panels, settings, Try, save/load through the server stand-in, screenshot, exit.
/// </summary>
public class EditorTests
{
	/// <summary>
	/// Read fresh on each use, so after a reboot it gives the new editor, and null once the editor
	/// scene has been left, which TryPlaysAndReturns and ExitToMainMenu check.
	/// </summary>
	static LevelEditorLogic Logic { get { return LevelEditorLogic.instance; } }

	/// <summary>
	/// Returns the boot output followed by the wait output. A test passes its own server URL when
	/// saving and loading must reach a live server.
	/// </summary>
	static string Editor(string server = "http://127.0.0.1:9")
	{
		// These statics outlive a scene, so without the reset a size, a queued level or a Try
		// level from an earlier test would carry over into this one.
		LevelEditorLogic.levelSize = new Vector2(12, 8);
		LevelEditorLogic.levelToLoad = null;
		CGame.editorTryLevel = null;
		return Session.Boot(2, null, server) + Session.Do("wait 0.5");
	}

	static BlockEditor Tile(int x, int y)
	{
		// First throws when no editor sits at (x,y), for example (12,0) on the 12x8 grid, so a
		// wrong coordinate fails the test at once instead of touching nothing.
		return Logic.blockEditors.First(b => b.block.grid.x == x && b.block.grid.y == y);
	}

	// A touch on the tile, at the screen point the level camera shows it.
	static string Touch(int x, int y)
	{
		Vector3 p = Logic.levelCamera.WorldToScreenPoint(Tile(x, y).transform.position);
		// InvariantCulture keeps a dot as the decimal mark on any machine, giving commands such as
		// "touch 123.5 80".
		return Session.Do(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
	}

	static string Put(string toolbarButton, string kind, int x, int y)
	{
		// The kind is the name of the button tapped after the toolbar button, usually the element
		// type's name. The touch's output is appended to the returned text.
		return Session.Do("tap " + toolbarButton, "wait 0.1", "tap " + kind) + Touch(x, y);
	}

	static LevelElement At(int x, int y, T type)
	{
		// Returns null when the tile has no element of that type, which the Assert.Null checks
		// rely on. Null slots in levelElements are skipped.
		return Tile(x, y).block.levelElements.FirstOrDefault(e => e != null && e.type == type);
	}

	// Back to the default mode with nothing selected, then a touch selects the tile's element.
	static string Select(int x, int y)
	{
		return Session.Do("tap btn_deselect", "wait 0.1") + Touch(x, y) + Session.Do("wait 0.1");
	}

	/// <summary>
	/// The smallest level ValidateLevel accepts, as ValidateLevel_RefusesEachRule shows: a
	/// character at (2,2), a pacdot at (3,2) and an escape door at (0,2) on the left edge.
	/// </summary>
	static void PlayableLevel()
	{
		Put("btn_putCharacter", "Character_Friend_DrataNex", 2, 2);
		Put("btn_putPellet", "Yellow_Dot", 3, 2);
		Put("btn_putDoor", "Escape_Door", 0, 2);
	}

	[Fact]
	public void OpenEditor()
	{
		Editor();
		string screen = Session.Do("print");
		Assert.Contains("btn_putCharacter", screen);
		Assert.Equal(12, Logic.loadedLevel.width);
		Assert.Equal(8, Logic.loadedLevel.height);
		// 12 columns times 8 rows gives one BlockEditor per tile.
		Assert.Equal(96, Logic.blockEditors.Count);
		Assert.IsType<LEM_Default>(Logic.CurrentEditorMode);
	}

	[Fact]
	public void NewLevelInEachSize()
	{
		Editor();
		// Sizes and radio buttons pair by index. The last pair returns to 12x8, the size the other
		// tests assume.
		int[][] sizes = { new[] { 18, 12 }, new[] { 24, 16 }, new[] { 30, 20 }, new[] { 12, 8 } };
		string[] radios = { "size2Rad", "size3Rad", "size4Rad", "size1Rad" };
		for (int i = 0; i < sizes.Length; i++)
		{
			Session.Do("tap btn_menu", "wait 0.1", "tap btn_New", "wait 0.1", "tap " + radios[i], "tap btn_create", "wait 0.5");
			Assert.Equal(sizes[i][0], Logic.loadedLevel.width);
			Assert.Equal(sizes[i][1], Logic.loadedLevel.height);
			Assert.Equal(sizes[i][0] * sizes[i][1], Logic.blockEditors.Count);
		}
	}

	[Fact]
	public void PlaceEditMoveDuplicate()
	{
		Editor();
		var kinds = new (string button, T type)[]
		{
			("btn_editWall", T.Wall_Single), ("btn_editWall", T.Wall_T_1),
			("btn_putPellet", T.Yellow_Dot), ("btn_putPellet", T.Power_Pellet),
			("btn_putCharacter", T.Character_Friend_DrataNex), ("btn_putCharacter", T.Character_Friend_Painter),
			("btn_putDoor", T.Escape_Door), ("btn_putDoor", T.Escape_Door_Invert),
			("btn_putGhost", T.Character_Enemy_Ghost_Blue), ("btn_putGhost", T.Character_Enemy_Ghost_Orange),
			("btn_putGhost", T.Character_Enemy_Ghost_Pink), ("btn_putGhost", T.Character_Enemy_Ghost_Red),
			("btn_putEscalator", T.Escalator), ("btn_putEscalator", T.ImpacktDisk),
			("btn_putDizzyPotion", T.DizzyPotion), ("btn_editDarkness", T.LampInvisible),
			("btn_putDrako", T.Character_Enemy_Drako), ("btn_putDrako", T.Neander),
			("btn_putKeyDoor", T.Key_Door), ("btn_putKeyDoor", T.Key),
			("btn_putTeleport", T.Teleport), ("btn_putTeleport", T.TeleportInside),
			("btn_putLaser", T.Laser), ("btn_putBlockad", T.Wall_Blockad),
			("btn_putFruit", T.Fruit_Orange), ("btn_putFruit", T.Fruit_Banana),
			("btn_putMissionTaskKey", T.MissionTaskKey), ("btn_putPaintDrop", T.PaintDrop),
		};
		for (int i = 0; i < kinds.Length; i++)
		{
			// Fills rows left to right, 12 per row, so the 28 kinds cover (0,0) to (3,2). For
			// example index 20, the Teleport, lands at (8,1), and index 9, the orange ghost, at
			// (9,0); the later steps use these spots.
			int x = i % 12, y = i / 12;
			Put(kinds[i].button, kinds[i].type == T.Neander ? "Neander" : kinds[i].type.ToString(), x, y);
			Assert.True(At(x, y, kinds[i].type) != null, kinds[i].type + " not placed from " + kinds[i].button);
		}
		// On a wall cell the laser tool places its wall variant.
		Put("btn_editWall", "Wall_Single", 11, 2);
		Put("btn_putLaser", "Laser", 11, 2);
		Assert.NotNull(At(11, 2, T.Laser2));
		// The wall tool's first button removes.
		Put("btn_editWall", "Wall_remove", 0, 0);
		Assert.Null(Tile(0, 0).GetWall);

		// Wall (1,0): its colour steps on to Electric and past it; the plain look comes back.
		Select(1, 0);
		var wall = (Wall)At(1, 0, T.Wall_T_1);
		Session.Do("tap btn_color", "tap btn_color");
		Assert.True(wall.electric != null && wall.electric.gameObject.activeSelf);
		Session.Do("tap btn_color");
		Assert.Equal(Wall.eWallColor.Green, wall.WallColor);
		Assert.True(wall.sprite != null && wall.sprite.gameObject.activeSelf);
		// Door (6,0): rotate.
		Select(6, 0);
		Session.Do("tap btn_rotate");
		Assert.Equal(1, At(6, 0, T.Escape_Door).rotation);
		// Teleport (8,1): id.
		Select(8, 1);
		Session.Do("type field_ID 7");
		Assert.Equal(7, ((Teleport)At(8, 1, T.Teleport)).teleportId);
		// Key door (6,1): colour.
		Select(6, 1);
		var door = (KeyDoor)At(6, 1, T.Key_Door);
		var before = door.DoorColor;
		Session.Do("tap btn_switchColor_door");
		Assert.NotEqual(before, door.DoorColor);
		// Orange ghost (9,0): path from its tile.
		Select(9, 0);
		// The first touch is the ghost's own tile, and the path keeps the points in touch order.
		Session.Do("tap toggle_DefinePath_orange");
		Touch(9, 0); Touch(9, 3); Touch(11, 3);
		var ghost = (Ghost)At(9, 0, T.Character_Enemy_Ghost_Orange);
		Assert.Equal(new[] { "9,0", "9,3", "11,3" }, ghost.path.Select(g => g.x + "," + g.y).ToArray());

		// Move DrataNex (4,0) up, then duplicate the yellow dot (2,0) onto (5,5).
		Select(4, 0);
		Session.Do("tap btn_moveUp");
		Assert.NotNull(At(4, 1, T.Character_Friend_DrataNex));
		Select(2, 0);
		Session.Do("tap btn_duplicate");
		Touch(5, 5);
		Assert.NotNull(At(5, 5, T.Yellow_Dot));
		Assert.NotNull(At(2, 0, T.Yellow_Dot));
	}

	[Fact]
	public void LevelSettings()
	{
		Editor();
		// Two FullDark taps leave isFullDark at 2. The label is read before OK, while the settings
		// panel is still open.
		Session.Do("tap btn_settings", "wait 0.1", "type fld_pacsToSave 3", "tap btn_FullDark", "tap btn_FullDark");
		string shown = Session.Do("find lbl_FullDark");
		Session.Do("tap btn_OK", "wait 0.1");
		Assert.Equal(3, Logic.loadedLevel.pacRescue);
		Assert.Equal(2, Logic.loadedLevel.isFullDark);
		Assert.Contains("lbl_FullDark \"Semi dark\"", shown);
		// Export writes pacRescue into pacEscape and keeps isFullDark.
		LevelSaveData lsd = Logic.loadedLevel.Export();
		Assert.Equal(3, lsd.pacEscape);
		Assert.Equal(2, lsd.isFullDark);
	}

	[Fact]
	public void Screenshot()
	{
		string cwd = Directory.GetCurrentDirectory();
		// A new temporary directory with a LevelShots folder becomes the working directory,
		// because the shot is expected at LevelShots/ID_22.png relative to it. The finally block
		// restores the directory and the static shotAllLevels flag, which would otherwise carry
		// into later tests.
		string dir = Path.Combine(Path.GetTempPath(), "zt-shot-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "LevelShots"));
		Directory.SetCurrentDirectory(dir);
		try
		{
			Editor();
			// S starts the batch shot; the next map level loaded is framed and shot.
			Session.Do("key S");
			Assert.True(Logic.LoadLevelForEditing(22));
			Session.Do("wait 0.5", "key S", "wait 3");
			string png = Path.Combine(dir, "LevelShots", "ID_22.png");
			Assert.True(File.Exists(png), png);
			// 0x89 is the first byte of the PNG signature, so this checks that a PNG was written,
			// not only that a file exists.
			Assert.Equal(0x89, File.ReadAllBytes(png)[0]);
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			LevelEditorLogic.shotAllLevels = false;
		}
	}

	[Fact]
	public void TryPlaysAndReturns()
	{
		Editor();
		PlayableLevel();
		Put("btn_putGhost", "Character_Enemy_Ghost_Blue", 5, 2);
		// The escape door on the grid's edge, turned to face out of it.
		Select(0, 2);
		// Each rotate adds one, so two taps give 2.
		Session.Do("tap btn_rotate", "wait 0.1", "tap btn_rotate", "wait 0.1");
		Assert.Equal(2, At(0, 2, T.Escape_Door).rotation);
		Session.Do("tap btn_menu", "wait 0.1", "tap btn_Try", "wait 3");
		// A null editor instance with a game mode set shows Try left the editor for play.
		Assert.True(LevelEditorLogic.instance == null);
		Assert.True(CGame.gameMode != null);
		// DrataNex rolls right into the ghost; the save-me popup's rescue goes back to the editor.
		// On a first run the control choice comes first: tilt, hold still until close shows.
		Session.Do("tap btn_start", "wait 2", "tap btn_tilt_natural", "wait 4", "tap btn_close", "wait 2");
		Session.Do("tilt 1 0 -0.5", "wait 6", "tap btn_ok", "wait 1", "tap btn_rescue", "wait 3");
		Assert.True(LevelEditorLogic.instance != null);
		// Back in the editor after the rescue, the level's elements are still in place.
		Assert.NotNull(At(2, 2, T.Character_Friend_DrataNex));
		Assert.NotNull(At(5, 2, T.Character_Enemy_Ghost_Blue));
	}

	[Fact]
	public void SaveAndLoadFromServer()
	{
		// Disposed at the end of the test by the using declaration. The same Url serves both the
		// save and the later load.
		using var srv = new StandInServer();
		string server = srv.Url;
		Editor(server);
		PlayableLevel();
		// An element's extras (a ghost's path) and a level setting go with it.
		Put("btn_putGhost", "Character_Enemy_Ghost_Orange", 7, 3);
		Select(7, 3);
		Session.Do("tap toggle_DefinePath_orange");
		Touch(7, 3); Touch(7, 6);
		Session.Do("tap btn_deselect", "tap btn_settings", "wait 0.1", "type fld_pacsToSave 2", "tap btn_OK", "wait 0.1");
		Session.Do("tap btn_menu", "wait 0.1", "tap btn_Save", "wait 0.1", "type field_pwd secret1", "tap btn_OK", "wait 2");
		// The id is set by the save, and a positive value means the server gave one.
		int id = Logic.loadedLevel.id;
		Assert.True(id > 0, "saved as " + id);
		Assert.Contains("Lvl ID: " + id, Session.Do("find lbl_ID"));

		// Rebooting clears the grid, and the null check confirms that. The asserts after the load
		// can then only pass through the load.
		Editor(server);
		Assert.Null(At(2, 2, T.Character_Friend_DrataNex));
		Session.Do("tap btn_menu", "wait 0.1", "tap btn_Load", "wait 0.1", "type field_pwd secret1", "tap btn_OK", "wait 2");
		Assert.Contains("lbl_id \"" + id + "\"", Session.Do("print"));
		// Tapping the list item selects the saved level, and btn_Load loads it.
		Session.Do("tap listItem(Clone)", "tap btn_Load", "wait 2");
		Assert.Equal(id, Logic.loadedLevel.id);
		Assert.NotNull(At(2, 2, T.Character_Friend_DrataNex));
		Assert.NotNull(At(3, 2, T.Yellow_Dot));
		Assert.NotNull(At(0, 2, T.Escape_Door));
		// The ghost's path and the rescue count came back through save and load.
		Assert.Equal(new[] { "7,3", "7,6" }, ((Ghost)At(7, 3, T.Character_Enemy_Ghost_Orange)).path.Select(g => g.x + "," + g.y).ToArray());
		Assert.Equal(2, Logic.loadedLevel.pacRescue);
	}

	[Fact]
	public void ExitToMainMenu()
	{
		Editor();
		Session.Do("tap btn_menu", "wait 0.1", "tap btn_Exit", "wait 2");
		Assert.True(LevelEditorLogic.instance == null);
		Assert.True(CGame.menuLayer != null);
	}

	// Each rule of ValidateLevel refuses a level that breaks it, and names it.
	[Fact]
	public void ValidateLevel_RefusesEachRule()
	{
		Editor();
		// Rules are checked in order: each step fixes the rule just reported, so the next one
		// shows. A null result means the level passes.
		Assert.Contains("PAC-MAN", Logic.ValidateLevel());
		Put("btn_putCharacter", "Character_Friend_DrataNex", 2, 2);
		Assert.Contains("escape door", Logic.ValidateLevel());
		Put("btn_putDoor", "Escape_Door", 0, 2);
		Assert.Contains("pacdot", Logic.ValidateLevel());
		Put("btn_putPellet", "Yellow_Dot", 3, 2);
		Assert.Null(Logic.ValidateLevel());

		Put("btn_putTeleport", "Teleport", 5, 5);
		// A single teleport is refused, and the second one at (6,5) makes the level pass again.
		Assert.Contains("teleports", Logic.ValidateLevel());
		Put("btn_putTeleport", "Teleport", 6, 5);
		Assert.Null(Logic.ValidateLevel());

		Put("btn_putKeyDoor", "Key_Door", 5, 6);
		Assert.Contains("Every key door needs a key", Logic.ValidateLevel());
		Put("btn_putKeyDoor", "Key", 6, 6);
		Assert.Null(Logic.ValidateLevel());
		Put("btn_putKeyDoor", "Key", 7, 6);
		Assert.Contains("maximum of one key", Logic.ValidateLevel());
		// Select picks the second key at (7,6), and btn_delete_key removes it, leaving one key for
		// the one door.
		Select(7, 6);
		Session.Do("tap btn_delete_key");
		Assert.Null(Logic.ValidateLevel());

		Put("btn_putGhost", "Character_Enemy_Ghost_Pink", 8, 2);
		Assert.Contains("doesn't have path points", Logic.ValidateLevel());
		Select(8, 2);
		Session.Do("tap toggle_DefinePath_pink");
		Touch(8, 2); Touch(8, 4);
		Assert.Null(Logic.ValidateLevel());
		Select(8, 2);
		Session.Do("tap btn_moveRight");
		// Moving the ghost one tile right puts it off the path that starts on its tile, and moving
		// it back makes the level pass.
		Assert.Contains("moved a ghost away from its path", Logic.ValidateLevel());
		Session.Do("tap btn_moveLeft");
		Assert.Null(Logic.ValidateLevel());

		Put("btn_putMissionTaskKey", "MissionTaskKey", 10, 6);
		Assert.Null(Logic.ValidateLevel());
		Put("btn_putMissionTaskKey", "MissionTaskKey", 11, 6);
		Assert.Contains("more than one MissionTaskKeys", Logic.ValidateLevel());
		Session.Do("tap btn_deselect");
		Select(11, 6);
		Session.Do("tap btn_delete");
		Assert.Null(Logic.ValidateLevel());

		// A wall grouped into a phys object, then made an animated element too.
		Put("btn_editWall", "Wall_Single", 10, 0);
		Session.Do("tap btn_deselect", "tap btn_putPhysObj", "wait 0.1");
		Touch(10, 0);
		Session.Do("wait 0.1", "tap btn_create_original", "wait 0.1");
		Assert.Null(Logic.ValidateLevel());
		Session.Do("tap btn_deselect", "tap btn_putAnimObj", "wait 0.1");
		Touch(10, 0);
		Session.Do("wait 0.1", "tap btn_create_original", "wait 0.1");
		Assert.Contains("PhysObj and Animated", Logic.ValidateLevel());

		// Try names the broken rule in the error popup.
		Session.Do("tap btn_menu", "wait 0.1", "tap btn_Try", "wait 0.5");
		// With the level refused, Try keeps the editor open and shows the validation popup instead
		// of starting play.
		Assert.True(LevelEditorLogic.instance != null);
		Assert.True(Logic.levelEditorMenu.validationErrorPopup.gameObject.activeInHierarchy);
	}
}
