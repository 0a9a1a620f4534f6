using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// String table lookup. The table, Data/localization.txt beside the game, holds one key a line
/// followed by a tab-separated text per language in LanguageId order; lines starting with # are
/// comments and \n in a text is a line break. An empty text falls back to English, and a key the
/// table lacks shows as the key itself. The chosen language is kept in PlayerPrefs.
/// </summary>
public class Localization
{
	const string TABLE_FILE = "localization.txt";
	
	static Localization _instance = null;
	public static Localization Instance
	{
		get
		{
			if (_instance == null)
				_instance = new Localization();
			return _instance;
		}
	}
	
	Dictionary<string, string[]> _table = new Dictionary<string, string[]>();
	
	Language.LanguageId _currentLanguageId;
	public Language.LanguageId CurrentLanguageId
	{
		get { return _currentLanguageId; }
	}
	
	Localization()
	{
		LoadTable();
		_currentLanguageId = (Language.LanguageId)PlayerPrefs.GetInt("pmf_user_language", (int)Language.LanguageId.English);
	}
	
	public static string Localize(string key)
	{
		return Instance.GetText(key);
	}
	
	/// <summary>
	/// Japanese is followed by English again.
	/// </summary>
	public void ChangeNextLanguage()
	{
		int count = Enum.GetValues(typeof(Language.LanguageId)).Length;
		_currentLanguageId = (Language.LanguageId)(((int)_currentLanguageId + 1) % count);
		PlayerPrefs.SetInt("pmf_user_language", (int)_currentLanguageId);
	}
	
	string GetText(string key)
	{
		string[] texts;
		if (key == null || !_table.TryGetValue(key, out texts))
			return key;
		
		int index = (int)_currentLanguageId;
		if (index < texts.Length && texts[index] != string.Empty)
			return texts[index];
		return texts[(int)Language.LanguageId.English];
	}
	
	void LoadTable()
	{
		string path = Path.Combine(Path.GetDirectoryName(typeof(Localization).Assembly.Location), "Data", TABLE_FILE);
		if (!File.Exists(path))
		{
			Debug.LogWarning("[Localization] no string table at " + path);
			return;
		}
		
		foreach (string line in File.ReadAllLines(path))
		{
			if (line.Length == 0 || line[0] == '#')
				continue;
			
			string[] cells = line.Split('\t');
			if (cells.Length < 2)
				continue;
			
			string[] texts = new string[cells.Length - 1];
			for (int i = 1; i < cells.Length; i++)
				texts[i - 1] = cells[i].Replace("\\n", "\n");
			_table[cells[0]] = texts;
		}
	}
}
