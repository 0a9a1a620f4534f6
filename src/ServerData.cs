/*
 * Keeps a static table of dates, each flagged paid or not, filled from a JSON list that is cached
 * as a string in PlayerPrefs under "ServerData". Init rebuilds the table from that cached copy, or
 * leaves it empty when there is none. The DownloadData coroutine fetches a fresh list, rebuilds
 * the table and replaces the cache, then checks a stored premium flag and reopens the map menu
 * when the user has just become premium.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ServerData : MonoBehaviour {

    /// <summary>
    /// Dates mapped to their IsPaid value; every load path clears it first, so it holds only the
    /// most recent source.
    /// </summary>
    static Dictionary<DateTime, bool> dates = new Dictionary<DateTime, bool>();
    static string url = "http://download.example/data/test.txt";

    public static void Init()
    {
        LoadLocal();
    }

    static void LoadLocal()
    {
        dates.Clear();
        if (PlayerPrefs.HasKey("ServerData"))
        {
            LoadText(PlayerPrefs.GetString("ServerData"));
        }
        else
        {
            LoadDefault();
        }
    }

    static IEnumerator DownloadData()
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Error while downloading data!");
                yield break;
            }
            string data = www.text;
            LoadText(data);
            // The cache is replaced only after a successful download and after parsing.
            PlayerPrefs.SetString("ServerData", data);
        }

        if (!User.IsPremium)
        {
            bool isPremium = IsPremiumUser();
            if (isPremium)
            {
                User.IsPremium = isPremium;
                MapMenuManagerGUI.eOpenType menuOpenType = CGame.menuLayer.GetMapManagerGUIOpenType();
                if (menuOpenType == MapMenuManagerGUI.eOpenType.none)
                    menuOpenType = MapMenuManagerGUI.eOpenType.mainmenu;
                if (CGame.gameMode == null)
                    CGame.menuLayer.ShowMapMenuManagerGUI(menuOpenType);
            }
        }
    }

    static void LoadText(string text)
    {
        dates.Clear();
        // Expects a JSON array of objects. Entries lacking Date or IsPaid, or failing to parse,
        // are skipped: bool.TryParse accepts only true or false in any case, so an IsPaid of "1"
        // drops the entry. A repeated date makes Dictionary.Add throw.
        ArrayList list = (ArrayList)MiniJSON_Old.JsonDecode(text);

        if (list != null)
        {
            foreach (var item in list)
            {
                Hashtable ht = (Hashtable)item;
                if (ht == null)
                {
                    continue;
                }
                else
                {
                    DateTime actualDate = DateTime.MinValue;
                    bool actualBool = false;
                    if (ht["Date"] != null && ht["IsPaid"] != null)
                    {
                        if (DateTime.TryParse(ht["Date"].ToString(), out actualDate) && bool.TryParse(ht["IsPaid"].ToString(), out actualBool))
                        {
                            dates.Add(actualDate, actualBool);
                        }
                    }

                }

            }
        }
    }

    static void LoadDefault()
    {
        dates.Clear();
    }

    public static bool IsPremiumUser()
    {
        // The premium flag is stored as an int; only 1 counts, and a missing key reads as 0.
        return PlayerPrefs.GetInt("pmf_ipr", 0) == 1;
    }

}
