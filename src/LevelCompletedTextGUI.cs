/*
 * Shows the level-completed banner with a short chase: dratanex starts behind the ghost, and
 * FixedUpdate steers both along the same right-down-right-down-right path. A collision callback
 * registered in Start reports hits. Hitting the ghost pauses both, blinks the text, then lets them
 * go on with the ghost faster and no longer collidable. The results passed to Init go to the
 * results popup after the 4.5 s plus 0.5 s show/hide sequence, or at once on a mouse press.
 */
using System.Collections;
using UnityEngine;

public class LevelCompletedTextGUI : GUIPopup {
  public GameObject go_anim_comps;
  public SpriteText lbl_text;
  public SpriteText lbl_tap_anywhere;
  public Transform dratanex;
  public Transform ghost;
  public PackedSprite tiled1;
  public PackedSprite tiled2;
  public PackedSprite anim_bgr;

  /// <summary>
  /// State of each path state machine in FixedUpdate: 0 sets the first velocity, 1 to 4 wait for a
  /// waypoint, and 5 has no case, so the last velocity is kept.
  /// </summary>
  private int dratanexState = 0;
  private int ghostState = 0;
  /// <summary>
  /// Once set, every later ghost turn uses GHOST_SPEED_DEAD.
  /// </summary>
  private bool isGhostDead = false;
  /// <summary>
  /// Speeds are in units per second and are applied as rigidbody velocity. Start replaces
  /// DRATANEX_SPEED with a random value from 450 to 510.
  /// </summary>
  private float DRATANEX_SPEED = 475f;
  private float GHOST_SPEED = 360f;
  private float GHOST_SPEED_DEAD = 490f;
  Results _results;


