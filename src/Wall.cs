/*
 * A wall tile with a colour from a fixed palette, an optional decal from Storage.smuts turned in
 * quarter steps, and an optional parent id. Colours become materials that are cached in a static
 * dictionary shared by every wall. The Electric colour shows a separate sprite. LoadHashtable
 * writes the colour through its setter but stores the decal fields directly, and Init then runs
 * every setter again to build the visuals. The fields are stored under c, pr, st and sr.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZenraTra;

public class Wall : LevelElement
{

    public enum eWallColor
    {
        /// <summary>
        /// Blue to Red are fixed at 0 to 5, Ep1 to Ep7 continue at 6 to 12, and MAX is 13. The
        /// value is saved as a plain int under "c".
        /// </summary>
        Blue=0, Yellow=1, Electric=2, Green=3, Purple=4, Red=5,
        Ep1, Ep2, Ep3, Ep4, Ep5, Ep6, Ep7,
        MAX
    };

    public enum eSmutType
    {
        /// <summary>
        /// NONE (-1) means no decal. The other values index Storage.smuts directly.
        /// </summary>
        NONE = -1,
        smut1 = 0,
        smut2 = 1,
        smut3 = 2,
        smut4 = 3,
        MAX
    }

    public class DoubleColor
    {
        public Color innerColor;
        public Color outerColor;
        public DoubleColor(Color innerColor, Color outerColor)
        {
            this.innerColor = innerColor;
            this.outerColor = outerColor;
        }
    }


    /// <summary>
    /// Static, so the first wall that uses a colour builds its material from its own sprite
    /// material. Every later wall of that colour shares that same material object.
    /// </summary>
    public static Dictionary<eWallColor, Material> wallMats = new Dictionary<eWallColor,Material>();
    int color = 0;
    public PackedSprite electric;
    GameObject smut;
    int smutRotation;



    /// <summary>
    /// innerColor feeds the shader's _Color and outerColor feeds _Color2. Any value outside the
    /// listed cases, MAX included, gets the Blue pair.
    /// </summary>
    public DoubleColor GetColor(eWallColor wColor)
    {
        switch (wColor)
        {
           case eWallColor.Blue:
                return new DoubleColor(new Color(0, 0.27450980392156862745098039215686f, 0.30588235294117647058823529411765f), new Color(0, 0.91764705882352941176470588235294f, 1));
            case eWallColor.Yellow:
                return new DoubleColor(new Color(0.47843137254901960784313725490196f, 0.14509803921568627450980392156863f,0), new Color(0.96078431372549019607843137254902f, 0.79215686274509803921568627450980f, 0));
            case eWallColor.Electric:
                return new DoubleColor(new Color(0, 0.98039215686274509803921568627451f, 0.98039215686274509803921568627451f), new Color(0, 0, 0));
            case eWallColor.Green:
                return new DoubleColor(new Color(0, 0.28627450980392156862745098039216f, 0), new Color(0, 1, 0.07058823529411764705882352941176f));
            case eWallColor.Purple:
                return new DoubleColor(new Color(0.29411764705882352941176470588235f, 0, 0.59215686274509803921568627450980f), new Color(0.69411764705882352941176470588235f, 0.4f, 1));
            case eWallColor.Red:
                return new DoubleColor(new Color(0.37647058823529411764705882352941f, 0, 0), new Color(1, 0, 0));



            case eWallColor.Ep1:
                return new DoubleColor(new Color(0.11372549019607843137254901960784f, 0.17647058823529411764705882352941f,0), new Color(0.59215686274509803921568627450980f,1,0));
            case eWallColor.Ep2:
                return new DoubleColor(new Color(0.55294117647058823529411764705882f, 0.29803921568627450980392156862745f,0), new Color(1, 0.84705882352941176470588235294118f,0));
            case eWallColor.Ep3:
                return new DoubleColor(new Color(0.027450980392156862745098039215686f, 0.21960784313725490196078431372549f,0), new Color(0, 1,0));


            case eWallColor.Ep4:
                return new DoubleColor(new Color(0, 1, 0), new Color(0, 0, 0));
           
            case eWallColor.Ep5:
                return
                    new DoubleColor(
                        new Color(0.278431373f, 0.164705882f, 0.266666667f),new Color(1, 0.478431373f, 0.878431373f));
            case eWallColor.Ep6:
                return
                    new DoubleColor(
                        new Color(0.69803921568627450980392156862745f, 0.33333333333333333333333333333333f, 0),
                        new Color(1,1,0));
            case eWallColor.Ep7:
                return
                    new DoubleColor(
                        new Color(1, 1, 1),
                        new Color(0, 0, 0));


            default:
                return new DoubleColor(new Color(0, 0.27450980392156862745098039215686f, 0.30588235294117647058823529411765f), new Color(0, 0.91764705882352941176470588235294f, 1));
        }
    }

	/// <summary>
	/// -1 means no parent. Any other value is passed to the loaded level's GetMovingObject in
	/// SetEditorMode.
	/// </summary>
	int parent = -1;
	public int Parent
	{
		get {return parent;}
		set {
			parent = value;
		}
	}

    public eWallColor WallColor
    {
        get
        {
            return (eWallColor)color;
        }
        set
        {
            // The int field is set before the material work, so the getter reflects the new value
            // even if the rest of the setter fails.
            color = (int)value;

            Material mat;

            if(wallMats.ContainsKey(value))
            {
                mat = wallMats[value];
            }
            else
            {
                // Copies this wall's current material and recolours the copy. After that, the
                // cache returns it for every wall with this colour.
                mat = new Material(sprite.renderer.material);
                mat.SetColor(ShaderID._Color, GetColor((eWallColor)color).innerColor);
                mat.SetColor(ShaderID._Color2, GetColor((eWallColor)color).outerColor);
                wallMats.Add(value, mat);
            }

            // Picking Electric hides the normal sprite and the reverse hides the electric
            // one, so either look can come back on a later assignment.
            if(value == eWallColor.Electric)
            {
                sprite.gameObject.SetActive(false);

                if(electric != null)
                {
                    electric.gameObject.SetActive(true);
                    electric.renderer.sharedMaterial = mat;
                }
            }
            else
            {
                sprite.gameObject.SetActive(true);

                if(electric != null)
                {
                    electric.gameObject.SetActive(false);
                }

                sprite.renderer.sharedMaterial = mat;
            }
        }
    }

    eSmutType smutType = eSmutType.NONE;

    public eSmutType SmutType
    {
        get
        {
            return smutType;
        }
        set
        {
            smutType = value;

            if (smut != null)
            {
                // Any previous decal is destroyed before NONE is checked, so setting NONE removes
                // it.
                Destroy(smut);
            }

            if (smutType == eSmutType.NONE)
                return;

            // A value other than NONE must be a valid index into Storage.smuts.
            smut = Instantiate(Storage.Instance.smuts[(int) smutType]) as GameObject;
            smut.transform.parent = transform;
            // A z of -0.1 moves the decal just off the wall sprite's plane.
            smut.transform.localPosition = new Vector3(0, 0, -0.1f);
            smut.transform.localRotation = Quaternion.identity;
            // Rotation is in quarter turns, so 1 gives 90 degrees and 3 gives 270 degrees.
            smut.transform.Rotate(0,0,smutRotation * 90);
        }
    }


    public int SmutRotation
    {
        get { return smutRotation; }
        set
        {
            smutRotation = value;
            if (smut != null)
            {
                // The rotation is reset before rotating, so the turns never add up across
                // assignments.
                smut.transform.localRotation = Quaternion.identity;
                smut.transform.Rotate(0, 0, smutRotation * 90);
            }
        }
    }

    public bool HasColor(int color)
    {
        return true;
    }

    //----------------------------------------Level Editor------------------------------------
    public override void Init()
    {
        base.Init();

        if (electric != null)
        {
            // Scales the electric sprite's size and position by blockSize / 10. A blockSize of 20
            // doubles both.
            electric.SetSize(electric.width * Level.blockSize / 10, electric.height * Level.blockSize / 10);

            electric.transform.localPosition *= Level.blockSize / 10f;
        }

        // These self-assignments run the setters, which apply the cached material and build the
        // decal from the fields that LoadHashtable stored directly.
        WallColor = WallColor;
        SmutType = SmutType;
        SmutRotation = SmutRotation;
       
    }

    public override void LoadHashtable(Hashtable data)
    {
        base.LoadHashtable(data);
        // Missing keys give color 0 (Blue), parent -1, no decal and rotation 0.
        if (data["c"] != null)
        {
            color = int.Parse(data["c"].ToString());
        }
        else
        {
            color = 0;
        }

        if (data["pr"] != null)
        {
            parent = int.Parse(data["pr"].ToString());
        }
        else
            parent = -1;

        // The colour is applied here at once, while the decal is only stored until Init runs the
        // SmutType setter.
        WallColor = (eWallColor) color;
        
        if (data["st"] != null)
        {
            smutType = (eSmutType) (int.Parse(data["st"].ToString()));
        }
        else
        {
            smutType = eSmutType.NONE;
        }

        if (data["sr"] != null)
        {
            smutRotation = int.Parse(data["sr"].ToString());
        }
        else
        {
            smutRotation = 0;
        }
    }

    public override Hashtable ToHashtable()
    {
        Hashtable data = base.ToHashtable();

        data["c"] = color.ToString();
		data["pr"] = parent.ToString();
        data["st"] = ((int) smutType).ToString();
        data["sr"] = (smutRotation).ToString();

        return data;
    }


    public override LevelElement Copy()
    {
        LevelElement re = base.Copy();
        (re as Wall).color = color;
        return re;
    }


    public override void SetEditorMode()
    {
        if (colliderContainer != null)
            Destroy(colliderContainer.gameObject);
		
		if(Parent != -1)
		{
			// Makes the parent moving object's rigidbody kinematic, so physics does not move it in
			// the editor.
			ZenraTra.LevelEditorLogic.instance.loadedLevel.GetMovingObject(Parent).rigidbody.isKinematic = true;
		}

        gameObject.isStatic = false;
    }

    public override bool AllowOnSameTile(eElementType eType)
    {
        // Any element whose prototype is a Wall is refused on the same tile, whatever its colour.
        System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();

        if (type == GetType())
            return false;
        return true;
    }
}
