/*
 * Pre-level popup that shows the level number, up to three task rows with stars, and either
 * friends' scores for the level or a Facebook login button. From it the player starts the level or
 * closes back to the map or the level editor. Init fills the labels, wires the buttons and places
 * the rows, then runs PlayShowAnim, which reveals the components one after another and sets
 * _inited only at its end. The handlers ignore presses until _inited is true, and OnStart and
 * OnClose clear it before hiding, so presses during the hide animation do nothing. Levels with map
 * index 1 or 2 use only the first task row in both layout and animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra.Plugins.Social;

namespace ZenraTra {
	public class StartGamePopupGUI : GUIPopup {
		public GameObject go_anim_comps;
		public UIButton btn_start;
		public UIButton btn_close;
		public UIButton btn_facebook;
		public SpriteText lbl_connect_with_friends;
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
		public PackedSprite ps_bgr;
		public GameObject go_friends_comp;
		public UIScrollList friends_scr_list;
		public LevelCompletedFriendGUI p_levelCompletedFriendGUI;
	 
		/// <summary>
		/// Level being offered. Its mapIndex drives the row layout, the level label and the friend
		/// score lookups.
		/// </summary>
		private LevelSaveData _levelSaveData;
		/// <summary>
		/// True for map index 1 and 2 only; in that case rows 2 and 3 are neither positioned nor
		/// animated.
		/// </summary>
		private bool _isFirstCompAnim;
		/// <summary>
		/// Gates button input. It is set at the end of the show animation and cleared when starting
		/// or closing.
		/// </summary>
		private bool _inited;
		
		public void Init(LevelSaveData lsd) {
			_levelSaveData = lsd;

			// For example, mapIndex 2 gives true and mapIndex 3 gives false.
			_isFirstCompAnim = _levelSaveData.mapIndex == 1 || _levelSaveData.mapIndex == 2;
	
			InitLabels();
			InitButtons();
			PositionThis();
			BlockGUIBehind();

			CGame.Instance.PlaySoundMenuAmbient(true);

			// Started last, so the components animate in with their final text and positions
			// already set.
			StartCoroutine(PlayShowAnim());
		}
		
		private IEnumerator PlayShowAnim() {
			// Both friend views start hidden, and InitFriendsComp later turns one of them on.
			go_friends_comp.SetActive(false);
			btn_facebook.gameObject.SetActive(false);
	
			// Each component that is later revealed with ComponentAnimation_Show is first passed
			// through ComponentAnimation_Prepare here, before the 0.2 second wait.
			LayerGUI.ComponentAnimation_Prepare(go_anim_comps.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_1.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_2.transform);
			LayerGUI.ComponentAnimation_Prepare(panel_3.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_1.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_2.transform);
			LayerGUI.ComponentAnimation_Prepare(ps_star_3.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_facebook.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_start.transform);
			LayerGUI.ComponentAnimation_Prepare(btn_close.transform);
			
			yield return new WaitForSeconds(0.2f);
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comps.transform, 0.2f));
		
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_close.transform, 0));
	
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_1.transform, 0));
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_1.transform, 0.07f));
			
			// Rows 2 and 3 are skipped for first levels, matching PositionThis, which places only
			// row 1 in that case.
			if(!_isFirstCompAnim) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_2.transform, 0));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_2.transform, 0.07f));
	
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(panel_3.transform, 0));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_star_3.transform, 0.07f));
			}
	
			// The friend list or login button is set up before the start button appears, and the
			// sequence waits for it to finish.
			if(PluginManager.social != null) {
				yield return StartCoroutine(InitFriendsComp());
			}
	
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_start.transform, 0.2f));
			btn_start.animation.Play("ButtonPulse");
	
			// The back action is bound only after everything is shown. It goes through OnClose,
			// which returns at once while _inited is false.
			InitBackButton(delegate() {
				StartCoroutine(OnClose());
			});
	
			// From here on, the start, close and Facebook buttons respond to presses.
			_inited = true;
		}
		
		private IEnumerator PlayHideAnim() {
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_start.transform, 0));
			
			yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_close.transform, 0.1f));
	
			if(!_isFirstCompAnim) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_3.transform, 0));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_3.transform, 0.05f));
	
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_2.transform, 0));
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_2.transform, 0.05f));
			}
	
			if(ps_star_1 != null) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(ps_star_1.transform, 0));
			}
	
			if(panel_1 != null) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(panel_1.transform, 0.05f));
			}
	
			if(go_anim_comps != null) {
				yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comps.transform, 0.3f));
			}
		}
		
		private void InitLabels() {
		    // Japanese and Chinese get a fixed character size for task 2; other languages keep the
		    // label's current size.
		    if (Localization.Instance.CurrentLanguageId == Language.LanguageId.Japanese) {
	            lbl_task_2.SetCharacterSize(30f);
			}
		    else if(Localization.Instance.CurrentLanguageId == Language.LanguageId.Chinese) {
		        lbl_task_2.SetCharacterSize(35f);
			}
			
			lbl_connect_with_friends.maxHeight = 30;
			lbl_task_1.maxHeight = 65;
			lbl_task_2.maxHeight = 65;
			lbl_task_3.maxHeight = 65;
			
			// The text width shrinks from 400 to 330 when an icon will sit to the right of the
			// text.
			lbl_task_2.maxWidth = CGame.gameMode.Level.mission2 != null && CGame.gameMode.Level.mission2.icon? 330 : 400;
			lbl_task_3.maxWidth = CGame.gameMode.Level.mission.icon != null? 330 : 400;
	
			if(CGame.gameMode.Level.mission.icon != null) {
		        // The task 3 label's x is 25 with an icon and 40 without one.
		        lbl_task_3.transform.localPosition = new Vector3(25, lbl_task_3.transform.localPosition.y, lbl_task_3.transform.localPosition.z);
			}
			else {
		        lbl_task_3.transform.localPosition = new Vector3(40, lbl_task_3.transform.localPosition.y, lbl_task_3.transform.localPosition.z);
			}
		    lbl_connect_with_friends.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR_FACEBOOK;
		    lbl_level.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			
			lbl_connect_with_friends.SetText(Localization.Localize("GENERAL_connect_friends"));
		    // The {0} placeholder is wrapped in color tags before formatting, so the number shows
		    // in orange and the text after it returns to black. For a template "Level {0}" and
		    // mapIndex 12, the result is "Level [#FF8000]12[#000000]".
		    lbl_level.SetText(string.Format(Localization.Localize("STARTGAME_level").Replace("{0}", "[#FF8000]{0}[#000000]"), _levelSaveData.mapIndex));

			string cVal = "[#000000]";

			lbl_task_1.SetText(cVal + Localization.Localize("STARTGAME_task1"));
 
			// With no second mission, task 2 falls back to a localized text in which the level's
			// pacEscape value is highlighted.
			if(CGame.gameMode.Level.mission2 != null) {
				lbl_task_2.SetText(cVal + CGame.gameMode.Level.mission2.Description);
			}
			else {
	            lbl_task_2.SetText("[#313131]" + string.Format(Localization.Localize("STARTGAME_task2").Replace("{0}", Smile.FONT_COLOR_MISSION_PARAM + "{0}[#313131]"), _levelSaveData.pacEscape));
			}
	
			lbl_task_3.SetText(cVal + CGame.gameMode.Level.mission.Description);

			// When mission2 is null, task2Icon's active state is left as it was.
			if(CGame.gameMode.Level.mission2 != null) {
				Texture2D icon2 = CGame.gameMode.Level.mission2.icon;
				if(icon2 != null) {
					task2Icon.gameObject.SetActive(true);
					task2Icon.material.mainTexture = CGame.gameMode.Level.mission2.icon;
					Vector3 iconPos2 = task2Icon.transform.position;
					// Places the icon just past the right edge of the centred text, capped at 225.
					// With the label at x 0 and text width 300, an icon scale of 50 gives 150 + 25
					// = 175; a text width of 500 gives 275, which is capped to 225.
					iconPos2.x = lbl_task_2.transform.position.x + lbl_task_2.GetTextWidth() / 2f + task2Icon.transform.localScale.x / 2f;
					iconPos2.x = Mathf.Min(225f, iconPos2.x);
					task2Icon.transform.position = iconPos2;
				}
				else {
					task2Icon.gameObject.SetActive(false);
				}
			}
			
	        Texture2D icon = CGame.gameMode.Level.mission.icon;
			if(icon != null) {
				task3Icon.gameObject.SetActive(true);
				task3Icon.material.mainTexture = CGame.gameMode.Level.mission.icon;
				Vector3 iconPos = task3Icon.transform.position;
				iconPos.x = lbl_task_3.transform.position.x + lbl_task_3.GetTextWidth() / 2f + task3Icon.transform.localScale.x / 2f;
				iconPos.x = Mathf.Min(225f, iconPos.x);
				task3Icon.transform.position = iconPos;
			}
			else {
				task3Icon.gameObject.SetActive(false);
			}
		}

		private void InitButtons() {
			btn_start.SetInputDelegate(OnBtn_Start_Input);
			btn_close.SetInputDelegate(OnBtn_Close_Input);
			btn_facebook.SetInputDelegate(OnBtn_Facebook_Input);
		}

		/// <summary>
		/// Fills the friend list for a logged-in user; otherwise it hides the list and animates in
		/// the login button. The whole body is skipped when social is null.
		/// </summary>
		private IEnumerator InitFriendsComp() {
	        if(PluginManager.social != null) {
				bool loggedIn = PluginManager.social.IsLoggedIn();
				if(loggedIn) {
	    			go_friends_comp.SetActive(true);
					btn_facebook.gameObject.SetActive(false);
	
					// Set Friends List Component
					if(friends_scr_list != null) {
						// Earlier rows are removed, so repeated calls through RefreshFriends
						// rebuild the list rather than append to it.
						friends_scr_list.ClearList(true);
					}
					// Sort Friends List
					List<SocialPlayer> friends = null;
					if(SocialPlayer.players != null){
						// Copying into a new list means the sort does not reorder
						// SocialPlayer.players itself.
						friends = new List<SocialPlayer>(SocialPlayer.players);
					}
					else {
						friends = new List<SocialPlayer>();
					}
					
					// Sorts by points in this level, highest first. A friend with no entry for the
					// level counts as 0, and if several entries match, the last one wins. For
					// example, friends with 3 and 7 points end up in the order 7, 3.
					friends.Sort(delegate(SocialPlayer x, SocialPlayer y) {
		                int xPoints = 0;
		                int yPoints = 0;
		                foreach (LevelStars lStars in x.completedLevels) {
		                    if (lStars.mapIndex == _levelSaveData.mapIndex) {
		                        xPoints = lStars.points;
		                    }
		                }
		                foreach (LevelStars lStars in y.completedLevels) {
		                    if (lStars.mapIndex == _levelSaveData.mapIndex) {
		                        yPoints = lStars.points;
		                    }
		                }
		
		                return yPoints.CompareTo(xPoints);
		            });
					// Add Friends To Friends List
					if(friends != null) {
		    			foreach (SocialPlayer friend in friends) {
		                    if (friend != null) {
		                        int points = friend.GetPointsInLevel(_levelSaveData.mapIndex);
		                        // Only friends with positive points in this level get a row. The
		                        // points here come from GetPointsInLevel rather than from the
		                        // sort's own lookup.
		                        if (points > 0) {
		                            // Each row is a new instance of the prefab, with its life
		                            // buttons hidden.
		                            LevelCompletedFriendGUI lcfg = Object.Instantiate(p_levelCompletedFriendGUI) as LevelCompletedFriendGUI;
		                            lcfg.Init(_levelSaveData, friend);
		                            lcfg.HideLifeButtons();
		
		                            friends_scr_list.AddItem(lcfg.GetComponent<UIListItemContainer>());
		                        }
		                    }
		    			}		
					}
				}
				else {
	    			go_friends_comp.SetActive(false);
					yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_facebook.transform, 0.1f));
				}
	        }
		}
		
		public void RefreshLocalization() {
			InitLabels();
		}
		
		/// <summary>
		/// Rebuilds the friends area from the current login state and player list.
		/// </summary>
		public void RefreshFriends() {
	        if(PluginManager.social != null) {
				StartCoroutine(InitFriendsComp());
			}
		}
		
		/// <summary>
		/// Rows are spaced 105 units apart on y (130, 25, -80), and a lone first row takes the
		/// middle position, 25.
		/// </summary>
		private void PositionThis() {
			if (_isFirstCompAnim) {
				go_star_comp_1.transform.localPosition = new Vector3(0, 25, -1);
			}
			else {
				go_star_comp_1.transform.localPosition = new Vector3(0, 130, -1);
				go_star_comp_2.transform.localPosition = new Vector3(0, 25, -1);
				go_star_comp_3.transform.localPosition = new Vector3(0, -80, -1);
			}
		}
		
		private void OnBtn_Start_Input(ref POINTER_INFO ptr) {
		    switch (ptr.evt) {
		        case POINTER_INFO.INPUT_EVENT.TAP:
		        case POINTER_INFO.INPUT_EVENT.RELEASE:
					if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
						return;
					}
					// Presses made before the show animation finishes are dropped after the
					// release check.
					if(!_inited) {
						break;
					}
		
		            SoundManager.PlayButtonTapSound();
					
					StartCoroutine(OnStart());
		            break;
		    }
		}
		
		private IEnumerator OnStart() {
	        // Starting goes ahead only for an unlocked level or when an editor try level is set;
	        // otherwise the press ends after the tap sound.
	        if (_levelSaveData.IsUnlocked() || CGame.editorTryLevel != null) {
	            // Cleared before the hide, so later presses on any button are ignored.
	            _inited = false;
	            yield return new WaitForSeconds(0.1f);
	            
	            SoundManager.PlayHidePopupSound();
	            yield return StartCoroutine(PlayHideAnim());
	
	            // Runs the game-mode start on the CGame instance, and this coroutine waits for it
	            // to finish.
	            yield return CGame.Instance.StartCoroutine(CGame.Instance.StartGameMode());
	        }
		}
		
		private void OnBtn_Close_Input(ref POINTER_INFO ptr) {
		    switch (ptr.evt) {
		        case POINTER_INFO.INPUT_EVENT.TAP:
		        case POINTER_INFO.INPUT_EVENT.RELEASE:
					if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
						return;
					}
					if(!_inited) {
						break;
					}
		
		            SoundManager.PlayButtonTapSound();
					
					StartCoroutine(OnClose());
		
		            break;
		    }
		}
		
		private IEnumerator OnClose() {
			// Needed for the back-button path, which calls this coroutine directly without the
			// handlers' _inited check.
			if(!_inited) {
				yield break;
			}
			_inited = false;
			if(CGame.gameMode != null) {
				CGame.gameMode.DestroyAmbient();
			}
			
		    // With an editor try level, closing loads the LevelEditor scene with that level queued
		    // and then clears the try level. Otherwise the game mode is destroyed and the map menu
		    // opens.
		    if (CGame.editorTryLevel != null) {
		        yield return new WaitForSeconds(0.1f);
		        
		        SoundManager.PlayHidePopupSound();
		        yield return StartCoroutine(PlayHideAnim());
		
		        CGame.popupLayer.CloseStartGamePopupGUI();
		        CGame.popupLayer.CloseTutorialGUI();
		        if (CGame.gameMode != null) {
		            CGame.gameMode.ChangeState(GameMode.eState.inprogress);
		        }
	
		        LevelEditorLogic.levelToLoad = CGame.editorTryLevel;
		        Application.LoadLevel("LevelEditor");
		        CGame.editorTryLevel = null;
		    }
		    else {
		        yield return new WaitForSeconds(0.1f);
		        
		        SoundManager.PlayHidePopupSound();
		        yield return StartCoroutine(PlayHideAnim());
		
		        CGame.popupLayer.CloseStartGamePopupGUI();
		        CGame.popupLayer.CloseTutorialGUI();
		        CGame.Instance.DestroyGameMode();
		
		        CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
		    }
		}
		
		
		private void OnBtn_Facebook_Input(ref POINTER_INFO ptr) {
		    switch (ptr.evt) {
		        case POINTER_INFO.INPUT_EVENT.TAP:
		        case POINTER_INFO.INPUT_EVENT.RELEASE:
					if(!((UIButton)ptr.targetObj).IsReleaseEnabled) {
						return;
					}
					if(!_inited) {
						break;
					}
		
		            SoundManager.PlayButtonTapSound();
		
					// Without internet access, a warning is shown and no login is attempted.
					if (!CGame.Instance.IsInternetReachable()) {
						CGame.popupLayer.ShowInternetReachWarning();
						break;
					}
					
					// The button is hidden, so it cannot be pressed again until InitFriendsComp
					// shows it.
					btn_facebook.gameObject.SetActive(false);
					PluginManager.social.Login(SocialAdapterType.Facebook);
		            break;
		    }
		}
	}
}
