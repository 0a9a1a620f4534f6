/*
 * Plain serializable records of per-player progress. LevelStars holds one map's stars, points and
 * three completion flags keyed by mapIndex, and MissionSaveData holds a mission's count within an
 * episode. SocialPlayer looks these records up by mapIndex.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelStars
{
	public int mapIndex;
	public int starCount;
	public int points;
	
	public bool bananaCompleted;
	public bool orangeCompleted;
	public bool keyCompleted;
	
	public LevelStars(int mapIndex, int starCount, int points, bool bananaCompleted, bool orangeCompleted, bool keyCompleted)
	{
		this.mapIndex = mapIndex;
		this.starCount = starCount;
		this.points = points;
		this.bananaCompleted = bananaCompleted;
		this.orangeCompleted = orangeCompleted;
		this.keyCompleted = keyCompleted;
	}
}

[System.Serializable]
public class MissionSaveData
{
	public int id;
	public int episodeId;
	public int actualCount;

	public MissionSaveData(int id, int episodeId, int actualCount)
	{
		this.id = id;
		this.episodeId = episodeId;
		this.actualCount = actualCount;
	}
}
