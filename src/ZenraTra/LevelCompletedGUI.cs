/*
 * Runs the popup shown when a level is completed. Init stores the results, sends an analytics
 * event, fills the labels, wires the buttons, picks the logged-in or logged-out background and
 * places the friend characters, then starts PlayShowAnim. PlayShowAnim hides everything, lays out
 * the buttons from FirstCompleted and First3Star, and reveals the earned stars one at a time while
 * ShowScore counts the score up in parallel. It then builds the friends list and only afterwards
 * sets _inited, so the button handlers ignore presses until the reveal is done. Update lets an
 * early tap shorten the first delay and plays jump sounds from the characters' bounce. The menu,
 * restart and continue handlers share a one-shot latch, so only one exit path runs; it hides the
 * popup with PlayHideAnim and then opens the map or a level.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenraTra.Plugins.Social;

namespace ZenraTra
{
    /// <summary>
    /// Extends GUIPopup: its Update is chained and its forceShow flag is reused as the tap-to-hurry
    /// signal.
    /// </summary>
    public class LevelCompletedGUI : GUIPopup
    {
        #region GUI
        public GameObject go_anim_comps;
        public Animation starHitAnim;
        
        /// <summary>
        /// Indexed 0 to 2 by star order in PlayShowAnim and ShowScore, so it needs at least three
        /// entries.
        /// </summary>
        public List<PackedSprite> ps_stars;
        /// <summary>
        /// Indexed 0 to 2 as well; null entries are allowed and only skip that star's fly
        /// animation.
        /// </summary>
        public List<LevelCompletedStarAnim> starAnims;
        /// <summary>
        /// Null entries are skipped by the boom coroutines without adding a delay.
        /// </summary>
        public List<Firework> scoreFireworks;
        public List<Firework> twoStarsFireworks;
        
        public UIButton btn_menu;
        public UIButton btn_restart;
        public UIButton btn_continue;
		public UIButton btn_facebook;
		
		public SpriteText lbl_fb_challenge;
        
        public PackedSprite ps_tiled;
        public PackedSprite ps_tiled2;
        public PackedSprite ps_scorebgr;
        public SpriteText lbl_score;
        public SpriteText lbl_highscore;
        public SpriteText lbl_level;

        public Renderer s_ShineEffect1;
        public Renderer s_ShineEffect2;

        public Renderer glowEffect;
        public Renderer scoreGlowEffect;

        public GameObject go_logged_in_comp;
        public GameObject go_logged_out_comp;

        public GameObject go_friends_comp;
        public UIScrollList friends_scr_list;
		public LevelCompletedFriendGUI p_levelCompletedFriendGUI;
        
        public PackedSprite ps_scoreShine;

        public ParticleSystem leftConfetti;
        public ParticleSystem rightConfetti;

		/// <summary>
		/// Inserted at index 0 of characters after the others are collected, so it must be assigned
		/// even when no level names it.
		/// </summary>
		public Transform Character_Friend_DrataNex;
		public Transform Character_Friend_Ordinary;
		public Transform Character_Friend_Fat;
		public Transform Character_Friend_GlowMan;
		public Transform Character_Friend_Magnet;
		public Transform Character_Friend_PetitPac;
		public Transform Character_Friend_Strong;
		public Transform Character_Friend_Ghost;
		public Transform Character_Friend_Rubber;
        #endregion
        
        /// <summary>
        /// Set by Init and read by almost every coroutine, so Init has to run before any of them
        /// start.
        /// </summary>
        private Results _results = null;
        /// <summary>
        /// False until PlayShowAnim reaches the button reveal; the three navigation handlers do
        /// nothing while it is false.
        /// </summary>
        private bool _inited = false;

	    /// <summary>
	    /// Set by CharacterAnimation once a character has finished rising; until then
	    /// CheckCharacters returns at once.
	    /// </summary>
	    private bool needToCheckCharacters = false;
	    /// <summary>
	    /// Realtime of the last jump sound, used to space jump sounds at least 0.05 s apart when
	    /// more than four characters exist.
	    /// </summary>
	    private float lastSoundTime = 0;

	    /// <summary>
	    /// One-shot latch shared by the menu, restart and continue handlers. Nothing in this class
	    /// resets it, so after the first accepted press no later press on those buttons is acted
	    /// on.
	    /// </summary>
	    private bool _isButtonPushed = false;

        /// <summary>
        /// Friend character transforms, with DrataNex at index 0. InitEffects trims it to those
        /// that fit on screen, and CheckCharacters indexes it in step with the two lists below.
        /// </summary>
        private List<Transform> characters = new List<Transform>();
        /// <summary>
        /// Previous local y of each character's first child, index-aligned with characters. It is
        /// filled lazily on the first CheckCharacters call after the flag is set.
        /// </summary>
        private List<float> lastPositions = new List<float>();
	    /// <summary>
	    /// Per character, true while its last movement was upward (and at the start), false after
	    /// it moved down. A switch from false to true triggers the jump sound.
	    /// </summary>
	    private List<bool> characterSigns = new List<bool>();

        #region Public methods
        /// <summary>
        /// Assigns _results first, because the Init helpers and the show coroutine read it. The
        /// analytics payload carries the full score, the star count and the level's map index.
        /// </summary>
        public void Init(Results results)
        {
            _results = results;

            PluginManager.analytics.TrackEvent(AnalyticsManager.eEvent.levelCompleted, new Dictionary<string, string>() 
            {
                {"score", results.FullScore.ToString()},
                {"ss", results.Stars.ToString()},
                {"id", results.LevelSaveData.mapIndex.ToString()}
            });

            InitLabels();
            InitButtons();
            InitBgr();
            InitEffects();

            // The interstitial is requested only while the "FirstIAP" preference is 0 or absent,
            // since 0 is the default passed to GetInt.
            if (PlayerPrefs.GetInt("FirstIAP", 0) == 0)
            {
                NMALibPlugin.NMALibManager.NMALaunchInterstitial("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
            }

            // The reveal runs as a coroutine, so Init returns before any of it plays.
            StartCoroutine(PlayShowAnim());
        }

        protected override void Update()
        {
            base.Update();

            // Runs every frame but does nothing until some CharacterAnimation sets
            // needToCheckCharacters.
            CheckCharacters();

            // The first mouse press while forceShow is false sets it and is consumed. In this
            // class forceShow only shortens the initial 0.2 s wait in PlayShowAnim.
            if (!forceShow && Input.GetMouseButtonDown(0))
            {
                forceShow = true;
                return;
            }
        }
        #endregion

        #region Private methods
        private System.Collections.IEnumerator PlayShowAnim()
        {
            // Cleared at the start so the tap-to-hurry signal applies only to this run.
            forceShow = false;

            btn_menu.gameObject.SetActive(false);
            btn_restart.gameObject.SetActive(false);
            btn_continue.gameObject.SetActive(false);
            btn_facebook.gameObject.SetActive(false);
            lbl_highscore.gameObject.SetActive(false);
            lbl_score.gameObject.SetActive(false);
            ps_scorebgr.gameObject.SetActive(false);
            go_friends_comp.SetActive(false);
            go_anim_comps.SetActive(false);
            
            // The darkness overlay is switched off while the results are shown; nothing in this
            // class turns it back on.
            CGame.Instance.DarknessCamera.enabled = false;
            CGame.Instance.DarknessRenderPlane.gameObject.SetActive(false);

            // Button layout by case. When both FirstCompleted and First3Star are set, only
            // continue shows, centred at x 0. With only FirstCompleted, restart sits at -80 and
            // continue at 80. With only First3Star, menu sits at -80 and continue at 80. With
            // neither, the three buttons sit at -160, 0 and 160. The reveal in this method and
            // PlayHideAnim use the same two flags, so the three must stay in step.
            if (_results.FirstCompleted)
            {
                if (_results.First3Star)
                {
                    btn_menu.gameObject.SetActive(false);
                    btn_restart.gameObject.SetActive(false);

                    btn_continue.transform.localPosition = new Vector3(0, -105, -1);
                }
                else
                {
                    btn_menu.gameObject.SetActive(false);
                    btn_restart.transform.localPosition = new Vector3(-80, -105, -1);
                    btn_continue.transform.localPosition = new Vector3(80, -105, -1);
                }
            }
            else
            {
                if (_results.First3Star)
                {
                    btn_menu.transform.localPosition = new Vector3(-80, -105, -1);
                    btn_restart.gameObject.SetActive(false);
                    btn_continue.transform.localPosition = new Vector3(80, -105, -1);
                }
                else
                {
                    btn_menu.transform.localPosition = new Vector3(-160, -105, -1);
                    btn_restart.transform.localPosition = new Vector3(0, -105, -1);
                    btn_continue.transform.localPosition = new Vector3(160, -105, -1);
                }
            }
            
            // Each transform that is later animated with ComponentAnimation_Show is prepared here
            // first, including all three star sprites, even those that are never revealed.
            LayerGUI.ComponentAnimation_Prepare(go_anim_comps.transform);
            LayerGUI.ComponentAnimation_Prepare(ps_stars[0].transform);
            LayerGUI.ComponentAnimation_Prepare(ps_stars[1].transform);
            LayerGUI.ComponentAnimation_Prepare(ps_stars[2].transform);
            LayerGUI.ComponentAnimation_Prepare(btn_menu.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_restart.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_continue.transform);
            LayerGUI.ComponentAnimation_Prepare(btn_facebook.transform);

            // Confetti
	        int starCount = 0;
	        if ((_results.StarsFlag & eStarsFlag.FirstStar) == eStarsFlag.FirstStar)
	            starCount ++;
	        if ((_results.StarsFlag & eStarsFlag.SecondStar) == eStarsFlag.SecondStar)
	            starCount ++;
	        if ((_results.StarsFlag & eStarsFlag.ThirdStar) == eStarsFlag.ThirdStar)
	            starCount ++;

            if (CGame.gameMode != null)
            {
                CGame.gameMode.PlayResultsSound();
            }

            if (starCount >= 3)
            {
                StartCoroutine(PlayConfetti());
            }

            StartCoroutine(MainGlow());
            
            // The only wait that a tap can skip; if forceShow is already set it becomes 0 s.
            yield return new WaitForSeconds(forceShow ? 0.0f : 0.2f);

            // Waits for the main panel to finish appearing before the score background and shine
            // start.
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comps.transform, 0.2f));

            ps_scorebgr.gameObject.SetActive(true);
            
            yield return new WaitForSeconds(0.05f);

            StartCoroutine(ShineAnim());

            yield return new WaitForSeconds(0.1f);
            
            // Each earned star starts its fly animation, then after 0.4 s plays the hit animation
            // and sounds and reveals its sprite. The stars run one after another, so three stars
            // add 1.2 s to the sequence.
            if ((_results.StarsFlag & eStarsFlag.FirstStar) == eStarsFlag.FirstStar)
            {
                if (starAnims[0] != null)
                {
                    StartCoroutine(starAnims[0].Animate());
                }
                
                yield return new WaitForSeconds(0.4f);
                
                starHitAnim.Play();
                
                SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar1, 1);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
                
                StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_stars[0].transform, 1));
            }
            if ((_results.StarsFlag & eStarsFlag.SecondStar) == eStarsFlag.SecondStar)
            {
                if (starAnims[1] != null)
                {
                    StartCoroutine(starAnims[1].Animate());
                }
                
                yield return new WaitForSeconds(0.4f);
                
                starHitAnim.Play();
                
                SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar2, 1);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
                
                StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_stars[1].transform, 1));
            }
            if ((_results.StarsFlag & eStarsFlag.ThirdStar) == eStarsFlag.ThirdStar)
            {
                if (starAnims[2] != null)
                {
                    StartCoroutine(starAnims[2].Animate());
                }
                
                yield return new WaitForSeconds(0.4f);
                
                starHitAnim.Play();
                
                SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar3, 1);
                SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);

                StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_stars[2].transform, 1));
            }

            if (starCount >= 2)
            {
                StartCoroutine(BoomTwoStarsFireworks());
            }
            
            // Not awaited: the score count-up runs alongside the rest of the sequence.
            StartCoroutine(ShowScore());
            
            yield return new WaitForSeconds(0.75f);
            
            // Fast glow on the score: the in speed of 20 reaches full in about 0.05 s, and the out
            // speed of 2 fades over about 0.5 s.
            StartCoroutine(GlowEffect(scoreGlowEffect.material, 0f, 1.5f, 20f, 2f));
            StartCoroutine(BoomScoreFireworks());
            ps_scoreShine.renderer.enabled = true;
            ps_scoreShine.SetState(0);
            
            // The friends panel is awaited only when a social plugin exists. _inited is set after
            // it, so the buttons stay inert while the list is built or the Facebook button
            // animates in.
            if (PluginManager.social != null)
            {
                yield return StartCoroutine(InitFriendsComp());
            }

            _inited = true;

            // Reveals mirror the layout conditions above: menu only when the level is not
            // FirstCompleted, restart only when not First3Star.
            if (!_results.FirstCompleted) StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_menu.transform, 0.1f));
            if (!_results.First3Star) StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_restart.transform, 0.1f));

            StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_continue.transform, 0.1f));

            // The characters start 1.3 s after the buttons, and each adds its own random 1 to 2 s
            // delay in CharacterAnimation.
            yield return new WaitForSeconds(1.3f);

            foreach (var t in characters)
            {
                StartCoroutine(CharacterAnimation(t));
            }
        }

        /// <summary>
        /// btn is 1 for menu, 2 for restart and 3 for continue, matching the callers, and the
        /// pressed button hides first in each case. The hides run one after another; the duration
        /// of 0 passed for one of them comes straight from the code. Any other value skips straight
        /// to hiding the panel.
        /// </summary>
        private System.Collections.IEnumerator PlayHideAnim(int btn)
        {
            forceShow = false;

            if (btn == 1)
            {
                if (!_results.FirstCompleted) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_menu.transform, 0.1f));
                if (!_results.First3Star) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_restart.transform, 0));

                yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_continue.transform, 0.1f));
            }
            else if (btn == 2)
            {
                if (!_results.First3Star) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_restart.transform, 0.1f));
                if (!_results.FirstCompleted) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_menu.transform, 0));

                yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_continue.transform, 0.1f));
            } 
            else if (btn == 3)
            {
                yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_continue.transform, 0.1f));
				if (!_results.FirstCompleted) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_menu.transform, 0.1f));
				if (!_results.First3Star) yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_restart.transform, 0));
            }

            // The panel hides last, after whichever buttons were shown are gone.
            yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));
        }
        
        private void InitLabels()
        {
			// Height caps for the labels whose text comes from localization.
			lbl_fb_challenge.maxHeight = 40;
            lbl_level.maxHeight = 100;
            
            lbl_score.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_fb_challenge.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR_FACEBOOK;
            lbl_highscore.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
            lbl_level.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;

            lbl_fb_challenge.SetText(Localization.Localize("GENERAL_connect_friends"));
            // Shows the final score immediately; ShowScore later rewrites this label during its
            // count-up.
            lbl_score.SetText(string.Empty + Util.FormatCash(_results.FullScore));
            // The best score comes from the user's stored points for this map index, formatted the
            // same way as the score.
            lbl_highscore.SetText(string.Format(Localization.Localize("LEVELCOMPLETED_best_score"), Util.FormatCash(User.GetPointInLevel(_results.LevelSaveData.mapIndex))));
            // The localized title's "{0}" is wrapped as the mission colour prefix + "{0}" +
            // "[#FFFFFF]" before formatting, so only the level number is coloured. For example,
            // "Level {0}" becomes the prefix, the map index, then white.
            lbl_level.SetText(string.Format(Localization.Localize("LEVELCOMPLETED_completed_title").Replace("{0}", Smile.FONT_COLOR_MISSION_PARAM+"{0}[#FFFFFF]"), _results.LevelSaveData.mapIndex));
        }

        private void InitButtons()
        {
            // All four buttons route through EZ GUI input delegates that receive a POINTER_INFO by
            // reference.
            btn_menu.SetInputDelegate(OnBtn_Menu_Input);
            btn_restart.SetInputDelegate(OnBtn_Restart_Input);
            btn_continue.SetInputDelegate(OnBtn_Continue_Input);
            btn_facebook.SetInputDelegate(OnBtn_Facebook_Input);
        }

        private void InitBgr()
        {
			// Exactly one of the two backgrounds is made active. Without a social plugin, both
			// keep whatever state the scene gave them. RefreshFriends calls this again after a
			// login change.
			if (PluginManager.social != null)
			{
	            go_logged_out_comp.SetActive(!PluginManager.social.IsLoggedIn());
	            go_logged_in_comp.SetActive(PluginManager.social.IsLoggedIn());
			}
        }

        private void InitEffects()
        {
			if (PluginManager.social != null && PluginManager.social.IsLoggedIn())
			{
	            // When logged in, both shine effects move 40 units down and are rescaled to 600 by
	            // 640.
	            s_ShineEffect1.transform.Translate(new Vector3(0f, -40f, 0f));
	            s_ShineEffect2.transform.Translate(new Vector3(0f, -40f, 0f));

	            Vector2 scale = new Vector2(600f, 640f);
	            s_ShineEffect1.transform.localScale = new Vector3(scale.x, scale.y, 1);
	            s_ShineEffect2.transform.localScale = new Vector3(scale.x, scale.y, 1);
			}
            
            // The confetti stays inactive unless PlayConfetti later turns it on for three stars.
            leftConfetti.gameObject.SetActive(false);
            rightConfetti.gameObject.SetActive(false);

            // Collects a character for every reached level that names one. DrataNex is excluded here
            // because it is always inserted first, after the shuffle, so it alone keeps a fixed
            // place.
            foreach (var level in MapLevel.GetMapLevelList())
            {
                // A level counts as reached when its index is at most the user's actual map index.
                if (level.index <= User.actualMapIndex)
                {
                    if (level.characterType != LevelElement.eElementType.None && level.characterType != LevelElement.eElementType.Character_Friend_DrataNex)
                    {
                        AddCharacter(level.characterType);
                    }
                }
            }

            characters.Shuffle();
            characters.Insert(0, Character_Friend_DrataNex);

            // Characters alternate sides, starting on the left at 350 units, and the shift grows
            // by 85 after each left-right pair. Placement stops once the shift passes half the
            // screen width minus 50. For a width of 1024 the limit is 462: the first pair goes to
            // ±350, the shift becomes 435 and a second pair goes to ±435, then the shift becomes
            // 520 and placement stops after four characters.
            int dir = -1;
            float startShift = 350f;
            float endShift = GfxSettings.Instance().GetScreenWidth() / 2.0f - 50f;
            float currShift = startShift;
            int halfWidth = 85;

            int lastIndex = 0;

            foreach (var character in characters)
            {
                // Also drops each character 300 units, which CharacterAnimation later raises by
                // the same 300.
                character.Translate(dir * currShift, -300f, 0f, Space.World);
                lastIndex ++;
                
                dir = -dir;
                if (dir < 0)
                {
                    currShift += halfWidth;
                    if (currShift > endShift)
                    {
                        // The break comes only after a right-hand placement, so a pair is never
                        // split by the width limit.
                        break;
                    }
                }
            }

            // Characters past lastIndex were never moved. Removing them keeps them out of
            // CharacterAnimation and CheckCharacters. DrataNex keeps the list from being empty.
            characters.RemoveRange(lastIndex, characters.Count - lastIndex);
        }

        /// <summary>
        /// Maps a level's character type to its transform. Types without a case, such as DrataNex
        /// or None, add nothing.
        /// </summary>
        private void AddCharacter(LevelElement.eElementType type)
        {
            switch (type)
            {
                case LevelElement.eElementType.Character_Friend_Ordinary:
                {
                    characters.Add(Character_Friend_Ordinary);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_Fat:
                {
                    characters.Add(Character_Friend_Fat);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_Ghost:
                {
                    characters.Add(Character_Friend_Ghost);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_GlowMan:
                {
                    characters.Add(Character_Friend_GlowMan);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_Magnet:
                {
                    characters.Add(Character_Friend_Magnet);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_PetitPac:
                {
                    characters.Add(Character_Friend_PetitPac);
                    break;
                }
                case LevelElement.eElementType.Character_Friend_Strong:
                {
                    characters.Add(Character_Friend_Strong);
                    break;
                }
			case LevelElement.eElementType.Charecter_Friend_Rubber:
				{
					characters.Add(Character_Friend_Rubber);
					break;
				}
            }
        }

        private System.Collections.IEnumerator CharacterAnimation(Transform t)
        {
            // Random start delay, so the characters pop up at different times.
            yield return new WaitForSeconds(Random.Range(1f, 2f));

            t.gameObject.SetActive(true);

            // The animation lives on the first child, which is also what CheckCharacters tracks
            // for bounce height.
            var anim = t.GetChild(0).animation;

            anim.Stop();
            anim.Play("ResultPACanim1");
            // The length is read from the animation's default clip and is reused below as the
            // cycle length for both clips.
            float animLength = anim[anim.clip.name].length;

            // Starts at a random point of the clip so the characters do not bounce in unison.
            float ant = Random.Range(0, animLength);
            anim[anim.clip.name].time = ant;

            var opos = t.localPosition;
            var npos = opos + new Vector3(0, 300f, 0);

            float tim = 0f;
            // Rises 300 units over about one second, since tim grows by deltaTime until it passes
            // 1. The position is then set exactly to the end point, because the last step can stop
            // short.
            while (tim <= 1f)
            {
                t.transform.localPosition = Vector3.Lerp(opos, npos, tim);

                tim += Time.deltaTime;

                yield return 0;
            }

            t.transform.localPosition = npos;
	        // Only from here does CheckCharacters start tracking; the first character to finish
	        // rising switches it on for all.
	        needToCheckCharacters = true;

	        // Waits for the rest of the current clip cycle before the first crossfade.
	        yield return new WaitForSeconds(animLength - anim[anim.clip.name].time);

            // Never ends on its own: each cycle picks anim1 with 75% odds or anim2 with 25%. It
            // stops when Unity stops the coroutine, for example when this object is disabled or
            // destroyed.
            while (true)
            {
                anim.CrossFade(Random.Range(0f, 1f) < 0.75f ? "ResultPACanim1" : "ResultPACanim2");
                yield return new WaitForSeconds(animLength);
            }
        }

        private System.Collections.IEnumerator ShineAnim()
        {
            // Both shine renderers are required; with either missing, nothing animates.
            if (s_ShineEffect1 == null || s_ShineEffect2 == null) yield break;
            
            var mat1 = s_ShineEffect1.material;
            var mat2 = s_ShineEffect2.material;

            // The offset sweeps from -1.2 to 1.2 on one material and mirrored on the other, at 4
            // units per second, so the sweep lasts about 0.6 s. The end values are then pinned,
            // because the last step overshoots.
            float t = -1.2f;

            while (t < 1.2f)
            {
                mat1.SetFloat(ShaderID._Offset, t);
                mat2.SetFloat(ShaderID._Offset, -t);

                t += Time.deltaTime * 4;

                yield return 0;
            }

            mat1.SetFloat(ShaderID._Offset, 1.2f);
            mat2.SetFloat(ShaderID._Offset, -1.2f);
        }

        private void CheckCharacters()
        {
            if (!needToCheckCharacters || characters == null) return;

            // The baseline is captured once, on the first call after tracking is enabled, for
            // every character. Later calls only compare and update it.
            if (lastPositions.Count == 0 && characters.Count > 0)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    lastPositions.Add(characters[i].GetChild(0).transform.localPosition.y);
                    characterSigns.Add(true);
                }
            }

	        float pos = 0;

            // Only the first four characters are tracked. DrataNex, at index 0, is always among
            // them.
            for (int i = 0; i < characters.Count && i < 4; i++)
            {
                pos = characters[i].GetChild(0).transform.localPosition.y;

                // Upward movement after a downward phase counts as a jump. Downward movement only
                // resets the flag, so each bounce gives at most one sound per character.
                if ((pos - lastPositions[i] > 0) && !characterSigns[i])
                {
                    characterSigns[i] = true;

                    // When more than four characters exist, jump sounds are kept at least 0.05 s
                    // apart. With four or fewer, every detected jump plays.
                    if (Time.realtimeSinceStartup - lastSoundTime > 0.05f || characters.Count <= 4)
                    {
                        lastSoundTime = Time.realtimeSinceStartup;
                        SoundManager.Instance.Play (SoundManager.eSoundClip.Game_PacJump, 1);
                    }
                }
                if ((pos - lastPositions[i] < 0) && characterSigns[i])
                {
                    characterSigns[i] = false;
                }
                lastPositions[i] = pos;
            }
        }

        private System.Collections.IEnumerator PlayConfetti()
        {
            // Moves the two emitters half a screen width out to the left and right edges before
            // enabling them.
            float widthp2 = GfxSettings.Instance().GetScreenWidth() / 2.0f;
            
            leftConfetti.transform.Translate(-widthp2, 0f, 0f, Space.World);
            rightConfetti.transform.Translate(widthp2, 0f, 0f, Space.World);
            
            leftConfetti.gameObject.SetActive(true);
            rightConfetti.gameObject.SetActive(true);

            leftConfetti.Play();
            rightConfetti.Play();
            
            // The burst sound plays after 2.3 s, and the emitters are told to stop at that point.
            yield return new WaitForSeconds(2.3f);

            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ConfettiBumm, 1);
        
            if (leftConfetti != null) leftConfetti.Stop();
            if (rightConfetti != null) rightConfetti.Stop();
        }

        private System.Collections.IEnumerator MainGlow()
        {
            // Delays the main glow by 0.65 s and skips it when no glow renderer is set.
            yield return new WaitForSeconds(0.65f);
            
            if (glowEffect != null) StartCoroutine(GlowEffect(glowEffect.material, 0f, 2f, 60f, 3f));
        }

        /// <summary>
        /// Ramps the _Sat shader value from minSat to maxSat in 1/inSpeed seconds, then back in
        /// 1/outSpeed seconds. With the main glow values (60 and 3), the rise takes about 0.017 s
        /// and the fade about 0.33 s. The final value is pinned to minSat because the last step
        /// undershoots.
        /// </summary>
        private System.Collections.IEnumerator GlowEffect(Material mat, float minSat, float maxSat, float inSpeed, float outSpeed)
        {
            float t = 0f;

            while (t <= 1f)
            {
                mat.SetFloat(ShaderID._Sat, Mathf.Lerp(minSat, maxSat, t));

                t += Time.deltaTime * inSpeed;

                yield return 0;
            }

            t = 1f;

            while (t >= 0f)
            {
                mat.SetFloat(ShaderID._Sat, Mathf.Lerp(minSat, maxSat, t));

                t -= Time.deltaTime * outSpeed;

                yield return 0;
            }

            mat.SetFloat(ShaderID._Sat, minSat);
        }
        
        /// <summary>
        /// Fires each score firework with a random gap of 0.1 to 0.2 s and one random burst sound
        /// each.
        /// </summary>
        private System.Collections.IEnumerator BoomScoreFireworks()
        {
            foreach (var fw in scoreFireworks)
            {
                if (fw == null) continue;

                fw.Boom();

                SoundManager.PlayRandomParticleBumm();

                yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            }
        }
        
        /// <summary>
        /// Same as the score fireworks, but with shorter gaps of 0.05 to 0.1 s, and started only
        /// for two or more stars.
        /// </summary>
        private System.Collections.IEnumerator BoomTwoStarsFireworks()
        {
            foreach (var fw in twoStarsFireworks)
            {
                if (fw == null) continue;

                fw.Boom();

                SoundManager.PlayRandomParticleBumm();

                yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
            }
        }
        
        /// <summary>
        /// Splits the score into steps of 100 whose sign alternates, plus one final remainder step.
        /// Each step's signed value goes to PlayScore, and its magnitude is added to the running
        /// total. For example, 250 gives +100, -100, +50; 100 gives just +100; and 50 gives just
        /// 50.
        /// </summary>
        private System.Collections.IEnumerator ShowScore()
        {
            var starts = new List<int>();

            int score = _results.FullScore;
            // Coin feedback is offered only for non-premium levels, and at most once, because
            // coins is cleared when it fires.
            bool coins = !_results.LevelSaveData.IsPremium;
            bool gold = false;
            // Whole-second timestamp used below to run the steps with no extra wait until the
            // second changes; the coin pop resets it.
            int stamp = (int) Time.realtimeSinceStartup;
            int sign = 1;

            if (score >= 100)
            {
                while (score >= 100)
                {
                    starts.Add(sign * 100);
                    score -= 100;
                    sign = -sign;
                }
                if (score > 0)
                {
                    starts.Add(sign * score);
                    score = 0;
                }
            }
            else
            {
                starts.Add(score);
                score = 0;
            }

            var as1 = PlaySoundManager.GetScoreAudioSource();
            foreach (var ea in starts)
            {
                // A zero step occurs only when the full score is 0. It stops the score audio
                // source and ends the count with no stars added.
                if (ea == 0)
                {
                    as1.Stop();
                    break;
                }
                SoundManager.Instance.PlayScore(ea);

                score += Mathf.Abs(ea);

                var swaped = false;

                // Each threshold that the running total reaches, and whose mapped flag is not yet
                // set, sets that flag, plays the fly sound, stops that star sprite's animation and
                // adds a 0.3 s pause.
                if (score >= _results.OneStarScore && (_results.StarsFlag & eStarsFlag.ThirdStar) == 0)
                {                              
                    _results.StarsFlag |= eStarsFlag.ThirdStar;
                    SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStarFly, 1);
                    ps_stars[2].sprite.StopAnimation();
                    swaped = true;
                }
                
                if (score >= _results.TwoStarScore && (_results.StarsFlag & eStarsFlag.SecondStar) == 0)
                {                              
                    _results.StarsFlag |= eStarsFlag.SecondStar;
                    SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStarFly, 1);
                    ps_stars[1].sprite.StopAnimation();
                    swaped = true;
                }
                
                if (score >= _results.ThreeStarScore && (_results.StarsFlag & eStarsFlag.FirstStar) == 0)
                {                              
                    _results.StarsFlag |= eStarsFlag.FirstStar;
                    SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStarFly, 1);
                    ps_stars[0].sprite.StopAnimation();
                    swaped = true;
                }

                if (swaped)
                {
                    yield return new WaitForSeconds(0.3f);
                }

                lbl_score.SetText(string.Empty + Util.FormatCash(_results.FullScore));

                // Fires once, when the part of the score not yet counted falls below GoldPoints.
                // For example, with a full score of 250 and GoldPoints of 80, it fires after the
                // second step, when 50 points remain. It refreshes the shop button's coin count
                // and restarts the timing stamp.
                if (_results.GoldPoints > 0 && coins && (_results.FullScore - score < _results.GoldPoints))
                {
                    coins = false;
                    yield return new WaitForSeconds(0.3f);
                    ZenraTra.SoundManager.Instance.Play(ZenraTra.SoundManager.eSoundClip.GUI_ResultCoinPop, 1);
                    yield return new WaitForSeconds(0.3f);
                    if (MapMenuManagerGUI.previewGUI.btn_shop != null)
                    {
                        MapMenuManagerGUI.previewGUI.btn_shop.SetRenderCount(User.Coins);
                    }
                    gold = true;
                    stamp = (int) Time.realtimeSinceStartup;
                }

                // A single step waits 0.3 s. Otherwise steps wait nothing in the same whole second
                // as the stamp, then 0.05 s each.
                yield return new WaitForSeconds((starts.Count == 1) ? 0.3f : ((int)Time.realtimeSinceStartup - stamp < 1) ? 0f : 0.05f);
            }

            // Reports the flags as they stand after counting, including any added during it.
            CGame.Instance.SetLevelStar(_results.StarsFlag);
            
            if (gold)
            {
                StartCoroutine(GlowEffect(glowEffect.material, 0f, 2f, 60f, 3f));
                ZenraTra.SoundManager.Instance.Play(ZenraTra.SoundManager.eSoundClip.GUI_ResultCoinCollect, 1);
            }

            // The closing sound is picked by strict comparison of the full score against the
            // two-star and one-star scores.
            if (_results.FullScore > _results.TwoStarScore)
                SoundManager.Instance.Play (SoundManager.eSoundClip.GUI_ResultScore2, 1);
            else if (_results.FullScore > _results.OneStarScore)
                SoundManager.Instance.Play (SoundManager.eSoundClip.GUI_ResultScore1, 1);
            else
                SoundManager.Instance.Play (SoundManager.eSoundClip.GUI_ResultScore0, 1);
        }

		private System.Collections.IEnumerator InitFriendsComp()
        {
			// Counts as logged in only when the social players list also exists; otherwise it
			// falls through to the Facebook button path.
			bool loggedIn = PluginManager.social.IsLoggedIn() && SocialPlayer.players != null;
			
            if (loggedIn)
            {
                go_friends_comp.SetActive(true);
				btn_facebook.gameObject.SetActive(false);

				// Clears earlier rows so that a repeated call from RefreshFriends rebuilds the
				// list instead of appending to it.
				if (friends_scr_list != null) friends_scr_list.ClearList();

                var friends = SocialPlayer.players != null ? new List<SocialPlayer>(SocialPlayer.players) : new List<SocialPlayer>();

                // Sorts by points on this map index, highest first. A friend with no entry counts
                // as 0, and if several entries match, the last one wins.
                friends.Sort((SocialPlayer x, SocialPlayer y) => {

                    int xScore = 0;
                    int yScore = 0;

                    foreach (var e in x.completedLevels)
                    {
                        if (e.mapIndex == _results.LevelSaveData.mapIndex)
                        {
                            xScore = e.points;
                        }
                    }
                    
                    foreach (var e in y.completedLevels)
                    {
                        if (e.mapIndex == _results.LevelSaveData.mapIndex)
                        {
                            yScore = e.points;
                        }
                    }

                    return yScore.CompareTo(xScore);
                });

                if (friends != null)
                {
                    foreach (var friend in friends)
                    {
                        // Only friends with points on this level get a row. Each row is a new
                        // instance of the prefab, initialised with this level and the friend, and
                        // added to the scroll list.
                        if (friend != null && friend.GetPointsInLevel(_results.LevelSaveData.mapIndex) > 0)
                        {
                            var lcfg = Instantiate(p_levelCompletedFriendGUI) as LevelCompletedFriendGUI;
                            lcfg.Init(_results.LevelSaveData, friend);

                            friends_scr_list.AddItem(lcfg.GetComponent<UIListItemContainer>());
                        }
                    }
                }
            }
            else
            {
				go_friends_comp.SetActive(false);
				// The only branch where the coroutine takes time, which PlayShowAnim waits for
				// before enabling the buttons.
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_facebook.transform, 0.1f));
            }
        }

        /// <summary>
        /// Public entry point for rebuilding the social part after a login change: it re-picks the
        /// background and, when a social plugin exists, rebuilds the friends panel without waiting
        /// for it.
        /// </summary>
        public void RefreshFriends()
        {
            InitBgr();
			if (PluginManager.social != null)
			{
				StartCoroutine(InitFriendsComp());
			}
        }
        
        private void DestroyStars()
        {
        }
        #endregion

        #region Events
        private void OnBtn_Menu_Input(ref POINTER_INFO ptr)
        {            
            switch (ptr.evt)
            {
                // Release inside and release outside are handled the same way, and only while the
                // button reports release as enabled.
                case POINTER_INFO.INPUT_EVENT.RELEASE:            
                case POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE:
                {
                    if (!((UIButton) ptr.targetObj).IsReleaseEnabled) return;

                    if (_inited && !_isButtonPushed)
                    {
                        _isButtonPushed = true;

                        SoundManager.PlayButtonTapSound();
                        // Only the menu path clears this flag here; restart and continue leave it
                        // untouched.
                        CGame.IsResultsGUIContinueClick = false;

                        StartCoroutine(OnMenu());
                    }
                    
                    break;
                }
            }
        }

        /// <summary>
        /// Also the fallback for OnContinue. After the hide animation it limits autorotation to
        /// landscape, tears down the game mode, closes this popup and opens the map.
        /// </summary>
        private System.Collections.IEnumerator OnMenu()
        {            
            DestroyStars();

            yield return new WaitForSeconds(0.1f);
                        
            SoundManager.PlayHidePopupSound();

            yield return StartCoroutine(PlayHideAnim(1));
            
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            CGame.Instance.DestroyGameMode();
            CGame.popupLayer.CloseLevelCompletedGUI();
            CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
        }

        private void OnBtn_Restart_Input(ref POINTER_INFO ptr)
        {            
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:            
                case POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE:
                {
                    if (!((UIButton) ptr.targetObj).IsReleaseEnabled) return;

                    if (_inited && !_isButtonPushed)
                    {
                        _isButtonPushed = true;

                        SoundManager.PlayButtonTapSound();
                        
                        StartCoroutine(OnRestart());
                    }
                    
                    break;
                }
            }
        }
        
        /// <summary>
        /// Replays the same level: after the hide, it rebuilds the game mode from the same save
        /// data. Users with no lives who are not premium get the not-enough-life popup instead of
        /// the start popup.
        /// </summary>
        private System.Collections.IEnumerator OnRestart()
        {            
            DestroyStars();

            yield return new WaitForSeconds(0.1f);
            
            SoundManager.PlayHidePopupSound();

            yield return StartCoroutine(PlayHideAnim(2));
            
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            CGame.Instance.DestroyGameMode();
            CGame.popupLayer.CloseLevelCompletedGUI();
            CGame.Instance.InitNewGameMode(_results.LevelSaveData);
            
            if (User.Lifes <= 0 && !User.IsPremium)
            {
                CGame.popupLayer.ShowNotEnoughLifeGUI(_results.LevelSaveData);
            }
            else
            {
                CGame.popupLayer.ShowStartGamePopupGUI(_results.LevelSaveData);
            }
        }

        private void OnBtn_Continue_Input(ref POINTER_INFO ptr)
        {            
            switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:            
                case POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE:
                {
                    if (!((UIButton) ptr.targetObj).IsReleaseEnabled) return;

                    if (_inited && !_isButtonPushed)
                    {
                        _isButtonPushed = true;

                        SoundManager.PlayButtonTapSound();
                                                                        
                        StartCoroutine(OnContinue());
                    }
                    
                    break;
                }
            }
        }
        
        /// <summary>
        /// Orientation is set before anything is hidden, unlike the other paths. The next level is
        /// looked up by map index + 1.
        /// </summary>
        private System.Collections.IEnumerator OnContinue()
        {            
            DestroyStars();

            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;

            LevelSaveData lsd = Storage.Instance.GetLevelSaveDataByMapIndex(_results.LevelSaveData.mapIndex + 1);

            if (lsd != null)
            {
                int ua = User.GetActualLevelSaveDataId();
                // Goes back to the map instead of straight into the next level when that level is
                // in a later episode than the user's actual one, or when it is the user's actual
                // level while the actual map index differs. LastPosOnMap is set to the maximum
                // float before the map opens.
                if ((int)lsd.episodeId > (int)User.actualEpisodeId || (lsd.mapIndex == ua && User.actualMapIndex != ua))
                {
                    UserSaveData.LastPosOnMap = float.MaxValue;
                    
                    yield return StartCoroutine(OnMenu());
                    yield break;
                }
                
                yield return new WaitForSeconds(0.1f);
                
                SoundManager.PlayHidePopupSound();

                yield return StartCoroutine(PlayHideAnim(3));

                CGame.Instance.DestroyGameMode();
                CGame.popupLayer.CloseLevelCompletedGUI();
                CGame.Instance.InitNewGameMode(lsd);
                
                // The same lives check as in restart, applied to the next level.
                if (User.Lifes <= 0 && !User.IsPremium)
                {
                    CGame.popupLayer.ShowNotEnoughLifeGUI(lsd);
                }
                else
                {
                    CGame.popupLayer.ShowStartGamePopupGUI(lsd);
                }
            }
            else
            {
                // No next level in storage, so the map opens instead.
                yield return StartCoroutine(OnMenu());
            }
        }

		/// <summary>
		/// Not guarded by _inited or _isButtonPushed, so it works whenever the button is visible.
		/// Offline, it shows a warning and keeps the button. Otherwise it hides the button and
		/// starts the Facebook login.
		/// </summary>
		private void OnBtn_Facebook_Input(ref POINTER_INFO ptr)
		{
			switch (ptr.evt)
            {
                case POINTER_INFO.INPUT_EVENT.RELEASE:            
                case POINTER_INFO.INPUT_EVENT.RELEASE_OUTSIDE:
                {
                    if (!((UIButton) ptr.targetObj).IsReleaseEnabled) return;

                    SoundManager.PlayButtonTapSound();
                    
                    if (!CGame.Instance.IsInternetReachable())
                    {
                        CGame.popupLayer.ShowInternetReachWarning();
                        return;
                    }

					btn_facebook.gameObject.SetActive(false);
					PluginManager.social.Login(SocialAdapterType.Facebook);
                    
                    break;
                }
            }
		}
        #endregion
    }
}
