/*
 * Drives a map gate between episodes. Its two buttons show it as open or closed, depending on
 * whether the player's current episode is past this gate, and a closed gate also gets a particle
 * effect. ChangeGate plays the opening for the gate just passed: it spawns two more effects and
 * starts a timer that LateUpdate uses to crossfade the closed button into the open one. When the
 * crossfade ends, the closed button is hidden and the effects are stopped, then destroyed three
 * seconds later. Refresh reapplies the state from the user data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZenraTra
{
	public class MapGateGUI : MonoBehaviour
	{	
		public UIButton btn_gate_completed;
		public UIButton btn_gate_notcompleted;
		
		public GameObject go_user_pic_position;
	
		public Episode.eID _episodeId;
	
		private ParticleSystem pas_anim1;
		private ParticleSystem pas_anim2;
		private ParticleSystem pas_anim3;
	
		/// <summary>
		/// A negative value means no crossfade is running; ChangeGate sets it to 0 to start one.
		/// </summary>
		private float _actualT = -1f;
		private float _changeTime = 1.5f;
	
		private Color _color = Color.white;
	
		public void Init ()
		{
			InitLabels ();
			InitButtons ();
			InitEffects ();
		}
	
		#region init elements
	
		void Awake ()
		{
			Init ();
		}

		#endregion
	
		#region unity
	
		void LateUpdate ()
		{
			if (_actualT >= 0f) {
				// During the crossfade, at 0.75 s of 1.5 s both buttons have alpha 0.5, one rising
				// and one falling.
				btn_gate_completed.Color = new Color (_color.r, _color.g, _color.b, Mathf.Lerp (0f, 1f, (_actualT) / _changeTime));
				btn_gate_notcompleted.Color = new Color (_color.r, _color.g, _color.b, Mathf.Lerp (1f, 0f, (_actualT) / _changeTime));
			
				_actualT += Time.deltaTime;
			
				if (_actualT >= _changeTime) {
					// Both alphas are reset to 1, so the closed button is fully opaque if it is
					// shown again later.
					btn_gate_completed.Color = new Color (_color.r, _color.g, _color.b, 1f);
					btn_gate_notcompleted.Color = new Color (_color.r, _color.g, _color.b, 1f);
					btn_gate_notcompleted.gameObject.SetActive (false);
				
					_actualT = -1f;
				
					if (pas_anim1 != null) {
						pas_anim1.Stop ();
						StartCoroutine (DestroyAnim (pas_anim1));
					}
				
					if (pas_anim2 != null) {
						pas_anim2.Stop ();
						StartCoroutine (DestroyAnim (pas_anim2));
					}
				
					if (pas_anim3 != null) {
						pas_anim3.Stop ();
						StartCoroutine (DestroyAnim (pas_anim3));
					}
				}
			}
		}
	
		IEnumerator DestroyAnim (ParticleSystem ps)
		{
			// Waiting three seconds lets the stopped particles play out before the object is
			// removed.
			yield return new WaitForSeconds (3);
		
			if (ps != null && ps.gameObject != null) {
				GameObject.DestroyImmediate (ps.gameObject);
			}
		}
	
		#region init elements
	
		private void InitLabels ()
		{
		}
		
		private void InitButtons ()
		{
			btn_gate_notcompleted.SetInputDelegate (OnBtn_Gate_Input);
		
			// Episode ids are compared in enum order; the gate counts as open once the current
			// episode is beyond it.
			bool isOpen = User.actualEpisodeId > _episodeId;
		
			btn_gate_completed.gameObject.SetActive (isOpen);
			btn_gate_notcompleted.gameObject.SetActive (!isOpen);
		
			btn_gate_completed.Color = new Color (_color.r, _color.g, _color.b, 1f);
			btn_gate_notcompleted.Color = new Color (_color.r, _color.g, _color.b, 1f);
		}
	
		public void Refresh ()
		{
			InitButtons ();
			
			InitEffects ();
		}
	
		private void InitEffects ()
		{
			// Existing effects are destroyed first, so repeated Refresh calls don't stack copies.
			if (pas_anim1 != null) {
				GameObject.DestroyImmediate (pas_anim1.gameObject);
			}
		
			if (pas_anim2 != null) {
				GameObject.DestroyImmediate (pas_anim2.gameObject);
			}
		
			if (pas_anim3 != null) {
				GameObject.DestroyImmediate (pas_anim3.gameObject);
			}
		
			// Only a gate that is still closed gets this effect.
			if (User.actualEpisodeId <= _episodeId) {
				pas_anim1 = GameObject.Instantiate (Resources.Load<ParticleSystem> ("MapGateGUI_anim1")) as ParticleSystem;
				pas_anim1.transform.parent = transform;
				pas_anim1.transform.localPosition = new Vector3 (0, -50f, -50f);
			
				pas_anim1.Play ();
			}
		}

		public IEnumerator ChangeGate ()
		{
			// This runs only for the gate just passed, that is when the current episode is one
			// past this gate; for every other gate it does nothing.
			if (User.actualEpisodeId - 1 == _episodeId) {
				yield return new WaitForSeconds (2);
			
				if (pas_anim2 != null) {
					GameObject.DestroyImmediate (pas_anim2.gameObject);
				}
				pas_anim2 = GameObject.Instantiate (Resources.Load<ParticleSystem> ("MapGateGUI_anim2")) as ParticleSystem;
				pas_anim2.transform.parent = transform;
				pas_anim2.transform.localPosition = new Vector3 (0, 0, -50);
			
				pas_anim2.Play ();
			
				if (pas_anim3 != null) {
					GameObject.DestroyImmediate (pas_anim3.gameObject);
				}
				pas_anim3 = GameObject.Instantiate (Resources.Load<ParticleSystem> ("MapGateGUI_anim3")) as ParticleSystem;
				pas_anim3.transform.parent = transform;
				pas_anim3.transform.localPosition = new Vector3 (0, 0, -80);
			
				pas_anim3.Play ();
			
				// Both buttons are made active so that LateUpdate can fade one into the other.
				btn_gate_completed.gameObject.SetActive (true);
				btn_gate_notcompleted.gameObject.SetActive (true);
			
				_actualT = 0;
			}
		}
		#endregion
	
		#endregion
	
		#region input & logic
	
		private void OnBtn_Gate_Input (ref POINTER_INFO ptr)
		{
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!((UIButton)ptr.targetObj).IsReleaseEnabled) {
					return;
				}
				SoundManager.PlayButtonTapSound ();
			
				// A tap on the closed gate shows information. At the current episode's gate it
				// opens mission info if the episode is completed and a message if not; passed and
				// future gates each get their own message.
				if (_episodeId == User.actualEpisodeId) {
					if (User.IsEpisodeCompleted (_episodeId)) {
						CGame.popupLayer.ShowMissionInfoGUI (_episodeId);
					} else {
						CGame.popupLayer.ShowPopupOkGUI (Localization.Localize ("MAP_gate_info1"), null);
					}
				} else if (_episodeId < User.actualEpisodeId) {
					CGame.popupLayer.ShowPopupOkGUI (Localization.Localize ("MAP_gate_info2"), null);
				} else if (_episodeId > User.actualEpisodeId) {
					CGame.popupLayer.ShowPopupOkGUI (Localization.Localize ("MAP_gate_info3"), null);
				}
				break;
			}
		}
		#endregion
	}
}
