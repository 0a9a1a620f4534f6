/*
 * Runs one level session: Init builds the level, darkness layer, HUD and ambient audio, then
 * Update turns the accelerometer into Physics.gravity, decays the score and counts down the
 * level-end timer while State is inprogress. Gameplay reaches this class through the handlers that
 * InitLevel registers on Level; most of them change the score, the star bit flags or the pellet
 * counters, and several append ReplayEvents. During a replay, FixedUpdate rewinds the level and
 * undoes those events newest first. OnEndGame freezes the board, settles the star flags and starts
 * the ShowEndScreens coroutine, which records the result and opens the completed or failed popup.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GameMode: MonoBehaviour
{
	/// <summary>
	/// Replay bookkeeping: events are stamped with real time so that UpdateReplay can undo every
	/// event newer than its rewind target.
	/// </summary>
	public class ReplayParams {
		public class ReplayEvent {
			public float time;
			public Level.eLevelEvent type;
			public LevelElement gameObject;
			
			public ReplayEvent (Level.eLevelEvent _type, LevelElement _obj) {
				// Real time is used because it is not affected by Time.timeScale; UpdateReplay
				// compares it with startTime minus the replay's running duration.
				time = Time.realtimeSinceStartup;
				type = _type;
				gameObject = _obj;
			}
		}
		
		/// <summary>
		/// When true, Update stops reading input and FixedUpdate drives UpdateReplay instead.
		/// </summary>
		public bool isActive = false;
		public float startTime = 0;
		public float elapsedGameTime;
		public List<ReplayEvent> events = new List<ReplayEvent>();
	}
	/// <summary>
	/// Numeric progress marker set along OnEndGame (201–210), ShowEndScreens (301–312) and
	/// OnPacEscape (101–112).
	/// </summary>
	public int debugState = 0;
	/// <summary>
	/// Scales the tilt vector into world gravity; a tilt of 0.4 on x gives a gravity x of 300.
	/// </summary>
	public float GravityForce = 750f;

	public enum eState : int {
		none = 0,
		inprogress,
		paused,
		endgame
	}	

	/// <summary>
	/// Counts stars from three bits of _starsFlag: 0x1 (mission), 0x10 (mission2, or the escape
	/// target when there is no mission2) and 0x100 (main character escaped). Only exact
	/// combinations of those bits are listed, so 0x110 gives 2, 0x111 gives 3, and any other
	/// pattern gives 0.
	/// </summary>
	private int _stars {
		get {
			switch (_starsFlag) {
				case 0x1: case 0x100: case 0x10: return 1;
				case 0x11: case 0x100 | 0x10: case 0x1 | 0x100: return 2;	
				case 0x100 | 0x1 | 0x10: return 3;
			}
			return 0;
		}
	}	
	public LevelSaveData LevelSaveData { get { return _levelSaveData; } }
	public Level Level { get { return _level; } }
	
	public GameObject p_HUD;
	public GameObject dieEffect;
	/// <summary>
	/// Kept out of Unity serialization; InitHUD creates it at runtime.
	/// </summary>
	[System.NonSerialized] 
	public HUD _hud;
	private LevelSaveData _levelSaveData;
	
	/// <summary>
	/// Changed through ChangeState, which also pauses or resumes the level.
	/// </summary>
	[System.NonSerialized] public eState State = eState.none;
	private Level _level;
	
	public float TimeElapseFactor { get { return _timeElapseFactor; } }
	public float GhostSpeedMultiplier { get { return _ghostSpeedMultiplier; } }
	public bool IsSlowTime { get { return _isSlowTime; } }
	/// <summary>
	/// Returns null while no AudioFile exists, for example before PlaySoundAmbient has run or after
	/// DestroyAmbient.
	/// </summary>
	public AudioSource Audio_Ambient { get { return audio_ambient != null ? audio_ambient.source : null; } }
	private float _timeElapseFactor = 1f;
	private float _ghostSpeedMultiplier = 1f;
	
	public SlowmoEffect slowmoEffect;
	/// <summary>
	/// Kept as a float so the per-frame decay in Update accumulates; GetScore truncates it.
	/// </summary>
	private float _score;
	/// <summary>
	/// Overwritten in Init from PlayerPrefs, so this inspector value is only a fallback before Init
	/// runs.
	/// </summary>
	public float sensitivity = 1f;
	
	private int _starsFlag = 0;
	/// <summary>
	/// Counts only ordinary pac-dots, never power pellets; the door opens once it reaches the
	/// level's pac-dot count.
	/// </summary>
	private int _eatenPacDot = 0;
	/// <summary>
	/// Advances only while no replay is running, and UpdateReplay winds it back during a replay.
	/// </summary>
	private float _elapsedTime = 0;
	
	private eTiltType currentTiltType = eTiltType.Floor;
	/// <summary>
	/// A value of -1 means the countdown is not running. OnPacDotPickup sets it to 30 when the door
	/// opens on maps after index 4, and Update calls OnEndGame when it reaches zero.
	/// </summary>
	private float _levelEndTimer = -1f;
	public ReplayParams replayParams = new ReplayParams();
	public List<DieEffectLine> dieEffectLines = new List<DieEffectLine>();
	/// <summary>
	/// ReviveCharacter takes characters from this list and OnPacDie_Replay removes them from it.
	/// </summary>
	private List<Character> _diedPacs = new List<Character>();
	private Vector3 editorMouseDownPos;
	
	public int GetScore() {
		return (int)this._score;
	}
	/// <summary>
	/// Returns 0, so GetFullScore equals GetScore.
	/// </summary>
	public int GetRemainingTimeBonus() {
		return 0;
	}
	public float GetElapsedTime() {
		return _elapsedTime;
	}
	public int GetFullScore() {
		return GetScore() + GetRemainingTimeBonus();
	}
	private bool _isSlowTime = false;
	/// <summary>
	/// Score at the start of every Init; it falls by 50 points per game second, so it reaches 0
	/// after 200 seconds with no rewards.
	/// </summary>
	public static float SCORE_START = 10000;
	public bool _isPauseEndPushed = false;
	
	private bool _isMissionTaskKeyCompleted = false;
	private bool _isBananaCompleted = false;
	private bool _isOrangeCompleted = false;
	//score
	private static int SCORE_REWARD_PACDOT = 10;
	private static int SCORE_REWARD_POWERPELLET = 100;
	private static int SCORE_REWARD_EAT_GHOST = 500;
	private static int SCORE_REWARD_TIME_BONUS = 100;
	private static int SCORE_REWARD_FRUIT_ORANGE_BONUS = 500;
	private static int SCORE_REWARD_FRUIT_BANANA_BONUS = 1200;
	private static int SCORE_REWARD_DRATANEX_ESCAPED = 1000;
	private static int SCORE_REWARD_PACFRIEND_ESCAPED = 250;
	
	/// <summary>
	/// Range of the gyro sensitivity; Init defaults to its midpoint, 0.15 + 1.15 / 2 = 0.725.
	/// </summary>
	public static float MIN_GYRO_SENS = 0.15f;
	public static float MAX_GYRO_SENS = 1.3f;
	
	/// <summary>
	/// Replay duration in real seconds; UpdateReplay stops once this much real time has passed.
	/// </summary>
	public static float REPLAY_LENGTH = 5f;
	
	/// <summary>
	/// Seconds since the last ordinary pac-dot. Update adds to it only while State is inprogress,
	/// and a value under 1 keeps the pickup chain going.
	/// </summary>
	private float _lastPelletTime = 0;
	/// <summary>
	/// Chain multiplier for pac-dot rewards: 1 for an isolated pickup, growing by one for each
	/// pickup within a second of the previous one.
	/// </summary>
	private float _actualPelletMultiplier = 0;
	
	/// <summary>
	/// Gates most end-of-level logic: without it there are no stars and OnPacEscape does not end
	/// the level.
	/// </summary>
	private bool _isDrataNexEscaped = false;


	/// <summary>
	/// Missions already rewarded this session, so that a repeated completion report plays no second
	/// star.
	/// </summary>
	private List<LevelMission.eLevelMission> completedMissions = new List<LevelMission.eLevelMission>();

	public void Init(LevelSaveData levelSaveData)
	{
		// Converts 100 GUI world units into pixels; for an orthographic size of 384 on a
		// 1536-pixel-high screen, that is 100 / 768 * 1536 = 200 px.
		touchRadius = 100 / (CGame.Instance.GUICamera.orthographicSize * 2) * Screen.height;
		// The none state only zeroes gravity, so this call is allowed before _level exists;
		// inprogress and paused would dereference _level.
		ChangeState(eState.none);

		this._levelSaveData = levelSaveData;
		this._starsFlag = 0;
		this._score = SCORE_START;
		

		// InitLevel has to come first, because InitDarkness reads _level.isFullDark and InitHUD
		// shows the score set just above.
		this.InitLevel();
		this.InitDarkness();
		this.InitHUD();

		// Ghost counters are static, so they are reset here or they would carry over from the
		// previous level.
		Ghost.EatenGhostWithSamePowerPellet = 0;
		
		// Creates the ambient music source and pauses it at once; PlaySoundAmbient reuses this
		// source if it still exists after its wait.
		_audio_source_ambient = SoundManager.Instance.Play(SoundManager.eSoundClip.PAC_Music_Ingame1, 0, false);
		if( _audio_source_ambient != null )
		{
			_audio_source_ambient.Pause();
		}
		Ghost.WakedUpRedGhostCount = 0;
		
		// The mission counters are static, so each session starts them from zero.
		completedMissions = new List<LevelMission.eLevelMission>();
		LevelMission.pacDotsEatenWith = new Dictionary<LevelElement.eElementType, int>();
		LevelMission.timeSinceDoorOpened = 0f;
		LevelMission.maxGhostsEatenAtOnce = 0;
		
		sensitivity = PlayerPrefs.GetFloat ("GyroSensitivity", GameMode.MIN_GYRO_SENS + (GameMode.MAX_GYRO_SENS - GameMode.MIN_GYRO_SENS) / 2);
		
		// A device lying screen-up reports a negative z acceleration in Unity, which picks Floor;
		// Update overrides this choice whenever a tilt control is selected.
		if (Input.acceleration.z < 0)
			currentTiltType = eTiltType.Floor;
		else 
			currentTiltType = eTiltType.Ceil;
	}

	void Update()
	{
		if(State == eState.inprogress)
		{
			if(_score > 0)
			{
				// Score decays at 50 per second scaled by the time factor; after 60 s at normal
				// speed, 10000 becomes 7000, and it never drops below zero.
				_score -= Time.deltaTime * 50 * _timeElapseFactor;
			}
			if(_score < 0)
			{
				_score = 0;
			}
			_lastPelletTime += Time.deltaTime;
				
			// Door-open time is gathered for missions only while no star bit is set, so it stops
			// once the main character's escape sets 0x100.
			if(IsDoorOpen() && _stars == 0)
			{
				LevelMission.timeSinceDoorOpened += Time.deltaTime;
			}

			if (replayParams.isActive == false) {
				input = Input.acceleration;

				// Control values up to tilt_ceil are cast directly to eTiltType; any other control
				// value skips this block and leaves Physics.gravity unchanged.
				if (UserSaveData.Control <= UserSaveData.eControl.tilt_ceil) {
					currentTiltType = (eTiltType)UserSaveData.Control;
					Vector3 neutralPos = Vector3.zero;

					// Each case subtracts the device's resting pose, so holding the phone in that
					// pose gives zero gravity. For Floor with sensitivity 1, an input of (0.2,
					// -0.1, -1) gives a gravity direction of (0.4, -0.2, 0).
					switch (currentTiltType) {
					case eTiltType.Floor:
						neutralPos.x = 0f;
						neutralPos.y = 0f;
						neutralPos.z = -1f;

						grav = input - neutralPos;
						grav.x *= 2 * sensitivity;
						grav.y *= 2 * sensitivity;
						grav.z = 0f;
						break;
					case eTiltType.Natural:
						neutralPos.x = 0f;
						neutralPos.y = -0.5f;
						neutralPos.z = -0.5f;

						grav = input - neutralPos;
						grav.x *= 2 * sensitivity;
						// Forward tilt is clamped to ±0.5 before scaling; an input y of -0.2
						// becomes 0.3 after the offset and gives 0.6 × sensitivity.
						grav.y = Mathf.Clamp(grav.y, -0.5f, 0.5f) * 2 * 1f * sensitivity;
						grav.z = 0f;
						break;
					case eTiltType.Wall:
						neutralPos.x = 0f;
						neutralPos.y = -1f;
						neutralPos.z = 0f;

						grav = input - neutralPos;
						grav.x *= 2 * sensitivity;
						// Upright holding feeds the z offset into y with the sign flipped; a z of
						// 0.3 gives y = -0.6 × sensitivity.
						grav.y = -Mathf.Clamp(grav.z, -0.5f, 0.5f) * 2 * sensitivity;
						grav.z = 0f;
						break;
					case eTiltType.Ceil:
						neutralPos.x = 0f;
						neutralPos.y = 0f;
						neutralPos.z = 1f;

						grav = input - neutralPos;
						// Face-down holding inverts both axes, so tilting the same physical way
						// still moves the board the same on-screen way.
						grav.x *= -2 * sensitivity;
						grav.y *= -2 * sensitivity;
						grav.z = 0f;
						break;						
					}

					Physics.gravity = grav * GravityForce;
				}			
				_elapsedTime += Time.deltaTime;
			}
			// The countdown halts while the level is paused and runs at half speed in slow time,
			// so 30 s then lasts 60 s.
			if (_levelEndTimer > 0 && Level.isPaused == false) {
				_levelEndTimer -= Time.deltaTime * _timeElapseFactor;
				if (_levelEndTimer <= 0) {
					OnEndGame();
				}
			}

			if(_hud != null)
			{
				// Rounds down to a multiple of ten for display: 9876.4 − 6.4 = 9870.
				_hud.SetScore((int)(_score-_score%10));
				_hud.SetTime(_elapsedTime, this._levelSaveData.timeLimit);
				//show end level countdown timer
				_hud.SetLevelEndCounterGUI(_levelEndTimer);
			}
		}
	}

	void FixedUpdate() {
		// Replay rewinding runs in the physics step, alongside the rigidbodies it moves.
		if (this.State == eState.inprogress && replayParams.isActive) {
			UpdateReplay();
		}
	}

	private void OnApplicationPause(bool pause)
	{		
		// Going to the background during play opens the pause GUI and pauses both the level and
		// the music.
		if(pause && this.State == eState.inprogress)
		{
			CGame.popupLayer.ShowPauseGUI(this.LevelSaveData);
			ChangeState(eState.paused);
			if (audio_ambient != null) {
				audio_ambient.Pause();
			}
		}
		// On return while still paused, the music is paused again rather than resumed, so it stays
		// silent until the game resumes.
		if(!pause && this.State == eState.paused && audio_ambient != null)
		{
			audio_ambient.Pause();
		}
	}
	
	public void ShowJoystick(bool b)
	{
		_hud.ShowJoystick(b);
	}
	
	/// <summary>
	/// Awards at most one star per call and one star per mission type per session; mission is
	/// checked before mission2. The star sound is chosen before actualStarCount is incremented, so
	/// the first star plays Star1.
	/// </summary>
	public void MissionJustCompleted(LevelMission.eLevelMission mission, Vector3 worldPos) {
		if(Level.mission != null && Level.mission.type == mission && Level.mission.IsCompleted() && !completedMissions.Contains(Level.mission.type))
		{
			PlayStarSound(worldPos);
			actualStarCount++;
			completedMissions.Add(Level.mission.type);
			return;
		}
		if(Level.mission2 != null && Level.mission2.type == mission && Level.mission2.IsCompleted() && !completedMissions.Contains(Level.mission2.type))
		{
			PlayStarSound(worldPos);
			actualStarCount++;
			completedMissions.Add(Level.mission2.type);
		}
	}
	
	void PlayStarSound(Vector3 worldPos) {
		// Picks the sound from the number of stars already shown; a count of 3 or more plays
		// nothing.
		switch(actualStarCount)
		{
		case 0:
			_hud.OnCompleteLevelMission(worldPos, SoundManager.eSoundClip.GUI_ResultStar1);
			break;
		case 1:
			_hud.OnCompleteLevelMission(worldPos, SoundManager.eSoundClip.GUI_ResultStar2);
			break;
		case 2:
			_hud.OnCompleteLevelMission(worldPos, SoundManager.eSoundClip.GUI_ResultStar3);
			break;
		}
	}
	/// <summary>
	/// The inprogress and paused states delegate to Level.Pause, so they need _level; endgame only
	/// records the state.
	/// </summary>
	public void ChangeState(eState newState) {
		this.State = newState;
		switch (newState) {
			case eState.none:
				Physics.gravity = Vector3.zero;
			break;
			case eState.inprogress:
				_level.Pause(false);
			break;
			case eState.paused:
				_level.Pause(true);
			break;
			case eState.endgame:
			break;
		}
	}
	
	private void InitDarkness () {
		if (_level.isFullDark > 0) {
			CGame.Instance.DarknessCamera.enabled = true;
			CGame.Instance.DarknessCamera.orthographicSize = CGame.Instance.GameCamera.orthographicSize;
			// The darkness layer renders at half the screen resolution with a 24-bit depth buffer.
			CGame.Instance.DarknessRenderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 24);
			CGame.Instance.DarknessCamera.targetTexture = CGame.Instance.DarknessRenderTexture;
			CGame.Instance.DarknessRenderPlane.gameObject.SetActive(true);
			// Scales the plane to the camera's visible world size; at 1024×768 pixels with size
			// 384, the factor is 384 / 384 = 1, giving 1024×768 units.
			CGame.Instance.DarknessRenderPlane.localScale = new Vector3(CGame.Instance.GameCamera.pixelWidth, CGame.Instance.GameCamera.pixelHeight, 1f) * (CGame.Instance.GameCamera.orthographicSize / (CGame.Instance.GameCamera.pixelHeight * 0.5f));
			CGame.Instance.DarknessRenderPlane.renderer.material.mainTexture = CGame.Instance.DarknessRenderTexture;
		} else {
			CGame.Instance.DarknessCamera.enabled = false;
			CGame.Instance.DarknessRenderTexture = null;
			CGame.Instance.DarknessRenderPlane.gameObject.SetActive(false);
		}
	}
	
	private void InitHUD ()
	{
		// The HUD is parented to this object at z = -1, matching the level's offset, and starts
		// with the joystick hidden.
		GameObject gobj = Instantiate(p_HUD) as GameObject;
		
		this._hud = gobj.GetComponent<HUD>();
		this._hud.transform.parent = this.transform;
		this._hud.transform.localPosition = new Vector3(0, 0, -1.0f);
		
		this._hud.Init();		
		this._hud.ShowJoystick(false);
		this._hud.SetScore((int)_score);
	}
	
	void CreateWeatherEffect (LevelSaveData lsd) {
		weather = null;
		// A value of 1 selects the ghost weather; otherwise the prefab is chosen by episode
		// number, for example Weather_Ep_3. InitDarkness instead tests for any value above 0.
		if (lsd.isFullDark == 1) {
			weather = Instantiate(Resources.Load<Weather>("WeatherEffects/Weather_Ghosts")) as Weather;
		} else {
			weather = Instantiate(Resources.Load<Weather>("WeatherEffects/Weather_Ep_" + (int)lsd.episodeId)) as Weather;
		}
		if (weather != null) {
			weather.transform.parent = this.transform;
			weather.SetStyle(lsd);
		}
	}
	
	/// <summary>
	/// Order matters here: SetGameCamera must run before SetBackgroundMaterials, which projects
	/// through the game camera, and CreateWeatherEffect must run before it, because it iterates
	/// weather.maskedObjects.
	/// </summary>
	private void InitLevel ()
	{		
		_level = Level.Create();
		_level.Import(this._levelSaveData);
		_level.transform.parent = this.transform;
		_level.transform.localPosition = new Vector3(0, 0, -1.0f);
		

		// Every gameplay event from Level reaches this class through these registrations.
		_level.SetLevelEvent(this.OnEatGhost, Level.eLevelEvent.onEatGhost);
		_level.SetLevelEvent(this.OnPacDotPickup, Level.eLevelEvent.onPacDotPickup);
		_level.SetLevelEvent(this.OnPacEscape, Level.eLevelEvent.onPacEscape);
		_level.SetLevelEvent(this.OnPacDie, Level.eLevelEvent.onPacDie);
		_level.SetLevelEvent(this.OnKeyPickup, Level.eLevelEvent.onKeyPickup);
		_level.SetLevelEvent(this.OnBlokkaChange, Level.eLevelEvent.onBlokkaChange);
		_level.SetLevelEvent(this.OnDrakoBulletHit, Level.eLevelEvent.onDrakoBulletHit);
		_level.SetLevelEvent(this.OnEatFruitOrange, Level.eLevelEvent.onEatFruitOrange);
		_level.SetLevelEvent(this.OnEatFruitBanana, Level.eLevelEvent.onEatFruitBanana);
		_level.SetLevelEvent(this.OnMissionTaskKey, Level.eLevelEvent.onMissionTaskKey);

		_level.mission = MapLevel.GetMissionForLevel(_levelSaveData.mapIndex);
		_level.mission2 = MapLevel.GetMission2ForLevel(_levelSaveData.mapIndex);

		SetGameCamera(false);
		
		// Borders are only built outside the level editor.
		if(LevelEditorLogic.instance == null) {
			_level.CreateBorders();
		}
		
		CreateWeatherEffect(_levelSaveData);
		SetBackgroundMaterials ();
	}

	/// <summary>
	/// Replaces the board rectangle written by SetBackgroundMaterials with (1,1,1,1) and clears the
	/// mask texture; null renderers are skipped.
	/// </summary>
	public void SetEndGameBackground() {
		Vector4 maskUV;
		maskUV.x = 1f;
		maskUV.y = 1f;
		maskUV.z = 1f;
		maskUV.w = 1f;
		foreach(Renderer rend in weather.maskedObjects) {
			if (rend == null) {
				continue;
			}
			rend.material.SetVector(ShaderID._UVs, maskUV);
			rend.material.SetTexture(ShaderID._MaskTex, null);
		}
	}
	public void SetBackgroundMaterials() {
		Vector4 maskUV;

		// Takes the outer edges of the corner cells, offset by half a block, and converts them
		// into viewport coordinates from 0 to 1.
		Vector3 topLeftWP = CGame.Instance.GameCamera.WorldToViewportPoint (_level.rows[0][0].transform.position - new Vector3(Level.blockSize / 2.0f, Level.blockSize / 2.0f, 0));
		Vector3 downRightWP = CGame.Instance.GameCamera.WorldToViewportPoint (_level.rows[_level.height - 1][_level.width - 1].transform.position + new Vector3(Level.blockSize / 2.0f, Level.blockSize / 2.0f, 0));

		// Maps viewport 0..1 into -1..1, so a viewport x of 0.1 becomes -0.8 and 0.9 becomes 0.8.
		maskUV.x = topLeftWP.x * 2f - 1f;
		maskUV.y = topLeftWP.y * 2f - 1f;
		maskUV.z = downRightWP.x * 2f - 1f;
		maskUV.w = downRightWP.y * 2f - 1f;

		foreach(Renderer rend in weather.maskedObjects) {
			if (rend == null) {
				continue;
			}
			rend.material.SetVector(ShaderID._UVs, maskUV);
		}
	}
		
	private void SetGameCamera(bool isTutorial)
	{
		float top_part = 1.115f;
		float bot_part = 1f;
		
		if(isTutorial)
		{
			bot_part = 1.3f;
		}
		
		// With isTutorial false, as InitLevel passes it, this is 1.115 and the bottom terms below
		// are zero.
		float adjectCoefficient = top_part + (bot_part-1);

		if(_level.camO.y != 0) {
			// Compares the level's framing ratio with the screen after reserving part of its
			// height; for a screen with height/width 1.5, this gives 1.5 × 0.885.
			float hs_for_visons = (UnityEngine.Screen.height*(2-adjectCoefficient))/UnityEngine.Screen.width;
			if(_level.camO.x <= _level.camO.y / hs_for_visons)
			{
				CGame.Instance.GameCamera.transform.position = new Vector3(_level.camVector.x, _level.camVector.y + _level.camO.y*top_part*(top_part-1) - _level.camO.y*bot_part*(bot_part-1), CGame.Instance.GameCamera.transform.position.z);
				// Fits the height: a camO.y of 600 gives int(600 / 0.885) = 677, and the camera is
				// raised by 600 × 1.115 × 0.115 ≈ 77.
				CGame.Instance.GameCamera.orthographicSize = (float)(int)(_level.camO.y * 1.0f * (1.0f/(2.0f-adjectCoefficient)));
			}
			else
			{
				// Fits the width instead: a height/width ratio of 1.5 with camO.x of 500 gives a
				// size of 750.
				float bufk = (int)(((float)Screen.height/(float)Screen.width) * _level.camO.x);
				CGame.Instance.GameCamera.orthographicSize = bufk;
				CGame.Instance.GameCamera.transform.position = new Vector3(_level.camVector.x, _level.camVector.y + bufk*top_part*(top_part-1) - bufk*bot_part*(bot_part-1), CGame.Instance.GameCamera.transform.position.z);
			}

		}
		else
		{
			// Without stored framing, fixed presets are used for heights 8, 12, 16 and 20; any
			// other height leaves the camera where it was. X is centred at half the board width
			// minus half a block.
			switch(_level.height)
			{
			case 8:
				CGame.Instance.GameCamera.transform.position = new Vector3((_level.width/2.0f*Level.blockSize)-(Level.blockSize/2.0f), 355, CGame.Instance.GameCamera.transform.position.z);
				CGame.Instance.GameCamera.orthographicSize = 440;
				break;
			case 12:
				CGame.Instance.GameCamera.transform.position = new Vector3((_level.width/2.0f*Level.blockSize)-(Level.blockSize/2.0f), 570, CGame.Instance.GameCamera.transform.position.z);
				CGame.Instance.GameCamera.orthographicSize = 680;
				break;
			case 16:
				CGame.Instance.GameCamera.transform.position = new Vector3((_level.width/2.0f*Level.blockSize)-(Level.blockSize/2.0f), 776, CGame.Instance.GameCamera.transform.position.z);
				CGame.Instance.GameCamera.orthographicSize = 950;
				break;
			case 20:
				CGame.Instance.GameCamera.transform.position = new Vector3((_level.width/2.0f*Level.blockSize)-(Level.blockSize/2.0f), 985, CGame.Instance.GameCamera.transform.position.z);
				CGame.Instance.GameCamera.orthographicSize = 1250;
				break;
			}			
		}
	}
	
	
	public void OnEndGame()
	{
		// Runs both when the level-end countdown expires and when the main character escapes, and
		// also when the player gives up on the save-me popup.
		_level.CloseDoor();

		//really let's not give any points if dratanex didn't escape
		if (this._isDrataNexEscaped) {
			CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.DontEatPelletWithPacType, _level.doors[0].transform.position);
		}
                if(this._isDrataNexEscaped)
                {
                    CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.CompleteMissionsInXSeconds, _level.doors[0].transform.position);
                }

		_hud.DestroyEndCounter();
		debugState = 201;
		CGame.popupLayer.CloseTutorialGUI();
		debugState = 202;
		{
			debugState = 203;
			CGame.popupLayer.ClosePauseGUI();
		}
		debugState = 204;
		// A test run from the level editor returns to the editor scene here, before any stars or
		// results are computed.
		if (CGame.editorTryLevel != null) {
			if (CGame.gameMode != null) {
				CGame.gameMode.ChangeState(eState.inprogress);
			}
			LevelEditorLogic.levelToLoad = CGame.editorTryLevel;
			Application.LoadLevel("LevelEditor");
			
			CGame.editorTryLevel = null;
			return;
		}
		debugState = 205;
		ChangeState(eState.endgame);
		debugState = 206;
		
                if(!this._isDrataNexEscaped)
                {
                    //if _isDrataNexEscaped is not true - they have no score
                    this._starsFlag = 0;
                }
                else if (_levelSaveData.mapIndex == 1 || _levelSaveData.mapIndex == 2)
		{
			// Maps 1 and 2 grant all three star bits outright once the main character has escaped.
			_starsFlag = 0x1 | 0x10 | 0x100;
		}
		
		//adding first 2 stars
		if (_stars > 0) 
		{
			// Mission bits are added only when some bit is already set, so a run without the
			// escape stays at zero stars. For example, an escape (0x100) plus a completed mission
			// (0x1) with mission2 done gives 3.
			if(this.Level.mission2 != null && this.Level.mission2.IsCompleted())
			{
				this._starsFlag |= 0x10;
			}
			if(this.Level.mission.IsCompleted())
			{
				this._starsFlag |= 0x1;
			}
		}
		
		debugState = 209;
		// Freezes every rigidbody on the board so nothing moves behind the result screens.
		var levelElements = _level.GetComponentsInChildren<Rigidbody>();
		foreach(var le in levelElements)
		{
			le.isKinematic = true;
		}
		
		debugState = 210;
		Ghost.WakedUpRedGhostCount = 0;
		
		FPSCounter.EndAverageFPS();
		
		// The coroutine runs on CGame's behaviour rather than on this one.
		CGame.Instance.StartCoroutine(ShowEndScreens());
	}

	private IEnumerator ShowEndScreens()
		{	
			debugState = 301;
			//hide for minigame animations
			if (_stars > 0) {
				// On success, the result screens are delayed by 2 seconds.
				yield return new WaitForSeconds(2f);
			}
			
			//Change sprite shaders for levelCompletedGUI
			var oShader =  Shader.Find("DrataNex/Wall");
			
			
			foreach(var wallMaterial in Wall.wallMats)
			{
				wallMaterial.Value.shader = oShader;
			}
			
			SetEndGameBackground();
			
			debugState = 302;
			var results = new Results();
			// Both flags are read before User.CompleteLevel stores this run, so they compare
			// against the stars saved before it.
			results.FirstCompleted = (User.GetStarCountInLevel(_levelSaveData.mapIndex) == 0 && _stars > 0);
			results.First3Star = (User.GetStarCountInLevel(_levelSaveData.mapIndex) < 3 && _stars >= 3);
			debugState = 303;

			debugState = 304;
			if (_stars > 0) {
				User.CompleteLevel(_levelSaveData.mapIndex, _stars, GetFullScore(), _isBananaCompleted, _isOrangeCompleted, _isMissionTaskKeyCompleted);
			}
			
			debugState = 305;
			// Copies the updated completed-level data onto the local social player entry, if that
			// entry exists.
			if(SocialPlayer.players != null && SocialPlayer.GetSocialPlayerById(PluginManager.social.GetMe().id) != null)
				SocialPlayer.GetSocialPlayerById(PluginManager.social.GetMe().id).completedLevels = User.completedLevels;
			
			debugState = 306;
			results.Stars = _stars;
			results.StarsFlag = _starsFlag;
			results.Score = GetScore();
			results.ScoreTimeBonus = GetRemainingTimeBonus();
			results.FullScore = GetFullScore();
			results.LevelSaveData = _levelSaveData;

			debugState = 307;
			// The level and HUD are hidden before the popup appears.
			this.Level.gameObject.SetActive(false);
			_hud.Hide();

			//if we are still in good old pause gui -> destroy him
			debugState = 308;
			{
				CGame.popupLayer.ClosePauseGUI();
			}
			
			debugState = 309;
			if (results.Stars > 0) {
				debugState = 310;
				CGame.popupLayer.ShowLevelCompletedGUI(results);
			}
			else {
				// On failure the ambient music is destroyed. A life is lost unless the player
				// ended the run from the pause menu within 10 s of game time; ending at 8 s keeps
				// the life.
				DestroyAmbient();
				debugState = 311;
				results.Decreaselife = true;
				debugState = 312;
				results.IsNeedToEndForce = _isPauseEndPushed;

				if (_isPauseEndPushed && this._elapsedTime < 10)
				{
					results.Decreaselife = false;
				}
				
				CGame.popupLayer.ShowLevelFailedTextGUI(results);
			}	
			
		}

	public int GetEatenPacDot()
	{
		return _eatenPacDot;
	}
	private bool IsDoorOpen()
	{
		// If the level has no pac-dots, this is true from the start.
		return _eatenPacDot >= _level.GetPacDotCount();	
	}


	
	private void ReviveCharacter()
	{	
		// needDrataNexRescue (set by SaveDratanex) gives the main character priority. Otherwise the
		// most recently died character is revived, and it is placed at its parent's origin.
		if(_diedPacs.Count > 0)
		{
			 Character pac = null;
			
			if(needDrataNexRescue)
			{
				foreach(Character visiblePac in _diedPacs)
				{	
					if(visiblePac.type == LevelElement.eElementType.Character_Friend_DrataNex)
					{
						pac = visiblePac;
						break;
					}
				}
			}
			if(pac == null)
			{
				pac = _diedPacs[_diedPacs.Count-1];
			}
			// The chosen character is taken off the list before it is reactivated, so each revive
			// picks a different one.
			_diedPacs.Remove(pac);
			
			pac.gameObject.SetActive(true);
			pac.sprite.SetState(Character.eState.idle_right);
			pac.colliderContainer.gameObject.SetActive(true);
			pac.SetLive(true);
			
			pac.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Halves both the score decay and the level-end countdown, and exposes 0.5 through
	/// GhostSpeedMultiplier.
	/// </summary>
	private void SlowdownTime()
	{
		_isSlowTime = true;
		_timeElapseFactor = 0.5f;
		_ghostSpeedMultiplier = 0.5f;
		slowmoEffect.Use();
		
		this.PlayBasicSound(eIngameSoundType.slowmo);
	}

	public eIngameSoundType IngameSoundType
	{
		get
		{
			return _ingameSound;
		}
		set
		{
			_ingameSound = value;
		}
	}
	public enum eIngameSoundType
	{
		none = 0,
		basic,
		halfway,
		opendoor,
		slowmo
	}
	private eIngameSoundType _ingameSound = eIngameSoundType.none;
	/// <summary>
	/// Stores the requested type, or slowmo during slow time, for PlaySoundAmbient to restore
	/// later; the switch below still plays the requested type.
	/// </summary>
	public void PlayBasicSound(eIngameSoundType sType)
	{
		IngameSoundType = sType;
		if(_isSlowTime)
		{
			IngameSoundType = eIngameSoundType.slowmo;
		}
		
		if (audio_ambient != null) {
			switch(sType)
			{
			case eIngameSoundType.basic:
				audio_ambient.PlayBasicMusic (0, 32);
				break;
			case eIngameSoundType.halfway:
				audio_ambient.PlayBasicMusic (33, 65, false, null);
				break;
			case eIngameSoundType.opendoor:
				audio_ambient.PlayBasicMusic (66, 67, true, delegate {
				});
				break;
			case eIngameSoundType.slowmo:
				audio_ambient.PlayBasicMusic (109, 110);
				break;
			}
		}
		
		// Outside active play, the track just started is paused again, except for the door-opening
		// music.
		if(this.State != eState.inprogress && sType != eIngameSoundType.opendoor &&  audio_ambient != null) //if someone taked some points when door is opened - play open door sound instead of others
		{
			audio_ambient.Pause();
		}
	}
	
	public void PlayResultsSound()
	{
		if (audio_ambient != null) {
			// The callback checks this != null, using Unity's destroyed-object test, because the
			// game mode may be gone before the clip ends.
			audio_ambient.PlayForceOneShot (103, 104, delegate {
				if(this != null && audio_ambient != null) {
					audio_ambient.PlayForceLoop (105, 106);
				}
			});
		}
	}
	
	public void PlayPowerPelletSound()
	{
		// Skipped during slow time. After the one-shot clip ends, the chase loop starts only if
		// some red ghost is awake.
		if (audio_ambient != null && !_isSlowTime)
			audio_ambient.PlayForceOneShot (68, 69, delegate {
				if(Ghost.WakedUpRedGhostCount > 0)
				{	
					PlayGhostChasingSound ();
				}
		    });
	}

	public void PlayDieSounds()
	{
		if (audio_ambient != null) {
			// When the die clip ends, the music stays paused while the save-me popup is open and
			// resumes otherwise.
			audio_ambient.PlayForceOneShot (107, 108, delegate {
				if (audio_ambient != null && audio_ambient.source != null) {
					if (CGame.popupLayer.HasSaveMePopupGUI()) {
						audio_ambient.Pause();
					} else {
						audio_ambient.Resume();
					}
				}
		    });
		}
	}
	void PlaySoundEatGhost5sec()
	{
		// Any running eat-ghost sound is destroyed first, so only one instance plays.
		if (audio_eathost != null) {
			audio_eathost.Stop ();
			Destroy (audio_eathost.gameObject);
		}
		audio_eathost = SoundManager.Instance.Play (SoundManager.eSoundClip.Game_EatGhost5sec, 1, true);
	}
	
	public void DestroyAudioEatGhost()
	{
		if (audio_eathost != null) {
			audio_eathost.Stop ();
			Destroy (audio_eathost.gameObject);
		}
	}
	
	public AudioFile audio_ambient;
	
	private AudioSource audio_eathost;
	private AudioSource audio_eatpellet;
	private AudioSource audio_exitdoor;
	private AudioSource _audio_source_ambient;
	public IEnumerator PlaySoundAmbient (float delay) {
		// Nothing happens when sound is disabled. Otherwise the previous ambient objects are
		// destroyed, the method waits, and the track is rebuilt and resumed with the last stored
		// type, or basic if none was stored.
		if (UserSaveData.IsSoundEnabled) {
			DestroyAmbient();
			yield return new WaitForSeconds(delay);
			if(_audio_source_ambient == null)
			{
				_audio_source_ambient = SoundManager.Instance.Play(SoundManager.eSoundClip.PAC_Music_Ingame1, 0, false);
			}

			audio_ambient = new AudioFile(_audio_source_ambient, new List<float>() { 0f, 2.666f, 5.332f, 8f, 10.665f, 13.333f, 16f, 18.666f, 21.333f, 23.999f, 26.666f, 29.333f, 32f, 34.666f, 37.332f, 39.999f, 42.665f, 45.333f, 47.999f, 50.665f, 53.338f, 56.007f, 58.671f, 61.339f, 64.003f, 66.67f, 69.337f, 72.004f, 74.675f, 77.336f, 80.005f, 82.67f, 85.297f, 87.5f, 90.166f, 92.832f, 95.499f, 98.166f, 100.833f, 103.499f, 106.166f, 108.832f, 111.499f, 114.166f, 116.832f, 119.498f, 122.166f, 124.832f, 127.5f, 130.166f, 132.833f, 135.499f, 138.166f, 140.833f, 143.499f, 146.165f, 148.832f, 151.505f, 154.174f, 156.842f, 159.505f, 162.173f, 164.863f, 167.515f, 170.165f, 172.83f, 176f, 208.146f, 209.14f, 214.282f, 214.782f, 216.701f, 218.625f, 220.548f, 222.471f, 224.392f, 226.313f, 228.233f, 230.134f, 232.061f, 233.974f, 235.901f, 237.828f, 239.741f, 241.654f, 243.581f, 245.494f, 247.421f, 249.334f, 251.261f, 253.193f, 255.114f, 257.014f, 258.941f, 260.868f, 262.79f, 264.707f, 266.621f, 268.554f, 270.467f, 272.388f, 274.307f, 276.246f, 278.587f, 283.987f, 285.627f, 299.263f, 299.803f, 302.733f, 303.303f, 358.153f });
			if (_audio_source_ambient != null) {
				_audio_source_ambient.Play ();
			}
			PlayBasicSound(IngameSoundType == eIngameSoundType.none ? eIngameSoundType.basic : IngameSoundType);
		}
	}

	public IEnumerator PlaySoundAmbientOnOptions () {
		// Builds and starts the ambient track, then pauses it immediately.
		yield return CGame.Instance.StartCoroutine(PlaySoundAmbient(0));
		
		if (audio_ambient != null) audio_ambient.Pause();
	}

	public void MuteAmbient(bool mute) {
		if (audio_ambient != null && audio_ambient.source != null) {
			audio_ambient.source.mute = mute;
		}
	}

	/// <summary>
	/// Stops and destroys both ambient objects; clearing audio_ambient makes every other audio
	/// method's null check skip.
	/// </summary>
	public void DestroyAmbient()
	{
		if (audio_ambient != null) {
			if (audio_ambient.source != null) {
				audio_ambient.source.Stop ();
				Destroy (audio_ambient.source.gameObject);
			}
			audio_ambient = null;
		}
		if (_audio_source_ambient != null && _audio_source_ambient.gameObject != null) {
			Destroy (_audio_source_ambient.gameObject);
		}
	}
	
	public void PlayGhostChasingSound() {
		if (audio_ambient != null && !_isSlowTime) {
			hasGhostSound = true;
			audio_ambient.PlayForceLoop (70, 102);
		}
	}
	private void StopGhostChasingSound() {
		if (audio_ambient != null) {
			hasGhostSound = false;
			audio_ambient.StopForceLoop ();
		}
	}
	
	/// <summary>
	/// Reacts only to 0→1 and 1→0 changes, so a count moving from 1 to 2 leaves the chase loop as
	/// it is.
	/// </summary>
	public void UpdateChasingGhostSound(int oldavalue, int newvalue) {
		if (newvalue == 1 && oldavalue == 0) {
			PlayGhostChasingSound();
		} else if (newvalue == 0 && oldavalue == 1) {
			StopGhostChasingSound();
		}
	}
	
	private static System.Action jv;
	
	private void OnPacDie(LevelElement pac) {
		// Runs on CGame's behaviour rather than on this one.
		CGame.Instance.StartCoroutine(OnPacDieEnumerator(pac));
	}
	
	private IEnumerator OnPacDieEnumerator(LevelElement pac) {
		if (pac != null && pac is Character) {
			CGame.IsMultiTouchEnabled = false;
			
			// The level is paused and lifted to z = -110 for the death effect; the original
			// position is saved for DieEffectEnd to restore.
			ChangeState (eState.paused);
			
			pac.sprite.SetState(Character.eState.death);

			pac.colliderContainer.gameObject.SetActive(false);

			SoundManager.Instance.Play (SoundManager.eSoundClip.Game_DrataNexDie, 1);

			PlayDieSounds ();

			WallEffect.instance.SetPacDieMode();

			originalPacPos = pac.transform.position;
			pac.transform.position = new Vector3(originalPacPos.x, originalPacPos.y, -110);
			
			foreach (var v in Level.lasers) {
				v.MuteLaser(true);
			}

			Vector3 posOnGUI = CGame.Instance.GUICamera.ScreenToWorldPoint(CGame.Instance.GameCamera.WorldToScreenPoint(pac.transform.position));
			bool notNeedSaveMePopup = false;
			
			//dratanex is always required - let show SaveMe popup in any case
			if(!notNeedSaveMePopup) {
				//if end this level is in editor - just end it
				CGame.popupLayer.ShowSaveMePopupGUI((Character)pac, delegate {
					// Save-me accepted: an editor test run returns to the editor; otherwise a
					// revive item starts SaveDratanex, or the purchase screen opens when none is
					// left.
					if (CGame.editorTryLevel != null) {
						if (CGame.gameMode != null) {
							CGame.gameMode.ChangeState(eState.inprogress);
						}
						LevelEditorLogic.levelToLoad = CGame.editorTryLevel;
						Application.LoadLevel("LevelEditor");
						if (UserSaveData.Control == UserSaveData.eControl.touch)
						{
							CGame.IsMultiTouchEnabled = true;
						}
						else
						{
							CGame.IsMultiTouchEnabled = false;
						}
						CGame.editorTryLevel = null;
					} else {
						if (Item.GetItem (Item.eID.revive).Count > 0) {
							StartCoroutine(SaveDratanex (pac));
						} else {
							CGame.popupLayer.ShowIAPScreenGUI();
						}
					}
				}, delegate {
					// Save-me declined: the die effect stops, the stars are cleared and the level
					// ends.
					foreach (var v in dieEffectLines) {
						v.Stop();
					}

					CGame.popupLayer.CloseSaveMePopupGUI();
					_starsFlag = 0;
					OnEndGame();
				}, posOnGUI);
			}
			else {
				CGame.popupLayer.CloseSaveMePopupGUI();
				_starsFlag = 0;
				OnEndGame();
			}
		}
		yield return 0;
	}
	
	private IEnumerator SaveDratanex (LevelElement pac) {
		// Marks the rescue as running until the revive item has been consumed after the cherry
		// animation.
		needDrataNexRescue = true;
		CGame.gameMode.ShowJoystick(false);
		Vector3 cherryStartPos = CGame.popupLayer.GetSaveMePopupCherryPos();
		CGame.popupLayer.CloseSaveMePopupGUI();
		
		SoundManager.Instance.Play (SoundManager.eSoundClip.GUI_SaveHim, 1, true);
		foreach (var v in Level.lasers) {
			v.MuteLaser(false);
		}

		yield return StartCoroutine (_hud.PlayCherryUseAnim(cherryStartPos, CGame.Instance.GUICamera.ScreenToWorldPoint(CGame.Instance.GameCamera.WorldToScreenPoint(pac.transform.position + new Vector3(0, 0, -1))))); 
		
		ParticleSystem magic = Instantiate(Storage.Instance.saveMagic) as ParticleSystem;
		magic.Play();
		magic.transform.position = pac.transform.position;
		Destroy(magic.gameObject, 3f);
		Item.GetItem (Item.eID.revive).Use();
		needDrataNexRescue = false;
		
		pac.colliderContainer.gameObject.SetActive(true);
		pac.sprite.SetState(Character.eState.idle_right);
		( (Character)pac ).SetLive(true);
		
		
		// Multi-touch is re-enabled only for touch control, matching the editor return path in
		// OnPacDieEnumerator.
		if (UserSaveData.Control == UserSaveData.eControl.touch)
		{
			CGame.IsMultiTouchEnabled = true;
		}
		else
		{
			CGame.IsMultiTouchEnabled = false;
		}
		ChangeState (eState.inprogress);

		if (audio_ambient != null) {
			audio_ambient.Resume ();
		}
		
		// Restores the saved position, resumes play, and sets the wall effect to its final mode if
		// the door is already open; every active character then gets a shield.
		StartCoroutine(DieEffectEnd(pac));
		if (IsDoorOpen()) {
			WallEffect.instance.SetFinalMode();
		} else {
			WallEffect.instance.SetIdleMode();
		}
		
		foreach (var v in Level.activeCharacters) {
			v.ActivateShield();
		}
	}
	
	private IEnumerator DieEffectEnd(LevelElement le) {
		foreach (var v in dieEffectLines) {
			v.Stop();
		}
		le.transform.position = originalPacPos;
		yield return 0;
	}
	
	private void OnPacDie_Replay(LevelElement pac) {
		if (pac != null && pac is Character) {
			pac.gameObject.SetActive(true);
			pac.sprite.SetState(Character.eState.idle_right);
			_diedPacs.Remove(pac as Character);
		}
	}


	private void OnEatGhost(LevelElement ghost) {
		CGame.Instance.StartCoroutine(OnEatGhostEmulator(ghost));
	}
	
	IEnumerator OnEatGhostEmulator(LevelElement ghost) {

		// The event is recorded before anything else, so a replay that starts during the 0.4 s
		// pause can undo it.
		replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onEatGhost, ghost));
		
		SoundManager.Instance.Play (SoundManager.eSoundClip.Game_EatGhost, 1);
		
		Ghost.EatenGhostWithSamePowerPellet++;
		LevelMission.maxGhostsEatenAtOnce = Mathf.Max( LevelMission.maxGhostsEatenAtOnce, Ghost.EatenGhostWithSamePowerPellet);
		
		CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatXGhostAtOnce, ghost.transform.position);
		
		// The reward grows with each ghost eaten on the same power pellet: 500, then 1000, then
		// 1500.
		int addScore = SCORE_REWARD_EAT_GHOST*Ghost.EatenGhostWithSamePowerPellet;
		_score+=addScore;
		_hud.Init_HUD_Score(ghost.transform.position,(addScore)+ string.Empty, HUD_Score.eType.waitandfade);
		
		// A brief freeze marks the catch; WaitForSeconds uses scaled game time.
		ChangeState(eState.paused);
		
		yield return new WaitForSeconds(0.4f);
		
		ChangeState(eState.inprogress);
		
		( (Ghost)ghost ).isEaten = true;
		_eatenGhosts++;

		CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatAllGhosts, ghost.transform.position);

		// Once every ghost has been eaten, the eat-ghost sound is stopped.
		if (this.Level != null && this.Level.ghosts != null && Level.ghosts.Count == _eatenGhosts) {
			DestroyAudioEatGhost ();
		}

		//handle audio start and audio end stop logic
		if (ghost.type == LevelElement.eElementType.Character_Enemy_Ghost_Red) {
			// Eating a red ghost lowers the awake-red count that PlayPowerPelletSound checks.
			Ghost.WakedUpRedGhostCount--;
		}
		
		ghost.sprite.SetState(Character.eState.light);
		( (Ghost)ghost ).FlyAway ();
		yield return 0;
	}
	
	private void OnEatGhost_Replay(LevelElement ghost) {
		// Subtracts the base ghost reward once for each undone event.
		_score -= SCORE_REWARD_EAT_GHOST;
	}
	
	private void OnReplayStart() {
		replayParams.isActive = true;
		replayParams.startTime = Time.realtimeSinceStartup;
		// Snapshots the game clock, so UpdateReplay can wind it back from this value.
		replayParams.elapsedGameTime = _elapsedTime;
		Level.ReplayStart();
		MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
		if (blur != null) {
			blur.enabled = true;
		}
	}
	private void OnReplayEnd() {
		replayParams.isActive = false;
		Level.ReplayEnd();
		MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
		if (blur != null) {
			blur.enabled = false;
		}
	}
	
	private void UpdateReplay() {
		// The replay ends after REPLAY_LENGTH real seconds or once the game clock reaches zero.
		if (Time.realtimeSinceStartup - replayParams.startTime >= REPLAY_LENGTH || _elapsedTime <= 0) {
			OnReplayEnd();
			return;
		}
		Physics.gravity = Vector3.zero;
		float deltaTime = Time.realtimeSinceStartup - replayParams.startTime;

		_elapsedTime = Mathf.Max(replayParams.elapsedGameTime - deltaTime, 0f);
		// Rewinds at real-time speed: after 1 s of replay, the target is 1 s before the replay
		// started.
		float targetTime = replayParams.startTime - deltaTime;
		//teleport PACMens back in time
		Level.ReplayRollback(targetTime);
		//undo events
		int cutIndex = -1;
		// Undoes events newest first. With events at start−3, start−1.5 and start−0.5 and a target
		// of start−1, only the last one is undone and removed.
		for (int i = replayParams.events.Count - 1; i >= 0; i--) {
			ReplayParams.ReplayEvent ev = replayParams.events[i];
			if (ev.time > targetTime) {
				cutIndex = i;
				switch (ev.type) {
					case Level.eLevelEvent.onPacDotPickup: OnPacDotPickup_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onEatGhost: OnEatGhost_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onPacEscape: OnPacEscape_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onPacDie: OnPacDie_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onKeyPickup: OnKeyPickup_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onBlokkaChange: OnBlokkaChange_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onDrakoBulletHit: OnDrakoBulletHit_Replay(ev.gameObject); break;
					case Level.eLevelEvent.onPookaExplode: ev.gameObject.GetComponent<Character>().ExplodeReplay(); break;
					case Level.eLevelEvent.onPookaCollide: ev.gameObject.GetComponent<Character>().PookaCollideReplay(); break;
				}				
			}		
		}
		// Events are appended in time order, so cutting from the oldest undone index removes
		// exactly the undone tail.
		if (cutIndex >= 0) {
			replayParams.events.RemoveRange(cutIndex, replayParams.events.Count - cutIndex);		
		}
	}
	
	public void UseItem(Item.eID id)
	{
		switch (id) {
			case Item.eID.revive:	ReviveCharacter(); break;
			case Item.eID.slowtime:	SlowdownTime(); break;
		}
		if (_hud != null) {
			_hud.UpdateHelperCount();
		}
	}
	
	private void OnKeyPickup(LevelElement le) {
		Key key = le.GetComponent<Key>();
		_level.OpenDoor(key);

		SoundManager.Instance.Play (SoundManager.eSoundClip.Game_PickFruit, 1);
	}
	
	private void OnKeyPickup_Replay(LevelElement le) {
		Key key = le.GetComponent<Key>();
		_level.CloseDoor(key.DoorColor);
	}

	private void OnBlokkaChange(LevelElement le)
	{
		// Toggles the element between kinematic and physics-driven; the replay handler toggles it
		// back only when the element is a Character.
		le.rigidbody.isKinematic = !le.rigidbody.isKinematic;
		replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onBlokkaChange, le));
	}
	
	private void OnBlokkaChange_Replay(LevelElement pac)
	{
		if (pac != null && pac is Character)
		{
			pac.rigidbody.isKinematic = !pac.rigidbody.isKinematic;
		}
	}	
	
	private void OnDrakoBulletHit(LevelElement le) {
		if (le != null && le is DrakoBullet) {
			(le as DrakoBullet).SetActive(false);
			Destroy(le.gameObject);
		}
	}
	
	private void OnDrakoBulletHit_Replay(LevelElement le) {
		if (le != null && le is DrakoBullet) {
			(le as DrakoBullet).SetActive(true);
			le.gameObject.SetActive(true);
		}
	}

	private void OnEatFruitOrange(LevelElement fruit)
	{
		SoundManager.Instance.Play (SoundManager.eSoundClip.Game_PickFruit, 1, true);
		((Fruit)fruit).OnPickedUp();
		
		// The flag is passed to User.CompleteLevel when the level ends with stars.
		_score+=SCORE_REWARD_FRUIT_ORANGE_BONUS;
		_hud.Init_HUD_Score(fruit.transform.position, (SCORE_REWARD_FRUIT_ORANGE_BONUS) + string.Empty, HUD_Score.eType.waitandfade);
		_isOrangeCompleted = true;
	}
	
	private void OnEatFruitBanana(LevelElement fruit)
	{
		SoundManager.Instance.Play (SoundManager.eSoundClip.Game_PickFruit, 1, true);
		((Fruit)fruit).OnPickedUp();
		
		_score+=SCORE_REWARD_FRUIT_BANANA_BONUS;
		_hud.Init_HUD_Score(fruit.transform.position, (SCORE_REWARD_FRUIT_BANANA_BONUS) + string.Empty, HUD_Score.eType.waitandfade);
		_isBananaCompleted = true;
	}
	
	private void OnMissionTaskKey(LevelElement missionTaskKey) {
		SoundManager.Instance.Play (SoundManager.eSoundClip.Game_PickCollection, 1, true);
		((MissionTaskKey)missionTaskKey).PlayPickupAnim();
		missionTaskKey.gameObject.SetActive(false);
		_isMissionTaskKeyCompleted = true;
	}

	private void OnPacDotPickup(LevelElement pacdot)
	{
		// A pickup that arrives after the dot was already hidden is ignored.
		if (!pacdot.gameObject.activeInHierarchy)
		{
			// prevent double-triggering
			return;
		}

		pacdot.gameObject.SetActive(false);
		
		if(pacdot.type != LevelElement.eElementType.Power_Pellet)
		{
			_eatenPacDot++;	
		}
		// Once ordinary dots reach the total, the door opens. On maps after index 4, the 30 s
		// countdown starts and the door music plays unless time is slowed. Later pickups repeat
		// this block, so a power pellet eaten afterwards restarts the countdown at 30.
		if(IsDoorOpen())
		{
			_level.OpenDoor();
			WallEffect.instance.SetPelletFlashMode(((TunnelDoor)_level.doors[0]).ps_escaped_pipe.transform.position);
			
			//open time only for maps after spooky
			if(_levelSaveData.mapIndex > 4 )
			{
				_levelEndTimer = 30f;
				if(!_isSlowTime) PlayBasicSound(eIngameSoundType.opendoor);
			}
		}
		
		if(pacdot.type == LevelElement.eElementType.Power_Pellet)
		{
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPowerPellet, 1);
			
			_score += SCORE_REWARD_POWERPELLET;	
			
			if( RetinaLoader.IsFastDevice() && RetinaLoader.quality)
				_hud.Init_HUD_Score(pacdot.transform.position, (SCORE_REWARD_POWERPELLET) + string.Empty, HUD_Score.eType.instafade);

			// A power pellet makes the ghosts flee and starts the eat-ghost and power-pellet
			// sounds.
			Level.SetGhostFleeState(true);
			Level.EnableCharacterPowerpelletCharge();
			PlaySoundEatGhost5sec();
			PlayPowerPelletSound ();
		}else
		{
			// Dots eaten less than a second apart form a chain worth 10, 20, 30…; a gap of 1 s or
			// more resets the reward to 10.
			if(_lastPelletTime < 1)
			{
				_actualPelletMultiplier++;
			}else
			{
				_actualPelletMultiplier = 1;
			}
			_lastPelletTime = 0;
			

			_score+=SCORE_REWARD_PACDOT * _actualPelletMultiplier;
			if( RetinaLoader.IsFastDevice() && RetinaLoader.quality)
				_hud.Init_HUD_Score(pacdot.transform.position, (SCORE_REWARD_PACDOT * _actualPelletMultiplier) + string.Empty, HUD_Score.eType.instafade);
		}
		
		// The orange appears once half the dots are eaten, using integer division: 41 dots gives a
		// threshold of 20.
		if(GetEatenPacDot() >= _level.GetPacDotCount() / 2 
			&& Level.orange != null
			&& !((Fruit)Level.orange).isPickedUp
			&& !Level.orange.gameObject.activeInHierarchy)
		{
				//deferred
				((Fruit)Level.orange).EnableFruit();
				if(!_isSlowTime) PlayBasicSound(eIngameSoundType.halfway);
		}
		
		
		if(GetEatenPacDot() >= _level.GetPacDotCount() 
			&& Level.banana != null
			&& !((Fruit)Level.banana).isPickedUp
			&& !Level.banana.gameObject.activeInHierarchy)
		{
			//banana added
			((Fruit)Level.banana).EnableFruit();
		}
		
		// Ghost speed is recomputed after every pickup.
		foreach (Ghost ghost in Level.ghosts) {
			ghost.UpdateSpeed ();
		}

		replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onPacDotPickup, pacdot));	

		if (audio_eatpellet != null) {
			audio_eatpellet.Stop ();
			Destroy (audio_eatpellet.gameObject);
		}
		// Any still-playing pellet sound is destroyed before a new one starts.
		audio_eatpellet = SoundManager.Instance.Play (SoundManager.eSoundClip.Game_EatPellet, 1, false);

	}
	
	/// <summary>
	/// Power pellets give back their 100 points. Ordinary dots give back the base 10, lower the
	/// count, and close the door if the count falls below the total.
	/// </summary>
	private void OnPacDotPickup_Replay(LevelElement pacdot) {
		pacdot.gameObject.SetActive(true);
		if (pacdot.type == LevelElement.eElementType.Power_Pellet) {
			_score-=SCORE_REWARD_POWERPELLET;
			return;
		}
		_score-=SCORE_REWARD_PACDOT;
		_eatenPacDot--;
		if (!IsDoorOpen()) {
			_level.CloseDoor();
		}
	}
	
	private void OnPacEscape(LevelElement pac)
	{
		debugState = 101;
		// Escapes count only while the door is open. The exit sound is created once and kept in
		// audio_exitdoor.
		if(pac != null && pac is Character && IsDoorOpen()) {
			if( audio_exitdoor == null ) {
				audio_exitdoor = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ExitDoor, 1);
			}

			debugState = 102;
			pac.gameObject.SetActive (false);

			debugState = 103;
			replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onPacEscape, pac));
			
			debugState = 104;
			// The main character sets star bit 0x100 and earns 1000 points; other characters join
			// _escapedPacs and earn 250 points each.
			if(pac.type == LevelElement.eElementType.Character_Friend_DrataNex)
			{
				debugState = 105;
				this._isDrataNexEscaped = true;
				this._starsFlag |= 0x100;
				this._score+=SCORE_REWARD_DRATANEX_ESCAPED;
				_hud.Init_HUD_Score(pac.transform.position, (SCORE_REWARD_DRATANEX_ESCAPED) + string.Empty, HUD_Score.eType.waitandfade);
				PlayStarSound(pac.transform.position);	
				actualStarCount++;
				debugState = 106;
			}
			else
			{
				debugState = 107;
				_escapedPacs.Add(pac as Character);
				this._score+=SCORE_REWARD_PACFRIEND_ESCAPED;
				_hud.Init_HUD_Score(pac.transform.position, (SCORE_REWARD_PACFRIEND_ESCAPED) + string.Empty, HUD_Score.eType.waitandfade);
				debugState = 108;
			}
			
			_hud.SetScore((int)_score);
			debugState = 109;
			// When there is no mission2, reaching the escape target sets bit 0x10. Its star sound
			// plays only on the exact target count from a non-main character; with a target of 0,
			// the main character's own escape sets the bit silently.
			if(this._levelSaveData.pacEscape <= _escapedPacs.Count) {
				debugState = 110;
				if(this.Level.mission2 == null)
				{
					this._starsFlag |= 0x10;
					if(_escapedPacs.Count == this._levelSaveData.pacEscape && pac.type != LevelElement.eElementType.Character_Friend_DrataNex)
					{
						PlayStarSound(pac.transform.position);
						actualStarCount++;
					}
				}
			}

			debugState = 111;
			// The level ends when no live friends remain outside or the target is met, but only
			// after the main character has escaped. For example, with a target of 2, the second
			// friend out ends the level if the main character is already through.
			if(_level.GetLiveFriendCount()-_escapedPacs.Count <= 0 || this._levelSaveData.pacEscape <= _escapedPacs.Count)
			{
                            if (this._isDrataNexEscaped)
                            {
				debugState = 112;
				OnEndGame();
                            }
			}
		}
	}
	
	private void OnPacEscape_Replay(LevelElement pac) {
		if (pac != null && pac is Character) {
			( (Character)pac ).gameObject.SetActive( true );

				// Reactivates the character and takes it back off both the escaped list and the
				// door.
				_escapedPacs.Remove(pac as Character);
				_level.RemoveEscapedCharacterFromDoor(pac as Character);
		}
	}
	
	private List<Character> _escapedPacs = new List<Character>();
	/// <summary>
	/// Compared with Level.ghosts.Count to stop the eat-ghost sound once every ghost has been
	/// eaten.
	/// </summary>
	private int _eatenGhosts = 0;
	
	public bool hasGhostSound;

	/// <summary>
	/// Stars already celebrated during play; PlayStarSound uses it to pick the next sound.
	/// </summary>
	private int actualStarCount = 0;
	
	/// <summary>
	/// Makes ReviveCharacter prefer the main character while SaveDratanex is running.
	/// </summary>
	private bool needDrataNexRescue = false;

	private Weather weather;

	/// <summary>
	/// Position before the death lift to z = -110; DieEffectEnd restores it.
	/// </summary>
	Vector3 originalPacPos;

	Vector3 input;
	/// <summary>
	/// Replaced in Init by a value computed from the screen height.
	/// </summary>
	private float touchRadius = 150;

	/// <summary>
	/// Tilt direction from the latest Update, before GravityForce scaling.
	/// </summary>
	Vector3 grav = Vector3.zero;
};
