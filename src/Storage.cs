/*
 * Scene-wide holder of level data and shared assets, reached through the static Instance. Awake
 * publishes the instance and has MapLevel assign map ids to the level records. Editor context-menu
 * commands print passwords, prune levels with no map position and check mask textures against
 * levels. The download methods clear the level list and run ServerCommunication.DownloadLevels as
 * a coroutine, hosted on a different object in play mode than in edit mode. Lookups scan the
 * levels list linearly.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Because of this attribute Awake also runs in the editor, so Instance and the map ids are set
/// there too.
/// </summary>
[ExecuteInEditMode]
public class Storage : MonoBehaviour
{				
   	/// <summary>
   	/// Assigned in Awake, and also reassigned by the context-menu commands before they touch
   	/// MapLevel.
   	/// </summary>
   	public static Storage Instance;
 	public List<LevelElement> elements = new List<LevelElement>();
 	public List<LevelSaveData> levels = new List<LevelSaveData>();
	public Block block;
	public List<LevelSaveData> customLevels = new List<LevelSaveData>();

	public List<Texture2D> characterPortraits = new List<Texture2D>();
#region mapMenuDesign
	public AnimationClip animShowGUI;
	public AnimationClip animHideGUI;
#endregion
#region physics
    public PhysicMaterial movingObject;
    public BoxCollider borderCollider;
#endregion

	public GameObject powerPelletEffect;

	public ParticleSystem saveMagic;

	public Texture2D defaultFBPic;

	public List<GameObject> smuts;

	void Awake()
	{	
		// Instance is assigned before MapLevel.InitLevelSaveDataMapIds, the same order the
		// context-menu commands use.
		Instance = this;
		MapLevel.InitLevelSaveDataMapIds();
	}
	
#region Debug Console commands																							
	[ContextMenu ("Print Passwords")]
	public void ListPasswords()
	{	// Prints the password of every listed level
		
		// Ids whose passwords are printed in the order added.
		List<int> levelsToBeAviable =  new List<int>();
		
		levelsToBeAviable.Add(9);
		levelsToBeAviable.Add (15);
		levelsToBeAviable.Add (16);
		levelsToBeAviable.Add (17);
		levelsToBeAviable.Add (18);
		levelsToBeAviable.Add (26);
		levelsToBeAviable.Add (28);
		levelsToBeAviable.Add (29);
		levelsToBeAviable.Add (33);
		levelsToBeAviable.Add (34);
		levelsToBeAviable.Add (36);
		levelsToBeAviable.Add (38);
		levelsToBeAviable.Add (41);
		levelsToBeAviable.Add (42);
		levelsToBeAviable.Add (43);
		levelsToBeAviable.Add (51);
		levelsToBeAviable.Add (54);
		levelsToBeAviable.Add (56);
		levelsToBeAviable.Add (57);
		levelsToBeAviable.Add (58);
		levelsToBeAviable.Add (61);
		levelsToBeAviable.Add (67);
		levelsToBeAviable.Add (69);
		levelsToBeAviable.Add (70);
		levelsToBeAviable.Add (73);
		levelsToBeAviable.Add (74);
		levelsToBeAviable.Add (75);
		levelsToBeAviable.Add (79);
		levelsToBeAviable.Add (80);
		levelsToBeAviable.Add (86);
		levelsToBeAviable.Add (88);
		levelsToBeAviable.Add (89);
		levelsToBeAviable.Add (90);
		levelsToBeAviable.Add (92);
		levelsToBeAviable.Add (94);
		levelsToBeAviable.Add (95);
		levelsToBeAviable.Add (96);
		levelsToBeAviable.Add (97);
		levelsToBeAviable.Add (98);
		levelsToBeAviable.Add (99);
		levelsToBeAviable.Add (101);
		levelsToBeAviable.Add (102);
		levelsToBeAviable.Add (103);
		levelsToBeAviable.Add (104);
		levelsToBeAviable.Add (107);
		levelsToBeAviable.Add (109);
		levelsToBeAviable.Add (110);
		levelsToBeAviable.Add (112);
		levelsToBeAviable.Add (113);
		levelsToBeAviable.Add (114);
		levelsToBeAviable.Add (116);
		levelsToBeAviable.Add (117);
		levelsToBeAviable.Add (118);
		
		string buffer = string.Empty;
		foreach (int levelId in levelsToBeAviable)
		{	
			// Each entry becomes one "id,password" line, e.g. "9,<password>\n".
			buffer += levelId.ToString() + "," + GetLevelSaveData(levelId).password + "\n";
		}		
		Debug.Log(buffer);
	}	

	
	
	
	[ContextMenu ("Delete Unused Levels")]
	public void ListMapIndices()															//Keeps only the levels that are placed on the map
	{
		Instance = this;
		// Map ids are refreshed first so mapIndex is current before filtering; records left at
		// mapIndex 0 are dropped.
		MapLevel.InitLevelSaveDataMapIds();
		List<LevelSaveData> newLevelList = new List<LevelSaveData>();
		foreach (LevelSaveData levelSaveData in levels)
		{
			if (levelSaveData.mapIndex != 0)
			{
				newLevelList.Add(levelSaveData);
			}
		}
		// The old list object is emptied before being replaced, so anything still holding it sees
		// it empty.
		levels.Clear();
		levels = newLevelList;
		// Instance is left null after this command, even if Awake had set it.
		Instance = null;
	}	
    
    [ContextMenu ("GetLevelMaskInfo")]
    public void GetLevelMaskInfo()
    {
        Instance = this;
        MapLevel.InitLevelSaveDataMapIds();
        
		string savePath = Application.dataPath +"/"+ "Textures/Background/Resources/Masks";
		string[] paths = Directory.GetFiles(savePath);

        
        // A second listing of the same folder; entries are blanked by index as masks match, so
        // whatever stays non-empty had no level.
        string[] restPaths = Directory.GetFiles(savePath);
        int ii = 0;
        foreach (LevelSaveData levelSaveData in levels)
        {
            int i = 0;
            bool pathFound = false;
            foreach (var path in paths)
            {
                // Matching is by substring, so the first file whose path contains "ID_<id>"
                // anywhere counts as the level's mask.
                if (path.Contains("ID_" + levelSaveData.id.ToString()))
                {
                    pathFound = true;
                    restPaths[i] = string.Empty;
                    break;
                }
                i++;
            }
            // Levels with a nonzero isFullDark are not reported when no mask is found.
            if (!pathFound && levelSaveData.isFullDark == 0)
            {
                Debug.Log("ID_" + levelSaveData.id.ToString() + "  idx: " + levelSaveData.mapIndex + " dont have mask");
            }
            ii++;
        }   
        foreach (var restPath in restPaths)
        {
            // Unity .meta files are excluded from the unused-mask report.
            if (restPath != string.Empty && ! restPath.Contains(".meta"))
                Debug.Log("Unused mask: " + restPath);   
        }

    }
#endregion	


    
	[ContextMenu ("LoadAllLevels")]
	public void LoadAllLevels()
	{
		Instance = this;
		// The list is emptied before the download starts, so lookups return null until it refills
		// it.
		levels.Clear();

        if (Application.isPlaying)
        {
            // In play mode the coroutine is hosted on CGame.Instance; in edit mode on the first
            // ServerCommunication found in the scene.
            CGame.Instance.StartCoroutine(ServerCommunication.Instance.DownloadLevels(OnLevelsLoaded));
        }
        else
        {
            ServerCommunication serverCommunication = FindObjectOfType(typeof(ServerCommunication)) as ServerCommunication;
            serverCommunication.StartCoroutine(serverCommunication.DownloadLevels(OnLevelsLoaded));
        }
	}

    public void LoadAllLevelsAndBuild(Action<bool> Finished)
    {
        levels.Clear();

        if (Application.isPlaying)
        {
            // OnLevelsLoaded runs before the caller's callback, and a null Finished is allowed. In
            // edit mode below, Finished is handed to DownloadLevels directly and OnLevelsLoaded
            // does not run.
            CGame.Instance.StartCoroutine(ServerCommunication.Instance.DownloadLevels(success => { OnLevelsLoaded(success); if (Finished != null) Finished(success); }));
        }
        else
        {
            ServerCommunication serverCommunication = FindObjectOfType(typeof(ServerCommunication)) as ServerCommunication;
            serverCommunication.StartCoroutine(serverCommunication.DownloadLevels(Finished));
        }
    }

    void OnLevelsLoaded(bool success)
    {
        Debug.Log("1");
        // The map menu is reopened with its current open type only when the menu layer exists, its
        // map GUI is not HIDDEN and no game mode is active.
        if (CGame.menuLayer != null && CGame.menuLayer.GetMapManagerGUIOpenType() != eMapManagerGUIOpenType.HIDDEN)
            if (CGame.gameMode == null)
            {
                Debug.Log("2");
                CGame.menuLayer.ShowMapMenuManagerGUI(CGame.menuLayer.GetMapManagerGUIOpenType());
            }
    }

    public void LoadAllLevels(Action<bool> OnDownloadFinished)
    {
        levels.Clear();

        if (Application.isPlaying)
            LevelEditorLogic.instance.StartCoroutine(ServerCommunication.Instance.DownloadLevels(OnDownloadFinished));
        else
        {
            ServerCommunication serverCommunication = FindObjectOfType(typeof(ServerCommunication)) as ServerCommunication;
            serverCommunication.StartCoroutine(serverCommunication.DownloadLevels(OnDownloadFinished));
        }
    }
    
    /// <summary>
    /// Returns the first record with this id, or null if none matches.
    /// </summary>
    public LevelSaveData GetLevelSaveData(int levelId)
	{
		foreach (LevelSaveData levelSaveData in levels)
		{
			if (levelSaveData.id == levelId)
			{
				return levelSaveData;
			}		
		}	
		return null;
	}																

	public LevelSaveData GetLevelSaveDataByMapIndex(int mapIndex)							
	{
		foreach (LevelSaveData levelSaveData in levels)
		{
			if (levelSaveData.mapIndex == mapIndex)
			{
				return levelSaveData;
			}			
		}		
		return null;
	}	

	public List<LevelSaveData> GetLevelSaveDatas()
	{
			// Sorts the stored list in place by ascending mapIndex and returns that same list, not
			// a copy.
			levels.Sort
            (
				delegate(LevelSaveData a, LevelSaveData b)
                {
                    return a.mapIndex < b.mapIndex ? -1 : 1;
                }
            );
			return levels;
	}	
    
	
	
	/// <summary>
	/// Null entries are skipped; the first element of the requested type wins, and null is returned
	/// if none matches.
	/// </summary>
	public LevelElement GetLevelElementByType(LevelElement.eElementType type)
	{
		foreach (LevelElement element in elements)
		{
			if (element != null && element.type == type)
				return element;
		}
		return null;
	}
		
		public List<LevelSaveData> GetCustomLevels(LevelSaveData.eCustomLevelType levelType)
	{
		// Fills the result with nine references to the record with id 1, whatever levelType is
		// passed; entries are null if that record is absent.
		List<LevelSaveData> levelSaveDatas = new List<LevelSaveData>();
		
		LevelSaveData levelData =  GetLevelSaveData(1);
		
		
		for (int i = 0; i < 9; i++)
			levelSaveDatas.Add(levelData);
		
		return levelSaveDatas;
		}	
		
        public Texture2D GetBackgroundByStyle(Episode.eID episodeId, bool blurred)
        {
            // For episode 3 blurred this loads
            // "episode_3/blur/zenratra_background_episode3_blur", then falls back to
            // "style3_blur". The result is null if neither exists.
            Texture2D background =(Texture2D)Resources.Load("episode_" + (int)episodeId + (blurred ? "/blur/" : "/simple/") + "zenratra_background_episode" + (int)episodeId + (blurred ? "_blur" : "_simple"), typeof(Texture2D));

            if (background == null)
                background = (Texture2D)Resources.Load("style" + (int)episodeId + (blurred ? "_blur" : string.Empty), typeof(Texture2D));

            return background;

        }

    public void LoadMapList()
    { 
    
        
    }
		
}
