/*
 * Shows the player's life count and the countdown to the next life, and plays the animation of a
 * life flying away and breaking. Init wires the button and draws the labels once, then LateUpdate
 * redraws them every frame. Two cached values, lastLife and lastLifeTimeDiff, keep labels from
 * being re-set when nothing has changed. RefreshLocalization clears those caches so the next
 * update redraws the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenraTra;

public class MapLifesGUI : MonoBehaviour
{
	public UIButton btn_lifes;
	public Transform life;
	public SpriteText lbl_next_life_time;
	public SpriteText lbl_lives;
	public SpriteText lbl_lives_shadow;

	// life animation
	public Transform lifeFull;
	public Transform lifeBreak;
	public Transform loseLifeAnim;
	
	public FruitCurve fruitCurve;
	public ParticleSystem flashParticle;
	
	bool noIap = false;
	
	/// <summary>
	/// Both caches start at -1 so the first update always writes the labels; 99999 in
	/// lastLifeTimeDiff marks that the "lives full" text is shown.
	/// </summary>
	int lastLife = -1;
	int lastLifeTimeDiff = -1;

	public void Init()
	{
		InitLabels();
		InitButtons();
		UpdateLifeTime();
	}

	void LateUpdate()
	{
		UpdateLifeTime();
	}

	void InitLabels()
	{
		lbl_next_life_time.maxHeight = 30;
	}
	
	void InitButtons()
	{
		btn_lifes.SetInputDelegate(OnBtn_Lives_Input);
		// init life break anim
		loseLifeAnim.gameObject.SetActive(false);
	}

	void SetLifes()
	{
		if(lastLife != User.Lifes && !User.IsPremium && !noIap)
		{
			lastLife = User.Lifes;
			lbl_lives.SetText("" + lastLife);
			lbl_lives_shadow.SetText("" + lastLife);
		}
	}

	void UpdateLifeTime()
	{
		// Premium users and the noIap case get no label updates at all, so the labels keep
		// whatever they last showed.
		if (!User.IsPremium && !noIap)
		{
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
				// DateTime ticks are 100 ns each, so dividing by 10,000,000 gives whole seconds; a
				// gap of 3,000,000,000 ticks becomes 300 s.
				long timeDiff = (User.NextLifeTime - System.DateTime.Now.Ticks) / 10000000;
				if (lastLifeTimeDiff != (int)timeDiff)
				{
					lbl_next_life_time.SetText(Util.TimeToStr((int)timeDiff) + "");
					lastLifeTimeDiff = (int)timeDiff;
				}
			}
			SetLifes();
		}
	}

	/// <summary>
	/// Grows the full-life sprite, flies it along a curve, then swaps in the break animation and
	/// hides it after half a second; the pos3D argument is not read.
	/// </summary>
	public IEnumerator PlayBreakAnim(Vector3 pos3D)
	{
		lifeFull.transform.localScale = Vector3.one * 0.1f;
		loseLifeAnim.gameObject.SetActive(true);
		lifeFull.gameObject.SetActive(true);
		lifeBreak.gameObject.SetActive(false);
		
		// flash effect
		flashParticle.transform.position = life.position;
		flashParticle.transform.Translate(0, 0, -50);
		flashParticle.Play();
		
		// do the zoom in animation
		float tp = 0.1f;
		while(tp < 1)
		{
			lifeFull.transform.localScale = Vector3.one * tp;
			yield return 0;
			// Scale rises by 3 per second from 0.1, so the zoom-in takes about 0.3 s.
			tp += Time.deltaTime * 3f;
		}
		lifeFull.transform.localScale = Vector3.one;
		
		// calculate the life position
		Vector3 worldFrom = base.transform.position + new Vector3(0, 30, 0);
		Vector3 worldTo = new Vector3(0, 0, -2000f);
		
		// Both curve ends sit at z = -2000 so the flight stays in one depth plane.
		worldFrom.z = -2000f;
		List<Vector3> pts = this.fruitCurve.SetBounds(worldFrom, worldTo);
		
		float t = 0f;
		float speed = 0.01f;
		float acc = 10f;
		// Speed grows by 10 per second each second, so the flight accelerates; with fewer than
		// four curve points the loop body never runs.
		while(t < (pts.Count - 3))
		{
			loseLifeAnim.position = Util.CatmulRom(pts, t);
			t += Time.deltaTime * speed;
			speed += acc * Time.deltaTime;
			yield return 0;
		}
		
		// break animation
		lifeFull.gameObject.SetActive(false);
		lifeBreak.gameObject.SetActive(true);
		lifeBreak.animation.Play("life_break_anim");
		
		// break flash
		flashParticle.transform.position = life.position;
		flashParticle.transform.Translate(0, 0, -50);
		flashParticle.Play();
		
		yield return new WaitForSeconds(0.5f);
		
		lifeBreak.gameObject.SetActive(false);
	}

	public void RefreshLocalization()
	{
		// Dropping the full marker forces UpdateLifeTime to fetch the localized "full" text again.
		if(lastLifeTimeDiff == 99999)
		{
			lastLifeTimeDiff = -1;
		}
		lastLife = -1;
		SetLifes();
	}
	
	void OnBtn_Lives_Input (ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.TAP:
			if (!((UIButton)ptr.targetObj).IsReleaseEnabled)
				return;
			SoundManager.PlayButtonTapSound();
			// A tap only opens the not-enough-lives popup when lives are zero or below; otherwise
			// it just plays the tap sound.
			if(User.Lifes <= 0)
			{
				CGame.popupLayer.ShowNotEnoughLifeGUI();
			}
			break;
		}
	}	
}
