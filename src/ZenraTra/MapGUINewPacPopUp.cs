/*
 * Shows the new-friend popup for a level. Init works out which character the level introduces,
 * fills in the label, the background button and the portrait, then starts a coroutine that reveals
 * the frame, the portrait and the name one after another, with a sound. Tapping the background
 * button calls OnClose, which asks the popup layer to destroy this popup. OnClose is passed to
 * InitBackButton only after the reveal has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
	public class MapGUINewPacPopup : GUIPopup
	{
		public GameObject go_anim_comp;
	
		public UIButton btn_black;
		
		public SpriteText lbl_name;
		
		public PackedSprite ps_character;
	
		private LevelSaveData _levelSaveData;
	
		private LevelElement.eElementType _characterType;
	
		public void Init (LevelSaveData lsd, MapLevelGUI mlg)
		{
			_levelSaveData = lsd;
		
			// With no save data the type stays None, and InitCharacter then hides the portrait.
			_characterType = LevelElement.eElementType.None;
			if (_levelSaveData != null) {
				_characterType = MapLevel.GetNewCharacterOnLevel (_levelSaveData.mapIndex);
			}
		
			InitLabels ();
			InitButtons ();
			InitCharacter ();

			StartCoroutine (PlayShowAnim ());
		}
	
		#region Anims
	
		private IEnumerator PlayShowAnim ()
		{
			// All three parts are prepared up front, before the 0.2 s pause, and then shown in
			// turn, each waiting for the previous one to finish.
			LayerGUI.ComponentAnimation_Prepare (go_anim_comp.transform);
			LayerGUI.ComponentAnimation_Prepare (ps_character.transform);
			LayerGUI.ComponentAnimation_Prepare (lbl_name.transform);
		
			yield return new WaitForSeconds (0.2f);
		
			if (go_anim_comp != null) {
				yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (go_anim_comp.transform, 0.2f));
			}
		
			SoundManager.Instance.Play (SoundManager.eSoundClip.GUI_NewFriend, 1, true);
		
			if (ps_character != null) {
				yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (ps_character.transform, 0.1f));
			}
		
			if (lbl_name != null) {
				yield return StartCoroutine (LayerGUI.ComponentAnimation_Show (lbl_name.transform, 0.1f));
			}
		
			InitBackButton (OnClose);
		}
	
		#endregion
	
		#region init elements
		
		private void InitLabels ()
		{
			lbl_name.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_name.SetGUITextColor (Smile.BUTTON_LABEL_COLOR);		
			lbl_name.SetText (Localization.Localize ("GENERAL_new_friend"));
		}
		
		private void InitButtons ()
		{
			btn_black.SetInputDelegate (OnBtn_Bgr_Input);
		}
		
		private void InitCharacter ()
		{
			if (_characterType != LevelElement.eElementType.None) {
				ps_character.gameObject.SetActive (true);
			
				// Portraits are indexed by offset from Character_Friend_DrataNex, so that type
				// maps to entry 0 and later types follow in enum order.
				Texture2D characterTexture = Storage.Instance.characterPortraits [(int)_characterType - (int)LevelElement.eElementType.Character_Friend_DrataNex];
			
				if (characterTexture != null) {
					// The portrait is drawn at 1.2 times the texture's pixel size and covers the
					// whole texture.
					ps_character.SetSize (characterTexture.width * 1.2f, characterTexture.height * 1.2f);
					ps_character.renderer.material.mainTexture = characterTexture;
					ps_character.SetUVs (new Rect (0, 0, 1, 1));
				} else {
					ps_character.gameObject.SetActive (false);
				}
			} else {
				ps_character.gameObject.SetActive (false);
			}
		}
	
		#endregion
	
		#region unity
		
		private void OnDestroy ()
		{
		
		}
	
		#endregion
	
		#region input & logic
		
		private void OnBtn_Bgr_Input (ref POINTER_INFO ptr)
		{
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}
				OnClose ();
				break;
			}
		}
		
		private void OnClose ()
		{
			SoundManager.PlayButtonTapSound ();
			
			CGame.popupLayer.DestroyMapGUINewPacPopup ();
		}
	
		#endregion
	}
}
