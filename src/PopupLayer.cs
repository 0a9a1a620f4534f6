using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenraTra;

/// <summary>
/// Opens every popup from its prefab and keeps at most one instance of each; showing a popup that
/// is open replaces it, and closing destroys it. Calls for a popup that is not open do nothing.
/// The popup opened last is on top: it gets the back key, and menus take input only while no
/// popup is open.
/// </summary>
public class PopupLayer : MonoBehaviour
{
	public AboutGUI p_aboutGUI;
	public ChooseSaveMe p_chooseSaveMe;
	public ControlSelectGUI p_controlSelectGUI;
	public DailyRewardGUI p_dailyRewardGUI;
	public GiveCherryGUI p_giveCherryGUI;
	public IAPScreenGUI p_iapScreenGUI;
	public IAPScreenLoadingGUI p_iapScreenLoadingGUI;
	public InboxGUI p_inboxGUI;
	public InternetReachWarning p_internetReachWarning;
	public LevelCompletedGUI p_levelCompletedGUI;
	public LevelCompletedTextGUI p_levelCompletedTextGUI;
	public LevelFailedTextGUI p_levelFailedTextGUI;
	public MapGUINewPacPopup p_mapGUINewPacPopup;
	public MissionInfoGUI p_missionInfoGUI;
	public NotEnoughLifeGUI p_notEnoughLifeGUI;
	public OptionsGUI p_optionsGUI;
	public PauseGUI p_pauseGUI;
	public PopupOk p_popupOk;
	public QuavilorGiftPopup p_quavilorGiftPopup;
	public QuitPopup p_quitPopup;
	public ReadyPopup p_readyPopup;
	public SaveMePopupGUI p_saveMePopupGUI;
	public StartGamePopupGUI p_startGamePopupGUI;
	public TutorialGUI p_tutorialGUI;
	
	AboutGUI				aboutGUI;
	ChooseSaveMe			chooseSaveMe;
	ControlSelectGUI		controlSelectGUI;
	DailyRewardGUI			dailyRewardGUI;
	GiveCherryGUI			giveCherryGUI;
	IAPScreenGUI			iapScreenGUI;
	IAPScreenLoadingGUI		iapScreenLoadingGUI;
	InboxGUI				inboxGUI;
	InternetReachWarning	internetReachWarning;
	LevelCompletedGUI		levelCompletedGUI;
	LevelCompletedTextGUI	levelCompletedTextGUI;
	LevelFailedTextGUI		levelFailedTextGUI;
	MapGUINewPacPopup		mapGUINewPacPopup;
	MissionInfoGUI			missionInfoGUI;
	NotEnoughLifeGUI		notEnoughLifeGUI;
	OptionsGUI				optionsGUI;
	PauseGUI				pauseGUI;
	PopupOk					popupOk;
	QuavilorGiftPopup		quavilorGiftPopup;
	QuitPopup				quitPopup;
	ReadyPopup				readyPopup;
	SaveMePopupGUI			saveMePopupGUI;
	StartGamePopupGUI		startGamePopupGUI;
	TutorialGUI				tutorialGUI;
	
	static PopupLayer _instance = null;
	
	/// <summary>
	/// In opening order; the last one is on top.
	/// </summary>
	List<GUIPopup> _openedPopups = new List<GUIPopup>();
	
	/// <summary>
	/// The results whose win scene has been shown, so the second ShowLevelCompletedGUI for them
	/// opens the results popup.
	/// </summary>
	Results _levelCompletedTextResults;
	
	void Awake()
	{
		_instance = this;
	}
	
	public static bool HasOpenedPopup()
	{
		return _instance != null && _instance.GetTopPopup() != null;
	}
	
	public static bool IsTopPopup(LayerGUI layer)
	{
		return _instance != null && layer != null && _instance.GetTopPopup() == layer;
	}
	
	GUIPopup GetTopPopup()
	{
		_openedPopups.RemoveAll(p => p == null);
		return _openedPopups.Count > 0 ? _openedPopups[_openedPopups.Count - 1] : null;
	}
	
