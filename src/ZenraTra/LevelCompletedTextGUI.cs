/*
 * Plays the level-completed scene and then hands off to the completed popup. Init stores the
 * results and starts PlayShowAnim, which after 4.5 s plays the hide animation and swaps the
 * popups; a tap in Update does the same swap at once. FixedUpdate steers dratanex and the ghost
 * through their corner states, while the LevelCompletedTextGUI_ch components on both report
 * trigger contacts to OnSceneCollide. When dratanex hits the ghost, OnGhostEaten pauses both,
 * blinks the text and sets isGhostDead, which switches the ghost's later turns to the faster
 * speed.
 */
using UnityEngine;
using System;
using System.Collections;

namespace ZenraTra
{
    /// <summary>
    /// Win scene: dratanex chases a ghost along a fixed path, eats it, and the ghost runs back faster
    /// until a tap or the timer opens the level-completed popup.
    /// </summary>
    public class LevelCompletedTextGUI : GUIPopup
    {
        public GameObject go_anim_comps;
        public SpriteText lbl_text;
        public SpriteText lbl_tap_anywhere;
        public Transform dratanex;
        public Transform ghost;
        public PackedSprite anim_bgr;
        
        /// <summary>
        /// Corner states 0 to 5 for each actor. State 5 has no case, so the last velocity simply
        /// carries on.
        /// </summary>
        int dratanexState = 0;
        int ghostState = 0;
        /// <summary>
        /// Set by OnGhostEaten; from then on FixedUpdate uses GHOST_SPEED_DEAD for every turn the
        /// ghost makes.
        /// </summary>
        bool isGhostDead = false;

        /// <summary>
        /// Overwritten in Start with a random value from 450 to 510, so 475 only holds until then.
        /// </summary>
        float DRATANEX_SPEED = 475f;
        float GHOST_SPEED = 360f;
        float GHOST_SPEED_DEAD = 490f;

        /// <summary>
        /// Kept for the popup that replaces this one, whether the timer or a tap opens it.
        /// </summary>
        Results _results;

        float bgr_anim_val = 0f;

        /// <summary>
        /// Sets _results before anything can pass it on, then starts the 4.5 s show sequence and
        /// the completed sound.
        /// </summary>
        public void Init(Results results)
        {
            _results = results;
            InitLabels();
            StartCoroutine(PlayShowAnim());
            SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_LevelCompleted, 1);
        }

        /// <summary>
        /// Dratanex starts 300 units further left than the ghost, so it has to catch up from behind;
        /// the random speed changes where along the path that happens.
        /// </summary>
        void Start()
        {
            dratanex.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
            ghost.GetComponent<LevelCompletedTextGUI_ch>().SetAction(OnSceneCollide);
            // With a screen width of 960, the ghost starts at x = -480 and dratanex at x = -780.
            dratanex.position = new Vector3(-(GfxSettings.Instance().GetScreenWidth()/2f) - 300, dratanex.position.y, dratanex.position.z);
            ghost.position = new Vector3(-(GfxSettings.Instance().GetScreenWidth() / 2f), ghost.position.y, ghost.position.z);
            // The text stays hidden until OnGhostEaten blinks it.
            lbl_text.renderer.enabled = false;
            DRATANEX_SPEED = UnityEngine.Random.Range(450f, 510f);
        }

        IEnumerator PlayShowAnim()
        {
            go_anim_comps.animation.Play("ShowAnimTop");
            yield return new WaitForSeconds(4.5f);
            
            // Runs the hide step only if the animated object and its Animation still exist after
            // the wait.
            if (go_anim_comps != null && go_anim_comps.animation != null)
            {
                go_anim_comps.animation.Play("HideAnimBottom");
                yield return new WaitForSeconds(0.5f);

                CGame.popupLayer.CloseLevelCompletedTextGUI();

                CGame.popupLayer.ShowLevelCompletedGUI(_results);
            }
        }

