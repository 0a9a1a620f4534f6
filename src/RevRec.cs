/*
 * Builds revenue and usage records and posts them to remote endpoints. Each record is a Hashtable
 * holding GID, the device's unique identifier as UID and a UTC timestamp, and it is JSON-encoded
 * with MiniJSON_Old. The request runs as a WWW coroutine started on PluginManager.Instance.
 * IAP_Purchased turns a store item into id, type and quantity codes, then calls SendTable1.
 * SendTable1 either posts plain JSON with the Google Play purchase fields or, on the tracking
 * path, posts Util.Encrypt output. AddFreeItem, UseItem and the Quavilor loggers always take the
 * tracking path.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.Collections;
using System.Text;

using ZenraTra;

public class RevRec
{
    /// <summary>
    /// Endpoints by path: url for non-tracking SendTable1 calls, url2 for SendTable2, url3 for
    /// tracking SendTable1 calls.
    /// </summary>
    private static string url = "http://revenue.example/google_validation.php";
    private static string url2 = "http://revenue.example/revrec3.php";
    private static string url3 = "http://revenue.example/gamecurrency_validator.php";
    private static string GID = "YOUR_GAME_ID";
    /// <summary>
    /// SendTable1 reads these Google Play values when it sends, not when the purchase happens, so
    /// they must be set before IAP_Purchased runs.
    /// </summary>
    public static String GP_Signature = String.Empty;
    public static String GP_PuchaseData = String.Empty;
    public static String GP_Id = String.Empty;

    private static string GetUID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// A counter kept as a string in PlayerPrefs. If the key is missing or empty, "0" is stored and
    /// 0 is returned; int.Parse throws if a stored value is not an integer.
    /// </summary>
    public static int TXID
    {
        get
        {
            string results = PlayerPrefs.GetString("TXID", null);
            if ((results == null) || (results == string.Empty))
            {

                results = "0";
                PlayerPrefs.SetString("TXID", results);
            }
            return int.Parse(results) ;
        }
        set
        {
            PlayerPrefs.SetString("TXID", value.ToString());
        }
    }
    
    /// <summary>
    /// Sends only GID, UID and TS, encrypted, and does not read or advance TXID.
    /// </summary>
    public static void SendTable2()
    {
        WWWForm form = new WWWForm();
        form.headers.Add("X-Game-Title", "ZenraTra");

        Hashtable hash = new Hashtable();
        hash.Add("GID", GID);
        hash.Add("UID", GetUID());
        hash.Add("TS", GetTimeInGaltanoFormat());

        form.AddField("data",Util.Encrypt(MiniJSON_Old.JsonEncode(hash)));
        
        PluginManager.Instance.StartCoroutine(WWW_Call(form,url2));
    }

    /// <summary>
    /// pluschar only changes purchaseid on the non-tracking path. The tracking path ignores it and
    /// sends none of the GP_ fields.
    /// </summary>
    public static void SendTable1(string vg_id, string vg_type, string vg_qty, string cur_type, string cur_qty,string pluschar = "a",bool isVGTracking = false)
    {
        WWWForm form = new WWWForm();

        Hashtable hash = new Hashtable();
        hash.Add("GID", GID);
        hash.Add("UID", GetUID());
        hash.Add("TS", GetTimeInGaltanoFormat());
        // The record takes the current counter value and the stored value then moves up by one: a
        // stored "5" puts TXID "5" in the record and leaves "6" in PlayerPrefs.
        hash.Add("TXID", TXID.ToString());
        TXID ++;

        hash.Add("VG_ID", vg_id);
        hash.Add("VG_TYPE", vg_type);
        hash.Add("VG_QTY", vg_qty);
        hash.Add("CUR_TYPE", cur_type);
        hash.Add("CUR_QTY", cur_qty);

        if (isVGTracking)
        {
            form.AddField("data", Util.Encrypt(MiniJSON_Old.JsonEncode(hash)));
            PluginManager.Instance.StartCoroutine(WWW_Call(form, url3));
        }
        else
        {
            // Unlike the tracking path, the JSON here is sent as is, next to the signature,
            // purchase data and public key.
            form.AddField("data",   MiniJSON_Old.JsonEncode(hash));
            form.AddField("signature", GP_Signature);
            form.AddField("purchasedata",GP_PuchaseData);
            form.AddField("publickey", PluginManager.ANDROID_PublicKey);
            // The suffix keeps purchase ids apart when one purchase is reported twice: Bundle_Pack
            // sends GP_Id+"a" and then GP_Id+"b".
            form.AddField("purchaseid", GP_Id+ pluschar);

            PluginManager.Instance.StartCoroutine(WWW_Call(form, url));
        }
    }

    public static void IAP_Purchased(eIAP item)
    {
        string vg_id = "0";
        string vg_type = "0";
        string vg_qty = "0";

        // Items without a case, Bundle_Pack among them, keep "0" for all three codes. Bundle_Pack
        // replaces those codes below.
        switch (item) 
        {
            case eIAP.Cherry_10:
                vg_id = 3.ToString();
                vg_type = 3.ToString();
                vg_qty = 10.ToString();
                break;
            case eIAP.Cherry_3:
                vg_id = 3.ToString();
                vg_type = 3.ToString();
                vg_qty = 3.ToString();
                break;
            case eIAP.Episode_Unlock:
                vg_id = 2.ToString();
                vg_type = 4.ToString();
                vg_qty = 1.ToString();
                break;
            case eIAP.Full_Life_Pack:
                vg_id = 0.ToString();
                vg_type = 3.ToString();
                vg_qty = 1.ToString();
                break;
            case eIAP.Lives_15_Pack:
                vg_id = 1.ToString();
                vg_type = 2.ToString();
                vg_qty = 1.ToString();
                break;
            case eIAP.TimeSlow_10:
                vg_id = 4.ToString();
                vg_type = 3.ToString();
                vg_qty = 10.ToString();
                break;
            case eIAP.TimeSlow_3:
                vg_id = 4.ToString();
                vg_type = 3.ToString();
                vg_qty = 3.ToString();
                break;
			case eIAP.No_Ads:
                vg_id = 5.ToString();
                vg_type = 4.ToString();
                vg_qty = 1.ToString();
                break;
			case eIAP.Premium_Pack:
                vg_id = 6.ToString();
				vg_type = 4.ToString();
				vg_qty = 1.ToString();
				break;
        }

		var product = IAPManager.GetProduct(item);
        // Bundle_Pack is reported as two records whose price is product.price / 2 each, so a price
        // of 4 sends 2 in both records.
        if (item != eIAP.Bundle_Pack)
        {
            SendTable1(vg_id, vg_type, vg_qty, product.currency, product.price.ToString());
        }
        else
        {
            SendTable1("3", "3", "10", product.currency, (product.price / 2).ToString());
            SendTable1("4", "3", "10", product.currency, (product.price / 2).ToString(),"b");
        }
    }
    /// <summary>
    /// Free grants use the tracking path with type "3", currency "USD" and price "0". Ids other
    /// than revive and slowtime send vg_id "0".
    /// </summary>
    public static void AddFreeItem(Item.eID itemId, int count)
    {

        string vg_id = "0";

        switch (itemId)
        {
            case Item.eID.revive:
                vg_id = 3.ToString();
                break;
            case Item.eID.slowtime:
                vg_id = 4.ToString();
                break;

        }
        SendTable1(vg_id, 3.ToString(), count.ToString(), "USD", "0", "a", true);
    }
    /// <summary>
    /// Sends 1001 as both the id and the currency type on the tracking path. LogQuavilorRedeem does
    /// the same with 1002.
    /// </summary>
    public static void LogQuavilorInstall()
    {
        SendTable1(1001.ToString(), "1", "1", 1001.ToString(), "1", "a",true);
    }
    public static void LogQuavilorRedeem()
    {
        SendTable1(1002.ToString(), "1", "1", 1002.ToString(), "1", "a", true);
    }
    /// <summary>
    /// The per-item value held in vg_type goes into the cur_type argument. The record's VG_TYPE is
    /// fixed at 4, and VG_QTY and CUR_QTY are both 1.
    /// </summary>
    public static void UseItem(Item.eID itemId)
    {
        string vg_id = "0";
        string vg_type = "0";

        switch (itemId)
        {
            case Item.eID.revive:
                vg_id = 2001.ToString();
                vg_type = 3.ToString();
                break;
            case Item.eID.slowtime:
                vg_id = 2002.ToString();
                vg_type = 4.ToString();
                break;

        }
        SendTable1(vg_id, 4.ToString(), "1", vg_type, "1", "a", true);
    }

    /// <summary>
    /// Yields until the request finishes, then logs any response text. The using block disposes the
    /// WWW after the log.
    /// </summary>
    private static IEnumerator WWW_Call(WWWForm form, string urlstr)
     {
         
        Hashtable headers = form.headers;

        headers.Add("X-Game-Title", "ZenraTra");

        using (WWW www = new WWW(urlstr, form.data, headers))
        {
             yield return www;
            if (www.text != null)
            {
                Debug.Log("RR Response: " + www.text);
            }
            
        }
    }
    /// <summary>
    /// Formats UTC time as year-month-day hour:minute:second with two-digit parts, so month 3
    /// becomes "03" and hour 14 stays "14".
    /// </summary>
    private static string GetTimeInGaltanoFormat()
    {
        string str1 = string.Empty;
        str1 = str1 + (DateTime.UtcNow.Year.ToString()) + "-";
        str1 += DateTime.UtcNow.Month.ToString().Length < 2 ? "0" + DateTime.UtcNow.Month.ToString() : DateTime.UtcNow.Month.ToString();
        str1 += "-" + (DateTime.UtcNow.Day.ToString().Length < 2 ? "0" + DateTime.UtcNow.Day.ToString() : DateTime.UtcNow.Day.ToString());
        str1 += " " + (DateTime.UtcNow.Hour.ToString().Length < 2 ? "0" + DateTime.UtcNow.Hour.ToString() : DateTime.UtcNow.Hour.ToString());
        str1 += ":" + (DateTime.UtcNow.Minute.ToString().Length < 2 ? "0" + DateTime.UtcNow.Minute.ToString() : DateTime.UtcNow.Minute.ToString());
        str1 += ":" + (DateTime.UtcNow.Second.ToString().Length < 2 ? "0" + DateTime.UtcNow.Second.ToString() : DateTime.UtcNow.Second.ToString());
  
        return str1;
    }
};