	T Open<T>(T prefab, ref T popup) where T : GUIPopup
	{
		Close(ref popup);
		
		popup = Instantiate(prefab) as T;
		popup.transform.parent = transform;
		// Each popup sits in front of the ones opened before it.
		_openedPopups.RemoveAll(p => p == null);
		_openedPopups.Add(popup);
		popup.transform.localPosition = new Vector3(0f, 0f, -100f * _openedPopups.Count);
		return popup;
	}
	
	void Close<T>(ref T popup) where T : GUIPopup
	{
		if (popup != null)
		{
			_openedPopups.Remove(popup);
			Destroy(popup.gameObject);
		}
		popup = null;
	}
	
	IEnumerator WaitForClose(GUIPopup popup)
	{
		while (_openedPopups.Contains(popup))
			yield return null;
	}
	
	// About
	public void ShowAboutGUI()
	{
		Open(p_aboutGUI, ref aboutGUI).Init();
	}
	
	public void CloseAboutGUI()
	{
		Close(ref aboutGUI);
	}
	
	// Choose save me: offered when the player wants to be saved without a cherry.
	public void ShowChooseSaveMeGUI()
	{
		Open(p_chooseSaveMe, ref chooseSaveMe).Init();
	}
	
	public void CloseChooseSaveMeGUI()
	{
		Close(ref chooseSaveMe);
	}
	
	public bool HasChooseSaveMeGUI
	{
		get { return chooseSaveMe != null; }
	}
	
	// Control select
	public void ShowControlSelectGUI()
	{
		Open(p_controlSelectGUI, ref controlSelectGUI).Init();
	}
	
	public void CloseControlSelectGUI()
	{
		Close(ref controlSelectGUI);
	}
	
	public bool HasControlSelectGUI()
	{
		return controlSelectGUI != null;
	}
	
	// Daily reward
	/// <summary>
	/// The popup opens at once; the returned coroutine ends when it closes.
	/// </summary>
	public Coroutine ShowDailyRewardGUI(Item.eID rewardItemId, int itemCount, Func<Async<bool>> onRewardOpened, bool registerReward)
	{
		Open(p_dailyRewardGUI, ref dailyRewardGUI).Init(rewardItemId, itemCount, onRewardOpened, registerReward);
		return StartCoroutine(WaitForClose(dailyRewardGUI));
	}
	
	public void CloseDailyRewardGUI()
	{
		Close(ref dailyRewardGUI);
	}
	
	// Give cherry
	public void ShowGiveCherryGUI()
	{
		Open(p_giveCherryGUI, ref giveCherryGUI).Init();
	}
	
	public void CloseGiveCherryGUI()
	{
		Close(ref giveCherryGUI);
	}
	
	// IAP screen
	public void ShowIAPScreenGUI()
	{
		Open(p_iapScreenGUI, ref iapScreenGUI).Init();
	}
	
	public void CloseIAPScreenGUI()
	{
		Close(ref iapScreenGUI);
	}
	
	public bool HasIAPScreen()
	{
		return iapScreenGUI != null;
	}
	
	/// <summary>
	/// After a purchase attempt ends: every pack may be tapped again and the labels show the new
	/// state.
	/// </summary>
	public void RefreshIAPScreen()
	{
		if (iapScreenGUI != null)
		{
			iapScreenGUI.SetPremiumTapAllowed();
			iapScreenGUI.Set3CherryTapAllowed();
			iapScreenGUI.Set10CherryTapAllowed();
			iapScreenGUI.Set3TimeSlowTapAllowed();
			iapScreenGUI.Set10TimeSlowTapAllowed();
			iapScreenGUI.SetBundlePackTapAllowed();
			iapScreenGUI.SetFreeCherryTapAllowed();
			iapScreenGUI.SetNoAdsTapAllowed();
			iapScreenGUI.InitLabels();
		}
	}
	
	/// <summary>
	/// Closes the shop the way its close button does, after a pack was bought.
	/// </summary>
	public void OnCloseIAPScreenGUI()
	{
		if (iapScreenGUI != null)
		{
			iapScreenGUI.StartCoroutine(iapScreenGUI.OnClose());
		}
	}
	
