/*
 * A teleport level element that is paired at runtime with a partner through SetOtherTeleport. Its
 * teleportId picks a tint: the effect sprite's colour for the Teleport type, or every child
 * particle system's start colour for TeleportInside. An immune list records objects that the
 * teleport is told to leave alone. For the editor, Copy carries the id over, serialization stores
 * it under "ti", and no two teleports may share a tile.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZenraTra;

public class Teleport : LevelElement
{

    public int teleportId = 0;
    public PackedSprite effect;
    public Transform exitPoint;

    /// <summary>
    /// Stays null until SetOtherTeleport is called, and GetOtherTeleport returns it as it is.
    /// </summary>
    private Teleport other;
	private List<MonoBehaviour> immuneObjects = new List<MonoBehaviour>();

    public void SetOtherTeleport(Teleport teleport)
    {
        other = teleport;
    }

    /// <summary>
    /// Ids 0 to 9 get distinct colours. Any other id, negative ones included, falls back to white,
    /// the same colour as id 0.
    /// </summary>
    public Color GetColorById(int id)
    {
        switch (id)
        {
            case 0:
                return Color.white;
            case 1:
                return Color.blue;
            case 2:
                return Color.cyan;
            case 3:
                return Color.green;
            case 4:
                return Color.magenta;
            case 5:
                return Color.red;
            case 6:
                return Color.yellow;
            case 7:
                return new Color32(20, 124, 100, 255);
            case 8:
                return new Color32(50, 100, 40, 255);
            case 9:
                return new Color32(200, 100, 100, 255);
            default:
                return Color.white;
        }
    }

    public void AddImmuneObject(MonoBehaviour le)
    {
		// Duplicates are not checked. RemoveImmuneObject removes one occurrence per call, so an
		// object added twice stays immune until it has been removed twice.
		immuneObjects.Add (le);
    }
	
	public bool IsImmuneObject(MonoBehaviour le)
	{
		foreach(MonoBehaviour obj in immuneObjects)
		{
			if(le == obj)
				return true;
		}
		return false;
	}
	
	public void RemoveImmuneObject(MonoBehaviour le)
	{
		if(immuneObjects.Contains(le))
			immuneObjects.Remove(le);
	}
    
    public Teleport GetOtherTeleport()
    {
        return other;
    }

    //----------------------------------------Level Editor------------------------------------
    public override LevelElement Copy()
    {
        LevelElement re = base.Copy();
        (re as Teleport).teleportId = teleportId;
        return re;
    }

    public override void Init()
    {
        base.Init();

        // Hides the editor sprite for play, and SetEditorMode shows it again.
        sprite.gameObject.SetActive(false);

        if (type == eElementType.Teleport)
        {
            effect.Color = GetColorById(teleportId);
        }
        else if (type == eElementType.TeleportInside)
        {
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

            foreach(ParticleSystem particle in particles)
            {
                particle.startColor = GetColorById(teleportId);
            }
        }
    }

    public override void SetEditorMode()
    {
        if (colliderContainer != null)
            Destroy(colliderContainer.gameObject);
        sprite.gameObject.SetActive(true);
    }

    public override bool AllowOnSameTile(eElementType eType)
    {
        // Compares the exact class of the prototype for eType. Any element type backed by the
        // Teleport class is refused on this tile, including a type other than this one.
        System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();

        if (type == GetType())
            return false;
        return true;
    }

    public override Hashtable ToHashtable()
    {
        Hashtable data = base.ToHashtable();
        data["ti"] = teleportId.ToString();

        return data;
    }

    public override void LoadHashtable(Hashtable data)
    {
        base.LoadHashtable(data);
        // Unlike Wall's fields, "ti" has no default, so the key must be present and hold an
        // integer.
        teleportId = int.Parse(data["ti"].ToString());
    }
}
