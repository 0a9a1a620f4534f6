/*
 * Paint pickup with one sprite per paint colour; the colour index is saved under "pdc", survives
 * copies, and selects which sprite is shown.
 */
using System.Collections.Generic;
using ZenraTra;

public class PaintDrop : LevelElement
{
    /// <summary>
    /// Index into sprites and a Painter.ePaintColor value, where 0 is None.
    /// </summary>
    int _color;
    public List<PackedSprite> sprites = new List<PackedSprite>();

    public Painter.ePaintColor CurrentColor
    {
        get { return (Painter.ePaintColor)_color; }
        set
        {
            _color = (int)value;

            for (var i = 0; i < sprites.Count; i++)
            {
                // Only the sprite at the colour's index is visible; an index past the end of the
                // list shows none.
                sprites[i].renderer.enabled = (i == _color);
            }
        }
    }

    public override bool AllowOnSameTile(LevelElement.eElementType eType)
    {
        // Nothing may share a tile with a paint drop.
        return false;
    }

    public override void Init()
    {
        base.Init();

        foreach (var item in sprites)
        {
            // Each sprite is sized to exactly one block.
            item.SetSize(10 * Level.blockSize / 10f, 10 * Level.blockSize / 10f);
        }

        // A drop with no colour becomes Red (1), so every placed drop shows a colour.
        if (_color == 0)
        {
            _color++;
        }

        CurrentColor = (Painter.ePaintColor)_color;
    }

    public override LevelElement Copy()
    {
        var copy = base.Copy() as PaintDrop;
        copy._color = _color;
        return copy;
    }

    public override void LoadHashtable(System.Collections.Hashtable data)
    {
        base.LoadHashtable(data);

        // The key is optional; without it the colour stays as it was, and Init turns 0 into Red.
        if (data["pdc"] != null)
        {
            _color = int.Parse(data["pdc"].ToString());
        }
    }

    public override System.Collections.Hashtable ToHashtable()
    {
        var ht = base.ToHashtable();
        ht["pdc"] = _color.ToString();

        return ht;
    }

    public override void SetEditorMode()
    {
        // Colliders are kept in editor mode.
        return;
    }
}
