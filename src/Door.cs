/*
 * Tracks how many non-player characters have escaped through this exit against a required count,
 * showing the remaining number or, at zero, a pipe sprite instead. Init scales the child sprites
 * and label by Level.blockSize/10 and puts the door in its closed look. Setting isOpen to true
 * starts the Open coroutine, which plays three shine sweeps, then fireworks, shine and heaven
 * objects, turns the exit collider into a trigger, and fades the added colour. AddEscapedDrataNex
 * and RemoveEscapedDrataNex change the escaped list, and every change refreshes the label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using ZenraTra;

	public class Door : LevelElement
	{	
		public SpriteText lbl_escapedCount;
		public PackedSprite dratanex;
		public PackedSprite ps_escaped_pipe;
		/// <summary>
		/// Required number of escaped characters. The label shows this minus the escaped count,
		/// clamped at zero.
		/// </summary>
		private int escapedPacsMax=0;
		private List<Character> escapedPacs = new List<Character>();
		public Collider exitTrigger;

        public GameObject shine;
        public GameObject heaven;

        public List<Firework> fireworks;

		public Door() : base()
		{
            
		}

		private bool _isOpen = false;
		public bool isOpen
		{
			// Setting true does not set _isOpen here; it only becomes true once Open finishes its
			// shine sweeps. Each true assignment starts another Open coroutine. Setting false
			// takes effect at once.
			set 
			{
				if(value)
				{
					StartCoroutine(Open());
				}
				else
				{
					_isOpen = value;
				}
				SetEscapedCountLabel();
			}
			get
			{
				return _isOpen;
			}
		}
		
		public void DratanexEscaped(bool escaped)
		{
			// Animation 3 plays when escaped and 4 when not. Init also plays 4, so the closed
			// state is the default.
			dratanex.PlayAnim(escaped?3:4);
		}
        public override void Init()
        {
            base.Init();
            
            // Sizes and offsets scale by blockSize/10. For example, a block size of 20 doubles the
            // width, height and local position, and a block size of 10 leaves them unchanged.
            dratanex.SetSize(dratanex.width * Level.blockSize/10, dratanex.height * Level.blockSize/10 );
            dratanex.transform.localPosition *= Level.blockSize/10;
            
            ps_escaped_pipe.SetSize(ps_escaped_pipe.width*Level.blockSize/10, ps_escaped_pipe.height*Level.blockSize/10);
            ps_escaped_pipe.transform.localPosition *= Level.blockSize / 10;
            ps_escaped_pipe.transform.rotation=Quaternion.Euler(new Vector3(0,0,0));
            
            lbl_escapedCount.transform.localPosition *= Level.blockSize/10;
            SetEscapedCountLabel();
            
            dratanex.PlayAnim(4);
            
            // A shine offset of 100 lies outside every sweep range Open uses (startOffset to
            // startOffset+0.4). Black is the colour Open's fade ends on, so a closed door matches
            // the end state of the effects.
            sprite.renderer.sharedMaterial.SetFloat(ShaderID._ShineOffset, 100);
            sprite.renderer.sharedMaterial.SetColor(ShaderID._AddColor, Color.black);
            
            // The editor always shows animation 0. In play, the episode id cast to int minus one
            // picks the animation, played in reverse here and forward in Open.
            if(LevelEditorLogic.instance!=null)
            {
                sprite.PlayAnimInReverse(0);
            }
            else
            {
                sprite.PlayAnimInReverse((int)CGame.gameMode.LevelSaveData.episodeId-1);
            }
        }

		public override void SetEditorMode ()
		{
			// Removing the colliders keeps the door from reacting to anything while it is edited.
			Destroy(colliderContainer.gameObject);
		}

		public override bool AllowOnSameTile(eElementType eType)
		{
			// Another element of the same class on this tile is refused; every other type is
			// allowed.
			Type t = Storage.Instance.GetLevelElementByType( eType ).GetType();
			if(t == GetType())
			{
				return false;
			}
			return true;
		}

        private IEnumerator Open()
		{
            // Each episode gets its own sweep start. An id not listed keeps -0.1.
            float startOffset = -0.1f;
            switch (CGame.gameMode.LevelSaveData.episodeId)
            {
                case Episode.eID.episode_1:
                    startOffset = -0.1f;
                    break;
                case Episode.eID.episode_2:
                    startOffset = 0.3f;
                    break;
                case Episode.eID.episode_3:
                    startOffset = -0.1f;
                    break;
                case Episode.eID.episode_4:
                    startOffset = 0.3f;
                    break;
                case Episode.eID.episode_5:
                    startOffset = -0.1f;
                    break;
                case Episode.eID.episode_6:
                    startOffset = 0.1f;
                    break;
                case Episode.eID.episode_7:
                    startOffset = -0.1f;
                    break;
                case Episode.eID.episode_8:
                    startOffset = -0.1f;
                    break;
            }
            float maxOffset = startOffset + 0.4f;

            float speed = 3;
            Material mat = sprite.renderer.sharedMaterial;
            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_OpenDoorLevelCompleted);
            // The code runs three sweeps. Each one advances t by deltaTime*3, so a 0.4 range takes
            // about 0.13 s, or about 0.4 s in all after the 0.2 s wait.
            for(int i=0;i<3;i++){
				for(float t = startOffset;t < maxOffset;t+=Time.deltaTime*speed)
				{
					mat.SetFloat(ShaderID._ShineOffset, t);
					yield return 0;
				}
			}

            mat.SetFloat(ShaderID._ShineOffset, 100);
            _isOpen = true;


		    // Fireworks run as a separate coroutine, alongside the rest of this one.
		    StartCoroutine(Fireworks());
            if (shine != null)
            {
                shine.SetActive(true);
                shine.animation.CrossFade("ExitDoorShine", 0.05f);
            }
            if (heaven != null)
            {
                heaven.SetActive(true);
            }

            // The exit collider only becomes a trigger once the door is open.
            exitTrigger.isTrigger = true;

            if (LevelEditorLogic.instance != null)
            {
                sprite.PlayAnim(0);
            }
            else
            {
                sprite.PlayAnim((int)CGame.gameMode.LevelSaveData.episodeId - 1);
            }
            
            Color startColor = Color.white;
            Color endColor = Color.black;
			// The fade runs from white to black over about 1/3 s at speed 3. The final SetColor
			// forces exact black, because t can stop short of 1.
			for(float t = 0; t <= 1; t += Time.deltaTime * speed)
			{
				mat.SetColor(ShaderID._AddColor, Color.Lerp(startColor, endColor, t));
				yield return 0;
			}
            mat.SetColor(ShaderID._AddColor, endColor);
		}

        private IEnumerator Fireworks()
        {
            // Each non-null firework goes off with a random 0.1–0.3 s gap before the next. Null
            // entries are skipped with no wait.
            for (int i = 0; i < fireworks.Count; i++)
                if(fireworks[i]!=null)
            {
                fireworks[i].Boom();
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f,0.3f));
            }
			
		}
		
		public void SetEscapedPacsMax(int pMax)
		{
			escapedPacsMax = pMax;
			SetEscapedCountLabel();
		}
		public override void SetRotation ()
		{
			base.SetRotation ();
			// Keeps the DrataNex sprite and the label upright whatever rotation the door has.
			dratanex.transform.eulerAngles = Vector3.zero;
			lbl_escapedCount.transform.eulerAngles = Vector3.zero;
		}
		private void SetEscapedCountLabel()
		{
			// The method only runs if the label is assigned; ps_escaped_pipe is used without a
			// check.
			if(lbl_escapedCount!=null)
			{
				lbl_escapedCount.transform.rotation=Quaternion.Euler(new Vector3(0,0,0));
                ps_escaped_pipe.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
				// For example, with max 5 and 3 escaped the label shows 2. With 5 or more escaped
				// the count is 0, so the label hides and the pipe shows.
				int count = Mathf.Max(0,escapedPacsMax - escapedPacs.Count);
				lbl_escapedCount.SetText(string.Empty + count);
				ps_escaped_pipe.gameObject.SetActive(count<=0);
				lbl_escapedCount.gameObject.SetActive(count>0);
			}
		}
		
		public void AddEscapedDrataNex(Character c)
		{
			// The player's dratanex only changes its animation; it never counts toward escaped
			// friends.
			if(c.type == eElementType.Character_Friend_DrataNex)
			{
				DratanexEscaped(true);
			}
			else
			{
				// The list has no duplicate check, so adding the same character twice counts it
				// twice.
				escapedPacs.Add(c);
			}
			SetEscapedCountLabel();
		}
		public void RemoveEscapedDrataNex(Character c)
		{
			// Removing a character that is not listed changes nothing but still refreshes the
			// label.
			if(escapedPacs.Contains(c))
			{
				escapedPacs.Remove(c);
			}
			SetEscapedCountLabel();
		}
	}
