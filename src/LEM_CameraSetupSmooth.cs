/*
 * Lets the user set a rectangular camera area by dragging its four corners across the grid of
 * block editors, and stores it on the loaded level as a center (camVector) and half-extents
 * (camO). OnEnable spawns four corner markers, turns the stored values into corner coordinates and
 * finds the block editors under those corners. Mouse hover during a drag moves one corner, the
 * Update* helpers realign its two neighbours, and UpdatePlane redraws the shaded plane and
 * markers. InitShot hides this view behind four lines outlining the whole level, and DeinitShot,
 * called after it, restores it.
 */
using UnityEngine;
using ZenraTra;

public class LEM_CameraSetupSmooth : LevelEditorMode {

    public static LEM_CameraSetupSmooth instance;

    public GameObject CameraSetupcorner_prefab;

    /// <summary>
    /// Marker objects created in OnEnable and placed on the corner blocks by UpdatePlane.
    /// </summary>
    private GameObject corner_tl, corner_tr, corner_bl, corner_br;
    /// <summary>
    /// Block editors under each corner; UpdatePlane and the drag logic read their positions, so all
    /// four must be set before either runs.
    /// </summary>
    private BlockEditor be_topLeft, be_bottomRight, be_topRight, be_bottomLeft;

    /// <summary>
    /// Corner coordinates in world units, y growing toward the top; during drags they hold the raw
    /// mouse point, so the plane moves smoothly while markers snap to blocks.
    /// </summary>
    private Vector2 topLeft, bottomRight,topRight,bottomLeft;

    private LineRenderer[] shotLines;
    
    /// <summary>
    /// The corner block being dragged; it is reassigned to each newly hovered block so the next
    /// hover still matches a corner field.
    /// </summary>
    private BlockEditor activeBlockEditor;
    private bool isDragging = false;

    public override void Init() { }

    /// <summary>
    /// Swaps the corner editing view for the level outline; DeinitShot must follow, since it
    /// destroys the lines created here.
    /// </summary>
    public void InitShot() 
    {
        LevelEditorLogic.instance.cameraSetupPlane.gameObject.SetActive(false);
        
        corner_tl.gameObject.SetActive(false);
        corner_tr.gameObject.SetActive(false);
        corner_bl.gameObject.SetActive(false);
        corner_br.gameObject.SetActive(false);

        InitShotLines();
    }

    public void DeinitShot()
    {
        LevelEditorLogic.instance.cameraSetupPlane.gameObject.SetActive(true);
       
        corner_tl.gameObject.SetActive(true);
        corner_tr.gameObject.SetActive(true);
        corner_bl.gameObject.SetActive(true);
        corner_br.gameObject.SetActive(true);

        DeinitShotLines();
    }

    /// <summary>
    /// Draws the four level edges half a block outside the outermost block centers, e.g. blockSize
    /// 100 and width 10 give vertical lines at x = -50 and x = 950.
    /// </summary>
    public void InitShotLines() 
    {
        // A new array and new line objects are made on every call; DeinitShotLines destroys only
        // the ones in the current array.
        shotLines = new LineRenderer[4];

        // blocksize is an int, so blocksize / 2 truncates for odd sizes.
        int blocksize = Level.blockSize;

        LineRenderer temp;
        temp = Instantiate(LevelEditorLogic.instance.shotLine_prefab) as LineRenderer;

        temp.SetVertexCount(2);
        temp.SetPosition(0, new Vector3(0 * blocksize - blocksize / 2,
                                        -(blocksize / 2),
                                        -1.0f));

        temp.SetPosition(1, new Vector3(0 * blocksize - blocksize / 2,
                                        LevelEditorLogic.instance.loadedLevel.height * blocksize - blocksize / 2,
                                        -1.0f));

        shotLines[0] = temp;

        temp = (LineRenderer)Instantiate(LevelEditorLogic.instance.shotLine_prefab);
        temp.SetVertexCount(2);

        temp.SetPosition(0, new Vector3(LevelEditorLogic.instance.loadedLevel.width * blocksize - blocksize / 2,
                                        -(blocksize / 2),
                                        -1.0f));

        temp.SetPosition(1, new Vector3(LevelEditorLogic.instance.loadedLevel.width * blocksize - blocksize / 2,
                                        LevelEditorLogic.instance.loadedLevel.height * blocksize - blocksize / 2,
                                        -1.0f));


        shotLines[1] = temp;

        temp = (LineRenderer)Instantiate(LevelEditorLogic.instance.shotLine_prefab);
        temp.SetVertexCount(2);

        temp.SetPosition(0, new Vector3(-(blocksize / 2),
                                        0 * blocksize - blocksize / 2,
                                        -1.0f));

        temp.SetPosition(1, new Vector3(LevelEditorLogic.instance.loadedLevel.width * blocksize - blocksize / 2,
                                        0 * blocksize - blocksize / 2,
                                        -1.0f));


        shotLines[2] = temp;

        temp = (LineRenderer)Instantiate(LevelEditorLogic.instance.shotLine_prefab);
        temp.SetVertexCount(2);

        temp.SetPosition(0, new Vector3(-(blocksize / 2),
                                        LevelEditorLogic.instance.loadedLevel.height * blocksize - blocksize / 2,
                                        -1.0f));

        temp.SetPosition(1, new Vector3(LevelEditorLogic.instance.loadedLevel.width * blocksize - blocksize / 2,
                                        LevelEditorLogic.instance.loadedLevel.height * blocksize - blocksize / 2,
                                        -1.0f));


        shotLines[3] = temp;
    }

