/*
 * Shows a daily reward as a treasure chest popup. Init stores the reward item, count, an optional
 * confirmation callback and whether to grant the items, then plays the show animation, which ends
 * by playing the chest animation. Tapping the closed chest runs the callback, grants the reward,
 * cross-fades to the open chest with particles and shows the item icon and count. Tapping the open
 * chest hides the popup, stores the current time as the last reward time and closes it.
 */
using UnityEngine;
using System;
using System.Collections;

namespace ZenraTra
{
public class DailyRewardGUI : GUIPopup
{
	public GameObject go_anim_comp;
    public UIButton btn_treasure_closed;
	public UIButton btn_treasure_opened;
	public SpriteText lbl_title;
	public SpriteText lbl_count;
	public PackedSprite ps_cherry;
	public PackedSprite ps_timeslow;
	[Header("Particles")]	
	public ParticleSystem p_pas_anim2;
	public ParticleSystem p_pas_anim3;
	
	private Item.eID rewardItemId = Item.eID.revive;
	private int itemCount = 0;
	/// <summary>
	/// Optional; awaited before the reward is granted, and a false result cancels the opening so
	/// the chest can be tapped again.
	/// </summary>
	private Func<Async<bool>> onRewardOpened;
	private ParticleSystem pas_anim2;
	private ParticleSystem pas_anim3;
	/// <summary>
	/// When false, the chest still opens and shows the reward, but nothing is added to the item
	/// store or RevRec.
	/// </summary>
	private bool registerReward = true;
	/// <summary>
	/// Blocks repeat taps on the closed chest while TreasureClosedProc runs; only a cancelled
	/// callback clears it again.
	/// </summary>
	private bool isOpening = false;
	
    public void Init(Item.eID rewardItemId, int itemCount, Func<Async<bool>> onRewardOpened, bool registerReward)
    {
		this.rewardItemId = rewardItemId;
		this.itemCount = itemCount;
		this.onRewardOpened = onRewardOpened;
		this.registerReward = registerReward;
		isOpening = false;
        
        InitLabels();
        
        InitButtons();
        
        BlackGUIBehind();
        
        StartCoroutine(PlayShowAnim());
    }
    
    private IEnumerator PlayShowAnim()
    {
        LayerGUI.ComponentAnimation_Prepare(go_anim_comp.transform);
		LayerGUI.ComponentAnimation_Prepare(ps_cherry.transform);
		LayerGUI.ComponentAnimation_Prepare(ps_timeslow.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_treasure_closed.transform);
		LayerGUI.ComponentAnimation_Prepare(btn_treasure_opened.transform);
        
        yield return new WaitForSeconds(0.2f);
        
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(go_anim_comp.transform, 0.2f));
		yield return StartCoroutine(LayerGUI.ComponentAnimation_Show(btn_treasure_closed.transform));
		
		// The closed chest sits still for two seconds before its animation starts.
		yield return new WaitForSeconds(2);
		btn_treasure_closed.animation.Play("TreasureAnim");
		
		InitEffects();
    }