  public void Init(Results results)
  {
    _results = results;
    InitLabels();
    StartCoroutine(PlayShowAnim());

    tiled1.SetUVs(new Rect(0f,0f,1f,1f));
    tiled2.SetUVs(new Rect(0f,0f,1f,1f));

    SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_LevelCompleted, 1);
  }

   private void Start()
  {
    dratanex.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
    ghost.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
    // Dratanex starts 300 units further left but is faster, so it catches up. At 475 against 360,
    // the gap closes at 115 units per second, about 2.6 s.
    dratanex.position = new Vector3(-GfxSettings.Instance().GetScreenWidth()/2f-300f, dratanex.position.y, dratanex.position.z);
    ghost.position = new Vector3(-GfxSettings.Instance().GetScreenWidth()/2f, ghost.position.y, ghost.position.z);
    lbl_text.renderer.enabled = false;

    DRATANEX_SPEED = UnityEngine.Random.Range(450f, 510f);

  }


  IEnumerator PlayShowAnim()
  {
    go_anim_comps.animation.Play("ShowAnimTop");

    yield return new WaitForSeconds(4.5f);

    // Checked again because the Unity object can be destroyed while the coroutine waits.
    if(go_anim_comps != null && go_anim_comps.animation != null) {
      go_anim_comps.animation.Play("HideAnimBottom");
      yield return new WaitForSeconds(0.5f);

      CGame.popupLayer.CloseLevelCompletedTextGUI();
      CGame.popupLayer.ShowLevelCompletedGUI(_results);
    }
  }


  private void InitLabels()
  {
    lbl_text.SetText(Localization.Localize("LEVELCOMPLETED_completed_text"));
    lbl_tap_anywhere.SetText(Localization.Localize("LEVELCOMPLETED_tap_anywhere"));
  }

  float bgr_anim_val = 0f;

  protected override void Update()
  {
    base.Update();

    // Grows by 2 per second, and only its fractional part is used, so the texture scrolls sideways
    // and wraps every 0.5 s.
    bgr_anim_val += Time.deltaTime*2f;
    if(bgr_anim_val > 1f)
    {
      anim_bgr.renderer.material.mainTextureOffset = new Vector2(bgr_anim_val%1f, 0f);
    }
    else
    {
      anim_bgr.renderer.material.mainTextureOffset = new Vector2(bgr_anim_val%1f, 0f);
    }

    // A press skips the timed sequence and goes straight to the results popup.
    if(Input.GetMouseButtonDown(0))
    {
      SoundManager.PlayButtonTapSound();
      CGame.popupLayer.CloseLevelCompletedTextGUI();
      CGame.popupLayer.ShowLevelCompletedGUI(_results);
    }


  }

  private void FixedUpdate()
  {
    // DRATANEX
    if(dratanex != null)
    {
      switch (dratanexState)
      {
        case 0:
          // Turns happen when x passes -280, y drops below 0, x passes 270 and y drops below -90.
          // Each turn snaps the position onto the waypoint line so physics-step overshoot does not
          // build up, and rotates the sprite to -90 (down) or 0 (right).
          dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
          dratanexState = 1;
          break;

        case 1:
          if(dratanex.position.x > -280f)
          {
            dratanex.transform.position = new Vector3(-280f, dratanex.transform.position.y, dratanex.transform.position.z);
            dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
            dratanex.transform.rotation = Quaternion.Euler(0f,0f,-90f);
            dratanexState = 2;
          }
          break;

        case 2:
          if(dratanex.position.y < 0f)
          {
            dratanex.transform.position = new Vector3(dratanex.transform.position.x, 0f, dratanex.transform.position.z);
            dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
            dratanex.transform.rotation = Quaternion.Euler(0f,0f,0f);
            dratanexState = 3;
          }
          break;

        case 3:
          if(dratanex.position.x > 270f)
          {
            dratanex.transform.position = new Vector3(270f, dratanex.transform.position.y, dratanex.transform.position.z);
            dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
            dratanex.transform.rotation = Quaternion.Euler(0f,0f,-90f);
            dratanexState = 4;
          }
          break;

        case 4:
          if(dratanex.position.y < -90f)
          {
            dratanex.transform.position = new Vector3(dratanex.transform.position.x, -90f, dratanex.transform.position.z);
            dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
            dratanex.transform.rotation = Quaternion.Euler(0f,0f,0f);
            dratanexState = 5;
          }
          break;
      }
    }

    // GHOST
    if(ghost != null)
    {
      switch (ghostState)
      {
        case 0:
          // The ghost uses the same waypoints without snapping or rotating. It picks its speed at
          // each turn from isGhostDead.
          ghost.rigidbody.velocity = Vector3.right * ((isGhostDead)? GHOST_SPEED_DEAD : GHOST_SPEED);
          ghostState = 1;
          break;

        case 1:
          if(ghost.position.x > -280f)
          {
            ghost.rigidbody.velocity = Vector3.down * ((isGhostDead)? GHOST_SPEED_DEAD : GHOST_SPEED);
            ghostState = 2;
          }
          break;

        case 2:
          if(ghost.position.y < 0f)
          {
            ghost.rigidbody.velocity = Vector3.right * ((isGhostDead)? GHOST_SPEED_DEAD : GHOST_SPEED);
            ghostState = 3;
          }
          break;

        case 3:
          if(ghost.position.x > 270f)
          {
            ghost.rigidbody.velocity = Vector3.down * ((isGhostDead)? GHOST_SPEED_DEAD : GHOST_SPEED);
            ghostState = 4;
          }
          break;

        case 4:
          if(ghost.position.y < -90f)
          {
            ghost.rigidbody.velocity = Vector3.right * ((isGhostDead)? GHOST_SPEED_DEAD : GHOST_SPEED);
            ghostState = 5;
          }
          break;
      }
    }

  }


  void OnSceneCollide(GameObject g1, GameObject g2)
  {
    // Only hits with dratanex as g1 and a typed object as g2 have an effect.
    if(g2.GetComponent<LevelCompletedTextGUI_ch>() == null) return;

    LevelCompletedTextGUI_ch.eType t1 = g1.GetComponent<LevelCompletedTextGUI_ch>().type;
    LevelCompletedTextGUI_ch.eType t2 = g2.GetComponent<LevelCompletedTextGUI_ch>().type;

    if(t1 == LevelCompletedTextGUI_ch.eType.dratanex)
    {
      if(t2 == LevelCompletedTextGUI_ch.eType.ghost)
      {
        StartCoroutine(OnGhostEaten());
      }
      if(t2 == LevelCompletedTextGUI_ch.eType.pellet)
      {
        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPellet, 1, true);
        Destroy(g2);
      }
    }
  }

  IEnumerator OnGhostEaten()
  {
    // Saved so the chase resumes in the same directions after the blink.
    Vector3 vel = dratanex.rigidbody.velocity;
    Vector3 vel2 = ghost.rigidbody.velocity;

    dratanex.rigidbody.velocity = Vector3.zero;
    ghost.rigidbody.velocity = Vector3.zero;

    SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatGhost, 1);

    // Five toggles 0.1 s apart, ending with the text visible.
    lbl_text.renderer.enabled = true;
    yield return new WaitForSeconds(0.1f);
    lbl_text.renderer.enabled = false;
    yield return new WaitForSeconds(0.1f);
    lbl_text.renderer.enabled = true;
    yield return new WaitForSeconds(0.1f);
    lbl_text.renderer.enabled = false;
    yield return new WaitForSeconds(0.1f);
    lbl_text.renderer.enabled = true;
    yield return new WaitForSeconds(0.1f);

    // The ghost collider is switched off so it reports no further hits.
    ghost.GetComponent<LevelCompletedTextGUI_ch>().collider.enabled = false;
    ghost.GetComponent<PackedSprite>().SetState(8);
    isGhostDead = true;

    dratanex.rigidbody.velocity = vel;
    // The ghost speeds up by half, for example from 360 to 540. Later turns use GHOST_SPEED_DEAD.
    ghost.rigidbody.velocity = vel2*1.5f;
  }
}
