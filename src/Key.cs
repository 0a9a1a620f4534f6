/*
 * Represents a coloured key on a level tile. Its colour index picks which child sprite is visible,
 * is saved under "c" and is copied with the element. Init scales the sprites to the block size,
 * applies the colour and starts a light animation that repeats at random intervals. OpenDoor is a
 * coroutine: it fades and grows the key, moves it onto the door, fades it back in while shrinking,
 * calls the door's OpenDoor, and then fades the key out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class Key : LevelElement 
{
	int color;
	
	public PackedSprite flare;
	public List<PackedSprite> sprites = new List<PackedSprite>();
	
	/// <summary>
	/// The setter activates only the sprite whose list index equals the colour, so the sprites must
	/// be ordered like eDoorColor; for example, eRed (1) shows sprites[1] and hides all the others.
	/// </summary>
	public KeyDoor.eDoorColor DoorColor
	{
		get
		{
			return (KeyDoor.eDoorColor)color;
		}
		set
		{
			color = (int)value;
			for(int i=0; i<sprites.Count; i++)
				sprites[i].gameObject.SetActive(i == color);
		}
	}
	
	public override void SetEditorMode() 
	{
		if (colliderContainer != null)
			Destroy(colliderContainer.gameObject);
	}
	
	/// <summary>
	/// The lookup goes through a template element that Storage returns for the element type. A key
	/// refuses to share a tile with another key or with a KeyDoor.
	/// </summary>
	public override bool AllowOnSameTile(LevelElement.eElementType eType) 
	{
		System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();
		
		if (type == GetType())
			return false;
		if (type == typeof(KeyDoor))
			return false;
		
		return true;
	}
	
	public override void Init() 
	{
		foreach (PackedSprite spr in sprites)
		{		
			// Sizes and offsets are authored for a block size of 10, so a blockSize of 20 doubles
			// each width, height and local position.
			spr.SetSize(spr.width * Level.blockSize / 10.0f, spr.height * Level.blockSize / 10.0f);
			spr.transform.localPosition *= Level.blockSize / 10.0f;
		}
		
		// Assigning the colour to itself runs the setter, so the colour read by LoadHashtable
		// activates its sprite.
		DoorColor = DoorColor;
		
		StartCoroutine(PlayLight());
		// sprite is set after the colour so that OpenDoor fades the sprite that is actually
		// visible.
		this.sprite = sprites[color];
	}
	
	private IEnumerator PlayLight()
	{
		// Each cycle waits 1 to 3 seconds, plays the current colour's animation and then starts a
		// new coroutine for the next cycle.
		yield return new WaitForSeconds(Random.Range(1f, 3f));
		sprites[color].PlayAnim(0);
		StartCoroutine(PlayLight());
	}
	
	public override void LoadHashtable(Hashtable data) 
	{
		base.LoadHashtable(data);
		
		// If "c" is missing, the colour falls back to 0 (eBlue).
		if (data["c"] != null)
			color = int.Parse(data["c"].ToString());
		else
			color = 0;
	}
	
	public override Hashtable ToHashtable() 
	{
		Hashtable data = base.ToHashtable();
		
		data["c"] = color.ToString();
		
		return data;
	}
	
	public override LevelElement Copy() 
	{
		LevelElement copy = base.Copy();
		(copy as Key).color = color;
		return copy;        
	}
	
	public IEnumerator OpenDoor (KeyDoor door)
	{
		Vector3 start = transform.position;
		Vector3 end = door.transform.position;
		end.z = start.z;
		Color c = sprite.Color;
		
		flare.renderer.enabled = true;
		flare.animation["commonFlare"].speed = 2;
		flare.animation.Play();
		
		// With a step of 2*deltaTime this phase lasts about half a second: alpha drops from 1 to 0
		// while the scale grows from 1 to 4.
		for (float t = 0; t <= 1f; t += 2 * Time.deltaTime)
		{
			sprite.Color = new Color(c.r, c.g, c.b, 1f - t);
			sprite.transform.localScale = new Vector3(1f + t*3f, 1f + t*3f, 1f);
			yield return 0;
		}
		
		transform.position = end;
		flare.renderer.enabled = true;
		flare.animation.Stop();
		
		door.openParticle.Play();
		
		bool isFlarePlayed = false;
		// The key now sits on the door, keeping its own z. This phase lasts about 1/6 second:
		// alpha rises while the scale shrinks from 4 to 1, and the flare restarts once t passes
		// 0.8.
		for (float t = 0; t <= 1f; t += 6 * Time.deltaTime)
		{
			if (isFlarePlayed == false && t > 0.8f)
			{
				isFlarePlayed = true;
				flare.animation.Play();
			}
			sprite.Color = new Color(c.r, c.g, c.b, t);
			sprite.transform.localScale = new Vector3(1f + (1f - t)*3f, 1f + (1f - t)*3f, 1f);
			yield return 0;
		}
		
		// The door opens only after the key has arrived. The last phase lasts about 1/3 second,
		// fading with 1-t² while scaling to 3.
		door.OpenDoor();
		
		
		for (float t = 0; t <= 1f; t += 3 * Time.deltaTime)
		{
			sprite.Color = new Color(c.r, c.g, c.b, (1f-t*t));
			sprite.transform.localScale = new Vector3(1f + t*2f, 1f + t*2f, 1f);
			yield return 0;
		}
		
		flare.renderer.enabled = false;
		
	}
}