        void InitLabels()
        {
            lbl_text.SetText(Localization.Localize("LEVELCOMPLETED_completed_text"));
            lbl_tap_anywhere.SetText(Localization.Localize("LEVELCOMPLETED_tap_anywhere"));
        }

        protected override void Update()
        {
            base.Update();
            // The offset grows by 2 per second and % 1 keeps it in 0..1, so the background texture
            // scrolls through two full repeats each second. For example, at 1.3 s the offset is
            // 2.6 % 1 = 0.6.
            bgr_anim_val += Time.deltaTime * 2f;
            anim_bgr.renderer.material.mainTextureOffset = new Vector2(bgr_anim_val % 1f, 0f);
            // Any press skips the remaining wait and goes straight to the completed popup.
            if (Input.GetMouseButtonDown(0))
            {
                SoundManager.PlayButtonTapSound();
                CGame.popupLayer.CloseLevelCompletedTextGUI();
                CGame.popupLayer.ShowLevelCompletedGUI(_results);
            }
        }

        /// <summary>
        /// Path state machine: 0 starts moving right, then right/down turns at x = -280, y = 0, x =
        /// 270 and y = -90, ending in state 5 moving right. Dratanex is snapped onto each corner so
        /// its turns are exact; the ghost is not snapped.
        /// </summary>
        void FixedUpdate()
        {
            if (dratanex != null)
            {
                switch (dratanexState)
                {
                    case 0:
                        {
                            dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                            dratanexState = 1;
                        }break;
                    case 1:
                        {
                            // The check runs once per physics step, so dratanex passes the corner
                            // by up to one step's travel before it is snapped back. At 480 per
                            // second and a 0.02 s step, that is up to 9.6 units.
                            if (dratanex.position.x > -280)
                            {
                                dratanex.transform.position = new Vector3(-280, dratanex.transform.position.y, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
                                // The -90 degree z rotation makes the dratanex sprite face downward
                                // while it moves down.
                                dratanex.transform.rotation = Quaternion.Euler(0, 0, -90);
                                dratanexState = 2;
                            }
                        }break;
                    case 2:
                        {
                            if (dratanex.position.y < 0f)
                            {
                                dratanex.transform.position = new Vector3(dratanex.transform.position.x, 0f, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                                dratanex.transform.rotation = Quaternion.Euler(0, 0, 0f);
                                dratanexState = 3;
                            }
                        }break;
                    case 3:
                        {
                            if (dratanex.position.x > 270f)
                            {
                                dratanex.transform.position = new Vector3(270f, dratanex.transform.position.y, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.down * DRATANEX_SPEED;
                                dratanex.transform.rotation = Quaternion.Euler(0, 0, -90);
                                dratanexState = 4;
                            }
                        }break;
                    case 4:
                        {
                            if (dratanex.position.y < -90f)
                            {
                                dratanex.transform.position = new Vector3(dratanex.transform.position.x, -90f, dratanex.transform.position.z);
                                dratanex.rigidbody.velocity = Vector3.right * DRATANEX_SPEED;
                                dratanex.transform.rotation = Quaternion.Euler(0, 0, 0f);
                                dratanexState = 5;
                            }
                        } break;
                }
            }

            if (ghost != null)
            {
                switch (ghostState)
                {
                    case 0:
                        {
                            // Speed is read only when a state sets a new velocity. Between turns
                            // the ghost keeps whatever velocity it has, including the 1.5x one
                            // that OnGhostEaten gives it.
                            ghost.rigidbody.velocity = Vector3.right * (isGhostDead ? GHOST_SPEED_DEAD : GHOST_SPEED);
                            ghostState = 1;
                        }break;
                    case 1:
                        {
                            if (ghost.position.x > -280)
                            {
                                ghost.rigidbody.velocity = Vector3.down * (isGhostDead ? GHOST_SPEED_DEAD : GHOST_SPEED);
                                ghostState = 2;
                            }
                        } break;
                    case 2:
                        {
                            if (ghost.position.y < 0f)
                            {
                                ghost.rigidbody.velocity = Vector3.right * (isGhostDead ? GHOST_SPEED_DEAD : GHOST_SPEED);
                                ghostState = 3;
                            }
                        } break;
                    case 3:
                        {
                            if (ghost.position.x > 270f)
                            {
                                ghost.rigidbody.velocity = Vector3.down * (isGhostDead ? GHOST_SPEED_DEAD : GHOST_SPEED);
                                ghostState = 4;
                            }
                        } break;
                    case 4:
                        {
                            if (ghost.position.y < -90f)
                            {
                                ghost.rigidbody.velocity = Vector3.right * (isGhostDead ? GHOST_SPEED_DEAD : GHOST_SPEED);
                                ghostState = 5;
                            }
                        } break;
                }
            }
        }

        /// <summary>
        /// Only collisions reported from the dratanex side act; the ghost's own callback for the same
        /// contact falls through, so one hit is handled once.
        /// </summary>
        void OnSceneCollide(GameObject self, GameObject other)
        {
            // Contacts with colliders that have no LevelCompletedTextGUI_ch are ignored, so other
            // scene objects cannot start the eat sequence.
            if (other.GetComponent<LevelCompletedTextGUI_ch>() == null)
            {
                return;
            }

            var type1 = self.GetComponent<LevelCompletedTextGUI_ch>().type;
            var type2 = other.GetComponent<LevelCompletedTextGUI_ch>().type;
            if (type1 == LevelCompletedTextGUI_ch.eType.dratanex)
            {
                if (type2 == LevelCompletedTextGUI_ch.eType.ghost)
                {
                    StartCoroutine(OnGhostEaten());
                }

                // Destroying the pellet removes its collider, so each pellet is eaten once.
                if (type2 == LevelCompletedTextGUI_ch.eType.pellet)
                {
                    SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPellet, 1, true);

                    Destroy(other);
                }
            }
        }

        IEnumerator OnGhostEaten()
        {
            // Velocities are saved so both actors resume in their exact directions after the
            // pause.
            Vector3 vel = dratanex.rigidbody.velocity;
            Vector3 vel2 = ghost.rigidbody.velocity;
            dratanex.rigidbody.velocity = Vector3.zero;
            ghost.rigidbody.velocity = Vector3.zero;
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatGhost, 1);
            // Five 0.1 s steps blink the text on, off, on, off, on, leaving it visible.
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

            // Turning off the ghost's collider stops any further trigger with dratanex, so the eat
            // sequence cannot start again.
            ghost.GetComponent<LevelCompletedTextGUI_ch>().collider.enabled = false;
            ghost.GetComponent<PackedSprite>().SetState(8);
            isGhostDead = true;
            dratanex.rigidbody.velocity = vel;
            // The ghost resumes at 1.5x its saved velocity, so 360 to the right becomes 540. Its
            // next corner resets the speed to GHOST_SPEED_DEAD, 490.
            ghost.rigidbody.velocity = vel2 * 1.5f;
        }
    }
}

/// <summary>
/// Trigger relay placed on dratanex, the ghost and the pellets. type tells OnSceneCollide which
/// actor this is, and each trigger entry is passed to the callback as (this object, other object).
/// Both the completed and the failed scenes use it.
/// </summary>
public class LevelCompletedTextGUI_ch : MonoBehaviour
{
    public enum eType
    {
        ghost,
        dratanex,
        pellet
    }

    public eType type;

    Action<GameObject, GameObject> onAction;

    public void SetAction(Action<GameObject, GameObject> _onAction)
    {
        onAction = _onAction;
    }

    /// <summary>
    /// Trigger entries are ignored until SetAction has supplied a callback.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (onAction != null)
        {
            onAction(gameObject, col.gameObject);
        }
    }
}
