/*
 * Describes one level objective and decides whether it is met. Each constructor stores the mission
 * type and its parameter, sets the localization key for the types it handles, and resets the
 * static counters that type reads. IsCompleted recomputes the answer on every call from those
 * statics and the live level in CGame.gameMode. It does not read the isCompleted flag that
 * SetComplete sets. Because the counters are static, all missions share them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZenraTra
{
public class LevelMission
{
    public enum eLevelMission
    {
	    RescueDrataNexInXSecondsAfterDoorOpens,
	    EatFirstPelletWithPacType,
	    DontEatPelletWithPacType,
	    EatAllGhosts,
	    DrinkAllDizzyPotions,
	    ScoreXPoints,
	    EatXGhostAtOnce,
	    CompleteMissionsInXSeconds,
	    EatBothFruits,
	    DrinkXDizzyPotions,
	    None
    }
	
	/// <summary>
	/// Shared counters read by IsCompleted; the constructors reset them, but nothing in this class
	/// increases them.
	/// </summary>
	public static float timeSinceDoorOpened = 0f;
	public static LevelElement.eElementType firstPacDotEatenWith;
	public static int maxGhostsEatenAtOnce = 0;
	public static Dictionary<LevelElement.eElementType, int> pacDotsEatenWith = new Dictionary<LevelElement.eElementType, int>();
	
	public LevelMission.eLevelMission type;
	private string description;
	private string localizedDescription;
	public Texture2D icon;
	public bool isCompleted = false;
    /// <summary>
    /// Numeric target such as seconds, points or a count. Zero also makes Description skip number
    /// formatting.
    /// </summary>
    public float pFloat = 0f;
    public LevelElement.eElementType pElementType;
	
	/// <summary>
	/// Only EatAllGhosts, DrinkAllDizzyPotions and EatBothFruits get a description key here; other
	/// types leave it null.
	/// </summary>
	public LevelMission(LevelMission.eLevelMission mission)
	{
		type = mission;
		switch( mission )
		{
		    case LevelMission.eLevelMission.EatAllGhosts:
			    description = "STARTGAME_task3_eat_all_ghost";
			    break;
			
		    case LevelMission.eLevelMission.DrinkAllDizzyPotions:
			    description = "STARTGAME_task3_drink_dizzy";
			    break;
			
		    case LevelMission.eLevelMission.EatBothFruits:
			    description = "STARTGAME_task3_eat_fruits";
			    break;
		}
	}
	
	public LevelMission(LevelMission.eLevelMission mission, float param)
	{
		type = mission;
		pFloat = param;
		switch( mission )
		{
		    case LevelMission.eLevelMission.RescueDrataNexInXSecondsAfterDoorOpens:
			    description = "STARTGAME_task3_rescue_dratanex";
			    // Resets the shared timer that IsCompleted compares with pFloat.
			    timeSinceDoorOpened = 0f;
			    break;
			
		    case LevelMission.eLevelMission.ScoreXPoints:
			    description = "STARTGAME_task3_reach_point";
			    break;
			
		    case LevelMission.eLevelMission.EatXGhostAtOnce:
			    description = "STARTGAME_task3_eat_ghost_1_powerpellet";
			    maxGhostsEatenAtOnce = 0;
			    break;
			
		    case LevelMission.eLevelMission.CompleteMissionsInXSeconds:
			    description = "STARTGAME_task3_finish_in_sec";
			    break;
			
		    case LevelMission.eLevelMission.DrinkXDizzyPotions:
			    description = "STARTGAME_task3_drink_1_dizzy";
			    break;
		}
	}
	
	public LevelMission(LevelMission.eLevelMission mission, LevelElement.eElementType param)
	{
		type = mission;
		pElementType = param;
		// The portrait index is the element type's offset from Character_Friend_DrataNex, so
		// DrataNex maps to portrait 0. This lookup runs for every mission built with this
		// overload.
		icon = Storage.Instance.characterPortraits[(int)pElementType-(int)LevelElement.eElementType.Character_Friend_DrataNex];
		switch( mission )
		{
		    case LevelMission.eLevelMission.EatFirstPelletWithPacType:
			    description = "STARTGAME_task3_eat_first_with";
			    // Starts at Character_Friend_MAX, so the check fails until another value is
			    // recorded.
			    firstPacDotEatenWith = LevelElement.eElementType.Character_Friend_MAX;
			    break;
			
		    case LevelMission.eLevelMission.DontEatPelletWithPacType:
			    description = "STARTGAME_task3_dont_eat_with";
			    pacDotsEatenWith = new Dictionary<LevelElement.eElementType, int>();
			    break;
		}
	}
	
	public string Description
	{
		get {
            // With pFloat 0 the text is shown as is. Otherwise each {0} is wrapped in orange tags
            // and filled with pFloat cut to an int. For example, "Score {0}" with 5000 becomes
            // "Score [#FF8000]5000[#313131]", after the dark [#313131] prefix.
            if (pFloat == 0f)
                return "[#313131]"+Localization.Localize(description);
            else
			    return "[#313131]" + string.Format(Localization.Localize(description).Replace("{0}", "[#FF8000]{0}[#313131]"), (int)pFloat);
		}
	}
	
	public void SetComplete(LevelMission.eLevelMission mission, bool complete)
	{
		// Calls for any other mission type are ignored, so one call can be sent to every mission.
		if( type == mission )
			isCompleted = complete;
	}
	
	public bool IsCompleted()
	{
		switch( type )
		{
		    case LevelMission.eLevelMission.EatAllGhosts:
			    foreach (Ghost g in CGame.gameMode.Level.ghosts)
			    {
				    if (!g.isEaten)
					    return false;
			    }
			    return true;
			
		    case LevelMission.eLevelMission.DrinkAllDizzyPotions:
			    foreach (DizzyPotion p in CGame.gameMode.Level.dizzyPotions)
			    {
				    if (!p.isPickedUp)
					    return false;
			    }
			    return true;
			
		    case LevelMission.eLevelMission.EatBothFruits:
			    // A level without both fruits can never complete this mission.
			    if (CGame.gameMode.Level.banana != null && CGame.gameMode.Level.orange != null)
			    {
				    return CGame.gameMode.Level.banana.isPickedUp && CGame.gameMode.Level.orange.isPickedUp;
			    }
			    else
			    {
				    return false;
			    }
			
		    case LevelMission.eLevelMission.RescueDrataNexInXSecondsAfterDoorOpens:
			    // Time checks pass while the measured seconds are at or under pFloat.
			    return timeSinceDoorOpened <= pFloat;
			
		    case LevelMission.eLevelMission.ScoreXPoints:
			    return CGame.gameMode.GetFullScore() >= pFloat;
			
		    case LevelMission.eLevelMission.EatXGhostAtOnce:
			    return maxGhostsEatenAtOnce >= pFloat;
			
		    case LevelMission.eLevelMission.CompleteMissionsInXSeconds:
			    return CGame.gameMode.GetElapsedTime() <= pFloat;
			
		    case LevelMission.eLevelMission.EatFirstPelletWithPacType:
			    return firstPacDotEatenWith == pElementType;
			
		    case LevelMission.eLevelMission.DontEatPelletWithPacType:
			    // Passes as long as no pellet entry exists for the forbidden character type.
			    return !pacDotsEatenWith.ContainsKey( pElementType );
			
		    case LevelMission.eLevelMission.DrinkXDizzyPotions:
			    int potNum = 0;
			    foreach (DizzyPotion p in CGame.gameMode.Level.dizzyPotions)
			    {
				    if (p.isPickedUp)
					    potNum++;
			    }
			    // For example, 2 potions picked up with pFloat 1 passes.
			    if (potNum >= pFloat)
				    return true;
			    else
				    return false;
		}
		// Reached only for None.
		return false;
	}
}
}
