/*
 * Runs one play session of a maze level. Init builds the level, darkness, HUD and paused ambient
 * music, and then, while State is inprogress, Update drains the score, turns device tilt into
 * Physics.gravity and runs the exit countdown. The Level reports pickups, escapes, deaths and
 * other events through handlers registered in InitLevel; these change the score, star bits and
 * sounds, and several of them append ReplayEvents. While a replay is active, FixedUpdate winds
 * those events back, newest first, through the matching _Replay handlers. OnEndGame freezes the
 * level, settles the star bits and hands off to ShowEndScreens, which saves progress and opens the
 * completed or failed popup.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenraTra
{
	public class GameMode : MonoBehaviour
	{
		/// <summary>
		/// Scales both the per-second score drain and the level-end countdown in Update;
		/// SlowdownTime sets it to 0.5, which halves both.
		/// </summary>
		private float _timeElapseFactor = 1f;
		public float TimeElapseFactor {
			get {
				return _timeElapseFactor;
			}
		}
		/// <summary>
		/// Exposed for other code to read; SlowdownTime sets it to 0.5 together with the time
		/// factor.
		/// </summary>
		private float _ghostSpeedMultiplier = 1f;
		public float GhostSpeedMultiplier {
			get {
				return _ghostSpeedMultiplier;
			}
		}

		/// <summary>
		/// Each session starts at this score, and Update drains it by 50 per second at normal
		/// speed, so with no pickups it reaches zero after 200 seconds (400 in slow time).
		/// </summary>
		private const float SCORE_START = 10000f;
		private const int SCORE_REWARD_PACDOT = 10;
		private const int SCORE_REWARD_POWERPELLET = 100;
		/// <summary>
		/// Multiplied by the number of ghosts eaten under the same power pellet, so the third such
		/// ghost pays 1500.
		/// </summary>
		private const int SCORE_REWARD_EAT_GHOST = 500;
		private const int SCORE_REWARD_TIME_BONUS = 100;
		private const int SCORE_REWARD_FRUIT_ORANGE_BONUS = 500;
		private const int SCORE_REWARD_FRUIT_BANANA_BONUS = 1200;
		private const int SCORE_REWARD_DRATANEX_ESCAPED = 1000;
		private const int SCORE_REWARD_PACFRIEND_ESCAPED = 250;
		public const float MIN_GYRO_SENS = 0.15f;
		/// <summary>
		/// Besides bounding sensitivity, MAX_GYRO_SENS is also the zoom value SetGameCamera uses
		/// for tutorials.
		/// </summary>
		public const float MAX_GYRO_SENS = 1.3f;

		public static float globalDragMultiplier = 1f;

		public enum eState
		{
			none,
			inprogress,
			paused,
			endgame
		}

		public class ReplayParams
		{
			/// <summary>
			/// One recorded level event, stamped with the real-time clock value at which it was
			/// created; UpdateReplay undoes every event whose time lies after a cutoff that moves
			/// backward as the replay runs.
			/// </summary>
			public class ReplayEvent
			{
				public float time;
				public Level.eLevelEvent type;
				public LevelElement gameObject;

				public ReplayEvent(Level.eLevelEvent _type, LevelElement _obj)
				{
					// Real time is used rather than game time, so recorded times keep rising even
					// when the level is paused or slowed; UpdateReplay depends on the list being
					// in rising time order.
					this.time = Time.realtimeSinceStartup;
					this.type = _type;
					this.gameObject = _obj;
				}
			}

			public bool isActive = false;
			public float startTime = 0;
			public float elapsedGameTime = 0f;
			public List<ReplayEvent> events = new List<ReplayEvent>();
		}

		/// <summary>
		/// Real seconds a replay lasts before UpdateReplay ends it.
		/// </summary>
		public const float REPLAY_LENGTH = 5f;
		private eTiltType currentTiltType = eTiltType.Floor;
		/// <summary>
		/// Set to step numbers along OnPacEscape, OnEndGame and ShowEndScreens, so its value shows
		/// which step was last reached.
		/// </summary>
		public int debugState = 0;
		public GameObject p_HUD;
		public GameObject dieEffect;
		public SlowmoEffect slowmoEffect;

		[NonSerialized]
		public HUD _hud;

		[NonSerialized]
		public eState State;

		private Level _level;
		private LevelSaveData _levelSaveData;
		private float _score;
		/// <summary>
		/// Bit set of earned stars: 256 when DrataNex escapes, 16 for the escape goal or second
		/// mission, and 1 for the first mission; _stars turns it into a count.
		/// </summary>
		private int _starsFlag;
		private int _eatenPacDot;
		/// <summary>
		/// Game seconds played; advanced only outside replays and wound back during them.
		/// </summary>
		private float _elapsedTime;
		private bool _isSlowTime;

		private bool _isMissionTaskKeyCompleted = false;
		private bool _isBananaCompleted = false;
		private bool _isOrangeCompleted = false;

		private List<Character> _escapedPacs = new List<Character>();
		private List<Character> _diedPacs = new List<Character>();

		/// <summary>
		/// Seconds since the last regular pac-dot, used by OnPacDotPickup to chain the dot
		/// multiplier.
		/// </summary>
		private float _lastPelletTime = 0f;
		private float _actualPelletMultiplier = 1f;

		public LevelSaveData LevelSaveData { get { return _levelSaveData; } }

		public Level Level { get { return _level; } }

		/// <summary>
		/// Read by ShowEndScreens: a failed run ended from pause with under 10 seconds played costs
		/// no life.
		/// </summary>
		public bool _isPauseEndPushed = false;
		private bool _isDrataNexEscaped = false;
		/// <summary>
		/// A negative value means the exit countdown is off; OnPacDotPickup arms it at 30 seconds
		/// once the door opens on later maps.
		/// </summary>
		private float _levelEndTimer = -1f;

		/// <summary>
		/// Factor that scales the tilt vector into Physics.gravity; Update multiplies the whole
		/// vector by it.
		/// </summary>
		public float GravityForce = 750f;
		public float sensitivity = 1;

		void OnApplicationPause(bool pause)
		{
			// When the app goes to the background mid-game, the pause popup is shown and the level
			// paused so that play does not go on unseen.
			if (pause && State == eState.inprogress)
			{
				CGame.popupLayer.ShowPauseGUI(this.LevelSaveData);

				ChangeState(eState.paused);

				// sounds
				if (audio_ambient != null)
				{
					audio_ambient.Pause();
				}


			}

			if (!pause && State == eState.paused)
			{
				// sounds
				if (audio_ambient != null)
				{
					audio_ambient.Pause();
				}
			}
		}

		private Vector3 grav = Vector3.zero;
		public void Init(LevelSaveData levelSaveData)
		{
			// Only the none state is usable here, because the other states call _level.Pause and
			// _level is not created until InitLevel below.
			ChangeState(eState.none);
			_levelSaveData = levelSaveData;
			_starsFlag = 0;
			_score = SCORE_START;

			// InitDarkness reads _level.isFullDark and InitHUD shows the starting score, so both
			// must run after InitLevel.
			InitLevel();
			InitDarkness();
			InitHUD();

			Ghost.EatenGhostWithSamePowerPellet = 0;

			// The ambient music source is created now but paused at once; PlaySoundAmbient later
			// wraps it in an AudioFile and starts it.
			_audio_source_ambient = SoundManager.Instance.Play(SoundManager.eSoundClip.PAC_Music_Ingame1, 0, false);
			if (_audio_source_ambient != null)
			{
				_audio_source_ambient.Pause();
			}

			Ghost.WakedUpRedGhostCount = 0;

			// Mission progress held in static LevelMission fields and in completedMissions would
			// otherwise carry over between sessions, so each Init resets it.
			completedMissions = new List<LevelMission.eLevelMission>();
			LevelMission.pacDotsEatenWith = new Dictionary<LevelElement.eElementType, int>();
			LevelMission.timeSinceDoorOpened = 0f;
			LevelMission.maxGhostsEatenAtOnce = 0;

			// The default sensitivity lies midway between MIN_GYRO_SENS and MAX_GYRO_SENS: (0.15 +
			// 1.3) / 2 = 0.725.
			sensitivity = PlayerPrefs.GetFloat("GyroSensitivity", 0.725f);

			// A negative z acceleration means the screen faces up, so the starting tilt mode is
			// Floor, otherwise Ceil; Update replaces it whenever a tilt control is selected.
			if (Input.acceleration.z < 0)
			{
				currentTiltType = eTiltType.Floor;
			}
			else
			{
				currentTiltType = eTiltType.Ceil;
			}
		}

		private Vector3 input;

		private int actualStarCount;

		private void Update()
		{
			if (State == eState.inprogress)
			{

				// Drains 50 points per second at normal speed and clamps at zero; for example, a
				// 0.02 s frame takes 1 point at factor 1 and half a point at factor 0.5.
				if (_score > 0)
				{
					_score -= Time.deltaTime * 50f * _timeElapseFactor;
				}

				if (_score < 0)
				{
					_score = 0;
				}

				_lastPelletTime += Time.deltaTime;

				// The mission timer runs only while the door is open and _stars is still 0.
				if (IsDoorOpen() && _stars == 0)
				{
					LevelMission.timeSinceDoorOpened += Time.deltaTime;
				}

				// During a replay, tilt input and the game clock are left alone, because
				// UpdateReplay drives both.
				if (!replayParams.isActive)
				{
					input = Input.acceleration;

					// Relies on the eControl values up to tilt_ceil having the same numbers as
					// eTiltType, since the control is cast straight across.
					if (UserSaveData.Control <= UserSaveData.eControl.tilt_ceil)
					{
						currentTiltType = (eTiltType)UserSaveData.Control;

						Vector3 from = Vector3.zero;

						// Each mode subtracts the accelerometer reading of its rest pose, so
						// holding the device in that pose gives zero gravity. Floor example: input
						// (0.2, -0.1, -0.98) with sensitivity 0.725 gives grav (0.29, -0.145, 0),
						// which times GravityForce 750 is (217.5, -108.75, 0).
						switch (currentTiltType)
						{

							case eTiltType.Floor:
								from.x = 0f;
								from.y = 0f;
								from.z = -1f;
								grav = input - from;
								grav.x = grav.x * 2f * sensitivity;
								grav.y = grav.y * 2f * sensitivity;
								grav.z = 0f;
								break;

							case eTiltType.Wall:
								from.x = 0f;
								from.y = -1f;
								from.z = 0f;
								grav = input - from;
								grav.x = grav.x * 2f * sensitivity;
								// Wall mode takes screen y from forward/back tilt, clamped to
								// ±0.5, so its pull is at most sensitivity times 1 before the
								// force scale.
								grav.y = -Mathf.Clamp(grav.z, -0.5f, 0.5f) * 2f * sensitivity;
								grav.z = 0;
								break;

							case eTiltType.Ceil:
								from.x = 0f;
								from.y = 0f;
								from.z = 1f;
								grav = input - from;
								// Ceil negates both axes because the screen faces down, which
								// flips the left/right and up/down sense.
								grav.x = -grav.x * 2f * sensitivity;
								grav.y = -grav.y * 2f * sensitivity;
								grav.z = 0f;
								break;

							case eTiltType.Natural:
								from.x = 0f;
								from.y = -0.5f;
								from.z = -0.5f;
								grav = input - from;
								grav.x = grav.x * 2f * sensitivity;
								// Natural rests at a device leaning halfway between flat and
								// upright; only y is clamped, to ±0.5.
								grav.y = Mathf.Clamp(grav.y, -0.5f, 0.5f) * 2f * 1f * sensitivity;
								grav.z = 0f;
								break;
						}

						Physics.gravity = grav * GravityForce;
					}

					_elapsedTime += Time.deltaTime;
				}



				// Counts down in scaled game time and halts while the level is paused; crossing
				// zero ends the game once, because the timer then stops being positive.
				if (_levelEndTimer > 0 && !this.Level.isPaused)
				{
					_levelEndTimer -= Time.deltaTime * _timeElapseFactor;
					if (_levelEndTimer <= 0)
					{
						OnEndGame();
					}
				}

				if (_hud != null)
				{
					// Shows the score rounded down to a multiple of ten: 9876.4 minus 6.4 gives
					// 9870.
					_hud.SetScore((int)(_score - _score % 10));
					_hud.SetTime(_elapsedTime, _levelSaveData.timeLimit);
					_hud.SetLevelEndCounterGUI(_levelEndTimer);
				}
			}
		}

		private void FixedUpdate()
		{
			if (State == eState.inprogress)
			{
				// Replay steps run in FixedUpdate while State stays inprogress.
				if (replayParams.isActive)
				{
					UpdateReplay();
				}
			}
		}

		public bool IsSlowTime { get { return _isSlowTime; } }

		public void ShowJoystick(bool b)
		{
			_hud.ShowJoystick(b);
		}

		public void MissionJustCompleted(LevelMission.eLevelMission mission, Vector3 worldPos)
		{
			// A mission earns a star only when its type matches, it reports completion and its
			// type has not already been counted; the early return keeps one call from also
			// crediting mission2.
			if (this.Level.mission != null)
			{
				if (this.Level.mission.type == mission && this.Level.mission.IsCompleted() && !(completedMissions.Contains(this.Level.mission.type)))
				{
					PlayStarSound(worldPos);

					actualStarCount++;
					completedMissions.Add(this.Level.mission.type);
					return;
				}
			}

			if (this.Level.mission2 != null)
			{
				if (this.Level.mission2.type == mission && this.Level.mission2.IsCompleted() && !(completedMissions.Contains(this.Level.mission2.type)))
				{
					PlayStarSound(worldPos);

					actualStarCount++;
					completedMissions.Add(this.Level.mission2.type);
				}
			}
		}

		private void PlayStarSound(Vector3 worldPos)
		{
			// Picks the star clip by the stars counted so far, read before callers increment
			// actualStarCount; at three or more, nothing plays.
			switch (actualStarCount)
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



		private int _stars
		{
			get
			{
				// Counts how many of the bits 1, 16 and 256 are set: 257 = 256 + 1 gives 2, and
				// 273 gives 3. Any value with other bits set counts as 0.
				switch (_starsFlag)
				{

					case 1: return 1;
					case 16: return 1;
					case 256: return 1;

					case 17: return 2;
					case 272: return 2;
					case 257: return 2;

					case 273: return 3;

					default: return 0;
				}
			}
		}

		public UnityEngine.AudioSource Audio_Ambient
		{
			// Null when no ambient AudioFile exists, such as before PlaySoundAmbient has run or
			// after DestroyAmbient.
			get { return audio_ambient != null ? audio_ambient.source : null; }
		}

		public AudioFile audio_ambient;
		private AudioSource audio_eathost;
		private AudioSource audio_eatpellet;
		private AudioSource audio_exitdoor;
		private AudioSource _audio_source_ambient;

		private Weather weather;

		private int _eatenGhosts = 0;

		/// <summary>
		/// Set while SaveDratanex runs, so ReviveCharacter prefers DrataNex over the most recently
		/// died character.
		/// </summary>
		private bool needDrataNexRescue = false;
		/// <summary>
		/// Position the dying character had before OnPacDieEnumerator moved it to z -110;
		/// DieEffectEnd puts it back.
		/// </summary>
		private Vector3 originalPacPos;

		public List<DieEffectLine> dieEffectLines = new List<DieEffectLine>();

		/// <summary>
		/// State is stored first, then the level is paused or resumed to match; the none state also
		/// zeroes gravity so nothing keeps rolling.
		/// </summary>
		public void ChangeState(eState newState)
		{
			State = newState;
			switch (newState)
			{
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

		private void InitDarkness()
		{
			// For dark levels, the darkness camera renders into a half-resolution texture that is
			// shown on a plane sized to the game camera's view.
			if (_level.isFullDark > 0)
			{
				CGame.Instance.DarknessCamera.enabled = true;
				CGame.Instance.DarknessCamera.orthographicSize = CGame.Instance.GameCamera.orthographicSize;
				CGame.Instance.DarknessRenderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 24);
				CGame.Instance.DarknessCamera.targetTexture = CGame.Instance.DarknessRenderTexture;
				CGame.Instance.DarknessRenderPlane.gameObject.SetActive(true);
				// One screen pixel spans orthographicSize / (pixelHeight / 2) world units, so
				// multiplying the pixel size by it makes the plane exactly cover the visible area;
				// for example, 1080 px high at size 540 gives 1 unit per pixel.
				CGame.Instance.DarknessRenderPlane.localScale = new Vector3(CGame.Instance.GameCamera.pixelWidth, CGame.Instance.GameCamera.pixelHeight, 1f) * (CGame.Instance.GameCamera.orthographicSize / (CGame.Instance.GameCamera.pixelHeight / 2f));
				CGame.Instance.DarknessRenderPlane.renderer.material.mainTexture = CGame.Instance.DarknessRenderTexture;
			}
			else
			{
				CGame.Instance.DarknessCamera.enabled = false;
				CGame.Instance.DarknessRenderTexture = null;
				CGame.Instance.DarknessRenderPlane.gameObject.SetActive(false);
			}
		}

		private void InitHUD()
		{
			GameObject hud = Instantiate(p_HUD) as GameObject;
			_hud = hud.GetComponent<HUD>();
			// Parented under this object at local z -1, the same offset used for the level.
			_hud.transform.parent = transform;
			_hud.transform.localPosition = new Vector3(0f, 0f, -1f);
			_hud.Init();
			_hud.ShowJoystick(false);
			_hud.SetScore((int)_score);
		}

		private void CreateWeatherEffect(LevelSaveData lsd)
		{
			weather = null;
			// An isFullDark value of 1 picks the ghost weather; any other value loads the weather
			// prefab named after the episode id.
			if (lsd.isFullDark == 1)
			{
				weather = Instantiate(Resources.Load<Weather>("WeatherEffects/Weather_Ghosts")) as Weather;
			}
			else
			{
				weather = Instantiate(Resources.Load<Weather>("WeatherEffects/Weather_Ep_" + ((int)lsd.episodeId))) as Weather;
			}
			if (weather != null)
			{
				weather.transform.parent = transform;
				weather.SetStyle(lsd);
			}
		}

		/// <summary>
		/// Inits the level.	
		/// </summary>
		private void InitLevel()
		{
			// Order matters here. The level is imported and its event handlers attached before the
			// camera is set, and weather and background materials come last because
			// SetBackgroundMaterials needs both the camera position and the weather object.
			_level = Level.Create();
			_level.Import(_levelSaveData);
			_level.transform.parent = transform;

			_level.transform.localPosition = new Vector3(0f, 0f, -1f);
			// Each event the level raises is routed to the matching handler in this class.
			_level.SetLevelEvent(OnEatGhost, Level.eLevelEvent.onEatGhost);
			_level.SetLevelEvent(OnPacDotPickup, Level.eLevelEvent.onPacDotPickup);
			_level.SetLevelEvent(OnPacEscape, Level.eLevelEvent.onPacEscape);
			_level.SetLevelEvent(OnPacDie, Level.eLevelEvent.onPacDie);
			_level.SetLevelEvent(OnKeyPickup, Level.eLevelEvent.onKeyPickup);
			_level.SetLevelEvent(OnBlokkaChange, Level.eLevelEvent.onBlokkaChange);
			_level.SetLevelEvent(OnDrakoBulletHit, Level.eLevelEvent.onDrakoBulletHit);
			_level.SetLevelEvent(OnEatFruitOrange, Level.eLevelEvent.onEatFruitOrange);
			_level.SetLevelEvent(OnEatFruitBanana, Level.eLevelEvent.onEatFruitBanana);
			_level.SetLevelEvent(OnMissionTaskKey, Level.eLevelEvent.onMissionTaskKey);

			_level.mission = MapLevel.GetMissionForLevel(_levelSaveData.mapIndex);
			_level.mission2 = MapLevel.GetMission2ForLevel(_levelSaveData.mapIndex);

			SetGameCamera(false);

			// Borders are built only when no level editor is running.
			if (LevelEditorLogic.instance == null)
			{
				_level.CreateBorders();
			}

			CreateWeatherEffect(_levelSaveData);
			SetBackgroundMaterials();
		}

		public void SetEndGameBackground()
		{
			// Sets the UV vector to all ones and clears the mask texture on every masked weather
			// renderer, for the results screen.
			Vector4 uvs;
			uvs.x = 1f;
			uvs.y = 1f;
			uvs.z = 1f;
			uvs.w = 1f;

			foreach (Renderer thisRenderer in weather.maskedObjects)
			{
				if (thisRenderer == null)
					continue;

				thisRenderer.material.SetVector(ShaderID._UVs, uvs);
				thisRenderer.material.SetTexture(ShaderID._MaskTex, null);
			}
		}

		public void SetBackgroundMaterials()
		{
			Vector4 uvs;
			// Takes the outer corners of the grid (the centres of the first and last cells, pushed
			// out by half a block) into viewport space, then maps 0..1 to -1..1; for example, a
			// corner at viewport x 0.1 becomes -0.8.
			Vector3 pos1 = CGame.Instance.GameCamera.WorldToViewportPoint(_level.rows[0][0].transform.position - new Vector3(Level.blockSize / 2f, Level.blockSize / 2f, 0f));
			Vector3 pos2 = CGame.Instance.GameCamera.WorldToViewportPoint(_level.rows[_level.height - 1][_level.width - 1].transform.position + new Vector3(Level.blockSize / 2f, Level.blockSize / 2f, 0f));
			uvs.x = pos1.x * 2f - 1f;
			uvs.y = pos1.y * 2f - 1f;
			uvs.z = pos2.x * 2f - 1f;
			uvs.w = pos2.y * 2f - 1f;

			foreach (Renderer thisRenderer in weather.maskedObjects)
			{
				if (thisRenderer == null)
					continue;

				thisRenderer.material.SetVector(ShaderID._UVs, uvs);
			}
		}

		private void SetGameCamera(bool isTutorial)
		{
			float leftoverScreen = 1.115f;

			// Outside tutorials zoomValue is 1, so differenceInZoom is 0 and every zoom term drops
			// out.
			float zoomValue = 1f;
			if (isTutorial)
				zoomValue = MAX_GYRO_SENS;

			var differenceInZoom = zoomValue - 1f;

			var adjustedLeftoverScreen = leftoverScreen + differenceInZoom;

			// With no camera override height, fixed camera heights and sizes are used per grid
			// height; heights other than 8, 12, 16 and 20 leave the camera as it was.
			if (_level.camO.y == 0)
			{
				switch (_level.height)
				{
					case 8:
						CGame.Instance.GameCamera.transform.position = new Vector3(_level.width / 2f * Level.blockSize - Level.blockSize / 2f,
								   355f,
								   CGame.Instance.GameCamera.transform.position.z);
						CGame.Instance.GameCamera.orthographicSize = 440f;
						break;
					case 12:
						CGame.Instance.GameCamera.transform.position = new Vector3(_level.width / 2f * Level.blockSize - Level.blockSize / 2f,
								   570f,
								   CGame.Instance.GameCamera.transform.position.z);
						CGame.Instance.GameCamera.orthographicSize = 680f;
						break;
					case 16:
						CGame.Instance.GameCamera.transform.position = new Vector3(_level.width / 2f * Level.blockSize - Level.blockSize / 2f,
								   776f,
								   CGame.Instance.GameCamera.transform.position.z);
						CGame.Instance.GameCamera.orthographicSize = 950f;
						break;
					case 20:
						CGame.Instance.GameCamera.transform.position = new Vector3(_level.width / 2f * Level.blockSize - Level.blockSize / 2f,
								   985f,
								   CGame.Instance.GameCamera.transform.position.z);
						CGame.Instance.GameCamera.orthographicSize = 1250f;
						break;
					default:
						break;
				}
			}
			else
			{
				// Only 2 - 1.115 = 0.885 of the screen height is used for the level; f is the
				// override height at which the level would fill that area at the current width.
				float sh = Screen.height * (2f - adjustedLeftoverScreen);
				float sw = Screen.width;

				float f = _level.camO.y / (sh / sw);

				// When height is the limit, size is camO.y / 0.885 truncated (500 gives 564), and
				// the camera rises by camO.y × 1.115 × 0.115, about 64 units for 500.
				if (_level.camO.x <= f)
				{
					CGame.Instance.GameCamera.transform.position = new Vector3(_level.camVector.x,
						_level.camVector.y + _level.camO.y * leftoverScreen * (leftoverScreen - 1f) - _level.camO.y * zoomValue * (zoomValue - 1f),
						   CGame.Instance.GameCamera.transform.position.z);
					CGame.Instance.GameCamera.orthographicSize = (int)(_level.camO.y * 1f * (1f / (2f - adjustedLeftoverScreen)));
				}
				else
				{
					// Otherwise width is the limit, and size is the screen aspect times camO.x;
					// for example, a 1920×1080 screen with camO.x 600 gives 1066.
					float o = (int)((float)Screen.height / (float)Screen.width * _level.camO.x);
					CGame.Instance.GameCamera.orthographicSize = o;
					CGame.Instance.GameCamera.transform.position = new Vector3(_level.camVector.x,
						_level.camVector.y + o * leftoverScreen * (leftoverScreen - 1f) - o * zoomValue * (zoomValue - 1f),
						   CGame.Instance.GameCamera.transform.position.z);
				}
			}
		}

		public int GetScore()
		{
			return (int)_score;
		}

		public int GetRemainingTimeBonus()
		{
			return 0;
		}

		public float GetElapsedTime()
		{
			return _elapsedTime;
		}

		public int GetFullScore()
		{
			return GetScore() + GetRemainingTimeBonus();
		}

		public void OnEndGame()
		{
			_level.CloseDoor();

			if (_isDrataNexEscaped)
			{
				// Both mission checks pass the first door's position through to the HUD's
				// mission-complete call.
				CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.DontEatPelletWithPacType, _level.doors[0].transform.position);
			}

			if (_isDrataNexEscaped)
			{
				CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.CompleteMissionsInXSeconds, _level.doors[0].transform.position);
			}

			_hud.DestroyEndCounter();
			debugState = 201;
			CGame.popupLayer.CloseTutorialGUI();

			debugState = 202;

			debugState = 203;
			CGame.popupLayer.ClosePauseGUI();

			debugState = 204;
			// When testing a level from the editor, the level is resumed and the editor scene
			// reloaded instead of showing results.
			if (CGame.editorTryLevel != null)
			{
				if (CGame.gameMode != null)
					CGame.gameMode.ChangeState(eState.inprogress);

				LevelEditorLogic.levelToLoad = CGame.editorTryLevel;
				Application.LoadLevel("LevelEditor");
				CGame.editorTryLevel = null;
			}
			else
			{
				debugState = 205;
				ChangeState(eState.endgame);
				debugState = 206;
				// Without a DrataNex escape no stars are kept; on maps 1 and 2, an escape alone
				// earns all three bits.
				if (!_isDrataNexEscaped)
				{
					_starsFlag = 0;
				}
				else
				{
					if (_levelSaveData.mapIndex == 1 || _levelSaveData.mapIndex == 2)
					{
						_starsFlag = 273; //gain 3 stars for just the 1st and 2nd level!
					}
				}

				// Mission bits are added only when at least one star bit is already set, so
				// missions alone cannot turn a loss into a win.
				if (_stars > 0)
				{
					if (this.Level.mission2 != null && this.Level.mission2.IsCompleted())
					{
						_starsFlag |= 16;
					}
					if (this.Level.mission.IsCompleted())
					{
						_starsFlag |= 1;
					}
				}

				debugState = 209;
				// Making every rigidbody under the level kinematic freezes all moving pieces in
				// place.
				Rigidbody[] rbodies = _level.GetComponentsInChildren<Rigidbody>();

				foreach (Rigidbody rbody in rbodies)
				{
					rbody.isKinematic = true;
				}

				debugState = 210;

				Ghost.WakedUpRedGhostCount = 0;
				FPSCounter.EndAverageFPS();
				// Started on CGame.Instance, so the end screens run on that object rather than on
				// this component.
				CGame.Instance.StartCoroutine(ShowEndScreens());
			}
		}

		private IEnumerator ShowEndScreens()
		{
			debugState = 301;
			// Waits two seconds before the results when the level was won.
			if (_stars > 0)
			{
				yield return new WaitForSeconds(2f);
			}

			// Set the wall materials back to the wall shader
			Shader oShader = Shader.Find("DrataNex/Wall");
			// Restores the DrataNex/Wall shader on every shared wall material.
			foreach (KeyValuePair<Wall.eWallColor, Material> wallMaterial in Wall.wallMats)
			{
				wallMaterial.Value.shader = oShader;
			}

			SetEndGameBackground();

			debugState = 302;
			Results results = new Results();
			// Both flags compare against the stars stored for this map as read before
			// CompleteLevel runs below; for example, 1 stored and 3 earned sets First3Star but not
			// FirstCompleted.
			results.FirstCompleted = User.GetStarCountInLevel(_levelSaveData.mapIndex) == 0 && _stars > 0;
			results.First3Star = User.GetStarCountInLevel(_levelSaveData.mapIndex) < 3 && _stars >= 3;

			debugState = 303;
			debugState = 304;
			if (_stars > 0)
			{
				// Progress is saved only for a win.
				User.CompleteLevel(_levelSaveData.mapIndex,
								   _stars,
								   GetFullScore(),
								   _isBananaCompleted, _isOrangeCompleted, _isMissionTaskKeyCompleted);
			}

			debugState = 305;
			// If the player is logged in and present in the social player list, that entry's
			// completed levels are updated to match.
			if (PluginManager.social.IsLoggedIn() && PluginManager.social.GetMe().id != null)
			{
				if (SocialPlayer.players != null && SocialPlayer.GetSocialPlayerById(PluginManager.social.GetMe().id) != null)
				{
					SocialPlayer.GetSocialPlayerById(PluginManager.social.GetMe().id).completedLevels = User.completedLevels;
				}
			}

			debugState = 306;
			results.Stars = _stars;
			results.StarsFlag = _starsFlag;

			results.Score = GetScore();
			results.ScoreTimeBonus = GetRemainingTimeBonus();
			results.FullScore = GetFullScore();

			results.LevelSaveData = _levelSaveData;

			debugState = 307;
			// The level and the HUD are hidden before the results popup appears.
			Level.gameObject.SetActive(false);
			_hud.Hide();

			debugState = 308;
			CGame.popupLayer.ClosePauseGUI();

			debugState = 309;
			if (results.Stars > 0)
			{
				debugState = 310;
				CGame.popupLayer.ShowLevelCompletedGUI(results);
			}
			else
			{
				DestroyAmbient();
				debugState = 311;
				results.Decreaselife = true;
				debugState = 312;
				results.IsNeedToEndForce = _isPauseEndPushed;
				// Ending from pause within the first 10 seconds of played time does not cost a
				// life.
				if (_isPauseEndPushed && _elapsedTime < 10f)
				{
					results.Decreaselife = false;
				}
				CGame.popupLayer.ShowLevelFailedTextGUI(results);
			}
		}

		public int GetEatenPacDot() { return _eatenPacDot; }

		private bool IsDoorOpen()
		{
			// The door counts as open once the regular dots eaten reach the level's dot count;
			// power pellets do not add to _eatenPacDot.
			return _eatenPacDot >= _level.GetPacDotCount();
		}

		private void ReviveCharacter()
		{
			if (_diedPacs.Count > 0)
			{
				Character character = null;

				// DrataNex is chosen while a rescue is running; otherwise the last character in
				// the list, the most recent death, is chosen.
				if (needDrataNexRescue)
				{
					foreach (Character c in _diedPacs)
					{
						if (c.type == LevelElement.eElementType.Character_Friend_DrataNex)
						{
							character = c;
							break;
						}
					}
				}

				if (character == null)
				{
					character = _diedPacs[_diedPacs.Count - 1];
				}

				_diedPacs.Remove(character);

				character.gameObject.SetActive(true);
				character.sprite.SetState(0);
				character.colliderContainer.gameObject.SetActive(true);
				character.SetLive(true);

				// The character is put back at its parent's origin.
				character.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Halves the time factor and ghost speed; PlayBasicSound then switches to the slow-motion
		/// segment.
		/// </summary>
		private void SlowdownTime()
		{
			_isSlowTime = true;
			_timeElapseFactor = .5f;
			_ghostSpeedMultiplier = .5f;
			slowmoEffect.Use();
			PlayBasicSound(eIngameSoundType.slowmo);
		}

		public ReplayParams replayParams = new ReplayParams();

		//
		// Handling thrown events from level
		//

		void OnReplayStart()
		{
			// Remembers the real start time and the game clock so UpdateReplay can wind the clock
			// back from there.
			replayParams.isActive = true;
			replayParams.startTime = Time.realtimeSinceStartup;
			replayParams.elapsedGameTime = _elapsedTime;

			_level.ReplayStart();

			MotionBlur camMBlurComp = Camera.main.GetComponent<MotionBlur>();
			if (camMBlurComp != null)
			{
				camMBlurComp.enabled = true;
			}
		}

		void OnReplayEnd()
		{
			replayParams.isActive = false;

			_level.ReplayEnd();

			MotionBlur camMBlurComp = Camera.main.GetComponent<MotionBlur>();
			if (camMBlurComp != null)
			{
				camMBlurComp.enabled = false;
			}
		}

		void UpdateReplay()
		{
			// Stops after REPLAY_LENGTH real seconds or once the game clock has been wound back to
			// zero.
			if (Time.realtimeSinceStartup - replayParams.startTime >= REPLAY_LENGTH || _elapsedTime <= 0)
			{
				OnReplayEnd();
				return;
			}

			// Gravity is held at zero so that tilt moves nothing during the replay.
			Physics.gravity = Vector3.zero;

			// Game time goes backward one second per real second; for example, 12 s played and 2 s
			// into the replay shows 10.
			float elapsedReplayTime = Time.realtimeSinceStartup - replayParams.startTime;
			_elapsedTime = Mathf.Max(replayParams.elapsedGameTime - elapsedReplayTime, 0f);

			// The cutoff moves back as fast as real time moves forward: with startTime 100 and 1 s
			// into the replay it is 99, so every event recorded after 99 is undone now.
			float replayStartTimeSinceStartup = replayParams.startTime - elapsedReplayTime;

			_level.ReplayRollback(replayStartTimeSinceStartup);

			//Handle removed events
			int firstEventIndex = -1;
			// Walks from newest to oldest so that effects are undone in reverse order;
			// firstEventIndex ends at the oldest undone event, and everything from there on is
			// dropped so no event is undone twice.
			for (int i = replayParams.events.Count - 1; i >= 0; --i)
			{
				GameMode.ReplayParams.ReplayEvent evt = replayParams.events[i];

				if (evt.time > replayStartTimeSinceStartup)
				{
					firstEventIndex = i;
					switch (evt.type)
					{
						case Level.eLevelEvent.onPacDotPickup:
							OnPacDotPickup_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onEatGhost:
							OnEatGhost_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onPacEscape:
							OnPacEscape_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onPacDie:
							OnPacDie_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onKeyPickup:
							OnKeyPickup_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onBlokkaChange:
							OnBlokkaChange_Replay(evt.gameObject);
							break;
						case Level.eLevelEvent.onDrakoBulletHit:
							OnDrakoBulletHit_Replay(evt.gameObject);
							break;

						case Level.eLevelEvent.onPookaExplode:
							// Pooka events are undone on the Character component of the recorded
							// element.
							evt.gameObject.GetComponent<Character>().ExplodeReplay();
							break;

						case Level.eLevelEvent.onPookaCollide:
							evt.gameObject.GetComponent<Character>().PookaCollideReplay();
							break;
					}
				}
			}
			if (firstEventIndex >= 0)
			{
				replayParams.events.RemoveRange(firstEventIndex, replayParams.events.Count - firstEventIndex);
			}
		}

		/// <summary>
		/// After the item takes effect, the HUD helper counter is refreshed.
		/// </summary>
		public void UseItem(Item.eID id)
		{
			switch (id)
			{
				case Item.eID.revive:
					ReviveCharacter();
					break;
				case Item.eID.slowtime:
					SlowdownTime();
					break;
			}

			if (_hud != null)
			{
				_hud.UpdateHelperCount();
			}
		}

		private void OnEatFruitOrange(LevelElement fruit)
		{
			// The fruit is marked picked up and the bonus added, and its completion flag is kept
			// for CompleteLevel.
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_PickFruit, 1, true);

			((Fruit)fruit).OnPickedUp();

			_score += SCORE_REWARD_FRUIT_ORANGE_BONUS;
			_hud.Init_HUD_Score(fruit.transform.position, (SCORE_REWARD_FRUIT_ORANGE_BONUS) + "", HUD_Score.eType.waitandfade);
			_isOrangeCompleted = true;
		}

		private void OnEatFruitBanana(LevelElement fruit)
		{
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_PickFruit, 1, true);

			((Fruit)fruit).OnPickedUp();

			_score += SCORE_REWARD_FRUIT_BANANA_BONUS;
			_hud.Init_HUD_Score(fruit.transform.position, (SCORE_REWARD_FRUIT_BANANA_BONUS) + "", HUD_Score.eType.waitandfade);
			_isBananaCompleted = true;
		}

		private void OnMissionTaskKey(LevelElement missionTaskKey)
		{
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_PickCollection, 1, true);

			((MissionTaskKey)missionTaskKey).PlayPickupAnim();
			missionTaskKey.gameObject.SetActive(false);
			_isMissionTaskKeyCompleted = true;
		}

		private void OnEatGhost(LevelElement ghost)
		{
			// Runs on CGame.Instance, so the freeze and the ghost's flight go on as one coroutine.
			CGame.Instance.StartCoroutine(OnEatGhostEmulator(ghost));
		}

		private IEnumerator OnEatGhostEmulator(LevelElement ghost)
		{
			// Recorded for replay before any scoring.
			replayParams.events.Add(new GameMode.ReplayParams.ReplayEvent(Level.eLevelEvent.onEatGhost, ghost));

			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatGhost, 1);

			Ghost.EatenGhostWithSamePowerPellet += 1;

			// Raises the record of ghosts eaten with one power pellet before the mission check
			// reads it.
			LevelMission.maxGhostsEatenAtOnce = Mathf.Max(LevelMission.maxGhostsEatenAtOnce, Ghost.EatenGhostWithSamePowerPellet);
			CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatXGhostAtOnce, ghost.transform.position);

			// For example, the second ghost under the same pellet pays 500 × 2 = 1000.
			int addScore = SCORE_REWARD_EAT_GHOST * Ghost.EatenGhostWithSamePowerPellet;

			_score += addScore;
			_hud.Init_HUD_Score(ghost.transform.position, addScore + "", HUD_Score.eType.waitandfade);

			// Holds the level paused for 0.4 seconds as a hit pause before the ghost is marked
			// eaten and flies away.
			ChangeState(eState.paused);
			yield return new WaitForSeconds(2f / 5f);
			ChangeState(eState.inprogress);

			((Ghost)ghost).isEaten = true;
			_eatenGhosts++;

			CGame.gameMode.MissionJustCompleted(LevelMission.eLevelMission.EatAllGhosts, ghost.transform.position);

			if (this.Level != null && this.Level.ghosts != null)
			{
				// Once every ghost of the level is eaten, the power-pellet ghost sound is stopped.
				if (this.Level.ghosts.Count == _eatenGhosts)
				{
					DestroyAudioEatGhost();
				}
			}

			// Lowers the awake red ghost count, which the power-pellet sound callback checks
			// before switching to the chasing music.
			if (ghost.type == LevelElement.eElementType.Character_Enemy_Ghost_Red)
			{
				Ghost.WakedUpRedGhostCount--;
			}

			ghost.sprite.SetState((int)Enemy.eState.fleeing);
			((Ghost)ghost).FlyAway();
			yield return 0;
		}

		private void OnEatGhost_Replay(LevelElement ghost)
		{
			_score -= SCORE_REWARD_EAT_GHOST;
		}

		private void OnKeyPickup(LevelElement le)
		{
			// Opens the door matching this key; the replay handler closes the door of the key's
			// colour.
			Key key = le.GetComponent<Key>();
			_level.OpenDoor(key);
			SoundManager.Instance.Play(SoundManager.eSoundClip.Game_PickFruit, 1);
		}

		private void OnKeyPickup_Replay(LevelElement le)
		{
			Key key = le.GetComponent<Key>();
			_level.CloseDoor(key.DoorColor);
		}

		private void OnBlokkaChange(LevelElement le)
		{
			// Toggles whether the element is moved by physics; the replay handler toggles it back
			// for characters.
			le.rigidbody.isKinematic = !(le.rigidbody.isKinematic);
			replayParams.events.Add(new GameMode.ReplayParams.ReplayEvent(Level.eLevelEvent.onBlokkaChange, le));
		}

		private void OnBlokkaChange_Replay(LevelElement pac)
		{
			if (pac != null && pac is Character)
			{
				pac.rigidbody.isKinematic = !(pac.rigidbody.isKinematic);
			}
		}

		private void OnDrakoBulletHit(LevelElement le)
		{
			// The bullet is switched off and its object destroyed.
			if (le != null && le is DrakoBullet)
			{
				(le as DrakoBullet).SetActive(false);
				Destroy(le.gameObject);
			}
		}

		private void OnDrakoBulletHit_Replay(LevelElement le)
		{
			if (le != null && le is DrakoBullet)
			{
				(le as DrakoBullet).SetActive(true);
				le.gameObject.SetActive(true);
			}
		}

		private void OnPacDotPickup(LevelElement pacdot)
		{
			// A pickup on an already inactive dot is ignored, so a dot touched twice scores only
			// once.
			if (!pacdot.gameObject.activeInHierarchy)
			{
				return;
			}

			pacdot.gameObject.SetActive(false);

			if (pacdot.type != LevelElement.eElementType.Power_Pellet)
			{
				_eatenPacDot += 1;
			}

			// Checked on every pickup after the threshold is reached, so OpenDoor and the flash
			// run again on each later dot.
			if (IsDoorOpen())
			{
				_level.OpenDoor();
				WallEffect.instance.SetPelletFlashMode(_level.doors[0].ps_escaped_pipe.transform.position);

				// Only maps after the fourth get the 30-second exit countdown and the door music.
				if (_levelSaveData.mapIndex > 4) //not playing on first levels
				{
					_levelEndTimer = 30f;

					if (!_isSlowTime)
						PlayBasicSound(eIngameSoundType.opendoor);
				}
			}

			if (pacdot.type == LevelElement.eElementType.Power_Pellet)
			{
				SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPowerPellet, 1);

				_score += SCORE_REWARD_POWERPELLET;

				if (RetinaLoader.IsFastDevice && RetinaLoader.HighQuality)
					_hud.Init_HUD_Score(pacdot.transform.position, (SCORE_REWARD_POWERPELLET) + "", HUD_Score.eType.instafade);

				// Power pellets put the ghosts in flee state, charge the characters, restart the
				// looping ghost-eating sound and play the pellet music.
				this.Level.SetGhostFleeState(true);
				this.Level.EnableCharacterPowerpelletCharge();

				PlaySoundEatGhost5sec();
				PlayPowerPelletSound();
			}
			else // pac dot pickup
			{
				// Dots eaten less than a second apart chain, so three dots 0.5 s apart pay 10, 20
				// and 30; a gap of one second or more resets the reward to 10.
				if (_lastPelletTime < 1f)
				{
					_actualPelletMultiplier = _actualPelletMultiplier + 1f;
				}
				else
				{
					_actualPelletMultiplier = 1f;
				}

				_lastPelletTime = 0f;

				_score += SCORE_REWARD_PACDOT * _actualPelletMultiplier;

				if (RetinaLoader.IsFastDevice && RetinaLoader.HighQuality)
					_hud.Init_HUD_Score(pacdot.transform.position, (SCORE_REWARD_PACDOT * _actualPelletMultiplier) + "", HUD_Score.eType.instafade);
			}

			// Uses integer division, so with 25 dots the orange appears after 12.
			if (GetEatenPacDot() >= _level.GetPacDotCount() / 2)
			{
				if (_level.orange != null && !_level.orange.isPickedUp && !_level.orange.gameObject.activeInHierarchy)
				{
					_level.orange.EnableFruit();
					if (!_isSlowTime)
					{
						PlayBasicSound(eIngameSoundType.halfway);
					}
				}
			}

			// The banana appears once all regular dots are eaten, if it has not already been shown
			// or picked.
			if (GetEatenPacDot() >= _level.GetPacDotCount())
			{
				if (_level.banana != null && !_level.banana.isPickedUp && !_level.banana.gameObject.activeInHierarchy)
				{
					_level.banana.EnableFruit();
				}
			}

			// Ghost speeds are recomputed after every pickup.
			foreach (Ghost g in _level.ghosts)
			{
				g.UpdateSpeed();
			}

			replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onPacDotPickup, pacdot));

			// sounds
			if (audio_eatpellet != null)
			{
				// Only one pellet sound exists at a time: the previous one is stopped and
				// destroyed before a new one starts.
				audio_eatpellet.Stop();
				Destroy(audio_eatpellet.gameObject);
			}

			audio_eatpellet = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatPellet, 1, false);
		}

		private void OnPacDotPickup_Replay(LevelElement pacdot)
		{
			// Undoes a pickup: the dot comes back, its base reward is taken off, and the door
			// closes if the count falls below the threshold.
			pacdot.gameObject.SetActive(true);
			if (pacdot.type == LevelElement.eElementType.Power_Pellet)
			{
				_score -= SCORE_REWARD_POWERPELLET;
			}
			else
			{
				_score -= SCORE_REWARD_PACDOT;
				_eatenPacDot -= 1;
			}

			if (!IsDoorOpen())
			{
				_level.CloseDoor();
			}
		}

		/// <summary>
		/// Mission types already awarded a star; MissionJustCompleted checks this list so that no
		/// mission is rewarded twice.
		/// </summary>
		private List<LevelMission.eLevelMission> completedMissions = new List<LevelMission.eLevelMission>();

		private void OnPacEscape(LevelElement pac)
		{
			debugState = 101;
			// Escapes count only once enough dots have been eaten to open the door.
			if (pac != null && pac is Character && IsDoorOpen())
			{
				// The exit sound is started once and then kept.
				if (audio_exitdoor == null)
				{
					audio_exitdoor = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_ExitDoor, 1);
				}

				debugState = 102;
				pac.gameObject.SetActive(false);
				debugState = 103;
				replayParams.events.Add(new ReplayParams.ReplayEvent(Level.eLevelEvent.onPacEscape, pac));
				debugState = 104;
				// A DrataNex escape sets the 256 star bit and plays a star; other characters are
				// added to _escapedPacs and pay less.
				if (pac.type == LevelElement.eElementType.Character_Friend_DrataNex)
				{
					debugState = 105;
					_isDrataNexEscaped = true;
					_starsFlag |= 256;
					_score += SCORE_REWARD_DRATANEX_ESCAPED;
					_hud.Init_HUD_Score(pac.transform.position, (SCORE_REWARD_DRATANEX_ESCAPED) + "", HUD_Score.eType.waitandfade);
					PlayStarSound(pac.transform.position);
					actualStarCount++;
					debugState = 106;
				}
				else
				{
					debugState = 107;
					_escapedPacs.Add(pac as Character);

					_score += SCORE_REWARD_PACFRIEND_ESCAPED;
					_hud.Init_HUD_Score(pac.transform.position, (SCORE_REWARD_PACFRIEND_ESCAPED) + "", HUD_Score.eType.waitandfade);
					debugState = 108;
				}

				_hud.SetScore((int)_score);

				debugState = 109;

				// Reaching the escape target sets bit 16 when the level has no second mission; the
				// star sound plays only at exactly the target count.
				if (_levelSaveData.pacEscape <= _escapedPacs.Count)
				{
					debugState = 110;
					if (this.Level.mission2 == null)
					{
						_starsFlag |= 16;

						if (_escapedPacs.Count == _levelSaveData.pacEscape && pac.type != LevelElement.eElementType.Character_Friend_DrataNex)
						{
							PlayStarSound(pac.transform.position);
							actualStarCount++;
						}
					}
				}

				debugState = 111;
				// The game ends once DrataNex is out and either every live friend has escaped or
				// the target is met.
				if (_level.GetLiveFriendCount() - _escapedPacs.Count <= 0
					|| _levelSaveData.pacEscape <= _escapedPacs.Count)
				{
					if (_isDrataNexEscaped == true)
					{
						debugState = 112;
						OnEndGame();
					}
				}
			}
		}

		private void OnPacEscape_Replay(LevelElement pac)
		{
			if (pac != null && pac is Character)
			{
				pac.gameObject.SetActive(true);
				// Undoing an escape shows the character again and removes it from both the escaped
				// list and the door.
				_escapedPacs.Remove(pac as Character);
				_level.RemoveEscapedCharacterFromDoor(pac as Character);
			}
		}

		private void OnPacDie(LevelElement pac)
		{
			CGame.Instance.StartCoroutine(OnPacDieEnumerator(pac));
		}

		private IEnumerator OnPacDieEnumerator(LevelElement pac)
		{
			if (pac != null && pac is Character)
			{
				// Multi-touch is switched off during the death sequence; the rescue paths restore
				// it from the control setting.
				CGame.IsMultiTouchEnabled = false;

				// Pausing freezes the level while the death animation and the save popup are
				// shown.
				this.ChangeState(eState.paused);

				pac.sprite.SetState((int)Character.eState.death);
				pac.colliderContainer.gameObject.SetActive(false);

				SoundManager.Instance.Play(SoundManager.eSoundClip.Game_DrataNexDie, 1);

				PlayDieSounds();

				WallEffect.instance.SetPacDieMode();

				originalPacPos = pac.transform.position;
				// Moved to z -110, with the old position kept in originalPacPos for DieEffectEnd.
				pac.transform.position = new Vector3(originalPacPos.x, originalPacPos.y, -110);

				foreach (Laser l in this.Level.lasers)
				{
					l.MuteLaser(true);
				}

				// Converts the character's position from game world to screen to GUI world, and
				// the result is passed to the popup.
				Vector3 posOnGUI = CGame.Instance.GUICamera.ScreenToWorldPoint(CGame.Instance.GameCamera.WorldToScreenPoint(pac.transform.position));

				bool notNeedSaveMePopup = false;
				if (notNeedSaveMePopup == false)
				{
					// The first callback accepts the rescue: editor test levels go back to the
					// editor, an owned revive item starts SaveDratanex, and otherwise the
					// choose-save-me screen opens. The second callback declines: it stops the die
					// lines, clears all stars and ends the game.
					CGame.popupLayer.ShowSaveMePopupGUI((Character)pac, delegate ()
					{
						if (CGame.editorTryLevel != null)
						{
							if (CGame.gameMode != null)
								CGame.gameMode.ChangeState(eState.inprogress);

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
						}
						else if (Item.GetItem(Item.eID.revive).Count > 0)
						{
							StartCoroutine(SaveDratanex(pac));
						}
						else
						{
							CGame.popupLayer.ShowChooseSaveMeGUI();
						}

					}, delegate ()
					{
						foreach (DieEffectLine dieEffectLinesitem in dieEffectLines)
						{
							dieEffectLinesitem.Stop();
						}

						CGame.popupLayer.CloseSaveMePopupGUI();
						_starsFlag = 0;
						OnEndGame();
					}, posOnGUI);
				}
				else
				{
					CGame.popupLayer.CloseSaveMePopupGUI();
					_starsFlag = 0;
					OnEndGame();
				}
			}
			yield return 0;
		}

		private IEnumerator SaveDratanex(LevelElement pac)
		{
			// The flag stays set until the revive item has been used.
			needDrataNexRescue = true;

			CGame.gameMode.ShowJoystick(false);

			// The cherry position is read before the popup closes, since the animation flies from
			// there to the character.
			Vector3 cherryStartPos = CGame.popupLayer.GetSaveMePopupCherryPos();
			CGame.popupLayer.CloseSaveMePopupGUI();

			SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_SaveHim, 1, true);

			foreach (Laser l in this.Level.lasers)
			{
				l.MuteLaser(false);
			}

			// Waits for the cherry animation to finish before the magic effect and revival; the
			// target sits one unit nearer in z.
			yield return StartCoroutine(_hud.PlayCherryUseAnim(cherryStartPos, CGame.Instance.GUICamera.ScreenToWorldPoint(CGame.Instance.GameCamera.WorldToScreenPoint(pac.transform.position + new Vector3(0, 0, -1)))));
			ParticleSystem magic = Instantiate(Storage.Instance.saveMagic) as ParticleSystem;
			magic.Play();
			magic.transform.position = pac.transform.position;
			// The effect object is removed after 3 seconds.
			Destroy(magic.gameObject, 3f);

			Item.GetItem(Item.eID.revive).Use();

			needDrataNexRescue = false;
			pac.colliderContainer.gameObject.SetActive(true);
			pac.sprite.SetState((int)Character.eState.normal);
			((Character)(pac)).SetLive(true);

			if (UserSaveData.Control == UserSaveData.eControl.touch)
			{
				CGame.IsMultiTouchEnabled = true;
			}
			else
			{
				CGame.IsMultiTouchEnabled = false;
			}

			// The game resumes first; music, die-effect cleanup and the wall mode follow.
			this.ChangeState(eState.inprogress);


			if (audio_ambient != null)
			{
				audio_ambient.Resume();
			}

			StartCoroutine(DieEffectEnd(pac));

			// The wall effect goes to its final mode if the door is open, and to idle otherwise.
			if (IsDoorOpen())
			{
				WallEffect.instance.SetFinalMode();
			}
			else
			{
				WallEffect.instance.SetIdleMode();
			}

			// Reactivate the shield of all active characters
			foreach (Character c in Level.activeCharacters)
			{
				c.ActivateShield();
			}
		}

		private IEnumerator DieEffectEnd(LevelElement le)
		{
			foreach (DieEffectLine dieEffectLinesitem in dieEffectLines)
			{
				dieEffectLinesitem.Stop();
			}
			// Restores the position saved in OnPacDieEnumerator, undoing the z -110 move.
			le.transform.position = originalPacPos;
			yield return 0;
		}

		private void OnPacDie_Replay(LevelElement pac)
		{
			if (pac != null && pac is Character)
			{
				// Undoing a death brings the character back in normal state and removes it from
				// the died list.
				pac.gameObject.SetActive(true);
				pac.sprite.SetState((int)Character.eState.normal);
				_diedPacs.Remove(pac as Character);
			}
		}

		public enum eIngameSoundType
		{
			none,
			basic,
			halfway,
			opendoor,
			slowmo
		}

		private eIngameSoundType _ingameSound;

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

		/// <summary>
		/// Stores the requested type, switched to slowmo during slow time, for PlaySoundAmbient to
		/// resume with; the segment played is still chosen by sType.
		/// </summary>
		public void PlayBasicSound(eIngameSoundType sType)
		{
			IngameSoundType = sType;
			if (_isSlowTime)
				IngameSoundType = eIngameSoundType.slowmo;
			// sounds
			if (audio_ambient != null)
			{
				switch (sType)
				{
					case eIngameSoundType.basic:
						audio_ambient.PlayBasicMusic(0, 32, true, null);
						break;
					case eIngameSoundType.halfway:
						audio_ambient.PlayBasicMusic(33, 65, false, null);
						break;
					case eIngameSoundType.opendoor:
						audio_ambient.PlayBasicMusic(66, 67, true, () => { });
						break;
					case eIngameSoundType.slowmo:
						audio_ambient.PlayBasicMusic(109, 110, true, null);
						break;
				}
			}

			// Outside play, the music is paused again right after switching, except for the
			// door-open cue.
			if (State != eState.inprogress)
			{
				if (sType != eIngameSoundType.opendoor)
				{
					if (audio_ambient != null)
						audio_ambient.Pause();
				}
			}
		}

		public void PlayResultsSound()
		{
			// sounds
			if (audio_ambient != null)
			{
				audio_ambient.PlayForceOneShot(103, 104, () =>
				{
					// The this check keeps the callback from acting after the component has been
					// destroyed.
					if (this != null)
					{
						if (audio_ambient != null)
						{
							audio_ambient.PlayForceLoop(105, 106);
						}
					}
				});
			}
		}

		public void PlayPowerPelletSound()
		{
			if (audio_ambient != null && !_isSlowTime)
			{
				audio_ambient.PlayForceOneShot(68, 69, () =>
				{
					// After the pellet cue, the chasing music starts only if some red ghost is
					// awake.
					if (Ghost.WakedUpRedGhostCount > 0)
					{
						PlayGhostChasingSound();
					}
				});
			}
		}

		public void PlayDieSounds()
		{
			// sounds
			if (audio_ambient != null)
			{
				audio_ambient.PlayForceOneShot(107, 108, () =>
				{
					if (audio_ambient != null)
					{
						if (audio_ambient.source != null)
						{
							// After the die cue, the music stays paused while the save-me popup is
							// up and resumes otherwise.
							if (CGame.popupLayer.HasSaveMePopupGUI())
							{
								audio_ambient.Pause();
							}
							else
							{
								audio_ambient.Resume();
							}
						}
					}
				});
			}
		}

		private void PlaySoundEatGhost5sec()
		{
			// Restarts the looping ghost sound from the beginning when another pellet is eaten.
			if (audio_eathost != null)
			{
				audio_eathost.Stop();
				Destroy(audio_eathost.gameObject);
			}

			audio_eathost = SoundManager.Instance.Play(SoundManager.eSoundClip.Game_EatGhost5sec, 1, true);
		}

		public void DestroyAudioEatGhost()
		{
			if (audio_eathost != null)
			{
				audio_eathost.Stop();
				Destroy(audio_eathost.gameObject);
			}
		}

		public IEnumerator PlaySoundAmbient(float delay)
		{
			// Does nothing when sound is off. Otherwise it tears down the old ambient audio, waits
			// delay seconds, reuses or creates the music source, wraps it in a new AudioFile with
			// its list of times, and starts the last requested segment, or basic when none was
			// set.
			if (UserSaveData.IsSoundEnabled)
			{
				DestroyAmbient();

				yield return new WaitForSeconds(delay);

				if (_audio_source_ambient == null)
				{
					_audio_source_ambient = SoundManager.Instance.Play(SoundManager.eSoundClip.PAC_Music_Ingame1, 0, false);
				}

				audio_ambient = new
					AudioFile(_audio_source_ambient, new List<float>()
					{
						0,2.666f,5.332f,8,10.665f,13.333f,16,18.666f,21.333f,23.999f,26.666f,29.333f,32,34.666f,37.332f,39.999f,42.665f,45.333f,47.999f,
						50.665f,53.338f,56.007f,58.671f,61.339f,64.003f,66.67f,69.337f,72.004f,74.675f,77.336f,80.005f,82.67f,85.297f,
						87.5f,
						90.166f,92.832f,95.499f,98.166f,100.833f,103.499f,106.166f,108.832f,111.499f,114.166f,116.832f,119.498f,122.166f,
						124.832f,127.5f,130.166f,132.833f,135.499f,138.166f,140.833f,143.499f,146.165f,148.832f,151.505f,154.174f,156.842f,
						159.505f,162.173f, 164.863f, 167.515f, 170.165f, 172.83f, 176f,
						208.146f, 209.14f, 214.282f, 214.782f, 216.701f, 218.625f, 220.548f, 222.471f, 224.392f, 226.313f, 228.233f, 230.134f, 232.061f, 233.974f,
						235.901f, 237.828f, 239.741f, 241.654f, 243.581f, 245.494f, 247.421f, 249.334f, 251.261f, 253.193f, 255.114f, 257.014f, 258.941f, 260.868f,
						262.79f, 264.707f, 266.621f, 268.554f, 270.467f, 272.388f, 274.307f, 276.246f, 278.587f, 283.987f, 285.627f, 299.263f, 299.803f, 302.733f,
						303.303f, 358.153f
					});
				if (_audio_source_ambient != null)
				{
					_audio_source_ambient.Play();
				}
				PlayBasicSound((IngameSoundType == eIngameSoundType.none) ? eIngameSoundType.basic : IngameSoundType);
			}
		}

		public IEnumerator PlaySoundAmbientOnOptions()
		{
			// Runs PlaySoundAmbient with no delay to its end, then pauses, so the options screen
			// has the music ready but silent.
			yield return CGame.Instance.StartCoroutine(PlaySoundAmbient(0f));
			if (audio_ambient != null)
			{
				audio_ambient.Pause();
			}

		}

		public void MuteAmbient(bool mute)
		{
			if (audio_ambient != null && audio_ambient.source != null)
				audio_ambient.source.mute = mute;
		}

		public void DestroyAmbient()
		{
			// Stops and destroys the AudioFile's source object and drops the AudioFile, then
			// destroys the object of the separately held source.
			if (audio_ambient != null)
			{
				if (audio_ambient.source != null)
				{
					audio_ambient.source.Stop();
					Destroy(audio_ambient.source.gameObject);
				}
				audio_ambient = null;
			}
			if (_audio_source_ambient != null && _audio_source_ambient.gameObject != null)
			{
				Destroy(_audio_source_ambient.gameObject);
			}
		}

		public bool hasGhostSound = false;

		public void PlayGhostChasingSound()
		{
			// Ignored during slow time so that the slow-motion music is not replaced.
			if (audio_ambient != null && !_isSlowTime)
			{
				hasGhostSound = true;
				audio_ambient.PlayForceLoop(70, 102);
			}
		}

		private void StopGhostChasingSound()
		{
			if (audio_ambient != null)
			{
				hasGhostSound = false;
				audio_ambient.StopForceLoop(false);
			}
		}

		public void UpdateChasingGhostSound(int oldavalue, int newvalue)
		{
			// Acts only on crossings between zero and one: 0 to 1 starts the chasing loop and 1 to
			// 0 stops it, while 1 to 2 changes nothing.
			if (newvalue == 1 && oldavalue == 0)
			{
				PlayGhostChasingSound();
			}
			else if (newvalue == 0 && oldavalue == 1)
			{
				StopGhostChasingSound();
			}
		}
	}
}
