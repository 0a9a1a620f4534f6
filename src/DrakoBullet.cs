/*
 * A projectile that moves along its local x axis at 500 units per second, scaled by
 * TimeElapseFactor, while it is active and the game is in progress. A looping sound is attached to
 * it. Drako calls Init and then InitDirection, and InitDirection is what activates movement.
 * Hitting a Wall, Neander, Blockad or closed KeyDoor stops the loop, plays the bang, stretches and
 * changes the sprite, spawns smoke and destroys the bullet 0.15 s later.
 */
using UnityEngine;
using System;
using PathologicalGames;
using ZenraTra;

	public class DrakoBullet : LevelElement
	{
        public GameObject smoke_prefab;
        private float _fireSpeed = 500;
		private bool isActive=false;

        AudioSource audio_shootLoop;
		
		public DrakoBullet () : base ()
		{
		}
		
		public override void Init ()
		{
			base.Init();
            // Parenting the loop source to the bullet makes it follow the bullet and makes it go
            // when the bullet is destroyed.
            audio_shootLoop = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrakoBulletLoop, 0, true);
            if(audio_shootLoop!=null)
            {
                audio_shootLoop.transform.parent = transform;
            }
		}
		
		public void InitDirection(Quaternion _direction)
		{
			transform.rotation = _direction;
			// The collider container is parented to the sprite while the sprite turns -90 degrees,
			// so it turns with the sprite. It is then reparented back, keeping that rotated world
			// pose.
			colliderContainer.transform.parent = sprite.transform;
			sprite.transform.Rotate(0,0,-90,Space.Self);
			colliderContainer.transform.parent = transform;
			isActive=true;
		}
		

		public void SetActive(bool pActive)
		{
			isActive = pActive;
		}
		
		public override void SetEditorMode ()
		{
		}

		public override bool AllowOnSameTile(eElementType eType)
		{
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			return true;
		}
        
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
            {
                if (isActive)
                {
                    transform.Translate(_fireSpeed * Time.deltaTime * CGame.gameMode.TimeElapseFactor, 0, 0, Space.Self);
                    // If no loop source was obtained in Init, the code tries again on every moving
                    // frame until one is returned.
                    if (audio_shootLoop == null)
                    {
                        audio_shootLoop = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrakoBulletLoop, 0, true);
                        if (audio_shootLoop != null)
                        {
                            audio_shootLoop.transform.parent = transform;
                        }
                    }
                }
            }
        }
        private void OnCollisionEnter(Collision col)
        {
            // The hit collider is expected two levels below its LevelElement. A null result
            // matches none of OnCollision's type tests, so nothing happens.
            LevelElement le = col.collider.transform.parent.parent.GetComponent<LevelElement>();
            OnCollision(le);
        }
		private void OnTriggerEnter(Collider col)
		{
            LevelElement le = col.transform.parent.parent.GetComponent<LevelElement>();
            if (le == null)
                return;
            OnCollision(le);
		}
        private void OnCollision(LevelElement le)
        {
            if (le is Wall ||
                    le is Neander ||
                    le is Blockad||
                    (le is KeyDoor && !((KeyDoor)le).isOpen)
                    )
            {
                if (audio_shootLoop != null)
                {
                    audio_shootLoop.Stop();
                    Destroy(audio_shootLoop.gameObject);
                }
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrakoBulletBang, loop:true);
				Vector3 ls = sprite.transform.localScale;
				// The sprite is widened 1.8 times for the impact frame.
				ls.x *= 1.8f;
				sprite.transform.localScale = ls;
                sprite.SetState(1);

                // The sprite is moved to the collider's position and then 5 units along negative
                // z.
                sprite.transform.position = colliderContainer.transform.position;
                sprite.transform.Translate(0, 0, -5);
                // isActive is set to false so the bullet stops moving during the 0.15 s before it
                // is destroyed.
                Destroy(gameObject, 0.15f);
                isActive = false;

                GameObject obj = GameObject.Instantiate(smoke_prefab) as GameObject;
                // The smoke spawns 45 units ahead along the bullet's local x, with no rotation,
                // and is removed after 0.82 s.
                obj.transform.position = transform.position + transform.localRotation * Vector3.right * 45f;
                obj.transform.rotation = Quaternion.identity;
                Destroy(obj.gameObject, 0.82f);
            }
        }
        void Update()
        {
            if (paused)
                return;
            if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
            {
                OnUpdate();
            }
        }
	}
