/*
 * Holds the main menu and the map side by side under one sliding parent and moves that parent to
 * show one or the other. Both child GUIs are created from prefabs on first Init and reused after
 * that. Init snaps to the requested view, while ChangeMenu sets start and target positions that
 * LateUpdate then slides between. The back button is rebound on every switch so it goes to
 * whichever view is showing. The remaining public methods forward refresh and animation calls to
 * the children and do nothing until those children exist.
 */
using UnityEngine;

public class MapMenuManagerGUI : GUIMenu
{
	public enum eOpenType
	{
		none,
		mainmenu,
		map,
	}
	
	public MapGUI p_mapGUI;
	public MainMenuGUI p_mainMenuGUI;
	
	public GameObject go_anim_comp;
	
	MapGUI			mapGUI;
	MainMenuGUI		mainMenuGUI;
	
	eOpenType		_openType = eOpenType.none;
	
	float 			animProgress = 0.0f;
	/// <summary>
	/// Vector3.up marks that no slide is running; LateUpdate only animates while targetAnimPos
	/// differs from it.
	/// </summary>
	Vector3 		startAnimPos = Vector3.up;
	Vector3 		targetAnimPos = Vector3.up;
	
	public bool IsPlayingLevelChangeAnim
	{
		get
		{
			return mapGUI != null && mapGUI.IsPlayingLevelChangeAnim;
		}
	}
	
	public bool IsPlayingEpisodeUnlockAnim
	{
		get
		{
			return mapGUI != null && mapGUI.IsPlayingEpisodeUnlockAnim;
		}
	}
	
	public void Init(eOpenType openType)
	{
		_openType = openType;
	
		// The main menu must be created before the switch below because its width sets the
		// parent's offset.
		InitMainMenuGUI();	
		InitMapGUI();	
		
		switch(openType)
		{
		case eOpenType.mainmenu:
			// The main menu sits at minus its width, so shifting the parent right by that width
			// brings it into view.
			go_anim_comp.transform.localPosition = new Vector3(mainMenuGUI.GetWidth(), 0, 0);
			mapGUI.ResetScroller();
			mapGUI.PlayLevelChangeAnim(true);
			InitBackButton(delegate()
			{	
				mainMenuGUI.OnBackButton();
			});
			break;
		case eOpenType.map:
			go_anim_comp.transform.localPosition = Vector3.zero;
			mapGUI.PlayLevelChangeAnim(false);
			InitBackButton(delegate()
			{	
				StartCoroutine(mapGUI.OnBack());
			});
			break;
		}
		
		CGame.Instance.PlaySoundMenuAmbient();
	}
	
	/// <summary>
	/// Only deactivates the objects; the children stay alive for the next Init.
	/// </summary>
	public void Hide()
	{		
		gameObject.SetActive(false);		
		mapGUI.Hide();
	}

	void InitMapGUI()
	{
		if(mapGUI == null)
		{
			mapGUI = Instantiate(p_mapGUI) as MapGUI;			
			mapGUI.transform.parent = go_anim_comp.transform;
			mapGUI.transform.localPosition = Vector3.zero;
		}
		mapGUI.Init();
		
	}

	public MapGUI GetMapGUI()
	{
		return mapGUI;
	}

	void InitMainMenuGUI()
	{
		if(mainMenuGUI == null)
		{
			mainMenuGUI = Instantiate(p_mainMenuGUI) as MainMenuGUI;			
			mainMenuGUI.transform.parent = go_anim_comp.transform;
		}
		mainMenuGUI.Init();
		mainMenuGUI.transform.localPosition = new Vector3(-mainMenuGUI.GetWidth(), 0, 0);		
	}
	
