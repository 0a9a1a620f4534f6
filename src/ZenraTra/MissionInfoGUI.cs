/*
 * Builds the popup that shows an episode's missions. Init looks up the episode, sets labels and
 * buttons by whether it is completed, spawns one MissionTaskGUI per mission and an episode picture
 * under go_anim_comps, then blocks input behind the popup and plays the show animation. The back
 * button is wired only after the one-second animation wait. A completed episode offers Continue,
 * which calls User.ChangeEpisode; an uncompleted one offers Close and Unlock Now, which starts the
 * episode-unlock purchase after an internet check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenraTra;

namespace ZenraTra
{
	public class MissionInfoGUI : GUIPopup
	{
		public GameObject go_anim_comps;
		
		public UIButton btn_continue;
		public UIButton btn_close;
		public UIButton btn_askFriends;
		public UIButton btn_unlock_now;
		
		public SpriteText lbl_askFriends;
		public SpriteText lbl_name;
		public SpriteText lbl_desc;
		public SpriteText lbl_hint;
		public SpriteText lbl_continue_title;
		public SpriteText lbl_unlocknow_title;
		
		/// <summary>
		/// Prefab cloned once per mission by InitMissionTasks.
		/// </summary>
		public MissionTaskGUI p_missionTaskGUI;
		/// <summary>
		/// Candidate episode pictures; the first whose episodeId equals the shown episode's ID is
		/// used, and no picture is added if none matches.
		/// </summary>
		public List<MissionInfoEpisodeGUI> p_MissionInfoEpisodeGUIs;
		
		/// <summary>
		/// Live task widgets, kept so a repeated InitMissionTasks can destroy them before building
		/// new ones.
		/// </summary>
		private List<MissionTaskGUI> missionTaskGUIs = new List<MissionTaskGUI>();
		
		private MissionInfoEpisodeGUI missionInfoEpisodeGUI;
		private Episode _episode;
		
		// Background
		public PackedSprite ps_middle; // 8; bgr graph in the background
		
		/// <summary>
		/// _episode is assigned first because every Init step after it reads it.
		/// </summary>
		public void Init(Episode.eID episodeId)
		{
			_episode = Episode.GetEpisode(episodeId);
			
			InitLabels();
			InitButtons();
			InitMissionTasks();
			InitMissionPics();
			
			// Maps the full texture rectangle onto the middle background sprite.
			ps_middle.SetUVs(new Rect(0,0,1,1));
			
			BlockGUIBehind();
			
			StartCoroutine(PlayShowAnim());
		}

		private IEnumerator PlayShowAnim()
		{
			go_anim_comps.animation.Play("ShowAnimScale");
			yield return new WaitForSeconds(1f);
			
			InitBackButton(delegate
			{
				StartCoroutine(OnClose());
			});
		}
		
		private void InitLabels()
		{
			lbl_name.maxHeight = 70f;
			
			lbl_continue_title.maxHeight = 60f;
			
			lbl_continue_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_unlocknow_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			
			lbl_name.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_desc.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			lbl_hint.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			
			lbl_askFriends.SetText(Localization.Localize("MISSIONINFO_ask_friends"));
			
			// Green for a completed episode, orange otherwise; the colour is applied to the name
			// label.
			string color = _episode.IsCompleted ? "00FF00" : "FF8E00";
			// The name shown is that of the following episode (ID + 1); if there is none, or it
			// has no name, the label is left empty.
			Episode nextEpisode = Episode.GetEpisode(_episode.ID + 1);
					
			lbl_name.SetColor(Util.HexToColor(color));
			lbl_name.SetText(nextEpisode != null && nextEpisode.Name != null ? nextEpisode.Name : string.Empty);
			lbl_desc.SetText(_episode.Description);
			
			// The prefix sets the hint text's colour to white inline.
			lbl_hint.SetText("[#FFFFFF]" + _episode.Hint);
			// The hint is only visible while the episode is not completed.
			lbl_hint.gameObject.SetActive(!_episode.IsCompleted);
			
			lbl_continue_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
			lbl_unlocknow_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
			
			lbl_continue_title.SetText(Localization.Localize("MISSIONINFO_continue_button"));
			lbl_unlocknow_title.SetText(Localization.Localize("MISSIONINFO_unlock_now_button"));
		}
		
		private void InitButtons()
		{
			btn_continue.SetInputDelegate(OnBtn_Continue_Input);
			btn_close.SetInputDelegate(OnBtn_Close_Input);
			btn_unlock_now.SetInputDelegate(OnBtn_UnlockNow_Input);

			bool IsCompleted = _episode.IsCompleted;

			btn_askFriends.gameObject.SetActive(false); // not now
			
			// A completed episode shows only Continue; an uncompleted one shows Close and Unlock
			// Now.
			btn_unlock_now.gameObject.SetActive(!IsCompleted);
			btn_continue.gameObject.SetActive(IsCompleted);
			btn_close.gameObject.SetActive(!IsCompleted);
		}
		
		private void InitMissionTasks()
		{
			// Drops any task widgets from an earlier call.
			foreach(MissionTaskGUI go in missionTaskGUIs)
			{
				Destroy(go.gameObject);
			}
			
			missionTaskGUIs.Clear();
			
			// A null or empty mission list leaves the popup with no task widgets.
			List<Mission> missions = _episode.GetMissions();
			
			if (missions != null && missions.Count > 0)
			{
				int idx = 0;
				float margin = 0;
				float margin_diff = 130f;
			
				// The offset centres the row for up to five missions: with 130 spacing the first
				// widget sits at -(count-1)*65, so three missions land at x -130, 0, 130. Six or
				// more keep offset 0, so that row starts at the centre and runs right.
				switch(missions.Count)
				{
					case 1: margin = 0; break;
					case 2: margin = -65f; break;
					case 3: margin = -130f; break;
					case 4: margin = -195f; break;
					case 5: margin = -260f; break;
					default: break;
				}
			
				foreach(Mission m in missions)
				{
					MissionTaskGUI missionTaskGUI = Instantiate(p_missionTaskGUI) as MissionTaskGUI;
					
					missionTaskGUI.transform.parent = go_anim_comps.transform;
					// Completed episodes place the row 20 units lower, at y -105 instead of -85.
					missionTaskGUI.transform.localPosition = new Vector3(margin + idx * margin_diff, _episode.IsCompleted ? -105 : -85, -1f);
					
					missionTaskGUI.Init(m);
					missionTaskGUIs.Add(missionTaskGUI);
					
					idx++;
				}
			}
		}
		
		private void InitMissionPics()
		{
			MissionInfoEpisodeGUI missionInfoEpisodeGUIPrefab = GetMissionInfoEpisodeGUIPrefab();
			
			if (missionInfoEpisodeGUIPrefab != null)
			{
				missionInfoEpisodeGUI = Instantiate(missionInfoEpisodeGUIPrefab) as MissionInfoEpisodeGUI;
					
				missionInfoEpisodeGUI.transform.parent = go_anim_comps.transform;
				// The picture sits at y 240, above the task row, at z -5.
				missionInfoEpisodeGUI.transform.localPosition = new Vector3(0f, 240f, -5f);
				
				missionInfoEpisodeGUI.Init(_episode);
			}
		}
		
		private MissionInfoEpisodeGUI GetMissionInfoEpisodeGUIPrefab()
		{
			foreach(MissionInfoEpisodeGUI item in p_MissionInfoEpisodeGUIs)
			{
				// The first match wins, so a duplicate episodeId later in the list is never used.
				if (item.episodeId == _episode.ID)
				{
					return item;
				}
			}
			
			return null;
		}
		
		///////////// 
		// B U T T O N  I N P U T S
		///////////////
		
		private void OnBtn_Continue_Input(ref POINTER_INFO ptr)
		{
			switch(ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
					
					// TAP and RELEASE share this path, and an event on a button whose release is
					// disabled does nothing.
					if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
						return;
					
					SoundManager.PlayButtonTapSound();

					// Runs as a coroutine so the tap sound plays at once and the episode change
					// comes 0.1 s later.
					StartCoroutine(OnContinue());
				break;
			}
		}

		private IEnumerator OnContinue()
		{
			yield return new WaitForSeconds(0.1f);
			SoundManager.PlayHidePopupSound();
			
			User.ChangeEpisode();
			yield return 0;
		}
		
		private void OnBtn_AskFriends_Input(ref POINTER_INFO ptr)
		{
			switch(ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
					
					if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
						return;
					
					SoundManager.PlayButtonTapSound();
					
					if (!CGame.Instance.IsInternetReachable())
					{
						CGame.popupLayer.ShowInternetReachWarning();
						return;
					}
					
					List<Mission> missions = _episode.GetMissions();
					
					if (missions != null && missions.Count > 0)
					{
						// Random.Range with int bounds excludes the upper bound, so any index from
						// 0 to Count-1 can be picked; that mission's event is mapped to an inbox
						// item, and an event with no item sends nothing.
						InboxItem.eItemId itemId = MissionSystem.ConvertMissionEventToItemId(missions[UnityEngine.Random.Range(0, missions.Count)].Event);
						
						if (itemId != InboxItem.eItemId.none)
						{
							// The request carries the inbox type under "iT" and the item id under
							// "item", both as integer strings.
							PluginManager.social.SendNotification(
								null,
								new Dictionary<string, string> {
								{ "iT", ((int)InboxItem.eInboxType.request).ToString() },
								{ "item", ((int)itemId).ToString() },
							});
						}
					}
				break;
			}
		}
		
		private void OnBtn_Close_Input(ref POINTER_INFO ptr)
		{
			switch(ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
					
					if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
						return;
					
					SoundManager.PlayButtonTapSound();
			
					StartCoroutine(OnClose());
				break;
			}
		}
		
		private IEnumerator OnClose()
		{
			// The close is requested first and the hide sound plays 0.1 s later, the reverse order
			// of OnContinue.
			CGame.popupLayer.CloseMissionInfoGUI();
			yield return new WaitForSeconds(0.1f);
			SoundManager.PlayHidePopupSound();	
			yield return 0;
		}
		
		private void OnBtn_UnlockNow_Input(ref POINTER_INFO ptr)
		{
			switch(ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
					
					if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
						return;
					
					SoundManager.PlayButtonTapSound();
			
					if (!CGame.Instance.IsInternetReachable())
					{
						CGame.popupLayer.ShowInternetReachWarning();
						return;
					}
					
					// forcing user to save actual level data as last level after buying the pack
					User.needUpdateActualLevelSaveData = true;
					
					// The handler only starts the purchase; it does not wait for the result or
					// close the popup.
					IAPManager.PurchaseProduct(eIAP.Episode_Unlock);
				break;
			}
		}
	}
}
