/*
 * Runs the in-level pause popup. Init stores the level save data, fills and sizes the task labels,
 * wires the four buttons, lays out one or three star rows, and starts a staggered show animation.
 * Each button handler clears the inherited _inputEnabled flag before acting, so only the first
 * accepted tap starts anything. Close, restart and end each wait briefly, play the hide animation
 * and then close the popup through CGame.popupLayer. The _isFirstCompAnim flag decides, in
 * PositionThis and in both animations, whether star rows 2 and 3 are used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
	
	public class PauseGUI : GUIPopup {
	
		public GameObject go_anim_comps;
		
		public UIButton btn_close;
		public UIButton btn_options;
		public UIButton btn_end;
		public UIButton btn_restart;
		
		public SpriteText lbl_level;
		
		public GameObject go_star_comp_1;
		public GameObject go_star_comp_2;
		public GameObject go_star_comp_3;
		
		public PackedSprite ps_star_1;
		public PackedSprite ps_star_2;
		public PackedSprite ps_star_3;
		
		public PackedSprite panel_1;
		public PackedSprite panel_2;
		public PackedSprite panel_3;
		
		public SpriteText lbl_task_1;
		public SpriteText lbl_task_2;
		public SpriteText lbl_task_3;
		
		public MeshRenderer task2Icon;
		public MeshRenderer task3Icon;
		
		public PackedSprite ps_middle;
		
		LevelSaveData _levelSaveData;
		/// <summary>
		/// True when mapIndex is 1 or 2; the popup then lays out, shows and hides only the first
		/// star row.
		/// </summary>
		bool _isFirstCompAnim;
		
		
		/// <summary>
		/// Order matters here: _levelSaveData must be set before InitLabels reads pacEscape, and
		/// _isFirstCompAnim before PositionThis and PlayShowAnim read it.
		/// </summary>
		public void Init( LevelSaveData lsd )
		{
			_levelSaveData = lsd;
			
			_isFirstCompAnim = (_levelSaveData.mapIndex == 1 || _levelSaveData.mapIndex == 2);
			
			InitLabels();
			
			InitButtons ();
			
			PositionThis();
			
			BlackGUIBehind();
			
			// eliminar espacio negro abajo
			ps_middle.SetUVs( new Rect(0.0f,0.0f,1.0f,1.0f) );
			
			// Started last, so labels and positions are final before the components are prepared
			// for animation.
			StartCoroutine(PlayShowAnim());
		}
		
		/// <summary>
		/// Each Show is awaited in turn, so parts appear one after another: the container, the end
		/// and restart buttons, each panel followed by its star, then options and close. The
		/// back-button callback is registered only after the whole sequence ends.
		/// </summary>
		IEnumerator PlayShowAnim()
		{
			// Hacer invisibles los componentes para ir mostrandolos
			LayerGUI.ComponentAnimation_Prepare(go_anim_comps.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_1.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_2.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_3.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_1.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_2.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_3.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_end.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_restart.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_close.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_options.transform);
			// The prepared components stay hidden for 0.2 seconds before the first Show starts.
			yield return new WaitForSeconds(0.2f);
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comps.transform,0.2f));
															
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_end.transform,0.0f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_restart.transform,0.0f));
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_1.transform,0.0f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_1.transform,0.07f));
			
			if( !_isFirstCompAnim ) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_2.transform,0.0f));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_2.transform,0.07f));
			
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_3.transform,0.0f));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_3.transform,0.07f));
			}
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_options.transform,0.0f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_close.transform,0.0f));
			
			InitBackButton( ()=> {
				StartCoroutine( OnClose() );
			} );
			
		}
		
		/// <summary>
		/// Runs roughly in the reverse order of PlayShowAnim: buttons first, then rows 3 and 2
		/// (skipped when _isFirstCompAnim), row 1 and finally the container. Callers await it
		/// before closing the popup.
		/// </summary>
		IEnumerator PlayHideAnim()
		{	
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_end.transform,0.0f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_restart.transform,0.1f));
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_options.transform,0.1f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_close.transform,0.1f));
			
			if( !_isFirstCompAnim ) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_3.transform,0.0f));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_3.transform,0.05f));
			
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_2.transform,0.0f));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_2.transform,0.05f));
			}
	
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_1.transform,0.0f));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_1.transform,0.05f));	
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comps.transform,0.3f));
		}
		
		/// <summary>
		/// Also run again by RefreshLocalization, so every value is recomputed from
		/// CGame.gameMode.Level. The task 2 font size depends on language: 30 for Japanese, 35 for
		/// Chinese, 45 otherwise.
		/// </summary>
		void InitLabels() {
			
			if(Localization.Instance.CurrentLanguageId == Language.LanguageId.Japanese) {
				lbl_task_2.SetCharacterSize(30.0f);
			} else if(Localization.Instance.CurrentLanguageId == Language.LanguageId.Chinese) {
				lbl_task_2.SetCharacterSize(35.0f);
			} else {
				lbl_task_2.SetCharacterSize(45.0f);
			}

			lbl_task_1.maxHeight = 65;
			lbl_task_2.maxHeight = 65;
			lbl_task_3.maxHeight = 65;

			// Labels that get an icon beside them are narrowed to 330 to leave room for it;
			// otherwise task 2 gets 400 and task 3 gets 380.
			lbl_task_2.maxWidth = ((CGame.gameMode.Level.mission2 != null) && (CGame.gameMode.Level.mission2.icon)) ? 330 : 400;
			lbl_task_3.maxWidth = (CGame.gameMode.Level.mission.icon != null) ? 330 : 380;

			// The task 3 label starts at x 25 when an icon follows it and at x 40 when there is
			// none.
			if (CGame.gameMode.Level.mission.icon != null)
			{
				lbl_task_3.transform.localPosition = new Vector3(25, lbl_task_3.transform.localPosition.y, lbl_task_3.transform.localPosition.z);
			}
			else
			{
				lbl_task_3.transform.localPosition = new Vector3(40, lbl_task_3.transform.localPosition.y, lbl_task_3.transform.localPosition.z);
			}

			lbl_level.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_level.SetText(Localization.Localize("PAUSE_title"));
			
			// Colour tag put in front of the task texts so they render black.
			string blak = "[#000000]";

			lbl_task_1.SetText(blak + Localization.Localize("STARTGAME_task1"));

			if (CGame.gameMode.Level.mission2 != null)
			{
				lbl_task_2.SetText(blak + CGame.gameMode.Level.mission2.Description);
			}
			else
			{
				// With no second mission, the {0} in the localized template becomes the
				// mission-param colour tag, then {0}, then the grey tag. After string.Format, only
				// the pacEscape value takes the param colour and the text after it turns grey
				// again.
				lbl_task_2.SetText("[#313131]" + string.Format(Localization.Localize("STARTGAME_task2").Replace("{0}", Smile.FONT_COLOR_MISSION_PARAM + "{0}[#313131]"), _levelSaveData.pacEscape));
			}

			lbl_task_3.SetText(blak + CGame.gameMode.Level.mission.Description);

			// When mission2 is null, task2Icon's active state is left as it was.
			if (CGame.gameMode.Level.mission2 != null)
			{
				var task2Texture = CGame.gameMode.Level.mission2.icon;
				if (task2Texture)
				{
					task2Icon.gameObject.SetActive(true);
					task2Icon.material.mainTexture = CGame.gameMode.Level.mission2.icon;

					var iconPos = task2Icon.transform.position;
					// Places the icon just past the text: label x plus half the text width plus
					// half the icon's scale. Example: label at 0, text width 300 and scale 50 give
					// 175. A width of 500 gives 275, which the next line clamps to 225.
					iconPos.x = lbl_task_2.transform.position.x + (lbl_task_2.GetTextWidth() * 0.5f) + (task2Icon.transform.localScale.x * 0.5f);
					iconPos.x = Mathf.Min(225.0f, iconPos.x);

					task2Icon.transform.position = iconPos;
				}
				else
					task2Icon.gameObject.SetActive(false);
			}

			// Same placement as the task 2 icon, but driven by the main mission's icon.
			var task3Texture = CGame.gameMode.Level.mission.icon;
			if (task3Texture)
			{
				task3Icon.gameObject.SetActive(true);
				task3Icon.material.mainTexture = CGame.gameMode.Level.mission.icon;

				var iconPos = task3Icon.transform.position;
				iconPos.x = lbl_task_3.transform.position.x + (lbl_task_3.GetTextWidth() * 0.5f) + (task3Icon.transform.localScale.x * 0.5f);
				iconPos.x = Mathf.Min(225.0f, iconPos.x);

				task3Icon.transform.position = iconPos;
			}
			else
				task3Icon.gameObject.SetActive(false);
		}
		
		void InitButtons() {
			// Close
			btn_close.SetInputDelegate(OnBtn_Close_Input);
			
			// Options
			btn_options.SetInputDelegate(OnBtn_Options_Input);
			
			// End
			btn_end.SetInputDelegate(OnBtn_End_Input);
			
			// Restart
			btn_restart.SetInputDelegate(OnBtn_Restart_Input);
			
		}
		
		
		/// <summary>
		/// Three rows are spaced 120 apart at y 120, 0 and -120. A single row is centred at y 0,
		/// and rows 2 and 3 then keep their scene positions. All rows use z -1.
		/// </summary>
		void PositionThis() {
			
			if( _isFirstCompAnim ) {
				go_star_comp_1.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			} else {
				go_star_comp_1.transform.localPosition = new Vector3(0.0f, 120.0f, -1.0f);
				go_star_comp_2.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
				go_star_comp_3.transform.localPosition = new Vector3(0.0f, -120.0f, -1.0f);
			}
		}
		
		/// <summary>
		/// Depends on Init having run first, since InitLabels reads _levelSaveData when there is no
		/// second mission.
		/// </summary>
		public void RefreshLocalization() {
			InitLabels();
		}
		
		
		/// <summary>
		/// RELEASE and TAP are handled the same way, and any other event is ignored. The shared
		/// _inputEnabled flag is cleared before acting, which also blocks the other three buttons;
		/// nothing in this class sets it back.
		/// </summary>
		void OnBtn_Close_Input(ref POINTER_INFO ptr)
		{
			switch ( ptr.evt )
			{
			case POINTER_INFO.INPUT_EVENT.RELEASE :
			case POINTER_INFO.INPUT_EVENT.TAP :
			{
				if( !(ptr.targetObj as UIButton).IsReleaseEnabled ) return;	
				
				if( _inputEnabled )
				{
					_inputEnabled = false;
					
					SoundManager.PlayButtonTapSound();

					StartCoroutine(OnClose());
				}
			}
			break;
			}
		}
		
		/// <summary>
		/// Opens the options popup on top of this one and keeps the pause popup open.
		/// </summary>
		void OnBtn_Options_Input(ref POINTER_INFO ptr)
		{
			switch ( ptr.evt )
			{
			case POINTER_INFO.INPUT_EVENT.RELEASE :
			case POINTER_INFO.INPUT_EVENT.TAP :
			{
				if( !(ptr.targetObj as UIButton).IsReleaseEnabled ) return;	
				
				if( _inputEnabled )
				{
					_inputEnabled = false;
					
					SoundManager.PlayButtonTapSound();
					
					CGame.popupLayer.ShowOptionsGUI();
				}
			}
			break;
			}
		}
		
		void OnBtn_End_Input(ref POINTER_INFO ptr)
		{
			switch ( ptr.evt )
			{
			case POINTER_INFO.INPUT_EVENT.RELEASE :
			case POINTER_INFO.INPUT_EVENT.TAP :
			{
				if( !(ptr.targetObj as UIButton).IsReleaseEnabled ) return;	
				if( _inputEnabled )
				{
					_inputEnabled = false;
					SoundManager.PlayButtonTapSound();

					StartCoroutine(OnEndGame());
				}
			}
			break;
			}
		}
		
		void OnBtn_Restart_Input(ref POINTER_INFO ptr)
		{
			switch ( ptr.evt )
			{
			case POINTER_INFO.INPUT_EVENT.RELEASE :
			case POINTER_INFO.INPUT_EVENT.TAP :
			{
				if( !(ptr.targetObj as UIButton).IsReleaseEnabled ) return;	
				
				if( _inputEnabled )
				{
					_inputEnabled = false;
					
					SoundManager.PlayButtonTapSound();
					
					StartCoroutine(OnRestart());
				}
			}
			break;
			}
		}

		/// <summary>
		/// Does anything only when a game mode exists. It hides the pause popup, closes both the
		/// pause and level-completed popups, takes a life from non-premium users and then restarts.
		/// </summary>
		IEnumerator OnRestart()
		{
			if (CGame.gameMode != null)
			{
				yield return (new WaitForSeconds(0.1f));
				SoundManager.PlayHidePopupSound();
				yield return (StartCoroutine(this.PlayHideAnim()));
					
				CGame.popupLayer.ClosePauseGUI();
				CGame.popupLayer.CloseLevelCompletedGUI();
					
				if (!User.IsPremium)
				{
					User.DecreaseLife();
				}									
				
				CGame.Instance.RestartGameMode();
			}
		}
		
		/// <summary>
		/// Turns off all four autorotation permissions before setting AutoRotation. Multi-touch is
		/// enabled only for the touch control scheme. Both happen before any wait.
		/// </summary>
		IEnumerator OnClose()
		{
			Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
			
			Screen.orientation = ScreenOrientation.AutoRotation;

			if (UserSaveData.Control == UserSaveData.eControl.touch)
				CGame.IsMultiTouchEnabled = true;
			else
				CGame.IsMultiTouchEnabled= false;
			
			yield return new WaitForSeconds(0.1f);

			SoundManager.PlayHidePopupSound();
			
			yield return StartCoroutine(PlayHideAnim());

			if( CGame.gameMode != null )
			{
				// The game is set back to the in-progress state only after the hide animation has
				// finished.
				CGame.gameMode.ChangeState(GameMode.eState.inprogress);
				
				CGame.gameMode.ShowJoystick( false );

				// Update the sensitivity value
				CGame.gameMode.sensitivity = PlayerPrefs.GetFloat("GyroSensitivity", 0.725f);
				CGame.gameMode._hud.UpdateSensitivity();

				CGame.gameMode._hud.ShowControl2Buttons(false, Vector3.zero);
				// The control buttons appear only for touch control, while the second button set
				// and the joystick stay hidden.
				CGame.gameMode._hud.ShowControlButtons(UserSaveData.Control == UserSaveData.eControl.touch);
				CGame.gameMode._hud.ShowJoystick(false);
				
				if (CGame.gameMode.audio_ambient != null)
				{
					CGame.gameMode.audio_ambient.Resume();
				}
			}

			// Closed last, after the game state and HUD have been restored.
			CGame.popupLayer.ClosePauseGUI();
		}
		
		/// <summary>
		/// Unlike OnRestart, does not check CGame.gameMode for null.
		/// </summary>
		IEnumerator OnEndGame()
		{
			yield return new WaitForSeconds(0.1f);

			SoundManager.PlayHidePopupSound();
			
			yield return StartCoroutine(PlayHideAnim());
			
			// Set before OnEndGame runs, so the flag is already true while it executes.
			CGame.gameMode._isPauseEndPushed = true;
			CGame.gameMode.OnEndGame();
			
			CGame.popupLayer.ClosePauseGUI();
		}
	}
}
