/*
 * Owns the single map/main-menu manager, creating it on first show and hiding it on close instead
 * of destroying it. Almost every other method passes a call on to that manager and quietly does
 * nothing while it has not yet been created. Because the instance is kept, showing it again
 * reactivates the same object and runs its Init once more with the new open type.
 */
using UnityEngine;

public class MenuLayer : MonoBehaviour
{
	public MapMenuManagerGUI p_mapMenuManagerGUI;
	
	MapMenuManagerGUI				mapMenuManagerGUI;
	
	public void ShowMapMenuManagerGUI(MapMenuManagerGUI.eOpenType openType)
	{
		// Hides any current instance first; the branch below then reactivates it.
		CloseMapManagerGUI();
	
		if(mapMenuManagerGUI == null)
		{
			mapMenuManagerGUI = Instantiate(p_mapMenuManagerGUI) as MapMenuManagerGUI;
			mapMenuManagerGUI.transform.parent = transform;
		}
		else
		{
			mapMenuManagerGUI.gameObject.SetActive(true);
		}
		
		mapMenuManagerGUI.Init(openType);
	}
	
	/// <summary>
	/// True whenever the manager has ever been created, including while it is hidden by
	/// CloseMapManagerGUI.
	/// </summary>
	public bool IsMapManagerGUIOpened()
	{
		return mapMenuManagerGUI != null;
	}
	
	public MapGUI GetMapGUI()
	{
		if(mapMenuManagerGUI != null)
		{
			return mapMenuManagerGUI.GetMapGUI();
		}
		return null;
	}
	
	/// <summary>
	/// Refreshes gates first, then users, stars and locked parts of the map.
	/// </summary>
	public void RefreshMap()
	{
		RefreshMapGUIGates();
		RefreshMapGUIUsers();
		RefreshMapGUIStars();
		RefreshMapGUILockedComp();
	}
	
	public void RefreshMapGUIStars()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUIStars();
		}
	}	
	
	public void RefreshMapGUIUsers()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUIUsers();
		}
	}
	
	public void RefreshMapGUIInboxItemCount()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUIInboxItemCount();
		}
	}
	
	public void RefreshMapGUIGates()
	{		
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUIGates();
		}
	}
	
	public void ChangeMapGUIGates()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.ChangeMapGUIGates();
		}
	}
	
	public void RefreshMapGUILockedComp()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUILockedComp();
		}
	}
	
	public void PlayMapGUILevelChangeAnim(bool b)
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.PlayMapGUILevelChangeAnim(b);
		}
	}
	
	public void PlayEpisodeUnlockScenario()
	{	
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.PlayEpisodeUnlockScenario();
		}
	}
	
	public bool IsMapGUIPlayingLevelChangeAnim()
	{
		return mapMenuManagerGUI != null && mapMenuManagerGUI.IsPlayingLevelChangeAnim;
	}
	
	public bool IsMapGUIPlayingEpisodeUnlockAnim()
	{
		return mapMenuManagerGUI != null && mapMenuManagerGUI.IsPlayingEpisodeUnlockAnim;
	}
	
	public void RefreshMapGUILives()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUILives();
		}
	}
	
	public void RefreshMainMenuGUI()
	{		
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMainMenuGUI();
		}
	}
	
	public void RefreshSyncGUI(SyncGUI.eType type)
	{		
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshSyncGUI(type);
		}
	}
	
	public MapMenuManagerGUI.eOpenType GetMapManagerGUIOpenType()
	{
		if(mapMenuManagerGUI != null)
		{
			return mapMenuManagerGUI.GetOpenType();
		}
		// With no manager yet, the open type reads as none.
		return MapMenuManagerGUI.eOpenType.none;
	}
	
	public void ChangeMapMenuManagerGUI(MapMenuManagerGUI.eOpenType openType)
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.ChangeMenu(openType);
		}
	}
	
	public void RefreshSocialUserEvents()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshMapGUISocialUserEvents();
		}
	}
	
	public void ResetMapGUI()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.ResetMapGUI();
		}
	}
	
	public void CloseMapManagerGUI()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.Hide();
		}
	}
	
	public void RefreshLocalization()
	{
		if(mapMenuManagerGUI != null)
		{
			mapMenuManagerGUI.RefreshLocalization();
		}
	}
}
