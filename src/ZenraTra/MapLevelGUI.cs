/*
 * Builds and updates one level node on the map. Init stores the index and save data and looks up
 * any character the level introduces. It then sets up the label, the play and lock buttons, the
 * earned stars, markers for other players, the key and fruit icons, the portrait and the
 * current-level effects, and hides the node until Show activates it. Most steps read the shared
 * User progress, and the public ones can be run again to redraw the node. A null save data gives a
 * placeholder node that shows its index, shows the lock and gets no stars, users or effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace ZenraTra
{
	public class MapLevelGUI : MonoBehaviour
	{
		public GameObject go_anim_comp;
		
		public UIButton btn_play;
		public UIButton btn_locked;
		public UIButton btn_key;
		
		public UIButton btn_orange;
		public UIButton btn_banana;
		
		public PackedSprite ps_character;
		public PackedSprite ps_character_effect;
		
		public SpriteText lbl_id;
		public List<PackedSprite> ps_stars;
		
		public PackedSprite ps_starBgr;
		
		public MapUserGUI p_mapUserGUI;
		public GameObject go_mapUserMePosition;
		
		/// <summary>
		/// These are markers for other players on this level, kept so they can be destroyed when
		/// InitMapUsers runs again.
		/// </summary>
		private List<MapUserGUI> mapUserGUIs = new List<MapUserGUI> ();

		private LevelSaveData _levelSaveData;
		
		private int _index;
	
		private LevelElement.eElementType _characterType;
		
		private ParticleSystem particle_levelChanged;
		private ParticleSystem particle_fog;
		
		public int Index {
			get {
				return _index;
			}
		}
	
		public LevelSaveData LevelSaveData {
			get {
				return _levelSaveData;
			}
		}
	
		public Vector3 MapUserMePosition {
			get {
				return go_mapUserMePosition.transform.position;
			}
		}
	
		public void Init (int index, LevelSaveData lsd)
		{
			_index = index;
			_levelSaveData = lsd;
	
			_characterType = LevelElement.eElementType.None;
			if (_levelSaveData != null) {
				_characterType = MapLevel.GetNewCharacterOnLevel (_levelSaveData.mapIndex);
			}
			
			// Order matters here: InitButtons runs UpdateLockedComp, which may turn the character
			// on, and InitCharacter runs after it, so a missing portrait still hides the
			// character.
			InitLabels ();
			InitButtons ();
			InitStars ();
			InitMapUsers ();
			InitKeys ();
			InitCharacter ();
			UpdateActualLevelEffect ();
			
			// The node stays hidden until Show is called.
			go_anim_comp.SetActive (false);
		}
	
		#region init elements
		
		private void InitLabels ()
		{
			lbl_id.needToLocalize = false;
			if (_levelSaveData != null) {
				// Levels with save data show their map index; placeholders show their position
				// index.
				lbl_id.Text = "" + _levelSaveData.mapIndex;
			} else {
				lbl_id.Text = "" + _index;
			}
			
			// A level that introduces a character shows the portrait instead of the number.
			if (_characterType != LevelElement.eElementType.None) {
				lbl_id.gameObject.SetActive (false);
			}
		}
		
		private void InitButtons ()
		{
			btn_play.SetInputDelegate (OnBtn_Play_Input);
			
			UpdateLockedComp ();
		}
		
		public void InitStars ()
		{
			for (int i = 0; i < ps_stars.Count; i++) {
				ps_stars [i].gameObject.renderer.enabled = false;
			}

			// A level counts as unlocked once the user's current map index has reached it; e.g. a
			// current index of 12 unlocks levels whose mapIndex is 12 or lower.
			bool isLevelUnlocked = _levelSaveData != null ? User.actualMapIndex >= _levelSaveData.mapIndex : false;
			
			if (isLevelUnlocked) {
				int starCount = _levelSaveData != null ? User.GetStarCountInLevel (_levelSaveData.mapIndex) : 0;
				
				for (int i = 0; i < ps_stars.Count; i++) {
					ps_stars [i].gameObject.renderer.enabled = true;
					// State 1 marks an earned star: with 2 stars and three sprites, the states are
					// 1, 1, 0.
					ps_stars [i].SetState (i < starCount ? 1 : 0);
				}
			} else {
				for (int i = 0; i < ps_stars.Count; i++) {
					ps_stars [i].gameObject.renderer.enabled = false;
				}
			}

			ps_starBgr.gameObject.renderer.enabled = isLevelUnlocked;
		}
		
		public IEnumerator JustCompletedLevel ()
		{
			for (int i = 0; i < ps_stars.Count; i++) {
				ps_stars [i].gameObject.renderer.enabled = false;
			}
			
			bool isLevelUnlocked = _levelSaveData != null ? User.actualMapIndex >= _levelSaveData.mapIndex : false;
			
			if (isLevelUnlocked) {
				int starCount = _levelSaveData != null ? User.GetStarCountInLevel (_levelSaveData.mapIndex) : 0;
				
				for (int i = 0; i < ps_stars.Count; i++) {
					// Earned stars appear 0.3 s apart and empty slots after 0.15 s, each with its
					// own animation.
					yield return new WaitForSeconds (i < starCount ? 0.3f : 0.15f);
					
					ps_stars [i].gameObject.renderer.enabled = true;
					ps_stars [i].SetState (i < starCount ? 1 : 0);
					
					ps_stars [i].animation.Play (i < starCount ? "maplevelgui_star" : "ShowAnimBubble");
					
					// Sounds play only when the map was not opened from the main menu, and only
					// for the first three slots.
					if (CGame.menuLayer.GetMapManagerGUIOpenType () != MapMenuManagerGUI.eOpenType.mainmenu) {
						switch (i) {
						case 0:
							SoundManager.Instance.Play (i < starCount ? SoundManager.eSoundClip.EPISODEEND_1star : SoundManager.eSoundClip.EPISODEEND_filledin, 1);
							break;
						case 1:
							SoundManager.Instance.Play (i < starCount ? SoundManager.eSoundClip.EPISODEEND_2star : SoundManager.eSoundClip.EPISODEEND_filledin, 1);
							break;
						case 2:
							SoundManager.Instance.Play (i < starCount ? SoundManager.eSoundClip.EPISODEEND_3star : SoundManager.eSoundClip.EPISODEEND_filledin, 1);
							break;
						}
					}
				}
			} else {
				for (int i = 0; i < ps_stars.Count; i++) {
					ps_stars [i].gameObject.renderer.enabled = false;
				}
			}
			
			ps_starBgr.gameObject.renderer.enabled = isLevelUnlocked;
		}
		
		public void InitMapUsers ()
		{
			if (mapUserGUIs != null) {
				foreach (var item in mapUserGUIs) {
					if (item != null) {
						// Old markers are destroyed before new ones are made, so repeated calls
						// don't duplicate them.
						GameObject.Destroy (item.gameObject);
					}
				}
			}
			mapUserGUIs.Clear ();
			
			if (_levelSaveData != null) {
				List<SocialPlayer> users = SocialPlayer.GetUsersOnLevelMax (_levelSaveData.mapIndex);
				
				foreach (var item in users) {
					if (item != null) {
						// The player returned by GetMe is skipped; every other player gets a
						// marker at the same local offset.
						if (PluginManager.social.GetMe () == null || item.id != PluginManager.social.GetMe ().id) {
							MapUserGUI guiUser = GameObject.Instantiate (p_mapUserGUI) as MapUserGUI;
							guiUser.transform.parent = transform;
							guiUser.transform.localPosition = new Vector3 (40f, 40f, -20f);
							guiUser.Init (item);
							mapUserGUIs.Add (guiUser);
						}
					}
				}
			}
		}
	
		public void InitKeys ()
		{
			bool hasKey = _levelSaveData != null && _levelSaveData.HasMissionTaskKey ();
			bool isKeyCollected = _levelSaveData != null && User.IsKeyCompletedInLevel (_levelSaveData.mapIndex);
				
			btn_key.gameObject.SetActive (hasKey);
			// Collected icons are drawn in the normal state, and uncollected ones are disabled.
			btn_key.SetControlState (isKeyCollected ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	
			// _levelSaveData.mapIndex is read here with the same null check used for the key above.
			btn_orange.gameObject.SetActive (MissionSystem.HasMissionEventOnLevel (_levelSaveData, MissionSystem.eMissionEvent.collect_orange));
			btn_orange.SetControlState (_levelSaveData != null && User.IsOrangeCompletedInLevel (_levelSaveData.mapIndex) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			
			btn_banana.gameObject.SetActive (MissionSystem.HasMissionEventOnLevel (_levelSaveData, MissionSystem.eMissionEvent.collect_banana));
			btn_banana.SetControlState (_levelSaveData != null && User.IsBananaCompletedInLevel (_levelSaveData.mapIndex) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			
			// The fruit icons get a fixed size and position, one on each side of the node.
			btn_orange.SetSize (45f, 45f);
			btn_banana.SetSize (45f, 45f);
			
			btn_orange.transform.localPosition = new Vector3 (-33f, 30f, 1f);
			btn_banana.transform.localPosition = new Vector3 (41f, 31f, 1f);
		}
		
		private void InitCharacter ()
		{
			if (_characterType != LevelElement.eElementType.None) {
				ps_character.gameObject.SetActive (true);
				ps_character_effect.gameObject.SetActive (true);
				
				// The portrait index is the type's offset from Character_Friend_DrataNex, and the
				// portrait is drawn at 0.4 times the texture size.
				Texture2D characterTexture = Storage.Instance.characterPortraits [(int)_characterType - (int)LevelElement.eElementType.Character_Friend_DrataNex];
				
				if (characterTexture != null) {
					ps_character.SetSize (characterTexture.width * 0.4f, characterTexture.height * 0.4f);
					ps_character.renderer.material.mainTexture = characterTexture;
					ps_character.SetUVs (new Rect (0, 0, 1, 1));
				} else {
					ps_character.gameObject.SetActive (false);
					ps_character_effect.gameObject.SetActive (false);
				}
			} else {
				ps_character.gameObject.SetActive (false);
				ps_character_effect.gameObject.SetActive (false);
			}
		}
		
		public void SetLocked ()
		{
			btn_locked.gameObject.SetActive (true);
		}
		
		public void SetHighLighted (bool b)
		{
			// Highlighting moves the node to z -200; otherwise it sits at the usual -1.
			go_anim_comp.transform.localPosition = new Vector3 (0, 0, b ? -200 : -1);
		}
		
		public void UpdateActualLevelEffect ()
		{
			// Old effects are removed first, because this runs from Init, UpdateLockedComp and
			// Show and would otherwise stack copies.
			if (particle_levelChanged != null) {
				GameObject.DestroyImmediate (particle_levelChanged.gameObject);
			}
			if (particle_fog != null) {
				GameObject.DestroyImmediate (particle_fog.gameObject);
			}

			// Particles are added only when _levelSaveData exists.
			if (_levelSaveData != null && _levelSaveData.episodeId <= User.actualEpisodeId) {
				// Stars and fog appear only on the current level, and only if its episode has been
				// reached.
				if (User.actualMapIndex == _index) {
					particle_levelChanged = GameObject.Instantiate (Resources.Load<ParticleSystem> ("MapLevelGUI_stars")) as ParticleSystem;
					particle_levelChanged.transform.parent = transform;
					particle_levelChanged.transform.localPosition = new Vector3 (0, 0, -73f);
				
					particle_levelChanged.Play ();
				}
			}
			
			if (_levelSaveData != null && _levelSaveData.episodeId <= User.actualEpisodeId) {
				if (User.actualMapIndex == _index) {
					particle_fog = GameObject.Instantiate (Resources.Load<ParticleSystem> ("MapLevelGUI_fog")) as ParticleSystem;
					particle_fog.transform.parent = transform;
					particle_fog.transform.localPosition = new Vector3 (0, 0, -16f);
					
					particle_fog.Play ();
				}
			}
			
			btn_play.SetControlState (UIButton.CONTROL_STATE.NORMAL);
			
			// Only the current level's play button pulses; on the others the pulse is stopped.
			if (btn_play.animation != null) {
				if (_index == User.actualMapIndex) {
					btn_play.animation.Play ("maplevelgui_buttonpulse");
				} else {
					btn_play.animation.Stop ("maplevelgui_buttonpulse");
				}
			}
		}
	
		public void UpdateLockedComp ()
		{
			// Placeholder nodes stay at normal depth and show the lock.
			if (_levelSaveData == null) {
				go_anim_comp.transform.localPosition = new Vector3 (0, 0, -1);
			
				btn_locked.gameObject.SetActive (true);
			} else if (User.IsEpisodeCompleted (_levelSaveData.episodeId)) {
				go_anim_comp.transform.localPosition = new Vector3 (0, 0, -1);
			
				btn_locked.gameObject.SetActive (false);
			} else if (_levelSaveData.episodeId > User.actualEpisodeId) {
				// Levels in a future episode are pushed to z 10000, far from the others.
				go_anim_comp.transform.localPosition = new Vector3 (0, 0, 10000);
			} else {
				go_anim_comp.transform.localPosition = new Vector3 (0, 0, -1);
			
				// In a reached but unfinished episode, the lock follows IsUnlocked and any
				// character portrait is shown in place of the number.
				btn_locked.gameObject.SetActive (!_levelSaveData.IsUnlocked ());
				
				if (_characterType != LevelElement.eElementType.None) {
					ps_character.gameObject.SetActive (true);
					ps_character_effect.gameObject.SetActive (true);
					lbl_id.gameObject.SetActive (false);
				}
			}
			
			UpdateActualLevelEffect ();
		}
	
		public void Show (bool isAnim)
		{
			if (go_anim_comp == null) {
				return;
			}
			go_anim_comp.SetActive (true);
			
			if (isAnim) {
				// The animation plays only when requested; otherwise the node just appears.
				go_anim_comp.animation.Play ("MapLevelGUIShow");
			}
			
			UpdateActualLevelEffect ();
		}
		#endregion
	
		#region input & logic
		
		private void OnBtn_Play_Input (ref POINTER_INFO ptr)
		{
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}
				SoundManager.PlayButtonTapSound ();
			
				// Taps are ignored while the map is animating a level change or an episode unlock.
				if (CGame.menuLayer.IsMapGUIPlayingLevelChangeAnim () || CGame.menuLayer.IsMapGUIPlayingEpisodeUnlockAnim ()) {
					return;
				}
			
				// Any open new-friend popup is closed before anything starts.
				CGame.popupLayer.DestroyMapGUINewPacPopup ();
			
				// Locked levels and placeholders do nothing. Unlocked ones close the map and set
				// up the game mode, then show the lives popup if the user has no lives and is not
				// premium, and the start popup otherwise.
				if (_levelSaveData != null && _levelSaveData.IsUnlocked ()) {
					CGame.menuLayer.CloseMapManagerGUI ();
					CGame.Instance.InitNewGameMode (_levelSaveData);
					if (User.Lifes <= 0 && !User.IsPremium) {
						CGame.popupLayer.ShowNotEnoughLifeGUI (_levelSaveData);
					} else {
						CGame.popupLayer.ShowStartGamePopupGUI (_levelSaveData);
					}
				}
				break;
			}
		}
		#endregion
	}
}
