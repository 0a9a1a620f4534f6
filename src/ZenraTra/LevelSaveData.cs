/*
 * Holds one level's metadata and converts most of it to and from a Hashtable with short string
 * keys. LoadHashtable fills the rating maps, physics-object properties, favourites and scalar
 * fields, parsing most values from strings. ToHashtable writes the same keys back.
 * MyDictionaryIntInt stores int pairs as two parallel lists inside a class marked Serializable.
 * IsUnlocked looks back through map indices via Storage to find the nearest earlier level and asks
 * User whether that level is unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
[System.Serializable]
	public class MyDictionaryIntInt
	{
		/// <summary>
		/// Entry i is key[i] paired with value[i]. Add appends to both lists so their lengths stay
		/// equal, and a duplicate key is kept as a separate entry.
		/// </summary>
		public List<int> key = new List<int>();
		public List<int> value = new List<int>();
		
		public void Add(int k, int v)
		{
			key.Add(k);
			value.Add(v);
		}
		
		public int Count
		{
			get
			{
				return key.Count;
			}
		}
		
		/// <summary>
		/// i must be below Count; there is no check beyond the list indexers.
		/// </summary>
		public KeyValuePair<int, int> Get(int i)
		{
			return new KeyValuePair<int, int>(key[i], value[i]);
		}
	}
	
	[System.Serializable]
	public class LevelSaveData
	{
		public Dictionary<string, int> rated = new Dictionary<string, int>();
		public Dictionary<string, int> recommended = new Dictionary<string, int>();
		public MyDictionaryIntInt physObjProperties = new MyDictionaryIntInt();
		public List<string> favourites = new List<string>();
		
		public string name = string.Empty;
		public int id;
		public int reqLevelId;
		public bool isPrologue;
		public string creatorId = "0";
		public float rating;
		public int ratecount;
		public long date;
		public string data = string.Empty;
		public int downloadCount;
		public int style = 1;
		public string url = string.Empty;
		public int timeLimit;
		public int pacEscape;
		public float camX;
		public float camY;
		public string password = string.Empty;
		public int camOx;
		public int camOy;
		public int hasTaskKey;
		public int isFullDark;
		
		/// <summary>
		/// Excluded from serialization and absent from the hashtable, so these fields are set only
		/// by code.
		/// </summary>
		[System.NonSerialized] public Episode.eID episodeId = Episode.eID.episode_1;
		[System.NonSerialized] public int mapIndex;
		
		public enum eCustomLevelType
		{
			Recommended = 1,
			Popular,
			New,
			Favourites,
			MyLevel
		}
		
		public void LoadHashtable(Hashtable data)
		{
			// A null table is logged and leaves every field unchanged.
			if (data == null)
			{
				Debug.LogError("data is null");
				return;
			}
			
			rated = new Dictionary<string, int>();
			// r, re and f are read as required lists. A duplicate user id in r or re throws from
			// Dictionary.Add.
			ArrayList ratedUsers = data["r"] as ArrayList;
			
			foreach (object o in ratedUsers)
			{
				Hashtable ratedUser = o as Hashtable;
				rated.Add(ratedUser["u"].ToString(), int.Parse(ratedUser["l"].ToString()));
			}
			
			recommended = new Dictionary<string, int>();
			ArrayList recommendUsers = data["re"] as ArrayList;
			
			foreach (object o in recommendUsers)
			{
				Hashtable recommendUser = o as Hashtable;
				recommended.Add(recommendUser["u"].ToString(), int.Parse(recommendUser["l"].ToString()));
			}

				physObjProperties = new MyDictionaryIntInt();
				// pop is optional; when it is absent, physObjProperties stays empty.
				ArrayList physObjEntries = data["pop"] as ArrayList;
				if (physObjEntries != null)
				{
					foreach (object o in physObjEntries)
					{
						Hashtable physObjEntry = o as Hashtable;
						physObjProperties.Add(int.Parse(physObjEntry["u"].ToString()), int.Parse(physObjEntry["l"].ToString()));
					}
				}

			
			ArrayList favouriteLevels = data["f"] as ArrayList;
			
			// Favourites are appended to the existing list, not replacing it.
			foreach (object o in favouriteLevels)
			{
				favourites.Add(o.ToString());
			}
			
			name = data["n"].ToString();
			id = int.Parse(data["i"].ToString());
			reqLevelId = int.Parse(data["req"].ToString());
			string prologue = data["p"].ToString();
			// Accepts "true" or "1" as true; ToHashtable writes "1" or "0".
			isPrologue = prologue == "true" || prologue == "1" ? true : false;
			creatorId = data["c"].ToString();
			rating = float.Parse(data["ra"].ToString());
			ratecount = int.Parse(data["rac"].ToString());
			date = long.Parse(data["d"].ToString());
			downloadCount = int.Parse(data["dc"].ToString());
			style = int.Parse(data["s"].ToString());
			url = data["u"].ToString();
			timeLimit = int.Parse(data["t"].ToString());
			pacEscape = int.Parse(data["pa"].ToString());
			
			// Optional keys keep their previous values when absent, except pwd, which falls back
			// to a fixed default.
			if (data["fd"] != null)
				isFullDark = int.Parse(data["fd"].ToString());
			
			if (data["hmtk"] != null)
				hasTaskKey = int.Parse(data["hmtk"].ToString());
			
			if (data["pwd"] != null)
			{
				password = data["pwd"].ToString();
			}
			else
			{
				password = "iddqD";
			}
			if (data["cox"] != null)
				camOx = int.Parse(data["cox"].ToString());
			if (data["coy"] != null)
				camOy = int.Parse(data["coy"].ToString());
			if (data["cx"] != null)
				camX = float.Parse(data["cx"].ToString());
			if (data["cy"] != null)
				camY = float.Parse(data["cy"].ToString());


		}
		
		public Hashtable ToHashtable()
		{
			Hashtable data = new Hashtable();
			
			ArrayList ratedUsers = new ArrayList();
			foreach (KeyValuePair<string, int> user in rated)
			{
				Hashtable ratedUser = new Hashtable();
				ratedUser["u"] = user.Key;
				// Rating values are stored as ints here, while LoadHashtable reads them through
				// ToString and int.Parse, so the round trip still works.
				ratedUser["l"] = user.Value;
				ratedUsers.Add(ratedUser);
			}
			
			ArrayList recommendUsers = new ArrayList();
			foreach (KeyValuePair<string, int> user in recommended)
			{
				Hashtable recommendUser = new Hashtable();
				recommendUser["u"] = user.Key;
				recommendUser["l"] = user.Value;
				recommendUsers.Add(recommendUser);
			}
			
			ArrayList physObjEntries = new ArrayList();
			for (int i=0; i<physObjProperties.Count; i++)
			{
				KeyValuePair<int, int> property = physObjProperties.Get(i);
				
				Hashtable physObjEntry = new Hashtable();
				// Unlike the ratings, these entries are written as strings; both forms load back
				// through int.Parse.
				physObjEntry["u"] = property.Key.ToString();
				physObjEntry["l"] = property.Value.ToString();
				physObjEntries.Add(physObjEntry);
			}
			ArrayList favouriteLevels = new ArrayList();
			foreach (string fl in favourites)
			{
				favouriteLevels.Add(fl);
			}
			
			data["r"] = ratedUsers;
			data["re"] = recommendUsers;
			data["f"] = favouriteLevels;
			data["pop"] = physObjEntries;
			
			data["n"] = name;
			data["i"] = id.ToString();
			data["req"] = reqLevelId.ToString();
			data["p"] = (isPrologue ? "1" : "0");
			data["c"] = creatorId;
			data["ra"] = rating.ToString();
			data["rac"] = ratecount.ToString();
			data["d"] = date.ToString();
			data["dc"] = downloadCount.ToString();
			data["s"] = style.ToString();
			data["u"] = url.ToString();
			data["t"] = timeLimit.ToString();
			data["pa"] = pacEscape.ToString();
			data["pwd"] = password;
			
			data["cox"] = camOx.ToString();
			data["coy"] = camOy.ToString();
			data["cx"] = camX.ToString();
			data["cy"] = camY.ToString();
			data["hmtk"] = hasTaskKey.ToString(); 
			data["fd"] = isFullDark.ToString();
			
			return data;
		}
		
		public void SaveToServer(System.Action<bool, int> OnSaveFinished)
		{
			ServerCommunication.UploadLevel(this, OnSaveFinished);
		}
		
		public bool IsUnlocked()
		{
			// Map index 1 is always unlocked. Otherwise the loop walks back from mapIndex-1 for up
			// to 999 steps and returns User.IsLevelUnlocked for the first index Storage resolves.
			// For example, mapIndex 5 with no level at 4 but one at 3 checks 3. If no level is
			// found, the result is false.
			if (mapIndex == 1)
				return true;
			
			for (int i=1; i<1000; i++)
			{
				LevelSaveData levelSaveData = Storage.Instance.GetLevelSaveDataByMapIndex(mapIndex-i);
				
				if (levelSaveData != null)
					return User.IsLevelUnlocked(levelSaveData.mapIndex);
			}
			
			
			return false;
		}
		
		public bool HasMissionTaskKey()
		{
			// Any nonzero hasTaskKey counts as true.
			return hasTaskKey == 0 ? false : true;
		}
	}
}
