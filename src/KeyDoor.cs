/*
 * A coloured door element that blocks its tile and hides a set of room-dark tiles until it is
 * opened. Init scales the sprites, applies the colour and spawns one dark overlay per stored
 * room-dark grid. Outside the level editor, Init also collects the level's Darkness objects on
 * those grids and then calls CloseDoor. OpenDoor and CloseDoor flip the same state in opposite
 * directions: isOpen, the shader threshold on the coloured sprite, collider trigger mode, the
 * overlays and the collected darknesses. The colour and room-dark grids are saved under "c" and
 * "lrd".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class KeyDoor : LevelElement 
{
	public GameObject roomDark_prefab;
	public ParticleSystem bats;
	
	int color;
	public bool isOpen;
	
	public ParticleSystem openParticle;
	public List<PackedSprite> sprites = new List<PackedSprite>();
	
	[HideInInspector] public List<Grid> roomDarks = new List<Grid>();
	[HideInInspector] public List<GameObject> roomDarkObjects = new List<GameObject>();
	
	public List<Darkness> originalDarknesses = new List<Darkness>();
	
	public enum eDoorColor
	{
		eBlue = 0,
		eRed,
		eGrey,
		eYellow,
		eGreen,
		
		eMAX
	}
	
	/// <summary>
	/// Sprites use the same indexing as Key.DoorColor: sprite i is active only when i equals the
	/// colour.
	/// </summary>
	public eDoorColor DoorColor
	{
		get
		{
			return (eDoorColor)color;
		}
		set
		{
			color = (int)value;
			
			for (int i=0; i<sprites.Count; i++)
			{
				sprites[i].gameObject.SetActive(i == color);
			}
			
		}
	}
	
	public void OpenDoor()
	{
		isOpen = true;
		StartCoroutine(OpenDoorCo());
		
		// Turning every child collider into a trigger stops it from blocking physically.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		foreach (Collider collider in colliders)
		{
			collider.isTrigger = true;
		}
		
		HideRoomDarkness();
		
		foreach (Darkness dark in originalDarknesses)
		{
			dark.gameObject.SetActive(true);
		}
		
		Level level = CGame.gameMode.Level;
		
		// Writes 10001 into ghostPathMap for the door tile and for the one neighbour the rotation
		// faces (0: +x, 1: +y, 2: -x, 3: -y). A neighbour off the map edge is skipped; for
		// example, a door at x 0 with rotation 2 writes only its own cell.
		level.ghostPathMap[grid.y][grid.x] = 10001;
		
		switch (rotation)
		{
			case 0:
				if (grid.x + 1 < level.width) level.ghostPathMap[grid.y][grid.x + 1] = 10001;
				break;
			case 1:
				if (grid.y + 1 < level.height) level.ghostPathMap[grid.y + 1][grid.x] = 10001;
				break;
			case 2:
				if (grid.x - 1 >= 0) level.ghostPathMap[grid.y][grid.x - 1] = 10001;		
				break;
			case 3:
				if (grid.y - 1 >= 0) level.ghostPathMap[grid.y - 1][grid.x] = 10001;		
				break;
		}
		
	}

	IEnumerator OpenDoorCo()
	{
		// The threshold drops by 1 per second from 1 to just below 0.32, so the reveal takes about
		// 0.68 seconds.
		float p = 1f;
		
		while(p >= 0.32f)
		{
			p -= Time.deltaTime;
			sprites[color].renderer.material.SetFloat (ShaderID._Threshold, p);
			yield return 0;
			
		}
	}
	
	public void CloseDoor()
	{
		isOpen = false;
		// The value 1.1 lies above the coroutine's starting value of 1 and is set at once, with no
		// animation.
		sprites[color].renderer.material.SetFloat (ShaderID._Threshold, 1.1f);
		
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		foreach (Collider collider in colliders)
		{
			collider.isTrigger = false;
		}
		
		ShowRoomDarkness();
		
		foreach (Darkness dark in originalDarknesses)
		{
			dark.gameObject.SetActive(false);
		}
	}
	
	public void HideRoomDarkness() 
	{
		foreach (GameObject go in roomDarkObjects)
			go.SetActive(false);
		
		// The bats play only when at least one overlay was hidden.
		if (roomDarkObjects.Count > 0)
			bats.Play();
	}
	
	public void ShowRoomDarkness() 
	{
		foreach (GameObject go in roomDarkObjects)
			go.SetActive(true);
	}
	
	public override void SetEditorMode() 
	{
		if (colliderContainer != null)
			Destroy(colliderContainer.gameObject);
		
		// The overlays are destroyed and the list is replaced, so the editor holds no dark
		// objects.
		if (roomDarkObjects != null) 
		{
			foreach (GameObject go in roomDarkObjects)
				Destroy(go);
		}
		
		roomDarkObjects = new List<GameObject>();
		
	}
	
	public override bool AllowOnSameTile(LevelElement.eElementType eType) 
	{
		System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();
		
		// A door refuses to share a tile with another door or with a Key.
		if (type == GetType())
			return false;
		
		if (type == typeof(Key))
			return false;

		return true;
	}
	
	public override void Init() 
	{
		
		foreach (PackedSprite spr in sprites)
		{		
			spr.SetSize(spr.width * Level.blockSize / 10.0f, spr.height * Level.blockSize / 10.0f);
			spr.transform.localPosition *= Level.blockSize / 10.0f;
		}
		
		DoorColor = DoorColor;

		foreach (Grid dark in roomDarks) 
		{
			GameObject darkNew = Instantiate(roomDark_prefab) as GameObject;
			//solve pointrogical problems with rotating
			Quaternion q = transform.rotation;
			// The door's rotation is stored in q and restored after the overlay has been parented
			// and placed.
			SetRotation();
			darkNew.transform.parent = transform;
			// The position is the room-dark tile minus the door tile in world units, pushed 120
			// back on z. For example, a door at (2,3) and a dark tile at (4,3) with blockSize 10
			// give (20,0,-120).
			darkNew.transform.position = new Vector3(dark.x * Level.blockSize, dark.y * Level.blockSize, 0) - 
			                             new Vector3(grid.x * Level.blockSize, grid.y * Level.blockSize, 120);
			transform.rotation = q;
			roomDarkObjects.Add(darkNew);
		}
		
		// In the level editor the method stops here: no darknesses are collected and the door is
		// not closed.
		if (LevelEditorLogic.instance != null)
			return;

		// Keeps each level darkness whose grid matches a room-dark tile. CloseDoor deactivates
		// these darknesses and OpenDoor reactivates them.
		foreach (Darkness dark in CGame.gameMode.Level.originalDarknesses) 
		{
			foreach (Grid dooryDark in roomDarks)
			{
				if (dark.grid.x == dooryDark.x && dark.grid.y == dooryDark.y)
					originalDarknesses.Add(dark);
			}
		}
		
		CloseDoor();
	}
	
	public override void LoadHashtable(Hashtable data) 
	{
		base.LoadHashtable(data);
		
		if (data["c"] != null)
			color = int.Parse(data["c"].ToString());
		else
			color = 0;
		
		// Expects "lrd" to be present; the x and y of each entry are parsed into a Grid and
		// appended to roomDarks.
		ArrayList darkList = data["lrd"] as ArrayList;
		
		foreach (object o in darkList) 
		{
			Hashtable dark = o as Hashtable;
			Grid grid = new Grid(int.Parse(dark["x"].ToString()), int.Parse(dark["y"].ToString()));
			roomDarks.Add(grid);
		}
		
	}
	
	public override Hashtable ToHashtable() 
	{
		Hashtable data = base.ToHashtable();
		
		data["c"] = color.ToString();
		
		ArrayList darkList = new ArrayList();
		
		foreach (Grid grid in roomDarks) 
		{
			Hashtable dark = new Hashtable();
			dark["x"] = grid.x.ToString();
			dark["y"] = grid.y.ToString();
			darkList.Add(dark);
		}
		
		data["lrd"] = darkList;
		
		return data;
	}
	
	public override LevelElement Copy() 
	{
		// Copies the colour onto the base copy, which must be a KeyDoor for the cast to give a
		// non-null result.
		LevelElement copy = base.Copy();
		
		(copy as KeyDoor).color = color;
		
		return copy;
	}
	
}
