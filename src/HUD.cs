/*
 * Turns touch input into Physics.gravity and runs the in-game overlay: the score label, the
 * level-end countdown, the level-mission popups and the slow-time and cherry animations. Each
 * LateUpdate reads UserSaveData.Control and picks one input path: screen-half touch zones, a
 * snapped eight-way D-pad or an analog joystick. Each path writes the x and y of the global
 * Physics.gravity, which the on-screen arrow handlers also write. Init must run first: until it
 * does, sensitivity is 0 and the touch split points hold their field defaults. Slow time is a
 * coroutine chain that pauses the level, plays the button and egg-timer effects, then unpauses and
 * spends one slowtime item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenraTra;

/// <summary>
/// A GUIMenu whose public fields are scene references set in the inspector; the private fields hold
/// the touch thresholds and state that the input methods share between frames.
/// </summary>
public class HUD : GUIMenu
{
    public UIButton		btn_pause;
    public UIButton		btn_slowtime;
    public GameObject	ps_head;
    public LevelMissionCompleteEffect	levelMissionCompleteEffect;

    public UIButton	btn_joyPad;
    public UIButton	btn_joyStick;
    public UIButton btn_left;
    public UIButton btn_right;
    public UIButton btn_up;
    public UIButton btn_down;
    public GameObject leftControls;
    public GameObject rightControls;
    public GameObject joy;
    public GameObject dPad;
    public SpriteText	lbl_time;
    public SpriteText	lbl_score;
    public Transform	s_eggTimer; //activate on slowtime
    public Transform	s_slowBtnEffect;
    public Transform	s_slowShine;
    public SpriteText	lbl_helper_timeslowdown_count;
    public GameObject	go_diedpacs_comp;
    public LevelEndCounterGUI	p_LevelEndCounterGUI;
    /// <summary>
    /// The live copy of p_LevelEndCounterGUI; SetLevelEndCounterGUI creates it on its first valid
    /// call and reuses it afterwards.
    /// </summary>
    LevelEndCounterGUI levelEndCounterGUI;
    public HUD_Score    p_HUD_Score;
    public Transform    cherryUseAnim;

    /// <summary>
    /// Starts at -1 so that the first SetScore call, including SetScore(0) from Init, always writes
    /// the label.
    /// </summary>
    int _lastScore = -1;
    /// <summary>
    /// The looping ticking sound started with the level-end counter; it is parented to the HUD, and
    /// DestroyEndCounter stops and destroys it.
    /// </summary>
    AudioSource audio_endcounter = null;
    /// <summary>
    /// Multiplier on GameMode.GravityForce for every input path; UpdateSensitivity sets it.
    /// </summary>
    float sensitivity;
    /// <summary>
    /// Screen-pixel split points for the plain touch mode; PositionThis overwrites both defaults of
    /// 180.
    /// </summary>
    float p_btn_left_right = 180;
    float p_btn_up_down = 180;
    float p_screen_middle;
    /// <summary>
    /// Screen-pixel drag length that gives full strength in joystick and D-pad modes; longer drags
    /// are capped at full strength.
    /// </summary>
    float touchRadius = 100;
    Vector3 currentDPadPos = Vector3.zero;
    /// <summary>
    /// World-unit radius and dead zone used by UpdateTouch2 alone.
    /// </summary>
    float dPadRad = 80f;
    float dPadThreshold = 20f;
    bool noIap = false;
    /// <summary>
    /// Screen position where the current press began; Vector3.zero means no press is active.
    /// </summary>
    Vector3 pressStartPos = Vector3.zero;
    bool isTouching = false;
    /// <summary>
    /// Starts true so that InitButtons' call to ShowControl2Buttons(false) sees a change and
    /// deactivates the dPad.
    /// </summary>
    bool prevControl2ShowState = true;
    /// <summary>
    /// Both grow with each OnCompleteLevelMission call; the positions let later popups be moved
    /// away from earlier ones.
    /// </summary>
    int completedLevelmissionCount = 0;
    List<Vector3> completedLevelmissionPositions = new List<Vector3>();
    /// <summary>
    /// Cleared when slow time is used, and nothing in this class sets it back, so slow time starts
    /// at most once per HUD instance.
    /// </summary>
    bool is_helper_timeslowdown_enabled = true;

    #region Methods
    // Use this for initialization
    public void Init()
    {
        // Buttons are wired and shown before PositionThis sets the touch thresholds; SetScore(0)
        // shows "00000".
        InitLabels();
        InitButtons();
        SetTime(0, 0);
        SetScore(0);
        InitBackButton(() => { OnPause(); });
        UpdateHelperCount();
        PositionThis();
        UpdateSensitivity();
    }

    void LateUpdate()
    {
        // Plain touch mode clears the x and y of gravity each frame and keeps z, then lets each
        // touch set one axis.
        if (UserSaveData.Control == UserSaveData.eControl.touch)
        {
			Vector3 vec = Physics.gravity;
			vec.x = 0;
			vec.y = 0;
			Physics.gravity = vec;
			
		    if (Input.touchCount == 1) UpdateTouch(0);

            // With two touches each one sets its own axis; if both are on the same half, the
            // second overwrites the first. With three or more touches, no axis is set and gravity
            // stays at zero x and y.
            if (Input.touchCount == 2)
            {
                UpdateTouch(0);
                UpdateTouch(1);
            }

            if (Input.touchCount == 0)
            {
                vec = Physics.gravity;
                vec.x = 0;
                vec.y = 0;
                Physics.gravity = vec;
            }
        }
        else if (UserSaveData.Control == UserSaveData.eControl.touch_d)    //dpad
        {
           UpdateTouch_DPAD();
        }
        else if (UserSaveData.Control == UserSaveData.eControl.touch_j)    //joy stick
        {
            UpdateTouch_JoyStick();
        }
    }

    /// <summary>
    /// Uses the mouse API, which Unity also feeds from the first touch. pressStartPos equal to
    /// Vector3.zero means no press is active, so a press exactly at the screen origin counts as no
    /// press.
    /// </summary>
    void UpdateTouch_JoyStick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            CGame.gameMode._hud.ShowJoystick(true);
            pressStartPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            CGame.gameMode._hud.ShowJoystick(false);
            pressStartPos = Vector3.zero;
        }

        // Example: a drag 50 px right with touchRadius 100 gives magn 50 and unitDiff (1,0,0), so
        // gravity is (0.5 * GravityForce * sensitivity, 0, 0). z becomes 0 because diff.z was
        // cleared.
        if (pressStartPos != Vector3.zero)
        {
            Vector3 curTouchPos;
            curTouchPos = Input.mousePosition;
            Vector3 diff = curTouchPos - pressStartPos;
            diff.z = 0;
            float magn = diff.magnitude;
            Vector3 unitDiff = diff.normalized;
            // The cap on diff only limits where the stick sprite is drawn; the force is limited
            // separately by Clamp01.
            if (magn > touchRadius) diff = diff.normalized * touchRadius;


            Physics.gravity = unitDiff * (Mathf.Clamp01(magn / touchRadius) * CGame.gameMode.GravityForce * sensitivity);
            CGame.gameMode._hud.UpdateJoystick(pressStartPos, diff + pressStartPos);
        }
        else
        {
            // While nothing is pressed, gravity points only along +z, with a strength of 50.
            Physics.gravity = new Vector3(0, 0, 50);
        }
    }

    void UpdateTouch_DPAD()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressStartPos = Input.mousePosition;
            // The D-pad sprite is placed at the press point, converted from screen space into
            // GUI-camera world space.
            ShowControl2Buttons(true, CGame.Instance.GUICamera.ScreenToWorldPoint(pressStartPos));
        }

        if (Input.GetMouseButtonUp(0))
        {
            pressStartPos = Vector3.zero;
            ShowControl2Buttons(false, pressStartPos);
        }
        // x and y are cleared before either branch, so only the current press decides the
        // direction.
        Vector3 vec0 = Physics.gravity;
        vec0.x = 0;
        vec0.y = 0;
        Physics.gravity = vec0;

        if (pressStartPos != Vector3.zero)
        {
            Vector3 curTouchPos;
            curTouchPos = Input.mousePosition;
            Vector3 diff = curTouchPos - pressStartPos;
            diff.z = 0;
            float magn = diff.magnitude;
            Vector3 unitDiff = diff.normalized;
            if (magn > touchRadius) diff = diff.normalized * touchRadius;

            // Vector3.Angle is unsigned (0 to 180 degrees from up), so the angle picks one of five
            // 45-degree sectors on the right side, and the sign of diff.x later mirrors the result
            // to the left.
            float angle = Vector3.Angle(Vector3.up, unitDiff);
            if (angle < 22.5f)
            {
                unitDiff.y = 1;
                unitDiff.x = 0;
            }
            else if (angle < 67.5f)
            {
                unitDiff.y = 1;
                unitDiff.x = 1;
            }
            else if (angle < 112.5f)
            {
                unitDiff.y = 0;
                unitDiff.x = 1;
            }
            else if (angle < 157.5f)
            {
                unitDiff.y = -1;
                unitDiff.x = 1;
            }
            else
            {
                unitDiff.y = -1;
                unitDiff.x = 0;
            }

            // Example: a drag of (-30, 30) has an angle of 45 degrees, which snaps to (1,1) and
            // becomes (-1,1) here. Diagonal results are not normalized, so they are about 1.41
            // times as strong as straight ones.
            if (diff.x < 0) unitDiff.x = unitDiff.x * -1;
            
            Physics.gravity = unitDiff * (Mathf.Clamp01(magn / touchRadius) * CGame.gameMode.GravityForce * sensitivity);
        }
        else
        {
            // With no press, gravity is the same +z-only vector of strength 50 as in joystick
            // mode.
            Physics.gravity = new Vector3(0, 0, 50);
        }
    }

    void UpdateTouch(int touchIndex)
    {
        // The left half of the screen drives x and the right half drives y; each half is split
        // again by the thresholds from PositionThis.
        if (Input.touches[touchIndex].position.x < p_screen_middle) // left
        {
            if (Input.touches[touchIndex].position.x < p_btn_left_right) // left
            {
                Vector3 vec = Physics.gravity;
                vec.x = -CGame.gameMode.GravityForce * sensitivity;
                Physics.gravity = vec;
            }
            else
            {
                Vector3 vec = Physics.gravity;
                vec.x = CGame.gameMode.GravityForce * sensitivity;
                Physics.gravity = vec;
            }
        }
        else
        {
            if (Input.touches[touchIndex].position.y < p_btn_up_down) // down
            {
                Vector3 vec = Physics.gravity;
                // Vertical values carry a constant -10, so with sensitivity 1.425 an up press
                // gives 1.425G - 10 and a down press gives -1.425G - 10, where G is GravityForce.
                vec.y = -CGame.gameMode.GravityForce * sensitivity - 10;
                Physics.gravity = vec;
            }
            else
            {
                Vector3 vec = Physics.gravity;
                vec.y = CGame.gameMode.GravityForce * sensitivity - 10;
                Physics.gravity = vec;
            }
        }
    }
    
    void UpdateTouch2()
    {
        // This scheme reads touch 0 in GUI-camera world space, anchors at the press point and
        // drives each axis separately.
        if (Input.touchCount < 1)
        {
            ShowControl2Buttons(false, Vector3.zero);
            isTouching = false;
            return;
        }

        Vector3 vec0 = Physics.gravity;
        vec0.x = 0;
        vec0.y = 0;
        Physics.gravity = vec0;

        Vector3 screenTouchPos = Input.touches[0].position;
        Vector3 worldTouchPos = CGame.Instance.GUICamera.ScreenToWorldPoint(screenTouchPos);

        if(Input.GetMouseButtonDown(0))
        {
            ShowControl2Buttons(true, worldTouchPos);
            currentDPadPos = worldTouchPos;
            isTouching = true;
        }
        else if(Input.GetMouseButtonUp(0))
        {
            ShowControl2Buttons(false, Vector3.zero);
            isTouching = false;
        }
        // Presses and releases come from the mouse-button API, while the position comes from
        // touches[0]; movement is applied only between a press and its release.
        if (!isTouching) return;
        
            float dx = Mathf.Abs(worldTouchPos.x - currentDPadPos.x);
            // Each axis has a dead zone of dPadThreshold; beyond it, the strength is dx / dPadRad
            // clamped to 1, so dx = 40 gives half strength and 80 or more gives full strength.
            if (dx > dPadThreshold)
            {
                if (worldTouchPos.x < currentDPadPos.x) // left
                {
                    vec0 = Physics.gravity;
                    vec0.x = -CGame.gameMode.GravityForce * sensitivity * Mathf.Clamp01(dx / dPadRad);
                    Physics.gravity = vec0;
                }
                else
                {
                    vec0 = Physics.gravity;
                    vec0.x = CGame.gameMode.GravityForce * sensitivity * Mathf.Clamp01(dx / dPadRad);
                    Physics.gravity = vec0;
                }
            }

            float dy = Mathf.Abs(worldTouchPos.y - currentDPadPos.y);
            if (dy > dPadThreshold)
            {
                if (worldTouchPos.y < currentDPadPos.y) // down
                {
                    vec0 = Physics.gravity;
                    vec0.y = -CGame.gameMode.GravityForce * sensitivity * Mathf.Clamp01(dy / dPadRad) - 10f;
                    Physics.gravity = vec0;
                }
                else
                {
                    vec0 = Physics.gravity;
                    vec0.y = CGame.gameMode.GravityForce * sensitivity * Mathf.Clamp01(dy / dPadRad) - 10f;
                    Physics.gravity = vec0;
                }
            }
    }

    public void UpdateSensitivity()
    {
        // The stored value is offset by 0.7, so the default of 0.725 gives a sensitivity of 1.425.
        sensitivity = PlayerPrefs.GetFloat("GyroSensitivity", 0.725f) + 0.7f;
    }

    public void ShowControlButtons(bool b)
    {
        btn_left.gameObject.SetActive(b);
        btn_right.gameObject.SetActive(b);
        btn_up.gameObject.SetActive(b);
        btn_down.gameObject.SetActive(b);
    }

    public void ShowControl2Buttons(bool b, Vector3 worldPos)
    {
        // The sprite follows worldPos on every call, even while hidden, and keeps its own z.
        Vector3 pos = dPad.transform.position;
        pos.x = worldPos.x;
        pos.y = worldPos.y;
        dPad.transform.position = pos;
        
        // SetActive is called only when the requested state differs from the last one applied.
        if (b != prevControl2ShowState)
        {
            dPad.SetActive(b);
            prevControl2ShowState = b;
        }
    }

    public void ShowJoystick(bool b)
    {
        btn_joyPad.gameObject.SetActive(b);
        btn_joyStick.gameObject.SetActive(b);
    }

    public void UpdateJoystick(Vector3 padPos, Vector3 stickPos)
    {
        // Both points come in as screen positions; z is fixed at -25 for both sprites.
        Vector3 pos = CGame.Instance.GUICamera.ScreenToWorldPoint(padPos);
        pos.z = -25f;
        btn_joyPad.transform.localPosition = pos;

        pos = CGame.Instance.GUICamera.ScreenToWorldPoint(stickPos);
        pos.z = -25f;
        btn_joyStick.transform.localPosition = pos;
    }

    void InitLabels()
    {
    }
	
    void InitButtons()
    {
		// Only the pause and slow-time buttons get input delegates here.
		btn_pause.SetInputDelegate( OnBtn_Pause_Input );
		btn_slowtime.SetInputDelegate( OnBtn_SlowTime_Input );

        ShowControl2Buttons(false, Vector3.zero);
        // The arrow buttons are visible only in plain touch mode; the D-pad and joystick stay
        // hidden until a press shows them.
        ShowControlButtons(UserSaveData.Control == UserSaveData.eControl.touch);
        ShowJoystick(false);
    }

    public void SetLevelEndCounterGUI(float time)
    {
        // Values above 30 or below 0 are ignored. The first accepted value creates the counter at
        // z -100 in front of the HUD and starts the looping tick once; later calls only update the
        // time.
        if (time > 30 || time < 0) return;
        if (levelEndCounterGUI == null)
        {
            levelEndCounterGUI = Instantiate(p_LevelEndCounterGUI) as LevelEndCounterGUI;
            levelEndCounterGUI.transform.parent = this.transform;
            levelEndCounterGUI.transform.localPosition = new Vector3(0, 0, -100);
            levelEndCounterGUI.Init();
            if (audio_endcounter == null)
            {
                audio_endcounter = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EndGameCounterTicking, 0, true);
                if (audio_endcounter != null)
                {
                    audio_endcounter.transform.parent = this.transform;
                }
            }
        }
        levelEndCounterGUI.SetTime(time);

    }

    public void SetTime(float time, float timeLimit)
    {
    }

    public void SetScore(int score)
    {
        if (_lastScore != score)
        {
            _lastScore = score;
            string strScore = "" + score;
            // Left-pads with zeros to five characters: 42 becomes "00042", and a score with five
            // or more digits is left as it is.
            int lenScore = 5 - strScore.Length;
            if (lenScore > 0)
            {
                for (int i = 0; i < lenScore; i++)
                {
                    strScore = "0" + strScore;
                }
            }
            lbl_score.SetText(string.Empty + strScore);
        }
    }

    public void UpdateHelperCount()
    {
        // Shows how many slowtime items are left.
        lbl_helper_timeslowdown_count.SetText(string.Empty + Item.GetItem(Item.eID.slowtime).Count);
        
    }

    public void Init_HUD_Score(Vector3 worldPos, string text, HUD_Score.eType type)
    {
        var hud = Instantiate(p_HUD_Score) as HUD_Score;
        hud.transform.parent = this.transform;
        hud.Init(worldPos, text, type);
    }

    public void Hide()
    {
        // Hides the counter sprite only; the ticking sound keeps playing until DestroyEndCounter
        // runs.
        if (levelEndCounterGUI != null) levelEndCounterGUI.gameObject.SetActive(false);
        ps_head.SetActive(false);
    }

    public void DestroyEndCounter()
    {
        if (audio_endcounter != null)
        {
            audio_endcounter.Stop();
            GameObject.Destroy(audio_endcounter.gameObject);
        }
    }

    void PositionThis()
    {
        // The GfxSettings size is used for GUI placement, while Screen.width and Screen.height, in
        // pixels, are used for the touch thresholds.
        float halfScreenWidth = GfxSettings.Instance().GetScreenWidth() / 2f;
        float halfScreenHeight = GfxSettings.Instance().GetScreenHeight() / 2f;

        p_screen_middle = Screen.width / 2;
        // Scaled so that a 4:3 screen reproduces the defaults: at 1024x768 this gives 0.17578125 *
        // 1024 * 1 = 180, and 0.234375 * 768 = 180 below.
        p_btn_left_right = 0.17578125f * Screen.width * ((float)Screen.height / Screen.width / 0.75f);
        p_btn_up_down = 0.234375f * Screen.height;
        btn_pause.transform.localPosition = new Vector3(halfScreenWidth - 60, 0, -1);
        ps_head.transform.localPosition = new Vector3(0, halfScreenHeight - 40, -1);
        go_diedpacs_comp.transform.localPosition = new Vector3(-halfScreenWidth, halfScreenHeight - 40, -1);
        btn_slowtime.transform.localPosition = new Vector3(-halfScreenWidth + 60, 0, -1);
        lbl_score.transform.localPosition = new Vector3(halfScreenWidth - 180, -10, -1);

        Vector3 v = joy.transform.position;
        v.y = 0;
        joy.transform.position = v;
        // The right-hand controls mirror the left-hand ones at x = halfScreenWidth - 182 and take
        // their y and z from leftControls.
        v = leftControls.transform.position;
        v.x = -halfScreenWidth + 182;
        leftControls.transform.position = v;
        v.x *= -1;
        rightControls.transform.position = v;
        cherryUseAnim.gameObject.SetActive(false);

    }

    public void OnCompleteLevelMission(Vector3 worldPos, SoundManager.eSoundClip clip)
    {
        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);

        LevelMissionCompleteEffect e = Instantiate(levelMissionCompleteEffect) as LevelMissionCompleteEffect;

        // Maps the game-world point to the screen through the game camera, then into GUI-camera
        // world space.
        Vector3 p = CGame.Instance.GUICamera.ScreenToWorldPoint(
            CGame.Instance.GameCamera.WorldToScreenPoint(worldPos));

        float halfScreenWidth = GfxSettings.Instance().GetScreenWidth() / 2;
        float halfScreenHeight = GfxSettings.Instance().GetScreenHeight() / 2;

        // Keeps the popup at least 100 units inside each screen edge; with a halfScreenWidth of
        // 512, an x of 600 becomes 412.
        if (p.x > halfScreenWidth - 100) p.x = halfScreenWidth - 100;
        else if (p.x < -halfScreenWidth + 100) p.x = -halfScreenWidth + 100;
        if (p.y > halfScreenHeight - 100) p.y = halfScreenHeight - 100;
        else if (p.y < -halfScreenHeight + 100) p.y = -halfScreenHeight + 100;


        // Each earlier popup closer than 50 units pushes this one 100 units left or right at
        // random. The checks run in list order, so a push can land near a popup that was already
        // checked.
        foreach (Vector3 pos in completedLevelmissionPositions)
        {
            if (Vector3.Distance(pos, p) < 50)
            {
                p += Random.Range(0, 2) == 1 ? Vector3.right * 100 : Vector3.right * -100;
            }
        }

        completedLevelmissionPositions.Add(p);

        e.target = p;
        e.clip = clip;
        // The effect's fields are set after Instantiate; index counts popups across the whole
        // level.
        e.index = completedLevelmissionCount++;
    }

    /// <summary>
    /// Must be started as a coroutine. t grows by 3 per second, so the move along a Hermite curve
    /// with zero tangents takes about a third of a second.
    /// </summary>
    public IEnumerator PlayCherryUseAnim(Vector3 posFrom, Vector3 posTo)
    {
        cherryUseAnim.gameObject.SetActive(true);
        cherryUseAnim.GetComponent<CherryUseAnim>().Show();
        Transform chTr = cherryUseAnim.GetComponent<CherryUseAnim>().cherry.transform;

        float t = 0;
        bool animPlayed = false;
        while (t < 1)
        {
            t += Time.deltaTime * 3;
            cherryUseAnim.position = Util.Hermite(posFrom, Vector3.zero, posTo, Vector3.zero, t);
            // The scale stays at 1 until t reaches 0.5, then falls toward 0.5 at t = 1.
            float scale = Mathf.Min(1, 1 - t + 0.5f);
            chTr.localScale = Vector3.one * scale;
            // The cherry's own animation starts once, when t first passes 0.4.
            if (t > 0.4f && !animPlayed)
            {
                animPlayed = true;
                StartCoroutine(cherryUseAnim.GetComponent<CherryUseAnim>().Play());
            }
            yield return null;
        }
    }

    IEnumerator PlaySlowmoUseAnim()
    {
        // Timeline: button effect at 0 s, egg timer at 0.2 s, and unpause at 1.5 s. Only after the
        // unpause is the button disabled and one slowtime item used.
        CGame.gameMode.Level.Pause(true);
        StartCoroutine(PlaySlowBtnActivation());
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(PlayEggTimerAnim());
        yield return new WaitForSeconds(1.3f);
        CGame.gameMode.Level.Pause(false);
        btn_slowtime.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        Item.GetItem(Item.eID.slowtime).Use();
        yield return 0;
    }

    IEnumerator PlaySlowBtnActivation()
    {
        // After 0.1 s, a flash sprite appears over the button at z -10. Over about 0.5 s, its
        // saturation rises from 1 to 2, its alpha falls from 1 to 0 and its scale grows from 100
        // to 200.
        btn_slowtime.animation.Play("SlowmoBtnActivate1");
        yield return new WaitForSeconds(0.1f);

        Material mat = s_slowBtnEffect.renderer.material;
        s_slowBtnEffect.renderer.enabled = true;
        s_slowBtnEffect.transform.position = btn_slowtime.transform.position;
        s_slowBtnEffect.transform.Translate(0, 0, -10, Space.World);
        
        float t = 0;
        while (t < 1)
        {
            mat.SetFloat(ShaderID._Sat, t + 1);
            mat.SetColor(ShaderID._Color, new Color(1, 1, 1, 1 - t));
            s_slowBtnEffect.transform.localScale = Vector3.one * (t + 1) * 100;
            t += Time.deltaTime * 2;
            yield return null;
        }
        s_slowBtnEffect.renderer.enabled = false;
    }

    IEnumerator PlayEggTimerAnim()
    {
        s_eggTimer.renderer.enabled = true;
        // All the scales are relative to the egg timer's current localScale: it starts at 0.3
        // times that scale and pulses to 2x and 5x.
        Vector3 startScale = s_eggTimer.transform.localScale * 0.3f;
        Vector3 endScale = s_eggTimer.transform.localScale;
        Vector3 endScale2 = s_eggTimer.transform.localScale * 2f;
        Vector3 endScale3 = s_eggTimer.transform.localScale * 5;
        s_eggTimer.localScale = startScale;
        s_eggTimer.position = btn_slowtime.transform.position;
        s_eggTimer.Translate(0, 0, -10, Space.World);
        // The path runs from the slow-time button to the HUD origin at the same z, through points
        // 30% and 35% of the way along.
        Vector3 startPos = s_eggTimer.transform.position;
        Vector3 endPos = this.transform.position;
        endPos.z = startPos.z;
        Vector3 midPos = Vector3.Lerp(startPos, endPos, 0.3f);
        Vector3 midPos2 = Vector3.Lerp(startPos, endPos, 0.35f);

        Material mat = s_eggTimer.renderer.material;
        Color col = Color.white;
        switch (CGame.gameMode.LevelSaveData.episodeId)
        {
            case Episode.eID.episode_1: col = new Color(0, 0.25f, 0); break;
            case Episode.eID.episode_2: col = new Color(0, 1, 0); break;
            case Episode.eID.episode_3: col = new Color(0, 1, 0); break;
            case Episode.eID.episode_4: col = new Color(0, 1, 0); break;
            case Episode.eID.episode_5: col = new Color(1, 0.3f, 1); break;
            case Episode.eID.episode_6: col = new Color(0, 1, 0); break;
        }
        col = new Color(1, 0.3f, 1);
        mat.SetColor(ShaderID._Color, col);

        // The phases last about 0.2 s (grow while moving to 30%), 0.33 s (drift to 35%), 0.2 s (to
        // the center) and 0.5 s (spin and pulse), then 0.5 s of fading. The level therefore
        // unpauses during the final fade.
        float t = 0;
        while (t < 1)
        {
            s_eggTimer.transform.position = Vector3.Lerp(startPos, midPos, t);
            s_eggTimer.transform.localScale = Vector3.Lerp(startScale, endScale, t);
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(1, 2, t));
            t += Time.deltaTime * 5;
            yield return 0;
        }

        t = 0;
        while (t < 1)
        {
            s_eggTimer.transform.position = Vector3.Lerp(midPos, midPos2, t);
            t += Time.deltaTime * 3;
            yield return 0;
        }

        t = 0;
        while (t < 1)
        {
            s_eggTimer.transform.position = Vector3.Lerp(midPos2, endPos, t);
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(2, 2.2f, t));
            t += Time.deltaTime * 5;
            yield return 0;
        }

        t = 0;
        while (t < 1)
        {
            s_eggTimer.transform.Rotate(0, 0, 360 * Time.deltaTime);
            // 1 - |0.5 - t| * 2 runs 0 to 1 to 0 as t goes from 0 to 1, so the scale and
            // saturation peak halfway through the spin.
            s_eggTimer.transform.localScale = Vector3.Lerp(endScale, endScale2, 1 - Mathf.Abs(0.5f - t) * 2);
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(2.2f, 2.5f , 1 - Mathf.Abs(0.5f - t) * 2)   );
            t += Time.deltaTime * 2;
            yield return 0;
        }

        // The shine and the slow-motion sound start together, just as the final expand-and-fade
        // begins.
        StartCoroutine(PlaySlowmoShineAnim(col));
        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_SlowMotion, 1);


        t = 0;
        while (t < 1)
        {
            s_eggTimer.transform.localScale = Vector3.Lerp(endScale, endScale3, t);
            mat.SetFloat(ShaderID._Sat, Mathf.Lerp(3, 1, t));
            col.a = 1 - t;
            mat.SetColor(ShaderID._Color, col);
            t += Time.deltaTime * 2;
            yield return 0;
        }

        s_eggTimer.renderer.enabled = false;
    }

    IEnumerator PlaySlowmoShineAnim(Color col)
    {
        float t = 0;
        s_slowShine.renderer.enabled = true;
        Material mat = s_slowShine.renderer.material;
        Color c = col;
        // There is no end condition: the shine rotates at 30 degrees per second and its alpha
        // falls by 1 per second until Unity stops the coroutine along with this MonoBehaviour.
        while (true)
        {
            s_slowShine.Rotate(0, 0, 30 * Time.deltaTime);
            c.a = 1 - t;
            mat.SetColor(ShaderID._Color, c);
            yield return null;
            t += Time.deltaTime;
        }
    }

    public void RefreshLocalization()
    {
        // Only the slowtime count label is refreshed.
        UpdateHelperCount();
    }

	void OnBtn_Pause_Input( ref POINTER_INFO ptr )
	{
	    switch (ptr.evt)
		{
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                // Both TAP and RELEASE lead here, and the button's IsReleaseEnabled flag decides
                // whether the pause goes ahead.
                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;
                OnPause();
				break;
		}
	}

    void OnPause()
    {
        // Landscape autorotation is allowed and multitouch is turned off on every call, even when
        // the game is not in progress.
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;

        CGame.IsMultiTouchEnabled = false;
        // Only a game in progress is paused: the joystick is hidden, the pause popup is shown, the
        // state moves to paused and the ambient sound is paused.
        if (CGame.gameMode != null && CGame.gameMode.State == GameMode.eState.inprogress)
        {
            CGame.gameMode.ShowJoystick(false);
            SoundManager.PlayButtonTapSound();
            CGame.popupLayer.ShowPauseGUI(CGame.gameMode.LevelSaveData);
            CGame.gameMode.ChangeState(GameMode.eState.paused);

            if(CGame.gameMode.audio_ambient!=null)
            {
                CGame.gameMode.audio_ambient.Pause();
            }
        }
    }
	
	void OnBtn_Left_Input( ref POINTER_INFO ptr )
	{
	    switch (ptr.evt)
		{
	    // Press and move hold the x axis at full strength; every tap, release or move-off event
	    // sets x back to 0.
	    case POINTER_INFO.INPUT_EVENT.PRESS:
	    case POINTER_INFO.INPUT_EVENT.MOVE:
			{
				Vector3 vec = Physics.gravity;
                vec.x = -CGame.gameMode.GravityForce*sensitivity;
				Physics.gravity = vec;
			}
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
				Vector3 vec = Physics.gravity;
				vec.x = 0;
				Physics.gravity = vec;
			}
			break;
		}
	}

	void OnBtn_Right_Input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
		case POINTER_INFO.INPUT_EVENT.MOVE:
			{
				Vector3 vec = Physics.gravity;
                vec.x = CGame.gameMode.GravityForce*sensitivity;
				Physics.gravity = vec;
			}
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
				Vector3 vec = Physics.gravity;
				vec.x = 0;
				Physics.gravity = vec;
			}
			break;
		}
	}
	
	void OnBtn_Up_Input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
		case POINTER_INFO.INPUT_EVENT.MOVE:
			{
				Vector3 vec = Physics.gravity;
                // Up and down keep the same -10 offset as the touch zones, but a release sets y to
                // 0 rather than -10.
                vec.y = CGame.gameMode.GravityForce*sensitivity - 10;
				Physics.gravity = vec;
			}
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
				Vector3 vec = Physics.gravity;
				vec.y = 0;
				Physics.gravity = vec;
			}
			break;
		}
	}

	void OnBtn_Down_Input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
		case POINTER_INFO.INPUT_EVENT.MOVE:
			{
                Vector3 vec = Physics.gravity;
                vec.y = -CGame.gameMode.GravityForce * sensitivity - 10;
                Physics.gravity = vec;
			}
			break;
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
                Vector3 vec = Physics.gravity;
                vec.y = 0;
                Physics.gravity = vec;
			}
			break;
		}

	}

	void OnBtn_SlowTime_Input( ref POINTER_INFO ptr )
	{
		switch( ptr.evt )
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.RELEASE:
			{
                // The enabled flag is cleared before the animation starts, so taps during the
                // animation do nothing. With no items left, the purchase screen opens instead.
                if (!((UIButton)ptr.targetObj).IsReleaseEnabled) return;
                if (is_helper_timeslowdown_enabled && CGame.gameMode.State == GameMode.eState.inprogress)
                {
                    SoundManager.PlayButtonTapSound();

                    if (Item.GetItem(Item.eID.slowtime).Count > 0 || noIap)
                    {
                        SoundManager.Instance.Play(SoundManager.eSoundClip.Game_Particle, 1);
                        is_helper_timeslowdown_enabled = false;
                        StartCoroutine(PlaySlowmoUseAnim());
                    }
                    else
                    {
                        CGame.popupLayer.ShowIAPScreenGUI();
                        return;
                    }
                }
			}
			break;
		}
	}
	#endregion
}
