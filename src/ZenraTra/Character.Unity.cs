/*
 * Drives one player-side character in a physics puzzle level: it falls under the global gravity,
 * reacts to whatever it touches, and reports outcomes to the game mode through the public Action
 * callbacks. Unity collision and trigger messages resolve the touched LevelElement and funnel it
 * into OnCollision, which dispatches by element type to eating, dying, teleporting, escaping,
 * shield, dizziness and explosion logic, most of which run as coroutines. Per-frame work is split
 * three ways: Update calls OnUpdate for tap and magnet input, FixedUpdate calls OnFixedUpdate for
 * gravity, drag and the scripted escape path, and LateUpdate calls RotateUpdate to orient the
 * sprite. The flags startEscape, isTeleporting, isDizzy, isColliding and live are shared between
 * these paths and gate one another. Init must run before play, and EscapeEffect only finishes once
 * OnFixedUpdate has advanced escapeTime to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
/// <summary>
/// Pooka and Painter derive from this class, so several methods test the runtime type and drive
/// their extra sprite layers.
/// </summary>
public class Character : LevelElement
{
    /// <summary>
    /// Sprite states: the PackedSprite state indexes.
    /// </summary>
    public enum eState
    {
        normal,
        death
    }

    /// <summary>
    /// Cleared by Die, which returns early once it is false, so OnDie fires at most once unless
    /// SetLive(true) restores it; AnimationPump also checks it before replaying the idle animation.
    /// </summary>
    private bool live = true;
    //---------------------------------------

    public Action<LevelElement> OnEatPacDot;
    /// <summary>
    /// OnEscape, OnDie and OnBlokkaChange receive this character itself, while the eat, pickup and
    /// hit callbacks receive the element that was touched.
    /// </summary>
    public Action<LevelElement> OnEscape;
    public Action<LevelElement> OnDie;
    public Action<LevelElement> OnEatGhost;
    public Action<LevelElement> OnKeyPickup;
    public Action<LevelElement> OnBlokkaChange;
    public Action<LevelElement> OnDrakoBulletHit;
    public Action<LevelElement> onEatFruitOrange;
    public Action<LevelElement> onEatFruitBanana;
    public Action<LevelElement> onMissionTaskKey;

    /// <summary>
    /// Each wall contact of the Pooka type takes one point off in PookaCollide, and
    /// PookaCollideReplay adds it back; starting from 10, the tenth wall hit brings it to 0 and
    /// starts Explode.
    /// </summary>
    protected int	pookaLife = 10;
    /// <summary>
    /// Three blocks: ghosts nearer than this are deactivated by Explode, blockad damage falls to
    /// zero at this distance, and moving elements are pushed within five times this radius.
    /// </summary>
    private float	explodeRadius = Level.blockSize * 3;
    private float	explodeForce = 10000000;

    private const float		MAGNET_RADIUS		= 3;
    /// <summary>
    /// Force applied toward the character, on each Update, to every active yellow dot within about
    /// three blocks when the type is Magnet.
    /// </summary>
    private const float		MAGNET_STRENGTH		= 2800;
    /// <summary>
    /// Uniform scale the Fat type gains per eaten dot, capped at MAX_MUNCH_SCALE; starting from 1.0
    /// the scale is 1.0007 after one dot and about 1.07 after a hundred.
    /// </summary>
    private const float		MUNCH_INCREMENT		= 0.0007f;
    private const float		MAX_MUNCH_SCALE		= 1000.03f;
    /// <summary>
    /// Seconds a shield lasts after ActivateShield.
    /// </summary>
    private const float		SHIELD_ACTIVE_TIME	= 5.0f;
    /// <summary>
    /// Absolute Time.time at which the shield ends; Die does nothing while this lies in the future.
    /// </summary>
    private float			shieldActiveTime	= 0;


    //---------------------------------------

    public PackedSprite ps_dizzy_stars;
    /// <summary>
    /// Shown while the shield runs; RotateUpdate copies the sprite's local rotation onto it.
    /// </summary>
    public PackedSprite ps_shield;
    public PackedSprite ps_pelletPickup;
    public PackedSprite ps_teleportEffect;
    public PackedSprite ps_teleportFlare;
    /// <summary>
    /// Played once by FadeInAnim and destroyed three seconds later.
    /// </summary>
    public ParticleSystem spawnParticle;
    /// <summary>
    /// Destroyed in fully dark levels and hidden during a power-pellet charge.
    /// </summary>
    public Renderer glow;

    //---------------------------------------

    AudioSource			audio_magnet;
    /// <summary>
    /// Looping shield sound, parented to the character so it follows it, and destroyed when
    /// ActivateShieldCo sees the shield expire.
    /// </summary>
    AudioSource			audio_shield;

    /// <summary>
    /// Real-time stamp of the last fade-in sound; as an instance field it only spaces repeated
    /// plays from this same character.
    /// </summary>
    private float		lastTime			= 0;
    /// <summary>
    /// Real-time stamp of the last Fat growth sound, so eating many dots in quick succession plays
    /// it at most once every 0.1 s.
    /// </summary>
    private float		lastPacDotEatTime	= 0;

    /// <summary>
    /// Colliders currently in contact, added in OnCollisionEnter and removed in OnCollisionExit;
    /// the Fat growth check raycasts toward each of them.
    /// </summary>
    private List<Collider> enteredColliders = new List<Collider>();

    /// <summary>
    /// Stops Explode from starting twice; ExplodeReplay clears it again.
    /// </summary>
    private bool startExplode = false;

    //---------------------------------------

    [HideInInspector]
    public float minDrag = 2;
    /// <summary>
    /// OnFixedUpdate interpolates drag between minDrag and maxDrag by the angle between velocity
    /// and gravity; touch controls widen the range to 2..9 in Init.
    /// </summary>
    [HideInInspector]
    public float maxDrag = 5;
    /// <summary>
    /// Scales every drag value that OnFixedUpdate interpolates.
    /// </summary>
    public float dragMultiplier = 1;
    /// <summary>
    /// Angle threshold for the drag helper: non-touch controls brake above it, touch controls brake
    /// below it.
    /// </summary>
    public float minHelperAngle = 20;
    /// <summary>
    /// Each Fat growth lowers this by 10, down to a floor of 300.
    /// </summary>
    public float maxSpeed = 500;

    //---------------------------------------

    public override void Init()
    {
        // Slow or low-quality devices switch the rigidbody to discrete collision detection.
        if (!RetinaLoader.IsFastDevice || !RetinaLoader.HighQuality)
        {
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        }

        // The three touch schemes get a wider drag range than the default 2..5, and OnFixedUpdate
        // uses a different drag rule for them.
        if (UserSaveData.Control == UserSaveData.eControl.touch ||
            UserSaveData.Control == UserSaveData.eControl.touch_d ||
            UserSaveData.Control == UserSaveData.eControl.touch_j)
        {
            minDrag = 2;
            maxDrag = 9;
        }

        // In fully dark levels the glow object is removed; Unity's overloaded null check then
        // makes the later glow != null tests in PowerPelletCharge false.
        if (CGame.gameMode != null && CGame.gameMode.Level != null
            && CGame.gameMode.Level.isFullDark != 0)
        {
            Destroy(glow.gameObject);
        }

        if (ps_dizzy_stars != null)
            ps_dizzy_stars.gameObject.SetActive(false);

        if (ps_shield != null)
            ps_shield.gameObject.SetActive(false);

        // Pooka and Painter run their own init instead of base.Init, and Pooka also starts its
        // Flashing coroutine; every other type calls base.Init.
        if (this is Pooka)
        {
            Pooka __pooka = this as Pooka;
            __pooka.InitPooka();
            StartCoroutine(__pooka.Flashing());
        }
        else if (this is Painter)
        {
            Painter __painter = this as Painter;
            __painter.InitPainter();
        }
        else
        {
            base.Init();
        }

        // Each character type is mapped to a parameter name for InitCharacterParams; types not
        // listed skip the call.
        switch (type)
        {
            case eElementType.Character_Friend_DrataNex:
                InitCharacterParams("Pac-Man");
                break;
            case eElementType.Character_Friend_Ordinary:
                InitCharacterParams("Pac-People");
                break;
            case eElementType.Character_Friend_Fat:
                InitCharacterParams("Eat-A-Lot's");
                break;
            case eElementType.Character_Friend_GlowMan:
                InitCharacterParams("Glow-Man");
                break;
            case eElementType.Character_Friend_Magnet:
                InitCharacterParams("I-Man");
                break;
            case eElementType.Character_Friend_PetitPac:
                InitCharacterParams("Petit-Pac");
                break;
            case eElementType.Character_Friend_Strong:
                InitCharacterParams("Hulkie");
                break;
            case eElementType.Character_Friend_Pooka:
                InitCharacterParams("Pooka");
                break;
            case eElementType.Character_Friend_Blokka:
                InitCharacterParams("Blokka");
                break;
            case eElementType.Character_Friend_Painter:
                InitCharacterParams("Painter");
                break;
            case eElementType.Charecter_Friend_Rubber:
                InitCharacterParams("Rubber");
                break;
            case eElementType.Character_Friend_Ghost:
                InitCharacterParams("Ghost");
                break;
            case eElementType.Character_Enemy_Drako:
                InitCharacterParams("Fygar");
                break;
            case eElementType.Character_Enemy_NeanderPac:
                InitCharacterParams("Neander-Pac");
                break;
        }

        // Outside the level editor the sprite starts at zero scale, so it stays invisible until
        // its scale is set again.
        if (LevelEditorLogic.instance == null)
            sprite.transform.localScale = Vector3.zero;

        // The friendly ghost is drawn at half alpha, keeping its RGB.
        if (type == eElementType.Character_Friend_Ghost)
        {
            sprite.renderer.material.SetColor(ShaderID._Color,
                new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.5f));
        }

        // AnimationPump restarts itself after every cycle, so starting it here once keeps idle
        // animations running for the object's lifetime.
        StartCoroutine(AnimationPump());
    }

    //---------------------------------------

    bool startEscape = false;
    Vector3 dir;
    float escapeTime = 0;
    Vector3 startPoint;
    Vector3 doorPos;
    Vector3 startDir;

    bool isTeleporting = false;

    public bool isDizzy = false;
    float dizzyDuration;

    //-------------------------------------

    private void Update()
    {
        // While paused or outside the in-progress state, no per-frame logic runs.
        if (paused)
            return;

        if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
            OnUpdate();
    }

    //-------------------------------------

    private void FixedUpdate()
    {
        if (paused)
            return;

        // Replays also skip OnFixedUpdate, so gravity, drag and the escape motion are not applied
        // during a replay.
        if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress && !isReplaying)
            OnFixedUpdate();
    }

    #region Anim

    public Animation spriteAnim;

    /// <summary>
    /// Plays the spawn particle, the fade-in animation and a sound, staggered by horizontal screen
    /// position.
    /// </summary>
    public IEnumerator FadeInAnim()
    {
        Vector3 scrPos = CGame.Instance.GameCamera.WorldToScreenPoint(transform.position);
        // After dividing by the screen width, x is normalised to 0..1, so the delay is 1.8 s times
        // that: a character at the left edge appears at once, one in the middle after 0.9 s, one
        // at the right edge after 1.8 s.
        scrPos.x /= Screen.width;

        yield return new WaitForSeconds(1.8f * scrPos.x);

        spawnParticle.Play();
        Destroy(spawnParticle.gameObject, 3);

        spriteAnim.Play("pacharacter_fade_in");

        if (Mathf.Abs(Time.realtimeSinceStartup - lastTime) >= 0.1f)
        {
            lastTime = Time.realtimeSinceStartup;
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ShowDrataNex);
        }

        // Waits for the clip to finish, then reapplies the ghost's half alpha so it ends
        // translucent.
        yield return new WaitForSeconds(spriteAnim.clip.length);

        if (type == eElementType.Character_Friend_Ghost)
        {
            sprite.renderer.material.SetColor(ShaderID._Color,
                new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.5f));
        }
    }

    #endregion

    //-------------------------------------

    public override void SetEditorMode()
    {
        // In the editor the body is frozen and its colliders are removed, so placed characters
        // neither simulate nor collide.
        rigidbody.isKinematic = true;
        Destroy(colliderContainer.gameObject);
    }

    //-------------------------------------

    public override bool AllowOnSameTile(eElementType eType)
    {
        // Compares concrete classes through the stored prototype for eType: two plain Character
        // instances, or two Pookas, may not share a tile, while a Pooka and a Painter may.
        System.Type TType = Storage.Instance.GetLevelElementByType(eType).GetType();
        if (TType == GetType()) return false;
        return true;
    }

    //-------------------------------------

    public bool IsLive()
    {
        return live;
    }

    //-------------------------------------

    public void SetLive(bool b)
    {
        live = b;
    }

    //-------------------------------------

    private void InitCharacterParams(string name)
    {

    }

    //-------------------------------------

    private void EatPacDot(LevelElement pacdot)
    {
        // The pellet pickup flash plays for every character type.
        if (ps_pelletPickup != null)
        {
            ps_pelletPickup.renderer.enabled = true;
            ps_pelletPickup.PlayAnim(0);
        }

        // The Fat type only grows if it has room: a ray is cast on layer 16 from the body collider
        // toward each touching collider, and if the hit lies closer than the body's world radius
        // less a twentieth of a block, growing would push into that surface. With a collider
        // radius of 0.5 and both scales at 1, the limit is 0.45 blocks.
        if (type == eElementType.Character_Friend_Fat)
        {
            bool __valid = true;
            SphereCollider __coll = (SphereCollider)colliderContainer.transform.GetChild(0).collider;
            foreach (Collider c in enteredColliders)
            {
                RaycastHit __hit;
                Physics.Raycast(__coll.transform.position, c.transform.position - __coll.transform.position, out __hit, float.MaxValue, 1 << 16);
                if (Vector3.Distance(__hit.point, __coll.transform.position) < (__coll.radius * transform.localScale.x * colliderContainer.transform.localScale.x) * Level.blockSize - Level.blockSize / 20)
                {
                    __valid = false;
                    break;
                }
            }

            if (__valid)
            {
                Vector3 __scale = transform.localScale;

                // Only the x scale is read and grown, then applied to all three axes, so the body
                // stays uniformly scaled.
                __scale.x = __scale.x + MUNCH_INCREMENT;

                __scale.x = Mathf.Min(__scale.x, MAX_MUNCH_SCALE);

                // The sprite's world z is saved and restored so that rescaling the parent does not
                // change the sprite's draw depth.
                float __z = sprite.transform.position.z;
                transform.localScale = Vector3.one * __scale.x;
                Vector3 __pos = sprite.transform.position;
                __pos.z = __z;
                sprite.transform.position = __pos;

                // From the default 500, twenty growths bring maxSpeed to the 300 floor.
                maxSpeed = Mathf.Max(maxSpeed - 10, 300);

                if (Mathf.Abs(Time.realtimeSinceStartup - lastPacDotEatTime) >= 0.1f)
                {
                    lastPacDotEatTime = Time.realtimeSinceStartup;
                    SoundManager.Instance.Play(SoundManager.eSoundClip.Game_FatPacIncrease);
                }
            }
        }

        // A game-wide eaten count of 0 marks this as the first dot, so this type is recorded and
        // the first-pellet mission is reported; the count is raised by the OnEatPacDot handler,
        // which fires later at the end of PickupPacDot.
        if (CGame.gameMode.GetEatenPacDot() == 0)
        {
            LevelMission.firstPacDotEatenWith = this.type;
            CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatFirstPelletWithPacType, this.transform.position);
        }

        // Per-type tally in a static dictionary; the first dot eaten by a type adds its entry with
        // 1.
        if (LevelMission.pacDotsEatenWith.ContainsKey(this.type))
        {
            LevelMission.pacDotsEatenWith[this.type]++;
        }
        else
        {
            LevelMission.pacDotsEatenWith.Add(this.type, 1);
        }

        // State index 1 is played on the body and, for Pooka and Painter, on their extra sprite
        // layers so they stay in step.
        sprite.PlayAnim(1);

        if (this is Pooka)
        {
            Pooka __pooka = this as Pooka;

            foreach (PackedSprite ps in __pooka.no_lights)
            {
                ps.PlayAnim(1);
            }
            foreach (PackedSprite ps in __pooka.lights)
            {
                ps.PlayAnim(1);
            }
        }

        if (this is Painter)
        {
            Painter __painter = this as Painter;

            foreach (PackedSprite ps in __painter.sprites)
            {
                ps.PlayAnim(1);
            }
        }

        // The callback that tells the game about the dot is raised only after the dot has visibly
        // flown into the character.
        StartCoroutine(PickupPacDot((PacDot)pacdot));
    }

    //------------------------------------------

    IEnumerator PickupPacDot(PacDot pacdot)
    {
        // The dot is made kinematic so physics does not fight the manual movement below.
        if (pacdot.rigidbody != null)
            pacdot.rigidbody.isKinematic = true;

        float t = 0;
        Vector3 dotStart = pacdot.transform.position;
        while (t < 1)
        {
            // The lerp target is the character's current position, so the dot follows a moving
            // character.
            pacdot.transform.position = Vector3.Lerp(dotStart, transform.position, t);

            // Progress per second is 5 plus speed / 200: at rest the flight takes 0.2 s, at speed
            // 400 it takes 1 / 7, about 0.14 s.
            t += (rigidbody.velocity.magnitude / 200 + 5) * Time.deltaTime;
            yield return 0;
        }

        // A power pellet spawns a short effect at z -150, parented to the character and destroyed
        // after 0.6 s.
        if (pacdot.type == eElementType.Power_Pellet)
        {
            GameObject ppe = Instantiate(Storage.Instance.powerPelletEffect) as GameObject;
            Vector3 ppePos = pacdot.transform.position;
            ppePos.z = -150;
            ppe.transform.position = ppePos;
            ppe.transform.parent = this.transform;
            Destroy(ppe.gameObject, 0.6f);
        }

        if (OnEatPacDot != null)
            OnEatPacDot(pacdot);
    }

    //-------------------------------------

    public void EnablePowerPelletCharge()
    {
        // The string form is used because StopCoroutine(string) only stops coroutines started by
        // name; a new pellet therefore restarts the timer at full length instead of running two
        // charges.
        StopCoroutine("PowerPelletCharge");
        StartCoroutine("PowerPelletCharge");
    }

    //-------------------------------------

    private IEnumerator PowerPelletCharge()
    {
        // The friendly ghost takes no charge, so its glow is never touched.
        if (type == eElementType.Character_Friend_Ghost)
            yield break;

        if (glow != null)
            glow.enabled = false;

        float time = Ghost.FLEE_STATE_TIME;
        // The countdown only runs while not paused and in progress, so pause time does not shorten
        // the charge.
        while (time > 0)
        {
            if (!paused && CGame.gameMode.State == GameMode.eState.inprogress)
                time -= Time.deltaTime;

            yield return 0;
        }

        if (glow != null)
            glow.enabled = true;
    }

    //-------------------------------------

    public void ActivateShield()
    {
        // The expiry is set to now plus five seconds, so calling this while a shield is active
        // extends it.
        shieldActiveTime = Time.time + SHIELD_ACTIVE_TIME;

        if (ps_shield != null)
            ps_shield.gameObject.SetActive(true);

        // Only one looping sound is created; re-activation keeps the existing source.
        if (audio_shield == null)
        {
            audio_shield = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Shield, 0, true);
            if (audio_shield != null)
                audio_shield.transform.parent = transform;
        }

        // Unity cannot start a coroutine on an inactive GameObject, hence the check before
        // starting the expiry watcher.
        if (gameObject.activeSelf)
            StartCoroutine(ActivateShieldCo());
    }

    //-------------------------------------

    private IEnumerator ActivateShieldCo()
    {
        while (true)
        {
            // The field is re-read each frame, so an extension from a later ActivateShield call is
            // honoured.
            if (shieldActiveTime <= Time.time)
            {
                if (ps_shield != null)
                    ps_shield.gameObject.SetActive(false);

                if (audio_shield != null)
                {
                    audio_shield.Stop();
                    GameObject.Destroy(audio_shield.gameObject);
                }

                yield break;
            }

            yield return 0;
        }
    }

    //-------------------------------------

    void Escape()
    {
        if (OnEscape != null)
            OnEscape(this);
    }

    //------------------------------------

    public void Die()
    {
        // A live shield or an earlier death makes this a no-op, so OnDie fires once per life.
        if (shieldActiveTime > Time.time || !live) return;
        live = false;

        if (OnDie != null)
            OnDie(this);
    }

    //------------------------------------

    private void EatFruitOrange(LevelElement fruit)
    {
        // Like the other eat handlers, this plays sprite state 1 and forwards the eaten element to
        // its callback.
        sprite.PlayAnim(1);

        if (onEatFruitOrange != null)
            onEatFruitOrange(fruit);
    }

    //-------------------------------------

    private void EatFruitBanana(LevelElement fruit)
    {
        sprite.PlayAnim(1);

        if (onEatFruitBanana != null)
            onEatFruitBanana(fruit);
    }

    //-------------------------------------

    private void EatMissionTaskKey(LevelElement missionTaskKey)
    {
        sprite.PlayAnim(1);

        if (onMissionTaskKey != null)
            onMissionTaskKey(missionTaskKey);
    }

    //-------------------------------------

    private void EatGhost(LevelElement ghost)
    {
        sprite.PlayAnim(1);

        if (OnEatGhost != null)
            OnEatGhost(ghost);
    }

    //-------------------------------------

    IEnumerator AnimationPump()
    {
        // Every 2 to 3 seconds the idle animation is played on the body if it is idle and alive,
        // and on each idle Pooka or Painter layer; a fresh copy of the coroutine is then started
        // instead of looping, and Unity stops it when the object is deactivated or destroyed.
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));
        if (!sprite.IsAnimating() && IsLive())
            sprite.PlayAnim(0);

        if (this is Pooka)
        {
            Pooka __pooka = this as Pooka;
            foreach (PackedSprite sp in __pooka.lights)
            {
                if (!sp.IsAnimating())
                    sp.PlayAnim(0);
            }

            foreach (PackedSprite sp in __pooka.no_lights)
            {
                if (!sp.IsAnimating())
                    sp.PlayAnim(0);
            }
        }

        if (this is Painter)
        {
            Painter __painter = this as Painter;
            foreach (PackedSprite sp in __painter.sprites)
            {
                if (!sp.IsAnimating())
                    sp.PlayAnim(0);
            }
        }

        StartCoroutine(AnimationPump());
    }

    //-------------------------------------

    public IEnumerator PlayDieAnim(Vector3 startPos, Vector3 endPos)
    {
        // Moves between the two points at 1.5 per second, about 0.67 s in all; Vector3.Slerp
        // interpolates direction and length about the world origin, so the path curves instead of
        // running straight.
        float t = 0;
        while (true)
        {

            if (t >= 1)
                t = 1;

            transform.position = Vector3.Slerp(startPos, endPos, t);

            t += Time.deltaTime * 1.5f;

            if (t >= 1)
                break;

            yield return new WaitForEndOfFrame();
        }
    }

    //-------------------------------------

    private void OnCollisionEnter(Collision col)
    {
        // Element colliders sit two levels below the element's root, so the LevelElement is looked
        // up on the grandparent of the hit collider.
        LevelElement __le = col.collider.transform.parent.parent.GetComponent<LevelElement>();

        // The contact is recorded before the teleport early return, so the Fat growth check also
        // sees teleport colliders.
        enteredColliders.Add(col.collider);

        if (__le is Teleport)
            return;

        if (__le != null)
            OnCollision(__le, col.relativeVelocity);
    }

    private void OnCollisionExit(Collision col)
    {
        enteredColliders.Remove(col.collider);
    }

    //-----------------------------------------

    bool isColliding = false;

    Vector3 _savedVelocity;
    Vector3 _savedAngularVelocity;

    private void OnCollisionStay(Collision col)
    {
        // OnFixedUpdate reads this to suspend the drag helper and then clears it; Unity sends
        // collision callbacks after the physics step that follows FixedUpdate, so the flag
        // reflects contacts from the previous step.
        isColliding = true;

        if (col.gameObject.layer == LayerMask.NameToLayer("MovingObject"))
        {
            MovingElement __me = col.gameObject.GetComponent<MovingElement>();

            if (__me != null)
            {
                Vector3 __velocity = rigidbody.velocity;
                Vector3 __normal = col.contacts[0].normal;

                // For a nearly axis-aligned contact normal, the matching velocity component is
                // turned to point along the normal, away from the moving surface: normal (1, 0)
                // and velocity x -120 give +120.
                if (Mathf.Abs(__normal.x) > 0.9f)
                {
                    __velocity.x = Mathf.Abs(__velocity.x) * __normal.x;
                }

                if (Mathf.Abs(__normal.y) > 0.9f)
                {
                    __velocity.y = Mathf.Abs(__velocity.y) * __normal.y;
                }

                if (!rigidbody.isKinematic)
                {
                    rigidbody.velocity = __velocity;
                }
            }
        }
    }

    //------------------------------------------

    private void OnTriggerEnter(Collider col)
    {
        // Triggers feed OnCollision with zero velocity, so a blockad reached through a trigger
        // takes no damage.
        LevelElement __le = col.transform.parent.parent.GetComponent<LevelElement>();

        if (__le == null)
            return;

        if (__le != null)
            OnCollision(__le, Vector3.zero);
    }

    private void OnTriggerStay(Collider col)
    {
        LevelElement __le = col.transform.parent.parent.GetComponent<LevelElement>();

        if (__le == null)
            return;

        switch (__le.type)
        {
            case eElementType.Teleport:
            case eElementType.TeleportInside:
                // Compares the current distance to the teleport with the distance one unit further
                // along the velocity (x and y only); if moving nearer, the teleport's immunity for
                // this character is lifted.
                if (Vector2.Distance(transform.position, __le.transform.position) >
                   Vector2.Distance(transform.position + rigidbody.velocity.normalized, __le.transform.position))
                {
                    (__le as Teleport).RemoveImmuneObject(this);
                }
                break;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        // Leaving a teleport's trigger clears immunity, so the exit teleport, which made this
        // character immune on arrival, accepts it next time.
        LevelElement __le = col.transform.parent.parent.GetComponent<LevelElement>();

        if (__le == null)
            return;

        if (__le != null)
        {
            switch (__le.type)
            {
                case eElementType.Teleport:
                case eElementType.TeleportInside:
                    (__le as Teleport).RemoveImmuneObject(this);
                    break;
            }
        }
    }
    //------------------------------------------

    public void ExplodeReplay()
    {
        // Brings back every ghost, including those Explode hid, and clears the guard so the
        // explosion can run again.
        foreach (Ghost g in CGame.gameMode.Level.ghosts)
        {
            g.gameObject.SetActive(true);
        }

        startExplode = false;
    }

    //-------------------------------------

    void PookaCollide()
    {
        pookaLife--;
        // The replay event lets a replay undo this decrement through PookaCollideReplay.
        CGame.gameMode.replayParams.events.Add(
            new GameMode.ReplayParams.ReplayEvent(Level.eLevelEvent.onPookaCollide, this));
    }
    //-------------------------------------

    public void PookaCollideReplay()
    {
        pookaLife++;
    }

    //-------------------------------------

    IEnumerator Explode()
    {
        // After a three-second delay, moving elements are pushed, nearby ghosts hidden and
        // blockads damaged, then the event is logged and the character dies; a live shield makes
        // that Die a no-op.
        if (startExplode) yield break;
        startExplode = true;

        yield return new WaitForSeconds(3);

        // Iterates a copy, so callbacks that change the level list during the loop do not break
        // the enumeration.
        MovingElement[] __copyElements = CGame.gameMode.Level.movingElements.ToArray();
        foreach (MovingElement me in __copyElements)
        {
            me.rigidbody.AddExplosionForce(explodeForce, transform.position, explodeRadius * 5);
        }

        foreach (Ghost g in CGame.gameMode.Level.ghosts)
        {
            if (Vector2.Distance(g.transform.position, transform.position) < explodeRadius)
                g.gameObject.SetActive(false);
        }

        foreach (Blockad b in CGame.gameMode.Level.blockads)
        {
            // Damage falls linearly with distance: 2500 at the centre, 1250 at 1.5 blocks, and 0
            // at three blocks or beyond.
            b.Collide((1 - Mathf.Clamp01(Vector2.Distance(b.transform.position, transform.position) / explodeRadius)) * 2500);
        }
        CGame.gameMode.replayParams.events.Add(
            new GameMode.ReplayParams.ReplayEvent(Level.eLevelEvent.onPookaExplode, this));
        Die();
    }

    //-------------------------------------

    private void OnCollision(LevelElement le, Vector3 velocity)
    {
        // Contacts are ignored while a game mode exists but is not in progress; with no game mode
        // they are still handled.
        if (CGame.gameMode != null && CGame.gameMode.State != GameMode.eState.inprogress)
            return;

        // An electric wall kills the character and ends handling, so it never counts as a Pooka
        // wall hit.
        if (le is Wall)
        {
            if ((le as Wall).WallColor == Wall.eWallColor.Electric)
            {
                Die();
                return;
            }
        }

        if (type == eElementType.Character_Friend_Pooka && le is Wall)
        {
            PookaCollide();
            if (pookaLife <= 0)
            {
                StartCoroutine(Explode());
            }
        }

        switch (le.type)
        {
            case eElementType.Yellow_Dot:
            case eElementType.Power_Pellet:
                // Power pellets are only eaten by the DrataNex type; yellow dots by any type whose
                // enum value lies between DrataNex and Character_Friend_MAX.
                if (le.type == eElementType.Power_Pellet)
                {
                    if (type == eElementType.Character_Friend_DrataNex)
                        EatPacDot(le);
                }
                else if (type >= eElementType.Character_Friend_DrataNex && type <= eElementType.Character_Friend_MAX)
                    EatPacDot(le);
                break;

            case eElementType.Escape_Door:
            case eElementType.Escape_Door_Invert:
                // Only an open door starts the escape sequence.
                if ((le as Door).isOpen)
                {
                    StartCoroutine(EscapeEffect(le));
                }
                break;

            case eElementType.Character_Enemy_Ghost_Blue:
            case eElementType.Character_Enemy_Ghost_Orange:
            case eElementType.Character_Enemy_Ghost_Pink:
            case eElementType.Character_Enemy_Ghost_Red:
                // The friendly ghost ignores ghosts; other friend types eat a fleeing ghost and
                // die on any other.
                if (type != eElementType.Character_Friend_Ghost)
                {
                    if ((le as Ghost).IsInFleeState())
                    {
                        if (type >= eElementType.Character_Friend_DrataNex && type <= eElementType.Character_Friend_MAX)
                            EatGhost(le);
                    }
                    else
                    {
                        if (type >= eElementType.Character_Friend_DrataNex && type <= eElementType.Character_Friend_MAX)
                            Die();
                    }
                }
                break;

            case eElementType.Escalator:
                // Velocity, spin and inertia rotation are cleared and kinematic is toggled on and
                // off to drop accumulated physics state; the force is then scaled by mass so every
                // character gets the same acceleration.
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
                rigidbody.inertiaTensorRotation = Quaternion.identity;
                rigidbody.isKinematic = true;
                rigidbody.isKinematic = false;
                rigidbody.AddForce((le as Escalator).GetForce() * rigidbody.mass);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Escalator);
                break;

            case eElementType.ImpacktDisk:
                // The character is pushed back against its incoming direction with a fixed force;
                // a zero velocity gives a zero direction and so no push.
                Vector3 __velocityDir = rigidbody.velocity.normalized;
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
                rigidbody.inertiaTensorRotation = Quaternion.identity;
                rigidbody.isKinematic = true;
                rigidbody.isKinematic = false;
                rigidbody.AddForce(-__velocityDir * Escalator.forceS);
                (le as ImpacktDisk).Hit();
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_IDisc);
                break;

            case eElementType.Wall_Blockad:
                // Only the Strong type damages a blockad, by its impact speed.
                if (type == eElementType.Character_Friend_Strong)
                {
                    float __velocity = velocity.magnitude;
                    (le as Blockad).Collide(__velocity);
                }
                break;

            case eElementType.PaintDrop:
                // The Painter takes on the colour of the paint drop it touches.
                if (type == eElementType.Character_Friend_Painter)
                {
                    PaintDrop __pd = le as PaintDrop;
                    (this as Painter).CurrentColor = __pd.CurrentColor;
                }
                break;

            case eElementType.Key:
                if (OnKeyPickup != null)
                    OnKeyPickup(le);
                break;

            case eElementType.Teleport:
            case eElementType.TeleportInside:
                StartCoroutine(Teleport(le));
                break;

            case eElementType.Character_Enemy_Drako:
                break;

            case eElementType.DrakoBullet:
                if (type != eElementType.Character_Friend_Ghost)
                {
                    Die();
                    OnDrakoBulletHit(le);
                }
                break;

            case eElementType.DizzyPotion:
                // The potion is marked picked up and its animation played before Destroy, which
                // Unity defers to the end of the frame; the first mission report is placed 150
                // units left of the character.
                EnebleDizzy((DizzyPotion)le);
                ((DizzyPotion)le).isPickedUp = true;
                ((DizzyPotion)le).PlayPickupAnim();
                Destroy(le.gameObject);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DizzyPotion);
                CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.DrinkAllDizzyPotions, this.transform.position - Vector3.right * 150);
                CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.DrinkXDizzyPotions, this.transform.position);
                break;

            case eElementType.Neander:
                // The neander is hidden and told to explode with this character as the cause.
                le.gameObject.SetActive(false);
                (le as Neander).Explode(this);
                break;

            case eElementType.Fruit_Orange:
                // Both fruits are marked picked up and report toward the same two-fruit mission.
                EatFruitOrange(le);
                ((Fruit)le).isPickedUp = true;
                CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatBothFruits, le.transform.position);
                break;
            case eElementType.Fruit_Banana:
                EatFruitBanana(le);
                ((Fruit)le).isPickedUp = true;
                CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatBothFruits, le.transform.position);
                break;

            case eElementType.MissionTaskKey:
                EatMissionTaskKey(le);
                break;
        }
    }

    //---------------------------

    IEnumerator EscapeEffect(LevelElement le)
    {
        // The Fat type only escapes while its uniform scale is at most 0.02.
        if (type == eElementType.Character_Friend_Fat)
        {
            if (transform.localScale.x > 0.02f)
                yield break;
        }

        WallEffect.instance.SetEscapeFlashMode();

        startEscape = true;
        // Door rotation 0 to 3 selects the exit direction; any other value leaves dir as it was.
        switch (le.rotation)
        {
            case 0: dir = Vector3.up; break;
            case 1: dir = Vector3.left; break;
            case 2: dir = Vector3.down; break;
            case 3: dir = Vector3.right; break;
        }

        sprite.transform.localRotation = Quaternion.identity;

        startPoint = this.transform.position;
        // The target lies 50 units beyond the door sprite along the exit direction.
        doorPos = le.sprite.transform.position + dir * 50;

        float len = rigidbody.velocity.magnitude;
        // The entry tangent keeps the incoming direction with its length capped at 300: a speed of
        // 500 yields a 300-long vector.
        startDir = rigidbody.velocity.normalized * Mathf.Min(len, 300);

        // Physics and colliders are switched off so nothing disturbs the scripted path that
        // OnFixedUpdate now follows.
        rigidbody.isKinematic = true;
        colliderContainer.gameObject.SetActive(false);

        // Waits until OnFixedUpdate has moved escapeTime to 1; since FixedUpdate skips it while
        // paused or replaying, the escape holds during those times.
        yield return StartCoroutine(EscapeOut());

        (le as Door).AddEscapedDrataNex(this);

        Escape();
    }

    //------------------------------------------

    //--------------------
    IEnumerator Teleport(LevelElement le)
    {
        // Guards against starting a second teleport while one is running.
        if (isTeleporting) yield break;
        isTeleporting = true;

        if (type == eElementType.Character_Friend_Fat)
        {
            // A Fat character grown beyond 1.1 does not teleport.
            if (transform.localScale.x > 1.1f)
                yield break;
        }

        // A character that has just arrived at this teleport is ignored until its immunity is
        // lifted.
        if ((le as Teleport).IsImmuneObject(this))
        {
            isTeleporting = false;
            yield break;
        }

        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Teleport);

        Teleport other = (le as Teleport).GetOtherTeleport();

        // The destination is made immune first, so arriving inside its trigger does not send the
        // character straight back.
        other.AddImmuneObject(this);

        colliderContainer.gameObject.SetActive(false);

        Vector3 originalVelocity = rigidbody.velocity;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;

        ps_teleportEffect.transform.rotation = Quaternion.identity;
        ps_teleportFlare.transform.rotation = Quaternion.identity;
        ps_teleportEffect.renderer.material.SetColor(ShaderID._CMedium, other.GetColorById(other.teleportId));

        Vector3 locS = sprite.transform.localScale;
        Vector3 oLocS = locS;

        Color c = sprite.renderer.material.color;

        // The vanish phase flickers ten times at 0.03 s each, 0.3 s in all; on steps 6 to 9 the
        // sprite is stretched by (-0.2, +0.5) and alpha drops by 0.3, taking x scale down by 0.8,
        // y up by 2.0 and alpha from 1 to -0.2.
        for (int i = 0; i < 10; ++i)
        {
            if (i == 6)
            {
                ps_teleportEffect.renderer.enabled = true;
                ps_teleportEffect.PlayAnim(0);
            }

            if (i == 5)
                ps_teleportFlare.animation.Play();

            if (i > 5)
            {
                locS += new Vector3(-0.2f, 0.5f, 0);
                sprite.transform.localScale = locS;

                c.a -= 0.3f;
                sprite.renderer.material.SetColor(ShaderID._Color, c);
            }

            sprite.renderer.enabled = false;
            yield return new WaitForSeconds(0.015f);
            sprite.renderer.enabled = true;
            yield return new WaitForSeconds(0.015f);

            // Velocity is zeroed on every step so the character stays put while it fades.
            if (!rigidbody.isKinematic)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }

        yield return new WaitForSeconds(0.35f);

        Vector3 rot = new Vector3(0, 1, 0);
        // The exit kick follows the destination's rotation mod 4: 0 pushes down, 1 right, 2 up, 3
        // left; the inside type gets no kick.
        if (le.type == eElementType.Teleport)
        {
            int __rot = (le as Teleport).GetOtherTeleport().rotation % 4;
            switch (__rot)
            {
                case 0:
                    rot = Vector3.down;
                    break;
                case 1:
                    rot = Vector3.right;
                    break;
                case 2:
                    rot = Vector3.up;
                    break;
                case 3:
                    rot = Vector3.left;
                    break;
            }
        }
        else
        {
            rot = Vector3.zero;
        }

        Vector3 newpos = other.exitPoint.position;
        // Only x and y come from the exit point; the character keeps its own z.
        transform.position = new Vector3(newpos.x, newpos.y, transform.position.z);

        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.inertiaTensorRotation = Quaternion.identity;
        rigidbody.isKinematic = true;
        rigidbody.isKinematic = false;
        // Same reset and kinematic toggle as for escalators, followed by a kick of a fifth of the
        // escalator force.
        rigidbody.AddForce(rot * Escalator.forceS / 5);

        colliderContainer.gameObject.SetActive(true);

        ps_teleportEffect.renderer.enabled = true;
        ps_teleportEffect.PlayAnim(0);
        ps_teleportFlare.animation.Stop();
        ps_teleportFlare.animation.Play();

        ps_teleportEffect.transform.rotation = Quaternion.identity;
        ps_teleportFlare.transform.rotation = Quaternion.identity;

        // Reverses the stretch and fade over steps 6 to 9, undoing exactly what the vanish phase
        // applied.
        for (int i = 0; i < 10; ++i)
        {
            if (i > 5)
            {
                locS += new Vector3(0.2f, -0.5f, 0);
                sprite.transform.localScale = locS;
                c.a += 0.3f;
                sprite.renderer.material.SetColor(ShaderID._Color, c);
            }

            sprite.renderer.enabled = false;
            yield return new WaitForSeconds(0.015f);
            sprite.renderer.enabled = true;
            yield return new WaitForSeconds(0.015f);

            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
        }

        // The exit speed is always 400 along the entry direction, whatever the entry speed; a zero
        // entry velocity leaves the character at rest.
        rigidbody.velocity = originalVelocity.normalized * 400;
        // The saved scale is restored outright and the material's _BColor and _WColor are set to
        // black and white.
        sprite.transform.localScale = oLocS;
        sprite.gameObject.renderer.material.SetColor(ShaderID._BColor, new Color(0, 0, 0, 1));
        sprite.gameObject.renderer.material.SetColor(ShaderID._WColor, new Color(1, 1, 1, 1));
        isTeleporting = false;
    }

    /// <summary>
    /// Polls every 0.05 s; it only ends once OnFixedUpdate has pushed escapeTime to 1.
    /// </summary>
    IEnumerator EscapeOut()
    {
        while (escapeTime < 1)
        {
            yield return new WaitForSeconds(0.05f);
        }
    }

    //------------------------------------

    private void EnebleDizzy(DizzyPotion potion)
    {
        // A new potion while dizzy only replaces the remaining time with the potion's duration
        // instead of adding to it, so a single coroutine runs.
        if (isDizzy)
            dizzyDuration = potion.duration;
        else
            StartCoroutine(EnableDizzyCo(potion));
    }

    //-------------------------------------

    IEnumerator EnableDizzyCo(DizzyPotion potion)
    {
        // isDizzy flips gravity in OnFixedUpdate and stops RotateUpdate, leaving sprite rotation
        // to the spin below.
        isDizzy = true;
        dizzyDuration = potion.duration;

        Color oCol = sprite.renderer.material.color;
        sprite.renderer.material.color = Color.green;

        if (ps_dizzy_stars != null)
            ps_dizzy_stars.gameObject.SetActive(true);

        // The countdown freezes outside the in-progress state; meanwhile the sprite spins at 360
        // degrees per second and the stars are held upright.
        while (dizzyDuration >= 0)
        {
            if (CGame.gameMode.State != GameMode.eState.inprogress)
            {
                yield return 0;
                continue;
            }

            dizzyDuration -= Time.deltaTime;
            sprite.transform.Rotate(0, 0, 360 * Time.deltaTime);
            if (ps_dizzy_stars != null)
                ps_dizzy_stars.transform.rotation = Quaternion.identity;
            yield return 0;
        }

        if (ps_dizzy_stars != null)
            ps_dizzy_stars.gameObject.SetActive(false);

        // The tint saved before turning green is restored, and the flag is cleared for the next
        // potion.
        sprite.renderer.material.color = oCol;
        isDizzy = false;
    }

    //-------------------------------------

    protected void OnFixedUpdate()
    {
        // During an escape the body follows a Hermite curve from the start point to the door with
        // escapeTime, which grows by the fixed step, as parameter, so the trip lasts one second;
        // gravity and drag are skipped.
        if (startEscape)
        {
            escapeTime += Time.deltaTime;

            Vector3 __oldPos = this.transform.position;

            transform.position = Util.Hermite(startPoint, (startDir + dir * 50) / 2, doorPos, dir * 100, escapeTime);

            // The body is turned to face its direction of travel along the path.
            transform.rotation = Quaternion.FromToRotation(Vector3.left, (this.transform.position - __oldPos).normalized) * Quaternion.Euler(0, 180, 0);

            // Alpha fades as 1 - escapeTime, halved for the friendly ghost: at escapeTime 0.5 it
            // is 0.5, or 0.25 for the ghost.
            if (type == eElementType.Character_Friend_Ghost)
                sprite.renderer.material.SetColor(ShaderID._Color,
                    new Color(sprite.color.r, sprite.color.g, sprite.color.b, (1 - escapeTime) * 0.5f));
            else
                sprite.renderer.material.SetColor(ShaderID._Color,
                    new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - escapeTime));

            return;
        }

        Vector3 g;
        g.x = Physics.gravity.x;
        g.y = Physics.gravity.y;
        g.z = Physics.gravity.z;

        // Gravity is applied by hand as an acceleration each step, reversed while dizzy.
        if (isDizzy) g = -g;

        rigidbody.AddForce(g, ForceMode.Acceleration);

        // Vector2.Angle returns 0 to 180 between velocity and gravity in the xy plane: 0 means
        // falling along gravity, 180 means moving against it.
        float angle = Vector2.Angle(rigidbody.velocity, new Vector3(g.x, g.y, 0));

        if (UserSaveData.Control != UserSaveData.eControl.touch &&
            UserSaveData.Control != UserSaveData.eControl.touch_d &&
            UserSaveData.Control != UserSaveData.eControl.touch_j)
        {
            // Non-touch controls brake when moving more than minHelperAngle off the gravity
            // direction at speed above 50, with gravity above 5 and no contact; with drag 2..5 and
            // multiplier 1, an angle of 90 gives 3.5 and 180 gives 5; otherwise drag is 0.
            if (angle > minHelperAngle && rigidbody.velocity.magnitude > 50
                && Physics.gravity.magnitude > 5 && !isColliding)
                rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, angle / 180) * dragMultiplier;
            else
                rigidbody.drag = 0;
        }
        else
        {
            // As the angle is at most 180, this maps 165..180 to exactly 180.
            if (angle > 165 && angle < 195)
                angle = 180;

            // Touch controls brake when moving within minHelperAngle of gravity at speed above 25:
            // with drag 2..9, an angle of 10 gives about 2.39. Otherwise, with no xy gravity or
            // drag already at maxDrag, drag is 3 times the global multiplier; in every other case
            // the previous drag remains.
            if (angle < minHelperAngle && rigidbody.velocity.magnitude > 25
                && Physics.gravity.magnitude > 5 && !isColliding)
            {
                rigidbody.drag = Mathf.Lerp(minDrag, maxDrag, angle / 180) * dragMultiplier;
            }
            else if ((Physics.gravity.x == 0 && Physics.gravity.y == 0) || rigidbody.drag >= maxDrag)
                rigidbody.drag = 3 * GameMode.globalDragMultiplier;
        }

        // Cleared so the next step only sees contacts reported after this one.
        isColliding = false;
    }

    //--------------------------------------

    public override void Pause(bool pause)
    {
        base.Pause(pause);

        if (pause)
        {
            // Velocities are stored and the body made kinematic to freeze it; unpausing restores
            // both and wakes the body so simulation resumes at once.
            _savedVelocity = rigidbody.velocity;
            _savedAngularVelocity = rigidbody.angularVelocity;
            rigidbody.isKinematic = true;
        }
        else
        {
            rigidbody.isKinematic = false;
            rigidbody.velocity = _savedVelocity;
            rigidbody.angularVelocity = _savedAngularVelocity;
            rigidbody.WakeUp();
        }
    }

    //---------------------------------------

    protected override void OnUpdate()
    {
        // The editor skips all play logic, and replays skip input and the magnet.
        if (LevelEditorLogic.instance != null)
            return;

        base.OnUpdate();

        if (CGame.gameMode.replayParams.isActive)
            return;

        if (type == eElementType.Character_Friend_Blokka)
        {
            // Releasing the mouse or touch within 40 world units of the character on both axes
            // raises OnBlokkaChange.
            if (Input.GetMouseButtonUp(0))
            {
                Vector3 pos = CGame.Instance.GameCamera.ScreenToWorldPoint(Input.mousePosition);
                Vector3 t = transform.position;
                if (Mathf.Abs(pos.x - t.x) < 40 && Mathf.Abs(pos.y - t.y) < 40)
                    OnBlokkaChange(this);
            }
        }
        else if (type == eElementType.Character_Friend_Magnet)
        {
            // Iterates a copy of the dot list; active yellow dots within about three blocks
            // (squared distance under 9 blocks squared plus 10) are made non-kinematic and pulled
            // toward the character.
            LevelElement[] __copyElements = CGame.gameMode.Level.pacdots.ToArray();
            foreach (PacDot pacdot in __copyElements)
            {
                if (!pacdot.gameObject.activeInHierarchy)
                    continue;

                if (pacdot.type == eElementType.Yellow_Dot)
                    if ((transform.position - pacdot.transform.position).sqrMagnitude
                        < Level.blockSize * 3 * Level.blockSize * 3 + 10)
                    {
                        if (pacdot.rigidbody.isKinematic) pacdot.rigidbody.isKinematic = false;
                        Vector3 dir = transform.position - pacdot.transform.position;
                        dir.Normalize();
                        dir *= MAGNET_STRENGTH;
                        pacdot.rigidbody.AddForce(dir);
                    }
            }
        }
    }

    void LateUpdate()
    {
        // While dizzy, the spin in EnableDizzyCo controls the sprite, so this orientation step is
        // skipped.
        if (!isDizzy)
            RotateUpdate();
    }

    //---------------------------------------

    Quaternion rot = Quaternion.identity;

    /// <summary>
    /// Reference direction that FromToRotation maps onto gravity; q_135 and q_45 are the two facing
    /// variants chosen by the sign of gravity's x, and rotWaitTime starts high so the first update
    /// can pick a side at once.
    /// </summary>
    Vector3 rotationFrom = new Vector3(-1, -1, 0);
    Quaternion q180 = Quaternion.Euler(0, 180, 0);
    Quaternion q_135 = Quaternion.Euler(0, 0, -135);
    Quaternion q_45 = Quaternion.Euler(0, 180, -45);
    float rotWaitTime = 1000;
    Vector3 velocity;
    Quaternion lastSpriteRotation;
    Quaternion q_last;

    /// <summary>
    /// Orients the sprite from the global gravity, not from the body's motion; the field named
    /// velocity holds gravity's xy.
    /// </summary>
    void RotateUpdate()
    {
        velocity = Physics.gravity;
        velocity.z = 0;

        if (startEscape)
        {
            transform.rotation = Quaternion.FromToRotation(new Vector3(-1, 0, 0), velocity) * q180;

            if (rigidbody.IsSleeping())
            {
                rigidbody.WakeUp();
            }
            return;
        }

        if (velocity.x != 0 || velocity.y != 0)
        {
            rotWaitTime += Time.deltaTime;

            // Any x with magnitude under 10 becomes +10, so near-vertical gravity counts as
            // rightward: (0, -980) becomes (10, -980), and x then always passes one of the two
            // side tests.
            if (Mathf.Abs(velocity.x) < 10)
                velocity.x = 10;

            // Each side resets rotWaitTime every frame while it is active, so switching to the
            // other side needs 0.5 s of gravity on that side; on a switch the eased sprite angle
            // is turned 180 degrees so easing carries on from the mirrored pose.
            if (velocity.x > 5 || rot == Quaternion.identity)
            {
                if (rotWaitTime > 0.5f)
                {
                    if (q_last != q_135)
                    {
                        Vector3 __rot = lastSpriteRotation.eulerAngles;
                        __rot.z += 180;
                        lastSpriteRotation = Quaternion.Euler(__rot);
                    }
                    q_last = q_135;
                }

                if (q_last == q_135)
                    rotWaitTime = 0;

                rot = Quaternion.FromToRotation(rotationFrom, velocity) * q_last;
            }
            else if (velocity.x < -5)
            {
                if (rotWaitTime > 0.5f)
                {
                    if (q_last != q_45)
                    {
                        Vector3 __rot = lastSpriteRotation.eulerAngles;
                        __rot.z += 180;
                        lastSpriteRotation = Quaternion.Euler(__rot);
                    }
                    q_last = q_45;
                }

                if (q_last == q_45)
                    rotWaitTime = 0;

                rot = Quaternion.FromToRotation(rotationFrom, velocity) * q_last;
            }
        }

        // x and y snap to the target while z eases along the shortest arc by a fraction deltaTime
        // * 5 per frame, about 8 percent at 60 fps.
        lastSpriteRotation =
            Quaternion.Euler(rot.eulerAngles.x, rot.eulerAngles.y,
                    Mathf.LerpAngle(lastSpriteRotation.eulerAngles.z, rot.eulerAngles.z, Time.deltaTime * 5));

        sprite.transform.rotation = lastSpriteRotation;

        if (ps_shield != null)
            ps_shield.transform.localRotation = sprite.transform.localRotation;

        // Unity does not wake a sleeping body when global gravity changes, so the body is woken
        // here to keep it reacting.
        if (rigidbody.IsSleeping())
        {
            rigidbody.WakeUp();
        }
    }
}
}
