/*
 * Scene singleton that holds the prefabs, assets and level lists the game looks up, with Instance
 * set in Awake. The levels list is cleared before each server download, and the lookups scan it
 * linearly and return the first match or null. Backgrounds are loaded from Resources by episode
 * number, with a fallback path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
	public sealed class Storage : MonoBehaviour
	{
		public static Storage Instance;

		public List<LevelElement> elements = new List<LevelElement>();

		public List<LevelSaveData> levels = new List<LevelSaveData>();
        public List<LevelSaveData> customLevels = new List<LevelSaveData>();
        public List<Texture2D> characterPortraits = new List<Texture2D>();
		public Block    block;
        public AnimationClip animShowGUI;
        public AnimationClip animHideGUI;

		public PhysicMaterial movingObject;
		public BoxCollider borderCollider;
		public GameObject powerPelletEffect;

		public ParticleSystem saveMagic;

		public Texture2D defaultFBPic;

        public List<GameObject> smuts;

		void Awake()
		{
			// Other code reaches this component through Instance, so a second Storage that wakes
			// later would replace it.
			Instance = this;
			
			MapLevel.InitLevelSaveDataMapIds();
		}

		// get all maps from server
        public void LoadAllLevels()
        {
			Instance = this;
            // Until the list is refilled, lookups on levels find nothing.
            levels.Clear();
            ServerCommunication.DownloadLevels(OnLevelsLoaded);
        }

    	void OnLevelsLoaded(bool success)
        {
            Debug.Log("1");
            // After a download, this reopens the map menu with its current open type, but only if
            // the menu layer exists, a map menu is open and no game mode is running.
            if (CGame.menuLayer != null 
            && CGame.menuLayer.GetMapManagerGUIOpenType() != MapMenuManagerGUI.eOpenType.none  &&
            CGame.gameMode == null
            )
            {
                Debug.Log("2");
                CGame.menuLayer.ShowMapMenuManagerGUI(CGame.menuLayer.GetMapManagerGUIOpenType());
            }
        }

        // получить все уровни из сервера и затем он вызовет функцию OnDownloadFinished
        public void LoadAllLevels(Action<bool> OnDownloadFinished)
        {
            levels.Clear();
            ServerCommunication.DownloadLevels(OnDownloadFinished);
        }


		public LevelSaveData GetLevelSaveData(int levelId)
		{
			foreach( LevelSaveData i in levels )
			{
				if (i.id == levelId) return i;
			}
			return null;
		}

		public LevelSaveData GetLevelSaveDataByMapIndex(int mapIndex)
		{
			foreach( LevelSaveData i in levels )
			{
				if (i.mapIndex == mapIndex) return i;
			}
			return null;
		}


        // Returns the main game levels sorted by their mapIndex
        public List<LevelSaveData> GetLevelSaveDatas()
		{
			// Sorts the stored list in place and returns that same list rather than a copy, so
			// callers' changes affect Storage.
			levels.Sort((a,b)=>{return (a.mapIndex<b.mapIndex)?-1: 1;});
			return levels;
		}

		public LevelElement GetLevelElementByType(LevelElement.eElementType type)
		{
			foreach(LevelElement i in elements)
			{
				// Skips null entries in the inspector list; the first element of the requested
				// type wins.
				if (i != null && i.type == type) return i;
			}
			return null;
		}

        public List<LevelSaveData> GetCustomLevels(LevelSaveData.eCustomLevelType levelType)
        {
            List<LevelSaveData> ret = new List<LevelSaveData>();
            LevelSaveData ld = GetLevelSaveData(1);
            for (int i = 0; i < 9; ++i)
            {
                ret.Add(ld);
            }

            return ret;
        }

        public Texture2D GetBackgroundByStyle(Episode.eID episodeId, bool blurred)
        {
            // For episode 2 with blur this loads
            // "episode_2/blur/zenratra_background_episode2_blur", falling back to
            // "style2_blur"; returns null if neither exists.
            Texture2D background = (Texture2D)Resources.Load("episode_" + (int)episodeId + (blurred ? "/blur/" : "/simple/") +
                "zenratra_background_episode" + (int)episodeId + (blurred ? "_blur" : "_simple"),
                typeof(Texture2D));

            if (background == null)
                background = (Texture2D)Resources.Load("style" + (int)episodeId + (blurred ? "_blur" : string.Empty), typeof(Texture2D));

            return background;
        }
	}
}
