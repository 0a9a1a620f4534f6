/*
 * Shows the out-of-lives popup. Init sets labels, wires buttons, blocks input behind the popup and
 * starts a delayed show animation, while Update refreshes a countdown to the next life each frame.
 * Restore lives starts a full-life-pack purchase; closing hides the popup and, while a game mode
 * exists, either returns to the map when no lives remain or reopens the start-game popup for the
 * LevelSaveData passed to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenraTra;

namespace ZenraTra
{
	public class NotEnoughLifeGUI : GUIPopup
	{
		public GameObject go_anim_comps;
		
		public SpriteText lbl_text;
		public UIButton btn_addlife;
		public UIButton btn_askFriends;
		public UIButton btn_close;
		
		// Background
		public PackedSprite ps_middle; // 8; bgr graph in the background
		
		public SpriteText lbl_next_life_time;
		public SpriteText lbl_askFriends;
		
		public SpriteText lbl_addlife_title;
		
		/// <summary>
		/// Last value written to the countdown label, so the text is only reset when it changes; -1
		/// forces the first write and 99999 marks the lives-full text.
		/// </summary>
		private int lastLifeTimeDiff = -1;
		
		private LevelSaveData _levelSaveData;

		public void Init(LevelSaveData lsd)
		{		
			_levelSaveData = lsd;
			
			InitLabels();
			InitButtons();
			
			BlockGUIBehind();
			
			ps_middle.SetUVs(new Rect(0,0,1,1));
			
			StartCoroutine(PlayShowAnim());
		}
		
		protected override void Update()
		{
			base.Update();
			
			// At full lives the label shows the lives-full text, set once rather than every frame.
			if (User.Lifes == User.MAX_LIFE)
			{
				if (lastLifeTimeDiff != 99999)
				{
					lbl_next_life_time.SetText(Localization.Localize("MAP_lives_full"));
					lastLifeTimeDiff = 99999;
				}
			}
			else
			{
				// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds:
				// 900,000,000 ticks left is 90 s. Once NextLifeTime has passed the result is zero
				// or negative and is still passed to TimeToStr.
				long secToNextLife = (User.NextLifeTime - DateTime.Now.Ticks)/10000000L;
				
				if (lastLifeTimeDiff != (int)secToNextLife)
				{
					lbl_next_life_time.SetText(Util.TimeToStr((int)secToNextLife) + string.Empty);
					lastLifeTimeDiff = (int)secToNextLife;
				}
			}
		}

		private IEnumerator PlayShowAnim()
		{
			// The components stay hidden for 0.2 s before scaling in, then the back button is
			// wired 0.5 s after the animation starts.
			go_anim_comps.SetActive(false);
			
			yield return new WaitForSeconds(0.2f);
			
			go_anim_comps.SetActive(true);
			
			go_anim_comps.animation.Play("ShowAnimScale");
			yield return new WaitForSeconds(0.5f);
			
			InitBackButton(delegate
			{
				StartCoroutine(OnClose());
			});
		}
		
		private void InitLabels()
		{
			lbl_askFriends.SetText(Localization.Localize("NOTENOUGHLIFE_ask_friends"));
			
			lbl_text.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
			
			lbl_text.SetText(Localization.Localize("NOTENOUGHLIFE_title"));
		
			lbl_addlife_title.maxHeight = 40f;
			lbl_addlife_title.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		
			lbl_addlife_title.SetGUITextColor(Smile.BUTTON_LABEL_COLOR);
			lbl_addlife_title.SetText(Localization.Localize("NOTENOUGHLIFE_restore_lives"));
		}
		
		private void InitButtons()
		{
			btn_addlife.SetInputDelegate(OnBtn_AddLife_Input);
			btn_askFriends.SetInputDelegate(OnBtn_AskFriends_Input);
			btn_close.SetInputDelegate(OnBtn_Close_Input);
			
			btn_askFriends.gameObject.SetActive(false); // not now
		}
		
		///////////// 
		// B U T T O N  I N P U T S
		///////////////
		
		private void OnBtn_AddLife_Input(ref POINTER_INFO ptr)
		{
			switch(ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.RELEASE:
					
					if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
						return;
					
					SoundManager.PlayButtonTapSound();
			
					IAPManager.PurchaseProduct(eIAP.Full_Life_Pack);
				break;
			}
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
					
					PluginManager.social.SendNotification(
						null,
						new Dictionary<string, string> {
							{ "iT", ((int)InboxItem.eInboxType.request).ToString() },
							{ "item", ((int)InboxItem.eItemId.life).ToString() },
						});
						
					// After the life request is sent, its inbox type and item are stored on CGame
					// and CGame.OnSocialAppRequest is subscribed to SocialManager.OnNotification.
					CGame.lastInboxType = (int)InboxItem.eInboxType.request;
					CGame.lastItemId = (int)InboxItem.eItemId.life;
					
					ZenraTra.Plugins.Social.SocialManager.OnNotification += CGame.OnSocialAppRequest;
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
			// Here the 0.1 s wait and hide sound come before the popup is closed.
			yield return new WaitForSeconds(0.1f);
			SoundManager.PlayHidePopupSound();
			
			CGame.popupLayer.CloseNotEnoughLifeGUI();
			
			// With no game mode active, closing only hides the popup.
			if (CGame.gameMode != null)
			{
				// With no lives left the game mode is destroyed and the map opens; otherwise the
				// start-game popup reopens for the level saved in Init.
				if (User.Lifes <= 0)
				{
					CGame.Instance.DestroyGameMode();
					CGame.menuLayer.ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType.map);
				}
				else
				{
					CGame.popupLayer.ShowStartGamePopupGUI(_levelSaveData);
				}
			}
			yield return 0;
		}
	}
}
