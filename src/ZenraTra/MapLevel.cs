/*
 * Builds and serves a fixed table of 95 map levels. Each entry ties a 1-based map position to an
 * episode, a stored level id, an optional new character and a tutorial id, and each level has one
 * or two missions. InitLevelSaveDataMapIds fills three static lists that stay aligned by position,
 * then stamps every stored LevelSaveData with its map position and episode. The static lookups all
 * read those shared lists, so until that call has run they find nothing, or return nulls or
 * fallback missions. ValidateLevels then checks each mapped level layout against per-element
 * minimum positions and logs one combined block of warnings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenraTra
{
	public class MapLevel
	{
		/// <summary>
		/// Passed as the index of the last entry in InitLevelIdList. Entries are numbered 1 through
		/// 95 in order, so after that call this equals mapLevelList.Count.
		/// </summary>
		public const int PUBLIC_LEVEL_COUNT = 95;
		
		/// <summary>
		/// 1-based map position; the entry at list position i carries index i + 1, which is why
		/// mission lookups subtract one.
		/// </summary>
		public int index;
		public Episode.eID episodeId;
		/// <summary>
		/// Key into stored level data: Init passes it to Storage, and InitLevelSaveDataMapIds
		/// matches it against LevelSaveData.id.
		/// </summary>
		public int id;
		/// <summary>
		/// Character introduced on this level; most entries leave it None through the shorter
		/// constructors.
		/// </summary>
		public LevelElement.eElementType characterType;
		/// <summary>
		/// Stays -1 unless one of the tutId constructors sets it.
		/// </summary>
		public int tutId = -1;
		
		/// <summary>
		/// These three lists are parallel: InitLevelIdList appends one item to each per level, so
		/// the same position in each describes the same level, and inserting into one list alone
		/// shifts every later mission onto the wrong level.
		/// </summary>
		private static List<MapLevel> mapLevelList = new List<MapLevel>(); //список уровней для игры
		private static List<LevelMission> levelMissions = new List<LevelMission>(); //список миссий для уровней
		/// <summary>
		/// Second mission per level; a None entry holds the slot so positions keep matching
		/// mapLevelList.
		/// </summary>
		private static List<LevelMission> levelMissions2 = new List<LevelMission>(); //список миссий для уровней

		/// <summary>
		/// Each constructor ends in Init, so creating a MapLevel also writes the style into that
		/// level's save data when storage returns one.
		/// </summary>
		public MapLevel (int index, Episode.eID episodeId, int id, LevelElement.eElementType characterType)
		{
			this.index = index;
			this.episodeId = episodeId;
			this.id = id;
			this.characterType = characterType;
			
			Init();
		}
		
		public MapLevel (int index, Episode.eID episodeId, int id, LevelElement.eElementType characterType, int tutId)
		{
			this.index = index;
			this.episodeId = episodeId;
			this.id = id;
			this.characterType = characterType;
			this.tutId = tutId;
			
			Init();
		}
		
		/// <summary>
		/// A call such as new MapLevel(4, episode_1, 153, 3) binds here rather than to the
		/// character-type overload, because int to int is an exact match; the result has
		/// characterType None and tutId 3.
		/// </summary>
		public MapLevel (int index, Episode.eID episodeId, int id, int tutId):this(index, episodeId, id, LevelElement.eElementType.None, tutId)
		{			
		}

		/// <summary>
		/// Shortest form: no new character and tutId left at -1.
		/// </summary>
		public MapLevel (int index, Episode.eID episodeId, int id):this(index, episodeId, id, LevelElement.eElementType.None)
		{
		}
		
		/// <summary>
		/// Picks the tile style for the stored level from its episode; if storage has no save for
		/// this id, nothing is changed.
		/// </summary>
		void Init()
		{
			LevelSaveData sav = Storage.Instance.GetLevelSaveData (id);
			
			if (sav != null)
			{
				// Only episodes 1 to 4 have a case; for episodes 5, 6 and 7 the stored style keeps
				// whatever value it already had.
				switch (episodeId) 
				{
				case Episode.eID.episode_1:
					sav.style = 1;
					break;
				case Episode.eID.episode_2:
					sav.style = 2;
					break;
				case Episode.eID.episode_3:
					sav.style = 3;
					break;
				case Episode.eID.episode_4:
					sav.style = 1; //тут не 4-й стиль, потому что в дизайне тайлов 4го эпа нету закруглений углов
					break;
				}
			}
		}

		/// <summary>
		/// Linear scan by stored level id; returns the first match, or null when the id is not in
		/// the table or the table has not been built.
		/// </summary>
		public static MapLevel GetMapLevelById(int id)
		{
			foreach(MapLevel lvl in mapLevelList)
			{
				if(lvl.id == id)
				{
					return lvl;
				}
			}
			return null;
		}

		/// <summary>
		/// idx is a zero-based list position, not the 1-based index field: GetMapLevelByIndex(0)
		/// returns the level whose index is 1. An idx outside 0..Count-1 makes List throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static MapLevel GetMapLevelByIndex(int idx)
		{
			return mapLevelList[idx];
		}
		
		/// <summary>
		/// Returns the shared list object itself, so changes a caller makes affect every other
		/// lookup; a later InitLevelIdList clears and refills this same object.
		/// </summary>
		public static List<MapLevel> GetMapLevelList()
		{
			return mapLevelList;
		}
		
		/// <summary>
		/// Rebuilds the whole table. The order of the Add calls defines level order, and the index
		/// argument in each group must equal its position plus one. Episode blocks must stay
		/// contiguous for the first/last-in-episode lookups.
		/// </summary>
		private static void InitLevelIdList()
		{
			// Clearing first lets the table be rebuilt more than once without duplicate entries or
			// shifted mission slots.
			mapLevelList.Clear();
			levelMissions.Clear();
			levelMissions2.Clear();

		  //Episode 1
			mapLevelList.Add(new MapLevel(1,  Episode.eID.episode_1, 22, 0));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints,  10000000000));
			// Placeholder that keeps the second-mission list aligned; GetMission2ForLevel turns it
			// into null.
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(2,  Episode.eID.episode_1, 23));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 10000000000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			// Level 3 introduces a character and also carries tutorial id 2, using the
			// five-argument constructor.
			mapLevelList.Add(new MapLevel(3,  Episode.eID.episode_1, 24, LevelElement.eElementType.Character_Friend_Ordinary, 2));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 11500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(4,  Episode.eID.episode_1, 153, 3));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatAllGhosts));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(5,  Episode.eID.episode_1, 39, 4));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(6,  Episode.eID.episode_1, 44));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 10000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(7,  Episode.eID.episode_1, 50, LevelElement.eElementType.Character_Friend_Ghost, 6));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(8,  Episode.eID.episode_1, 49));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 10));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(9,  Episode.eID.episode_1, 48));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 11000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(10,  Episode.eID.episode_1, 134));
			// Some missions take an element type instead of a number as their parameter.
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType,  LevelElement.eElementType.Character_Friend_Ordinary));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(11,  Episode.eID.episode_1, 123));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(12,  Episode.eID.episode_1, 122));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatXGhostAtOnce, 2));
			// Level 12 is one of the entries with a real second mission, so
			// GetMission2ForLevel(12) returns this 25-second mission.
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 25));
			
			mapLevelList.Add(new MapLevel(13,  Episode.eID.episode_1, 136));
            levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(14,  Episode.eID.episode_1, 154));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 14500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(15,  Episode.eID.episode_1, 38));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			//Episode 2
			mapLevelList.Add(new MapLevel(16,  Episode.eID.episode_2, 300));
			// First episode 2 entry, so GetFirstLevelIndexInEpisode(episode_2) returns 16.
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 25));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			// A character without a tutorial id: this overload leaves tutId at -1.
			mapLevelList.Add(new MapLevel(17,  Episode.eID.episode_2, 165, LevelElement.eElementType.Character_Friend_GlowMan));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 10000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(18,  Episode.eID.episode_2, 143));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(19,  Episode.eID.episode_2, 26));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 13000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(20,  Episode.eID.episode_2, 151));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatXGhostAtOnce, 2));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
            
			mapLevelList.Add(new MapLevel(21,  Episode.eID.episode_2, 137));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 40));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));

			mapLevelList.Add(new MapLevel(22,  Episode.eID.episode_2, 156));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(23,  Episode.eID.episode_2, 187, LevelElement.eElementType.Charecter_Friend_Rubber));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 22000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(24,  Episode.eID.episode_2, 124));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 12000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(25,  Episode.eID.episode_2, 145));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			//Episode 3
			mapLevelList.Add(new MapLevel(26,  Episode.eID.episode_3, 5));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(27,  Episode.eID.episode_3, 15));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 55));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(28,  Episode.eID.episode_3, 99));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(29,  Episode.eID.episode_3, 158, LevelElement.eElementType.Character_Friend_Magnet));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(30,  Episode.eID.episode_3, 157));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 13000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(31,  Episode.eID.episode_3, 190));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkXDizzyPotions, 2));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(32,  Episode.eID.episode_3, 189));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkXDizzyPotions, 4));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(33,  Episode.eID.episode_3, 61));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(34,  Episode.eID.episode_3, 198));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 55));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(35,  Episode.eID.episode_3, 96));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 11500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			//Episode 4
			mapLevelList.Add(new MapLevel(36,  Episode.eID.episode_4, 109, LevelElement.eElementType.Character_Friend_PetitPac));
			// Episode 4 levels get style 1 from Init, the same as episode 1.
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 60));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(37,  Episode.eID.episode_4, 199));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatXGhostAtOnce, 2));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(38,  Episode.eID.episode_4, 175));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 95));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(39,  Episode.eID.episode_4, 9));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(40,  Episode.eID.episode_4, 290));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkXDizzyPotions, 1));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(41,  Episode.eID.episode_4, 36));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 50));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(42,  Episode.eID.episode_4, 113));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 40000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(43,  Episode.eID.episode_4, 195));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 100));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(44,  Episode.eID.episode_4, 126, LevelElement.eElementType.Character_Friend_Fat));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_Fat));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(45,  Episode.eID.episode_4, 56));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(46,  Episode.eID.episode_4, 110));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 11000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(47,  Episode.eID.episode_4, 114));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 30));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(48,  Episode.eID.episode_4, 69));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_Fat));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(49,  Episode.eID.episode_4, 233));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(50,  Episode.eID.episode_4, 235));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkXDizzyPotions, 4));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			//Episode 5
			mapLevelList.Add(new MapLevel(51,  Episode.eID.episode_5, 236));
			// Episode 5 and later have no style case in Init.
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 45));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(52,  Episode.eID.episode_5, 237));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(53,  Episode.eID.episode_5, 239));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(54,  Episode.eID.episode_5, 241));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_Fat));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(55,  Episode.eID.episode_5, 242));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkXDizzyPotions, 10));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(56,  Episode.eID.episode_5, 243));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 9000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(57,  Episode.eID.episode_5, 244));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 65));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(58,  Episode.eID.episode_5, 245));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(59,  Episode.eID.episode_5, 246));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 14000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));

			mapLevelList.Add(new MapLevel(60,  Episode.eID.episode_5, 247));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatXGhostAtOnce, 3));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(61,  Episode.eID.episode_5, 248));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 30));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(62,  Episode.eID.episode_5, 249));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_PetitPac));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(63,  Episode.eID.episode_5, 250));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 25));
			
			mapLevelList.Add(new MapLevel(64,  Episode.eID.episode_5, 251));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 120));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(65,  Episode.eID.episode_5, 252));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 35));
			
			//Episode 6
			mapLevelList.Add(new MapLevel(66,  Episode.eID.episode_6, 253, LevelElement.eElementType.Character_Friend_Strong));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(67,  Episode.eID.episode_6, 254));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatXGhostAtOnce, 2));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(68,  Episode.eID.episode_6, 255));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 120));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(69,  Episode.eID.episode_6, 256));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 10500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(70,  Episode.eID.episode_6, 257));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_Strong));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(71,  Episode.eID.episode_6, 258));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 11500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(72,  Episode.eID.episode_6, 259));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Charecter_Friend_Rubber));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(73,  Episode.eID.episode_6, 260));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(74,  Episode.eID.episode_6, 261));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 9500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(75,  Episode.eID.episode_6, 262));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 45));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(76,  Episode.eID.episode_6, 263));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_Ordinary));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(77,  Episode.eID.episode_6, 264));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(78,  Episode.eID.episode_6, 265));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(79,  Episode.eID.episode_6, 266));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 35));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(80,  Episode.eID.episode_6, 267));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_PetitPac));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			//Episode 7
			mapLevelList.Add(new MapLevel(81,  Episode.eID.episode_7, 268));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(82,  Episode.eID.episode_7, 269));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 9500));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(83,  Episode.eID.episode_7, 270));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_Ordinary));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(84,  Episode.eID.episode_7, 293));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));

			mapLevelList.Add(new MapLevel(85,  Episode.eID.episode_7, 272));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 80));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(86,  Episode.eID.episode_7, 273));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(87,  Episode.eID.episode_7, 274));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(88,  Episode.eID.episode_7, 275));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatFirstPelletWithPacType, LevelElement.eElementType.Charecter_Friend_Rubber));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(89,  Episode.eID.episode_7, 276));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(90,  Episode.eID.episode_7, 277));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 10000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(91,  Episode.eID.episode_7, 278));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.ScoreXPoints, 13000));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(92,  Episode.eID.episode_7, 222));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 90));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.EatBothFruits));
			
			mapLevelList.Add(new MapLevel(93,  Episode.eID.episode_7, 281));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DontEatPelletWithPacType, LevelElement.eElementType.Character_Friend_DrataNex));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
			
			mapLevelList.Add(new MapLevel(94,  Episode.eID.episode_7, 282));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.DrinkAllDizzyPotions));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 65));
			
			// The final entry is numbered by the constant, so the constant and the number of
			// entries have to change together.
			mapLevelList.Add(new MapLevel(PUBLIC_LEVEL_COUNT,  Episode.eID.episode_7, 163));
			levelMissions.Add(new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 140));
			levelMissions2.Add(new LevelMission(LevelMission.eLevelMission.None));
		}
		
		/// <summary>
		/// Before the table is built Count is 0, so every index tests false.
		/// </summary>
		public static bool IsLevelInPublicBuild(int mapIndex)
		{
            // Tests the argument as a 1-based map index, 1 through Count.
            return ((mapIndex >= 1) && (mapIndex <= mapLevelList.Count));
		}
		
		/// <summary>
		/// Returns the first mission for a 1-based map index by reading levelMissions[index - 1].
		/// Example: index 12 reads position 11 and gets EatXGhostAtOnce with 2. An index of 0, a
		/// negative index, one past the end, or an empty table falls through to the fallback.
		/// </summary>
		public static LevelMission GetMissionForLevel(int index)
		{
			// The conditions short-circuit left to right, so the list is only indexed after both
			// the upper and lower bounds hold; index 0 passes the first bound check but stops at
			// index > 0 before reading position -1.
			if (levelMissions != null && index-1 < levelMissions.Count && index > 0 && levelMissions[index-1] != null)
			{
				return levelMissions[index-1];
			}
			// Fallback is a new 5-second timed mission created on each call, so callers never
			// receive null here.
			return new LevelMission(LevelMission.eLevelMission.CompleteMissionsInXSeconds, 5);
		}
		
		/// <summary>
		/// Same bounds rules as GetMissionForLevel, but returns null instead of a fallback when
		/// there is no second mission. Example: index 1 holds None and gives null, index 63 gives
		/// CompleteMissionsInXSeconds with 25.
		/// </summary>
		public static LevelMission GetMission2ForLevel(int index)
		{
			// Entries of type None count as absent, so a non-null result always has a real mission
			// type.
			if (levelMissions2 != null && index-1 < levelMissions2.Count && index > 0 && levelMissions2[index-1] != null && levelMissions2[index-1].type != LevelMission.eLevelMission.None)
			{
				return levelMissions2[index-1];
			}
			return null;
		}

		/// <summary>
		/// Looks up by the 1-based index field, not by list position. Example: 23 returns
		/// Charecter_Friend_Rubber; an unknown index returns None.
		/// </summary>
		public static LevelElement.eElementType GetNewCharacterOnLevel(int mapIndex)
		{
			foreach (MapLevel lvl in mapLevelList)
			{
				if (lvl.index == mapIndex)
					{
						return lvl.characterType;
					}
			}
			return LevelElement.eElementType.None;
		}
		
		/// <summary>
		/// Scans forward and returns the index of the first entry in the episode. Example:
		/// episode_3 gives 26.
		/// </summary>
		public static int GetFirstLevelIndexInEpisode(Episode.eID eId)
		{
			for (int i=0; i < mapLevelList.Count; i++)
			{
				if (mapLevelList[i].episodeId == eId)
				{
					return mapLevelList[i].index;
				}
			}
			// 0 means no level belongs to the episode or the table is empty; it is never a real
			// index because indices start at 1.
			return 0;
		}
		
		/// <summary>
		/// Scans backward so the first hit is the episode's last level. Example: episode_3 gives
		/// 35; 0 when nothing matches.
		/// </summary>
		public static int GetLastLevelIndexInEpisode(Episode.eID eId)
		{
			for (int i = mapLevelList.Count-1; i >= 0; i--)
			{
				if (mapLevelList[i].episodeId == eId)
				{
					return mapLevelList[i].index;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Points the user's current map position at the first level.
		/// </summary>
		public static void ResetActualLevelId()
		{
			User.actualMapIndex = 1;
		}

		/// <summary>
		/// Entry point that builds the table and links stored level data to it; run it before the
		/// lookups and before ValidateLevels, which depends on the mapIndex values set here.
		/// </summary>
		public static void InitLevelSaveDataMapIds()
		{
			MapLevel.InitLevelIdList();

			// -1 marks an unset current position; it is moved to level 1, while any other value is
			// kept as it is.
			if (User.actualMapIndex == -1)
			{
				ResetActualLevelId();
			}
			
			// Storage may hold saves that are not in the table; those end up with mapIndex 0.
			List<LevelSaveData> levels = Storage.Instance.levels;
			
			if(levels != null)
			{
				foreach(LevelSaveData lvlSav in levels)
				{
					if(lvlSav != null)
					{
						// Stops at the first table entry with the same id. The episodeId of a save
						// with no match is left unchanged.
						foreach (MapLevel mapLvl in mapLevelList)
						{
							// Clearing on every pass means a save ends with 0 unless a later pass
							// matches and breaks, so stale positions from earlier runs do not
							// survive.
							lvlSav.mapIndex = 0;
							
							if (mapLvl.id == lvlSav.id)
							{
								lvlSav.mapIndex = mapLvl.index;
								lvlSav.episodeId = mapLvl.episodeId;
								break;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Decodes each mapped level's stored layout, counts its fruits and friend characters, and
		/// appends a warning line for each rule the level breaks. It only reports through the log
		/// and changes no data.
		/// </summary>
		public static void ValidateLevels()
		{
			// Maps an element type to the lowest map index where it is allowed. Dictionary.Add
			// throws if a type is added twice, so each type may appear only once in this table.
			Dictionary<LevelElement.eElementType, int> levelEl = new Dictionary<LevelElement.eElementType, int>();
		  //eLvlElTypePack
			levelEl.Add(LevelElement.eElementType.Character_Friend_DrataNex, 1);
			levelEl.Add(LevelElement.eElementType.Character_Friend_Ordinary, 3);
			//eLvlElTypeEnemy
			levelEl.Add(LevelElement.eElementType.Character_Enemy_Ghost_Blue, 3);
			//eLvlElTypeFood
			levelEl.Add(LevelElement.eElementType.Power_Pellet, 4);
		  //eLvlElTypeBonus
			levelEl.Add(LevelElement.eElementType.Fruit_Banana, 5);
			levelEl.Add(LevelElement.eElementType.Fruit_Orange, 5);
			levelEl.Add(LevelElement.eElementType.Character_Enemy_Ghost_Orange, 6);
		  //eLvlElTypeFriendPac
			levelEl.Add(LevelElement.eElementType.Character_Friend_Ghost, 7);
		  //eLvlElTypeTeleporter
			levelEl.Add(LevelElement.eElementType.Teleport, 11);
			//eLvlElTypeInteractObj
			levelEl.Add(LevelElement.eElementType.Escalator, 13);

			levelEl.Add(LevelElement.eElementType.Character_Friend_GlowMan, 17);
			levelEl.Add(LevelElement.eElementType.LampInvisible, 17);
			levelEl.Add(LevelElement.eElementType.Lamp, 18);

			levelEl.Add(LevelElement.eElementType.Charecter_Friend_Rubber, 23);

			levelEl.Add(LevelElement.eElementType.Character_Friend_Magnet, 29);
			levelEl.Add(LevelElement.eElementType.ImpacktDisk, 32); 

			levelEl.Add(LevelElement.eElementType.Character_Friend_PetitPac, 36);
			// Insertion order does not matter here; only the pairs of type and threshold are used.
			levelEl.Add(LevelElement.eElementType.DizzyPotion, 31);

			levelEl.Add(LevelElement.eElementType.Key, 40); 
			levelEl.Add(LevelElement.eElementType.Key_Door, 40);

			levelEl.Add(LevelElement.eElementType.Character_Friend_Fat, 44);
									
			levelEl.Add(LevelElement.eElementType.Character_Enemy_Drako, 46);
			levelEl.Add(LevelElement.eElementType.DrakoBullet, 46);

			levelEl.Add(LevelElement.eElementType.Character_Enemy_Ghost_Pink, 59);
			levelEl.Add(LevelElement.eElementType.Character_Enemy_Ghost_Red, 59);
			
			//Help Strong - puzzle button, block, potion
			levelEl.Add(LevelElement.eElementType.Character_Friend_Strong, 66);
			levelEl.Add(LevelElement.eElementType.Wall_Blockad, 66);

			//Laser
			levelEl.Add(LevelElement.eElementType.Laser, 72);
			levelEl.Add(LevelElement.eElementType.Laser2, 72);

			//Neander
			levelEl.Add(LevelElement.eElementType.Neander, 77);
			levelEl.Add(LevelElement.eElementType.Character_Enemy_NeanderPac, 77);
			
			//Teleporter3
			levelEl.Add(LevelElement.eElementType.TeleportInside, 86);

			// Collects all warning lines so they go out in a single log call at the end.
			string warnes = string.Empty;
			
			foreach (LevelSaveData lvlSav in Storage.Instance.levels)
			{
				// Saves with mapIndex 0 are not in the table and are skipped.
				if (lvlSav.mapIndex > 0)
				{
					int fruitC = 0;
					int friendPacC = 0;

					// The layout is stored as JSON text. If it does not decode to a Hashtable, the
					// counts stay 0 and the friend and fruit warnings below still fire.
					Hashtable hashTable = (MiniJSON_Old.JsonDecode(lvlSav.data) as Hashtable);
					
					if (hashTable != null)
					{
						// The "e" key holds the list of placed elements, and each element's "t"
						// field is its numeric element type.
						ArrayList arr = hashTable["e"] as ArrayList;
						foreach(object element in arr)
						{
							Hashtable data = element as Hashtable;
							// int.Parse throws on a non-numeric type value, which stops the whole
							// validation run.
							LevelElement.eElementType eType = ((LevelElement.eElementType)(int.Parse(data["t"].ToString())));
							
							//Fruit count
							if (eType == LevelElement.eElementType.Fruit_Banana || eType == LevelElement.eElementType.Fruit_Orange)
							{
								fruitC++;
							}
							
							//Pac-friends count
							if (((int)eType > 100) && ((int)eType <= 112))
							{
								// Any type value from 101 through 112 inclusive counts as a friend
								// character.
								friendPacC++;
							}
							
							//Ensure elements count on level
							foreach (LevelElement.eElementType lEType in levelEl.Keys)
							{
								// Warns when an element appears before its minimum map index.
								// Example: a Key (threshold 40) on map index 38 adds "Warning - 38
								// - Key"; on map index 40 it passes.
								if ((eType == lEType) && (lvlSav.mapIndex < levelEl[lEType]))
								{
									warnes += "Warning - " + lvlSav.mapIndex + " - " + lEType.ToString() + "\n";
								}
							}
						}
					}
					
					//No friends!!!
					if (friendPacC == 0)
					{
						// Every mapped level is expected to contain at least one friend character.
						warnes += "Warning - " + lvlSav.mapIndex + " - 0 friends on level \n";
					}
					
					//Pac to escape validation
					if (lvlSav.pacEscape != friendPacC)
					{
						// The save's pacEscape value must equal the number of friend characters
						// counted in the layout; for example, 3 friends with pacEscape 2 gives a
						// warning.
						warnes += "Warning - " + lvlSav.mapIndex + " - friendcount(" + friendPacC + ") != pacToEscape(" + lvlSav.pacEscape + ")\n";
					}
					
					//No fruits!!!
					if (fruitC < 2)
					{
						// Fewer than two fruits (bananas and oranges together) is reported with
						// the actual count.
						warnes += "Warning - " + lvlSav.mapIndex + " - wrong fruitcount - " + fruitC + "\n";
					}

					//MissionKey
					if ((lvlSav.episodeId != Episode.eID.episode_2) && lvlSav.HasMissionTaskKey())
					{
						// A mission task key is allowed only on episode 2 levels; episodeId here
						// comes from InitLevelSaveDataMapIds.
						warnes += "Warning - " + lvlSav.mapIndex + " - wrong mission key\n";
					}
				}
			}
			
			// Logged once even when empty, so a clean run prints an empty line.
			UnityEngine.Debug.Log(string.Empty + warnes);
		}
	}
}
