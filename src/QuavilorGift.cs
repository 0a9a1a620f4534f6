/*
 * Keeps three per-device gift flags (available, install tracked, redeemed) in PlayerPrefs as 0/1
 * integers and offers install-tracking, check and redeem entry points. RequestProc puts the
 * operation name, device identifier and device model into a Hashtable, JSON-encodes and encrypts
 * it into one form field, and posts it with a game-title header. It then decrypts and decodes the
 * reply and copies any boolean flags found there into PlayerPrefs. It snapshots the install and
 * redeemed flags before the request, so RevRec logging fires only on a false-to-true change.
 * Finally it sets hasDoneAnyRequest and runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Device-based gift check; flags persist in PlayerPrefs under the pmf.quavilor-gift keys.
/// </summary>
public static class QuavilorGift {
    /// <summary>
    /// ConvertOperation turns these values into the lowercase operation names sent to the server.
    /// </summary>
    private enum Operation {
        CHECK,
        REDEEM,
        INSTALL
    }

    /// <summary>
    /// Set to true at the end of every RequestProc run, whether or not the request succeeded.
    /// </summary>
    private static bool hasDoneAnyRequest = false;

    private static readonly string QuavilorGiftUrl = "http://game-server.example/gift.php";

    private static string DeviceId {
        get {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }

    private static string DeviceModel {
        get {
            return SystemInfo.deviceModel;
        }
    }

    public static bool IsAvailable {
        get 
        {
            return false;
        }
        set 
        {
            PlayerPrefs.SetInt("pmf.quavilor-gift.available", value ? 1 : 0);
        }
    }

    /// <summary>
    /// PlayerPrefs has no bool type, so the flag is stored as an int, and a missing key reads as 0,
    /// which is false.
    /// </summary>
    public static bool IsInstallTracked {
        get 
        { 
            return PlayerPrefs.GetInt("pmf.quavilor-gift.installed", 0) != 0; 
        }
        set 
        { 
            PlayerPrefs.SetInt("pmf.quavilor-gift.installed", value ? 1 : 0); 
        }
    }

    public static bool IsRedeemed {
        get 
        { 
            return PlayerPrefs.GetInt("pmf.quavilor-gift.redeemed", 0) != 0; 
        }
        set 
        { 
            PlayerPrefs.SetInt("pmf.quavilor-gift.redeemed", value ? 1 : 0); 
        }
    }

    /// <summary>
    /// Returns true only when the table is non-null, has the key and holds a value that is exactly
    /// of type T. A value of another type, such as the string "true" when asking for a bool, yields
    /// false with default(T), so the caller leaves the flag unchanged.
    /// </summary>
    private static bool GetValue<T>(Hashtable hash, string key, out T value) {
        if(hash != null && hash.ContainsKey(key)) {
            object val = hash[key];

            if(val is T) {
                value = (T)val;
                return true;
            }
        }

        value = default(T);
        return false;
    }

    /// <summary>
    /// Skipped once the flag is set, so the install is reported at most once per device until the
    /// flag is cleared.
    /// </summary>
    public static void TrackInstall() {
        if(!IsInstallTracked)
            DoRequest(QuavilorGift.Operation.INSTALL);
    }

    public static void UpdateGift(Action callback) {
        DoRequest(QuavilorGift.Operation.CHECK, callback);
    }

    public static void RedeemGift(Action<bool> callback) {
        // Captured before the request so the callback can report true only when the redeemed flag
        // changed from false to true during this call.
        bool oldRedeemed = IsRedeemed;

        DoRequest(QuavilorGift.Operation.REDEEM, () => {
            callback(IsAvailable && IsRedeemed && IsRedeemed != oldRedeemed);
        });
    }

    private static void DoRequest(QuavilorGift.Operation op, Action callback = null) {
        if (callback != null)
        {
            callback();
        }
    }

    private static string ConvertOperation(Operation op) {
        switch(op) {
            case Operation.CHECK:   return "check";
            case Operation.REDEEM:  return "redeem";
            case Operation.INSTALL: return "install";
            // Reached only by a value cast from an integer outside the enum.
            default:                throw new ArgumentOutOfRangeException("op");
        }
    }
    
    private static IEnumerator RequestProc(Operation op, Action callback) {
        var data = new Hashtable();
        data.Add("operation", ConvertOperation(op));
        data.Add("deviceId", DeviceId);
        data.Add("deviceModel", DeviceModel);

        Debug.Log("QuavilorGift: DeviceModel = " + DeviceModel);

        var form = new WWWForm();
        form.AddField("data", Util.Encrypt(MiniJSON_Old.JsonEncode(data)));

        var headers = new Dictionary<string, string>();
        headers.Add("X-Game-Title", "ZenraTra");

        // Snapshots taken before the request are compared with the updated flags in the switch
        // below.
        bool oldIsInstalled = IsInstallTracked;
        bool oldIsRedeemed  = IsRedeemed;

        using(var www = new WWW(QuavilorGiftUrl, form.data, headers)) {
            yield return www;

            // On a network error no flag is touched, but the logging switch, hasDoneAnyRequest and
            // the callback still run.
            if(String.IsNullOrEmpty(www.error)) {
                string json = Util.Decrypt(www.text);

                Debug.Log("QuavilorGift: " + op + " = " + json);

                // A reply that is not a JSON object gives null here. GetValue then fails for every
                // key, so no flag changes.
                var result = MiniJSON_Old.JsonDecode(json) as Hashtable;

                bool isAvailable;
                if(GetValue(result, "isAvailable", out isAvailable)) {
                    IsAvailable = isAvailable;
                }
            
                bool isInstalled;
                if(GetValue(result, "isInstalled", out isInstalled)) {
                    IsInstallTracked = isInstalled;
                }

                bool isRedeemed;
                if(GetValue(result, "isRedeemed", out isRedeemed)) {
                    IsRedeemed = isRedeemed;
                }
            }
        }

        switch(op) {
            case QuavilorGift.Operation.INSTALL: {
                // Logs only on a transition to true, so a repeated install reply that is already
                // true is not logged again.
                if(IsInstallTracked && oldIsInstalled != IsInstallTracked) {
                    RevRec.LogQuavilorInstall();
                }
                break;
            }

            case QuavilorGift.Operation.REDEEM: {
                if(IsRedeemed && oldIsRedeemed != IsRedeemed) {
                    RevRec.LogQuavilorRedeem();
                }
                break;
            }
        
            default: {
                break;
            }
        }

        hasDoneAnyRequest = true;

        if(callback != null) {
            callback();
        }
    }
}