	public void EnableFreeCherryButton()
	{
		if (iapScreenGUI != null)
		{
			iapScreenGUI.SetFreeCherryTapAllowed();
		}
	}
	
	// IAP loading
	/// <summary>
	/// An overlay already waiting for the store is kept: it closes itself when the purchase ends.
	/// </summary>
	public void ShowIAPScreenLoadingGUI()
	{
		if (iapScreenLoadingGUI == null)
		{
			Open(p_iapScreenLoadingGUI, ref iapScreenLoadingGUI).Init();
		}
	}
	
	public void CloseIAPScreenLoadingGUI()
	{
		Close(ref iapScreenLoadingGUI);
	}
	
	public bool HasIAPScreenLoading()
	{
		return iapScreenLoadingGUI != null;
	}
	
	// Inbox
	public void ShowInboxGUI()
	{
		Open(p_inboxGUI, ref inboxGUI).Init();
	}
	
	public void CloseInboxGUI()
	{
		Close(ref inboxGUI);
	}
	
	public void RefreshInboxGUI()
	{
		if (inboxGUI != null)
		{
			inboxGUI.Refresh();
		}
	}
	
	// Internet reach warning
	public void ShowInternetReachWarning()
	{
		Open(p_internetReachWarning, ref internetReachWarning).Init();
	}
	
	public void CloseInternetReachWarning()
	{
		Close(ref internetReachWarning);
	}
	
	// Level completed
	/// <summary>
	/// The win scene (LevelCompletedTextGUI) plays first; when it ends it calls this again with the
	/// same results, which opens the results popup.
	/// </summary>
	public void ShowLevelCompletedGUI(Results results)
	{
		if (_levelCompletedTextResults != results)
		{
			_levelCompletedTextResults = results;
			Open(p_levelCompletedTextGUI, ref levelCompletedTextGUI).Init(results);
			return;
		}
		
		Open(p_levelCompletedGUI, ref levelCompletedGUI).Init(results);
	}
	
	public void CloseLevelCompletedGUI()
	{
		Close(ref levelCompletedGUI);
	}
	
	public void CloseLevelCompletedTextGUI()
	{
		Close(ref levelCompletedTextGUI);
	}
	
	public void RefreshLevelCompletedGUIFriends()
	{
		if (levelCompletedGUI != null)
		{
			levelCompletedGUI.RefreshFriends();
		}
	}
	
	// Level failed
	public void ShowLevelFailedTextGUI(Results results)
	{
		Open(p_levelFailedTextGUI, ref levelFailedTextGUI).Init(results);
	}
	
	public void CloseLevelFailedTextGUI()
	{
		Close(ref levelFailedTextGUI);
	}
	
	// New character on the map
	public void ShowMapGUINewPacPopup(MapLevelGUI mlg)
	{
		Open(p_mapGUINewPacPopup, ref mapGUINewPacPopup).Init(mlg.LevelSaveData, mlg);
	}
	
	public void DestroyMapGUINewPacPopup()
	{
		Close(ref mapGUINewPacPopup);
	}
	
	// Mission info
	public void ShowMissionInfoGUI(Episode.eID episodeId)
	{
		Open(p_missionInfoGUI, ref missionInfoGUI).Init(episodeId);
	}
	
	public void CloseMissionInfoGUI()
	{
		Close(ref missionInfoGUI);
	}
	
	// Not enough life
	/// <summary>
	/// Without a level (from the map's lives) closing it leads nowhere else.
	/// </summary>
	public void ShowNotEnoughLifeGUI(LevelSaveData lsd = null)
	{
		Open(p_notEnoughLifeGUI, ref notEnoughLifeGUI).Init(lsd);
	}
	
	public void CloseNotEnoughLifeGUI()
	{
		Close(ref notEnoughLifeGUI);
	}
	
	// Options
	public void ShowOptionsGUI()
	{
		Open(p_optionsGUI, ref optionsGUI).Init();
	}
	
	public void CloseOptionsGUI()
	{
		Close(ref optionsGUI);
	}
	
	// Pause
	public void ShowPauseGUI(LevelSaveData lsd)
	{
		Open(p_pauseGUI, ref pauseGUI).Init(lsd);
	}
	
