/*
 * A collectable that is hidden at Init and shown by EnableFruit, which starts a repeating
 * animation and an idle pulse. While it moves under physics, touching an Escalator resets its
 * motion and pushes it along the escalator's force, and touching an ImpacktDisk sends it back the
 * way it came. OnPickedUp runs PickupCo on the game mode, because PickupCo deactivates the fruit's
 * own object. PickupCo moves the sprite into GUI space, flies it along a Catmull-Rom curve to the
 * score label, and then plays and cleans up the effects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using ZenraTra;

	public class Fruit : LevelElement
	{
		public bool isPickedUp=false;
		public ParticleSystem trail;
		public ParticleSystem explosion;
		public Animation flare;
		public FruitCurve fruitCurve;
		public Fruit ()
		{
		}
		
		public override void SetEditorMode ()
		{
			if(colliderContainer!=null)
			{
				Destroy(colliderContainer);
			}
			rigidbody.isKinematic=true;
			gameObject.SetActive(true);
		}
		public override bool AllowOnSameTile(eElementType eType)
		{
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			// The method returns false for every type, including its own, so nothing may share a
			// fruit's tile.
			return false;
		}
		public override void Init ()
		{
			base.Init ();
			gameObject.SetActive(false);
		}
	
		private IEnumerator AnimationTimer(){
			// Replays animation 0 every 2 seconds for as long as the object stays active.
			while(true)
			{
                yield return new WaitForSeconds(2);
                sprite.PlayAnim(0);
			}
		}
        public void EnableFruit()
        {
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ShowFruit);
            gameObject.SetActive(true);
            StartCoroutine(AnimationTimer());
            StartCoroutine(PlayPulse());
        }
        private IEnumerator PlayPulse()
        {
            yield return new WaitForSeconds(2);
            sprite.animation.Play("FruitIdle");
        }
		private void OnTriggerEnter(Collider col)
		{
            LevelElement le = col.collider.transform.parent.parent.GetComponent<LevelElement>();
			OnCollision(le);
		}
		private void OnCollision(LevelElement le)
		{
			// Contacts are ignored once a game mode exists and is not in progress. With no game
			// mode, handling continues.
			if(CGame.gameMode!=null && CGame.gameMode.State!=GameMode.eState.inprogress)
				return;
			if(le==null)
				return;
			if(le.type==eElementType.Escalator)
			{
				// Velocity is cleared and kinematic is toggled to drop the current motion. The
				// force is then multiplied by mass so the push does not depend on the fruit's
				// mass.
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			    rigidbody.inertiaTensorRotation = Quaternion.identity;
				rigidbody.isKinematic = true;
				rigidbody.isKinematic = false;
				rigidbody.AddForce((le as Escalator).GetForce()*rigidbody.mass);
			}
			else if(le.type==eElementType.ImpacktDisk)
			{
				// The direction is captured before velocity is zeroed. The fruit is then pushed
				// opposite to it with the raw forceS; for example, moving right gives a 400000
				// push left.
				Vector3 n = rigidbody.velocity.normalized;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
			    rigidbody.inertiaTensorRotation = Quaternion.identity;
				rigidbody.isKinematic = true;
				rigidbody.isKinematic = false;
				rigidbody.AddForce((-n) * Escalator.forceS);
			}
		}
		public void OnPickedUp()
		{
			// Deactivating a GameObject stops coroutines started on it, so the coroutine runs on
			// the game mode.
			CGame.gameMode.StartCoroutine(PickupCo());
		}
		
		private IEnumerator PickupCo()
		{
			// The flare is detached so it outlives the fruit's deactivation, and it is destroyed
			// after 1.5 s.
			flare.transform.parent=null;
			flare.renderer.enabled=true;
            flare.animation.Play();
            Destroy(flare.gameObject, 1.5f);
            
            
            sprite.transform.parent = CGame.gameMode.transform;
            sprite.gameObject.layer = 9;
            // Scaling by the ratio of the two cameras' orthographic sizes keeps the sprite's size
            // on screen the same after the move to layer 9.
            sprite.transform.localScale *= (CGame.Instance.GUICamera.orthographicSize / CGame.Instance.GameCamera.orthographicSize);

            fruitCurve.transform.parent = CGame.gameMode.transform;

            gameObject.SetActive(false);


            // The position goes from world to screen through the game camera, then from screen
            // back to world through the GUI camera. Its z is then matched to the score label.
            Vector3 source = CGame.Instance.GUICamera.ScreenToWorldPoint(CGame.Instance.GameCamera.WorldToScreenPoint(sprite.transform.position));

            Vector3 dest = CGame.gameMode._hud.lbl_score.transform.position;
            source.z = dest.z;

            List<Vector3> pts = fruitCurve.SetBounds(source,dest);

            float t = 0;
            float speed = 2;
		    float acc = 10;
			
			Vector3 prevPos = Vector3.zero;
			if(trail!=null)
			{
				trail.Play();			
			}
			
			// Util.CatmulRom is sampled for t from 0 up to pts.Count-3. Speed starts at 2 and
			// grows by 10 per second, so the flight speeds up. For example, 7 points give t from 0
			// to 4.
			while(t<pts.Count-3)
			{
				if(trail!=null)
				{
					trail.transform.LookAt(prevPos);
				}
                sprite.transform.position = Util.CatmulRom(pts,t);
                t+=Time.deltaTime*speed;
				speed+=acc*Time.deltaTime;
				yield return 0;
			}
			sprite.renderer.enabled=false;
			
			if(explosion != null)
			{
				// The explosion is detached, placed at the score label, moved 200 units along
				// negative z and put on layer 9, then removed after 3 s.
				explosion.transform.parent = null;
				explosion.transform.position = CGame.gameMode._hud.lbl_score.transform.position;
				explosion.transform.Translate(0,0,-200,Space.World);
				Util.SetLayerRecursively(explosion.transform,9);
                Destroy(explosion.gameObject,3);
				explosion.Play();
			}
			if(trail != null)
			{
				trail.transform.parent = null;
				trail.Stop();
				Destroy(trail.gameObject,3);
			}
            Destroy(sprite.gameObject, 3);
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_FruitParticle);
			yield return 0;
		}
	}