    /// <summary>
    /// Needs shotLines from InitShotLines.
    /// </summary>
    private void DeinitShotLines()
    {
        foreach (LineRenderer l in shotLines) {

            Destroy(l.gameObject);
        
        }
    
    }

    public void OnEnable()
    {
        // Also clears the other camera setup mode's static instance.
        instance = this;
        LEM_CameraSetup.instance = null;

        corner_bl = Instantiate(CameraSetupcorner_prefab) as GameObject;
        corner_br = Instantiate(CameraSetupcorner_prefab) as GameObject;
        corner_tl = Instantiate(CameraSetupcorner_prefab) as GameObject;
        corner_tr = Instantiate(CameraSetupcorner_prefab) as GameObject;

        // A zero camO.y means no camera was stored, so the area defaults to the whole level: width
        // 10, height 6 gives camO (500, 300) and camVector (450, 250).
        if (LevelEditorLogic.instance.loadedLevel.camO.y == 0) 
        {

            LevelEditorLogic.instance.loadedLevel.camO = new Vector2(LevelEditorLogic.instance.loadedLevel.width * 100 / 2,
                                                                     LevelEditorLogic.instance.loadedLevel.height * 100 / 2);

            LevelEditorLogic.instance.loadedLevel.camVector.x = (LevelEditorLogic.instance.loadedLevel.width * 100 - 100) / 2;
            LevelEditorLogic.instance.loadedLevel.camVector.y = (LevelEditorLogic.instance.loadedLevel.height * 100 - 100) / 2;
        }
       
        Vector2 position = LevelEditorLogic.instance.loadedLevel.camVector;
        Vector2 origin = LevelEditorLogic.instance.loadedLevel.camO;

        // Inverse of Save: each edge block center is center plus or minus half-extent, less half a
        // block. camVector (450, 250) with camO (500, 300) gives topLeft (0, 500) and bottomRight
        // (900, 0).
        topLeft.y = position.y -  50 + origin.y;
        bottomRight.y = position.y + 50 - origin.y;

        bottomRight.x = position.x - 50 + origin.x;
        topLeft.x = position.x + 50 - origin.x;

        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            // Rounds to the nearest multiple of 100 for non-negative values, e.g. 449 becomes 400
            // and 450 becomes 500. If no block matches, the corner block stays unset or keeps an
            // earlier value.
            if (be.transform.position.x == 100 * (((int)topLeft.x + 50) / 100))
            {
                if (be.transform.position.y == 100 * (((int)topLeft.y + 50) / 100))
                {

                    be_topLeft = be;

                }
            }

            if (be.transform.position.x == 100 * (((int)bottomRight.x + 50) / 100))
            {
                if (be.transform.position.y == 100 * (((int)bottomRight.y + 50) / 100))
                {

                    be_bottomRight = be;

                }
            }
        }