	public void ClosePauseGUI()
	{
		Close(ref pauseGUI);
	}
	
	/// <summary>
	/// Gives input back to the pause popup when options opened from it close.
	/// </summary>
	public void PauseGUI_SetInputEnabled()
	{
		if (pauseGUI != null)
		{
			pauseGUI._inputEnabled = true;
		}
	}
	
	// Popup with a text and OK
	public void ShowPopupOkGUI(string text, Action onOk)
	{
		Open(p_popupOk, ref popupOk).Init(text, onOk);
	}
	
	public void ClosePopupOkGUI()
	{
		Close(ref popupOk);
	}
	
	// Quavilor gift
	/// <summary>
	/// The popup opens at once; the returned coroutine ends when it closes.
	/// </summary>
	public Coroutine ShowQuavilorGiftPopup()
	{
		Open(p_quavilorGiftPopup, ref quavilorGiftPopup).Init();
		return StartCoroutine(WaitForClose(quavilorGiftPopup));
	}
	
	public void CloseQuavilorGiftPopup()
	{
		Close(ref quavilorGiftPopup);
	}
	
	// Quit
	public void ShowQuitPopupGUI()
	{
		Open(p_quitPopup, ref quitPopup).Init();
	}
	
	public void CloseQuitPopupGUI()
	{
		Close(ref quitPopup);
	}
	
	// Ready
	public void ShowReadyPopupGUI()
	{
		Open(p_readyPopup, ref readyPopup).Init();
	}
	
	public void CloseReadyPopupGUI()
	{
		Close(ref readyPopup);
	}
	
	// Save me
	public void ShowSaveMePopupGUI(Character c, Action onRescue, Action onEndGame, Vector3 posOnGUI)
	{
		Open(p_saveMePopupGUI, ref saveMePopupGUI).Init(c, onRescue, onEndGame, posOnGUI);
	}
	
	public void CloseSaveMePopupGUI()
	{
		Close(ref saveMePopupGUI);
	}
	
	public bool HasSaveMePopupGUI()
	{
		return saveMePopupGUI != null;
	}
	
	public void RefreshSaveMePopupGUI()
	{
		if (saveMePopupGUI != null)
		{
			saveMePopupGUI.Refresh();
		}
	}
	
	public Vector3 GetSaveMePopupCherryPos()
	{
		if (saveMePopupGUI != null)
		{
			return saveMePopupGUI.GetCherryPos();
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Runs the save-me popup's rescue again, e.g. after a cherry was bought; the rescue runs on
	/// the popup, so it goes on when the caller is closed.
	/// </summary>
	public IEnumerator SaveMePopupOnRescue()
	{
		if (saveMePopupGUI != null)
		{
			yield return saveMePopupGUI.StartCoroutine(saveMePopupGUI.OnRescue());
		}
	}
	
	// Start game
	public void ShowStartGamePopupGUI(LevelSaveData lsd)
	{
		Open(p_startGamePopupGUI, ref startGamePopupGUI).Init(lsd);
	}
	
	public void CloseStartGamePopupGUI()
	{
		Close(ref startGamePopupGUI);
	}
	
	public void RefreshStarGameGUIFriends()
	{
		if (startGamePopupGUI != null)
		{
			startGamePopupGUI.RefreshFriends();
		}
	}
	
	// Tutorial
	public void ShowTutorialGUI(int tutId)
	{
		Open(p_tutorialGUI, ref tutorialGUI).Init(tutId);
	}
	
	public void CloseTutorialGUI()
	{
		Close(ref tutorialGUI);
	}
	
	public bool HasTutorialGUI()
	{
		return tutorialGUI != null;
	}
	
	/// <summary>
	/// Options change the language while it and the popups under it are open.
	/// </summary>
	public void RefreshLocalization()
	{
		if (optionsGUI != null)
		{
			optionsGUI.RefreshLocalization();
		}
		
		if (pauseGUI != null)
		{
			pauseGUI.RefreshLocalization();
		}
		
		if (startGamePopupGUI != null)
		{
			startGamePopupGUI.RefreshLocalization();
		}
	}
}
