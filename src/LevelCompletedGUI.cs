/*
 * Runs the level-completed popup. Init logs an analytics event, fills the labels, wires the
 * buttons, sets up the background and the friend characters, and then starts PlayShowAnim.
 * PlayShowAnim reveals the panel, the earned stars, the counted-up score, the fireworks, the
 * friends list and finally the buttons. Update drives CheckCharacters every frame, which plays
 * jump sounds for the characters that CharacterAnimation has raised. The buttons ignore input
 * until _inited is set at the end of the show sequence, and _isButtonPushed lets only one of menu,
 * restart or continue run. Each of those restores landscape rotation and passes control to the map
 * or to a new game mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;
using ObjectSpace;
using UnityEngine;
using ZenraTra;

public class LevelCompletedGUI : GUIPopup
{
    public GameObject go_anim_comps;
    public Animation starHitAnim;
    public List<PackedSprite> ps_stars;
    public List<LevelCompletedStarAnim> starAnims;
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
    public Transform Character_Friend_DrataNex;
    public Transform Character_Friend_Ordinary;
    public Transform Character_Friend_Fat;
    public Transform Character_Friend_GlowMan;
    public Transform Character_Friend_Magnet;
    public Transform Character_Friend_PetitPac;
    public Transform Character_Friend_Strong;
    public Transform Character_Friend_Ghost;
    public Transform Character_Friend_Rubber;
    /// <summary>
    /// Set by Init and read by almost every later step, so Init must run before the show sequence
    /// or any handler.
    /// </summary>
    private Results _results;
    /// <summary>
    /// Stays false until PlayShowAnim has finished building the friends list. Until then the menu,
    /// restart and continue handlers ignore taps.
    /// </summary>
    private bool _inited;
    private AudioSource audio_pacjump;
    /// <summary>
    /// Stays false until the first CharacterAnimation finishes its rise. Until then CheckCharacters
    /// does nothing, so characters moving into place play no jump sounds.
    /// </summary>
    private bool needToCheckCharacters;
    /// <summary>
    /// Holds Time.realtimeSinceStartup of the last jump sound, used by CheckCharacters to keep at
    /// least 0.05s between sounds.
    /// </summary>
    private float lastSoundTime;
    /// <summary>
    /// Set by the first accepted menu, restart or continue tap and never cleared in this class, so
    /// only one navigation can start.
    /// </summary>
    private bool _isButtonPushed;
    /// <summary>
    /// Friend transforms chosen and positioned by InitEffects, then cut down to the ones actually
    /// placed; DrataNex is always at index 0.
    /// </summary>
    private List<Transform> characters = new List<Transform>();
    /// <summary>
    /// This list and characterSigns run parallel to characters: the previous local y of each
    /// character's first child, and whether it was last seen moving up. CheckCharacters fills both
    /// on its first active call.
    /// </summary>
    private List<float> lastPositions = new List<float>();
    private List<bool> characterSigns = new List<bool>();

    public LevelCompletedGUI()
    {
    }

    public void Init(Results results)
    {
        // Stored before anything else because InitLabels, InitEffects' callers and PlayShowAnim
        // all read _results.
        _results = results;
        AnalyticsManager analytics = PluginManager.analytics;
        // Sends the full score, the star value and the map index, all as strings, with the
        // LevelCompleted event.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("score", results.FullScore.ToString());
        parameters.Add("ss", results.Stars.ToString());
        parameters.Add("id", results.LevelSaveData.mapIndex.ToString());
        analytics.TrackEvent(eEvent.LevelCompleted, parameters, false);
        this.InitLabels();
        this.InitButtons();
        this.InitBgr();
        this.InitEffects();
        // PlayerPrefs.GetInt returns the default 0 when the key is missing, so the ads run unless
        // FirstIAP has been set to a non-zero value.
        if (PlayerPrefs.GetInt("FirstIAP", 0) == 0)
        {
            PluginManager.ads.ShowFullscreenAd(eAdNetwork.Playhaven, "PMF_map");
            PluginManager.ads.CacheFullscreenAd(eAdNetwork.Chartboost, "PMF_map");
        }
        // Started last because the sequence depends on the labels, handlers and character list
        // that the Init calls above have prepared.
        base.StartCoroutine(this.PlayShowAnim());
    }

    protected override void Update()
    {
        base.Update();
        // Runs every frame but only acts once needToCheckCharacters has been set.
        this.CheckCharacters();
        // The first press after forceShow has been cleared sets it again; PlayShowAnim and
        // PlayHideAnim clear it at their start.
        if (!base.forceShow && Input.GetMouseButtonDown(0))
        {
            base.forceShow = true;
            return;
        }
    }

    private void OnDestroy()
    {
        // Stops every coroutine this component started, including the endless loops in
        // CharacterAnimation.
        base.StopAllCoroutines();
    }

    private IEnumerator PlayShowAnim()
    {
        // Everything is hidden first so each piece can be revealed in turn. The darkness camera
        // and plane used during play are switched off behind the popup.
        base.forceShow = false;
        this.btn_menu.gameObject.SetActive(false);
        this.btn_restart.gameObject.SetActive(false);
        this.btn_continue.gameObject.SetActive(false);
        this.btn_facebook.gameObject.SetActive(false);
        this.lbl_highscore.gameObject.SetActive(false);
        this.lbl_score.gameObject.SetActive(false);
        this.ps_scorebgr.gameObject.SetActive(false);
        this.go_friends_comp.SetActive(false);
        this.go_anim_comps.SetActive(false);
        CGame.Instance.DarknessCamera.enabled = false;
        CGame.Instance.DarknessRenderPlane.gameObject.SetActive(false);
        // A first completion hides menu, and a first three-star result hides restart; the
        // remaining buttons are centred. Three buttons sit at -160, 0 and 160, two at -80 and 80,
        // and one at 0. For example, a first completion without three stars leaves restart at -80
        // and continue at 80.
        if (this._results.FirstCompleted)
        {
            if (this._results.First3Star)
            {
                this.btn_menu.gameObject.SetActive(false);
                this.btn_restart.gameObject.SetActive(false);
                this.btn_continue.transform.localPosition = new Vector3(0f, -105f, -1f);
            }
            else
            {
                this.btn_menu.gameObject.SetActive(false);
                this.btn_restart.transform.localPosition = new Vector3(-80f, -105f, -1f);
                this.btn_continue.transform.localPosition = new Vector3(80f, -105f, -1f);
            }
        }
        else if (this._results.First3Star)
        {
            this.btn_menu.transform.localPosition = new Vector3(-80f, -105f, -1f);
            this.btn_restart.gameObject.SetActive(false);
            this.btn_continue.transform.localPosition = new Vector3(80f, -105f, -1f);
        }
        else
        {
            this.btn_menu.transform.localPosition = new Vector3(-160f, -105f, -1f);
            this.btn_restart.transform.localPosition = new Vector3(0f, -105f, -1f);
            this.btn_continue.transform.localPosition = new Vector3(160f, -105f, -1f);
        }
        // Every transform later revealed with ComponentAnimation_Show is first passed to
        // ComponentAnimation_Prepare here.
        LayerGUI.ComponentAnimation_Prepare(this.go_anim_comps.transform);
        LayerGUI.ComponentAnimation_Prepare(this.ps_stars[0].transform);
        LayerGUI.ComponentAnimation_Prepare(this.ps_stars[1].transform);
        LayerGUI.ComponentAnimation_Prepare(this.ps_stars[2].transform);
        LayerGUI.ComponentAnimation_Prepare(this.btn_menu.transform);
        LayerGUI.ComponentAnimation_Prepare(this.btn_restart.transform);
        LayerGUI.ComponentAnimation_Prepare(this.btn_continue.transform);
        LayerGUI.ComponentAnimation_Prepare(this.btn_facebook.transform);
        // Each of bits 256, 16 and 1 in StarsFlag stands for one earned star, matched to ps_stars
        // and starAnims at index 0, 1 and 2. For example, StarsFlag 257 counts two stars, star 0
        // and star 2.
        int starCount = 0;
        if ((this._results.StarsFlag & 256) == 256)
        {
            starCount++;
        }
        if ((this._results.StarsFlag & 16) == 16)
        {
            starCount++;
        }
        if ((this._results.StarsFlag & 1) == 1)
        {
            starCount++;
        }
        if (CGame.gameMode != null)
        {
            CGame.gameMode.PlayResultsSound();
        }
        // Three stars start the confetti at once. Two or more also trigger the two-star fireworks
        // after the star reveals.
        if (starCount >= 3)
        {
            base.StartCoroutine(this.PlayConfetti());
        }
        base.StartCoroutine(this.MainGlow());
        yield return new WaitForSeconds((!base.forceShow) ? 0.2f : 0f);
        // Waits for the whole panel to appear before the score background and shine start.
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.go_anim_comps.transform, 0.2f));
        this.ps_scorebgr.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.05f);
        base.StartCoroutine(this.ShineAnim());
        yield return new WaitForSeconds(0.1f);
        // For each earned star, its fly-in starts, and after 0.4s the hit animation, two sounds
        // and the star pop-in follow. An unearned star is skipped with no delay, so StarsFlag 17
        // reveals stars 1 and 2 at 0.4s intervals.
        if ((this._results.StarsFlag & 256) == 256)
        {
            if (this.starAnims[0] != null)
            {
                base.StartCoroutine(this.starAnims[0].Animate());
            }
            yield return new WaitForSeconds(0.4f);
            this.starHitAnim.Play();
            SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar1, 1);
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
            base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.ps_stars[0].transform, 1f));
        }
        if ((this._results.StarsFlag & 16) == 16)
        {
            if (this.starAnims[1] != null)
            {
                base.StartCoroutine(this.starAnims[1].Animate());
            }
            yield return new WaitForSeconds(0.4f);
            this.starHitAnim.Play();
            SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar2, 1);
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
            base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.ps_stars[1].transform, 1f));
        }
        if ((this._results.StarsFlag & 1) == 1)
        {
            if (this.starAnims[2] != null)
            {
                base.StartCoroutine(this.starAnims[2].Animate());
            }
            yield return new WaitForSeconds(0.4f);
            this.starHitAnim.Play();
            SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_ResultStar3, 1);
            SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
            base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.ps_stars[2].transform, 1f));
        }
        if (starCount >= 2)
        {
            base.StartCoroutine(this.BoomTwoStarsFireworks());
        }
        // ShowScore runs alongside the rest of the sequence. The 0.75s wait only delays the score
        // glow, the fireworks and the shine sprite.
        base.StartCoroutine(this.ShowScore());
        yield return new WaitForSeconds(0.75f);
        base.StartCoroutine(this.GlowEffect(this.scoreGlowEffect.material, 0f, 1.5f, 20f, 2f));
        base.StartCoroutine(this.BoomScoreFireworks());
        this.ps_scoreShine.renderer.enabled = true;
        this.ps_scoreShine.SetState(0);
        // Waits for the friends list to be built before setting _inited, so the buttons become
        // active only after that.
        yield return base.StartCoroutine(this.InitFriendsComp());
        this._inited = true;
        // These conditions match the layout above, so only buttons left visible there are shown.
        if (!this._results.FirstCompleted)
        {
            base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.btn_menu.transform, 0.1f));
        }
        if (!this._results.First3Star)
        {
            base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.btn_restart.transform, 0.1f));
        }
        base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.btn_continue.transform, 0.1f));
        // The characters start rising 1.3s later, each after a further random 1 to 2 seconds
        // inside CharacterAnimation.
        yield return new WaitForSeconds(1.3f);
        foreach (Transform t in this.characters)
        {
            base.StartCoroutine(this.CharacterAnimation(t));
        }
        yield break;
    }

    /// <summary>
    /// btn identifies the tapped button: 1 is menu, 2 restart and 3 continue. That button hides
    /// first and the others follow, skipping any hidden by the layout. Each hide is awaited in
    /// turn, and the whole panel goes last.
    /// </summary>
    private IEnumerator PlayHideAnim(int btn)
    {
        base.forceShow = false;
        if (btn == 1)
        {
            if (!this._results.FirstCompleted)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_menu.transform, 0.1f));
            }
            if (!this._results.First3Star)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_restart.transform, 0f));
            }
            yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_continue.transform, 0.1f));
        }
        else if (btn == 2)
        {
            if (!this._results.First3Star)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_restart.transform, 0.1f));
            }
            if (!this._results.FirstCompleted)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_menu.transform, 0f));
            }
            yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_continue.transform, 0.1f));
        }
        else if (btn == 3)
        {
            yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_continue.transform, 0.1f));
            if (!this._results.FirstCompleted)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_menu.transform, 0.1f));
            }
            if (!this._results.First3Star)
            {
                yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.btn_restart.transform, 0f));
            }
        }
        yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Hide(this.go_anim_comps.transform, 0.3f));
        yield break;
    }

    private void InitLabels()
    {
        this.lbl_fb_challenge.maxHeight = 40f;
        this.lbl_level.maxHeight = 100f;
        // The score, best-score and level labels share the button border colour; the connect label
        // has its own colour.
        this.lbl_score.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        this.lbl_fb_challenge.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR_FACEBOOK;
        this.lbl_highscore.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        this.lbl_level.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
        this.lbl_fb_challenge.SetText(Localization.Localize("GENERAL_connect_friends"));
        this.lbl_score.SetText(string.Empty + Util.FormatCash(this._results.FullScore));
        // The best score comes from User.GetPointInLevel for this map index and is formatted with
        // Util.FormatCash.
        this.lbl_highscore.SetText(string.Format(Localization.Localize("LEVELCOMPLETED_best_score"), Util.FormatCash(User.GetPointInLevel(this._results.LevelSaveData.mapIndex))));
        // The {0} placeholder is wrapped in the mission colour markup first, with [#FFFFFF]
        // switching back to white after it. string.Format then puts the map index in its place.
        this.lbl_level.SetText(string.Format(Localization.Localize("LEVELCOMPLETED_completed_title").Replace("{0}", Smile.FONT_COLOR_MISSION_PARAM + "{0}[#FFFFFF]"), this._results.LevelSaveData.mapIndex));
    }

    private void InitButtons()
    {
        // The four handlers are wired once; the gating lives inside each handler.
        this.btn_menu.SetInputDelegate(new EZInputDelegate(this.OnBtn_Menu_Input));
        this.btn_restart.SetInputDelegate(new EZInputDelegate(this.OnBtn_Restart_Input));
        this.btn_continue.SetInputDelegate(new EZInputDelegate(this.OnBtn_Continue_Input));
        this.btn_facebook.SetInputDelegate(new EZInputDelegate(this.OnBtn_Facebook_Input));
    }

    private void InitBgr()
    {
        // Exactly one of the logged-in and logged-out groups is active. RefreshFriends calls this
        // method again to update them after a login change.
        this.go_logged_in_comp.SetActive(PluginManager.social.IsLoggedIn());
        this.go_logged_out_comp.SetActive(!PluginManager.social.IsLoggedIn());
        // Both tiled sprites are given the full 0 to 1 texture rectangle.
        this.ps_tiled.SetUVs(new Rect(0f, 0f, 1f, 1f));
        this.ps_tiled2.SetUVs(new Rect(0f, 0f, 1f, 1f));
    }

    private void InitEffects()
    {
        // When logged in, both shine quads move down 40 units and are scaled to 600 by 640. This
        // runs only from Init, so a later login does not repeat it.
        if (PluginManager.social.IsLoggedIn())
        {
            this.s_ShineEffect1.transform.Translate(0f, -40f, 0f);
            this.s_ShineEffect2.transform.Translate(0f, -40f, 0f);
            Vector2 scale;
            scale.x = 600f;
            scale.y = 640f;
            this.s_ShineEffect1.transform.localScale = new Vector3(scale.x, scale.y, 1f);
            this.s_ShineEffect2.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        }
        // The confetti stays hidden until PlayConfetti moves and starts it.
        this.leftConfetti.gameObject.SetActive(false);
        this.rightConfetti.gameObject.SetActive(false);
        foreach (MapLevel mapLevel in MapLevel.GetMapLevelList())
        {
            // Collects the friend character of every level up to the user's actual map index whose
            // character type is non-zero and not DrataNex.
            if (mapLevel.index <= User.actualMapIndex && (int)mapLevel.characterType != 0 && mapLevel.characterType != LevelElement.eElementType.Character_Friend_DrataNex)
            {
                this.AddCharacter(mapLevel.characterType);
            }
        }
        // The order is random, so a different set survives the width cut below each time.
        Util.Shuffle<Transform>(this.characters);
        // DrataNex is inserted after the shuffle so it is always placed first, at -350. The filter
        // above excludes it so it is not added twice.
        this.characters.Insert(0, this.Character_Friend_DrataNex);
        // Characters alternate left and right, starting at 350 units and moving 85 further out
        // after each pair, until the offset passes half the screen width minus 50. For example,
        // with width 1024 the limit is 462. The first two sit at -350 and +350, the next two at
        // -435 and +435, and then the offset 520 stops the loop with count 4.
        int side = -1;
        float startOffset = 350f;
        float maxOffset = GfxSettings.Instance().GetScreenWidth() / 2f - 50f;
        float offset = startOffset;
        int step = 85;
        int count = 0;
        foreach (Transform character in this.characters)
        {
            // Each character also moves down 300 world units; CharacterAnimation later lifts it
            // 300 local units.
            character.Translate((float)side * offset, -300f, 0f, Space.World);
            count++;
            side = -side;
            if (side < 0)
            {
                offset += (float)step;
                if (offset > maxOffset)
                {
                    break;
                }
            }
        }
        // Keeps only the characters placed above. When the list runs out before the width limit,
        // count equals the list size and nothing is removed.
        this.characters.RemoveRange(count, this.characters.Count - count);
    }

    private void AddCharacter(LevelElement.eElementType type)
    {
        // Maps a level character type to its transform. Any other type, DrataNex included, adds
        // nothing.
        switch (type)
        {
            case LevelElement.eElementType.Character_Friend_Ordinary:
                this.characters.Add(this.Character_Friend_Ordinary);
                break;
            case LevelElement.eElementType.Character_Friend_Fat:
                this.characters.Add(this.Character_Friend_Fat);
                break;
            case LevelElement.eElementType.Character_Friend_Ghost:
                this.characters.Add(this.Character_Friend_Ghost);
                break;
            case LevelElement.eElementType.Character_Friend_GlowMan:
                this.characters.Add(this.Character_Friend_GlowMan);
                break;
            case LevelElement.eElementType.Character_Friend_Magnet:
                this.characters.Add(this.Character_Friend_Magnet);
                break;
            case LevelElement.eElementType.Character_Friend_PetitPac:
                this.characters.Add(this.Character_Friend_PetitPac);
                break;
            case LevelElement.eElementType.Character_Friend_Strong:
                this.characters.Add(this.Character_Friend_Strong);
                break;
            case LevelElement.eElementType.Charecter_Friend_Rubber:
                this.characters.Add(this.Character_Friend_Rubber);
                break;
        }
    }

    private IEnumerator CharacterAnimation(Transform t)
    {
        // The random delay staggers the characters so they do not rise together.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
        t.gameObject.SetActive(true);
        Animation anim = t.GetChild(0).animation;
        anim.Stop();
        anim.Play("ResultPACanim1");
        // Starting the clip at a random time puts each character's bounce out of phase with the
        // others.
        float animLength = anim[anim.clip.name].length;
        float ant = UnityEngine.Random.Range(0f, animLength);
        anim[anim.clip.name].time = ant;
        Vector3 opos = t.localPosition;
        Vector3 npos = opos + new Vector3(0f, 300f, 0f);
        float tim = 0f;
        // tim grows by real frame time, so the 300-unit rise takes about one second.
        while (tim <= 1f)
        {
            t.transform.localPosition = Vector3.Lerp(opos, npos, tim);
            tim += Time.deltaTime;
            yield return 0;
        }
        // Snaps to the exact end point, since the loop stops with tim just over 1.
        t.transform.localPosition = npos;
        this.needToCheckCharacters = true;
        // Waits for the rest of the current clip so the loop below switches clips at a clip
        // boundary.
        yield return new WaitForSeconds(animLength - anim[anim.clip.name].time);
        while (true)
        {
            // Each cycle picks ResultPACanim1 with 75 percent chance and ResultPACanim2 otherwise.
            // It always waits the length of the first clip.
            anim.CrossFade((!(UnityEngine.Random.Range(0f, 1f) < 0.75f)) ? "ResultPACanim2" : "ResultPACanim1");
            yield return new WaitForSeconds(animLength);
        }
    }

    private IEnumerator ShineAnim()
    {
        // If either shine renderer is missing, no shine plays.
        if (this.s_ShineEffect1 == null || this.s_ShineEffect2 == null)
        {
            yield break;
        }
        Material mat1 = this.s_ShineEffect1.material;
        Material mat2 = this.s_ShineEffect2.material;
        // The offset sweeps from -1.2 to 1.2 at 4 units per second, about 0.6s. The second
        // material runs the mirror value, so the two shines cross. The final values are set after
        // the loop because the last step overshoots.
        float t = -1.2f;
        while (t < 1.2f)
        {
            mat1.SetFloat(ShaderID._Offset, t);
            mat2.SetFloat(ShaderID._Offset, -t);
            t += Time.deltaTime * 4f;
            yield return 0;
        }
        mat1.SetFloat(ShaderID._Offset, 1.2f);
        mat2.SetFloat(ShaderID._Offset, -1.2f);
        yield break;
    }

    private void CheckCharacters()
    {
        // Detects the bottom of each bounce: the child's y starting to rise after falling plays
        // one jump sound.
        if (this.needToCheckCharacters && this.characters != null)
        {
            // Filled once, after layout and trimming, so indexes match characters. Signs start
            // true so the first upward frame makes no sound.
            if (this.lastPositions.Count == 0 && this.characters.Count > 0)
            {
                for (int i = 0; i < this.characters.Count; i++)
                {
                    this.lastPositions.Add(this.characters[i].GetChild(0).transform.localPosition.y);
                    this.characterSigns.Add(true);
                }
            }
            float posY = 0f;
            // Only the first four characters are checked.
            for (int j = 0; j < this.characters.Count && j < 4; j++)
            {
                posY = this.characters[j].GetChild(0).transform.localPosition.y;
                if (posY - this.lastPositions[j] > 0f && !this.characterSigns[j])
                {
                    this.characterSigns[j] = true;
                    // With more than four characters, sounds are kept at least 0.05s apart. With
                    // four or fewer, each bounce plays.
                    if (Time.realtimeSinceStartup - this.lastSoundTime > 0.05f || this.characters.Count <= 4)
                    {
                        this.lastSoundTime = Time.realtimeSinceStartup;
                        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_PacJump, 1);
                    }
                }
                if (posY - this.lastPositions[j] < 0f && this.characterSigns[j])
                {
                    this.characterSigns[j] = false;
                }
                this.lastPositions[j] = posY;
            }
        }
    }

    private IEnumerator PlayConfetti()
    {
        // The emitters move outward by half the screen width to the two sides, play for 2.3s, and
        // then stop with a bang sound.
        float widthp2 = GfxSettings.Instance().GetScreenWidth() / 2f;
        this.leftConfetti.transform.Translate(-widthp2, 0f, 0f, Space.World);
        this.rightConfetti.transform.Translate(widthp2, 0f, 0f, Space.World);
        this.leftConfetti.gameObject.SetActive(true);
        this.rightConfetti.gameObject.SetActive(true);
        this.leftConfetti.Play();
        this.rightConfetti.Play();
        yield return new WaitForSeconds(2.3f);
        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ConfettiBumm, 1);
        if (this.leftConfetti != null)
        {
            this.leftConfetti.Stop();
        }
        if (this.rightConfetti != null)
        {
            this.rightConfetti.Stop();
        }
        yield break;
    }

    private IEnumerator MainGlow()
    {
        // The main glow starts 0.65s after the show sequence begins, while the panel is appearing.
        yield return new WaitForSeconds(0.65f);
        if (this.glowEffect != null)
        {
            base.StartCoroutine(this.GlowEffect(this.glowEffect.material, 0f, 2f, 60f, 3f));
        }
        yield break;
    }

    /// <summary>
    /// Ramps the _Sat float from minSat to maxSat at inSpeed per second, then back at outSpeed per
    /// second. For the score glow, inSpeed 20 takes about 0.05s up and outSpeed 2 about 0.5s down.
    /// minSat is set at the end because the last step undershoots.
    /// </summary>
    private IEnumerator GlowEffect(Material mat, float minSat, float maxSat, float inSpeed, float outSpeed)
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
        yield break;
    }

    private IEnumerator BoomScoreFireworks()
    {
        // Fireworks go off in list order, 0.1 to 0.2s apart; null entries are skipped with no
        // wait.
        foreach (Firework fw in this.scoreFireworks)
        {
            if (!(fw == null))
            {
                fw.Boom();
                SoundManager.PlayRandomParticleBumm();
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
            }
        }
        yield break;
    }

    private IEnumerator BoomTwoStarsFireworks()
    {
        // Same as the score fireworks but faster, 0.05 to 0.1s apart.
        foreach (Firework fw in this.twoStarsFireworks)
        {
            if (!(fw == null))
            {
                fw.Boom();
                SoundManager.PlayRandomParticleBumm();
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.1f));
            }
        }
        yield break;
    }

    private IEnumerator ShowScore()
    {
        AudioSource au = null;
        // The count-up runs only on a first completion; otherwise the final score is shown at
        // once.
        if (this._results.FirstCompleted)
        {
            List<int> indexes = new List<int>();
            // The step is FullScore / 75 + 1, which gives about 75 or fewer frames. For example,
            // 1500 gives a step of 21 and values 0, 21 and so on up to 1491, 72 in all. A score of
            // 0 adds nothing and goes straight to the final label.
            for (int i = 0; i < this._results.FullScore; i += this._results.FullScore / 75 + 1)
            {
                indexes.Add(i);
            }
            foreach (int i2 in indexes)
            {
                if (au == null)
                {
                    // The first step starts the loop sound and each later step raises its pitch by
                    // 0.05, so 72 steps end 3.55 above the start.
                    au = SoundManager.Instance.PlayForResult(SoundManager.eSoundClip.Game_freeTimeLoop, 1, true);
                }
                else
                {
                    au.pitch = au.pitch + 0.05f;
                }
                // Intermediate values are plain integers; only the final value below goes through
                // Util.FormatCash.
                this.lbl_score.SetText(string.Format(string.Empty + i2, new object[0]));
                yield return new WaitForSeconds(0.02f);
            }
            if (au != null)
            {
                au.Stop();
            }
        }
        this.lbl_score.SetText(string.Empty + Util.FormatCash(this._results.FullScore));
        this.lbl_score.gameObject.SetActive(true);
        yield break;
    }

    private IEnumerator InitFriendsComp()
    {
        // Treats a non-null SocialPlayer.players list as logged in. InitBgr checks
        // PluginManager.social.IsLoggedIn instead.
        bool loggedIn = !(SocialPlayer.players == null);
        if (loggedIn)
        {
            this.go_friends_comp.SetActive(true);
            this.btn_facebook.gameObject.SetActive(false);
            if (this.friends_scr_list != null)
            {
                // Clearing first keeps RefreshFriends from adding the same rows twice.
                this.friends_scr_list.ClearList(true);
            }
            List<SocialPlayer> friends = null;
            if (SocialPlayer.players != null)
            {
                friends = new List<SocialPlayer>(SocialPlayer.players);
            }
            else
            {
                friends = new List<SocialPlayer>();
            }
            // Sorts by each friend's points on this level, highest first. A friend with no entry
            // for the level counts as 0, and if several entries match, the last one wins.
            friends.Sort(delegate(SocialPlayer x, SocialPlayer y)
            {
                int xPoints = 0;
                int yPoints = 0;
                foreach (LevelStars levelStars in x.completedLevels)
                {
                    if (levelStars.mapIndex == this._results.LevelSaveData.mapIndex)
                    {
                        xPoints = levelStars.points;
                    }
                }
                foreach (LevelStars levelStars2 in y.completedLevels)
                {
                    if (levelStars2.mapIndex == this._results.LevelSaveData.mapIndex)
                    {
                        yPoints = levelStars2.points;
                    }
                }
                return yPoints.CompareTo(xPoints);
            }
            );
            if (friends != null)
            {
                foreach (SocialPlayer friend in friends)
                {
                    // Only friends with more than zero points here get a row, each an instantiated
                    // copy of the prefab added to the scroll list.
                    if (friend != null && friend.GetPointsInLevel(this._results.LevelSaveData.mapIndex) > 0)
                    {
                        LevelCompletedFriendGUI lcfg = UnityEngine.Object.Instantiate(this.p_levelCompletedFriendGUI) as LevelCompletedFriendGUI;
                        lcfg.Init(this._results.LevelSaveData, friend);
                        this.friends_scr_list.AddItem(lcfg.GetComponent<UIListItemContainer>());
                    }
                }
            }
        }
        else
        {
            // Without friend data, the list is hidden and the connect button is shown instead.
            this.go_friends_comp.SetActive(false);
            yield return base.StartCoroutine(LayerGUI.ComponentAnimation_Show(this.btn_facebook.transform, 0.1f));
        }
        yield break;
    }

    /// <summary>
    /// Updates the login-dependent groups and rebuilds the friends list without replaying the rest
    /// of the popup.
    /// </summary>
    public void RefreshFriends()
    {
        this.InitBgr();
        base.StartCoroutine(this.InitFriendsComp());
    }

    private void DestroyStars()
    {
    }

    private void OnBtn_Menu_Input(ref POINTER_INFO ptr)
    {
        POINTER_INFO.INPUT_EVENT evt = ptr.evt;
        // Acts on TAP or RELEASE, only when the button reports release enabled. Before _inited, or
        // after any navigation button has fired, the tap does nothing.
        if (evt == POINTER_INFO.INPUT_EVENT.TAP || evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
            {
                return;
            }
            if (this._inited && !this._isButtonPushed)
            {
                this._isButtonPushed = true;
                SoundManager.PlayButtonTapSound();
                // Continue sets this when it goes through the map, so the map opens the next level.
                CGame.IsResultsGUIContinueClick = false;
                base.StartCoroutine(this.OnMenu());
            }
        }
    }

    private IEnumerator OnMenu()
    {
        this.DestroyStars();
        // A short pause lets the tap sound play before the hide sound and animation.
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlayHidePopupSound();
        yield return base.StartCoroutine(this.PlayHideAnim(1));
        // Allows landscape rotation only before leaving, for the map.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
        // The game mode is destroyed before the popup closes and the map opens.
        CGame.Instance.DestroyGameMode();
        CGame.popupLayer.CloseLevelCompletedGUI();
        CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
        yield break;
    }

    private void OnBtn_Restart_Input(ref POINTER_INFO ptr)
    {
        POINTER_INFO.INPUT_EVENT evt = ptr.evt;
        // Uses the same gating as the menu button.
        if (evt == POINTER_INFO.INPUT_EVENT.TAP || evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
            {
                return;
            }
            if (this._inited && !this._isButtonPushed)
            {
                this._isButtonPushed = true;
                SoundManager.PlayButtonTapSound();
                base.StartCoroutine(this.OnRestart());
            }
        }
    }

    private IEnumerator OnRestart()
    {
        this.DestroyStars();
        yield return new WaitForSeconds(0.1f);
        SoundManager.PlayHidePopupSound();
        yield return base.StartCoroutine(this.PlayHideAnim(2));
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
        CGame.Instance.DestroyGameMode();
        CGame.popupLayer.CloseLevelCompletedGUI();
        // Prepares a new game mode for the same level. Then, unless the player is premium, having
        // no lives shows the not-enough-life popup instead of the start popup.
        CGame.Instance.InitNewGameMode(this._results.LevelSaveData);
        if (User.Lifes <= 0 && !User.IsPremium)
        {
            CGame.popupLayer.ShowNotEnoughLifeGUI(this._results.LevelSaveData);
        }
        else
        {
            CGame.popupLayer.ShowStartGamePopupGUI(this._results.LevelSaveData);
        }
        yield break;
    }

    private void OnBtn_Continue_Input(ref POINTER_INFO ptr)
    {
        POINTER_INFO.INPUT_EVENT evt = ptr.evt;
        // Uses the same gating as the menu button.
        if (evt == POINTER_INFO.INPUT_EVENT.TAP || evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
            {
                return;
            }
            if (this._inited && !this._isButtonPushed)
            {
                this._isButtonPushed = true;
                SoundManager.PlayButtonTapSound();
                base.StartCoroutine(this.OnContinue());
            }
        }
    }

    private IEnumerator OnContinue()
    {
        this.DestroyStars();
        // The rotation is set here before the branch because the direct path below skips OnMenu,
        // which would otherwise set it.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
        // The next level is looked up by map index plus one; when there is none, control goes to
        // the map.
        LevelSaveData lsd = Storage.Instance.GetLevelSaveDataByMapIndex(this._results.LevelSaveData.mapIndex + 1);
        if (lsd != null)
        {
            int actualMapIndex = User.GetActualLevelSaveDataId();
            // Goes through the map when the next level is in a later episode than
            // User.actualEpisodeId, or when it is the level GetActualLevelSaveDataId returns while
            // User.actualMapIndex differs from it. Otherwise the next level starts directly.
            if (lsd.episodeId > User.actualEpisodeId || (lsd.mapIndex == actualMapIndex && User.actualMapIndex != actualMapIndex))
            {
                // float.MaxValue means no saved map position, so the map centres on the current
                // level.
                UserSaveData.LastPosOnMap = float.MaxValue;
                CGame.IsResultsGUIContinueClick = true;
                yield return base.StartCoroutine(this.OnMenu());
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
                SoundManager.PlayHidePopupSound();
                // The direct path hides the buttons with continue first, then tears down the old
                // game mode and prepares the next level.
                yield return base.StartCoroutine(this.PlayHideAnim(3));
                CGame.Instance.DestroyGameMode();
                CGame.popupLayer.CloseLevelCompletedGUI();
                CGame.Instance.InitNewGameMode(lsd);
                // As with restart, a non-premium player with no lives gets the not-enough-life
                // popup for the next level.
                if (User.Lifes <= 0 && !User.IsPremium)
                {
                    CGame.popupLayer.ShowNotEnoughLifeGUI(lsd);
                }
                else
                {
                    CGame.popupLayer.ShowStartGamePopupGUI(lsd);
                }
            }
        }
        else
        {
            yield return base.StartCoroutine(this.OnMenu());
        }
        yield break;
    }

    private void OnBtn_Facebook_Input(ref POINTER_INFO ptr)
    {
        POINTER_INFO.INPUT_EVENT evt = ptr.evt;
        // This button does not check _inited or _isButtonPushed, so it works during the show
        // sequence.
        if (evt == POINTER_INFO.INPUT_EVENT.TAP || evt == POINTER_INFO.INPUT_EVENT.RELEASE)
        {
            if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
            {
                return;
            }
            SoundManager.PlayButtonTapSound();
            // Without a connection a warning shows and the button stays. Otherwise the button
            // hides and the login starts.
            if (!CGame.Instance.IsInternetReachable())
            {
                CGame.popupLayer.ShowInternetReachWarning();
                return;
            }
            this.btn_facebook.gameObject.SetActive(false);
            PluginManager.social.Login(ZenraTra.Plugins.Social.SocialAdapterType.Facebook);
        }
    }
}
