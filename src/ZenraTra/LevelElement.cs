/*
 * Base behaviour for objects placed on a level tile: it holds the element's type, tile coordinates
 * and quarter-turn rotation, writes them to a string-valued Hashtable and reads them back, and
 * scales its sprite and colliders to the current block size. Init and SetColliders multiply scales
 * in place, so each should run once per element; SetPosition attaches the element to its tile and
 * SetRotation turns it. FadeOut and FadeIn are coroutines that the teleport code runs around a
 * jump, and subclasses override them. A separate replay path stores timed position and rotation
 * samples, disables the collider while a replay runs, and can snap the element back to an earlier
 * sample.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Object = UnityEngine.Object;

namespace ZenraTra
{
    public abstract class LevelElement : MonoBehaviour
    {
        #region public properties
        /// <summary>
        /// Element kind; saved as its integer value under key "t" and used by Copy to find the
        /// prefab to clone.
        /// </summary>
        public eElementType type;

        /// <summary>
        /// Tile coordinates; SetPosition indexes the level's rows by y first, then x.
        /// </summary>
        public Grid grid;

        /// <summary>
        /// Number of 90 degree turns around z; SetRotation applies it and the teleport code reads
        /// it modulo 4 as an exit direction.
        /// </summary>
        public int rotation;

        public PackedSprite sprite;

        //if this element is also a type of collider (to not always enable it)
        public GameObject colliderContainer;


        //this means whether this element's replay data has to be tracked
        public bool isReplayable;

        /// <summary>
        /// Set between StartReplay and EndReplay; Neander skips its physics step while it is true.
        /// </summary>
        protected bool isReplaying;
        #endregion

        #region private properties
        /// <summary>
        /// Timed transform samples, oldest first, appended by SaveReplayData, trimmed from the
        /// front by RemoveOldReplayData and from the back by RollbackReplay.
        /// </summary>
        private List<ReplayData> replayData = new List<ReplayData>();

        /// <summary>
        /// Time.time of the last pruning pass, so RemoveOldReplayData scans the list at most about
        /// twice per second.
        /// </summary>
        private float lastReplayDataRemoved = 0;

        /// <summary>
        /// Remembers whether StartReplay disabled a collider, so EndReplay re-enables only one it
        /// turned off.
        /// </summary>
        private bool hadColliderBeforeReplay;
        #endregion

        #region public methods
        public abstract void SetEditorMode();

        public abstract bool AllowOnSameTile(LevelElement.eElementType eType);

        public void SetColliders()
        {
            if (colliderContainer != null)
            {
                // A factor of blockSize/10 leaves the colliders unchanged at block size 10 and
                // doubles them at 20; since it multiplies in place, a second call scales them
                // again.
                colliderContainer.transform.localScale *= Level.blockSize / 10f;
            }
        }

        public virtual void LoadHashtable(Hashtable data)
        {
            // Every value is stored as a string, so each is read back with int.Parse; a missing
            // key gives null, whose ToString throws, and so does text that is not an integer.
            type = (eElementType)int.Parse(data["t"].ToString());
            grid.x = int.Parse(data["x"].ToString());
            grid.y = int.Parse(data["y"].ToString());
            rotation = int.Parse(data["r"].ToString());
        }

        public virtual Hashtable ToHashtable()
        {
            // Writes the same four keys that LoadHashtable reads; subclasses add their own keys on
            // top, as PaintDrop does with "pdc".
            var ht = new Hashtable();

            ht.Add("t", ((int)type).ToString());
            ht.Add("x", grid.x.ToString());
            ht.Add("y", grid.y.ToString());
            ht.Add("r", rotation.ToString());

            return ht;
        }

        /// <summary>
        /// Fades out the element on teleporting
        /// </summary>
        public virtual IEnumerator FadeOut()
        {
            // Each 0.05 s step lowers alpha by 0.2 and resets the colour to white; from full
            // opacity that goes 0.8, 0.6, 0.4, 0.2 and then near 0, about five steps, ending once
            // alpha is at or below 0.1.
            while (sprite.renderer.material.color.a > 0.1f)
            {
                yield return new WaitForSeconds(0.05f);

                sprite.renderer.material.SetColor(ShaderID._Color, new Color(
                    1f, 1f, 1f,
                    sprite.renderer.material.color.a - 0.2f));
            }
        }

        /// <summary>
        /// Fades in the element on teleporting
        /// </summary>
        public virtual IEnumerator FadeIn()
        {
            // Alpha rises by 0.2 per 0.01 s step from 0 and reaches about 1 after five steps.
            var targetAlpha = 0f;

            while (targetAlpha < 1f)
            {
                yield return new WaitForSeconds(0.01f);
                targetAlpha += 0.2f;

                // The friendly ghost keeps its sprite tint and ends at about half opacity, since
                // each step uses half the running alpha.
                if (type == eElementType.Character_Friend_Ghost)
                {
                    sprite.renderer.material.SetColor(ShaderID._Color, new Color(
                        sprite.color.r, sprite.color.g, sprite.color.b, targetAlpha / 2f));
                }
                else
                {
                    sprite.renderer.material.SetColor(ShaderID._Color, new Color(
                        1f, 1f, 1f, targetAlpha));
                }
            }
        }

        ///<summary> create a copy of this element</summary>
        public virtual LevelElement Copy()
        {
            // Clones the stored prefab for this type rather than this instance, so only rotation
            // and grid are carried over here; subclasses copy their extra state, as PaintDrop does
            // with its colour.
            var copyElement = Instantiate(Storage.Instance.GetLevelElementByType(type)) as LevelElement;
            copyElement.rotation = rotation;
            // The copy gets its own Grid built from the same x and y values.
            copyElement.grid = new Grid(grid.x, grid.y);

            return copyElement;
        }

        public virtual void Init()
        {
            // Same blockSize/10 factor as SetColliders: a 10 by 10 sprite at block size 30 becomes
            // 30 by 30 and its local offset triples; calling Init twice scales twice.
            sprite.SetSize(sprite.width * Level.blockSize / 10f, sprite.height * Level.blockSize / 10f);
            sprite.transform.localPosition *= Level.blockSize / 10f;
        }

        public void SetPosition(Level level)
        {
            // Parents the element to its tile, centres it there and registers it in the tile's
            // levelElements list.
            transform.parent = level.rows[grid.y][grid.x].transform;
            transform.localPosition = Vector3.zero;

            level.rows[grid.y][grid.x].levelElements.Add(this);
        }

        ///<summary> set this object's rotation from the level data</summary>
        public virtual void SetRotation()
        {
            // For example, rotation 3 gives 270 degrees about z; the x and y angles are reset to
            // zero.
            transform.eulerAngles = new Vector3(0, 0, 90 * rotation);
        }
        #endregion


        #region particle
        public virtual void OnLevelStarted()
        { }

        #endregion

        #region helper methods
        public void ShowParticle(ParticleSystem prefab_particle, bool behind, float lifeTime)
        {
            var pcInstance = Instantiate(prefab_particle) as ParticleSystem;

            // Placed at the sprite's position, shifted 30 units along z (negative when behind is
            // true), and aligned with the sprite's rotation.
            pcInstance.transform.position = sprite.transform.position + Vector3.forward * (behind ? -30 : 30);
            pcInstance.transform.rotation = sprite.transform.rotation;

            pcInstance.Play();

            // The particle GameObject is destroyed after lifeTime seconds, whether or not the
            // system has finished.
            Destroy(pcInstance.gameObject, lifeTime);
        }

        protected virtual void OnUpdate()
        { }

        private void SaveReplayData()
        {
            var d = new ReplayData();
            // Stamped with real time since startup; RollbackReplay compares its target against
            // these stamps, so that target must use the same clock.
            d.time = Time.realtimeSinceStartup;
            d.pos = transform.position;
            d.rot = transform.rotation;
            replayData.Add(d);
        }

        private void RemoveOldReplayData()
        {
            // Scanning from newest to oldest, the first sample more than 5 s old is the newest
            // such sample; everything before it is removed and it is kept, so a rollback to 5 s
            // ago still finds a sample at or before that time. For example, with samples aged 7,
            // 6, 4 and 2 s, the scan stops at the 6 s one and drops only the 7 s one.
            if (Time.time - lastReplayDataRemoved > 0.5f)
            {
                for (var i = replayData.Count - 1; i >= 0; i--)
                {
                    if (Time.realtimeSinceStartup - replayData[i].time > 5f)
                    {
                        replayData.RemoveRange(0, i);
                        break;
                    }
                }

                // Updated even when nothing was removed, which is what spaces the scans 0.5 s
                // apart.
                lastReplayDataRemoved = Time.time;
            }
        }

        public virtual void Pause(bool pause)
        {
            paused = pause;
        }

        public virtual void StartReplay()
        {
            isReplaying = true;

            // With no collider, nothing is disabled here and EndReplay leaves colliders alone.
            hadColliderBeforeReplay = transform.collider != null;
            if (hadColliderBeforeReplay)
            {
                transform.collider.enabled = false;
            }

            // Kinematic bodies are left as they are; a dynamic body is stopped so it carries no
            // momentum into the replay.
            if (rigidbody != null && !rigidbody.isKinematic)
            {
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
            }
        }

        public virtual void EndReplay()
        {
            isReplaying = false;

            if (hadColliderBeforeReplay)
            {
                transform.collider.enabled = true;
            }
        }

        public void RollbackReplay(float timeRollbackTo)
        {
            ReplayData d;
            // Searches from the newest sample for the last one recorded at or before the target
            // time, moves the element to that pose, and discards that sample and every newer one.
            // For example, with samples at 1, 2 and 3 and a target of 2.5, the element takes the
            // pose from time 2 and only the sample at 1 remains. If every sample is newer than the
            // target, nothing changes.
            for (var i = replayData.Count - 1; i >= 0; i--)
            {
                d = replayData[i];

                if (d.time <= timeRollbackTo)
                {
                    transform.position = d.pos;
                    transform.rotation = d.rot;

                    replayData.RemoveRange(i, replayData.Count - i);
                    break;
                }
            }
        }

        /// <summary>
        /// Set by Pause; subclasses check it to skip their own updates, as Neander's FixedUpdate
        /// does.
        /// </summary>
        protected bool paused = false;
        #endregion


       

        /// <summary>
        /// One replay sample: when it was taken, and the world-space pose at that moment.
        /// </summary>
        private struct ReplayData
        {
            public float time;

            public Vector3 pos;
            public Quaternion rot;
        }

        /// <summary>
        /// The integer values are what ToHashtable saves and LoadHashtable casts back, so
        /// renumbering a member changes how saved levels load. Members are grouped by range:
        /// friends from 100, enemies from 200, walls from 300, pickups and devices from 2000 and
        /// 3000.
        /// </summary>
        public enum eElementType
        {
            None = 0,

            Character_Friend_DrataNex = 100,
            Character_Friend_Ordinary = 101,
            Character_Friend_Fat = 102,
            Character_Friend_GlowMan = 103,
            Character_Friend_Magnet = 104,
            Character_Friend_PetitPac = 105,
            Character_Friend_Strong = 106,
            Character_Friend_Pooka = 107,
            Character_Friend_Blokka = 108,
            Character_Friend_Ghost = 109,
            Charecter_Friend_Rubber = 110,

            Character_Friend_Painter = 111,

            /// <summary>
            /// Marks the end of the friend range, one past the last friend.
            /// </summary>
            Character_Friend_MAX = 112,

            //=========ENEMY=======
            Character_Enemy_Ghost_Blue = 200,
            Character_Enemy_Ghost_Orange = 201,
            Character_Enemy_Ghost_Pink = 202,
            Character_Enemy_Ghost_Red = 203,
            Character_Enemy_Drako = 204,
            Character_Enemy_NeanderPac = 205,

            //======WALL============
            Wall_Turner_1 = 300,
            Wall_Turner_2 = 301,
            Wall_Turner_3 = 302,
            Wall_Turner_4 = 303,
            Wall_Turner_5 = 304,
            Wall_Single = 305,
            Wall_Single_End = 306,
            Wall_Double = 307,
            Wall_Circle = 308,
            Wall_Corner_1 = 309,
            Wall_Corner_2 = 310,
            Wall_U = 311,
            Wall_Single_End2 = 312,
            Wall_Turner_6 = 313,
            Wall_Turner_7 = 314,
            Wall_Turner_8 = 315,

            Wall_Atlo_1 = 316,
            Wall_Atlo_2 = 317,
            Wall_Atlo_3 = 318,
            Wall_Atlo_4 = 319,
            Wall_Atlo_5 = 320,
            Wall_Atlo_6 = 321,
            Wall_Atlo_7 = 322,

            Wall_Fordito_9 = 323,
            Wall_Fordito_10 = 324,
            Wall_Fordito_11 = 325,
            Wall_T_1 = 326,
            Wall_T_2 = 327,
            Wall_T_3 = 328,
            Wall_T_4 = 329,
            Wall_T_5 = 330,
            Wall_T_6 = 331,
            Wall_Negyzet = 332,
            Wall_T_7 = 333,
            Wall_T_8 = 334,
            Wall_II_End_1 = 335,
            Wall_II_End_2 = 336,

            /// <summary>
            /// One past the last numbered wall; Wall_Blockad sits outside this range at 500.
            /// </summary>
            Wall_MAX = 337,

            Wall_Blockad = 500,

            //========ELEMENT==============
            Yellow_Dot = 2000,
            Power_Pellet = 2001,
            Escape_Door = 2010,
            Escape_Door_Invert = 2011,
            Key_Door = 2050,
            Key = 2051,
            Teleport = 2100,
            TeleportInside = 2101,
            Laser = 2201,
            Laser2 = 2202,
            DrakoBullet = 2300,
            Neander = 2400,
            DizzyPotion = 2500,
            Fruit_Orange = 2600,
            Fruit_Banana = 2601,

            MissionTaskKey = 2700,
            PaintDrop = 2710,
            
            //=========================
            Escalator = 3000,
            ImpacktDisk = 3001,

            LampInvisible = 3500,
            Lamp = 3501,

            //======================
            MAX = 3502
        }
    }
}
