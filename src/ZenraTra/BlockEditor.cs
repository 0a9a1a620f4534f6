/*
 * An editor-side component for one grid tile. It wraps a Block and exposes one getter per element
 * class. Each getter scans block.levelElements and returns the first element of that class, or
 * null. The tile's renderer serves as its selection highlight, and pointer events on its collider
 * are passed to the editor's current mode.
 */
using UnityEngine;

namespace ZenraTra
{
public class BlockEditor : MonoBehaviour
{

    /// <summary>
    /// Every getter reads this directly, so it must be assigned before any of them is used.
    /// </summary>
    public Block block;
    public bool isSelected = false;

    public Wall GetWall
    {
        get
        {
            // The scan restarts on every access, and the first match in list order wins. Because
            // `is` also matches derived classes, an element of a subclass is returned as well.
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Wall)
                    return (Wall)le;
            }
            return null;
        }
    }

    public PacDot GetPacDot
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is PacDot)
                    return (PacDot)le;
            }
            return null;
        }
    }

    public Character GetCharacter
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                // A Pooka is a Character, so this returns a Pooka on the tile when it comes first
                // in the list.
                if (le is Character)
                    return (Character)le;
            }
            return null;
        }
    }

    public Door GetDoor
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Door)
                    return (Door)le;
            }
            return null;
        }
    }

    public Ghost GetGhost
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Ghost)
                    return (Ghost)le;
            }
            return null;
        }
    }

    public Escalator GetEscalator
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Escalator)
                    return (Escalator)le;
            }
            return null;
        }
    }

    public ImpacktDisk GetImpactDisc
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is ImpacktDisk)
                    return (ImpacktDisk)le;
            }
            return null;
        }
    }

    public DizzyPotion GetDizzyPotion
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is DizzyPotion)
                    return (DizzyPotion)le;
            }
            return null;
        }
    }

    public Darkness GetDarkness
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Darkness)
                    return (Darkness)le;
            }
            return null;
        }
    }

    public Drako GetDrako
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Drako)
                    return (Drako)le;
            }
            return null;
        }
    }

    public Neander GetNeander
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Neander)
                    return (Neander)le;
            }
            return null;
        }
    }

    public KeyDoor GetKeyDoor
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is KeyDoor)
                    return (KeyDoor)le;
            }
            return null;
        }
    }

    public Key GetKey
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Key)
                    return (Key)le;
            }
            return null;
        }
    }

    /// <summary>
    /// Either teleport element type is returned here, since both are checked only as Teleport.
    /// </summary>
    public Teleport GetTeleport
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Teleport)
                    return (Teleport)le;
            }
            return null;
        }
    }

    public Laser GetLaser
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Laser)
                    return (Laser)le;
            }
            return null;
        }
    }

    public Blockad GetBlockad
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Blockad)
                    return (Blockad)le;
            }
            return null;
        }
    }

    public Fruit GetFruit
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is Fruit)
                    return (Fruit)le;
            }
            return null;
        }
    }

    public MissionTaskKey GetMissionTaskKey
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is MissionTaskKey)
                    return (MissionTaskKey)le;
            }
            return null;
        }
    }

    public PaintDrop GetPaintDrop
    {
        get
        {
            foreach (LevelElement le in block.levelElements)
            {
                if (le is PaintDrop)
                    return (PaintDrop)le;
            }
            return null;
        }
    }

    void Start()
    {
        // Tiles start unselected and hidden until SetSelected(true) is called.
        SetSelected(false);
    }

    public void SetSelected(bool f)
    {
        isSelected = f;
        // The tile's own renderer is the highlight, so it is visible only while the tile is
        // selected.
        renderer.enabled = f;
    }

    // The tile's collider takes the pointer; the current editor mode handles it.
    void OnMouseDown() { LevelEditorLogic.instance.CurrentEditorMode.OnBlockMouseDown(this); }
    void OnMouseUp() { LevelEditorLogic.instance.CurrentEditorMode.OnBlockMouseUp(this); }
    /// <summary>
    /// By Unity's rules this fires only when the release is over the same collider that was
    /// pressed.
    /// </summary>
    void OnMouseUpAsButton() { LevelEditorLogic.instance.CurrentEditorMode.OnBlockMouseUpAsButton(this); }
    /// <summary>
    /// Unity calls this every frame while the button stays held after a press on this tile.
    /// </summary>
    void OnMouseDrag() { LevelEditorLogic.instance.CurrentEditorMode.OnBlockMouseDrag(this); }
    /// <summary>
    /// Called every frame while the pointer rests over the tile.
    /// </summary>
    void OnMouseOver() { LevelEditorLogic.instance.CurrentEditorMode.OnBlockMouseOver(this); }

}
}