	public void RefreshMapGUIStars()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshMapLevelStars();
		}
	}	
	
	public void RefreshMapGUIUsers()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshMapLevelUsers();
		}
	}
	
	public void RefreshMapGUIGates()
	{		
		if(mapGUI != null)
		{
			mapGUI.RefreshMapGateGUIs();
		}
	}
	
	public void ChangeMapGUIGates()
	{
		if(mapGUI != null)
		{
			mapGUI.ChangeMapGateGUIGate();
		}
	}
	
	public void RefreshMapGUILockedComp()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshMapLevelLockedComp();
		}
	}
	
	public void PlayMapGUILevelChangeAnim(bool b)
	{
		if(mapGUI != null)
		{
			mapGUI.PlayLevelChangeAnim(b);
		}
	}
	
	public void PlayEpisodeUnlockScenario()
	{	
		if(mapGUI != null)
		{
			StartCoroutine(mapGUI.PlayEpisodeUnlockScenario());
		}
	}
	
	public void RefreshMapGUIInboxItemCount()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshInboxItemCount();
		}
	}
	
	public void RefreshMapGUILives()
	{
		if(mapGUI != null)
		{
			mapGUI.InitMapLifesGUI();
		}
	}
	
	public void RefreshMainMenuGUI()
	{		
		if(mainMenuGUI != null)
		{
			mainMenuGUI.Refresh();
		}
	}
	
	public void RefreshSyncGUI(SyncGUI.eType type)
	{		
		if(mainMenuGUI != null)
		{
			mainMenuGUI.RefreshSyncGUI(type);
		}
		
		if(mapGUI != null)
		{
			mapGUI.RefreshSyncGUI(type);
		}
	}
	
	public void ResetMapGUI()
	{
		if(mapGUI != null)
		{
			mapGUI.Reset();
		}
	}
	
	public void RefreshLocalization()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshLocalization();
		}
		
		if(mainMenuGUI != null)
		{
			mainMenuGUI.RefreshLocalization();
		}
	}
	
	public void RefreshMapGUISocialUserEvents()
	{
		if(mapGUI != null)
		{
			mapGUI.RefreshSocialUserEventsGUI();
		}
	}
			
	public eOpenType GetOpenType()
	{
		return _openType;
	}

	/// <summary>
	/// Sets up a slide that LateUpdate carries out; the parent is not moved here.
	/// </summary>
	public void ChangeMenu(eOpenType newType)
	{
		_openType = newType;
		switch(newType)
		{
		case eOpenType.mainmenu:
			startAnimPos = go_anim_comp.transform.localPosition;
			targetAnimPos = new Vector3(mainMenuGUI.GetWidth(), 0, 0);
			SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_MainMenuWhoosh);
			
			InitBackButton(delegate()
			{	
				mainMenuGUI.OnBackButton();
			});
			break;
		case eOpenType.map:
			startAnimPos = go_anim_comp.transform.localPosition;
			targetAnimPos = Vector3.zero;
			SoundManager.Instance.Play(SoundManager.eSoundClip.GUI_MainMenuWhoosh);
			
			InitBackButton(delegate()
			{	
				StartCoroutine(mapGUI.OnBack());
			});
			break;
		}
	}
	
	void LateUpdate()
	{
		if(targetAnimPos != Vector3.up)
		{
			if(animProgress > 1.0f)
			{
				animProgress = 1.0f;
			}
			
			go_anim_comp.transform.localPosition = Vector3.Lerp(startAnimPos, targetAnimPos, animProgress);
			
			if(animProgress < 1.0f)
			{
				// Progress grows so the parent travels about 7000 units per second whatever the
				// distance: for a width of 1400 the slide takes 0.2 s. If start and target share
				// the same x the step is infinite and the next frame clamps it to 1.
				animProgress += Time.deltaTime * 7000 / (Mathf.Abs(targetAnimPos.x - startAnimPos.x));
			}
			else
			{
				// The frame after the final position is applied, the slide state returns to the
				// idle marker so LateUpdate stops moving the parent.
				animProgress = 0.0f;
				startAnimPos = Vector3.up;
				targetAnimPos = Vector3.up;
				
				if(_openType == eOpenType.map)
				{
					// Once the map is fully in view it is told to move to its actual position.
					mapGUI.AnimToActualPos();
				}
			}
		}
	}
}
