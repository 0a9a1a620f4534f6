/*
 * Sets up a level's background from its save data. It picks the episode's textures and a mask for
 * the level, scales the background sprite to fill the camera view, can reparent four edge pieces,
 * and centres the background on the camera. For episodes 1–4 and 7, when the level is not fully
 * dark, the assigned camera is pushed back and replaced by the game camera. That camera is then
 * used for the fit and the alignment.
 */
using UnityEngine;
using ZenraTra;

public class Weather : MonoBehaviour
{
    public GameObject spr_bgr;
    public Camera cam;
    public bool isDeparent = false;
    public Transform bottom;
    public Transform top;
    public Transform left;
    public Transform right;
    public Renderer[] maskedObjects;
    public void SetStyle(LevelSaveData lsd)
    {
        if(lsd.isFullDark==1)
        {
            Destroy(spr_bgr.gameObject);
        }
        Episode.eID style=lsd.episodeId;
        if (style == Episode.eID.episode_1 || 
            style == Episode.eID.episode_2 
            || style == Episode.eID.episode_3 
            || style == Episode.eID.episode_4
            || style == Episode.eID.episode_7)
        {
            // The camera's depth is lowered before cam is reassigned, so the change lands on the
            // inspector camera, and every later use of cam refers to the game camera.
            if (lsd.isFullDark != 1)
            {
                cam.depth = -.5f;
                cam = CGame.Instance.GameCamera;
                foreach (var maskedObject in maskedObjects)
                {
                    if (maskedObject == null)
                        continue;
                    
                    // The layer is looked up by name at run time. Null entries in maskedObjects
                    // are skipped here and in the mask loop below.
                    maskedObject.gameObject.layer = LayerMask.NameToLayer("Game");
                }
            }
        }
        // Both textures come from the same style: the false argument fills the main texture and
        // the true argument fills _SecondTex.
        spr_bgr.renderer.material.mainTexture= Storage.Instance.GetBackgroundByStyle(style, false);
        spr_bgr.renderer.material.SetTexture(ShaderID._SecondTex, Storage.Instance.GetBackgroundByStyle(style, true));
        // The mask is loaded from Resources by level id, and the same texture is shared by the
        // background material and each non-null masked renderer.
        var maskeTex = Resources.Load<Texture2D>("Masks/ID_" + lsd.id);
        spr_bgr.renderer.material.SetTexture(ShaderID._MaskTex, maskeTex);
        foreach (var maskedObject in maskedObjects)
        {
            if (maskedObject == null)
                continue;
            maskedObject.material.SetTexture(ShaderID._MaskTex, maskeTex);
        }
        //Fit bgr to screen
        var camScale = (cam.orthographicSize + 1) / (Screen.height / 2.0f);
        // camScale is world units per pixel over the ortho height plus one unit. For example, size
        // 5 at 1000 px gives 6/500 = 0.012, so an 800x1000 screen becomes 9 by 12 after the int
        // casts truncate 9.6.
        spr_bgr.transform.localScale = new Vector3((int)(Screen.width * camScale),
            (int)(Screen.height * camScale), 1.0f);

        //extrude bghr side
        if(isDeparent)
        {
            // Each edge piece becomes a child of this object, and its local x scale is set equal
            // to its y scale.
            bottom.transform.parent = transform;
            var scale=bottom.transform.localScale;
            scale.x = scale.y;
            bottom.transform.localScale = scale;

            top.transform.parent = transform;
             scale = top.transform.localScale;
             scale.x = scale.y;
             top.transform.localScale = scale;

             left.transform.parent = transform;
             scale = left.transform.localScale;
             scale.x = scale.y;
             left.transform.localScale = scale;
             right.transform.parent = transform;
             scale = right.transform.localScale;
             scale.x = scale.y;
             right.transform.localScale = scale;

             // This repeats the episode and darkness test from above, so the side pieces shift
             // only when the game camera has replaced cam.
             if (style == Episode.eID.episode_1 ||
             style == Episode.eID.episode_2
             || style == Episode.eID.episode_3
             || style == Episode.eID.episode_4
             || style == Episode.eID.episode_7)
             {
                 if (lsd.isFullDark != 1)
                 {
                     //Put on game camera
                     left.transform.position += CGame.Instance.GameCamera.transform.position;
                     right.transform.position += CGame.Instance.GameCamera.transform.position;
                 }
             }
        }
        //align
        var campos = cam.transform.position;
        // The background takes the camera's x and y but keeps its own z, so it is centred on the
        // view without changing depth.
        campos.z = spr_bgr.transform.position.z;
        spr_bgr.transform.position = campos;
        

    }
}