    private IEnumerator PlayHideAnim()
    {   
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(btn_treasure_opened.transform));
        yield return StartCoroutine(LayerGUI.ComponentAnimation_Hide(go_anim_comp.transform, 0.3f));
    }
	
    private void InitLabels()
    {	
		lbl_title.SetText(Localization.Localize("DAILYREWARDGUI_title"));
		lbl_count.borderColor = Smile.BUTTON_LABEL_BORDERCOLOR;
		lbl_count.SetText(string.Empty);
    }
	
    private void InitButtons()
    {
        btn_treasure_closed.SetInputDelegate(OnBtn_TreasureClosed_Input);
		btn_treasure_opened.SetInputDelegate(OnBtn_TreasureOpened_Input);
		
		ps_cherry.gameObject.SetActive(false);
		ps_timeslow.gameObject.SetActive(false);
		
		btn_treasure_closed.gameObject.SetActive(true);
        btn_treasure_opened.gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Removes particle instances left from an earlier opening so a reshown popup starts without
	/// them.
	/// </summary>
	private void InitEffects()
	{
		if(pas_anim2 != null)
		{
			Destroy(pas_anim2.gameObject);
		}
		
		if(pas_anim3 != null)
		{
			Destroy(pas_anim3.gameObject);
		}
	}
	
    private void OnBtn_TreasureOpened_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    StartCoroutine(TreasureOpenedProc());
                }
                break;
        }
    }

    private IEnumerator TreasureOpenedProc()
    {
        SoundManager.PlayButtonTapSound();
        yield return new WaitForSeconds(0.1f);
        
		yield return StartCoroutine(PlayHideAnim());
		
        // Stored only after the hide animation, once the player taps the open chest.
        UserSaveData.LastDailyRewardTime = DateTime.Now;
        
        CGame.popupLayer.CloseDailyRewardGUI();
    }
    
    private void OnBtn_TreasureClosed_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:   
            case POINTER_INFO.INPUT_EVENT.RELEASE:
                {
                    if ( !((UIButton)ptr.targetObj).IsReleaseEnabled ) return;
                    
                    if (isOpening) return;
                    isOpening = true;
                    StartCoroutine(TreasureClosedProc());
                }
                break;
        }
    }
	
	/// <summary>
	/// Spawns a copy of prefab under this popup at pos, plays it, destroys any instance already
	/// held in target and stores the new one there.
	/// </summary>
	private void CreateParticle(ParticleSystem prefab, Vector3 pos, ref ParticleSystem target){
		
		ParticleSystem proto = (ParticleSystem)Instantiate(prefab);
		proto.transform.parent = transform;
		proto.transform.localPosition = pos;
		proto.Play();
		if(target != null){
			Destroy(target.gameObject);
		}
		target = proto;
		
	}

    private IEnumerator TreasureClosedProc()
    {
        SoundManager.PlayButtonTapSound();

		if (onRewardOpened != null)
		{
			Async<bool> passed = onRewardOpened();
			yield return Async.Wait(passed, this);
			if (!passed.Value) { isOpening = false; yield break; }
		}

		if (registerReward)
		{
			Item.GetItem(rewardItemId).Add(itemCount);
			RevRec.AddFreeItem(rewardItemId, itemCount);
		}

        yield return new WaitForSeconds(0.1f);

		SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_NewFriend, 1, true);
		CreateParticle(p_pas_anim2, new Vector3(0, 0, -50), ref pas_anim2);
		CreateParticle(p_pas_anim3, new Vector3(0, 0, -80), ref pas_anim3);
		
        // Both chests are active so the opened one can fade in over the closed one.
        btn_treasure_opened.gameObject.SetActive(true);
		btn_treasure_closed.gameObject.SetActive(true);
		yield return null;
		
		
		
		// Cross-fades over 0.5 s; at actualT 0.25 both alphas are 0.5. The do-while draws at least
		// one frame even if the first frame's delta exceeds the duration.
		const float changeTime = 0.5f;
		float actualT = 0;
		do
		{
			UpdateAlpha(ref btn_treasure_opened, Mathf.Lerp(0.0f, 1.0f, actualT / changeTime));
			UpdateAlpha(ref btn_treasure_closed, Mathf.Lerp(1.0f, 0.0f, actualT / changeTime));
			actualT += Time.deltaTime;
			yield return null;
		}while(actualT < changeTime);
		
		// Both alphas end at 1, so the closed chest, deactivated next, is fully opaque when shown
		// again.
		UpdateAlpha(ref btn_treasure_opened, 1.0f);
		UpdateAlpha(ref btn_treasure_closed, 1.0f);
		
		
		btn_treasure_closed.gameObject.SetActive(false);
		
		ShowReward();
		
		// Particles stop now and are destroyed three seconds later.
		StartCoroutine(DestroyParticle(pas_anim2));
		StartCoroutine(DestroyParticle(pas_anim3));
    }

	private static void UpdateAlpha(ref UIButton sprite, float alpha){
		
		Color col = sprite.Color;
		col.a = alpha;
		sprite.Color = col;
	}

    private void ShowReward()
    {
		// Only revive and slowtime have icons; any other item shows just the count.
		switch(rewardItemId)
		{
		case Item.eID.revive:
			StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_cherry.transform, 0.2f));
			break;
			
		case Item.eID.slowtime:
			StartCoroutine(LayerGUI.ComponentAnimation_Show(ps_timeslow.transform, 0.2f));
			break;
		}
		
		// Only counts above one get a label, so 3 shows "3x" and a count of one shows nothing.
		lbl_count.SetText(itemCount > 1 ? itemCount + "x" : string.Empty);
    }
	
	private IEnumerator DestroyParticle(ParticleSystem ps){

		if(ps == null)yield break;
				
		ps.Stop ();
		yield return new WaitForSeconds(3.0f);
		if(ps != null && ps.gameObject != null){
			Destroy(ps.gameObject);
		}
	}
}
}
