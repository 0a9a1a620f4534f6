/*
 * Places a disk element that, when hit, spawns two effect objects on itself, animates them for
 * about a fifth of a second, and then destroys them.
 */
using UnityEngine;
using System.Collections;
using ZenraTra;

public class ImpacktDisk : LevelElement {
    public GameObject hitSprite;
    public GameObject hitFlashSprite;
    
    public override void SetEditorMode() {
        if(colliderContainer != null)
            Destroy(colliderContainer.gameObject);
    }

    public override bool AllowOnSameTile(eElementType eType) {
        System.Type type = Storage.Instance.GetLevelElementByType(eType).GetType();
        
        if(type == this.GetType()) { //levelelement not allowed on same tile.
            return false;
        }
        if(type == typeof(Escalator)) { //escalator not allowed on same tile.
            return false;
        }
        return true;
    }
    
    public void Hit() {
        // The animation runs on the game mode rather than on this element.
        CGame.gameMode.StartCoroutine(HitAnim());
    }
    
    private IEnumerator HitAnim() {
        GameObject ps = Instantiate(hitSprite) as GameObject;
        GameObject pfs = Instantiate(hitFlashSprite) as GameObject;
        ps.transform.parent = transform;
        ps.transform.position = transform.position;
        pfs.transform.parent = transform;
        pfs.transform.position = transform.position;
        Material mat = ps.renderer.material;
        Material mat2 = pfs.renderer.material;
        Color c = new Color(1f, 0f, 1f, 1f);
        Vector3 scale = Vector3.zero;
        float t = 0f;
        // t rises by 5 per second, so the loop lasts about 0.2 s; only the first effect grows,
        // from scale 0 to 500, while both fade with alpha 1 - t². Example: t = 0.5 gives scale 250
        // and alpha 0.75.
        while (t < 1f)
        {
            scale = Vector3.one * t * 500f;
            ps.transform.localScale = scale;
            c.a = 1f - t*t;
            mat.SetColor(ShaderID._Color, c);
            mat2.SetColor(ShaderID._Color, c);
            t += Time.deltaTime * 5f;
            yield return null;
        }
        Destroy(ps);
        Destroy(pfs);
    }
}