        // The other two corners mix coordinates of both found corners, so they are searched in a
        // second pass.
        topRight = new Vector2(bottomRight.x, topLeft.y);
        bottomLeft = new Vector2(topLeft.x, bottomRight.y);

        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            if (be.transform.position.x == 100 * (((int)topRight.x + 50) / 100))
            {
                if (be.transform.position.y == 100 * (((int)topRight.y + 50) / 100))
                {

                    be_topRight = be;

                }
            }

            if (be.transform.position.x == 100 * (((int)bottomLeft.x + 50) / 100))
            {
                if (be.transform.position.y == 100 * (((int)bottomLeft.y + 50) / 100))
                {
                    
                    be_bottomLeft = be;

                }
            }
        }

        UpdatePlane();
    }

    /// <summary>
    /// Moves the top-left corner to the block in the bottom-left column and top-right row; the
    /// first match wins, and with no match nothing changes.
    /// </summary>
    private void UpdateTopLeft() 
    {
        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            if (be.transform.position.x == be_bottomLeft.transform.position.x)
            {
                if (be.transform.position.y == be_topRight.transform.position.y)
                {
                    topLeft.x = bottomLeft.x;
                    topLeft.y = topRight.y;

                    be_topLeft = be;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same scheme: top-left column, bottom-right row.
    /// </summary>
    private void UpdateBottomLeft()
    {
        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            if (be.transform.position.x == be_topLeft.transform.position.x)
            {
                if (be.transform.position.y == be_bottomRight.transform.position.y)
                {
                    bottomLeft.x = topLeft.x;
                    bottomLeft.y = bottomRight.y;

                    be_bottomLeft = be;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same scheme: bottom-right column, top-left row.
    /// </summary>
    private void UpdateTopRight() 
    {
        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            if (be.transform.position.x == be_bottomRight.transform.position.x)
            {
                if (be.transform.position.y == be_topLeft.transform.position.y)
                {
                    topRight.x = bottomRight.x;
                    topRight.y = topLeft.y;

                    be_topRight = be;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same scheme: top-right column, bottom-left row.
    /// </summary>
    private void UpdateBottomRight() 
    {
        foreach (BlockEditor be in LevelEditorLogic.instance.blockEditors)
        {
            if (be.transform.position.x == be_topRight.transform.position.x)
            {
                if (be.transform.position.y == be_bottomLeft.transform.position.y)
                {
                    bottomRight.x = topRight.x;
                    bottomRight.y = bottomLeft.y;

                    be_bottomRight = be;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Only topLeft and bottomRight set the plane, which works because the Update* helpers copy the
    /// dragged corner's coordinates into them. topLeft (0, 500) and bottomRight (900, 0) give
    /// center (450, 250) and scale (1000, 600).
    /// </summary>
    public void UpdatePlane()
    {
        Vector3 p = LevelEditorLogic.instance.cameraSetupPlane.transform.position;
        p.x = (bottomRight.x + topLeft.x) / 2;
        p.y = (bottomRight.y + topLeft.y) / 2;


        LevelEditorLogic.instance.cameraSetupPlane.transform.position = p;

        Vector3 s = LevelEditorLogic.instance.cameraSetupPlane.transform.localScale;
        // The extra 100 adds one block so the plane covers the corner blocks fully rather than
        // ending at their centers.
        s.x = bottomRight.x - topLeft.x + 100;
        s.y = topLeft.y - bottomRight.y + 100;
        LevelEditorLogic.instance.cameraSetupPlane.transform.localScale = s;

        corner_bl.transform.position = be_bottomLeft.transform.position;
        corner_br.transform.position = be_bottomRight.transform.position;
        corner_tl.transform.position = be_topLeft.transform.position;
        corner_tr.transform.position = be_topRight.transform.position;

        // Translate uses each marker's local axes, moving it 705 units along its own z.
        corner_bl.transform.Translate(0.0f, 0.0f, -705.0f);
        corner_br.transform.Translate(0.0f, 0.0f, -705.0f);
        corner_tl.transform.Translate(0.0f, 0.0f, -705.0f);
        corner_tr.transform.Translate(0.0f, 0.0f, -705.0f);
    }

    public void Save() 
    {
        // Half-extents include one extra block and are truncated to int; topLeft (0, 500),
        // bottomRight (900, 0) and bottomLeft (0, 0) give camO (500, 300) and camVector (450,
        // 250), the values OnEnable started from.
        LevelEditorLogic.instance.loadedLevel.camO = new Vector2((int)((bottomRight.x - topLeft.x + 100) / 2), (int)((topLeft.y - bottomLeft.y + 100) / 2));

        Vector2 temp;

        temp.x = (bottomLeft.x + bottomRight.x ) / 2;
        temp.y = (bottomLeft.y + topLeft.y ) / 2;

        LevelEditorLogic.instance.loadedLevel.camVector = temp;
    }

    /// <summary>
    /// UpdatePlane, InitShot and DeinitShot use these markers, so they need a new OnEnable after
    /// this.
    /// </summary>
    public void CleanCorners() 
    {

        Destroy(corner_bl);
        Destroy(corner_br);
        Destroy(corner_tl);
        Destroy(corner_tr);
    }

    public override void OnBlockMouseDown(BlockEditor be)
    {
        // Only the four corner blocks start a drag; any other click just clears the active corner.
        if (be == be_topLeft || be == be_topRight || be == be_bottomLeft || be == be_bottomRight)
        {
            activeBlockEditor = be;
            isDragging = true;
        }
        else 
        {
            activeBlockEditor = null;
        }
    }

    public override void OnBlockMouseUp(BlockEditor be)
    {
        activeBlockEditor = null;
        isDragging = false;
    }

    public override void OnBlockMouseUpAsButton(BlockEditor be)
    {
    }

    public override void OnBlockMouseDrag(BlockEditor be)
    {
    }

    /// <summary>
    /// Hovering a block while dragging moves the active corner onto it, as long as it stays
    /// strictly on its side of the diagonally opposite corner, keeping the rectangle at least one
    /// block wide and tall and never inverted.
    /// </summary>
    public override void OnBlockMouseOver(BlockEditor be)
    {
        if (!isDragging) 
        {
            return;
        }

        Camera c = LevelEditorLogic.instance.levelCamera;

        if (activeBlockEditor == be_topLeft) 
        {
            if (be.transform.position.x < be_bottomRight.transform.position.x)
            {
                if (be.transform.position.y > be_bottomRight.transform.position.y)
                {
                    // The unsnapped mouse point is stored; converting to Vector2 drops z.
                    topLeft = c.ScreenToWorldPoint(Input.mousePosition);
                    be_topLeft = be;

                    // Keeps activeBlockEditor equal to the moved corner so the next hover takes
                    // this branch again.
                    activeBlockEditor = be;
                    // The two neighbours of the moved corner are realigned; the opposite corner
                    // stays fixed.
                    UpdateBottomLeft();
                    UpdateTopRight();
                }
            }
        }
        else if(activeBlockEditor == be_topRight)
        {
            if (be.transform.position.x > be_bottomLeft.transform.position.x)
            {
                if (be.transform.position.y > be_bottomLeft.transform.position.y)
                {
                    topRight = c.ScreenToWorldPoint(Input.mousePosition);
                    be_topRight = be;

                    activeBlockEditor = be;
                    // For top-right, the neighbours are top-left and bottom-right.
                    UpdateTopLeft();
                    UpdateBottomRight();
                }
            }
        }
        else if (activeBlockEditor == be_bottomLeft)
        {
            if (be.transform.position.x < be_topRight.transform.position.x)
            {
                if (be.transform.position.y < be_topRight.transform.position.y)
                {
                    bottomLeft = c.ScreenToWorldPoint(Input.mousePosition);
                    be_bottomLeft = be;

                    activeBlockEditor = be;
                    // Bottom-left shares neighbours with top-right.
                    UpdateTopLeft();
                    UpdateBottomRight();
                }
            }
        }
        else if (activeBlockEditor == be_bottomRight)
        {
            if (be.transform.position.x > be_topLeft.transform.position.x)
            {
                if (be.transform.position.y < be_topLeft.transform.position.y)
                {
                    bottomRight = c.ScreenToWorldPoint(Input.mousePosition);
                    be_bottomRight = be;

                    activeBlockEditor = be;
                    // Bottom-right shares neighbours with top-left.
                    UpdateBottomLeft();
                    UpdateTopRight();
                }
            }
        }
        else 
        {
            // The held block is no longer a corner, so the plane is left as is.
            return;
        }

        UpdatePlane();
    }
}
