/*
 * A fixed shooter that fires a DrakoBullet in one of four directions. OnUpdate adds up scaled game
 * time, and once it passes fireRate it plays the sprite animation, resets the timer and starts
 * Fire. Fire waits 0.3 s of unpaused time, then clones the bullet prototype from Storage and aims
 * it by the sprite's rotation. Fire rate and direction are saved under the hashtable keys "fr" and
 * "fd" as strings.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using ZenraTra;

	public class Drako : LevelElement
	{
		public enum eFireDirection
		{
			none,
			left,
			right,
			up,
			down,
		}
		/// <summary>
		/// Seconds of game time between shots, measured with TimeElapseFactor applied.
		/// </summary>
		public float fireRate=5;
		private float _actualFireRateTime = 0f;
		public eFireDirection firedirection;
		public Drako() : base ()
		{
		}

		
		public override System.Collections.Hashtable ToHashtable ()
		{
			System.Collections.Hashtable save = base.ToHashtable();
			save["fr"] = fireRate.ToString();
			// The direction is stored as its enum int, and LoadHashtable casts it back.
			save["fd"] = ((int)firedirection).ToString();
			return save;
		}
		
		public override void LoadHashtable (System.Collections.Hashtable data)
		{
			base.LoadHashtable(data);
			fireRate = float.Parse(data["fr"].ToString());
			firedirection = (eFireDirection)int.Parse(data["fd"].ToString());
		}
		
		public override void SetEditorMode ()
		{
			if(colliderContainer!=null)
			{
				GameObject.Destroy(colliderContainer.gameObject);
			}
		}
		public override bool AllowOnSameTile(eElementType eType)
		{
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			// Besides its own type, a Neander may not share this tile.
			if(t == typeof(Neander))
			{
				return false;
			}
			return true;
		}
		
		public override void Init ()
		{
			base.Init ();
			SetFireDirection(firedirection);
		}
		public void SetFireDirection(eFireDirection dir)
		{
			// none matches no case, so the sprite keeps its current rotation.
			switch(dir)
			{
			case eFireDirection.down:
				sprite.transform.eulerAngles = new Vector3(0,0,270);
				break;
			case eFireDirection.left:
				sprite.transform.eulerAngles = new Vector3(0,0,180);
				break;
			case eFireDirection.right:
				sprite.transform.eulerAngles = new Vector3(0,0,0);
				break;
			case eFireDirection.up:
				sprite.transform.eulerAngles = new Vector3(0,0,90);
				break;
			}
			
			// Local x and y are reset before moving 50 units along the sprite's own rotated x
			// axis. This offsets the sprite toward the way it now faces and does not build up over
			// repeated calls.
			Vector3 v = sprite.transform.localPosition;
			v.x=0;
			v.y=0;
			sprite.transform.localPosition = v;
			sprite.transform.Translate(50,0,0,Space.Self);
			firedirection=dir;
		}
		private IEnumerator Fire(float delay)
		{
			// The countdown only falls while not paused, so pausing holds the shot back.
			float a = delay;
			while(true)
			{
				if(!paused)
					a-=Time.deltaTime;
				if(a<=0)
					break;
				yield return 0;
			}
            DrakoBullet bullet = null;
            // If the stored prototype is not a DrakoBullet, the cast gives null and nothing fires.
            var p_bullet = Storage.Instance.GetLevelElementByType(LevelElement.eElementType.DrakoBullet) as DrakoBullet;
            if (p_bullet != null)
            {
                bullet = GameObject.Instantiate(p_bullet) as DrakoBullet;
                bullet.grid = grid;
                bullet.Init();
                bullet.SetPosition(CGame.gameMode.Level);
                bullet.SetRotation();
                bullet.SetColliders();
                // The bullet takes its heading from the sprite rotation set by SetFireDirection.
                // It then starts at this Drako's position and moves 50 units along its own x.
                bullet.InitDirection(sprite.transform.rotation);
                bullet.SetActive(true);
                bullet.gameObject.SetActive(true);
                bullet.transform.position = transform.position;
                bullet.transform.Translate(50, 0, 0, Space.Self);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrakoShoot, loop:true);
            }
            
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The check is strictly greater than. With fireRate 5 and a factor of 1, a shot comes
            // each time about 5 s of time has built up; the 0.3 s Fire delay does not hold up the
            // timer.
            if (_actualFireRateTime > fireRate)
            {
                sprite.PlayAnim(0);
                StartCoroutine(Fire(0.3f));
                _actualFireRateTime = 0;
            }
            else
            {
                // With no game mode the timer does not advance.
                if (CGame.gameMode != null)
                {
                    _actualFireRateTime += Time.deltaTime * CGame.gameMode.TimeElapseFactor;
                }
            }
        }
        /// <summary>
        /// OnUpdate runs only when the element is not paused and the game state is in progress.
        /// </summary>
        private void Update()
        {
            if (paused)
                return;
            if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
            {
                OnUpdate();
            }
        }
	}
