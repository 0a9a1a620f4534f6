/*
 * Shows a floating score text at the screen point over a world position, styled by one of two fade
 * types. It then destroys itself once its fade animation has had time to finish.
 */
using UnityEngine;

public class HUD_Score : MonoBehaviour
{
    public SpriteText           lbl_text;
    public Animation            anim;

    public enum eType
    {
        instafade,
        waitandfade
    }

    public HUD_Score()
    {

    }

    public void Init( Vector3 worldPos, string text, eType type )
    {
        lbl_text.SetText( text );

        // Projects the world point through the game camera to screen pixels, then back into the
        // GUI camera's world space, so the label appears over the object in the HUD.
        Vector3 screenPos = CGame.Instance.GUICamera.ScreenToWorldPoint( CGame.Instance.GameCamera.WorldToScreenPoint( worldPos ) );
        transform.localPosition = new Vector3( screenPos.x, (screenPos.y + 30.0f), -10.0f );

        switch (type)
        {
            case eType.instafade:
                lbl_text.characterSize = 30;
                lbl_text.Color = Color.white;
                anim.Play("score_instafade");
                break;

            case eType.waitandfade:
                lbl_text.characterSize = 50;
                lbl_text.Color = Color.yellow;
                anim.Play("score_waitandfade");
                break;
        }
        
        // The lifetime is the Animation component's default clip length plus 0.2 s, which leaves a
        // short margin after the fade.
        GameObject.Destroy( gameObject, (anim.clip.length + 0.2f) );
    }
}
